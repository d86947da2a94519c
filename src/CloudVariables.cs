/*
 * Holds the player's saved state as named cloud prefs, one private static field per key with its
 * default value, each exposed by a static property that reads and writes that pref's Value. All
 * the fields are built by the static initializer, so the first access to any property creates
 * every pref at once.
 */
using CloudOnce.CloudPrefs;

namespace CloudOnce
{
	/// <summary>
	/// The game's cloud variables, as CloudOnce generates them from its settings. Each one is a
	/// cloud pref: setting it changes the value in memory, Cloud.Storage.Save and
	/// DataManager.SaveToDisk store it.
	/// </summary>
	public static class CloudVariables
	{
		/// <summary>
		/// A new profile starts with 500 cash and 0 total points.
		/// </summary>
		private static readonly CloudInt _cash = new CloudInt("cash", 500);
		private static readonly CloudInt _totalPoints = new CloudInt("totalPoints", 0);
		/// <summary>
		/// The string prefs start empty until something sets them.
		/// </summary>
		private static readonly CloudString _countryCode = new CloudString("countryCode", string.Empty);
		private static readonly CloudString _playerName = new CloudString("playerName", string.Empty);
		private static readonly CloudString _tracksUnlocked = new CloudString("tracksUnlocked", string.Empty);
		/// <summary>
		/// Defaults to -1, unlike the selection indexes below, which start at 0.
		/// </summary>
		private static readonly CloudInt _indexCInternal = new CloudInt("indexCInternal", -1);
		private static readonly CloudInt _selectedVehicle = new CloudInt("selectedVehicle", 0);
		private static readonly CloudInt _selectedTrack = new CloudInt("selectedTrack", 0);
		private static readonly CloudInt _selectedChampionship = new CloudInt("selectedChampionship", 0);
		/// <summary>
		/// Both flags start false.
		/// </summary>
		private static readonly CloudBool _purchaseMade = new CloudBool("purchaseMade", false);
		private static readonly CloudBool _facebook500 = new CloudBool("facebook500", false);

		/// <summary>
		/// The getters and setters pass straight through to Value with no range check, so a
		/// negative cash or an out-of-range index is stored as given.
		/// </summary>
		public static int cash { get { return _cash.Value; } set { _cash.Value = value; } }
		public static int totalPoints { get { return _totalPoints.Value; } set { _totalPoints.Value = value; } }
		public static string countryCode { get { return _countryCode.Value; } set { _countryCode.Value = value; } }
		public static string playerName { get { return _playerName.Value; } set { _playerName.Value = value; } }
		public static string tracksUnlocked { get { return _tracksUnlocked.Value; } set { _tracksUnlocked.Value = value; } }
		public static int indexCInternal { get { return _indexCInternal.Value; } set { _indexCInternal.Value = value; } }
		public static int selectedVehicle { get { return _selectedVehicle.Value; } set { _selectedVehicle.Value = value; } }
		public static int selectedTrack { get { return _selectedTrack.Value; } set { _selectedTrack.Value = value; } }
		public static int selectedChampionship { get { return _selectedChampionship.Value; } set { _selectedChampionship.Value = value; } }
		public static bool purchaseMade { get { return _purchaseMade.Value; } set { _purchaseMade.Value = value; } }
		public static bool facebook500 { get { return _facebook500.Value; } set { _facebook500.Value = value; } }
	}
}
