/*
 * Holds one owned air intake entry as a single int; Customizations writes a count and then calls
 * WriteToStream per element, so both methods must stay exactly four bytes.
 */
using System;
using System.IO;

[Serializable]
public class OwnedAirIntakePerformance
{
	public int indexPerf;

	public static void WriteToStream(OwnedAirIntakePerformance ownedAirIntakePerformance, BinaryWriter writer)
	{
		writer.Write(ownedAirIntakePerformance.indexPerf);
	}



	public static OwnedAirIntakePerformance ReadFromStream(BinaryReader reader)
	{
		OwnedAirIntakePerformance ownedAirIntakePerformance = new OwnedAirIntakePerformance();
		ownedAirIntakePerformance.indexPerf = reader.ReadInt32();
		return ownedAirIntakePerformance;
	}
}
