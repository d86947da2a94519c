using UnityEngine;

/// <summary>
/// On the race car. When the car has lain on its side or roof for resetTime seconds, it is put
/// back on its wheels a little higher, keeping its heading, and stopped.
/// </summary>
public class UpsideDownChecker : MonoBehaviour
{
	public float resetTime = 3f;
	public float liftHeight = 1f;

	private float timer;

	void FixedUpdate()
	{
		if (transform.up.y > 0.3f)
		{
			timer = 0f;
			return;
		}

		timer += Time.deltaTime;
		if (timer < resetTime)
			return;

		timer = 0f;
		Vector3 heading = transform.forward;
		heading.y = 0f;
		if (heading.sqrMagnitude < 1e-4f)
			heading = Vector3.forward;
		transform.rotation = Quaternion.LookRotation(heading.normalized, Vector3.up);
		transform.position += Vector3.up * liftHeight;
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null)
		{
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}
	}
}
