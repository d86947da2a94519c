using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Issue 7: what a race leaves behind (jobs 23, 24).
public class RaceFinishTests : RaceRun
{
	// The track's two laps, passed gate by gate (each after `frames` of driving).
	void Finish(int frames = 0)
	{
		Engine.Frames(frames);
		Lap();
		Engine.Frames(frames);
		Lap();
		Assert.True(race.raceEnded);
	}

	RaceStatsManager Stats { get { return race.uiManager.raceStatsPanel.GetComponent<RaceStatsManager>(); } }

	void BackToMenu()
	{
		Run("click Btn_ResultsMenu");
		Engine.Frames(5);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void AFinishedCareerRaceWritesItsResultsAndTheMenuListsShowThem()
	{
		Start();
		Run("click Btn_Career");
		Run("click CareerCellView(Clone)");
		LoadRace(0);
		Go();
		Drift(850);
		Finish();
		// Finished within the track's 100 s: a bonus of 5 points (the track's) a second left.
		int bonus = Mathf.RoundToInt((100f - race.raceTime) * 5f);
		int score = race.pointsManager.totalPoints + bonus;
		Assert.True(score >= 1200); // gold on the championship's first track
		RaceStatsManager stats = Stats;
		Assert.True(stats.gameObject.activeSelf);
		Assert.Equal(race.pointsManager.totalPoints + " " + bonus + " 0 " + score, stats.driftPoints.text + " " + stats.driftBonusPoints.text + " " + stats.timeAttackPoints.text + " " + stats.totalPoints.text);
		Assert.True(race.raceAudioManager.raceWonSource.isPlaying && race.raceAudioManager.pointsEarnedSource.isPlaying);
		Assert.Equal(race.uiManager.FormatTime(race.raceTime), stats.raceTime.text);
		Assert.Equal(500 + score, (int)PersistentData.Instance.cash);
		Assert.Equal("harbour", PlayerPrefs.GetString("trackName0"));
		Assert.Equal(score, PlayerPrefs.GetInt("trackPoints0"));

		// Back in the menu the career lists reopen with the best result and the medal.
		BackToMenu();
		Assert.Equal(score.ToString(), Run("TrackScrollerController._data[0].bestResult"));
		Assert.Equal("gold", Run("TrackScrollerController._data[0].trackMedalImage"));
		Run("click Btn_BackTracks");
		Assert.Equal("gold", Run("CareerScrollerController._data[0].medalImage1"));
		Run("click Btn_BackCareer");
		Run("click Btn_Leaderboard");
		Run("set Toggle_Device True");
		Assert.Equal(score.ToString(), Run("LeaderboardScrollerController._data[0].points"));

		// Saved: a new start loads them back.
		Restart();
		Assert.Equal(score, PersistentData.Instance.vehicles[0].tracksBestResult[1].bestScore);
		Assert.Equal(Championship.Medal.gold, PersistentData.Instance.championships[0].tracks[0].medal);
		Assert.Equal(500 + score, (int)PersistentData.Instance.cash);
	}

	// The README's race: the manual arrows chosen in the options, then second gear, throttle, left and a handbrake flick
	// through the touch controls; the drift and the time bonus reach bronze and the online board.
	[Fact]
	public void ARaceDrivenThroughTheTouchControlsReachesAMedalAndTheOnlineBoard()
	{
		Start();
		Click("Btn_Options", "Btn_ControlArrowsManual", "Btn_OptionsSave", "Btn_Career", "CareerCellView(Clone)");
		LoadRace(0);
		Go();
		Touch("Btn_GearUp", EventTriggerType.PointerDown);
		Touch("Btn_Throttle", EventTriggerType.PointerDown);
		Engine.Frames(420);
		Touch("Btn_Left", EventTriggerType.PointerDown);
		Engine.Frames(700);
		Touch("Btn_HandbrakeRight", EventTriggerType.PointerDown);
		Engine.Frames(30);
		Touch("Btn_HandbrakeRight", EventTriggerType.PointerUp);
		Engine.Frames(2400);
		Assert.True(race.raceEnded);
		Assert.Equal(Championship.Medal.bronze, PersistentData.Instance.championships[0].tracks[0].medal);
		string points = Stats.totalPoints.text;
		BackToMenu();
		Click("Btn_Leaderboard");
		Assert.Equal(points, Run("LeaderboardScrollerController._data[0].points"));
	}

	[Fact]
	public void TheBestLapBecomesAGhostForTheNextRaceAndTheRaceCanBeReplayed()
	{
		Start();
		LoadRace();
		Go();
		Run("MobileCarController.OnThrottlePress");
		Finish(120);
		Assert.True(File.Exists(Path.Combine(dataPath, "ghost_harbourV2")));
		float bestLap = race.bestLapTime;

		// The full replay drives the car from the recording.
		Run("click Btn_Replay");
		Vector3 at = Car.transform.position;
		Engine.Frames(30);
		Assert.True(race.carDynamics.replayMode && race.replayManager.isPlaying);
		Assert.NotEqual(at, Car.transform.position);
		Run("click Btn_ReplayPause");
		Assert.False(race.replayManager.isPlaying);
		Run("click Btn_ReplayResume");
		Assert.True(race.replayManager.isPlaying);

		// Dragging the slider moves the playback to that point; released, it plays on from there.
		ReplayManager replay = race.replayManager;
		EventTrigger slider = replay.replaySlider.GetComponent<EventTrigger>();
		slider.Fire(EventTriggerType.PointerDown);
		Run("set ReplaySlider 0.5");
		Assert.Equal(0.5f * replay.playbackSnapShot.playbackTime, replay.playbackTimer, 3);
		Engine.Frames(10);
		Assert.Equal(0.5f * replay.playbackSnapShot.playbackTime, replay.playbackTimer, 3);
		slider.Fire(EventTriggerType.PointerUp);
		Engine.Frames(10);
		Assert.True(replay.playbackTimer > 0.5f * replay.playbackSnapShot.playbackTime);

		Run("click Btn_ReplayMenu");
		Engine.Frames(5);
		LoadRace();
		Assert.True(race.replayManager.fileLoaded);
		Assert.Equal(bestLap, race.replayManager.playbackSnapShot.playbackTime);
		Assert.Same(race.replayManager.ghostObject.transform, race.maskMapManager.ghostTransform);
		// The ghost is see-through (the option's default): its body takes the transparent shader.
		Assert.Equal("Transparent/Ghost", race.replayManager.ghostObject.GetComponentInChildren<MeshRenderer>(true).sharedMaterials[0].shader.name);
		Go();
		Assert.True(race.replayManager.isPlaying);
		Assert.True(race.replayManager.ghostObject.activeSelf);
	}

	[Fact]
	public void OnlyAScoreReachingTheLeaderboardMinimumIsSubmittedOnline()
	{
		Start();
		PersistentData.Instance.minScoreForLeaderboard = 250000; // 1000 points on the track (its factor is 0.004)
		LoadRace();
		Go();
		Finish();
		BackToMenu();
		Run("click Btn_Leaderboard");
		Assert.Equal("0", Run("LeaderboardScrollerController._data.Count"));

		Run("click Btn_BackLeaderboard");
		LoadRace();
		Go();
		Drift(300);
		Finish();
		int score = int.Parse(Stats.totalPoints.text);
		Assert.True(score >= 1000);
		BackToMenu();
		Run("click Btn_Leaderboard");
		Assert.Equal("1", Run("LeaderboardScrollerController._data.Count"));
		Assert.Equal(score.ToString(), Run("LeaderboardScrollerController._data[0].points"));
	}

	// Time attack scores no drift points but the base points for the share of its time limit left (the track's 100 s,
	// here doubled); the free build shows an interstitial when the results come up.
	[Fact]
	public void ATimeAttackWithinItsLimitScoresTheShareOfTheLimitLeftAndShowsAnInterstitial()
	{
		Start();
		GoogleMobileAdsUnity.interstitial = null; // a new process has no interstitial yet
		PersistentData.Instance.tracks[1].timeLimitMultiplierForTimeAttack = 2f;
		LoadRace(1, "TimeAttack");
		Go();
		Drift(300);
		Finish();
		int points = Mathf.RoundToInt(8000f * (200f - race.raceTime) / 200f);
		Assert.Equal("0 0 " + points + " " + points, Stats.driftPoints.text + " " + Stats.driftBonusPoints.text + " " + Stats.timeAttackPoints.text + " " + Stats.totalPoints.text);
		Assert.Equal(race.raceTime, PersistentData.Instance.vehicles[0].tracksBestResult[1].bestTime);
		Assert.Equal(race.raceTime, PlayerPrefsObscured.GetFloat("bestLapTime_harbour_rookie"));
		Assert.Equal(500 + points, (int)PersistentData.Instance.cash);
		Assert.True(race.raceAudioManager.raceWonSource.isPlaying); // a first best time
		Assert.Equal(1, GoogleMobileAdsUnity.interstitial.shownCount);
		BackToMenu();
		Run("click Btn_Leaderboard");
		Run("set Toggle_TimeAttack True");
		Assert.Equal(points.ToString(), Run("LeaderboardScrollerController._data[0].points"));
	}

	// Past the limit nothing is earned, a slower time than the best loses, and with remove-ads no interstitial comes.
	[Fact]
	public void ATimeAttackPastItsLimitScoresNothingAndLosesAndRemoveAdsShowsNoInterstitial()
	{
		Engine.Reset();
		PlayerPrefs.SetString("removeAds", "true"); // what the remove-ads purchase leaves
		PlayerPrefs.Save();
		Start();
		GoogleMobileAdsUnity.interstitial = null;
		PersistentData.Instance.tracks[1].timeLimitForBonus = 4; // halved in a time attack: 2 s
		PersistentData.Instance.tracks[1].timeLimitMultiplierForTimeAttack = 0.5f;
		PersistentData.Instance.vehicles[0].tracksBestResult[1].bestTime = 1f;
		LoadRace(1, "TimeAttack");
		Go();
		Drift(300);
		Finish();
		Assert.Equal("0 0", Stats.timeAttackPoints.text + " " + Stats.totalPoints.text);
		Assert.Equal(500, (int)PersistentData.Instance.cash);
		Assert.True(race.raceAudioManager.raceLostSource.isPlaying);
		Assert.False(race.raceAudioManager.raceWonSource.isPlaying);
		Assert.Null(GoogleMobileAdsUnity.interstitial);
	}

	// With double cash bought, a gold on the championship's last track (golds on the others) lifts the gold cup.
	[Fact]
	public void AGoldOnTheLastChampionshipTrackLiftsTheCupAndDoubleCashPaysTwice()
	{
		Engine.Reset();
		PlayerPrefs.SetString("doubleCash", "true"); // what the double-cash purchase leaves
		PlayerPrefs.Save();
		Start();
		Championship champ = PersistentData.Instance.championships[0];
		for (int i = 0; i < 3; i++) champ.tracks[i].medal = Championship.Medal.gold;
		champ.tracks[3].minimumPointsForGold = 1000;
		Run("click Btn_Career");
		Run("click CareerCellView(Clone)");
		LoadRace(3);
		Go();
		Drift(300);
		Finish();
		int score = int.Parse(Stats.totalPoints.text);
		Assert.True(score >= 1000, "scored " + score);
		Assert.Equal(Championship.Medal.gold, champ.tracks[3].medal);
		Assert.Equal(Championship.Medal.gold, champ.cup);
		Assert.Equal(500 + 2 * score, (int)PersistentData.Instance.cash);
		Assert.Equal((2 * score).ToString(), Stats.cashEarned.text);
	}
}
