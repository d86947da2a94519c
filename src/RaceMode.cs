/// <summary>
/// Only drift race and time attack end after the track's lap count.
/// </summary>
public enum RaceMode
{
	driftRace,
	timeAttackRace,
	freeRide,
	training
}
