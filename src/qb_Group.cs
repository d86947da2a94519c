/*
 * Groups editor objects by reparenting them under this transform, and keeps visible and frozen
 * flags that only its own methods set.
 */
using UnityEngine;

public class qb_Group : MonoBehaviour
{
	// public string for quickly making a new group in the editor
	public string groupName;

	// boolean
	bool visible, frozen;
	
	#region //// FUNCTIONS
	
	public void AddObject(GameObject newObject)
	{
		newObject.transform.parent = transform;
	}

	public void Hide()
	{
		visible = false;
	}

	public void Show()
	{
		visible = true;
	}

	public void Freeze()
	{
		frozen = true;
	}

	public void UnFreeze()
	{
		frozen = false;
	}

	/// <summary>
	/// DestroyImmediate removes the group and every child added by AddObject right away, not at
	/// frame end.
	/// </summary>
	public void CleanUp()
	{
		DestroyImmediate(gameObject);
	}
	#endregion
}
