/*
 * Serializable body paint entry with base and specular colors, fresnel and specular settings, cost
 * and a color multiplier.
 */
using UnityEngine;

[System.Serializable]
public class BodyColor
{
    public string name = string.Empty;
    public SerializableColor sbodyColor;
    public SerializableColor sspecularColor;
    public float fresnelStrenght;
    public float specularIntensity;
    public float specularSharpness;
    public int cost;
    public float bodyColorMutliplier = 1f;
}
