using System.Globalization;
using UnityEngine;
using Xunit;

// Issue 9: places where two parts of the game did not meet, seen through the menu as a player uses it.
public class SeamTests : MenuRun
{
	// The next start migrates the per-key saves (LoadData's first branch), as on a device updated from the build
	// that kept the garage in those keys only; this build writes them alongside the cloud record.
	void RestartFromPerKeySaves()
	{
		PlayerPrefs.DeleteKey("isAppLoadedForTheFirstTime2");
		Restart();
	}

	static Customizations Car(int index) => PersistentData.Instance.vehicles[index].customizations;

	[Fact]
	public void ATurboSwitchedOffStaysOffWhenTheSavesAreMigrated()
	{
		Start();
		Click("Btn_Garage");
		Click("Btn_Right");
		Click("Btn_BuyCar");
		Click("Btn_Tuning");
		Click("Btn_Performance");
		Click("Btn_Turbo");
		Run("ItemScrollerController.ItemClicked -1 True 0");
		Click("Btn_BackCustomTuning");
		Click("Btn_BackTuning");
		Assert.True(Car(1).isTurboDisabled);

		RestartFromPerKeySaves();
		Assert.True(Car(1).owned);
		Assert.True(Car(1).isTurboDisabled);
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
			float[] saved = (float[])Car(0).selectedGearRatios.Clone();
			Assert.Equal(3.2f, saved[0]);

			RestartFromPerKeySaves();
			Assert.Equal(saved, Car(0).selectedGearRatios);
		}
		finally
		{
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
		Assert.Equal("1", Car(0).ownedRims[1].indexColors);

		Click("Btn_BackCustomTuning");
		Click("Btn_RimsColor");
		Run("ItemScrollerController.ItemClicked 2 False 60");
		Click("Btn_BuyItems");
		Assert.Equal("1,2", Car(0).ownedRims[1].indexColors);

		RestartFromPerKeySaves();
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
	public void ScrollingToTheEndOfAShortLocalLeaderboardShowsEachScoreOnce()
	{
		Start();
		// Twelve race results kept on the device (in RaceManager's keys), one screen and a bit of the list.
		for (int n = 0; n < 12; n++)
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
		Assert.Equal(12, board.GetNumberOfCells(board.myScroller));

		board.myScroller.ScrollPosition = board.myScroller.ScrollSize;
		Engine.Frame();
		Assert.Equal(12, board.GetNumberOfCells(board.myScroller));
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

		Assert.Equal(20, (int)PersistentData.Instance.cash);
		Assert.False(Car(0).isTurboAfterMarket);
	}
}
