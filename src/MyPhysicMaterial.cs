/*
 * Bundles per-surface settings with a PhysicMaterial in a serializable class, so Unity can store
 * and edit them as a field of another component.
 */
using System;
using UnityEngine;

[Serializable]
public class MyPhysicMaterial
{
	public PhysicMaterial physicMaterial;
	public float grip = 1f;
	public float rollingFriction = 0.018f;
	public float staticFriction = 1f;
	public float sinkAmount;
	public ParticleSystem particleSystem;
	public ParticleSystem particleSystemFoliage;
    public bool isSkidSmoke = true;
    public bool isSkidMark = true;
        public Skidmarks skidmarks;
	public bool isDirty;
	public bool isOffroad;
    public CarDynamics.SurfaceType surfaceType;
}
