using UnityEngine;

public class Test : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Loads the scene at build index 1 as soon as this object starts.
        Application.LoadLevel(1);
    }
}
