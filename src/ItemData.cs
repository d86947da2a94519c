/*
 * Attaches a price, an index and a select mode to a GameObject as plain component fields.
 */
using UnityEngine;

public class ItemData : MonoBehaviour
{
    public int price;
    public int index;
    public SelectMode mode;
}
