/*
 * Holds one owned exhaust upgrade index and writes or reads it as a single 32-bit integer, so
 * reading must start where the matching write began.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class OwnedExhaustPerformance
{
    public int indexPerf;

    public static void WriteToStream(OwnedExhaustPerformance ownedExhaustPerformance, BinaryWriter writer)
    {
        writer.Write(ownedExhaustPerformance.indexPerf);
    }

    public static OwnedExhaustPerformance ReadFromStream(BinaryReader reader)
    {
        return new OwnedExhaustPerformance
        {
            indexPerf = reader.ReadInt32()
        };
    }
}
