/*
 * Serializable rim paint entry with diffuse and specular colors, specular and fresnel settings,
 * cost and a diffuse multiplier defaulting to 1.
 */
using UnityEngine;

[System.Serializable]
public class RimColor
{
    public string name = string.Empty;
    public SerializableColor sdiffuseColor;
    public SerializableColor sspecularColor;
    public float specularIntensity;
    public float specularSharpness;
    public float fresnelStrenght;
    public int cost;
    public float diffuseColorMutliplier = 1f;
}
