using UnityEngine;

// Hops its object up and down while enabled, to draw the eye to a badge.
public class BounceNotifier : MonoBehaviour
{
    public float height = 12.0f;
    public float hopTime = 0.8f;

    bool bouncing;
    float time;
    Vector3 restPos;

    public void EnableBounce(bool enable)
    {
        if (enable == bouncing)
        {
            return;
        }
        bouncing = enable;
        if (enable)
        {
            restPos = transform.localPosition;
            time = 0.0f;
        }
        else
        {
            transform.localPosition = restPos;
        }
    }

    void Update()
    {
        if (bouncing)
        {
            time += Time.deltaTime;
            // Half a sine wave per hop: up and back down to the rest position.
            transform.localPosition = restPos + Vector3.up * height * Mathf.Abs(Mathf.Sin(time / hopTime * Mathf.PI));
        }
    }
}
