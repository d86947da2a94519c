/*
 * Tags a UI object with an integer index and a purchasable flag.
 */
using UnityEngine;

public class ThumbIndex : MonoBehaviour
{
    public int index;
    public bool canBuy = true;
}
