// Issue 5: the menu jobs (start data, profile, options, dialogs, track list, career, leaderboard, race start) through
// the scene the example builds, pressed as a player presses its buttons. MenuRun holds the small helpers that the menu,
// garage and shop tests share.
using System.Linq;
using System.Text.RegularExpressions;
using CloudOnce;
using EnhancedUI.EnhancedScroller;
using com.shephertz.app42.paas.sdk.csharp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Helpers shared by the menu-scene tests: Data for the live persistent state, Set for controls,
/// Cells and Pick for scroller rows, and Dialog to name the dialog on screen.
/// </summary>
public abstract class MenuRun : GameRun
{
	protected static PersistentData Data => PersistentData.Instance;

	/// <summary>
	/// Sets a control's value through the REPL's set command and requires its "ok".
	/// </summary>
	protected static void Set(string name, string value) => Assert.Equal("ok", Run("set " + name + " " + value));

	// The shown list rows of a scroller, in row order.
	protected static T[] Cells<T>() where T : EnhancedScrollerCellView =>
		Object.FindObjectsOfType<T>().Where(c => c.active).OrderBy(c => c.dataIndex).ToArray();

	// A tap on a list row: the cell's button runs the cell's click handler.
	protected static void Pick<T>(int row) where T : EnhancedScrollerCellView
	{
		// Press runs the row's click handler. One frame follows, so per-frame code runs once
		// before the caller checks.
		Cells<T>()[row].GetComponent<Button>().Press();
		Engine.Frame();
	}

	// The ID of the dialog on screen (its text matched against the dialog texts, placeholders as wildcards), or null.
	protected static string Dialog()
	{
		DialogManager d = DialogManager.Instance;
		if (!d.dialogPanel.activeSelf) return null;
		// Regex.Escape turns a placeholder such as [2] into \[2], which the inner pattern replaces
		// with .*. The anchored result must match exactly one dialog text, so Single fails the
		// test on none or on two.
		return d.dialogTexts.Single(t => Regex.IsMatch(d.textMeshText.text, "^" + Regex.Replace(Regex.Escape(t.text), @"\\\[\d]", ".*") + "$")).ID;
	}
}

/// <summary>
/// Unless a test writes old keys first, each one starts from the start data: cash 500 and only
/// Rookie owned.
/// </summary>
public class MenuTests : MenuRun
{
	// First run: the old per-key values; they go to the cloud variables, which later runs read instead.
	[Fact]
	public void FirstRunReadsTheOldKeysLaterRunsTheCloudCopy()
	{
		Engine.Reset();
		PlayerPrefsObscured.SetInt("cash", 1234);
		PlayerPrefsObscured.SetString("vehicle_2", "true");
		// The old values are saved before the game starts, so the Start below, with its own reset,
		// reads them from disk.
		PlayerPrefs.Save();
		Start();
		// The first run copies the old keys into the cloud variables.
		Assert.Equal("1234 True 1234", Run("PersistentData.cash") + " " + Run("PersistentData.vehicles[2].customizations.owned") + " " + CloudVariables.cash);

		PlayerPrefsObscured.SetInt("cash", 99);
		Restart();
		// A later change to the old key is ignored: the restart still gives 1234 from the cloud
		// copy.
		Assert.Equal("1234 True", Run("PersistentData.cash") + " " + Run("PersistentData.vehicles[2].customizations.owned"));
	}

