/*
 * Holds fixed float tables for several tire sets, each set as a front and a rear array under the
 * prefixes a, b and c. Every a array has 15 entries, each b array 11 or 13, and each c array 18 or
 * none at all. Readers index by position and must cope with both b lengths and with empty c
 * arrays. The fields are public and static but not readonly, so each array is one shared instance
 * and a write to any element changes it for every reader.
 */
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// A static class is never instantiated; its arrays are built once, when the type is first used.
/// </summary>
static class TireParameters
{
	/// <summary>
	/// F1 front and rear a arrays differ in several entries, including indices 0 to 4.
	/// </summary>
	public static float[] aF1Front = new float[] { 1.39f, -90, 1900, 2900, 7.200f, 0.024f, -0.24f, 1, -0.03f, 0, -0.15f, -8.5f, -0.29f, 17.4f, -2.4f };
	public static float[] aF1Rear = new float[] { 1.55f, -50, 2000, 2800, 10.000f, 0.024f, -0.24f, 1, -0.03f, 0, -0.015f, -8.5f, -0.29f, 17.8f, -2.4f };

	/// <summary>
	/// These b arrays have 11 entries, so code reading b tables cannot assume 13.
	/// </summary>
	public static float[] bF1Front = new float[] { 1.95f, -85, 1950, 24.3f, 390, 0.07f, 0, 0.059f,  0.26f, 0, 0 };
	public static float[] bF1Rear = new float[] { 1.75f, -100, 2200, 23.3f, 410, 0.075f, 0, 0.055f, -0.024f, 0.014f, 0.26f };

	/// <summary>
	/// Front and rear differ only at indices 1 to 4.
	/// </summary>
	public static float[] cF1Front = new float[] { 2.2f, -4.1f, -4.2f, -1.8f, -9.1f, 0.0225f, 0, 0.044f, -0.58f, 0.18f, 0.043f, 0.048f, -0.0035f, -0.18f, 0.14f, -1.029f, 0.27f, -1.1f };
	public static float[] cF1Rear = new float[] { 2.2f, -4.3f, -4.4f, -1.9f, -9.6f, 0.0225f, 0, 0.044f, -0.58f, 0.18f, 0.043f, 0.048f, -0.0035f, -0.18f, 0.14f, -1.029f, 0.27f, -1.1f };

	/// <summary>
	/// Front and rear differ only at index 1, -85 against -45.
	/// </summary>
	public static float[] aCompetitionFrontNew = new float[] { 1.6f, -85f, 1600, 1675, 7.500f, 0.014f, -0.24f, 0.14f, -0.03f, 0, 0, 0, -0.29f, 17.8f, 0 };
	public static float[] aCompetitionRearNew = new float[] { 1.6f, -45, 1600, 1675, 7.500f, 0.014f, -0.24f, 0.14f, -0.03f, 0, 0, 0, -0.29f, 17.8f, 0 };

	/// <summary>
	/// Identical in content but separate instances, so changing one leaves the other as it is.
	/// </summary>
	public static float[] bCompetitionFrontNew = new float[] { 1.55f, -80, 1600, 23.3f, 383, 0.05f, 0, 0.055f, -0.024f, 0, 0, 0, 0 };
	public static float[] bCompetitionRearNew = new float[] { 1.55f, -80, 1600, 23.3f, 383, 0.05f, 0, 0.055f, -0.024f, 0, 0, 0, 0 };

	/// <summary>
	/// The two c arrays match entry for entry.
	/// </summary>
	public static float[] cCompetitionFrontNew = new float[] { 2.1f, -3.9f, -3.9f, -1.26f, -8.2f, 0.025f, 0, 0.044f, -0.58f, 0.18f, 0.043f, 0.048f, -0.0035f, -0.18f, 0.14f, -1.029f, 0.27f, -1.1f};
	public static float[] cCompetitionRearNew = new float[] { 2.1f, -3.9f, -3.9f, -1.26f, -8.2f, 0.025f, 0, 0.044f, -0.58f, 0.18f, 0.043f, 0.048f, -0.0035f, -0.18f, 0.14f, -1.029f, 0.27f, -1.1f};

