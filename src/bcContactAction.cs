/*
 * Gives a contact object squash and stretch. A player contact sets a squash amount from the
 * contact speed, plays a sound and triggers the linked grid points. Update scales the object down
 * along one axis and up along the other, then decays the squash back to zero.
 */
using UnityEngine;

/// <summary>
/// Src of the spring animating.
/// </summary>
public class bcContactAction : bcGameObject 
{
	public enum SquashDir
	{
		Y,
		X
	}

	public GridPoint[] triggerObjs = new GridPoint[0];

	public float	squashMax = 0.25f;
	public float	squashContactSpeedMax = 6;
	public float	squashRecoverRate = 6;

	public SquashDir squashDir;
    
    public AudioClip contactSnd;

	float     squashPercent;
	float     squashEaseIn = 0;

	Vector3   initScale;

	void Awake()
	{
		OnInit();
		initScale = transform.localScale;
	}
	
	void Update()
	{
		// On the first frame after a contact only half the squash shows, which eases it in.
		float squashVisual = squashEaseIn > 0 ? (squashPercent / 2) : squashPercent;
		squashEaseIn = 0;

		if (squashDir == SquashDir.Y)
		{
			Vector3 newScale = new Vector3(1.0f + squashVisual * squashMax, 1.0f - squashVisual * squashMax, 1.0f);
			newScale.Scale(this.initScale);	
			transform.localScale = newScale;
		}
		else
		{
			Vector3 newScale = new Vector3(1.0f - squashVisual * squashMax, 1.0f + squashVisual * squashMax, 1.0f);
			newScale.Scale(this.initScale);
			transform.localScale = newScale;
		}

        // Uses unscaled time, so recovery ignores the time scale. At rate 6, a full squash
        // recovers in about 1/6 second.
        squashPercent = Mathf.Max(squashPercent - Time.unscaledDeltaTime * squashRecoverRate, 0);
	}

	public void OnPlayerContact(float contactSpeed)
	{
		// A contact at squashContactSpeedMax or faster gives full squash. For example, speed 3
		// with a max of 6 gives 0.5, so the Y mode scales height by 0.875.
		squashPercent = Mathf.Clamp01(contactSpeed / squashContactSpeedMax);
		squashEaseIn = 1;

        if(contactSnd != null){
            game.PlaySound(contactSnd);
        }

		for (int i = 0; i < triggerObjs.Length; i++)
		{
			triggerObjs[i].OnTriggered("contact");
		}
	}
}
