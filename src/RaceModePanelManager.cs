/*
 * On each enable, hides the drift race and time attack options when the selected track is a
 * training track, and shows them otherwise.
 */
using UnityEngine;

public class RaceModePanelManager : MonoBehaviour
{
    public GameObject driftRace;
    public GameObject timeAttack;
    public GameObject FreeRide;
    void OnEnable()
    {
        if(PersistentData.Instance.tracks[PersistentData.Instance.selectedTrack].trainingTrack)
        {
            driftRace.SetActive(false);
            timeAttack.SetActive(false);
        }
        else
        {
            driftRace.SetActive(true);
            timeAttack.SetActive(true);
        }
    }
}
