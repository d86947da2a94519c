/*
 * An empty MonoBehaviour; attaching it adds no fields or behaviour of its own.
 */
using UnityEngine;

public class WheelWithSubstaceLeft : MonoBehaviour {
}
