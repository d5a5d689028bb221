/*
 * Partial view-model members that react to item-type selections and supply organization-dependent
 * field captions. Each item-type setter stores the choice and, for a positive ItemTypeID, loads
 * that type's standards and linked manufacturers from the local SQLite database into the lists for
 * its own form. It then adjusts the matching current item's ManufacturerId and StandardId. The
 * setters share the static Globals organization and the current-item fields of the view model.
 * Some also call UpdateCategoryFromItemType, LoadStandardsForItemType and UpdateStandardList to
 * refresh related state.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Properties;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SQLite = Zentanor.CodeBlocks.SQLiteManager.SQLite;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Caption for the item-type field. One specific organization name, compared after
        /// upper-casing, gets the description wording. Any other name, or no current organization
        /// (the null-conditional chain yields null and falls to the discard arm), gets the
        /// item-type wording.
        /// </summary>
        public string ItemTypeOrDescriptionHint =>
         Globals.CurrentOrganization?.Organization?.ToUpper() switch
         {
             "PRINOVIA LLC" => "Item Description*",
             _ => "Item Type*"
         };

        /// <summary>
        /// Same organization switch as above, choosing the caption for the lighting field.
        /// </summary>
        public string LightingTypeHint =>
            Globals.CurrentOrganization?.Organization?.ToUpper() switch
            {
                "PRINOVIA LLC" => "Lighting Type",
                _ => "Illumination/Installation"
            };

        /// <summary>
        /// Same organization switch, choosing the caption for the inspection-method field.
        /// </summary>
        public string InspectionMethodHint =>
            Globals.CurrentOrganization?.Organization?.ToUpper() switch
            {
                "PRINOVIA LLC" => "Inspection Method",
                _ => "Detection Media / Contrast Media"
            };

        /// <summary>
        /// Same organization switch, choosing the caption for the inspection-type field.
        /// </summary>
        public string InspectionTypeHint =>
            Globals.CurrentOrganization?.Organization?.ToUpper() switch
            {
                "PRINOVIA LLC" => "Inspection Type",
                _ => "Technique"
            };

        /// <summary>
        /// Same organization switch, choosing the caption for the type field.
        /// </summary>
        public string TypeHint =>
            Globals.CurrentOrganization?.Organization?.ToUpper() switch
            {
                "PRINOVIA LLC" => "Weld Process",
                _ => "Type"
            };

        /// <summary>
        /// Computed only from the selected type's Name and has no backing field, so the view learns
        /// of changes only through the OnPropertyChanged call at the end of the SelectedItemType
        /// setter. The three names match the cases of the crane-media switch in that setter.
        /// </summary>
        public bool IsCraneMediaVisible
        {
            get
            {
                return SelectedItemType != null &&
                       (SelectedItemType.Name == "Bridge and Gantry Crane" ||
                        SelectedItemType.Name == "Lattice Boom Pedestal Crane" ||
                        SelectedItemType.Name == "Knuckle Boom Crane");
            }
        }

        /// <summary>
        /// Main item-type selection, driving manufacturers, several standards lists, category and
        /// crane media for CurrentItem.
        /// </summary>
        public ItemTypeModel SelectedItemType
        {
            get => _selectedItemType;
            set
            {
                // The return value is not checked, so all loading below runs again even when the
                // same type is set twice.
                SetProperty(ref _selectedItemType, value);
                // A null value, or an ItemTypeID of zero or less, skips all loading and leaves the
                // lists as they were. Only the visibility notification at the end still fires.
                if (value != null && value.ItemTypeID > 0)
                {
                    // Manufacturers come from two kinds of rows. Rows with a nonzero ManufactureId
                    // are linked through item_type_manufacturer.manufacturerid, while rows with
                    // ManufactureId 0 are linked by their local Id through LocalManId. The name
                    // column is built as name(address), so a row with an empty address ends in
                    // "()", which the loop below removes.
                    var query = $"SELECT DISTINCT \r\n                                ManufactureId, \r\n                                manufacturename || '(' || address || ')' AS ManufactureName, \r\n                                Address, \r\n                                ItemtypeId, \r\n                                SyncId, \r\n                                IsUpdated, \r\n                                IsDeleted, \r\n                                Id \r\n                             FROM manufacturer \r\n                             WHERE (ManufactureId != 0 AND ManufactureId IN \r\n                                      (SELECT manufacturerid \r\n                                       FROM item_type_manufacturer \r\n                                       WHERE itemtypeid = {value.ItemTypeID}))\r\n                                   OR (ManufactureId = 0 AND Id IN \r\n                                       (SELECT LocalManId \r\n                                        FROM item_type_manufacturer \r\n                                        WHERE itemtypeid = '{value.ItemTypeID}'))";

                    // Standards for the type, sorted by name for the rope-access list.
                    List<StandardModel> dt = new Standards().Get(new StandardModel() { ItemtypeID = value.ItemTypeID });
                    StandardsRopeAccess = dt.OrderBy(x => x.Name).ToList();

                    // The container list is refreshed only when a selected category has CategoryId
                    // 1051; otherwise it keeps its earlier contents.
                    if (SelectedCategories != null && SelectedCategories.Any(c => c.CategoryId == 1051))
                    {
                        List<StandardModel> standardsContainer = new Standards().Get(new StandardModel()
                        {
                            ItemtypeID = value.ItemTypeID
                        });

                        StandardsContainer = standardsContainer.OrderBy(x => x.Name).ToList();
                    }

                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", query);

                    // Strips the empty brackets: "Hoist()" becomes "Hoist", while "Hoist(Dock 4)"
                    // is left unchanged. In SQLite, concatenating a NULL address gives a NULL
                    // name, and the IsNullOrEmpty check skips that row.
                    foreach (var manufacturer in Manufacturers)
                    {
                        if (!string.IsNullOrEmpty(manufacturer.ManufactureName) && manufacturer.ManufactureName.Contains("()"))
                            manufacturer.ManufactureName = manufacturer.ManufactureName.Replace("()", "").Trim();
                    }

                    // Main standards list, newest first by CreatedOn.
                    List<StandardModel> stds = new Standards().Get(new StandardModel()
                    {
                        ItemtypeID = value.ItemTypeID == 0 ? value.Id : value.ItemTypeID
                    });
                    Standards = stds.OrderByDescending(x => x.CreatedOn).ToList();

                    // Compares against the item's type before it may be changed further down. When
                    // the type differs, the stored manufacturer and standard belong to the old
                    // type and are reset to 0.
                    if (CurrentItem != null && value.ItemTypeID != CurrentItem.ItemType)
                    {
                        CurrentItem.ManufacturerId = 0;
                        CurrentItem.StandardId = 0;
                    }
                    // Runs after the lists are loaded and before the category check below, which
                    // reads SelectedCategories and CurrentCategory.
                    UpdateCategoryFromItemType();

                    // Only when both the winch and the crane inspection categories are selected is
                    // the item moved to the new type and to CurrentCategory, and given the first
                    // subcategory of that category. If that category has no subcategories, the
                    // item keeps its old SubCategoryId, and CurrentSubCategory is still synced to
                    // it.
                    if (SelectedCategories != null && SelectedCategories.Any(c => c.CategoryName == "Winch Inspection") && SelectedCategories.Any(c => c.CategoryName == "Crane Inspection") && CurrentItem != null)
                    {
                        CurrentItem.ItemType = value.ItemTypeID;
                        CurrentItem.CategoryId = CurrentCategory;
                        var subCategories = new SubCategory().Get(new SubCategoryModel() { CategoryId = CurrentCategory });
                        if (subCategories != null && subCategories.Any())
                        {
                            CurrentItem.SubCategoryId = subCategories.First().Id;
                        }
                        CurrentSubCategory = CurrentItem.SubCategoryId;
                    }
                    // Each crane name picks its own media source for the display list built for
                    // this item. The when guards send a null CurrentItem to the default arm, which
                    // sets an empty collection, as does any non-crane type.
                    switch (value.Name)
                    {
                        case "Bridge and Gantry Crane" when CurrentItem != null:
                            CraneMedias = DisplayItemHelper.BuildDisplayList(itemType1Medias, value.ItemTypeID, CurrentItem.Id);
                            break;
                        case "Lattice Boom Pedestal Crane" when CurrentItem != null:
                            CraneMedias = DisplayItemHelper.BuildDisplayList(itemType2Medias, value.ItemTypeID, CurrentItem.Id);
                            break;
                        case "Knuckle Boom Crane" when CurrentItem != null:
                            CraneMedias = DisplayItemHelper.BuildDisplayList(itemType3Medias, value.ItemTypeID, CurrentItem.Id);
                            break;
                        default:
                            CraneMedias = new ObservableCollection<DisplayItem>();
                            break;
                    }
                }
                // Sits outside the if, so crane-media visibility is refreshed even for a null or
                // non-positive selection.
                OnPropertyChanged(nameof(IsCraneMediaVisible));
            }
        }

        /// <summary>
        /// Selection for the test-visual lists. Unlike the main setter, it reloads only when
        /// SetProperty reports a real change.
        /// </summary>
        public ItemTypeModel SelectedItemTypeTestVisual
        {
            get => _selectedItemTypeTestVisual;
            set
            {
                if (SetProperty(ref _selectedItemTypeTestVisual, value))
                {
                    if (value != null && value.ItemTypeID > 0)
                    {
                        // The lists are set to null before loading, so bound views drop the old
                        // type's entries while the new ones are queried.
                        ManufacturersListTestVisual = null;
                        StandardsTestVisual = null;
                        SOPs = null;
                        // Same two-branch manufacturer query as the main selection: linked by
                        // ManufactureId, or by local Id through LocalManId.
                        string query = $@"
            SELECT DISTINCT ManufactureId, 
            manufacturename || '(' || address || ')' as ManufactureName, 
            Address, 
            ItemtypeId, 
            SyncId, 
            IsUpdated, 
            IsDeleted, 
            Id 
            FROM manufacturer 
            WHERE (ManufactureId != 0 AND ManufactureId IN 
             (SELECT manufacturerid FROM item_type_manufacturer WHERE itemtypeid = {value.ItemTypeID}))
             OR (ManufactureId = 0 AND Id IN 
              (SELECT LocalManId FROM item_type_manufacturer WHERE itemtypeid = '{value.ItemTypeID}'))";

                        // Manufacturers are assigned before their names are cleaned, so the loop
                        // below edits the objects already held by the list.
                        ManufacturersListTestVisual = SQLite.GetAll<ManufacturerModel>("", query);

                        // Reads the type back through the property, which already holds value, to
                        // fill StandardsTestVisual.
                        LoadStandardsForItemType(SelectedItemTypeTestVisual);

                        // SOPs for the type, sorted by their SOP text.
                        List<SOPModel> SOPList = new SOPDAL().Get(new SOPModel()
                        {
                            ItemtypeId = value.ItemTypeID == 0 ? value.Id : value.ItemTypeID
                        });
                        SOPs = SOPList.OrderBy(x => x.SOP).ToList();

                        foreach (var manufacturer in ManufacturersListTestVisual)
                        {
                            if (!string.IsNullOrEmpty(manufacturer.ManufactureName) && manufacturer.ManufactureName.Contains("()"))
                                manufacturer.ManufactureName = manufacturer.ManufactureName.Replace("()", "").Trim();
                        }
                    }
                    else
                    {
                        // A cleared or non-positive selection gives empty lists rather than null.
                        ManufacturersListTestVisual = new List<ManufacturerModel>();
                        StandardsTestVisual = new List<StandardModel>();
                        SOPs = new List<SOPModel>();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the standards list for the current test-visual type whenever this flag actually
        /// changes. Setting the same value again does nothing.
        /// </summary>
        public bool ShowAllStandards
        {
            get => _showAllStandards;
            set
            {
                if (SetProperty(ref _showAllStandards, value))
                {
                    UpdateStandardList(SelectedItemTypeTestVisual);
                }
            }

        }

        /// <summary>
        /// Selection for the MPI lists and CurrentMpiItem; reloads only on a real change.
        /// </summary>
        public ItemTypeModel SelectedItemTypeMPI
        {
            get => _selectedItemTypeMPI;
            set
            {
                if (SetProperty(ref _selectedItemTypeMPI, value))
                {
                    if (value != null && value.ItemTypeID > 0)
                    {

                        // Both lists are cleared to null first, then refilled below.
                        StandardsMPI = null;
                        ManufacturersListMPI = null;
                        // Standards for the type, ordered newest first by CreatedOn so the first
                        // entry can serve as the default.
                        List<StandardModel> stds = new Standards().Get(new StandardModel()
                        {
                            ItemtypeID = value.ItemTypeID == 0 ? value.Id : value.ItemTypeID
                        });
                        List<StandardModel> orderedStds = stds.OrderByDescending(x => x.CreatedOn).ToList();

                        StandardsMPI = orderedStds;
                        // When the type differs, clearing ManufacturerId and StandardId makes the
                        // next check pick a default standard.
                        if (CurrentMpiItem != null && value.ItemTypeID != CurrentMpiItem.ItemType)
                        {
                            CurrentMpiItem.ManufacturerId = 0;
                            CurrentMpiItem.StandardId = 0;
                        }

                        // Defaults the item to the newest standard when it has none or its type
                        // differs. For example, an item of type 5 moved to type 7 has its
                        // StandardId reset to 0 and then set to type 7's newest standard. An item
                        // already of type 7 with StandardId 12 keeps 12. The item's ItemType
                        // itself is not changed here.
                        if (CurrentMpiItem != null && orderedStds.Any() && (CurrentMpiItem.StandardId == 0 || CurrentMpiItem.ItemType != value.ItemTypeID))
                        {
                            CurrentMpiItem.StandardId = orderedStds.First().StandardID;
                        }

                        // This query matches only on ManufactureId; it has no LocalManId branch
                        // for rows with ManufactureId 0.
                        ManufacturersListMPI = SQLite.GetAll<ManufacturerModel>("", "select DISTINCT ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where manufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + value.ItemTypeID + ")");

                        // Same bracket stripping as the main selection: a name ending in "()"
                        // loses it and is trimmed.
                        foreach (var manufacturer in ManufacturersListMPI)
                        {
                            if (!string.IsNullOrEmpty(manufacturer.ManufactureName) && manufacturer.ManufactureName.Contains("()"))
                            {
                                manufacturer.ManufactureName = manufacturer.ManufactureName.Replace("()", "").Trim();
                            }
                        }
                    }
                    else
                    {
                        // A cleared or non-positive selection gives empty lists rather than null.
                        ManufacturersListMPI = new List<ManufacturerModel>();
                        StandardsMPI = new List<StandardModel>();
                    }
                }
            }
        }

        /// <summary>
        /// Selection for the eddy-current lists and CurrentEddyItem. The SetProperty result is
        /// ignored, so setting the same type again reloads. There is no else branch, so a null or
        /// non-positive type leaves the lists as they were.
        /// </summary>
        public ItemTypeModel SelectedItemTypeEddyCurrent
        {
            get => _selectedItemTypeEddyCurrent;
            set
            {
                SetProperty(ref _selectedItemTypeEddyCurrent, value);
                if (value != null && value.ItemTypeID > 0)
                {
                    // Two-branch query as in the main selection, so local-only manufacturers with
                    // ManufactureId 0 are included through LocalManId.
                    var query = $@"
        select DISTINCT ManufactureId, 
               manufacturename || '(' || address || ')' as ManufactureName, 
               Address, 
               ItemtypeId, 
               SyncId, 
               IsUpdated, 
               IsDeleted, 
               Id 
        from manufacturer 
        where (ManufactureId != 0 and ManufactureId in 
                 (select manufacturerid 
                  from item_type_manufacturer 
                  where itemtypeid = {value.ItemTypeID}))
              or (ManufactureId = 0 and Id in 
                  (select LocalManId 
                   from item_type_manufacturer 
                   where itemtypeid = '{value.ItemTypeID}'))";

                    var stds = new Standards().Get(new StandardModel()
                    {
                        ItemtypeID = value.ItemTypeID == 0 ? value.Id : value.ItemTypeID
                    });
                    var orderedStds = stds.OrderByDescending(x => x.CreatedOn).ToList();

                    StandardsEddyCurrent = orderedStds;
                    // Compares against the item's current ItemType; a different type clears the
                    // old manufacturer and standard.
                    if (CurrentEddyItem != null && value.ItemTypeID != CurrentEddyItem.ItemType)
                    {
                        CurrentEddyItem.ManufacturerId = 0;
                        CurrentEddyItem.StandardId = 0;
                    }

                    // Same rule as the MPI setter: fill in the newest standard only when the item
                    // has none or its type differs, and otherwise keep the chosen one.
                    if (CurrentEddyItem != null && orderedStds.Any() && (CurrentEddyItem.StandardId == 0 || CurrentEddyItem.ItemType != value.ItemTypeID))
                    {
                        CurrentEddyItem.StandardId = orderedStds.First().StandardID;
                    }

                    ManufacturersListEddyCurrent = SQLite.GetAll<ManufacturerModel>("", query);

                    foreach (var manufacturer in ManufacturersListEddyCurrent)
                    {
                        if (!string.IsNullOrEmpty(manufacturer.ManufactureName) && manufacturer.ManufactureName.Contains("()"))
                            manufacturer.ManufactureName = manufacturer.ManufactureName.Replace("()", "").Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Selection for the DyePen lists and CurrentDyePenItem. It reloads on every set and uses
        /// the ManufactureId-only query.
        /// </summary>
        public ItemTypeModel SelectedItemTypeDyePen
        {
            get => _selectedItemTypeDyePen;
            set
            {
                SetProperty(ref _selectedItemTypeDyePen, value);
                if (value != null && value.ItemTypeID > 0)
                {

                    List<StandardModel> stds = new Standards().Get(new StandardModel()
                    {
                        ItemtypeID = value.ItemTypeID == 0 ? value.Id : value.ItemTypeID
                    });
                    List<StandardModel> orderedStds = stds.OrderByDescending(x => x.CreatedOn).ToList();
                    StandardsDyePen = orderedStds;
                    // A type change clears the old manufacturer and standard before the default
                    // below is applied.
                    if (CurrentDyePenItem != null && value.ItemTypeID != CurrentDyePenItem.ItemType)
                    {
                        CurrentDyePenItem.ManufacturerId = 0;
                        CurrentDyePenItem.StandardId = 0;
                    }

                    // Same keep-or-default rule as the MPI setter.
                    if (CurrentDyePenItem != null && orderedStds.Any() && (CurrentDyePenItem.StandardId == 0 || CurrentDyePenItem.ItemType != value.ItemTypeID))
                    {
                        CurrentDyePenItem.StandardId = orderedStds.First().StandardID;
                    }

                    // Matches only on ManufactureId, like the MPI query.
                    ManufacturersListDyePen = SQLite.GetAll<ManufacturerModel>("", "select DISTINCT ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where manufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + value.ItemTypeID + ")");

                    foreach (var manufacturer in ManufacturersListDyePen)
                    {
                        if (!string.IsNullOrEmpty(manufacturer.ManufactureName) && manufacturer.ManufactureName.Contains("()"))
                            manufacturer.ManufactureName = manufacturer.ManufactureName.Replace("()", "").Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Selection for the visual lists and CurrentVisualItem. It follows the same flow, but its
        /// standard rule differs from the MPI setter.
        /// </summary>
        public ItemTypeModel SelectedVisualItemType
        {
            get => _selectedVisualItemType;
            set
            {
                SetProperty(ref _selectedVisualItemType, value);
                if (value != null && value.ItemTypeID > 0)
                {
                    List<StandardModel> stds = new Standards().Get(new StandardModel()
                    {
                        ItemtypeID = value.ItemTypeID == 0 ? value.Id : value.ItemTypeID
                    });
                    List<StandardModel> orderedStds = stds.OrderByDescending(x => x.CreatedOn).ToList();

                    StandardsVisual = orderedStds;
                    // A type change clears the old manufacturer and standard.
                    if (CurrentVisualItem != null && value.ItemTypeID != CurrentVisualItem.ItemType)
                    {
                        CurrentVisualItem.ManufacturerId = 0;
                        CurrentVisualItem.StandardId = 0;
                    }

                    // Unlike the MPI and Rejected setters, any existing StandardId is overwritten
                    // with the newest standard whenever the type has standards, even when the type
                    // is unchanged. When the type has no standards, the item keeps its StandardId,
                    // or 0 after the reset above.
                    if (CurrentVisualItem != null && orderedStds.Any())
                    {
                        CurrentVisualItem.StandardId = orderedStds.First().StandardID;
                    }

                    // Matches only on ManufactureId, like the MPI query.
                    ManufacturersListVisual = SQLite.GetAll<ManufacturerModel>("", "select DISTINCT ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where manufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + value.ItemTypeID + ")");

                    foreach (var manufacturer in ManufacturersListVisual)
                    {
                        if (!string.IsNullOrEmpty(manufacturer.ManufactureName) && manufacturer.ManufactureName.Contains("()"))
                            manufacturer.ManufactureName = manufacturer.ManufactureName.Replace("()", "").Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as SelectedVisualItemType, applied to the UltraSonic lists and
        /// CurrentUltraSonicItem.
        /// </summary>
        public ItemTypeModel SelectedUltraSonicItemType
        {
            get => _selectedUltraSonicItemType;
            set
            {
                SetProperty(ref _selectedUltraSonicItemType, value);
                if (value != null && value.ItemTypeID > 0)
                {
                    List<StandardModel> stds = new Standards().Get(new StandardModel()
                    {
                        ItemtypeID = value.ItemTypeID == 0 ? value.Id : value.ItemTypeID
                    });
                    List<StandardModel> orderedStds = stds.OrderByDescending(x => x.CreatedOn).ToList();
                    StandardsUltraSonic = orderedStds;
                    // A type change clears the old manufacturer and standard.
                    if (CurrentUltraSonicItem != null && value.ItemTypeID != CurrentUltraSonicItem.ItemType)
                    {
                        CurrentUltraSonicItem.ManufacturerId = 0;
                        CurrentUltraSonicItem.StandardId = 0;
                    }

                    // Also overwrites StandardId with the newest standard whenever any exist,
                    // regardless of the item's previous choice.
                    if (CurrentUltraSonicItem != null && orderedStds.Any())
                    {
                        CurrentUltraSonicItem.StandardId = orderedStds.First().StandardID;
                    }

                    // Matches only on ManufactureId, like the MPI query.
                    ManufacturersListUltraSonic = SQLite.GetAll<ManufacturerModel>("", "select DISTINCT ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where manufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + value.ItemTypeID + ")");

                    foreach (var manufacturer in ManufacturersListUltraSonic)
                    {
                        if (!string.IsNullOrEmpty(manufacturer.ManufactureName) && manufacturer.ManufactureName.Contains("()"))
                            manufacturer.ManufactureName = manufacturer.ManufactureName.Replace("()", "").Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Selection for the Rejected lists and CurrentRejectedItem. It follows the eddy-current
        /// pattern: it reloads on every set, has no else branch and uses the two-branch
        /// manufacturer query.
        /// </summary>
        public ItemTypeModel SelectedItemTypeRejected
        {
            get => _selectedItemTypeRejected;
            set
            {
                SetProperty(ref _selectedItemTypeRejected, value);
                if (value != null && value.ItemTypeID > 0)
                {
                    var query = $@"
        select DISTINCT ManufactureId, 
               manufacturename || '(' || address || ')' as ManufactureName, 
               Address, 
               ItemtypeId, 
               SyncId, 
               IsUpdated, 
               IsDeleted, 
               Id 
        from manufacturer 
        where (ManufactureId != 0 and ManufactureId in 
                 (select manufacturerid 
                  from item_type_manufacturer 
                  where itemtypeid = {value.ItemTypeID}))
              or (ManufactureId = 0 and Id in 
                  (select LocalManId 
                   from item_type_manufacturer 
                   where itemtypeid = '{value.ItemTypeID}'))";

                    List<StandardModel> stds = new Standards().Get(new StandardModel()
                    {
                        ItemtypeID = value.ItemTypeID == 0 ? value.Id : value.ItemTypeID
                    });
                    List<StandardModel> orderedStds = stds.OrderByDescending(x => x.CreatedOn).ToList();

                    StandardsRejected = orderedStds;
                    // A type change clears the old manufacturer and standard.
                    if (CurrentRejectedItem != null && value.ItemTypeID != CurrentRejectedItem.ItemType)
                    {
                        CurrentRejectedItem.ManufacturerId = 0;
                        CurrentRejectedItem.StandardId = 0;
                    }

                    // Same keep-or-default rule as the MPI setter: an existing StandardId survives
                    // when the type is unchanged.
                    if (CurrentRejectedItem != null && orderedStds.Any() && (CurrentRejectedItem.StandardId == 0 || CurrentRejectedItem.ItemType != value.ItemTypeID))
                    {
                        CurrentRejectedItem.StandardId = orderedStds.First().StandardID;
                    }

                    // Manufacturers are loaded last, after the standards and the item's defaults
                    // are settled, and then have empty "()" removed from their names.
                    ManufacturersListRejected = SQLite.GetAll<ManufacturerModel>("", query);

                    foreach (var manufacturer in ManufacturersListRejected)
                    {
                        if (!string.IsNullOrEmpty(manufacturer.ManufactureName) && manufacturer.ManufactureName.Contains("()"))
                            manufacturer.ManufactureName = manufacturer.ManufactureName.Replace("()", "").Trim();
                    }
                }
            }
        }
    }
}
