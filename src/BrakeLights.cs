/*
 * Shows the brake-light object while the car's brake value is positive and hides it otherwise,
 * checking every physics step; the lights start and end hidden.
 */
using UnityEngine;

public class BrakeLights : MonoBehaviour {
	[HideInInspector]
	public CarController carController;

	public GameObject brakeLights;
	private float startValue;
	private float intensityValue;
	

	void Awake () {
		carController = transform.GetComponent<CarController>();

		if(brakeLights){
			brakeLights.SetActive(false);
		}
	}
	
	void OnDestroy () {
		
		if(brakeLights){
			brakeLights.SetActive(false);
		}
	}
	
	void FixedUpdate () {
		if(brakeLights){
			if(carController.brake > 0){
				brakeLights.SetActive(true);
			}
			else {
				brakeLights.SetActive(false);
			}
		}
	}
}
