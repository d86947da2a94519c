/*
 * Fills an EnhancedScroller with track cells: every track for quick race, or the tracks of the
 * selected championship in career mode, as chosen by PersistentData.careerMode. Each cell reports
 * clicks back through TrackClicked. An owned track is selected, a paid-only track opens the
 * full-version panel, and any other track goes through the buy flow, after which its cell is
 * marked owned. The scroll position is kept separately for each mode in PersistentData and
 * PlayerPrefs, restored on load and saved on disable.
 */
using System.Collections.Generic;
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using TMPro;

public class TrackScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
{
    /// <summary>
    /// Row models, one per cell, indexed by data index and rebuilt from PersistentData on every
    /// load.
    /// </summary>
    private List<TrackScrollerData> _data;
    public EnhancedScroller myScroller;
    public TrackCellView TrackCellViewPrefab;

    public MenuManager menuManager;
    public GameObject buyFullVersionPanel;
    public GameObject raceModePanel;
    public TMP_Text championship;
    public TMP_Text selectTrack;
    
    /// <summary>
    /// One size shared by every cell, taken from the prefab in Awake; GetCellViewSize returns it
    /// for any index.
    /// </summary>
    private float cellViewSize;
    /// <summary>
    /// Start does the first load and OnEnable does every later one, since Unity calls OnEnable
    /// before Start on first activation; without this flag the list would be built twice.
    /// </summary>
    private bool isFirstStart = true;
    /// <summary>
    /// Data index of the last clicked cell; UpdateCellView marks this row owned after a successful
    /// buy.
    /// </summary>
    private int selectedDataIndex;
    /// <summary>
    /// Label text captured once in Awake, so rebuilding championship.text does not keep appending
    /// to its own previous value.
    /// </summary>
    private string championshipText;

    void Awake()
    {
        myScroller.Delegate = this;
        _data = new List<TrackScrollerData>();
 
        // The cell size is the prefab's extent along the scroll axis: its height when scrolling
        // vertically, its width when scrolling horizontally.
        if (myScroller.scrollDirection == EnhancedScroller.ScrollDirectionEnum.Vertical)
        {
            cellViewSize = TrackCellViewPrefab.gameObject.GetComponent<RectTransform>().rect.height;
        }
        else
        {
            cellViewSize = TrackCellViewPrefab.gameObject.GetComponent<RectTransform>().rect.width;
        }

        // PlayerPrefs.GetFloat yields 0 for a missing key, so a first run starts at the beginning
        // of the list.
        PersistentData.Instance.scrollPosTrackScrollerQuickRace = PlayerPrefs.GetFloat("scrollPosTrackScrollerQuickRace");
        PersistentData.Instance.scrollPosTrackScrollerCareer = PlayerPrefs.GetFloat("scrollPosTrackScrollerCareer");

        championshipText = championship.text;

    }

    void Start()
    {
        if (!isFirstStart)
            return;

        _data = new List<TrackScrollerData>();

        if (PersistentData.Instance.careerMode)
        {
            LoadChampionshipTracks();
        }
        else
        {
            LoadTracks();
        }

        isFirstStart = false;
    }

    private void OnEnable()
    {
        if (isFirstStart)
            return;

        // Rebuilt on each re-enable so the list matches the current careerMode and selected
        // championship.
        _data = new List<TrackScrollerData>();

        if (PersistentData.Instance.careerMode)
        {
            LoadChampionshipTracks();
        }
        else
        {
            LoadTracks();
        }
    }

    /// <summary>
    /// Saves under the key of the current mode, so quick race and career keep independent positions
    /// across sessions.
    /// </summary>
    private void OnDisable()
    {
        // Save the scroller position
        if (PersistentData.Instance.careerMode)
        {
            PersistentData.Instance.scrollPosTrackScrollerCareer = myScroller.ScrollPosition;
            PlayerPrefs.SetFloat("scrollPosTrackScrollerCareer", PersistentData.Instance.scrollPosTrackScrollerCareer);

        }
        else
        {
            PersistentData.Instance.scrollPosTrackScrollerQuickRace = myScroller.ScrollPosition;
            PlayerPrefs.SetFloat("scrollPosTrackScrollerQuickRace", PersistentData.Instance.scrollPosTrackScrollerQuickRace);
        }
        

    }