	[Fact]
	public void ProfileShowsProgressAndTakesANewName()
	{
		Start();
		Click("Btn_Garage", "Btn_Right", "Btn_BuyCar", "Btn_BackCarSelection", "Btn_Profile");
		// With the Sprinter bought, the profile reads 1/3 cars, no tracks or championships, and
		// 14% in all.
		Assert.Equal("1/3 0/3 0/1 14%", string.Join(" ", new[] { "vehicles", "tracks", "champs" }.Select(k => Run("MenuManager." + k + "UnlockedPlayerProfile.text"))) + " " + Run("MenuManager.totalProgressionPlayerProfile.text"));
		Transform cars = GameObject.Find("CarsGrid").transform;
		// The grid hides the locker on the bought car's entry and keeps the next entry locked.
		Assert.Equal("False True", cars.Find("referenceEntry2/locker").gameObject.activeSelf + " " + cars.Find("referenceEntry3/locker").gameObject.activeSelf);

		Set("PlayerNameInput", "Ace");
		Click("Btn_SubmitName");
		Set("PlayerNameInput", "");
		Click("Btn_SubmitName");
		// An empty name is not taken, so Ace stays in every place the name is kept.
		Assert.Equal("Ace Ace Ace Ace", Data.playerName + " " + Run("MenuManager.playerName.text") + " " + PlayerPrefs.GetString("playerName") + " " + CloudVariables.playerName);
	}

	[Fact]
	public void OptionsAreAppliedSavedAndLoadedAgain()
	{
		Start();
		Click("Btn_Options");
		Set("toggleShadows", "False");
		Set("toggleHDTexture", "False");
		Set("toggleAutoQuality", "False");
		Set("sliderMusicVolume", "0.3");
		Set("toggleAudioOn", "False");
		Click("Btn_ControlArrowsManual", "Btn_OptionsSave");
		Assert.False(OptionsManager.Instance.optionsPanel.activeSelf);
		// On save, shadows off, HD textures off (texture limit 1) and automatic quality off take
		// effect at once.
		Assert.Equal("None 1 False", Run("Light.shadows") + " " + QualitySettings.masterTextureLimit + " " + Run("QualityAdaption.enabled"));
		// With audio off, the volume factor and the menu music are 0 even though the slider is at
		// 0.3. Manual arrows turn off tilt steering and give a manual gearbox.
		Assert.Equal("0 0 False True", Run("OptionsManager.volumeFactor") + " " + Run("MenuManager.menuMusicIntro.volume") + " " + Run("PersistentData.steerTilt") + " " + Run("PersistentData.transmissionManual"));

		Restart();
		Click("Btn_Options");
		// After the restart, the panel is filled from the saved options.
		Assert.Equal("False 0.3 False False", Run("PersistentData.shadows") + " " + Run("OptionsManager.sliderMusicVolume.value") + " " + Run("OptionsManager.toggleAudioOn.isOn") + " " + Run("OptionsManager.toggleHDTexture.isOn"));
		Assert.Equal(3, OptionsManager.Instance.indexcontrolImages);
		Click("Btn_OptionsClose");
		// Closing without saving also hides the panel.
		Assert.False(OptionsManager.Instance.optionsPanel.activeSelf);
	}

	[Fact]
	public void EscapeAsksBeforeQuitting()
	{
		Start();
		Escape();
		Assert.Equal("EXIT", Dialog());
		Click("Btn_DialogCancel");
		Assert.Null(Dialog());
		// Cancel leaves the game running. Only OK on the exit dialog sets quitRequested.
		Assert.False(Engine.quitRequested);
		Escape();
		Click("Btn_DialogOK");
		Assert.True(Engine.quitRequested);
	}

	// Issue 4: the stored dialog text keeps its placeholders, so a second showing gets its own values.
	[Fact]
	public void DialogPlaceholdersAreFilledAfreshEachTime()
	{
		Start();
		Click("Btn_Garage", "Btn_Right", "Btn_Right", "Btn_BuyCar");
		// The Muscle costs 2000 and the player has 500, so 1500 more is needed.
		Assert.Equal("This costs 2000. You need 1500 more. Get more cash?", Run("DialogManager.textMeshText.text"));
		// Going back, buying the Sprinter leaves 100, so the same dialog for the Muscle now needs
		// 2000 - 100 = 1900.
		Click("Btn_DialogCancel", "Btn_Left", "Btn_BuyCar", "Btn_Right", "Btn_BuyCar");
		Assert.Equal("This costs 2000. You need 1900 more. Get more cash?", Run("DialogManager.textMeshText.text"));
		// The stored text still holds its placeholder after being shown twice.
		Assert.Contains("[2]", DialogManager.Instance.dialogTexts.Find(d => d.ID == "NOTENOUGHCASH").text);
	}

