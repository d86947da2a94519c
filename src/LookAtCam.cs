/*
 * Turns the object each frame to face the main camera, with v as up.
 */
using UnityEngine;

public class LookAtCam : MonoBehaviour
{
	public Vector3 v = Vector3.up;

	void Update () 
	{
		transform.LookAt(Camera.main.transform, v);	
	}
}
