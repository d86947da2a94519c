// Issue 5: the garage jobs (browse and buy cars, customise, performance parts, tuning) and the rules they rest on,
// through the menu scene's buttons and lists. Data: Rookie (free, owned), Sprinter (400, turbo), Muscle (2000), Legend
// (paid-only); start cash 500.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the game in a fresh PlayerPrefs folder, presses the garage's buttons and list
/// rows by name, and reads the results back from PersistentData.Instance, the saved keys and the
/// REPL's Run. The cash figures below are traced from the start cash of 500.
/// </summary>
public class GarageTests : MenuRun
{
	/// <summary>
	/// The first shared material of the renderer on the garage car's Body part, which is where a
	/// previewed paint colour or vinyl texture shows.
	/// </summary>
	static Material BodyPaint => Data.currentVehicle.GetComponentInChildren<Body>().GetComponent<Renderer>().sharedMaterials[0];

	[Fact]
	public void BrowsingShowsEachCarWithPriceLockerAndSpecs()
	{
		Start();
		Click("Btn_Garage", "Btn_Right");
		// One Btn_Right from the starting Rookie (index 0) reaches the Sprinter, whose locker is
		// shown because it is not owned yet.
		Assert.Equal("Sprinter 400 True", Run("MenuManager.itemName.text") + " " + Run("MenuManager.carPrice.text") + " " + Run("MenuManager.carLocker.activeSelf"));
		Assert.Equal("Sprinter_Garage(Clone)", Data.currentVehicle.name);
		Assert.Equal("392 0.8 Front engine RWD", Run("CarSpecsManager.maxPower.text") + " " + Run("CarSpecsManager.turbo.text") + " " + Run("CarSpecsManager.layout.text"));
		// An unowned car gets no tuning button.
		Assert.False(GameObject.Find("Btn_Tuning"));

		// From index 1, two steps left go to 0 and then wrap round to the last car, the paid-only
		// Legend.
		Click("Btn_Left", "Btn_Left");
		Assert.Equal("Legend True", Run("MenuManager.itemName.text") + " " + Run("MenuManager.onlyInPaidVersionCar.activeSelf"));
		// The paid-only car is shown with its cover model rather than a garage model.
		Assert.Equal("Legend_cover(Clone)", Data.currentVehicle.name);
		// Browsing moves only the shown car: the chosen car stays Rookie.
		Assert.Equal(0, Data.selectedVehicle);
	}

	[Fact]
	public void BuyingACarTakesTheCashAndKeepsItAfterRestart()
	{
		Start();
		Click("Btn_Garage", "Btn_Right", "Btn_BuyCar");
		// 500 - 400 for the Sprinter leaves 100.
		Assert.Equal(100, (int)Data.cash);
		Assert.True(Data.vehicles[1].customizations.owned);
		// Ownership is saved as the string "true", and buying also makes the car the selected one.
		Assert.Equal("true 1 100", PlayerPrefsObscured.GetString("vehicle_1") + " " + PlayerPrefsObscured.GetInt("selectedVehicle") + " " + Run("MenuManager.cash.text"));
		Assert.True(GameObject.Find("Btn_Tuning"));
		Assert.False(GameObject.Find("Btn_BuyCar")); // an owned car is not sold again

		// Going back on an unowned car reverts to the chosen one.
		Click("Btn_Right", "Btn_BackCarSelection");
		// From the Sprinter, Btn_Right shows the unowned Muscle. Going back lands on index 1
		// again, with the Sprinter model.
		Assert.Equal("1 Sprinter_Garage(Clone)", Run("MenuManager.indexC") + " " + Data.currentVehicle.name);

		Restart();
		Assert.Equal("100 True 1", Run("PersistentData.cash") + " " + Run("PersistentData.vehicles[1].customizations.owned") + " " + Run("MenuManager.indexC"));
		Assert.Equal("Sprinter_Garage(Clone)", Data.currentVehicle.name);
	}

	[Fact]
	public void TooLittleCashOffersTheShopAndAPaidOnlyCarTheFullVersion()
	{
		Start();
		// Two steps right reach the Muscle at 2000, which 500 cannot pay.
		Click("Btn_Garage", "Btn_Right", "Btn_Right", "Btn_BuyCar");
		Assert.Equal("NOTENOUGHCASH", Dialog());
		Click("Btn_DialogOK");
		// OK on the cash dialog opens the in-app purchase panel and closes the dialog.
		Assert.True(Data.menuManager.IAPPanel.activeSelf);
		Assert.Null(Dialog());

		// One more step right is the paid-only Legend. Buying it opens the full-version panel
		// instead, and nothing is charged or owned.
		Click("Btn_Right", "Btn_BuyCar");
		Assert.True(Data.menuManager.buyFullVersionPanel.activeSelf);
		Assert.Equal(500, (int)Data.cash);
		Assert.False(Data.vehicles[2].customizations.owned || Data.vehicles[3].customizations.owned);
	}

