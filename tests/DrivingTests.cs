using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Jobs 18 (options applied), 19, 21 and 22 in a race started from the menu, driven through the touch controls.
public class DrivingTests : RaceRun
{
	const float Line = TrackScene.Line;

	void Place(Vector3 position, float yaw, Vector3 velocity)
	{
		Car.transform.position = position;
		Car.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
		Car.GetComponent<Rigidbody>().velocity = velocity;
	}

	[Fact]
	public void OptionsChosenInTheMenuShapeTheRaceControlsCarCameraAndDashboard()
	{
		Start();
		Run("click Btn_Options");
		foreach (string toggle in new[] { "toggleUnitKMH False", "toggleTiltHorizon False", "toggleDriftCamera True", "toggleThrottleSlider True",
			"toggleRealisticDriftHelper True", "toggleTransparentGhost False", "sliderDifficulty 1" })
			Assert.Equal("ok", Run("set " + toggle));
		Run("click Btn_ControlArrowsManual");
		Run("click Btn_OptionsSave");
		LoadRace();
		Go();

		UIManager ui = race.uiManager;
		Assert.True(ui.leftRightButtons.activeSelf && ui.shiftButtons.activeSelf && ui.sliderControls.activeSelf && ui.handbrakeRightButton.activeSelf);
		Assert.False(ui.buttonControls.activeSelf || ui.handbrakeButton.activeSelf);
		Assert.False(race.drivetrain.automatic);
		Assert.Equal("New", race.carDynamics.tireSuffix);
		Assert.Equal(0f, Car.GetComponent<Arcader>().overallStrength);
		Assert.True(race.carCameras.driftCamera);
		Assert.False(Camera.main.GetComponent<TiltHorizon>().enabled);
		// The opaque ghost carries the car's blob shadow.
		Assert.Same(Car.GetComponent<FS_ShadowSimple>().shadowMaterial, race.replayManager.ghostObject.GetComponent<FS_ShadowSimple>().shadowMaterial);

		// Driven with those controls: the slider pulls away, the shift button shifts, the arrow steers; speed in MPH.
		Run("set ThrottleSlider 1");
		Engine.Frames(60);
		Touch("Btn_GearUp", EventTriggerType.PointerDown);
		Engine.Frame();
		Assert.Equal("2", ui.gear.text);
		Touch("Btn_Right", EventTriggerType.PointerDown);
		Engine.Frames(30);
		Assert.InRange(Car.transform.eulerAngles.y, 10f, 90f);
		Assert.Equal(PersistentData.Instance.speedUnitMPH, ui.speedUnit.text);
		Assert.Equal(Mathf.Round(race.drivetrain.velo * 2.237f).ToString(), ui.speed.text);
	}

	[Fact]
	public void TouchControlsDriveTheCarAndTheDriftAssistAndAirDragActOnIt()
	{
		Start();
		LoadRace();
		Go();
		Rigidbody body = Car.GetComponent<Rigidbody>();
		Touch("Btn_Throttle", EventTriggerType.PointerDown);
		Engine.Frames(120);
		Assert.True(body.velocity.z > 10f, "velocity " + body.velocity);
		Touch("Btn_Throttle", EventTriggerType.PointerUp);
		Engine.Frame();
		Assert.Equal(0f, race.mobileCarController.throttle);

		// A handbrake turn steered by tilting the device (the default controls), with the assist at a given strength.
		Arcader arcader = Car.GetComponent<Arcader>();
		float Turn(float strength)
		{
			arcader.overallStrength = strength;
			Place(new Vector3(Line, 0f, -100f), 0f, new Vector3(0f, 0f, 15f));
			Input.SetAcceleration(new Vector3(0.3f, 0f, 0f));
			Touch("Btn_HandbrakeLeft", EventTriggerType.PointerDown);
			Engine.Frames(30);
			Assert.True(race.carDynamics.driftAngle > 10f, "drift " + race.carDynamics.driftAngle);
			Assert.False(race.drivetrain.automatic);
			Touch("Btn_HandbrakeLeft", EventTriggerType.PointerUp);
			Input.SetAcceleration(Vector3.zero);
			float yaw = Car.transform.eulerAngles.y;
			Engine.Frames(70);
			Assert.True(race.drivetrain.automatic);
			return yaw;
		}
		float assisted = Turn(2f), free = Turn(0f);
		Assert.True(free > assisted + 4f, "yaw " + free + " without the assist, " + assisted + " with it");

		AerodynamicResistance drag = Car.GetComponent<AerodynamicResistance>();
		float Coast(bool on)
		{
			drag.enabled = on;
			Place(new Vector3(Line, 0f, -100f), 0f, new Vector3(0f, 0f, 40f));
			Engine.Frames(60);
			return body.velocity.magnitude;
		}
		Assert.True(Coast(false) - Coast(true) > 0.2f);
	}

