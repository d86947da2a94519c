/*
 * Lets the player choose drift or slick tires for the selected vehicle stored in PersistentData.
 * Awake records each button image's original color. OnEnable shows the paid-only overlay when the
 * build is not paid, tints the button of the saved tire type by its highlighted color and restores
 * the other. Each click saves index 0 for drift or 1 for slick, applies tire tuning to the menu's
 * car and resets the other button's tint.
 */
using UnityEngine;
using UnityEngine.UI;

public class TireTypeManager : MonoBehaviour
{
    public MenuManager menuManager;
    public GameObject paidVersionOnly;
    public Button driftTire;
    public Button slickTire;

    private Color driftTireOriginalColor;
    private Color slickTireOriginalColor;

	private void Awake()
	{
        // Captured once in Awake, so later tints can always be undone from these base colors.
        driftTireOriginalColor = driftTire.gameObject.GetComponent<Image>().color;
        slickTireOriginalColor = slickTire.gameObject.GetComponent<Image>().color;
	}

	void OnEnable()
	{
        paidVersionOnly.SetActive(!PersistentData.Instance.paidVersion);
        Debug.Log(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedTireTypeIndex);
        if(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedTireTypeIndex == 0)
        {
            // The multiplication works per component, so a white base times a grey highlight shows
            // that grey.
            driftTire.gameObject.GetComponent<Image>().color = driftTireOriginalColor * driftTire.colors.highlightedColor;
            slickTire.gameObject.GetComponent<Image>().color = slickTireOriginalColor;
		}else
        {
            // Any saved index other than 0 lands here and is shown as slick.
            slickTire.gameObject.GetComponent<Image>().color = slickTireOriginalColor * slickTire.colors.highlightedColor;
            driftTire.gameObject.GetComponent<Image>().color = driftTireOriginalColor;
        }
	}

    public void OnDriftTireClick()
    {
        menuManager.isSelectionChanged = true;
        PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedTireTypeIndex = 0;
        PersistentData.Instance.ApplyTireTuning(menuManager.carDynamics, PersistentData.Instance.selectedVehicle, true);
        // Only the other button's color is reset here; the clicked button's own image color is
        // left as it is.
        slickTire.gameObject.GetComponent<Image>().color = slickTireOriginalColor;
    }

    public void OnRaceTireClick()
    {
        menuManager.isSelectionChanged = true;
        PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedTireTypeIndex = 1;
        PersistentData.Instance.ApplyTireTuning(menuManager.carDynamics, PersistentData.Instance.selectedVehicle, true);
        // Only the other button's color is reset here; the clicked button's own image color is
        // left as it is.
        driftTire.gameObject.GetComponent<Image>().color = driftTireOriginalColor;
    }
}
