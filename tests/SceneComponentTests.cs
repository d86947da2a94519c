/*
 * Tests for components that no scene builder places: each test starts from `Start()` or
 * `Engine.Reset()`, builds the objects it needs by hand or through a scene registered with
 * `Engine.RegisterScene`, steps simulated frames, feeds input through the fake `Input`, `GUI` and
 * keyboard, and then asserts on the components' fields. Two helpers build the objects used
 * repeatedly: `Style` makes a `SingleGUIStyle` with a given font size, and `Assist` builds a small
 * sliding car carrying one drift-assist component. The tests share no state; all state comes from
 * the engine and `PersistentData`.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Job 26 (QualityAdaption) and job 31: components that no builder places, placed here, run, and read.
public class SceneComponentTests : GameRun
{
	[Fact]
	public void SlowFramesTurnOffPostEffectsThenShadowsThenReflectionsAndTheChoiceIsSaved()
	{
		Start();
		PersistentData data = PersistentData.Instance;
		QualityAdaption quality = Object.FindObjectOfType<QualityAdaption>();
		Light light = Object.FindObjectOfType<Light>();
		Cubemaps cubemaps = data.currentVehicle.GetComponent<Cubemaps>();
		// At the default frame step, 300 frames leave all three features on, which gives a
		// baseline before the slow frames begin.
		Engine.Frames(300);
		Assert.True(data.graphicEnanchements && data.shadows && data.reflections);

		// Each simulated frame now lasts 0.1 s. The loop runs until QualityAdaption disables
		// itself or for at most 150 frames (15 s of game time), and records each flag the first
		// time it drops, so the list shows the order in which the features were turned off.
		Engine.frameStep = 0.1f;
		List<string> order = new List<string>();
		for (int i = 0; i < 150 && quality.enabled; i++)
		{
			Engine.Frame();
			if (!data.graphicEnanchements && !order.Contains("post")) order.Add("post");
			if (!data.shadows && !order.Contains("shadows")) order.Add("shadows");
			if (!data.reflections && !order.Contains("reflections")) order.Add("reflections");
		}
		Assert.Equal(new[] { "post", "shadows", "reflections" }, order);
		Assert.False(quality.enabled);
		Assert.False(data.sleekRenderPostProcess.enabled);
		Assert.Equal(LightShadows.None, light.shadows);
		Assert.False(cubemaps.enabled);

		// The instance is read again after the restart, so the check sees the flags that the new
		// start loaded and not the object from before.
		Restart();
		data = PersistentData.Instance;
		Assert.False(data.graphicEnanchements || data.shadows || data.reflections);
	}

	/// <summary>
	/// Creates the style on a new object. As a prefab factory it carries the size the display
	/// should end up with (24 or 30). As the display's own field it gets size 0, so a non-zero size
	/// after loading shows that the registered prefab's style replaced it.
	/// </summary>
	static SingleGUIStyle Style(string name, int fontSize)
	{
		SingleGUIStyle style = new GameObject(name).AddComponent<SingleGUIStyle>();
		style.style.fontSize = fontSize;
		return style;
	}

	[Fact]
	public void CountryDisplayShowsTheSavedCountryTakesATypedCodeAndTurnsTheGlobe()
	{
		// The saved country code and the two prefabs are set after the reset, so the fresh engine
		// holds them when scene 2 loads.
		Engine.Reset();
		PlayerPrefs.SetString("CountryCode", "DE");
		// The density folder's style prefabs, which Resources holds in the game.
		Engine.RegisterPrefab("200percent/Label", () => Style("Label", 24).gameObject);
		Engine.RegisterPrefab("200percent/Field", () => Style("Field", 30).gameObject);
		DisplayCountry display = null;
		CountryDetection detection = null;
		LoadingIndicator spinner = null;
		Transform locator = null;
		// The builder runs only when scene 2 loads. It fills the captured locals, which stay null
		// until `LoadScene`, so the test can reach the components afterwards.
		Engine.RegisterScene(2, () =>
		{
			new GameObject("Screen").AddComponent<ScreenCtrl>();
			GameObject country = new GameObject("Country");
			country.transform.SetParent(new GameObject("Managers").transform);
			detection = country.AddComponent<CountryDetection>();
			detection.saveCountryCode = true;
			spinner = new GameObject("Spinner").AddComponent<LoadingIndicator>();
			spinner.loadingIndicatorTex = new Texture2D(32, 32) { name = "spinner" };
			display = new GameObject("Display").AddComponent<DisplayCountry>();
			display.countryDetection = detection;
			display.loadingIndicator = spinner;
			display.labelStyle = Style("Label", 0);
			display.inputfieldStyle = Style("Field", 0);
			GameObject globe = new GameObject("Globe");
			locator = new GameObject("Locator").transform;
			// The locator is a child of the globe, so its local rotation is the turn that places
			// it on the globe.
			locator.SetParent(globe.transform, false);
			PlaceLocatorOnGlobe place = locator.gameObject.AddComponent<PlaceLocatorOnGlobe>();
			place.countryDetection = detection;
			place.updateAutomatically = true;
		});
		SceneManager.LoadScene(2);
		Engine.Frames(3);

		Assert.Equal(1, ScreenCtrl.instance.currentLevel);
		Near(new Vector3(640, 360, 0), ScreenCtrl.instance.matrix.MultiplyPoint3x4(Vector3.zero));
		Assert.Equal(24, display.labelStyle.style.fontSize);
		Assert.Equal(30, display.inputfieldStyle.style.fontSize);
		Assert.Equal("Germany", detection.countryName);
		Assert.False(spinner.on);
		Assert.Same(Resources.Load("200percent/spinner", typeof(Texture2D)), spinner.loadingIndicatorTex);

		GUI.Press(""); // a tap on the flag opens the keyboard
		Engine.Frame();
		// The code is typed in lower case. The assertions below show it stored upper case and
		// resolved to a name.
		TouchScreenKeyboard.last.text = "fr";
		TouchScreenKeyboard.last.done = true;
		Engine.Frames(2);

		Assert.Equal("France", detection.countryName);
		Assert.Equal("FR", PlayerPrefs.GetString("CountryCode"));
		Assert.False(spinner.on);
		// A saved code brings no coordinates (CountryDetection looks them up for a given code only), a typed one does.
		Assert.True(Quaternion.Angle(Quaternion.Euler(-46.23f, -2.21f, 0), locator.localRotation) < 0.1f);
		// This second pin is added without `updateAutomatically`. One frame is enough for it to
		// take the same rotation, so it places itself from the coordinates the detection already
		// holds.
		Transform pin = new GameObject("Pin").transform;
		pin.SetParent(locator.parent, false);
		pin.gameObject.AddComponent<PlaceLocatorOnGlobe>().countryDetection = detection;
		Engine.Frame();
		Assert.Equal(locator.localRotation, pin.localRotation);

		// Turned smoothly, a pin comes to rest near the same place, and smoothing ends there.
		PlaceLocatorOnGlobe smooth = new GameObject("Smooth").AddComponent<PlaceLocatorOnGlobe>();
		// With smoothing, the pin should come within 4 degrees of the locator's rotation over 300
		// frames.
		smooth.transform.SetParent(locator.parent, false);
		smooth.countryDetection = detection;
		smooth.smoothMovement = true;
		Engine.Frames(300);
		Assert.True(Quaternion.Angle(locator.localRotation, smooth.transform.localRotation) < 4f);
		// The pin is forced back to identity. If smoothing were still running, the next frame
		// would turn it toward the target again, and the equality below would fail.
		smooth.transform.localRotation = Quaternion.identity;
		Engine.Frame();
		Assert.Equal(Quaternion.identity, smooth.transform.localRotation);
	}

	[Fact]
	public void OrbitAndLookAtCamerasFollowTheirInput()
	{
		Engine.Reset();
		// With the spawn object at the origin, the first frame puts the camera 10 units behind it,
		// at (0, 0, -10).
		OrbitCamera orbit = new GameObject("Orbit").AddComponent<OrbitCamera>();
		orbit.spawnPosition = new GameObject("Spawn");
		orbit.enableCameraRotation = true;
		orbit.minimumPitch = -10;
		orbit.maximumPitch = 60;
		Engine.Frame();
		Near(new Vector3(0, 0, -10), orbit.transform.position);
		// After the select press, with the button held, 20 frames of downward mouse and scroll
		// drive the pitch to exactly `maximumPitch` (60) and the distance from 10 to 30.
		orbit.SendMessage("OnSelectPress");
		Input.SetMouseButton(0, true);
		Input.SetAxis("Mouse Y", -2f);
		Input.SetAxis("Mouse ScrollWheel", 1f);
		Engine.Frames(20);
		Assert.Equal(60f, orbit.pitch);
		Near(Quaternion.Euler(60, 0, 0) * new Vector3(0, 0, -30), orbit.transform.position);
		// Clears the held axes so they do not feed the cameras built next.
		Input.ResetInputAxes();

		Camera view = new GameObject("View").AddComponent<Camera>();
		OrbitCamera_old old = new GameObject("OldOrbit").AddComponent<OrbitCamera_old>();
		old.view = view;
		old.rotationSpeed = 100;
		old.orbitCenter = new GameObject("Center").transform;
		// The orbit centre is at (0, 1, 0), and the first frame puts the view 5 units behind it.
		old.orbitCenter.position = new Vector3(0, 1, 0);
		old.orbitMin = new GameObject("Min").transform;
		old.orbitMax = new GameObject("Max").transform;
		Engine.Frame();
		Near(new Vector3(0, 1, -5), view.transform.position);
		Input.SetMouseButton(0, true);
		Engine.Frame();
		// With the button held, the mouse moves 64 px right on each of five frames. After release,
		// the azimuth keeps rising for five more frames, and the camera ends up left of x = -1.
		for (int i = 1; i <= 5; i++)
		{
			Input.SetMousePosition(new Vector3(64 * i, 0, 0));
			Engine.Frame();
		}
		Input.SetMouseButton(0, false);
		Engine.Frame();
		float released = old.azimuthAngle;
		Engine.Frames(5);
		Assert.True(old.azimuthAngle > released && released > 0, "azimuth " + released + " then " + old.azimuthAngle);
		Assert.True(view.transform.position.x < -1, "camera at " + view.transform.position);

		// Turned and tilted from its start on a camera other than its own object: the added turn eases in once, the tilt pitches.
		Input.ResetInputAxes();
		OrbitCamera_old turned = new GameObject("TurnedOrbit").AddComponent<OrbitCamera_old>();
		turned.view = new GameObject("TurnedView").AddComponent<Camera>();
		// Centre, min and max are one transform, so only the angles move this camera. Its view is
		// a separate object.
		turned.orbitCenter = turned.orbitMin = turned.orbitMax = old.orbitCenter;
		turned.initAngles = new Vector2(90, 15);
		Engine.Frame();
		// Set after the first frame. The -10 eases onto the initial azimuth of 90, settling
		// between 80 and 80.1 after 60 frames, and the initial 15 stays the pitch of the view's
		// forward and up.
		turned.additionalRotation = new Vector2(-10, 0);
		Engine.Frames(60);
		Assert.InRange(turned.azimuthAngle, 80f, 80.1f);
		Near(Quaternion.Euler(15, turned.azimuthAngle, 0) * Vector3.forward, turned.view.transform.forward);
		Near(Quaternion.Euler(15, turned.azimuthAngle, 0) * Vector3.up, turned.view.transform.up);

		Camera main = new GameObject("Main").AddComponent<Camera>();
		// The tag makes this the main camera. The billboard at the origin then faces +x, toward
		// the camera at (10, 0, 0).
		main.tag = "MainCamera";
		main.transform.position = new Vector3(10, 0, 0);
		LookAtCam billboard = new GameObject("Billboard").AddComponent<LookAtCam>();
		Engine.Frame();
		Near(Vector3.right, billboard.transform.forward);
	}

	/// <summary>
	/// Builds a 1200 kg car with collider, drivetrain, axles and controller. Replay mode keeps the
	/// car from driving itself, so only the assist changes its yaw. It slides with velocity (5, 0,
	/// 15) and yaws at 1.5 rad/s. The assist is added last, after the parts it works with.
	/// </summary>
	static T Assist<T>(out Rigidbody body, out CarController controller, out Drivetrain drivetrain) where T : Component
	{
		GameObject car = new GameObject(typeof(T).Name);
		body = car.AddComponent<Rigidbody>();
		body.mass = 1200;
		car.AddComponent<BoxCollider>().size = new Vector3(2, 1.4f, 4.5f);
		drivetrain = car.AddComponent<Drivetrain>();
		car.AddComponent<Axles>();
		controller = car.AddComponent<CarController>();
		car.AddComponent<CarDynamics>().replayMode = true; // the car drives itself no further: only the assist turns it
		body.velocity = new Vector3(5, 0, 15); // sliding 18 degrees to the right
		body.angularVelocity = new Vector3(0, 1.5f, 0);
		return car.AddComponent<T>();
	}

	[Fact]
	public void DriftAssistsDampTheYawAndTheHandbrakeTakesTheGearboxOffAutomatic()
	{
		Engine.Reset();
		// The two damping assists must push positive torque and bring the yaw from 1.5 down to the
		// range -1 to 1.3 within 6 frames. The race assist with the new helper instead raises the
		// yaw above 1.5.
		Arcader_MID mid = Assist<Arcader_MID>(out Rigidbody midBody, out CarController midController, out Drivetrain midDrivetrain);
		mid.newDriftHelper = true;
		Engine.Frames(6);
		Assert.True(mid.torqueNew > 0, "torque " + mid.torqueNew);
		Assert.InRange(midBody.angularVelocity.y, -1f, 1.3f);

		Arcader_NEW next = Assist<Arcader_NEW>(out Rigidbody nextBody, out _, out _);
		Engine.Frames(6);
		Assert.True(next.torque2 > 0, "torque " + next.torque2);
		Assert.InRange(nextBody.angularVelocity.y, -1f, 1.3f);

		// The race car's assist with the realistic helper chosen turns the car into its slide.
		Arcader race = Assist<Arcader>(out Rigidbody raceBody, out _, out _);
		race.newDriftHelper = true;
		Engine.Frames(2);
		Assert.True(race.torqueNew > 0 && raceBody.angularVelocity.y > 1.5f, "torque " + race.torqueNew + ", yaw " + raceBody.angularVelocity.y);

		// The MID car is still in the scene. Ten frames of handbrake take its gearbox off
		// automatic with the clutch at 0, and 70 frames after release it is automatic again.
		midController.handbrakeInput = 1;
		Engine.Frames(10);
		Assert.False(midDrivetrain.automatic);
		Assert.Equal(0f, midDrivetrain.clutch.position);
		midController.handbrakeInput = 0;
		Engine.Frames(70);
		Assert.True(midDrivetrain.automatic);
	}

	class DragTarget : MonoBehaviour
	{
		/// <summary>
		/// Records the object passed to the drag message, so the test can tell whether the message
		/// was sent and by whom.
		/// </summary>
		public GameObject dragged;
		void OnPanelDrag(GameObject from) { dragged = from; }
	}

	[Fact]
	public void OnScreenPadThrottleSliderAndDragMessageGiveTheirValues()
	{
		Engine.Reset();
		Controller pad = new GameObject("Pad").AddComponent<Controller>();
		// Each press lasts one frame: W and D give 1 on the throttle and steering axes, and on the
		// next frame both read 0 again.
		GUI.Press("W");
		GUI.Press("D");
		Engine.Frame();
		Assert.Equal(1f, pad.axisVT);
		Assert.Equal(1f, pad.axisH);
		Assert.Equal(0f, pad.axisVB);
		Engine.Frame();
		Assert.Equal(0f, pad.axisVT);
		Assert.Equal(0f, pad.axisH);

		GameObject throttle = new GameObject("Throttle");
		Slider slider = throttle.AddComponent<Slider>();
		// The slider's 0.5 is reset to 0 on the first frame. Then 0.85 snaps to full throttle, 0.6
		// stays as set, and releasing the slider returns it to 0.
		slider.value = 0.5f;
		ThrottleSliderController control = throttle.AddComponent<ThrottleSliderController>();
		Engine.Frame();
		Assert.Equal(0f, slider.value);
		slider.value = 0.85f;
		Engine.Frame();
		Assert.Equal(1f, slider.value);
		slider.value = 0.6f;
		Engine.Frame();
		Assert.Equal(0.6f, slider.value);
		control.OnSliderRelease();
		Assert.Equal(0f, slider.value);

		DragTarget target = new GameObject("Panel").AddComponent<DragTarget>();
		UIButtonDragMessage drag = new GameObject("Handle").AddComponent<UIButtonDragMessage>();
		drag.target = target.gameObject;
		drag.functionName = "OnPanelDrag";
		// A zero drag delta sends nothing. A 4 px drag sends the message with the handle object as
		// its argument.
		drag.SendMessage("OnDrag", Vector2.zero);
		Assert.Null(target.dragged);
		drag.SendMessage("OnDrag", new Vector2(4, 0));
		Assert.Same(drag.gameObject, target.dragged);
	}

	[Fact]
	public void WheelBlurReflectionsAndLineParticlesUseTheGameData()
	{
		Start();
		PersistentData data = PersistentData.Instance;
		Customizations custom = data.vehicles[data.selectedVehicle].customizations;
		OwnedRim rim = custom.ownedRims[custom.selectedRim];
		// `indexColors` is a comma list. The selected entry is an index into `data.rimColors`, the
		// colour the blurred material should carry.
		int colorIndex = int.Parse(rim.indexColors.Split(',')[rim.selectedRimColor]);

		GameObject wheelObject = new GameObject("WheelFL");
		Wheel wheel = wheelObject.AddComponent<Wheel>();
		wheel.wheelPos = WheelPos.FRONT_LEFT;
		// The wheel and its model reproduce the front-left wheel setup. The model has three
		// materials, so the blur can swap them and the test can check they come back.
		wheelObject.AddComponent<WheelWithSubstaceLeft>();
		GameObject model = new GameObject("Model");
		model.transform.SetParent(wheelObject.transform, false);
		MeshFilter filter = model.AddComponent<MeshFilter>();
		filter.sharedMesh = new Mesh { name = "rim" };
		MeshRenderer renderer = model.AddComponent<MeshRenderer>();
		Material[] original = { new Material(), new Material(), new Material() };
		renderer.sharedMaterials = original;
		BlurredWheelEffect blur = model.AddComponent<BlurredWheelEffect>();
		Engine.Frame();
		// At 12 the blurred mesh and materials are swapped in; at -2 the originals return.
		wheel.angularVelocity = 12f;
		Engine.Frames(2);
		Assert.Same(blur.blurredMaterials[0], renderer.sharedMaterials[0]);
		// The blurred mesh name is the last path segment of the rim's right mesh plus "_Blurred".
		Assert.Equal(data.rims[rim.indexRim].rightRimMeshPath.Split('/')[^1] + "_Blurred", filter.sharedMesh.name);
		Assert.Equal(4, blur.blurredRaysIndex);
		Assert.Equal(2, blur.blurredTireIndex);
		// The ray texture name uses the rim index plus one, in two digits: rim index 0 gives
		// "RD_Rim_01_BlurredRays_04".
		Assert.Equal("RD_Rim_" + (rim.indexRim + 1).ToString("00") + "_BlurredRays_04", blur.blurredMaterials[0].GetTexture("_MainTex").name);
		Assert.Equal(data.rimColors[colorIndex].sdiffuseColor.GetColor(), blur.blurredMaterials[0].GetColor("_Color"));
		wheel.angularVelocity = -2f;
		Engine.Frames(2);
		Assert.Same(original[0], renderer.sharedMaterials[0]);
		Assert.Equal("rim", filter.sharedMesh.name);

		GameObject car = new GameObject("Car");
		car.transform.position = new Vector3(1, 0, 2);
		Material paint = new Material();
		car.AddComponent<MeshRenderer>().sharedMaterials = new[] { paint };
		Cubemaps cubemaps = car.AddComponent<Cubemaps>();
		// The cubemap camera sits at the car's position raised by this height: (1, 0, 2) gives (1,
		// 1.5, 2).
		cubemaps.YCameraPosition = 1.5f;
		Engine.Frame();
		Assert.True(cubemaps.renderTexture.isCubemap);
		Assert.Same(cubemaps.renderTexture, paint.GetTexture("_Cube"));
		Near(new Vector3(1, 1.5f, 2), cubemaps.cam.transform.position);
		cubemaps.enabled = false;
		Assert.Null(paint.GetTexture("_Cube"));

		// The object stays inactive while the changer is configured, so its startup code runs only
		// at `SetActive(true)`, after its type and colours are set.
		ParticleSystem Line(ParticleColorChanger.ParticleType type)
		{
			GameObject go = new GameObject("Line");
			go.SetActive(false);
			ParticleSystem particles = go.AddComponent<ParticleSystem>();
			ParticleColorChanger changer = go.AddComponent<ParticleColorChanger>();
			changer.particleType = type;
			changer.startRaceColor = Color.green;
			changer.endRaceColor = Color.red;
			go.SetActive(true);
			return particles;
		}
		ParticleSystem start = Line(ParticleColorChanger.ParticleType.StartRace);
		Assert.Equal(Color.green, start.startColor);
		Assert.True(start.isPlaying);
		// On an inverse track, the end-race line gets the start colour, green.
		data.tracks[data.selectedTrack].inverseDirection = true;
		Assert.Equal(Color.green, Line(ParticleColorChanger.ParticleType.EndRace).startColor);
	}

	[Fact]
	public void WallSparksAndBlobShadowFollowTheCar()
	{
		Engine.Reset();
		GameObject car = new GameObject("Car");
		// The car is built inactive so the spark manager and shadow start with their references
		// already set.
		car.SetActive(false);
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.useGravity = false;
		car.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
		SparkManager sparks = car.AddComponent<SparkManager>();
		sparks.leftSparkles = new GameObject("Left").AddComponent<ParticleSystem>();
		sparks.rightSparkles = new GameObject("Right").AddComponent<ParticleSystem>();
		sparks.leftSparkles.Play();
		sparks.rightSparkles.Play();
		GameObject shadow = new GameObject("Shadow");
		shadow.transform.SetParent(car.transform, false);
		shadow.AddComponent<BlobShadowController>();
		car.SetActive(true);
		GameObject wall = new GameObject("Wall");
		// The wall spans x 1 to 3. The 2 m wide car spans x -1 to 1, so its right side touches the
		// wall. Moving straight ahead it scrapes, and with -5 on x it pulls away and the right
		// sparks stop.
		wall.transform.position = new Vector3(2, 0, 0);
		wall.AddComponent<BoxCollider>().size = new Vector3(2, 1, 100);
		Engine.Frame();
		Assert.False(sparks.leftSparkles.isPlaying || sparks.rightSparkles.isPlaying);

		body.velocity = new Vector3(0, 0, 10); // scraping along the wall on its right
		Engine.Frames(3);
		Assert.True(sparks.rightSparkles.isPlaying);
		Assert.False(sparks.leftSparkles.isPlaying);
		body.velocity = new Vector3(-5, 0, 10);
		Engine.Frames(5);
		Assert.False(sparks.rightSparkles.isPlaying);

		// After a 90-degree yaw, the shadow sits above the car facing straight down, with its up
		// along the car's new forward (+x).
		car.transform.rotation = Quaternion.Euler(0, 90, 0);
		Engine.Frame();
		Near(car.transform.position + new Vector3(0, 8.246965f, 0), shadow.transform.position);
		Near(Vector3.down, shadow.transform.forward);
		Near(Vector3.right, shadow.transform.up);
	}

	[Fact]
	public void LoadingScreenReloadsOnEscapeAndGroupsCleanUpTheirObjects()
	{
		Engine.Reset();
		int builds = 0;
		// Counts how often the scene is built, so a reload shows as a second build.
		Engine.RegisterScene(4, () =>
		{
			builds++;
			GameObject screen = new GameObject("Loading");
			screen.AddComponent<GUITexture>();
			screen.AddComponent<LoadingScreenRandomizer>().splashScreen = "Loading/splash";
		});
		SceneManager.LoadScene(4);
		Engine.Frame();
		GUITexture splash = Object.FindObjectOfType<GUITexture>();
		Assert.Equal("splash", splash.texture.name);
		Escape();
		Assert.Equal(2, builds);
		// Unity's overloaded equality makes a destroyed object compare equal to null, so this
		// confirms the first splash was destroyed with the reload.
		Assert.True(splash == null);

		qb_Group group = new GameObject("Group").AddComponent<qb_Group>();
		GameObject tree = new GameObject("Tree");
		tree.AddComponent<qb_Object>();
		// Adding the tree makes it a child of the group. Cleanup then destroys both the tree and
		// the group.
		group.AddObject(tree);
		Assert.Same(group.transform, tree.transform.parent);
		group.CleanUp();
		Assert.True(tree == null && group == null);
	}
}
