/// <summary>
/// Handler signature for a clicked career cell: championship, paid-only flag, ownership, index.
/// </summary>
public delegate void CareerCellClickedDelegate(int championshipIndex, bool onlyInPaidVersion, bool isItemOwned, int index);