	[Fact]
	public void TrackListSellsLockedTracksAndOpensTheRaceModes()
	{
		Start();
		Click("Btn_QuickRace");
		TrackCellView[] rows = Cells<TrackCellView>();
		Assert.Equal(7, rows.Length);
		// Seven tracks: row 4 is locked and sold for 300, and row 2 is paid-only.
		Assert.Equal("True 300 True", rows[4].locker.activeSelf + " " + rows[4].buyGameObject.GetComponentInChildren<TMPro.TMP_Text>().text + " " + rows[2].paidOnlyVersion.activeSelf);

		// The scroll position is kept when the list is left and opened again.
		Data.menuManager.trackSelectionPanel.GetComponentInChildren<TrackScrollerController>().myScroller.ScrollPosition = 600f;
		Click("Btn_BackTracks", "Btn_QuickRace");
		// The scroll position is both restored and saved under a PlayerPrefs key.
		Assert.Equal("600 600", Run("TrackScrollerController.myScroller.ScrollPosition") + " " + PlayerPrefs.GetFloat("scrollPosTrackScrollerQuickRace"));

		Pick<TrackCellView>(2);
		Assert.True(Data.menuManager.buyFullVersionPanel.activeSelf);
		Click("Btn_BackFullVersion");
		Pick<TrackCellView>(4);
		// Row 4 is bought on the tap: 500 - 300 = 200, and the unlock is saved as "true".
		Assert.Equal("200 False true", Data.cash + " " + Data.tracks[4].locked + " " + PlayerPrefsObscured.GetString("track_4"));
		Assert.False(Cells<TrackCellView>()[4].locker.activeSelf);
		Pick<TrackCellView>(3);
		Assert.Equal("NOTENOUGHCASH", Dialog());
		// Row 3 costs more than 200, so it stays locked.
		Assert.True(Data.tracks[3].locked);

		Click("Btn_DialogCancel");

		// Bought with enough cash, that track is still unlocked after a restart.
		Data.cash = Data.cash + 1500;
		// With 200 + 1500 = 1700 the purchase goes through and leaves 200, so row 3 costs 1500.
		Pick<TrackCellView>(3);
		Restart();
		Assert.Equal("200 False", Data.cash + " " + Data.tracks[3].locked);
		Click("Btn_QuickRace");
		Pick<TrackCellView>(4);
		// An unlocked row opens the race mode panel, closes the track list and selects track 4.
		Assert.Equal("True False 4", GameObject.Find("RaceModePanel").activeSelf + " " + Data.menuManager.trackSelectionPanel.activeSelf + " " + Data.selectedTrack);
	}

	// `click NAME N` takes the Nth row as the list shows it, also once the scroller has reused its cells for another list.
	[Fact]
	public void ARowClickTakesTheRowShownAfterTheCellsWereReused()
	{
		Start();
		// The last step counts rows from 1: row 5 is track 4, the 300 track, which leaves 200.
		Click("Btn_QuickRace", "Btn_BackTracks", "Btn_Career", "CareerCellView(Clone)", "Btn_BackTracks", "Btn_BackCareer", "Btn_QuickRace", "TrackCellView(Clone) 5");
		Assert.Equal("200 False", Data.cash + " " + Data.tracks[4].locked);
	}

	[Fact]
	public void CareerShowsLockedChampionshipAndStartsADriftRace()
	{
		Start();
		Click("Btn_Career");
		Assert.Equal("Rookie Cup Pro Series", string.Join(" ", Cells<CareerCellView>().Select(c => c.champName.text)));
		Pick<CareerCellView>(1);
		// Two championships are listed, and tapping the locked second one shows a dialog.
		Assert.Equal("CHAMPLOCKED", Dialog());
		Click("Btn_DialogOK");

		Pick<CareerCellView>(0);
		TrackCellView[] rows = Cells<TrackCellView>();
		// The first championship has four tracks. Its first shows 1200 for gold, 800 for silver
		// and no best result yet.
		Assert.Equal("Harbour 1200 800 0", rows[0].trackName.text + " " + rows[0].scoreGold.text + " " + rows[0].scoreSilver.text + " " + rows[0].bestResult.text);
		Assert.Equal(4, rows.Length);
		Pick<TrackCellView>(1);
		Assert.Equal("4 driftRace True", Application.loadedLevel + " " + Data.raceMode + " " + Data.careerMode);
		// The second row loads scene 4 as a drift race in career mode, with global track 5
		// selected.
		Assert.Equal(5, Data.selectedTrack);
	}

