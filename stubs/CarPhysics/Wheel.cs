// Stand-in for the car-physics asset's Wheel (plain, not the asset's code): the values a wheel shows and a replay
// records (spin, steering, slip, surface). It applies no forces: the model turns with steering and spins with
// angularVelocity, also on a replay copy without a car above it.
using UnityEngine;

public enum WheelPos { FRONT_LEFT, FRONT_RIGHT, REAR_LEFT, REAR_RIGHT }

public class Wheel : MonoBehaviour
{
	public WheelPos wheelPos;
	public float radius = 0.34f;
	public GameObject model;
	public GameObject caliperModel;

	public float maxSteeringAngle;
	public float steering; // -1..1 share of maxSteeringAngle
	public float camber;
	public float dynamicCamber;
	public float suspensionTravel = 0.2f;
	public float compression;
	public float angularVelocity; // rad/s
	public float lateralSlip;
	public float slipVelo;
	public float slipVeloSmoke;
	public float squeal;
	public Vector3 wheelVelo;
	public Vector3 groundNormal = Vector3.up;
	public Vector3 hitDownPoint;
	public bool onGroundDown = true;
	public int materialIndex;
	public Skidmarks skidmarks;
	public float grip = 1f;
	public float[] a = new float[0], b = new float[0], c = new float[0]; // tyre tables set by CarDynamics.SetTiresType
	public bool replayMode;

	CarDynamics carDynamics;
	Quaternion modelRotation = Quaternion.identity;
	float spinAngle;

	void Start()
	{
		carDynamics = GetComponentInParent<CarDynamics>();
		if (model != null)
			modelRotation = model.transform.localRotation;
	}

	public void SetMyPhysicMaterial(MyPhysicMaterial material)
	{
		if (material == null)
			return;
		skidmarks = material.skidmarks;
		grip = material.grip;
	}

	void Update()
	{
		if (!(carDynamics != null && carDynamics.stopWheelRotation))
			spinAngle = (spinAngle + angularVelocity * Time.deltaTime * Mathf.Rad2Deg) % 360f;
		if (model != null)
			model.transform.localRotation = Quaternion.Euler(0f, steering * maxSteeringAngle, 0f) * Quaternion.Euler(spinAngle, 0f, 0f) * modelRotation;
	}
}
