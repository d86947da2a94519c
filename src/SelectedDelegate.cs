/// <summary>
/// Callback that receives the ItemCellView instance that was selected.
/// </summary>
public delegate void SelectedDelegate(ItemCellView cellView);
