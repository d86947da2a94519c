// The prefabs that src loads from Resources, built as Unity keeps them in the project: the persistent managers, the
// garage and cover cars (Car also builds the base of the race car that TrackScene registers at each prefabPath), the
// loading hints and the list cell views of the menu.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public static class Prefabs
{
	public enum CarKind { Garage, Cover, Race }

	// Values of a car prefab (Data/Cars.json, one entry per vehicle id).
	[Serializable]
	public class CarData
	{
		public string id;
		public int layout;
		public string transmission = "RWD";
		public float mass = 1200f, maxPower = 200f, maxPowerRPM = 6500f, maxTorque = 300f, maxTorqueRPM = 4500f, limiterRPM = 7500f;
		public float[] gearRatios;
		public float finalDriveRatio = 3.7f, shiftTime = 0.3f;
		public bool turboCharged;
		public float maxTurboPressure;
		public float frontCamber, rearCamber, suspensionTravel = 0.2f, maxSteeringAngle = 40f;
		public float wheelRadius = 0.32f, wheelBase = 2.6f, trackWidth = 1.5f;
		public int topPowerFactor = 1, topTorqueFactor = 1;
	}

	[Serializable] class CarTable { public CarData[] cars = null; }
	[Serializable] class VehicleTable { public Vehicle[] vehicles = null; }

	public static CarData[] Cars;
	public static Vehicle[] Vehicles;

	public static void Register()
	{
		Cars = Host.Load<CarTable>("Cars").cars;
		Vehicles = Host.Load<VehicleTable>("PersistentData").vehicles;
		Engine.RegisterPrefab("Managers/PersistentObjects", PersistentObjects);
		foreach (Vehicle v in Vehicles)
		{
			Vehicle vehicle = v;
			CarData data = Array.Find(Cars, c => c.id == v.id);
			Engine.RegisterPrefab(v.prefabPath + "_Garage", () => Car(vehicle, data, CarKind.Garage));
			Engine.RegisterPrefab(v.prefabPath + "_cover", () => Car(vehicle, data, CarKind.Cover));
		}
		for (int i = 1; i <= 6; i++)
		{
			int n = i;
			Engine.RegisterPrefab("GUI/Hints/Hint_" + n, () => Hint(n));
		}
		Engine.RegisterPrefab("GUI/Cells/ItemCellView", () => Cell<ItemCellView>("ItemCellView", 120f));
		Engine.RegisterPrefab("GUI/Cells/TrackCellView", () => Cell<TrackCellView>("TrackCellView", 300f));
		Engine.RegisterPrefab("GUI/Cells/CareerCellView", () => Cell<CareerCellView>("CareerCellView", 400f));
		Engine.RegisterPrefab("GUI/Cells/LeaderboardCellView", () => Cell<LeaderboardCellView>("LeaderboardCellView", 60f));
		Engine.RegisterPrefab("GUI/Cells/FlagCellView", FlagCell);
	}

	// The managers that live for the whole game. Each Awake finds what it reads: CountryDetection wakes before
	// PersistentData (which may save the country code while loading), the dialogs and options before anything shows them.
	static GameObject PersistentObjects()
	{
		GameObject root = Kit.Go("PersistentObjects");
		root.AddComponent<MakePeristent>();
		Transform canvas = Kit.Go("Canvas", root.transform).AddComponent<RectTransform>();

		GameObject country = Kit.Go("CountryDetection", root.transform);
		country.AddComponent<CountryData>();
		Host.Apply(country.AddComponent<CountryDetection>()).countryData = country.GetComponent<CountryData>();

		DialogManager dialogs = Host.Apply(Kit.Add<DialogManager>("DialogManager", root.transform));
		dialogs.dialogPanel = Kit.Go("DialogPanel", canvas, false);
		dialogs.textMeshText = Kit.Text("DialogText", dialogs.dialogPanel.transform);
		dialogs.OKButton = Kit.Button("Btn_DialogOK", dialogs.dialogPanel.transform);
		dialogs.cancelButton = Kit.Button("Btn_DialogCancel", dialogs.dialogPanel.transform);

		OptionsManager options = Kit.Add<OptionsManager>("OptionsManager", root.transform);
		options.optionsPanel = Kit.Go("OptionsPanel", canvas, false);
		Transform panel = options.optionsPanel.transform;
		string[] controls = { "GyroAuto", "GyroManual", "ArrowsAuto", "ArrowsManual" };
		options.controlImages = new Image[controls.Length];
		UnityAction[] controlHandlers = { () => OptionsManager.Instance.OnControlGyroAutoClick(), () => OptionsManager.Instance.OnControlGyroManualClick(),
			() => OptionsManager.Instance.OnControlArrowsAutoClick(), () => OptionsManager.Instance.OnControlArrowsMaunualClick() };
		for (int i = 0; i < controls.Length; i++)
			options.controlImages[i] = Kit.Button("Btn_Control" + controls[i], panel, controlHandlers[i]).targetGraphic as Image;
		Kit.Widgets(options, panel);
		// Listeners call the singleton, so the copy made from this prefab is the one that answers.
		options.sliderMusicVolume.onValueChanged.AddListener(v => OptionsManager.Instance.OnSliderMusicVolumeChange(v));
		options.sliderSoundsVolume.onValueChanged.AddListener(v => OptionsManager.Instance.OnSliderSoundsVolumeChange(v));
		options.toggleAudioOn.onValueChanged.AddListener(v => OptionsManager.Instance.OnToggleAudio(v));
		// Each pair is a toggle group: switching one on switches its partner off, so one of the two is on.
		options.toggleAudioOn.onValueChanged.AddListener(v => OptionsManager.Instance.toggleAudioOff.isOn = !v);
		options.toggleAudioOff.onValueChanged.AddListener(v => OptionsManager.Instance.toggleAudioOn.isOn = !v);
		options.toggleUnitKMH.onValueChanged.AddListener(v => OptionsManager.Instance.toggleUnitMPH.isOn = !v);
		options.toggleUnitMPH.onValueChanged.AddListener(v => OptionsManager.Instance.toggleUnitKMH.isOn = !v);
		Kit.Button("Btn_OptionsSave", panel, () => OptionsManager.Instance.SaveOptions(), () => OptionsManager.Instance.CloseOptionsPanel());
		Kit.Button("Btn_OptionsClose", panel, () => OptionsManager.Instance.CloseOptionsPanel());

		PersistentData data = Host.Apply(Kit.Add<PersistentData>("PersistentData", root.transform));
		data.canvasTransform = canvas;
		data.adSampleTexture = Kit.Go("AdSampleTexture", canvas, false);
		return root;
	}

	// A car prefab. Garage: the showroom car (kinematic until dropped); Cover: the covered car shown for a paid-only
	// vehicle in the free build (engine values only); Race: the car the track scene drives.
	public static GameObject Car(Vehicle vehicle, CarData d, CarKind kind)
	{
		GameObject car = Kit.Go(vehicle.prefabPath.Substring(vehicle.prefabPath.LastIndexOf('/') + 1) + (kind == CarKind.Garage ? "_Garage" : kind == CarKind.Cover ? "_cover" : ""));
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.mass = d.mass;
		body.isKinematic = kind != CarKind.Race;
		BoxCollider box = car.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 0.7f, 0f);
		box.size = new Vector3(d.trackWidth + 0.3f, 1.3f, d.wheelBase + 1.6f);

		Drivetrain drivetrain = car.AddComponent<Drivetrain>();
		drivetrain.transmission = (Drivetrain.Transmissions)Enum.Parse(typeof(Drivetrain.Transmissions), d.transmission);
		drivetrain.maxPower = d.maxPower;
		drivetrain.maxPowerRPM = d.maxPowerRPM;
		drivetrain.maxTorque = d.maxTorque;
		drivetrain.maxTorqueRPM = d.maxTorqueRPM;
		drivetrain.limiterRPM = d.limiterRPM;
		drivetrain.gearRatios = (float[])d.gearRatios.Clone();
		drivetrain.finalDriveRatio = d.finalDriveRatio;
		drivetrain.shiftTime = d.shiftTime;
		drivetrain.turboCharged = d.turboCharged;
		drivetrain.maxTurboPressure = d.maxTurboPressure;

		CarSpecs specs = car.AddComponent<CarSpecs>();
		specs.layout = (CarSpecs.Layouts)d.layout;
		specs.topPowerFactor = d.topPowerFactor;
		specs.topTorqueFactor = d.topTorqueFactor;

		if (kind == CarKind.Cover)
		{
			Kit.Mesh("Cover", car.transform, Kit.Mat(vehicle.id + "_cover"));
			return car;
		}

		GameObject bodyModel = Kit.Mesh("Body", car.transform, Kit.Mat(vehicle.id + "_body"), Kit.Mat(vehicle.id + "_details"), Kit.Mat(vehicle.id + "_glass"));
		bodyModel.AddComponent<Body>();

		Axles axles = car.AddComponent<Axles>();
		axles.frontAxle = Axle(car.transform, true, d, d.frontCamber, d.maxSteeringAngle);
		axles.rearAxle = Axle(car.transform, false, d, d.rearCamber, 0f);

		CarDynamics dynamics = car.AddComponent<CarDynamics>();
		dynamics.axles = axles;

		Cubemaps cubemaps = car.AddComponent<Cubemaps>();
		cubemaps.CarBody = bodyModel;
		cubemaps.YCameraPosition = 1f;
		return car;
	}

	static Axle Axle(Transform car, bool front, CarData d, float camber, float steer)
	{
		Axle axle = new Axle();
		float z = front ? d.wheelBase / 2f : -d.wheelBase / 2f;
		axle.leftWheel = Wheel(car, front ? WheelPos.FRONT_LEFT : WheelPos.REAR_LEFT, new Vector3(-d.trackWidth / 2f, d.wheelRadius, z), d.wheelRadius);
		axle.rightWheel = Wheel(car, front ? WheelPos.FRONT_RIGHT : WheelPos.REAR_RIGHT, new Vector3(d.trackWidth / 2f, d.wheelRadius, z), d.wheelRadius);
		axle.camber = camber;
		axle.suspensionTravel = d.suspensionTravel;
		axle.maxSteeringAngle = steer;
		axle.forwardGripFactor = 1f;
		axle.sidewaysGripFactor = 1f;
		return axle;
	}

	// A wheel: the Wheel component on its pivot, the wheel model (rim slot 0, tyre slots 1 and 2) in a holder whose
	// scale the rim radius follows, and the brake caliper.
	static Wheel Wheel(Transform car, WheelPos pos, Vector3 position, float radius)
	{
		GameObject pivot = Kit.Go("Wheel_" + pos, car);
		pivot.transform.localPosition = position;
		Wheel wheel = pivot.AddComponent<Wheel>();
		wheel.wheelPos = pos;
		wheel.radius = radius;
		GameObject holder = Kit.Go("ModelHolder", pivot.transform);
		wheel.model = Kit.Mesh("Model", holder.transform, Kit.Mat("Rim"), Kit.Mat("Tire"), Kit.Mat("Tire"));
		wheel.caliperModel = Kit.Mesh("Caliper", pivot.transform, Kit.Mat("Caliper"));
		return wheel;
	}

	// A loading hint shown on the persistent canvas while a track loads.
	static GameObject Hint(int n)
	{
		GameObject hint = Kit.Go("Hint_" + n);
		hint.AddComponent<RectTransform>();
		hint.AddComponent<Image>();
		Kit.Text("HintText", hint.transform, "Hint " + n);
		return hint;
	}

	// A list cell: the cell view with its own parts (never shared with the scene), a button running the cell's
	// click handler as the prefab's Inspector wiring does, and the row size the controllers measure.
	static GameObject Cell<T>(string name, float size) where T : EnhancedScrollerCellView
	{
		GameObject cell = Kit.Go(name);
		cell.AddComponent<RectTransform>().sizeDelta = new Vector2(size, size);
		T view = cell.AddComponent<T>();
		view.cellIdentifier = name;
		if (view is ItemCellView item)
			item.itemCost = Kit.Text("ItemCost", Kit.Go("PriceBadge", cell.transform).transform);
		if (view is TrackCellView track)
			Kit.Text("Price", (track.buyGameObject = Kit.Go("BuyGameObject", cell.transform)).transform);
		Kit.Widgets(view, cell.transform);
		cell.AddComponent<Button>();
		cell.AddComponent<CellClick>();
		return cell;
	}

	// The flag list's cell: the list names each copy and fills its country, name text and flag image.
	static GameObject FlagCell()
	{
		GameObject cell = Kit.Go("FlagCellView");
		cell.AddComponent<FlagManager>();
		Kit.Text("CountryName", cell.transform);
		Kit.Add<Image>("FlagImage", cell.transform);
		cell.AddComponent<Button>();
		cell.AddComponent<CellClick>();
		return cell;
	}
}

