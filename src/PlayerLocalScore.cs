using System;

/// <summary>
/// One result of the local leaderboard. trackName holds the track's id.
/// </summary>
[Serializable]
public class PlayerLocalScore
{
	public string playerName = string.Empty;
	public string trackName = string.Empty;
	public string trackTime = string.Empty;
	public int trackPoints;
	public int selectedVehicle;
	public string countryCode = string.Empty;
	public string createTime = string.Empty;
}
