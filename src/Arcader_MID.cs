/*
 * Each physics step handles the handbrake first, turning automatic gearing off and opening the
 * auto clutch while it is held. It then applies one of two yaw assists, chosen by newDriftHelper.
 * DriftHelper sums a cubic yaw damper, a counter-steer term and an alignment term, scaled by
 * speed. NewDriftHelper feeds a triangular drift-angle factor and the yaw rate into two PID
 * calculators, whose state lives in the P, I, D and prevError fields across steps. Components are
 * fetched in Start, which must run before FixedUpdate.
 */
using UnityEngine;

public class Arcader_MID : MonoBehaviour
{
	public float overallStrength = 1f;
	public float yawDamperStrength = 1f;
	public float counterSteerStrength = 1f;
	public float alignStrength = 1f;
    public bool newDriftHelper = false;

    public float angularVeloY;
    public float deltaAngularVelo;
    private float oldAngularVeloY;
	public float absAngularVeloY;
	public float absAngularVeloY1;
	public float driftAngle;
    public float deltaDriftAngle;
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
		// Negative strengths are raised to zero once at start and not checked again.
		if (yawDamperStrength < 0f) {
			yawDamperStrength = 0f;
		}
		if (counterSteerStrength < 0f) {
			counterSteerStrength = 0f;
		}
	}
	void FixedUpdate () {
        
        HandbrakeLogic ();

        if (newDriftHelper == true)
        { NewDriftHelper(); }
        else
        { DriftHelper(); }
    }

    void NewDriftHelper()
    {
        oldDriftAngle = driftAngle;
        driftAngle = carDynamics.driftAngle;
        // The delta values are only stored here; nothing in this method reads them.
        deltaDriftAngle = driftAngle - oldDriftAngle;

        oldAngularVeloY = angularVeloY;
        angularVeloY = body.angularVelocity.y;
        deltaAngularVelo = angularVeloY - oldAngularVeloY;
        
        steerInput = Mathf.Abs(carDynamics.carController.steerInput);
        torqueNew = 0;
        // No torque unless the ratio is non-negative, the drift angle is under 90 and a wheel is
        // grounded. When this fails, the PID state is left as it is.
        if (drivetrain.ratio >= 0 && driftAngle < 90 && carDynamics.carController.oneWheelOnGround)
        {
            float driftAngleRange = 30f;
            // Triangle shape peaking at 30 degrees: 15 gives 0.5, 30 gives 1 and 45 gives 0.5. An
            // angle of 60 or more, or any negative angle, gives 0 after the clamp.
            if (driftAngle < driftAngleRange)
            {
                driftAngleFactor = driftAngle / driftAngleRange;
            }
            else
            {
                driftAngleFactor = 2 - driftAngle / driftAngleRange;
            }
            driftAngleFactor = Mathf.Clamp01(driftAngleFactor);
            // The error's size is the factor and its direction comes from the sign of
            // carController.sign, so the angle term pushes hardest at 30 degrees.
            driftAngleError = driftAngleFactor * Mathf.Sign(carDynamics.carController.sign);
            angleCorrectionTorque = GetOutput1(driftAngleError, Time.deltaTime);
            // The yaw rate enters unnegated and clamped to ±2.5 rad/s. Beyond 30 degrees its term
            // is scaled by the same triangle factor, so both terms fade toward 60 degrees.
            angularVeloError = Mathf.Clamp(body.angularVelocity.y, -2.5f, 2.5f);
            float angularVeloCorrectionTorqueFactor = 1;
            if (driftAngle > driftAngleRange)
            { angularVeloCorrectionTorqueFactor = driftAngleFactor; }
            angularVeloCorrectionTorque = GetOutput2(angularVeloError, Time.deltaTime) * angularVeloCorrectionTorqueFactor;
            // (1 - steerInput) removes the assist near full lock. overallStrength is applied only
            // when the torque is added, so torqueNew holds the unscaled value.
            torqueNew = (angleCorrectionTorque + angularVeloCorrectionTorque) * (1 - steerInput);

            body.AddRelativeTorque(-Vector3.up * torqueNew * overallStrength);


            Debug.DrawRay(body.position, torqueNew * transform.right * 0.001f, Color.black);
            Debug.DrawRay(body.position + transform.up, body.velocity, Color.green);
        }
    }

    private float GetOutput1(float currentError1, float deltaTime)
    {
        // The integral accumulates error times step and is never cleared in this class. The
        // derivative uses the previous error and needs a nonzero deltaTime.
        P1 = currentError1;
        I1 += P1 * deltaTime;
        D1 = (P1 - prevError1) / deltaTime;
        prevError1 = currentError1;

        return (P1 * Kp1) + (I1 * Ki1) + (D1 * Kd1);
    }

    private float GetOutput2(float currentError2, float deltaTime)
    {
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
        // A low-pass yaw value: 95 percent of the previously stored value plus 5 percent of the
        // reading, used only for its sign.
        float torqueGain = deltaAngularVelo * 0.95f;
        angularVeloY = angularVeloY - torqueGain;
        absAngularVeloY = Mathf.Abs(body.angularVelocity.y);
        // Dead zone of 0.5 rad/s with the result capped at 2; for example, 1.5 rad/s gives 1.
        absAngularVeloY1 = Mathf.Clamp(absAngularVeloY - 0.5f, 0, 2);

        oldSteerInputRaw = steerInputRaw;
        steerInputRaw = Mathf.Abs(carDynamics.carController.steerInputRaw);
        deltaSteerInputRaw = steerInputRaw - oldSteerInputRaw;
        // Raw steer is smoothed toward each new reading by 15 percent, with the correction clamped
        // to ±4.
        steerInputRaw = steerInputRaw - Mathf.Clamp(deltaSteerInputRaw * 0.85f, -4f, 4f);
        // Tiny changes under 0.02 are dropped. deltaTempRaw keeps the last real change, so
        // unwinding stays flagged until steer grows again.
        if (Mathf.Abs(deltaSteerInputRaw) < 0.02f)
        { deltaSteerInputRaw = 0f; }
        if (deltaSteerInputRaw != 0)
        { deltaTempRaw = deltaSteerInputRaw; }

        steerInput = Mathf.Abs(carDynamics.carController.steerInput);
        torqueOld = 0f;
        if (drivetrain.ratio >= 0 && driftAngle < 90 && carDynamics.carController.oneWheelOnGround)
        {
            // Reaches 1 at 20 degrees of drift and is capped there.
            float driftAngleFactor = driftAngle / 20f;
            if (driftAngleFactor > 1)
            { driftAngleFactor = 1; }

            // A cube of the dead-zoned yaw rate, so 2 gives 8 times yawDamperStrength.
            yawTorque = absAngularVeloY1 * absAngularVeloY1 * absAngularVeloY1 * yawDamperStrength;
            counterSteerTorque = 0;
            alignTorque = 0;
            counterSteering = carDynamics.carController.counterSteering;
            counterSteering1 = (deltaSteerInputRaw < 0f || deltaTempRaw < 0f);
            // The controller's counter-steer flag wins. The unwinding branch is never positive, so
            // it reverses direction.
            if (counterSteering)
            { counterSteerTorque = (steerInput + 1) * driftAngleFactor * 0.5f * counterSteerStrength; }
            else if (counterSteering1)
            { counterSteerTorque = (steerInput - 1) * driftAngleFactor * 0.5f * counterSteerStrength; }
            // Alignment is largest with centred steering and is doubled at small drift angles,
            // because 1/driftAngleFactor is clamped to 1..2.
            alignTorque = (1f - steerInput * steerInput) * alignStrength * absAngularVeloY * Mathf.Clamp(1 / driftAngleFactor, 1f, 2f);

            float angularVeloYDir = Mathf.Sign(angularVeloY);
            float steerInputDir = Mathf.Sign(-carDynamics.carController.steerInput);

            // Zero up to velo 5.625, 0.5 at 7.5, then rising linearly to 1 at 15 and capped.
            float driftVelocityFactor = drivetrain.velo / 15f;
            if (driftVelocityFactor < 0.5f)
            { driftVelocityFactor = driftVelocityFactor * 4f - 1.5f; }
            driftVelocityFactor = Mathf.Clamp01(driftVelocityFactor);

            // The damper and align terms take the smoothed yaw sign, and counter-steer takes the
            // opposite sign of steer. The total is applied about the local down axis.
            torqueOld = 5000f * (yawTorque * angularVeloYDir + alignTorque * angularVeloYDir + counterSteerTorque * steerInputDir) * driftVelocityFactor * overallStrength;

            body.AddRelativeTorque(-Vector3.up * torqueOld);
            Debug.DrawRay(body.position, torqueOld * transform.right * 0.01f, Color.black);
        }
    }

	void HandbrakeLogic(){
		if (timerStarted) {
			timer += Time.deltaTime;
			// The timer wraps every second and is not restarted by a new pull, so the restore
			// comes within one second of release.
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
			// The auto clutch is set to position 0 on each step the handbrake is held.
			if (drivetrain.autoClutch) {
				drivetrain.clutch.SetClutchPosition(0);
			}
		} else if (automaticStateChanged && !timerStarted) {
			// Toggling sets automatic back to true, since it was switched off when the flag was
			// raised.
			drivetrain.automatic = !drivetrain.automatic;
			automaticStateChanged = false;
		}	
	}

    float LateralSlip()
    {
        // Average of lateralSlip over all wheels in axles.allWheels.
        float avgLatSlip = 0;
        foreach (var wheel in axles.allWheels)
        {
            avgLatSlip += wheel.lateralSlip;
        }
        avgLatSlip = avgLatSlip / axles.allWheels.Length;
        return avgLatSlip;
    }
}
