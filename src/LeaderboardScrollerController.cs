/*
 * Drives a scrolling leaderboard for the selected track, showing either App42 storage documents
 * (world-wide or for one country) or scores kept on the device in PlayerPrefs. Every reload goes
 * through LoadLeaderboard, which picks the sort field and order from the race mode and then calls
 * the online or the local loader. Online results arrive later in UnityLoadingCallBack, which hands
 * them to AddData. Rows build up in _data, which the EnhancedScroller reads through the delegate
 * methods, and startingPoint tracks the paging offset so that scrolling to the end appends the
 * next page. The loadingLeaderboard flag blocks overlapping loads and drives the loading panel.
 */
using UnityEngine;
using System.Collections;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using System;

using TMPro;

using SimpleJSON;

using System.Globalization;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using UnityEngine.UI;

public class LeaderboardScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
{
    /// <summary>
    /// Receives the result of one paged storage query and clears the controller's loading flag in
    /// both outcomes: after the rows are added on success, and before the dialog is chosen on
    /// failure.
    /// </summary>
    public class UnityLoadingCallBack : App42CallBack
    {
        public LeaderboardScrollerController leaderboardScrollerController;
        public UnityLoadingCallBack(LeaderboardScrollerController lleaderboardScrollerController)
        {
            leaderboardScrollerController = lleaderboardScrollerController;
        }
        public void OnSuccess(object response)
        {
            Debug.Log("loadingLeaderboard OK");
            // The success response is cast to Storage, and each JSON document in its list becomes
            // at most one leaderboard row in AddData.
            Storage storage = (Storage)response;

            IList<Storage.JSONDocument> jsonDocList = storage.GetJsonDocList();
            leaderboardScrollerController.AddData(jsonDocList);

            // Cleared only after AddData returns, so a scroll event raised while the scroller
            // reloads cannot start another page request.
            leaderboardScrollerController.loadingLeaderboard = false;
        }

        public void OnException(Exception e)
        {
            // Cleared first so that switching track, type or mode can start a new load even though
            // no rows arrived.
            leaderboardScrollerController.loadingLeaderboard = false;
            App42Exception ex = (App42Exception)e;
            int appErrorCode = ex.GetAppErrorCode();
            int httpErrorCode = ex.GetHttpErrorCode();
            Debug.LogError("leaderboard loadingLeaderboard appErrorCode: " + appErrorCode);
            Debug.LogError("leaderboard loadingLeaderboard httpErrorCode: " + httpErrorCode);
            // Only code 2608 is treated differently: on the first page it shows the no-entries
            // dialog, and on a later page it shows nothing. Every other code, listed here or not,
            // shows the same loading-failed dialog.
            if (appErrorCode == 2608)
            {
                // A later page that finds nothing only means the list ended below the rows shown.
                if (leaderboardScrollerController.startingPoint == 0)
                {
                    DialogManager.Instance.ShowDialogPanel("LEADERBOARDNOENTRIES", "", "", "");
                }
            }
            else if (appErrorCode == 2606)
            {
                DialogManager.Instance.ShowDialogPanel("LEADERBOARDLOADINGFAILED", "", "", "");
            }
            else if (appErrorCode == 1401)
            {
                DialogManager.Instance.ShowDialogPanel("LEADERBOARDLOADINGFAILED", "", "", "");
            }
            else if (appErrorCode == 1500)
            {
                DialogManager.Instance.ShowDialogPanel("LEADERBOARDLOADINGFAILED", "", "", "");
            }
            else
            {
                DialogManager.Instance.ShowDialogPanel("LEADERBOARDLOADINGFAILED", "", "", "");
            }
        }
    }

