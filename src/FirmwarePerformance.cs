/*
 * Serializable catalog entry for a firmware upgrade: name, percentage and cost.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FirmwarePerformance
{
    public string name = string.Empty;
    public float percentage;
    public int cost;
}
