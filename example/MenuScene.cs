// Build scene 1, the menu: the garage with its camera, MenuManager, and the menu's panels and lists with the button
// wiring that the Inspector holds in Unity (each button runs its handler and shows or hides its panels).
// Buttons are named "Btn_..." so a host can press them by name.
using SleekRender;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Builds build scene 1, the menu. Host.Start registers Build as the builder for that scene index
/// through Engine.RegisterScene.
/// </summary>
public static class MenuScene
{
	/// <summary>
	/// Build wires every reference it knows by hand and only at the end calls Kit.Widgets and
	/// Host.Fill. Those two calls only touch references that are still null. If they ran earlier,
	/// Fill could hand fields shared found objects or blank objects in place of the widgets built
	/// here.
	/// </summary>
	public static void Build()
	{
		// The camera comes first so that PitchCamera starts before MenuManager moves it, and MenuManager second:
		// its Awake creates the persistent objects that the other components of this scene read.
		GameObject cam = Kit.Go("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 1.2f, -6f);
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		cam.AddComponent<SleekRenderPostProcess>();
		// Apply may overwrite any serialised field from Data/PitchCamera.json. currentTarget is
		// assigned after it, so the new CameraTarget object wins over whatever the JSON holds.
		PitchCamera pitch = Host.Apply(cam.AddComponent<PitchCamera>());
		pitch.currentTarget = Kit.Go("CameraTarget");

		MenuManager m = Kit.Add<MenuManager>("MenuManager", null);
		// Kit.Clip makes clips of seconds × 44100 samples: the intro is 441000 samples, the loop
		// 1323000 and the cash sound 44100.
		m.menuMusicIntro = Music("MusicIntro", m.transform, 10f);
		m.menuMusicLoop = Music("MusicLoop", m.transform, 30f);
		m.cashSound = Music("CashSound", m.transform, 1f);
		Kit.Add<Light>("Directional Light", null).shadows = LightShadows.Soft;

		m.garage = Kit.Go("Garage");
		m.rotatingPlatform = Kit.Go("RotatingPlatform", m.garage.transform).transform;
		// The platform's collider is 0.2 high and centred on the object.
		m.rotatingPlatform.gameObject.AddComponent<BoxCollider>().size = new Vector3(6f, 0.2f, 6f);
		// Lowering the platform by 0.1 puts the collider's top face at y = 0 of the garage, so a
		// car dropped from SpawnPosition lands on that plane.
		m.rotatingPlatform.localPosition = new Vector3(0f, -0.1f, 0f);
		m.spawnPosition = Kit.Go("SpawnPosition", m.garage.transform);

		// The canvas root gets only a RectTransform; every panel and button below hangs from it,
		// so the Fill call at the end reaches all of them.
		Transform canvas = Kit.Go("Canvas").AddComponent<RectTransform>();
		GameObject initial = m.InitialMenu = Kit.Go("InitialMenu", canvas);
		// Only InitialMenu starts active; the menus and panels from here on start hidden until a
		// button's Kit.Show or Open switches them on.
		GameObject select = m.selectMenu = Kit.Go("SelectMenu", canvas, false);
		GameObject custom = m.customizationsMenu = Kit.Go("CustomizationsMenu", canvas, false);
		GameObject tuning = m.tuningMenu = Kit.Go("TuningMenu", canvas, false);
		// Performance, handling and transmission are children of the tuning menu, so they can only
		// be seen while tuning itself is active.
		GameObject performance = m.performanceMenu = Kit.Go("PerformanceMenu", tuning.transform, false);
		GameObject handling = m.handlingMenu = Kit.Go("HandlingMenu", tuning.transform, false);
		GameObject transmission = m.transmissionMenu = Kit.Go("TransmissionMenu", tuning.transform, false);
		GameObject panel = m.customTuningPanel = Kit.Go("CustomTuningPanel", canvas, false);
		GameObject arrows = m.buttonsArrow = Kit.Go("ButtonsArrow", canvas, false);
		GameObject career = m.careerPanel = Kit.Go("CareerPanel", canvas, false);
		GameObject tracks = m.trackSelectionPanel = Kit.Go("TrackSelectionPanel", canvas, false);
		// RaceModePanel, FlagSelectionPanel and LeaderboardPanel are not set on MenuManager; they
		// live only in these locals, for the button wiring and the list controllers below.
		GameObject raceMode = Kit.Go("RaceModePanel", canvas, false);
		GameObject profile = m.PlayerProfilePanel = Kit.Go("PlayerProfilePanel", canvas, false);
		GameObject iap = m.IAPPanel = Kit.Go("IAPPanel", canvas, false);
		GameObject fullVersion = m.buyFullVersionPanel = Kit.Go("BuyFullVersionPanel", canvas, false);
		GameObject flags = Kit.Go("FlagSelectionPanel", canvas, false);
		GameObject leaderboard = Kit.Go("LeaderboardPanel", canvas, false);
		// A local copy of m.garage, so the closures below capture this object rather than reading
		// the field at click time.
		GameObject garage = m.garage;

		// Top bar and car selection parts.
		m.playerName = Kit.Text("PlayerName", canvas);
		m.cash = Kit.Text("Cash", canvas);
		m.flagMain = Kit.Add<Image>("FlagMain", canvas);
		m.flagMain.sprite = new Sprite { name = "XX" };
		m.itemName = Kit.Text("ItemName", canvas);
		m.carLocker = Kit.Go("CarLocker", canvas, false);
		m.onlyInPaidVersionCar = Kit.Go("OnlyInPaidVersionCar", canvas, false);
		// The price text sits in CarPriceBox, which starts inactive; Btn_BuyCar is put in the same
		// box, so showing or hiding the box also shows or hides the buy button.
		m.carPrice = Kit.Text("CarPrice", Kit.Go("CarPriceBox", canvas, false).transform);
		m.buttonOptions = Kit.Button("Btn_Options", canvas);
		m.adSampleTexture = Kit.Go("AdSampleTexture", canvas, false);

		// Kit.Button adds listeners in argument order, so EnableCarSelection runs while
		// InitialMenu is still active and the Show calls follow it.
		Kit.Button("Btn_Garage", initial.transform, () => m.EnableCarSelection(), Kit.Show(initial, false), Kit.Show(select, true), Kit.Show(arrows, true));
		// The lambda reads m.buttonOptions when it is clicked, so it hides whichever button the
		// field holds at that moment.
		UnityAction hideGarage = () => { garage.SetActive(false); m.buttonOptions.gameObject.SetActive(false); };
		Kit.Button("Btn_QuickRace", initial.transform, () => m.EnableTrackSelection(), hideGarage, Kit.Show(tracks, true));
		Kit.Button("Btn_Career", initial.transform, () => m.EnableCareerSelection(), hideGarage, Kit.Show(career, true));
		Kit.Button("Btn_Profile", canvas, () => m.UpdatePlayerProfilePanel(), hideGarage, Kit.Show(profile, true));
		// No Kit.Show is attached for the IAP panel here; this button only calls ShowIAPPanel and
		// hides the garage.
		Kit.Button("Btn_Shop", canvas, () => m.ShowIAPPanel(), hideGarage);
		Kit.Button("Btn_Leaderboard", initial.transform, hideGarage, Kit.Show(leaderboard, true));
		Kit.Button("Btn_Flag", canvas, Kit.Show(flags, true));
		Kit.Button("Btn_Left", arrows.transform, () => m.OnLeftClick());
		Kit.Button("Btn_Right", arrows.transform, () => m.OnRightClick());

		m.menuButtonsPanel = Kit.Go("MenuButtonsPanel", select.transform);
		m.buttonCustomization = Kit.Button("Btn_Customization", m.menuButtonsPanel.transform, () => m.EnableCustomizationSelection(),
			Kit.Show(select, false), Kit.Show(arrows, false), Kit.Show(custom, true)).gameObject;
		m.buttonTuning = Kit.Button("Btn_Tuning", m.menuButtonsPanel.transform, () => m.EnableTuningSelection(),
			Kit.Show(select, false), Kit.Show(arrows, false), Kit.Show(tuning, true)).gameObject;
		Kit.Button("Btn_BuyCar", m.carPrice.transform.parent, () => m.OnBuyCar());
		Kit.Button("Btn_BackCarSelection", select.transform, () => m.OnGoBackCarSelection(), Kit.Show(select, false), Kit.Show(arrows, false), Kit.Show(initial, true));
		Kit.Button("Btn_RotatePress", canvas, () => m.OnRotatePress());
		Kit.Button("Btn_RotateRelease", canvas, () => m.OnRotateRelease());

		CarSpecsManager specs = Kit.Add<CarSpecsManager>("CarSpecsPanel", canvas);
		// Widgets gives the specs panel's null UI references their own children before MenuManager
		// receives the panel.
		Kit.Widgets(specs, specs.transform);
		m.carSpecsManager = specs;

		// The custom tuning panel: the item list and the tuning panels; each menu button shows the part it needs.
		GameObject itemList = Kit.Go("ItemList", panel.transform);
		// The item list is a 600 × 600 scroller inside the custom tuning panel; its cells come
		// from the ItemCellView prefab that Prefabs registers.
		ItemScrollerController items = Scroller<ItemScrollerController>(itemList, 600f);
		items.itemCellViewPrefab = Cell<ItemCellView>("ItemCellView");
		items.menuManager = m;
		CamberPanelManager camber = Kit.Add<CamberPanelManager>("CamberPanel", panel.transform, false);
		SteerigAngleManager steering = Kit.Add<SteerigAngleManager>("SteeringAnglePanel", panel.transform, false);
		TireTypeManager tireType = Kit.Add<TireTypeManager>("TireTypePanel", panel.transform, false);
		WeightDistributionManager weight = Kit.Add<WeightDistributionManager>("WeightDistrPanel", panel.transform, false);
		GearRatiosManager gears = Kit.Add<GearRatiosManager>("GearRatiosPanel", panel.transform, false);
		// Open relies on this array: exactly one of these six parts is active after any Open call.
		GameObject[] parts = { itemList, camber.gameObject, steering.gameObject, tireType.gameObject, weight.gameObject, gears.gameObject };
		// Open builds a listener rather than running one. For example, Open(camber.gameObject,
		// handling) leaves CamberPanel as the only active part, hides the handling, tuning and
		// customisation menus, and shows CustomTuningPanel.
		UnityAction Open(GameObject part, GameObject from) => () =>
		{
			foreach (GameObject p in parts) p.SetActive(p == part);
			from.SetActive(false);
			tuning.SetActive(false);
			custom.SetActive(false);
			panel.SetActive(true);
		};
		// This back button only calls MenuManager; it changes no visibility itself.
		Kit.Button("Btn_BackCustomTuning", panel.transform, () => m.OnGoBackCustomTuningPanel());

		Kit.Button("Btn_BodyColor", custom.transform, () => m.OnSelectBodyColorClick(), Open(itemList, custom));
		Kit.Button("Btn_Vinyl", custom.transform, () => m.OnSelectVinylClick(), Open(itemList, custom));
		Kit.Button("Btn_Rims", custom.transform, () => m.OnSelectRimsClick(), Open(itemList, custom));
		Kit.Button("Btn_RimsColor", custom.transform, () => m.OnSelectRimsColorClick(), Open(itemList, custom));
		Kit.Button("Btn_Tires", custom.transform, () => m.OnSelectTiresClick(), Open(itemList, custom));
		// The customisation and tuning back buttons both pass 3 to ManagePendingPurchase and
		// change no visibility here.
		Kit.Button("Btn_BackCustomizations", custom.transform, () => m.ManagePendingPurchase(3));

		// Menu switches among the three tuning submenus only: the chosen one on, the other two
		// off. The tuning menu's own state is left as it is.
		UnityAction Menu(GameObject sub) => () => { performance.SetActive(sub == performance); handling.SetActive(sub == handling); transmission.SetActive(sub == transmission); };
		Kit.Button("Btn_Performance", tuning.transform, () => m.EnablePerformanceSelection(), Menu(performance));
		Kit.Button("Btn_Handling", tuning.transform, () => m.EnableTuningSelection(), Menu(handling));
		Kit.Button("Btn_Transmission", tuning.transform, () => m.EnableTuningSelection(), Menu(transmission));
		Kit.Button("Btn_BackTuning", tuning.transform, () => m.ManagePendingPurchase(3));
		Kit.Button("Btn_Engine", performance.transform, () => m.EnableEnginePerformance(), Open(itemList, performance));
		// The turbo button opens the list itself when the car has a turbo, else offers the turbo kit.
		Kit.Button("Btn_Turbo", performance.transform, () => { foreach (GameObject p in parts) p.SetActive(p == itemList); }, () => m.EnableTurboPerformance());
		Kit.Button("Btn_Firmware", performance.transform, () => m.EnableFirmwarePerformance(), Open(itemList, performance));
		Kit.Button("Btn_AirIntake", performance.transform, () => m.EnableAirIntakePerformance(), Open(itemList, performance));
		Kit.Button("Btn_Exhaust", performance.transform, () => m.EnableExhaustPerformance(), Open(itemList, performance));
		Kit.Button("Btn_WeightReduction", handling.transform, () => m.EnableWeightReduction(), Open(itemList, handling));
		Kit.Button("Btn_SuspHeight", handling.transform, () => m.EnableSuspHeight(), Open(itemList, handling));
		Kit.Button("Btn_Camber", handling.transform, () => m.EnableCamberSelect(), Open(camber.gameObject, handling));
		Kit.Button("Btn_SteeringAngle", handling.transform, () => m.EnableSteeringAngle(), Open(steering.gameObject, handling));
		Kit.Button("Btn_TireType", handling.transform, () => m.EnableTireType(), Open(tireType.gameObject, handling));
		Kit.Button("Btn_WeightDistr", handling.transform, () => m.EnableWeightDistr(), Open(weight.gameObject, handling));
		Kit.Button("Btn_GearRatios", transmission.transform, () => m.EnableGearRatios(), Open(gears.gameObject, transmission));
		Kit.Button("Btn_ShiftTime", transmission.transform, () => m.EnableShiftTime(), Open(itemList, transmission));

		// Leaving the customisation or tuning menus back to car selection (GoBackTuningMenu presses it).
		m.customTuningMenuBackManager = Kit.Button("CustomTuningMenuBackManager", canvas,
			Kit.Show(custom, false), Kit.Show(tuning, false), Kit.Show(select, true), Kit.Show(arrows, true));
		// The back manager is created inactive, so it never shows as a button of the canvas.
		m.customTuningMenuBackManager.gameObject.SetActive(false);

		// Tuning panels: sliders 0..1 wired to their handlers.
		camber.menuManager = steering.menuManager = tireType.menuManager = weight.menuManager = gears.menuManager = m;
		Kit.Widgets(camber, camber.transform);
		// The values are set before the listeners are added. A Slider's value setter raises
		// onValueChanged, so setting them later would run the handlers during the build. 0.5 is
		// the middle of the default 0..1 range.
		camber.frontCamber.value = camber.rearCamber.value = 0.5f;
		camber.frontCamber.onValueChanged.AddListener(camber.OnChangeFrontCamber);
		camber.rearCamber.onValueChanged.AddListener(camber.OnChangeRearCamber);
		Kit.Button("Btn_ResetCamber", camber.transform, camber.ResetCamber);
		Kit.Widgets(steering, steering.transform);
		steering.steeringAngleSlider.value = 0.5f;
		steering.steeringAngleSlider.onValueChanged.AddListener(steering.OnChangeSteeringAngle);
		Kit.Button("Btn_ResetSteeringAngle", steering.transform, steering.ResetSteeringAngle);
		// The tyre panel's parts are assigned here without a Widgets call; any of its references
		// still null are left to the Fill at the end, since the panel is under the canvas.
		tireType.paidVersionOnly = Kit.Go("paidVersionOnly", tireType.transform);
		tireType.driftTire = Kit.Button("Btn_DriftTire", tireType.transform, tireType.OnDriftTireClick);
		tireType.slickTire = Kit.Button("Btn_SlickTire", tireType.transform, tireType.OnRaceTireClick);
		Kit.Widgets(weight, weight.transform);
		weight.WeightDistriSlider.value = 0.5f;
		weight.WeightDistriSlider.onValueChanged.AddListener(weight.OnChangeWeightDistr);
		Kit.Button("Btn_ResetWeightDistr", weight.transform, weight.ResetWeightDistr);
		GearRows(gears);

		// The shopping list: five cosmetic slots share a container, slot 5 (performance, turbo, track) sits apart.
		m.shoppingListPanel = Kit.Go("ShoppingListPanel", canvas, false);
		Transform cosmetic = Kit.Go("CosmeticList", m.shoppingListPanel.transform).transform;
		m.itemShoppingLists = new GameObject[6];
		// Six slots: i = 0..4 go into CosmeticList, and i = 5 goes straight into
		// ShoppingListPanel. Each slot gets an ItemData and a PriceTag holding an ItemPrice text.
		for (int i = 0; i < 6; i++)
		{
			GameObject slot = m.itemShoppingLists[i] = Kit.Go("ShoppingSlot" + i, i < 5 ? cosmetic : m.shoppingListPanel.transform);
			slot.AddComponent<ItemData>();
			Kit.Text("ItemPrice", Kit.Go("PriceTag", slot.transform).transform);
		}
		// The buy button sits on the tuning panel (the list writes its total label also when the basket empties).
		m.buyButton = Kit.Button("Btn_BuyItems", panel.transform, () => m.BuyItems(), () => items.UpdateCellView()).gameObject;

		// Career and track lists, race mode.
		CareerScrollerController careerList = Scroller<CareerScrollerController>(Kit.Go("CareerList", career.transform), 1200f);
		// The career list gets the panels it switches between, so its cells can leave the career
		// panel for track selection or the full version offer.
		careerList.CareerCellViewPrefab = Cell<CareerCellView>("CareerCellView");
		careerList.careerPanel = career;
		careerList.trackSelectionPanel = tracks;
		careerList.buyFullVersionPanel = fullVersion;
		// Leaving the career list brings back the options button but not the garage; the
		// leaderboard's back button restores both.
		Kit.Button("Btn_BackCareer", career.transform, () => m.OnGoBackCareerSelection(), Kit.Show(career, false), Kit.Show(m.buttonOptions.gameObject, true));

		TrackScrollerController trackList = Scroller<TrackScrollerController>(Kit.Go("TrackList", tracks.transform), 900f);
		trackList.TrackCellViewPrefab = Cell<TrackCellView>("TrackCellView");
		trackList.menuManager = m;
		trackList.buyFullVersionPanel = fullVersion;
		trackList.raceModePanel = raceMode;
		trackList.championship = Kit.Text("ChampionshipTitle", tracks.transform, "CHAMPIONSHIP");
		trackList.selectTrack = Kit.Text("SelectTrackTitle", tracks.transform, "SELECT TRACK");
		// The track panel is hidden before OnGoBackTrackSelectionPanel runs, because listeners run
		// in the order given.
		Kit.Button("Btn_BackTracks", tracks.transform, Kit.Show(tracks, false), () => m.OnGoBackTrackSelectionPanel());

		RaceModePanelManager modes = raceMode.AddComponent<RaceModePanelManager>();
		// Each race mode button starts its mode and then calls HideBanner.
		modes.driftRace = Kit.Button("Btn_DriftRace", raceMode.transform, () => m.OnActivateDriftRace(), () => m.HideBanner()).gameObject;
		modes.timeAttack = Kit.Button("Btn_TimeAttack", raceMode.transform, () => m.OnActivateTimeAttackRace(), () => m.HideBanner()).gameObject;
		modes.FreeRide = Kit.Button("Btn_FreeRide", raceMode.transform, () => m.OnActivateFreeride(), () => m.HideBanner()).gameObject;
		// Going back from race mode only swaps panels and calls no MenuManager handler.
		Kit.Button("Btn_BackRaceMode", raceMode.transform, Kit.Show(raceMode, false), Kit.Show(tracks, true));

		// Player profile, with the cloud buttons and the entry templates the profile clones.
		m.playerNamePlayerProfile = Kit.Add<TMP_InputField>("PlayerNameInput", profile.transform);
		m.flagProfile = Kit.Add<Image>("FlagProfile", profile.transform);
		// Only the championship grid's template gets a name text, because its named argument is
		// true; the car and track templates have an image and a lock only.
		m.referenceEntryChampProfile = Entry(profile.transform, "Champs", "champ", true);
		m.referenceEntryCarProfile = Entry(profile.transform, "Cars", "car", false);
		m.referenceEntryTrackProfile = Entry(profile.transform, "Tracks", "track", false);
		// The sign-in and cloud buttons are set up by MenuManager.Awake through their labels, so they sit in a shown panel.
		Transform cloud = Kit.Go("CloudButtons", canvas).transform;
		// Sign-in and sign-out call the same handler; which of the two objects MenuManager shows
		// decides what the click means.
		m.googleSignIn = Kit.Button("Btn_GoogleSignIn", cloud, () => m.OnGoogleSignButtonClick()).gameObject;
		m.googleSignOut = Kit.Button("Btn_GoogleSignOut", cloud, () => m.OnGoogleSignButtonClick()).gameObject;
		m.cloudButtonLoad = Kit.Button("Btn_CloudLoad", cloud, () => m.OnCloudLoadClick());
		m.cloudButtonSave = Kit.Button("Btn_CloudSave", cloud, () => m.OnCloudSaveClick());
		Kit.Button("Btn_SubmitName", profile.transform, () => m.OnPlayerNameSubmit());
		Kit.Button("Btn_BackProfile", profile.transform, Kit.Show(profile, false), () => m.OnGoBackPlayerProfilePanel());

		// The shop: coin packs with their store prices, non-consumables with their tagged "buy" and "owned" children.
		UnityAction[] coins = { m.OnBuy500kCoinsClick, m.OnBuy2MCoinsClick, m.OnBuy5MCoinsClick, m.OnBuy15MCoinsClick, m.OnBuy30MCoinsClick };
		string[] packs = { "500k", "2M", "5M", "15M", "30M" };
		// The button at index i gets price index i, so Btn_Buy500kCoins shows price 0 and
		// Btn_Buy30MCoins price 4; the non-consumables go on with 5 and 6.
		for (int i = 0; i < coins.Length; i++)
			Price(Kit.Button("Btn_Buy" + packs[i] + "Coins", iap.transform, coins[i]).transform, i);
		// A price index of −1 makes NonConsumable skip the price text, so the Facebook item has no
		// price label.
		m.IAPFacebook = NonConsumable(iap.transform, "Facebook", m.OnFacebookClick, -1);
		m.IAPDoubleCash = NonConsumable(iap.transform, "DoubleCash", m.OnBuyDoubleCashClick, 5);
		m.IAPRemoveAds = NonConsumable(iap.transform, "RemoveAds", m.OnBuyRemoveAdsClick, 6);
		// The full-game checker sits on the IAP panel and gets the remove-ads item and the
		// full-game button built here.
		FullGameCheckerNewUI checker = iap.AddComponent<FullGameCheckerNewUI>();
		checker.IAPRemoveAds = m.IAPRemoveAds;
		checker.IAPFullGame = Kit.Button("Btn_FullGame", iap.transform, m.OnFullVersionClick).gameObject;
		Kit.Button("Btn_RestorePurchases", iap.transform, m.OnRestorePurchasesClick);
		Kit.Button("Btn_Privacy", iap.transform, m.OnPrivacyClick);
		Kit.Button("Btn_BackIAP", iap.transform, Kit.Show(iap, false), () => m.OnGoBackIAPPanel());

		Kit.Button("Btn_FullVersion", fullVersion.transform, m.OnFullVersionClick);
		Kit.Button("Btn_BackFullVersion", fullVersion.transform, Kit.Show(fullVersion, false), () => m.OnGoBackBuyFullVersionPanel());

		// The flag list clones its cell prefab, which is no row of it (the rows go where a prefab sits: the scene's root).
		FlagScrollerController flagList = Kit.Add<FlagScrollerController>("FlagList", flags.transform);
		flagList.flagSelectionPanel = flags;
		flagList.menuManager = m;
		// The flag cell is loaded as a raw GameObject, not through Cell, because the flag list
		// takes the prefab object itself.
		flagList.flagCellViewPrefab = Resources.Load<GameObject>("GUI/Cells/FlagCellView");
		Kit.Button("Btn_BackFlags", flags.transform, Kit.Show(flags, false));

		// The leaderboard: source and race-mode toggles, track arrows.
		LeaderboardScrollerController board = Scroller<LeaderboardScrollerController>(Kit.Go("LeaderboardList", leaderboard.transform), 600f);
		board.LeaderboardCellViewPrefab = Cell<LeaderboardCellView>("LeaderboardCellView");
		// The leaderboard controller's null widgets become children of the leaderboard panel, not
		// of its list object.
		Kit.Widgets(board, leaderboard.transform);
		// Each group starts with one toggle on: World among the sources, Drift among the race
		// modes. Toggle sets isOn before adding the handler, so none of these handlers runs during
		// the build.
		Toggle(leaderboard.transform, "Toggle_World", board.OnActivateOnlineWorld, true);
		Toggle(leaderboard.transform, "Toggle_Country", board.OnActivateOnlineCountry, false);
		Toggle(leaderboard.transform, "Toggle_Device", board.OnActivateDevice, false);
		Toggle(leaderboard.transform, "Toggle_Drift", board.OnActivateLeadDriftRace, true);
		Toggle(leaderboard.transform, "Toggle_TimeAttack", board.OnActivateLeadTimeAttackRace, false);
		Kit.Button("Btn_LeftTrack", leaderboard.transform, board.OnLeftTrackClick);
		Kit.Button("Btn_RightTrack", leaderboard.transform, board.OnRightTrackClick);
		// The leaderboard's back button is the only one here that shows the garage again as well
		// as the options button.
		Kit.Button("Btn_BackLeaderboard", leaderboard.transform, Kit.Show(leaderboard, false), Kit.Show(garage, true), Kit.Show(m.buttonOptions.gameObject, true));

		// The remaining texts and widgets of MenuManager (the profile's) get their own objects; what is left (scripts)
		// is filled from the scene.
		Kit.Widgets(m, profile.transform);
		// Fill walks all components, inactive ones included, under the camera, MenuManager and
		// canvas roots. It skips UnityEngine types, so only the game's own scripts get their
		// remaining null references.
		foreach (GameObject root in new[] { cam, m.gameObject, canvas.gameObject }) Host.Fill(root);
	}

	/// <summary>
	/// Each music source is a child of the given parent, named after its clip, and gets a clip of
	/// the given length.
	/// </summary>
	static AudioSource Music(string name, Transform parent, float seconds)
	{
		AudioSource source = Kit.Add<AudioSource>(name, parent);
		source.clip = Kit.Clip(name, seconds);
		return source;
	}

	// A list controller on a scroller of the given view height.
	static T Scroller<T>(GameObject go, float height) where T : Component
	{
		// The view is square: the given height is used for both width and height.
		go.AddComponent<RectTransform>().sizeDelta = new Vector2(height, height);
		go.AddComponent<EnhancedScroller>();
		T controller = go.AddComponent<T>();
		// T must declare a public instance field named myScroller. It is looked up by name, so a
		// type without it makes GetField return null and SetValue fail.
		typeof(T).GetField("myScroller").SetValue(controller, go.GetComponent<EnhancedScroller>());
		return controller;
	}

	static T Cell<T>(string name) where T : Component
	{
		// Loads a cell prefab from the GUI/Cells paths that Prefabs.Register registers, and
		// returns its view component of type T.
		return Resources.Load<GameObject>("GUI/Cells/" + name).GetComponent<T>();
	}

	// One row of the gear ratios panel per forward gear (six), then the final drive row, each slider in its row.
	static void GearRows(GearRatiosManager g)
	{
		Kit.Widgets(g, g.transform);
		// Seven handlers, indices 0–5 for gears 1–6 and 6 for the final drive; the gears array
		// takes its length from this list.
		UnityAction<float>[] handlers = { g.OnChange1GearRatio, g.OnChange2GearRatio, g.OnChange3GearRatio, g.OnChange4GearRatio,
			g.OnChange5GearRatio, g.OnChange6GearRatio, g.OnChangeFinalRatio };
		g.gears = new Gear[handlers.Length];
		for (int i = 0; i < handlers.Length; i++)
		{
			// i = 0 gives row Gear1 with slider Slider_Gear1; i = 6 gives row FinalRatio with
			// slider Slider_FinalRatio.
			Transform row = Kit.Go(i < 6 ? "Gear" + (i + 1) : "FinalRatio", g.transform).transform;
			// Unlike the camber, steering and weight sliders, the gear sliders keep their default
			// value here.
			g.gears[i] = new Gear { gearSlider = Kit.Add<Slider>("Slider_" + row.name, row), gearValue = Kit.Text("Speed", row), rpmValue = Kit.Text("Rpm", row) };
			g.gears[i].gearSlider.onValueChanged.AddListener(handlers[i]);
		}
		Kit.Button("Btn_ResetGearRatios", g.transform, g.ResetGearRatios);
	}

	// A profile grid with its template entry: an image named after the kind, a name text for championships, a lock.
	static GameObject Entry(Transform profile, string grid, string kind, bool named)
	{
		// Entry(profile, "Champs", "champ", true) builds ChampsGrid/referenceEntry holding the
		// images champ, the text champName and the object locker.
		GameObject entry = Kit.Go("referenceEntry", Kit.Go(grid + "Grid", profile).transform);
		Kit.Add<Image>(kind, entry.transform);
		if (named) Kit.Text(kind + "Name", entry.transform);
		Kit.Go("locker", entry.transform);
		return entry;
	}

	static void Price(Transform button, int index)
	{
		// The price label is a TextMeshProUGUI child named Price. Its ShowCorrectIAPPriceNewUI
		// gets the store index that decides which price it shows.
		ShowCorrectIAPPriceNewUI price = Kit.Add<TextMeshProUGUI>("Price", button).gameObject.AddComponent<ShowCorrectIAPPriceNewUI>();
		price.IAPIndex = index;
	}

	static GameObject NonConsumable(Transform iap, string name, UnityAction buy, int priceIndex)
	{
		// Each non-consumable is a container, IAP<name>, holding a buy button and a Purchased
		// object. The two children are told apart by their tags, Non_Consumable_Button and
		// Non_Consumable_Purchased.
		GameObject item = Kit.Go("IAP" + name, iap);
		Button b = Kit.Button("Btn_" + name, item.transform, buy);
		b.gameObject.tag = "Non_Consumable_Button";
		if (priceIndex >= 0) Price(b.transform, priceIndex);
		Kit.Go("Purchased", item.transform).tag = "Non_Consumable_Purchased";
		return item;
	}

	static void Toggle(Transform parent, string name, UnityAction<bool> handler, bool on)
	{
		Toggle t = Kit.Add<Toggle>(name, parent);
		// isOn is set before the listener is added, so the initial state does not call the
		// handler.
		t.isOn = on;
		t.onValueChanged.AddListener(handler);
	}
}