	// A player whose old results give a bronze cup in the first championship finds the second one unlocked.
	[Fact]
	public void ACupInOneChampionshipUnlocksTheNext()
	{
		Engine.Reset();
		// Old per-key results on two tracks of the first championship are enough for a bronze cup.
		PlayerPrefsObscured.SetInt("maxPoints_rookiecup_harbour", 65000);
		PlayerPrefsObscured.SetInt("maxPoints_rookiecup_mountain", 61000);
		PlayerPrefs.Save();
		Start();
		Click("Btn_Career");
		Assert.Equal("bronze gold", Data.championships[0].cup + " " + Data.championships[0].tracks[0].medal);
		Assert.False(Data.championships[1].locked);
		Assert.False(Cells<CareerCellView>()[1].locker.activeSelf);
		// The unlock is saved, the track at index 3 is unlocked too, and the cloud's selected
		// championship moves to 1.
		Assert.Equal("false False 1", PlayerPrefsObscured.GetString("championship_1_locked") + " " + Data.tracks[3].locked + " " + CloudVariables.selectedChampionship);

		Pick<CareerCellView>(0);
		// The row shows the old best result and the gold medal sprite.
		Assert.Equal("65000 medal_gold", Cells<TrackCellView>()[0].bestResult.text + " " + Cells<TrackCellView>()[0].trackMedalImage.sprite.name);
	}

