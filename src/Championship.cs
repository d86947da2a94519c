/*
 * Describes a championship (lock flags, name, earned and required medals, tracks) and converts it
 * to a Base64 string and back. Serialize writes the fields through a BinaryWriter into a
 * MemoryStream and encodes the bytes. Deserialize decodes them, and ReadFromStream reads the same
 * fields in the same order. Each track is handled by the nested Championship.Track, which hides
 * the top-level Track type inside this class. The format carries no field names or version, so
 * write and read order must match exactly.
 */
using UnityEngine;
using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class Championship
{
	public bool locked;
	public string name = string.Empty;
	public bool onlyInPaidVersion;
	public Medal cup = Medal.none;
	public Medal minCupForPrevChampToUnlock;
	public Track[] tracks;



	/// <summary>
	/// Layout is two bools, the name as a length-prefixed UTF-8 string, two medals as int32, the
	/// track count, then each track; name and tracks must be non-null or the writer throws.
	/// </summary>
	public static void WriteToStream(Championship championship, Stream where)
	{
		BinaryWriter writer = new BinaryWriter(where);

		writer.Write(championship.locked);
		writer.Write(championship.onlyInPaidVersion);
		writer.Write(championship.name);

		writer.Write((int)championship.cup);
		writer.Write((int)championship.minCupForPrevChampToUnlock);
		writer.Write(championship.tracks.Length);

		for (int i = 0; i < championship.tracks.Length; i++)
		{
			Track.WriteToStream(championship.tracks[i], writer);
		}
	}



	/// <summary>
	/// The medal casts accept any int, even outside the four enum values; a negative track count
	/// makes the allocation throw, and a short stream throws EndOfStreamException.
	/// </summary>
	public static Championship ReadFromStream(Stream from)
	{
		BinaryReader reader = new BinaryReader(from);
		Championship championship = new Championship();


		championship.locked = reader.ReadBoolean();
		championship.onlyInPaidVersion = reader.ReadBoolean();
		championship.name = reader.ReadString();

		championship.cup = (Medal)reader.ReadInt32();
		championship.minCupForPrevChampToUnlock = (Medal)reader.ReadInt32();
		championship.tracks = new Track[reader.ReadInt32()];

		for (int i = 0; i < championship.tracks.Length; i++)
		{
			championship.tracks[i] = Track.ReadFromStream(reader);
		}

		return championship;
	}



	/// <summary>
	/// Example: name "Cup" and two tracks give 1+1+4+4+4+4 = 18 bytes plus 2×24 for the tracks, 66
	/// bytes in all, which Base64 turns into 88 characters.
	/// </summary>
	public static string Serialize(Championship championship)
	{
		MemoryStream stream = new MemoryStream();
		WriteToStream(championship, stream);
		return Convert.ToBase64String(stream.ToArray());
	}



	/// <summary>
	/// Invalid Base64 throws FormatException before any field is read.
	/// </summary>
	public static Championship Deserialize(string serializedData)
	{
		MemoryStream stream = new MemoryStream(Convert.FromBase64String(serializedData));
		Championship championship = ReadFromStream(stream);

		return championship;
	}


	[Serializable]
	public class Track
	{
		public ObscuredInt maxPoints = 0;
		public Medal medal = Medal.none;
		public int minimumPointsForGold;
		public int minimumPointsForSilver;
		public int minimumPointsForBronze;
		public int index;


		/// <summary>
		/// index is written first although it is declared last, and ReadFromStream follows this
		/// written order; each track takes 24 bytes.
		/// </summary>
		public static void WriteToStream(Track track, BinaryWriter writer)
		{
			writer.Write(track.index);
			writer.Write((int)track.medal);
			writer.Write(track.minimumPointsForGold);
			writer.Write(track.minimumPointsForSilver);
			writer.Write(track.minimumPointsForBronze);
			writer.Write((int)track.maxPoints);
		}



		/// <summary>
		/// maxPoints is read as a plain int and converted implicitly to ObscuredInt.
		/// </summary>
		public static Track ReadFromStream(BinaryReader reader)
		{
			Track track = new Track();

			track.index = reader.ReadInt32();
			track.medal = (Medal)reader.ReadInt32();
			track.minimumPointsForGold = reader.ReadInt32();
			track.minimumPointsForSilver = reader.ReadInt32();
			track.minimumPointsForBronze = reader.ReadInt32();
			track.maxPoints = reader.ReadInt32();

			return track;
		}
	}


	/// <summary>
	/// Stored as int32 by position, with none 0, bronze 1, silver 2 and gold 3; reordering or
	/// inserting members changes how saved values decode.
	/// </summary>
	public enum Medal
	{
		none,
		bronze,
		silver,
		gold
	};
}
