// The track scenes (build index = a track's levelIndex - 1, or levelIndexFreeVersion - 1 where set) and the race car
// prefabs. Every track is the same plain closed course: a ring of asphalt around a walled island, fenced outside, with
// grass beyond the asphalt. Its checkpoints are gates from the island to the fence (north, west, south; the east gate
// is the start/finish line), so any lap around the island passes them; the waypoints run counter-clockwise on a circle
// of radius 60 (the racing line), the reverse ones clockwise. The grid is on the line 110 m before the start/finish
// line: (60, 0, -110) heading north (reverse: (60, 0, 110), heading south).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WellFired;

public static class TrackScene
{
	public const int CarLayer = 9;
	public const float Island = 20f, Asphalt = 150f, Fence = 200f, Grass = 300f, Line = 60f;

	static readonly string[] Music = { "Music/Drift_Groove", "Music/Night_Run" };

	[Serializable] class TrackTable { public Track[] tracks; }

	public static void Register()
	{
		// The race car at each prefabPath: the garage car's parts plus what the race scripts reach on it.
		foreach (Vehicle v in Prefabs.Vehicles)
		{
			Vehicle vehicle = v;
			Prefabs.CarData data = Array.Find(Prefabs.Cars, c => c.id == v.id);
			Engine.RegisterPrefab(v.prefabPath, () => RaceCar(vehicle, data));
		}
		// The race music that RaceAudioManager loads by name.
		foreach (string music in Music)
			Engine.RegisterAsset(music, Kit.Clip(music.Substring(music.IndexOf('/') + 1), 150f));
		foreach (Track t in Host.Load<TrackTable>("PersistentData").tracks)
		{
			Engine.RegisterScene(t.levelIndex - 1, Build);
			if (t.levelIndexFreeVersion != 0) Engine.RegisterScene(t.levelIndexFreeVersion - 1, Build);
		}
	}

	static GameObject RaceCar(Vehicle vehicle, Prefabs.CarData d)
	{
		GameObject car = Prefabs.Car(vehicle, d, Prefabs.CarKind.Race);
		car.layer = CarLayer; // its own layer, which the proximity rays leave out
		car.GetComponent<CarDynamics>().carController = car.AddComponent<MobileCarController>();
		car.AddComponent<Arcader>();
		car.AddComponent<AerodynamicResistance>();
		PointsManager points = car.AddComponent<PointsManager>();
		points.proximityArrowFront = Kit.Mesh("ProximityArrowFront", car.transform, Kit.Mat("ProximityArrow")).transform;
		points.proximityArrowRear = Kit.Mesh("ProximityArrowRear", car.transform, Kit.Mat("ProximityArrow")).transform;
		car.AddComponent<WrongDirectionChecker>();
		car.AddComponent<UpsideDownChecker>();
		car.AddComponent<DashBoard>();
		car.AddComponent<BrakeLights>().brakeLights = Kit.Mesh("BrakeLights", car.transform, Kit.Mat("BrakeLights"));
		SparkManager sparks = car.AddComponent<SparkManager>();
		sparks.leftSparkles = Kit.Add<ParticleSystem>("LeftSparkles", car.transform);
		sparks.rightSparkles = Kit.Add<ParticleSystem>("RightSparkles", car.transform);
		car.AddComponent<FS_ShadowSimple>().shadowMaterial = Kit.Mat("BlobShadow");
		Kit.Go("BlobShadow", car.transform).AddComponent<BlobShadowController>();
		Transform body = car.GetComponentInChildren<Body>().transform;
		Kit.Mesh("Interior", body, Kit.Mat("Interior")).AddComponent<Interior>();
		Kit.Mesh("Wing", body, Kit.Mat(vehicle.id + "_wing")).AddComponent<Wing_>();
		foreach (Wheel w in car.GetComponent<Axles>().allWheels)
			w.model.AddComponent<BlurredWheelEffect>();
		return car;
	}

	static BoxCollider Box(string name, Transform parent, Vector3 center, Vector3 size, bool trigger = false, PhysicMaterial material = null)
	{
		BoxCollider box = Kit.Add<BoxCollider>(name, parent);
		box.transform.position = center;
		box.size = size;
		box.isTrigger = trigger;
		if (trigger) box.gameObject.layer = 2; // gates and replay zones: "Ignore Raycast", so the proximity rays pass them
		box.sharedMaterial = material;
		return box;
	}

