/*
 * Holds the game's player progress, settings, item catalogues and vehicle customisation state on
 * one singleton component. Awake picks a player name, hooks up Unibill and loads data. On the
 * first launch it reads the older per-key PlayerPrefs entries and copies them into the CloudOnce
 * variables; on later launches it reads only from CloudVariables. Menu code then calls the Change*
 * methods, which edit the spawned currentVehicle's materials, meshes and physics components and
 * record multipliers in that vehicle's customizations, and SaveLocalDataToCloud writes the fields
 * back. Ad calls through GoogleMobileAdsUnity and the purchase callbacks feed cash and unlock
 * flags into the same fields.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using System.Globalization;
using CloudOnce;
using CloudOnce.CloudPrefs;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;
using Unibill;


/// <summary>
/// Other scripts reach this through Instance. Vehicles, tracks and championships are addressed by
/// array position, so the same index links the saved keys, the cloud lists and these arrays.
/// </summary>
public class PersistentData : MonoBehaviour {

	/// <summary>
	/// Set by the first Awake to run; any later copy destroys its parent object instead of
	/// replacing this.
	/// </summary>
	public static PersistentData Instance;

	/// <summary>
	/// Picks free-version scene indices in StartRace and the hint range in ShowLoadingImage, and
	/// decides whether remove_ads is checked. Awake sets showAds to its negation.
	/// </summary>
	public bool paidVersion;

	// Restricted number for free game -------------
	public int freeCars = 3;
	public int freeTracks = 7;
	public int freeChamps = 1;
	//----------------------------------------------

	public bool purchaseMade;
	public bool testMode;
	public GameObject adSampleTexture;


	// Analytics
	public string appId;

	public ObscuredInt totalItemsPrice;//For analytics

	/// <summary>
	/// Filled in Awake from the playerName PlayerPrefs key, or generated when that key is empty; a
	/// non-empty cloud name replaces it in LoadCloudDataToLocal.
	/// </summary>
	public string playerName = string.Empty;//For share in social media

	/// <summary>
	/// ObscuredInt from the AntiCheat library keeps the value encoded in memory; it is cast to int
	/// when copied into CloudVariables.
	/// </summary>
	public ObscuredInt totalPoints = 0;
	/// <summary>
	/// The starting amount survives only on the local path when no cash key exists; the cloud path
	/// always assigns CloudVariables.cash.
	/// </summary>
	public ObscuredInt cash = 500;

	public int minScoreForLeaderboard = 100000;
	public int timeAttackBasePoints = 400000;

	// Used in Finish Panel to show the scroll view with one of these images according to track's theme 
	public Texture playerImange;
	public Texture guestImange;
	
	//settings----------
	public float steerSensivity = 0.5f;
	public float difficulty = 0.5f;
	public bool UnitKmh = true;
	// Used in GarageCustomizationManager.cs
	public string speedUnitKMH = "km/h";
	public string speedUnitMPH = "MPH";
	public string lengthUnitmm = "mm";
	public string lengthUnitInch = "inches";
	public string weightUnitKg = "Kg";
	public string weightUnitLbs = "lbs";
	public string torqueUnitNm = "Nm";
	public string torqueUnitLbs = "ft lb";

	public bool leaderboardOnlineCountry;
	public bool leaderboardOnlineWorld = true;
	/// <summary>
	/// Index into vehicles, restored from the selectedVehicle key or
	/// CloudVariables.selectedVehicle; the local path resets it to 0 before looking.
	/// </summary>
	public int selectedVehicle;
	public bool autoSubmitScore = true;
	public bool transmissionManual;
	public bool steerTilt = true;
	public bool steerAssist = true;
	public bool throttleSlider = false;
	public bool autoThrottle;
	/// <summary>
	/// Index into tracks that StartRace uses to choose the scene.
	/// </summary>
	public int selectedTrack;
	public int selectedChampionship;
	public int selectedTrackInChampionship;
	public RaceMode raceMode;
	public RaceMode leaderboardRaceMode;
	public int leaderboardTrackIndex;
	public bool autoQuality = true;
	public bool newDriftHelper = false;
	public bool shadows = false;
	public bool graphicEnanchements = true;
	public bool reflections = true;
	public bool showGhost = true;
	public bool transparentGhost = true;
	public bool driftCamera = false;
	public bool tiltHorizon = true;
	public float musicVolume;
	public float soundsVolume;
	public bool isAudioOn = true;
	public bool inGameMusic = false;
	public bool textureLowQuality = false;
	public bool slowMotionEffect = true;
	public bool antiAlias;
	public bool showLeaderBoardOnLevelLoad;
	public int memoryThreshold = 500;
	//-------------------

	// Menu Level index
	public int menuLevelIndex;
	

	/// <summary>
	/// After loading, holds every vehicle index, free vehicles first and paid-only ones after, each
	/// group in catalogue order. It is allocated with one slot per vehicle when empty.
	/// </summary>
	public int[] vehiclesFree;

	public Vehicle[] vehicles;
	/// <summary>
	/// One CloudString per vehicle, keyed Vehicle plus its index and holding the serialized
	/// Vehicle; slots are created on first use by CheckIfCloudVehicleIsNull.
	/// </summary>
	public CloudString[] cloudVehicles;

	public Championship[] championships;
	/// <summary>
	/// One CloudString per championship, keyed Championship plus its index, created on first use by
	/// CheckIfCloudChampIsNull.
	/// </summary>
	public CloudString[] cloudChampionships;

	public BodyColor[] bodyColors;
	public Rim[] rims;
	public RimColor[] rimColors;
	public Tire[] tires;
	public EnginePerformance[] enginePerformances;
	public TurboPerformance[] turboPerformances;
	public FirmwarePerformance[] firmwarePerformances;
	public AirIntakePerformance[] airIntakePerformances;
	public ExhaustPerformance[] exhaustPerformances;
	public WeightRedPerformance[] weightRedPerformances;
	public SuspHeightPerformance[] suspHeightPerformances;
	public ShiftTimePerformances[] shiftTimePerformances;

	public TireType[] tireTypes;

	/// <summary>
	/// Order matters: track_ keys, the cloud tracksUnlocked list and Championship.Track.index all
	/// refer to positions in this array.
	/// </summary>
	public Track[] tracks;

	public GameObject hint;
	public string splashScreen;
	public string[] loadingImages;
	public bool careerMode;
	[HideInInspector] public bool submitScore;
	public bool inGame;
	[HideInInspector] public bool shouldPromptLater = false;

	public int activeCameraIndex;
	[HideInInspector] public int randomIndex;

	/// <summary>
	/// Loaded by ChangeRims from the rim's resource paths; ChangeRimsColor and
	/// ChangeTiresCustomization do nothing until it has run.
	/// </summary>
	[HideInInspector] public Material rimMaterial;
	[HideInInspector] public Material tireMaterial;
	private Texture bodyTexture;
	private Texture tireTexture;
	private Material bodyMat;
	private Material detailsMat;

	[HideInInspector] public bool isGarageVisible = true;
	[HideInInspector] public bool isPromotionActive = true;

	// IAP and Vinyls -------------
	public bool isVinylOwned = true;
	public bool isBodyColorOwned = true;
	public bool isRimOwned = true;
	public bool isRimColorOwned = true;
	public bool isTireOwned = true;
	public bool isItemOwned = true;
	//-----------------------------

	public GameObject currentVehicle;
	/// <summary>
	/// Saved and restored with the other cloud data; the local path sets it to -1 when no key
	/// exists.
	/// </summary>
	[HideInInspector] public int indexCInternal;
	[HideInInspector] public MenuManager menuManager;
	/// <summary>
	/// Instance-level loop counters used by LoadLocalVehiclesData's inner loops and by
	/// SaveLocalDataToCloud.
	/// </summary>
	int i, j;
	/// <summary>
	/// Raised by every local loader whenever it finds a saved key; LoadData reads it to decide
	/// whether older local data must be pushed to the cloud.
	/// </summary>
	public bool localDataFound = false;

	// InApp Purchase Bools ------
	public bool facebook500 = false;
	public bool doubleCash = false;
	public bool removeAds = false;
	//----------------------------

	public bool showAds;
	public SleekRender.SleekRenderPostProcess sleekRenderPostProcess;

	/// <summary>
	/// 10 is only the starting capacity, not a limit.
	/// </summary>
	public List<PlayerLocalScore> playerLocalScores = new List<PlayerLocalScore>(10);

	public LeaderboardType leaderboardType;

	// Returning to scroll position ------------
	public float scrollPosCareerScroller;
	public float scrollPosTrackScrollerQuickRace;
	public float scrollPosTrackScrollerCareer;
	//------------------------------------------

	public SelectMode selectMode;

	/// <summary>
	/// Parent for the loading hint that ShowLoadingImage creates.
	/// </summary>
	public Transform canvasTransform;

	void Awake()
	{
		// Only the first instance continues. A duplicate destroys its parent GameObject and
		// returns, so it never loads data or subscribes to billing events.
		if(Instance == null){
			Instance = this;

		}else{
			Destroy (transform.parent.gameObject);
			return;
		}
		
		// A missing key reads back as an empty string. A new install therefore gets Drifter_
		// followed by a number from 0 to 9999998, because the int Range upper bound is exclusive,
		// and the name is saved at once.
		if (PlayerPrefs.GetString ("playerName") == string.Empty) {
			playerName = "Drifter_"+UnityEngine.Random.Range (0, 9999999);
			PlayerPrefs.SetString ("playerName", playerName.ToString ());
			PlayerPrefs.Save ();
		} else {
			playerName = PlayerPrefs.GetString ("playerName");
		}

		// Billing handlers are attached before data loads. showAds is set last, from paidVersion.
		InitializeUniBill ();

		LoadData();

		showAds = !paidVersion;

	}

	/// <summary>
	/// Puts a hint over the canvas, destroys the garage vehicle and sets inGame before loading, so
	/// ShowBanner stops showing ads during the race. Level indices are stored one above the build
	/// index; for example, levelIndex 3 loads scene 2.
	/// </summary>
	public void StartRace(){
		
		ShowLoadingImage ();

		Destroy (currentVehicle);
		currentVehicle = null;
		
		inGame = true;
		
		if (paidVersion) {
			SceneManager.LoadScene(tracks[selectedTrack].levelIndex-1);
		} else {
			// A free-version index of 0 means the track has no separate free scene, so the shared
			// levelIndex is used.
			if (tracks[selectedTrack].levelIndexFreeVersion != 0) {
				SceneManager.LoadScene(tracks[selectedTrack].levelIndexFreeVersion-1);
			} else {
				SceneManager.LoadScene(tracks[selectedTrack].levelIndex-1);
			}
		}
		
	}

	public void ShowLoadingImage(){
		
		int hintRand = 1;
		
		if(paidVersion){
			// With ints, Random.Range excludes the upper bound: paid builds pick Hint_1 to Hint_5
			// and free builds Hint_1 to Hint_6, loaded from Resources and parented to
			// canvasTransform.
			hintRand = UnityEngine.Random.Range(1, 6);
		}else{
			hintRand = UnityEngine.Random.Range(1, 7);
		}
		
		hint = UnityEngine.Object.Instantiate(Resources.Load("GUI/Hints/Hint_"+hintRand), UnityEngine.Vector3.zero, Quaternion.identity, canvasTransform) as GameObject;
		// Moves the hint onto the canvas position, since it was created at the world origin.
		hint.transform.position = canvasTransform.position;
	}

	private void LoadNonConsumables(){
		
		// Flags only go from false to true here; any value other than the exact string true leaves
		// them unchanged.
		if (UnityEngine.PlayerPrefs.GetString ("doubleCash") == "true") {
			doubleCash = true;
		}
		
		if (UnityEngine.PlayerPrefs.GetString ("removeAds") == "true") {
			removeAds = true;
		}
	}

	private void LoadData(){
		
		// Non-consumable flags load first and do not depend on which branch below runs.
		Debug.Log ("LoadData");
		
		LoadNonConsumables ();
		
		//HACK ----------------
		if (PlayerPrefs.GetString ("isArea51Patched") != "true") {
			// Runs once per install, guarded by isArea51Patched. It forces two track keys back to
			// false, trims six characters off the cloud tracksUnlocked string when it ends in 32,
			// and trims six more when the result ends in 30.
			PlayerPrefsObscured.SetString("track_29", "false");
			PlayerPrefsObscured.SetString("track_30", "false");
			PlayerPrefsObscured.Save();

			if(CloudVariables.tracksUnlocked.EndsWith("32")){
				CloudVariables.tracksUnlocked = CloudVariables.tracksUnlocked.Substring(0, CloudVariables.tracksUnlocked.Length - 6);
			}
			if(CloudVariables.tracksUnlocked.EndsWith("30")){
				CloudVariables.tracksUnlocked = CloudVariables.tracksUnlocked.Substring(0, CloudVariables.tracksUnlocked.Length - 6);
			}
			PlayerPrefs.SetString("isArea51Patched", "true");
		}
		//HACK ----------------
		
		if (UnityEngine.PlayerPrefs.GetString ("isAppLoadedForTheFirstTime2") != "false") { //Local PlayerPrefs

			// Any value but false, including the empty string of a missing key, takes this path
			// once. The four loaders fill fields from per-key PlayerPrefs, then the flag is
			// written so that later launches take the cloud branch.
			Debug.Log("Loading Data From Local Player Prefs");
			
			localDataFound = false;

			LoadLocalPlayerData();
			LoadLocalVehiclesData();
			LoadLocalTracksData();
			LoadLocalChampionshipsData();
			
			if(localDataFound){
				Debug.Log("localDataFound=true");
				// Passing the array lengths as indices makes SaveLocalDataToCloud serialize every
				// vehicle and every championship, because an index at or past the end selects the
				// loop over all entries.
				SaveLocalDataToCloud(vehicles.Length, championships.Length, -1, false);
			}else{
				Debug.Log("localDataFound=false");
			}
			
			PlayerPrefs.SetString ("isAppLoadedForTheFirstTime2", "false");
			PlayerPrefs.Save();
			
		} else {//Cloud Once PlayerPrefs
			
			Debug.Log ("Loading Cloud Data To Local Variables");

			// Later launches rely on CloudVariables alone; the per-key PlayerPrefs are not read
			// again.
			LoadCloudDataToLocal();
			
		}
		
	}

	private void LoadLocalPlayerData(){

		// Each value is taken only when its key exists, so missing keys keep the field defaults.
		// purchaseMade and facebook500 need the exact string true.
		if (PlayerPrefsObscured.HasKey ("cash")) {
			cash = PlayerPrefsObscured.GetInt ("cash");
			localDataFound = true;
		}

		if(PlayerPrefsObscured.HasKey("totalPoints")) {
			totalPoints = PlayerPrefsObscured.GetInt("totalPoints");
			localDataFound = true;
		}

		if (PlayerPrefsObscured.HasKey ("purchaseMade")) {
			if (PlayerPrefsObscured.GetString ("purchaseMade") == "true") {
				purchaseMade = true;
				localDataFound = true;
			}
		}
		
		if (PlayerPrefs.HasKey ("facebook500")) {
			if(PlayerPrefs.GetString("facebook500") == "true"){
				facebook500 = true;
				localDataFound = true;
			}
		}
	}

	private void LoadLocalVehiclesData(){
		
		// -1 stands for no stored value on this path.
		indexCInternal = -1;
		if (PlayerPrefsObscured.HasKey ("indexCInternal")) {
			indexCInternal = PlayerPrefsObscured.GetInt ("indexCInternal");
			localDataFound = true;
		}

		selectedVehicle = 0;
		if (PlayerPrefsObscured.HasKey ("selectedVehicle")) {
			selectedVehicle = PlayerPrefsObscured.GetInt ("selectedVehicle");
			localDataFound = true;
		}

		int n = 0;
		string trackCarId = string.Empty;
		
		// An empty Inspector array gets one slot per vehicle. The two passes below write every
		// slot.
		if(vehiclesFree.Length == 0){
			vehiclesFree = new int[vehicles.Length];
		}

		for (int j = 0; j < vehicles.Length; j++) {

			// Resizing to the current track count discards the previous entries; the loop below
			// rebuilds each one with the track's name and id.
			if(vehicles[j].tracksBestResult.Length != tracks.Length ) {
				vehicles[j].tracksBestResult = new TrackBestResult[tracks.Length];
			}

			// Score keys join the track id and the vehicle name, lowercased with spaces removed.
			// For example, track id t1 and vehicle Street Car give maxPoints_t1_streetcar and
			// bestLapTime_t1_streetcar.
			string vehicleId = vehicles[j].name.Trim().Replace(" ", string.Empty).ToLower();
			for (i = 0; i < tracks.Length; i++) {
				
				trackCarId = tracks[i].id +"_"+ vehicleId;
				
				if(vehicles[j].tracksBestResult[i] == null){
					vehicles[j].tracksBestResult[i] = new TrackBestResult();
				}
				vehicles[j].tracksBestResult[i].name = tracks[i].name;
				vehicles[j].tracksBestResult[i].id = tracks[i].id;

				if (PlayerPrefsObscured.HasKey ("maxPoints_" + trackCarId)) {
					vehicles[j].tracksBestResult[i].bestScore = PlayerPrefsObscured.GetInt("maxPoints_" + trackCarId);
					localDataFound = true;
				}
				if (PlayerPrefsObscured.HasKey ("bestLapTime_" + trackCarId)) {
					vehicles[j].tracksBestResult[i].bestTime = PlayerPrefsObscured.GetFloat("bestLapTime_" + trackCarId);
					localDataFound = true;
				}
				
			}
			
			// The first pass collects free vehicles and the loop after this one appends the
			// paid-only ones. With vehicles [paid, free, free], vehiclesFree becomes [1, 2, 0].
			if (!vehicles[j].onlyInPaidVersion) {
				vehiclesFree[n] = j;
				n++;
			}
			
			// Key presence alone counts as found data, but ownership is set only for the string
			// true.
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j)) {
				if(PlayerPrefsObscured.GetString ("vehicle_" + j) == "true"){
					vehicles[j].customizations.owned = true;
				}
				localDataFound = true;
			}
			
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_isLastSelectionBodyColor")) {
				if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_isLastSelectionBodyColor") == "true"){
					vehicles[j].customizations.isLastSelectionBodyColor = true;
				}
				localDataFound = true;
			}
			
			//// Restore owned Body Colors -------------------------------------------
			for(i = 0; i < bodyColors.Length; i++){
				// A non-empty value under vehicle_j_indexBodyColor_i marks colour i as owned. The
				// scan of ownedBodyColors stops an index from being added twice, so entries
				// already present from the Inspector are not duplicated.
				if(PlayerPrefsObscured.HasKey ("vehicle_" + j +"_indexBodyColor_"+i.ToString())){
					localDataFound = true;
					if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexBodyColor_"+i.ToString()) != string.Empty){
						bool found2 = false;
						for(int j2=0;j2<vehicles[j].customizations.ownedBodyColors.Length;j2++){
							if(vehicles[j].customizations.ownedBodyColors[j2].indexBodyColor == i){
								found2 = true;
							}
						}
						
						if(!found2){
							OwnedBodyColor ownedBodyColor = new OwnedBodyColor();
							ownedBodyColor.indexBodyColor = i; 
							vehicles[j].customizations.ownedBodyColors = AddItemToArray<OwnedBodyColor>(vehicles[j].customizations.ownedBodyColors, ownedBodyColor);
						}
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedBodyColor")) {
				vehicles[j].customizations.selectedBodyColor = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedBodyColor");
				localDataFound = true;
			}
			////-------------------------------------------
			
			//// Restore owned Vinyls -------------------------------------------
			for(i = 0; i < vehicles[j].vinyls.Length; i++){
				// Same rule as body colours, but checked against the vehicle's own vinyl list
				// rather than a global catalogue.
				if(PlayerPrefsObscured.HasKey ("vehicle_" + j +"_indexVinyl_"+i.ToString())){
					localDataFound = true;
					if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexVinyl_"+i.ToString()) != string.Empty){
						bool found2 = false;
						for(int j2=0;j2<vehicles[j].customizations.ownedVinyls.Length;j2++){
							if(vehicles[j].customizations.ownedVinyls[j2].indexVinyl == i){
								found2 = true;
							}
						}
						
						if(!found2){
							OwnedVinyl ownedVinyl = new OwnedVinyl();
							ownedVinyl.indexVinyl = i; 
							vehicles[j].customizations.ownedVinyls = AddItemToArray<OwnedVinyl>(vehicles[j].customizations.ownedVinyls, ownedVinyl);
						}
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedVinyl")) {
				vehicles[j].customizations.selectedVinyl = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedVinyl");
				localDataFound = true;
			}
			////-------------------------------------------
			
			//// Restore owned Rims -------------------------------------------
			for(i = 0; i < rims.Length; i++){
				// Unlike the other groups, a rim that is already owned is updated too: the stored
				// string becomes its indexColors, and its selected colour comes from the
				// _selectedRimColor key.
				if(PlayerPrefsObscured.HasKey ("vehicle_" + j +"_indexRim_"+i.ToString())){
					localDataFound = true;
					if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexRim_"+i.ToString()) != string.Empty){
						bool found2 = false;
						for(int j2=0;j2<vehicles[j].customizations.ownedRims.Length;j2++){
							if(vehicles[j].customizations.ownedRims[j2].indexRim == i){
								found2 = true;
								vehicles[j].customizations.ownedRims[j2].indexColors = PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexRim_"+i.ToString());
								vehicles[j].customizations.ownedRims[j2].selectedRimColor = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_indexRim_"+i + "_selectedRimColor");
							}
						}
						
						if(!found2){
							OwnedRim ownedRim = new OwnedRim();
							ownedRim.indexRim = i;
							ownedRim.indexColors = PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexRim_"+i.ToString());
							ownedRim.selectedRimColor = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_indexRim_"+i + "_selectedRimColor");
							vehicles[j].customizations.ownedRims = AddItemToArray<OwnedRim>(vehicles[j].customizations.ownedRims, ownedRim);
						}
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedRim")) {
				vehicles[j].customizations.selectedRim = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedRim");
				localDataFound = true;
			}
			////-------------------------------------------

			//// Restore owned Tires -------------------------------------------
			for(i = 0; i < tires.Length; i++){
				// Same add-if-absent rule for tires, checked against the global tires catalogue.
				if(PlayerPrefsObscured.HasKey ("vehicle_" + j +"_indexTire_"+i.ToString())){
					localDataFound = true;
					if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexTire_"+i.ToString()) != string.Empty){
						bool found2 = false;
						for(int j2=0;j2<vehicles[j].customizations.ownedTires.Length;j2++){
							if(vehicles[j].customizations.ownedTires[j2].indexTire == i){
								found2 = true;
							}
						}
						
						if(!found2){
							OwnedTire ownedTire = new OwnedTire();
							ownedTire.indexTire = i; 
							vehicles[j].customizations.ownedTires = AddItemToArray<OwnedTire>(vehicles[j].customizations.ownedTires, ownedTire);
						}
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedTire")) {
				vehicles[j].customizations.selectedTire = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedTire");
				localDataFound = true;
			}
			////-------------------------------------------

			//// Restore owned EnginePerformance -------------------------------------------
			for(i = 0; i < enginePerformances.Length; i++){
				// Performance parts follow the same add-if-absent rule, each against its own
				// catalogue array.
				if(PlayerPrefsObscured.HasKey ("vehicle_" + j +"_indexPerfEngine_"+i.ToString())){
					localDataFound = true;
					if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexPerfEngine_"+i.ToString()) != string.Empty){
						bool found2 = false;
						for(int j2=0;j2<vehicles[j].customizations.ownedEnginePerformances.Length;j2++){
							if(vehicles[j].customizations.ownedEnginePerformances[j2].indexPerf == i){
								found2 = true;
							}
						}
						
						if(!found2){
							OwnedEnginePerformance ownedEnginePerformance = new OwnedEnginePerformance();
							ownedEnginePerformance.indexPerf = i;
							vehicles[j].customizations.ownedEnginePerformances = AddItemToArray<OwnedEnginePerformance>(vehicles[j].customizations.ownedEnginePerformances, ownedEnginePerformance);
						}
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedEnginePerf")) {
				vehicles[j].customizations.selectedEnginePerf = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedEnginePerf");
				localDataFound = true;
			}
			////-------------------------------------------

			//// Restore owned TurboPerformance -------------------------------------------
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_isTurboAfterMarket_")) {
				// Turbo flags are stored as strings and only true sets them; key presence alone
				// still counts as found data.
				if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_isTurboAfterMarket_") == "true"){
					vehicles[j].customizations.isTurboAfterMarket = true;
				}
				localDataFound = true;
			}
			
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_isTurboDisabled_")) {
				if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_isTurboDisabled_") == "true"){
					vehicles[j].customizations.isTurboDisabled = true;
				}
				localDataFound = true;
			}
			
			for(i = 0; i < turboPerformances.Length; i++){
				if(PlayerPrefsObscured.HasKey ("vehicle_" + j +"_indexPerfTurbo_"+i.ToString())){
					localDataFound = true;
					if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexPerfTurbo_"+i.ToString()) != string.Empty){
						bool found2 = false;
						for(int j2=0;j2<vehicles[j].customizations.ownedTurboPerformances.Length;j2++){
							if(vehicles[j].customizations.ownedTurboPerformances[j2].indexPerf == i){
								found2 = true;
							}
						}
						
						if(!found2){
							OwnedTurboPerformance ownedTurboPerformance = new OwnedTurboPerformance();
							ownedTurboPerformance.indexPerf = i;
							vehicles[j].customizations.ownedTurboPerformances = AddItemToArray<OwnedTurboPerformance>(vehicles[j].customizations.ownedTurboPerformances, ownedTurboPerformance);
						}
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedTurboPerf")) {
				vehicles[j].customizations.selectedTurboPerf = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedTurboPerf");
				localDataFound = true;
			}
			////-------------------------------------------
			
			//// Restore owned FirmwarePerformance -------------------------------------------
			for(i = 0; i < firmwarePerformances.Length; i++){
				if(PlayerPrefsObscured.HasKey ("vehicle_" + j +"_indexPerfFirmware_"+i.ToString())){
					localDataFound = true;
					if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexPerfFirmware_"+i.ToString()) != string.Empty){
						bool found2 = false;
						for(int j2=0;j2<vehicles[j].customizations.ownedFirmwarePerformances.Length;j2++){
							if(vehicles[j].customizations.ownedFirmwarePerformances[j2].indexPerf == i){
								found2 = true;
							}
						}
						
						if(!found2){
							OwnedFirmwarePerformance ownedFirmwarePerformance = new OwnedFirmwarePerformance();
							ownedFirmwarePerformance.indexPerf = i;
							vehicles[j].customizations.ownedFirmwarePerformances = AddItemToArray<OwnedFirmwarePerformance>(vehicles[j].customizations.ownedFirmwarePerformances, ownedFirmwarePerformance);
						}
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedFirmwarePerf")) {
				vehicles[j].customizations.selectedFirmwarePerf = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedFirmwarePerf");
				localDataFound = true;
			}
			////-------------------------------------------
			
			//// Restore owned AirIntakePerformance -------------------------------------------
			for(i = 0; i < airIntakePerformances.Length; i++){
				if(PlayerPrefsObscured.HasKey ("vehicle_" + j +"_indexPerfAirIntake_"+i.ToString())){
					localDataFound = true;
					if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexPerfAirIntake_"+i.ToString()) != string.Empty){
						bool found2 = false;
						for(int j2=0;j2<vehicles[j].customizations.ownedAirIntakePerformances.Length;j2++){
							if(vehicles[j].customizations.ownedAirIntakePerformances[j2].indexPerf == i){
								found2 = true;
							}
						}
						
						if(!found2){
							OwnedAirIntakePerformance ownedAirIntakePerformance = new OwnedAirIntakePerformance();
							ownedAirIntakePerformance.indexPerf = i;
							vehicles[j].customizations.ownedAirIntakePerformances = AddItemToArray<OwnedAirIntakePerformance>(vehicles[j].customizations.ownedAirIntakePerformances, ownedAirIntakePerformance);
						}
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedAirIntakePerf")) {
				vehicles[j].customizations.selectedAirIntakePerf = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedAirIntakePerf");
				localDataFound = true;
			}
			////-------------------------------------------
			
			//// Restore owned ExhaustPerformance -------------------------------------------
			for(i = 0; i < exhaustPerformances.Length; i++){
				if(PlayerPrefsObscured.HasKey ("vehicle_" + j +"_indexPerfExhaust_"+i.ToString())){
					localDataFound = true;
					if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexPerfExhaust_"+i.ToString()) != string.Empty){
						bool found2 = false;
						for(int j2=0;j2<vehicles[j].customizations.ownedExhaustPerformances.Length;j2++){
							if(vehicles[j].customizations.ownedExhaustPerformances[j2].indexPerf == i){
								found2 = true;
							}
						}
						
						if(!found2){
							OwnedExhaustPerformance ownedExhaustPerformance = new OwnedExhaustPerformance();
							ownedExhaustPerformance.indexPerf = i;
							vehicles[j].customizations.ownedExhaustPerformances = AddItemToArray<OwnedExhaustPerformance>(vehicles[j].customizations.ownedExhaustPerformances, ownedExhaustPerformance);
						}
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedExhaustPerf")) {
				vehicles[j].customizations.selectedExhaustPerf = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedExhaustPerf");
				localDataFound = true;
			}
			////-------------------------------------------
			
			//// Restore owned WeightRedPerformance -------------------------------------------
			for(i = 0; i < weightRedPerformances.Length; i++){
				if(PlayerPrefsObscured.HasKey ("vehicle_" + j +"_indexPerfWeightRed_"+i.ToString())){
					localDataFound = true;
					if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexPerfWeightRed_"+i.ToString()) != string.Empty){
						bool found2 = false;
						for(int j2=0;j2<vehicles[j].customizations.ownedWeightRedPerformances.Length;j2++){
							if(vehicles[j].customizations.ownedWeightRedPerformances[j2].indexPerf == i){
								found2 = true;
							}
						}
						
						if(!found2){
							OwnedWeightRedPerformance ownedWeightRedPerformance = new OwnedWeightRedPerformance();
							ownedWeightRedPerformance.indexPerf = i;
							vehicles[j].customizations.ownedWeightRedPerformances = AddItemToArray<OwnedWeightRedPerformance>(vehicles[j].customizations.ownedWeightRedPerformances, ownedWeightRedPerformance);
						}
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedWeightRedPerf")) {
				vehicles[j].customizations.selectedWeightRedPerf = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedWeightRedPerf");
				localDataFound = true;
			}
			////-------------------------------------------
			
			//// Restore owned SuspHeightPerformance -------------------------------------------
			for(i = 0; i < suspHeightPerformances.Length; i++){
				if(PlayerPrefsObscured.HasKey ("vehicle_" + j +"_indexPerfSuspHeight_"+i.ToString())){
					localDataFound = true;
					if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexPerfSuspHeight_"+i.ToString()) != string.Empty){
						bool found2 = false;
						for(int j2=0;j2<vehicles[j].customizations.ownedSuspHeightPerformances.Length;j2++){
							if(vehicles[j].customizations.ownedSuspHeightPerformances[j2].indexPerf == i){
								found2 = true;
							}
						}
						
						if(!found2){
							OwnedSuspHeightPerformance ownedSuspHeightPerformance = new OwnedSuspHeightPerformance();
							ownedSuspHeightPerformance.indexPerf = i;
							vehicles[j].customizations.ownedSuspHeightPerformances = AddItemToArray<OwnedSuspHeightPerformance>(vehicles[j].customizations.ownedSuspHeightPerformances, ownedSuspHeightPerformance);
						}
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedSuspHeightPerf")) {
				vehicles[j].customizations.selectedSuspHeightPerf = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedSuspHeightPerf");
				localDataFound = true;
			}
			////-------------------------------------------
			
			//// Restore tuning factors and gear ratios -------------------------------------------
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedFrontCamberFactor")) {
				// -1 matches the no-change value of the factor parameters in ApplyWheelTuning and
				// ApplyWeightDistrTuning.
				vehicles[j].customizations.selectedFrontCamberFactor = PlayerPrefsObscured.GetFloat ("vehicle_" + j +"_selectedFrontCamberFactor", -1);
				localDataFound = true;
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedRearCamberFactor")) {
				vehicles[j].customizations.selectedRearCamberFactor = PlayerPrefsObscured.GetFloat ("vehicle_" + j +"_selectedRearCamberFactor", -1);
				localDataFound = true;
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedSteeringAngleFactor")) {
				// Steering falls back to 0.5, the midpoint that leaves the angle unchanged in
				// ApplyWheelTuning.
				vehicles[j].customizations.selectedSteeringAngleFactor = PlayerPrefsObscured.GetFloat ("vehicle_" + j +"_selectedSteeringAngleFactor", 0.5f);
				localDataFound = true;
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedWeightDistrFactor")) {
				vehicles[j].customizations.selectedWeightDistrFactor = PlayerPrefsObscured.GetFloat ("vehicle_" + j +"_selectedWeightDistrFactor", -1);
				localDataFound = true;
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedTireTypeIndex")) {
				vehicles[j].customizations.selectedTireTypeIndex = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedTireTypeIndex");
				localDataFound = true;
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedGearRatios")) {
				localDataFound = true;
				if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_selectedGearRatios") != string.Empty){
					// Ratios are one comma-separated string parsed with the invariant culture, so
					// 3.5,2.1 reads the same under any device locale. An empty string keeps the
					// existing array.
					string[] arrayStrSelectedGearRatios = PlayerPrefsObscured.GetString ("vehicle_" + j +"_selectedGearRatios").Split(',');
					vehicles[j].customizations.selectedGearRatios = new float[arrayStrSelectedGearRatios.Length];
					
					for(i = 0; i < vehicles[j].customizations.selectedGearRatios.Length; i++){
						vehicles[j].customizations.selectedGearRatios[i] = float.Parse(arrayStrSelectedGearRatios[i], CultureInfo.InvariantCulture.NumberFormat);
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedFinalRatio")) {
				vehicles[j].customizations.selectedFinalRatio = PlayerPrefsObscured.GetFloat ("vehicle_" + j +"_selectedFinalRatio", -1);
				localDataFound = true;
			}
			////-------------------------------------------
			
			//// Restore owned ShiftTimePerformance -------------------------------------------
			for(i = 0; i < shiftTimePerformances.Length; i++){
				if(PlayerPrefsObscured.HasKey ("vehicle_" + j +"_indexPerfShiftTime_"+i.ToString())){
					localDataFound = true;
					if(PlayerPrefsObscured.GetString ("vehicle_" + j +"_indexPerfShiftTime_"+i.ToString()) != string.Empty){
						bool found2 = false;
						for(int j2=0;j2<vehicles[j].customizations.ownedShiftTimePerformances.Length;j2++){
							if(vehicles[j].customizations.ownedShiftTimePerformances[j2].indexPerf == i){
								found2 = true;
							}
						}
						
						if(!found2){
							OwnedShiftTimePerformance ownedShiftTimePerformance = new OwnedShiftTimePerformance();
							ownedShiftTimePerformance.indexPerf = i;
							vehicles[j].customizations.ownedShiftTimePerformances = AddItemToArray<OwnedShiftTimePerformance>(vehicles[j].customizations.ownedShiftTimePerformances, ownedShiftTimePerformance);
						}
					}
				}
			}
			if (PlayerPrefsObscured.HasKey ("vehicle_" + j +"_selectedShiftTimePerf")) {
				vehicles[j].customizations.selectedShiftTimePerf = PlayerPrefsObscured.GetInt ("vehicle_" + j +"_selectedShiftTimePerf");
				localDataFound = true;
			}
			////-------------------------------------------
			
		}

		// Second pass: paid-only vehicles continue from n, after the free ones.
		for (int j = 0; j < vehicles.Length; j++) {
			if (vehicles[j].onlyInPaidVersion) {
				vehiclesFree[n] = j;
				n++;
			}
		}
	}
	
	private void LoadLocalTracksData(){
		
		// Only unlocks: a track whose key is true has locked cleared, and nothing here locks a
		// track.
		for (int i = 0; i < tracks.Length; i++) {
			if (PlayerPrefsObscured.HasKey ("track_" + i)) {
				if(PlayerPrefsObscured.GetString ("track_" + i) == "true"){
					tracks[i].locked = false;
					localDataFound = true;
				}
			}
		}
		
		if (PlayerPrefsObscured.HasKey ("selectedTrack")) {
			selectedTrack = PlayerPrefsObscured.GetInt ("selectedTrack");
			localDataFound = true;
		}
	}

	private void LoadLocalChampionshipsData(){

		int totalMedalsInChampionship = 0;
		
		for (int i = 0; i < championships.Length; i++) {
			
			totalMedalsInChampionship = 0;
			for (int j = 0; j < championships[i].tracks.Length; j++) {
				
				Championship.Track champTrack = championships[i].tracks[j];

				//HACK ------------------
				string champId = championships[i].name.ToString().ToLower();
				champId = champId.Trim().Replace(" ", string.Empty);
				// A score stored under the championship id and the track id is preferred.
				if (PlayerPrefsObscured.HasKey("maxPoints_"+ champId +"_"+tracks[champTrack.index].id)){
					
					champTrack.maxPoints = PlayerPrefsObscured.GetInt("maxPoints_"+ champId +"_"+tracks[champTrack.index].id);
					localDataFound = true;
				}
				//HACK ------------------
				if((int)champTrack.maxPoints == 0 ){
					// When the newer key gave no score, the older index-based key maxPoints_i_j is
					// read. When it did give one, the older key is deleted.
					champTrack.maxPoints = PlayerPrefsObscured.GetInt("maxPoints_"+i+"_"+j);
				}else{
					PlayerPrefsObscured.DeleteKey("maxPoints_"+i+"_"+j);
				}
				
				// Medals are tested from gold down and score 3, 2 or 1 per track. A score below
				// bronze leaves the track's medal as it was and adds nothing.
				if(champTrack.maxPoints >= champTrack.minimumPointsForGold){
					champTrack.medal = Championship.Medal.gold;
					totalMedalsInChampionship += 3;
				}else if(champTrack.maxPoints >= champTrack.minimumPointsForSilver){
					champTrack.medal = Championship.Medal.silver;
					totalMedalsInChampionship += 2;
				}else if(champTrack.maxPoints >= champTrack.minimumPointsForBronze){
					champTrack.medal = Championship.Medal.bronze;
					totalMedalsInChampionship += 1;
				}
			}

			// The cup comes from the medal total: under 4 none, 4 to 7 bronze, 8 to 10 silver,
			// above 10 gold. With four tracks, three golds and a bronze give 10 and a silver cup;
			// four golds give 12 and gold.
			if(totalMedalsInChampionship < 4){
				championships[i].cup = Championship.Medal.none;
			}else if(totalMedalsInChampionship < 8 && totalMedalsInChampionship >= 4){
				championships[i].cup = Championship.Medal.bronze;
			}else if(totalMedalsInChampionship >= 8 && totalMedalsInChampionship <= 10){
				championships[i].cup = Championship.Medal.silver;
			}else if(totalMedalsInChampionship > 10){
				championships[i].cup = Championship.Medal.gold;
			}
			
			
			// Unlocking a championship also unlocks every track it contains.
			if (PlayerPrefsObscured.HasKey ("championship_"+i+"_locked")) {
				if(PlayerPrefsObscured.GetString ("championship_"+i+"_locked") == "false"){
					championships[i].locked = false;
					
					foreach(Championship.Track track in championships[i].tracks){
						tracks[track.index].locked = false;
					}
					localDataFound = true;
				}
			}
		}
		
		if (PlayerPrefsObscured.HasKey ("selectedChampionship")) {
			selectedChampionship = PlayerPrefsObscured.GetInt ("selectedChampionship");
			localDataFound = true;
		}
	}

	// ADMOB ------------------------
	public void RequestBanner() {
		// A banner is requested only when none exists, so repeated calls do not stack banners.
		Debug.Log("RequestBanner");
		
		Debug.Log("GoogleMobileAdsUnity");
		if(GoogleMobileAdsUnity.bannerView == null){
			GoogleMobileAdsUnity.RequestBanner();
		}
	}
	
	public void DestroyBanner() {
		Debug.Log("DestroyBanner");
		
		// Clearing bannerView lets the next RequestBanner create a new one.
		if(GoogleMobileAdsUnity.bannerView != null){
			GoogleMobileAdsUnity.DestroyBanner();
			
			GoogleMobileAdsUnity.bannerView = null;
		}
	}
	
	public void ShowBanner(){
		
		Debug.Log("ShowBanner");
		
		
		// Banners show only in the free build, without the remove_ads purchase and outside a race.
		// In the editor, adSampleTexture is shown in place of a real ad.
		if(showAds && !removeAds && !inGame){
			
			if(UnityEngine.Application.isEditor){
				if(adSampleTexture != null){
					adSampleTexture.SetActive(true);
				}
			}
			
			if(GoogleMobileAdsUnity.bannerView != null){
				GoogleMobileAdsUnity.ShowBanner();
			}
		}
	}
	
	public void HideBanner(){
		
		Debug.Log("HideBanner");
		
		// Hiding checks only showAds, so it still works after removeAds turns true;
		// UpdateNonConsumables relies on this to hide a banner right after purchase.
		if(showAds){
			
			if(UnityEngine.Application.isEditor){
				if(adSampleTexture != null){
					adSampleTexture.SetActive(false);
				}
			}
			
			if(GoogleMobileAdsUnity.bannerView != null){
				GoogleMobileAdsUnity.HideBanner();
			}
		}
	}
	
	public void RequestInterstitial(){
		
		Debug.Log("RequestInterstitial");
		
		if(GoogleMobileAdsUnity.interstitial == null){
			GoogleMobileAdsUnity.RequestInterstitial();
		}
	}

	// AdMob Callbacks ----------------

	// Callbacks from the InterstitialAd class. These are raised when the ad is loaded.
	void OnIOSInterstitialLoaded() {
		
		Debug.Log("OnIOSInterstitialLoaded");
		
	}
	
	public bool ShowInterstitial(){
		
		// Returns false when no interstitial exists. Otherwise it shows the ad if loaded and
		// returns IsLoaded as read after that call.
		bool interstitialReady = false;
		if (GoogleMobileAdsUnity.interstitial != null) {
			if(GoogleMobileAdsUnity.interstitial.IsLoaded()){
				GoogleMobileAdsUnity.interstitial.Show();
			}
			interstitialReady = GoogleMobileAdsUnity.interstitial.IsLoaded();
		}
		
		
		Debug.Log("ShowInterstitial " + interstitialReady);
		return interstitialReady;
		
	}
	//--------------------------------

	// Unibill -----------------
	private void InitializeUniBill(){
		// Without the inventory resource, Unibill is never initialised and no purchase handler is
		// attached.
		if(Resources.Load("unibillInventory.json") == null) {
			Debug.LogError("You must define your purchasable inventory within the inventory editor!");
		} else {
			Unibiller.onBillerReady += onBillerReady;
			Unibiller.onTransactionsRestored += onTransactionsRestored;
			Unibiller.onPurchaseFailed += onFailed;
			Unibiller.onPurchaseCompleteEvent += onPurchaseCompleted;
			Unibiller.onPurchaseDeferred += onDeferred;
			Unibiller.Initialise(null);
		}
	}

	void onBillerReady (UnibillState state) {
		Debug.Log("onBillerReady:" + state);
	}

	void onTransactionsRestored (bool success) {
		
		// menuManager must be assigned, since the IAP panel is refreshed before the result dialog
		// appears.
		Debug.Log("Transactions restored = " + success);
		menuManager.UpdateIAPPanel();
		
		if (success) {
			DialogManager.Instance.ShowDialogPanel("RESTOREPURCHASESUCCEDED","","","");
		} else {
			DialogManager.Instance.ShowDialogPanel("RESTOREPURCHASEFAILED","","","");
		}
	}

	public void UpdateNonConsumables(){
		
		// Sets flags from Unibill purchase counts and saves them as the string true, which
		// LoadNonConsumables reads at startup. remove_ads is checked only in the free build.
		Debug.Log ("UpdateNonConsumables");
		
		if(!paidVersion){
			if(Unibiller.GetPurchaseCount("remove_ads") != 0){
				removeAds = true;
				PlayerPrefs.SetString ("removeAds", "true");
				PlayerPrefs.Save();
				HideBanner();
			}
		}
		
		if(Unibiller.GetPurchaseCount("double_your_cash") != 0){
			doubleCash = true;
			PlayerPrefs.SetString ("doubleCash", "true");
			PlayerPrefs.Save();
		}
		
	}

	void onPurchaseCompleted (PurchaseEvent e) {

		// A consumable adds the amount mapped to its item id in the Coin currency; for example, a
		// pack mapped to 1000 raises cash from 500 to 1500, written to the obscured cash key.
		// Other purchase types re-check the non-consumables.
		if (e.PurchasedItem.PurchaseType == PurchaseType.Consumable) {

			int cashToAdd = (int)Unibiller.UnibillConfiguration.getCurrency("Coin").mappings[e.PurchasedItem.Id]; 

			if(UnityEngine.Application.isEditor || UnityEngine.Application.platform == RuntimePlatform.OSXEditor || UnityEngine.Application.platform == RuntimePlatform.WindowsEditor){
				Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
				Debug.Log ("Receipt: " + e.Receipt);
				Debug.Log(string.Format("{0} has now been purchased {1} times.", e.PurchasedItem.name, Unibiller.GetPurchaseCount(e.PurchasedItem)));
				Debug.Log(cashToAdd);
			}
			cash += cashToAdd;
			PlayerPrefsObscured.SetInt ("cash", cash);

		} else {
			UpdateNonConsumables();
		}
		
		// Every completed purchase marks purchaseMade, saves it locally and copies scalar values
		// to the cloud store. The -1 indices skip serializing vehicles and championships.
		purchaseMade = true;
		PlayerPrefsObscured.SetString ("purchaseMade", "true");
		PlayerPrefsObscured.Save ();
		
		SaveLocalDataToCloud(-1, -1, -1, false);
		
		// menuManager must be set, because the UI refresh and the cash sound go through it.
		menuManager.UpdatePlayerUI();
		menuManager.UpdateIAPPanel();
		
		menuManager.cashSound.Play ();
		DialogManager.Instance.ShowDialogPanel("PURCHASESUCCEDED","","","");
	}

	void onFailed (PurchaseFailedEvent e) {
		Debug.LogError("Purchase failed: " + e.PurchasedItem.Id);
		Debug.LogError("" + e.Reason);
		DialogManager.Instance.ShowDialogPanel("PURCHASEFAILED","","","");
	}

	void onDeferred (PurchasableItem item) {
		Debug.Log ("Purchase deferred blud: " + item.Id);
	}
	//------------------------------------

	void SaveCloudVehicleCustomization(int i){
		// Serializes first, then makes sure the slot's CloudString exists before writing;
		// cloudVehicles itself must already be allocated.
		string serializedCV = Vehicle.Serialize (vehicles [i]);
		CheckIfCloudVehicleIsNull (i);
		cloudVehicles [i].Value = serializedCV;
	}
	void CheckIfCloudVehicleIsNull(int i){
		// Creates the CloudString keyed Vehicle plus the index only once per slot, so later saves
		// reuse it.
		if(cloudVehicles[i] == null){
			cloudVehicles[i] = new CloudString ("Vehicle" + i);
		}
	}

	void SaveCloudChamp(int i){
		string serializedChamp = Championship.Serialize (championships[i]);
		CheckIfCloudChampIsNull (i);
		cloudChampionships [i].Value = serializedChamp;
	}
	void CheckIfCloudChampIsNull(int i){
		if(cloudChampionships[i] == null){
			cloudChampionships[i] = new CloudString ("Championship" + i);
		}
	}
	
	public void SaveLocalDataToCloud(int vehicleIndex = -1, int champIndex = -1, int newChampUnlockedIndex = -1, bool saveToStorage = false){
		
		// Copies fields into CloudVariables in one pass. A vehicle or championship index of -1
		// skips that group, an in-range index saves one entry, and any index at or past the end
		// saves all of them. saveToStorage true calls Cloud.Storage.Save; false only writes
		// CloudOnce's data to disk.
		Debug.Log("SaveLocalDataToCloud " + vehicleIndex +" "+ champIndex +" "+ newChampUnlockedIndex);

		// ------------------------------------------
		CloudVariables.playerName = playerName;
		CloudVariables.countryCode = CountryDetection.Instance.countryCode;
		// ObscuredInt values are cast to plain int for the cloud variables.
		CloudVariables.totalPoints = (int)totalPoints;
		CloudVariables.cash = (int)cash;
		// ------------------------------------------
		if (vehicleIndex >= 0) {

			// Allocated here when null, so SaveCloudVehicleCustomization has slots to fill.
			if(cloudVehicles == null){
				cloudVehicles = new CloudString[vehicles.Length];
			}

			if (vehicleIndex < vehicles.Length) {
				SaveCloudVehicleCustomization (vehicleIndex);
			} else {
				for (i = 0; i < vehicles.Length; i++) {
					SaveCloudVehicleCustomization (i);
				}
			}
		}
		// These two are written whatever vehicleIndex is.
		CloudVariables.indexCInternal = indexCInternal;
		CloudVariables.selectedVehicle = selectedVehicle;
		// ------------------------------------------
		string tracksUnlocked = string.Empty;
		for(i = 0; i < tracks.Length-2; i++){//the last 2 tracks are excluded
			if(!tracks[i].locked){
				// Unlocked tracks become a comma list of indices. For example, tracks 0, 1 and 4
				// unlocked give 0,1,4 once the trailing comma is removed on the next line.
				tracksUnlocked += i +",";
			}
		}
		tracksUnlocked = tracksUnlocked.Remove(tracksUnlocked.Length-1);
		CloudVariables.tracksUnlocked = tracksUnlocked;
		CloudVariables.selectedTrack = selectedTrack;
		// ------------------------------------------
		if (champIndex >= 0) {

			if(cloudChampionships == null){
				cloudChampionships = new CloudString[championships.Length];
			}

			if (champIndex < championships.Length) {
				SaveCloudChamp (champIndex);
			} else {
				for (i = 0; i < championships.Length; i++) {
					SaveCloudChamp (i);
				}
			}
		}
		// A newly unlocked championship becomes the cloud selection and is serialized even when
		// champIndex skipped it.
		if (newChampUnlockedIndex != -1) {
			CloudVariables.selectedChampionship = newChampUnlockedIndex;
			SaveCloudChamp (newChampUnlockedIndex);
		} else {
			CloudVariables.selectedChampionship = selectedChampionship;
		}
		// ------------------------------------------
		CloudVariables.purchaseMade = purchaseMade;
		CloudVariables.facebook500 = facebook500;
		if (saveToStorage) {
			Debug.Log("SaveLocalDataToCloud remote");
			Cloud.Storage.Save ();
		} else {
			Debug.Log("SaveLocalDataToCloud locally");
			CloudOnce.Internal.DataManager.SaveToDisk();
		}
		Debug.Log("SaveLocalDataToCloud completed");
	}

	public void LoadCloudDataToLocal(){

		// Overwrites fields from CloudVariables. Name and country code change only when non-empty;
		// points, cash, selections and purchase flags are always taken.
		Debug.Log ("LoadCloudDataToLocal");

		if(CloudVariables.playerName != string.Empty) {
			playerName = CloudVariables.playerName;
		}
		Debug.Log("CloudVariables.playerName " + CloudVariables.playerName);

		if(CloudVariables.countryCode != string.Empty && CountryDetection.Instance != null){
			CountryDetection.Instance.countryCode = CloudVariables.countryCode;
		}
		Debug.Log("CloudVariables.countryCode " + CloudVariables.countryCode);

		totalPoints = CloudVariables.totalPoints;
		cash = CloudVariables.cash;
		Debug.Log("CloudVariables.cash " + CloudVariables.cash);

		if(vehiclesFree.Length == 0){
			vehiclesFree = new int[vehicles.Length];
		}

		if(cloudVehicles == null){
			cloudVehicles = new CloudString[vehicles.Length];
		}


		int n = 0;

		for (int j = 0; j < vehicles.Length; j++) {

			// New result arrays are filled with empty entries, so every track slot exists before
			// cloud results are copied in.
			if(vehicles[j].tracksBestResult.Length != tracks.Length ) {
				vehicles[j].tracksBestResult = new TrackBestResult[tracks.Length];
				for (int k = 0; k < tracks.Length; k++) {
					if(vehicles[j].tracksBestResult[k] == null){
						vehicles[j].tracksBestResult[k] = new TrackBestResult();
					}
				}
			}

			CheckIfCloudVehicleIsNull(j);
			// An empty value means nothing was saved for this vehicle, so its Inspector data
			// stays. Otherwise its customizations are replaced outright, and best results are
			// copied up to the shorter of the two lengths, so a save made with more or fewer
			// tracks still loads.
			if(cloudVehicles[j].Value != string.Empty){
				Vehicle cloudVehicle = Vehicle.Deserialize(cloudVehicles[j].Value);
				vehicles[j].customizations = cloudVehicle.customizations;

				int minTracksBestResult = Mathf.Min(vehicles[j].tracksBestResult.Length, cloudVehicle.tracksBestResult.Length);

				for (int k = 0; k < minTracksBestResult; k++) {
					vehicles[j].tracksBestResult[k] = cloudVehicle.tracksBestResult[k];
				}
			}
			
			// Same free-first ordering of vehiclesFree as on the local path.
			if (!vehicles[j].onlyInPaidVersion) {
				vehiclesFree[n] = j;
				n++;
			}
		}
		
		for (int j = 0; j < vehicles.Length; j++) {
			if (vehicles[j].onlyInPaidVersion) {
				vehiclesFree[n] = j;
				n++;
			}
		}
		// ------------------------

		indexCInternal = CloudVariables.indexCInternal;
		Debug.Log("CloudVariables.indexCInternal " + CloudVariables.indexCInternal);

		selectedVehicle = CloudVariables.selectedVehicle;
		Debug.Log("CloudVariables.selectedVehicle " + CloudVariables.selectedVehicle);
		// Tracks
		if(CloudVariables.tracksUnlocked != string.Empty) {
			Debug.Log(CloudVariables.tracksUnlocked);
			// Each comma-separated entry is parsed as a track index and unlocked. Tracks absent
			// from the list keep their current locked state.
			string[] unlockedTracks = CloudVariables.tracksUnlocked.Split(',');
			for(int j = 0;j < unlockedTracks.Length; j++) {
				tracks[int.Parse(unlockedTracks[j])].locked = false;
			}
		}
		selectedTrack = CloudVariables.selectedTrack;
		// Chamapionships
		if(cloudChampionships == null){
			cloudChampionships = new CloudString[championships.Length];
		}
		for (int j = 0; j < championships.Length; j++) {
			CheckIfCloudChampIsNull(j);
			// A stored championship replaces the whole array entry, including its tracks, medals
			// and lock state.
			if(cloudChampionships[j].Value != string.Empty){
				championships[j] = Championship.Deserialize(cloudChampionships[j].Value);
			}
		}
		selectedChampionship = CloudVariables.selectedChampionship;
		// InAppPurchase done in this build ?
		purchaseMade = CloudVariables.purchaseMade;
		// Facebook done in this build ?
		facebook500 = CloudVariables.facebook500;

		Debug.Log("LoadLocalCloudData completed");

	}
		
	public void ChangeTiresCustomization(int indexTire, int indexC){
		// Tire Materials------------------------------------------------------
		Debug.Log("selectedTire: "+indexTire);
		
		// Does nothing until ChangeRims has loaded tireMaterial. Tire type 0 uses the tire's
		// normal texture path and type 1 its slick path. The material is shared, so every wheel
		// using it changes.
		if(tireMaterial){

			string selectedTireTexturePath = string.Empty;
			if(vehicles[indexC].customizations.selectedTireTypeIndex == 0){
				selectedTireTexturePath = tires[indexTire].texturePath;
			}else if(vehicles[indexC].customizations.selectedTireTypeIndex == 1){
				selectedTireTexturePath = tires[indexTire].texturePathSlick;
			}
			
			tireTexture = Resources.Load(selectedTireTexturePath, typeof(Texture)) as Texture;
			tireMaterial.SetTexture("_MainTex", tireTexture);
		}
	}
	
	public void ChangeRims(int indexRim, int indexC, bool updateTireCustomization = true){

		Debug.Log("selectedRim: "+indexRim);
		// currentVehicle must exist and carry an Axles component. Both materials are loaded from
		// the rim's resource paths before being applied to all four wheels.
		Axle frontAxle = currentVehicle.GetComponent<Axles>().frontAxle;
		Axle rearAxle = currentVehicle.GetComponent<Axles>().rearAxle;

		rimMaterial = Resources.Load(rims[indexRim].rimMaterialPath, typeof(Material)) as Material;
		tireMaterial = Resources.Load(rims[indexRim].tireMaterialPath, typeof(Material)) as Material;

		ChangeRim(frontAxle.leftWheel, indexRim, true);
		ChangeRim(rearAxle.leftWheel, indexRim, true);
		ChangeRim(frontAxle.rightWheel, indexRim, false);
		ChangeRim(rearAxle.rightWheel, indexRim, false);

		// The owned tire at selectedTire is reapplied, because the newly loaded tire material does
		// not yet carry the chosen tire texture.
		if(updateTireCustomization){
			int indexTire = vehicles[indexC].customizations.ownedTires [vehicles[indexC].customizations.selectedTire].indexTire;
			ChangeTiresCustomization (indexTire, indexC );
		}
	}
	
	private void ChangeRim(Wheel wheel, int indexRim, bool isLeft){
		
		// The wheel renderer needs at least three material slots: slot 0 takes the rim material
		// and slots 1 and 2 take the tire material. The edited array is assigned back as a whole.
		Material[] sharedMaterialsTemp = wheel.model.GetComponent<MeshRenderer>().sharedMaterials;
		
		sharedMaterialsTemp[0] = rimMaterial;
		sharedMaterialsTemp[1] = tireMaterial;
		sharedMaterialsTemp[2] = tireMaterial;
		
		wheel.model.GetComponent<MeshRenderer>().sharedMaterials = sharedMaterialsTemp;
		
		if(wheel.caliperModel != null){
			
			// The caliper is shown only for rims that have one, and only on wheels that have a
			// caliper model.
			if(!rims[indexRim].hasCaliper){
				wheel.caliperModel.SetActive(false);
			}else{
				wheel.caliperModel.SetActive(true);
			}
		}
		
		// Left wheels take the mesh at rightRimMeshPath and right wheels the mesh at
		// leftRimMeshPath.
		if(isLeft){
			wheel.model.GetComponent<MeshFilter>().sharedMesh = Resources.Load(rims[indexRim].rightRimMeshPath, typeof(Mesh)) as Mesh;
		}else{
			wheel.model.GetComponent<MeshFilter>().sharedMesh = Resources.Load(rims[indexRim].leftRimMeshPath, typeof(Mesh)) as Mesh;
		}
		
		// The physics radius follows the rim, scaled by the parent's y scale; for example, a 0.3
		// rim under a parent scaled 1.2 gives 0.36.
		wheel.radius = rims[indexRim].radius * wheel.model.transform.parent.localScale.y;
	}
	
	public void ChangeRimsColor(int indexRimColor){
		
		Debug.Log("selectedRimColor: "+indexRimColor);
		
		// Writes the chosen colour's shading values into rimMaterial; skipped until ChangeRims has
		// set it.
		if(rimMaterial){
			rimMaterial.SetColor("_Color", rimColors[indexRimColor].sdiffuseColor.GetColor());
			rimMaterial.SetColor("_SpecularColor", rimColors[indexRimColor].sspecularColor.GetColor());
			rimMaterial.SetFloat("_ReflectRatio", rimColors[indexRimColor].specularIntensity);
			rimMaterial.SetFloat("_Bluriness", rimColors[indexRimColor].specularSharpness);
			rimMaterial.SetFloat("_FresnelPower", rimColors[indexRimColor].fresnelStrenght);
		}
	}

	public void ChangeBodyColor(int indexBodyColor, int indexC){
		
		Debug.Log("selectedBodyColor: "+indexBodyColor);
		
		// Finds the body and details materials by name, the vehicle id plus _body or _details,
		// then puts the body texture on both and the colour's shading values on the body only.
		Body body = currentVehicle.GetComponentInChildren<Body>();
		
		if(body){
			bodyMat = null;
			detailsMat = null;
			
			bodyTexture = Resources.Load(vehicles[indexC].texturePathBodyColor, typeof(Texture)) as Texture;
			
			for(int i = 0; i < body.GetComponent<Renderer>().sharedMaterials.Length; i++){
				if(body.GetComponent<Renderer>().sharedMaterials[i].name == vehicles[indexC].id + "_body"){
					bodyMat = body.GetComponent<Renderer>().sharedMaterials[i];
				}
				
				if(body.GetComponent<Renderer>().sharedMaterials[i].name == vehicles[indexC].id + "_details"){
					detailsMat = body.GetComponent<Renderer>().sharedMaterials[i];
				}
			}
			
			bodyMat.SetTexture("_MainTex", bodyTexture);
			bodyMat.SetColor("_Color", bodyColors[indexBodyColor].sbodyColor.GetColor());
			bodyMat.SetColor("_SpecularColor", bodyColors[indexBodyColor].sspecularColor.GetColor());
			bodyMat.SetFloat("_ReflectRatio", 1f);
			bodyMat.SetFloat("_Bluriness", bodyColors[indexBodyColor].specularSharpness);
			bodyMat.SetFloat("_FresnelPower", 1.5f);
			
			detailsMat.SetTexture("_MainTex", bodyTexture);
			
		}
	}

	public void ChangeVinyl(int indexVinyl, int indexC){
		
		Debug.Log("selectedVinyl: "+indexVinyl);
		
		// Works like ChangeBodyColor, but uses the vinyl's texture. The body gets a fixed grey
		// tint and white specular, so the artwork shows instead of a paint colour.
		Body body = currentVehicle.GetComponentInChildren<Body>();
		
		if(body){
			bodyMat = null;
			detailsMat = null;
			
			bodyTexture = Resources.Load(vehicles[indexC].vinyls[indexVinyl].texturePath, typeof(Texture)) as Texture;
			
			for(int i = 0; i < body.GetComponent<Renderer>().sharedMaterials.Length; i++){
				if(body.GetComponent<Renderer>().sharedMaterials[i].name == vehicles[indexC].id+ "_body"){
					bodyMat = body.GetComponent<Renderer>().sharedMaterials[i];
				}
				
				if(body.GetComponent<Renderer>().sharedMaterials[i].name == vehicles[indexC].id+ "_details"){
					detailsMat = body.GetComponent<Renderer>().sharedMaterials[i];
				}
			}
			
			bodyMat.SetTexture("_MainTex", bodyTexture);
			
			bodyMat.SetColor("_Color", new Color(0.7843137f, 0.7843137f, 0.7843137f));
			bodyMat.SetColor("_SpecularColor", new Color(1f, 1f, 1f));
			bodyMat.SetFloat("_ReflectRatio", 1f);
			bodyMat.SetFloat("_Bluriness", 0f);
			bodyMat.SetFloat("_FresnelPower", 1.5f);
			
			detailsMat.SetTexture("_MainTex", bodyTexture);
			
		}
	}
	
	public void ChangeEnginePerformance(int indexPerf, int indexC){
		
		Debug.Log("selectedEnginePerf: "+indexPerf);
		
		Drivetrain drivetrain = currentVehicle.GetComponent<Drivetrain>();
		if(drivetrain){
			
			// Index -1 removes the part by zeroing its multiplier. Otherwise the catalogue
			// percentage divided by 100 is stored, and ApplyEngineTuning recomputes power from all
			// four engine-side multipliers.
			if(indexPerf == -1){
				vehicles[indexC].customizations.engineMultiplier = 0;
			}else{
				vehicles[indexC].customizations.engineMultiplier = enginePerformances[indexPerf].percentage / 100;
			}
			
			ApplyEngineTuning(drivetrain, indexC );
		}
	}
	
	public void ChangeTurboPerformance(int indexPerf, int indexC){
		
		Debug.Log("selectedTurboPerf: "+indexPerf);
		
		Drivetrain drivetrain = currentVehicle.GetComponent<Drivetrain>();
		if(drivetrain){
			
			// The disabled flag overrides any selection. With a turbo fitted, the allowed pressure
			// is the car's own maximum plus the part's increase.
			if(indexPerf == -1 || vehicles[indexC].customizations.isTurboDisabled){
				drivetrain.turboCharged = false;
				vehicles[indexC].customizations.turboPressureIncrease = 0;
				drivetrain.externalTurboPressure = 0; 
				drivetrain.actualMaxTurboPressure = 0; 
			}else{
				drivetrain.turboCharged = true;
				vehicles[indexC].customizations.turboPressureIncrease = turboPerformances[indexPerf].percentage / 100;
				drivetrain.externalTurboPressure = vehicles[indexC].customizations.turboPressureIncrease; 
				drivetrain.actualMaxTurboPressure = drivetrain.maxTurboPressure + drivetrain.externalTurboPressure; 
			}
			
			ApplyEngineTuning(drivetrain, indexC );
		}
	}
	
	public void ChangeFirmwarePerformance(int indexPerf, int indexC){
		
		Debug.Log("selectedFirmwarePerf: "+indexPerf);
		
		Drivetrain drivetrain = currentVehicle.GetComponent<Drivetrain>();
		if(drivetrain){
			
			// Same pattern as the engine; firmware, air intake and exhaust all feed the one
			// externalMultiplier.
			if(indexPerf == -1){
				vehicles[indexC].customizations.firmwareMultiplier = 0;
			}else{
				vehicles[indexC].customizations.firmwareMultiplier = firmwarePerformances[indexPerf].percentage / 100;
			}
			
			ApplyEngineTuning(drivetrain, indexC );
		}
	}
	
	public void ChangeAirIntakePerformance(int indexPerf, int indexC){
		
		Debug.Log("selectedAirIntakePerf: "+indexPerf);
		
		Drivetrain drivetrain = currentVehicle.GetComponent<Drivetrain>();
		if(drivetrain){
			
			if(indexPerf == -1){
				vehicles[indexC].customizations.airIntakeMultiplier = 0;
			}else{
				vehicles[indexC].customizations.airIntakeMultiplier = airIntakePerformances[indexPerf].percentage / 100;
			}
			
			ApplyEngineTuning(drivetrain, indexC );
		}
	}
	
	public void ChangeExhaustPerformance(int indexPerf, int indexC){
		
		Debug.Log("selectedExhaustPerf: "+indexPerf);
		
		Drivetrain drivetrain = currentVehicle.GetComponent<Drivetrain>();
		if(drivetrain){
			
			if(indexPerf == -1){
				vehicles[indexC].customizations.exhaustMultiplier = 0;
			}else{
				vehicles[indexC].customizations.exhaustMultiplier = exhaustPerformances[indexPerf].percentage / 100;
			}
			
			ApplyEngineTuning(drivetrain, indexC );
		}
	}
	
	public void ChangeWeightRedPerformance(int indexPerf, int indexC){
		
		Debug.Log("selectedWeightRedPerf: "+indexPerf);
		
		Rigidbody rigidbody = currentVehicle.GetComponent<Rigidbody>();
		if(rigidbody){
			
			// Weight reduction acts on the Rigidbody mass rather than on the drivetrain.
			if(indexPerf == -1){
				vehicles[indexC].customizations.weightRedMultiplier = 0;
			}else{
				vehicles[indexC].customizations.weightRedMultiplier = weightRedPerformances[indexPerf].percentage / 100;
			}
			
			ApplyWeightRedTuning(rigidbody, indexC );
		}
	}
	
	public void ChangeSuspHeightPerformance(int indexPerf, int indexC){
		
		Debug.Log("selecteSuspHeightPerf: "+indexPerf);
		
		CarDynamics carDynamics = currentVehicle.GetComponent<CarDynamics>();
		if(carDynamics){
			
			if(indexPerf == -1){
				vehicles[indexC].customizations.suspHeightMultiplier = 0;
			}else{
				vehicles[indexC].customizations.suspHeightMultiplier = suspHeightPerformances[indexPerf].percentage / 100;
			}
			
			// No camber or steering factors are passed, so only suspension travel is recomputed.
			ApplyWheelTuning(carDynamics, indexC);
		}
	}
	
	public void ChangeShiftTimePerformance(int indexPerf, int indexC){
		
		Debug.Log("selectedShiftTimePerf: "+indexPerf);
		
		Drivetrain drivetrain = currentVehicle.GetComponent<Drivetrain>();
		if(drivetrain){
			
			// A higher multiplier gives a shorter shift time; -1 restores the original.
			if(indexPerf == -1){
				vehicles[indexC].customizations.shiftTimeMultiplier = 0;
			}else{
				vehicles[indexC].customizations.shiftTimeMultiplier = shiftTimePerformances[indexPerf].percentage / 100;
			}
			
			ApplyShiftTimeTuning(drivetrain, indexC);
		}
	}
	
	//Utils methods to change vehicle parameters
	private void ApplyShiftTimeTuning(Drivetrain drivetrain, int indexC){
		// For example, an original of 0.5 s with 0.2 gives 0.4 s. The result is always taken from
		// the original, so repeated calls do not compound.
		drivetrain.shiftTime = vehicles[indexC].originalShiftTime - (vehicles[indexC].originalShiftTime * vehicles[indexC].customizations.shiftTimeMultiplier);
	}

	private void ApplyEngineTuning(Drivetrain drivetrain, int indexC){

		// Parts add rather than multiply: engine 0.1 and exhaust 0.05 give 1.15, which the
		// drivetrain's own powerMultiplier then scales.
		drivetrain.externalMultiplier = 1 + (vehicles[indexC].customizations.engineMultiplier + vehicles[indexC].customizations.firmwareMultiplier + vehicles[indexC].customizations.airIntakeMultiplier + vehicles[indexC].customizations.exhaustMultiplier);
		drivetrain.actualMultiplier = drivetrain.powerMultiplier * drivetrain.externalMultiplier;
		
		UpdateEngine(drivetrain, indexC);
		
	}
	
	public void UpdateEngine(Drivetrain drivetrain, int indexC){

		// Only the display figures upgradedMaxTorque and upgradedMaxPower are set. A turbo counts
		// at half its pressure, so 0.4 gives 1.2; 300 torque at 1.15 and 1.2 rounds to 414.
		float maxTurboPressureIncrease = 1;
		if(drivetrain.turboCharged){
			maxTurboPressureIncrease = 1 + (drivetrain.actualMaxTurboPressure*.5f);
		}
		
		int maxTorqueUpg = Mathf.RoundToInt(drivetrain.maxTorque * drivetrain.externalMultiplier * maxTurboPressureIncrease);
		int maxPowerUpg = Mathf.RoundToInt(drivetrain.maxPower * drivetrain.externalMultiplier * maxTurboPressureIncrease);
		
		vehicles[indexC].upgradedMaxTorque = maxTorqueUpg;
		vehicles[indexC].upgradedMaxPower = maxPowerUpg;
	}
	
	public void ApplyWeightRedTuning(Rigidbody rigidbody, int indexC){
		// An unset original weight of 0 leaves the mass alone rather than zeroing it. Otherwise
		// 1200 with 0.1 becomes 1080.
		if(vehicles[indexC].originalWeight != 0){
			rigidbody.mass = vehicles[indexC].originalWeight - (vehicles[indexC].originalWeight * vehicles[indexC].customizations.weightRedMultiplier);
		}
	}
	
	public void ApplyWheelTuning(CarDynamics carDynamics, int indexC, float frontCamberFactor=-1, float rearCamberFactor=-1, float steeringAngleFactor=-1){
		
		// Travel is always recomputed from the original height before any camber factor adjusts an
		// axle; a factor of -1 leaves that setting as it is.
		float suspensionTravel = vehicles[indexC].originalSuspHeight - (vehicles[indexC].originalSuspHeight * vehicles[indexC].customizations.suspHeightMultiplier);
		
		carDynamics.axles.frontAxle.suspensionTravel = suspensionTravel;
		carDynamics.axles.rearAxle.suspensionTravel = suspensionTravel;
		
		if(steeringAngleFactor != -1){
			// Steering moves by up to a quarter of the original either way: 40 degrees becomes 30
			// at factor 0, stays 40 at 0.5 and becomes 50 at 1.
			carDynamics.axles.frontAxle.maxSteeringAngle = Mathf.Round (vehicles[indexC].originalSteeringAngle + (vehicles[indexC].originalSteeringAngle * (steeringAngleFactor-0.5f) * .5f) );
		}
		
		if(frontCamberFactor != -1){
			// Camber works out to twice the original times the factor, rounded to one decimal:
			// factor 0 gives 0, 0.5 keeps the original and 1 doubles it. Travel changes by 2.5
			// percent, longer below 0.5 and shorter above.
			carDynamics.axles.frontAxle.camber = RoundTo(vehicles[indexC].originalFrontCamber - (vehicles[indexC].originalFrontCamber * (1-frontCamberFactor*2)), 1);
			carDynamics.axles.frontAxle.suspensionTravel = suspensionTravel + (suspensionTravel * (1-frontCamberFactor*2) * .025f);
		}
		
		if(rearCamberFactor != -1){
			carDynamics.axles.rearAxle.camber = RoundTo(vehicles[indexC].originalRearCamber - (vehicles[indexC].originalRearCamber * (1-rearCamberFactor*2)), 1);
			carDynamics.axles.rearAxle.suspensionTravel = suspensionTravel + (suspensionTravel * (1-rearCamberFactor*2) * .025f);
		}
		
		carDynamics.SetWheelsParams();
	}
	
	public void ApplyTireTuning(CarDynamics carDynamics, int indexC, bool updateTireCustomization = true){
		
		Debug.Log("selectedTireType: "+vehicles[indexC].customizations.selectedTireTypeIndex);
		
		// Grip ---
		if(carDynamics.tireSuffix == "New"){
			// With the New tire suffix, the tire type's grip values become the factors directly;
			// otherwise they scale the vehicle's original grip.
			carDynamics.axles.frontAxle.forwardGripFactor = 1f * tireTypes[vehicles[indexC].customizations.selectedTireTypeIndex].frontForwardGrip;
			carDynamics.axles.frontAxle.sidewaysGripFactor = 1f * tireTypes[vehicles[indexC].customizations.selectedTireTypeIndex].frontSidewaysGrip;
			
			carDynamics.axles.rearAxle.forwardGripFactor = 1f * tireTypes[vehicles[indexC].customizations.selectedTireTypeIndex].rearForwardGrip;
			carDynamics.axles.rearAxle.sidewaysGripFactor = 1f * tireTypes[vehicles[indexC].customizations.selectedTireTypeIndex].rearSidewaysGrip;
			
		}else{

			carDynamics.axles.frontAxle.forwardGripFactor = vehicles[indexC].originalFrontForwardGrip * tireTypes[vehicles[indexC].customizations.selectedTireTypeIndex].frontForwardGrip;	
			carDynamics.axles.frontAxle.sidewaysGripFactor = vehicles[indexC].originalFrontSidewaysGrip * tireTypes[vehicles[indexC].customizations.selectedTireTypeIndex].frontSidewaysGrip;
			
			carDynamics.axles.rearAxle.forwardGripFactor = vehicles[indexC].originalRearForwardGrip * tireTypes[vehicles[indexC].customizations.selectedTireTypeIndex].rearForwardGrip;
			carDynamics.axles.rearAxle.sidewaysGripFactor = vehicles[indexC].originalRearSidewaysGrip * tireTypes[vehicles[indexC].customizations.selectedTireTypeIndex].rearSidewaysGrip;
		}
		// ----------

		if(vehicles[indexC].customizations.selectedTireTypeIndex == 0){  
			// Type 0 sets steer assistance to 0.75, uses the normal skid texture and restores the
			// original wheel scale.
			if(carDynamics.carController != null){
				carDynamics.carController.steerAssistanceStrength = 0.75f;
			}
			
			if(carDynamics.physicMaterials.Length > 0){
				carDynamics.physicMaterials[0].skidmarks.gameObject.GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", carDynamics.physicMaterials[0].skidmarks.normalTexture);
			}

			carDynamics.axles.frontAxle.leftWheel.model.transform.localScale = vehicles[indexC].originalFrontWheelsScale;
			carDynamics.axles.frontAxle.rightWheel.model.transform.localScale = vehicles[indexC].originalFrontWheelsScale;
			carDynamics.axles.rearAxle.leftWheel.model.transform.localScale = vehicles[indexC].originalRearWheelsScale;
			carDynamics.axles.rearAxle.rightWheel.model.transform.localScale = vehicles[indexC].originalRearWheelsScale;

		}else if(vehicles[indexC].customizations.selectedTireTypeIndex == 1){ 
			// Type 1 sets full steer assistance, uses the slick skid texture and widens the wheels
			// on x by 5 percent at the front and 10 percent at the rear.
			if(carDynamics.carController != null){
				carDynamics.carController.steerAssistanceStrength = 1;
			}
			
			if(carDynamics.physicMaterials.Length > 0){
				carDynamics.physicMaterials[0].skidmarks.gameObject.GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", carDynamics.physicMaterials[0].skidmarks.slickTexture);
			}
			
			carDynamics.axles.frontAxle.leftWheel.model.transform.localScale = new Vector3 (vehicles[indexC].originalFrontWheelsScale.x*1.05f, vehicles[indexC].originalFrontWheelsScale.y, vehicles[indexC].originalFrontWheelsScale.z);
			carDynamics.axles.frontAxle.rightWheel.model.transform.localScale = new Vector3 (vehicles[indexC].originalFrontWheelsScale.x*1.05f, vehicles[indexC].originalFrontWheelsScale.y, vehicles[indexC].originalFrontWheelsScale.z);
			carDynamics.axles.rearAxle.leftWheel.model.transform.localScale = new Vector3 (vehicles[indexC].originalRearWheelsScale.x*1.1f, vehicles[indexC].originalRearWheelsScale.y, vehicles[indexC].originalRearWheelsScale.z);
			carDynamics.axles.rearAxle.rightWheel.model.transform.localScale = new Vector3 (vehicles[indexC].originalRearWheelsScale.x*1.1f, vehicles[indexC].originalRearWheelsScale.y, vehicles[indexC].originalRearWheelsScale.z);
		}
		
		if(updateTireCustomization){
			// The tire texture is reapplied, since the normal and slick types use different
			// texture paths.
			int indexTire = vehicles[indexC].customizations.ownedTires [vehicles[indexC].customizations.selectedTire].indexTire;
			ChangeTiresCustomization (indexTire, indexC );
		}
		
		// Pushes the changed axle values to the wheels.
		carDynamics.SetWheelsParams();
		
	}
	
	public void ApplyWeightDistrTuning(CarDynamics carDynamics, int indexC, float weightDistrFactor=-1){
		
		if(weightDistrFactor != -1){
			// Moves the centre of mass along z from the original: factor 0.7 gives the original
			// minus 0.2, and 0.5 keeps it.
			carDynamics.zlocalPosition = vehicles[indexC].originalWeightDistr - (weightDistrFactor-0.5f);
			Vector3 centerOfMassPosition = new Vector3(carDynamics.xlocalPosition, carDynamics.ylocalPosition, carDynamics.zlocalPosition);
			carDynamics.SetCenterOfMass(centerOfMassPosition);
		}
	}
	
	public void ApplyGearRatiosTuning(Drivetrain drivetrain, int indexC, int gearNumber, float gearRatio){
		
		// -1 and 0 both mean no stored ratio. Gear number 0 addresses the final drive; any other
		// number n writes gearRatios[n + 1].
		if(gearRatio != -1 && gearRatio != 0){
			if(gearNumber == 0){
				drivetrain.finalDriveRatio = gearRatio;
			}else{
				drivetrain.gearRatios[gearNumber+1] = gearRatio;
			}
		}
	}
	
	public float RoundTo(float value, int precision) {
		// Scales by ten to the power of precision, rounds and scales back. For example, 1.234 with
		// precision 1 becomes 12.34, rounds to 12 and returns 1.2; precision 0 or less uses scale
		// 1.
		int scale = 1;
		for(int i = 1; i <= precision; i++){
			scale *= 10;
		}
		return Mathf.Round (value * scale) / scale;
	}
	
	public T[ ] AddItemToArray<T>(T[] original, T itemToAdd) {
		// Returns a new array one element longer, with the item last. The original is left as it
		// is, so callers must store the result; an empty array gives a one-element array.
		T[ ] result = new T[original.Length + 1];
		for(int i=0; i<original.Length; i++) {
			result[i] = original[i];
		}
		result[result.Length - 1] = itemToAdd;
		return result;
	}

}