    /// <summary>
    /// Rows in display order. The list is replaced when a different leaderboard starts and appended
    /// to when a further page arrives.
    /// </summary>
    private List<LeaderboardScrollerData> _data;
    public EnhancedScroller myScroller;
    public LeaderboardCellView LeaderboardCellViewPrefab;
    public Image flagImage;
    public TMP_Text trackName;
    public GameObject loadingPanel;
    /// <summary>
    /// Height of the prefab's RectTransform, read once in Awake and returned for every row, so all
    /// cells are the same size.
    /// </summary>
    private float cellViewSize;
    /// <summary>
    /// Page size for online queries, and also the amount startingPoint advances after each online
    /// page.
    /// </summary>
    int leaderboardClonesNumber = 50;
    /// <summary>
    /// Query sort field and order, set by LoadLeaderboard from the race mode. LoadLocalLeaderboard
    /// also reads the sort field to choose its local sort.
    /// </summary>
    string sortField;
    string orderByKey;
    /// <summary>
    /// Rebuilt on every LoadOnlineLeaderboard call, so each later page uses the current track and
    /// country.
    /// </summary>
    Query query;
    private StorageService storageService;
    private string dbName;
    private string collectionName;
    /// <summary>
    /// Offset of the next row to request. It is 0 for a new leaderboard, grows by 50 after each
    /// online page and is set to the match count after a local load. The callback also reads it to
    /// tell a first-page failure from a later one.
    /// </summary>
    private int startingPoint = 0;
    /// <summary>
    /// True from the start of a load until its result is handled. While it is set, LoadLeaderboard
    /// returns at once and the track buttons do nothing.
    /// </summary>
    bool loadingLeaderboard = false;

    // Use this for initialization
    void Awake()
    {
        // Awake runs before OnEnable, so the delegate and scroll callback are in place before the
        // first load reloads the scroller.
        myScroller.Delegate = this;                
        cellViewSize = LeaderboardCellViewPrefab.gameObject.GetComponent<RectTransform>().rect.height;
        myScroller.scrollerScrolled = ScrollerScrolled;

        // The SDK is initialized here because BuildStorageService below needs it.
        App42API.Initialize("YOUR_APP42_API_KEY", Crypto.Decrypt(Keys.secretKey));
        dbName = "LEADERBOARD";
        collectionName = "leaderboard";
        storageService = App42API.BuildStorageService();

        // The flag is set only when country detection has finished with a non-empty code;
        // otherwise the image keeps its current sprite.
        if (CountryDetection.Instance.done && CountryDetection.Instance.countryCode != string.Empty)
        {
            flagImage.sprite = Resources.Load<Sprite>("GUI/Flags/" + CountryDetection.Instance.countryCode);
        }
    }

    void OnEnable()
    {
        // Index 0 is treated as no track, so it is replaced by track 1 before the track's name is
        // read.
        if (PersistentData.Instance.leaderboardTrackIndex == 0)
        {
            PersistentData.Instance.leaderboardTrackIndex = 1;
        }
        trackName.text = PersistentData.Instance.tracks[PersistentData.Instance.leaderboardTrackIndex].name;
        LoadLeaderboard();
    }

    void OnDisable()
    {
        // LoadLeaderboard resets the offset again on a new load. Resetting it here means no paging
        // state is left over while the panel is hidden.
        this.startingPoint = 0;
    }

    void Update()
    {
        // Polled each frame because the flag is also changed from the storage callback.
        loadingPanel.SetActive(loadingLeaderboard);
    }

