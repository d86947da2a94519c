// Issues 5 and 3: the shop (billing answers unpaid; a test-only paid switch completes purchases), cloud sign-in, save
// and load, and the ads, through the menu's buttons.
using CloudOnce;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class ShopAndCloudTests : MenuRun
{
	static bool Shown(string name) => GameObject.Find(name) != null;

	[Fact]
	public void UnpaidShopAnswersFailedAndFacebookPaysOnce()
	{
		Start();
		Click("Btn_Shop");
		Assert.Equal("$0.99", GameObject.Find("Btn_Buy500kCoins").transform.Find("Price").GetComponent<TMPro.TMP_Text>().text);
		Click("Btn_Buy500kCoins");
		Assert.Equal("PURCHASEFAILED", Dialog());
		Click("Btn_DialogOK", "Btn_DoubleCash");
		Assert.Equal("PURCHASEFAILED", Dialog());
		Click("Btn_DialogOK", "Btn_RestorePurchases");
		Assert.Equal("RESTOREPURCHASEFAILED", Dialog());
		Assert.Equal("500 False False", Data.cash + " " + Data.doubleCash + " " + Data.purchaseMade);

		string log = Logged(() => Click("Btn_DialogOK", "Btn_Facebook", "Btn_FullGame", "Btn_Privacy"));
		Assert.Contains("OpenURL: https://social.example/", log);
		Assert.Contains("OpenURL: https://store.example/", log);
		Assert.Contains("OpenURL: https://privacy.example/", log);

		Run("frames 130");
		Assert.Equal("1000 true True", Data.cash + " " + PlayerPrefs.GetString("facebook500") + " " + CloudVariables.facebook500);
		Assert.False(Shown("Btn_Facebook"));
		Run("MenuManager.OnFacebookClick");
		Run("frames 130");
		Assert.Equal(1000, (int)Data.cash);
	}

	// Issue 3: only a test switches billing to paid; the Coin mapping of the item is added to cash.
	[Fact]
	public void CompletedPurchasesAddCoinsAndSetNonConsumables()
	{
		Start();
		try
		{
			Unibiller.paid = true;
			Click("Btn_Shop", "Btn_Buy2MCoins");
			Assert.Equal("PURCHASESUCCEDED", Dialog());
			Assert.Equal("2000500 2000500 True 2000500", Data.cash + " " + CloudVariables.cash + " " + Data.purchaseMade + " " + Run("MenuManager.cash.text"));

			Click("Btn_DialogOK", "Btn_RemoveAds");
			Assert.Equal("True true False", Data.removeAds + " " + PlayerPrefs.GetString("removeAds") + " " + GoogleMobileAdsUnity.bannerView.isVisible);
			Assert.False(Shown("Btn_RemoveAds"));
			Assert.True(Data.menuManager.IAPRemoveAds.transform.Find("Purchased").gameObject.activeSelf);

			Click("Btn_DialogOK", "Btn_RestorePurchases");
			Assert.Equal("RESTOREPURCHASESUCCEDED", Dialog());
		}
		finally { Unibiller.paid = false; }
	}

	[Fact]
	public void CloudSaveThenLoadRestoresCashAndCustomisations()
	{
		Start();
		Assert.False(Data.menuManager.cloudButtonSave.interactable);
		Click("Btn_GoogleSignIn");
		Assert.Equal("True True true", Shown("Btn_GoogleSignOut") + " " + Data.menuManager.cloudButtonSave.interactable + " " + PlayerPrefs.GetString("IsSignedIn"));

		Click("Btn_Garage", "Btn_Customization", "Btn_BodyColor");
		Pick<ItemCellView>(1);
		Click("Btn_BuyItems", "Btn_CloudSave");
		Assert.Equal("AREYOUSURE", Dialog());
		Click("Btn_DialogOK");
		Assert.Equal("SAVINGTOCLOUDSUCCEDED", Dialog());

		// Spent after the save: the load brings the saved state back and respawns the car with it.
		Pick<ItemCellView>(2);
		Click("Btn_BuyItems");
		Assert.Equal(350, (int)Data.cash);
		Click("Btn_CloudLoad", "Btn_DialogOK");
		Assert.Equal("LOADINGFROMCLOUDNEWDATA", Dialog());
		Customizations c = Data.vehicles[0].customizations;
		Assert.Equal("450 450 2 1", Data.cash + " " + Run("MenuManager.cash.text") + " " + c.ownedBodyColors.Length + " " + c.selectedBodyColor);
		Assert.Equal(new Color(0.8f, 0f, 0f, 1f), Data.currentVehicle.GetComponentInChildren<Body>().GetComponent<Renderer>().sharedMaterials[0].color);

		Click("Btn_CloudLoad", "Btn_DialogOK");
		Assert.Equal("LOADINGFROMCLOUDNONEWDATA", Dialog());
		Click("Btn_GoogleSignOut");
		Assert.Equal("True False false", Shown("Btn_GoogleSignIn") + " " + Data.menuManager.cloudButtonLoad.interactable + " " + PlayerPrefs.GetString("IsSignedIn"));
	}

	[Fact]
	public void BannerShowsInTheMenuNotInRacesNorAfterRemoveAds()
	{
		Start();
		BannerView banner = GoogleMobileAdsUnity.bannerView;
		Assert.True(banner.isLoaded && banner.isVisible);
		// A banner requested anew replaces the shown one instead of leaving it on the screen.
		GoogleMobileAdsUnity.RequestBanner();
		Assert.False(banner.isVisible);
		banner = GoogleMobileAdsUnity.bannerView;
		Click("Btn_QuickRace");
		Pick<TrackCellView>(1);
		Click("Btn_FreeRide");
		Run("PersistentData.ShowBanner");
		Assert.False(banner.isVisible);

		// A career race starts from the track row, not a race-mode button: no banner in it either.
		Run("RaceManager.BackToMenu");
		Engine.Frames(5);
		banner = GoogleMobileAdsUnity.bannerView;
		Assert.True(banner.isVisible);
		Click("Btn_Career");
		Pick<CareerCellView>(0);
		Pick<TrackCellView>(0);
		Engine.Frames(5);
		Assert.False(banner.isVisible);

		GoogleMobileAdsUnity.bannerView = null;
		PlayerPrefs.SetString("removeAds", "true");
		Restart();
		Assert.Null(GoogleMobileAdsUnity.bannerView);
	}
}
