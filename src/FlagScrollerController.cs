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
		
		GameObject[] agedimages = new GameObject[CountryDetection.Instance.countryData.countryInfo.Length];
		int i;
		for(i=0; i<CountryDetection.Instance.countryData.countryInfo.Length; i++)
		{
			agedimages[i] = Instantiate(flagCellViewPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			agedimages[i].transform.parent = flagCellViewPrefab.transform.parent; 
			agedimages[i].transform.name = CountryDetection.Instance.countryData.countryInfo[i].countryName;
            agedimages[i].transform.localScale = Vector3.one;
			FlagManager flagManager = agedimages[i].GetComponent<FlagManager>();
			flagManager.countryName = CountryDetection.Instance.countryData.countryInfo[i].countryName;
			flagManager.countryCode = CountryDetection.Instance.countryData.countryInfo[i].countryCode;
			flagManager.menuManager = menuManager;
			flagManager.flagSelectionPanel = flagSelectionPanel;
            
            FindChildGOByName(agedimages[i], "CountryName").GetComponent<TMP_Text>().text = CountryDetection.Instance.countryData.countryInfo[i].countryName;
            FindChildGOByName(agedimages[i], "FlagImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("GUI/Flags/" + CountryDetection.Instance.countryData.countryInfo[i].countryCode);
		}
	}
	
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