	static Transform Point(string name, Transform parent, Vector3 position, float yaw = 0f)
	{
		Transform t = Kit.Go(name, parent).transform;
		t.position = position;
		t.rotation = Quaternion.Euler(0f, yaw, 0f);
		return t;
	}

	public static void Build()
	{
		// Camera and light. CarCameras follows the car RaceManager puts in (chase, aerial, and the trackside replay
		// camera that the replay triggers move).
		GameObject cam = Kit.Go("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(Line, 3f, -10f);
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		Kit.Add<ParticleSystem>("SlowMotionParticles", cam.transform);
		CarCameras carCameras = cam.AddComponent<CarCameras>();
		carCameras.cameras = new[]
		{
			new MyCamera { type = CarCameras.Types.SmoothLookAt, distance = 6f, height = 2f },
			new MyCamera { type = CarCameras.Types.Ariel },
			new MyCamera { type = CarCameras.Types.StandStill, position = Point("ReplayCameraPoint", null, new Vector3(0f, 15f, 0f)), isForRaceStart = false, isReplay = true },
		};
		Kit.Add<Light>("Directional Light", null).shadows = LightShadows.Soft;

		// Race audio first, so that its Start has made the effect sources before the intro disables it.
		RaceAudioManager audio = Kit.Add<RaceAudioManager>("RaceAudioManager", null);
		audio.gameObject.AddComponent<AudioSource>();
		audio.raceCountDown = Kit.Clip("Race_CountDown", 3f);
		audio.raceCheckPoint = Kit.Clip("Race_CheckPoint", 1f);
		audio.raceStart = Kit.Clip("Race_Start", 1f);
		audio.raceWon = Kit.Clip("Race_Won", 3f);
		audio.raceLost = Kit.Clip("Race_Lost", 3f);
		audio.pointsEarned = Kit.Clip("Points_Earned", 1f);
		audio.backgroundMusics = Music;

		// The course.
		Transform course = Kit.Go("Course").transform;
		Skidmarks skidmarks = Kit.Add<Skidmarks>("Skidmarks", course);
		skidmarks.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Kit.Mat("Skidmarks");
		skidmarks.normalTexture = new Texture { name = "Skidmarks_normal" };
		skidmarks.slickTexture = new Texture { name = "Skidmarks_slick" };
		MyPhysicMaterial asphalt = new MyPhysicMaterial { physicMaterial = new PhysicMaterial("Asphalt"), skidmarks = skidmarks };
		MyPhysicMaterial grass = new MyPhysicMaterial { physicMaterial = new PhysicMaterial("Grass"), grip = 0.6f, isOffroad = true, isSkidMark = false, skidmarks = skidmarks, surfaceType = CarDynamics.SurfaceType.grass };
		Box("Asphalt", course, new Vector3(0f, -0.5f, 0f), new Vector3(2 * Asphalt, 1f, 2 * Asphalt), false, asphalt.physicMaterial);
		Box("Grass", course, new Vector3(0f, -0.51f, 0f), new Vector3(2 * Grass, 1f, 2 * Grass), false, grass.physicMaterial);
		Box("Island", course, new Vector3(0f, 1f, 0f), new Vector3(2 * Island, 2f, 2 * Island));
		for (int i = 0; i < 4; i++)
		{
			Vector3 side = Quaternion.Euler(0f, 90f * i, 0f) * Vector3.forward;
			Box("Fence" + i, course, side * Fence + Vector3.up, i % 2 == 0 ? new Vector3(2 * Fence, 2f, 1f) : new Vector3(1f, 2f, 2 * Fence));
		}

		TrackProperties track = Kit.Add<TrackProperties>("TrackProperties", course);
		track.spawnPosition = Point("SpawnPosition", course, new Vector3(Line, 0f, -110f)).gameObject;
		track.spawnPositionReverse = Point("SpawnPositionReverse", course, new Vector3(Line, 0f, 110f), 180f).gameObject;
		track.waypointContainer = Kit.Go("Waypoints", course);
		track.waypointContainerReverse = Kit.Go("WaypointsReverse", course);
		for (int i = 0; i < 12; i++)
		{
			Point("Waypoint" + i, track.waypointContainer.transform, Quaternion.Euler(0f, -30f * i, 0f) * Vector3.right * Line);
			Point("Waypoint" + i, track.waypointContainerReverse.transform, Quaternion.Euler(0f, 30f * i, 0f) * Vector3.right * Line);
		}
		// Gates 4 m deep from the island to the fence: east (start/finish), then north, west, south.
		float length = Fence - Island, middle = (Fence + Island) / 2f;
		track.startPoint = track.endPoint = Box("StartFinish", course, new Vector3(middle, 2f, 0f), new Vector3(length, 4f, 4f), true).gameObject.AddComponent<CheckPoint>();
		track.checkPointsContainer = Kit.Go("CheckPoints", course);
		Box("CheckPointNorth", track.checkPointsContainer.transform, new Vector3(0f, 2f, middle), new Vector3(4f, 4f, length), true).gameObject.AddComponent<CheckPoint>();
		Box("CheckPointWest", track.checkPointsContainer.transform, new Vector3(-middle, 2f, 0f), new Vector3(length, 4f, 4f), true).gameObject.AddComponent<CheckPoint>();
		Box("CheckPointSouth", track.checkPointsContainer.transform, new Vector3(0f, 2f, -middle), new Vector3(4f, 4f, length), true).gameObject.AddComponent<CheckPoint>();

		// Trackside replay cameras: a trigger zone per quarter of the ring, each with its camera point.
		ReplayCamManager replayCams = Kit.Add<ReplayCamManager>("ReplayCamManager", null);
		for (int i = 0; i < 4; i++)
		{
			Quaternion turn = Quaternion.Euler(0f, 90f * i, 0f);
			BoxCollider zone = Box("ReplayTrigger" + i, replayCams.transform, turn * new Vector3(middle, 2f, middle), new Vector3(Fence, 4f, Fence), true);
			zone.gameObject.AddComponent<ReplayTrigger>();
			Point("ReplayCam", zone.transform, turn * new Vector3(Fence - 10f, 8f, Fence - 10f)).gameObject.AddComponent<ReplayCam>();
		}

		// UI.
		Transform canvas = Kit.Go("Canvas").AddComponent<RectTransform>();
		UIManager ui = Kit.Add<UIManager>("UIManager", canvas);
		ui.raceUI = Kit.Go("RaceUI", canvas);
		Transform hud = ui.raceUI.transform;
		ui.needleRPM = Kit.Add<RectTransform>("NeedleRPM", hud);
		ui.shiftButtons = Kit.Go("ShiftButtons", hud);
		ui.gearUpButton = Control("Btn_GearUp", ui.shiftButtons.transform);
		ui.gearDownButton = Control("Btn_GearDown", ui.shiftButtons.transform);
		ui.leftRightButtons = Kit.Go("LeftRightButtons", hud);
		ui.leftButton = Control("Btn_Left", ui.leftRightButtons.transform);
		ui.rightButton = Control("Btn_Right", ui.leftRightButtons.transform);
		ui.handBrakeButtonLeft = Control("Btn_HandbrakeLeft", hud);
		ui.handbrakeButton = ui.handBrakeButtonLeft.gameObject;
		ui.handBrakeButtonRight = Control("Btn_HandbrakeRight", hud);
		ui.handbrakeRightButton = ui.handBrakeButtonRight.gameObject;
		ui.sliderControls = Kit.Go("SliderControls", hud);
		ui.throttleSlider = Kit.Add<Slider>("ThrottleSlider", ui.sliderControls.transform);
		ui.throttleSlider.gameObject.AddComponent<EventTrigger>();
		ui.brakeButtonThrottleSlider = Control("Btn_BrakeSlider", ui.sliderControls.transform);
		ui.buttonControls = Kit.Go("ButtonControls", hud);
		ui.throttleButton = Control("Btn_Throttle", ui.buttonControls.transform);
		ui.brakeButton = Control("Btn_Brake", ui.buttonControls.transform);
		ui.changeCamera = Kit.Button("Btn_ChangeCamera", hud, ui.ChangeCamera);
		ui.raceStatsPanel = Kit.Go("RaceStatsPanel", canvas, false);
		Kit.Widgets(ui, hud);
		ui.introSequence = Kit.Add<USSequencer>("IntroSequence", null);

		MaskMapManager map = Kit.Add<MaskMapManager>("MaskMap", hud);
		map.miniMap = Kit.Add<RectTransform>("MiniMap", Kit.Go("MiniMapMask", map.transform).AddComponent<RectTransform>());
		map.miniMap.sizeDelta = new Vector2(200f, 200f);
		map.carPositionMarker = Kit.Add<RectTransform>("CarMarker", map.transform);
		map.ghostPositionMarker = Kit.Add<RectTransform>("GhostMarker", map.miniMap); // placed in the map's own frame
		map.trackLocatorTopLeft = Point("TrackLocatorTopLeft", course, new Vector3(-Fence, 0f, Fence));
		map.trackLocatorBottomRight = Point("TrackLocatorBottomRight", course, new Vector3(Fence, 0f, -Fence));
		ui.maskMapManager = map;

		ReplayManager replay = Kit.Add<ReplayManager>("ReplayManager", null);
		replay.trasparentShader = Shader.Find("Transparent/Ghost");
		replay.slerp = true;
		replay.playbackWheels = new Wheel[4]; // the Inspector's array size: one slot per wheel

		RaceManager race = Kit.Add<RaceManager>("RaceManager", null);
		race.physicMaterials = new[] { asphalt, grass };
		race.trackProperties = track;
		race.raceAudioManager = audio;
		race.replayManager = replay;
		race.maskMapManager = map;
		race.uiManager = ui;
		race.carCameras = carCameras;
		ui.raceManager = race;

		audio.backgroundMusicPanel = Kit.Go("MusicPanel", hud, false);
		audio.backgroundMusicText = Kit.Text("MusicTitle", audio.backgroundMusicPanel.transform);

		// Results panel (with the full replay and the way back), replay controls, pause panel.
		GameObject replayPanel = Kit.Go("ReplayPanel", canvas, false);
		Kit.Widgets(ui.raceStatsPanel.AddComponent<RaceStatsManager>(), ui.raceStatsPanel.transform);
		Kit.Button("Btn_Replay", ui.raceStatsPanel.transform, race.StartReplay, Kit.Show(ui.raceStatsPanel, false), Kit.Show(ui.raceUI, false), Kit.Show(replayPanel, true));
		Kit.Button("Btn_ResultsMenu", ui.raceStatsPanel.transform, race.BackToMenu);
		replay.replaySlider = Kit.Add<Slider>("ReplaySlider", replayPanel.transform);
		EventTrigger sliderTrigger = replay.replaySlider.gameObject.AddComponent<EventTrigger>();
		sliderTrigger.triggers.Add(Entry(EventTriggerType.PointerDown, replay.OnReplaySliderPress));
		sliderTrigger.triggers.Add(Entry(EventTriggerType.PointerUp, replay.OnReplaySliderRelease));
		Kit.Button("Btn_ReplayPause", replayPanel.transform, replay.PausePlayback);
		Kit.Button("Btn_ReplayResume", replayPanel.transform, replay.ResumePlayback);
		Kit.Button("Btn_ReplayCamera", replayPanel.transform, ui.ChangeCamera);
		Kit.Button("Btn_ReplayMenu", replayPanel.transform, race.BackToMenu);
		race.pausePanel = Kit.Go("PausePanel", canvas, false);
		Kit.Button("Btn_Resume", race.pausePanel.transform, race.DisablePauseMode);
		Kit.Button("Btn_PauseMenu", race.pausePanel.transform, race.BackToMenu);
	}

	// A touch control: a button whose press and release reach the car through the EventTrigger UIManager fills.
	static Button Control(string name, Transform parent)
	{
		Button b = Kit.Button(name, parent);
		b.gameObject.AddComponent<EventTrigger>();
		return b;
	}

	static EventTrigger.Entry Entry(EventTriggerType type, UnityAction action)
	{
		EventTrigger.Entry e = new EventTrigger.Entry { eventID = type };
		e.callback.AddListener(data => action());
		return e;
	}
}
