// Stand-in for the car-physics asset's CarDynamics, with the members the game added (plain, not the asset's code).
// No tyre model: each physics step the controller's throttle and brake change the speed along the heading, steering
// turns the heading (rate from speed, steering angle and wheelbase), and the velocity turns toward the heading at a
// grip rate that the handbrake lowers, so a drift angle arises. The car moves in the horizontal plane (gravity off).
// Readouts (bodyVelo, driftAngle) follow the Rigidbody, also in replayMode, where the replay moves the car and wheels.
using System.Reflection;
using UnityEngine;

public class CarDynamics : MonoBehaviour
{
	public enum SurfaceType { track, grass, sand, offroad }
	public enum TireTypes { Competition, SuperSport, Sport, Touring, Truck, OffRoad, F1 }

	public CarController carController;
	public Axles axles;
	public MyPhysicMaterial[] physicMaterials = new MyPhysicMaterial[0];
	public TireTypes tiresType = TireTypes.Competition;
	public string tireSuffix = string.Empty;
	public bool replayMode;
	public bool stopWheelRotation;

	public float airDensity = 1.2f;
	public float fixedTimeStepScalar = 1f;
	public float xlocalPosition, ylocalPosition, zlocalPosition;
	public float frontRearWeightRepartition = 0.5f;
	public float averageWheelsRadius = 0.34f;

	public float gripRate = 8f;             // 1/s: how fast the velocity turns toward the heading
	public float handbrakeGripFactor = 0.2f;
	public float brakeDeceleration = 10f;   // m/s² at full brake
	public float rollingDeceleration = 0.3f;
	public float lateralGrip = 12f;         // m/s²: caps the yaw rate at speed

	// readouts
	public float driftAngle; // degrees, 0..180
	public Vector3 bodyVelo;
	public bool allWheelsOutOfTrack;

	Rigidbody body;
	Drivetrain drivetrain;
	float wheelbase = 2.6f;
	float lastSteer;

	void Awake()
	{
		body = GetComponent<Rigidbody>();
		drivetrain = GetComponent<Drivetrain>();
		if (carController == null) carController = GetComponent<CarController>();
		if (axles == null) axles = GetComponent<Axles>();
		if (body != null) body.useGravity = false;
		SetWheelsParams();
		SetCenterOfMass(new Vector3(xlocalPosition, ylocalPosition, zlocalPosition));
	}

	public bool OneWheelOnAir()
	{
		foreach (Wheel w in Wheels())
			if (!w.onGroundDown) return true;
		return false;
	}

	public void SetCenterOfMass(Vector3 position)
	{
		xlocalPosition = position.x;
		ylocalPosition = position.y;
		zlocalPosition = position.z;
		if (body != null) body.centerOfMass = position;
		if (axles == null || axles.frontAxle.leftWheel == null || axles.rearAxle.leftWheel == null)
			return;
		float zFront = transform.InverseTransformPoint(axles.frontAxle.leftWheel.transform.position).z;
		float zRear = transform.InverseTransformPoint(axles.rearAxle.leftWheel.transform.position).z;
		if (zFront - zRear > 0.1f)
		{
			wheelbase = zFront - zRear;
			frontRearWeightRepartition = Mathf.Round(Mathf.Clamp01((zlocalPosition - zRear) / wheelbase) * 100f) / 100f;
		}
	}

	/// <summary>Copies the axle settings (steering angle, camber, suspension) to the wheels.</summary>
	public void SetWheelsParams()
	{
		if (axles == null)
			return;
		float sum = 0f;
		int n = 0;
		foreach (Axle axle in new Axle[] { axles.frontAxle, axles.rearAxle })
			foreach (Wheel w in axle.wheels)
			{
				if (w == null) continue;
				w.maxSteeringAngle = axle.maxSteeringAngle;
				w.camber = w.dynamicCamber = axle.camber;
				w.suspensionTravel = axle.suspensionTravel;
				sum += w.radius;
				n++;
			}
		if (n > 0) averageWheelsRadius = sum / n;
	}

	/// <summary>Gives the wheels the TireParameters tables of tiresType (with tireSuffix when such a set exists).</summary>
	public void SetTiresType()
	{
		if (axles == null)
			return;
		foreach (Wheel w in Wheels())
		{
			bool front = w.wheelPos == WheelPos.FRONT_LEFT || w.wheelPos == WheelPos.FRONT_RIGHT;
			string name = tiresType + (front ? "Front" : "Rear");
			w.a = Table("a" + name);
			w.b = Table("b" + name);
			w.c = Table("c" + name);
		}
	}

	float[] Table(string name)
	{
		BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
		FieldInfo f = typeof(TireParameters).GetField(name + tireSuffix, flags) ?? typeof(TireParameters).GetField(name, flags);
		return f != null ? (float[])f.GetValue(null) : new float[0];
	}

	Wheel[] Wheels() { return axles != null ? axles.allWheels : new Wheel[0]; }

