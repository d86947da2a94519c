/*
 * Serializable record of one country's code, name, continent, reference coordinates and languages.
 * The three constructors differ only in how many of these they set.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
/// <summary>
/// 国家信息的存储类
/// </summary>
[Serializable]
public class CountryInfo
{
	public string countryCode = string.Empty;
	public string countryName = string.Empty;
	public string continentName = string.Empty;
	
	public float lng = 0;
	public float lat = 0;
	
	public List<string> languages = new List<string>();
	
	/// <summary>
	/// Coordinates stay at 0 and the languages list stays empty.
	/// </summary>
	public CountryInfo(string newCountryCode, string newCountryName, string newContinentName)
	{
		countryCode = newCountryCode;
		countryName = newCountryName;
		continentName = newContinentName;
		lng = 0;
		lat = 0;
	}
	
	public CountryInfo(string newCountryCode, string newCountryName, string newContinentName, float newLng, float newLat)
	{
		countryCode = newCountryCode;
		countryName = newCountryName;
		continentName = newContinentName;
		lng = newLng;
		lat = newLat;
	}

	public CountryInfo(string newCountryCode, string newCountryName, string newContinentName, float newLng, float newLat, string[] newLanguages)
	{		
		countryCode = newCountryCode;
		countryName = newCountryName;
		continentName = newContinentName;
		lng = newLng;
		lat = newLat;
		
		// Items are copied into the list, so later changes to the array do not affect it; a null
		// array throws when its Length is read.
		for(int t=0;t<newLanguages.Length;t++)
		{
			languages.Add(newLanguages[t]);
		}
	}
}
