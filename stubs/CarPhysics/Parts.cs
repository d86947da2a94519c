// Stand-ins for small parts of the car-physics asset (plain, not the asset's code): the skidmark holder that the tyre
// type swaps textures on, and the fuel tank marker the cameras look for.
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
	public Texture normalTexture;
	public Texture slickTexture;
}

public class FuelTank : MonoBehaviour
{
}
