using UnityEngine;

public class TitleMenu : bcMenu {

	public MenuBtn continueButton;

	private bool doAutoHide = true;
	public float autoHideTime = 5;

	public float advanceMusicTime = 16;
	public float quantizeShift = 0.5f;
	public float quantize = 0.5f;

	void OnEnable()
	{
		Invoke("AutoHide", autoHideTime);
	}

	/// <summary>
	/// Static, so only the first hide in the whole session moves the music ahead.
	/// </summary>
	static bool first = true; // Cheat and just store it in a static

	public override void Hide(MenuTransition transition)
	{
		if(first)
		{
			first = false;
			float time = bcGame.instance.soundSys.GetMusicTime();
			// Only jumps when the target is more than one quantize step ahead of the current music
			// time.
			if(advanceMusicTime - time > quantize)
			{
				// We want to transition the music ahead, and make sure it's quantized
				// in the way that the rest of the game is since this affects the
				// visual stems quantization as well
				float quantizedStart = Garletec.Utils.FloorToNearest(time, quantize) + quantizeShift;

				// Flooring can land before the current time; ceiling then picks the next boundary.
				// Example: time 3.7, quantize 0.5, shift 0.5 gives floor 3.5 + 0.5 = 4.0, a wait
				// of 0.3 seconds.
				if(quantizedStart < time)
				{
					quantizedStart = Garletec.Utils.CeilToNearest(time, quantize) + quantizeShift;
				}

				Garletec.Async.Wait(quantizedStart - time, ()=>{
					bcGame.instance.soundSys.SetMusicTime(advanceMusicTime); }
				);
			}
		}

		base.Hide(transition);
		// Stops the pending AutoHide from pressing continue after a manual hide.
		doAutoHide = false;
	}

	void AutoHide()
	{
		if(doAutoHide)
		{
			continueButton.DoAction();
		}
	}

}
