/*
 * Recolors a group of renderers and an optional text on each logic update, driven by the game's
 * course time. Awake gathers the targets once: every active object sharing this object's tag, or
 * only this object's own sprites when it is untagged. It also records each material's starting
 * color. GetColor picks two neighbouring palette entries from a beat number or point count, blends
 * them, can lerp toward a pulse color, and caches the result per course time. UpdateLogic then
 * writes that color to every target.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

// Tints child sprites, mesh materials and text based on the current beat:
// a color palette stepped per beat or point count (blended over blendTime) and
// an optional ColorPulse that flashes a different set of colors per beat.
public class BeatColor : bcGameObject
{
    public enum ChangeTime
    {
        WITH_BEAT = 0,
        WITH_POINT_COUNT
    }

    [System.Serializable]
    public class ColorPulse
    {
        public bool enabled;
        public ChangeTime change;
        [Range(-1, 9)]
        public int beatLine;
        public ChangeTime colorCycle;
        public int startBeat = 1;
        public float pulseDuration = 0.25f;
        public float pulseStrength = 1.0f;
        public Color[] colors = new Color[] { Color.white };
    };

    /// <summary>
    /// Per-material record made in Awake. baseColor is the material's color at that moment, so
    /// every later tint is multiplied onto the original color, not onto the previous tint.
    /// </summary>
    public struct MeshChangeData
    {
        public Material mat;
        public Color baseColor;
        public bool hasColorChange;
    }

    int colorPropId;
    int changeColorPropId;

    public ChangeTime change;
    [Range(-1, 9)]
    public int beatLine;
    public int startColor;
    public float blendTime = 0.1f;      // Number of seconds for color tween
    public int startBeat = 1;
    public Color[] colors = new Color[0];
    public bool loopColors = true;	// Loop when running out of colors in the array?

    public ColorPulse pulse;

    public bool setColorChangeTint = false;

    List<MeshChangeData> meshes = new List<MeshChangeData>();
    List<SpriteRenderer> sprites = new List<SpriteRenderer>();
    TMP_Text text;
    Color currentBeatColor;
    /// <summary>
    /// Any course time other than -5 differs from this value, so the first GetColor call computes a
    /// color instead of returning the unset cache.
    /// </summary>
    float currentBeatTime = -5.0f;

    /// <summary>
    /// Decided once in Awake, so renderers added later are never picked up.
    /// </summary>
    bool shouldUpdate;

    void Awake()
    {
        // The property ids must exist before FillMeshes, which tests each material against them.
        colorPropId = Shader.PropertyToID("_Color");
        changeColorPropId = Shader.PropertyToID("_ChangeColor");

        if (!this.CompareTag("Untagged"))
        {
            // FindGameObjectsWithTag returns only active objects, this one included, so all of
            // them share one beat color.
            GameObject[] taggedObjs = GameObject.FindGameObjectsWithTag(tag);

            FillSprites(taggedObjs, sprites);
            FillMeshes(taggedObjs, meshes);
        }
        else
        {
            sprites = new List<SpriteRenderer>(GetComponents<SpriteRenderer>());
        }
        text = GetComponent<TMP_Text>();

        shouldUpdate = (sprites.Count > 0) || (meshes.Count > 0) || (text != null);

        OnInit();

        game.beatObjs.dirty = true;
    }

    void FillSprites(GameObject[] objs, List<SpriteRenderer> sprites)
    {
        sprites.Clear();

        foreach (GameObject g in objs)
        {
            SpriteRenderer sr = g.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sprites.Add(sr);
            }
        }
    }

    void FillMeshes(GameObject[] objs, List<MeshChangeData> meshes)
    {
        meshes.Clear();

        foreach (GameObject g in objs)
        {
            MeshRenderer mr = g.GetComponent<MeshRenderer>();
            if (mr != null)
            {
                // Reading Renderer.materials gives this renderer its own material instances, so
                // the tint does not alter shared material assets.
                foreach (Material mat in mr.materials)
                {
                    if (mat.HasProperty(colorPropId))
                    {
                        MeshChangeData data = new MeshChangeData();

                        data.mat = mat;
                        data.baseColor = mat.color;
                        // setColorChangeTint is read only here, so changing it after Awake has no
                        // effect.
                        data.hasColorChange = mat.HasProperty(changeColorPropId) && setColorChangeTint;

                        meshes.Add(data);
                    }
                }
            }
        }
    }

    public override bool UpdateLogic(float deltaTime)
    {
        if (shouldUpdate)
        {
            Color color = GetColor();

            for (int i = 0; i < sprites.Count; i++)
            {
                sprites[i].color = color;
            }

            for (int i = 0; i < meshes.Count; i++)
            {
                // The tint multiplies component-wise, so a white beat color leaves the recorded
                // base color unchanged.
                meshes[i].mat.SetColor(colorPropId, color * meshes[i].baseColor);

                if (meshes[i].hasColorChange)
                {
                    meshes[i].mat.SetColor(changeColorPropId, color * meshes[i].baseColor);
                }
            }

            if (text != null)
            {
                text.color = color;
            }
        }

        return true;
    }

    /// <summary>
    /// Maps a palette step to an array index, and colors must be non-empty. When looping, negatives
    /// become 0 and then wrap: with 3 colors, index 4 gives 1 and -2 gives 0. When not looping, the
    /// index is clamped: index 5 gives 2, so the last color holds.
    /// </summary>
    public int GetColorIndex(int index)
    {
        if (loopColors)
        {
            return Mathf.Max(index, 0) % colors.Length;
        }
        else
        {
            return Mathf.Clamp(index, 0, colors.Length - 1);
        }
    }

    public Color GetColor()
    {
        float t = game.GetCourseTime();

        // Repeated calls at the same course time reuse currentBeatColor, so many targets do not
        // redo the timing queries.
        if (t != currentBeatTime)
        {
            Color c = Color.white;
            int idx = 0;
            float idxBlendT = 0.0f;

            // With an empty palette the result stays white, and the pulse is skipped too because
            // it is nested inside this check.
            if (colors.Length > 0)
            {
                // In beat mode with beatLine -1, idx stays 0 and the blend stays 0, giving a
                // steady colors[startColor].
                if (change == ChangeTime.WITH_BEAT && beatLine >= 0)
                {
                    int beatNum = game.timingHelper.GetBeatNum(beatLine, t);
                    idx = beatNum - startBeat;
                    idxBlendT = 1.0f - game.timingHelper.GetTiming(beatLine, blendTime);
                    // Before startBeat the blend is forced to 1. Example: startBeat 1, beat 0 and
                    // startColor 0 give idx -1, and both A and B map to index 0, so colors[0]
                    // shows steadily.
                    if (beatNum < startBeat)
                    {
                        idxBlendT = 1.0f;
                    }
                }

                if (change == ChangeTime.WITH_POINT_COUNT)
                {
                    idx = game.timingHelper.GetPointCount(t, ref idxBlendT) - 1;
                    // The value GetPointCount writes back is divided by blendTime and clamped to
                    // 0..1. A blendTime of 0 jumps straight to B.
                    idxBlendT = (blendTime == 0.0f) ? 1.0f : Mathf.Clamp01(idxBlendT / blendTime);
                }

                idx += startColor;

                // Blend 0 shows A and blend 1 shows B, the next step. Example: beatNum 3,
                // startBeat 1 and startColor 0 give idx 2, which settles on the color at index 3,
                // wrapped or clamped.
                int colorIdxA = GetColorIndex(idx);
                int colorIdxB = GetColorIndex(idx + 1);
                c = Color.Lerp(colors[colorIdxA], colors[colorIdxB], idxBlendT);

                if (pulse.enabled && pulse.colors.Length > 0)
                {
                    int colorCycle = 0;
                    if (pulse.change == ChangeTime.WITH_BEAT)
                    {
                        int beatNum = game.timingHelper.GetBeatNum(pulse.beatLine, t);
                        // Unlike the palette blend, this timing value is used uninverted. Beats
                        // before pulse.startBeat give no pulse.
                        idxBlendT = game.timingHelper.GetTiming(pulse.beatLine, pulse.pulseDuration);
                        colorCycle = Mathf.Max(beatNum - pulse.startBeat, 0);
                        if (beatNum < pulse.startBeat)
                        {
                            idxBlendT = 0.0f;
                        }
                    }

                    if (pulse.change == ChangeTime.WITH_POINT_COUNT)
                    {
                        game.timingHelper.GetPointCount(t, ref idxBlendT);
                        // Point-count pulses fade over blendTime, not pulseDuration, and a
                        // blendTime of 0 gives no pulse.
                        idxBlendT = (blendTime == 0.0f) ? 0.0f : 1.0f - Mathf.Clamp01(idxBlendT / blendTime);
                    }

                    // The point count then replaces the beat-based pulse color choice, while the
                    // pulse strength still follows pulse.change.
                    if (pulse.colorCycle == ChangeTime.WITH_POINT_COUNT)
                    {
                        float t2 = 0.0f;
                        colorCycle = game.timingHelper.GetPointCount(t, ref t2);
                    }

                    colorCycle = (colorCycle % pulse.colors.Length);
                    // Color.Lerp clamps its factor to 0..1, so a pulseStrength above 1 holds the
                    // full pulse color for longer.
                    c = Color.Lerp(c, pulse.colors[colorCycle], idxBlendT * pulse.pulseStrength);

                }
            }

            currentBeatColor = c;
            currentBeatTime = t;
        }

        return currentBeatColor;
    }
};
