/*
 * Edits the selected vehicle's front/rear weight split in the menu. A slider change is stored in
 * that vehicle's customizations and applied to the menu car's dynamics, and each physics step
 * shows the current split as a percentage pair.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WeightDistributionManager : MonoBehaviour {
    public MenuManager menuManager;

    [Header("UI")]
    public GameObject paidVersionOnly;
    public Slider WeightDistriSlider;
    public TMP_Text weightDistrValue;

    void OnEnable() {
        paidVersionOnly.SetActive(!PersistentData.Instance.paidVersion);

        // A value of -1 means no split has been saved, so the slider resets to an even 0.5.
        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedWeightDistrFactor != -1) {
            WeightDistriSlider.value = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedWeightDistrFactor;
        } else {
            ResetWeightDistr();
        }
    }

    public void OnChangeWeightDistr(float value) {
        menuManager.isSelectionChanged = true;
        PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedWeightDistrFactor = value;
        PersistentData.Instance.ApplyWeightDistrTuning(menuManager.carDynamics, PersistentData.Instance.selectedVehicle, value);
    }

    public void ResetWeightDistr() {
        WeightDistriSlider.value = 0.5f;
    }

    void FixedUpdate() {
        // A repartition of 0.55 displays as 55:45, with front first.
        weightDistrValue.text = (menuManager.carDynamics.frontRearWeightRepartition * 100) + ":" + (100 - menuManager.carDynamics.frontRearWeightRepartition * 100);
    }
}
