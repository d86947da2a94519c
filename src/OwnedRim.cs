/*
 * Records a rim index, a colors string that defaults to "0" and a selected color, written as an
 * int, a length-prefixed UTF-8 string and an int; a null indexColors makes WriteToStream throw.
 */
using System;
using System.IO;

[Serializable]
public class OwnedRim
{
	public int indexRim;
	public string indexColors = "0";
	public int selectedRimColor;



	public static void WriteToStream(OwnedRim ownedRim, BinaryWriter writer)
	{
		writer.Write(ownedRim.indexRim);
		writer.Write(ownedRim.indexColors);
		writer.Write(ownedRim.selectedRimColor);
	}



	public static OwnedRim ReadFromStream(BinaryReader reader)
	{
		OwnedRim ownedRim = new OwnedRim();
		ownedRim.indexRim = reader.ReadInt32();
		ownedRim.indexColors = reader.ReadString();
		ownedRim.selectedRimColor = reader.ReadInt32();
		return ownedRim;
	}
}
