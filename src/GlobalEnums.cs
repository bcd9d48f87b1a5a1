/*
 * Global game enums for controls, sorting, rewards, loading, menu transitions, level state,
 * analytics, blocks, music, particles and UI buttons, plus a serialize delegate and a grid cell
 * struct. Most enums set only their first member, and later members count up by one, so for
 * example REWARD_LEVEL is 2.
 */
using UnityEngine;
using System;



public enum ControlScheme {

	MOVE_TO_TAP = 0,
	FLAPPY = 1,
}


public enum SortingLayers
{
	Background,
	Character,
	Foreground,
	UI
	
}


public enum RewardType{

	REWARD_NONE =0, 
	REWARD_SKIN,
	REWARD_LEVEL



}

public enum LoadType{

	NEW_GAME =0, 
	LOAD_GAME,
	LOAD_LEVEL


}

public enum MenuTransition{

	NONE =0, 
	ANIM ,
	MOVE_UP ,
	MOVE_DOWN ,
	MOVE_LEFT ,
	MOVE_RIGHT ,
	BACK


}




public enum LevelStatus{

	COUNTDOWN =0, 
	IN_PROGRESS, 
	FAILED, 
	FINISHED



}


public enum AnalyticEvent{

	Startup =0,
	ResumeApp,
	LoadLevel,
	PlayLevel,
	FinishLevel,
	ViewCharacterScreen,
	ViewFriendScoresMenu,
	ViewOptionsMenu,
	ViewAchievements,
	ViewStatsMenu,
	ViewUpsell,
	UpsellClicked,
	SelectSkin,
	Achievement,
	FacebookLikeClick,
	AuthenticateGameCenter,
	OpenURL,
	Hitches,
	BannerAdClicked,
	InterstitialClicked

}


/// <summary>
/// VISIBLE and CULLED are separate bits that can combine to 3, and no member equals 0.
/// </summary>
[Flags]
public enum BlockFlags{

	VISIBLE = 1,
	CULLED = 2

}


public enum BlockType{

	EMPTY =0,
	SOLID,
	KILL,
	BOUNCE,
	START,
	END,
	AIR_JUMP,
	TRAMPOLINE,
	GRAVITY_FLIP,
	CHECKPOINT,
	ZIP_LINE,
	ZIP_LINE_END,
	STAR,
	BREAKABLE,
	HOVER

}


public enum MusicFade{

	NONE =0,
	FADE_IN,
	FADE_OUT,
	DUCK_MUSIC,
	DUCK_MUSIC_AD,
	UNDUCK_MUSIC_AD

}


public enum ParticleParam{

	PLAY =0,
	STOP,
	CLEAR

}


public enum UIButtons{

	NONE =0,
	RETRY,
	RETRY_RACE_OVER,
	REPLAY,
	PAUSE,
	UNPAUSE,
	HOME,
	OPTIONS,
	NEXT,
	LOCAL_SCORES,
	FRIEND_SCORES,
	GLOBAL_SCORES,
	TUTORIAL_CONTINUE

}


public enum Garletec2dMeshStyle{

	Plane =0,
	SolidFrame,
	EmptyFrame

}


public delegate void SerializeDelegate();


/// <summary>
/// A grid cell holds its block type, a used mark and its GridPoint.
/// </summary>
public struct gridSq{

	public BlockType type;
	public bool used;
	public GridPoint gp;

}
