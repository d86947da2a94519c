using UnityEngine;

/// <summary>
/// This is our data model for one leaderboard row.
/// </summary>
public class LeaderboardScrollerData
{
    /// <summary>
    /// This is the data shown in a leaderboard cell.
    /// </summary>
    public string rank;
    public string flagID;
    public string name;
    public string carID;
    public string time;
    public string points;
    public string date;
}
