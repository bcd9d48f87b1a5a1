/*
 * Drives the player's visuals: which material the skin meshes use, blended color tints, attachment
 * objects, the saxophone, particle effects, and a hand-simulated break-apart explosion. Awake
 * gathers the child renderers that use defaultMat and records their local transforms. Explode
 * detaches those renderers, RunExplosion moves them, and ResetExplosion (called by Show) puts them
 * back. Tinting works on per-instance copies of the skin materials: SetTintOverride starts a blend
 * that Update applies each frame while tintAmount is active. Awake must run before the other
 * methods, since it creates the material copies and the explosion records.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerModel : MonoBehaviour
{
    public Player player;
    public Material defaultMat;
    public Material hoverMat;
    public Material swimMat;

    public MeshRenderer[] wheelMeshes;

    public GameObject[] attachedObjs;
    public Material[] attachmentMtls;

    public MeshRenderer saxophone;
    public TimedParticleEmit saxaphoneFx;
    private Material saxMatInst;

    public ParticleSystem[] groundFX;
    public ParticleSystem[] blasterFX;
    public ParticleSystem[] hoverFX;
    public SpriteRenderer[] hoverFlares;
    public ParticleSystem[] waterFX;
    public ParticleSystem[] waterFlapFX;

    Animator anims;

    MeshRenderer[] meshes;

    Material waterSkinInst;
    Material defaultSkinInst;

    int colorPropId;
    Color colorMultiply;
    Color oldColorMultiply;

    bcGame game;

    /// <summary>
    /// pos, rot, vel and spin are the world-space simulation state. initLocal* and parent record
    /// where the piece is restored. Because this is a struct, loops copy an element, change the
    /// copy and write it back to the array.
    /// </summary>
    public struct MeshPiece
    {
        public Vector3 pos;
        public Vector3 rot;
        public Vector3 vel;
        public Vector3 spin;

        public Vector3 initLocalPos;
        public Quaternion initLocalRot;
        public Vector3 initLocalScale;

        public Transform transform;
        public Transform parent;
    }

    MeshPiece[] explosionPieces;
    LerpData tintAmount;

    void Awake()
    {
        // Only renderers whose shared material is defaultMat when Awake runs are kept. They become
        // both the meshes SetMaterial swaps and the explosion pieces.
        List<MeshRenderer> meshList = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
        meshList.RemoveAll(m => m.sharedMaterial != defaultMat);
        meshes = meshList.ToArray();
        explosionPieces = new MeshPiece[meshes.Length];
        for (int i = 0; i < meshes.Length; i++)
        {
            explosionPieces[i].initLocalPos = meshes[i].transform.localPosition;
            explosionPieces[i].initLocalRot = meshes[i].transform.localRotation;
            explosionPieces[i].initLocalScale = meshes[i].transform.localScale;
            explosionPieces[i].transform = meshes[i].transform;
            explosionPieces[i].parent = meshes[i].transform.parent;
        }

        anims = GetComponentInChildren<Animator>();

        game = bcGame.GetInstance();

        if (swimMat != null)
        {
            // Copies are made so that SetColor and SetTexture change only this model and not the
            // shared material assets.
            waterSkinInst = new Material(swimMat);
        }

        if (defaultMat != null)
        {
            defaultSkinInst = new Material(defaultMat);
        }

        // This replaces whatever the array held before. It records each attachment's original
        // shared material, so ShowAttachments can restore it after an override. Null slots stay
        // null.
        attachmentMtls = new Material[attachedObjs.Length];
        for (int i = 0; i < attachedObjs.Length; i++)
        {
            if (attachedObjs[i] == null)
            {
                continue;
            }
            Renderer r = attachedObjs[i].GetComponent<Renderer>();
            if (r)
            {
                attachmentMtls[i] = r.sharedMaterial;
            }
            else
            {
                gameObject.SetActive(enabled);
                attachmentMtls[i] = null;
            }
        }
        // Renderer.material gives a per-renderer instance, so tinting the saxophone does not
        // affect other users of its material.
        saxMatInst = saxophone.material;
        colorPropId = Shader.PropertyToID("_Color");
    }

    void Update()
    {
        if (tintAmount.active)
        {
            // Blends from the color shown when the override began toward the target. The factor
            // comes from tintAmount, going 0 to 1.
            Color tintColor = Color.Lerp(oldColorMultiply, colorMultiply, tintAmount.GetValue());
            defaultSkinInst.SetColor(colorPropId, tintColor);
            if (waterSkinInst != null)
            {
                waterSkinInst.SetColor(colorPropId, tintColor);
            }
            // The saxophone is tinted only while it is visible, so a hidden saxophone keeps its
            // last color.
            if (saxophone.enabled)
            {
                saxMatInst.SetColor(colorPropId, tintColor);
            }
        }
    }

    public void ResetColor()
    {
        // Both endpoints are set to white, so any blend Update still applies also resolves to
        // white.
        oldColorMultiply = Color.white;
        colorMultiply = Color.white;
        defaultSkinInst.SetColor(colorPropId, colorMultiply);
        if (waterSkinInst != null)
        {
            waterSkinInst.SetColor(colorPropId, colorMultiply);
        }
        tintAmount.SetValue(0f);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        anims.enabled = true;
        // Reattaches and repositions any pieces that Explode detached.
        ResetExplosion();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowSaxophone(bool show)
    {
        saxophone.enabled = show;
        if (show)
        {
            saxaphoneFx.Play();
        }
        else
        {
            saxaphoneFx.Stop();
        }
    }

    public void SetMaterial(Material newMat)
    {
        // A null material is ignored. Otherwise every skin mesh gets the same shared material.
        if (newMat && meshes != null)
        {
            for (int i = 0; i < meshes.Length; i++)
            {
                meshes[i].sharedMaterial = newMat;
            }
        }
    }

    Material GetSkinMaterial()
    {
        // Writes the texture for the selected skin index into the shared skin copy, then returns
        // that copy.
        defaultSkinInst.SetTexture("_MainTex", game.customization.GetTexture(game.options.skinIdx));
        return defaultSkinInst;
    }

    public void SetTexture(Texture newTex)
    {
        defaultSkinInst.SetTexture("_MainTex", newTex);
        SetMaterial(defaultSkinInst);
    }

    public void SetTintOverride(Color inColorMultiply, float blendTime = 0.25f)
    {
        // The new start color is the color currently on screen, so interrupting a blend does not
        // jump. For example, if the old color is white, the target is red and the blend is at 0.5,
        // the start becomes (1, 0.5, 0.5, 1).
        oldColorMultiply = Color.Lerp(oldColorMultiply, colorMultiply, tintAmount.GetValue());
        colorMultiply = inColorMultiply;
        // Restarts the blend factor, so Update moves from oldColorMultiply toward the new color
        // over blendTime.
        tintAmount.Start(0f, 1f, blendTime, 0f, false);
    }

    public void SetMaterialForMode(Player.ControlType newMode, bool inWater)
    {
        // The skin texture is refreshed even when hover mode then replaces the material. The water
        // copy takes the texture of whichever material was chosen, hover or skin.
        Material skinMat = GetSkinMaterial();
        if (newMode == Player.ControlType.TAP_HOVER && hoverMat != null)
        {
            skinMat = hoverMat;
        }
        if (inWater && waterSkinInst != null)
        {
            waterSkinInst.SetTexture("_MainTex", skinMat.GetTexture("_MainTex"));
            skinMat = waterSkinInst;
        }
        SetMaterial(skinMat);
    }

    public void ShowAttachments(int[] attachments, Material overrideMaterial = null)
    {
        // Every attachment is hidden and given back its original material. Then only the listed
        // indices are shown. For example, [2, 7] with five slots shows slot 2 only. A null array
        // hides only the saxophone.
        ShowSaxophone(false);
        if (attachments != null)
        {

            for (int i = 0; i < attachedObjs.Length; i++)
            {
                if (attachedObjs[i] != null)
                {
                    attachedObjs[i].SetActive(false);
                    Renderer r = attachedObjs[i].GetComponent<Renderer>();
                    if (r)
                    {
                        r.sharedMaterial = attachmentMtls[i];
                    }
                }
            }
            for (int i = 0; i < attachments.Length; i++)
            {
                int idx = attachments[i];
                // Indices outside the array, and empty slots, are ignored.
                if (idx >= 0 && idx < attachedObjs.Length && attachedObjs[idx] != null)
                {
                    attachedObjs[idx].SetActive(true);
                    if (overrideMaterial)
                    {
                        Renderer r = attachedObjs[idx].GetComponent<Renderer>();
                        if (r)
                        {
                            r.sharedMaterial = overrideMaterial;
                        }
                    }
                }
            }
        }
    }

    public void ShowWheelMeshes(bool show)
    {
        if (wheelMeshes != null)
        {
            for (int i = 0; i < wheelMeshes.Length; i++)
            {
                wheelMeshes[i].enabled = show;
            }
        }
    }

    /// <summary>
    /// Stops and clears all five effect groups. Then, unless startGround is false, the ground
    /// effects are restarted.
    /// </summary>
    public void ResetFX(bool startGround = true)
    {
        SetFXActive(hoverFX, ParticleParam.CLEAR, true);
        SetFXActive(blasterFX, ParticleParam.CLEAR, true);
        SetFXActive(waterFX, ParticleParam.CLEAR, true);
        SetFXActive(waterFlapFX, ParticleParam.CLEAR, true);
        SetFXActive(groundFX, ParticleParam.CLEAR, true);
        if (startGround)
        {
            SetFXActive(groundFX, ParticleParam.PLAY);
        }
    }

    /// <summary>
    /// Each system is stopped first, without its children. CLEAR also removes live particles, and
    /// PLAY sets the loop flag and restarts the system. Any other value, such as STOP, only stops.
    /// loop matters only for PLAY.
    /// </summary>
    public void SetFXActive(ParticleSystem[] fxList, ParticleParam param, bool loop = true)
    {
        for (int i = 0; i < fxList.Length; i++)
        {
            fxList[i].Stop(false);
            if (param == ParticleParam.CLEAR)
            {
                fxList[i].Clear();
            }
            if (param == ParticleParam.PLAY)
            {
                fxList[i].loop = loop;
                fxList[i].Play(false);
            }
        }
    }

    public void SwitchHover()
    {
        // Hover mode hides the wheels and turns on the hover particles and flares. SwitchWheel
        // reverses this.
        ShowWheelMeshes(false);
        SetFXActive(hoverFX, ParticleParam.PLAY);
        for (int i = 0; i < hoverFlares.Length; i++)
        {
            hoverFlares[i].enabled = true;
        }
    }

    public void SwitchWheel()
    {
        ShowWheelMeshes(true);
        SetFXActive(hoverFX, ParticleParam.STOP);
        for (int i = 0; i < hoverFlares.Length; i++)
        {
            hoverFlares[i].enabled = false;
        }
    }

    public void PlayEndBlast()
    {
        // Starts the hover jets, stops the water and ground effects, then passes the call on to
        // the player.
        SetFXActive(hoverFX, ParticleParam.PLAY);
        SetFXActive(waterFX, ParticleParam.STOP);
        SetFXActive(groundFX, ParticleParam.STOP);
        player.PlayEndBlast();
    }

    public void Explode()
    {
        // The animator is disabled so it does not overwrite the transforms that RunExplosion now
        // drives.
        anims.enabled = false;
        SetFXActive(hoverFX, ParticleParam.CLEAR);
        SetFXActive(blasterFX, ParticleParam.STOP);
        SetFXActive(waterFX, ParticleParam.STOP);
        SetFXActive(groundFX, ParticleParam.STOP);
        for (int i = 0; i < meshes.Length; i++)
        {
            MeshPiece piece = explosionPieces[i];
            piece.pos = meshes[i].transform.position;
            piece.rot = meshes[i].transform.eulerAngles;
            // Velocity is the piece's offset from the root, scaled by a random 5–15, plus a random
            // bias. For example, a piece 0.2 to the right, with factor 10 and bias 3, gets vel.x =
            // 5. The y bias is 0–15, so pieces tend to fly upward.
            piece.vel.x = (piece.pos.x - transform.position.x) * Random.Range(5f, 15f) + Random.Range(-5f, 15f);
            piece.vel.y = (piece.pos.y - transform.position.y) * Random.Range(5f, 15f) + Random.Range(0f, 15f);
            // The integer Range with equal bounds returns 0, so pieces stay in their plane. spin.x
            // uses the integer overload, giving -1000 to 999.
            piece.vel.z = Random.Range(0, 0);
            piece.spin.x = Random.Range(-1000, 1000);
            piece.spin.y = 0f;
            // The piece is stored before it is detached. SetParent with true keeps its world
            // position, so it flies from where it was.
            explosionPieces[i] = piece;
            piece.transform.SetParent(null, true);
        }
        // Advances one 1/60-second step at once. Later steps depend on the caller passing a delta
        // time to RunExplosion.
        RunExplosion(0.0166666675f);
    }

    /// <summary>
    /// Simple Euler step: position and rotation advance by the current velocity and spin, then
    /// gravity takes 40 units per second from vel.y. At dt = 1/60, vel.y drops by about 0.67 per
    /// step.
    /// </summary>
    public void RunExplosion(float deltaTime)
    {
        for (int i = 0; i < explosionPieces.Length; i++)
        {
            MeshPiece piece = explosionPieces[i];
            piece.pos += piece.vel * deltaTime;
            piece.rot += piece.spin * deltaTime;
            piece.vel.y += -40f * deltaTime;
            piece.transform.position = piece.pos;
            piece.transform.rotation = Quaternion.Euler(piece.rot);
            explosionPieces[i] = piece;
        }
    }

    public void ResetExplosion()
    {
        for (int i = 0; i < explosionPieces.Length; i++)
        {
            // The local position, rotation and scale are written after reparenting, so the piece
            // returns exactly to the pose recorded in Awake.
            explosionPieces[i].transform.SetParent(explosionPieces[i].parent);
            explosionPieces[i].transform.localPosition = explosionPieces[i].initLocalPos;
            explosionPieces[i].transform.localRotation = explosionPieces[i].initLocalRot;
            explosionPieces[i].transform.localScale = explosionPieces[i].initLocalScale;
        }
    }
}
