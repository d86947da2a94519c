/*
 * Turns four hold buttons into axis values; each GUI pass zeroes them first, so a value lasts only
 * while its button is held.
 */
using UnityEngine;

public class Controller : MonoBehaviour {

	[HideInInspector]
	public float axisH = 0.0f;
	[HideInInspector]
	public float axisVT = 0.0f;
	[HideInInspector]
	public float axisVB = 0.0f;

	void OnGUI(){
		axisH = axisVB = axisVT = 0;
		if(GUI.RepeatButton (new Rect (100, 10, 80, 80), "W")){
			axisVT = 1;
		}
		if(GUI.RepeatButton (new Rect (100, 180, 80, 80), "S")){
			axisVB = 1;
		}
		if(GUI.RepeatButton (new Rect (10, 100, 80, 80), "A")){
			axisH = -1;
		}
		// Holding A and D together yields 1, as D is checked last.
		if(GUI.RepeatButton (new Rect (180, 100, 80, 80), "D")){
			axisH = 1;
		}
	}
}
