using UnityEngine;

// The level's music and limits. The runner dies below KillY or above KillTopY.
public class LevelProperties : MonoBehaviour
{
	public AudioClip music;
	public float KillY = -5;
	public float KillTopY = 30;
	public bool fadeOutMusic = true;            // fade the music out at the finish
	public bool usePlayerLevelEndSound = true;  // play the runner's level-complete sound at the finish

	// Starts the level's music and returns the course time the run starts from. The runner runs
	// right at a constant speed, so its distance from the level start gives that time (above 0
	// after a practice checkpoint restart), and the music starts there. With no player (the menu's
	// background game) the level's music replaces what played before and loops from the start.
	public float StartMusic(Player player)
	{
		bcGame game = bcGame.instance;

		if (player == null)
		{
			game.soundSys.StartMusic(music, true);
			return 0;
		}

		float time = (player.GetCenterPos(false).x - game.levelGrid.startPos.x) / player.GetSpeedX();
		game.soundSys.StartMusic(music);
		game.soundSys.SetMusicTime(time);
		return time;
	}

	// The music stops until the next run starts it.
	public void OnLevelReset()
	{
		bcGame.instance.soundSys.PauseMusic();
	}
}
