/*
 * Drives one block of the level grid: it takes its start position and sprite color on init,
 * restores them on each level reset, and on each tick moves falling or timed blocks, plays enter,
 * wiggle and infection effects while on camera, and reacts to player touches. Touches, breaking
 * and landing feed back into the LevelGrid, and outline sprites are built as a child object whose
 * renderer is switched together with the block sprite. Visibility and culling are packed into one
 * flag field so that either can hide the renderers.
 */
using UnityEngine;
using System;

public class GridPoint : bcGameObject
{
    //
    // member variables
    //
    
    public int fallPlayerDist = -100;
    public float gravity = 20.0f;       // 20 was good for 1 tile. need 40 for 2 tiles, 60 for 3, and so on.
    /// <summary>
    /// -1 means no beat tint; any other value indexes LevelGrid's beat colors, which multiply the
    /// initial sprite color.
    /// </summary>
    public int beatColorIdx = -1;
    public BlockType type;
    public bool isDynamic;
    public bool fallOnTouch;                    // fall when the player first touches
    public bool flipped;
    public bool wiggleOnTouch;
    public bool specialTouch;

    /// <summary>
    /// Position and velocity of the block, advanced by Tick while falling and passed by reference
    /// to a timed block, which may change it.
    /// </summary>
    protected PlayerState state;
    /// <summary>
    /// Cleared when a dynamic block lands, which stops further falling ticks until the next level
    /// reset.
    /// </summary>
    bool isMoveActive = true;
    /// <summary>
    /// Infection progress from 0 to 1: 0 means not infected, 0.01 starts the fade, and 1 means
    /// fully colored with the touches to neighbors already sent.
    /// </summary>
    float infected = 0;
    public bool setSpriteColor = true;

    Vector2 lastPos;
    Color initColor = Color.white;

    private const bool DISABLE_CULLING = true;

    private const string outlineObjName = "GridOutline";

    protected bcContactAction contactAction;
    protected TimeTrigger touchTrigger;
    protected SpriteRenderer sprite;
    protected SpriteRenderer outlineSprite;
    protected LevelGrid grid;
    protected ZipLine zipLine;
    protected TimedBlock timedBlock;
    
    // blockFlags

    BlockFlags blockFlags;

    /// <summary>
    /// Both properties read and write a single bit of blockFlags and leave the other bits
    /// unchanged.
    /// </summary>
    private bool visible        { get { return ((blockFlags & BlockFlags.VISIBLE) != 0); }      set { if (value) blockFlags |= BlockFlags.VISIBLE; else blockFlags &= ~BlockFlags.VISIBLE; } }
    private bool culled         { get { return ((blockFlags & BlockFlags.CULLED) != 0); }       set { if (value) blockFlags |= BlockFlags.CULLED; else blockFlags &= ~BlockFlags.CULLED; } }

    private static Garletec2dMesh referenceMesh;        // use this reference mesh to create all others in LevelGrid
    private static Material referenceMat;

    /// <summary>
    /// Placed position captured in OnInit; every reset restarts the state from here.
    /// </summary>
    Vector2 initPos;
    Color infectedColor = new Color(0.15f, 0.15f, 0.12f);
    bool touched;
    bool falling;
    bool enterInProgress = false;
    /// <summary>
    /// A negative value means no wiggle is running; a touch sets it to 0 and UpdateLogic ramps it
    /// to 1.
    /// </summary>
    float wiggleTime = -1.0f;

    /// <summary>
    /// Caches child and sibling components and the level grid, and marks the grid object list
    /// dirty. Start blocks hide their sprite here, and the visible flag is taken from the sprite so
    /// that the first SetSpriteVisible call compares against the real renderer state.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        contactAction = GetComponentInChildren<bcContactAction>();
        touchTrigger = GetComponentInChildren<TimeTrigger>();
        timedBlock = GetComponent<TimedBlock>();
        zipLine = GetComponent<ZipLine>();

        game.gridObjs.dirty = true;
        grid = game.levelGrid;

        initPos = transform.position;
        state.pos = initPos;
        
        sprite = GetComponentInChildren<SpriteRenderer>();

