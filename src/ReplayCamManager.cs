/*
 * Holds an activeCamera reference hidden from the Inspector, with no behavior.
 */
using UnityEngine;

public class ReplayCamManager : MonoBehaviour
{
    [HideInInspector]
    public MyCamera activeCamera;
}