    void LoadLeaderboard(bool isNewLeaderboard = true)
    {
        // Returning while a load is pending stops repeated end-of-scroll events from requesting
        // the same page twice, since startingPoint only advances when a page is handled.
        if (loadingLeaderboard)
        {
            return;
        }

        loadingLeaderboard = true;
        // A new leaderboard restarts paging at row 0 with an empty list and scrolls to the top. It
        // also hides the content until AddData or AddDataLocal shows it again.
        if (isNewLeaderboard)
        {
            this.startingPoint = 0;
            _data = new List<LeaderboardScrollerData>();
            myScroller.ScrollPosition = 0.0f;
            if (myScroller.ScrollRect)
            {
                myScroller.ScrollRect.content.gameObject.SetActive(false);
            }
        }

        // Drift and training rank by score, highest first, while time attack ranks by track time,
        // lowest first. Any other mode keeps the sort chosen for the previous load.
        if(PersistentData.Instance.leaderboardRaceMode == RaceMode.driftRace || PersistentData.Instance.leaderboardRaceMode == RaceMode.training)
        {
            Debug.Log("RaceMode.driftRace");
            sortField = "score";
            orderByKey = OrderByType.DESCENDING.ToString();
        }
        else if(PersistentData.Instance.leaderboardRaceMode == RaceMode.timeAttackRace)
        {
            Debug.Log("RaceMode.timeAttackRace");
            sortField = "trackTime";
            orderByKey = OrderByType.ASCENDING.ToString();
        }

        // Country mode passes the detected code, and an empty code makes LoadOnlineLeaderboard
        // build the same track-only query as world mode. Any type other than the two online ones
        // reads device scores.
        if (PersistentData.Instance.leaderboardType == LeaderboardType.onlineWorld)
        {
            LoadOnlineLeaderboard();
        }
        else if(PersistentData.Instance.leaderboardType == LeaderboardType.onlineCountry)
        {
            LoadOnlineLeaderboard(CountryDetection.Instance.countryCode);
        }
        else
        {
            LoadLocalLeaderboard();
        }
    }

    // Query Requirements 

    // Field name :( trackId)
    // Value : (given by user )
    // Operator : (Operator.EQUALS)
    // Leader Board records are stored mentioned track wise.
    // For eg. All records related to track "1" can be retrived by specifying the track id.

    //Sorting the records based on Score :
    // sortField : "score"
    // orderByKey : OrderByType.DESCENDING

    // Sorting the records based on Time  :
    // sortField : "trackTime"
    // orderByKey : OrderByType.ASCENDING

    /// <summary>
    /// Gets the Leader Board Records (World-Wide / Countrywise)
    /// </summary>
    /// <param name="countryCode">Country code.</param>
    public void LoadOnlineLeaderboard(string countryCode = "")
    {
        Debug.Log("countryCode=" + countryCode);
        // Every query matches the selected track's id, and the country condition is ANDed on only
        // when a code is given.
        Query trackQuery = QueryBuilder.Build("trackId", PersistentData.Instance.tracks[PersistentData.Instance.leaderboardTrackIndex].id, Operator.EQUALS);

        if (countryCode != string.Empty)
        {
            Query countryQuery = QueryBuilder.Build("countryCode", countryCode, Operator.EQUALS);
            Query gameCountryQuery = QueryBuilder.CompoundOperator(trackQuery, Operator.AND, countryQuery);
            query = gameCountryQuery;         
        }
        else
        {
            query = trackQuery;
        }
        if (Application.isEditor)
        {
            App42Log.SetDebug(false);
            Debug.Log(sortField);
            Debug.Log(orderByKey);
        }
        // Requests up to 50 documents starting at startingPoint, sorted by the storage service.
        // The reply arrives later in the callback, so loadingLeaderboard stays set until then.
        storageService.FindDocsWithQueryPagingOrderBy(dbName, collectionName, query, this.leaderboardClonesNumber, this.startingPoint, sortField, orderByKey, new UnityLoadingCallBack(this));
    }