    public void LoadTracks()
    {
        bool enabled = true;

        Debug.Log("LoadTracks");

        championship.gameObject.SetActive(false);
        selectTrack.gameObject.SetActive(true);
        // Tracks
        for (int i = 0; i < PersistentData.Instance.tracks.Length; i++)
        {
            var trackData = new TrackScrollerData();
            // Here index is the global track index, so TrackClicked can use it directly as
            // selectedTrack.
            trackData.index = i;
            // The ternary applies to the whole || expression: the track counts as owned if it is
            // unlocked or testMode is on.
            trackData.isItemOwned = !PersistentData.Instance.tracks[i].locked || PersistentData.Instance.testMode == enabled ? true : false;
            // Flagged only when the track needs the paid version and this is not the paid version;
            // in the paid version such tracks behave like normal ones.
            trackData.onlyInPaidVersion = PersistentData.Instance.tracks[i].onlyInPaidVersion && !PersistentData.Instance.paidVersion ? true : false;
            trackData.trackName = PersistentData.Instance.tracks[i].name;
            trackData.trackImage = PersistentData.Instance.tracks[i].spriteName;
            trackData.trackPrice = PersistentData.Instance.tracks[i].cost;
            _data.Add(trackData);
        }

        // The position is restored after ReloadData rebuilds the cells, and _ResetVisibleCellViews
        // then redraws the cells visible at that position.
        myScroller.ReloadData();

        myScroller.ScrollPosition = PersistentData.Instance.scrollPosTrackScrollerQuickRace;
        myScroller._ResetVisibleCellViews();
    }

    public void LoadChampionshipTracks()
    {
        Debug.Log("LoadChampionshipTracks");
        championship.gameObject.SetActive(true);
        selectTrack.gameObject.SetActive(false);
        int selectedChampionship = PersistentData.Instance.selectedChampionship;
        // For example, with selectTrack text "SELECT TRACK", championship name "rookie" and the
        // captured text "CUP", the label becomes "SELECT TRACK (ROOKIE CUP)".
        championship.text = selectTrack.text + " (" + PersistentData.Instance.championships[selectedChampionship].name.ToUpper() + " " + championshipText + ")";

        for (int i = 0; i < PersistentData.Instance.championships[selectedChampionship].tracks.Length; i++)
        {

            var trackData = new TrackScrollerData();
            // Here index is the slot within the championship, not a global track; track.index maps
            // the slot to PersistentData.tracks.
            trackData.index = i;
            // Championship tracks are always shown as owned, so their clicks go straight to
            // SelectTrack.
            trackData.isItemOwned = true;
            trackData.championshipIndex = selectedChampionship;
            Championship.Track track = PersistentData.Instance.championships[selectedChampionship].tracks[i];
            trackData.trackName = PersistentData.Instance.tracks[track.index].name;
            trackData.trackImage = PersistentData.Instance.tracks[track.index].spriteName;
            trackData.scoreGold = track.minimumPointsForGold.ToString();
            trackData.scoreSilver = track.minimumPointsForSilver.ToString();
            trackData.scoreBronze = track.minimumPointsForBronze.ToString();
            trackData.bestResult = track.maxPoints.ToString();
            trackData.trackMedalImage = track.medal.ToString();
            _data.Add(trackData);
        }

        myScroller.ReloadData();
        myScroller.ScrollPosition = PersistentData.Instance.scrollPosTrackScrollerCareer;
        myScroller._ResetVisibleCellViews();

    }


