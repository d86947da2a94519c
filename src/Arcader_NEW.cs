/*
 * Stabilises a car's yaw during drifts and handles handbrake gearing, once per physics step, with
 * the handbrake check running before the drift helper. The drift helper reads drift angle, yaw
 * rate and steering from CarDynamics. It blends two proportional-integral-derivative outputs into
 * a torque about the car's local up axis and applies it through the Rigidbody. The handbrake check
 * turns off automatic shifting and opens the clutch while the handbrake is held, then restores
 * automatic mode after a one-second timer. Previous-step values kept in fields give the per-step
 * deltas.
 */
using UnityEngine;

public class Arcader_NEW : MonoBehaviour {
public float overallStrength = 1.0f;
public float yawDamperStrength = 1.0f;
public float counterSteerStrength = 1.0f;
public float alignStrength = 1.0f;
public float angularVeloY;
public float deltaAngularVelo;
float oldAngularVeloY;
public float absAngularVeloY;
public float absAngularVeloY1;
public float driftAngleFactor;
float oldDriftAngle;
public float driftAngle;
public float deltaDriftAngle;
public float steerInput;
public float steerInputRaw;
float oldSteerInputRaw;
public float deltaSteerInputRaw;
public float deltaTempRaw;
public float yawTorque;
public float counterSteerTorque;
public float alignTorque;
public float torque;
public float absLateralSlip;
CarDynamics carDynamics;
Drivetrain drivetrain;
Axles axles;
Rigidbody body;
bool timerStarted;
bool automaticStateChanged;
public bool counterSteering = false;
public bool counterSteering1 = false;
float timer;
public float P1;
public float I1;
public float D1;
public float P2;
public float I2;
public float D2;
float prevError1 = 0.0f;
float prevError2 = 0.0f;
public float Ki1;
public float Ki2;
public float torqueCorrectionForAngularVelocity;
public float torqueCorrectionForAngle;
public float torque2;
public float inverseDriftAngleFactor;
VacuumBreather.PidQuaternionController pidController = new VacuumBreather.PidQuaternionController(0, 0, 0);
Quaternion desiredOrientation;
public float QKp;
public float QKi;
public float QKd;
public float magn;
public float Kp1 = 1f;
public float Kd1 = 0.1f;
public float Kp2 = 1f;
public float Kd2 = 0.1f;

	/// <summary>
	/// Needs Rigidbody, CarDynamics, Drivetrain and Axles on the same GameObject; the gains and
	/// overallStrength set here replace any Inspector values.
	/// </summary>
	void Start () {
		body = GetComponent<Rigidbody>();
		carDynamics = GetComponent<CarDynamics>();
		drivetrain = GetComponent<Drivetrain>();
		axles = GetComponent<Axles>();
		
		
		if(yawDamperStrength < 0){
			yawDamperStrength = 0;
		}
		if(counterSteerStrength < 0){
			counterSteerStrength = 0;
		}
		Kp1 = 7500.0f;
		Ki1 = 0.0f;
		Kd1 = 0.0f;
		Kp2 = 10000.0f;
		Ki2 = 0.0f;
		Kd2 = 0.0f;
		overallStrength = 0.0f;
	}
	
	void FixedUpdate () {
		HandbrakeLogic();
		DriftHelper ();
	}
	