	[Fact]
	public void LeaderboardListsOnlineAndDeviceEntries()
	{
		Start();
		foreach (string doc in new[] { "{\"trackId\":\"harbour\",\"countryCode\":\"DE\",\"playerName\":\"Anna\",\"vehicle\":0,\"trackTime\":\"01:10.000\",\"score\":50000}",
			"{\"trackId\":\"harbour\",\"countryCode\":\"FR\",\"playerName\":\"Bert\",\"vehicle\":1,\"trackTime\":\"01:20.000\",\"score\":70000}",
			"{\"trackId\":\"harbour\",\"countryCode\":\"DE\",\"playerName\":\"Cleo\",\"vehicle\":0,\"trackTime\":\"01:05.000\",\"score\":30000}" })
			App42API.BuildStorageService().InsertJSONDocument("LEADERBOARD", "leaderboard", doc, new NoCallBack());
		Click("Btn_Leaderboard");
		// Three entries for one track go into the App42 storage first. The default board ranks
		// them by score, highest first.
		Assert.Equal("Harbour: 1 Bert Sprinter 70000, 2 Anna Rookie 50000, 3 Cleo Rookie 30000", Board());

		// Sets the player's flag to DE, the code the country toggle filters on.
		Run("MenuManager.SaveFlag DE Germany");
		Set("Toggle_Country", "True");
		Set("Toggle_TimeAttack", "True");
		// Country plus time attack keeps only the two DE entries, faster time first, which here
		// puts the lower score first.
		Assert.Equal("Harbour: 1 Cleo Rookie 30000, 2 Anna Rookie 50000", Board());

		Click("Btn_RightTrack");
		Assert.Equal("LEADERBOARDNOENTRIES", Dialog());
		Click("Btn_DialogOK");
		Click("Btn_LeftTrack");
		// The next track has no entries, so a dialog shows. Going back left shows the same two
		// rows again.
		Assert.Equal("Harbour: 1 Cleo Rookie 30000, 2 Anna Rookie 50000", Board());
		// The board stays on the next track, Desert Ring, which is the track the device entries
		// below are written for.
		Click("Btn_RightTrack", "Btn_DialogOK");

		// This device's entries (written by races) for the shown track, fastest first.
		foreach (var (name, time, i) in new[] { ("Dora", "01:30.000", 0), ("Emil", "01:25.000", 1) })
		{
			// Device entries are indexed PlayerPrefs keys, each holding a name, a track and a
			// time.
			PlayerPrefs.SetString("playerName" + i, name);
			PlayerPrefs.SetString("trackName" + i, "desertring");
			PlayerPrefs.SetString("trackTime" + i, time);
		}
		Set("Toggle_Device", "True");
		// Device rows are ranked by time, fastest first, and show 0 points.
		Assert.Equal("Desert Ring: 1 Emil Rookie 0, 2 Dora Rookie 0", Board());

		// A store the server cannot read: the load fails.
		System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "app42_store.json"), "not json");
		// Switching to the online world again reloads from the broken file.
		Run("LeaderboardScrollerController.OnActivateOnlineWorld True");
		Assert.Equal("LEADERBOARDLOADINGFAILED", Dialog());
	}

	[Fact]
	public void TheOnlineLeaderboardPagesInMoreRowsOnScroll()
	{
		Start();
		// Sixty entries, with scores from 1000 to 1059.
		for (int n = 0; n < 60; n++)
			App42API.BuildStorageService().InsertJSONDocument("LEADERBOARD", "leaderboard", "{\"trackId\":\"harbour\",\"countryCode\":\"DE\",\"playerName\":\"P" + n
				+ "\",\"vehicle\":0,\"trackTime\":\"01:10.000\",\"score\":" + (1000 + n) + "}", new NoCallBack());
		Click("Btn_Leaderboard");
		LeaderboardScrollerController board = Object.FindObjectOfType<LeaderboardScrollerController>();
		// The first load brings 50 rows.
		Assert.Equal(50, board.GetNumberOfCells(board.myScroller));

		board.myScroller.ScrollPosition = board.myScroller.ScrollSize;
		Engine.Frame();
		// Scrolling to the end loads the other 10. The last row, rank 60, has the lowest score,
		// 1000.
		Assert.Equal(60, board.GetNumberOfCells(board.myScroller));
		Assert.Equal("60 P0", Cells<LeaderboardCellView>().Select(c => c.rank.text + " " + c.name.text).Last());

		// The list has ended: its bottom reached again brings no "no entries" dialog over the rows shown.
		board.myScroller.ScrollPosition = board.myScroller.ScrollSize;
		Engine.Frame();
		Assert.Null(Dialog());
		// A second scroll to the end finds nothing more, shows no dialog and keeps the 60 rows.
		Assert.Equal(60, board.GetNumberOfCells(board.myScroller));
	}

	/// <summary>
	/// The shown track name, then for each row its rank, name, car (icon sprite name without
	/// "CarIcon_") and points.
	/// </summary>
	static string Board() => Run("LeaderboardScrollerController.trackName.text") + ": " +
		string.Join(", ", Cells<LeaderboardCellView>().Select(c => c.rank.text + " " + c.name.text + " " + c.car.sprite.name.Replace("CarIcon_", "") + " " + c.points.text));

	/// <summary>
	/// The inserts need no result, so both callbacks do nothing.
	/// </summary>
	class NoCallBack : App42CallBack
	{
		public void OnSuccess(object response) { }
		public void OnException(System.Exception e) { }
	}

	[Fact]
	public void ChoosingARaceModeLoadsTheTrackScene()
	{
		Start();
		Click("Btn_QuickRace");
		Pick<TrackCellView>(1);
		Click("Btn_TimeAttack");
		// Time attack on track 1 loads scene 3, saves the mode and marks the game as in a race.
		Assert.Equal("3 timeAttackRace True", Application.loadedLevel + " " + PlayerPrefs.GetString("raceMode") + " " + Data.inGame);
		// After the load, the menu and its garage car are gone.
		Assert.Null(Object.FindObjectOfType<MenuManager>());
		Assert.Null(GameObject.Find("Rookie_Garage(Clone)"));
	}
}
