/*
 * Handles a click on one flag cell: it passes its country code and name to MenuManager.SaveFlag,
 * then hides the flag selection panel. FlagScrollerController fills in every field.
 */
using UnityEngine;

public class FlagManager : MonoBehaviour
{
	public string countryCode;
	public string countryName;
	public MenuManager menuManager;
	public GameObject flagSelectionPanel;

	public void OnFlagClick()
	{
		Debug.Log("OnFlagClick");
		Debug.Log(countryCode + " " + countryName);
		menuManager.SaveFlag(countryCode, countryName);
		flagSelectionPanel.SetActive(false);
        
	}
}
