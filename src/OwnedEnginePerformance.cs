/*
 * Wraps one int, indexPerf, for an owned engine performance entry; each instance is four bytes in
 * the Customizations stream, and ReadFromStream always returns a new object.
 */
using System;
using System.IO;

[Serializable]
public class OwnedEnginePerformance
{
	public int indexPerf;


	public static void WriteToStream(OwnedEnginePerformance ownedEnginePerformance, BinaryWriter writer)
	{
		writer.Write(ownedEnginePerformance.indexPerf);
	}



	public static OwnedEnginePerformance ReadFromStream(BinaryReader reader)
	{
		OwnedEnginePerformance ownedEnginePerformance = new OwnedEnginePerformance();
		ownedEnginePerformance.indexPerf = reader.ReadInt32();
		return ownedEnginePerformance;
	}
}
