using UnityEngine;

/// <summary>
/// This is our live data model. It contains the data and notifies
/// interested parties of selection changes.
/// </summary>
public class ItemScrollerData
{
	/// <summary>
	/// This is the data of a shop item, including its colors.
	/// </summary>
	public int index;
	public string itemImageName;
	public Color color1;
	public Color color2;
	public Color color3;
	public bool isItemOwned;
	public int itemPrice;
	public string itemName;
	public string locker;
	/// <summary>
	/// When any selection changed, we'll invoke this delegate if it's not null.
	/// </summary>
	public SelectedChangedDelegate selectedChanged;

	/// <summary>
	/// This value is to know if a cell is currently selected.
	/// </summary>
	private bool _selected;
	public bool Selected
	{
		get { return _selected; }
		set
		{
			if (_selected != value)
			{
				_selected = value;

				if (selectedChanged != null)
				{
					selectedChanged(_selected);
				}
			}
		}
	}
}
