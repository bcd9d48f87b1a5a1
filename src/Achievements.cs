/*
 * Keeps the game's achievement list, stores which entries are unlocked in PlayerPrefs, and shows
 * unlock banners one at a time. Awake finds the GameCenter, TrackManager and Customization
 * objects. It then builds the list in InitAchievements and marks saved entries unlocked in
 * LoadAchievements, in that order, because loading looks entries up by the hash-code keys that
 * building fills in. AwardAchievement reports an unlock to GameCenter and analytics, saves, and
 * appends the index to a five-slot queue. Update drains the queue, showing each entry on the
 * banner panel for a set unscaled time with a short gap between banners.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievement
{
	public AchievementType achievementType;
	public string name;
	public string description;
	public string postDesc;
	public string onlineId;
	public int starCount;
	public bool lowPriorityBanner;
	[HideInInspector]
	public bool unlocked;
	[HideInInspector]
	public bool gameCenterUnlocked;
	/// <summary>
	/// Set by InitAchievements when a track or skin names this achievement; rewardIndex indexes
	/// trackMgr.tracks for REWARD_LEVEL or customization.skins for REWARD_SKIN.
	/// </summary>
	public RewardType rewardType;
	public int rewardIndex;
}

public class Achievements : MonoBehaviour
{
	/// <summary>
	/// Both timings are in seconds of unscaled time, counted down in Update.
	/// </summary>
	const float kTimeToShowNotification		= 2.8f;
	const float kTimeBetweenNotifications	= 0.25f;
	/// <summary>
	/// Awards that arrive while the queue holds this many entries are still unlocked and saved, but
	/// get no banner.
	/// </summary>
	const int kMaxQueue = 5;

	public string testAchievementTrackId = "";
	public AchievementType testAchievementType = AchievementType.LEVEL_COMPLETE;
	public bool doLogging = true;

	private GameCenter gameCenter;
	public  BannerPanel bannerPanel;
	private Customization customization;
	private TrackManager trackMgr;

	public AudioClip achievementSnd;

	/// <summary>
	/// Holds achievement indices in award order; only the first queueSize slots are meaningful.
	/// </summary>
	private int[] showQueue = new int[kMaxQueue];
	private int queueSize;
	private float showTime;
	private float idleTime;
	/// <summary>
	/// Set when Update puts curAchvIdx on the banner; NextAchievement clears it once another queued
	/// entry may be shown.
	/// </summary>
	private bool startedShow;
	private int curAchvIdx = -1;

	private bool showNewToasts = true;
	private AchievementType[] filter;

	private List<Achievement> achievements = new List<Achievement>();
	/// <summary>
	/// For each type, the list index of its first entry, which is the track-0 entry for per-track
	/// types; types never added keep 0.
	/// </summary>
	private int [] achievementLookup = new int[(int)AchievementType.MAX_TYPES];

	/// <summary>
	/// This dictionary do not split by trackId
	/// </summary>
	Dictionary<string, int> achievementLookupDict = new Dictionary<string, int>();

	static string kAchievementKey = "TR";

	/// <summary>
	/// True when the queue holds something beyond the banner now on screen: one entry that is
	/// already showing gives false, and two entries give true.
	/// </summary>
	public bool achievementsPending { get { return queueSize > 0 && !(queueSize == 1 && startedShow); } }

	/// <summary>
	/// Sets up data for all the different achievements
	/// </summary>
	void InitAchievements()
	{
		{ // Achievement 1
			Achievement achv = new Achievement();
			achv.starCount = 1;
			achv.name = "Star Power";
			achv.description = "Get a star";
			achv.postDesc = "Got a star";
			achv.onlineId = "firstStar";
			AddAchievementType(achv, AchievementType.FIRST_STAR);
		}


		{ // Archievement 2
			Achievement achv = new Achievement();
			achv.name = "200 Deaths";
			achv.description = "Die 200 times";
			achv.postDesc = "Died 200 times";
			achv.onlineId = "soldier";
			AddAchievementType(achv, AchievementType.DEATHS_200);
		}

		// Each per-track type gets numTracks contiguous entries in track order;
		// GetAchievementIndex depends on this layout to add the track index to the type's offset.
		int numTracks = trackMgr.NumTracks();
		{ // Achievement for getting all stars on a level
			for (int trackIdx = 0; trackIdx < numTracks; ++trackIdx)
			{
				Achievement achv = new Achievement();

				achv.name = string.Format("{0} All Star", trackMgr.GetTrackName(trackIdx));
				achv.description = "Get 5 stars on \"" + trackMgr.GetTrackName(trackIdx) + "\"";
				achv.postDesc = "Got 5 stars on \"" + trackMgr.GetTrackName(trackIdx) + "\"";
				achv.onlineId = "allStar_" + trackMgr.GetTrackId(trackIdx);
				// Only the trackIdx 0 call records the offset in achievementLookup.
				AddAchievementType(achv, AchievementType.ALL_STAR, trackIdx);
			}
		}

		{ // Achievement for completing a level
			for (int trackIdx = 0; trackIdx < numTracks; ++trackIdx)
			{
				Achievement achv = new Achievement();
				achv.name = string.Format("Completed {0}", trackMgr.GetTrackName(trackIdx));
				achv.description = "Complete \"" + trackMgr.GetTrackName(trackIdx) + "\"";
				achv.postDesc = achv.name;
				achv.onlineId = "completed_" + trackMgr.GetTrackId(trackIdx);
				AddAchievementType(achv, AchievementType.LEVEL_COMPLETE, trackIdx);
			}
		}

		{ // Achievement 6
			Achievement achv = new Achievement();
			achv.name = "Changed 100,000 Blocks";
			achv.description = "Change the color of 100,000 blocks";
			achv.postDesc = "Changed the color of 100,000 blocks";
			achv.onlineId = "changed100000";
			AddAchievementType(achv, AchievementType.CHANGED_100000);
		}

		{ // Achievement 7
			Achievement achv = new Achievement();
			achv.name = "First Mission";
			achv.description = "Beat any level in any mode";
			achv.postDesc = "Beat any level in any mode";
			achv.onlineId = "anylevel";
			achv.lowPriorityBanner = true;
			AddAchievementType(achv, AchievementType.BEAT_ANY_LEVEL);
		}

		{ // Achievement 8 (local)
			Achievement achv = new Achievement();
			achv.name = "Friendly";
			achv.description = "Have 3+ Facebook friends on list";
			achv.postDesc = "Added 3+ Facebook friends";
			achv.onlineId = "local_friend";
			AddAchievementType(achv, AchievementType.FACEBOOK_FRIEND_3, 0);
		}

		{ // Achievement 9 (local)
			Achievement achv = new Achievement();
			achv.name = "Groove Fan";
			achv.description = "Like Galaxy Groove on Facebook";
			achv.postDesc = "Like Galaxy Groove on Facebook";
			achv.onlineId = "local_like";
			AddAchievementType(achv, AchievementType.FACEBOOK_LIKE, 0);
		}

		{
			int typeIndex = 0;
			// With 3 tracks, numStars is 15 and the loop adds "5 Stars", "10 Stars" and "15 Stars"
			// as STARS_5, STARS_5+1 and STARS_5+2.
			int numStars = numTracks * 5;
			for (int starAchvNum = 5; starAchvNum <= numStars; starAchvNum += 5)
			{
				Achievement achv = new Achievement();
				achv.starCount = starAchvNum;
				achv.name = string.Format("{0} Stars", starAchvNum);
				achv.description = string.Format("Get {0} stars total", starAchvNum);
                achv.postDesc = string.Format("Got {0} stars total", starAchvNum);
				achv.onlineId = "stars" + starAchvNum;
				// Each multiple of 5 stars uses the next enum value after STARS_5, so the
				// enum needs one value for every 5 stars over all tracks.
				AchievementType type = (AchievementType)((int)AchievementType.STARS_5 + typeIndex);
				if (type == AchievementType.MAX_TYPES)
				{
					// Logged, and no star achievement is added past the last enum value.
					Debug.LogError("Star count achievements overflow types enum");
					break;
				}
				AddAchievementType(achv, type);
				++typeIndex;
			}
		}


		// Associate levels and skins with the given achievements when specified.
		// Track levels first.
		for (int levelIdx = 0; levelIdx < trackMgr.NumTracks(); ++levelIdx) 
		{
			TrackInfo info = trackMgr.tracks[levelIdx];
			// Tracks with no achievement id have no unlock condition here.
			if (info.achievementId == string.Empty) 
			{
				continue;
			}
			Achievement achv = GetAchievement(info.achievementId);
			// Lookup goes by the id's hash code, so comparing the ids confirms the entry found
			// really has this id.
			if (achv != null && info.achievementId == achv.onlineId)
			{
				// The first track or skin to claim an achievement keeps it; later claims only log
				// a warning.
				if (achv.rewardType != RewardType.REWARD_NONE)
				{
					Debug.LogWarning("Achievement " + achv.name + " is already used for a " + achv.rewardType);
				}
				else
				{
					achv.rewardType  = RewardType.REWARD_LEVEL;
					achv.rewardIndex = levelIdx;
				}
			}
		}
		// Walk through skin data
		for (int skinIdx = 0; skinIdx < customization.skins.Length; ++skinIdx)
		{
			Customization.SkinInfo info = customization.skins[skinIdx];
			if (info.achievementId == string.Empty) 
			{
				continue;
			}
			// In the free version, skins naming an achievement that isn't in the list are skipped
			// before GetAchievement, so no error is logged for them.
			if (BuildSettings.FREE_VERSION && GetAchievementIndex(info.achievementId) == -1)
			{
				continue;
			}
			Achievement achv = GetAchievement(info.achievementId);
			if (achv != null && info.achievementId == achv.onlineId)
			{
				if (achv.rewardType != RewardType.REWARD_NONE) 
				{
					Debug.LogWarning("Achievement " + achv.name + " is already used for a " + achv.rewardType);
				}
				else
				{
					// Hidden or already unlocked skins still get the reward; only a warning is
					// logged.
					if (info.hide)
					{
						Debug.LogWarning("Achievement set for hidden skin '" + info.name + "'");
					}
					if (info.startUnlocked)
					{
						Debug.LogWarning("Achievement set for unlocked skin '" + info.name + "'");
					}
					achv.rewardType  = RewardType.REWARD_SKIN;
					achv.rewardIndex = skinIdx;
				}
			}
		}
	}

	/// <summary>
	/// Appends the entry and indexes it by type (when level is 0) and by onlineId hash. A second
	/// entry with the same onlineId makes Dictionary.Add throw.
	/// </summary>
	private void AddAchievementType(Achievement achievement, AchievementType type, int level = 0)
	{
		achievement.achievementType = type;
		achievements.Add(achievement);
		if (level == 0)
		{
			achievementLookup[(int)type] = achievements.Count - 1;
		}

		// The same hash-code string is written to and read back from PlayerPrefs, so saved data
		// matches entries by this key.
		achievementLookupDict.Add(achievement.onlineId.GetHashCode().ToString(), achievements.Count - 1);
	}

	/// <summary>
	/// Returns the number of total achievements
	/// </summary>
	public int GetNumTrophies()
	{
		return achievements.Count;
	}

	/// <summary>
	/// Gets the name of the specified achievement
	/// </summary>
	public string GetName(int idx)
	{
		return achievements[idx].name;
	}


	/// <summary>
	/// Gets the number of unlocked achievements
	/// </summary>
	public int GetNumUnlockedTrophies()
	{
		int count = 0;
		for (int i = 0; i < achievements.Count; ++i) 
		{
			// Entries with a null name are not counted even when unlocked.
			if (achievements[i].name != null && achievements[i].unlocked) 
			{
				++count;
			}
		}
		return count;
	}

	void Awake()
	{
		gameCenter   = FindObjectOfType(typeof(GameCenter)) as GameCenter;
		trackMgr     = FindObjectOfType(typeof(TrackManager)) as TrackManager;
		customization = FindObjectOfType(typeof(Customization)) as Customization;;
		
		if (trackMgr == null)
		{
			Debug.LogWarning(" Achievements : Track Manager is NULL");
		}
		
		// Loading must follow init, since it relies on achievementLookupDict.
		InitAchievements();
		LoadAchievements();
	}

	/// <summary>
	/// This function maps achievements we already have onto the stored string
	/// </summary>
	void LoadAchievements()
	{
		string achieveString = PlayerPrefs.GetString(kAchievementKey);
		
		// The saved string is hash codes each followed by '|', so the last element after Split is
		// empty and matches no key.
		string[] achievementList = achieveString.Split('|');
		for (int i = 0; i < achievements.Count; ++i) 
		{
			// Everything is locked first, so an empty saved string leaves all entries locked.
			achievements[i].unlocked = false;
		}

		if (doLogging)
		{
			Debug.Log("LoadAchievements " + achieveString + "  count " + achievementList.Length);
		}
		
		foreach(string savedHash in achievementList) 
		{
			int index;
			// Saved hashes that match no current entry are ignored.
			if (achievementLookupDict.TryGetValue(savedHash, out index))
			{
				achievements[index].unlocked = true;
			}
		}
	}

	/// <summary>
	/// This function writes the list of unlocked achievements to the disk
	/// </summary>
	void SaveAchievements()
	{	
		string toWrite = string.Empty;
		for (int i = 0; i < achievements.Count; ++i) 
		{
			if (achievements[i].unlocked)
			{
				// With two unlocked entries this writes "h1|h2|", where h1 and h2 are their
				// onlineId hash codes.
				toWrite += achievements[i].onlineId.GetHashCode() + "|";
			}
		}

		PlayerPrefs.SetString(kAchievementKey, toWrite);
	}

	public Achievement GetAchievement(AchievementType type, string trackId = "")
	{
		return GetAchievement(GetAchievementIndex(type, trackId));
	}

	public Achievement GetAchievement(int achievementIdx) 
	{
		// -1 is the "not found" index from both GetAchievementIndex overloads.
		if (achievementIdx == -1)
		{
			return null;
		}
		return achievements[achievementIdx];
	}

	public Achievement GetAchievement(string id)
	{
		int index = GetAchievementIndex(id);

		if (index == -1)
		{
			// Unlike GetAchievementIndex(string), this overload logs an error for an unknown id.
			Debug.LogError("No such achievement \"" + id + "\"");
			return null;
		}
		return GetAchievement(index);
	}

	public bool AwardAchievement(AchievementType type, string trackId = "", bool forceShow = false)
	{
		return AwardAchievement(GetAchievementIndex(type, trackId), forceShow);
	}

	public bool AwardAchievement(int achievementIdx, bool forceShow = false) 
	{
		// Also catches the -1 that GetAchievementIndex returns for NONE or an unknown track.
		if (achievementIdx < 0 || achievementIdx >= achievements.Count)
		{
			Debug.LogWarning("AwardAchievement : invalid achievementIdx " + achievementIdx);
			return false;
		}

		// forceShow re-reports and re-queues an entry that is already unlocked.
		if (achievements[achievementIdx].unlocked == false || forceShow)
		{
			// Local achievements do not go to game center

			if (!achievements[achievementIdx].onlineId.StartsWith("local_"))
			{
				gameCenter.UnlockAchievement(achievements[achievementIdx].onlineId);
			}
			bcAnalytics.LogEvent(AnalyticEvent.Achievement, achievements[achievementIdx].onlineId);
			if (doLogging)
			{
				Debug.Log("Unlocked Achievement " + achievementIdx + " name : " + achievements[achievementIdx].name);
			}

			achievements[achievementIdx].unlocked = true;
			// Every award rewrites the whole saved string at once.
			SaveAchievements();

			// Low priority banners are only queued when the queue is empty.
			if (!achievements[achievementIdx].lowPriorityBanner || queueSize == 0)
			{
				if (queueSize < kMaxQueue)
				{
					showQueue[queueSize] = achievementIdx;
					queueSize++;
					
					// Only the first queued entry resets the timer; later ones wait until Update
					// removes the one showing.
					if (queueSize == 1)
					{
						NextAchievement();
					}
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Updates the banner panel with the current available achievement
	/// </summary>
	void NextAchievement()
	{
		// Only arms the timer and state; Update picks and shows the entry on a later frame.
		showTime  = kTimeToShowNotification;
		startedShow = false;
		curAchvIdx = -1;
	}

	[ContextMenu("Test Achievement")]
	void TestAchievement()
	{
		AwardAchievement(testAchievementType, testAchievementTrackId, true);
	}

	/// <summary>
	/// Advances the notification timer and update the banner panel
	/// </summary>
	void Update()
	{
		// In the editor, the A key awards the Inspector's test achievement with forceShow.
		if (Application.isEditor && Input.GetKeyDown(KeyCode.A))
		{
			TestAchievement();
		}
		// Check to see if we should have new banners to display 
		if (queueSize > 0 && bannerPanel != null)
		{
			// A new banner starts only when none is showing, toasts are enabled and the gap after
			// the last banner has run out.
			if (startedShow == false && showNewToasts && idleTime <= 0.0f)
			{
				curAchvIdx = -1;
				if (filter == null)
				{
					curAchvIdx = showQueue[0];
				}
				else
				{
					// The inner break ends only the filter loop, so the outer loop continues and
					// the last queued entry whose type is in the filter is chosen.
					for (int q = 0; q < queueSize; ++q)
					{
						int achIdx = showQueue[q];
						for (int f = 0; f < filter.Length; ++f)
						{
							if (filter[f] == achievements[achIdx].achievementType)
							{
								curAchvIdx = achIdx;
								break;
							}
						}
					}
				}

				// If no queued entry passes the filter, nothing is shown and the check repeats
				// each frame.
				if (curAchvIdx != -1)
				{
					startedShow = true;
					PlayAchievementSnd();
					bannerPanel.Show(curAchvIdx);
				}
			}

			if (startedShow)
			{
				// Unscaled time keeps banners timing out when Time.timeScale is changed.
				showTime = Mathf.Max(0f, showTime - Time.unscaledDeltaTime);
				if (showTime <= 0.0f)
				{
					int removed = 0;
					// Removes curAchvIdx by shifting later slots left: for [3,7,9] with 7 shown,
					// slot 1 takes 9 and the queue becomes [3,9]. When the shown entry sits in the
					// last slot, the loop never reaches it, and decrementing queueSize drops it
					// anyway.
					for (int i = 0; i < kMaxQueue - 1; ++i)
					{
						if (curAchvIdx == showQueue[i])
						{
							removed = 1;
						}
						showQueue[i] = showQueue[i + removed];
					}
					queueSize--;
					
					bannerPanel.Hide();
					idleTime = kTimeBetweenNotifications;
					if (queueSize > 0)
					{
						NextAchievement();
					}
				}
			}
		}
		// idleTime counts down every frame, even when the queue is empty.
		idleTime = Mathf.Max(0f, idleTime - Time.unscaledDeltaTime);
	}
	
	public bool IsUnlocked(string id)
	{
		Achievement achv = GetAchievement(id);
		return achv != null ? achv.unlocked : false;
	}

	/// <summary>
	/// Get the description of the given achievementId. If Id is invalid, returns a full version notice.
	/// </summary>
	/// <returns>The description.</returns>
	/// <param name="id">identifier.</param>
	public string GetDescription(string id)
	{
		int index = GetAchievementIndex(id);
		if (index >= 0)
		{
			return achievements[index].description;
		}
		// Unknown ids get this notice rather than null.
		return "available in full version";
	}

	public int GetStarCount(string id)
	{
		int index = GetAchievementIndex(id);
		if (index >= 0)
		{
			return achievements[index].starCount;
		}
		return 0;
	}

	public int GetAchievementIndex(AchievementType type, string trackId)
	{
		int trackIndex = 0;
		// A null or empty trackId means track 0, which is also where track-less types are looked
		// up.
		if (trackId != string.Empty && trackId != null)
		{
			trackIndex = trackMgr.GetTrackIndexFromId(trackId);
		}
		if (type == AchievementType.NONE || trackIndex < 0)
		{
			return -1;
		}
		int offset = achievementLookup[(int)type];
		// If ALL_STAR's first entry is at list index 2 and trackId belongs to track 3, this
		// returns 5.
		return offset + trackIndex;
	}

	/// <summary>
	/// Gets the index in achievements array of the given achievementId. -1 if not found.
	/// </summary>
	/// <param name="id">Identifier. ex "stars5"</param>
	public int GetAchievementIndex(string id)
	{
		int achievementIdx;
		// Uses the same hash-code key as AddAchievementType, so "stars5" finds the entry whose
		// onlineId is "stars5".
		if (achievementLookupDict.TryGetValue(id.GetHashCode().ToString(), out achievementIdx))
		{
			return achievementIdx;
		}
		return -1;
	}
	
	/// <summary>
	/// Clears all achievements from the system
	/// </summary>
	public void ResetAllAchievements(bool local, bool online)
	{
		if (local)
		{
			PlayerPrefs.SetString(kAchievementKey, string.Empty);
			// Save writes the cleared value to disk, and LoadAchievements then locks every entry
			// in memory.
			PlayerPrefs.Save();
			LoadAchievements();
		}
		if (online)
		{
			gameCenter.ResetAllAchievements();
		}
	}
	
	public void PlayAchievementSnd()
	{
		if (achievementSnd != null)
		{
			bcGame.GetInstance().PlaySound(achievementSnd);
		}
	}

	public void ShowNewToasts(bool enabled, params AchievementType[] filter)
	{
		showNewToasts = enabled;
		// Passing no filter types clears the filter, so any queued type can be shown.
		if (filter != null && filter.Length > 0)
		{
			this.filter = filter;
		}
		else
		{
			this.filter = null;
		}
	}
}
