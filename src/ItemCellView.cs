using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This is a Cell View for the scroller. It contains the elements that compose the cell, as well as a _data object
/// that will hold the data for this cell view, so that it can be easily populated.
/// 
/// Each variable in the _data model will be bound to some GameObject to display different variables from _data model.
/// </summary>
public class ItemCellView : EnhancedScrollerCellView
{
    private ItemScrollerData _data;

    public ItemCellClickedDelegate cellClicked;
    public SelectedDelegate selected;

    public TMP_Text itemCost;
    public Image itemImage;

    public Image itemImage1;
    public Image itemImage2;
    public Image itemImage3;

    public GameObject stage;
    public GameObject stageStock;
    public GameObject stageDisable;
    public GameObject stageNumber;
    public TMP_Text stageNumberText;

    public GameObject backgroundSelected;
    public MenuManager menuManager;

    /// <summary>
    /// This function sets the _data for the cell view. The _data is stored in the view and then the elements that compose
    /// the cell view are populated.
    /// 
    /// Note that the scroll view will load prefab instances on demand. It will attempt to keep the number of these instances
    /// to a minimum, so as we scroll through, we will be reusing instances and setting their data repeatedly.
    /// 
    /// Because of this, it is necessary to reset all elements of the view to ensure there aren't any 'leftover'
    /// elements of the instance from the last time it was used.
    /// </summary>
    /// <param name="itemData"></param>
    public void SetData(ItemScrollerData itemData)
    {

        // Cell views are recycled, so the handler must come off the previous item first; otherwise
        // selection changes on an item no longer shown would still toggle this cell's highlight.
        if(_data != null){ _data.selectedChanged -= SelectedChanged; }

        _data = itemData;

        // Each branch sets the active state of every visual, so a reused cell never keeps the
        // swatches, image or badge from its last mode.
        switch(PersistentData.Instance.selectMode)
        {
            case SelectMode.bodyColorSelection:
            case SelectMode.vinylSelection:
            case SelectMode.rimColorSelection:
                itemImage1.gameObject.SetActive(true);
                itemImage2.gameObject.SetActive(true);
                itemImage3.gameObject.SetActive(true);
                itemImage.gameObject.SetActive(false);

                itemImage1.color = itemData.color1;
                itemImage2.color = itemData.color2;
                itemImage3.color = itemData.color3;

                stage.SetActive(false);
                break;
            case SelectMode.rimSelection:
            case SelectMode.tireSelection:
                itemImage1.gameObject.SetActive(false);
                itemImage2.gameObject.SetActive(false);
                itemImage3.gameObject.SetActive(false);
                itemImage.gameObject.SetActive(true);

                stage.SetActive(false);

                // Resources.Load returns null when no sprite matches the name, which leaves the
                // image without a sprite.
                itemImage.sprite = Resources.Load<Sprite>(itemData.itemImageName);
                break;
            default:
                itemImage1.gameObject.SetActive(false);
                itemImage2.gameObject.SetActive(false);
                itemImage3.gameObject.SetActive(false);
                itemImage.gameObject.SetActive(false);

                stage.SetActive(true);
                // The stage badge reads index as a stage: -1 shows the locked badge, 0 shows
                // stock, and any other value shows that number, so 3 displays "3".
                if(itemData.index == -1)
                {
                    stageStock.SetActive(false);
                    stageNumber.SetActive(false);
                    stageDisable.SetActive(true);
                }
                else if(itemData.index == 0)
                {
                    stageStock.SetActive(true);
                    stageNumber.SetActive(false);
                    stageDisable.SetActive(false);
                }
                else
                {
                    stageStock.SetActive(false);
                    stageNumber.SetActive(true);
                    stageDisable.SetActive(false);
                    stageNumberText.text = itemData.index.ToString();
                }
                break;
        }

        itemCost.text = itemData.itemPrice.ToString();
        // The price's parent container is hidden for owned items, so the text is still written but
        // not shown.
        itemCost.transform.parent.gameObject.SetActive(!itemData.isItemOwned);

        // Removing before adding keeps exactly one subscription when the same item is set twice in
        // a row.
        _data.selectedChanged -= SelectedChanged;
        _data.selectedChanged += SelectedChanged;
        // Applies the current selection at once, since the event only fires on later changes.
        SelectedChanged(itemData.Selected);
    }

    public void Item_OnClick()
    {
        if(cellClicked != null){ cellClicked.Invoke(_data.index, _data.isItemOwned, _data.itemPrice); }
    }

    // Listen for the change in selected status
    private void SelectedChanged(bool selected)
    {
        backgroundSelected.SetActive(selected);

        // The shared item name label is left alone in vinyl and tire modes.
        if(selected && PersistentData.Instance.selectMode != SelectMode.vinylSelection && PersistentData.Instance.selectMode != SelectMode.tireSelection)
        {
            menuManager.itemName.text = _data.itemName;
        }
    }
}
