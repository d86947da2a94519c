/*
 * Holds a car's static setup (prefab path, cost, original physics values, vinyls, camera
 * placement) plus its progress, but only customizations and tracksBestResult go into the binary
 * stream. Serialize writes those two parts and Base64-encodes them. Deserialize returns a new
 * Vehicle in which every other field keeps its default value.
 */
using UnityEngine;
using System.IO;
using System;

[Serializable]
public class Vehicle
{
	public bool onlyInPaidVersion;
	public string prefabPath;
	public string id;
	public int cost;
	public string name = string.Empty;
	public int upgradedMaxPower;
	public int upgradedMaxTorque;
	public float originalWeight;
	public float originalSuspHeight;
	public float originalFrontCamber;
	public float originalRearCamber;
	public float originalSteeringAngle;
	public float originalWeightDistr;
	public float[] originalGearRatios;
	public float originalFinalRatio;
	public float originalShiftTime;
	public float originalFrontForwardGrip;
	public float originalFrontSidewaysGrip;
	public float originalRearForwardGrip;
	public float originalRearSidewaysGrip;
	public Vector3 originalRearWheelsScale;
	public Vector3 originalFrontWheelsScale;
	public Vinyl[] vinyls;
	public string texturePathBodyColor;
	public int turboChargerCost = 50000;
	public float maxRaceTimePercentageToAdd;
	public CameraPosRot cameraPosRot;
	public float positionShiftZ;
	public float positionShiftY;
	public float distanceMinShift;

	public Customizations customizations;
	public TrackBestResult [] tracksBestResult;



	/// <summary>
	/// Customizations comes first and shares this writer, then the result count and each result;
	/// customizations and tracksBestResult must both be non-null.
	/// </summary>
	public static void WriteToStream(Vehicle vehicle, Stream where)
	{
		BinaryWriter writer = new BinaryWriter(where);

		Customizations.WriteToStream(vehicle.customizations, writer);

		writer.Write(vehicle.tracksBestResult.Length);
		for (int i = 0; i < vehicle.tracksBestResult.Length; i++)
		{
			TrackBestResult.WriteToStream(vehicle.tracksBestResult[i], writer);
		}
	}



	/// <summary>
	/// One BinaryReader is shared, so Customizations.ReadFromStream leaves the position exactly
	/// where the result count starts.
	/// </summary>
	public static Vehicle ReadFromStream(Stream from)
	{
		BinaryReader reader = new BinaryReader(from);
		Vehicle vehicle = new Vehicle();

		vehicle.customizations = Customizations.ReadFromStream(reader);

		vehicle.tracksBestResult = new TrackBestResult[reader.ReadInt32()];
		for (int i = 0; i < vehicle.tracksBestResult.Length; i++)
		{
			vehicle.tracksBestResult[i] = TrackBestResult.ReadFromStream(reader);
		}

		return vehicle;
	}



	/// <summary>
	/// Example: the 238-byte customizations record plus a 4-byte count and one result with name "A"
	/// and id "B" (2+2+4+4 bytes) make 254 bytes, or 340 Base64 characters.
	/// </summary>
	public static string Serialize(Vehicle vehicle)
	{
		MemoryStream stream = new MemoryStream();
		WriteToStream(vehicle, stream);
		return Convert.ToBase64String(stream.ToArray());
	}



	/// <summary>
	/// Invalid Base64 throws FormatException, and truncated data throws EndOfStreamException.
	/// </summary>
	public static Vehicle Deserialize(string serializedData)
	{
		MemoryStream stream = new MemoryStream(Convert.FromBase64String(serializedData));
		Vehicle vehicle = ReadFromStream(stream);

		return vehicle;
	}
}
