using System;
using System.Collections.Generic;

/// <summary>
/// The player's settings and counters that UIController saves to and loads from the player data file.
/// </summary>
[Serializable]
public class PlayerSettings {

	public enum DisplayStatus {Pending, Shown, Canceled};

	public string language;
	public bool vrMode;
	public bool vrDistortion;
	public bool showHelp;
	public bool showTutorial;
	public int sessionCount;
	public int playCount;
	public bool showAds;
	public DisplayStatus showReview;
	public int reviewCount;
	public int reviewLimit;
	public List<string> playedSystems;
}
