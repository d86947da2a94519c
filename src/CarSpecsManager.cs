/*
 * Fills the car-spec panel for the vehicle at a given index. It converts torque and weight to the
 * chosen unit system, colours the front and rear drive icons, and sets the right anchor of paired
 * bars so one bar shows the stock value and the other the upgraded value. Values come from the
 * vehicle's PersistentData entry, from the current vehicle's CarSpecs and Rigidbody, from the last
 * entry of each upgrade table, and from drivetrain. The drivetrain field is hidden in the
 * Inspector, so it must be assigned before UpdateCarSpecsPanel runs.
 */
using UnityEngine;
using TMPro;

public class CarSpecsManager : MonoBehaviour
{
	public TMP_Text layout;
	public UnityEngine.UI.Image FWDDrive;
	public UnityEngine.UI.Image RWDDrive;
	public TMP_Text maxPower;
	public RectTransform sliderPowerTuned;
	public RectTransform sliderPowerOriginal;
	public TMP_Text maxPowerRPM;
	public TMP_Text maxTorque;
	public RectTransform sliderTorqueTuned;
	public RectTransform sliderTorqueOriginal;
	public TMP_Text torqueUnit;
	public TMP_Text maxTorqueRPM;
	public TMP_Text turbo;
	public TMP_Text turboNotInstalled;
	public RectTransform sliderTurboTuned;
	public RectTransform sliderTurboOriginal;
	public TMP_Text shiftTime;
	public RectTransform slidershiftTimeTuned;
	public RectTransform slidershiftTimeOriginal;
	public TMP_Text weight;
	public TMP_Text weightUnit;
	public RectTransform sliderWeightTuned;
	public RectTransform sliderWeightOriginal;
	
	[HideInInspector]
	public Drivetrain drivetrain;
	
	/// <summary>
	/// The active drive icon gets the orange colour and the inactive one gets grey, so AWD lights
	/// both icons.
	/// </summary>
	private Color enabledDriveColor = new Color(1.0f, 0.6126482f, 0.0f);
	private Color disabledDriveColor = new Color(0.5f, 0.5f, 0.5f);

	/// <summary>
	/// Base bar maxima; each is multiplied by the car's CarSpecs factor before dividing.
	/// </summary>
	private float topPower = 3000.0f;
	private float topTorque = 3000.0f;
	
	/// <summary>
	/// Multipliers applied only to the displayed torque and weight; both are reset on every update.
	/// </summary>
	private float unitTorqueFactor = 1.0f;
	private float unitWeightFactor = 1.0f;

