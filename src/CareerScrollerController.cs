/*
 * Feeds the championship list to an EnhancedScroller and handles row clicks. Awake registers this
 * class as the scroller's delegate, measures the cell size from the prefab, and restores the saved
 * scroll position. Start builds one CareerScrollerData per championship and reloads the scroller.
 * OnDisable saves the scroll position to PlayerPrefs. A click on a row opens the buy panel, a
 * locked-championship dialog, or track selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EnhancedUI.EnhancedScroller;

public class CareerScrollerController : MonoBehaviour, IEnhancedScrollerDelegate 
{
    private List<CareerScrollerData> _data;

    public EnhancedScroller myScroller;
	public CareerCellView CareerCellViewPrefab;
    
	public GameObject careerPanel;
	public GameObject trackSelectionPanel;
	public GameObject buyFullVersionPanel;
	
	/// <summary>
	/// Every cell uses the same size: the prefab's height for vertical scrolling, otherwise its
	/// width.
	/// </summary>
	private float cellViewSize;
        
   
	// Use this for initialization
	void Awake()
	{
		// tell the scroller that this script will be its delegate
		myScroller.Delegate = this;
        
		if (myScroller.scrollDirection == EnhancedScroller.ScrollDirectionEnum.Vertical)
			cellViewSize = CareerCellViewPrefab.gameObject.GetComponent<RectTransform>().rect.height;
		else
			cellViewSize = CareerCellViewPrefab.gameObject.GetComponent<RectTransform>().rect.width;
		
		// Loaded before Start so that LoadCareer can apply it after ReloadData.
		PersistentData.Instance.scrollPosCareerScroller = PlayerPrefs.GetFloat("scrollPosCareerScroller");
	}

	void Start()
	{
		_data = new List<CareerScrollerData>();
		LoadCareer();
	}
	
	void OnDisable()
	{
		// Saved on disable so the list reopens at the same place.
		PersistentData.Instance.scrollPosCareerScroller = myScroller.ScrollPosition;
		PlayerPrefs.SetFloat("scrollPosCareerScroller", PersistentData.Instance.scrollPosCareerScroller);
	}
	
	/// <summary>
	/// Each championship is read through its first four tracks, so every championship needs at
	/// least four. New rows are appended to _data, which Start creates empty.
	/// </summary>
	public void LoadCareer()
	{
		for (int i = 0; i < PersistentData.Instance.championships.Length; i++)
		{
			CareerScrollerData data = new CareerScrollerData();
            
			data.champName = PersistentData.Instance.championships[i].name;
			data.index = i;
			// Test mode treats every championship as owned.
			data.isItemOwned = !PersistentData.Instance.championships[i].locked || PersistentData.Instance.testMode == true;
			// Paid-only applies only when the full version has not been bought.
			data.onlyInPaidVersion = PersistentData.Instance.championships[i].onlyInPaidVersion && !PersistentData.Instance.paidVersion;
			data.trophy = PersistentData.Instance.championships[i].cup;
			data.trackName1 = PersistentData.Instance.tracks[PersistentData.Instance.championships[i].tracks[0].index].spriteName;
			data.medalImage1 = PersistentData.Instance.championships[i].tracks[0].medal.ToString();
			data.trackName2 = PersistentData.Instance.tracks[PersistentData.Instance.championships[i].tracks[1].index].spriteName;
			data.medalImage2 = PersistentData.Instance.championships[i].tracks[1].medal.ToString();
			data.trackName3 = PersistentData.Instance.tracks[PersistentData.Instance.championships[i].tracks[2].index].spriteName;
			data.medalImage3 = PersistentData.Instance.championships[i].tracks[2].medal.ToString();
			data.trackName4 = PersistentData.Instance.tracks[PersistentData.Instance.championships[i].tracks[3].index].spriteName;
			data.medalImage4 = PersistentData.Instance.championships[i].tracks[3].medal.ToString();
			_data.Add(data);
		}
                
		myScroller.ReloadData();
		// Set after ReloadData so the position applies to the rebuilt content.
		myScroller.ScrollPosition = PersistentData.Instance.scrollPosCareerScroller;
	}
        
	private void SelectChampionship(int championshipIndex, bool onlyInPaidVersion, bool isItemOwned, int index)
	{
        
		// The paid-only check comes first, so such rows never show the locked dialog.
		if (onlyInPaidVersion)
		{
			careerPanel.SetActive(false);
			buyFullVersionPanel.SetActive(true);
		}
		else
		{
			if (!isItemOwned)
			{
				// The dialog fills its placeholders with the required cup and the previous
				// championship's name.
				DialogManager.Instance.ShowDialogPanel("CHAMPLOCKED", PersistentData.Instance.championships[index].minCupForPrevChampToUnlock.ToString(), PersistentData.Instance.championships[index-1].name, "");
				DialogManager.Instance.SetOKButton(() => {DialogManager.Instance.dialogPanel.SetActive(false);});
			}
			else
			{
				PersistentData.Instance.selectedChampionship = championshipIndex;
				
				careerPanel.SetActive(false);
				trackSelectionPanel.SetActive(true);
			}
		}
	}
        
	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return _data.Count;
	}
        
	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return cellViewSize;
	}
        
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		CareerCellView cellView = scroller.GetCellView(CareerCellViewPrefab) as CareerCellView;
        
		// The scroller can return a previously used cell, so both the handler and the data are
		// reassigned on every call.
		cellView.cellClicked = SelectChampionship;
		cellView.SetData(_data[dataIndex]);
        
		return cellView;
	}
}
