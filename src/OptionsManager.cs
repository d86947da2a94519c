/*
 * Keeps one live options screen that moves settings between the UI widgets, the shared
 * PersistentData singleton and PlayerPrefsObscured storage. LoadOptions reads storage into
 * PersistentData, copies those values onto the toggles and sliders, then applies them; SaveOptions
 * runs the reverse path, copying widgets into PersistentData, applying, then writing storage.
 * UpdateOptions is the common apply step for texture limits, light shadows, post-processing,
 * automatic quality, car reflections, audio volume and the in-game UI. The four control schemes
 * appear as a row of images selected by one index, which load and save translate to and from the
 * steerTilt and transmissionManual pair.
 */
#pragma warning disable 0108
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat;

public class OptionsManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first OptionsManager to run Awake and never cleared here.
	/// </summary>
	public static OptionsManager Instance;
	public GameObject optionsPanel;

	public GameObject qualityImprovements;
	//NEW Control
	public int indexcontrolImages = 0;
	/// <summary>
	/// One image per control scheme. Index 0 is tilt steering with automatic transmission, 1 is
	/// tilt with manual, 2 is no tilt with automatic and 3 is no tilt with manual, as LoadOptions
	/// and SaveOptions map them.
	/// </summary>
	public Image [] controlImages;

	public Toggle toggleThrottleSlider;
	public Toggle toggleDriftCamera;
	public Toggle toggleTiltHorizon;

	/// <summary>
	/// The KMH and MPH toggles are set as opposites on load, and only the KMH one is read on save.
	/// </summary>
	public Toggle toggleUnitKMH;
	public Toggle toggleUnitMPH;
	/// <summary>
	/// Audio on and off are also set as opposites on load, and only toggleAudioOn is read on save.
	/// </summary>
	public Toggle toggleAudioOn;
	public Toggle toggleAudioOff;
	public Slider sliderSteerSensivity;
	public Slider sliderDifficulty;
	public Slider sliderMusicVolume;
	public Slider sliderSoundsVolume;
	public Toggle toggleSteerAssist;
	public Toggle toggleAutoThrottle;
	public Toggle toggleRealisticDriftHelper;
	public Toggle toggleSlowMotionEffect;
	public Toggle toggleGhost;
	public Toggle toggleTransparentGhost;
	public Toggle toggleAutoQuality;
	public Toggle toggleHDTexture;
	public Toggle toggleShadows;
	public Toggle toggleGraphicsEnanchments;
	public Toggle toggleReflections;

	/// <summary>
	/// System RAM plus video RAM, both in megabytes as SystemInfo reports them, used only to pick
	/// graphics defaults when loading.
	/// </summary>
	int totalMemory;
	/// <summary>
	/// Taken from this GameObject in Awake, or added later by UpdateVisuals when automatic quality
	/// is on, so it may stay null.
	/// </summary>
	QualityAdaption qualityAdaption = null;
	/// <summary>
	/// 1 when audio is switched on and 0 when off, multiplied into AudioListener.volume.
	/// </summary>
	[HideInInspector] public float volumeFactor;
	/// <summary>
	/// Not set anywhere in this class, and UpdateOptions skips it while it is null.
	/// </summary>
	[HideInInspector] public UIManager uiManager;

	// Use this for initialization
	void Awake ()
	{
		// A second OptionsManager destroys its parent GameObject rather than only itself, so the
		// hierarchy it sits in goes away and the first instance stays in Instance.
		if (Instance == null)
			Instance = this;
		else {
			Destroy (gameObject.transform.parent.gameObject);
			return;
		}

		// Must be set before LoadOptionsFromPlayerPrefsObscured runs, or the memory test sees 0
		// and picks low-quality defaults.
		totalMemory = SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize;
		qualityAdaption = GetComponent<QualityAdaption> ();

		UpdateControls ();
	}

	public void ShowOptionsPanel(){
		optionsPanel.SetActive(true);
	}

	public void CloseOptionsPanel(){
		optionsPanel.SetActive(false);
	}


	/// <summary>
	/// Highlights the image at indexcontrolImages in opaque white and dims every other one to half
	/// grey at half alpha. An index outside the array leaves them all dimmed.
	/// </summary>
	public void UpdateControls(){
		for (int i = 0; i < controlImages.Length; i++) {
			if (i == indexcontrolImages) {
				controlImages [i].color = new Color (1f, 1f, 1f, 1f);
			} else {
				controlImages [i].color = new Color (0.5f, 0.5f, 0.5f, 0.5f);
			}
		}
	}

	/// <summary>
	/// Each of the four click handlers only stores its scheme index and repaints, and
	/// PersistentData changes only when SaveOptions runs.
	/// </summary>
	public void OnControlGyroAutoClick(){
		indexcontrolImages = 0;
		UpdateControls ();
	}

	public void OnControlGyroManualClick(){
		indexcontrolImages = 1;
		UpdateControls ();
	}

	public void OnControlArrowsAutoClick(){
		indexcontrolImages = 2;
		UpdateControls ();
	}

	public void OnControlArrowsMaunualClick(){
		indexcontrolImages = 3;
		UpdateControls ();
	}

	/// <summary>
	/// Writes PersistentData at once, unlike the other widgets, which wait for SaveOptions; storage
	/// is not written here.
	/// </summary>
	public void OnSliderMusicVolumeChange(float value){
		PersistentData.Instance.musicVolume = value;
	}

	public void OnSliderSoundsVolumeChange(float value){
		PersistentData.Instance.soundsVolume = value;
	}

	/// <summary>
	/// Multiplies the stored sound volume by the on/off factor, so soundsVolume 0.8 gives 0.8 when
	/// on and 0 when off. musicVolume plays no part in this.
	/// </summary>
	public void OnToggleAudio(bool value){
		if (value)
			volumeFactor = 1f;
		else
			volumeFactor = 0f;

		AudioListener.volume = PersistentData.Instance.soundsVolume * volumeFactor;
	}

	/// <summary>
	/// Storage is read first so the widget values below come from disk, and UpdateOptions then
	/// applies them.
	/// </summary>
	public void LoadOptions(){
		Debug.Log("LoadOptions");
		LoadOptionsFromPlayerPrefsObscured();

		// The four branches cover every combination of the two flags, so an index is always
		// chosen.
		if (PersistentData.Instance.steerTilt && !PersistentData.Instance.transmissionManual) {
			indexcontrolImages = 0;
		} else if (PersistentData.Instance.steerTilt && PersistentData.Instance.transmissionManual) {
			indexcontrolImages = 1;
		} else if (!PersistentData.Instance.steerTilt && !PersistentData.Instance.transmissionManual) {
			indexcontrolImages = 2;
		} else if (!PersistentData.Instance.steerTilt && PersistentData.Instance.transmissionManual) {
			indexcontrolImages = 3;
		}

		UpdateControls ();

		toggleThrottleSlider.isOn = PersistentData.Instance.throttleSlider;
		toggleDriftCamera.isOn = PersistentData.Instance.driftCamera;
		toggleTiltHorizon.isOn = PersistentData.Instance.tiltHorizon;
		toggleUnitKMH.isOn = PersistentData.Instance.UnitKmh;
		toggleUnitMPH.isOn = !PersistentData.Instance.UnitKmh;
		toggleAudioOn.isOn = PersistentData.Instance.isAudioOn;
		toggleAudioOff.isOn = !PersistentData.Instance.isAudioOn;
		sliderSteerSensivity.value = PersistentData.Instance.steerSensivity;
		sliderDifficulty.value = PersistentData.Instance.difficulty;
		sliderMusicVolume.value = PersistentData.Instance.musicVolume;
		sliderSoundsVolume.value = PersistentData.Instance.soundsVolume;
		toggleSteerAssist.isOn = PersistentData.Instance.steerAssist;
		toggleAutoThrottle.isOn = PersistentData.Instance.autoThrottle;
		toggleRealisticDriftHelper.isOn = PersistentData.Instance.newDriftHelper;
		toggleSlowMotionEffect.isOn = PersistentData.Instance.slowMotionEffect;
		toggleGhost.isOn = PersistentData.Instance.showGhost;
		toggleTransparentGhost.isOn = PersistentData.Instance.transparentGhost;
		// The HD texture toggle is the inverse of the stored low-quality flag.
		toggleHDTexture.isOn = ! PersistentData.Instance.textureLowQuality;
		toggleAutoQuality.isOn = PersistentData.Instance.autoQuality;
		toggleShadows.isOn = PersistentData.Instance.shadows;
		toggleGraphicsEnanchments.isOn = PersistentData.Instance.graphicEnanchements;
		toggleReflections.isOn = PersistentData.Instance.reflections;

		UpdateOptions();
	}

	/// <summary>
	/// Order matters here: widgets are copied into PersistentData, UpdateOptions applies them, and
	/// only then are they written to storage.
	/// </summary>
	public void SaveOptions(){
		Debug.Log("SaveOptions");

		// This is the inverse of the mapping in LoadOptions. An index outside 0 to 3 leaves both
		// flags as they were.
		if (indexcontrolImages == 0) {
			PersistentData.Instance.steerTilt = true;
			PersistentData.Instance.transmissionManual = false;
		} else if (indexcontrolImages == 1) {
			PersistentData.Instance.steerTilt = true;
			PersistentData.Instance.transmissionManual = true;
		} else if (indexcontrolImages == 2) {
			PersistentData.Instance.steerTilt = false;
			PersistentData.Instance.transmissionManual = false;
		} else if (indexcontrolImages == 3) {
			PersistentData.Instance.steerTilt = false;
			PersistentData.Instance.transmissionManual = true;
		}

		PersistentData.Instance.throttleSlider = toggleThrottleSlider.isOn;
		PersistentData.Instance.driftCamera = toggleDriftCamera.isOn;
		PersistentData.Instance.tiltHorizon = toggleTiltHorizon.isOn;
		PersistentData.Instance.UnitKmh = toggleUnitKMH.isOn;
		PersistentData.Instance.isAudioOn = toggleAudioOn.isOn;
		PersistentData.Instance.steerSensivity = sliderSteerSensivity.value;
		PersistentData.Instance.difficulty = sliderDifficulty.value;
		PersistentData.Instance.musicVolume = sliderMusicVolume.value;
		PersistentData.Instance.soundsVolume = sliderSoundsVolume.value;
		PersistentData.Instance.steerAssist = toggleSteerAssist.isOn;
		PersistentData.Instance.autoThrottle = toggleAutoThrottle.isOn;
		PersistentData.Instance.newDriftHelper = toggleRealisticDriftHelper.isOn;
		PersistentData.Instance.slowMotionEffect = toggleSlowMotionEffect.isOn;
		PersistentData.Instance.showGhost = toggleGhost.isOn;
		PersistentData.Instance.transparentGhost = toggleTransparentGhost.isOn;

		PersistentData.Instance.textureLowQuality = !toggleHDTexture.isOn;
		PersistentData.Instance.autoQuality = toggleAutoQuality.isOn;
		PersistentData.Instance.shadows = toggleShadows.isOn;
		PersistentData.Instance.graphicEnanchements = toggleGraphicsEnanchments.isOn;
		PersistentData.Instance.reflections = toggleReflections.isOn;

		UpdateOptions();

		SaveOptionsToPlayerPrefsObscured();
	}

	/// <summary>
	/// Shared apply step for load and save. It reads only PersistentData, so callers must fill that
	/// first.
	/// </summary>
	public void UpdateOptions(){
		Debug.Log("UpdateOptions");

		UpdateVisuals ();
		UpdateCar();

		AudioListener.volume = PersistentData.Instance.soundsVolume;
		// OnToggleAudio sets the final listener volume as soundsVolume times the on/off factor.
		OnToggleAudio(PersistentData.Instance.isAudioOn);

		// The in-game UI is refreshed only when PersistentData marks inGame and uiManager has been
		// assigned.
		if(PersistentData.Instance.inGame && uiManager != null){   
			uiManager.ApplyOptions();
		}
	}

	/// <summary>
	/// Turns the current vehicle's Cubemaps component on or off with the reflections setting.
	/// Nothing happens when there is no vehicle or it lacks the component.
	/// </summary>
	public void  UpdateCar(){
		if (PersistentData.Instance.currentVehicle) {
            Cubemaps cubeMaps = PersistentData.Instance.currentVehicle.GetComponent<Cubemaps>();
            if (cubeMaps)
            {
                cubeMaps.enabled = PersistentData.Instance.reflections;
            }
		}
	}

	public void UpdateVisuals(){
		// A masterTextureLimit of 1 makes Unity skip the top mipmap, so textures render at half
		// resolution; 0 uses full resolution.
		if (PersistentData.Instance.textureLowQuality) {
				QualitySettings.masterTextureLimit = 1;
		} else {
				QualitySettings.masterTextureLimit = 0;
		}
	
		// FindObjectsOfType returns only the active lights that exist now, so lights spawned later
		// keep their own shadow setting until this runs again.
		if (PersistentData.Instance.shadows) {
			Light[] lights  = FindObjectsOfType(typeof(Light)) as Light[];
			foreach (Light l in lights){
					l.shadows = LightShadows.Soft;
			}
		} else {
			Light[] lights  = FindObjectsOfType(typeof(Light)) as Light[];
			foreach (Light l in lights){
					l.shadows = LightShadows.None;
			}
		}

		// Post-processing and automatic quality are touched only when a sleekRenderPostProcess
		// reference exists; otherwise both are left as they were.
		if (PersistentData.Instance.sleekRenderPostProcess != null) {
			PersistentData.Instance.sleekRenderPostProcess.enabled = PersistentData.Instance.graphicEnanchements;

			if (PersistentData.Instance.autoQuality) {
				// QualityAdaption is added the first time it is needed and afterwards only enabled
				// or disabled, never removed.
				if(qualityAdaption == null ){
					qualityAdaption = gameObject.AddComponent<QualityAdaption>();
				}else {
					qualityAdaption.enabled = true;
				}
			} else {
				if(qualityAdaption != null ){
					qualityAdaption.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Fills PersistentData from storage, with a default for each missing key. Booleans are stored
	/// as strings and read back with bool.Parse, which accepts the True/False text that
	/// bool.ToString writes; any other text throws FormatException.
	/// </summary>
	public void LoadOptionsFromPlayerPrefsObscured(){
		PersistentData.Instance.steerSensivity = PlayerPrefsObscured.GetFloat("steerSensivity", 0.5f);
		PersistentData.Instance.difficulty = PlayerPrefsObscured.GetFloat("difficulty", 0.5f);
		PersistentData.Instance.musicVolume = PlayerPrefsObscured.GetFloat("musicVolume", 1f);
		PersistentData.Instance.soundsVolume = PlayerPrefsObscured.GetFloat("soundsVolume", 1f);
		PersistentData.Instance.isAudioOn = bool.Parse(PlayerPrefsObscured.GetString("isAudioOn", "true"));

		PersistentData.Instance.inGameMusic = bool.Parse(PlayerPrefsObscured.GetString("inGame_Music", "true"));
		PersistentData.Instance.UnitKmh = bool.Parse(PlayerPrefsObscured.GetString("UnitKmh", "true"));

		PersistentData.Instance.leaderboardOnlineWorld = bool.Parse(PlayerPrefsObscured.GetString("leaderboardOnline", "true"));
		PersistentData.Instance.autoSubmitScore = bool.Parse(PlayerPrefsObscured.GetString("autoSubmitScore", "true"));

		PersistentData.Instance.transmissionManual = bool.Parse(PlayerPrefsObscured.GetString("transmissionManual", "false"));
		PersistentData.Instance.throttleSlider = bool.Parse(PlayerPrefsObscured.GetString("throttleSlider", "false"));
		PersistentData.Instance.autoThrottle = bool.Parse(PlayerPrefsObscured.GetString("autoThrottle", "false"));
		PersistentData.Instance.newDriftHelper = bool.Parse(PlayerPrefsObscured.GetString("newDriftHelper", "false"));
		PersistentData.Instance.steerTilt = bool.Parse(PlayerPrefsObscured.GetString("steerTilt", "true"));
		PersistentData.Instance.steerAssist = bool.Parse(PlayerPrefsObscured.GetString("steerAssist", "true"));

		string textureLowQualityDefault = "true";
		string effectsDefault = "false";

		// Devices with more than twice the memory threshold default to HD textures with effects
		// on. For example, a threshold of 1024 and a total of 3000 MB gives 3000 > 2048, so
		// textureLowQuality defaults to false and shadows, reflections and graphic enhancements
		// default to true. Stored values still override these defaults.
		if (totalMemory > PersistentData.Instance.memoryThreshold * 2) {
			textureLowQualityDefault = "false";
			effectsDefault = "true";
		}

		PersistentData.Instance.textureLowQuality = bool.Parse(PlayerPrefsObscured.GetString("textureLowQuality", textureLowQualityDefault));
		PersistentData.Instance.graphicEnanchements = bool.Parse(PlayerPrefsObscured.GetString("graphicEnanchements", effectsDefault));
		PersistentData.Instance.reflections= bool.Parse(PlayerPrefsObscured.GetString("reflections", effectsDefault));
		PersistentData.Instance.antiAlias = bool.Parse(PlayerPrefsObscured.GetString("antiAlias", "false"));
		PersistentData.Instance.slowMotionEffect = bool.Parse(PlayerPrefsObscured.GetString("slowMotionEffect", "true"));
		PersistentData.Instance.shadows = bool.Parse(PlayerPrefsObscured.GetString("shadows", effectsDefault));
		PersistentData.Instance.autoQuality = bool.Parse(PlayerPrefsObscured.GetString("autoQuality", "true"));

		PersistentData.Instance.showGhost = bool.Parse(PlayerPrefsObscured.GetString("showGhost", "true"));
		PersistentData.Instance.transparentGhost = bool.Parse(PlayerPrefsObscured.GetString("transparentGhost", "true"));
		PersistentData.Instance.tiltHorizon = bool.Parse(PlayerPrefsObscured.GetString("tiltHorizon", "true"));
		PersistentData.Instance.driftCamera = bool.Parse(PlayerPrefsObscured.GetString("driftCamera", "false"));

		PersistentData.Instance.activeCameraIndex = PlayerPrefsObscured.GetInt("activeCameraIndex", 0);
	}

	/// <summary>
	/// Writes the same keys that LoadOptionsFromPlayerPrefsObscured reads, so a key renamed in one
	/// method must change in the other. This includes inGame_Music and leaderboardOnline, whose
	/// keys differ from their field names.
	/// </summary>
	public void SaveOptionsToPlayerPrefsObscured(){
		PlayerPrefsObscured.SetFloat("steerSensivity", PersistentData.Instance.steerSensivity);
		PlayerPrefsObscured.SetFloat("difficulty", PersistentData.Instance.difficulty);
		PlayerPrefsObscured.SetFloat("musicVolume", PersistentData.Instance.musicVolume);
		PlayerPrefsObscured.SetFloat("soundsVolume", PersistentData.Instance.soundsVolume);
		PlayerPrefsObscured.SetString("isAudioOn", PersistentData.Instance.isAudioOn.ToString());

		PlayerPrefsObscured.SetString("inGame_Music", PersistentData.Instance.inGameMusic.ToString());
		PlayerPrefsObscured.SetString("UnitKmh", PersistentData.Instance.UnitKmh.ToString());

		PlayerPrefsObscured.SetString("leaderboardOnline", PersistentData.Instance.leaderboardOnlineWorld.ToString());
		PlayerPrefsObscured.SetString("autoSubmitScore", PersistentData.Instance.autoSubmitScore.ToString());

		PlayerPrefsObscured.SetString("transmissionManual", PersistentData.Instance.transmissionManual.ToString());
		PlayerPrefsObscured.SetString("throttleSlider", PersistentData.Instance.throttleSlider.ToString());
		PlayerPrefsObscured.SetString("autoThrottle", PersistentData.Instance.autoThrottle.ToString());
		PlayerPrefsObscured.SetString("newDriftHelper", PersistentData.Instance.newDriftHelper.ToString());
		PlayerPrefsObscured.SetString("steerTilt", PersistentData.Instance.steerTilt.ToString());
		PlayerPrefsObscured.SetString("steerAssist", PersistentData.Instance.steerAssist.ToString());

		PlayerPrefsObscured.SetString("textureLowQuality", PersistentData.Instance.textureLowQuality.ToString());
		PlayerPrefsObscured.SetString("graphicEnanchements", PersistentData.Instance.graphicEnanchements.ToString());
		PlayerPrefsObscured.SetString("reflections", PersistentData.Instance.reflections.ToString());
		PlayerPrefsObscured.SetString("antiAlias", PersistentData.Instance.antiAlias.ToString());
		PlayerPrefsObscured.SetString("slowMotionEffect", PersistentData.Instance.slowMotionEffect.ToString());
		PlayerPrefsObscured.SetString("shadows", PersistentData.Instance.shadows.ToString());
		PlayerPrefsObscured.SetString("autoQuality", PersistentData.Instance.autoQuality.ToString());

		PlayerPrefsObscured.SetString("showGhost", PersistentData.Instance.showGhost.ToString());
		PlayerPrefsObscured.SetString("transparentGhost", PersistentData.Instance.transparentGhost.ToString());
		PlayerPrefsObscured.SetString("tiltHorizon", PersistentData.Instance.tiltHorizon.ToString());
		PlayerPrefsObscured.SetString("driftCamera", PersistentData.Instance.driftCamera.ToString());

		PlayerPrefsObscured.SetInt("activeCameraIndex", PersistentData.Instance.activeCameraIndex);

		// Flushes the written values to storage at once.
		PlayerPrefsObscured.Save ();
	}
}
