/*
 * On each Show, collects totals from the level stats, customization and track manager found in
 * Awake and writes them into statsText as one newline-separated block. Stars, completed levels and
 * unlocked skins are shown against their maximums, with the "of N" parts in a smaller rich-text
 * size.
 */
using UnityEngine;
using TMPro;

public class StatsMenu : bcMenu {

	LevelStats levelStats;
	Customization custom;
	TrackManager trackMgr;

	public TMP_Text statsText;

	protected override void Awake()
	{
		base.Awake();
		levelStats = FindObjectOfType<LevelStats>();
		custom = FindObjectOfType<Customization>();
		trackMgr = FindObjectOfType<TrackManager>();
	}

	public override void Show(bool initial, MenuTransition transition)
	{
		base.Show(initial, transition);
		UpdateStatsText();
	}

	void UpdateStatsText()
	{
		int tracks = trackMgr.NumTracks();

		string text;
		text = string.Empty;
		text += levelStats.GetTotalStars();
		// The maximum is five stars per track, so 12 tracks give "of 60".
		text += " <size=-10>of " + (tracks*5) + "</size>";

		text += "\n"+ levelStats.GetLevelsComplete();
		text += " <size=-10>of " + tracks + "</size>";

		text += "\n"+ custom.GetNumSkinsUnlocked();
		text += " <size=-10>of " + custom.GetNumVisibleSkins() + "</size>";

		text += "\n"+ levelStats.GetTotalPlays();

		text += "\n"+ bcUtil.GetTimeString(levelStats.GetTotalSeconds(),"<size=-10>* </size>");

		text += "\n"+ levelStats.GetTotalDeaths();

		text += "\n"+ levelStats.GetTotalJumps();

		text += "\n"+ levelStats.GetTotalSquaresChanged();

		statsText.text = text;
	}

}
