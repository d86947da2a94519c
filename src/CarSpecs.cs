/*
 * Holds one car's layout, engine text and integer multipliers that scale the top of its power and
 * torque bars in the spec panel.
 */
using UnityEngine;

public class CarSpecs : MonoBehaviour 
{
	public Layouts layout;
	public string engine;
   
	public int topTorqueFactor = 1;
	public int topPowerFactor = 1;
   
	public enum Layouts : int
	{
		Front_engine,
		Rear_engine,
		Middle_engine
	}
}
