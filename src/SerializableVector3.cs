using System;
using UnityEngine;

/// <summary>
/// Reference-type copy of Vector3 for serialization; implicit operators let it be used wherever a
/// Vector3 is expected.
/// </summary>
[Serializable]
public class SerializableVector3
{
    /// <summary>
    /// x component of the vector.
    /// </summary>
    public float x;

    /// <summary>
    /// y component of the vector.
    /// </summary>
    public float y;

    /// <summary>
    /// z component of the vector.
    /// </summary>
    public float z;

    /// <summary>
    /// Creates a new Vector3.
    /// </summary>
    /// <param name="rX"></param>
    /// <param name="rY"></param>
    /// <param name="rZ"></param>
    public SerializableVector3(float rX, float rY, float rZ)
    {
        x = rX;
        y = rY;
        z = rZ;
    }

    /// <summary>
    /// Automatic conversion from SerializableVector3 to Vector3.
    /// </summary>
    /// <param name="rValue"></param>
    /// <returns></returns>
    public static implicit operator Vector3(SerializableVector3 rValue)
    {
        // Dereferences rValue, so converting a null SerializableVector3 throws
        // NullReferenceException.
        return new Vector3(rValue.x, rValue.y, rValue.z);
    }

    /// <summary>
    /// Automatic conversion from Vector3 to SerializableVector3.
    /// </summary>
    /// <param name="rValue"></param>
    /// <returns></returns>
    public static implicit operator SerializableVector3(Vector3 rValue)
    {
        return new SerializableVector3(rValue.x, rValue.y, rValue.z);
    }
}
