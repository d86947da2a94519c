using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;

/// <summary>
/// Runs a race in the track scene. Awake puts the chosen car on the spawn point with its
/// customisations and tuning and hands it to the replay, minimap and checkpoints. When the intro
/// has ended the countdown plays, then scoring and recording start. Laps are counted through the
/// checkpoints; the best lap is saved as a ghost of the track and played from each lap start. At the
/// end of the last lap (drift race and time attack) the results are saved where the menu reads them
/// and the results panel is shown, with a full replay and the way back to the menu.
/// </summary>
public class RaceManager : MonoBehaviour
{
	public MyPhysicMaterial[] physicMaterials;
	public TrackProperties trackProperties;
	public RaceAudioManager raceAudioManager;
	public ReplayManager replayManager;
	public MaskMapManager maskMapManager;
	public UIManager uiManager;
	public CarCameras carCameras;
	public GameObject pausePanel;

	[HideInInspector] public PointsManager pointsManager;
	[HideInInspector] public MobileCarController mobileCarController;
	[HideInInspector] public CarDynamics carDynamics;
	[HideInInspector] public Drivetrain drivetrain;
	[HideInInspector] public int indexC;
	[HideInInspector] public bool isSequencePlaying;

	public bool raceStarted;
	public bool raceEnded;
	public int lap; // laps completed
	public float raceTime;
	public float bestLapTime;

	private PersistentData data;
	private Track track;
	private CheckPoint[] checkPoints;
	private bool countdownStarted;
	private int lapStartPoint;
	private int checkPointsPassed;

	void Awake()
	{
		data = PersistentData.Instance;
		track = data.tracks[data.selectedTrack];
		indexC = data.selectedVehicle;

		Transform spawn = (track.inverseDirection ? trackProperties.spawnPositionReverse : trackProperties.spawnPosition).transform;
		GameObject car = (GameObject)Instantiate(Resources.Load(data.vehicles[indexC].prefabPath), spawn.position, spawn.rotation);
		data.currentVehicle = car;
		pointsManager = car.GetComponent<PointsManager>();
		mobileCarController = car.GetComponent<MobileCarController>();
		carDynamics = car.GetComponent<CarDynamics>();
		drivetrain = car.GetComponent<Drivetrain>();
		carDynamics.physicMaterials = physicMaterials;
		foreach (MyCamera myCamera in carCameras.cameras)
			myCamera.target = car.transform;
		UpdateCar();

		replayManager.raceManager = this;
		replayManager.playerIndexC = indexC;
		replayManager.isActive = true;
		// The ghost is built now, while the car is active (the intro hides it).
		replayManager.LoadPlaybackData(GhostFileName());
		bestLapTime = replayManager.fileLoaded ? replayManager.playbackSnapShot.playbackTime : float.MaxValue;
		replayManager.InitGhost(data.transparentGhost);

		maskMapManager.carTransform = car.transform;
		maskMapManager.ghostTransform = replayManager.ghostObject.transform;

		WrongDirectionChecker wrongDirectionChecker = car.GetComponent<WrongDirectionChecker>();
		foreach (CheckPoint checkPoint in FindObjectsOfType<CheckPoint>())
			checkPoint.wrongDirectionChecker = wrongDirectionChecker;
		checkPoints = trackProperties.checkPointsContainer.GetComponentsInChildren<CheckPoint>();

		if (data.hint != null)
		{
			Destroy(data.hint);
			data.hint = null;
		}
		// No banner in a race, also one started from a career track row, which no race-mode button hides it for.
		data.HideBanner();
	}

