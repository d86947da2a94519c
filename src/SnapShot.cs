/*
 * Records replay data as lists of body positions and rotations, per-wheel values and car values,
 * plus playback fields, and converts it to Base64 through a binary stream. WriteToStream emits
 * each list as an int count followed by its entries' fields. ReadFromStream rebuilds fresh lists
 * in the same order, and Serialize and Deserialize wrap both with a MemoryStream and Base64.
 * Whether a wheel entry includes a squeal value on read depends on the static
 * ReplayManager.isNewVersion flag, which must match the data before deserializing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

[Serializable]
public class SnapShot
{
	//physics
	public List<SerializableVector3> bodyPositions = new List<SerializableVector3>();
	public List<SerializableQuaternion> bodyRotations = new List<SerializableQuaternion>();
	/// <summary>
	/// This field has no initializer and is null on a new instance; WriteToStream reads its Length,
	/// so it must be assigned first.
	/// </summary>
	public List<WheelValue>[] wheelValues;
	public List<CarValue> carValues = new List<CarValue>();
	//other
	public int snapShotsCount;
	public float playbackTime;
	public float startPlaybackShift;
	public int replayIndexC  = -1;



	public static void WriteToStream(SnapShot snapShot, Stream where)
	{
		BinaryWriter writer = new BinaryWriter(where);

		// The reader takes each position as three singles (12 bytes) and each rotation as four in
		// x, y, z, w order (16 bytes).
		writer.Write(snapShot.bodyPositions.Count);
		foreach (SerializableVector3 entry in snapShot.bodyPositions)
		{
			writer.Write(entry.x);
			writer.Write(entry.y);
			writer.Write(entry.z);
		}

		writer.Write(snapShot.bodyRotations.Count);
		foreach (SerializableQuaternion entry in snapShot.bodyRotations)
		{
			writer.Write(entry.x);
			writer.Write(entry.y);
			writer.Write(entry.z);
			writer.Write(entry.w);
		}

		// The outer count is the number of wheel lists; each list then writes its own count and
		// entries, which ReadFromStream takes as nine singles, one int32 and a final single, 44
		// bytes with squeal.
		writer.Write(snapShot.wheelValues.Length);
		for (int i = 0; i < snapShot.wheelValues.Length; i++)
		{
			writer.Write(snapShot.wheelValues[i].Count);
			foreach (WheelValue wheelValue in snapShot.wheelValues[i])
			{
				writer.Write(wheelValue.compression);
				writer.Write(wheelValue.angularVelocity);
				writer.Write(wheelValue.steering);
				writer.Write(wheelValue.dynamicCamber);
				writer.Write(wheelValue.slipVelo);
				writer.Write(wheelValue.slipVeloSmoke);
				writer.Write(wheelValue.wheelVelo.x);
				writer.Write(wheelValue.wheelVelo.y);
				writer.Write(wheelValue.wheelVelo.z);
				writer.Write(wheelValue.materialIndex);
				writer.Write(wheelValue.squeal);
			}
		}

		// Car entries come back as twelve four-byte values: rpm, throttle, turbo pressure,
		// blowOff, gear as int32, brake, then velocity and angular velocity.
		writer.Write(snapShot.carValues.Count);
		foreach (CarValue carValue in snapShot.carValues)
		{
			writer.Write(carValue.rpm);
			writer.Write(carValue.throttle);
			writer.Write(carValue.currentTurboPressure);
			writer.Write(carValue.blowOff);
			writer.Write(carValue.gear);
			writer.Write(carValue.brake);
			writer.Write(carValue.velocity.x);
			writer.Write(carValue.velocity.y);
			writer.Write(carValue.velocity.z);
			writer.Write(carValue.angularVelocity.x);
			writer.Write(carValue.angularVelocity.y);
			writer.Write(carValue.angularVelocity.z);
		}

		writer.Write(snapShot.snapShotsCount);
		writer.Write(snapShot.playbackTime);
		writer.Write(snapShot.startPlaybackShift);
		writer.Write(snapShot.replayIndexC);
	}



	/// <summary>
	/// A zero count gives an empty list, not null.
	/// </summary>
	public static SnapShot ReadFromStream(Stream from)
	{
		BinaryReader reader = new BinaryReader(from);
		SnapShot snapShot = new SnapShot();

		int bodyPositionsCount = reader.ReadInt32();
		snapShot.bodyPositions = new List<SerializableVector3>();
		for (int i = 0; i < bodyPositionsCount; i++)
		{
			SerializableVector3 bodyPosition = new SerializableVector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			snapShot.bodyPositions.Add(bodyPosition);
		}

		int bodyRotationsCount = reader.ReadInt32();
		snapShot.bodyRotations = new List<SerializableQuaternion>();
		for (int i = 0; i < bodyRotationsCount; i++)
		{
			SerializableQuaternion bodyRotation = new SerializableQuaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			snapShot.bodyRotations.Add(bodyRotation);
		}

		// A negative wheel list count makes this allocation throw OverflowException.
		snapShot.wheelValues = new List<WheelValue>[reader.ReadInt32()];
		for (int i = 0; i < snapShot.wheelValues.Length; i++)
		{
			int wheelValuesCount = reader.ReadInt32();
			snapShot.wheelValues[i] = new List<WheelValue>();
			for (int j = 0; j < wheelValuesCount; j++)
			{
				WheelValue wheelValue = new WheelValue();
				wheelValue.compression = reader.ReadSingle();
				wheelValue.angularVelocity = reader.ReadSingle();
				wheelValue.steering = reader.ReadSingle();
				wheelValue.dynamicCamber = reader.ReadSingle();
				wheelValue.slipVelo = reader.ReadSingle();
				wheelValue.slipVeloSmoke = reader.ReadSingle();
				wheelValue.wheelVelo = new SerializableVector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
				wheelValue.materialIndex = reader.ReadInt32();
				// WriteToStream always writes squeal, so its output reads back in step only when
				// ReplayManager.isNewVersion is true; when the flag is false, each wheel entry is
				// read four bytes short and every later field shifts.
				if (ReplayManager.isNewVersion)
				{
					wheelValue.squeal = reader.ReadSingle();
				}
				snapShot.wheelValues[i].Add(wheelValue);
			}
		}

		int carValuesCount = reader.ReadInt32();
		snapShot.carValues = new List<CarValue>();
		for (int i = 0; i < carValuesCount; i++)
		{
			CarValue carValue = new CarValue();
			carValue.rpm = reader.ReadSingle();
			carValue.throttle = reader.ReadSingle();
			carValue.currentTurboPressure = reader.ReadSingle();
			carValue.blowOff = reader.ReadSingle();
			carValue.gear = reader.ReadInt32();
			carValue.brake = reader.ReadSingle();
			carValue.velocity = new SerializableVector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			carValue.angularVelocity = new SerializableVector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			snapShot.carValues.Add(carValue);
		}

		snapShot.snapShotsCount = reader.ReadInt32();
		snapShot.playbackTime = reader.ReadSingle();
		snapShot.startPlaybackShift = reader.ReadSingle();
		snapShot.replayIndexC = reader.ReadInt32();

		return snapShot;
	}



	/// <summary>
	/// Example: 100 positions, 100 rotations, four wheel lists of 100 entries and 100 car values
	/// take 1,204 + 1,604 + 17,620 + 4,804 + 16 = 25,248 bytes, or 33,664 Base64 characters.
	/// </summary>
	public static string Serialize(SnapShot snapShot)
	{
		MemoryStream stream = new MemoryStream();
		WriteToStream(snapShot, stream);
		Debug.Log("snapShot successfully serialized");
		return Convert.ToBase64String(stream.ToArray());
	}



	public static SnapShot Deserialize(string serializedData)
	{
		MemoryStream stream = new MemoryStream(Convert.FromBase64String(serializedData));
		SnapShot snapShot = ReadFromStream(stream);
		Debug.Log("snapShot successfully deserialized");
		return snapShot;
	}
}