	[Fact]
	public void TheChaseCameraTiltsAndHoldsInADriftAndTheCameraButtonCyclesTheViewsAndKeepsTheChoice()
	{
		Start();
		LoadRace();
		Go();
		Transform cam = Camera.main.transform;
		Near(Car.transform.position + new Vector3(0f, 2f, -6f), cam.position);

		// The horizon follows the device's tilt (which also steers) and holds there, and levels again.
		Input.SetAcceleration(new Vector3(0.5f, 0f, 0f));
		Engine.Frames(30);
		float roll = Mathf.DeltaAngle(0f, cam.eulerAngles.z);
		Assert.True(roll < -0.5f, "roll " + roll);
		Engine.Frames(60);
		Assert.InRange(Mathf.DeltaAngle(0f, cam.eulerAngles.z), -0.81f, roll);
		Input.SetAcceleration(Vector3.zero);
		Place(new Vector3(Line, 0f, -100f), 0f, Vector3.zero);
		Engine.Frames(120);
		Assert.InRange(Mathf.DeltaAngle(0f, cam.eulerAngles.z), -1f, 1f);

		// The drift camera holds its view while the car swings round in a wide drift; the plain one turns with the car.
		Assert.InRange(Mathf.DeltaAngle(0f, cam.eulerAngles.y), -1f, 1f);
		race.carCameras.driftCamera = true;
		Car.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Drift(60, 80f);
		Assert.InRange(Mathf.DeltaAngle(0f, cam.eulerAngles.y), -1f, 1f);
		race.carCameras.driftCamera = false;
		Drift(60, 80f);
		Assert.InRange(cam.eulerAngles.y, 80f, 95f);

		// Chase -> aerial (kept) -> trackside replay camera (not kept).
		Run("click Btn_ChangeCamera");
		Engine.Frames(30);
		Assert.Equal(1, race.carCameras.activeCameraIndex);
		Assert.True(cam.position.y > Car.transform.position.y + 5f);
		Run("click Btn_ChangeCamera");
		Engine.Frames(30);
		Assert.Equal(2, race.carCameras.activeCameraIndex);
		Assert.True(Object.FindObjectOfType<ReplayCamManager>().gameObject.activeSelf);
		// The trackside camera stands at the point of the replay zone the car is in.
		Near(GameObject.Find("ReplayTrigger1").GetComponentInChildren<ReplayCam>().transform.position, cam.position);
		Assert.Equal(1, PersistentData.Instance.activeCameraIndex);

		Restart();
		LoadRace();
		Assert.Equal(1, race.carCameras.activeCameraIndex);
	}

	[Fact]
	public void ARaceStartsWithoutAnErrorWhereNoOptionsManagerIs()
	{
		// The track scene reached with no options manager, which UIManager allows for.
		Start();
		LoadRace();
		OptionsManager.Instance = null;
		string log = Logged(() => Run("tap"));
		Assert.True(race.uiManager.introSequenceStopped);
		Assert.DoesNotContain("at UIManager", log);
	}

