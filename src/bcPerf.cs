/*
 * Measures frame timing: a rolling FPS figure, the worst and best instantaneous FPS in a
 * two-second window after a hitch, and a log of up to 100 hitches during a course. UpdateFrame
 * feeds the counters each frame, LogHitch records a hitch frame, LogHitches reports the results,
 * and Reset clears the counters for a new run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class bcPerf : MonoBehaviour
{
    public struct HitchInfo
    {
        public float timeMs;
        public float gameTime;
    }

    public float FPSCounterFPS { get { return _FPSCounterFPS; } }

    public int numHitches { get; private set; }

    /// <summary>
    /// Fixed capacity; hitches past 100 are dropped.
    /// </summary>
    HitchInfo[] hitches = new HitchInfo[100];

    float _FPSCounterFPS = 1;
    float FPSCounterTime = 0;
    int FPSCounterFrames = 0;

    int worstFPS = 0;
    int bestFPS;
    float lastWorstTime = 0;

    bool catchupFrames = false;

    [HideInInspector]
    public float advanceFrameTimeMs = 0.0f;
    [HideInInspector]
    public float physicsTimeMs = 0.0f;

    bcGame game;


    void Awake()
    {
        game = bcGame.GetInstance();
    }

    public void Reset()
    {
        // bestFPS and the stored entries are left as they are; with numHitches at 0, later hitches
        // overwrite from the start.
        worstFPS = 0;
        numHitches = 0;
    }

    public void UpdateFrame(float deltaTime)
    {
        UpdateFPSCounter(deltaTime);
        DoHitchChecking(deltaTime);
    }

    void UpdateFPSCounter(float deltaTime)
    {
        FPSCounterTime += deltaTime;
        FPSCounterFrames++;
        if (FPSCounterTime > 1.0f)
        {
            // Averages over a window just over one second: 61 frames in 1.01 s give about 60.4.
            _FPSCounterFPS = FPSCounterFrames / FPSCounterTime;
            FPSCounterFrames = 0;
            FPSCounterTime = 0;
        }
    }

    void DoHitchChecking(float deltaTime)
    {
        // Instantaneous FPS, truncated: a 0.03 s frame gives 33.
        int fps = (int) (1.0f / deltaTime);

        if (game.GetCourseTime() > 0.1f)
        {
            if (worstFPS == 0 || fps < worstFPS)
                worstFPS = fps;
            if (fps > bestFPS)
                bestFPS = fps;
        }

        // lastWorstTime moves only when LogHitch opens a window, so outside the two seconds after
        // a hitch this clears the extremes every frame.
        if (bcGame.gameTime > lastWorstTime + 2)
        {
            worstFPS = 0;
            bestFPS = 0;
            catchupFrames = false;
        }
    }

    public void LogHitch(float deltaTime)
    {
        // Hitches count only while a level is in progress and after the first 0.1 s of course
        // time.
        if (!game.IsLevelStatus(LevelStatus.IN_PROGRESS))
            return;
        if (game.GetCourseTime() < 0.1f)
            return;
        if (numHitches < hitches.Length)
        {
            hitches[numHitches].timeMs = deltaTime * 1000;
            hitches[numHitches].gameTime = game.GetCourseTime();
            numHitches++;
        }
        // The first hitch after a quiet period opens the window that PrintHitchStats reports.
        if (!catchupFrames)
        {
            catchupFrames = true;
            lastWorstTime = bcGame.gameTime;
        }
    }

    public void PrintHitchStats(ref String s)
    {
        // Appends text only while a hitch window is open.
        if (catchupFrames)
            s += "worst : " + worstFPS + " fps     ( best " + bestFPS + ")";
    }

    public void LogHitches(String levelId)
    {
        if (BuildSettings.DEV_BUILD)
        {
            String s = "PlayTime " + game.GetCourseTime() + "\nHitches " + numHitches;
            for (int i = 0; i < numHitches; i++)
            {
                s += "\n    (" + i + ") " + hitches[i].gameTime.ToString("#,0.00") + "     " + (int)(hitches[i].timeMs) + " ms";
            }
            Debug.Log(s);
        }

        if (numHitches > 0)
        {
            Dictionary<String, String> parameters = new Dictionary<string, string>();

            // sort list

            parameters.Add("numHitches", numHitches.ToString());

            List<HitchInfo> sortedHitchList = new List<HitchInfo>(numHitches);
            for (int i = 0; i < numHitches; i++)
                sortedHitchList.Add(hitches[i]);

            // Sorts in descending order of duration so that the longest hitches come first.
            sortedHitchList.Sort(delegate(HitchInfo x, HitchInfo y)
                {
                    return y.timeMs.CompareTo(x.timeMs);
                });

            for (int i = 0; i < Mathf.Min(3, sortedHitchList.Count); i++)
            {
                // The top three hitches report their course second rounded down plus one; for
                // example, 12.3 becomes 13.
                parameters.Add("gameTimeWithin_" + i, Mathf.FloorToInt(sortedHitchList[i].gameTime + 1).ToString());
            }
            bcAnalytics.LogEventWithParameters(AnalyticEvent.Hitches, levelId, parameters, false);
        }
    }
}
