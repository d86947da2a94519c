using UnityEngine;

/// <summary>
/// On the race car. Follows the car along the track's waypoints (the children of the waypoint
/// container of TrackProperties, the reverse one when the track runs inverted, in order):
/// wrongDirection is set while the car moves against the waypoint order, isPlayerBehind while the
/// car is more than one waypoint behind the furthest point it has reached.
/// </summary>
public class WrongDirectionChecker : MonoBehaviour
{
	public bool wrongDirection;
	public bool isPlayerBehind;
	public float minSpeed = 1f;

	private Transform[] waypoints = new Transform[0];
	private Rigidbody body;
	private int lastIndex = -1;
	private int progress;
	private int furthest;

	void Start()
	{
		body = GetComponent<Rigidbody>();
		TrackProperties trackProperties = FindObjectOfType(typeof(TrackProperties)) as TrackProperties;
		if (trackProperties == null)
			return;

		GameObject container = trackProperties.waypointContainer;
		if (PersistentData.Instance != null && PersistentData.Instance.tracks[PersistentData.Instance.selectedTrack].inverseDirection && trackProperties.waypointContainerReverse != null)
			container = trackProperties.waypointContainerReverse;
		if (container == null)
			return;

		waypoints = new Transform[container.transform.childCount];
		for (int i = 0; i < waypoints.Length; i++)
			waypoints[i] = container.transform.GetChild(i);
	}

	void FixedUpdate()
	{
		int n = waypoints.Length;
		if (n < 2)
			return;

		int nearest = 0;
		float best = float.MaxValue;
		for (int i = 0; i < n; i++)
		{
			float d = (waypoints[i].position - transform.position).sqrMagnitude;
			if (d < best)
			{
				best = d;
				nearest = i;
			}
		}

		if (lastIndex >= 0)
		{
			int delta = nearest - lastIndex;
			if (delta > n / 2) delta -= n;
			if (delta < -n / 2) delta += n;
			progress += delta;
			furthest = Mathf.Max(furthest, progress);
		}
		lastIndex = nearest;
		isPlayerBehind = progress < furthest - 1;

		Vector3 trackDirection = waypoints[(nearest + 1) % n].position - waypoints[nearest].position;
		Vector3 velocity = body != null ? body.velocity : Vector3.zero;
		velocity.y = 0f;
		trackDirection.y = 0f;
		if (velocity.magnitude <= minSpeed)
			wrongDirection = false;
		else if (trackDirection.sqrMagnitude > 0f)
			wrongDirection = Vector3.Dot(velocity.normalized, trackDirection.normalized) < -0.3f;
	}
}