	/// <summary>
	/// The garage's customisations and tuning of the selected car, applied through PersistentData
	/// as MenuManager applies them to the garage car.
	/// </summary>
	void UpdateCar()
	{
		Customizations c = data.vehicles[indexC].customizations;
		if (c.isLastSelectionBodyColor)
			data.ChangeBodyColor(c.ownedBodyColors[c.selectedBodyColor].indexBodyColor, indexC);
		else
			data.ChangeVinyl(c.ownedVinyls[c.selectedVinyl].indexVinyl, indexC);
		OwnedRim rim = c.ownedRims[c.selectedRim];
		data.ChangeRims(rim.indexRim, indexC, false);
		data.ChangeRimsColor(int.Parse(rim.indexColors.Split(',')[rim.selectedRimColor]));
		data.ChangeTiresCustomization(c.ownedTires[c.selectedTire].indexTire, indexC);

		if (c.ownedEnginePerformances.Length != 0) data.ChangeEnginePerformance(c.ownedEnginePerformances[c.selectedEnginePerf].indexPerf, indexC);
		if (c.ownedTurboPerformances.Length != 0) data.ChangeTurboPerformance(c.ownedTurboPerformances[c.selectedTurboPerf].indexPerf, indexC);
		if (c.ownedFirmwarePerformances.Length != 0) data.ChangeFirmwarePerformance(c.ownedFirmwarePerformances[c.selectedFirmwarePerf].indexPerf, indexC);
		if (c.ownedAirIntakePerformances.Length != 0) data.ChangeAirIntakePerformance(c.ownedAirIntakePerformances[c.selectedAirIntakePerf].indexPerf, indexC);
		if (c.ownedExhaustPerformances.Length != 0) data.ChangeExhaustPerformance(c.ownedExhaustPerformances[c.selectedExhaustPerf].indexPerf, indexC);
		data.UpdateEngine(drivetrain, indexC);
		if (c.ownedWeightRedPerformances.Length != 0) data.ChangeWeightRedPerformance(c.ownedWeightRedPerformances[c.selectedWeightRedPerf].indexPerf, indexC);
		if (c.ownedSuspHeightPerformances.Length != 0) data.ChangeSuspHeightPerformance(c.ownedSuspHeightPerformances[c.selectedSuspHeightPerf].indexPerf, indexC);

		data.ApplyWheelTuning(carDynamics, indexC, c.selectedFrontCamberFactor, c.selectedRearCamberFactor, c.selectedSteeringAngleFactor);
		data.ApplyTireTuning(carDynamics, indexC, false);
		data.ApplyWeightDistrTuning(carDynamics, indexC, c.selectedWeightDistrFactor);
		for (int i = 0; i < c.selectedGearRatios.Length; i++)
			data.ApplyGearRatiosTuning(drivetrain, indexC, i + 1, c.selectedGearRatios[i]);
		data.ApplyGearRatiosTuning(drivetrain, indexC, 0, c.selectedFinalRatio);
		if (c.ownedShiftTimePerformances.Length != 0) data.ChangeShiftTimePerformance(c.ownedShiftTimePerformances[c.selectedShiftTimePerf].indexPerf, indexC);
	}

	string GhostFileName()
	{
		return "ghost_" + track.id;
	}

	void Update()
	{
		if (isSequencePlaying || raceEnded)
			return;

		// The countdown plays once the intro has ended; the race starts when it is over.
		if (!countdownStarted)
		{
			countdownStarted = true;
			PlaySound(raceAudioManager.raceCountDownSource, raceAudioManager.raceCountDownVolume);
		}
		if (!raceStarted)
		{
			if (!raceAudioManager.raceCountDownSource.isPlaying)
				BeginRace();
			return;
		}

		raceTime += Time.deltaTime;
		CountLaps();
	}

	void BeginRace()
	{
		raceStarted = true;
		PlaySound(raceAudioManager.raceStartSource, raceAudioManager.raceStartVolume);
		pointsManager.pointsCalcEnabled = data.raceMode == RaceMode.driftRace || data.raceMode == RaceMode.training;
		StartLap();
		replayManager.StartRecording();
		if (data.showAds && !data.removeAds)
			data.RequestInterstitial();
	}

	// The effect sources ignore the listener volume, so the options' sounds volume and audio switch are applied here.
	void PlaySound(AudioSource source, float volume)
	{
		source.volume = volume * data.soundsVolume * OptionsManager.Instance.volumeFactor;
		source.Play();
	}

