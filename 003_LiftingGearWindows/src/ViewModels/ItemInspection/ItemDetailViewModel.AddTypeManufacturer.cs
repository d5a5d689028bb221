/*
 * Handles the item detail screen's picture removal and its "add" popups for inspection units, item
 * types, manufacturers and suspect areas. Each add command builds a fresh view model, hooks its
 * OnCompleted event, sets it as the dialog's DataContext and calls ShowDialog, which blocks until
 * the dialog closes. The completion handlers switch to the UI dispatcher, close the dialog and
 * reload the matching lookup list from SQLite so bound controls show the new row. CurrentCategory
 * is shared state that decides which per-category collection or selected item type is read or
 * replaced, and the item type and manufacturer commands can set it before the reload runs.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        #region Commands
        /// <summary>
        /// Removes the picture whose PicturePath equals obj.ToString(); only the first match is
        /// removed if several share a path, and an unmatched path leaves the collection untouched.
        /// </summary>
        public void ExecuteRemoveCranePicCommand(object obj)
        {
            string PicturePath = obj.ToString();

            var picToRemove = CurrentItem.InspectionItemPictures.FirstOrDefault(p => p.PicturePath == PicturePath);

            if (picToRemove != null)
            {
                // A PictureId above zero means the picture already has a stored row, so the row is
                // deleted through DeleteSync first; the picture leaves the collection only when
                // the delete reports more than zero rows, so a failed delete keeps it visible.
                if (picToRemove.PictureId > 0)
                {
                    InspectionItemPictures objInspectionItemPictures = new InspectionItemPictures();
                    int isDeleted = objInspectionItemPictures.DeleteSync(new List<InspectionItemPicturesModel> { picToRemove });
                    if (isDeleted > 0)
                    {
                        CurrentItem.InspectionItemPictures.Remove(picToRemove);
                        // Subscribers are told about the removed picture, passed as sender with
                        // null event data; this only happens for stored pictures, not for unsaved
                        // ones.
                        OnItemSynced?.Invoke(picToRemove, null);
                    }
                }
                else
                {
                    // A PictureId of zero or less was never stored, so dropping it from the
                    // in-memory collection is all that is needed.
                    CurrentItem.InspectionItemPictures.Remove(picToRemove);
                }
            }
        }
        /// <summary>
        /// Opens the UFI unit dialog with a new InspectionUnitViewModel seeded with the first
        /// selected category, or null when none is selected. The dialog is kept in the
        /// unitDialogUFI field rather than a local.
        /// </summary>
        private void ExecuteInsepctionUnitUFIAddCommand(object obj)
        {
            unitDialogUFI = new frmUFIUnitAddDialog();

            InspectionUnitViewModel VM = new InspectionUnitViewModel();
            VM.SelectedCategory = SelectedCategories.FirstOrDefault();
            // Removing the handler before adding it keeps it attached exactly once; on a freshly
            // created view model the removal has no effect.
            VM.OnCompleted -= UnitViewModel_OnCompleted;
            VM.OnCompleted += UnitViewModel_OnCompleted;
            unitDialogUFI.DataContext = VM;
            unitDialogUFI.ShowDialog();
        }

        /// <summary>
        /// Same flow as the UFI command, but with the eddy current dialog held in
        /// unitDialogEddyCurrent; both dialogs report back through the shared
        /// UnitViewModel_OnCompleted handler.
        /// </summary>
        private void ExecuteInsepctionUnitEddyCurrentAddCommand(object obj)
        {
            unitDialogEddyCurrent = new frmEddyCurrentInspectionUnitAddDialog();

            InspectionUnitViewModel VM = new InspectionUnitViewModel();
            VM.SelectedCategory = SelectedCategories.FirstOrDefault();
            VM.OnCompleted -= UnitViewModel_OnCompleted;
            VM.OnCompleted += UnitViewModel_OnCompleted;
            unitDialogEddyCurrent.DataContext = VM;
            unitDialogEddyCurrent.ShowDialog();
        }
        /// <summary>
        /// Opens the add-item-type dialog for the first selected category and, once it completes,
        /// reloads the item type list that belongs to CurrentCategory.
        /// </summary>
        private void ExecuteAddNewItemTypeCommand(object obj)
        {
            // crntCat becomes the first selected category's id, or stays 0 when no category is
            // selected.
            int crntCat = 0;
            if (SelectedCategories != null && SelectedCategories.Count > 0)
            {
                var selectedCat = SelectedCategories.FirstOrDefault();
                crntCat = selectedCat.CategoryId;
            }
            ItemTypePopup = new frmAddEditItemType();

            // The Where filter finds the same first category again, so the view model receives
            // that category, or null when the list is empty.
            var VM = new ItemTypeViewModel(SelectedCategories.Where(x => x.CategoryId == crntCat).FirstOrDefault());
            // Both the view model's current model and its popup item type are flagged IsNew so the
            // dialog treats the entry as a new record.
            VM.CurrentModel.IsNew = true;
            VM.PopupModel.ItemType.IsNew = true;
            // The view model signals failure with a null sender, which shows a message box; any
            // other sender triggers the list reload below.
            VM.OnCompleted += (sender, e) =>
            {
                // Dispatcher.Invoke runs this block synchronously on the UI thread, so closing the
                // window and replacing bound collections happen there whichever thread raises
                // OnCompleted.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ItemTypePopup.Close();

                    if (sender == null)
                    {
                        frmMessageBox objfrmMessageBox = new frmMessageBox();
                        objfrmMessageBox.Message = "Process Not Completed Successfully";
                        objfrmMessageBox.BoxTitle = "Adding New ItemType";
                        objfrmMessageBox.SubmitText = "OK";
                        objfrmMessageBox.CancelText = "Cancel";
                        objfrmMessageBox.ShowDialog();
                    }
                    else
                    {
                        // catIdList joins every selected category id with commas, for example ids
                        // 4 and 7 give "4,7". Only case 0 uses it as built; case 1 overwrites it.
                        var catIdList = string.Join(",", SelectedCategories.Select(x => x.CategoryId).ToList());

                        // If CurrentCategory is still 0 it is set to the first selected category
                        // id, so the switch reloads a specific list. The change persists on the
                        // view model and later commands read it.
                        if (CurrentCategory == 0 && SelectedCategories != null && SelectedCategories.Count > 0)
                        {
                            var firstCat = SelectedCategories.Select(x => x.CategoryId).FirstOrDefault();
                            CurrentCategory = firstCat;
                        }

                        // Each case reloads the item types linked to the category through
                        // itemtypecategory, ordered by name, into that category's own collection.
                        // Case 6 returns without reloading, and a category with no case leaves
                        // every list unchanged.
                        switch (CurrentCategory)
                        {
                            case 6:
                                return;

                            case 1:
                                // This case queries categories 1 and 14 together, so
                                // ItemTypesTestVisual holds the types of both.
                                catIdList = "1,14";
                                ItemTypesTestVisual = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catIdList + ")) order by name");

                                break;

                            case 2:
                                // The remaining per-category cases filter on the single
                                // CurrentCategory id, for example CurrentCategory 2 produces
                                // "categoryid in (2)".
                                ItemTypesMPI = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");

                                break;

                            case 3:
                                ItemTypesDyePen = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");

                                break;

                            case 4:
                                ItemTypesVisual = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");

                                break;

                            case 1050:
                                ItemTypesUltraSonic = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");

                                break;

                            case 5:
                                ItemTypesEddyCurrent = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");

                                break;

                            case 7:
                                ItemTypesQuarantine = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");

                                break;

                            case 8:
                                ItemTypesRejected = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");

                                break;

                            case 0:
                                // ItemTypes is wrapped in a new ObservableCollection, whereas the
                                // per-category lists are assigned the GetAll result as returned.
                                ItemTypes = new ObservableCollection<ItemTypeModel>(SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catIdList + ")) order by name"));

                                break;

                            case 1049:
                                ItemTypes = new ObservableCollection<ItemTypeModel>(SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name"));

                                // After ItemTypes is replaced, its default collection view is
                                // refreshed; the null-conditional skips this when no view exists.
                                CollectionViewSource.GetDefaultView(ItemTypes)?.Refresh();
                                break;
                        }

                    }
                });
            };

            // The DataContext is set after OnCompleted is hooked, so the dialog cannot complete
            // before the handler is in place; ShowDialog then blocks until it closes.
            ItemTypePopup.DataContext = VM;
            ItemTypePopup.ShowDialog();
        }
        /// <summary>
        /// Opens the new-manufacturer dialog for the item type chosen in the current category, then
        /// reloads the manufacturer list through SetManufacturersList.
        /// </summary>
        private void ExecuteAddNewManufacturerCommand(object obj)
        {
            manufPopup = new frmNewManufacturerPopup();

            // Itm starts as a blank ItemTypeModel, and a category with no case below passes that
            // blank model on to the view model.
            ItemTypeModel Itm = new ItemTypeModel();
            switch (CurrentCategory)
            {
                // With no current category, SelectedItemType is used directly and CurrentCategory
                // is set to the first selected category id, or 0 if none. SetManufacturersList
                // later reads this value to pick its branch.
                case 0:
                    Itm = SelectedItemType;
                    CurrentCategory = SelectedCategories.FirstOrDefault()?.CategoryId ?? 0;
                    break;

                case 1:
                    // An ItemType of 0 means no type was chosen and yields null; otherwise the
                    // matching entry from that category's list is used, or null if the id is not
                    // in the list.
                    Itm = CurrentTestVisualItem.ItemType == 0 ? null : ItemTypesTestVisual.FirstOrDefault(x => x.ItemTypeID == CurrentTestVisualItem.ItemType);
                    break;

                case 2:
                    Itm = CurrentMpiItem.ItemType == 0 ? null : ItemTypesMPI.FirstOrDefault(x => x.ItemTypeID == CurrentMpiItem.ItemType);
                    break;

                case 3:
                    Itm = CurrentDyePenItem.ItemType == 0 ? null : ItemTypesDyePen.FirstOrDefault(x => x.ItemTypeID == CurrentDyePenItem.ItemType);
                    break;

                case 4:
                    Itm = CurrentVisualItem.ItemType == 0 ? null : ItemTypesVisual.FirstOrDefault(x => x.ItemTypeID == CurrentVisualItem.ItemType);
                    break;

                case 5:
                    Itm = CurrentEddyItem.ItemType == 0 ? null : ItemTypesEddyCurrent.FirstOrDefault(x => x.ItemTypeID == CurrentEddyItem.ItemType);
                    break;

                case 7:
                    Itm = CurrentQuarantineItem.ItemType == 0 ? null : ItemTypesQuarantine.FirstOrDefault(x => x.ItemTypeID == CurrentQuarantineItem.ItemType);
                    break;

                case 8:
                    Itm = CurrentRejectedItem.ItemType == 0 ? null : ItemTypesRejected.FirstOrDefault(x => x.ItemTypeID == CurrentRejectedItem.ItemType);
                    break;

                // These categories, like 1019, 1025, 1049 and 1051 below, share the general
                // CurrentItem and ItemTypes pair instead of a per-category record.
                case 9:
                case 10:
                case 1023:
                    Itm = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;

                case 1050:
                    Itm = CurrentUltraSonicItem.ItemType == 0 ? null : ItemTypesUltraSonic.FirstOrDefault(x => x.ItemTypeID == CurrentUltraSonicItem.ItemType);
                    break;

                case 1051:
                    Itm = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;

                case 1019:
                    Itm = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;

                case 1025:
                    Itm = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;

                case 1049:
                    Itm = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;
            }
            // The manufacturer view model receives Itm, which may be null or the blank model
            // depending on the branch taken.
            var VM = new ItemTypeManufacturerViewModel(Itm);
            VM.OnCompleted += (o, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    manufPopup.Close();
                    // Reloading after Close refreshes the manufacturer list for whatever
                    // CurrentCategory now holds.
                    SetManufacturersList();
                    
                });
            };
            manufPopup.DataContext = VM;
            manufPopup.ShowDialog();
        }
        /// <summary>
        /// Rope access variant that works on the record passed as obj; any other argument type does
        /// nothing and no dialog is shown.
        /// </summary>
        private void ExecuteAddRANewManufacturerCommand(object obj)
        {
            manufPopup = new frmNewManufacturerPopup();
            ItemTypeModel Itm = new ItemTypeModel();
            if (obj is ItemInspectionDataModel RA)
            {
                // The shared ItemTypes collection is replaced with the types of the record's own
                // category before the lookup, so it is changed as a side effect of this command.
                ItemTypes = new ObservableCollection<ItemTypeModel>(SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + RA.CategoryId.ToString() + ")) order by name"));
                // An ItemType of 0 passes null to the view model; otherwise the matching type from
                // the reloaded list is used.
                Itm = RA.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == RA.ItemType);
                var VM = new ItemTypeManufacturerViewModel(Itm);
                VM.OnCompleted += (o, e) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        manufPopup.Close();
                        // The record reloads its own manufacturers, and its rope access list view
                        // is refreshed so the new entry appears without rebinding.
                        RA.LoadManufacturers();
                        CollectionViewSource.GetDefaultView(RA.ManufacturersListRopeAccess)?.Refresh();

                    });
                };
                manufPopup.DataContext = VM;
                manufPopup.ShowDialog();
            }
        }
        /// <summary>
        /// Opens the suspect area dialog and reloads SuspectAreas when the dialog completes.
        /// </summary>
        private void ExecuteAddNewSuspectAreaCommand(object obj)
        {
            susAreaPopup = new frmAddNewSuspectAreaPopup();
            var VM = new SuspectAreaViewModel();

            VM.OnCompleted += (o, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    susAreaPopup.Close();
                    SetSuspectAreaList();
                });
            };
            susAreaPopup.DataContext = VM;
            susAreaPopup.ShowDialog();
        }

        /// <summary>
        /// Loads every suspect area row without filtering and replaces SuspectAreas with the
        /// result.
        /// </summary>
        private void SetSuspectAreaList()
        {
            string query = string.Empty;
            query = "SELECT Id, SusAreaId, SusAreaName, SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn FROM SuspectArea";
            SuspectAreas = SQLite.GetAll<SuspectAreaModel>("", query);
        }

        /// <summary>
        /// Reloads the manufacturers linked to an item type. Rows with a non-zero ManufactureId
        /// match item_type_manufacturer.manufacturerid, and rows with ManufactureId 0 match its
        /// LocalManId against their local Id. The display name joins name and address, for example
        /// name "X" and address "Y" give "X(Y)".
        /// </summary>
        private void SetManufacturersList()
        {
            string query = string.Empty;

            // The query built from SelectedItemType is the default used by categories 9, 10, 1023,
            // 1019, 1025 and 1049; when SelectedItemType is null it stays the empty string set
            // above.
            if (SelectedItemType != null)
            {
                query = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemType.ItemTypeID.ToString() + "))or (ManufactureId = 0 and Id in \r\n" +
                                  "                  (select LocalManId \r\n" +
                                  "                   from item_type_manufacturer \r\n" +
                                  "                   where itemtypeid = '" + SelectedItemType.ItemTypeID.ToString() + "'))";
            }

            // Each per-category case rebuilds the query from its own selected item type, replacing
            // the default, and stores the result in its own list. A category with no case,
            // including 0, reloads nothing.
            switch (CurrentCategory)
            {
                case 1:
                    query = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeTestVisual.ItemTypeID.ToString() + "))or (ManufactureId = 0 and Id in \r\n" +
                            "                  (select LocalManId \r\n" +
                            "                   from item_type_manufacturer \r\n" +
                            "                   where itemtypeid = '" + SelectedItemTypeTestVisual.ItemTypeID.ToString() + "'))";
                    ManufacturersListTestVisual = SQLite.GetAll<ManufacturerModel>("", query);
                    break;

                case 2:
                    query = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeMPI.ItemTypeID.ToString() + "))or (ManufactureId = 0 and Id in \r\n" +
                            "                  (select LocalManId \r\n" +
                            "                   from item_type_manufacturer \r\n" +
                            "                   where itemtypeid = '" + SelectedItemTypeMPI.ItemTypeID.ToString() + "'))";
                    ManufacturersListMPI = SQLite.GetAll<ManufacturerModel>("", query);
                    break;

                case 4:
                    query = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedVisualItemType.ItemTypeID.ToString() + "))or (ManufactureId = 0 and Id in \r\n" +
                            "                  (select LocalManId \r\n" +
                            "                   from item_type_manufacturer \r\n" +
                            "                   where itemtypeid = '" + SelectedVisualItemType.ItemTypeID.ToString() + "'))";
                    ManufacturersListVisual = SQLite.GetAll<ManufacturerModel>("", query);
                    break;

                case 3:
                    query = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeDyePen.ItemTypeID.ToString() + "))or (ManufactureId = 0 and Id in \r\n" +
                            "                  (select LocalManId \r\n" +
                            "                   from item_type_manufacturer \r\n" +
                            "                   where itemtypeid = '" + SelectedItemTypeDyePen.ItemTypeID.ToString() + "'))";
                    ManufacturersListDyePen = SQLite.GetAll<ManufacturerModel>("", query);
                    break;

                case 5:
                    query = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeEddyCurrent.ItemTypeID.ToString() + "))or (ManufactureId = 0 and Id in \r\n" +
                            "                  (select LocalManId \r\n" +
                            "                   from item_type_manufacturer \r\n" +
                            "                   where itemtypeid = '" + SelectedItemTypeEddyCurrent.ItemTypeID.ToString() + "'))";
                    ManufacturersListEddyCurrent = SQLite.GetAll<ManufacturerModel>("", query);
                    break;

                case 1050:
                    query = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedUltraSonicItemType.ItemTypeID.ToString() + "))or (ManufactureId = 0 and Id in \r\n" +
                            "                  (select LocalManId \r\n" +
                            "                   from item_type_manufacturer \r\n" +
                            "                   where itemtypeid = '" + SelectedUltraSonicItemType.ItemTypeID.ToString() + "'))";
                    ManufacturersListUltraSonic = SQLite.GetAll<ManufacturerModel>("", query);

                    break;

                // This case skips the reload when no general item type is selected, leaving
                // Manufacturers as it was; otherwise it rebuilds the same query shape from
                // SelectedItemType.
                case 1051:
                    if (SelectedItemType == null)
                        break;
                    query = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemType.ItemTypeID.ToString() + "))or (ManufactureId = 0 and Id in \r\n" +
                  "              (select LocalManId \r\n" +
                  "               from item_type_manufacturer \r\n" +
                  "               where itemtypeid = '" + SelectedItemType.ItemTypeID.ToString() + "'))";
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", query);
                    break;

                case 7:
                    query = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeQuarantine.ItemTypeID.ToString() + "))or (ManufactureId = 0 and Id in \r\n" +
                            "                  (select LocalManId \r\n" +
                            "                   from item_type_manufacturer \r\n" +
                            "                   where itemtypeid = '" + SelectedItemTypeQuarantine.ItemTypeID.ToString() + "'))";
                    ManufacturersListQuarantine = SQLite.GetAll<ManufacturerModel>("", query);

                    break;

                case 8:
                    query = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeRejected.ItemTypeID.ToString() + "))or (ManufactureId = 0 and Id in \r\n" +
                            "                  (select LocalManId \r\n" +
                            "                   from item_type_manufacturer \r\n" +
                            "                   where itemtypeid = '" + SelectedItemTypeRejected.ItemTypeID.ToString() + "'))";
                    ManufacturersListRejected = SQLite.GetAll<ManufacturerModel>("", query);
                    break;

                // These cases run the default query built from SelectedItemType before the switch,
                // as do 1019, 1025 and 1049 below.
                case 9:
                case 10:
                case 1023:
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", query);

                    break;

                case 1019:
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", query);

                    break;

                case 1025:
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", query);

                    break;

                case 1049:
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", query);

                    break;
            }
        }
        #endregion
    }
}
