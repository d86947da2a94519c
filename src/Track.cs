/*
 * Holds one track's settings as plain serializable fields and has no stream methods; inside
 * Championship, the name Track refers to the nested Championship.Track instead.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class Track
{
	public bool locked;
	public string name = string.Empty;
	public ObscuredInt points = 0;
	public ObscuredFloat timeMultiplier = 1f;
	public float minScoreFactor = 1f;
	public int numberOfLaps = 2;
	public int timeLimitForBonus = 100;
	public float timeLimitMultiplierForTimeAttack = 1f;
	public bool onlyInPaidVersion = false;
	public string spriteName;
	public float positionShift = 50f;
	public string id;
	public int cost;
	public string time;
	public bool trainingTrack;
	public bool freerideMode;
	public RaceMode mode;
	public bool inverseDirection;
	public int levelIndex;
	public int levelIndexFreeVersion;

	/// <summary>
	/// HideInInspector only hides the field in Unity's Inspector; as a public field, it is still
	/// serialized.
	/// </summary>
	[HideInInspector]
	public bool wrongDirection;
}
