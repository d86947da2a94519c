/*
 * Drives the camber tuning panel. On enable, it shows the paid-only overlay for the free version,
 * loads any saved front and rear camber factors into the sliders, and shows each axle's current
 * camber. The slider handlers store the new factor on the selected vehicle, mark the menu
 * selection as changed, reapply wheel tuning to the menu car, and then refresh the angle text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CamberPanelManager : MonoBehaviour
{
	public MenuManager menuManager;

	public GameObject paidVersionOnly;
	
	public Slider frontCamber;
	public TMP_Text frontCamberAngle;
	public Slider rearCamber;
	public TMP_Text rearCamberAngle;
	
	private void OnEnable()
	{
		paidVersionOnly.SetActive(!PersistentData.Instance.paidVersion);
		
		// -1 means no factor has been saved, so the slider keeps its current value.
		if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedFrontCamberFactor != -1) {
			frontCamber.value = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedFrontCamberFactor;
		}
		if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedRearCamberFactor != -1) {
			rearCamber.value = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedRearCamberFactor;
		}

		frontCamberAngle.text = menuManager.carDynamics.axles.frontAxle.camber.ToString();
		rearCamberAngle.text = menuManager.carDynamics.axles.rearAxle.camber.ToString();
	}
	
	public void ResetCamber()
	{
		frontCamber.value = 0.5f;
		rearCamber.value = 0.5f;
	}
	
	public void OnChangeFrontCamber(float value)
	{
		menuManager.isSelectionChanged = true;
		
		PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedFrontCamberFactor = value;
		// -1 is passed for the settings not being changed: rear and the third value here, front
		// and the third in OnChangeRearCamber.
		PersistentData.Instance.ApplyWheelTuning(menuManager.carDynamics, PersistentData.Instance.selectedVehicle, value, -1, -1);
		// The text is read after ApplyWheelTuning so it shows the recomputed axle camber.
		frontCamberAngle.text = menuManager.carDynamics.axles.frontAxle.camber.ToString();
	}

	public void OnChangeRearCamber(float value)
	{
		menuManager.isSelectionChanged = true;
		
		PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedRearCamberFactor = value;
		PersistentData.Instance.ApplyWheelTuning(menuManager.carDynamics, PersistentData.Instance.selectedVehicle, -1, value, -1);
		rearCamberAngle.text = menuManager.carDynamics.axles.rearAxle.camber.ToString();
	}
}
