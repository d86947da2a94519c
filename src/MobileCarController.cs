/*
 * Turns touch input into CarController inputs: each press or release handler only flips a private
 * flag or stores the slider value. GetInput, the base-class override, combines them with the step
 * time dt into throttle, brake, handbrake and a shaped steering value. The gear buttons are the
 * exception and set shiftRequest directly to +1 or -1.
 */
using UnityEngine;

/// <summary>
/// The car's touch controller: the race screen's buttons, throttle slider and tilt steering
/// (UIManager wires them) set the inputs of the CarController, which the car reads each physics
/// step.
/// </summary>
public class MobileCarController : CarController
{
	public float steerInputLinearity = 0.25f;
	public float buttonSensitivity = 250f;
	public float steerInputMultiplier = 4f;
	public float newAssistanceStrenght = 1f;
	public float externalThrottleInput;
	public bool newDriftHelper;
	public bool steerTilt;
	public bool autoThrottle;
	public bool isAccelerometerEnabled;

	private bool throttlePressed;
	private bool brakePressed;
	private bool handbrakePressed;
	private bool leftPressed;
	private bool rightPressed;
	private float sliderThrottle;
	private float buttonSteer;

	public void OnThrottleSlider(float value)
	{
		sliderThrottle = Mathf.Clamp01(value);
	}

	public void OnThrottleSliderPress()
	{
	}

	public void OnThrottleSliderRelease()
	{
		sliderThrottle = 0f;
	}

	public void OnThrottlePress()
	{
		throttlePressed = true;
	}

	public void OnThrottleRelease()
	{
		throttlePressed = false;
	}

	public void OnBrakePress()
	{
		brakePressed = true;
	}

	public void OnBrakeRelease()
	{
		brakePressed = false;
	}

	public void OnHandbrakePress()
	{
		handbrakePressed = true;
	}

	public void OnHandbrakeRelease()
	{
		handbrakePressed = false;
	}

	public void OnTurnLeftPress()
	{
		leftPressed = true;
	}

	public void OnTurnLeftRelease()
	{
		leftPressed = false;
	}

	public void OnTurnRightPress()
	{
		rightPressed = true;
	}

	public void OnTurnRightRelease()
	{
		rightPressed = false;
	}

	public void OnGearUpPress()
	{
		shiftRequest = 1;
	}

	public void OnGearUpRelease()
	{
	}

	public void OnGearDownPress()
	{
		shiftRequest = -1;
	}

	public void OnGearDownRelease()
	{
	}

	protected override void GetInput(float dt)
	{
		// The strongest source wins: a held button gives 1, otherwise the slider or
		// externalThrottleInput, e.g. slider 0.4 and external 0.7 give 0.7.
		throttleInput = Mathf.Max(throttlePressed ? 1f : 0f, Mathf.Max(sliderThrottle, externalThrottleInput));
		brakeInput = brakePressed ? 1f : 0f;
		handbrakeInput = handbrakePressed ? 1f : 0f;

		// buttons move the steering toward full lock at a rate set by buttonSensitivity
		float target = (rightPressed ? 1f : 0f) - (leftPressed ? 1f : 0f);
		// The rate is buttonSensitivity/100 per second: 250 gives 2.5, so at dt 0.02 the steer
		// moves 0.05 per step and goes from centre to full lock in 0.4 s.
		float maxDelta = buttonSensitivity / 100f * dt;
		buttonSteer += Mathf.Clamp(target - buttonSteer, -maxDelta, maxDelta);

		float raw = buttonSteer;
		if (isAccelerometerEnabled)
			raw += Input.acceleration.x * steerInputMultiplier;
		// Clamped before shaping, so tilt added to a held button cannot push past full lock.
		raw = Mathf.Clamp(raw, -1f, 1f);
		// The exponent 1 + steerInputLinearity softens small inputs and keeps the sign: with 0.25,
		// an input of 0.5 becomes about 0.42, while ±1 stays ±1.
		steerInputRaw = Mathf.Sign(raw) * Mathf.Pow(Mathf.Abs(raw), 1f + steerInputLinearity);
	}

	protected override float AssistanceStrength()
	{
		return newDriftHelper ? steerAssistanceStrength * newAssistanceStrenght : steerAssistanceStrength;
	}
}
