/*
 * Serializable rim entry with resource paths for its materials and left and right meshes, a radius
 * defaulting to 0.32, a color index, cost and a caliper flag.
 */
using UnityEngine;

[System.Serializable]
public class Rim
{
    public string name = string.Empty;
    public string rimMaterialPath;
    public string tireMaterialPath;
    public string textureMaterialPath;
    public string leftRimMeshPath;
    public string rightRimMeshPath;
    public float radius = 0.32f;
    public int indexColor;
    public int cost;
    public bool hasCaliper = true;
}
