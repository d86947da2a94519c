/*
 * Drives a tuning screen where one slider per forward gear plus a final-drive slider edit the
 * selected vehicle's stored ratios. OnEnable picks the speed unit, shows only as many gear rows as
 * the drivetrain has, and fills the sliders and labels from saved choices, or seeds them from the
 * vehicle's original ratios through ResetGearRatios. Each slider handler maps its value to a
 * ratio, stores it in PersistentData, hands it to ApplyGearRatiosTuning and redraws the estimated
 * top speed. unitFactor and unitText are set in OnEnable and read by every later call, so OnEnable
 * must run before the handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class GearRatiosManager : MonoBehaviour {

	public MenuManager menuManager;

	/// <summary>
	/// Shown only when PersistentData reports a non-paid version; OnEnable toggles it each time the
	/// screen opens.
	/// </summary>
	public GameObject paidVersionOnly;

	/// <summary>
	/// One entry per forward gear row, followed by the final-drive row as the last element.
	/// Handlers index this array directly, so it needs at least as many entries as
	/// selectedGearRatios, plus one.
	/// </summary>
	public Gear[] gears;

	/// <summary>
	/// Scratch value shared by every method for the speed just computed; it carries no meaning
	/// between calls.
	/// </summary>
	private float gearSpeed;


	/// <summary>
	/// Multiplier from km/h to the display unit: 1.0 for km/h, 0.621 for mph. If ResetGearRatios
	/// runs before OnEnable, speeds show in km/h with an empty unit text.
	/// </summary>
	private float unitFactor = 1.0f;

	private string unitText = string.Empty;

	void OnEnable()
	{
		paidVersionOnly.SetActive(!PersistentData.Instance.paidVersion);

		int i;
		// The gear-row count is two less than the drivetrain's gearRatios length; with 8 entries,
		// rows 0 to 5 are shown and any later rows are hidden.
		int numOfGears = menuManager.drivetrain.gearRatios.Length - 2;

		// Stops one short of the end so the final-drive row, always last in gears, is never
		// hidden. Each row is toggled through the slider's parent object, so the whole row appears
		// or disappears together.
		for(i=0 ; i < gears.Length - 1 ; i++)
		{
			if(i < numOfGears)
			{
				gears[i].gearSlider.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				gears[i].gearSlider.transform.parent.gameObject.SetActive(false);
			}
		}

		if(PersistentData.Instance.UnitKmh)
		{
			unitFactor = 1.0f;
			unitText = PersistentData.Instance.speedUnitKMH;
		}
		else
		{
			// 0.621 converts km/h to mph, so 160 km/h is shown as 99 mph.
			unitFactor = 0.621f;
			unitText = PersistentData.Instance.speedUnitMPH;
		}

		// A non-empty array means ratios were saved earlier, so the UI is rebuilt from them. An
		// empty array means this vehicle was never tuned, which triggers the initialization
		// branch.
		if(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios.Length != 0)
		{
			for(i=0 ; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios.Length ; i++)
			{
				// Inverse of the handlers' 4.5 * value + 0.5 mapping, so ratios from 0.5 to 5.0
				// span slider values 0 to 1. A ratio of 2.75 gives a slider value of 0.5.
				gears[i].gearSlider.value = ((PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[i] - 0.5f)/4.5f);

				// Estimated top speed grows with limiter RPM and wheel radius and falls with the
				// gear and final-drive ratios. Example: 7000 RPM, radius 0.3, gear 2.0 and final
				// 4.0 give 791.7 / 8, about 99 km/h, or 61 mph after unitFactor. Mathf.Abs keeps
				// the result positive if a stored ratio is negative.
				gearSpeed = (menuManager.drivetrain.limiterRPM * menuManager.carDynamics.averageWheelsRadius * 2.0f * 0.1885f) /
					(Mathf.Abs(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[i]) * menuManager.drivetrain.finalDriveRatio);

				gears[i].gearValue.text = Mathf.Round(gearSpeed * unitFactor).ToString() + " " + unitText;
				// The RPM label shows 95 percent of the limiter, for example 6650 for a 7000
				// limiter. It is written only here and in ResetGearRatios.
				gears[i].rpmValue.text = Mathf.Round(menuManager.drivetrain.limiterRPM * 0.95f).ToString();
			}

			// The final-drive mapping is (ratio - 1) / 4, the inverse of 4 * value + 1, so ratios
			// from 1 to 5 span 0 to 1; a ratio of 3.0 sits at 0.5.
			gears[gears.Length - 1].gearSlider.value = (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedFinalRatio - 1.0f)/4.0f;
			gears[gears.Length - 1].gearValue.text = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedFinalRatio.ToString();
		}
		else
		{
			// Initialize gear ratio customizations
			PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios = new float[menuManager.drivetrain.gearRatios.Length - 2];

			// The new array holds zeros until ResetGearRatios copies the original ratios into it.
			// originalGearRatios must be no longer than this array.
			ResetGearRatios();
		}
	}

	/// <summary>
	/// Maps the slider value onto a ratio with 4.5 * value + 0.5, so 0 gives 0.5 and 0.4 gives 2.3,
	/// then stores the result after passing it through RoundTo with 2. The other gear handlers work
	/// the same way for their own gear and differ only in the array slot and gear number they use.
	/// </summary>
	public void OnChange1GearRatio(float value)
	{
		// Flags MenuManager that the selection changed; every handler sets this before storing
		// anything.
		menuManager.isSelectionChanged = true;

		// Save the selection the user made
		PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[0] = PersistentData.Instance.RoundTo(4.5f * value + 0.5f, 2);

		// ApplyGearRatiosTuning receives the 1-based gear number, here 1 for array slot 0. The
		// final-drive handler passes 0 instead.
		PersistentData.Instance.ApplyGearRatiosTuning(menuManager.drivetrain, PersistentData.Instance.selectedVehicle, 1, PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[0]);


		// The speed is recomputed from the stored, rounded ratio, so the label matches the saved
		// value rather than the raw slider position.
		gearSpeed = (menuManager.drivetrain.limiterRPM * menuManager.carDynamics.averageWheelsRadius * 2.0f * 0.1885f) /
			(Mathf.Abs(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[0]) * menuManager.drivetrain.finalDriveRatio);

		// Update display values
		gears[0].gearValue.text = Mathf.Round(gearSpeed * unitFactor).ToString() + " " + unitText;
	}

	public void OnChange2GearRatio(float value)
	{
		menuManager.isSelectionChanged = true;

		// Save the selection the user made
		PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[1] = PersistentData.Instance.RoundTo(4.5f * value + 0.5f, 2);

		// The gear number passed is one more than the array slot, as in every gear handler.
		PersistentData.Instance.ApplyGearRatiosTuning(menuManager.drivetrain, PersistentData.Instance.selectedVehicle, 2, PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[1]);


		gearSpeed = (menuManager.drivetrain.limiterRPM * menuManager.carDynamics.averageWheelsRadius * 2.0f * 0.1885f) /
			(Mathf.Abs(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[1]) * menuManager.drivetrain.finalDriveRatio);

		// Update display values
		gears[1].gearValue.text = Mathf.Round(gearSpeed * unitFactor).ToString() + " " + unitText;
	}

	public void OnChange3GearRatio(float value)
	{
		menuManager.isSelectionChanged = true;

		// Save the selection the user made
		PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[2] = PersistentData.Instance.RoundTo(4.5f * value + 0.5f, 2);

		PersistentData.Instance.ApplyGearRatiosTuning(menuManager.drivetrain, PersistentData.Instance.selectedVehicle, 3, PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[2]);


		gearSpeed = (menuManager.drivetrain.limiterRPM * menuManager.carDynamics.averageWheelsRadius * 2.0f * 0.1885f) /
			(Mathf.Abs(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[2]) * menuManager.drivetrain.finalDriveRatio);

		// Update display values
		gears[2].gearValue.text = Mathf.Round(gearSpeed * unitFactor).ToString() + " " + unitText;
	}

	public void OnChange4GearRatio(float value)
	{
		menuManager.isSelectionChanged = true;

		// Save the selection the user made
		PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[3] = PersistentData.Instance.RoundTo(4.5f * value + 0.5f, 2);

		PersistentData.Instance.ApplyGearRatiosTuning(menuManager.drivetrain, PersistentData.Instance.selectedVehicle, 4, PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[3]);


		gearSpeed = (menuManager.drivetrain.limiterRPM * menuManager.carDynamics.averageWheelsRadius * 2.0f * 0.1885f) /
			(Mathf.Abs(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[3]) * menuManager.drivetrain.finalDriveRatio);

		// Update display values
		gears[3].gearValue.text = Mathf.Round(gearSpeed * unitFactor).ToString() + " " + unitText;
	}

	public void OnChange5GearRatio(float value)
	{
		menuManager.isSelectionChanged = true;

		// Save the selection the user made
		PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[4] = PersistentData.Instance.RoundTo(4.5f * value + 0.5f, 2);

		PersistentData.Instance.ApplyGearRatiosTuning(menuManager.drivetrain, PersistentData.Instance.selectedVehicle, 5, PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[4]);


		gearSpeed = (menuManager.drivetrain.limiterRPM * menuManager.carDynamics.averageWheelsRadius * 2.0f * 0.1885f) /
			(Mathf.Abs(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[4]) * menuManager.drivetrain.finalDriveRatio);

		// Update display values
		gears[4].gearValue.text = Mathf.Round(gearSpeed * unitFactor).ToString() + " " + unitText;
	}

	/// <summary>
	/// Writes slot 5, so selectedGearRatios and gears both need at least six gear entries whenever
	/// this slider is used.
	/// </summary>
	public void OnChange6GearRatio(float value)
	{
		menuManager.isSelectionChanged = true;

		// Save the selection the user made
		PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[5] = PersistentData.Instance.RoundTo(4.5f * value + 0.5f, 2);

		PersistentData.Instance.ApplyGearRatiosTuning(menuManager.drivetrain, PersistentData.Instance.selectedVehicle, 6, PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[5]);


		gearSpeed = (menuManager.drivetrain.limiterRPM * menuManager.carDynamics.averageWheelsRadius * 2.0f * 0.1885f) /
			(Mathf.Abs(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[5]) * menuManager.drivetrain.finalDriveRatio);

		// Update display values
		gears[5].gearValue.text = Mathf.Round(gearSpeed * unitFactor).ToString() + " " + unitText;
	}

	/// <summary>
	/// Maps the slider with 4 * value + 1, so 0 gives 1.0 and 1 gives 5.0. It stores the rounded
	/// result and passes it to ApplyGearRatiosTuning with gear number 0.
	/// </summary>
	public void OnChangeFinalRatio(float value)
	{
		menuManager.isSelectionChanged = true;

		// Save the selection the user made
		PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedFinalRatio = PersistentData.Instance.RoundTo(4.0f * value + 1.0f, 2);

		PersistentData.Instance.ApplyGearRatiosTuning(menuManager.drivetrain, PersistentData.Instance.selectedVehicle, 0, PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedFinalRatio);


		// Update display values
		gears[gears.Length - 1].gearValue.text = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedFinalRatio.ToString();

		// Update all gears' estimated max speeds
		int i;

		// Every gear's speed depends on the final drive, so all gear labels are redrawn. The loop
		// reads the drivetrain's finalDriveRatio, not selectedFinalRatio, and runs after
		// ApplyGearRatiosTuning, so the labels reflect whatever the drivetrain holds once that
		// call returns.
		for(i=0 ; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios.Length ; i++)
		{
			gearSpeed = (menuManager.drivetrain.limiterRPM * menuManager.carDynamics.averageWheelsRadius * 2.0f * 0.1885f) /
				(Mathf.Abs(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[i]) * menuManager.drivetrain.finalDriveRatio);

			// Update display values
			gears[i].gearValue.text = Mathf.Round(gearSpeed * unitFactor).ToString() + " " + unitText;
		}
	}

	/// <summary>
	/// Restores the vehicle's original final and gear ratios into the stored selections, the
	/// sliders and the labels. It does not call ApplyGearRatiosTuning itself, and the speeds it
	/// shows use the drivetrain's current finalDriveRatio rather than originalFinalRatio.
	/// </summary>
	public void ResetGearRatios()
	{
		gears[gears.Length - 1].gearSlider.value = (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].originalFinalRatio - 1.0f)/4.0f;
		PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedFinalRatio = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].originalFinalRatio;
		gears[gears.Length - 1].gearValue.text = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedFinalRatio.ToString();


		int i;

		// Iterates over originalGearRatios, so selectedGearRatios and gears must each be at least
		// that long. Any extra slots keep their previous values.
		for(i=0 ; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].originalGearRatios.Length ; i++)
		{
			PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedGearRatios[i] = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].originalGearRatios[i];

			gears[i].gearSlider.value = (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].originalGearRatios[i] - 0.5f)/4.5f;

			gearSpeed = (menuManager.drivetrain.limiterRPM * menuManager.carDynamics.averageWheelsRadius * 2.0f * 0.1885f) /
				(Mathf.Abs(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].originalGearRatios[i]) * menuManager.drivetrain.finalDriveRatio);

			gears[i].gearValue.text = Mathf.Round(gearSpeed * unitFactor).ToString() + " " + unitText;

			gears[i].rpmValue.text = Mathf.Round(menuManager.drivetrain.limiterRPM * 0.95f).ToString();
		}
	}
}