    /// <summary>
    /// Cell callback; trackIndex is the cell's data index, meaning the global track in quick race
    /// and the championship slot in career mode.
    /// </summary>
    public void TrackClicked(int trackIndex, int trackPrice, bool isItemOwned, bool onlyInPaidVersion)
    {
        
        selectedDataIndex = trackIndex;

        if (PersistentData.Instance.careerMode)
        {
            // Maps the slot to the global track through the championship's track list and also
            // keeps the slot itself.
            PersistentData.Instance.selectedTrack = PersistentData.Instance.championships[PersistentData.Instance.selectedChampionship].tracks[trackIndex].index;
            PersistentData.Instance.selectedTrackInChampionship = trackIndex;
        }
        else
        {
            PersistentData.Instance.selectedTrack = trackIndex;
        }
        
        if (isItemOwned)
        {
            SelectTrack();
        }
        else if (onlyInPaidVersion)
        {
            // Hides whichever selection panel matches selectMode before the full-version panel is
            // shown.
            if (PersistentData.Instance.selectMode == SelectMode.trackSelection)
            {
                menuManager.trackSelectionPanel.SetActive(false);
            }
            else if (PersistentData.Instance.selectMode == SelectMode.careerSelection)
            {
                menuManager.careerPanel.SetActive(false);
            }

            buyFullVersionPanel.SetActive(true);
        }
        else
        {
            BuyTrack(trackIndex, trackPrice);
        }

    }

    /// <summary>
    /// Passes the track to the shared buy flow: the shopping-list object carries the mode and the
    /// track index, PersistentData carries the price, and all of these are set before BuyItems
    /// runs.
    /// </summary>
    private void BuyTrack(int trackIndex, int trackPrice)
    {
        Debug.Log("BuyTrack " + trackIndex + " " + trackPrice);
        GameObject shoppingListObject = menuManager.itemShoppingLists[5];
        shoppingListObject.SetActive(true);

        ItemData itemData = shoppingListObject.GetComponent<ItemData>();
        itemData.mode = PersistentData.Instance.selectMode;

        PersistentData.Instance.totalItemsPrice = trackPrice;
        itemData.index = trackIndex;
        menuManager.BuyItems();
        // A failed buy empties the slot too, so a later purchase does not grant the track.
        shoppingListObject.SetActive(false);

        // UpdateCellView checks menuManager.isBuyItemsSuccessful, so nothing changes after a
        // failed buy.
        UpdateCellView();
    }


    /// <summary>
    /// Career mode clears the menu objects and starts the race at once; quick race first shows the
    /// race mode panel.
    /// </summary>
    public void SelectTrack()
    {
        Debug.Log("SelectTrack");

        if (PersistentData.Instance.careerMode)
        {
            menuManager.DestroyObjectsBeforeRace();
            PersistentData.Instance.StartRace();
        }
        else
        {
            menuManager.trackSelectionPanel.SetActive(false);
            raceModePanel.SetActive(true);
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

    /// <summary>
    /// The scroller recycles views, so the click callback and row data are set again each time a
    /// view is handed out.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        TrackCellView cellView = scroller.GetCellView(TrackCellViewPrefab) as TrackCellView;
        cellView.cellClicked = TrackClicked;
        cellView.SetData(_data[dataIndex]);


        return cellView;
    }


    public void UpdateCellView()
    {
        if (menuManager.isBuyItemsSuccessful)
        {
            menuManager.shoppingListPanel.SetActive(false);

            

            // Store the current scroll position
            float scrollPos = myScroller.ScrollPosition;

            _data[selectedDataIndex].isItemOwned = true;

            myScroller.ReloadData();

            // Set the current scroll position to the stored value                
            myScroller.ScrollPosition = scrollPos;

        }

    }

}

/// <summary>
/// Row model filled by the load methods and passed to TrackCellView.SetData; only LoadTracks sets
/// the price and paid-only flag, and only LoadChampionshipTracks sets the medal and score strings.
/// </summary>
public class TrackScrollerData
{
    public int index;
    public int championshipIndex;
    public bool isItemOwned;
    public bool onlyInPaidVersion;
    public string trackName;
    public string trackImage;
    public int trackPrice;
    public string trackButton;
    public string locker;
    public string trackMedalImage;
    public string scoreGold;
    public string scoreSilver;
    public string scoreBronze;
    public string bestResult;

}
