/*
 * Binds a steering angle slider to the steering factor saved for the selected vehicle in
 * PersistentData. On enable it shows the paid-only overlay when the build is not paid, restores a
 * saved factor unless it is -1, and shows the front axle's maximum steering angle. Each slider
 * change saves the factor, reapplies wheel tuning to the menu's car and refreshes the shown angle.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SteerigAngleManager : MonoBehaviour
{
    public MenuManager menuManager;
    public GameObject paidVersionOnly;
    public Slider steeringAngleSlider;
    public TMP_Text steeringAngleValue;

    void OnEnable()
	{
        paidVersionOnly.SetActive(!PersistentData.Instance.paidVersion);
        // A saved factor of -1 leaves the slider at its current value.
        if(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedSteeringAngleFactor != -1)
        {
            steeringAngleSlider.value = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedSteeringAngleFactor;
        }

        steeringAngleValue.text = menuManager.carDynamics.axles.frontAxle.maxSteeringAngle.ToString();
	}

    public void OnChangeSteeringAngle(float value)
	{
        menuManager.isSelectionChanged = true;
        PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedSteeringAngleFactor = value;
        // Passes -1 for the two other tuning arguments alongside the new factor.
        PersistentData.Instance.ApplyWheelTuning(menuManager.carDynamics, PersistentData.Instance.selectedVehicle, -1, -1, value);
        // Read after the tuning call so the label shows the angle just applied.
        steeringAngleValue.text = menuManager.carDynamics.axles.frontAxle.maxSteeringAngle.ToString();
	}

    public void ResetSteeringAngle()
	{
        // Only moves the slider to its midpoint; storing and applying the value happens wherever
        // the slider's change handler is wired.
        steeringAngleSlider.value = 0.5f;
	}
}
