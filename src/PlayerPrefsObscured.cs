/*
 * Each method passes its key and value unchanged to the PlayerPrefs method of the same name. The
 * one-argument getters fall back to 0, 0f or an empty string when the key is absent.
 */
using UnityEngine;

/// <summary>
/// PlayerPrefs-like store for the game's saved values. The values are kept in PlayerPrefs under
/// the same keys.
/// </summary>
public static class PlayerPrefsObscured
{
	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(key, 0);
	}

	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static float GetFloat(string key)
	{
		return PlayerPrefs.GetFloat(key, 0f);
	}

	public static float GetFloat(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(key, string.Empty);
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	/// <summary>
	/// Flushes pending Set and DeleteKey changes to storage; RaceManager calls it once after
	/// writing the race totals.
	/// </summary>
	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
