/// <summary>
/// Click callback with the track's index, its price, whether it is owned, and whether it is
/// paid-version only.
/// </summary>
public delegate void TrackCellClickedDelegate(int trackIndex, int trackPrice, bool isItemOwned, bool onlyInPaidVersion);
