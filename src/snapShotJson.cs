/*
 * Captures one car state sample (position, rotation, linear and angular velocity, speeds, steer,
 * score and gear) as flat float, long and int fields. Overloaded pos, rot, vel and avel methods
 * pack these fields into Unity vectors and quaternions or unpack them back. SerializedJSON refills
 * one shared Hashtable with every field as a string, adding a millisecond timestamp.
 * DeserializedJSON parses a JSON string with MiniJsonExtensions and writes each parsed value back
 * into its field.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Snap Shot.
/// </summary>

[System.Serializable]
public class snapShot
{
    public float px;
    public float py;
    public float pz;

    public float qx;
    public float qy;
    public float qz;
    public float qw;

    public float vx;
    public float vy;
    public float vz;

    public float vax;
    public float vay;
    public float vaz;

    public float motorSpeed;
    public float carSpeed;
    public float slideSpeed;
    public float steer;
    public long score;
    public int gear;

    /// <summary>
    /// One table is reused by every SerializedJSON call, so a table returned earlier is cleared and
    /// refilled by the next call.
    /// </summary>
    Hashtable json = new Hashtable();    

    public Vector3 pos()
    {
        return new Vector3(px, py, pz);
    }

    public Quaternion rot()
    {
        // Built directly from the stored components without normalizing, so the values come back
        // exactly as they were stored.
        return new Quaternion(qx, qy, qz, qw);
    }

    public Vector3 vel()
    {
        return new Vector3(vx, vy, vz);
    }

    public Vector3 avel()
    {
        return new Vector3(vax, vay, vaz);
    }

    public void pos(Vector3 v3pos)
    {
        px = v3pos.x;
        py = v3pos.y;
        pz = v3pos.z;
    }

    public void rot(Quaternion quat)
    {
        qx = quat.x;
        qy = quat.y;
        qz = quat.z;
        qw = quat.w;
    }

    public void vel(Vector3 v3vel)
    {
        vx = v3vel.x;
        vy = v3vel.y;
        vz = v3vel.z;
    }

    public void avel(Vector3 v3avel)
    {
        vax = v3avel.x;
        vay = v3avel.y;
        vaz = v3avel.z;
    }

    public Hashtable SerializedJSON()
    {
        // Hashtable.Add throws on a key already present, so without this Clear a second call would
        // fail on the first key.
        json.Clear();
        json.Add("px", px.ToString());
        json.Add("py", py.ToString());
        json.Add("pz", pz.ToString());
        json.Add("qx", qx.ToString());
        json.Add("qy", qy.ToString());
        json.Add("qz", qz.ToString());
        json.Add("qw", qw.ToString());
        json.Add("vx", vx.ToString());
        json.Add("vy", vy.ToString());
        json.Add("vz", vz.ToString());
        json.Add("vax", vax.ToString());
        json.Add("vay", vay.ToString());
        json.Add("vaz", vaz.ToString());
        json.Add("motor_speed", motorSpeed.ToString());
        json.Add("car_speed", carSpeed.ToString());
        json.Add("slide_speed", slideSpeed.ToString());
        json.Add("steer", steer.ToString());
        json.Add("score", score.ToString());
        json.Add("gear", gear.ToString());
        // Time.time in seconds becomes milliseconds with two decimals, so 12.3456 s is written as
        // 12345.60.
        json.Add("timestamp", string.Format("{0:F2}", (float)(Time.time * 1000d)));
        return json;
    }

    public Hashtable DeserializedJSON(string jsonString)
    {
        try
        {
            Hashtable ht = MiniJsonExtensions.hashtableFromJson(jsonString);
            // A missing key or a value that is not a string becomes null, so TryParse fails and
            // sets the field to 0 instead of keeping its old value.
            float.TryParse(ht["px"] as string, out px);
            float.TryParse(ht["py"] as string, out py);
            float.TryParse(ht["pz"] as string, out pz);
            float.TryParse(ht["qx"] as string, out qx);
            float.TryParse(ht["qy"] as string, out qy);
            float.TryParse(ht["qz"] as string, out qz);
            float.TryParse(ht["qw"] as string, out qw);
            float.TryParse(ht["vx"] as string, out vx);
            float.TryParse(ht["vy"] as string, out vy);
            float.TryParse(ht["vz"] as string, out vz);
            float.TryParse(ht["vax"] as string, out vax);
            float.TryParse(ht["vay"] as string, out vay);
            float.TryParse(ht["vaz"] as string, out vaz);
            float.TryParse(ht["motor_speed"] as string, out motorSpeed);
            float.TryParse(ht["car_speed"] as string, out carSpeed);
            float.TryParse(ht["slide_speed"] as string, out slideSpeed);
            float.TryParse(ht["steer"] as string, out steer);
            // Score and gear are parsed as whole numbers, so a string such as 3.5 fails and leaves
            // 0.
            long.TryParse(ht["score"] as string, out score);
            int.TryParse(ht["gear"] as string, out gear);

            return ht;
        }
        catch (Exception ex)
        {
            // Any exception is logged and null is returned; fields parsed before the failure keep
            // their new values.
            Debug.Log(ex.Message);
            return null;
        }
    }
}
