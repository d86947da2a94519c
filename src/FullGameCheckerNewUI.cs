/*
 * When PersistentData marks the game as the paid version, hides both purchase buttons on Awake.
 */
using UnityEngine;

public class FullGameCheckerNewUI : MonoBehaviour
{
	public GameObject IAPRemoveAds;
	public GameObject IAPFullGame;
    
	void Awake()
	{
		if (PersistentData.Instance.paidVersion)
		{
			IAPRemoveAds.SetActive(false);
			IAPFullGame.SetActive(false);
		}
	}
}