	[Fact]
	public void CustomisationsPreviewOnTheCarAndAreBoughtAsOneBasket()
	{
		Start();
		Click("Btn_Garage", "Btn_Customization", "Btn_BodyColor");
		// The body colour list has four rows. Row 2 puts its colour on the car at once, before any
		// payment.
		Assert.Equal(4, Cells<ItemCellView>().Length);
		Pick<ItemCellView>(2);
		Assert.Equal(new Color(0f, 0.2f, 0.8f, 1f), BodyPaint.color);
		Click("Btn_BackCustomTuning", "Btn_Tires");
		Pick<ItemCellView>(1);
		// Each previewed item shows its row in the shopping list, and the basket total, 140, is
		// also the buy button's label.
		Assert.Equal("True True 140", Run("MenuManager.itemShoppingLists[1].activeSelf") + " " + Run("MenuManager.itemShoppingLists[4].activeSelf") + " " + Run("PersistentData.totalItemsPrice"));
		Assert.Equal("140", Data.menuManager.buyButton.GetComponentInChildren<TMPro.TMP_Text>().text);

		Click("Btn_BuyItems");
		// One press pays the whole basket: 500 - 140 = 360.
		Assert.Equal(360, (int)Data.cash);
		Customizations c = Data.vehicles[0].customizations;
		// The bought colour sits in owned slot 1 with row index 2, while selectedBodyColor reads
		// 1. The tire is slot 1, row 1.
		Assert.Equal("2 1 1 1", c.ownedBodyColors[1].indexBodyColor + " " + c.selectedBodyColor + " " + c.ownedTires[1].indexTire + " " + c.selectedTire);
		Assert.Equal("true 1", PlayerPrefsObscured.GetString("vehicle_0_indexBodyColor_2") + " " + PlayerPrefsObscured.GetInt("vehicle_0_selectedTire"));
		// The bought row's price tag is hidden, and the emptied basket closes its panel.
		Assert.False(Cells<ItemCellView>()[1].itemCost.transform.parent.gameObject.activeSelf);
		Assert.False(Data.menuManager.shoppingListPanel.activeSelf);
	}

	[Fact]
	public void LeavingWithAnUnpaidPreviewAsksCancelRestoresOkBuys()
	{
		Start();
		Click("Btn_Garage", "Btn_Customization", "Btn_Vinyl");
		Pick<ItemCellView>(1);
		// Vinyl row 1 replaces the body texture in the preview.
		Assert.Equal("Rookie_vinyl_stripes", BodyPaint.mainTexture.name);
		Click("Btn_BackCustomTuning", "Btn_BackCustomizations");
		// Leaving the customisation menu with an unpaid preview raises the pending-purchases
		// dialog.
		Assert.Equal("PENDINGPURCHASES", Dialog());
		Click("Btn_DialogCancel");
		Assert.Equal("Rookie_body", BodyPaint.mainTexture.name);
		// Cancel drops the basket and puts the old texture back, and the player still reaches the
		// select menu.
		Assert.Equal("0 True", Run("PersistentData.totalItemsPrice") + " " + Run("MenuManager.selectMenu.activeSelf"));

		Click("Btn_Customization", "Btn_Vinyl");
		Pick<ItemCellView>(1);
		// This time OK on the same dialog pays: 500 - 80 = 420, so the vinyl costs 80.
		Click("Btn_BackCustomTuning", "Btn_BackCustomizations", "Btn_DialogOK");
		Assert.Equal(420, (int)Data.cash);
		// The vinyl is now the last body choice, so isLastSelectionBodyColor is false.
		Assert.Equal("1 False", Data.vehicles[0].customizations.ownedVinyls[1].indexVinyl + " " + Data.vehicles[0].customizations.isLastSelectionBodyColor);
		Assert.True(Data.menuManager.selectMenu.activeSelf);
	}

