/*
 * Each physics step first runs the handbrake handling, which turns automatic gearing off and opens
 * the auto clutch while the handbrake is held and restores the gearing after release. Then, when
 * newDriftHelper is false, DriftHelper adds a yaw torque built from damping, counter-steer and
 * alignment terms. NewDriftHelper instead drives two PID terms, one on drift angle and one on yaw
 * rate, and keeps their state in the P, I, D and prevError fields between steps. All components
 * are fetched in Start, so it must run before FixedUpdate. Most public fields are per-step outputs
 * that are overwritten each step.
 */
using UnityEngine;

public class Arcader : MonoBehaviour
{
	public float overallStrength = 1f;
	public float yawDamperStrength = 1f;
	public float counterSteerStrength = 1f;
	public float alignStrength = 1f;
	public float angleThreshold = 90f;

    public bool newDriftHelper = false;

	public float angularVeloY;
    public float deltaAngularVelo;
    private float oldAngularVeloY;
	public float absAngularVeloY;
	public float absAngularVeloY1;
	public float driftAngle;
    private float deltaDriftAngle;
    private float oldDriftAngle;
    public float driftAngleFactor;

	public float steerInput;
	public float steerInputRaw;
    private float oldSteerInputRaw;
    public float deltaSteerInputRaw;
    public float deltaTempRaw;

	public float yawTorque;
	public float counterSteerTorque;
	public float alignTorque;
	public float torqueOld;
    public float absLateralSlip;
    private float prevError1 = 0f;
    private float prevError2 = 0f;

    public float driftAngleError;
    public float Kp1 = 10000f;
    public float Ki1;
    public float Kd1;
    public float P1;
    public float I1;
    public float D1;

    public float angularVeloError;
    public float Kp2 = 7500f;
    public float Ki2;
    public float Kd2;
    public float P2;
    public float I2;
    public float D2;

    public float angleCorrectionTorque;
    public float angularVeloCorrectionTorque;

    public float torqueNew;

    private Vector3 bodyVelo;
    private CarDynamics carDynamics;
	private Drivetrain drivetrain;
	private Axles axles;
	private Rigidbody body;
	private bool timerStarted = false;
	private bool automaticStateChanged = false;
	public bool counterSteering;
	public bool counterSteering1;
	private float timer = 0;

	void Start ()
    {
		body = GetComponent<Rigidbody>();
		carDynamics = GetComponent<CarDynamics>();
		drivetrain = GetComponent<Drivetrain> ();
		axles = GetComponent<Axles> ();
		// Negative strengths are raised to zero only here, once at start.
		if (yawDamperStrength < 0f) {
			yawDamperStrength = 0f;
		}
		if (counterSteerStrength < 0f) {
			counterSteerStrength = 0f;
		}
	}
	void FixedUpdate () {
        
        HandbrakeLogic ();

        if (newDriftHelper == false)
        {
            DriftHelper();
        }
        else
        {
            NewDriftHelper();
        }
    }

