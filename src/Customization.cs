using System;
using UnityEngine;

// The runner's skins and their lock state; on the persistent game object.
public class Customization : MonoBehaviour
{
    [Serializable]
    public class SkinInfo
    {
        public string name;
        public Sprite thumb;
        public Texture texture;
        // Indices of PlayerModel's attached objects that the skin shows.
        public int[] attachments;
        // The achievement that unlocks the skin; empty for none.
        public string achievementId = string.Empty;
        // Hidden skins are not offered and not counted.
        public bool hide;
        public bool startUnlocked;
        [HideInInspector]
        public bool isUnlocked;
        // Unlocked by an achievement and not yet seen on the character screen.
        [HideInInspector]
        public bool isNew;
    }

    const string kSeenPref = "SkinSeen_";

    public SkinInfo[] skins;

    public Texture GetTexture(int skinIdx)
    {
        return skins[skinIdx].texture;
    }

    public int[] GetAttachments(int skinIdx)
    {
        return skins[skinIdx].attachments;
    }

    public void SetSkinLockStatus()
    {
        var achievements = FindObjectOfType<Achievements>();
        foreach (SkinInfo skin in skins)
        {
            skin.isUnlocked = IsUnlocked(skin, achievements);
            skin.isNew = skin.isUnlocked && !skin.startUnlocked && PlayerPrefs.GetInt(kSeenPref + skin.name, 0) == 0;
        }
    }

    // The character screen clears a skin's new mark once the player has seen it.
    public void SetSkinSeen(int skinIdx)
    {
        skins[skinIdx].isNew = false;
        PlayerPrefs.SetInt(kSeenPref + skins[skinIdx].name, 1);
    }

    public int GetNumNewUnlocked()
    {
        return Array.FindAll(skins, s => !s.hide && s.isNew).Length;
    }

    public int GetNumSkinsUnlocked()
    {
        var achievements = FindObjectOfType<Achievements>();
        return Array.FindAll(skins, s => !s.hide && IsUnlocked(s, achievements)).Length;
    }

    public int GetNumVisibleSkins()
    {
        return Array.FindAll(skins, s => !s.hide).Length;
    }

    // A skin whose achievement the free build lacks stays locked, as Achievements skips it.
    static bool IsUnlocked(SkinInfo skin, Achievements achievements)
    {
        return skin.startUnlocked || (skin.achievementId != string.Empty
            && achievements.GetAchievementIndex(skin.achievementId) >= 0
            && achievements.IsUnlocked(skin.achievementId));
    }
}