	public void UpdateCarSpecsPanel(int activeIndexC)
	{
		// Non-metric mode uses 2.2 to turn kilograms into pounds and 0.73756 to turn newton-metres
		// into pound-feet, so 300 Nm displays as RoundToInt(221.268) = 221.
		if (!PersistentData.Instance.UnitKmh)
		{
			unitWeightFactor = 2.2f;
			weightUnit.text = PersistentData.Instance.weightUnitLbs;
			
			unitTorqueFactor = 0.73756f;
			torqueUnit.text = PersistentData.Instance.torqueUnitLbs;
			//power factor is 1
		}
		else
		{
			unitTorqueFactor = 1.0f;
			weightUnit.text = PersistentData.Instance.weightUnitKg;
			unitWeightFactor = 1.0f;
			torqueUnit.text = PersistentData.Instance.torqueUnitNm;
		}
		
		CarSpecs carSpecs = PersistentData.Instance.currentVehicle.GetComponent<CarSpecs>();
		
		layout.text = ParseString(carSpecs.layout.ToString()) + " " + drivetrain.transmission.ToString();
		
		// Both icons are greyed first so that no colour remains from a previously shown car.
		FWDDrive.color = disabledDriveColor;
		RWDDrive.color = disabledDriveColor;
		if (drivetrain.transmission == Drivetrain.Transmissions.FWD ||
			drivetrain.transmission == Drivetrain.Transmissions.AWD)
			FWDDrive.color = enabledDriveColor; 
		if (drivetrain.transmission == Drivetrain.Transmissions.RWD ||
			drivetrain.transmission == Drivetrain.Transmissions.AWD)
			RWDDrive.color = enabledDriveColor; 

		maxPower.text = PersistentData.Instance.vehicles[activeIndexC].upgradedMaxPower.ToString();
		maxPowerRPM.text = drivetrain.maxPowerRPM.ToString();
		
		// The stock figure includes factory turbo boost unless the turbo is aftermarket; for
		// example, maxPower 200 and maxTurboPressure 0.8 give 200 * (1 + 0.4) = 280.
		float originalMaxPower = drivetrain.maxPower;
		if (drivetrain.turboCharged && !PersistentData.Instance.vehicles[activeIndexC].customizations.isTurboAfterMarket)
			originalMaxPower *= (1 + drivetrain.maxTurboPressure * 0.5f);

		sliderPowerOriginal.anchorMax = new Vector2(originalMaxPower / (topPower * carSpecs.topPowerFactor), 1);
		// Only the tuned bar is clamped to the 0..1 anchor range.
		sliderPowerTuned.anchorMax = new Vector2(Mathf.Clamp01(PersistentData.Instance.vehicles[activeIndexC].upgradedMaxPower / (topPower * carSpecs.topPowerFactor)), 1);

		maxTorque.text = Mathf.RoundToInt(unitTorqueFactor * PersistentData.Instance.vehicles[activeIndexC].upgradedMaxTorque).ToString();
		maxTorqueRPM.text = drivetrain.maxTorqueRPM.ToString();
		
		float originalMaxTorque = drivetrain.maxTorque;
		if (drivetrain.turboCharged && !PersistentData.Instance.vehicles[activeIndexC].customizations.isTurboAfterMarket)
			originalMaxTorque *= (1 + drivetrain.maxTurboPressure * 0.5f);

		sliderTorqueOriginal.anchorMax = new Vector2(originalMaxTorque / (topTorque * carSpecs.topTorqueFactor), 1);
		sliderTorqueTuned.anchorMax = new Vector2(Mathf.Clamp01(PersistentData.Instance.vehicles[activeIndexC].upgradedMaxTorque / (topTorque * carSpecs.topTorqueFactor)), 1);

		if (!drivetrain.turboCharged)
		{
			turboNotInstalled.gameObject.SetActive(true);
			turbo.gameObject.SetActive(false);
			
			sliderTurboOriginal.anchorMax = new Vector2(0, 1);
			sliderTurboTuned.anchorMax = new Vector2(0, 1);
		}
		else
		{
			turboNotInstalled.gameObject.SetActive(false);
			turbo.gameObject.SetActive(true);
			
			turbo.text = drivetrain.actualMaxTurboPressure.ToString();
			
			// The turbo bar's top is the stock pressure plus the last turbo upgrade's percentage;
			// for example, 0.8 + 50/100 = 1.3. The stock bar then ends at 0.8/1.3 - 0.416 ≈ 0.199.
			float topTurboPressure = drivetrain.maxTurboPressure + PersistentData.Instance.turboPerformances[PersistentData.Instance.turboPerformances.Length - 1].percentage / 100.0f;
			sliderTurboOriginal.anchorMax = new Vector2(drivetrain.maxTurboPressure / topTurboPressure - 0.416f, 1);

			// ratio is 0 at stock pressure and 1 at full upgrade, so at 1.3 the tuned bar reaches
			// 1 - 0.416 + 0.416 = 1.
			float ratio = (drivetrain.actualMaxTurboPressure - drivetrain.maxTurboPressure) / (topTurboPressure - drivetrain.maxTurboPressure);
			sliderTurboTuned.anchorMax = new Vector2(drivetrain.actualMaxTurboPressure / topTurboPressure - 0.416f + 0.416f * ratio, 1);
		}

		shiftTime.text = drivetrain.shiftTime.ToString();
		
		// Shortest reachable shift time: an originalShiftTime of 0.5 with a last upgrade of 40%
		// gives 0.5 - 0.2 = 0.3, so the stock bar ends at 0.3/0.5 - 0.25 = 0.35.
		float topShiftTime = PersistentData.Instance.vehicles[activeIndexC].originalShiftTime - PersistentData.Instance.vehicles[activeIndexC].originalShiftTime * PersistentData.Instance.shiftTimePerformances[PersistentData.Instance.shiftTimePerformances.Length - 1].percentage / 100.0f;
		slidershiftTimeOriginal.anchorMax = new Vector2(topShiftTime / PersistentData.Instance.vehicles[activeIndexC].originalShiftTime - 0.25f, 1);
		 
		float ratio2 = (PersistentData.Instance.vehicles[activeIndexC].originalShiftTime - drivetrain.shiftTime) / (PersistentData.Instance.vehicles[activeIndexC].originalShiftTime - topShiftTime);
		// When shiftTime equals that 0.3, ratio2 is 1 and the tuned bar reaches 1 - 0.25 + 0.25 =
		// 1.
		slidershiftTimeTuned.anchorMax = new Vector2(topShiftTime / drivetrain.shiftTime - 0.25f + 0.25f * ratio2, 1);
		
		float weightRedper = PersistentData.Instance.weightRedPerformances[PersistentData.Instance.weightRedPerformances.Length - 1].percentage / 100.0f;
		sliderWeightOriginal.anchorMax = new Vector2(weightRedper, 1);
		
		Rigidbody car = PersistentData.Instance.currentVehicle.GetComponent<Rigidbody>();
		// ratio3 is the fraction of weight removed; an original of 1000 and a mass of 950 give
		// 0.05, which adds 0.15 to the tuned bar.
		float ratio3 = (PersistentData.Instance.vehicles[activeIndexC].originalWeight - car.mass) / PersistentData.Instance.vehicles[activeIndexC].originalWeight;
		weight.text = Mathf.RoundToInt(unitWeightFactor * car.mass).ToString();
		sliderWeightTuned.anchorMax = new Vector2(weightRedper + 3.0f * ratio3, 1);
	}
	
	/// <summary>
	/// Turns an enum name into label text: underscores become spaces and "dot" becomes a period, so
	/// Front_engine shows as "Front engine".
	/// </summary>
	private string ParseString(string myString)
	{
		myString = myString.Replace("_", " ");
		myString = myString.Replace("dot", ".");
		myString = myString.Trim();
		return myString;
	}
}
