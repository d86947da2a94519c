/*
 * Renders one championship row in the career scroller: a name, four track images with medals and
 * minimaps, a trophy, and lock or paid-only overlays. While rendering it also unlocks the
 * championship once the previous one's cup meets the threshold, saving that to PlayerPrefsObscured
 * and the cloud. Clicks are forwarded through cellClicked to the controller that assigned it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;
using CodeStage.AntiCheat.Storage;
using TMPro;


public class CareerCellView : EnhancedScrollerCellView
{
	/// <summary>
	/// Kept so the click handler can report this row's values.
	/// </summary>
	private CareerScrollerData _data;
	
	/// <summary>
	/// Set by CareerScrollerController to its SelectChampionship method each time the cell is
	/// handed out.
	/// </summary>
	public CareerCellClickedDelegate cellClicked;
	
	public RawImage champImage1, champImage2, champImage3, champImage4;
	public Image medal1, medal2, medal3, medal4;
	public Image trackMiniMap1, trackMiniMap2, trackMiniMap3, trackMiniMap4;
	public Button champButton;
	public GameObject locker;
	public GameObject paidOnlyVersion;
	public Image trophyImage;
	public TMP_Text champName;

	/// <summary>
	/// Scratch value reused for each of the four tracks in turn.
	/// </summary>
	private string trackImageName;
	
	/// <summary>
	/// Also mutates careerData, which is the controller's list entry, so an unlock here stays
	/// visible in later redraws.
	/// </summary>
	public void SetData(CareerScrollerData careerData)
	{
        _data = careerData;
		           
        champName.text = careerData.champName;
        
        // Dropping the "TrackVisual_" prefix yields the resource name used for both the image and
        // the minimap.
        trackImageName = careerData.trackName1.Replace("TrackVisual_", string.Empty);
    	champImage1.texture = Resources.Load("GUI/TrackImages/" + trackImageName) as Texture;
        medal1.sprite = Resources.Load<Sprite>("GUI/medal_"+ careerData.medalImage1);
        // Removing "_Reverse" makes a reversed track reuse its forward layout's minimap.
        trackMiniMap1.sprite = Resources.Load<Sprite>("GUI/MiniMaps/minimap_"+ trackImageName.Replace("_Reverse", string.Empty));
        
        trackImageName = careerData.trackName2.Replace("TrackVisual_", string.Empty);
        champImage2.texture = Resources.Load("GUI/TrackImages/" + trackImageName) as Texture;
        medal2.sprite = Resources.Load<Sprite>("GUI/medal_"+ careerData.medalImage2);
        trackMiniMap2.sprite = Resources.Load<Sprite>("GUI/MiniMaps/minimap_"+ trackImageName.Replace("_Reverse", string.Empty));
        
        trackImageName = careerData.trackName3.Replace("TrackVisual_", string.Empty);
        champImage3.texture = Resources.Load("GUI/TrackImages/" + trackImageName) as Texture;
        medal3.sprite = Resources.Load<Sprite>("GUI/medal_" + careerData.medalImage3);
        trackMiniMap3.sprite = Resources.Load<Sprite>("GUI/MiniMaps/minimap_" + trackImageName.Replace("_Reverse", string.Empty));
        
        trackImageName = careerData.trackName4.Replace("TrackVisual_", string.Empty);
        champImage4.texture = Resources.Load("GUI/TrackImages/" + trackImageName) as Texture;
        medal4.sprite = Resources.Load<Sprite>("GUI/medal_" + careerData.medalImage4);
        trackMiniMap4.sprite = Resources.Load<Sprite>("GUI/MiniMaps/minimap_"+ trackImageName.Replace("_Reverse", string.Empty));
               
        // For a medal value other than these four, the sprite stays as it was.
        if (careerData.trophy == Championship.Medal.none) 
            trophyImage.sprite = Resources.Load<Sprite>("GUI/Trophy_none");
        else if (careerData.trophy == Championship.Medal.bronze) 
            trophyImage.sprite = Resources.Load<Sprite>("GUI/Trophy_bronze");
        else if (careerData.trophy == Championship.Medal.silver) 
            trophyImage.sprite = Resources.Load<Sprite>("GUI/Trophy_silver");
        else if (careerData.trophy == Championship.Medal.gold) 
            trophyImage.sprite = Resources.Load<Sprite>("GUI/Trophy_gold");
            
        // The first championship has no predecessor and is never unlocked here.
        if (careerData.index > 0)
        {
        	// Unlocking requires the previous championship's cup to be at least the threshold and
        	// the championship still locked, so this runs only once per championship.
        	if (PersistentData.Instance.championships[careerData.index-1].cup >= PersistentData.Instance.championships[careerData.index].minCupForPrevChampToUnlock && PersistentData.Instance.championships[careerData.index].locked)
        	{
            	PersistentData.Instance.championships[careerData.index].locked = false;
            	careerData.isItemOwned = true;
            	// Stores the championship and all of its tracks as unlocked, matching the
            	// in-memory flags.
            	PlayerPrefsObscured.SetString("championship_" + careerData.index + "_locked", "false");
            	foreach (Championship.Track t in PersistentData.Instance.championships[careerData.index].tracks)
				{
					PlayerPrefsObscured.SetString("track_" + t.index, "true");
					PersistentData.Instance.tracks[t.index].locked = false;
				}
				//save to cloud after we are done
				PersistentData.Instance.SaveLocalDataToCloud(-1, -1, careerData.index, false);
				// Writes the obscured prefs to storage immediately.
				PlayerPrefsObscured.Save();
			}
		}
            
        locker.SetActive(!careerData.isItemOwned);
        
        // A paid-only row shows its own overlay in place of the locker, even when the row is not
        // owned.
        if (careerData.onlyInPaidVersion)
        {
        	paidOnlyVersion.SetActive(true);
            locker.SetActive(false);
        }
        else
            paidOnlyVersion.SetActive(false);

	}
    
	public void Championship_OnClick()
	{
		// this calls the handler we setup earlier that takes us back to the main controller	
		if (cellClicked != null)
		{
            // The row index is passed twice, as both the selected championship index and the index
            // used for lookups.
            cellClicked(_data.index, _data.onlyInPaidVersion, _data.isItemOwned, _data.index);
		}
	}
}
