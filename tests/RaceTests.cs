using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// A race started from the menu, as a player starts it; the car is then held in place by the test.
public abstract class RaceRun : GameRun
{
	protected RaceManager race;
	protected GameObject Car { get { return PersistentData.Instance.currentVehicle; } }

	// Quick race (or, after the career lists, the championship's track row) in drift mode (or `mode`); the intro plays.
	protected void LoadRace(int track = 1, string mode = "Drift")
	{
		if (!PersistentData.Instance.careerMode) Run("click Btn_QuickRace");
		Run("TrackScrollerController.TrackClicked " + track + " 0 True False");
		if (!PersistentData.Instance.careerMode) Run("MenuManager.OnActivate" + mode + "Race");
		Engine.Frames(5);
		race = Object.FindObjectOfType<RaceManager>();
	}

	// A tap ends the intro; the 3 s countdown follows, then the race.
	protected void Go()
	{
		Run("tap");
		Engine.Frames(200);
		Assert.True(race.raceStarted);
	}

	// The car kept where it is, heading as it is, its velocity held at `angle` degrees to its heading.
	protected void Drift(int frames, float angle = 30f, float speed = 20f)
	{
		Transform car = Car.transform;
		Vector3 position = car.position;
		Quaternion heading = car.rotation;
		Rigidbody body = Car.GetComponent<Rigidbody>();
		for (int i = 0; i < frames; i++)
		{
			car.position = position;
			car.rotation = heading;
			body.velocity = Quaternion.Euler(0f, angle, 0f) * car.forward * speed;
			Engine.Frame();
		}
	}

	// The car put into a checkpoint's trigger box and lifted out of it.
	protected void Pass(string gate)
	{
		Car.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Car.transform.position = GameObject.Find(gate).transform.position - Vector3.up * 2f;
		Engine.Frames(2);
		Car.transform.position += Vector3.up * 10f;
		Engine.Frames(2);
	}

	// A finger down on (or lifted from) a touch control: the EventTrigger entries UIManager gave it run.
	protected static void Touch(string control, EventTriggerType type)
	{
		GameObject.Find(control).GetComponent<EventTrigger>().Fire(type);
	}

	protected void Lap()
	{
		foreach (string gate in new[] { "CheckPointNorth", "CheckPointWest", "CheckPointSouth", "StartFinish" })
			Pass(gate);
	}
}

// Issue 6: the track scene and RaceManager (jobs 18-22, 25).
public class RaceTests : RaceRun
{
	[Fact]
	public void TheRaceStartsWithTheChosenCarAndItsTuningOnTheSpawnPoint()
	{
		Start();
		Customizations tuning = PersistentData.Instance.vehicles[0].customizations;
		tuning.selectedFinalRatio = 4.5f;
		tuning.selectedSteeringAngleFactor = 1f;
		LoadRace();

		Assert.Equal(3, Application.loadedLevel);
		Assert.Same(race.mobileCarController.gameObject, Car);
		Assert.Equal(GameObject.Find("SpawnPosition").transform.position, Car.transform.position);
		Assert.Equal(4.5f, race.drivetrain.finalDriveRatio);
		Assert.Equal(50f, race.carDynamics.axles.frontAxle.maxSteeringAngle);
		Assert.Null(PersistentData.Instance.hint);
		Assert.True(race.isSequencePlaying);
		Assert.False(Car.activeSelf);

		Go();
		Assert.True(Car.activeSelf);
		Assert.True(race.pointsManager.pointsCalcEnabled);
		Assert.True(race.replayManager.isRecording);

		// An inverse-direction track starts on the reverse spawn point.
		PersistentData.Instance.tracks[1].inverseDirection = true;
		PersistentData.Instance.StartRace();
		Engine.Frames(5);
		Assert.Equal(GameObject.Find("SpawnPositionReverse").transform.position, PersistentData.Instance.currentVehicle.transform.position);
	}

