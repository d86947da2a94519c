/*
 * Forwards non-zero drags to target by calling functionName with this GameObject; missing
 * receivers are ignored.
 */
using UnityEngine;

public class UIButtonDragMessage : MonoBehaviour {

	public GameObject	target;
	public string functionName;

	void OnDrag (Vector2 delta)
	{
		if (delta.x != 0f || delta.y != 0f)

			if (target != null)
				target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
