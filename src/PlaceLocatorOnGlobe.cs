using UnityEngine;
using System.Collections;

/// <summary>
/// Rotates this object around its parent so it points at the detected latitude and longitude.
/// </summary>
public class PlaceLocatorOnGlobe : MonoBehaviour
{
	public CountryDetection countryDetection;
	
	public bool updateAutomatically = false;
	
	public bool smoothMovement = false;
	private float savedLng;
	private float savedLat;
	private Vector3 targetEulerAngles = Vector3.zero;
	private Vector3 currentEulerAngles = Vector3.zero;

	IEnumerator Start ()
	{
		currentEulerAngles = this.transform.localEulerAngles;
		
		while(!countryDetection.done)
		{
			yield return null;
		}
		
		Debug.Log("PlaceLocator: Country Detected, Rotating Locator!");
		
		// Placement is skipped if either coordinate is 0, not only when both are.
		if(countryDetection.lat!=0 && countryDetection.lng!=0)
		{	
			PlaceAt(countryDetection.lng,countryDetection.lat);
		}
	}
	
	public void PlaceAt(float lng, float lat)
	{
		// Negative angles turn the locator toward the point; pitch comes from latitude and yaw
		// from longitude.
		targetEulerAngles = new Vector3(-lat,-lng,0);
		
		if(smoothMovement == false)
		{
			transform.localEulerAngles = targetEulerAngles;
			
			transform.LookAt(transform.parent);
		}
		
		savedLat = lat;
		savedLng = lng;
	}

	void Update ()
	{
		if(updateAutomatically)
		{
			if(savedLat!=countryDetection.lat || savedLng!=countryDetection.lng)	
				PlaceAt(countryDetection.lng,countryDetection.lat);
		}
		
		if(smoothMovement)
		{
			// Smoothing stops once the squared angle difference is 10 or less, which leaves a
			// small residual offset. The tracked angles are compared, as the engine reports
			// localEulerAngles from 0 to 360 while targets are often negative.
			if((currentEulerAngles-targetEulerAngles).sqrMagnitude>10f)
			{
				currentEulerAngles = new Vector3(Mathf.Lerp(currentEulerAngles.x,targetEulerAngles.x,2f*Time.smoothDeltaTime),Mathf.Lerp(currentEulerAngles.y,targetEulerAngles.y,2f*Time.smoothDeltaTime),0);
				
				transform.localEulerAngles = currentEulerAngles;
			
				transform.LookAt(transform.parent);
			}
		}
	}
}
