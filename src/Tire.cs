/*
 * Serializable tire entry with two texture paths and a cost.
 */
using UnityEngine;

[System.Serializable]
public class Tire
{
    public string name = string.Empty;
    public string texturePath;
    public string texturePathSlick;
    public int cost;
}