	void StartLap()
	{
		lapStartPoint = replayManager.recordSnapShot.snapShotsCount;
		replayManager.lapTimer = 0f;
		if (replayManager.playbackSnapShot.snapShotsCount > 0)
			replayManager.StartPlayback(true);
	}

	/// <summary>
	/// A lap is done when the end point is passed after every checkpoint of the container; an end
	/// point passed before that does not count.
	/// </summary>
	void CountLaps()
	{
		int passed = 0;
		foreach (CheckPoint checkPoint in checkPoints)
			if (checkPoint.passed)
				passed++;
		if (passed > checkPointsPassed)
			PlaySound(raceAudioManager.raceCheckPointSource, raceAudioManager.raceCheckPointVolume);
		checkPointsPassed = passed;
		if (passed < checkPoints.Length)
		{
			trackProperties.endPoint.passed = false;
			return;
		}
		if (!trackProperties.endPoint.passed)
			return;

		foreach (CheckPoint checkPoint in checkPoints)
			checkPoint.passed = false;
		trackProperties.endPoint.passed = false;
		lap++;

		if (replayManager.lapTimer < bestLapTime)
			SaveGhost();

		if (lap >= track.numberOfLaps && (data.raceMode == RaceMode.driftRace || data.raceMode == RaceMode.timeAttackRace))
			FinishRace();
		else
			StartLap();
	}

	/// <summary>
	/// The samples of the lap just driven become the ghost (played from the next lap start) and
	/// its file.
	/// </summary>
	void SaveGhost()
	{
		bestLapTime = replayManager.lapTimer;
		CopyRecording(lapStartPoint);
		replayManager.SavePlaybackData(GhostFileName());
	}

	// The recorded samples from a point to the end become the playback data.
	void CopyRecording(int from)
	{
		replayManager.startRecordPoint = from;
		replayManager.endRecordPoint = replayManager.recordSnapShot.snapShotsCount;
		replayManager.playbackShift = 0f;
		replayManager.CopyRecordDataToPlaybackData();
	}

