/*
 * Builds the flag selection list at Start by cloning a template cell once for each country in
 * CountryDetection's data. Each clone gets its name, a FlagManager wired to the shared MenuManager
 * and panel, its country label, and a flag sprite loaded from GUI/Flags/ by country code.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FlagScrollerController : MonoBehaviour 
{
	public GameObject flagCellViewPrefab;
	public GameObject flagSelectionPanel;
	public MenuManager menuManager;

	void Start()
	{
		LoadFlags();
	}
    
	public void LoadFlags()
	{
		Debug.Log("LoadFlags");
		
		GameObject[] flagCellViews = new GameObject[CountryDetection.Instance.countryData.countryInfo.Length];
		int i;
		for(i=0; i<CountryDetection.Instance.countryData.countryInfo.Length; i++)
		{
			flagCellViews[i] = Instantiate(flagCellViewPrefab, Vector3.zero, Quaternion.identity);
			// The clone is placed under the template's parent, so it joins the same layout
			// container.
			flagCellViews[i].transform.parent = flagCellViewPrefab.transform.parent; 
			flagCellViews[i].transform.name = CountryDetection.Instance.countryData.countryInfo[i].countryName;
            // Scale is reset to one after reparenting.
            flagCellViews[i].transform.localScale = Vector3.one;
			FlagManager flagManager = flagCellViews[i].GetComponent<FlagManager>();
			flagManager.countryName = CountryDetection.Instance.countryData.countryInfo[i].countryName;
			flagManager.countryCode = CountryDetection.Instance.countryData.countryInfo[i].countryCode;
			flagManager.menuManager = menuManager;
			flagManager.flagSelectionPanel = flagSelectionPanel;
            
            // If a child named "CountryName" or "FlagImage" is missing, the helper returns null
            // and this call throws.
            FindChildGOByName(flagCellViews[i], "CountryName").GetComponent<TMP_Text>().text = CountryDetection.Instance.countryData.countryInfo[i].countryName;
            FindChildGOByName(flagCellViews[i], "FlagImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("GUI/Flags/" + CountryDetection.Instance.countryData.countryInfo[i].countryCode);
		}
	}
	
    /// <summary>
    /// Searches only two levels: each direct child is checked by name, then that child's own
    /// children are checked through Transform.Find. The first match in child order wins, and null
    /// is returned when nothing matches.
    /// </summary>
    private GameObject FindChildGOByName(GameObject parent, string name)
    {
        foreach (Transform t in parent.transform)
        {
            if (t.name == name)
                return t.gameObject;

            Transform child = t.Find(name);

            if (child != null)
                return child.gameObject;            
        }
		
    	return null;
    }
}
