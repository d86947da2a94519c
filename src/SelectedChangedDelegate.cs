/// <summary>
/// Callback passing whether the item is now selected.
/// </summary>
public delegate void SelectedChangedDelegate(bool selected);