        if (sprite)
        {
            initColor = sprite.color;

            if ( type == BlockType.START )
            {
                sprite.enabled = false;
            }
            visible = sprite.enabled;
        }
    }

    /// <summary>
    /// Returns the block to its placed state. Solid blocks without a beat index are given index 0,
    /// and because the field itself is changed, the tint stays on later resets. The timed block may
    /// rewrite the newly initialised state before the transform and lastPos are synced to it.
    /// </summary>
    public override void OnLevelReset()
    {
        touched = false;
        falling = false;
        doUpdate = true;
        isMoveActive = true;
        infected = 0;
        wiggleTime = -1.0f;

        if (sprite)
        {
            if (type == BlockType.SOLID && beatColorIdx == -1)
                beatColorIdx = 0;
            if (beatColorIdx != -1)
                sprite.color = initColor * grid.GetGridBeatColor(beatColorIdx);
            else
                sprite.color = initColor;

            
            if ( type != BlockType.CHECKPOINT && type != BlockType.START && type != BlockType.END )
            {
                SetSpriteVisible(true); // checkpoint and start block visibility is handled elsewhere
            }
        }

        bool prewarming = false;
        SetCulled(!game.gameCamera.IsOnCameraX(state.pos.x, 1.0f, ref prewarming));
        
        state.Init(initPos, gravity);
        
        if (timedBlock)
        {
            timedBlock.OnLevelReset(ref state, game);
        }

        transform.position = state.pos;
        lastPos = state.pos;
    }

    public ZipLine GetZipLine()
    {
        return zipLine;
    }
    public virtual bool IsStatic()
    {
        return !isDynamic;
    }
    /// <summary>
    /// Solid, bounce and gravity-flip blocks count as solid; only these wiggle when touched.
    /// </summary>
    public bool IsSolidType()
    {
        return (type == BlockType.SOLID || type == BlockType.BOUNCE || type == BlockType.GRAVITY_FLIP);
    }
    /// <summary>
    /// True after any touch or once infection has begun, until the next level reset.
    /// </summary>
    public bool WasTouchedOrChanged()
    {
        return touched || infected > 0;
    }

    /// <summary>
    /// Returns early when nothing changes; renderers turn on only if the block is visible and not
    /// culled.
    /// </summary>
    public void SetSpriteVisible(bool visible)
    {
        if (this.visible == visible)
            return;

        this.visible = visible;

        SetRenderersEnabled(visible && !culled );
    }

    public void SetCulled(bool culled)
    {
        culled = false;

        if (this.culled == culled)
            return;

        this.culled = culled;

        SetRenderersEnabled(visible && !culled);
    }

    /// <summary>
    /// Switches the block sprite and, if one has been built, the outline sprite together.
    /// </summary>
    void SetRenderersEnabled(bool enabled)
    {
        if (sprite)
            sprite.enabled = enabled;
        if (outlineSprite)
            outlineSprite.enabled = enabled;
    }

    private void OnDrawGizmos()
    {
    }

    //*********************************************************************************************

    public GameObject CreateOutlineObject()
    {
        // The outline child is found again later by this name, so HasOutline, SetOutlineVisible
        // and CreateOutlineSprite all depend on it.
        GameObject go = new GameObject(outlineObjName);
        go.AddComponent<SpriteRenderer>();
        // DontSave keeps the generated child out of saved scenes.
        go.hideFlags = HideFlags.DontSave;

        go.transform.parent = transform;
        // A small negative z offsets the outline from the block along the depth axis.
        go.transform.localPosition = new Vector3(0, 0, -0.1f);
        go.transform.localScale = Vector3.one;
        return go;
    }

    /// <summary>
    /// Picks an outline sprite and rotation from how many edges are flagged and which ones, reusing
    /// the existing outline child if there is one. The base orientations are: one edge on the left,
    /// three edges with bottom missing, two opposite edges left and right, and a corner of top and
    /// left; every other case rotates these in 90 degree steps. A forced outline sprite overrides
    /// this choice and resets the local rotation. With no edges flagged, no sprite is assigned and
    /// the rotation is zero.
    /// </summary>
    public void CreateOutlineSprite(bool left, bool top, bool right, bool bottom, Color color, LevelGrid.OutlineSprites sprites, GridPointForceOutline forceOutline)
    {
        GameObject outlineObj = null;
        SpriteRenderer renderer = null;

        Transform t = transform.FindChild(outlineObjName);
        if (t)
        {
            outlineObj = t.gameObject;
            renderer = outlineObj.GetComponent<SpriteRenderer>();;
        }
        else
        {
            outlineObj = CreateOutlineObject();
            renderer = outlineObj.GetComponent<SpriteRenderer>();;
        }

        // Counts flagged edges from 0 to 4; for example, left and top give 2, which chooses the
        // corner sprite at 0 degrees.
        int filledIn = (left ? 1 : 0) + (top ? 1 : 0) + (right ? 1 : 0) + (bottom ? 1 : 0);

        float rotZ = 0;
        if (renderer != null)
        {
            // Sorting order 1 draws the outline above renderers at the default order 0 in the same
            // layer.
            renderer.sortingOrder = 1;
            renderer.color = color;

            if (sprites.mat != null)
                renderer.sharedMaterial = sprites.mat;

            if (forceOutline)
            {
                renderer.sprite = forceOutline.outlineSprite;
                outlineObj.transform.localRotation = Quaternion.identity;
            }
            else
            {
                if (filledIn == 1)
                {
                    renderer.sprite = sprites.oneLine;

                    // Exactly one edge is set here, so at most one of these assignments applies.
                    if (bottom) rotZ = 90;
                    if (right) rotZ = 180;
                    if (top) rotZ = 270;
                }
                if (filledIn == 4)
                {
                    renderer.sprite = sprites.four;
                }
                if (filledIn == 3)
                {
                    renderer.sprite = sprites.three;

                    // The missing edge sets the rotation: missing right gives 90, top 180, left
                    // 270 and bottom 0.
                    if (!right) rotZ = 90;
                    if (!top) rotZ = 180;
                    if (!left) rotZ = 270;
                }
                if (filledIn == 2)
                {
                    if ((left && right) || (top && bottom))
                    {
                        renderer.sprite = sprites.twoSplit;

                        // Left and right keep 0 degrees; top and bottom turn the split sprite by
                        // 270.
                        if (top) rotZ = 270;
                    }
                    else
                    {
                        renderer.sprite = sprites.twoCorner;

                        if (bottom && left) rotZ = 90;
                        if (right && bottom) rotZ = 180;
                        if (top && right) rotZ = 270;
                    }
                }


                // eulerAngles sets the world rotation, so the outline's orientation does not
                // follow a rotated parent.
                outlineObj.transform.eulerAngles = new Vector3(0, 0, rotZ);
            }
        }

        // Stored so that SetRenderersEnabled can toggle the outline together with the block.
        outlineSprite = renderer;
    }

    public bool HasOutline()
    {
        // The Transform converts to bool, which is true when a child with the outline name exists.
        return transform.FindChild(outlineObjName);
    }

    public void SetOutlineVisible(bool visible)
    {
        Transform t = transform.FindChild(outlineObjName);
        if (t != null)
        {
            GameObject outlineObj = t.gameObject;
            if (outlineObj)
            {
                SpriteRenderer renderer = outlineObj.GetComponent<SpriteRenderer>();
                if (renderer)
                    renderer.enabled = visible;
            }
        }
    }

    /// <summary>
    /// Other blocks report their simulated position, which moves while falling.
    /// </summary>
    public virtual Vector2 GetPos()
    {
        // timedBlocks use intitial pos since their transform is not set
        if (timedBlock)
            return initPos;

        return state.pos;
    }

    public Vector2 GetStaticPos()
    {
        return initPos;
    }

    /// <summary>
    /// Per-tick update that returns true to stay on the update list. It runs the timed block,
    /// handles camera prewarming and the update distance cut-off, decides on and runs falling, and
    /// on camera computes a display position and color that include the enter, wiggle and infection
    /// effects.
    /// </summary>
    public override bool UpdateLogic(float deltaTime)
    {
        if (timedBlock)
        {
            timedBlock.UpdateGridPoint(ref state, deltaTime);
        }

        bool prewarming = false;
        bool onCamera = game.gameCamera.IsOnCameraX(state.pos.x, 1.0f, ref prewarming);
        // While the camera reports prewarming, the block is culled and doUpdate is cleared.
        if (prewarming)
        {
            SetCulled(true);
            doUpdate = false;
        }
        else
        {
            SetCulled(false);
        }

        // position relative to player
        float playerRelX = state.pos.x - bcGame.player.GetCenterPos(false).x;

        // Blocks further right of the player than maxUpdateDist skip the rest of the tick. A
        // non-timed block, or a timed block whose x acceleration and initial x velocity are both
        // at most zero, also sets tickUpdateDone.
        if ( playerRelX > grid.maxUpdateDist)
        {
            if (!timedBlock)
            {
                bcGame.tickUpdateDone = true;   // non-timed blocks mean we can exit the update after they are done
            }
            else if (timedBlock.accel.x <= 0.0f && timedBlock.initialVel.x <= 0.0f)
            {
                bcGame.tickUpdateDone = true;   // if this timed block is not moving in a way that can get it further forward from player, it's ok to exit update
            }

            return true;
        }

        // A fallPlayerDist at its default of -100 or below disables distance-triggered falling.
        // Otherwise a static block starts falling only once it is left of the player and more than
        // that distance behind; with -3, for example, it falls when playerRelX drops below -3.
        // Dynamic blocks check the distance at any position.
        if (fallPlayerDist > -100)
        {
            if (isDynamic || playerRelX < 0)        // don't update falling unless we've passed the player
            {
                if (playerRelX < fallPlayerDist)
                    falling = true;
            }
        }

        // Once falling starts it continues until the level reset; isMoveActive also ends it for
        // dynamic blocks that have landed.
        if (falling && isMoveActive)
        {
            state.Tick(deltaTime);
            if (isDynamic)
            {
                // Collision runs in grid space, so the grid offset is removed first and added back
                // afterwards, and onTouchEnabled is off for the duration of the check.
                state.pos -= grid.gridOffset;
                grid.onTouchEnabled = false;
                // A collision or zero velocity lands the block: it stops moving and registers
                // itself as a temporary square of its type at its truncated grid cell.
                if (grid.CheckCollision(ref state, null) || state.vel == Vector2.zero)
                {
                    isMoveActive = false;
                    grid.SetTempGridSq((int)state.pos.x, (int)state.pos.y, type, this);
                }
                state.pos += grid.gridOffset;
                grid.onTouchEnabled = true;
            }
        }

        // only do graphics updates when active on camera
        if (onCamera)
        {
            Vector2 pos = state.pos;

            Color color = initColor;
            if (beatColorIdx != -1)
                color = initColor * grid.GetGridBeatColor(beatColorIdx);

            float screenX = game.gameCamera.GetScreenX(state.pos.x);
            // With fallAtScreenEdge set, a block starts falling once it passes screen x -0.8.
            if ( grid.fallAtScreenEdge && !falling )
            {
                if (screenX < -0.8f)
                    falling = true;
            }

            if (grid.gridFX)
            {
                // The enter effect is per column and is looked up by the block's initial x.
                GridMoveFX moveFX = grid.gridFX.GetMoveFX((int)initPos.x);
                // enter in progress, continue if offscreen
                if ((moveFX != null && screenX >= 1.0f) || enterInProgress)
                {
                    // want really fast tweening after enter has passed
                    if (screenX > moveFX.cameraX)
                    {
                        // fxTime is the distance past moveFX.cameraX in screen units, clamped to
                        // 0..1, and the block is lowered like a body under constant acceleration.
                        // For example, endVel 2, accel 4 and fxTime 0.5 give velocity 0, and pos.y
                        // drops by 0.5.
                        float fxTime = UnityEngine.Mathf.Clamp01(screenX - moveFX.cameraX);

                        float velocity = moveFX.endVel - (fxTime * moveFX.accel);

                        pos.y -= velocity * fxTime + 0.5f * moveFX.accel * (fxTime * fxTime);

                        // Keeps the effect running after screenX falls below 1, until the block
                        // moves back past cameraX.
                        enterInProgress = true;

                        if (moveFX.alphaFade)
                        {
                            // Alpha is scaled by 1 minus fxTime divided by the remaining gap to
                            // screen x 1.1.
                            color.a *= UnityEngine.Mathf.Clamp01(1.0f - (fxTime / (1.1f - screenX)));
                        }
                    }
                    else if (enterInProgress)
                        enterInProgress = false;
                }
            }

            if (!falling)
            {
                if (wiggleTime >= 0)
                {
                    // wiggleTime goes from 0 to 1 in a quarter second and then holds at 1. The
                    // cosine offset is full at the start and zero at the end; a touch wiggle
                    // pushes the block down, and otherwise a headbutt pushes it up.
                    wiggleTime = Mathf.Clamp01(wiggleTime + deltaTime * 4.0f);
                    if (wiggleOnTouch)
                    {
                        pos.y -= Mathf.Cos(wiggleTime * Mathf.PI * 0.5f) * grid.touchWiggle;
                    }
                    else
                    {
                        pos.y += Mathf.Cos(wiggleTime * Mathf.PI * 0.5f) * grid.headbuttWiggle;
                    }
                }
            }

            // The transform is written only when the display position has changed.
            if (pos != lastPos)
            {
                lastPos = pos;
                transform.position = pos;
            }

            if (setSpriteColor)
            {        
                // Infection fades from the beat color to infectedColor in about a sixth of a
                // second; at 1 the else branch stops resetting the color, so the block keeps the
                // infected color.
                if (grid.infectBlocks && infected > 0 && infected < 1)
                {
                    // fade to solid color
                    infected = Mathf.Clamp01(infected + deltaTime * 6.0f);

                    if (sprite != null)
                        sprite.color = Color.Lerp(color, infectedColor, infected);

                    // trigger other blocks after turning all black
                    if ( infected == 1)
                    {
                        // Grid cells come from truncating the offset-corrected position; the
                        // touches go to the cells left of, below and above this block, but not to
                        // its right.
                        int x = (int) (state.pos.x - grid.gridOffset.x);
                        int y = (int) (state.pos.y - grid.gridOffset.y);
                        game.levelGrid.SendOnTouch(x-1,y, 0);
                        game.levelGrid.SendOnTouch(x,y-1,0);
                        game.levelGrid.SendOnTouch(x,y+1,0);
                    }
                }
                else if (infected < 1 && sprite != null)
                    sprite.color = color;
            }
        }

        return true;
    }

    /// <summary>
    /// Starts infection only once, when infection has not begun and a sprite exists: it sets 0.01
    /// so that the fade in UpdateLogic picks it up, and chooses the touch color and material.
    /// </summary>
    public virtual void OnInfected()
    {                  
        if (infected < 0.01f && sprite != null ) 
        {
            infected = 0.01f;

            infectedColor = grid.GetTouchColor(specialTouch);
            if (grid.touchedMat != null)
                sprite.sharedMaterial = grid.touchedMat;
        }
    }

    /// <summary>
    /// Called with the player's vertical speed. Breaking is tested on every touch, while coloring,
    /// effects, triggers, falling and wiggle run only on the first touch since the last reset.
    /// </summary>
    public virtual void OnTouch(float verticalSpeed)
	{
        if (type == BlockType.BREAKABLE)
        {
            // A breakable block breaks when the speed magnitude exceeds breakSpeed, or always if
            // the player always breaks blocks; it then hides its sprite and marks its grid cell as
            // used.
            if (Mathf.Abs(verticalSpeed) > grid.breakSpeed || bcGame.player.AlwaysBreakBlocks() )
            {
                SetSpriteVisible(false);
                Vector2 pos = GetPos();
                int x = (int) (pos.x - grid.gridOffset.x);
                int y = (int) (pos.y - grid.gridOffset.y);
                grid.SetGridUsed(x, y);
            }
        }

        if (!touched)
        {
            touched = true;

            if (grid.infectBlocks)
            {
                OnInfected();
            }
            else if (sprite)
            {
                // Without infection, a touched material takes precedence over a touch color.
                if (grid.touchedMat != null)
                    sprite.sharedMaterial = grid.touchedMat;
                else if (grid.colorOnTouch)
                    sprite.color = grid.GetTouchColor(specialTouch);
            }

            if (type == BlockType.BOUNCE || type == BlockType.GRAVITY_FLIP)
            {
                grid.PlayFX(GetPos(), type, flipped);
            }
            if (type == BlockType.TRAMPOLINE)
            {
                grid.PlayFX(GetPos(), type, flipped);
            }

            if (contactAction)
                contactAction.OnPlayerContact(10);

            if (touchTrigger)
                touchTrigger.OnTouch();

            if (fallOnTouch)
                falling = true;

            // A positive vertical speed or wiggleOnTouch starts a wiggle, but only for solid
            // types; UpdateLogic picks the direction from wiggleOnTouch.
            if (verticalSpeed > 0 || wiggleOnTouch)
            {
                if ( IsSolidType() )
                {
                    wiggleTime = 0;
                }
            }
        }
    }

    public override void OnTriggered( String triggerMsg )
    {
    }
}