    void NewDriftHelper()
    {
        oldDriftAngle = driftAngle;
        // Signed angle in degrees between the car's forward axis and carDynamics.bodyVelo around
        // world up: it is 0 when moving straight ahead, +90 when sliding purely to the right and
        // ±180 when moving straight backwards.
        driftAngle = Mathf.Atan2(Vector3.Dot(Vector3.up, Vector3.Cross(body.transform.forward, carDynamics.bodyVelo)), Vector3.Dot(carDynamics.bodyVelo, body.transform.forward)) * Mathf.Rad2Deg;
        deltaDriftAngle = driftAngle - oldDriftAngle;

        oldAngularVeloY = angularVeloY;
        angularVeloY = body.angularVelocity.y;
        deltaAngularVelo = angularVeloY - oldAngularVeloY;
        
        steerInput = Mathf.Abs(carDynamics.carController.steerInput);
        torqueNew = 0;
        // Acts only with a non-negative ratio, drift angle under 90 degrees either way, at least
        // one wheel grounded and yaw rate under 2.5 rad/s. Otherwise all PID state is cleared, so
        // the next engagement starts from zero.
        if (drivetrain.ratio >= 0 && Mathf.Abs(driftAngle) < 90 && carDynamics.carController.oneWheelOnGround && Mathf.Abs(angularVeloY) < 2.5f)
        {
            // This simplifies to (90 - |driftAngle|) / angleThreshold: with the default 90 it
            // falls from 1 at zero angle to 0 at 90. A smaller threshold gives values above 1,
            // which are squared; for example, threshold 45 at 0 degrees gives 2, then 4.
            driftAngleFactor = 1 + (90f - angleThreshold) / angleThreshold - Mathf.Abs(driftAngle) / angleThreshold;
            if (driftAngleFactor < 0)
            { driftAngleFactor = 0f; }
            else if (driftAngleFactor > 1)
            { driftAngleFactor = driftAngleFactor * driftAngleFactor; }

            // The errors are clamped (75 degrees, 2.5 rad/s). The yaw rate is negated so that its
            // term opposes rotation.
            driftAngleError = Mathf.Clamp(driftAngle, -75f, 75f);
            angleCorrectionTorque = GetOutputAngleError(driftAngleError, Time.deltaTime) * driftAngleFactor;
            angularVeloError = Mathf.Clamp(-body.angularVelocity.y, -2.5f, 2.5f);
            angularVeloCorrectionTorque = GetOutputAngularVeloError(angularVeloError, Time.deltaTime);

            // The torque fades as steering grows: it is full at zero steer input and zero at full
            // lock.
            torqueNew = (angleCorrectionTorque + angularVeloCorrectionTorque) * (1 - steerInput) * overallStrength;

            body.AddTorque(transform.up * torqueNew);


            Debug.DrawRay(body.position, torqueNew * transform.right * 0.001f, Color.black);
            Debug.DrawRay(body.position + transform.up, body.velocity, Color.green);
        }
        else
        { P1 = P2 = I1 = I2 = D1 = D2 = prevError1 = prevError2 = 0f; }
    }

    private float GetOutputAngleError(float currentError1, float deltaTime)
    {
        // The proportional part is the error itself and the integral adds error times step. The
        // derivative uses the previous error, so right after a reset it sees a jump from zero;
        // deltaTime must be nonzero.
        P1 = currentError1;
        I1 += P1 * deltaTime;
        D1 = (P1 - prevError1) / deltaTime;
        prevError1 = currentError1;

        return (P1 * Kp1) + (I1 * Ki1) + (D1 * Kd1);
    }

    private float GetOutputAngularVeloError(float currentError2, float deltaTime)
    {
        // Same PID scheme as the angle term, with its own gains and state so the two never mix.
        P2 = currentError2;
        I2 += P2 * deltaTime;
        D2 = (P2 - prevError2) / deltaTime;
        prevError2 = currentError2;

        return (P2 * Kp2) + (I2 * Ki2) + (D2 * Kd2);
    }

