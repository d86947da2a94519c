/*
 * Component wrapper for one GUIStyle, loaded by name through Resources.
 */
using UnityEngine;

public class SingleGUIStyle : MonoBehaviour
{
	public GUIStyle style;
}
