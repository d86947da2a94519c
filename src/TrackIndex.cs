/*
 * Holds one integer index of a track within a championship.
 */
using UnityEngine;

public class TrackIndex : MonoBehaviour
{
    public int indexInChampionship;
}
