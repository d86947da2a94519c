/*
 * Wraps one int, indexPerf, for an owned firmware performance entry; it is written and read as
 * four bytes, matching the count-prefixed loop in Customizations.
 */
using System;
using System.IO;

[Serializable]
public class OwnedFirmwarePerformance
{
	public int indexPerf;



	public static void WriteToStream(OwnedFirmwarePerformance ownedFirmwarePerformance, BinaryWriter writer)
	{
		writer.Write(ownedFirmwarePerformance.indexPerf);
	}



	public static OwnedFirmwarePerformance ReadFromStream(BinaryReader reader)
	{
		OwnedFirmwarePerformance ownedFirmwarePerformance = new OwnedFirmwarePerformance();
		ownedFirmwarePerformance.indexPerf = reader.ReadInt32();
		return ownedFirmwarePerformance;
	}
}
