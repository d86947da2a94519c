/*
 * Builds the rows of an EnhancedScroller list for one customization or tuning category of the
 * selected vehicle, marks which rows are owned and highlighted, and handles clicks on them.
 * OnEnable reads PersistentData.Instance.selectMode, starts a new _data list and calls one Load
 * method. That method sets menuManager.originalIndex to the equipped owned position and ends with
 * ReloadData. The scroller pulls rows through the three delegate handlers, and each cell view it
 * gets is given ItemClicked as its click callback. ItemClicked previews the item through
 * PersistentData, updates the stored owned selection and keeps the per-category shopping list
 * slots and the buy button total up to date; after a purchase, UpdateCellView marks the clicked
 * row owned. Catalog indices (positions in arrays such as PersistentData.Instance.rims) are kept
 * apart from owned positions (positions in arrays such as customizations.ownedRims), and the
 * selected* fields hold owned positions.
 */
using System.Collections.Generic;
using UnityEngine;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Serves as the data source for myScroller through IEnhancedScrollerDelegate. The public fields
/// below are serialized by Unity, and Awake already dereferences myScroller and itemCellViewPrefab,
/// so both must be assigned before the object wakes.
/// </summary>
public class ItemScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
{
    /// <summary>
    /// One row per list entry, rebuilt on every OnEnable. Row position equals catalog index in
    /// every mode except turbo, where row 0 is the Disabled entry and catalog index k sits at row k
    /// + 1.
    /// </summary>
    private List<ItemScrollerData> _data;

    public EnhancedScroller myScroller;
    public ItemCellView itemCellViewPrefab;
    public MenuManager menuManager;

    /// <summary>
    /// Row in _data of the last clicked item, written by ItemClicked and read by UpdateCellView
    /// after a purchase. It is a row index, not a catalog index, so in turbo mode it is the catalog
    /// index plus one.
    /// </summary>
    private int selectedDataIndex;
    /// <summary>
    /// Shared extent of every cell along the scroll axis, measured once in Awake and returned by
    /// GetCellViewSize for all rows.
    /// </summary>
    private float cellViewSize;
    /// <summary>
    /// Multiplied componentwise into the vinyl and body colour swatches, which lowers red, green
    /// and blue by 20 percent and keeps alpha: (1, 0.5, 0, 1) becomes (0.8, 0.4, 0, 1). Rim colour
    /// swatches do not use it.
    /// </summary>
    private Color mutiplier = new Color(0.8f, 0.8f, 0.8f, 1);

    void Awake()
    {
        // The cell extent is the height for a vertical scroller and the width for a horizontal
        // one, which is the size GetCellViewSize must report. It is read from the prefab's
        // RectTransform rect, so the prefab root needs a RectTransform.
        if (myScroller.scrollDirection == EnhancedScroller.ScrollDirectionEnum.Vertical)
        {
            cellViewSize = itemCellViewPrefab.gameObject.GetComponent<RectTransform>().rect.height;
        }
        else
        {
            cellViewSize = itemCellViewPrefab.gameObject.GetComponent<RectTransform>().rect.width;
        }
    }

    void OnEnable()
    {
        // A new list on each enable drops the rows of the previous category. A select mode with no
        // case below leaves the list empty, so the scroller shows no cells.
        _data = new List<ItemScrollerData>();

        // Exactly one loader runs per enable. Each loader fills _data, sets
        // menuManager.originalIndex for ItemClicked to compare against, and calls ReloadData
        // itself.
        switch (PersistentData.Instance.selectMode)
        {
            case SelectMode.bodyColorSelection:
                LoadBodyColors();
                break;
            case SelectMode.vinylSelection:
                LoadVynils();
                break;
            case SelectMode.rimSelection:
                LoadRims();
                break;
            case SelectMode.rimColorSelection:
                LoadRimColors();
                break;
            case SelectMode.tireSelection:
                LoadTires();
                break;
            case SelectMode.engineSelection:
                LoadEngineTuning();
                break;
            case SelectMode.turboSelection:
                LoadTurboTuning();
                break;
            case SelectMode.firmwareSelection:
                LoadFirmwareTuning();
                break;
            case SelectMode.airIntakeSelection:
                LoadAirIntakeTuning();
                break;
            case SelectMode.exhaustSelection:
                LoadExhaustTuning();
                break;
            case SelectMode.shiftTimeSelection:
                LoadShiftTimeTuning();
                break;
            case SelectMode.weightRedSelection:
                LoadWeightReductionTuning();
                break;
            case SelectMode.suspHeightSelection:
                LoadSuspHeightTuning();
                break;
        }

        // Makes the scroller ask this object for the cell count, cell sizes and cell views through
        // the handlers in the region below.
        myScroller.Delegate = this;
    }

