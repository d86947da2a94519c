/*
 * Writes the sibling Drivetrain's speed, rpm and gear to null-checked UI parts each frame; factor
 * stays 0, so speed reads 0, until SetUnit runs.
 */
using UnityEngine;
using TMPro;

public class DashBoard : MonoBehaviour {
	public TMP_Text speed;
	public TMP_Text speedUnit;
	public Transform needleRPM;
	public TMP_Text RPM;
	public TMP_Text gear;
	Drivetrain drivetrain;
	float factor;
	void Start () {
		drivetrain = GetComponent<Drivetrain>();
	}
	public void SetUnit() {

		if(PersistentData.Instance.UnitKmh){
			factor = 3.6f;
			speedUnit.text = PersistentData.Instance.speedUnitKMH;
		}else{
			factor = 2.237f;
			speedUnit.text = PersistentData.Instance.speedUnitMPH;
		}
	}
	
	void Update () {
		if(speed!=null){
			speed.text = Mathf.Round(drivetrain.velo * factor).ToString();
		}
		
		if(needleRPM!=null){
			// An rpm at half of limiterRPM turns the needle to -135 degrees about z.
			needleRPM.localEulerAngles = new Vector3 (0,0, -(drivetrain.rpm / drivetrain.limiterRPM) * 270f);
		}
		
		if(RPM!=null){
			RPM.text = ((int)drivetrain.rpm).ToString();
		}
		
		if(gear!=null){
			// Indices below neutral show R; above it, neutral+2 shows 2.
			if(drivetrain.gear < drivetrain.neutral){
				gear.text = "R";
			}else if(drivetrain.gear == drivetrain.neutral){
				gear.text = "N";
			}else{
				gear.text = (drivetrain.gear - drivetrain.neutral).ToString();
			}
		}
	}
}
