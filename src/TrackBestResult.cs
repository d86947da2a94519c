/*
 * Holds one track's best score and time; it writes name and id as length-prefixed strings, then an
 * int and a float, and reads them back in the same order.
 */
using System;
using System.IO;

[Serializable]
public class TrackBestResult
{
	public string name = string.Empty;
	public string id = string.Empty;
	public int bestScore;
	public float bestTime;



	public static void WriteToStream(TrackBestResult trackBestResult, BinaryWriter writer)
	{
		// ToString returns the same string, so a null name or id throws here; both fields default
		// to empty.
		writer.Write(trackBestResult.name.ToString());
		writer.Write(trackBestResult.id.ToString());
		writer.Write(trackBestResult.bestScore);
		writer.Write(trackBestResult.bestTime);
	}



	public static TrackBestResult ReadFromStream(BinaryReader reader)
	{
		TrackBestResult trackBestResult = new TrackBestResult();

		trackBestResult.name = reader.ReadString();
		trackBestResult.id = reader.ReadString();
		trackBestResult.bestScore = reader.ReadInt32();
		trackBestResult.bestTime = reader.ReadSingle();

		return trackBestResult;
	}
}
