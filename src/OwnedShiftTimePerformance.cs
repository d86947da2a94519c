/*
 * Holds one owned shift time upgrade index and writes or reads it as a single 32-bit integer, so
 * reading must start where the matching write began.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class OwnedShiftTimePerformance
{
    public int indexPerf;

    public static void WriteToStream(OwnedShiftTimePerformance ownedShiftTimePerformance, BinaryWriter writer)
    {
        writer.Write(ownedShiftTimePerformance.indexPerf);
    }

    public static OwnedShiftTimePerformance ReadFromStream(BinaryReader reader)
    {
        return new OwnedShiftTimePerformance
        {
            indexPerf = reader.ReadInt32()
        };
    }
}
