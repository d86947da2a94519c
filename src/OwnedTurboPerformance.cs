/*
 * Wraps one int, indexPerf, for an owned turbo performance entry; write and read each move exactly
 * four bytes, in step with the Customizations list loop.
 */
using System;
using System.IO;

[Serializable]
public class OwnedTurboPerformance
{
	public int indexPerf;



	public static void WriteToStream(OwnedTurboPerformance ownedTurboPerformance, BinaryWriter writer)
	{
		writer.Write(ownedTurboPerformance.indexPerf);
	}



	public static OwnedTurboPerformance ReadFromStream(BinaryReader reader)
	{
		OwnedTurboPerformance ownedTurboPerformance = new OwnedTurboPerformance();
		ownedTurboPerformance.indexPerf = reader.ReadInt32();
		return ownedTurboPerformance;
	}
}