    public void LoadLocalLeaderboard()
    {
        // The local load finishes synchronously, so the flag is set and cleared within this
        // method, before AddDataLocal runs.
        loadingLeaderboard = true;
        int arrayPosition = 0;
        // On first use, the cached list is built from PlayerPrefs keys suffixed 0, 1, 2 and so on,
        // stopping at the first index with no stored player name. Later calls instead rewrite only
        // as many entries as the cached list already holds.
        if(PersistentData.Instance.playerLocalScores.Count == 0)
        {
            Debug.Log("playerLocalScores.Count=0");
            while (PlayerPrefs.GetString("playerName" + arrayPosition, string.Empty) != string.Empty)
            {
                PlayerLocalScore playerLocalScore = new PlayerLocalScore();
                playerLocalScore.playerName = PlayerPrefs.GetString("playerName" + arrayPosition);
                playerLocalScore.trackName = PlayerPrefs.GetString("trackName" + arrayPosition);
                playerLocalScore.trackTime = PlayerPrefs.GetString("trackTime" + arrayPosition);
                playerLocalScore.trackPoints = PlayerPrefs.GetInt("trackPoints" + arrayPosition);
                playerLocalScore.selectedVehicle = PlayerPrefs.GetInt("selectedVehicle" + arrayPosition);
                playerLocalScore.countryCode = PlayerPrefs.GetString("countryCode" + arrayPosition);
                playerLocalScore.createTime = PlayerPrefs.GetString("createTime" + arrayPosition);
                PersistentData.Instance.playerLocalScores.Add(playerLocalScore);
                arrayPosition++;
            }
        }
        else
        {
            Debug.Log("playerLocalScores.Count=" + PersistentData.Instance.playerLocalScores.Count);
            for (arrayPosition = 0; arrayPosition < PersistentData.Instance.playerLocalScores.Count; arrayPosition++)
            {
                PlayerLocalScore playerLocalScore = PersistentData.Instance.playerLocalScores[arrayPosition];
                playerLocalScore.playerName = PlayerPrefs.GetString("playerName" + arrayPosition);
                playerLocalScore.trackName = PlayerPrefs.GetString("trackName" + arrayPosition);
                playerLocalScore.trackTime = PlayerPrefs.GetString("trackTime" + arrayPosition);
                playerLocalScore.trackPoints = PlayerPrefs.GetInt("trackPoints" + arrayPosition);
                playerLocalScore.selectedVehicle = PlayerPrefs.GetInt("selectedVehicle" + arrayPosition);
                playerLocalScore.countryCode = PlayerPrefs.GetString("countryCode" + arrayPosition);
                playerLocalScore.createTime = PlayerPrefs.GetString("createTime" + arrayPosition);
                PersistentData.Instance.playerLocalScores[arrayPosition] = playerLocalScore;
            }
        }

        // Sorting reorders the shared cached list in place. On the next call, the refresh loop
        // above rewrites each position i from PlayerPrefs suffix i, which restores storage order
        // before the list is sorted again.
        if (sortField == "score")
        {
            // The comparison is y against x, so higher points come first. Track times are compared
            // as strings in ascending order.
            PersistentData.Instance.playerLocalScores.Sort((x, y) => y.trackPoints.CompareTo(x.trackPoints));
        }
        else if (sortField == "trackTime")
        {
            PersistentData.Instance.playerLocalScores.Sort((x, y) => x.trackTime.CompareTo(y.trackTime));
        }
        loadingLeaderboard = false;
        // The whole sorted list is passed on; AddDataLocal keeps only the selected track's scores.
        this.AddDataLocal(PersistentData.Instance.playerLocalScores);
    }

    public void OnLeftTrackClick()
    {
        if (!loadingLeaderboard)
        {
            // The track index wraps within 1 to tracks.Length - 1 and skips 0. With five tracks,
            // moving left from 1 gives 4, and moving right from 4 gives 1.
            PersistentData.Instance.leaderboardTrackIndex--;
            if (PersistentData.Instance.leaderboardTrackIndex < 1)
            {
                PersistentData.Instance.leaderboardTrackIndex = PersistentData.Instance.tracks.Length - 1;
            }
            _data = new List<LeaderboardScrollerData>();
            trackName.text = PersistentData.Instance.tracks[PersistentData.Instance.leaderboardTrackIndex].name;
            LoadLeaderboard();
        }
    }

