/// <summary>
/// Three leaderboard choices: two online scopes (world, country) and one local list.
/// </summary>
public enum LeaderboardType
{
	onlineWorld,
	onlineCountry,
	local
}