	[Fact]
	public void AHeldDriftScoresWithARisingComboAndAProximityBonusAndACollisionBanksItAsComboLost()
	{
		Start();
		LoadRace();
		Go();
		PointsManager points = race.pointsManager;
		Drift(300);
		int scored = points.totalPoints;
		Assert.True(scored > 1000, "scored " + scored);
		Assert.True(points.driftComboFactor >= 2);
		Assert.Equal(scored.ToString(), points.totalPointsText.text);

		// Into the start/finish gate (a trigger, no wall), 0.2 m ahead of the front corner: no bonus.
		Car.transform.position = new Vector3(TrackScene.Line, 0f, -2f - Car.GetComponent<BoxCollider>().size.z / 2f * 0.95f - 0.2f);
		Car.transform.rotation = Quaternion.identity;
		Drift(20, -60f);
		Assert.Equal(1, points.proximityFactor);

		// Along the island's wall, 0.3 m off: the proximity bonus.
		Car.transform.position = new Vector3(TrackScene.Island + Car.GetComponent<BoxCollider>().size.x / 2f + 0.3f, 0f, 10f);
		Car.transform.rotation = Quaternion.identity;
		Drift(20, -20f);
		Assert.True(points.proximityFactor > 1);
		Assert.Equal(points.proximityFactor.ToString(), points.TMPproximityFactor.text);
		Assert.InRange(Time.timeScale, 0.5f, 0.99f); // slow motion near the wall

		// Into the wall, sideways: the combo ends, its points stay.
		Car.GetComponent<Rigidbody>().velocity = new Vector3(-10f, 0f, 0f);
		Engine.Frames(10);
		Assert.True(points.collision);
		Assert.Equal("Combo Lost!", points.partialPointsText.text);
		Assert.Equal(1, (int)points.driftComboFactor);
		Assert.True(points.totalPoints >= scored);
	}

	[Fact]
	public void OffTheTrackOrTheWrongWayNothingScoresAndACarOnItsRoofIsPutBack()
	{
		Start();
		LoadRace();
		Go();
		// On the grass beyond the asphalt: the off-track warning, no points.
		Car.transform.position = new Vector3(TrackScene.Asphalt + 20f, 0f, 0f);
		Drift(100);
		Assert.True(race.carDynamics.allWheelsOutOfTrack);
		Assert.True(race.pointsManager.offTrack.activeSelf);
		Assert.Equal(0, (int)race.pointsManager.totalPoints);

		// On its roof for 3 s: back on its wheels, heading kept, a little higher.
		Car.transform.position = new Vector3(TrackScene.Line, 0.5f, -110f);
		Car.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
		Engine.Frames(200);
		Assert.True(Car.transform.up.y > 0.9f, "up " + Car.transform.up);

		Car.transform.position = GameObject.Find("SpawnPosition").transform.position;
		Car.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		Drift(10);
		int before = race.pointsManager.totalPoints;
		Drift(200);
		Assert.True(Car.GetComponent<WrongDirectionChecker>().wrongDirection);
		Assert.Equal(before, (int)race.pointsManager.totalPoints);
		Assert.False(race.pointsManager.pointsInfoRoot.activeSelf);
	}

	[Fact]
	public void PassingTheCheckpointsInOrderCountsALap()
	{
		Start();
		LoadRace();
		Go();
		Pass("StartFinish");
		Assert.False(race.raceAudioManager.raceCheckPointSource.isPlaying);
		Pass("CheckPointNorth");
		Assert.True(race.raceAudioManager.raceCheckPointSource.isPlaying);
		Assert.Equal(0, race.lap);
		Pass("CheckPointWest");
		Pass("CheckPointSouth");
		Assert.Equal(0, race.lap);
		Pass("StartFinish");
		Assert.Equal(1, race.lap);
		Assert.False(race.raceEnded);
	}

	[Fact]
	public void EscapePausesTheRaceAndResumeGoesOn()
	{
		Start();
		LoadRace();
		Go();
		Run("MobileCarController.OnThrottlePress");
		Engine.Frames(30);
		Escape();
		Assert.Equal(0f, Time.timeScale);
		Assert.True(race.pausePanel.activeSelf);
		Vector3 at = Car.transform.position;
		float raceTime = race.raceTime;
		Engine.Frames(30);
		Assert.Equal(at, Car.transform.position);
		Assert.Equal(raceTime, race.raceTime);

		Run("click Btn_Resume");
		Engine.Frames(30);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(race.pausePanel.activeSelf);
		Assert.True(Car.transform.position.z > at.z);

		// The pause panel's menu button leaves the race.
		Run("RaceManager.EnablePauseMode");
		Run("click Btn_PauseMenu");
		Engine.Frames(5);
		Assert.Equal("1 1", Application.loadedLevel + " " + Time.timeScale);
	}
}
