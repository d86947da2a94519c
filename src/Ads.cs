/*
 * Declares an empty component with no fields, methods or Unity callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ads : MonoBehaviour
{
}
