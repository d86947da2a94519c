// Stand-in for the car-physics asset's Axles and Axle (plain, not the asset's code): the front and rear axle settings
// that tuning writes, and their wheels.
using System;
using UnityEngine;

[Serializable]
public class Axle
{
	public Wheel leftWheel;
	public Wheel rightWheel;
	public float maxSteeringAngle;
	public float camber;
	public float suspensionTravel = 0.2f;
	public float forwardGripFactor = 1f;
	public float sidewaysGripFactor = 1f;

	public Wheel[] wheels { get { return new Wheel[] { leftWheel, rightWheel }; } }
}

public class Axles : MonoBehaviour
{
	public Axle frontAxle = new Axle { maxSteeringAngle = 30f };
	public Axle rearAxle = new Axle();

	public Wheel[] allWheels
	{
		get
		{
			System.Collections.Generic.List<Wheel> list = new System.Collections.Generic.List<Wheel>();
			foreach (Wheel w in new Wheel[] { frontAxle.leftWheel, frontAxle.rightWheel, rearAxle.leftWheel, rearAxle.rightWheel })
				if (w != null) list.Add(w);
			return list.ToArray();
		}
	}
}
