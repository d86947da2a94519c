/*
 * Serializable tire grip profile with front and rear forward and sideways grip factors, each
 * defaulting to 1.
 */
using System;
using UnityEngine;


[System.Serializable]
public class TireType
{
    public string name = string.Empty;
    public float frontForwardGrip = 1f;
    public float frontSidewaysGrip = 1f;
    public float rearForwardGrip = 1f;
    public float rearSidewaysGrip = 1f;
}
