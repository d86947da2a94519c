/*
 * Holds one owned tire index, which Customizations writes and reads as a single int for each tire
 * entry.
 */
using System;
using System.IO;

[Serializable]
public class OwnedTire
{
	public int indexTire;

	public static void WriteToStream(OwnedTire ownedTire, BinaryWriter writer)
	{
		writer.Write(ownedTire.indexTire);
	}



	public static OwnedTire ReadFromStream(BinaryReader reader)
	{
		OwnedTire ownedTire = new OwnedTire();
		ownedTire.indexTire = reader.ReadInt32();
		return ownedTire;
	}
}