	void FinishRace()
	{
		raceEnded = true;
		pointsManager.raceEnded = true;
		pointsManager.pointsCalcEnabled = false;
		replayManager.StopRecording();

		// The time limit is timeLimitForBonus seconds (times timeLimitMultiplierForTimeAttack in a time attack). A time attack
		// earns timeAttackBasePoints x timeMultiplier scaled by the share of the limit left at the finish; a drift race
		// earns a bonus of the seconds left x points x timeMultiplier. Nothing is earned past the limit.
		bool timeAttack = data.raceMode == RaceMode.timeAttackRace;
		float timeLimit = track.timeLimitForBonus * (timeAttack ? track.timeLimitMultiplierForTimeAttack : 1f);
		float timeLeft = Mathf.Max(0f, timeLimit - raceTime);
		int driftBonus = timeAttack ? 0 : Mathf.RoundToInt(timeLeft * track.points * track.timeMultiplier);
		int timeAttackPoints = timeAttack ? Mathf.RoundToInt(data.timeAttackBasePoints * track.timeMultiplier * timeLeft / timeLimit) : 0;
		int score = pointsManager.totalPoints + driftBonus + timeAttackPoints;
		string time = uiManager.FormatTime(raceTime);
		// Points earned turn into cash one to one, twice that with double cash.
		int cashEarned = data.doubleCash ? score * 2 : score;

		Vehicle vehicle = data.vehicles[indexC];
		TrackBestResult best = vehicle.tracksBestResult[data.selectedTrack];
		bool newBestTime = best.bestTime == 0f || raceTime < best.bestTime;
		bool won = timeAttack ? newBestTime : score > best.bestScore;
		best.bestScore = Mathf.Max(best.bestScore, score);
		if (newBestTime)
			best.bestTime = raceTime;
		string trackCarId = track.id + "_" + vehicle.name.Trim().Replace(" ", string.Empty).ToLower();
		PlayerPrefsObscured.SetInt("maxPoints_" + trackCarId, best.bestScore);
		PlayerPrefsObscured.SetFloat("bestLapTime_" + trackCarId, best.bestTime);

		int champIndex = -1;
		Championship.Medal medal = Championship.Medal.none;
		if (data.careerMode)
		{
			champIndex = data.selectedChampionship;
			Championship championship = data.championships[champIndex];
			Championship.Track champTrack = championship.tracks[data.selectedTrackInChampionship];
			medal = MedalFor(champTrack, score);
			won = medal != Championship.Medal.none;
			champTrack.maxPoints = Mathf.Max(champTrack.maxPoints, score);
			champTrack.medal = MedalFor(champTrack, champTrack.maxPoints);

			// The cup from the medal points (gold 3, silver 2, bronze 1), in the bands PersistentData loads with.
			int medalPoints = 0;
			foreach (Championship.Track t in championship.tracks)
				medalPoints += (int)t.medal;
			championship.cup = medalPoints < 4 ? Championship.Medal.none : medalPoints < 8 ? Championship.Medal.bronze
				: medalPoints <= 10 ? Championship.Medal.silver : Championship.Medal.gold;
			PlayerPrefsObscured.SetInt("maxPoints_" + championship.name.ToLower().Trim().Replace(" ", string.Empty) + "_" + track.id, champTrack.maxPoints);
		}

		data.totalPoints = data.totalPoints + score;
		data.cash = data.cash + cashEarned;
		PlayerPrefsObscured.SetInt("totalPoints", data.totalPoints);
		PlayerPrefsObscured.SetInt("cash", data.cash);
		PlayerPrefsObscured.Save();
		data.SaveLocalDataToCloud(indexC, champIndex, -1, false);

		SaveLocalScore(score, time);
		if (data.autoSubmitScore && score >= data.minScoreForLeaderboard * track.minScoreFactor)
			SubmitScore(score, time);

		// A win is a medal in the career, a new best result in a quick race.
		if (won)
			PlaySound(raceAudioManager.raceWonSource, raceAudioManager.raceWonVolume);
		else
			PlaySound(raceAudioManager.raceLostSource, raceAudioManager.raceLostVolume);
		ShowResults(score, driftBonus, timeAttackPoints, time, medal, cashEarned);
	}

	static Championship.Medal MedalFor(Championship.Track t, int points)
	{
		if (points >= t.minimumPointsForGold) return Championship.Medal.gold;
		if (points >= t.minimumPointsForSilver) return Championship.Medal.silver;
		if (points >= t.minimumPointsForBronze) return Championship.Medal.bronze;
		return Championship.Medal.none;
	}

	/// <summary>
	/// The next entry of the device leaderboard, in the keys LeaderboardScrollerController reads
	/// (trackName holds the track id); a list it has already read gets the entry too.
	/// </summary>
	void SaveLocalScore(int score, string time)
	{
		PlayerLocalScore entry = new PlayerLocalScore();
		entry.playerName = data.playerName;
		entry.trackName = track.id;
		entry.trackTime = time;
		entry.trackPoints = score;
		entry.selectedVehicle = indexC;
		entry.countryCode = CountryDetection.Instance.countryCode;
		entry.createTime = DateTime.Now.ToString("MM-dd-yyyy");

		int n = 0;
		while (PlayerPrefs.GetString("playerName" + n, string.Empty) != string.Empty)
			n++;
		PlayerPrefs.SetString("playerName" + n, entry.playerName);
		PlayerPrefs.SetString("trackName" + n, entry.trackName);
		PlayerPrefs.SetString("trackTime" + n, entry.trackTime);
		PlayerPrefs.SetInt("trackPoints" + n, entry.trackPoints);
		PlayerPrefs.SetInt("selectedVehicle" + n, entry.selectedVehicle);
		PlayerPrefs.SetString("countryCode" + n, entry.countryCode);
		PlayerPrefs.SetString("createTime" + n, entry.createTime);
		PlayerPrefs.Save();
		if (data.playerLocalScores.Count > 0)
			data.playerLocalScores.Add(entry);
	}

