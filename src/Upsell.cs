using System;
using UnityEngine;

// Upgrade-offer screen (free version asks the player to buy the full game).
// Loaded from Resources; fades in a dimmer and slides the content into view.
// Records the load count at which it was last shown.
public class Upsell : MonoBehaviour
{
    const string lastShowPref = "LastUpsellShow";
    const string resourceName = "UpsellCanvas";

    public Vector3 offscreenPos = new Vector3(0, -600, 0);
    public GameObject content;
    public CanvasGroup dimmer;
    System.Action closedAction;

    static Garletec.EasingFunction fx;


    public static int GetLastShow()
    {
        // Defaults to 0 when the upsell has never been shown.
        return PlayerPrefs.GetInt(lastShowPref, 0);
    }

    public static void Show(Action closedAction = null)
    {
        // A fresh instance is made from Resources on each call; OnClose destroys it.
        GameObject upsell = (GameObject)Instantiate(Resources.Load(resourceName));

        upsell.GetComponent<Upsell>().closedAction = closedAction;
    }

    void OnEnable()
    {
        bcAnalytics.LogEvent(AnalyticEvent.ViewUpsell);

        // Stores the load count rather than a flag, so callers can space shows out by the number
        // of loads since the last one.
        PlayerPrefs.SetInt(lastShowPref, MenuMgr.GetNumLoads());

        bcGame.instance.ads.EndBannerPlacement(false);

        // Starts offscreen so the content does not appear in place for a frame before the tween
        // starts.
        content.transform.position = offscreenPos;

        // Run the tween after object is fully loaded so the final dest position is set correctly.
        Garletec.Async.WaitOneFrame(this, () =>
        {
            Garletec.Utils.TweenValue(this, 0.0f, 1.0f, null, 0.35f, (a) => { dimmer.alpha = a; });
            Garletec.Utils.TweenValue(this,
                offscreenPos, Vector3.zero, (x) => { return bcUtil.SnappyOvershootLerp(0.0f, 1.0f, x); }, 0.75f,
                (pos) => { content.transform.localPosition = pos; });
        });
    }

    public void OnClose()
    {
        // Runs the close callback before the object is destroyed.
        Garletec.Async.SafeCall(closedAction);
        Destroy(gameObject);
    }

    public void OpenAppStore()
    {
        bcAnalytics.LogEvent(AnalyticEvent.UpsellClicked);

        EtcUtils etcUtil = FindObjectOfType<EtcUtils>();
        if (etcUtil)
        {
            etcUtil.OpenAppstorePage(BuildSettings.GetPaidAppId());
        }
        // Closes even when no EtcUtils exists and the store page cannot open.
        OnClose();
    }
}
