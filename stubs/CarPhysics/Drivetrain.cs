// Stand-in for the car-physics asset's Drivetrain and Clutch (plain, not the asset's code): the prefab values the garage
// reads and tuning writes, readouts that follow the Rigidbody (velo, forwardVelo, rpm from speed and gear ratio), a
// plain drive force along the heading, automatic shifting by rpm and manual shifts.
using System;
using UnityEngine;

[Serializable]
public class Clutch
{
	public float position = 1f; // 1 engaged, 0 disengaged

	public void SetClutchPosition(float value) { position = Mathf.Clamp01(value); }
}

public class Drivetrain : MonoBehaviour
{
	public enum Transmissions { RWD, FWD, AWD }

	public Transmissions transmission = Transmissions.RWD;
	// index 0 reverse, 1 neutral, 2.. forward gears
	public float[] gearRatios = new float[] { -3.2f, 0f, 3.6f, 2.2f, 1.5f, 1.15f, 0.92f, 0.75f };
	public float finalDriveRatio = 3.9f;
	public int neutral = 1;
	public int gear = 2;
	public bool automatic = true;
	public bool autoClutch = true;
	public Clutch clutch = new Clutch();
	public float shiftTime = 0.3f;

	public float maxPower = 200f; // kW
	public float maxPowerRPM = 6500f;
	public float maxTorque = 350f; // Nm
	public float maxTorqueRPM = 4500f;
	public float minRPM = 900f;
	public float limiterRPM = 7000f;

	public bool turboCharged;
	public float maxTurboPressure;
	public float actualMaxTurboPressure;
	public float externalTurboPressure;
	public float currentTurboPressure;
	public float blowOff;

	public float powerMultiplier = 1f;
	public float externalMultiplier = 1f;
	public float actualMultiplier = 1f;

	public bool replayMode;

	// readouts
	public float rpm;
	public float throttle;
	public float velo;
	public float forwardVelo;
	public float ratio;

	float shiftTimer;

	public int firstGear { get { return neutral + 1; } }

	public void SetGear(int newGear)
	{
		newGear = Mathf.Clamp(newGear, 0, gearRatios.Length - 1);
		if (newGear == gear)
			return;
		gear = newGear;
		shiftTimer = shiftTime;
	}

	float RpmAt(int g, float speed, float radius)
	{
		return Mathf.Abs(speed) / radius * Mathf.Abs(gearRatios[g] * finalDriveRatio) * 9.5493f;
	}

	/// <summary>
	/// One physics step: readouts from the car's speed, gear changes, and the drive acceleration
	/// (m/s², signed along the heading) for the given throttle.
	/// </summary>
	public float Step(float dt, Vector3 velocity, Vector3 heading, float throttleInput, float mass, float wheelRadius)
	{
		velo = velocity.magnitude;
		forwardVelo = Vector3.Dot(velocity, heading);
		if (replayMode)
			return 0f;

		throttle = throttleInput;
		if (gear >= gearRatios.Length) gear = gearRatios.Length - 1;
		float r = Mathf.Max(wheelRadius, 0.05f);
		if (shiftTimer > 0f) shiftTimer -= dt;

		if (automatic && shiftTimer <= 0f)
		{
			if (gear == neutral && throttle > 0f)
				SetGear(firstGear);
			else if (gear >= firstGear)
			{
				float wheelRpm = RpmAt(gear, forwardVelo, r);
				if (wheelRpm > 0.95f * limiterRPM && gear < gearRatios.Length - 1)
					SetGear(gear + 1);
				else if (gear > firstGear && RpmAt(gear - 1, forwardVelo, r) < 0.75f * limiterRPM && wheelRpm < 0.5f * limiterRPM)
					SetGear(gear - 1);
			}
		}

		ratio = gearRatios[gear] * finalDriveRatio;
		if (autoClutch)
			clutch.SetClutchPosition(clutch.position + dt * 2f);

		float targetTurbo = turboCharged ? throttle * actualMaxTurboPressure : 0f;
		if (currentTurboPressure > 0.1f && throttle < 0.1f) blowOff = currentTurboPressure;
		blowOff = Mathf.Max(0f, blowOff - dt * 2f);
		currentTurboPressure += (targetTurbo - currentTurboPressure) * Mathf.Clamp01(dt * 2f);

		float engineRpm = RpmAt(gear, forwardVelo, r);
		if (ratio == 0f)
			rpm = minRPM + throttle * (limiterRPM - minRPM);
		else
			rpm = Mathf.Clamp(engineRpm, minRPM, limiterRPM);

		if (ratio == 0f || shiftTimer > 0f || engineRpm >= limiterRPM)
			return 0f;
		float torque = maxTorque * actualMultiplier * (1f + currentTurboPressure * 0.5f);
		float force = throttle * clutch.position * torque * Mathf.Abs(ratio) / r;
		float power = maxPower * 1000f * actualMultiplier * (1f + currentTurboPressure * 0.5f);
		if (Mathf.Abs(forwardVelo) > 1f)
			force = Mathf.Min(force, throttle * power / Mathf.Abs(forwardVelo));
		return Mathf.Sign(ratio) * force / Mathf.Max(mass, 1f);
	}
}