	/// <summary>
	/// Front and rear differ only at index 2, 1100 against 1150, the same pair the b arrays below
	/// hold at index 2.
	/// </summary>
	public static float[] aTruckFrontNew = new float[] { 1.6f, -12, 1100, 3600, 7.500f, 0.014f, -0.24f, 0.14f, -0.03f, 0, 0, 0, -0.29f, 17.8f, 0 };
	public static float[] aTruckRearNew = new float[] { 1.6f, -12, 1150, 3600, 7.500f, 0.014f, -0.24f, 0.14f, -0.03f, 0, 0, 0, -0.29f, 17.8f, 0 };

	/// <summary>
	/// These b arrays have 13 entries.
	/// </summary>
	public static float[] bTruckFrontNew = new float[] { 1.55f, -11.3f, 1100, 23.3f, 383, 0.1f, 0, 0.055f, -0.024f, 0, 0, 0, 0 };
	public static float[] bTruckRearNew = new float[] { 1.55f, -11.3f, 1150, 23.3f, 383, 0.1f, 0, 0.055f, -0.024f, 0, 0, 0, 0 };

	/// <summary>
	/// Index 2 differs by axle here too, 1100 front and 1200 rear, as in bTruck below.
	/// </summary>
	public static float[] aTruckFront = new float[] { 1.2f, 0, 1100, 2600, 8.700f, 0.014f, -0.24f, 1, -0.03f, 0, 0, 0, -0.29f, 17.8f, 0 };
	public static float[] aTruckRear = new float[] { 1.2f, 0, 1200, 2600, 8.700f, 0.014f, -0.24f, 1, -0.03f, 0, 0, 0, -0.29f, 17.8f, 0 };

	/// <summary>
	/// Index 0 is 1.2, as in aTruck.
	/// </summary>
	public static float[] bTruckFront = new float[] { 1.2f, 0, 1100, 23.3f, 370, 0.1f, 0, 0.055f, -0.024f, 0, 0, 0, 0};
	public static float[] bTruckRear = new float[] { 1.2f, 0, 1200, 23.3f, 370, 0.1f, 0, 0.055f, -0.024f, 0, 0, 0, 0};

	/// <summary>
	/// Off-road front and rear a arrays are identical.
	/// </summary>
	public static float[] aOffRoadFront = new float[] { 1.33f, 0, 2828, 667, 13.000f, 0.013f, -0.36f, 1, -0.03f, -0.006f, -0.032f, 0, 0, 0, 0};
	public static float[] aOffRoadRear = new float[] { 1.33f, 0, 2828, 667, 13.000f, 0.013f, -0.36f, 1, -0.03f, -0.006f, -0.032f, 0, 0, 0, 0};

	/// <summary>
	/// 11 entries; index 1 and indices 6 to 10 are zero.
	/// </summary>
	public static float[] bOffRoadFront = new float[] { 1.668450000f, 0, 2166.2f, 148, 229.000000000f, 0.257879f, 0, 0, 0, 0, 0};
	public static float[] bOffRoadRear = new float[] { 1.668450000f, 0, 2166.2f, 148, 229.000000000f, 0.257879f, 0, 0, 0, 0, 0};

	/// <summary>
	/// Length 0: this set has no c data, so any read by index must check Length first.
	/// </summary>
	public static float[] cOffRoadFront = new float[0];
	public static float[] cOffRoadRear = new float[0];

	/// <summary>
	/// Front and rear match; index 2 is 1550 here but 1700 in the b arrays below.
	/// </summary>
	public static float[] aCompetitionFront = new float[] { 1.3f, -35, 1550, 2200, 8.7f, 0.014f, -0.24f, 1, -0.03f, 0, 0, 0, -0.29f, 17.8f, 0 };
	public static float[] aCompetitionRear = new float[] { 1.3f, -35, 1550, 2200, 8.7f, 0.014f, -0.24f, 1, -0.03f, 0, 0, 0, -0.29f, 17.8f, 0 };

	public static float[] bCompetitionFront = new float[] {1.3f, -70, 1700, 23.3f, 350, 0.05f, 0, 0.055f, -0.024f, 0, 0, 0, 0 };
	public static float[] bCompetitionRear = new float[] { 1.3f, -70, 1700, 23.3f, 350, 0.05f, 0, 0.055f, -0.024f, 0, 0, 0, 0};