	[Fact]
	public void PerformancePartsAndTheTurboKitAreAppliedToTheEngine()
	{
		Start();
		Click("Btn_Garage", "Btn_Tuning", "Btn_Performance", "Btn_Engine");
		Pick<ItemCellView>(1);
		Click("Btn_BuyItems");
		// Engine stage 1 costs 100 and lifts Rookie's 160 to 168, and the specs panel shows the
		// same figure.
		Assert.Equal("400 168 168", Run("PersistentData.cash") + " " + Run("PersistentData.vehicles[0].upgradedMaxPower") + " " + Run("CarSpecsManager.maxPower.text"));
		Assert.Equal("1 true", Data.vehicles[0].customizations.selectedEnginePerf + " " + PlayerPrefsObscured.GetString("vehicle_0_indexPerfEngine_1"));

		// Rookie has no turbo: the turbo button offers the kit.
		Click("Btn_BackCustomTuning", "Btn_Turbo");
		Assert.Equal("This car has no turbo. Fit a turbo kit for 250?", Run("DialogManager.textMeshText.text"));
		Click("Btn_DialogOK");
		// The kit costs 250, so 400 - 250 = 150. The drivetrain is turbocharged at once and the
		// turbo is marked aftermarket.
		Assert.Equal("150 True True", Run("PersistentData.cash") + " " + Run("MenuManager.drivetrain.turboCharged") + " " + Run("PersistentData.vehicles[0].customizations.isTurboAfterMarket"));

		// Now the turbo list opens: row 0 disables the turbo, a stage turns it on again.
		Click("Btn_Turbo");
		Pick<ItemCellView>(0);
		// Row 0 switches the turbo off and marks it disabled.
		Assert.Equal("False True", Run("MenuManager.drivetrain.turboCharged") + " " + Run("PersistentData.vehicles[0].customizations.isTurboDisabled"));
		Pick<ItemCellView>(2);
		Click("Btn_BuyItems");
		// Turbo stage 2 costs 120 (150 - 120 = 30), turns the turbo back on and brings the engine
		// to 176.
		Assert.Equal("30 True 176", Run("PersistentData.cash") + " " + Run("MenuManager.drivetrain.turboCharged") + " " + Run("CarSpecsManager.maxPower.text"));
	}

	[Fact]
	public void StagesAreBoughtInOrder()
	{
		Start();
		Click("Btn_Garage", "Btn_Tuning", "Btn_Performance", "Btn_Engine");
		Pick<ItemCellView>(2);
		// Stage 2 is previewed on the car (160 to 176) even though stage 1 is not owned.
		Assert.Equal(176, Data.vehicles[0].upgradedMaxPower);
		Click("Btn_BuyItems");
		Assert.Equal("LOCKEDITEM", Dialog());
		// The purchase is refused with the locked-item dialog: no cash is taken and only stage 0
		// is owned.
		Assert.Equal("500 1", Data.cash + " " + Data.vehicles[0].customizations.ownedEnginePerformances.Length);

		// Leaving without buying puts the owned stage back on the car.
		Click("Btn_DialogOK", "Btn_BackCustomTuning", "Btn_DialogCancel");
		// Cancelling the pending basket brings back Rookie's own 160.
		Assert.Equal(160, Data.vehicles[0].upgradedMaxPower);

		Click("Btn_Engine");
		Pick<ItemCellView>(1);
		Click("Btn_BuyItems");
		Pick<ItemCellView>(2);
		Click("Btn_BuyItems");
		Assert.Null(Dialog());
		// Bought in order, both are accepted: 500 - 100 - 200 = 200, with stage 2 owned and 176 on
		// the car.
		Assert.Equal("200 2 176", Data.cash + " " + Data.vehicles[0].customizations.ownedEnginePerformances[2].indexPerf + " " + Data.vehicles[0].upgradedMaxPower);
	}

	// Stage 1 of each other part, each bought from its own list: the engine bonuses add up, the lighter body, lower
	// suspension and quicker shifts are applied to the car.
	[Fact]
	public void TheOtherStagedPartsAreBoughtAndAppliedToTheCar()
	{
		Start();
		// Opens the part's list from its menu, buys row 1 and goes back to the tuning menu, so the
		// next call can press another menu button.
		void Buy(string menu, string part)
		{
			Click(menu, part);
			Pick<ItemCellView>(1);
			Click("Btn_BuyItems", "Btn_BackCustomTuning");
		}
		Click("Btn_Garage", "Btn_Tuning");
		foreach (string part in new[] { "Btn_Firmware", "Btn_AirIntake", "Btn_Exhaust" }) Buy("Btn_Performance", part);
		foreach (string part in new[] { "Btn_WeightReduction", "Btn_SuspHeight" }) Buy("Btn_Handling", part);
		Buy("Btn_Transmission", "Btn_ShiftTime");
		Vehicle v = Data.vehicles[0];
		Customizations c = v.customizations;
		// The six stage-1 parts cost 410 together (500 - 410 = 90), and the power goes from 160 to
		// 171.
		Assert.Equal("90 171 171", Data.cash + " " + v.upgradedMaxPower + " " + Run("CarSpecsManager.maxPower.text"));
		Assert.Equal("1 1 1 1 1 1", string.Join(" ", c.ownedFirmwarePerformances[1].indexPerf, c.ownedAirIntakePerformances[1].indexPerf, c.ownedExhaustPerformances[1].indexPerf,
			c.ownedWeightRedPerformances[1].indexPerf, c.ownedSuspHeightPerformances[1].indexPerf, c.ownedShiftTimePerformances[1].indexPerf));
		// Mass, rear suspension travel and shift time are read from the car's own components, so
		// the parts are applied to the car and not only stored.
		Assert.Equal(1092.5f, Data.currentVehicle.GetComponent<Rigidbody>().mass, 3);
		Assert.Equal(0.162f, Data.currentVehicle.GetComponent<CarDynamics>().axles.rearAxle.suspensionTravel, 4);
		Assert.Equal(0.315f, Data.currentVehicle.GetComponent<Drivetrain>().shiftTime, 4);
	}

