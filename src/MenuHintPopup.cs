/*
 * Shows a hint popup after a delay. It scales the visuals up over 0.75 seconds, wobbles them for
 * 1.5 seconds, scales them back down over 0.75 seconds and then hides them. Each step starts the
 * next through the sequence's callback, and OnEnable hides the visuals first.
 */
using UnityEngine;
using Garletec;

public class MenuHintPopup : MonoBehaviour
{
    public Transform visuals;
    public TrackSelectMenu trackSelectMenu;

	void OnEnable () {
        this.visuals.gameObject.SetActive(false);
    }

    public void Popup(float delay)
    {
        Async.Wait(this, delay, () =>
        {
            this.visuals.gameObject.SetActive(true);

            // enable pop up
            Async.Sequence(
                (next) => {
                    Utils.TweenValue(this, new Vector3(0.01f, 0.01f, 0.01f), Vector3.one, (t) => { return bcUtil.SnappyOvershootLerp(0f, 1f, t); }, 0.75f, (scale) => {
                        this.visuals.localScale = scale;
                    }, next);
                },
                (next) => {
                    Utils.TweenValue(this, 0, Mathf.PI * 2f, (t) => { return bcUtil.SnappyOvershootLerp(0f, 1f, t); }, 1.5f, (r) => {
                        // r runs from 0 to 2π, so sin(r * 2) makes two full swings of up to 5
                        // degrees each way.
                        this.visuals.localEulerAngles = new Vector3(0, 0, Mathf.Sin(r * 2) * 5);
                    }, next);
                },
                (next) => {
                    Utils.TweenValue(this, Vector3.one, new Vector3(0.01f, 0.01f, 0.01f), (t) => { return bcUtil.SnappyOvershootLerp(0f, 1f, t); }, 0.75f, (scale) => {
                        this.visuals.localScale = scale;
                    }, next);
                },
                (next) => {
                    this.visuals.gameObject.SetActive(false);
                }
            );
        });
    }
}
