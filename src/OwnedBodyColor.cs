/*
 * Stores one owned body color index; both methods move it as a single four-byte int, the unit
 * Customizations counts per body color item.
 */
using System;
using System.IO;

[Serializable]
public class OwnedBodyColor
{
	public int indexBodyColor;



	public static void WriteToStream(OwnedBodyColor ownedBodyColor, BinaryWriter writer)
	{
		writer.Write(ownedBodyColor.indexBodyColor);
	}



	public static OwnedBodyColor ReadFromStream(BinaryReader reader)
	{
		OwnedBodyColor ownedBodyColor = new OwnedBodyColor();
		ownedBodyColor.indexBodyColor = reader.ReadInt32();
		return ownedBodyColor;
	}
}
