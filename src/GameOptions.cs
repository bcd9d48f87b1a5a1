/*
 * Holds the player's settings as public fields for other code to read. Each setter writes its
 * value to PlayerPrefs and saves at once. Until LoadOptions runs, the fields hold their inline
 * defaults and skin index 0. The volume setters also pass the new level to the scene's SoundSys.
 * The remembered unmuted volumes let a mute toggle round-trip: muting music at 0.6 stores 0 but
 * keeps 0.6, and unmuting sets 0.6 again.
 */
using UnityEngine;

// The player's options, kept in PlayerPrefs. Its object is the persistent game, which outlives
// scene loads.
public class GameOptions : MonoBehaviour
{
    public float musicVolume = 1f;
    public float soundVolume = 1f;
    public bool showDebugInfo;
    public bool showStats;
    public bool statsDetailed;
    public bool godMode;
    public bool firstPlay = true;

    // Set by the menu for the level it loads.
    [HideInInspector]
    public bool isPracticeMode;

    private int skin;
    // Volumes a mute toggle gives back when turned off.
    private float unmutedMusic = 1f;
    private float unmutedSound = 1f;

    /// <summary>
    /// Every set writes "SkinIdx" to PlayerPrefs and saves. The getter only returns the field that
    /// LoadOptions filled.
    /// </summary>
    public int skinIdx
    {
        get { return skin; }
        set
        {
            skin = value;
            PlayerPrefs.SetInt("SkinIdx", value);
            PlayerPrefs.Save();
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    // SoundSys.Initialize, which bcGame calls next, applies the loaded volumes.
    public void LoadOptions()
    {
        musicVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);
        soundVolume = PlayerPrefs.GetFloat("SoundVolume", 1f);
        // A saved volume of 0 loads as muted, and unmuting then gives full volume 1, since the
        // level from before muting was never stored.
        unmutedMusic = musicVolume > 0f ? musicVolume : 1f;
        unmutedSound = soundVolume > 0f ? soundVolume : 1f;
        showDebugInfo = PlayerPrefs.GetInt("ShowDebugInfo", 0) != 0;
        showStats = PlayerPrefs.GetInt("ShowStats", 0) != 0;
        statsDetailed = PlayerPrefs.GetInt("StatsDetailed", 0) != 0;
        godMode = PlayerPrefs.GetInt("GodMode", 0) != 0;
        // FirstPlay defaults to 1, so a fresh install counts as a first play.
        firstPlay = PlayerPrefs.GetInt("FirstPlay", 1) != 0;
        skin = PlayerPrefs.GetInt("SkinIdx", 0);
    }

    public void SetMusicVolume(float volume)
    {
        musicVolume = volume;
        // Only a non-zero volume becomes the unmute level, so setting 0 keeps the last audible
        // one.
        if (volume > 0f)
        {
            unmutedMusic = volume;
        }
        PlayerPrefs.SetFloat("MusicVolume", volume);
        PlayerPrefs.Save();
        // Needs a SoundSys in the scene, found anew on each call.
        FindObjectOfType<SoundSys>().SetMusicVolume(volume);
    }

    public void SetSoundVolume(float volume)
    {
        soundVolume = volume;
        if (volume > 0f)
        {
            unmutedSound = volume;
        }
        PlayerPrefs.SetFloat("SoundVolume", volume);
        PlayerPrefs.Save();
        FindObjectOfType<SoundSys>().SetSoundVolume(volume);
    }

    // The mute toggles: on mutes, off gives back the volume from before.
    public void UISetMusic(bool mute)
    {
        // Acts only when the toggle disagrees with the current state, e.g. mute = true while
        // musicVolume is already 0 changes and saves nothing.
        if (mute != (musicVolume == 0f))
        {
            SetMusicVolume(mute ? 0f : unmutedMusic);
        }
    }

    public void UISetSound(bool mute)
    {
        if (mute != (soundVolume == 0f))
        {
            SetSoundVolume(mute ? 0f : unmutedSound);
        }
    }

    public void SetShowDebugInfo(bool show)
    {
        showDebugInfo = show;
        SaveBool("ShowDebugInfo", show);
    }

    public void SetShowStats(bool show)
    {
        showStats = show;
        SaveBool("ShowStats", show);
    }

    public void SetStatsDetailed(bool detailed)
    {
        statsDetailed = detailed;
        SaveBool("StatsDetailed", detailed);
    }

    public void SetGodMode(bool enabled)
    {
        godMode = enabled;
        SaveBool("GodMode", enabled);
    }

    public void SetFirstPlay(bool first)
    {
        firstPlay = first;
        SaveBool("FirstPlay", first);
    }

    void SaveBool(string key, bool value)
    {
        // Stored as 1 or 0 to match the != 0 reads in LoadOptions.
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }
}
