/*
 * Each physics step pushes the rigidbody against its velocity with force 0.5 * Cx * Area *
 * airDensity * speed squared; the force is zero when speed squared is at most 0.001.
 */
using UnityEngine;

public class AerodynamicResistance : MonoBehaviour {

	public float dragForce;
	private Rigidbody body;
	private CarDynamics cardynamics;
	
	public float Cx = 0.3f;
	public float Area = 1.858f;

	void Start () {
		body = GetComponent<Rigidbody>();
		cardynamics = GetComponent<CarDynamics>();
	}

	void FixedUpdate () {
	    if (body.velocity.sqrMagnitude <= 0.001f)
        {
	        dragForce = 0;
	    }
        else
        {
            dragForce = 0.5f * Cx * Area * cardynamics.airDensity * body.velocity.sqrMagnitude;
        }
		
		body.AddForce(-dragForce * body.velocity.normalized);
	}
}