	void FixedUpdate()
	{
		if (body == null)
			return;
		float dt = Time.deltaTime;
		Vector3 heading = transform.forward;
		heading.y = 0f;
		heading = heading.sqrMagnitude > 1e-6f ? heading.normalized : Vector3.forward;
		Vector3 v = body.velocity;
		v.y = 0f;

		bool moving = !replayMode && !body.isKinematic;
		float forwardVelo = Vector3.Dot(v, heading);
		if (moving && carController != null)
			carController.Step(dt, drivetrain, forwardVelo);
		float throttle = moving && carController != null ? carController.throttle : 0f;
		float brake = moving && carController != null ? carController.brake : 0f;
		float handbrake = moving && carController != null ? carController.handbrake : 0f;
		float steer = moving && carController != null ? carController.steerInput : 0f;
		float drive = drivetrain != null ? drivetrain.Step(dt, v, heading, throttle, body.mass, averageWheelsRadius) : 0f;

		if (moving)
		{
			v += heading * (drive * dt);
			float speed = v.magnitude;
			float decel = brake * brakeDeceleration + handbrake * brakeDeceleration * 0.5f + rollingDeceleration;
			if (speed > 0f)
				v *= Mathf.Max(0f, speed - decel * dt) / speed;

			float grip = gripRate * (axles != null ? axles.rearAxle.sidewaysGripFactor : 1f) * SurfaceGrip();
			if (handbrake > 0f) grip *= Mathf.Lerp(1f, handbrakeGripFactor, handbrake);
			Vector3 target = (Vector3.Dot(v, heading) >= 0f ? heading : -heading) * v.magnitude;
			v = Vector3.Lerp(v, target, Mathf.Clamp01(grip * dt));

			// kinematic yaw rate, capped by what the grip allows (more with the handbrake: the rear lets go)
			float along = Vector3.Dot(v, heading);
			float steerAngle = steer * (axles != null ? axles.frontAxle.maxSteeringAngle : 30f) * Mathf.Deg2Rad;
			float yawRate = along * Mathf.Tan(steerAngle) / wheelbase;
			float maxYaw = lateralGrip / Mathf.Max(Mathf.Abs(along), 1f) * (1f + 2f * handbrake);
			yawRate = Mathf.Clamp(yawRate, -maxYaw, maxYaw);
			body.velocity = v;
			body.angularVelocity = new Vector3(0f, yawRate, 0f);
		}

		// readouts
		bodyVelo = body.velocity;
		Vector3 flat = new Vector3(bodyVelo.x, 0f, bodyVelo.z);
		float signed = 0f;
		if (flat.magnitude > 0.5f)
			signed = Mathf.Atan2(Vector3.Dot(Vector3.up, Vector3.Cross(heading, flat)), Vector3.Dot(flat, heading)) * Mathf.Rad2Deg;
		driftAngle = Mathf.Abs(signed);
		if (carController != null)
		{
			carController.driftAngle = signed;
			carController.sign = Mathf.Sign(signed);
		}
		if (!replayMode)
			UpdateWheels(flat, heading, signed, handbrake, steer, moving);
	}

	float SurfaceGrip()
	{
		float sum = 0f;
		Wheel[] wheels = Wheels();
		foreach (Wheel w in wheels) sum += w.grip;
		return wheels.Length > 0 ? sum / wheels.Length : 1f;
	}

	void UpdateWheels(Vector3 flat, Vector3 heading, float signedDrift, float handbrake, float steer, bool moving)
	{
		float forwardVelo = Vector3.Dot(flat, heading);
		float lateral = Mathf.Abs(Vector3.Dot(flat, Vector3.Cross(Vector3.up, heading)));
		bool steerChanged = steer != lastSteer;
		lastSteer = steer;
		int offTrack = 0;
		Wheel[] wheels = Wheels();
		foreach (Wheel w in wheels)
		{
			bool rear = w.wheelPos == WheelPos.REAR_LEFT || w.wheelPos == WheelPos.REAR_RIGHT;
			w.angularVelocity = rear && handbrake > 0.5f ? 0f : forwardVelo / Mathf.Max(w.radius, 0.05f);
			if (moving && !rear && steerChanged) w.steering = steer;
			w.wheelVelo = bodyVelo;
			w.lateralSlip = Mathf.Sin(signedDrift * Mathf.Deg2Rad);
			w.slipVelo = w.slipVeloSmoke = lateral + (rear && handbrake > 0.5f ? Mathf.Abs(forwardVelo) : 0f);
			w.squeal = Mathf.Clamp01(w.slipVelo / 10f);
			w.groundNormal = Vector3.up;
			w.hitDownPoint = w.transform.position - Vector3.up * w.radius;
			w.onGroundDown = true;

			// surface under the wheel: the physicMaterials entry whose PhysicMaterial the ground collider has
			RaycastHit hit;
			if (physicMaterials.Length > 0 && Physics.Raycast(w.transform.position, -Vector3.up, out hit, w.radius + w.suspensionTravel + 0.5f))
			{
				int index = 0;
				for (int i = 0; i < physicMaterials.Length; i++)
					if (physicMaterials[i].physicMaterial != null && physicMaterials[i].physicMaterial == hit.collider.sharedMaterial)
						index = i;
				w.materialIndex = index;
				w.hitDownPoint = hit.point;
			}
			if (physicMaterials.Length > 0 && w.materialIndex < physicMaterials.Length)
			{
				w.SetMyPhysicMaterial(physicMaterials[w.materialIndex]);
				if (physicMaterials[w.materialIndex].isOffroad) offTrack++;
			}
		}
		allWheelsOutOfTrack = wheels.Length > 0 && offTrack == wheels.Length;
	}
}
