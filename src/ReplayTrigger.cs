/*
 * While any collider stays inside this trigger, sets the active camera's position field to the
 * transform of the ReplayCam found on or under this object; if either lookup failed, nothing
 * happens.
 */
using UnityEngine;

public class ReplayTrigger : MonoBehaviour
{
	ReplayCamManager replayCamManager;
	ReplayCam camPosition;



	void Start ()
	{
		// The search starts at the parent and goes upward, so a manager on this object itself is
		// not found.
		replayCamManager = transform.parent.gameObject.GetComponentInParent<ReplayCamManager>();
		camPosition = GetComponentInChildren<ReplayCam>();
	}



	void OnTriggerStay ()
	{
		if (replayCamManager != null && camPosition != null)
		{
			replayCamManager.activeCamera.position = camPosition.transform;
		}
		return;
	}
}
