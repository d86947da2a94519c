/*
 * Holds a camera position and Euler rotation as two separate x, y, z float triples in nested
 * serializable classes; the constructors only copy their three arguments.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraPosRot
{
	public CameraPosition cameraPosition;

	[Serializable]
	public class CameraPosition
	{
		public float x;
		public float y;
		public float z;

		public CameraPosition(float _x, float _y, float _z)
		{
			x = _x;
			y = _y;
			z = _z;
		}
	}

	public CameraEulerAngles cameraEulerAngles;

	[Serializable]
	public class CameraEulerAngles
	{
		public float x;
		public float y;
		public float z;

		public CameraEulerAngles(float _x, float _y, float _z)
		{
			x = _x;
			y = _y;
			z = _z;
		}
	}
}
