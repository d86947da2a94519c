/*
 * Fills one track row of an EnhancedScroller list from a TrackScrollerData and forwards clicks to
 * a delegate. SetData derives resource names from the track image name, then shows either a career
 * layout with scores, medal and minimap and no lock, or a quick race layout with a lock and price
 * for unowned tracks. A paid-only track overrides both by showing its overlay and hiding the lock.
 * Track_OnClick reports values from the data stored by the last SetData, so SetData must run
 * before a click is handled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using EnhancedUI.EnhancedScroller;



public class TrackCellView : EnhancedScrollerCellView
{
    /// <summary>
    /// Stays null until SetData stores the row's data.
    /// </summary>
    private TrackScrollerData _data = null;
    public TrackCellClickedDelegate cellClicked;

    public TMP_Text trackName;
    public RawImage trackImage;
    public Image trackMiniMap;
    public Image trackMiniMapCareer;
    public Button trackButton;
    public GameObject buyGameObject;
    public GameObject locker;
    public GameObject paidOnlyVersion;
    public GameObject scoreContainer;
    public GameObject quickRaceContainer;
    public TMP_Text scoreGold;
    public TMP_Text scoreSilver;
    public TMP_Text scoreBronze;
    public TMP_Text bestResult;
    public Image trackMedalImage;

    public void SetData(TrackScrollerData trackData)
    {
        _data = trackData;
        trackName.text = trackData.trackName;

        // Dropping the TrackVisual_ prefix gives the base name used for both the picture and the
        // minimap, so an image named TrackVisual_X_Reverse gives X_Reverse.
        string trackMiniMapName = trackData.trackImage.Replace("TrackVisual_", string.Empty);

        // If nothing is found at that path, or the asset is not a Texture, the texture is set to
        // null.
        trackImage.texture = Resources.Load("GUI/TrackImages/" + trackMiniMapName) as Texture;

        if (PersistentData.Instance.careerMode)
        {
            trackMiniMapCareer.gameObject.SetActive(true);
            scoreContainer.SetActive(true);
            quickRaceContainer.SetActive(false);

            trackMedalImage.gameObject.SetActive(true);

            // Career mode always hides the lock, whatever the ownership flag says.
            locker.SetActive(false);
            scoreGold.text =trackData.scoreGold;
            scoreSilver.text = trackData.scoreSilver;
            scoreBronze.text = trackData.scoreBronze;
            bestResult.text = trackData.bestResult;
            // The medal sprite is named by appending the data's medal string to medal_.
            trackMedalImage.sprite = Resources.Load<Sprite>("GUI/medal_" + trackData.trackMedalImage);
            // Stripping _Reverse makes a reverse track use its forward track's minimap, so
            // X_Reverse loads minimap_X.
            trackMiniMapCareer.sprite = Resources.Load<Sprite>("GUI/MiniMaps/minimap_" + trackMiniMapName.Replace ("_Reverse",string.Empty));
        }
        else
        {
            trackMiniMapCareer.gameObject.SetActive(false);
            scoreContainer.SetActive(false);
            quickRaceContainer.SetActive(true);

            trackMedalImage.gameObject.SetActive(false);

            locker.SetActive(!trackData.isItemOwned);
            trackMiniMap.sprite = Resources.Load<Sprite>("GUI/MiniMaps/minimap_" + trackMiniMapName.Replace("_Reverse", string.Empty));
            if (!trackData.isItemOwned)
            {
                buyGameObject.SetActive(true);
                // The price is written to the first TMP_Text found under the buy object.
                buyGameObject.GetComponentInChildren<TMP_Text>().text = trackData.trackPrice.ToString();
            }
            else
            {
                buyGameObject.SetActive(false);
            }
        }

        if (trackData.onlyInPaidVersion)
        {
            paidOnlyVersion.SetActive(true);
            // This check comes after the mode branch, so the paid-only overlay replaces the lock
            // in either mode.
            locker.SetActive(false);
        }
        else
        {
            paidOnlyVersion.SetActive(false);
        }

    }

    public void Track_OnClick()
    {

        if (cellClicked != null)
        {

            // Passes the index, price, ownership and paid-only flag stored by the last SetData.
            cellClicked(_data.index,
                        _data.trackPrice,
                        _data.isItemOwned,
                        _data.onlyInPaidVersion);

        }

    }
}
