/// <summary>
/// Click callback passing an item's index, whether it is owned, and its price.
/// </summary>
public delegate void ItemCellClickedDelegate(int index, bool isItemOwned, int itemPrice);
