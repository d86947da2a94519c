/*
 * Swaps a wheel's mesh and materials for motion-blurred versions once it spins fast enough. Start
 * finds the owning Wheel, reads the selected vehicle's rim, tire and rim colour from
 * PersistentData, and loads a blurred mesh, three blurred material copies and numbered frames of
 * blurred rim and tire textures from Resources. Each physics step, FixedUpdate compares the
 * wheel's absolute angular velocity with the threshold. Above it, FixedUpdate picks a frame from
 * how far the speed exceeds the threshold and applies the blurred set; below it, FixedUpdate
 * restores the originals. Start must have run first, because FixedUpdate relies on wheel, the
 * arrays and factor.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class BlurredWheelEffect : MonoBehaviour
{
	public Wheel wheel;

	public float angularVeloThreshold = 8.5f;

	public Mesh blurredMesh;
	public Material[] blurredMaterials;
	public Mesh originalMesh;
	public Material[] originalMaterials;

	public float angularVelo;

	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	
	// Rims Blurred
	public Texture2D[] blurredRaysTextures;
	private int blurredRaysSamples = 10;
	public int blurredRaysIndex = 0;
	
	// Tires Blurred
	public Texture2D[] blurredTireTextures;
	private int blurredTireSamples = 4;
	public int blurredTireIndex = 0;
	
	private int i, k;
	private float factor;
	
	private void Start()
	{
		Transform parentWheel = transform.parent;
		// The search starts at the parent, so a Wheel on this object itself is never found; with
		// no Wheel above it, the loop reaches a null parent and throws.
		while (parentWheel.GetComponent<Wheel>() == null)
			parentWheel = parentWheel.parent;
		wheel = parentWheel.GetComponent<Wheel>();
		
		meshFilter = GetComponent<MeshFilter>();
		meshRenderer = GetComponent<MeshRenderer>();
		// The original mesh and materials are captured before any swap so FixedUpdate can put them
		// back.
		originalMesh = meshFilter.sharedMesh;
		
		int vehicleIndex = PersistentData.Instance.selectedVehicle;
		int rimIndex = PersistentData.Instance.vehicles[vehicleIndex].customizations.ownedRims[PersistentData.Instance.vehicles[vehicleIndex].customizations.selectedRim].indexRim;
		int tireIndex = PersistentData.Instance.vehicles[vehicleIndex].customizations.ownedTires[PersistentData.Instance.vehicles[vehicleIndex].customizations.selectedTire].indexTire;
		// indexColors is a comma-separated list, and selectedRimColor picks one entry. For
		// example, "3,7,12" with selectedRimColor 1 gives colorIndex 7 into rimColors.
		string[] colors = PersistentData.Instance.vehicles[vehicleIndex].customizations.ownedRims[PersistentData.Instance.vehicles[vehicleIndex].customizations.selectedRim].indexColors.Split(',');
		int colorIndex = int.Parse(colors[PersistentData.Instance.vehicles[vehicleIndex].customizations.ownedRims[PersistentData.Instance.vehicles[vehicleIndex].customizations.selectedRim].selectedRimColor]);
		
		// Mesh
		if (wheel.wheelPos == WheelPos.FRONT_LEFT || wheel.wheelPos == WheelPos.REAR_LEFT) {
			blurredMesh = Resources.Load(PersistentData.Instance.rims[rimIndex].rightRimMeshPath + "_Blurred", typeof(Mesh)) as Mesh;
		} else {
			blurredMesh = Resources.Load(PersistentData.Instance.rims[rimIndex].leftRimMeshPath + "_Blurred", typeof(Mesh)) as Mesh;
		}
		originalMaterials = meshRenderer.sharedMaterials;
		// The array is sized to the renderer's materials but only slots 0 to 2 are filled: rim
		// rays, rim, tire. The renderer therefore needs at least three materials. Instantiate
		// gives each wheel its own copies, so the colour and texture changes below don't alter the
		// loaded assets.
		blurredMaterials = new Material[originalMaterials.Length];
		blurredMaterials[0] = Instantiate(Resources.Load(PersistentData.Instance.rims[rimIndex].rimMaterialPath + "_BlurredRays", typeof(Material)) as Material);
		blurredMaterials[1] = Instantiate(Resources.Load(PersistentData.Instance.rims[rimIndex].rimMaterialPath + "_Blurred", typeof(Material)) as Material);
		blurredMaterials[2] = Instantiate(Resources.Load(PersistentData.Instance.rims[rimIndex].tireMaterialPath + "_Blurred", typeof(Material)) as Material);
		
		//Apply Here RimColor
		blurredMaterials[0].SetColor("_Color", PersistentData.Instance.rimColors[colorIndex].sdiffuseColor.GetColor());
		blurredMaterials[0].SetColor("_SpecularColor", PersistentData.Instance.rimColors[colorIndex].sspecularColor.GetColor());
		blurredMaterials[0].SetFloat("_ReflectValue", PersistentData.Instance.rimColors[colorIndex].specularIntensity * 2.0f);
		blurredMaterials[0].SetFloat("_Bluriness", PersistentData.Instance.rimColors[colorIndex].specularSharpness);
		blurredMaterials[0].SetFloat("_FresnelPower", PersistentData.Instance.rimColors[colorIndex].fresnelStrenght);
		blurredMaterials[0].SetFloat("_AlphaValue", 0.25f);
		blurredMaterials[0].SetTexture("_Cube", originalMaterials[0].GetTexture("_Cube"));
		
		blurredMaterials[1].SetColor("_Color", PersistentData.Instance.rimColors[colorIndex].sdiffuseColor.GetColor());
		blurredMaterials[1].SetColor("_SpecularColor", PersistentData.Instance.rimColors[colorIndex].sspecularColor.GetColor());
		blurredMaterials[1].SetFloat("_ReflectRatio", PersistentData.Instance.rimColors[colorIndex].specularIntensity);
		blurredMaterials[1].SetFloat("_Bluriness", PersistentData.Instance.rimColors[colorIndex].specularSharpness);
		blurredMaterials[1].SetFloat("_FresnelPower", PersistentData.Instance.rimColors[colorIndex].fresnelStrenght);
		blurredMaterials[1].SetTexture("_Cube", originalMaterials[0].GetTexture("_Cube"));
		
		// Textures
		blurredRaysTextures = new Texture2D[blurredRaysSamples];
		for (i = 1; i <= blurredRaysSamples; i++) {
			// Frame numbers are 1-based and padded to two digits. For example, rimIndex 4 and i 3
			// give ".../RD_Rim_05_BlurredRays_03".
			string finalPath = PersistentData.Instance.rims[rimIndex].textureMaterialPath + "/" + "RD_Rim_" + ((rimIndex+1 < 10) ? "0" : string.Empty) + (rimIndex+1) + "_" + "BlurredRays" + "_" + ((i < 10) ? "0" : string.Empty) + i;
			// A frame that isn't found leaves a null entry, which FixedUpdate would then set as
			// the texture.
			blurredRaysTextures[i - 1] = Resources.Load(finalPath, typeof(Texture2D)) as Texture2D;
		}
		
		// Tire Textures
		blurredTireTextures = new Texture2D[blurredTireSamples];
		string suffix = string.Empty;
		// Tire type 1 switches to the slick texture set through the suffix.
		if (PersistentData.Instance.vehicles[vehicleIndex].customizations.selectedTireTypeIndex == 1) {
			suffix = "_slick";
		}
		for (i = 1; i <= blurredTireSamples; i++) {
			string finalPath = PersistentData.Instance.tires[tireIndex].texturePath + suffix + "_Blurred" + "_" + ((i < 10) ? "0" : string.Empty) + i;
			blurredTireTextures[i - 1] = Resources.Load(finalPath, typeof(Texture2D)) as Texture2D;
		}
		
		// Equals 4 / 10 = 0.4, which scales the speed excess used for the rim frames down to the
		// smaller tire sequence.
		factor = (float)blurredTireSamples / blurredRaysSamples;
	}
	
	private void FixedUpdate()
	{
		// Abs makes both spin directions blur; NaN is treated as standing still.
		angularVelo = Mathf.Abs(wheel.angularVelocity);
		if (float.IsNaN(angularVelo)) {
			angularVelo = 0.0f;
		}
		
		if (wheel) {
			if (angularVelo > angularVeloThreshold) {
				// Worked case: with threshold 8.5 and angularVelo 12, velo is 3.5. Clamp then the
				// int cast give i = 3, which is rim frame 4. 3.5 × 0.4 = 1.4 gives k = 1, which is
				// tire frame 2. Rim frames cap at index 9 from velo 9 upward, tire frames at index
				// 3 from velo 7.5.
				float velo = angularVelo - angularVeloThreshold;
				
				i = (int)Mathf.Clamp(velo, 0.0f, blurredRaysSamples - 1);
				// The public indexes hold the 1-based frame number in use.
				blurredRaysIndex = i + 1;
				blurredMaterials[0].SetTexture("_MainTex", blurredRaysTextures[i]);
				
				// Calculate index for tire
				k = (int)Mathf.Clamp(velo * factor, 0.0f, blurredTireSamples - 1);
				blurredTireIndex = k + 1;
				blurredMaterials[2].SetTexture("_MainTex", blurredTireTextures[k]);
				
				if (blurredMesh != null) {
					// The blurred mesh and materials are reassigned on every step above the
					// threshold, not only when crossing it.
					meshFilter.sharedMesh = blurredMesh;
				}
				
				if (blurredMaterials != null) {
					meshRenderer.sharedMaterials = blurredMaterials;
				}
			} else {
				if (blurredMesh != null) {
					// The original mesh goes back only when a blurred mesh was loaded, matching
					// the guard used when swapping.
					meshFilter.sharedMesh = originalMesh;
				}
				
				if (blurredMaterials != null) {
					meshRenderer.sharedMaterials = originalMaterials;
				}
			}
		}
	}
}