    public void OnRightTrackClick()
    {
        if (!loadingLeaderboard)
        {
            PersistentData.Instance.leaderboardTrackIndex++;
            if (PersistentData.Instance.leaderboardTrackIndex > PersistentData.Instance.tracks.Length - 1)
            {
                PersistentData.Instance.leaderboardTrackIndex = 1; //0 = undefined track
            }
            _data = new List<LeaderboardScrollerData>();
            trackName.text = PersistentData.Instance.tracks[PersistentData.Instance.leaderboardTrackIndex].name;
            LoadLeaderboard();
        }
    }

    public void OnActivateOnlineWorld(bool value)
    {
        Debug.Log("OnActivateOnlineWorld");
        // Toggle callbacks act only when value is true, so switching a toggle off never starts a
        // load.
        if (value)
        {
            PersistentData.Instance.leaderboardType = LeaderboardType.onlineWorld;
            LoadLeaderboard();
        }
    }

    public void OnActivateOnlineCountry(bool value)
    {
        Debug.Log("OnActivateOnlineCountry");
        if (value)
        {
            PersistentData.Instance.leaderboardType = LeaderboardType.onlineCountry;
            LoadLeaderboard();
        }
    }

    public void OnActivateDevice(bool value)
    {
        Debug.Log("OnActivateOnlineDevice");
        if (value)
        {
            PersistentData.Instance.leaderboardType = LeaderboardType.local;
            LoadLeaderboard();
        }
    }

    public void OnActivateLeadDriftRace(bool value)
    {
        Debug.Log("OnActivateLeadDriftRace");
        if (value)
        {
            PersistentData.Instance.leaderboardRaceMode = RaceMode.driftRace;
            sortField = "score";
            orderByKey = OrderByType.DESCENDING.ToString();
            LoadLeaderboard();
        }
    }

    public void OnActivateLeadTimeAttackRace(bool value)
    {
        Debug.Log("OnActivateLeadTimeAttackRace");
        if (value)
        {
            PersistentData.Instance.leaderboardRaceMode = RaceMode.timeAttackRace;
            sortField = "trackTime";
            orderByKey = OrderByType.ASCENDING.ToString();
            LoadLeaderboard();
        }
    }

