using UnityEngine;

public class MakePeristent : MonoBehaviour 
{
	// Use this for initialization
	void Awake ()
	{
		DontDestroyOnLoad (gameObject);
	}
}
