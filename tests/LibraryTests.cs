/*
 * Checks the data libraries outside the menu: binary replay snapshots in the new and the old
 * layout, the cloud strings for a car and a championship, JSON snapshots, the XML parser, Crypto
 * and the hierarchy extensions. Most tests build their data by hand. Only the cloud test starts
 * the game, to get a filled PersistentData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Jobs 27-30: records, XMLParser, Crypto, the Transform / GameObject extensions.
public class LibraryTests : GameRun
{
	[Fact]
	public void ReplayRecordsReadBackInTheNewAndTheOldFormat()
	{
		SnapShot shot = new SnapShot { snapShotsCount = 2, playbackTime = 12.5f, startPlaybackShift = 0.4f, replayIndexC = 3 };
		shot.bodyPositions.Add(new SerializableVector3(1, 2, 3));
		shot.bodyRotations.Add(new SerializableQuaternion(0, 0.6f, 0, 0.8f));
		shot.wheelValues = new[] { new List<WheelValue> { new WheelValue { compression = 0.1f, materialIndex = 2, squeal = 0.7f, wheelVelo = new SerializableVector3(0, 0, 9) } }, new List<WheelValue>() };
		shot.carValues.Add(new CarValue { rpm = 5000, gear = 3, velocity = new SerializableVector3(0, 0, 20), angularVelocity = new SerializableVector3(0, 1, 0) });
		try
		{
			// isNewVersion is static and picks the layout Deserialize reads. The finally below
			// sets it back to false so later tests read the old layout.
			ReplayManager.isNewVersion = true; // a "...V2" file
			// Serialize gives a Base64 string, as the old-layout case shows by passing
			// Convert.ToBase64String to Deserialize.
			SnapShot back = SnapShot.Deserialize(SnapShot.Serialize(shot));
			Assert.Equal(2f, back.bodyPositions[0].y);
			Assert.Equal(0.6f, back.bodyRotations[0].y);
			Assert.Equal(2, back.wheelValues.Length);
			Assert.Equal(0.7f, back.wheelValues[0][0].squeal);
			Assert.Equal(3, back.carValues[0].gear);
			Assert.Equal(20f, back.carValues[0].velocity.z);
			Assert.Equal(3, back.replayIndexC);
			Assert.Equal(0.4f, back.startPlaybackShift);

			// An old file: the same layout without squeal.
			MemoryStream old = new MemoryStream();
			BinaryWriter w = new BinaryWriter(old);
			// Two zero counts, then one wheel list with one wheel: nine floats (compression 0.1,
			// angular velocity 30, wheel velocity z 9 last) and material index 2.
			w.Write(0); w.Write(0);
			w.Write(1); w.Write(1);
			foreach (float f in new float[] { 0.1f, 30, 0, 0, 0, 0, 0, 0, 9 }) w.Write(f);
			w.Write(2);
			// A zero car count, then the trailer: snapshot count 2, playback time 12.5, start
			// shift 0.4, replay index 3.
			w.Write(0);
			w.Write(2); w.Write(12.5f); w.Write(0.4f); w.Write(3);
			ReplayManager.isNewVersion = false;
			SnapShot oldShot = SnapShot.Deserialize(Convert.ToBase64String(old.ToArray()));
			Assert.Equal(30f, oldShot.wheelValues[0][0].angularVelocity);
			Assert.Equal(9f, oldShot.wheelValues[0][0].wheelVelo.z);
			Assert.Equal(2, oldShot.wheelValues[0][0].materialIndex);
			Assert.Equal(12.5f, oldShot.playbackTime);
			Assert.Equal(3, oldShot.replayIndexC);
		}
		finally { ReplayManager.isNewVersion = false; }
	}

	[Fact]
	public void CloudStringsCarryTheCarAndTheChampionship()
	{
		Start();
		PersistentData data = PersistentData.Instance;
		Customizations custom = data.vehicles[0].customizations;
		custom.ownedRims[0].selectedRimColor = 2;
		custom.selectedGearRatios = new[] { 3.1f, 2.0f, 1.4f };
		custom.selectedFrontCamberFactor = 0.25f;
		custom.isTurboDisabled = true;
		data.vehicles[0].tracksBestResult[1].bestScore = 4321;
		Championship champ = data.championships[1];
		champ.cup = Championship.Medal.silver;
		champ.tracks[2].maxPoints = 777;
		champ.tracks[2].medal = Championship.Medal.gold;

		// Writes car 0 and championship 1 into the cloud string slots that the checks below read
		// back.
		data.SaveLocalDataToCloud(0, 1);

		Vehicle car = Vehicle.Deserialize(data.cloudVehicles[0].Value);
		Assert.Equal(2, car.customizations.ownedRims[0].selectedRimColor);
		Assert.Equal(new[] { 3.1f, 2.0f, 1.4f }, car.customizations.selectedGearRatios);
		Assert.Equal(0.25f, car.customizations.selectedFrontCamberFactor);
		Assert.True(car.customizations.isTurboDisabled);
		Assert.Equal(4321, car.tracksBestResult[1].bestScore);
		// Serialising the read-back car gives the same string, so nothing is lost on the way. The
		// championship is checked the same way.
		Assert.Equal(data.cloudVehicles[0].Value, Vehicle.Serialize(car));

		Championship c = Championship.Deserialize(data.cloudChampionships[1].Value);
		Assert.Equal(champ.name, c.name);
		Assert.Equal(Championship.Medal.silver, c.cup);
		Assert.Equal(777, (int)c.tracks[2].maxPoints);
		Assert.Equal(Championship.Medal.gold, c.tracks[2].medal);
		Assert.Equal(data.cloudChampionships[1].Value, Championship.Serialize(c));
	}

	[Fact]
	public void SnapShotJsonReadsBackAndBadJsonGivesNull()
	{
		// The score is above int range, so it must come back as a long.
		snapShot sample = new snapShot { score = 1234567890123, gear = 4, steer = -0.5f };
		sample.pos(new Vector3(1.5f, 2, 3));
		sample.rot(new Quaternion(0, 0.6f, 0, 0.8f));
		string json = JsonSerializer.Serialize(sample.SerializedJSON());

		snapShot back = new snapShot();
		Hashtable table = back.DeserializedJSON(json);
		// DeserializedJSON also returns the parsed table, with its values as strings.
		Assert.Equal("4", table["gear"]);
		Assert.Equal(new Vector3(1.5f, 2, 3), back.pos());
		Assert.Equal(0.6f, back.rot().y);
		Assert.Equal(1234567890123, back.score);
		Assert.Equal(-0.5f, back.steer);
		// Text that is not JSON gives null instead of throwing.
		Assert.Null(new snapShot().DeserializedJSON("{not json"));
	}

	[Fact]
	public void XmlParserGivesTheSystemTagThenEachBodyInOrder()
	{
		// Attributes apart by several spaces or a line break and a tab, a slash right after the last value.
		string xml = "<?xml version=\"1.0\"?><system version=\"2\"  name=\"cars\"><body id=\"1\"\n\tcar=\"gt\" /><body id=\"2\" car=\"rally\"/></system>";
		// XMLParser is reached by reflection through the assembly that holds Crypto.
		// CreateInstance with true allows a non-public constructor.
		Type type = typeof(Crypto).Assembly.GetType("XMLParser");
		object parser = Activator.CreateInstance(type, true);
		Hashtable[] tags = (Hashtable[])type.GetMethod("ParseString").Invoke(parser, new object[] { xml });

		// The system tag comes first, then one table per body in document order, self-closing ones
		// included.
		Assert.Equal(3, tags.Length);
		Assert.Equal("2", tags[0]["version"]);
		Assert.Equal("cars", tags[0]["name"]);
		Assert.Equal("gt", tags[1]["car"]);
		Assert.Equal("2", tags[2]["id"]);
		Assert.Equal("rally", tags[2]["car"]);
	}

	[Fact]
	public void CryptoDecryptsWhatItEncrypted()
	{
		string text = "player=Drifter_42;cash=1000";
		string secret = Crypto.Encrypt(text);
		Assert.NotEqual(text, secret);
		Assert.Equal(text, Crypto.Decrypt(secret));
	}

	[Fact]
	public void FindDeepChildAndSetLayerWalkTheHierarchy()
	{
		// No game start here: an empty scene is enough.
		Engine.Reset();
		GameObject car = new GameObject("Car");
		GameObject body = new GameObject("Body");
		body.transform.SetParent(car.transform);
		GameObject wheel = new GameObject("Wheel_FL");
		wheel.transform.SetParent(body.transform);
		wheel.SetActive(false);

		// The search goes past the direct children and finds the wheel two levels down, even
		// though it is inactive.
		Assert.Same(wheel.transform, car.transform.FindDeepChild("Wheel_FL"));
		Assert.Null(car.transform.FindDeepChild("Spoiler"));

		// By default SetLayer sets the whole tree. With false it sets only the object itself,
		// which leaves the wheel on 8.
		car.SetLayer(8);
		Assert.Equal(8, wheel.layer);
		body.SetLayer(3, false);
		Assert.Equal(3, body.layer);
		Assert.Equal(8, wheel.layer);
	}
}