	void DriftHelper () {
		oldDriftAngle = driftAngle;
		driftAngle = carDynamics.driftAngle;

		deltaDriftAngle = driftAngle - oldDriftAngle;
		
		oldAngularVeloY = angularVeloY;
		angularVeloY = body.angularVelocity.y;
		deltaAngularVelo = angularVeloY - oldAngularVeloY;
		
		absAngularVeloY = Mathf.Abs(body.angularVelocity.y);
		absAngularVeloY1 = Mathf.Clamp(absAngularVeloY, 0f, 0.5f);

		oldSteerInputRaw = steerInputRaw;
		steerInputRaw = Mathf.Abs(carDynamics.carController.steerInputRaw);

		deltaSteerInputRaw = steerInputRaw - oldSteerInputRaw;

		// Pulls the stored raw steer back by 85% of this step's change, limited to ±4, so it
		// trails the input; e.g. 0 then 1 stores 0.15, which becomes the baseline for the next
		// delta.
		steerInputRaw -= Mathf.Clamp((deltaSteerInputRaw * 0.85f), -4.0f, 4.0f);
		// Changes under 0.02 count as none, but only after the lag step has used the full delta;
		// deltaTempRaw keeps the last non-zero change.
		if(Mathf.Abs(deltaSteerInputRaw) < 0.02f){
			deltaSteerInputRaw = 0;
		}

		if(deltaSteerInputRaw != 0){
			deltaTempRaw = deltaSteerInputRaw;
		}
		steerInput = Mathf.Abs(carDynamics.carController.steerInput);
		
		torque = 0;
		// Corrections run only with a non-negative ratio, a drift angle under 120 and
		// oneWheelOnGround set; otherwise no torque is applied.
		if(drivetrain.ratio >= 0 && driftAngle < 120 && carDynamics.carController.oneWheelOnGround){
			// Drift angle is scaled so that 45 gives 1, capped at 1; the inverse factor stays 1 up
			// to 45, then falls to 0.5 at 67.5 and 0 at 90.
			driftAngleFactor = driftAngle/45;
			inverseDriftAngleFactor = 2 - driftAngleFactor;
			if(inverseDriftAngleFactor > 1){
				inverseDriftAngleFactor = 1;
			}
			if(driftAngleFactor > 1){
				driftAngleFactor = 1;
			}
			yawTorque = yawDamperStrength * absAngularVeloY1 * Mathf.Sign(body.angularVelocity.y);
			counterSteerTorque = (1-steerInput) * counterSteerStrength * driftAngleFactor;
			alignTorque = (1-steerInput) * alignStrength * (absAngularVeloY1);
			float angularVeloYDir = Mathf.Sign(body.angularVelocity.y);
			
			// Speed scaling is zero below velo 5.625, about 0.1 at 6 and 0.5 at 7.5, then rises
			// linearly to 1 at 15.
			float driftVelocityFactor = drivetrain.velo/15;
			if(driftVelocityFactor < 0.5f){
				driftVelocityFactor = driftVelocityFactor*4 - 1.5f;
			}
			driftVelocityFactor = Mathf.Clamp01(driftVelocityFactor);


			torque = (yawTorque * angularVeloYDir + alignTorque * angularVeloYDir + counterSteerTorque * angularVeloYDir) * 5000 * driftVelocityFactor * overallStrength;
			
			float angularVeloYClamp = Mathf.Clamp(body.angularVelocity.y, -2.5f, 2.5f);
			// Recomputed only while the drift angle grows by under 3 per step; otherwise the
			// previous output is kept. It fades to zero as driftAngleFactor reaches 1.
			if(deltaDriftAngle < 3){
				torqueCorrectionForAngularVelocity = GetOutput1(angularVeloYClamp, Time.deltaTime) * (1f-driftAngleFactor);
			}
			float driftAngleError = driftAngleFactor * Mathf.Sign(carDynamics.carController.sign);
			
			// The target is driftAngleFactor signed by carController.sign, weighted by
			// inverseDriftAngleFactor, and the update is skipped when the yaw rate jumped by 2 or
			// more.
			if(deltaAngularVelo < 2){
				torqueCorrectionForAngle = GetOutput2(driftAngleError, Time.deltaTime) * inverseDriftAngleFactor;
			}

			// Both corrections fade as steering input nears 1; the torque acts about local down,
			// so a positive torque2 opposes positive yaw.
			torque2 = (torqueCorrectionForAngularVelocity + torqueCorrectionForAngle) * (1f - steerInput) + yawTorque * 5000;
			body.AddRelativeTorque(-Vector3.up * torque2);
			
			Debug.DrawRay(body.position, torque * transform.right * 0.001f, Color.black);
			Debug.DrawRay(body.position, torque2 * transform.right * 0.001f, Color.black);
			Debug.DrawRay(body.position + transform.up, body.velocity, Color.green);

		}
	}

	/// <summary>
	/// The integral accumulates across calls, and the derivative uses the error stored by the
	/// previous call; with Start's gains an error of 0.5 gives 3750.
	/// </summary>
	float GetOutput1(float currentError1, float deltaTime){
		P1 = currentError1;
		I1 = I1 + (P1 * deltaTime);
		D1 = (P1 - prevError1)/deltaTime;
		prevError1 = currentError1;
		
		return P1*Kp1 + (I1*Ki1) + (D1*Kd1);
	}
	
	/// <summary>
	/// Same scheme with separate state and gains; an error of 1 gives 10000.
	/// </summary>
	float GetOutput2(float currentError2, float deltaTime){
		P2 = currentError2;
		I2 = I2 + (P2 * deltaTime);
		D2 = (P2 - prevError2)/deltaTime;
		prevError2 = currentError2;
		
		return P2*Kp2 + (I2*Ki2) + (D2*Kd2);
	}
	


	/// <summary>
	/// Holding the handbrake keeps the timer running. After release, automatic mode returns once
	/// the timer passes one second, and only if this code turned it off.
	/// </summary>
	void HandbrakeLogic () {
		if(timerStarted){
			timer += Time.deltaTime;
			if(timer >= 1.0f){
				timer = 0;
				timerStarted = false;
			}
		}
		if(carDynamics.carController.handbrakeInput != 0){
			timerStarted = true;
			if(drivetrain.automatic){
				drivetrain.automatic = false;
				automaticStateChanged = true;
			}
			if(drivetrain.autoClutch){
				drivetrain.clutch.SetClutchPosition(0f);
			}
		}
		else if(automaticStateChanged && !timerStarted){
			drivetrain.automatic = !drivetrain.automatic;

			automaticStateChanged = false;
		}
	}

	/// <summary>
	/// Averages lateral slip over all wheels; an empty array gives 0/0, which is NaN.
	/// </summary>
	float LateralSlip () {
		float slip = 0f;
		
		foreach(Wheel wheel in axles.allWheels){
			slip += wheel.lateralSlip;
		}
		
		slip = slip/axles.allWheels.Length;
		
		return slip;
	}
}
