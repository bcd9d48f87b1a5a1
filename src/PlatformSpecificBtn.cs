/*
 * Shows or hides a button by build type and runtime platform, both when it starts and whenever
 * RefreshAllButtons is called.
 */
using UnityEngine;

public class PlatformSpecificBtn : MonoBehaviour
{
    public enum Platforms
    {
        All,
        IOS,
        IOS_GameCenter,
        Android,
    }

    public Platforms platform;

    public bool devOnly;

    public bool freeOnly;
    public bool androidFreeOnly;

    private void Awake()
    {
    }

    private void Start()
    {
        this.RefreshState();
    }

    public static void RefreshAllButtons()
    {
        // FindObjectsOfTypeAll also returns inactive objects, so buttons hidden earlier are
        // checked again.
        var btns = Resources.FindObjectsOfTypeAll<PlatformSpecificBtn>();
        foreach (var btn in btns)
        {
            btn.RefreshState();
        }
    }

    public void RefreshState()
    {
        if(this.androidFreeOnly)
        {
            if (!BuildSettings.FREE_VERSION || Application.platform != RuntimePlatform.Android)
            {
                this.gameObject.SetActive(false);
            }
        }

        // freeOnly is tested before devOnly. Failing either one hides the button and skips the
        // platform check.
        if (this.freeOnly && !BuildSettings.FREE_VERSION)
        {
            this.gameObject.SetActive(false);
        }
        else if (this.devOnly && !BuildSettings.DEV_BUILD)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            switch (this.platform)
            {
                // Game Center buttons need both an iPhone player and GameCenter.ShouldShowButtons.
                // For All the switch changes nothing, so the button keeps its current active
                // state.
                case Platforms.IOS_GameCenter:
                    var showGameCenter = Application.platform == RuntimePlatform.IPhonePlayer && GameCenter.ShouldShowButtons();
                    this.gameObject.SetActive(showGameCenter);
                    return;
                case Platforms.IOS:
                    this.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
                    return;
                case Platforms.Android:
                    this.gameObject.SetActive(Application.platform == RuntimePlatform.Android);
                    return;
            }
        }
    }
}