    void DriftHelper()
    {
        driftAngle = carDynamics.driftAngle;
        oldAngularVeloY = angularVeloY;
        angularVeloY = body.angularVelocity.y;
        float deltaAngularVelo = angularVeloY - oldAngularVeloY;
        // angularVeloY becomes a low-pass value that keeps 95 percent of the previously stored
        // value plus 5 percent of the new reading; for example, stored 0 and reading 1 give 0.05.
        // Only its sign is used below.
        float torqueGain = deltaAngularVelo * 0.95f;
        angularVeloY = angularVeloY - torqueGain;
        absAngularVeloY = Mathf.Abs(body.angularVelocity.y);
        // Yaw rate dead zone: up to 0.5 rad/s gives zero and the result is capped at 2, so 1.5
        // rad/s gives 1.
        absAngularVeloY1 = Mathf.Clamp(absAngularVeloY - 0.5f, 0, 2);

        oldSteerInputRaw = steerInputRaw;
        steerInputRaw = Mathf.Abs(carDynamics.carController.steerInputRaw);
        deltaSteerInputRaw = steerInputRaw - oldSteerInputRaw;
        // The stored raw steer is smoothed the same way, moving 15 percent toward each new
        // reading, with the correction clamped to ±4.
        steerInputRaw = steerInputRaw - Mathf.Clamp(deltaSteerInputRaw * 0.85f, -4f, 4f);
        // Changes under 0.02 count as none. deltaTempRaw keeps the last real change, so after
        // unwinding, counterSteering1 stays true until steer input grows again.
        if (Mathf.Abs(deltaSteerInputRaw) < 0.02f)
        { deltaSteerInputRaw = 0f; }
        if (deltaSteerInputRaw != 0)
        { deltaTempRaw = deltaSteerInputRaw; }

        steerInput = Mathf.Abs(carDynamics.carController.steerInput);
        torqueOld = 0f;
        if (drivetrain.ratio >= 0 && driftAngle < 90 && carDynamics.carController.oneWheelOnGround)
        {
            // Ramps linearly to 1 at 20 degrees of drift and stays there.
            float driftAngleFactor = driftAngle / 20f;
            if (driftAngleFactor > 1)
            { driftAngleFactor = 1; }

            // Cubing makes the damping rise steeply: a dead-zoned rate of 2 gives 8 times
            // yawDamperStrength, and a rate of 1 gives just the strength.
            yawTorque = absAngularVeloY1 * absAngularVeloY1 * absAngularVeloY1 * yawDamperStrength;
            counterSteerTorque = 0;
            alignTorque = 0;
            counterSteering = carDynamics.carController.counterSteering;
            counterSteering1 = (deltaSteerInputRaw < 0f || deltaTempRaw < 0f);
            // The controller's counter-steer flag takes priority. The unwinding case uses
            // steerInput - 1, which is never positive, so it pushes the other way.
            if (counterSteering)
            { counterSteerTorque = (steerInput + 1) * driftAngleFactor * 0.5f * counterSteerStrength; }
            else if (counterSteering1)
            { counterSteerTorque = (steerInput - 1) * driftAngleFactor * 0.5f * counterSteerStrength; }
            // Strongest with centred steering. Clamping 1/driftAngleFactor to 1..2 doubles it at
            // small angles; for example, 5 degrees gives 0.25, 1/0.25 = 4, clamped to 2.
            alignTorque = (1f - steerInput * steerInput) * alignStrength * absAngularVeloY * Mathf.Clamp(1 / driftAngleFactor, 1f, 2f);

            float angularVeloYDir = Mathf.Sign(angularVeloY);
            float steerInputDir = Mathf.Sign(-carDynamics.carController.steerInput);

            // Speed scaling: below velo 7.5 the value is velo/15*4 - 1.5, which is zero up to
            // 5.625 and 0.5 at 7.5. Above that it rises to 1 at velo 15 and is capped.
            float driftVelocityFactor = drivetrain.velo / 15f;
            if (driftVelocityFactor < 0.5f)
            { driftVelocityFactor = driftVelocityFactor * 4f - 1.5f; }
            driftVelocityFactor = Mathf.Clamp01(driftVelocityFactor);

            // The yaw and align terms follow the smoothed rotation sign, and counter-steer follows
            // the opposite sign of steer input. The sum is applied about the local down axis, so a
            // positive result opposes positive yaw.
            torqueOld = 5000f * (yawTorque * angularVeloYDir + alignTorque * angularVeloYDir + counterSteerTorque * steerInputDir) * driftVelocityFactor * overallStrength;

            body.AddRelativeTorque(-Vector3.up * torqueOld);
            Debug.DrawRay(body.position, torqueOld * transform.right * 0.01f, Color.black);
        }
    }

	void HandbrakeLogic(){
		if (timerStarted) {
			timer += Time.deltaTime;
			// The timer runs only while timerStarted is set and wraps after one second, and a new
			// pull does not restart it. The restore below therefore comes between zero and one
			// second after release.
			if (timer >= 1.0f) {
				timer = 0.0f;
				timerStarted = false;
			}
		}
		if (carDynamics.carController.handbrakeInput != 0) {
			timerStarted = true;
			if (drivetrain.automatic) {
				drivetrain.automatic = false;
				automaticStateChanged = true;
			}
			if (drivetrain.autoClutch) {
				// With auto clutch, the clutch is set to position 0 on every step the handbrake is
				// held.
				drivetrain.clutch.SetClutchPosition(0);
			}
		} else if (automaticStateChanged && !timerStarted) {
			// Toggling returns automatic to true, because it was switched off above when the flag
			// was set.
			drivetrain.automatic = !drivetrain.automatic;
			automaticStateChanged = false;
		}	
	}

    float LateralSlip()
    {
        // Mean lateralSlip over axles.allWheels.
        float avgLatSlip = 0;
        foreach (var wheel in axles.allWheels)
        {
            avgLatSlip += wheel.lateralSlip;
        }
        avgLatSlip = avgLatSlip / axles.allWheels.Length;
        return avgLatSlip;
    }
}