    public void LoadVynils()
    {
        // originalIndex is a position in the owned array (here ownedVinyls), not a catalog index.
        // ItemClicked compares owned positions against it to set isSelectionChanged. It is -1 while
        // the body colour is the paint, so picking any owned vinyl counts as a change.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.isLastSelectionBodyColor ? -1 : PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedVinyl;

        // Slot 0 of the shopping lists holds a pending, unbought vinyl. ItemClicked writes the
        // vinyl's catalog index into its ItemData.index, which is compared with i below.
        ItemData itemListData = menuManager.itemShoppingLists[0].GetComponent<ItemData>();

        // Vinyls are read from the selected vehicle's own vinyls array, while body colours, rims
        // and tires come from catalogs shared on PersistentData.Instance.
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].vinyls.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            // The catalog index stored here is what ItemClicked later receives as its index
            // argument.
            newData.index = i;
            newData.itemName = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].vinyls[i].name;
            // Three swatch colours per row come from the vinyl's three stored colours, each
            // darkened by mutiplier.
            newData.color1 = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].vinyls[i].sbodyColor1.GetColor() * mutiplier;
            newData.color2 = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].vinyls[i].sbodyColor2.GetColor() * mutiplier;
            newData.color3 = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].vinyls[i].sbodyColor3.GetColor() * mutiplier;

            // Highlight rule: a pending vinyl purchase wins. Otherwise the equipped owned vinyl is
            // highlighted, but only while the paint is a vinyl and no body colour purchase is
            // pending in slot 1. The isLastSelectionBodyColor test comes first, so the &&
            // short-circuits and ownedVinyls is never indexed with the -1 stored above.
            if (menuManager.itemShoppingLists[0].activeSelf)
            {
                if (itemListData.index == i)
                {
                    newData.Selected = true;
                }
            }
            else if(!PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.isLastSelectionBodyColor && PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedVinyls[menuManager.originalIndex].indexVinyl == i
                && !menuManager.itemShoppingLists[1].activeSelf)
            {
                newData.Selected = true;
            }

            // These two values are the isItemOwned and itemPrice arguments that ItemClicked
            // expects for this row.
            newData.isItemOwned = IsVynilOwned(i);
            newData.itemPrice = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].vinyls[i].cost;

            _data.Add(newData);
        }

        // Asks the scroller to query the delegate handlers again, so it picks up the rows just
        // added.
        myScroller.ReloadData();

    }

    public void LoadBodyColors()
    {
        // Mirror of LoadVynils. originalIndex is a position in ownedBodyColors while the paint is
        // a body colour, and -1 while it is a vinyl, so any owned body colour click then counts as
        // a change.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.isLastSelectionBodyColor ? PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedBodyColor : -1;

        // Slot 1 holds a pending, unbought body colour; its index is a catalog index.
        ItemData itemListData = menuManager.itemShoppingLists[1].GetComponent<ItemData>();

        for (int i = 0; i < PersistentData.Instance.bodyColors.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            newData.index = i;
            newData.itemName = PersistentData.Instance.bodyColors[i].name;
            // The stored colour is scaled first by the item's own multiplier and then by
            // mutiplier. A body colour has one colour, so all three swatch colours are identical.
            newData.color1 = PersistentData.Instance.bodyColors[i].sbodyColor.GetColor() * PersistentData.Instance.bodyColors[i].bodyColorMutliplier * mutiplier;
            newData.color2 = PersistentData.Instance.bodyColors[i].sbodyColor.GetColor() * PersistentData.Instance.bodyColors[i].bodyColorMutliplier * mutiplier;
            newData.color3 = PersistentData.Instance.bodyColors[i].sbodyColor.GetColor() * PersistentData.Instance.bodyColors[i].bodyColorMutliplier * mutiplier;

            // Same rule as for vinyls with the slots swapped. A pending body colour in slot 1
            // wins. Otherwise the equipped owned colour is highlighted only while the paint is a
            // body colour and no vinyl is pending in slot 0. Here the flag must be true before
            // ownedBodyColors is indexed with originalIndex.
            if (menuManager.itemShoppingLists[1].activeSelf)
            {
                if (itemListData.index == i)
                {
                    newData.Selected = true;
                }
            }
            else if(PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.isLastSelectionBodyColor && PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedBodyColors[menuManager.originalIndex].indexBodyColor == i
                && !menuManager.itemShoppingLists[0].activeSelf)
            {
                newData.Selected = true;
            }

            // Ownership is a scan of the vehicle's owned body colours for this catalog index.
            newData.isItemOwned = IsBodyColorOwned(i);
            newData.itemPrice = PersistentData.Instance.bodyColors[i].cost;

            _data.Add(newData);
        }

        myScroller.ReloadData();

    }

    public void LoadRims()
    {
        // originalIndex is the owned position of the equipped rim. It is used below to find that
        // rim's catalog index and, in ItemClicked, to detect a change.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedRim;

        // Slot 2 holds a pending, unbought rim.
        ItemData itemListData = menuManager.itemShoppingLists[2].GetComponent<ItemData>();

        for (int i = 0; i < PersistentData.Instance.rims.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            newData.index = i;
            newData.itemName = PersistentData.Instance.rims[i].name;
            // The thumbnail path uses the 1-based number padded to two digits: i = 0 gives
            // Rims_Thumb_01 and i = 9 gives Rims_Thumb_10. From i = 99 the number has three
            // digits.
            newData.itemImageName = "GUI/RimsThumbs/Rims_Thumb_" + ((i + 1 < 10) ? "0" : string.Empty) + (i + 1);

            // A rim pending in slot 2 is highlighted. Otherwise the catalog rim that the equipped
            // owned rim points to is highlighted. Unlike vinyls and body colours, no other slot
            // suppresses it.
            if (menuManager.itemShoppingLists[2].activeSelf)
            {
                if (itemListData.index == i)
                {
                    newData.Selected = true;
                }
            }
            else if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims[menuManager.originalIndex].indexRim == i)
            {
                newData.Selected = true;
            }

            newData.isItemOwned = IsRimOwned(i);
            newData.itemPrice = PersistentData.Instance.rims[i].cost;

            _data.Add(newData);
        }

        myScroller.ReloadData();

    }

    public void LoadRimColors()
    {
        // Rim colours belong to the equipped owned rim. Its indexColors is a comma-separated list
        // of the catalog colour indices that rim owns, and its selectedRimColor is a position in
        // that list.
        int indexRim = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedRim;

        // originalIndex is therefore a position in the comma list, not a catalog colour index.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims[indexRim].selectedRimColor;

        // Example: indexColors "2,5,7" with selectedRimColor 1 splits into three parts, and the
        // else branch below highlights catalog colour 5. Every part must parse as an int, or
        // int.Parse throws a FormatException and this method stops before ReloadData.
        string[] indexColors = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims[indexRim].indexColors.Split(',');

        // Slot 3 holds a pending, unbought rim colour.
        ItemData itemListData = menuManager.itemShoppingLists[3].GetComponent<ItemData>();

        for (int i = 0; i < PersistentData.Instance.rimColors.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            newData.index = i;
            newData.itemName = PersistentData.Instance.rimColors[i].name;
            // Rim colour swatches use the item's diffuse colour and multiplier without the shared
            // 0.8 darkening.
            newData.color1 = PersistentData.Instance.rimColors[i].sdiffuseColor.GetColor() * PersistentData.Instance.rimColors[i].diffuseColorMutliplier;
            newData.color2 = PersistentData.Instance.rimColors[i].sdiffuseColor.GetColor() * PersistentData.Instance.rimColors[i].diffuseColorMutliplier;
            newData.color3 = PersistentData.Instance.rimColors[i].sdiffuseColor.GetColor() * PersistentData.Instance.rimColors[i].diffuseColorMutliplier;

            // A colour pending in slot 3 wins. Otherwise the catalog colour at the saved list
            // position is highlighted. The list is parsed again for every row.
            if (menuManager.itemShoppingLists[3].activeSelf)
            {
                if (itemListData.index == i)
                {
                    newData.Selected = true;
                }
            }
            else if (int.Parse(indexColors[menuManager.originalIndex]) == i)
            {
                newData.Selected = true;
            }

            // Ownership is checked against the comma list of the equipped owned rim.
            newData.isItemOwned = IsRimColorOwned(i);
            newData.itemPrice = PersistentData.Instance.rimColors[i].cost;

            _data.Add(newData);
        }

        myScroller.ReloadData();

    }

    public void LoadTires()
    {
        // originalIndex is the owned position of the equipped tire, stored as selectedTire.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedTire;

        // Slot 4 holds a pending, unbought tire.
        ItemData itemListData = menuManager.itemShoppingLists[4].GetComponent<ItemData>();

        for (int i = 0; i < PersistentData.Instance.tires.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            newData.index = i;
            newData.itemName = PersistentData.Instance.tires[i].name;
            // Same two-digit, 1-based numbering as the rim thumbnails: i = 4 gives TireIcon_05.
            newData.itemImageName = "GUI/TireThumbs/TireIcon_" + ((i + 1 < 10) ? "0" : string.Empty) + (i + 1);

            // A tire pending in slot 4 wins. Otherwise the catalog tire referenced by the equipped
            // owned tire is highlighted.
            if (menuManager.itemShoppingLists[4].activeSelf)
            {
                if (itemListData.index == i)
                {
                    newData.Selected = true;
                }
            }
            else if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedTires[menuManager.originalIndex].indexTire == i)
            {
                newData.Selected = true;
            }

            newData.isItemOwned = IsTireOwned(i);
            newData.itemPrice = PersistentData.Instance.tires[i].cost;

            _data.Add(newData);
        }

        myScroller.ReloadData();

    }

    public void LoadEngineTuning()
    {
        // The performance loaders share one pattern. originalIndex is the owned position of the
        // equipped upgrade, and the highlighted row is the catalog entry that the owned entry
        // points to through indexPerf. None of them reads a shopping list slot, so an unbought
        // upgrade clicked earlier is not highlighted again when the list reopens.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedEnginePerf;

        for (int i = 0; i < PersistentData.Instance.enginePerformances.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            newData.index = i;
            newData.itemName = PersistentData.Instance.enginePerformances[i].name;

            // ownedEnginePerformances is indexed directly with the stored owned position, so that
            // position must lie inside the vehicle's owned array or the indexer throws.
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedEnginePerformances[menuManager.originalIndex].indexPerf == i)
            {
                newData.Selected = true;
            }

            // The row's isItemOwned and itemPrice are what ItemClicked later uses to decide
            // between updating the equipped upgrade and opening slot 5.
            newData.isItemOwned = IsEnginePerfOwned(i);
            newData.itemPrice = PersistentData.Instance.enginePerformances[i].cost;

            _data.Add(newData);
        }

        myScroller.ReloadData();
    }

    public void LoadTurboTuning()
    {
        // originalIndex is the owned position of the equipped turbo. It is read even while the
        // turbo is disabled, because the highlight test below indexes with it for every row.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedTurboPerf;

        // The loop starts at -1 to put a Disabled row ahead of the catalog. Catalog index k lands
        // at row k + 1, which is why ItemClicked shifts selectedDataIndex and the highlight
        // comparison by one in this mode.
        for (int i = -1; i < PersistentData.Instance.turboPerformances.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            newData.index = i;

            // The Disabled row is always owned and costs 0, so clicking it never fills a shopping
            // list slot.
            if (i == -1)
            {
                newData.itemName = "Disabled";
                newData.isItemOwned = true;
                newData.itemPrice = 0;

                if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.isTurboDisabled)
                {
                    newData.Selected = true;
                }
            }
            else
            {
                // Catalog turbos take their name, ownership and price like the other upgrades.
                newData.itemName = PersistentData.Instance.turboPerformances[i].name;
                newData.isItemOwned = IsTurboPerfOwned(i);
                newData.itemPrice = PersistentData.Instance.turboPerformances[i].cost;
            }


            // Runs for every row, including -1. While the turbo is disabled, this test fails for
            // all rows, so only the Disabled row is highlighted. While it is enabled, the row
            // whose catalog index equals the equipped owned entry's indexPerf is highlighted.
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedTurboPerformances[menuManager.originalIndex].indexPerf == i && PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.isTurboDisabled == false)
            {
                newData.Selected = true;
            }

            _data.Add(newData);
        }

        myScroller.ReloadData();

    }

    public void LoadFirmwareTuning()
    {
        // Same pattern as LoadEngineTuning, using the firmware catalog, ownedFirmwarePerformances
        // and selectedFirmwarePerf.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedFirmwarePerf;

        for (int i = 0; i < PersistentData.Instance.firmwarePerformances.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            newData.index = i;
            newData.itemName = PersistentData.Instance.firmwarePerformances[i].name;

            // Highlights the catalog firmware that the equipped owned entry points to.
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedFirmwarePerformances[menuManager.originalIndex].indexPerf == i)
            {
                newData.Selected = true;
            }

            newData.isItemOwned = IsFirmwarePerfOwned(i);
            newData.itemPrice = PersistentData.Instance.firmwarePerformances[i].cost;

            _data.Add(newData);
        }

        myScroller.ReloadData();

    }

    public void LoadAirIntakeTuning()
    {
        // Same pattern for the air intake category, with selectedAirIntakePerf as the owned
        // position.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedAirIntakePerf;

        for (int i = 0; i < PersistentData.Instance.airIntakePerformances.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            newData.index = i;
            newData.itemName = PersistentData.Instance.airIntakePerformances[i].name;

            // The equipped owned air intake's indexPerf picks the highlighted catalog row.
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedAirIntakePerformances[menuManager.originalIndex].indexPerf == i)
            {
                newData.Selected = true;
            }

            newData.isItemOwned = IsAirIntakePerfOwned(i);
            newData.itemPrice = PersistentData.Instance.airIntakePerformances[i].cost;

            _data.Add(newData);
        }

        myScroller.ReloadData();

    }

    public void LoadExhaustTuning()
    {
        // Same pattern for exhausts, with selectedExhaustPerf as the owned position.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedExhaustPerf;

        for (int i = 0; i < PersistentData.Instance.exhaustPerformances.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            newData.index = i;
            newData.itemName = PersistentData.Instance.exhaustPerformances[i].name;

            // The equipped owned exhaust's indexPerf picks the highlighted catalog row.
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedExhaustPerformances[menuManager.originalIndex].indexPerf == i)
            {
                newData.Selected = true;
            }

            newData.isItemOwned = IsExhaustPerfOwned(i);
            newData.itemPrice = PersistentData.Instance.exhaustPerformances[i].cost;

            _data.Add(newData);
        }

        myScroller.ReloadData();
    }

    public void LoadShiftTimeTuning()
    {
        // Same pattern for shift time, with selectedShiftTimePerf as the owned position.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedShiftTimePerf;

        for (int i = 0; i < PersistentData.Instance.shiftTimePerformances.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            newData.index = i;
            newData.itemName = PersistentData.Instance.shiftTimePerformances[i].name;

            // The equipped owned shift time entry's indexPerf picks the highlighted catalog row.
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedShiftTimePerformances[menuManager.originalIndex].indexPerf == i)
            {
                newData.Selected = true;
            }

            newData.isItemOwned = IsShiftTimePerfOwned(i);
            newData.itemPrice = PersistentData.Instance.shiftTimePerformances[i].cost;

            _data.Add(newData);
        }

        myScroller.ReloadData();
    }

    public void LoadWeightReductionTuning()
    {
        // Same pattern for weight reduction, with selectedWeightRedPerf as the owned position.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedWeightRedPerf;

        for (int i = 0; i < PersistentData.Instance.weightRedPerformances.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            newData.index = i;
            newData.itemName = PersistentData.Instance.weightRedPerformances[i].name;

            // The equipped owned weight reduction entry's indexPerf picks the highlighted catalog
            // row.
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedWeightRedPerformances[menuManager.originalIndex].indexPerf == i)
            {
                newData.Selected = true;
            }

            newData.isItemOwned = IsWeightRedPerfOwned(i);
            newData.itemPrice = PersistentData.Instance.weightRedPerformances[i].cost;

            _data.Add(newData);
        }

        myScroller.ReloadData();
    }

    public void LoadSuspHeightTuning()
    {
        // Same pattern for suspension height, with selectedSuspHeightPerf as the owned position.
        menuManager.originalIndex = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedSuspHeightPerf;

        for (int i = 0; i < PersistentData.Instance.suspHeightPerformances.Length; i++)
        {
            ItemScrollerData newData = new ItemScrollerData();

            newData.index = i;
            newData.itemName = PersistentData.Instance.suspHeightPerformances[i].name;

            // The equipped owned suspension entry's indexPerf picks the highlighted catalog row.
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedSuspHeightPerformances[menuManager.originalIndex].indexPerf == i)
            {
                newData.Selected = true;
            }

            newData.isItemOwned = IsSuspHeightPerfOwned(i);
            newData.itemPrice = PersistentData.Instance.suspHeightPerformances[i].cost;

            _data.Add(newData);
        }

        myScroller.ReloadData();
    }

    /// <summary>
    /// Handles a click on a row. index is the catalog index (-1 for the turbo Disabled row), and
    /// isItemOwned and itemPrice come from the row. The per-mode Change call runs for owned and
    /// unowned items alike, but the stored selected* fields change only for owned ones. The mode's
    /// shopping list slot is filled for an unowned item and emptied for an owned one, and then the
    /// total is rebuilt from all slots.
    /// </summary>
    public void ItemClicked(int index, bool isItemOwned, int itemPrice)
    {
        // Converts the catalog index to a row index for UpdateCellView: a click on turbo catalog 2
        // gives row 3, and the Disabled row (-1) gives row 0.
        if (PersistentData.Instance.selectMode == SelectMode.turboSelection)
        {
            selectedDataIndex = index + 1;
        }
        else
        {
            selectedDataIndex = index;
        }

        // Only the clicked row keeps Selected. In turbo mode row i stands for catalog index i - 1,
        // so a click on -1 highlights row 0.
        for (int i = 0; i < _data.Count; i++)
        {
            if (PersistentData.Instance.selectMode == SelectMode.turboSelection)
            {
                _data[i].Selected = (index == i - 1) ? true : false;
            }
            else
            {
                _data[i].Selected = (index == i) ? true : false;
            }
        }

        // The total is rebuilt from every slot at the end, so it starts at zero here. lockedItem
        // and isSelectionChanged are cleared so that only this click's case can raise them.
        PersistentData.Instance.totalItemsPrice = 0;
        menuManager.lockedItem = false;
        menuManager.isSelectionChanged = false;

        // Each case below points this at the ItemData slot for its mode: 0 vinyl, 1 body colour, 2
        // rims, 3 rim colours, 4 tires, and 5 for all performance upgrades.
        GameObject shoppingListObject = null;

        switch (PersistentData.Instance.selectMode)
        {
            case SelectMode.vinylSelection:
                // ChangeVinyl runs whether or not the vinyl is owned. Only the owned branch below
                // changes the stored selection.
                PersistentData.Instance.ChangeVinyl(index, PersistentData.Instance.selectedVehicle);
                PersistentData.Instance.isVinylOwned = isItemOwned;

                // The parent of slot 0 is activated in the cosmetic modes and deactivated in the
                // performance modes below.
                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(true);

                // Finds the owned position whose indexVinyl equals the clicked catalog index,
                // stores it in selectedVinyl and compares it with originalIndex from load time.
                // Example: owned catalog indices {4, 9} and a click on 9 give selectedVinyl 1;
                // with originalIndex 0 that counts as a change, and with originalIndex -1 (body
                // colour paint) it always does.
                if (isItemOwned)
                {
                    for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedVinyls.Length; i++)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedVinyls[i].indexVinyl == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedVinyl = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }

                    // Switching the paint to the vinyl is what later loads read to rebuild
                    // originalIndex and the highlight. An unowned vinyl leaves the flag unchanged.
                    PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.isLastSelectionBodyColor = false;
                }

                shoppingListObject = menuManager.itemShoppingLists[0];

                // A vinyl and a body colour exclude each other. Clicking a vinyl therefore drops a
                // pending body colour from slot 1, and its price leaves the total rebuilt below.
                if (menuManager.itemShoppingLists[1].activeSelf)
                {
                    ItemData itemListData = menuManager.itemShoppingLists[1].GetComponent<ItemData>();
                    itemListData.price = 0;
                    itemListData.index = 0;
                    menuManager.itemShoppingLists[1].SetActive(false);
                }

                break;
            case SelectMode.bodyColorSelection:
                // Mirror of the vinyl case, using owned body colours and selectedBodyColor.
                PersistentData.Instance.ChangeBodyColor(index, PersistentData.Instance.selectedVehicle);
                PersistentData.Instance.isBodyColorOwned = isItemOwned;

                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(true);

                // Stores the owned body colour position and flags a change against originalIndex,
                // which is -1 when the paint was a vinyl.
                if (isItemOwned)
                {
                    for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedBodyColors.Length; i++)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedBodyColors[i].indexBodyColor == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedBodyColor = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }

                    // Makes the body colour the current paint, which LoadBodyColors and LoadVynils
                    // read on the next load.
                    PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.isLastSelectionBodyColor = true;
                }

                shoppingListObject = menuManager.itemShoppingLists[1];

                // Clicking a body colour drops a vinyl pending in slot 0 and clears its price and
                // index.
                if (menuManager.itemShoppingLists[0].activeSelf)
                {
                    ItemData itemListData = menuManager.itemShoppingLists[0].GetComponent<ItemData>();
                    itemListData.price = 0;
                    itemListData.index = 0;
                    menuManager.itemShoppingLists[0].SetActive(false);
                }

                break;
            case SelectMode.rimSelection:
                PersistentData.Instance.ChangeRims(index, PersistentData.Instance.selectedVehicle, false);
                PersistentData.Instance.isRimOwned = isItemOwned;

                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(true);

                // Stores the owned position of the clicked rim in selectedRim. This must happen
                // before ResetRimColor, which reads selectedRim.
                if (isItemOwned)
                {
                    for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims.Length; i++)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims[i].indexRim == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedRim = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }
                }

                // For an owned rim this restores the colour saved on the rim just made current.
                // For an unowned rim it applies the catalog rim's default colour.
                ResetRimColor(index, isItemOwned);

                shoppingListObject = menuManager.itemShoppingLists[2];
                break;
            case SelectMode.rimColorSelection:
                PersistentData.Instance.ChangeRimsColor(index);
                PersistentData.Instance.isRimColorOwned = isItemOwned;

                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(true);

                // Locates the clicked catalog colour in the equipped rim's comma list and stores
                // its position as selectedRimColor. originalIndex from LoadRimColors is a position
                // in the same list, so the two compare directly. Example: list "2,5,7" and a click
                // on colour 7 give position 2.
                if (isItemOwned)
                {
                    int indexRim = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedRim;

                    string[] indexColors = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims[indexRim].indexColors.Split(',');

                    int indexColor = int.Parse(indexColors[PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims[indexRim].selectedRimColor]);

                    for (int i = 0; i < indexColors.Length; i++)
                    {
                        if (int.Parse(indexColors[i]) == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims[indexRim].selectedRimColor = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }
                }

                shoppingListObject = menuManager.itemShoppingLists[3];
                break;
            case SelectMode.tireSelection:
                // Same owned lookup as rims, on ownedTires and selectedTire.
                PersistentData.Instance.ChangeTiresCustomization(index, PersistentData.Instance.selectedVehicle);
                PersistentData.Instance.isTireOwned = isItemOwned;

                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(true);

                if (isItemOwned)
                {
                    for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedTires.Length; i++)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedTires[i].indexTire == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedTire = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }
                }

                shoppingListObject = menuManager.itemShoppingLists[4];
                break;
            case SelectMode.engineSelection:
                // The performance modes write ownership to the shared isItemOwned flag rather than
                // to a per-category flag.
                PersistentData.Instance.ChangeEnginePerformance(index, PersistentData.Instance.selectedVehicle);
                PersistentData.Instance.isItemOwned = isItemOwned;

                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(false);

                if (isItemOwned)
                {
                    // Stores the owned position of the clicked engine upgrade and flags a change
                    // when it differs from the position equipped at load time.
                    for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedEnginePerformances.Length; i++)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedEnginePerformances[i].indexPerf == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedEnginePerf = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }
                }
                else
                {
                    // For an unowned upgrade, lockedItem is raised when the catalog index is
                    // greater than the number of owned entries: with 3 owned entries, index 4 is
                    // locked and index 3 is not.
                    if (index > PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedEnginePerformances.Length)
                    {
                        menuManager.lockedItem = true;
                    }
                }

                // In every mode that calls UpdateEngine, the order is: change the upgrade, call
                // UpdateEngine with the menu's drivetrain, then refresh the specs panel.
                PersistentData.Instance.UpdateEngine(menuManager.drivetrain, PersistentData.Instance.selectedVehicle);
                menuManager.carSpecsManager.UpdateCarSpecsPanel(PersistentData.Instance.selectedVehicle);
                // All performance modes share slot 5, so an unowned upgrade clicked in one
                // category overwrites an upgrade pending from another.
                shoppingListObject = menuManager.itemShoppingLists[5];
                break;
            case SelectMode.turboSelection:
                // A real turbo clears the disabled flag before ChangeTurboPerformance runs. For -1
                // the flag is left for the owned branch below to set.
                if (index != -1)
                {
                    PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.isTurboDisabled = false;
                }

                PersistentData.Instance.ChangeTurboPerformance(index, PersistentData.Instance.selectedVehicle);
                PersistentData.Instance.isItemOwned = isItemOwned;

                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(false);

                if (isItemOwned)
                {
                    // Same owned-position lookup as the other upgrades, storing the match in
                    // selectedTurboPerf.
                    for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedTurboPerformances.Length; i++)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedTurboPerformances[i].indexPerf == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedTurboPerf = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }

                    // The Disabled row always arrives here as owned. isSelectionChanged is decided
                    // before the flag is set, so it reports whether the turbo was enabled before
                    // this click.
                    if (index == -1)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.isTurboDisabled == false)
                        {
                            menuManager.isSelectionChanged = true;
                        }

                        PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.isTurboDisabled = true;
                    }
                }
                else
                {
                    // Same lockedItem rule as the engine: the catalog index must exceed the owned
                    // count.
                    if (index > PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedTurboPerformances.Length)
                    {
                        menuManager.lockedItem = true;
                    }
                }

                PersistentData.Instance.UpdateEngine(menuManager.drivetrain, PersistentData.Instance.selectedVehicle);
                menuManager.carSpecsManager.UpdateCarSpecsPanel(PersistentData.Instance.selectedVehicle);
                shoppingListObject = menuManager.itemShoppingLists[5];
                break;
            case SelectMode.firmwareSelection:
                // Firmware follows the engine flow on ownedFirmwarePerformances and
                // selectedFirmwarePerf.
                PersistentData.Instance.ChangeFirmwarePerformance(index, PersistentData.Instance.selectedVehicle);
                PersistentData.Instance.isItemOwned = isItemOwned;

                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(false);

                if (isItemOwned)
                {
                    for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedFirmwarePerformances.Length; i++)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedFirmwarePerformances[i].indexPerf == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedFirmwarePerf = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }
                }
                else
                {
                    // An unowned firmware is locked when its catalog index is greater than the
                    // owned count.
                    if (index > PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedFirmwarePerformances.Length)
                    {
                        menuManager.lockedItem = true;
                    }
                }

                PersistentData.Instance.UpdateEngine(menuManager.drivetrain, PersistentData.Instance.selectedVehicle);
                menuManager.carSpecsManager.UpdateCarSpecsPanel(PersistentData.Instance.selectedVehicle);
                shoppingListObject = menuManager.itemShoppingLists[5];
                break;
            case SelectMode.airIntakeSelection:
                // Air intake follows the engine flow on ownedAirIntakePerformances and
                // selectedAirIntakePerf.
                PersistentData.Instance.ChangeAirIntakePerformance(index, PersistentData.Instance.selectedVehicle);
                PersistentData.Instance.isItemOwned = isItemOwned;

                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(false);

                if (isItemOwned)
                {
                    for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedAirIntakePerformances.Length; i++)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedAirIntakePerformances[i].indexPerf == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedAirIntakePerf = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }
                }
                else
                {
                    // An unowned air intake is locked when its catalog index is greater than the
                    // owned count.
                    if (index > PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedAirIntakePerformances.Length)
                    {
                        menuManager.lockedItem = true;
                    }
                }

                PersistentData.Instance.UpdateEngine(menuManager.drivetrain, PersistentData.Instance.selectedVehicle);
                menuManager.carSpecsManager.UpdateCarSpecsPanel(PersistentData.Instance.selectedVehicle);
                shoppingListObject = menuManager.itemShoppingLists[5];
                break;
            case SelectMode.exhaustSelection:
                // Exhaust follows the engine flow on ownedExhaustPerformances and
                // selectedExhaustPerf.
                PersistentData.Instance.ChangeExhaustPerformance(index, PersistentData.Instance.selectedVehicle);
                PersistentData.Instance.isItemOwned = isItemOwned;

                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(false);

                if (isItemOwned)
                {
                    for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedExhaustPerformances.Length; i++)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedExhaustPerformances[i].indexPerf == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedExhaustPerf = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }
                }
                else
                {
                    // An unowned exhaust is locked when its catalog index is greater than the
                    // owned count.
                    if (index > PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedExhaustPerformances.Length)
                    {
                        menuManager.lockedItem = true;
                    }
                }

                PersistentData.Instance.UpdateEngine(menuManager.drivetrain, PersistentData.Instance.selectedVehicle);
                menuManager.carSpecsManager.UpdateCarSpecsPanel(PersistentData.Instance.selectedVehicle);
                shoppingListObject = menuManager.itemShoppingLists[5];
                break;
            case SelectMode.shiftTimeSelection:
                // Shift time follows the engine flow on ownedShiftTimePerformances and
                // selectedShiftTimePerf.
                PersistentData.Instance.ChangeShiftTimePerformance(index, PersistentData.Instance.selectedVehicle);
                PersistentData.Instance.isItemOwned = isItemOwned;

                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(false);

                if (isItemOwned)
                {
                    for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedShiftTimePerformances.Length; i++)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedShiftTimePerformances[i].indexPerf == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedShiftTimePerf = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }
                }
                else
                {
                    // An unowned shift time upgrade is locked when its catalog index is greater
                    // than the owned count.
                    if (index > PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedShiftTimePerformances.Length)
                    {
                        menuManager.lockedItem = true;
                    }
                }

                PersistentData.Instance.UpdateEngine(menuManager.drivetrain, PersistentData.Instance.selectedVehicle);
                menuManager.carSpecsManager.UpdateCarSpecsPanel(PersistentData.Instance.selectedVehicle);
                shoppingListObject = menuManager.itemShoppingLists[5];
                break;
            case SelectMode.weightRedSelection:
                // Weight reduction uses the same owned lookup and lock rule.
                PersistentData.Instance.ChangeWeightRedPerformance(index, PersistentData.Instance.selectedVehicle);
                PersistentData.Instance.isItemOwned = isItemOwned;

                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(false);

                if (isItemOwned)
                {
                    for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedWeightRedPerformances.Length; i++)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedWeightRedPerformances[i].indexPerf == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedWeightRedPerf = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }
                }
                else
                {
                    if (index > PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedWeightRedPerformances.Length)
                    {
                        menuManager.lockedItem = true;
                    }
                }

                // This mode refreshes only the specs panel; UpdateEngine is not called.
                menuManager.carSpecsManager.UpdateCarSpecsPanel(PersistentData.Instance.selectedVehicle);
                shoppingListObject = menuManager.itemShoppingLists[5];
                break;
            case SelectMode.suspHeightSelection:
                // Suspension height uses the same owned lookup and lock rule.
                PersistentData.Instance.ChangeSuspHeightPerformance(index, PersistentData.Instance.selectedVehicle);
                PersistentData.Instance.isItemOwned = isItemOwned;

                menuManager.itemShoppingLists[0].transform.parent.gameObject.SetActive(false);

                if (isItemOwned)
                {
                    for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedSuspHeightPerformances.Length; i++)
                    {
                        if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedSuspHeightPerformances[i].indexPerf == index)
                        {
                            PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedSuspHeightPerf = i;

                            if (menuManager.originalIndex != i)
                            {
                                menuManager.isSelectionChanged = true;
                            }
                        }
                    }
                }
                else
                {
                    if (index > PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedSuspHeightPerformances.Length)
                    {
                        menuManager.lockedItem = true;
                    }
                }

                // This mode neither calls UpdateEngine nor refreshes the specs panel.
                shoppingListObject = menuManager.itemShoppingLists[5];
                break;
        }

        // itemData is fetched before the branch below, so it stays usable after shoppingListObject
        // is set to null. Its mode records which category the slot's pending item belongs to,
        // which matters for the shared slot 5.
        ItemData itemData = shoppingListObject.GetComponent<ItemData>();
        itemData.mode = PersistentData.Instance.selectMode;

        // An unowned item writes its price into the slot's price label and its catalog index into
        // ItemData, and shows both the panel and the slot. An owned item empties and hides the
        // slot, which also cancels any purchase pending there.
        if (!isItemOwned)
        {
            menuManager.shoppingListPanel.SetActive(true);
            shoppingListObject.SetActive(true);
            shoppingListObject.transform.FindDeepChild("ItemPrice").gameObject.GetComponent<TMPro.TMP_Text>().text = itemPrice.ToString();
            itemData.price = itemPrice;
            itemData.index = index;
        }
        else
        {
            shoppingListObject.SetActive(false);
            shoppingListObject = null;
            itemData.price = 0;
            itemData.index = 0;
        }

        // Rebuilds the total from every slot and shows the panel only while at least one slot is
        // active. Example: a vinyl at 500 and a rim at 300 pending give 800 on the buy button;
        // clicking an owned vinyl afterwards zeroes slot 0 and leaves 300.
        bool activeShoppingList = false;

        for (int i = 0; i < menuManager.itemShoppingLists.Length; i++)
        {
            if (menuManager.itemShoppingLists[i].activeSelf)
            {
                activeShoppingList = true;
            }

            PersistentData.Instance.totalItemsPrice += menuManager.itemShoppingLists[i].GetComponent<ItemData>().price;
        }

        menuManager.shoppingListPanel.SetActive(activeShoppingList);
        menuManager.buyButton.GetComponentInChildren<TMPro.TMP_Text>().text = PersistentData.Instance.totalItemsPrice.ToString();
    }

    /// <summary>
    /// Applies a rim colour after a rim click, where indexRim is the clicked catalog rim. An
    /// unowned rim gets the catalog rim's own indexColor. An owned rim gets the colour saved on the
    /// equipped owned rim, read by position from its comma list as in LoadRimColors.
    /// </summary>
    private void ResetRimColor(int indexRim, bool isItemOwned)
    {
        if (!isItemOwned)
        {
            PersistentData.Instance.ChangeRimsColor(PersistentData.Instance.rims[indexRim].indexColor);
        }
        else
        {
            int indexCustomRim = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedRim;

            int selectedRimColor = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims[indexCustomRim].selectedRimColor;

            string[] indexColors = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims[indexCustomRim].indexColors.Split(',');

            int indexColor = int.Parse(indexColors[selectedRimColor]);

            PersistentData.Instance.ChangeRimsColor(indexColor);
        }

    }

    /// <summary>
    /// Linear scan of the vehicle's owned body colours for a matching catalog index. It returns on
    /// the first match, and an empty owned array yields false.
    /// </summary>
    private bool IsBodyColorOwned(int indexBodyColor)
    {
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedBodyColors.Length; i++)
        {
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedBodyColors[i].indexBodyColor == indexBodyColor)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan over ownedVinyls, matching indexVinyl.
    /// </summary>
    private bool IsVynilOwned(int indexVinyl)
    {
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedVinyls.Length; i++)
        {
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedVinyls[i].indexVinyl == indexVinyl)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan over ownedRims, matching indexRim.
    /// </summary>
    private bool IsRimOwned(int indexRim)
    {
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims.Length; i++)
        {
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims[i].indexRim == indexRim)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks the colour against the comma list of the equipped owned rim only. Each part is parsed
    /// on every call, so a part that is not a number throws a FormatException.
    /// </summary>
    private bool IsRimColorOwned(int indexRimColor)
    {
        string[] indexColors = PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedRims[PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.selectedRim].indexColors.Split(',');

        for (int i = 0; i < indexColors.Length; i++)
        {
            if (int.Parse(indexColors[i]) == indexRimColor)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan over ownedTires, matching indexTire.
    /// </summary>
    private bool IsTireOwned(int indexTire)
    {
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedTires.Length; i++)
        {
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedTires[i].indexTire == indexTire)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The performance checks scan their owned arrays for an entry whose indexPerf equals the
    /// catalog index.
    /// </summary>
    private bool IsEnginePerfOwned(int indexPerf)
    {
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedEnginePerformances.Length; i++)
        {
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedEnginePerformances[i].indexPerf == indexPerf)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan over ownedFirmwarePerformances.
    /// </summary>
    private bool IsFirmwarePerfOwned(int indexPerf)
    {
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedFirmwarePerformances.Length; i++)
        {
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedFirmwarePerformances[i].indexPerf == indexPerf)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan over ownedAirIntakePerformances.
    /// </summary>
    private bool IsAirIntakePerfOwned(int indexPerf)
    {
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedAirIntakePerformances.Length; i++)
        {
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedAirIntakePerformances[i].indexPerf == indexPerf)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan over ownedExhaustPerformances.
    /// </summary>
    private bool IsExhaustPerfOwned(int indexPerf)
    {
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedExhaustPerformances.Length; i++)
        {
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedExhaustPerformances[i].indexPerf == indexPerf)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Called only for catalog indices 0 and up, because LoadTurboTuning sets the Disabled row's
    /// ownership directly.
    /// </summary>
    private bool IsTurboPerfOwned(int indexPerf)
    {
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedTurboPerformances.Length; i++)
        {
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedTurboPerformances[i].indexPerf == indexPerf)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan over ownedShiftTimePerformances.
    /// </summary>
    private bool IsShiftTimePerfOwned(int indexPerf)
    {
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedShiftTimePerformances.Length; i++)
        {
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedShiftTimePerformances[i].indexPerf == indexPerf)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan over ownedWeightRedPerformances.
    /// </summary>
    private bool IsWeightRedPerfOwned(int indexPerf)
    {
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedWeightRedPerformances.Length; i++)
        {
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedWeightRedPerformances[i].indexPerf == indexPerf)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan over ownedSuspHeightPerformances.
    /// </summary>
    private bool IsSuspHeightPerfOwned(int indexPerf)
    {
        for (int i = 0; i < PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedSuspHeightPerformances.Length; i++)
        {
            if (PersistentData.Instance.vehicles[PersistentData.Instance.selectedVehicle].customizations.ownedSuspHeightPerformances[i].indexPerf == indexPerf)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Empties and hides every shopping list slot. totalItemsPrice, shoppingListPanel and the buy
    /// button text are not touched here; ItemClicked rebuilds them on its next run.
    /// </summary>
    public void ResetShoppingLists()
    {
        for (int i = 0; i < menuManager.itemShoppingLists.Length; i++)
        {
            ItemData itemData = menuManager.itemShoppingLists[i].GetComponent<ItemData>();
            itemData.price = 0;
            itemData.index = 0;
            menuManager.itemShoppingLists[i].SetActive(false);
        }
    }

    #region EnhancedScroller Handlers
    /// <summary>
    /// This tells the scroller the number of cells that should have room allocated. This should be the length of your data array.
    /// </summary>
    /// <param name="scroller">The scroller that is requesting the data size</param>
    /// <returns>The number of cells</returns>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // Row count, including the extra Disabled row in turbo mode.
        return _data.Count;
    }

    /// <summary>
    /// This tells the scroller what the size of a given cell will be. For vertical scrollers the cell size
    /// will be the height. For horizontal scrollers the cell size will be the width.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell size</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
    /// <returns>The size of the cell</returns>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row uses the prefab extent measured in Awake, whatever the dataIndex.
        return cellViewSize;
    }

    /// <summary>
    /// Gets the cell to be displayed.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
    /// <param name="cellIndex">The index of the list. This will likely be different from the dataIndex if the scroller is looping</param>
    /// <returns>The cell for the scroller to use</returns>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // request a recycled cell of the type we need from the scroller and then set the data.
        ItemCellView cellView = scroller.GetCellView(itemCellViewPrefab) as ItemCellView;
        // The callback and menu manager are assigned on every request because the scroller hands
        // back recycled views. ItemScrollerData is a class, as the Selected assignment through the
        // list indexer in ItemClicked shows, so SetData gets the same row object that ItemClicked
        // and UpdateCellView later change.
        cellView.cellClicked = ItemClicked;
        cellView.menuManager = menuManager;
        cellView.SetData(_data[dataIndex]);

        return cellView;
    }
    #endregion

    /// <summary>
    /// Runs after a purchase attempt and acts only when menuManager.isBuyItemsSuccessful is set. It
    /// hides the shopping list panel, marks the last clicked row owned and rebuilds the cells. The
    /// scroll position is saved before ReloadData and written back after it so the visible rows
    /// stay in place.
    /// </summary>
    public void UpdateCellView()
    {
        if (menuManager.isBuyItemsSuccessful)
        {
            menuManager.shoppingListPanel.SetActive(false);
            float scroll = myScroller.ScrollPosition;
            // selectedDataIndex is a row index, so in turbo mode this marks row k + 1 for catalog
            // turbo k. Only the row clicked last is marked, even when several slots were bought
            // together.
            _data[selectedDataIndex].isItemOwned = true;
            myScroller.ReloadData();
            myScroller.ScrollPosition = scroll;
        }
    }
}