// Stands for the persistent onClick listener of a cell prefab's Button (the flag cell's too): added when the copy
// wakes, so it calls the copy's own handler.
public class CellClick : MonoBehaviour
{
	void Awake()
	{
		Button button = GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() =>
		{
			if (GetComponent<ItemCellView>()) GetComponent<ItemCellView>().Item_OnClick();
			if (GetComponent<TrackCellView>()) GetComponent<TrackCellView>().Track_OnClick();
			if (GetComponent<CareerCellView>()) GetComponent<CareerCellView>().Championship_OnClick();
			if (GetComponent<FlagManager>()) GetComponent<FlagManager>().OnFlagClick();
		});
	}
}

// Small builders for scenes and prefabs.
public static class Kit
{
	public static Material Mat(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

	public static AudioClip Clip(string name, float seconds) { return new AudioClip { name = name, samples = (int)(seconds * 44100) }; }

	public static GameObject Go(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		if (!active) go.SetActive(false);
		return go;
	}

	public static T Add<T>(string name, Transform parent, bool active = true) where T : Component
	{
		return Go(name, parent, active).AddComponent<T>();
	}

	public static TMP_Text Text(string name, Transform parent, string text = "")
	{
		TMP_Text t = Add<TextMeshProUGUI>(name, parent);
		t.text = text;
		return t;
	}

	// A button with a label and the listeners the Inspector gives it, called in order.
	public static Button Button(string name, Transform parent, params UnityAction[] onClick)
	{
		Button b = Add<Button>(name, parent);
		b.targetGraphic = b.gameObject.AddComponent<Image>();
		Text("Label", b.transform, name.Replace("Btn_", ""));
		foreach (UnityAction a in onClick) b.onClick.AddListener(a);
		return b;
	}

	public static GameObject Mesh(string name, Transform parent, params Material[] materials)
	{
		GameObject go = Go(name, parent);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterials = materials;
		return go;
	}

	public static UnityAction Show(GameObject go, bool on) { return () => go.SetActive(on); }

	// Gives every null Inspector reference of a UI or GameObject type its own new child under parent (an Inspector
	// would point each at its own widget; the host's Fill would share one found object).
	public static void Widgets(Component c, Transform parent)
	{
		for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector))) continue;
				if ((f.GetValue(c) as UnityEngine.Object) != null) continue;
				Type ft = f.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : f.FieldType;
				if (ft == typeof(GameObject)) f.SetValue(c, Go(f.Name, parent));
				else if (typeof(Graphic).IsAssignableFrom(ft) || typeof(Selectable).IsAssignableFrom(ft) || ft == typeof(RectTransform) || ft == typeof(AudioSource))
					f.SetValue(c, Go(f.Name, parent).AddComponent(ft));
			}
	}
}
