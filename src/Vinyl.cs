/*
 * Serializable vinyl entry with a texture path, three body colors and a cost.
 */
using UnityEngine;

[System.Serializable]
public class Vinyl
{
    public string name = string.Empty;
    public string texturePath;
    public SerializableColor sbodyColor1;
    public SerializableColor sbodyColor2;
    public SerializableColor sbodyColor3;
    public int cost;
}
