/*
 * Fills one leaderboard row from a LeaderboardScrollerData. Text fields are copied as they are,
 * and the flag and car sprites are loaded from Resources paths built from the row's flagID and
 * carID. A path with no asset leaves that sprite null.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine.UI;

public class LeaderboardCellView : EnhancedScrollerCellView
{
    public TMP_Text rank;
    public Image country;
    public TMP_Text name;
    public Image car;
    public TMP_Text time;
    public TMP_Text points;
    public TMP_Text date;
    public void SetData(LeaderboardScrollerData leadData)
    {
        rank.text = leadData.rank;
        country.sprite = Resources.Load<Sprite>("GUI/Flags/"+leadData.flagID);
        name.text = leadData.name;
        car.sprite = Resources.Load<Sprite>("GUI/CarIcon_" + leadData.carID);
        time.text = leadData.time;
        time.text = leadData.time;
        points.text = leadData.points;
        date.text = leadData.date;
    }
}
