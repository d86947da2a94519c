/*
 * Drives the menu and a race through button clicks and scripted calls, then reads
 * PersistentData.Instance to check that what the player did took effect and survived. Restart
 * reloads from what was written to disk, while RestartFromPerKeySaves first deletes the first-load
 * flag so that the reload goes through the per-key migration path. Most tests assert once right
 * after the menu steps and again after a restart, so a failure shows whether the change was lost
 * in the menu or in saving. The replay class plays a lap to the finish and checks that the full
 * replay holds the car still while paused and after it ends.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

// Issues 9 and 13: places where two parts of the game did not meet, seen through the menu as a player uses it.
public class SeamTests : MenuRun
{
	// The next start migrates the per-key saves (LoadData's first branch), as on a device updated from the build
	// that kept the garage in those keys only; this build writes them alongside the cloud record.
	void RestartFromPerKeySaves()
	{
		// Deleting this flag is what routes the following Restart into the migration branch
		// instead of the usual load.
		PlayerPrefs.DeleteKey("isAppLoadedForTheFirstTime2");
		Restart();
	}

	/// <summary>
	/// This reads through PersistentData.Instance on every call, so after a restart it sees the
	/// reloaded data rather than a reference held from before.
	/// </summary>
	static Customizations Car(int index) => PersistentData.Instance.vehicles[index].customizations;

	/// <summary>
	/// This buys the second car, switches its turbo off, and backs out of tuning so the menu has
	/// the chance to save. It asserts before any restart, so that a later failure points at
	/// persistence.
	/// </summary>
	void SwitchOffTheTurboOfTheSecondCar()
	{
		Start();
		Click("Btn_Garage", "Btn_Right", "Btn_BuyCar", "Btn_Tuning", "Btn_Performance", "Btn_Turbo");
		Run("ItemScrollerController.ItemClicked -1 True 0");
		Click("Btn_BackCustomTuning", "Btn_BackTuning");
		Assert.True(Car(1).isTurboDisabled);
	}

	[Fact]
	public void ATurboSwitchedOffStaysOffWhenTheSavesAreMigrated()
	{
		SwitchOffTheTurboOfTheSecondCar();
		RestartFromPerKeySaves();
		// Ownership is checked first: if the migration dropped the bought car, the turbo assertion
		// would be meaningless.
		Assert.True(Car(1).owned);
		Assert.True(Car(1).isTurboDisabled);
	}

	[Fact]
	public void ATurboSwitchedOffStaysOffAfterARestart()
	{
		SwitchOffTheTurboOfTheSecondCar();
		Start(); // the next start finds only what the game wrote to disk
		Assert.True(Car(1).isTurboDisabled);
	}

	[Fact]
	public void ABoughtPaintChosenAgainAfterTheOtherKindIsKept()
	{
		Start();
		Click("Btn_Garage", "Btn_Customization", "Btn_BodyColor");
		// The body colour is bought, then the vinyl, then the body colour is picked again with
		// True as the second argument. After the restart, the last selection must still be the
		// body colour and not the vinyl bought in between.
		Run("ItemScrollerController.ItemClicked 1 False 50");
		Click("Btn_BuyItems", "Btn_BackCustomTuning", "Btn_Vinyl");
		Run("ItemScrollerController.ItemClicked 1 False 80");
		Click("Btn_BuyItems", "Btn_BackCustomTuning", "Btn_BodyColor");
		Run("ItemScrollerController.ItemClicked 1 True 50");
		Click("Btn_BackCustomTuning", "Btn_BackCustomizations");
		Restart();
		Assert.True(Car(0).isLastSelectionBodyColor);

		// This is the reverse case: reselecting the vinyl must flip the flag to false, and that
		// must also survive a restart.
		Click("Btn_Garage", "Btn_Customization", "Btn_Vinyl");
		Run("ItemScrollerController.ItemClicked 1 True 80");
		Click("Btn_BackCustomTuning", "Btn_BackCustomizations");
		Restart();
		Assert.False(Car(0).isLastSelectionBodyColor);
	}

	[Fact]
	public void TheTrackListsOpenWhereTheyWereLeftAfterARestart()
	{
		Start();
		Click("Btn_QuickRace");
		TrackScrollerController tracks = Object.FindObjectOfType<TrackScrollerController>();
		tracks.myScroller.ScrollPosition = tracks.myScroller.ScrollSize;
		float at = tracks.myScroller.ScrollPosition;
		// Without a positive position the list would not have scrolled, and the equality after the
		// restart would pass trivially at 0.
		Assert.True(at > 0f);
		Click("Btn_BackTracks");

		Restart();
		Click("Btn_QuickRace");
		Assert.Equal(at, Object.FindObjectOfType<TrackScrollerController>().myScroller.ScrollPosition);
	}

	[Fact]
	public void GoingBackFromACarNotOwnedShowsTheOwnedCarAsOwned()
	{
		Start();
		Click("Btn_Garage", "Btn_Left", "Btn_BackCarSelection", "Btn_Garage");
		// The four values are joined into one string so a mismatch shows all of them at once: the
		// name, then three indicators that must all be hidden for an owned car.
		Assert.Equal("Rookie False False False", Run("MenuManager.itemName.text") + " " + Run("MenuManager.carLocker.activeSelf") + " "
			+ Run("MenuManager.onlyInPaidVersionCar.activeSelf") + " " + Run("MenuManager.carPrice.transform.parent.gameObject.activeSelf"));
		Click("Btn_Tuning");
	}

	[Fact]
	public void GearRatiosSavedUnderACommaDecimalCultureComeBackTheSame()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
			Start();
			Click("Btn_Garage");
			Click("Btn_Tuning");
			Click("Btn_Transmission");
			Click("Btn_GearRatios");
			Set("Slider_Gear1", "0.6");
			Click("Btn_BackCustomTuning");
			Click("Btn_ShiftTime");
			Run("ItemScrollerController.ItemClicked 1 False 70");
			Click("Btn_BuyItems");
			// A copy is taken so the comparison after the restart checks the values and not the
			// same array object.
			float[] saved = (float[])Car(0).selectedGearRatios.Clone();
			Assert.Equal(3.2f, saved[0]);

			RestartFromPerKeySaves();
			Assert.Equal(saved, Car(0).selectedGearRatios);
		}
		finally
		{
			// Both culture settings are put back even when an assertion fails, so later tests do
			// not run under the comma-decimal culture.
			CultureInfo.CurrentCulture = culture;
			CultureInfo.DefaultThreadCurrentCulture = null;
		}
	}

	[Fact]
	public void ABoughtRimComesInItsOwnColourAndKeepsTheColoursBoughtForIt()
	{
		Start();
		Click("Btn_Garage");
		Click("Btn_Customization");
		Click("Btn_Rims");
		Run("ItemScrollerController.ItemClicked 1 False 100");
		Click("Btn_BuyItems");
		// A newly bought rim owns its own colour index, so rim 1 starts with "1". The colour
		// bought next is appended, giving "1,2".
		Assert.Equal("1", Car(0).ownedRims[1].indexColors);

		Click("Btn_BackCustomTuning");
		Click("Btn_RimsColor");
		Run("ItemScrollerController.ItemClicked 2 False 60");
		Click("Btn_BuyItems");
		Assert.Equal("1,2", Car(0).ownedRims[1].indexColors);

		RestartFromPerKeySaves();
		// After migration, rim 0 keeps "0" and rim 1 keeps both of its colours in order.
		Assert.Equal(new[] { "0", "1,2" }, System.Array.ConvertAll(Car(0).ownedRims, r => r.indexColors));
	}

	[Fact]
	public void GoingBackFromCarSelectionOnAnotherOwnedCarKeepsThatCar()
	{
		Start();
		Click("Btn_Garage");
		Click("Btn_Right");
		Click("Btn_BuyCar");
		Click("Btn_Left");
		Click("Btn_BackCarSelection");

		Restart();
		Assert.Equal(0, PersistentData.Instance.selectedVehicle);
		Assert.Equal("Rookie", Run("MenuManager.itemName.text"));
	}

	[Fact]
	public void ScrollingToTheEndOfALocalLeaderboardShowsEachScoreOnce()
	{
		Start();
		// Sixty race results kept on the device (in RaceManager's keys), more than one page (50) of the list.
		for (int n = 0; n < 60; n++)
		{
			PlayerPrefs.SetString("playerName" + n, "Driver" + n);
			PlayerPrefs.SetString("trackName" + n, "harbour");
			PlayerPrefs.SetString("trackTime" + n, "01:0" + (n % 10) + ".00");
			PlayerPrefs.SetInt("trackPoints" + n, 1000 * n);
			PlayerPrefs.SetInt("selectedVehicle" + n, 0);
			PlayerPrefs.SetString("countryCode" + n, "DE");
			PlayerPrefs.SetString("createTime" + n, "01-02-2024");
		}
		Click("Btn_Leaderboard");
		Set("Toggle_Device", "True");
		LeaderboardScrollerController board = Object.FindObjectOfType<LeaderboardScrollerController>();
		// Sixty entries exceed one 50-row page, so scrolling to the end loads the rest. The count
		// must still be 60 afterwards, with no page added twice.
		Assert.Equal(60, board.GetNumberOfCells(board.myScroller));

		board.myScroller.ScrollPosition = board.myScroller.ScrollSize;
		Engine.Frame();
		Assert.Equal(60, board.GetNumberOfCells(board.myScroller));
	}

	[Fact]
	public void ATrackThatCouldNotBePaidForIsNotUnlockedByTheNextPurchase()
	{
		Start();
		Click("Btn_QuickRace");
		Run("TrackScrollerController.TrackClicked 3 1500 False False");
		Click("Btn_DialogCancel");
		Click("Btn_BackTracks");
		Click("Btn_Garage");
		Click("Btn_Customization");
		Click("Btn_Vinyl");
		Run("ItemScrollerController.ItemClicked 1 False 80");
		Click("Btn_BuyItems");

		// 420 is the 500 starting cash less the 80 given with the vinyl click, so nothing was
		// charged for the cancelled 1500 track, and the track stays locked.
		Assert.Equal(420, (int)PersistentData.Instance.cash);
		Assert.True(PersistentData.Instance.tracks[3].locked);
	}

	[Fact]
	public void ATurboKitThatCouldNotBePaidForIsNotFittedByTheNextPurchase()
	{
		Start();
		PersistentData.Instance.cash = 100;
		Click("Btn_Garage");
		Click("Btn_Tuning");
		Click("Btn_Performance");
		Click("Btn_Turbo");
		Click("Btn_DialogOK");
		Click("Btn_DialogCancel");
		Click("Btn_BackTuning");
		Click("Btn_Customization");
		Click("Btn_Vinyl");
		Run("ItemScrollerController.ItemClicked 1 False 80");
		Click("Btn_BuyItems");

		// Cash was set to 100, and 100 less 80 for the vinyl leaves 20. The cancelled turbo kit
		// was neither charged nor fitted.
		Assert.Equal(20, (int)PersistentData.Instance.cash);
		Assert.False(Car(0).isTurboAfterMarket);
	}
}

// Issue 13: the full replay after a race.
public class ReplaySeamTests : RaceRun
{
	[Fact]
	public void TheFullReplayCarStandsStillWhilePausedAndAfterItsEnd()
	{
		Start();
		LoadRace();
		Go();
		Run("MobileCarController.OnThrottlePress");
		Engine.Frames(120);
		Lap();
		foreach (string gate in new[] { "CheckPointNorth", "CheckPointWest", "CheckPointSouth" }) Pass(gate);
		// Over the line at speed, so the recording ends with the car moving.
		Car.transform.position = GameObject.Find("StartFinish").transform.position + new Vector3(0f, -2f, -10f);
		// The car is moved behind the finish line and given a forward speed of 20, so the
		// recording ends while the car is still moving.
		Car.GetComponent<Rigidbody>().velocity = Vector3.forward * 20f;
		Engine.Frames(60);
		Assert.True(race.raceEnded);
		Run("click Btn_Replay");
		Engine.Frames(30);
		Run("click Btn_ReplayPause");
		Vector3 at = Car.transform.position;
		Engine.Frames(60);
		// Exact equality over 60 frames means the paused replay leaves no drift from physics.
		Assert.Equal(at, Car.transform.position);

		Run("click Btn_ReplayResume");
		Engine.Frames(600);
		Assert.False(race.replayManager.isPlaying);
		at = Car.transform.position;
		Engine.Frames(60);
		// Once the replay has stopped playing, the car must not carry on with the velocity it was
		// recorded at.
		Assert.Equal(at, Car.transform.position);
	}
}
