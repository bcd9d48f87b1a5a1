using UnityEngine;
using UnityEngine.UI;

public class TrackBtn : SelectionBtnBase 
{
	// Stars
	public Image[] starIcons;
	public Sprite filledStar;
	public Sprite emptyStar;
	// Locked
	public Image lockStar;
	// Play level
	public Image playImg;

	public void SetCompletedPercent(int percent, int stars)
	{
		// Show stars if any, or 100% completed (anything below 100% is so few levels that 
		// it's worth just showing 5 empty stars)
		for(int i = 0; i < starIcons.Length; ++i)
		{
			starIcons[i].enabled = stars > 0 || percent == 100;
			// Star i is filled while i is below the star count, so 3 stars fill the first three
			// icons.
			starIcons[i].sprite = stars > i ? filledStar : emptyStar;
		}
	}

	public override void SetSelected(bool selected)
	{
		base.SetSelected(selected);

		// Stars only use their color
		for(int i = 0; i < starIcons.Length; ++i)
		{
			starIcons[i].color = selected ? Color.white : unselectedThumbColor;
		}

		// Play level icon only when level hovered IF tutorial not complete
		// (see play click for turning off)
		if(playImg)
		{
			// Only shown while firstPlay is set and the level is unlocked.
			playImg.enabled = selected && !IsLocked() && bcGame.instance.options.firstPlay;
		}
	}

	public void SetLocked(bool locked, int starsNeeded, int totalStars)
	{
		if(lockStar)
		{
			lockStar.enabled = locked;
		}

		// Forces monospaced font to right align lock which is what we want to do
		string reason = string.Empty + totalStars +" / "+starsNeeded;
		base.SetLocked(locked, reason);
	}

	public override void SetLocked(bool locked, string reason = null)
	{
		if(lockStar)
		{
			// A plain lock reason never shows the star icon; the star-count overload enables it
			// afterwards.
			lockStar.enabled = false;
		}
		base.SetLocked(locked, reason);
	}

	void Update()
	{
		DoUpdate();
	}

}
