/*
 * Holds one owned weight reduction upgrade index and writes or reads it as a single 32-bit
 * integer, so reading must start where the matching write began.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class OwnedWeightRedPerformance
{
    public int indexPerf;

    public static void WriteToStream(OwnedWeightRedPerformance ownedWeightRedPerformance, BinaryWriter writer)
    {
        writer.Write(ownedWeightRedPerformance.indexPerf);
    }

    public static OwnedWeightRedPerformance ReadFromStream(BinaryReader reader)
    {
        return new OwnedWeightRedPerformance
        {
            indexPerf = reader.ReadInt32()
        };
    }
}
