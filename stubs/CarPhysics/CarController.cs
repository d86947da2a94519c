// Stand-in for the car-physics asset's CarController (plain, not the asset's code): it holds the driver's inputs
// (throttleInput, brakeInput, handbrakeInput, steerInputRaw, shift requests), which a subclass fills in GetInput, and
// turns them each physics step (called by CarDynamics) into the throttle, brake, handbrake and steerInput the car
// uses: steering follows the raw input over steerTime / steerReleaseTime, with optional counter-steer assistance, and
// autoReverse selects reverse when braking at a standstill.
using UnityEngine;

public class CarController : MonoBehaviour
{
	// inputs
	public float throttleInput;
	public float brakeInput;
	public float handbrakeInput;
	public float steerInputRaw;
	protected int shiftRequest; // +1 up, -1 down, consumed by the next step

	// outputs
	public float throttle;
	public float brake;
	public float handbrake;
	public float steerInput;

	// settings
	public float steerTime = 0.2f;
	public float steerReleaseTime = 0.1f;
	public bool steerAssistance = true;
	public float steerAssistanceStrength = 1f;
	public bool autoReverse = true;

	// readouts set by CarDynamics
	public float driftAngle; // signed, degrees: positive when the car moves to the right of its heading
	public float sign = 1f;
	public bool oneWheelOnGround = true;
	public bool counterSteering;

	protected virtual void GetInput(float dt) { }

	protected virtual float AssistanceStrength() { return steerAssistanceStrength; }

	public void Step(float dt, Drivetrain drivetrain, float forwardVelo)
	{
		GetInput(dt);

		float raw = Mathf.Clamp(steerInputRaw, -1f, 1f);
		if (steerAssistance && Mathf.Abs(forwardVelo) > 2f)
			raw = Mathf.Clamp(raw + driftAngle / 90f * AssistanceStrength(), -1f, 1f);
		float time = Mathf.Abs(raw) > Mathf.Abs(steerInput) && raw * steerInput >= 0f ? steerTime : steerReleaseTime;
		float maxDelta = dt / Mathf.Max(time, 0.001f);
		steerInput += Mathf.Clamp(raw - steerInput, -maxDelta, maxDelta);

		float t = Mathf.Clamp01(throttleInput), b = Mathf.Clamp01(brakeInput);
		if (drivetrain != null)
		{
			if (shiftRequest != 0)
				drivetrain.SetGear(Mathf.Max(0, drivetrain.gear + shiftRequest));
			shiftRequest = 0;
			if (autoReverse)
			{
				if (drivetrain.gear < drivetrain.neutral)
				{
					if (b > 0f) { t = b; b = 0f; }
					else if (t > 0f && forwardVelo > -0.5f) drivetrain.SetGear(drivetrain.firstGear);
					else { b = t; t = 0f; }
				}
				else if (b > 0f && forwardVelo < 0.5f)
				{
					drivetrain.SetGear(0);
					t = b;
					b = 0f;
				}
			}
		}
		throttle = t;
		brake = b;
		handbrake = Mathf.Clamp01(handbrakeInput);
		counterSteering = Mathf.Abs(driftAngle) > 5f && Mathf.Abs(steerInput) > 0.1f && steerInput * driftAngle > 0f;
		sign = Mathf.Sign(driftAngle);
	}
}
