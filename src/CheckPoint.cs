/*
 * Marks the checkpoint as passed when a collider leaves its trigger, unless a linked
 * WrongDirectionChecker reports wrong-way driving.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour 
{
	[HideInInspector]
	public WrongDirectionChecker wrongDirectionChecker;
    
	public bool passed;

	void OnTriggerExit()
	{
		if (wrongDirectionChecker != null)
		{
			if (!wrongDirectionChecker.wrongDirection)
			{
				passed = true;
			}
		}
		else
		{
			passed = true;
		}
	}
}