	[Fact]
	public void TuningIsAppliedToTheCarAndKeptPerCar()
	{
		Start();
		Click("Btn_Garage", "Btn_Tuning", "Btn_Handling", "Btn_Camber");
		// A slider value of 1 is the end of each range: front camber -3, rear camber -1, steering
		// angle 50, weight distribution -0.5.
		Set("frontCamber", "1");
		Set("rearCamber", "1");
		Click("Btn_BackCustomTuning", "Btn_SteeringAngle");
		Set("steeringAngleSlider", "1");
		// The slick tire chosen here is checked after the restart, through its grip factor of 1.1.
		Click("Btn_BackCustomTuning", "Btn_TireType", "Btn_SlickTire", "Btn_BackCustomTuning", "Btn_WeightDistr");
		Set("WeightDistriSlider", "1");
		Assert.Equal("-3 -1 50 -0.5", Handling());
		// Each panel's reset puts its settings back to the car's own.
		Click("Btn_ResetWeightDistr", "Btn_BackCustomTuning", "Btn_SteeringAngle", "Btn_ResetSteeringAngle", "Btn_BackCustomTuning", "Btn_Camber", "Btn_ResetCamber");
		// The car's own values: -1.5, -0.5, 40 and 0.
		Assert.Equal("-1.5 -0.5 40 0", Handling());
		Set("frontCamber", "1");
		Click("Btn_BackCustomTuning", "Btn_Transmission", "Btn_GearRatios");
		Set("Slider_Gear1", "0.5");
		Set("Slider_FinalRatio", "0.5");
		// Slider_Gear1 at 0.5 moves gearRatios[2] to 2.75, and the final ratio slider moves
		// finalDriveRatio to 3. The first gear then reads 105 km/h.
		Assert.Equal("2.75 3 105 km/h", Run("MenuManager.drivetrain.gearRatios[2]") + " " + Run("MenuManager.drivetrain.finalDriveRatio") + " " + Run("GearRatiosManager.gears[0].gearValue.text"));
		Click("Btn_ResetGearRatios");
		// Reset brings back 3.6 and 4.1.
		Assert.Equal("3.6 4.1", Run("MenuManager.drivetrain.gearRatios[2]") + " " + Run("MenuManager.drivetrain.finalDriveRatio"));
		Set("Slider_Gear1", "0.5");
		Click("Btn_BackCustomTuning", "Btn_BackTuning");

		Restart();
		// After the restart, front camber is -3 from the second setting, the other three are as
		// reset, slick grip is 1.1 and the gear is 2.75, all kept for this car.
		Assert.Equal("-3 -0.5 40 0 1.1 2.75", Handling() + " " + Run("MenuManager.carDynamics.axles.rearAxle.sidewaysGripFactor") + " " + Run("MenuManager.drivetrain.gearRatios[2]"));
	}

	[Fact]
	public void TwoFingersPinchTheGarageCameraInAndOut()
	{
		Start();
		PitchCamera pitch = Camera.main.GetComponent<PitchCamera>();
		// 300 frames let the camera settle on its garage position before the pinch.
		Engine.Frames(300);
		Assert.True(pitch.cameraOnPosition);
		float start = pitch.distance;
		// Two fingers land, then move apart 10 each a frame: the camera comes closer.
		for (int i = 0; i <= 5; i++)
		{
			// At i = 0 the fingers land 80 apart, and each later frame adds 20, up to 180 at i =
			// 5. That 100 pixel spread brings the camera 1 closer.
			Input.SetTouch(new Vector2(600 - 10 * i, 360), 0);
			Input.SetTouch(new Vector2(680 + 10 * i, 360), 1);
			Engine.Frame();
		}
		Assert.Equal(start - 1f, pitch.distance, 3);
		// Closer together once: it moves back.
		Input.SetTouch(new Vector2(560, 360), 0);
		Input.SetTouch(new Vector2(720, 360), 1);
		Engine.Frame();
		// 160 apart is 20 pixels narrower than 180, which moves the camera back by 0.2.
		Assert.Equal(start - 0.8f, pitch.distance, 3);
	}

	// Front and rear camber, steering angle and weight distribution of the garage car.
	static string Handling() => string.Join(" ", new[] { "axles.frontAxle.camber", "axles.rearAxle.camber", "axles.frontAxle.maxSteeringAngle", "zlocalPosition" }
		.Select(f => Run("MenuManager.carDynamics." + f)));
}