	[Serializable]
	class LeaderboardEntry
	{
		public string trackId;
		public string countryCode;
		public string playerName;
		public int vehicle;
		public string trackTime;
		public int score;
	}

	class SubmitCallBack : App42CallBack
	{
		public void OnSuccess(object response) { Debug.Log("RaceManager: score submitted"); }
		public void OnException(Exception e) { Debug.LogError("RaceManager: score not submitted: " + e.Message); }
	}

	/// <summary>
	/// The online leaderboard entry, with the fields LeaderboardScrollerController queries and shows.
	/// </summary>
	void SubmitScore(int score, string time)
	{
		LeaderboardEntry entry = new LeaderboardEntry();
		entry.trackId = track.id;
		entry.countryCode = CountryDetection.Instance.countryCode;
		entry.playerName = data.playerName;
		entry.vehicle = indexC;
		entry.trackTime = time;
		entry.score = score;
		App42API.Initialize("YOUR_APP42_API_KEY", Crypto.Decrypt(Keys.secretKey));
		App42API.BuildStorageService().InsertJSONDocument("LEADERBOARD", "leaderboard", JsonUtility.ToJson(entry), new SubmitCallBack());
	}

	void ShowResults(int score, int driftBonus, int timeAttackPoints, string time, Championship.Medal medal, int cashEarned)
	{
		RaceStatsManager stats = uiManager.raceStatsPanel.GetComponent<RaceStatsManager>();
		stats.flag.sprite = Resources.Load<Sprite>("GUI/Flags/" + CountryDetection.Instance.countryCode);
		stats.medal.sprite = Resources.Load<Sprite>("GUI/medal_" + medal);
		stats.playerName.text = data.playerName;
		stats.carName.text = data.vehicles[indexC].name;
		stats.trackName.text = track.name;
		stats.raceTime.text = time;
		stats.bestCombo.text = pointsManager.bestCombo.ToString();
		stats.driftPoints.text = pointsManager.totalPoints.ToString();
		stats.driftBonusPoints.text = driftBonus.ToString();
		stats.timeAttackPoints.text = timeAttackPoints.ToString();
		stats.totalPoints.text = score.ToString();
		stats.cashEarned.text = cashEarned.ToString();
		stats.longestDrift.text = pointsManager.bestDriftTime.ToString("0.00");
		stats.topDriftSpeed.text = Mathf.RoundToInt(pointsManager.bestDriftSpeed).ToString();
		stats.topDriftAngle.text = Mathf.RoundToInt(pointsManager.bestDriftAngle).ToString();
		stats.closestDriftToWall.text = Mathf.RoundToInt(pointsManager.bestProximity * 1000f).ToString();
		uiManager.raceStatsPanel.SetActive(true);
		PlaySound(raceAudioManager.pointsEarnedSource, raceAudioManager.pointsEarnedVolume);
		if (data.showAds && !data.removeAds)
			data.ShowInterstitial();
	}

	/// <summary>
	/// The whole recording played on the car itself (the results panel's replay button).
	/// </summary>
	public void StartReplay()
	{
		replayManager.ghostObject.SetActive(false);
		replayManager.lapTimer = replayManager.totalRecordTimer;
		CopyRecording(0);
		replayManager.InitReplay();
		replayManager.StartPlayback(true);
	}

	public void BackToMenu()
	{
		Time.timeScale = 1f;
		AudioListener.pause = false;
		SceneManager.LoadScene(data.menuLevelIndex);
	}

	public void EnablePauseMode()
	{
		Time.timeScale = 0f;
		AudioListener.pause = true;
		replayManager.isPaused = true;
		pausePanel.SetActive(true);
	}

	public void DisablePauseMode()
	{
		Time.timeScale = 1f;
		AudioListener.pause = false;
		replayManager.isPaused = false;
		pausePanel.SetActive(false);
	}
}
