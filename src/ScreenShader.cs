/*
 * Feeds screen-space shader globals every active frame. The horizontal offset comes from a
 * LerpData blend. The vertical value follows the player's screen position, eased at maxMoveSpeed
 * per unscaled second. Checkpoints store the blend with its start time relative to game time, so
 * the blend resumes at the same point after a restore.
 */
using UnityEngine;

public class ScreenShader : bcGameObject
{
	LerpData xOffsetLerp = new LerpData();
	public float startTime = .5f;
	public float fadeTime = 1f;
	public float startOffsetX = -2f;
	public float maxMoveSpeed = 0.75f;

	float currentShaderY = 0f;
	//saved 
	LerpData xOffsetSaved = new LerpData();
	float xOffsetTimeSaved = 0;

	public float offsetX = 0.3f;
	
	public float multY = 1f;
	public float multX = 3.0f;
	bool isActive = true;

	public void OnRestart()
	{
		xOffsetLerp.Start(startOffsetX, offsetX, fadeTime, startTime);
		isActive = true;
	}

	void Update()
	{	
		if (isActive)
		{
			// Negated screen position of the player's centre.
			float ratioY = -game.gameCamera.GetScreenY(bcGame.player.GetCenterPos().y);

			// Unscaled time keeps the easing moving under time scaling; at speed 0.75 and dt 0.02
			// it moves at most 0.015 per frame.
			currentShaderY = Mathf.MoveTowards(currentShaderY, ratioY, Time.unscaledDeltaTime * maxMoveSpeed);

			ApplyShaderGlobals(currentShaderY);
		}
	}
	public void SetUpdateActive(bool newActive)
	{
		isActive = newActive;
	}

	public void SetNewOffsetX(float newOffsetX, float blendTime, bool smoothStep = false)
	{
		xOffsetLerp.smoothStep = smoothStep;
		// Starting from the current value keeps the offset from jumping.
		xOffsetLerp.Start(xOffsetLerp.GetValue(), newOffsetX, blendTime, 0);
	}

	public void SaveCheckpoint()
	{
		xOffsetSaved = xOffsetLerp;
		//Store the difference in time from the lerps startTime and the current game time, so as to be able to restore later
		xOffsetTimeSaved = xOffsetSaved.startTime - bcGame.gameTime;
	}

	public void RestoreCheckpoint()
	{
		xOffsetLerp = xOffsetSaved;
		// Example: startTime 20 saved at gameTime 25 stores -5; a restore at gameTime 40 sets
		// startTime to 35.
		xOffsetLerp.startTime = xOffsetTimeSaved + bcGame.gameTime;
	}

	public void ApplyShaderGlobals(float offsetY = 0f)
	{
		Shader.SetGlobalFloat("_ScreenOffset", xOffsetLerp.GetValue());
		Shader.SetGlobalFloat("_ScreenY", offsetY);
		Shader.SetGlobalFloat("_ScreenMulY", multY);
		Shader.SetGlobalFloat("_ScreenMul", multX);
	}

}
