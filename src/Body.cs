using UnityEngine;

public class Body : MonoBehaviour
{
}
