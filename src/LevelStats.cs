/*
 * Caches one Stats per track id, read on first request from PlayerPrefs key "Stats_" + id as JSON,
 * or created empty when no entry exists. The Inc and Set methods change only the cached object.
 * Nothing reaches PlayerPrefs until WriteToPrefs is called for that track, so Reload discards
 * unwritten changes. The totals walk TrackManager's track list, which loads every listed track's
 * stats and leaves out entries for ids not in that list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

// Per-track play statistics kept in PlayerPrefs (one JSON entry per track id); on the persistent
// game object.
public class LevelStats : MonoBehaviour
{
    public class Stats
    {
        // Best percents, 0..100.
        public int completionPercent;
        public int practiceCompletionPercent;
        // Best stars of a full run.
        public int numStars;
        public int numAttempts;
        // Seconds.
        public int totalTimePlayed;
        public int numDeaths;
        public int numJumps;
        public int numSquaresChanged;
        public int numCompletions;
        public int numPracticeCompletions;
        public bool practiceHintShown;
    }

    const string kPrefPrefix = "Stats_";

    // Filled from PlayerPrefs as tracks are first asked for.
    private Dictionary<string, Stats> stats = new Dictionary<string, Stats>();
    private TrackManager trackMgr;

    void Awake()
    {
        trackMgr = FindObjectOfType<TrackManager>();
    }

    public Stats GetLevelStats(string trackId)
    {
        Stats s;
        if (!stats.TryGetValue(trackId, out s))
        {
            string json = PlayerPrefs.GetString(kPrefPrefix + trackId, string.Empty);
            // Json.NET fills fields by name; a field absent from the stored JSON keeps its default
            // of 0 or false.
            s = json == string.Empty ? new Stats() : JsonConvert.DeserializeObject<Stats>(json);
            // A new record is cached too, so later increments land on the object that WriteToPrefs
            // serializes.
            stats[trackId] = s;
        }
        return s;
    }

    public void WriteToPrefs(string trackId)
    {
        // Goes through GetLevelStats, so writing a track that was never read stores an empty
        // record.
        PlayerPrefs.SetString(kPrefPrefix + trackId, JsonConvert.SerializeObject(GetLevelStats(trackId)));
        PlayerPrefs.Save();
    }

    // Drops what was read, so every track is read again (after the prefs were wiped).
    public void Reload()
    {
        stats.Clear();
    }

    int Total(Func<Stats, int> value)
    {
        int total = 0;
        // Relies on trackMgr from Awake.
        foreach (TrackInfo track in trackMgr.tracks)
        {
            total += value(GetLevelStats(track.trackId));
        }
        return total;
    }

    public int GetTotalStars()          { return Total(s => s.numStars); }
    public int GetTotalPlays()          { return Total(s => s.numAttempts); }
    public int GetTotalDeaths()         { return Total(s => s.numDeaths); }
    public int GetTotalSquaresChanged() { return Total(s => s.numSquaresChanged); }
    public int GetTotalSeconds()        { return Total(s => s.totalTimePlayed); }
    public int GetTotalJumps()          { return Total(s => s.numJumps); }
    /// <summary>
    /// Counts tracks with at least one full completion, not the completions themselves; practice
    /// completions do not count.
    /// </summary>
    public int GetLevelsComplete()      { return Total(s => s.numCompletions > 0 ? 1 : 0); }

    public void IncAttempts(string trackId)                 { GetLevelStats(trackId).numAttempts++; }
    public void IncTime(string trackId, int seconds)        { GetLevelStats(trackId).totalTimePlayed += seconds; }
    public void IncJumps(string trackId, int jumps)         { GetLevelStats(trackId).numJumps += jumps; }
    public void IncSquaresChanged(string trackId, int num)  { GetLevelStats(trackId).numSquaresChanged += num; }
    public void IncDeaths(string trackId)                   { GetLevelStats(trackId).numDeaths++; }

    public void IncCompletions(string trackId, bool practice)
    {
        Stats s = GetLevelStats(trackId);
        if (practice)
        {
            s.numPracticeCompletions++;
        }
        else
        {
            s.numCompletions++;
        }
    }

    // Keeps the best value; true when the new one beats it.
    static bool KeepBest(ref int best, int value)
    {
        // Only a strict rise counts: with a best of 40, a value of 55 sets 55 and returns true,
        // while 40 again keeps 40 and returns false.
        bool beaten = value > best;
        best = Mathf.Max(best, value);
        return beaten;
    }

    public bool SetPercent(string trackId, int percent)
    {
        // The ref reaches the field of the cached object, so the new best lands in the cache.
        return KeepBest(ref GetLevelStats(trackId).completionPercent, percent);
    }

    public bool SetPracticePercent(string trackId, int percent)
    {
        return KeepBest(ref GetLevelStats(trackId).practiceCompletionPercent, percent);
    }

    public void SetStars(string trackId, int stars)
    {
        // The result is dropped, so stars never report a new best.
        KeepBest(ref GetLevelStats(trackId).numStars, stars);
    }

    public void SetPracticeHintShown(string trackId, bool shown)
    {
        GetLevelStats(trackId).practiceHintShown = shown;
    }
}
