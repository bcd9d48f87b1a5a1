/*
 * Steps an object's local rotation and position once per beat after startBeat, easing each step
 * with SmoothStep, for an optional limited number of steps. Awake records the starting pose.
 * OnLevelReset restores that pose, then reapplies the pose for the current beat. With
 * triggerOnBeat set, it also restarts a "Beat" animation once per beat window and sends "pass" to
 * the child objects found in Awake.
 */
using System;
using UnityEngine;

// Moves / rotates an object a fixed step per beat (maxSteps, with a startBeat
// delay), blending between steps. Can also play a "Beat" animation and trigger
// child objects on each beat.
public class BeatMover : MovingObject
{
    public bool isActive = true;
    public int startBeat;
    public int maxSteps;
    public float rotateDegs;                // Degrees per beat
    public Vector2 moveVec = Vector2.zero;  // Movement per beat
    public bool skipOffscreenUpdate = true;
    [Range(-1, 9)]
    public int beatLine = -1;
    public float blendTime = 0.15f;
    float initialRot;
    Vector3 initialPos;
    bool initialActive;
    public bool triggerOnBeat;
    public bool triggerOnce;
    float lastTriggerTime = -100.0f;

    Animator anim;
    ParticleExtras particles;
    /// <summary>
    /// Filled only when triggerOnBeat is already set at Awake.
    /// </summary>
    bcGameObject[] gos;

    void Awake()
    {
        this.OnInit();

        game.moverObjs.dirty = true;
        initialPos = this.transform.localPosition;
        initialRot = this.transform.localEulerAngles.z;
        initialActive = isActive;
        anim = GetComponent<Animator>();

        if (triggerOnBeat)
        {
            gos = GetComponentsInChildren<bcGameObject>();
        }
    }

    public override void OnLevelReset()
    {
        isActive = initialActive;
        lastTriggerTime = -100.0f;
        transform.localEulerAngles = new Vector3(0, 0, initialRot);
        transform.localPosition = initialPos;
        // This runs even when the reset leaves the mover inactive, so the pose matches the current
        // beat at once.
        UpdateTransform();
    }

    public override bool UpdateLogic(float deltaTime)
    {
        // With skipOffscreenUpdate, offscreen movers skip updating; unbounded ones use sprite
        // visibility.
        if (skipOffscreenUpdate && this.bounded)
        {
            if (!this.boundsOnScreen)
            {
                // Offscreen movers leave both their pose and their triggers untouched.
                return false;
            }
        }
        else if (skipOffscreenUpdate && (spriteRender != null) && !spriteRender.isVisible)
        {
            return false;
        }

        if (isActive)
        {
            UpdateTransform();
        }
        return true;
    }

    void UpdateTransform()
    {
        float t = game.timingHelper.GetTiming(beatLine, blendTime);
        int idx = Mathf.Max(game.timingHelper.GetBeatNum(beatLine, game.GetCourseTime()) - startBeat, 0);
        // maxSteps 0 means unlimited. Past maxSteps the transform keeps its last written pose, and
        // idx 0 writes nothing.
        bool hasOffset = (idx > 0) && ((idx <= maxSteps) || (maxSteps == 0));

        if (hasOffset)
        {
            if (rotateDegs != 0)
            {
                // Eases from the previous step to this one as t falls. Example: 90 degrees per
                // beat at idx 3 turns from 180 to 270 past initialRot.
                float res = initialRot + Mathf.SmoothStep((idx - 1) * rotateDegs, idx * rotateDegs, 1.0f - t);
                transform.localEulerAngles = new Vector3(0, 0, res);
            }

            if (moveVec != Vector2.zero)
            {
                Vector3 pos = initialPos;
                pos.x += Mathf.SmoothStep((idx - 1) * moveVec.x, idx * moveVec.x, 1.0f - t);
                pos.y += Mathf.SmoothStep((idx - 1) * moveVec.y, idx * moveVec.y, 1.0f - t);
                transform.localPosition = pos;
            }
        }


        if (triggerOnBeat)
        {
            if (beatLine >= 0 && t > 0.0f)
            {
                float time = game.GetCourseTime();
                // Fires at most once within blendTime of the last trigger.
                if (time > lastTriggerTime + blendTime)
                {
                    if (anim)
                    {
                        anim.Play("Beat", 0, 0);
                    }

                    if (gos != null)
                    {
                        foreach (bcGameObject go in gos)
                        {
                            go.OnTriggered("pass");
                        }
                    }

                    lastTriggerTime = time;

                    if (triggerOnce)
                    {
                        // Pushing the last trigger time far ahead stops further triggers until
                        // OnLevelReset.
                        lastTriggerTime += 100000.0f;
                    }
                }
            }
        }
    }

    public override void OnTriggered(string triggerMsg)
    {
        // Any trigger message activates the mover. Only OnLevelReset, by restoring initialActive,
        // can make it inactive again.
        isActive = true;
    }
}
