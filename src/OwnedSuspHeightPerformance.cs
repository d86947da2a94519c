/*
 * Holds one owned suspension height upgrade index and writes or reads it as a single 32-bit
 * integer, so reading must start where the matching write began.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class OwnedSuspHeightPerformance
{
    public int indexPerf;

    public static void WriteToStream(OwnedSuspHeightPerformance ownedSuspHeightPerformance, BinaryWriter writer)
    {
        writer.Write(ownedSuspHeightPerformance.indexPerf);
    }

    public static OwnedSuspHeightPerformance ReadFromStream(BinaryReader reader)
    {
        return new OwnedSuspHeightPerformance
        {
            indexPerf = reader.ReadInt32()
        };
    }
}