	/// <summary>
	/// cCompetitionFront matches cCompetitionFrontNew except at index 0, 2.2 against 2.1; front and
	/// rear differ at indices 1, 3 and 4.
	/// </summary>
	public static float[] cCompetitionFront = new float[] { 2.2f, -3.9f, -3.9f, -1.26f, -8.2f, 0.025f, 0, 0.044f, -0.58f, 0.18f, 0.043f, 0.048f, -0.0035f, -0.18f, 0.14f, -1.029f, 0.27f, -1.1f};
	public static float[] cCompetitionRear = new float[] { 2.2f, -4.1f, -3.9f, -1.36f, -8.1f, 0.025f, 0, 0.044f, -0.58f, 0.18f, 0.043f, 0.048f, -0.0035f, -0.18f, 0.14f, -1.029f, 0.27f, -1.1f};

	/// <summary>
	/// Super sport front and rear match.
	/// </summary>
	public static float[] aSuperSportFront = new float[] { 1.25f, -45, 1600, 1900, 8.0f, 0.015f, -0.25f, 0.1f, -0.03f, -0.001f, -0.15f, 0, -0.29f, 17.8f, -2.4f };
	public static float[] aSuperSportRear = new float[] { 1.25f, -45, 1600, 1900, 8.0f, 0.015f, -0.25f, 0.1f, -0.03f, -0.001f, -0.15f, 0, -0.29f, 17.8f, -2.4f };

	/// <summary>
	/// 11 entries, like the F1 and touring b arrays.
	/// </summary>
	public static float[] bSuperSportFront = new float[] { 1.35f, -40, 1600, 23.3f, 240, 0.1f, -0.05f, 0.05f, -0.025f, 0.015f, 0.4f};
	public static float[] bSuperSportRear = new float[] { 1.35f, -40, 1600, 23.3f, 240, 0.1f, -0.05f, 0.05f, -0.025f, 0.015f, 0.4f};
	
	/// <summary>
	/// No c data for this set.
	/// </summary>
	public static float[] cSuperSportFront = new float[0];
	public static float[] cSuperSportRear = new float[0];

	/// <summary>
	/// Zeros sit at indices 1, 5, 8 and 11 to 14.
	/// </summary>
	public static float[] aSportFront = new float[] { 1.4f, 0, 1500, 1900, 8.7f, 0, -0.359f, 1, 0, -0.00611f, -0.0322f, 0, 0, 0, 0};
	public static float[] aSportRear = new float[] { 1.4f, 0, 1500, 1900, 8.7f, 0, -0.359f, 1, 0, -0.00611f, -0.0322f, 0, 0, 0, 0 };

	/// <summary>
	/// 13 entries, nonzero only at indices 0, 2, 4 and 8.
	/// </summary>
	public static float[] bSportFront = new float[] { 1.4f, 0, 1500, 0, 229, 0, 0, 0, -1, 0, 0, 0, 0 };
	public static float[] bSportRear = new float[] { 1.4f, 0, 1500, 0, 229, 0, 0, 0, -1, 0, 0, 0, 0 };

	/// <summary>
	/// Empty, like the other sets without c data.
	/// </summary>
	public static float[] cSportFront = new float[0];
	public static float[] cSportRear = new float[0];

	/// <summary>
	/// Touring front and rear match.
	/// </summary>
	public static float[] aTouringFront = new float[] { 1.5f, -27, 1500, 1900, 7.200f, 0.014f, -0.24f, 1, -0.03f, 0, -0.15f, -8.5f, -0.29f, 17.8f, -2.4f};
	public static float[] aTouringRear = new float[] { 1.5f, -27, 1500, 1900, 7.200f, 0.014f, -0.24f, 1, -0.03f, 0, -0.15f, -8.5f, -0.29f, 17.8f, -2.4f};

	/// <summary>
	/// Matches bF1Rear at index 3 and from index 5 on.
	/// </summary>
	public static float[] bTouringFront = new float[] { 1.5f, -55, 1500, 23.3f, 165, 0.075f, 0, 0.055f, -0.024f, 0.014f, 0.26f};
	public static float[] bTouringRear = new float[] { 1.5f, -55, 1500, 23.3f, 165, 0.075f, 0, 0.055f, -0.024f, 0.014f, 0.26f};

	public static float[] cTouringFront = new float[0];
	public static float[] cTouringRear = new float[0];

	/// <summary>
	/// An empty initializer also gives length 0, the same as new float[0].
	/// </summary>
	public static float[] cTruckFront = new float[] {};
	public static float[] cTruckRear = new float[] {};

}