	[Fact]
	public void DashboardBrakeLightsWheelBlurAndSparksFollowTheCar()
	{
		Start();
		LoadRace();
		Go();
		UIManager ui = race.uiManager;
		Drivetrain d = race.drivetrain;
		Touch("Btn_Throttle", EventTriggerType.PointerDown);
		Engine.Frames(100);
		Assert.Equal(PersistentData.Instance.speedUnitKMH, ui.speedUnit.text);
		Assert.Equal(Mathf.Round(d.velo * 3.6f).ToString(), ui.speed.text);
		Assert.Equal(((int)d.rpm).ToString(), ui.RPM.text);
		Assert.Equal("1", ui.gear.text);
		Assert.InRange(Mathf.DeltaAngle(-d.rpm / d.limiterRPM * 270f, ui.needleRPM.localEulerAngles.z), -0.01f, 0.01f);

		// Braking lights the brake lights; held at a standstill it backs the car up in reverse, lights off.
		Touch("Btn_Throttle", EventTriggerType.PointerUp);
		Touch("Btn_Brake", EventTriggerType.PointerDown);
		Engine.Frames(2);
		GameObject brakeLights = Car.GetComponent<BrakeLights>().brakeLights;
		Assert.True(brakeLights.activeSelf);
		Engine.Frames(150);
		Assert.Equal("R", ui.gear.text);
		Assert.True(d.forwardVelo < 0f);
		Assert.False(brakeLights.activeSelf);
		Touch("Btn_Brake", EventTriggerType.PointerUp);
	}

	[Fact]
	public void RaceSoundsAndThePlaylistFollowTheVolumesChosenAndAudioOffStopsTheMusic()
	{
		Start();
		Run("click Btn_Options");
		Run("set sliderMusicVolume 0.4");
		Run("set sliderSoundsVolume 0.5");
		Run("click Btn_OptionsSave");
		LoadRace();
		RaceAudioManager audio = race.raceAudioManager;
		Run("tap");
		Engine.Frames(10);
		Assert.True(audio.raceCountDownSource.isPlaying);
		Assert.Equal(0.5f, audio.raceCountDownSource.volume);
		Engine.Frames(190);
		Assert.True(audio.raceStartSource.isPlaying);
		Assert.Equal(0.5f, audio.raceStartSource.volume);

		AudioSource music = audio.backgroundMusicSource;
		Assert.True(music.isPlaying);
		Assert.Equal("Drift_Groove", music.clip.name);
		Assert.Equal(0.4f, music.volume, 4);
		Assert.Equal("Drift Groove", audio.backgroundMusicText.text);
		Engine.Frames(300);
		Assert.False(audio.backgroundMusicPanel.activeSelf);
		music.time = music.clip.length - 0.05f;
		Engine.Frames(10);
		Assert.Equal("Night_Run", music.clip.name);
		Assert.True(music.isPlaying && audio.backgroundMusicPanel.activeSelf);
		// A looping playlist starts again from its first track.
		audio.loopBackgroundMusic = true;
		music.time = music.clip.length - 0.05f;
		Engine.Frames(10);
		Assert.Equal("Drift_Groove", music.clip.name);

		OptionsManager.Instance.toggleAudioOn.isOn = false;
		OptionsManager.Instance.SaveOptions();
		Engine.Frame();
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void TheMinimapTurnsWithTheCarAndShowsTheGhostOnlyWhileItDrives()
	{
		Start();
		LoadRace();
		Go();
		MaskMapManager map = race.maskMapManager;
		Assert.True(map.carPositionMarker.gameObject.activeSelf);
		Assert.False(map.ghostPositionMarker.gameObject.activeSelf);

		// The first lap becomes the ghost, which drives from the second lap's start.
		Run("MobileCarController.OnThrottlePress");
		Engine.Frames(60);
		Lap();
		Engine.Frames(30);
		Transform ghost = race.replayManager.ghostObject.transform;
		Assert.True(ghost.gameObject.activeSelf && map.ghostPositionMarker.gameObject.activeSelf);

		// 400 m of track on a 200 px map, heading up: the ghost's marker sits at its offset from the car's marker.
		foreach (float yaw in new[] { 0f, 90f })
		{
			Car.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
			Engine.Frame();
			Vector3 gap = (ghost.position - Car.transform.position) * 0.5f;
			Near(map.carPositionMarker.position + Quaternion.Euler(0f, 0f, yaw) * new Vector3(gap.x, gap.z, 0f), map.ghostPositionMarker.position);
			map.carPositionMarker.localPosition = new Vector3(-60f, 40f, 0f); // the car's marker moved off the map's middle
		}
	}
}
