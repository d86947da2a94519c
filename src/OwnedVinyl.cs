/*
 * Holds one owned vinyl index, which Customizations writes and reads as a single int for each
 * vinyl entry.
 */
using System;
using System.IO;

[Serializable]
public class OwnedVinyl
{
	public int indexVinyl;



	public static void WriteToStream(OwnedVinyl ownedVinyl, BinaryWriter writer)
	{
		writer.Write(ownedVinyl.indexVinyl);
	}



	public static OwnedVinyl ReadFromStream(BinaryReader reader)
	{
		OwnedVinyl ownedVinyl = new OwnedVinyl();
		ownedVinyl.indexVinyl = reader.ReadInt32();
		return ownedVinyl;
	}
}