    private void AddData(IList<Storage.JSONDocument> scores)
    {
        if (myScroller.ScrollRect)
        {
            myScroller.ScrollRect.content.gameObject.SetActive(true);
        }

        // Saving ScrollPosition and restoring it after ReloadData keeps the view still when a page
        // is appended below.
        float currentpos = myScroller.ScrollPosition;
        for (int i = 0; i < scores.Count; i++)
        {
            JObject j = JSON.Parse(scores[i].GetJsonDoc());
            // Each document is parsed in its own try, so a document that fails is logged and
            // skipped. Its index i is still counted, so the later rows on that page keep rank
            // startingPoint + i + 1.
            try
            {
                DateTime theTime;
                string dateText = ((string)j["createdAt"]);
                // The document's own createdAt is preferred, and when it is empty the storage
                // record's creation time is used instead. Either one is parsed as an en-US date
                // and shown as month-day-year.
                if (dateText == string.Empty || dateText == null)
                {
                    dateText = scores[i].GetCreatedAt();
                }
                theTime = DateTime.Parse(dateText.ToString(), System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                // Ranks continue across pages: on the second page startingPoint is 50, so the
                // first document there becomes rank 51. Quotes are stripped from the JSON values,
                // and the vehicle field is parsed as an index into
                // PersistentData.Instance.vehicles, whose name becomes carID.
                _data.Add(new LeaderboardScrollerData
                {
                    rank = (this.startingPoint + (i + 1)).ToString(),
                    flagID = j["countryCode"].ToString().Replace("\"", string.Empty),
                    name = j["playerName"].ToString().Replace("\"", string.Empty),
                    carID = PersistentData.Instance.vehicles[int.Parse(j["vehicle"].ToString().Replace("\"", string.Empty))].name,
                    time = j["trackTime"].ToString().Replace("\"", string.Empty),
                    points = j["score"].ToString().Replace("\"", string.Empty),
                    date = theTime.ToString("MM-dd-yyyy")
                });
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        myScroller.ReloadData();
        myScroller.ScrollPosition = currentpos;
        // The offset advances by the full page size, whatever number of documents arrived.
        this.startingPoint = this.startingPoint + this.leaderboardClonesNumber;
    }

    private void AddDataLocal(List<PlayerLocalScore> localScores)
    {
        if (myScroller.ScrollRect)
        {
            myScroller.ScrollRect.content.gameObject.SetActive(true);
        }

        float currentpos = myScroller.ScrollPosition;

        // Collect the scores of the selected track
        List<PlayerLocalScore> scores =  localScores.FindAll(x => x.trackName == PersistentData.Instance.tracks[PersistentData.Instance.leaderboardTrackIndex].id);

        // The local list is added whole, so scrolling past its end has nothing more to add.
        if(this.startingPoint >= scores.Count)
        {
            return;
        }

        // With an offset of 0, the whole filtered list is added in one pass.
        if (this.startingPoint < 0)
        {
            this.startingPoint = 0;
        }

        // Scores are matched to the track by comparing trackName with the track's id. Ranks are
        // positions in the filtered, sorted list, so index 0 is rank 1.
        for (int i = this.startingPoint; i < scores.Count; i++)
        {
            try
            {
                // A selectedVehicle outside the vehicles array throws inside the try, so that
                // score is logged and left out.
                _data.Add(new LeaderboardScrollerData
                {
                    rank = (i + 1).ToString(),
                    flagID = scores[i].countryCode,
                    name = scores[i].playerName,
                    carID = PersistentData.Instance.vehicles[scores[i].selectedVehicle].name,
                    time = scores[i].trackTime,
                    points = scores[i].trackPoints.ToString(),
                    date = scores[i].createTime
                });
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        myScroller.ReloadData();
        myScroller.ScrollPosition = currentpos;
        // With 12 matching scores the offset becomes 12, so the check above returns at once until
        // a new leaderboard resets the offset to 0.
        this.startingPoint = scores.Count;
    }

    #region EnhancedScroller Handlers

    /// <summary>
    /// This tells the scroller the number of cells that should have room allocated. This should be the length of your data array.
    /// </summary>
    /// <param name="scroller">The scroller that is asking for the data size.</param>
    /// <returns>The number of cells</returns>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // Counts every row loaded so far, across all appended pages.
        return _data.Count;
    }

    /// <summary>
    /// This tells the scroller what the size of a given cell will be. Cells can be any size and do not have
    /// to be uniform. For vertical scrollers the cell size will be the height. For horizontal scrollers the
    /// cell size will be the width.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell size.</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting.</param>
    /// <returns>The size of the cell</returns>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every index gets the prefab height measured in Awake.
        return cellViewSize;
    }

    /// <summary>
    /// Gets the cell to be displayed. You can have numerous cell types, allowing variety in your list.
    /// Some examples of this would be headers, footers, and other grouping cells.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell.</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting.</param>
    /// <param name="cellIndex">The index of the list. This will likely be different from the dataIndex if the scroller is looping.</param>
    /// <returns>The cell for the scroller to use.</returns>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // first, we get a cell from the scroller by passing a prefab.
        // if the scroller finds one it can recycle it will do so, otherwise
        // it will create a new cell.
        LeaderboardCellView cellView = scroller.GetCellView(LeaderboardCellViewPrefab) as LeaderboardCellView;
        // dataIndex indexes _data directly. AddData and AddDataLocal call ReloadData after
        // changing the list, so the cell count and the cells match it.
        cellView.SetData(_data[dataIndex]);

        return cellView;
    }

    void ScrollerScrolled(EnhancedScroller scroller, Vector2 val, float scrollPosition)
    {
        // Reaching the end of the scrollable range asks for the next page without resetting the
        // list. While a load is pending, the call returns at once.
        if (scrollPosition >= myScroller.ScrollSize)
        {
            LoadLeaderboard(false);
        }
    }
    #endregion
}
