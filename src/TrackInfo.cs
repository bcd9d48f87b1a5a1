using System;
using UnityEngine;

// One entry of the track list that the persistent game's TrackManager holds.
[Serializable]
public class TrackInfo
{
    public string trackId;
    public string name;
    // Name of the level's scene.
    public string level;
    public Sprite thumb;
    // The achievement that unlocks the track; empty for none.
    public string achievementId = string.Empty;
    public bool startUnlocked;
    // Set by TrackSelectMenu from startUnlocked and the achievement.
    [HideInInspector]
    public bool isUnlocked;
}
