using System.Collections;
using CloudOnce;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Point where each car prefab is spawned; LateUpdate turns its yaw along with the car's, and
    /// Awake replaces a missing reference with an empty GameObject at the world origin.
    /// </summary>
    public GameObject spawnPosition;
    /// <summary>
    /// Parent of the spawned car. UpdateUI copies its activeSelf into
    /// PersistentData.isGarageVisible every frame, and the back handlers reactivate it when a
    /// full-screen panel closes.
    /// </summary>
    public GameObject garage;
    public Button buttonOptions;
    /// <summary>
    /// Mode in effect when track or career selection was opened. OnGoBackTrackSelectionPanel and
    /// OnGoBackCareerSelection use it to return to either the intro or car selection.
    /// </summary>
    private SelectMode previousMode;
    /// <summary>
    /// Multicast delegate built in Awake, so one click on buttonOptions runs LoadOptions and then
    /// ShowOptionsPanel in that order.
    /// </summary>
    private UnityAction buttonOptionsAction;
    public RawImage playerImage;
    public TMP_Text itemName;
    public Transform rotatingPlatform;
    public AudioSource menuMusicIntro;
    public AudioSource menuMusicLoop;
    public AudioSource cashSound;
    public GameObject buttonTuning;
    public GameObject buttonCustomization;
    public GameObject menuButtonsPanel;
    public GameObject shoppingListPanel;
    /// <summary>
    /// Pending-purchase slots. Each slot carries an ItemData with mode, index and price, and a slot
    /// counts as pending only while its GameObject is active. EnableTurboPerformance always uses
    /// slot 5, so the array needs at least six entries.
    /// </summary>
    public GameObject[] itemShoppingLists;
    public GameObject buyButton;
    public Button customTuningMenuBackManager;
    public GameObject InitialMenu;
    public GameObject selectMenu;
    public GameObject customizationsMenu;
    public GameObject tuningMenu;
    public GameObject performanceMenu;
    public GameObject handlingMenu;
    public GameObject transmissionMenu;
    public GameObject customTuningPanel;
    public CarSpecsManager carSpecsManager;
    public GameObject PlayerProfilePanel;
    public GameObject buyFullVersionPanel;
    public TMP_Text cash;
    public TMP_Text playerName;
    public TMP_InputField playerNamePlayerProfile;
    public TMP_Text totalPointsPlayerProfile;
    public TMP_Text cashPlayerProfile;
    public TMP_Text vehiclesUnlockedPlayerProfile;
    public TMP_Text tracksUnlockedPlayerProfile;
    public TMP_Text champsUnlockedPlayerProfile;
    public TMP_Text totalProgressionPlayerProfile;
    public Slider vehiclesSliderPlayerProfile;
    public Slider tracksSliderPlayerProfile;
    public Slider champsSliderPlayerProfile;
    public GameObject buttonsArrow;
    public GameObject carLocker;
    public GameObject onlyInPaidVersionCar;
    public TMP_Text carPrice;
    /// <summary>
    /// Components of the car that is spawned now. LoadCar sets them again on every respawn, and
    /// FixedUpdate, UpdateCar and BuyItems read them.
    /// </summary>
    [HideInInspector] public CarDynamics carDynamics;
    [HideInInspector] public Drivetrain drivetrain;
    /// <summary>
    /// BuyItems sets this false on entry and true only after a completed purchase.
    /// ManagePendingPurchase reads it right after calling BuyItems to decide whether to leave the
    /// tuning panel.
    /// </summary>
    [HideInInspector] public bool isBuyItemsSuccessful;
    private Rigidbody rigidbody;
    /// <summary>
    /// Degrees per second that the idle turntable turns the car once it has reached its camera
    /// angle.
    /// </summary>
    private float rotateFactor = 2f;
    public bool isBodyColorSelected;
    public bool isVilynSelected;
    /// <summary>
    /// When true, EnableCarSelection saves the car's turbo-disabled setting and syncs to the cloud.
    /// A successful BuyItems and EnableCarSelection itself clear it.
    /// </summary>
    public bool isSelectionChanged;
    private bool rotateButtonPressed;
    /// <summary>
    /// Set only by the confirmed manual cloud save, so saves started by purchases or other calls
    /// end without a result dialog.
    /// </summary>
    private bool showDialogPanelOnCloudSaveComplete;
    /// <summary>
    /// Cleared before a manual cloud load and set by OnNewCloudValues. OnCloudLoadComplete uses it
    /// to choose between the new-data and no-new-data messages.
    /// </summary>
    private bool newCloudValues;
    /// <summary>
    /// Yaw the car had when it first came within 0.5 degrees of its camera location's angle; the
    /// idle rotation offset in LateUpdate is added to it.
    /// </summary>
    private float originalEulerAngleY;
    public GameObject adSampleTexture;
    public Image flagMain;
    public Image flagProfile;
    public GameObject googleSignIn;
    public GameObject googleSignOut;
    public GameObject IAPPanel;
    public Button cloudButtonLoad;
    public Button cloudButtonSave;
    public GameObject careerPanel;
    public GameObject trackSelectionPanel;
    public GameObject referenceEntryCarProfile;
    public GameObject referenceEntryTrackProfile;
    public GameObject referenceEntryChampProfile;
    /// <summary>
    /// Profile-grid clones, one per track, championship or car. Each array is created on first use
    /// with the length of its data array and reused on later refreshes, so entries are cloned only
    /// once.
    /// </summary>
    private GameObject[] trackClonesProfile;
    private GameObject[] champClonesProfile;
    private GameObject[] carClonesProfile;
    public GameObject IAPRemoveAds;
    public GameObject IAPDoubleCash;
    public GameObject IAPFacebook;
    /// <summary>
    /// Index into PersistentData.vehicles of the car shown now.
    /// </summary>
    public int indexC;
    /// <summary>
    /// Position in the browsing order, kept so that PersistentData.vehiclesFree[indexCInternal]
    /// gives indexC.
    /// </summary>
    public int indexCInternal;
    /// <summary>
    /// Index of the car LoadCar last spawned. The value -1 makes the next LoadCar respawn even if
    /// indexC has not changed.
    /// </summary>
    public int previousIndexC;
    /// <summary>
    /// Copied from PersistentData.selectedTrack and selectedChampionship by UpdateIndexes.
    /// </summary>
    public int indexT;
    public int indexCR;
    public int previousIndexCR;
    public int indexVinyl;
    public int indexBodyColor;
    public int indexRim;
    public int indexRimColor;
    public int indexTire;
    public int indexPerfEngine;
    public int indexPerfTurbo;
    public int indexPerfFirmware;
    public int indexPerfAirIntake;
    public int indexPerfExhaust;
    public int indexPerfWeightRed;
    public int indexPerfSuspHeight;
    public int indexPerfShiftTime;
    /// <summary>
    /// BuyItems sets this to the new selected slot in the owned array of the category just bought.
    /// </summary>
    public int originalIndex;
    /// <summary>
    /// While true, BuyItems refuses to buy and shows the LOCKEDITEM dialog.
    /// </summary>
    public bool lockedItem;
    /// <summary>
    /// ChangeCar sets this to whether the shown car can be used (owned, or test mode). It also
    /// gates the last-selection updates in SelectCar.
    /// </summary>
    public bool isItemOwned;
    private PitchCamera pitchCamera;
    private bool isOnlyInPaidVersion;
    /// <summary>
    /// Counts up in FixedUpdate until it passes 1 second; crossing that point unmutes the music
    /// loop once.
    /// </summary>
    private float timer;
    /// <summary>
    /// Front-wheel steering value kept between 0 and 1, which ramps the wheels in or out over one
    /// second.
    /// </summary>
    private float steeringTimer;
    /// <summary>
    /// Shared loop counters. UpdatePlayerProfilePanel, RevertCar and MakeAllChampGold all overwrite
    /// them, so none of those methods can keep a value in them across calls.
    /// </summary>
    private int i;
    private int j;
    float rotationOffset;

    void Awake()
    {
        // Without PersistentData, for example when this scene is started directly, the persistent
        // managers prefab is loaded from Resources. Every later line reads PersistentData.Instance
        // or OptionsManager.Instance and needs them.
        if (PersistentData.Instance == null)
        {
            Instantiate(Resources.Load("Managers/PersistentObjects"));
        }

        // Gives PersistentData the main camera's post-process component and a reference to this
        // manager, so other systems can reach both.
        PersistentData.Instance.sleekRenderPostProcess = Camera.main.gameObject.GetComponent<SleekRender.SleekRenderPostProcess>();
        PersistentData.Instance.menuManager = this;
        buttonOptionsAction += OptionsManager.Instance.LoadOptions;
        buttonOptionsAction += OptionsManager.Instance.ShowOptionsPanel;
        buttonOptions.onClick.AddListener(buttonOptionsAction);
        if (adSampleTexture)
        {
            adSampleTexture.SetActive(false);
        }

        // Fallback spawn point: a new empty GameObject sits at the world origin with identity
        // rotation.
        if (spawnPosition == null)
        {
            spawnPosition = new GameObject();
        }

        PersistentData.Instance.inGame = false;
        // A hint object left by an earlier scene is destroyed and its reference cleared before
        // unused assets are unloaded, so the unload can free what it held.
        if (PersistentData.Instance.hint != null)
        {
            Destroy(PersistentData.Instance.hint);
            PersistentData.Instance.hint = null;
            Resources.UnloadUnusedAssets();
        }

        // Both music sources ignore the listener volume, so SetAudioVolume alone sets how loud
        // they are. The loop starts muted and is unmuted by FixedUpdate about one second in.
        menuMusicLoop.ignoreListenerVolume = true;
        menuMusicIntro.ignoreListenerVolume = true;
        menuMusicIntro.playOnAwake = false;
        menuMusicLoop.playOnAwake = false;
        menuMusicLoop.mute = true;
        menuMusicLoop.loop = true;

        // Keeps the inspector's default picture as the guest image, which OnInitializeComplete
        // restores after sign-out.
        if (playerImage != null)
        {
            PersistentData.Instance.guestImange = playerImage.texture;
        }

        #region Cloud
        // Handlers are attached before SignIn or Initialize can finish, so no completion event is
        // missed; OnDestroy removes each one again.
        Cloud.OnCloudLoadComplete += OnCloudLoadComplete;
        Cloud.OnCloudSaveComplete += OnCloudSaveComplete;
        Cloud.OnNewCloudValues += OnNewCloudValues;
        Cloud.OnPlayerImageDownloaded += OnPlayerImageDownloaded;
        Cloud.OnInitializeComplete += OnInitializeComplete;
        // Sign-in is retried only if OnInitializeComplete stored "true" in the previous session;
        // otherwise the signed-out UI is set up directly without contacting the cloud.
        if (PlayerPrefs.GetString("IsSignedIn", "false") == "true")
        {
            SignIn();
        }
        else
        {
            OnInitializeComplete();
        }
        #endregion

        if (PersistentData.Instance.shouldPromptLater)
        {
            UniRate.Instance.PromptIfNetworkAvailable();
        }

        isItemOwned = false;
        lockedItem = false;
        // Restores normal game speed and unpauses audio, so the menu runs and plays sound even if
        // these were changed before the scene loaded.
        Time.timeScale = 1f;
        AudioListener.pause = false;

        //Camera
        pitchCamera = Camera.main.GetComponent<PitchCamera>();

        //Race mode
        string raceMode = PlayerPrefs.GetString("raceMode", "driftRace");
        // The stored string is an enum name written by the OnActivate handlers through ToString,
        // and "driftRace" is the default when nothing is stored. An unknown string leaves
        // PersistentData.raceMode unchanged.
        if (raceMode == "driftRace")
        {
            PersistentData.Instance.raceMode = RaceMode.driftRace;
        }
        else if (raceMode == "timeAttackRace")
        {
            PersistentData.Instance.raceMode = RaceMode.timeAttackRace;
        }
        else if (raceMode == "freeRide")
        {
            PersistentData.Instance.raceMode = RaceMode.freeRide;
        }
        else if (raceMode == "training")
        {
            PersistentData.Instance.raceMode = RaceMode.training;
        }

        Init();

        // The banner is requested and shown only when ads are on and the remove-ads purchase is
        // absent. In the editor, the sample texture stands in for it.
        if (PersistentData.Instance.showAds && !PersistentData.Instance.removeAds)
        {
            if (Application.isEditor && PersistentData.Instance.adSampleTexture)
            {
                PersistentData.Instance.adSampleTexture.SetActive(true);
            }

            PersistentData.Instance.RequestBanner();
            PersistentData.Instance.ShowBanner();
        }
        else if (PersistentData.Instance.adSampleTexture)
        {
            PersistentData.Instance.adSampleTexture.SetActive(false);
        }
    }

    void Init()
    {
        Debug.Log("Init");

        // Puts the menu back into its intro state: the initial menu is visible, other menus and
        // the car arrows are hidden, and no purchase is pending.
        PersistentData.Instance.selectMode = SelectMode.intro;
        careerPanel.SetActive(false);
        InitialMenu.SetActive(true);
        selectMenu.SetActive(false);
        customizationsMenu.SetActive(false);
        tuningMenu.SetActive(false);
        buttonsArrow.SetActive(false);

        ResetShoppingLists();

        // A country code equal to "IL" is cleared, so it counts as unset and the detection below
        // runs again.
        if (CountryDetection.Instance.countryCode == "IL")
        {
            CountryDetection.Instance.countryCode = string.Empty;
        }

        // Location lookup runs as a coroutine on this MonoBehaviour, so it stops if the menu is
        // destroyed. It starts when detection has not finished or finished without a code.
        if (!CountryDetection.Instance.done || CountryDetection.Instance.countryCode == string.Empty)
        {
            StartCoroutine(CountryDetection.Instance.Locate());
        }


    }

    void Start()
    {
        SetAudioVolume();
        // Intro and loop are scheduled on the DSP clock for a gapless hand-over. For example, a
        // 441000-sample intro at 44100 Hz lasts 10 s, so the intro starts 0.5 s from now and the
        // loop at now + 10.5 s. Nothing is scheduled if either source is already playing.
        if (!menuMusicIntro.isPlaying && !menuMusicLoop.isPlaying)
        {
            // The cast to double keeps the fractional seconds that integer division would drop.
            double introLength = (double)menuMusicIntro.clip.samples / menuMusicIntro.clip.frequency;
            double introStartTime = AudioSettings.dspTime + 0.5;
            menuMusicIntro.PlayScheduled(introStartTime);
            menuMusicLoop.PlayScheduled(introStartTime + introLength);
        }

        UpdatePlayerUI();
        UpdateIndexes();
        UpdatePlayerProfilePanel();

        // Moves the camera to location 0, the whole-car view, unless it is already there and
        // active, using the shown car's position shifts.
        if (pitchCamera.activeLocation != 0 || !pitchCamera.cameraLocations[0].isActive)
        {
            pitchCamera.SetTarget(0, false, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, PersistentData.Instance.vehicles[indexC].positionShiftY);
        }

        // On return from a career race, the career selection opens straight away and the options
        // button is hidden.
        if (PersistentData.Instance.careerMode)
        {
            EnableCareerSelection();
            trackSelectionPanel.SetActive(true);
            buttonOptions.gameObject.SetActive(false);
        }

        // Options are loaded before LoadCar spawns the car, and OptionsManager.UpdateCar runs
        // after it, so the options are applied to the new car.
        OptionsManager.Instance.LoadOptions();

        LoadCar();

        OptionsManager.Instance.UpdateCar();
    }

    public void UpdatePlayerUI()
    {
        Debug.Log("UpdatePlayerUI");

        playerName.text = PersistentData.Instance.playerName;
        playerNamePlayerProfile.text = PersistentData.Instance.playerName;
        cash.text = PersistentData.Instance.cash.ToString();
        cashPlayerProfile.text = PersistentData.Instance.cash.ToString();
        totalPointsPlayerProfile.text = PersistentData.Instance.totalPoints.ToString();

        // The flag is loaded only once a country code is known; otherwise the current sprite stays
        // until UpdateUI or SaveFlag replaces it.
        if (CountryDetection.Instance.done && CountryDetection.Instance.countryCode != string.Empty)
        {
            flagMain.sprite = Resources.Load<Sprite>("GUI/Flags/" + CountryDetection.Instance.countryCode);
        }
    }

    void UpdateIndexes()
    {
        Debug.Log("UpdateIndexes");

        indexCInternal = PersistentData.Instance.indexCInternal;
        indexC = PersistentData.Instance.selectedVehicle;
        // -1 means no browsing position was stored, so the vehicle index itself is used as the
        // position.
        if (indexCInternal == -1)
        {
            indexCInternal = indexC;
        }

        // Forces the next LoadCar to respawn the car, even when the selected index equals the one
        // spawned before.
        previousIndexC = -1;
        indexT = PersistentData.Instance.selectedTrack;
        indexCR = PersistentData.Instance.selectedChampionship;
    }

    public void UpdatePlayerProfilePanel()
    {
        Debug.Log("UpdatePlayerProfilePanel");

        // The track or career panel is hidden so the profile panel shows alone;
        // OnGoBackPlayerProfilePanel shows it again.
        if (PersistentData.Instance.selectMode == SelectMode.trackSelection)
        {
            trackSelectionPanel.SetActive(false);
        }
        else if (PersistentData.Instance.selectMode == SelectMode.careerSelection)
        {
            careerPanel.SetActive(false);
        }

        playerNamePlayerProfile.text = PersistentData.Instance.playerName;
        cashPlayerProfile.text = PersistentData.Instance.cash.ToString();
        flagProfile.sprite = flagMain.sprite;
        int championshipTotal = 0;
        //POPULATE GRID
        if (champClonesProfile == null)
        {
            // On the first call the clone array is created empty; each entry is cloned below only
            // while its slot is still null.
            champClonesProfile = new GameObject[PersistentData.Instance.championships.Length];
        }

        //New Entry
        for (i = 0; i < PersistentData.Instance.championships.Length; i++)
        {
            //Clone
            if (champClonesProfile[i] == null)
            {
                // Clones go under the reference entry's parent, and localScale is reset to one
                // because SetParent keeps world scale by default, which can change the local
                // scale.
                champClonesProfile[i] = Instantiate(referenceEntryChampProfile, Vector3.zero, Quaternion.identity);
                champClonesProfile[i].transform.name = "referenceEntry" + (i + 1);
                champClonesProfile[i].transform.SetParent(referenceEntryChampProfile.transform.parent);
                champClonesProfile[i].transform.localScale = Vector3.one;
            }

            // The trophy sprite name comes from the cup enum's ToString, so a gold cup loads
            // "GUI/Trophy_gold". FindChildGOByName results are used without a null check, so each
            // entry prefab needs the "champ", "champName" and "locker" children.
            FindChildGOByName(champClonesProfile[i], "champ").GetComponent<Image>().sprite = Resources.Load<Sprite>("GUI/Trophy_" + PersistentData.Instance.championships[i].cup);
            FindChildGOByName(champClonesProfile[i], "champName").GetComponent<TMP_Text>().text = PersistentData.Instance.championships[i].name;
            FindChildGOByName(champClonesProfile[i], "locker").SetActive(PersistentData.Instance.championships[i].locked);

            // Counts unlocked championships for the progress figures below.
            if (!PersistentData.Instance.championships[i].locked)
            {
                championshipTotal++;
            }
        }

        // The template is destroyed after the first fill. Later calls find every slot already
        // cloned and never need it again.
        if (referenceEntryChampProfile != null)
        {
            Destroy(referenceEntryChampProfile);
            referenceEntryChampProfile = null;
        }

        int carTotal = 0;
        if (carClonesProfile == null)
        {
            carClonesProfile = new GameObject[PersistentData.Instance.vehicles.Length];
        }

        //New Entry
        for (i = 0; i < PersistentData.Instance.vehicles.Length; i++)
        {
            //Clone
            if (carClonesProfile[i] == null)
            {
                // Car entries follow the browsing order: entry i shows vehicles[vehiclesFree[i]],
                // not vehicles[i].
                carClonesProfile[i] = Instantiate(referenceEntryCarProfile, Vector3.zero, Quaternion.identity);
                carClonesProfile[i].transform.name = "referenceEntry" + (i + 1);
                carClonesProfile[i].transform.SetParent(referenceEntryCarProfile.transform.parent);
                carClonesProfile[i].transform.localScale = Vector3.one;
            }

            Image image = FindChildGOByName(carClonesProfile[i], "car").GetComponent<Image>();

            image.sprite = Resources.Load<Sprite>("GUI/CarIcon_" + PersistentData.Instance.vehicles[PersistentData.Instance.vehiclesFree[i]].name);

            // Unowned cars are tinted dark grey at 25% brightness and get the locker icon; owned
            // cars are drawn untinted and counted.
            if (!PersistentData.Instance.vehicles[PersistentData.Instance.vehiclesFree[i]].customizations.owned)
            {
                image.color = new Color(0.25f, 0.25f, 0.25f);
            }
            else
            {
                image.color = Color.white;
            }

            FindChildGOByName(carClonesProfile[i], "locker").SetActive(!PersistentData.Instance.vehicles[PersistentData.Instance.vehiclesFree[i]].customizations.owned);

            if (PersistentData.Instance.vehicles[PersistentData.Instance.vehiclesFree[i]].customizations.owned)
            {
                carTotal++;
            }
        }

        if (referenceEntryCarProfile != null)
        {
            Destroy(referenceEntryCarProfile);
            referenceEntryCarProfile = null;
        }

        int trackTotal = 0;
        // The foreach does not drive i, so i is reset here and advanced by hand at the end of each
        // pass to index the clone array.
        i = 0;
        if (trackClonesProfile == null)
        {
            trackClonesProfile = new GameObject[PersistentData.Instance.tracks.Length];
        }

        //New Entry
        foreach (Track t in PersistentData.Instance.tracks)
        {
            //Clone
            if (trackClonesProfile[i] == null)
            {
                trackClonesProfile[i] = Instantiate(referenceEntryTrackProfile, Vector3.zero, Quaternion.identity);
                trackClonesProfile[i].transform.name = "referenceEntry" + (i + 1);
                trackClonesProfile[i].transform.SetParent(referenceEntryTrackProfile.transform.parent);
                trackClonesProfile[i].transform.localScale = Vector3.one;
            }

            Image image = FindChildGOByName(trackClonesProfile[i], "track").GetComponent<Image>();

            image.sprite = Resources.Load<Sprite>("GUI/TrackVisuals/" + t.spriteName);
            // Locked tracks are tinted dark grey and show the locker; unlocked tracks are counted.
            if (t.locked)
            {
                image.color = new Color(0.25f, 0.25f, 0.25f);
            }
            else
            {
                image.color = Color.white;
            }

            FindChildGOByName(trackClonesProfile[i], "locker").SetActive(t.locked);

            if (!t.locked)
            {
                trackTotal++;
            }

            i++;
        }

        if (referenceEntryTrackProfile != null)
        {
            Destroy(referenceEntryTrackProfile);
            referenceEntryTrackProfile = null;
        }

        // Progress leaves out the items the player starts with. Example: 10 cars with 3 free and 5
        // owned give cars = 2 and carsMax = 7, so the slider shows 2/7 ≈ 0.29.
        float cars = carTotal - PersistentData.Instance.freeCars;
        float tracks = trackTotal - PersistentData.Instance.freeTracks;
        float champs = championshipTotal - PersistentData.Instance.freeChamps;
        float total = cars + tracks + champs;

        float totalMax = (PersistentData.Instance.vehicles.Length - PersistentData.Instance.freeCars) + (PersistentData.Instance.tracks.Length - PersistentData.Instance.freeTracks) + (PersistentData.Instance.championships.Length - PersistentData.Instance.freeChamps);
        float carsMax = (PersistentData.Instance.vehicles.Length - PersistentData.Instance.freeCars);
        float tracksMax = (PersistentData.Instance.tracks.Length - PersistentData.Instance.freeTracks);
        float champsMax = (PersistentData.Instance.championships.Length - PersistentData.Instance.freeChamps);

        // The overall percent is pooled across all three categories, not averaged. With cars 2/7,
        // tracks 2/6 and champs 1/3, it is 5/16 = 0.3125, which shows as "31%" because
        // ToString("0") rounds to whole numbers.
        float totalPercent = total / totalMax;
        totalPercent *= 100f;

        totalProgressionPlayerProfile.text = totalPercent.ToString("0") + "%";
        vehiclesUnlockedPlayerProfile.text = cars + "/" + carsMax;
        tracksUnlockedPlayerProfile.text = tracks + "/" + tracksMax;
        champsUnlockedPlayerProfile.text = champs + "/" + champsMax;
        vehiclesSliderPlayerProfile.value = cars / carsMax;
        tracksSliderPlayerProfile.value = tracks / tracksMax;
        champsSliderPlayerProfile.value = champs / champsMax;
    }

    public void OnGoogleSignButtonClick()
    {
        // One button toggles the state: signed in leads to sign-out, signed out leads to sign-in.
        if (CloudOnce.Cloud.IsSignedIn)
        {
            SignOut();
        }
        else
        {
            SignIn();
        }
    }

    void SignIn()
    {
        Debug.Log("SignIn");
        Debug.Log("Cloud.IsSignedIn=" + CloudOnce.Cloud.IsSignedIn);
        // When not signed in, CloudOnce initialization starts and its result arrives later through
        // OnInitializeComplete. When already signed in, the UI is refreshed at once.
        if (!CloudOnce.Cloud.IsSignedIn)
        {
            CloudOnce.Cloud.Initialize(true, true);
        }
        else
        {
            OnInitializeComplete();
        }
    }

    void SignOut()
    {
        // Signs out through the Google Play Games provider, then refreshes the buttons and picture
        // for the signed-out state.
        CloudOnce.Internal.Providers.GooglePlayGamesCloudProvider.Instance.SignOut();
        OnInitializeComplete();
    }

    void OnInitializeComplete() //needed to determine values of the UI based on Reset or Initialize
    {
        Debug.Log("OnInitializeComplete");
        // Stores the sign-in state under "IsSignedIn" for Awake to read next time. The cloud load
        // and save buttons are enabled with white text when signed in and disabled with grey text
        // when not.
        if (CloudOnce.Cloud.IsSignedIn)
        {
            Debug.Log("Cloud.IsSignedIn=true");
            PlayerPrefs.SetString("IsSignedIn", "true");
            PlayerPrefs.Save();
            googleSignIn.SetActive(false);
            googleSignOut.SetActive(true);
            cloudButtonLoad.interactable = true;
            cloudButtonLoad.gameObject.GetComponentInChildren<TMP_Text>().color = Color.white;
            cloudButtonSave.interactable = true;
            cloudButtonSave.gameObject.GetComponentInChildren<TMP_Text>().color = Color.white;

            // The downloaded player picture is shown only if OnPlayerImageDownloaded has already
            // stored one; otherwise the current picture stays.
            if (PersistentData.Instance.playerImange != null && playerImage != null)
            {
                playerImage.texture = PersistentData.Instance.playerImange;
            }
        }
        else
        {
            Debug.Log("Cloud.IsSignedIn=false");
            PlayerPrefs.SetString("IsSignedIn", "false");
            PlayerPrefs.Save();
            googleSignIn.SetActive(true);
            googleSignOut.SetActive(false);
            cloudButtonLoad.interactable = false;
            cloudButtonLoad.gameObject.GetComponentInChildren<TMP_Text>().color = Color.gray;
            cloudButtonSave.interactable = false;
            cloudButtonSave.gameObject.GetComponentInChildren<TMP_Text>().color = Color.gray;

            if (PersistentData.Instance.guestImange != null && playerImage != null)
            {
                playerImage.texture = PersistentData.Instance.guestImange;
            }
        }
    }

    public void OnCloudSaveClick()
    {
        Debug.Log("OnCloudSaveClick");
        // A confirmation dialog comes first; OK and Cancel get new handlers for this dialog only.
        DialogManager.Instance.ShowDialogPanel("AREYOUSURE", string.Empty, string.Empty, string.Empty);

        DialogManager.Instance.SetOKButton(() =>
        {
            DialogManager.Instance.ShowDialogPanel("SAVINGTOCLOUD", string.Empty, string.Empty, string.Empty);
            // Set before the save starts, so OnCloudSaveComplete knows that this save needs a
            // result dialog.
            showDialogPanelOnCloudSaveComplete = true;
            // Unlike the purchase and selection saves, which pass a single car index or -1, this
            // call passes the counts of all vehicles and championships as its first two arguments
            // and true as its last.
            PersistentData.Instance.SaveLocalDataToCloud(PersistentData.Instance.vehicles.Length, PersistentData.Instance.championships.Length, -1, true);
        });

        DialogManager.Instance.SetCancelButton(() =>
        {
            DialogManager.Instance.dialogPanel.SetActive(false);
        });
    }

    void OnCloudSaveComplete(bool success)
    {
        Debug.Log("OnCloudSaveComplete: " + success);
        if (showDialogPanelOnCloudSaveComplete)
        {
            if (success)
            {
                DialogManager.Instance.ShowDialogPanel("SAVINGTOCLOUDSUCCEDED", string.Empty, string.Empty, string.Empty);
            }
            else
            {
                DialogManager.Instance.ShowDialogPanel("SAVINGTOCLOUDFAILED", string.Empty, string.Empty, string.Empty);
            }
        }

        // Cleared on every completion, so a later save started elsewhere shows no dialog.
        showDialogPanelOnCloudSaveComplete = false;
    }

    public void OnCloudLoadClick()
    {
        Debug.Log("OnCloudLoadClick");
        DialogManager.Instance.ShowDialogPanel("AREYOUSURE", string.Empty, string.Empty, string.Empty);

        DialogManager.Instance.SetOKButton(() =>
        {

            DialogManager.Instance.ShowDialogPanel("LOADINGFROMCLOUD", string.Empty, string.Empty, string.Empty);
            // Cleared before loading, so the completion message depends only on whether
            // OnNewCloudValues runs for this load.
            newCloudValues = false;
            CloudOnce.Cloud.Storage.Load();
        });

        DialogManager.Instance.SetCancelButton(() =>
        {
            DialogManager.Instance.dialogPanel.SetActive(false);
        });
    }

    void OnCloudLoadComplete(bool success)
    {
        Debug.Log("OnCloudLoadComplete: " + success);
        if (!success)
        {
            // A failed load is reported only while signed in; a signed-out failure stays silent.
            if (CloudOnce.Cloud.IsSignedIn)
            {
                DialogManager.Instance.ShowDialogPanel("LOADINGFROMCLOUDFAILED", string.Empty, string.Empty, string.Empty);
            }
        }
        else
        {
            if (!newCloudValues)
            {
                DialogManager.Instance.ShowDialogPanel("LOADINGFROMCLOUDNONEWDATA", string.Empty, string.Empty, string.Empty);
            }
            else
            {
                DialogManager.Instance.ShowDialogPanel("LOADINGFROMCLOUDNEWDATA", string.Empty, string.Empty, string.Empty);
            }

            Debug.Log("newCloudValues = " + newCloudValues);
        }
    }

    void OnNewCloudValues(string[] changedKeys)
    {
        Debug.Log("OnNewCloudValues menuManager");

        // Marks this load as having brought new data, then copies the cloud data into the local
        // state before anything is redrawn.
        newCloudValues = true;
        DialogManager.Instance.ShowDialogPanel("LOADINGFROMCLOUDNEWDATA", string.Empty, string.Empty, string.Empty);
        PersistentData.Instance.LoadCloudDataToLocal();
        // The current detected country code is written back to PlayerPrefs after the cloud data is
        // copied in.
        PlayerPrefs.SetString("CountryCode", CountryDetection.Instance.countryCode.ToString());
        PlayerPrefs.Save();
        // Order matters: UpdateIndexes sets previousIndexC to -1, so the LoadCar after it respawns
        // whichever car the cloud data selects.
        UpdatePlayerUI();
        UpdateIndexes();
        UpdatePlayerProfilePanel();
        LoadCar();
    }

    void OnPlayerImageDownloaded(Texture2D downloadedPlayerImage)
    {
        if (playerImage != null)
        {
            playerImage.texture = downloadedPlayerImage;
        }

        // Kept in PersistentData so OnInitializeComplete can show the picture again after a later
        // sign-in.
        PersistentData.Instance.playerImange = downloadedPlayerImage;
    }

    void OnDestroy() //Cloud
    {
        // The Cloud events are static, so without these removals they would keep calling this
        // manager after it is destroyed.
        Cloud.OnNewCloudValues -= OnNewCloudValues;
        Cloud.OnCloudLoadComplete -= OnCloudLoadComplete;
        Cloud.OnCloudSaveComplete -= OnCloudSaveComplete;
        Cloud.OnPlayerImageDownloaded -= OnPlayerImageDownloaded;
        Cloud.OnInitializeComplete -= OnInitializeComplete;
    }

    public void SaveFlag(string countryCode, string countryName)
    {
        // A chosen country replaces the detected one: the continent is looked up from the new
        // code, both flags change, and the code is saved both locally and to cloud storage.
        CountryDetection.Instance.countryCode = countryCode;
        CountryDetection.Instance.countryName = countryName;
        CountryDetection.Instance.continentName = CountryDetection.Instance.countryData.GetContinentName(CountryDetection.Instance.countryCode);

        flagMain.sprite = Resources.Load<Sprite>("GUI/Flags/" + CountryDetection.Instance.countryCode);
        flagProfile.sprite = flagMain.sprite;

        PlayerPrefs.SetString("CountryCode", CountryDetection.Instance.countryCode.ToString());
        PlayerPrefs.Save();

        CloudVariables.countryCode = CountryDetection.Instance.countryCode;
        Cloud.Storage.Save();
    }

    public void ExitApplication()
    {
        // Pauses all audio before asking the application to quit.
        AudioListener.pause = true;
        Application.Quit();
    }

    public void OnActivateFreeride()
    {
        // Each race button stores its mode's enum name, which Awake parses on the next visit, then
        // frees the menu objects and starts the race.
        PersistentData.Instance.raceMode = RaceMode.freeRide;
        PlayerPrefs.SetString("raceMode", PersistentData.Instance.raceMode.ToString());
        DestroyObjectsBeforeRace();
        PersistentData.Instance.StartRace();
    }

    public void OnActivateDriftRace()
    {
        PersistentData.Instance.raceMode = RaceMode.driftRace;
        PlayerPrefs.SetString("raceMode", PersistentData.Instance.raceMode.ToString());
        DestroyObjectsBeforeRace();
        PersistentData.Instance.StartRace();
    }

    public void OnActivateTimeAttackRace()
    {
        PersistentData.Instance.raceMode = RaceMode.timeAttackRace;
        PlayerPrefs.SetString("raceMode", PersistentData.Instance.raceMode.ToString());
        DestroyObjectsBeforeRace();
        PersistentData.Instance.StartRace();
    }

    public void DestroyObjectsBeforeRace()
    {
        // The garage car and both music sources are destroyed before the race. SetAudioVolume and
        // LateUpdate check for them, so they do nothing on frames that remain.
        Destroy(PersistentData.Instance.currentVehicle);
        PersistentData.Instance.currentVehicle = null;
        menuMusicIntro.Stop();
        menuMusicLoop.Stop();
        Destroy(menuMusicIntro);
        Destroy(menuMusicLoop);

        Resources.UnloadUnusedAssets();
    }

    public void ShowBanner()
    {
        PersistentData.Instance.ShowBanner();
    }

    public void HideBanner()
    {
        PersistentData.Instance.HideBanner();
    }

    void FixedUpdate()
    {
        // Time.deltaTime gives the fixed step inside FixedUpdate. The check runs once, on the step
        // where the timer first goes past 1 s: the loop is rewound to its first sample and
        // unmuted.
        if (timer < 1f)
        {
            timer += Time.deltaTime;
            if (timer > 1f)
            {
                menuMusicLoop.timeSamples = 0;
                menuMusicLoop.mute = false;
            }
        }

        if (carDynamics != null)
        {
            // The front wheels steer in while a tire-type or steering-angle screen is open and
            // steer back out otherwise. Each direction takes one second; for example, after 0.5 s
            // in tire mode both wheels steer at 0.5.
            if (PersistentData.Instance.selectMode == SelectMode.tireTypeSelection || PersistentData.Instance.selectMode == SelectMode.steeringAngleSelection)
            {
                steeringTimer += Time.deltaTime;
            }
            else
            {
                steeringTimer -= Time.deltaTime;
            }

            steeringTimer = Mathf.Clamp01(steeringTimer);
            carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = steeringTimer;
        }

        // Volume is set again every fixed step, so a change to music volume or volumeFactor in the
        // options is heard at once.
        SetAudioVolume();
    }

    void SetAudioVolume()
    {
        // Volume is musicVolume times volumeFactor, for example 0.8 × 0.5 = 0.4. The checks skip
        // sources already destroyed by DestroyObjectsBeforeRace.
        if (menuMusicIntro)
        {
            menuMusicIntro.volume = PersistentData.Instance.musicVolume * OptionsManager.Instance.volumeFactor;
        }

        if (menuMusicLoop)
        {
            menuMusicLoop.volume = PersistentData.Instance.musicVolume * OptionsManager.Instance.volumeFactor;
        }
    }

    void UpdateUI()
    {
        // Escape, which is also the Android back button, opens an exit confirmation; OK closes the
        // dialog and quits.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            DialogManager.Instance.ShowDialogPanel("EXIT", string.Empty, string.Empty, string.Empty);

            DialogManager.Instance.SetOKButton(() =>
            {
                DialogManager.Instance.dialogPanel.SetActive(false);
                ExitApplication();
            });

            DialogManager.Instance.SetCancelButton(() =>
            {
                DialogManager.Instance.dialogPanel.SetActive(false);
            });
        }

        if (garage != null)
        {
            PersistentData.Instance.isGarageVisible = garage.activeSelf;
        }

        // Applies the same "IL" clearing as Init, every frame, in case detection sets that code
        // after Init has run.
        if (CountryDetection.Instance.countryCode == "IL")
        {
            CountryDetection.Instance.countryCode = string.Empty;
        }

        // The main flag is replaced only while the sprite named "XX" is showing, so a flag that
        // was already set is kept.
        if (CountryDetection.Instance.done && CountryDetection.Instance.countryCode != string.Empty && flagMain.sprite.name == "XX")
        {
            flagMain.sprite = Resources.Load<Sprite>("GUI/Flags/" + CountryDetection.Instance.countryCode);
            flagProfile.sprite = flagMain.sprite;
        }
    }

    void Update()
    {
        UpdateUI();
    }

    void LateUpdate()
    {
        // Nothing to turn until the camera and a spawned car both exist, which is also the case
        // after DestroyObjectsBeforeRace.
        if (pitchCamera == null || PersistentData.Instance.currentVehicle == null)
        {
            return;
        }

        // Dragging with the rotate button pauses the automatic turn, but only after the car has
        // once reached its target angle.
        if (!rotateButtonPressed || !pitchCamera.cameraLocations[pitchCamera.activeLocation].carHasReachedPosition)
        {
            if (pitchCamera.cameraLocations[pitchCamera.activeLocation].attractorAroundY || !pitchCamera.cameraLocations[pitchCamera.activeLocation].carHasReachedPosition)
            {
                // Eases the car's rotation toward the camera location's yaw, covering a share of
                // 5·deltaTime of the remaining angle each frame, about 8% at 60 fps. The platform
                // and spawn point copy only the resulting yaw.
                PersistentData.Instance.currentVehicle.transform.rotation = Quaternion.Slerp(PersistentData.Instance.currentVehicle.transform.rotation, Quaternion.Euler(0, pitchCamera.cameraLocations[pitchCamera.activeLocation].carEulerAngleY, 0), Time.deltaTime * 5f);
                rotatingPlatform.rotation = spawnPosition.transform.rotation = Quaternion.Euler(0, PersistentData.Instance.currentVehicle.transform.rotation.eulerAngles.y, 0);

                // Within 0.5 degrees the car counts as arrived, and its yaw becomes the base for
                // the idle rotation below.
                if (Quaternion.Angle(PersistentData.Instance.currentVehicle.transform.rotation, Quaternion.Euler(0, pitchCamera.cameraLocations[pitchCamera.activeLocation].carEulerAngleY, 0)) < 0.5f)
                {
                    pitchCamera.cameraLocations[pitchCamera.activeLocation].carHasReachedPosition = true;
                    originalEulerAngleY = PersistentData.Instance.currentVehicle.transform.eulerAngles.y;
                }
            }
        }

        // rotationOffset holds an accumulated angle offset. With rotateFactor 2 it falls
        // by 2 degrees per second, so after 10 s the car stands 20 degrees from
        // originalEulerAngleY. It is reset to 0 only at locations with stopCarRotation.
        if (pitchCamera.cameraLocations[pitchCamera.activeLocation].carHasReachedPosition)
        {
            if (pitchCamera.cameraLocations[pitchCamera.activeLocation].stopCarRotation)
            {
                rotationOffset = 0;
            }
            else
            {
                rotationOffset -= Time.deltaTime * rotateFactor;
            }

            // Only the yaw is replaced; the pitch and roll the car has from physics are kept.
            PersistentData.Instance.currentVehicle.transform.rotation = Quaternion.Euler(PersistentData.Instance.currentVehicle.transform.eulerAngles.x, originalEulerAngleY + rotationOffset, PersistentData.Instance.currentVehicle.transform.eulerAngles.z);
            rotatingPlatform.rotation = spawnPosition.transform.rotation = Quaternion.Euler(0, PersistentData.Instance.currentVehicle.transform.rotation.eulerAngles.y, 0);
        }
    }

    public void OnRotatePress()
    {
        // Dragging starts only at camera locations that allow it. The camera's own pressed flag is
        // set along with this one, and OnRotateRelease clears both.
        if (pitchCamera.cameraLocations[pitchCamera.activeLocation].isDraggingEnabled)
        {
            rotateButtonPressed = true;
            pitchCamera.pressed = true;
        }
    }

    public void OnRotateRelease()
    {
        rotateButtonPressed = false;
        pitchCamera.pressed = false;
    }

    public void ResetShoppingLists()
    {
        // Every slot is emptied and deactivated and the staged total is set to zero, which leaves
        // no purchase pending.
        for (int i = 0; i < itemShoppingLists.Length; i++)
        {
            ItemData itemData = itemShoppingLists[i].GetComponent<ItemData>();

            itemData.price = 0;
            itemData.index = 0;
            itemShoppingLists[i].SetActive(false);
        }
        PersistentData.Instance.totalItemsPrice = 0;
    }

    public void OnGoBackCustomTuningPanel()
    {
        // Tuning categories go through ManagePendingPurchase with index 0 for performance, 1 for
        // handling and 2 for transmission. Any other mode, such as a customization screen, goes
        // straight back to the customization menu with the camera at location 0.
        if (IsPerformanceMenu())
        {
            ManagePendingPurchase(0);
        }
        else if (IsHandlingMenu())
        {
            ManagePendingPurchase(1);
        }
        else if (IsTtransmissionMenu())
        {
            ManagePendingPurchase(2);
        }
        else
        {
            customTuningPanel.SetActive(false);
            customizationsMenu.SetActive(true);
            pitchCamera.SetTarget(0, false, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, PersistentData.Instance.vehicles[indexC].positionShiftY);
            itemName.text = PersistentData.Instance.vehicles[indexC].name;
        }
    }

    bool IsPerformanceMenu()
    {
        // Modes whose back action returns to the performance menu.
        return
            PersistentData.Instance.selectMode == SelectMode.engineSelection ||
            PersistentData.Instance.selectMode == SelectMode.turboSelection ||
            PersistentData.Instance.selectMode == SelectMode.firmwareSelection ||
            PersistentData.Instance.selectMode == SelectMode.airIntakeSelection ||
            PersistentData.Instance.selectMode == SelectMode.exhaustSelection;
    }

    bool IsHandlingMenu()
    {
        // Modes whose back action returns to the handling menu; the steering-angle and tire-type
        // modes in this group also make FixedUpdate steer the front wheels in.
        return
            PersistentData.Instance.selectMode == SelectMode.weightRedSelection ||
            PersistentData.Instance.selectMode == SelectMode.suspHeightSelection ||
            PersistentData.Instance.selectMode == SelectMode.camberSelection ||
            PersistentData.Instance.selectMode == SelectMode.steeringAngleSelection ||
            PersistentData.Instance.selectMode == SelectMode.weightDistrSelection ||
            PersistentData.Instance.selectMode == SelectMode.tireTypeSelection;
    }

    bool IsTtransmissionMenu()
    {
        // Modes whose back action returns to the transmission menu.
        return
            PersistentData.Instance.selectMode == SelectMode.gearRatiosSelection ||
            PersistentData.Instance.selectMode == SelectMode.shiftTimeSelection;
    }

    public void ManagePendingPurchase(int tuningMenuIndex)
    {
        // Any ownership flag that is false means something is being previewed but has not been
        // bought, so a dialog asks whether to buy before leaving.
        if (!PersistentData.Instance.isVinylOwned || !PersistentData.Instance.isBodyColorOwned || !PersistentData.Instance.isRimOwned || !PersistentData.Instance.isRimColorOwned || !PersistentData.Instance.isTireOwned || !PersistentData.Instance.isItemOwned)
        {
            DialogManager.Instance.ShowDialogPanel("PENDINGPURCHASES", string.Empty, string.Empty, string.Empty);

            DialogManager.Instance.SetOKButton(() =>
            {
                DialogManager.Instance.dialogPanel.SetActive(false);
                // Leaves only if the purchase completed. If BuyItems showed its locked or
                // not-enough-cash dialog instead, the player stays on the tuning panel.
                BuyItems();

                if (isBuyItemsSuccessful)
                {
                    GoBackTuningMenu(tuningMenuIndex);
                }
            });

            DialogManager.Instance.SetCancelButton(() =>
            {
                // Cancelling drops the staged items and calls UpdateCar(false), which puts back
                // only the previewed parts and leaves the rest of the car as it is, then refreshes
                // the specs and leaves.
                lockedItem = false;
                ResetShoppingLists();
                DialogManager.Instance.dialogPanel.SetActive(false);
                UpdateCar(false);
                carSpecsManager.UpdateCarSpecsPanel(indexC);
                GoBackTuningMenu(tuningMenuIndex);
            });
        }
        else
        {
            GoBackTuningMenu(tuningMenuIndex);
        }
    }

    void GoBackTuningMenu(int tuningMenuIndex)
    {
        // Index 0, 1 or 2 reopens the matching tuning submenu; any other value clicks the
        // customization back button and returns to car selection.
        if (tuningMenuIndex == 0)
        {
            tuningMenu.SetActive(true);
            performanceMenu.SetActive(true);
            EnableTuningSelection();
        }
        else if (tuningMenuIndex == 1)
        {
            tuningMenu.SetActive(true);
            handlingMenu.SetActive(true);
            EnableTuningSelection();
        }
        else if (tuningMenuIndex == 2)
        {
            tuningMenu.SetActive(true);
            transmissionMenu.SetActive(true);
            EnableTuningSelection();
        }
        else
        {
            customTuningMenuBackManager.onClick.Invoke();
            EnableCarSelection();
        }

        // The tuning and shopping panels always close, and the title shows the car name again,
        // whichever branch ran.
        customTuningPanel.SetActive(false);
        shoppingListPanel.SetActive(false);
        itemName.text = PersistentData.Instance.vehicles[indexC].name;
    }

    public void BuyItems()
    {
        // Cleared first, so every exit except a completed purchase leaves it false.
        isBuyItemsSuccessful = false;

        if (lockedItem)
        {
            // The Cancel handler also zeroes the staged total, while OK only closes the dialog.
            DialogManager.Instance.ShowDialogPanel("LOCKEDITEM", string.Empty, string.Empty, string.Empty);

            DialogManager.Instance.SetOKButton(() =>
            {
                DialogManager.Instance.dialogPanel.SetActive(false);
            });

            DialogManager.Instance.SetCancelButton(() =>
            {
                DialogManager.Instance.dialogPanel.SetActive(false);
                PersistentData.Instance.totalItemsPrice = 0;
            });
        }
        else if (PersistentData.Instance.totalItemsPrice <= PersistentData.Instance.cash || PersistentData.Instance.testMode)
        {
            // Cash is charged before the items are granted; in test mode UpdateCash shows and
            // saves the cash without subtracting.
            UpdateCash(PersistentData.Instance.totalItemsPrice);
            isSelectionChanged = false;

            for (int i = 0; i < itemShoppingLists.Length; i++)
            {
                ItemData itemData = itemShoppingLists[i].GetComponent<ItemData>();

                // Only active slots are granted; each one is handled by the mode stored in its
                // ItemData.
                if (itemShoppingLists[i].activeSelf)
                {
                    Debug.Log("ACTIVE: " + itemData.mode);
                    switch (itemData.mode)
                    {
                        case SelectMode.trackSelection:
                            // A bought track is unlocked, becomes the selected track, and both are
                            // stored locally.
                            PersistentData.Instance.tracks[itemData.index].locked = false;
                            PersistentData.Instance.selectedTrack = itemData.index;
                            PlayerPrefsObscured.SetInt("selectedTrack", PersistentData.Instance.selectedTrack);
                            PlayerPrefsObscured.SetString("track_" + itemData.index, "true");
                            break;
                        case SelectMode.vinylSelection:
                            // The new vinyl is appended to the car's owned list, and the selection
                            // becomes the new last position, so selectedVinyl indexes the owned
                            // list, not the catalogue. Example: owned vinyls [0, 3] on car 4, buy
                            // 5: the list becomes [0, 3, 5], selectedVinyl is 2, and the key is
                            // "vehicle_4_indexVinyl_5".
                            OwnedVinyl ownedVinyl = new OwnedVinyl();
                            ownedVinyl.indexVinyl = itemData.index;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedVinyls = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedVinyls, ownedVinyl);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedVinyl = PersistentData.Instance.vehicles[indexC].customizations.ownedVinyls.Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.selectedVinyl;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexVinyl_" + ownedVinyl.indexVinyl, "true");
                            // Buying a vinyl makes it the last look choice, so UpdateCar applies
                            // the vinyl rather than the plain body colour.
                            PersistentData.Instance.vehicles[indexC].customizations.isLastSelectionBodyColor = false;
                            PersistentData.Instance.isVinylOwned = true;
                            break;
                        case SelectMode.bodyColorSelection:
                            // Same append-and-select pattern as vinyls, but it marks the body
                            // colour as the last look choice.
                            OwnedBodyColor ownedBodyColor = new OwnedBodyColor();
                            ownedBodyColor.indexBodyColor = itemData.index;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedBodyColors = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedBodyColors, ownedBodyColor);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedBodyColor = PersistentData.Instance.vehicles[indexC].customizations.ownedBodyColors.Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.selectedBodyColor;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexBodyColor_" + ownedBodyColor.indexBodyColor, "true");
                            PersistentData.Instance.vehicles[indexC].customizations.isLastSelectionBodyColor = true;
                            PersistentData.Instance.isBodyColorOwned = true;
                            break;
                        case SelectMode.rimSelection:
                            // A new rim starts with a colour list that holds only that rim's
                            // default colour index as text, such as "2". The saved value under the
                            // rim's key is that list, not "true".
                            OwnedRim ownedRim = new OwnedRim();
                            ownedRim.indexRim = itemData.index;
                            ownedRim.indexColors = PersistentData.Instance.rims[itemData.index].indexColor.ToString();
                            indexRimColor = PersistentData.Instance.rims[itemData.index].indexColor;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedRims = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedRims, ownedRim);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedRim = PersistentData.Instance.vehicles[indexC].customizations.ownedRims.Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.selectedRim;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexRim_" + ownedRim.indexRim, ownedRim.indexColors);
                            PersistentData.Instance.isRimOwned = true;
                            break;
                        case SelectMode.rimColorSelection:
                            // Adds the colour to the rim currently selected on this car, saved
                            // under that rim's own key.
                            OwnedRim selectedOwnedRim = PersistentData.Instance.vehicles[indexC].customizations.ownedRims[PersistentData.Instance.vehicles[indexC].customizations.selectedRim];
                            // Appends the colour to the list, e.g. "2" becomes "2,7". The selected
                            // colour is then list length minus one, here 1, which points at 7, and
                            // the saved list replaces the old one.
                            selectedOwnedRim.indexColors = selectedOwnedRim.indexColors + "," + itemData.index;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedRims[PersistentData.Instance.vehicles[indexC].customizations.selectedRim].selectedRimColor = PersistentData.Instance.vehicles[indexC].customizations.ownedRims[PersistentData.Instance.vehicles[indexC].customizations.selectedRim].indexColors.Split(',').Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.ownedRims[PersistentData.Instance.vehicles[indexC].customizations.selectedRim].selectedRimColor;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexRim_" + selectedOwnedRim.indexRim, PersistentData.Instance.vehicles[indexC].customizations.ownedRims[PersistentData.Instance.vehicles[indexC].customizations.selectedRim].indexColors);
                            PersistentData.Instance.isRimColorOwned = true;
                            break;
                        case SelectMode.tireSelection:
                            // Same append-and-select pattern, keyed by tire index.
                            OwnedTire ownedTire = new OwnedTire();
                            ownedTire.indexTire = itemData.index;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedTires = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedTires, ownedTire);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedTire = PersistentData.Instance.vehicles[indexC].customizations.ownedTires.Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.selectedTire;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexTire_" + ownedTire.indexTire, "true");
                            PersistentData.Instance.isTireOwned = true;
                            break;
                        case SelectMode.engineSelection:
                            // Each performance category below uses the same append-and-select
                            // pattern with its own owned array and key prefix, and sets
                            // PersistentData.isItemOwned.
                            OwnedEnginePerformance ownedEnginePerformance = new OwnedEnginePerformance();
                            ownedEnginePerformance.indexPerf = itemData.index;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedEnginePerformances = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedEnginePerformances, ownedEnginePerformance);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedEnginePerf = PersistentData.Instance.vehicles[indexC].customizations.ownedEnginePerformances.Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.selectedEnginePerf;
                            PersistentData.Instance.isItemOwned = true;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfEngine_" + ownedEnginePerformance.indexPerf, "true");
                            break;
                        case SelectMode.turboPurchase:
                            // Buying the turbo itself marks the car as aftermarket-turbocharged,
                            // turns the turbo on in the live drivetrain, adds a level-0 turbo
                            // entry and applies it at once.
                            PersistentData.Instance.vehicles[indexC].customizations.isTurboAfterMarket = true;
                            drivetrain.turboCharged = true;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_isTurboAfterMarket_", "true");

                            OwnedTurboPerformance newOwnedTurboPerformance = new OwnedTurboPerformance();
                            newOwnedTurboPerformance.indexPerf = 0;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedTurboPerformances = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedTurboPerformances, newOwnedTurboPerformance);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedTurboPerf = PersistentData.Instance.vehicles[indexC].customizations.ownedTurboPerformances.Length - 1;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfTurbo_" + newOwnedTurboPerformance.indexPerf, "true");
                            PersistentData.Instance.isItemOwned = true;
                            PersistentData.Instance.ChangeTurboPerformance(newOwnedTurboPerformance.indexPerf, PersistentData.Instance.selectedVehicle);
                            break;
                        case SelectMode.turboSelection:
                            OwnedTurboPerformance ownedTurboPerformance = new OwnedTurboPerformance();
                            ownedTurboPerformance.indexPerf = itemData.index;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedTurboPerformances = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedTurboPerformances, ownedTurboPerformance);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedTurboPerf = PersistentData.Instance.vehicles[indexC].customizations.ownedTurboPerformances.Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.selectedTurboPerf;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfTurbo_" + ownedTurboPerformance.indexPerf, "true");
                            PersistentData.Instance.isItemOwned = true;
                            break;
                        case SelectMode.firmwareSelection:
                            OwnedFirmwarePerformance ownedFirmwarePerformance = new OwnedFirmwarePerformance();
                            ownedFirmwarePerformance.indexPerf = itemData.index;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedFirmwarePerformances = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedFirmwarePerformances, ownedFirmwarePerformance);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedFirmwarePerf = PersistentData.Instance.vehicles[indexC].customizations.ownedFirmwarePerformances.Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.selectedFirmwarePerf;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfFirmware_" + ownedFirmwarePerformance.indexPerf, "true");
                            PersistentData.Instance.isItemOwned = true;
                            break;
                        case SelectMode.airIntakeSelection:
                            OwnedAirIntakePerformance ownedAirIntakePerformance = new OwnedAirIntakePerformance();
                            ownedAirIntakePerformance.indexPerf = itemData.index;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedAirIntakePerformances = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedAirIntakePerformances, ownedAirIntakePerformance);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedAirIntakePerf = PersistentData.Instance.vehicles[indexC].customizations.ownedAirIntakePerformances.Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.selectedAirIntakePerf;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfAirIntake_" + ownedAirIntakePerformance.indexPerf, "true");
                            PersistentData.Instance.isItemOwned = true;
                            break;
                        case SelectMode.exhaustSelection:
                            OwnedExhaustPerformance ownedExhaustPerformance = new OwnedExhaustPerformance();
                            ownedExhaustPerformance.indexPerf = itemData.index;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedExhaustPerformances = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedExhaustPerformances, ownedExhaustPerformance);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedExhaustPerf = PersistentData.Instance.vehicles[indexC].customizations.ownedExhaustPerformances.Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.selectedExhaustPerf;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfExhaust_" + ownedExhaustPerformance.indexPerf, "true");
                            PersistentData.Instance.isItemOwned = true;
                            break;
                        case SelectMode.shiftTimeSelection:
                            OwnedShiftTimePerformance ownedShiftTimePerformance = new OwnedShiftTimePerformance();
                            ownedShiftTimePerformance.indexPerf = itemData.index;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedShiftTimePerformances = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedShiftTimePerformances, ownedShiftTimePerformance);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedShiftTimePerf = PersistentData.Instance.vehicles[indexC].customizations.ownedShiftTimePerformances.Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.selectedShiftTimePerf;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfShiftTime_" + ownedShiftTimePerformance.indexPerf, "true");
                            PersistentData.Instance.isItemOwned = true;
                            break;
                        case SelectMode.weightRedSelection:
                            OwnedWeightRedPerformance ownedWeightRedPerformance = new OwnedWeightRedPerformance();
                            ownedWeightRedPerformance.indexPerf = itemData.index;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedWeightRedPerformances = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedWeightRedPerformances, ownedWeightRedPerformance);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedWeightRedPerf = PersistentData.Instance.vehicles[indexC].customizations.ownedWeightRedPerformances.Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.selectedWeightRedPerf;
                            PersistentData.Instance.isItemOwned = true;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfWeightRed_" + ownedWeightRedPerformance.indexPerf, "true");
                            break;
                        case SelectMode.suspHeightSelection:
                            OwnedSuspHeightPerformance ownedSuspHeightPerformance = new OwnedSuspHeightPerformance();
                            ownedSuspHeightPerformance.indexPerf = itemData.index;
                            PersistentData.Instance.vehicles[indexC].customizations.ownedSuspHeightPerformances = PersistentData.Instance.AddItemToArray(PersistentData.Instance.vehicles[indexC].customizations.ownedSuspHeightPerformances, ownedSuspHeightPerformance);
                            PersistentData.Instance.vehicles[indexC].customizations.selectedSuspHeightPerf = PersistentData.Instance.vehicles[indexC].customizations.ownedSuspHeightPerformances.Length - 1;
                            originalIndex = PersistentData.Instance.vehicles[indexC].customizations.selectedSuspHeightPerf;
                            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfSuspHeight_" + ownedSuspHeightPerformance.indexPerf + string.Empty, "true");
                            PersistentData.Instance.isItemOwned = true;
                            break;
                    }
                }

                // Every slot is cleared after the loop looks at it, active or not, so the list is
                // always empty after a purchase.
                itemData.price = 0;
                itemData.index = 0;
                itemShoppingLists[i].SetActive(false);
            }

            // After all grants the engine is rebuilt from the new parts, the specs panel is
            // redrawn, the car profile is saved locally and the car is synced to the cloud.
            PersistentData.Instance.UpdateEngine(drivetrain, indexC);
            carSpecsManager.UpdateCarSpecsPanel(indexC);
            SaveLocalCarProfile();
            PersistentData.Instance.SaveLocalDataToCloud(indexC, -1, -1, false);
            isBuyItemsSuccessful = true;
            PersistentData.Instance.totalItemsPrice = 0;
        }
        else
        {
            // The dialog gets the total and the shortfall, e.g. a price of 1500 with 1200 cash
            // passes "1500" and "300". OK opens the in-app purchase panel.
            DialogManager.Instance.ShowDialogPanel("NOTENOUGHCASH", PersistentData.Instance.totalItemsPrice.ToString(), (PersistentData.Instance.totalItemsPrice - PersistentData.Instance.cash).ToString(), string.Empty);

            DialogManager.Instance.SetOKButton(() =>
            {
                DialogManager.Instance.dialogPanel.SetActive(false);
                ShowIAPPanel();
            });

            DialogManager.Instance.SetCancelButton(() =>
            {
                DialogManager.Instance.dialogPanel.SetActive(false);
            });
        }
    }

    public void OnGoBackCarSelection()
    {
        // Leaving car selection keeps an owned car as the selection; an unowned car being browsed
        // is replaced by the last selected car.
        PersistentData.Instance.selectMode = SelectMode.intro;

        if (PersistentData.Instance.vehicles[indexC].customizations.owned)
        {
            SelectCar();
        }
        else
        {
            RevertCar();
        }

        pitchCamera.SetTarget(0, false, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, PersistentData.Instance.vehicles[indexC].positionShiftY);
    }

    void SelectCar()
    {
        // Persists only a car other than the saved one (browsing has already set selectedVehicle).
        if (CloudVariables.selectedVehicle != indexC)
        {
            PersistentData.Instance.selectedVehicle = indexC;
            PlayerPrefsObscured.SetInt("selectedVehicle", PersistentData.Instance.selectedVehicle);
            PlayerPrefsObscured.SetInt("indexCInternal", indexCInternal);

            if (PersistentData.Instance.selectMode == SelectMode.bodyColorSelection)
            {
                if (isBodyColorSelected)
                {
                    if (isItemOwned)
                    {
                        PersistentData.Instance.vehicles[indexC].customizations.isLastSelectionBodyColor = true;
                    }
                }
            }
            else if (PersistentData.Instance.selectMode == SelectMode.vinylSelection)
            {
                if (isVilynSelected)
                {
                    if (isItemOwned)
                    {
                        PersistentData.Instance.vehicles[indexC].customizations.isLastSelectionBodyColor = false;
                    }
                }
            }

            if (CloudVariables.selectedVehicle != indexC)
            {
                PersistentData.Instance.SaveLocalDataToCloud(-1, -1, -1, false);
            }
        }
    }

    void RevertCar()
    {
        // Looks up where the last selected car sits in vehiclesFree to restore the browsing
        // position. If it is not found, indexCInternal keeps its old value.
        indexC = PersistentData.Instance.selectedVehicle;

        for (i = 0; i < PersistentData.Instance.vehicles.Length; i++)
        {
            if (PersistentData.Instance.vehiclesFree[i] == indexC)
            {
                indexCInternal = i;
                PersistentData.Instance.indexCInternal = indexCInternal;
                break;
            }
        }

        // indexC now differs from the car on show, so ChangeCar's LoadCar respawns the saved one.
        ChangeCar();
    }

    private GameObject FindChildGOByName(GameObject parent, string name)
    {
        // Searches at most two levels: each direct child's name, then that child's own direct
        // children through Transform.Find. Returns null when nothing matches.
        foreach (Transform child in parent.transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }

            Transform result = child.Find(name);
            if (result != null)
            {
                return result.gameObject;
            }
        }

        return null;
    }

    public void OnLeftClick()
    {
        Debug.Log("OnLeftClick");
        if (PersistentData.Instance.selectMode == SelectMode.carSelection)
        {
            // Steps back through the browsing order with wrap-around; with 6 vehicles, position 0
            // goes to 5. It acts only in car-selection mode.
            indexCInternal--;
            if (indexCInternal < 0)
            {
                indexCInternal = PersistentData.Instance.vehicles.Length - 1;
            }

            PersistentData.Instance.indexCInternal = indexCInternal;
            indexC = PersistentData.Instance.vehiclesFree[indexCInternal];
            ChangeCar();
            // Dropping after the respawn lets the new car settle on the platform under physics.
            DropCar();
        }
    }

    public void OnRightClick()
    {
        Debug.Log("OnRightClick");
        if (PersistentData.Instance.selectMode == SelectMode.carSelection)
        {
            // Steps forward with wrap-around; with 6 vehicles, position 5 goes to 0.
            indexCInternal++;
            if (indexCInternal > PersistentData.Instance.vehicles.Length - 1)
            {
                indexCInternal = 0;
            }

            indexC = PersistentData.Instance.vehiclesFree[indexCInternal];
            PersistentData.Instance.indexCInternal = indexCInternal;
            ChangeCar();
            DropCar();
        }
    }

    public void EnableEnginePerformance()
    {
        // Engine-side upgrades use camera location 4; weight, suspension, shift time and weight
        // distribution use 5; camber, steering and tire type use 6.
        PersistentData.Instance.selectMode = SelectMode.engineSelection;
        pitchCamera.SetTarget(4, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void EnableTurboPerformance()
    {
        // The turbo screen opens if the drivetrain is already turbocharged or the car owns more
        // than one turbo entry; otherwise the turbo itself is offered for sale.
        if (drivetrain.turboCharged || PersistentData.Instance.vehicles[indexC].customizations.ownedTurboPerformances.Length > 1)
        {
            PersistentData.Instance.selectMode = SelectMode.turboSelection;
            pitchCamera.SetTarget(4, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
            customTuningPanel.SetActive(true);
            performanceMenu.SetActive(false);
            tuningMenu.SetActive(false);
        }
        else
        {
            isItemOwned = false;
            lockedItem = false;
            PersistentData.Instance.selectMode = SelectMode.turboPurchase;
            // The staged total becomes the turbo's price, which BuyItems then checks against cash.
            PersistentData.Instance.totalItemsPrice = PersistentData.Instance.vehicles[indexC].turboChargerCost;

            DialogManager.Instance.ShowDialogPanel("NOTURBO", PersistentData.Instance.totalItemsPrice.ToString(), string.Empty, string.Empty);

            DialogManager.Instance.SetOKButton(() =>
            {
                DialogManager.Instance.dialogPanel.SetActive(false);
                itemShoppingLists[5].SetActive(true);
                // The slot is switched to turboPurchase before BuyItems, so BuyItems takes the
                // turbo branch for it.
                itemShoppingLists[5].GetComponent<ItemData>().mode = SelectMode.turboPurchase;
                BuyItems();
                // A failed buy empties the slot too, so a later purchase does not fit the turbo.
                itemShoppingLists[5].SetActive(false);
            });

            DialogManager.Instance.SetCancelButton(() =>
            {
                DialogManager.Instance.dialogPanel.SetActive(false);
                PersistentData.Instance.totalItemsPrice = 0;
            });
        }
    }

    public void EnableFirmwarePerformance()
    {
        PersistentData.Instance.selectMode = SelectMode.firmwareSelection;
        pitchCamera.SetTarget(4, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void EnableAirIntakePerformance()
    {
        PersistentData.Instance.selectMode = SelectMode.airIntakeSelection;
        pitchCamera.SetTarget(4, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void EnableExhaustPerformance()
    {
        PersistentData.Instance.selectMode = SelectMode.exhaustSelection;
        pitchCamera.SetTarget(4, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void EnableWeightReduction()
    {
        PersistentData.Instance.selectMode = SelectMode.weightRedSelection;
        pitchCamera.SetTarget(5, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void EnableSuspHeight()
    {
        PersistentData.Instance.selectMode = SelectMode.suspHeightSelection;
        pitchCamera.SetTarget(5, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void EnableShiftTime()
    {
        PersistentData.Instance.selectMode = SelectMode.shiftTimeSelection;
        pitchCamera.SetTarget(5, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void EnableCamberSelect()
    {
        PersistentData.Instance.selectMode = SelectMode.camberSelection;
        pitchCamera.SetTarget(6, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void EnableSteeringAngle()
    {
        PersistentData.Instance.selectMode = SelectMode.steeringAngleSelection;
        pitchCamera.SetTarget(6, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void EnableTireType()
    {
        PersistentData.Instance.selectMode = SelectMode.tireTypeSelection;
        pitchCamera.SetTarget(6, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void EnableWeightDistr()
    {
        PersistentData.Instance.selectMode = SelectMode.weightDistrSelection;
        pitchCamera.SetTarget(5, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void EnableGearRatios()
    {
        // Gear ratios leave the camera where it is.
        PersistentData.Instance.selectMode = SelectMode.gearRatiosSelection;
    }

    public void OnSelectBodyColorClick()
    {
        PersistentData.Instance.selectMode = SelectMode.bodyColorSelection;
        // Body and vinyl screens use camera location 1, the rim screens 2 and tires 3.
        pitchCamera.SetTarget(1, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void OnSelectVinylClick()
    {
        PersistentData.Instance.selectMode = SelectMode.vinylSelection;
        pitchCamera.SetTarget(1, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void OnSelectRimsClick()
    {
        PersistentData.Instance.selectMode = SelectMode.rimSelection;
        pitchCamera.SetTarget(2, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void OnSelectRimsColorClick()
    {
        PersistentData.Instance.selectMode = SelectMode.rimColorSelection;
        pitchCamera.SetTarget(2, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    public void OnSelectTiresClick()
    {
        PersistentData.Instance.selectMode = SelectMode.tireSelection;
        pitchCamera.SetTarget(3, true, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, 0);
    }

    void UpdateCash(int cost)
    {
        // A missing cash sound is skipped; the cash display and save still happen.
        if (cashSound != null)
        {
            cashSound.Play();
        }

        if (!PersistentData.Instance.testMode)
        {
            // No lower bound is checked here: callers check the price against cash before calling.
            PersistentData.Instance.cash -= cost;
        }

        cash.text = PersistentData.Instance.cash.ToString();
        PlayerPrefsObscured.SetInt("cash", PersistentData.Instance.cash);
    }

    public void OnBuyCar()
    {
        // A paid-only car cannot be bought in the free version, so the full-version panel opens
        // instead.
        if (PersistentData.Instance.vehicles[indexC].onlyInPaidVersion && !PersistentData.Instance.paidVersion)
        {
            buyFullVersionPanel.SetActive(true);
        }
        else if (PersistentData.Instance.vehicles[indexC].cost <= PersistentData.Instance.cash || PersistentData.Instance.testMode)
        {
            // After charging, the car is marked owned, selected and saved locally and to the
            // cloud. ChangeCar then switches the buttons to the owned state; the car on show is
            // not respawned because its index has not changed.
            UpdateCash(PersistentData.Instance.vehicles[indexC].cost);
            PersistentData.Instance.vehicles[indexC].customizations.owned = true;
            PersistentData.Instance.selectedVehicle = indexC;
            PlayerPrefsObscured.SetInt("selectedVehicle", PersistentData.Instance.selectedVehicle);
            PlayerPrefsObscured.SetString("vehicle_" + indexC, "true");
            PersistentData.Instance.SaveLocalDataToCloud(indexC, -1, -1, false);
            ChangeCar();
        }
        else
        {
            DialogManager.Instance.ShowDialogPanel("NOTENOUGHCASH", PersistentData.Instance.vehicles[indexC].cost.ToString(), (PersistentData.Instance.vehicles[indexC].cost - PersistentData.Instance.cash).ToString(), string.Empty);

            DialogManager.Instance.SetOKButton(() =>
            {
                DialogManager.Instance.dialogPanel.SetActive(false);
                ShowIAPPanel();
            });

            DialogManager.Instance.SetCancelButton(() =>
            {
                DialogManager.Instance.dialogPanel.SetActive(false);
            });
        }
    }

    void ChangeCar()
    {
        bool visibility = true;
        // True when the car is owned or test mode is on.
        isItemOwned = PersistentData.Instance.vehicles[indexC].customizations.owned || PersistentData.Instance.testMode == visibility;
        pitchCamera.SetTarget(0, false, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, PersistentData.Instance.vehicles[indexC].positionShiftY);

        // An unowned car shows its price, while an owned car becomes the selected vehicle at once
        // during browsing.
        if (!isItemOwned)
        {
            carPrice.text = PersistentData.Instance.vehicles[indexC].cost.ToString();
        }
        else
        {
            PersistentData.Instance.selectedVehicle = indexC;
        }

        // Tuning and customization buttons appear only for usable cars, and the price tag and
        // locker only for cars not yet owned.
        carLocker.SetActive(!isItemOwned);
        buttonTuning.SetActive(isItemOwned);
        buttonCustomization.SetActive(isItemOwned);
        menuButtonsPanel.SetActive(isItemOwned); 
        carPrice.transform.parent.gameObject.SetActive(!isItemOwned);
        onlyInPaidVersionCar.SetActive(PersistentData.Instance.vehicles[indexC].onlyInPaidVersion && !PersistentData.Instance.paidVersion);
        LoadCar();
    }

    void LoadCar()
    {
        Debug.Log("Selected Vehicle " + indexC);
        // Respawns only when the index differs from the last spawned car; otherwise only the title
        // is refreshed.
        if (previousIndexC != indexC)
        {
            previousIndexC = indexC;
            if (PersistentData.Instance.currentVehicle != null)
            {
                Destroy(PersistentData.Instance.currentVehicle);
                PersistentData.Instance.currentVehicle = null;
            }

            // Usable cars load the prefab whose path ends in "_Garage"; paid-only cars in the free
            // version load the one ending in "_cover". For a prefabPath "P" these are "P_Garage"
            // and "P_cover".
            if (!PersistentData.Instance.vehicles[indexC].onlyInPaidVersion || PersistentData.Instance.paidVersion)
            {
                PersistentData.Instance.currentVehicle = Instantiate(Resources.Load(PersistentData.Instance.vehicles[indexC].prefabPath + "_Garage"), spawnPosition.transform.position, spawnPosition.transform.rotation) as GameObject;
            }
            else
            {
                PersistentData.Instance.currentVehicle = Instantiate(Resources.Load(PersistentData.Instance.vehicles[indexC].prefabPath + "_cover"), spawnPosition.transform.position, spawnPosition.transform.rotation) as GameObject;
            }

            PersistentData.Instance.currentVehicle.transform.parent = garage.transform;

            isOnlyInPaidVersion = PersistentData.Instance.vehicles[indexC].onlyInPaidVersion;
            carDynamics = PersistentData.Instance.currentVehicle.GetComponent<CarDynamics>();
            drivetrain = PersistentData.Instance.currentVehicle.GetComponent<Drivetrain>();
            rigidbody = PersistentData.Instance.currentVehicle.GetComponent<Rigidbody>();

            // With reflections off, OptionsManager updates the new car's setup right away.
            if (!PersistentData.Instance.reflections)
            {
                OptionsManager.Instance.UpdateCar();
            }

            // The stock values are captured from the fresh prefab before UpdateCar changes any of
            // them.
            LoadOriginalValues();

            // Cover cars only get their engine values; the full customization pass runs just for
            // usable cars.
            if (!PersistentData.Instance.vehicles[indexC].onlyInPaidVersion || PersistentData.Instance.paidVersion)
            {
                UpdateCar(true);
            }
            else
            {
                UpdateEngineValues();
            }

            // The specs panel reads the new drivetrain, so it is assigned before the panel is
            // redrawn.
            carSpecsManager.drivetrain = drivetrain;
            carSpecsManager.UpdateCarSpecsPanel(indexC);
            PersistentData.Instance.currentVehicle.SetActive(true);
        }

        itemName.text = PersistentData.Instance.vehicles[indexC].name;
    }

    public void UpdateCarSpecsPanel()
    {
        carSpecsManager.UpdateCarSpecsPanel(indexC);
    }

    void UpdateEngineValues()
    {
        PersistentData.Instance.UpdateEngine(drivetrain, indexC);
    }

    void UpdateCar(bool updateAllCar)
    {
        // The stored selections index the owned lists; the catalogue indexes are read out of those
        // entries.
        indexBodyColor = PersistentData.Instance.vehicles[indexC].customizations.ownedBodyColors[PersistentData.Instance.vehicles[indexC].customizations.selectedBodyColor].indexBodyColor;
        indexVinyl = PersistentData.Instance.vehicles[indexC].customizations.ownedVinyls[PersistentData.Instance.vehicles[indexC].customizations.selectedVinyl].indexVinyl;

        // Only one of body colour and vinyl is put back, chosen by the last look choice. With
        // updateAllCar false: a vinyl choice forces isBodyColorOwned true, so the colour is
        // skipped and the vinyl applied; a colour choice forces isVinylOwned true, so the colour
        // is applied and the vinyl skipped.
        if (!updateAllCar)
        {
            if (!PersistentData.Instance.vehicles[indexC].customizations.isLastSelectionBodyColor)
            {
                PersistentData.Instance.isBodyColorOwned = true;
            }
        }

        // With updateAllCar true the same rule holds while both flags are true, but a flag that is
        // false also gets its item applied.
        if (!PersistentData.Instance.isBodyColorOwned || PersistentData.Instance.vehicles[indexC].customizations.isLastSelectionBodyColor)
        {
            PersistentData.Instance.ChangeBodyColor(indexBodyColor, indexC);
        }

        // Once the saved state is applied, each ownership flag is set true, which tells
        // ManagePendingPurchase there is nothing previewed.
        PersistentData.Instance.isBodyColorOwned = true;

        if (!updateAllCar)
        {
            if (PersistentData.Instance.vehicles[indexC].customizations.isLastSelectionBodyColor)
            {
                PersistentData.Instance.isVinylOwned = true;
            }
        }

        if (!PersistentData.Instance.isVinylOwned || !PersistentData.Instance.vehicles[indexC].customizations.isLastSelectionBodyColor)
        {
            PersistentData.Instance.ChangeVinyl(indexVinyl, indexC);
        }

        PersistentData.Instance.isVinylOwned = true;

        indexRim = PersistentData.Instance.vehicles[indexC].customizations.ownedRims[PersistentData.Instance.vehicles[indexC].customizations.selectedRim].indexRim;

        // Rims, rim colour and tires are applied on a full update or when their flag shows an
        // unbought preview.
        if (updateAllCar || !PersistentData.Instance.isRimOwned)
        {
            PersistentData.Instance.ChangeRims(indexRim, indexC, false);
        }

        PersistentData.Instance.isRimOwned = true;

        string[] indexColors = PersistentData.Instance.vehicles[indexC].customizations.ownedRims[PersistentData.Instance.vehicles[indexC].customizations.selectedRim].indexColors.Split(',');
        // The selected colour is looked up in the rim's comma list; with "2,7" and
        // selectedRimColor 1 the colour index is 7.
        indexRimColor = int.Parse(indexColors[PersistentData.Instance.vehicles[indexC].customizations.ownedRims[PersistentData.Instance.vehicles[indexC].customizations.selectedRim].selectedRimColor]);

        if (updateAllCar || !PersistentData.Instance.isRimColorOwned)
        {
            PersistentData.Instance.ChangeRimsColor(indexRimColor);
        }

        PersistentData.Instance.isRimColorOwned = true;

        indexTire = PersistentData.Instance.vehicles[indexC].customizations.ownedTires[PersistentData.Instance.vehicles[indexC].customizations.selectedTire].indexTire;

        if (updateAllCar || !PersistentData.Instance.isTireOwned)
        {
            PersistentData.Instance.ChangeTiresCustomization(indexTire, indexC);
        }

        PersistentData.Instance.isTireOwned = true;

        PersistentData.Instance.isItemOwned = true;

        // Owned performance arrays can be empty, so each category is checked first. On a partial
        // update only the category of the current mode is applied again.
        if (PersistentData.Instance.vehicles[indexC].customizations.ownedEnginePerformances.Length != 0)
        {
            indexPerfEngine = PersistentData.Instance.vehicles[indexC].customizations.ownedEnginePerformances[PersistentData.Instance.vehicles[indexC].customizations.selectedEnginePerf].indexPerf;
            if (updateAllCar || PersistentData.Instance.selectMode == SelectMode.engineSelection)
            {
                PersistentData.Instance.ChangeEnginePerformance(indexPerfEngine, indexC);
            }
        }

        if (PersistentData.Instance.vehicles[indexC].customizations.ownedTurboPerformances.Length != 0)
        {
            indexPerfTurbo = PersistentData.Instance.vehicles[indexC].customizations.ownedTurboPerformances[PersistentData.Instance.vehicles[indexC].customizations.selectedTurboPerf].indexPerf;
            if (updateAllCar || PersistentData.Instance.selectMode == SelectMode.turboSelection)
            {
                PersistentData.Instance.ChangeTurboPerformance(indexPerfTurbo, indexC);
            }
        }

        if (PersistentData.Instance.vehicles[indexC].customizations.ownedFirmwarePerformances.Length != 0)
        {
            indexPerfFirmware = PersistentData.Instance.vehicles[indexC].customizations.ownedFirmwarePerformances[PersistentData.Instance.vehicles[indexC].customizations.selectedFirmwarePerf].indexPerf;
            if (updateAllCar || PersistentData.Instance.selectMode == SelectMode.firmwareSelection)
            {
                PersistentData.Instance.ChangeFirmwarePerformance(indexPerfFirmware, indexC);
            }
        }

        if (PersistentData.Instance.vehicles[indexC].customizations.ownedAirIntakePerformances.Length != 0)
        {
            indexPerfAirIntake = PersistentData.Instance.vehicles[indexC].customizations.ownedAirIntakePerformances[PersistentData.Instance.vehicles[indexC].customizations.selectedAirIntakePerf].indexPerf;
            if (updateAllCar || PersistentData.Instance.selectMode == SelectMode.airIntakeSelection)
            {
                PersistentData.Instance.ChangeAirIntakePerformance(indexPerfAirIntake, indexC);
            }
        }

        if (PersistentData.Instance.vehicles[indexC].customizations.ownedExhaustPerformances.Length != 0)
        {
            indexPerfExhaust = PersistentData.Instance.vehicles[indexC].customizations.ownedExhaustPerformances[PersistentData.Instance.vehicles[indexC].customizations.selectedExhaustPerf].indexPerf;
            if (updateAllCar || PersistentData.Instance.selectMode == SelectMode.exhaustSelection)
            {
                PersistentData.Instance.ChangeExhaustPerformance(indexPerfExhaust, indexC);
            }
        }

        // The engine is recomputed after every engine-side part and before the chassis parts.
        UpdateEngineValues();

        if (PersistentData.Instance.vehicles[indexC].customizations.ownedWeightRedPerformances.Length != 0)
        {
            indexPerfWeightRed = PersistentData.Instance.vehicles[indexC].customizations.ownedWeightRedPerformances[PersistentData.Instance.vehicles[indexC].customizations.selectedWeightRedPerf].indexPerf;
            if (updateAllCar || PersistentData.Instance.selectMode == SelectMode.weightRedSelection)
            {
                PersistentData.Instance.ChangeWeightRedPerformance(indexPerfWeightRed, indexC);
            }
        }

        if (PersistentData.Instance.vehicles[indexC].customizations.ownedSuspHeightPerformances.Length != 0)
        {
            indexPerfSuspHeight = PersistentData.Instance.vehicles[indexC].customizations.ownedSuspHeightPerformances[PersistentData.Instance.vehicles[indexC].customizations.selectedSuspHeightPerf].indexPerf;
            if (updateAllCar || PersistentData.Instance.selectMode == SelectMode.suspHeightSelection)
            {
                PersistentData.Instance.ChangeSuspHeightPerformance(indexPerfSuspHeight, indexC);
            }
        }

        // Wheel, tire and weight-distribution tuning use the car's stored factors and are applied
        // on every update, full or not.
        PersistentData.Instance.ApplyWheelTuning(carDynamics, indexC, PersistentData.Instance.vehicles[indexC].customizations.selectedFrontCamberFactor, PersistentData.Instance.vehicles[indexC].customizations.selectedRearCamberFactor, PersistentData.Instance.vehicles[indexC].customizations.selectedSteeringAngleFactor);
        PersistentData.Instance.ApplyTireTuning(carDynamics, indexC, false);
        PersistentData.Instance.ApplyWeightDistrTuning(carDynamics, indexC, PersistentData.Instance.vehicles[indexC].customizations.selectedWeightDistrFactor);

        // Selected gear i is passed as gear number i + 1; number 0 carries the final drive ratio.
        for (int i = 0; i < PersistentData.Instance.vehicles[indexC].customizations.selectedGearRatios.Length; i++)
        {
            PersistentData.Instance.ApplyGearRatiosTuning(drivetrain, indexC, i + 1, PersistentData.Instance.vehicles[indexC].customizations.selectedGearRatios[i]);
        }
        PersistentData.Instance.ApplyGearRatiosTuning(drivetrain, indexC, 0, PersistentData.Instance.vehicles[indexC].customizations.selectedFinalRatio);

        if (PersistentData.Instance.vehicles[indexC].customizations.ownedShiftTimePerformances.Length != 0)
        {
            indexPerfShiftTime = PersistentData.Instance.vehicles[indexC].customizations.ownedShiftTimePerformances[PersistentData.Instance.vehicles[indexC].customizations.selectedShiftTimePerf].indexPerf;
            if (updateAllCar || PersistentData.Instance.selectMode == SelectMode.shiftTimeSelection)
            {
                PersistentData.Instance.ChangeShiftTimePerformance(indexPerfShiftTime, indexC);
            }
        }
    }

    void LoadOriginalValues()
    {
        // Stock values are stored per vehicle so later tuning can be worked out from the
        // unmodified car. The Rigidbody is used without a check, while CarDynamics values are
        // skipped if that component is missing.
        PersistentData.Instance.vehicles[indexC].originalWeight = rigidbody.mass;

        if (carDynamics)
        {
            PersistentData.Instance.vehicles[indexC].originalFrontCamber = carDynamics.axles.frontAxle.camber;
            PersistentData.Instance.vehicles[indexC].originalRearCamber = carDynamics.axles.rearAxle.camber;
            PersistentData.Instance.vehicles[indexC].originalSuspHeight = carDynamics.axles.frontAxle.suspensionTravel;
            PersistentData.Instance.vehicles[indexC].originalSteeringAngle = carDynamics.axles.frontAxle.maxSteeringAngle;
            PersistentData.Instance.vehicles[indexC].originalFrontForwardGrip = carDynamics.axles.frontAxle.forwardGripFactor;
            PersistentData.Instance.vehicles[indexC].originalFrontSidewaysGrip = carDynamics.axles.frontAxle.sidewaysGripFactor;
            PersistentData.Instance.vehicles[indexC].originalRearForwardGrip = carDynamics.axles.rearAxle.forwardGripFactor;
            PersistentData.Instance.vehicles[indexC].originalRearSidewaysGrip = carDynamics.axles.rearAxle.sidewaysGripFactor;
            PersistentData.Instance.vehicles[indexC].originalRearWheelsScale = carDynamics.axles.rearAxle.wheels[0].model.transform.localScale;
            PersistentData.Instance.vehicles[indexC].originalFrontWheelsScale = carDynamics.axles.frontAxle.wheels[0].model.transform.localScale;
            PersistentData.Instance.vehicles[indexC].originalWeightDistr = carDynamics.zlocalPosition;
            PersistentData.Instance.vehicles[indexC].originalFrontForwardGrip = carDynamics.axles.frontAxle.forwardGripFactor;
            PersistentData.Instance.vehicles[indexC].originalFrontSidewaysGrip = carDynamics.axles.frontAxle.sidewaysGripFactor;
            PersistentData.Instance.vehicles[indexC].originalRearForwardGrip = carDynamics.axles.rearAxle.forwardGripFactor;
            PersistentData.Instance.vehicles[indexC].originalRearSidewaysGrip = carDynamics.axles.rearAxle.sidewaysGripFactor;
            PersistentData.Instance.vehicles[indexC].originalRearWheelsScale = carDynamics.axles.rearAxle.wheels[0].model.transform.localScale;
            PersistentData.Instance.vehicles[indexC].originalFrontWheelsScale = carDynamics.axles.frontAxle.wheels[0].model.transform.localScale;
        }

        // The first two drivetrain ratios are left out; an 8-entry gearRatios array stores 6
        // forward ratios. Fewer than two entries would give a negative array size.
        PersistentData.Instance.vehicles[indexC].originalGearRatios = new float[drivetrain.gearRatios.Length - 2];

        for (int i = 2; i < drivetrain.gearRatios.Length; i++)
        {
            PersistentData.Instance.vehicles[indexC].originalGearRatios[i - 2] = drivetrain.gearRatios[i];
        }

        PersistentData.Instance.vehicles[indexC].originalFinalRatio = drivetrain.finalDriveRatio;
        PersistentData.Instance.vehicles[indexC].originalShiftTime = drivetrain.shiftTime;
    }

    void SaveLocalCarProfile()
    {
        // Writes every selection of the current car under keys of the form
        // "vehicle_<indexC>_<name>", so each car keeps its own setup.
        PlayerPrefsObscured.SetInt("selectedVehicle", PersistentData.Instance.selectedVehicle);
        PlayerPrefsObscured.SetInt("indexCInternal", indexCInternal);
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedBodyColor", PersistentData.Instance.vehicles[indexC].customizations.selectedBodyColor);
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedVinyl", PersistentData.Instance.vehicles[indexC].customizations.selectedVinyl);
        PlayerPrefsObscured.SetString("vehicle_" + indexC + "_isLastSelectionBodyColor", string.Empty + PersistentData.Instance.vehicles[indexC].customizations.isLastSelectionBodyColor.ToString().ToLower());
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedRim", PersistentData.Instance.vehicles[indexC].customizations.selectedRim);

        // Rim colour selections are stored per owned rim, keyed by the rim's catalogue index, not
        // its owned position.
        for (int i = 0; i < PersistentData.Instance.vehicles[indexC].customizations.ownedRims.Length; i++)
        {
            PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_indexRim_" + PersistentData.Instance.vehicles[indexC].customizations.ownedRims[i].indexRim + "_selectedRimColor", PersistentData.Instance.vehicles[indexC].customizations.ownedRims[i].selectedRimColor);
        }

        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedTire", PersistentData.Instance.vehicles[indexC].customizations.selectedTire);
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedEnginePerf", PersistentData.Instance.vehicles[indexC].customizations.selectedEnginePerf);
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedTurboPerf", PersistentData.Instance.vehicles[indexC].customizations.selectedTurboPerf);
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedFirmwarePerf", PersistentData.Instance.vehicles[indexC].customizations.selectedFirmwarePerf);
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedAirIntakePerf", PersistentData.Instance.vehicles[indexC].customizations.selectedAirIntakePerf);
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedExhaustPerf", PersistentData.Instance.vehicles[indexC].customizations.selectedExhaustPerf);
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedWeightRedPerf", PersistentData.Instance.vehicles[indexC].customizations.selectedWeightRedPerf);
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedSuspHeightPerf", PersistentData.Instance.vehicles[indexC].customizations.selectedSuspHeightPerf);
        PlayerPrefsObscured.SetFloat("vehicle_" + indexC + "_selectedFrontCamberFactor", PersistentData.Instance.vehicles[indexC].customizations.selectedFrontCamberFactor);
        PlayerPrefsObscured.SetFloat("vehicle_" + indexC + "_selectedRearCamberFactor", PersistentData.Instance.vehicles[indexC].customizations.selectedRearCamberFactor);
        PlayerPrefsObscured.SetFloat("vehicle_" + indexC + "_selectedSteeringAngleFactor", PersistentData.Instance.vehicles[indexC].customizations.selectedSteeringAngleFactor);
        PlayerPrefsObscured.SetFloat("vehicle_" + indexC + "_selectedWeightDistrFactor", PersistentData.Instance.vehicles[indexC].customizations.selectedWeightDistrFactor);

        // Ratios are written in the invariant culture that PersistentData parses them with, joined
        // with commas and no trailing comma, e.g. "3.2,2.1,1.5". An empty array
        // gives an empty string.
        string gearRatios = string.Empty;

        for (int i = 0; i < PersistentData.Instance.vehicles[indexC].customizations.selectedGearRatios.Length; i++)
        {
            if (i != PersistentData.Instance.vehicles[indexC].customizations.selectedGearRatios.Length - 1)
            {
                gearRatios += PersistentData.Instance.vehicles[indexC].customizations.selectedGearRatios[i].ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                gearRatios += PersistentData.Instance.vehicles[indexC].customizations.selectedGearRatios[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        PlayerPrefsObscured.SetString("vehicle_" + indexC + "_selectedGearRatios", gearRatios);
        PlayerPrefsObscured.SetFloat("vehicle_" + indexC + "_selectedFinalRatio", PersistentData.Instance.vehicles[indexC].customizations.selectedFinalRatio);
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedShiftTimePerf", PersistentData.Instance.vehicles[indexC].customizations.selectedShiftTimePerf);
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedTireTypeIndex", PersistentData.Instance.vehicles[indexC].customizations.selectedTireTypeIndex);
        // All writes above are flushed with one save.
        PlayerPrefsObscured.Save();
    }

    void UpdateNonConsumableButton(GameObject source, bool purchased)
    {
        Debug.Log("UpdateNonConsumableButton");
        // Looks only at direct children: the buy button shows while the item is not purchased and
        // the purchased badge shows once it is. Children with other tags are left alone.
        foreach (Transform t in source.transform)
        {
            if (t.gameObject.tag == "Non_Consumable_Button")
            {
                t.gameObject.SetActive(!purchased);
            }
            else if (t.gameObject.tag == "Non_Consumable_Purchased")
            {
                t.gameObject.SetActive(purchased);
            }
        }
    }

    public void UpdateIAPPanel()
    {
        // The track or career panel is hidden so the in-app purchase panel shows alone;
        // OnGoBackIAPPanel shows it again.
        if (PersistentData.Instance.selectMode == SelectMode.trackSelection)
        {
            trackSelectionPanel.SetActive(false);
        }
        else if (PersistentData.Instance.selectMode == SelectMode.careerSelection)
        {
            careerPanel.SetActive(false);
        }

        // Ownership is refreshed from PersistentData before the buttons are drawn.
        PersistentData.Instance.UpdateNonConsumables();
        UpdateNonConsumableButton(IAPFacebook, PersistentData.Instance.facebook500);
        UpdateNonConsumableButton(IAPDoubleCash, PersistentData.Instance.doubleCash);
        UpdateNonConsumableButton(IAPRemoveAds, PersistentData.Instance.removeAds);
    }

    public void ShowIAPPanel()
    {
        UpdateIAPPanel();
        IAPPanel.SetActive(true);
    }

    public void EnableTrackSelection()
    {
        // The current mode is remembered so the back handler can return to it, and career mode is
        // turned off for a free track choice.
        previousMode = PersistentData.Instance.selectMode;

        PersistentData.Instance.careerMode = false;
        PersistentData.Instance.selectMode = SelectMode.trackSelection;
    }

    public void EnableCareerSelection()
    {
        previousMode = PersistentData.Instance.selectMode;

        // Career selection always uses drift races.
        PersistentData.Instance.careerMode = true;
        PersistentData.Instance.raceMode = RaceMode.driftRace;
        PersistentData.Instance.selectMode = SelectMode.careerSelection;
    }

    public void OnGoBackIAPPanel()
    {
        // Each back handler below brings back the panel of the current selection mode. Otherwise
        // it shows the garage again, plus the options button if the mode is intro.
        if (PersistentData.Instance.selectMode == SelectMode.trackSelection)
        {
            trackSelectionPanel.SetActive(true);
        }
        else if (PersistentData.Instance.selectMode == SelectMode.careerSelection)
        {
            careerPanel.SetActive(true);
        }
        else
        {
            if (PersistentData.Instance.selectMode == SelectMode.intro)
            {
                buttonOptions.gameObject.SetActive(true);
            }

            garage.SetActive(true);
        }
    }

    public void OnGoBackPlayerProfilePanel()
    {
        if (PersistentData.Instance.selectMode == SelectMode.trackSelection)
        {
            trackSelectionPanel.SetActive(true);
        }
        else if (PersistentData.Instance.selectMode == SelectMode.careerSelection)
        {
            careerPanel.SetActive(true);
        }
        else
        {
            if (PersistentData.Instance.selectMode == SelectMode.intro)
            {
                buttonOptions.gameObject.SetActive(true);
            }

            garage.SetActive(true);
        }
    }

    public void OnGoBackBuyFullVersionPanel()
    {
        if (PersistentData.Instance.selectMode == SelectMode.trackSelection)
        {
            trackSelectionPanel.SetActive(true);
        }
        else if (PersistentData.Instance.selectMode == SelectMode.careerSelection)
        {
            careerPanel.SetActive(true);
        }
        else
        {
            if (PersistentData.Instance.selectMode == SelectMode.intro)
            {
                buttonOptions.gameObject.SetActive(true);
            }

            garage.SetActive(true);
        }
    }

    public void OnGoBackTrackSelectionPanel()
    {
        // In career mode the career panel comes back; otherwise the remembered mode decides
        // between intro and car selection.
        if (PersistentData.Instance.careerMode)
        {
            careerPanel.SetActive(true);
        }
        else
        {
            if (previousMode == SelectMode.intro)
            {
                buttonOptions.gameObject.SetActive(true);
                PersistentData.Instance.selectMode = SelectMode.intro;
            }
            else
            {
                PersistentData.Instance.selectMode = SelectMode.carSelection;
            }

            garage.SetActive(true);
        }
    }

    public void OnGoBackCareerSelection()
    {
        // Leaving career selection turns career mode off before the remembered mode decides where
        // to return.
        PersistentData.Instance.careerMode = false;

        if (previousMode == SelectMode.intro)
        {
            buttonOptions.gameObject.SetActive(true);
            PersistentData.Instance.selectMode = SelectMode.intro;
        }
        else
        {
            PersistentData.Instance.selectMode = SelectMode.carSelection;
        }

        garage.SetActive(true);
    }

    public void EnablePerformanceSelection()
    {
        PersistentData.Instance.selectMode = SelectMode.performanceSelection;
        pitchCamera.SetTarget(0, false, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, PersistentData.Instance.vehicles[indexC].positionShiftY);
        // SetTarget has just made location 0 active, so dragging is turned off there for the
        // performance screen; EnableTuningSelection turns it back on.
        pitchCamera.cameraLocations[pitchCamera.activeLocation].isDraggingEnabled = false;
    }

    public void EnableTuningSelection()
    {
        PersistentData.Instance.selectMode = SelectMode.tuningSelection;
        pitchCamera.SetTarget(0, false, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, PersistentData.Instance.vehicles[indexC].positionShiftY);
        pitchCamera.cameraLocations[pitchCamera.activeLocation].isDraggingEnabled = true;
    }

    public void EnableCustomizationSelection()
    {
        PersistentData.Instance.selectMode = SelectMode.customizationSelection;
        pitchCamera.SetTarget(0, false, null, PersistentData.Instance.vehicles[indexC].positionShiftZ, PersistentData.Instance.vehicles[indexC].positionShiftY);
    }

    public void EnableCarSelection()
    {
        Debug.Log("EnableCarSelection");
        PersistentData.Instance.selectMode = SelectMode.carSelection;
        pitchCamera.cameraLocations[pitchCamera.activeLocation].isDraggingEnabled = true;
        itemName.text = PersistentData.Instance.vehicles[indexC].name;

        // The turbo-disabled setting is saved and synced only when isSelectionChanged is set.
        if (isSelectionChanged)
        {
            PlayerPrefsObscured.SetString("vehicle_" + indexC + "_isTurboDisabled_", PersistentData.Instance.vehicles[indexC].customizations.isTurboDisabled.ToString().ToLower());
            PersistentData.Instance.SaveLocalDataToCloud(indexC, -1, -1, false);
        }

        isSelectionChanged = false;
        // The car on show counts as loaded, so a later LoadCar for the same index does not respawn
        // it.
        previousIndexC = indexC;
    }

    void MakeAllChampGold() //deprecated
    {
        // Sets every track medal and every championship cup to gold, in memory only; nothing is
        // saved here.
        for (i = 0; i < PersistentData.Instance.championships.Length; i++)
        {
            for (j = 0; j < PersistentData.Instance.championships[i].tracks.Length; j++)
            {
                PersistentData.Instance.championships[i].tracks[j].medal = Championship.Medal.gold;
            }
            PersistentData.Instance.championships[i].cup = Championship.Medal.gold;
        }
    }

    public void OnPlayerNameSubmit()
    {
        // An empty name is ignored. Otherwise the name updates both labels, PlayerPrefs and the
        // cloud variable, and cloud storage is saved.
        if (playerNamePlayerProfile.text != string.Empty)
        {
            playerName.text = PersistentData.Instance.playerName = playerNamePlayerProfile.text;
            PlayerPrefs.SetString("playerName", PersistentData.Instance.playerName.ToString());
            PlayerPrefs.Save();
            CloudVariables.playerName = PersistentData.Instance.playerName;
            Cloud.Storage.Save();
        }
    }

    void DropCar()
    {
        // Nothing is dropped before the first car spawns or for cover cars. Otherwise physics
        // takes over with the car placed 0.1 units above the spawn point along its up axis.
        if (rigidbody != null)
        {
            if (!PersistentData.Instance.vehicles[indexC].onlyInPaidVersion || PersistentData.Instance.paidVersion)
            {
                rigidbody.isKinematic = false;
                PersistentData.Instance.currentVehicle.transform.position = spawnPosition.transform.position + 0.1f * spawnPosition.transform.up;
            }
        }
    }

    public void OnBuy500kCoinsClick()
    {
        DialogManager.Instance.ShowDialogPanel("PLEASEWAIT", string.Empty, string.Empty, string.Empty);
        // Each coin pack starts the purchase of a fixed entry in Unibiller.AllPurchasableItems,
        // entries 0 to 4 here and 5 and 6 below, so the configured item order has to match. These
        // methods only start the purchase after showing a wait dialog.
        Unibiller.initiatePurchase(Unibiller.AllPurchasableItems[0]);
    }

    public void OnBuy2MCoinsClick()
    {
        DialogManager.Instance.ShowDialogPanel("PLEASEWAIT", string.Empty, string.Empty, string.Empty);
        Unibiller.initiatePurchase(Unibiller.AllPurchasableItems[1]);
    }

    public void OnBuy5MCoinsClick()
    {
        DialogManager.Instance.ShowDialogPanel("PLEASEWAIT", string.Empty, string.Empty, string.Empty);
        Unibiller.initiatePurchase(Unibiller.AllPurchasableItems[2]);
    }

    public void OnBuy15MCoinsClick()
    {
        DialogManager.Instance.ShowDialogPanel("PLEASEWAIT", string.Empty, string.Empty, string.Empty);
        Unibiller.initiatePurchase(Unibiller.AllPurchasableItems[3]);
    }

    public void OnBuy30MCoinsClick()
    {
        DialogManager.Instance.ShowDialogPanel("PLEASEWAIT", string.Empty, string.Empty, string.Empty);
        Unibiller.initiatePurchase(Unibiller.AllPurchasableItems[4]);
    }

    public void OnBuyDoubleCashClick()
    {
        // Double cash and remove ads are one-time items, so a repeat tap after purchase does
        // nothing.
        if (!PersistentData.Instance.doubleCash)
        {
            DialogManager.Instance.ShowDialogPanel("PLEASEWAIT", string.Empty, string.Empty, string.Empty);
            Unibiller.initiatePurchase(Unibiller.AllPurchasableItems[5]);
        }
    }

    public void OnBuyRemoveAdsClick()
    {
        if (!PersistentData.Instance.removeAds)
        {
            DialogManager.Instance.ShowDialogPanel("PLEASEWAIT", string.Empty, string.Empty, string.Empty);
            Unibiller.initiatePurchase(Unibiller.AllPurchasableItems[6]);
        }
    }

    public void OnRestorePurchasesClick()
    {
        DialogManager.Instance.ShowDialogPanel("PLEASEWAIT", string.Empty, string.Empty, string.Empty);
        // Asks the billing library to restore earlier purchases, after showing a wait dialog.
        Unibiller.restoreTransactions();
    }


    public void OnFacebookClick()
    {
        // The page is opened and the reward coroutine started only while the reward has not been
        // granted.
        if (!PersistentData.Instance.facebook500)
        {
            Application.OpenURL("https://social.example/pages/game-page");
            StartCoroutine(UpdateFacebook500());
        }
    }

    IEnumerator UpdateFacebook500()
    {
        // The reward is granted after a fixed two-second wait once the page is opened, once even
        // when a second tap during the wait started a second wait.
        yield return new WaitForSeconds(2f);

        // Checked again after the wait, so a reward granted in the meantime is not paid twice.
        if (PersistentData.Instance.facebook500)
        {
            yield break;
        }

        // The 500 cash is saved to the obscured store and the granted flag to PlayerPrefs, then
        // the button turns to purchased and the state is synced to the cloud.
        PersistentData.Instance.cash += 500;
        cash.text = PersistentData.Instance.cash.ToString();
        PlayerPrefsObscured.SetInt("cash", PersistentData.Instance.cash);
        PlayerPrefsObscured.Save();
        PlayerPrefs.SetString("facebook500", "true");
        PlayerPrefs.Save();
        PersistentData.Instance.facebook500 = true;
        UpdateNonConsumableButton(IAPFacebook, PersistentData.Instance.facebook500);
        PersistentData.Instance.SaveLocalDataToCloud(-1, -1, -1, false);
    }

    public void OnFullVersionClick()
    {
        Debug.Log("OnFullVersionClick");
        // Opens the full version's store page.
        string fullVersionURL = "https://store.example/apps/details?id=com.example.fullversion";

        Application.OpenURL(fullVersionURL);
    }

    public void OnPrivacyClick()
    {
        // Opens the privacy policy page.
        Application.OpenURL("https://privacy.example/privacy-policy.html");
    }

    void OnRateClick()
    {
        // Calls the UniRate method named "UniRateUserWantToRate" on its GameObject through
        // SendMessage.
        UniRate.Instance.SendMessage("UniRateUserWantToRate");
    }
}
