/*
 * Runs the race scene's on-screen layer. On start it either plays a WellFired intro sequence with
 * the car, race UI, mask map and race audio switched off, or goes straight to the race. While the
 * intro runs, Update lets a touch or left click end it and restarts the sequence whenever it stops
 * by itself, so StartRace is the only way out of the intro. StartRace frees the main camera, shows
 * the current vehicle, hands this scene's text fields to the points manager and the car's
 * dashboard, and binds the touch controls to the mobile car controller. ApplyOptions then maps the
 * saved player settings onto car physics, steering and the visible control panels, and it relies
 * on fields that StartRace fills.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;
using WellFired;

public class UIManager : MonoBehaviour {
    /// <summary>
    /// Central race object; the points manager, cameras, car dynamics, drivetrain, audio and mobile
    /// car controller are all reached through it, so it must be assigned in the inspector.
    /// </summary>
    public RaceManager raceManager;
    public MaskMapManager maskMapManager;

    /// <summary>
    /// raceUI, shiftButtons, leftRightButtons and sliderControls are each null-checked before use,
    /// but handbrakeButton, handbrakeRightButton and buttonControls are used inside those checks
    /// without checks of their own.
    /// </summary>
    [Header("UI")]
    public GameObject raceUI;
    public GameObject shiftButtons;
    public GameObject leftRightButtons;
    public GameObject handbrakeButton;
    public GameObject handbrakeRightButton;
    public GameObject sliderControls;
    /// <summary>
    /// Each control below needs an EventTrigger component already on its GameObject, because
    /// UpdateControls fetches one and adds entries to it without a null check.
    /// </summary>
    public Slider throttleSlider;
    public GameObject buttonControls;
    public GameObject raceStatsPanel;
    public Button changeCamera;
    public Button throttleButton;
    public Button brakeButton;
    public Button brakeButtonThrottleSlider;
    public Button handBrakeButtonLeft;
    public Button handBrakeButtonRight;
    public Button leftButton;
    public Button rightButton;
    public Button gearUpButton;
    public Button gearDownButton;

    /// <summary>
    /// When left empty, Start skips the intro entirely and calls StartRace directly.
    /// </summary>
    [Header("Intro Sequence")]
    public USSequencer introSequence;

    /// <summary>
    /// Handed to the car's DashBoard in StartRace, which then writes speed, RPM and gear into these
    /// fields.
    /// </summary>
    [Header("Dashboard")]
    public Transform needleRPM;
    public TMP_Text speed;
    public TMP_Text speedUnit;
    public TMP_Text RPM;
    public TMP_Text gear;

    /// <summary>
    /// Passed to the race manager's points manager in StartRace. This class itself only blanks
    /// proximityFactor and hides pointsInfoRoot in Start.
    /// </summary>
    [Header("Race Stats")]
    public TMP_Text totalPointsText;
    public TMP_Text partialPointsText;
    public TMP_Text proximityFactor;
    public TMP_Text proximityFactorDistance;
    public TMP_Text proximityFactorUnit;
    public GameObject offTrack;
    public GameObject proximityFactorRoot;
    public TMP_Text comboMultiplier;
    public Image radialSlider;
    public GameObject pointsInfoRoot;

    /// <summary>
    /// arcader, cubemaps and dashBoard are assigned only in StartRace and only when a current
    /// vehicle exists.
    /// </summary>
    private DashBoard dashBoard;
    private Arcader arcader;
    private Cubemaps cubemaps;
    private TiltHorizon tiltHorizon;
    private Camera mainCamera;
    /// <summary>
    /// False while the intro owns the screen. Update uses it both to watch for a skip and to hold
    /// back the Escape pause until the race has begun.
    /// </summary>
    public bool introSequenceStopped;

    /// <summary>
    /// Found among the main camera's children in Start and destroyed in StartRace.
    /// </summary>
    private Rigidbody cameraBody;
    private SphereCollider cameraCollier;

    /// <summary>
    /// Scratch fields reused for every control in UpdateControls. The listeners capture raceManager
    /// rather than these fields, so overwriting them does not affect entries already added.
    /// </summary>
    private EventTrigger trigger;
    private EventTrigger.Entry pointerDown;
    private EventTrigger.Entry pointerUp;

    void Start () {
        // The options singleton is optional; when it is absent, the scene still starts and simply
        // skips registration.
        if (OptionsManager.Instance) {
            OptionsManager.Instance.uiManager = this;
        }

        raceManager.DisablePauseMode();

        mainCamera = Camera.main;
        tiltHorizon = mainCamera.gameObject.GetComponent<TiltHorizon>();
        // Cached before the intro because StartRace destroys them once the race begins.
        cameraBody = mainCamera.gameObject.GetComponentInChildren<Rigidbody>();
        cameraCollier = mainCamera.gameObject.GetComponentInChildren<SphereCollider>();
        // Adds TiltHorizon when the camera has none, so ApplyOptions always has a component to
        // enable or disable.
        if (tiltHorizon == null) {
            tiltHorizon = mainCamera.gameObject.AddComponent<TiltHorizon>();
        }

        // The race starts with the proximity readout blank and the points panel hidden.
        proximityFactor.text = string.Empty;
        pointsInfoRoot.SetActive(false);

        if (introSequence != null) {
            StartSequence();
        } else {
            StartRace();
        }
    }

    /// <summary>
    /// Called from Start and again from Update whenever the sequence has stopped on its own. Each
    /// call rewinds to time zero, so the intro repeats until it is skipped.
    /// </summary>
    void StartSequence() {
        // hide current car while running intro sequence
        if (PersistentData.Instance.currentVehicle) {
            PersistentData.Instance.currentVehicle.gameObject.SetActive(false);
        }

        // temporarily disable car controls and race related things during intro sequence
        raceManager.isSequencePlaying = true;
        raceManager.raceAudioManager.enabled = false;
        maskMapManager.gameObject.SetActive(false);
        if (raceUI != null) {
            raceUI.SetActive(false);
        }

        // run the intro sequence
        introSequence.RunningTime = 0;
        introSequence.Play();
        // Cleared after Play, so Update's next check sees a playing sequence and waits for input.
        introSequenceStopped = false;
    }

    /// <summary>
    /// Reached from Start when there is no intro, or from Update on the first touch or click while
    /// the intro plays. After it runs, introSequenceStopped is true, so Update does not call it
    /// again.
    /// </summary>
    void StartRace() {
        // The IsPlaying check lets this path also serve the no-intro case, where nothing is
        // playing.
        if (introSequence != null && introSequence.IsPlaying) {
            introSequence.Stop();
        }

        // Set before the rest so that, from the next frame, Update stops watching for skips and
        // allows the Escape pause.
        introSequenceStopped = true;

        // unlock the camera
        if (cameraBody != null) {
            Destroy(cameraBody);
        }
        if (cameraCollier != null) {
            Destroy(cameraCollier);
        }
        Animation animation = mainCamera.gameObject.GetComponent<Animation>();
        if (animation != null) {
            Destroy(animation);
        }

        // enable controls
        raceManager.isSequencePlaying = false;
        raceManager.raceAudioManager.enabled = true;

        // initial setup
        if (PersistentData.Instance.currentVehicle) {
            arcader = PersistentData.Instance.currentVehicle.GetComponent<Arcader>();
            cubemaps = PersistentData.Instance.currentVehicle.GetComponent<Cubemaps>();

            PersistentData.Instance.currentVehicle.gameObject.SetActive(true);

            // create points manager UI
            raceManager.pointsManager.totalPointsText = totalPointsText;
            raceManager.pointsManager.totalPointsText.text = "0";

            raceManager.pointsManager.partialPointsText = partialPointsText;
            raceManager.pointsManager.partialPointsText.text = string.Empty;
            raceManager.pointsManager.radialSlider = radialSlider;
            raceManager.pointsManager.offTrack = offTrack;
            raceManager.pointsManager.TMPproximityFactor = proximityFactor;
            raceManager.pointsManager.TMPproximityFactorDistance = proximityFactorDistance;
            raceManager.pointsManager.TMPproximityFactorUnit = proximityFactorUnit;
            raceManager.pointsManager.proximityFactorRoot = proximityFactorRoot;
            raceManager.pointsManager.comboMultiplier = comboMultiplier;
            raceManager.pointsManager.pointsInfoRoot = pointsInfoRoot;

            // setup the controls UI
            UpdateControls();

            // create dashboard UI
            dashBoard = PersistentData.Instance.currentVehicle.GetComponent<DashBoard>();
            dashBoard.speed = speed;
            dashBoard.speedUnit = speedUnit;
            dashBoard.needleRPM = needleRPM;
            dashBoard.RPM = RPM;
            dashBoard.gear = gear;
        }

        // Race visuals and UI come back on only after the controls and references above are wired.
        maskMapManager.gameObject.SetActive(true);
        if (raceUI != null) {
            raceUI.SetActive(true);
        }

        // Refreshes options at this point, once arcader, cubemaps and dashBoard have been
        // assigned.
        if (OptionsManager.Instance) {
            OptionsManager.Instance.UpdateOptions();
        }
    }

    /// <summary>
    /// Binds the touch controls to the mobile car controller. The slider's value feeds
    /// OnThrottleSlider, and each button gets a PointerDown entry for its press call and a
    /// PointerUp entry for its release call. Entries are appended, so each call of this method adds
    /// another pair per control.
    /// </summary>
    void UpdateControls() {
        // create the slider events
        throttleSlider.onValueChanged.AddListener(raceManager.mobileCarController.OnThrottleSlider);

        // Besides value changes, the slider reports press and release as separate calls.
        trigger = throttleSlider.gameObject.GetComponent<EventTrigger>();
        pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.RemoveAllListeners();
        pointerDown.callback.AddListener((e) => raceManager.mobileCarController.OnThrottleSliderPress());
        trigger.triggers.Add(pointerDown);

        pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.RemoveAllListeners();
        pointerUp.callback.AddListener((e) => raceManager.mobileCarController.OnThrottleSliderRelease());
        trigger.triggers.Add(pointerUp);

        // create the button events
        trigger = throttleButton.gameObject.GetComponent<EventTrigger>();
        pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.RemoveAllListeners();
        pointerDown.callback.AddListener((e) => raceManager.mobileCarController.OnThrottlePress());
        trigger.triggers.Add(pointerDown);

        pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.RemoveAllListeners();
        pointerUp.callback.AddListener((e) => raceManager.mobileCarController.OnThrottleRelease());
        trigger.triggers.Add(pointerUp);

        trigger = brakeButton.gameObject.GetComponent<EventTrigger>();
        pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.RemoveAllListeners();
        pointerDown.callback.AddListener((e) => raceManager.mobileCarController.OnBrakePress());
        trigger.triggers.Add(pointerDown);

        pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.RemoveAllListeners();
        pointerUp.callback.AddListener((e) => raceManager.mobileCarController.OnBrakeRelease());
        trigger.triggers.Add(pointerUp);

        // The brake shown next to the throttle slider sends the same press and release calls as
        // the regular brake button.
        trigger = brakeButtonThrottleSlider.gameObject.GetComponent<EventTrigger>();
        pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.RemoveAllListeners();
        pointerDown.callback.AddListener((e) => raceManager.mobileCarController.OnBrakePress());
        trigger.triggers.Add(pointerDown);

        pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.RemoveAllListeners();
        pointerUp.callback.AddListener((e) => raceManager.mobileCarController.OnBrakeRelease());
        trigger.triggers.Add(pointerUp);

        // Both handbrake buttons share OnHandbrakePress/Release, so whichever one the layout shows
        // behaves the same.
        trigger = handBrakeButtonLeft.gameObject.GetComponent<EventTrigger>();
        pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.RemoveAllListeners();
        pointerDown.callback.AddListener((e) => raceManager.mobileCarController.OnHandbrakePress());
        trigger.triggers.Add(pointerDown);

        pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.RemoveAllListeners();
        pointerUp.callback.AddListener((e) => raceManager.mobileCarController.OnHandbrakeRelease());
        trigger.triggers.Add(pointerUp);

        trigger = handBrakeButtonRight.gameObject.GetComponent<EventTrigger>();
        pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.RemoveAllListeners();
        pointerDown.callback.AddListener((e) => raceManager.mobileCarController.OnHandbrakePress());
        trigger.triggers.Add(pointerDown);

        pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.RemoveAllListeners();
        pointerUp.callback.AddListener((e) => raceManager.mobileCarController.OnHandbrakeRelease());
        trigger.triggers.Add(pointerUp);

        trigger = leftButton.gameObject.GetComponent<EventTrigger>();
        pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.RemoveAllListeners();
        pointerDown.callback.AddListener((e) => raceManager.mobileCarController.OnTurnLeftPress());
        trigger.triggers.Add(pointerDown);

        pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.RemoveAllListeners();
        pointerUp.callback.AddListener((e) => raceManager.mobileCarController.OnTurnLeftRelease());
        trigger.triggers.Add(pointerUp);

        trigger = rightButton.gameObject.GetComponent<EventTrigger>();
        pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.RemoveAllListeners();
        pointerDown.callback.AddListener((e) => raceManager.mobileCarController.OnTurnRightPress());
        trigger.triggers.Add(pointerDown);

        pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.RemoveAllListeners();
        pointerUp.callback.AddListener((e) => raceManager.mobileCarController.OnTurnRightRelease());
        trigger.triggers.Add(pointerUp);

        trigger = gearUpButton.gameObject.GetComponent<EventTrigger>();
        pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.RemoveAllListeners();
        pointerDown.callback.AddListener((e) => raceManager.mobileCarController.OnGearUpPress());
        trigger.triggers.Add(pointerDown);

        pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.RemoveAllListeners();
        pointerUp.callback.AddListener((e) => raceManager.mobileCarController.OnGearUpRelease());
        trigger.triggers.Add(pointerUp);

        trigger = gearDownButton.gameObject.GetComponent<EventTrigger>();
        pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.RemoveAllListeners();
        pointerDown.callback.AddListener((e) => raceManager.mobileCarController.OnGearDownPress());
        trigger.triggers.Add(pointerDown);

        pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.RemoveAllListeners();
        pointerUp.callback.AddListener((e) => raceManager.mobileCarController.OnGearDownRelease());
        trigger.triggers.Add(pointerUp);
    }

    /// <summary>
    /// Maps saved settings onto the running car. arcader and cubemaps are read without null checks,
    /// and in this class only StartRace assigns them, so StartRace must first have run with a
    /// current vehicle.
    /// </summary>
    public void ApplyOptions() {
        Debug.Log("ApplyOptions");

        // Difficulty 0 gives 2, 0.5 gives 1, and 1 gives 0. The same formula sets
        // newAssistanceStrenght further down.
        arcader.overallStrength = (1 - PersistentData.Instance.difficulty) * 2;
        arcader.newDriftHelper = PersistentData.Instance.newDriftHelper;
        raceManager.carCameras.driftCamera = PersistentData.Instance.driftCamera;

        if (tiltHorizon != null) {
            if (PersistentData.Instance.tiltHorizon) {
                tiltHorizon.enabled = true;
            } else {
                tiltHorizon.enabled = false;
            }
        }

        // The new drift helper selects tires with the suffix "New" and steering linearity 0.5;
        // otherwise the suffix is empty and linearity is 0.25. SetTiresType runs after the suffix
        // changes, and tire tuning is applied after that.
        if (PersistentData.Instance.newDriftHelper) {
            raceManager.carDynamics.tireSuffix = "New";
            raceManager.mobileCarController.steerInputLinearity = 0.5f;
        } else {
            raceManager.carDynamics.tireSuffix = string.Empty;
            raceManager.mobileCarController.steerInputLinearity = 0.25f;
        }
        raceManager.carDynamics.SetTiresType();
        PersistentData.Instance.ApplyTireTuning(raceManager.carDynamics, raceManager.indexC, false);

        raceManager.mobileCarController.newDriftHelper = arcader.newDriftHelper;
        raceManager.mobileCarController.steerTilt = PersistentData.Instance.steerTilt;
        // Two ranges that meet at 250: sensitivity 0.25 gives 250*0.75 = 187.5, 0.5 gives 250, and
        // 1 gives 500. The upper half therefore rises twice as steeply as the lower half.
        if (PersistentData.Instance.steerSensivity < 0.5f) {
            raceManager.mobileCarController.buttonSensitivity = 250 * (PersistentData.Instance.steerSensivity + 0.5f);
        } else {
            raceManager.mobileCarController.buttonSensitivity = 250 * (2*PersistentData.Instance.steerSensivity);
        }
        raceManager.mobileCarController.newAssistanceStrenght = (1 - PersistentData.Instance.difficulty) * 2;
        // At sensitivity 0.5 the multiplier is 4, steerTime is 0.25 and steerReleaseTime is 0.125.
        raceManager.mobileCarController.steerInputMultiplier = (PersistentData.Instance.steerSensivity + 0.5f) * 4;
        raceManager.mobileCarController.steerTime = (1 - PersistentData.Instance.steerSensivity) * 0.5f;
        // At sensitivity 1 both times compute to 0, so each is raised to 0.001 to stay above zero.
        if (raceManager.mobileCarController.steerTime == 0) {
            raceManager.mobileCarController.steerTime = 0.001f;
        }
        raceManager.mobileCarController.steerReleaseTime = (1 - PersistentData.Instance.steerSensivity) * 0.25f;
        if (raceManager.mobileCarController.steerReleaseTime == 0) {
            raceManager.mobileCarController.steerReleaseTime = 0.001f;
        }

        raceManager.mobileCarController.steerAssistance = PersistentData.Instance.steerAssist;
        raceManager.mobileCarController.autoThrottle = PersistentData.Instance.autoThrottle;
        // With auto throttle and the button layout, input is held at 1. With auto throttle and the
        // slider, it is left to the slider. Without auto throttle, it is reset to 0.
        if (raceManager.mobileCarController.autoThrottle) {
            if (!PersistentData.Instance.throttleSlider) {
                raceManager.mobileCarController.externalThrottleInput = 1;
            }
        } else {
            raceManager.mobileCarController.externalThrottleInput = 0;
        }

        if (dashBoard != null) {
            dashBoard.SetUnit();
        }

        // show appropriate UI
        if (shiftButtons != null) {
            // Manual shows the shift buttons and turns off automatic gearing and auto reverse.
            // Both of these car settings change only when shiftButtons is assigned.
            if (PersistentData.Instance.transmissionManual) {
                shiftButtons.SetActive(true);

                raceManager.drivetrain.automatic = false;
                raceManager.mobileCarController.autoReverse = false;
            } else {
                shiftButtons.SetActive(false);

                raceManager.drivetrain.automatic = true;
                raceManager.mobileCarController.autoReverse = true;
            }
        }

        if (leftRightButtons != null) {
            // Tilt steering hides the left/right buttons, shows the left handbrake in place of the
            // right one, and turns the accelerometer on.
            if (!PersistentData.Instance.steerTilt) {
                leftRightButtons.SetActive(true);
                handbrakeButton.SetActive(false);
                handbrakeRightButton.SetActive(true);

                raceManager.mobileCarController.isAccelerometerEnabled = false;
            } else {
                leftRightButtons.SetActive(false);
                handbrakeButton.SetActive(true);
                handbrakeRightButton.SetActive(false);

                raceManager.mobileCarController.isAccelerometerEnabled = true;
            }
        }

        if (sliderControls != null) {
            if (PersistentData.Instance.throttleSlider) {
                // The right handbrake sits at local Y 60 in the slider layout and at Y 228 in the
                // button layout, with X and Z kept.
                handbrakeRightButton.transform.localPosition = new Vector3(handbrakeRightButton.transform.localPosition.x, 60, handbrakeRightButton.transform.localPosition.z);
                sliderControls.SetActive(true);
                buttonControls.SetActive(false);
            } else {
                handbrakeRightButton.transform.localPosition = new Vector3(handbrakeRightButton.transform.localPosition.x, 228, handbrakeRightButton.transform.localPosition.z);
                sliderControls.SetActive(false);
                buttonControls.SetActive(true);
            }
        }

        // cubemaps is toggled without a null check, like arcader above.
        if (PersistentData.Instance.reflections) {
            cubemaps.enabled = true;
        } else {
            cubemaps.enabled = false;
        }
    }

    public void ChangeCamera() {
        raceManager.carCameras.ChangeCamera();
    }

    /// <summary>
    /// The first block handles only the intro phase. Once introSequenceStopped is true, only the
    /// Escape check remains active.
    /// </summary>
    void Update() {
        // skip sequence with click/touch
        if (introSequence != null && !introSequenceStopped) {
            if (introSequence.IsPlaying) {
                // GetMouseButton is true on every frame the button is held, but StartRace sets
                // introSequenceStopped, so the skip fires only once.
                if (Input.touchCount > 0 || Input.GetMouseButton(0)) {
                    StartRace();
                }
            } else {
                // The sequence ended without a skip, so it is restarted from zero.
                StartSequence();
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape) && introSequenceStopped) {
            raceManager.EnablePauseMode();
        }
    }

    /// <summary>
    /// Adds a component of the original's runtime type to the destination and copies each public
    /// field returned by GetFields through reflection. Properties and non-public fields are not
    /// copied.
    /// </summary>
    T CopyComponent<T>(T original, GameObject destination) where T : Component {
        System.Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        System.Reflection.FieldInfo[] fields = type.GetFields();
        foreach (System.Reflection.FieldInfo field in fields) {
            field.SetValue(copy, field.GetValue(original));
        }
        return copy as T;
    }

    /// <summary>
    /// For 75.5 the result is "01:15:50": minutes 7550/6000 = 1, seconds 1550/100 = 15, and
    /// hundredths 50. Each part is padded to two digits, and minutes of 100 or more print in full.
    /// </summary>
    public string FormatTime(float time)
    {
        // The cast truncates, so 1.239 becomes 123 hundredths rather than rounding up.
        int intTime = (int)(time * 100.0f);

        int minutes = intTime / (60 * 100);
        int seconds = intTime % (60 * 100) / 100;
        int hundredths = intTime % 100;

        string result = (minutes < 10 ? "0" + minutes : minutes.ToString()) + ":" + (seconds < 10 ? "0" + seconds : seconds.ToString()) + ":" + (hundredths < 10 ? "0" + hundredths : hundredths.ToString());
        return result;
    }

    /// <summary>
    /// Precision 2 builds a multiplier of 100, so 3.14159 becomes Round(314.159)/100 = 3.14.
    /// Precision 0 or below leaves the multiplier at 1 and rounds to a whole number.
    /// </summary>
    float RoundTo(float value, int precision)
    {
        int multiplier = 1;
        for (int i = 1; i <= precision; ++i)
        {
            multiplier *= 10;
        }

        return Mathf.Round(value * multiplier) / multiplier;
    }
}
