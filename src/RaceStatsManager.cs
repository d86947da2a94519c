/*
 * Holds Inspector-assigned references for a race statistics display, two images and fourteen text
 * fields; the class has no logic and only groups these references.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RaceStatsManager : MonoBehaviour
{
    public Image flag;
    public Image medal;
    public TMP_Text playerName;
    public TMP_Text carName;
    public TMP_Text trackName;
    public TMP_Text raceTime;
    public TMP_Text bestCombo;
    public TMP_Text driftPoints;
    public TMP_Text driftBonusPoints;
    public TMP_Text timeAttackPoints;
    public TMP_Text totalPoints;
    public TMP_Text cashEarned;
    public TMP_Text longestDrift;
    public TMP_Text topDriftSpeed;
    public TMP_Text topDriftAngle;
    public TMP_Text closestDriftToWall;
}
