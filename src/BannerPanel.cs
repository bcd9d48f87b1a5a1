using TMPro;

// The achievement toast; Achievements queues the banners and times them.
public class BannerPanel : bcMenu
{
    public TMP_Text nameText;
    public TMP_Text descriptionText;

    public void Show(int achievementIdx)
    {
        Show(false, MenuTransition.ANIM);
        Achievement achv = FindObjectOfType<Achievements>().GetAchievement(achievementIdx);
        nameText.text = achv.name;
        // postDesc is the description worded for an achievement already earned.
        descriptionText.text = achv.postDesc;
    }

    public void Hide()
    {
        // Without an animator there is no hide animation, so it goes at once.
        if (anim != null)
        {
            Hide(MenuTransition.ANIM);
        }
        else
        {
            Deactivate();
        }
    }
}
