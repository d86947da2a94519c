using System;
using UnityEngine;

/// <summary>
/// Reference-type copy of Quaternion for serialization, converted implicitly in both directions.
/// </summary>
[Serializable]
public class SerializableQuaternion
{
    /// <summary>
    /// x component of the quaternion.
    /// </summary>
    public float x;

    /// <summary>
    /// y component of the quaternion.
    /// </summary>
    public float y;

    /// <summary>
    /// z component of the quaternion.
    /// </summary>
    public float z;

    /// <summary>
    /// w component of the quaternion.
    /// </summary>
    public float w;

    /// <summary>
    /// Creates a new Quaternion.
    /// </summary>
    /// <param name="rX"></param>
    /// <param name="rY"></param>
    /// <param name="rZ"></param>
    /// <param name="rW"></param>
    public SerializableQuaternion(float rX, float rY, float rZ, float rW)
    {
        x = rX;
        y = rY;
        z = rZ;
        w = rW;
    }


    public static implicit operator Quaternion(SerializableQuaternion rValue)
    {
        // Components are copied as stored without normalising; a null argument throws
        // NullReferenceException.
        return new Quaternion(rValue.x, rValue.y, rValue.z, rValue.w);
    }

    public static implicit operator SerializableQuaternion(Quaternion rValue)
    {
        return new SerializableQuaternion(rValue.x, rValue.y, rValue.z, rValue.w);
    }
}
