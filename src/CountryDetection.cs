/*
 * Works out the device's country by trying a saved code, then a GPS fix sent to the geonames
 * reverse lookup, then an IP lookup at geoplugin, and fills in the names through the attached
 * CountryData. Locate is a coroutine that resets the public result fields, runs the lookups and
 * sets done last, so other components poll done before reading countryCode, the names, lng or lat.
 * A failed step leaves the code "XX", which makes LoadData report failure. When saveCountryCode is
 * set, a successful code is written to PlayerPrefs and reused on later runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Net;
using System.Globalization;

[RequireComponent(typeof(CountryData))]
public class CountryDetection : MonoBehaviour
{	
	/// <summary>
	/// Set by the first instance to wake; a later duplicate destroys its parent object and returns
	/// before starting any lookup.
	/// </summary>
	public static CountryDetection Instance;
	public CountryData countryData;

	public string geonamesUsername = string.Empty;
	public bool autoStart = false;
	public bool saveCountryCode = false;
	
	public string countryCode = string.Empty;
	public float lng = 0;
	public float lat = 0;

	public string countryName = string.Empty;
	public string continentName = string.Empty;
	public string flagPath = "flags/";
	public Vector2 flagDimensions = new Vector2(56,42);
	public Texture2D flagTexture;
	
	/// <summary>
	/// Cleared at the start of each Locate and set only after success and the names are assigned,
	/// so a reader waiting on it sees one complete result.
	/// </summary>
	public bool done = false;
	public bool success = false;
	
	public string statusMessage = string.Empty;

	void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(transform.parent.gameObject);
			return;
		}

		if(countryData == null)
		{
			countryData = gameObject.GetComponent<CountryData>();
		}
		
		if(autoStart)
		{
			StartCoroutine(Locate());
		}
	}
	
	public void LocateNow()
	{
		StartCoroutine(Locate(string.Empty,true));
	}
	
	public IEnumerator Locate()
	{
		yield return StartCoroutine(Locate(string.Empty,true));
	}
	public IEnumerator Locate(string useCountryCode)
	{
		yield return StartCoroutine(Locate(useCountryCode,false));
	}
	
	public IEnumerator Locate(string useCountryCode, bool loadSavedData)
	{
		Debug.Log("Locate: "+ (string.IsNullOrEmpty(countryCode)?"Current Location":countryCode) +", "+(loadSavedData?"allowed to load saved location":"ignoring saved data"));
		
		statusMessage = "Locating...";
		
		countryCode = useCountryCode;
		countryName = string.Empty;
		continentName = string.Empty;
		flagTexture = null;
		statusMessage = string.Empty;
		
		done = false;
		success = false;
		
		if(!string.IsNullOrEmpty(countryCode))
		{
			// "UK" is rewritten to "GB" before the lookup, so both spellings find the same entry.
			if(countryCode=="UK") countryCode = "GB";
			
			int infoID = countryData.GetCountryID(countryCode);
			if(infoID>=0)
			{
				lng = countryData.countryInfo[infoID].lng;
				lat = countryData.countryInfo[infoID].lat;
			}
		}

		// Short-circuited: LoadSavedCountryCode runs only when loadSavedData is true and may
		// overwrite countryCode. If a saved code exists and useCountryCode is non-empty, the saved
		// code wins and detection is skipped. With an empty useCountryCode the block still runs,
		// but a loaded code skips GPS and IP unless it is "XX".
		if(!loadSavedData || !LoadSavedCountryCode() || string.IsNullOrEmpty(useCountryCode))
		{
			if(countryCode==string.Empty)
			{
				yield return StartCoroutine(GetCountryCodeViaGPS());
			}
		
			// GPS sets "XX" on a failed request and leaves the code empty when no fix was
			// obtained; in both cases the IP lookup runs.
			if(countryCode==string.Empty || countryCode=="XX")
			{
				GetCountryCodeViaIP();
			}
		
			if(countryCode==string.Empty || countryCode=="XX")
			{
				statusMessage = "Could not determine Location";
				countryCode = "XX";
			}
		}
		
		countryCode = countryData.ParseCountryCode(countryCode);
		
		success = LoadData(countryCode);
		
		done = true;
		Debug.Log("CountryDetection.Locate: "+ (success?"Located!":"Could not locate.") +" - "+ countryCode +", "+ countryName +", "+ continentName);
		
		// Only successful results are saved, so "XX" is never written here.
		if(success == true && saveCountryCode == true)
		{
			PlayerPrefs.SetString("CountryCode", countryCode);
		}
	}
	
	public bool LoadSavedCountryCode()
	{
		if(!saveCountryCode) return false;
					
		if(PlayerPrefs.HasKey("CountryCode"))
		{
			countryCode = PlayerPrefs.GetString("CountryCode");
			countryCode = countryData.ParseCountryCode(countryCode);
			return true;
		}	
		
		return false;
	}

	public bool LoadData(string useCountryCode)
	{
		countryCode = useCountryCode;
		continentName = countryData.GetContinentName(useCountryCode);
		countryName = countryData.GetCountryName(useCountryCode);
		
		if(continentName!=string.Empty && countryName!=string.Empty && countryCode != string.Empty && countryCode!="XX")
		{
			return true;
		}
		else
			return false;
	}
	
	IEnumerator GetCountryCodeViaGPS()
	{
		Debug.Log("GetCountryCodeViaGPS");

		if (!Input.location.isEnabledByUser)
		{
			Debug.LogWarning("Input.location.isEnabledByUser = false, aborting GetCountryCodeViaGPS");
			yield break;
		}

		Input.location.Start();

		// Polls the starting service once per second and gives up after 20 seconds.
		int maxWait = 20;
		while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
		{
			yield return new WaitForSeconds(1);
			maxWait--;
		}

		// maxWait reaching 0 means the 20 polls ran out, so the fix is abandoned and the service
		// stopped.
		if (maxWait < 1)
		{
			Debug.Log("LocationService timed out");
			Input.location.Stop();
			yield break;
		}

		if (Input.location.status == LocationServiceStatus.Failed)
		{
		    Debug.LogWarning("GetCountryCodeViaGPS failed: Unable to determine device location");
		    yield break;
		}
				
		Debug.Log("Location found: "+Input.location.lastData.latitude+" "+Input.location.lastData.longitude+" "+Input.location.lastData.altitude+" "+Input.location.lastData.horizontalAccuracy+" "+Input.location.lastData.timestamp);
		
		lng = Input.location.lastData.longitude;
		lat = Input.location.lastData.latitude;
		
		Input.location.Stop();
		
		// if latitude and longitude are null, no location was given
		if(lng != 0f || lat != 0f)
		{
			Debug.Log("lng: "+lng+", lat: "+lat);
			
			// Coordinates are clamped to the valid ranges and formatted with the invariant
			// culture, so a locale decimal comma never reaches the query.
			string url = "http://www.geonames.org/countrycode?lat="+Mathf.Clamp(lat,-90,90).ToString(CultureInfo.InvariantCulture)+"&lng="+Mathf.Clamp(lng,-180,180).ToString(CultureInfo.InvariantCulture);
			
			if(geonamesUsername.Length>0)
				url += "&username="+geonamesUsername;
			
			Debug.Log(url);

			try
			{
				HttpWebRequest hwr = (HttpWebRequest) HttpWebRequest.Create(url);
				// GetResponse is synchronous, so the frame waits here until the reply or an
				// exception arrives.
				HttpWebResponse hwres = (HttpWebResponse) hwr.GetResponse();
				string responseText = new StreamReader(hwres.GetResponseStream()).ReadToEnd();
				hwres.Close();     
				Debug.Log("GetCountryCodeViaGPS succeeded");

				// The first two characters are taken as the code. A reply starting with "<!" is an
				// HTML page and not a code, and it gives "XX", as does a reply shorter than two
				// characters.
				if(responseText.Length >= 2)
				{
					countryCode = responseText.Substring(0,2);
					
					if(countryCode=="<!")
					{
						countryCode = "XX";
						Debug.Log(responseText);
					}
				}
				else
					countryCode = "XX";
			}
			catch(WebException e)
			{
				Debug.LogWarning(e.Message);
				Debug.LogWarning("GetCountryCodeViaGPS failed");
				countryCode = "XX";
			}
			catch(Exception e)
			{
				Debug.LogWarning(e.Message);
				Debug.LogWarning("GetCountryCodeViaGPS failed");
				countryCode = "XX";
			}
		}

		Debug.Log("GetCountryCodeViaGPS countryCode="+countryCode);
	}
	
	public void GetCountryCodeViaIP()
	{
		Debug.Log("GetCountryCodeViaIP");
		
		string url = "http://www.geoplugin.net/json.gp";
		
		try
		{
			HttpWebRequest hwr = (HttpWebRequest) HttpWebRequest.Create(url);
			HttpWebResponse hwres = (HttpWebResponse) hwr.GetResponse();
			string json = new StreamReader(hwres.GetResponseStream()).ReadToEnd();
			hwres.Close();     
			Debug.Log("GetCountryCodeViaIP succeeded");

			// This assumes a "key":"value" layout in which the three skipped characters are a
			// quote, a colon and a quote. For "geoplugin_countryCode":"GB" the match inside the
			// key puts start on G, which yields "GB".
			countryCode = json.Substring(json.IndexOf("countryCode") + "countryCode".Length + 3, 2);
			
			Debug.Log("CountryCode from IP: "+countryCode);
			
			int start = json.IndexOf("longitude") + "longitude".Length + 3;
			// end stops one character before the next comma, which drops the closing quote. For
			// example, "geoplugin_longitude":"-0.13", yields -0.13. A value that fails to parse
			// becomes 0.
			int end = json.IndexOf(',', start) - 1;
			
			if(!float.TryParse(json.Substring(start,end-start),NumberStyles.Any,CultureInfo.InvariantCulture,out lng))
				lng = 0;
						
			start = json.IndexOf("latitude") + "latitude".Length + 3;
			end = json.IndexOf(',', start) - 1;
			
			if(!float.TryParse(json.Substring(start,end-start),NumberStyles.Any,CultureInfo.InvariantCulture,out lat))
				lat = 0;
		}
		catch(WebException e)
		{
			Debug.LogWarning(e.Message);
			Debug.LogWarning("GetCountryCodeViaIP failed");
			countryCode = "XX";
		}
		catch(Exception e)
		{
			// Any other exception, such as an out-of-range Substring on unexpected JSON, also
			// resets countryCode to "XX", even after it was parsed.
			Debug.LogWarning(e.Message);
			Debug.LogWarning("GetCountryCodeViaIP failed");
			countryCode = "XX";
		}

		Debug.Log("GetCountryCodeViaIP countryCode="+countryCode);
	}
}
