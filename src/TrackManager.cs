using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The track list and the track selected in the menu; on the persistent game object.
public class TrackManager : MonoBehaviour
{
    public TrackInfo[] tracks;

    [HideInInspector]
    public int selectedTrack;

    public int NumTracks()
    {
        return tracks.Length;
    }

    public string GetTrackName(int idx)
    {
        return tracks[idx].name;
    }

    // The label of the track's button.
    public string GetTrackNameFormatted(int idx)
    {
        return tracks[idx].name.ToUpperInvariant();
    }

    // Empty past the last track, where the menu shows its "Soon" entry.
    public string GetTrackId(int idx)
    {
        return (idx >= 0 && idx < tracks.Length) ? tracks[idx].trackId : string.Empty;
    }

    public int GetTrackIndexFromId(string trackId)
    {
        return Array.FindIndex(tracks, t => t.trackId == trackId);
    }

    public void UpdateSelectedTrack(int idx)
    {
        selectedTrack = idx;
    }

    // Next on the finish screen: the menu opens on the following track.
    public void IncrementTrack()
    {
        selectedTrack = Mathf.Min(selectedTrack + 1, tracks.Length - 1);
    }

    // The playing track is the one whose level is the loaded scene, however the level was started.
    int GetPlayTrackIndex()
    {
        string scene = SceneManager.GetActiveScene().name;
        return Array.FindIndex(tracks, t => t.level == scene);
    }

    public string GetPlayTrackId()
    {
        return GetTrackId(GetPlayTrackIndex());
    }

    public string GetPlayTrackName()
    {
        int idx = GetPlayTrackIndex();
        return idx >= 0 ? tracks[idx].name : string.Empty;
    }

    // Each track has its own leaderboard, named by the track id.
    public string GetGameCenterLeaderboardId()
    {
        return GetPlayTrackId();
    }
}
