/*
 * Scene references for a track: forward and reverse spawn points and waypoint containers, start
 * and end checkpoints, and the checkpoints container.
 */
using UnityEngine;

public class TrackProperties : MonoBehaviour
{
    public GameObject spawnPosition;
    public GameObject spawnPositionReverse;
    public GameObject waypointContainer;
    public GameObject waypointContainerReverse;
    public CheckPoint startPoint;
    public CheckPoint endPoint;
    public GameObject checkPointsContainer;
    
}
