using UnityEngine;

public class LoadingScreenRandomizer : MonoBehaviour 
{
	public string splashScreen;
	public string[] loadingImages;		// An array to contain images for the randomizer.
	
	private int randomIndex;
	private int nextRandomIndex;

	// Use this for initialization
	void Start () 
	{
		// Set the beginning splashscreen...
		GetComponent<GUITexture>().texture = Resources.Load(splashScreen, typeof(Texture)) as Texture;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevel);
		}
	}

	void OnDestroy()
	{
		Resources.UnloadUnusedAssets();
	}
}
