/*
 * Opens dialogs that add standards, SOPs, locations and inspection units for the item detail
 * screen, and reloads the matching list when each dialog reports completion. CurrentCategory
 * drives every switch here: it picks which current item and item-type list feed a dialog, and
 * which standards, SOP or unit collection is refilled afterwards. The dialog and the refresh
 * therefore read the same category value. The standards, SOP and location callbacks close their
 * popup and reload data through the UI dispatcher. Moving a quarantine item to the test register
 * saves it and its pictures, then syncs both on a background task, and reports each outcome in a
 * message box on the UI thread.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using LiftingGear_Windows.Classes;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Zentanor.CodeBlocks;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Picks the item type that the standards dialog attaches new standards to, based on
        /// CurrentCategory, then shows the dialog modally. When the dialog's view model raises
        /// OnCompleted, the popup is closed and SetStandardsList reloads the list for the category
        /// still held in CurrentCategory.
        /// </summary>
        private void ExecuteAddNewStandardTypeCommand(object obj)
        {
            // The popup is kept in a field so the completion callback below can close this same
            // window.
            standardPopup = new frmAddUpdateStandards();
            // Category 6, and any category without a matching case, leaves this empty
            // ItemTypeModel as the dialog's item type.
            ItemTypeModel itemType = new ItemTypeModel();
            switch (CurrentCategory)
            {
                case 0:
                    itemType = SelectedItemType;
                    // Category 0 uses the general selection and then switches CurrentCategory to
                    // the first selected category. The refresh after the dialog therefore fills
                    // that category's list.
                    CurrentCategory = SelectedCategories.FirstOrDefault()?.CategoryId ?? 0;
                    break;
                case 1:
                    // For each category, a non-zero ItemType on the current item is looked up in
                    // that category's item-type list; otherwise a new model is built whose
                    // ItemTypeID is the item's own Id. For example, ItemType 12 picks the entry
                    // with ItemTypeID 12, while ItemType 0 on an item with Id 40 gives a model
                    // with ItemTypeID 40. If the lookup finds no entry, FirstOrDefault yields null
                    // and that null is handed to the dialog.
                    itemType = CurrentTestVisualItem.ItemType != 0 ? ItemTypesTestVisual.FirstOrDefault(x => x.ItemTypeID == CurrentTestVisualItem.ItemType) : new ItemTypeModel() { ItemTypeID = CurrentTestVisualItem.Id };
                    break;
                case 2:
                    itemType = CurrentMpiItem.ItemType != 0 ? ItemTypesMPI.FirstOrDefault(x => x.ItemTypeID == CurrentMpiItem.ItemType) : new ItemTypeModel() { ItemTypeID = CurrentMpiItem.Id };
                    break;
                case 3:
                    itemType = CurrentDyePenItem.ItemType != 0 ? ItemTypesDyePen.FirstOrDefault(x => x.ItemTypeID == CurrentDyePenItem.ItemType) : new ItemTypeModel() { ItemTypeID = CurrentDyePenItem.Id };
                    break;
                case 4:
                    itemType = CurrentVisualItem.ItemType != 0 ? ItemTypesVisual.FirstOrDefault(x => x.ItemTypeID == CurrentVisualItem.ItemType) : new ItemTypeModel() { ItemTypeID = CurrentVisualItem.Id };
                    break;
                case 1050:
                    itemType = CurrentUltraSonicItem.ItemType != 0 ? ItemTypesUltraSonic.FirstOrDefault(x => x.ItemTypeID == CurrentUltraSonicItem.ItemType) : new ItemTypeModel() { ItemTypeID = CurrentUltraSonicItem.Id };
                    break;
                case 1051:
                    // Category 1051 looks up the private _itemTypes list, whereas 1037 and 1049
                    // use the ItemTypes property.
                    itemType = CurrentItem.ItemType != 0 ? _itemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType) : new ItemTypeModel() { ItemTypeID = CurrentItem.Id };
                    break;
                case 5:
                    itemType = CurrentEddyItem.ItemType != 0 ? ItemTypesEddyCurrent.FirstOrDefault(x => x.ItemTypeID == CurrentEddyItem.ItemType) : new ItemTypeModel() { ItemTypeID = CurrentEddyItem.Id };
                    break;
                case 7:
                    itemType = CurrentQuarantineItem.ItemType != 0 ? ItemTypesQuarantine.FirstOrDefault(x => x.ItemTypeID == CurrentQuarantineItem.ItemType) : new ItemTypeModel() { ItemTypeID = CurrentQuarantineItem.Id };
                    break;
                case 8:
                    itemType = CurrentRejectedItem.ItemType != 0 ? ItemTypesRejected.FirstOrDefault(x => x.ItemTypeID == CurrentRejectedItem.ItemType) : new ItemTypeModel() { ItemTypeID = CurrentRejectedItem.Id };
                    break;
                case 1037:
                    itemType = CurrentItem.ItemType != 0 ? ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType) : new ItemTypeModel() { ItemTypeID = CurrentItem.Id };
                    break;
                case 1049:
                    itemType = CurrentItem.ItemType != 0 ? ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType) : new ItemTypeModel() { ItemTypeID = CurrentItem.Id };
                    break;
                case 6:
                    break;
            }
            var vm = new StandardsViewModel(itemType);
            vm.OnCompleted += (s, e) =>
            {
                // Dispatcher.Invoke runs the close and the reload on the UI thread whichever
                // thread raises OnCompleted, because WPF windows and bound lists must be used from
                // the thread that owns them.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    standardPopup.Close();
                    SetStandardsList();
                });
            };
            standardPopup.DataContext = vm;
            // ShowDialog blocks until the window closes; the reload happens inside the callback,
            // not after this call returns.
            standardPopup.ShowDialog();

        }
        /// <summary>
        /// Works like the standards command, but only categories 0 and 1 resolve an item type;
        /// every other category passes an empty ItemTypeModel. The current job number is passed as
        /// text, and completion reloads SOPs through SetSOPList.
        /// </summary>
        private void ExecuteAddNewSOPCommand(object obj)
        {
            sopPopup = new frmAddNewSOP();
            ItemTypeModel itemType = new ItemTypeModel();
            switch (CurrentCategory)
            {
                case 0:
                    itemType = SelectedItemType;
                    CurrentCategory = SelectedCategories.FirstOrDefault()?.CategoryId ?? 0;
                    break;
                case 1:
                    itemType = CurrentTestVisualItem.ItemType != 0 ? ItemTypesTestVisual.FirstOrDefault(x => x.ItemTypeID == CurrentTestVisualItem.ItemType) : new ItemTypeModel() { ItemTypeID = CurrentTestVisualItem.Id };
                    break;
            }
            var vm = new SOPViewModel(itemType, FetchDataParam.jobNo.ToString());
            vm.OnCompleted += (s, e) =>
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    sopPopup.Close();
                    SetSOPList();
                });
            };
            sopPopup.DataContext = vm;
            sopPopup.ShowDialog();

        }

        /// <summary>
        /// Reloads standards for the item type in use. The shared Standards list is refreshed first
        /// whenever SelectedItemType has a positive ItemTypeID, whatever the category, and then the
        /// switch refills the category's own list. Each query filters by ItemTypeID and falls back
        /// to Id when ItemTypeID is 0, and results are sorted newest first by CreatedOn. For
        /// example, a selection with ItemTypeID 0 and Id 15 queries standards for item type 15.
        /// </summary>
        private void SetStandardsList()
        {
            if (SelectedItemType != null && SelectedItemType.ItemTypeID > 0)
            {
                var sTypes = new Standards().Get(new StandardModel
                {
                    ItemtypeID = SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id,
                });

                Standards = sTypes.OrderByDescending(x => x.CreatedOn).ToList();
            }
            // Category 0 has no case, so only the shared list above is refreshed for it; category
            // 6 and unknown values change nothing here.
            switch (CurrentCategory)
            {
                case 1:
                    // Category 1 fills both _allStandardsListTestVisual and StandardsTestVisual
                    // from the same filter, each with its own query.
                    _allStandardsListTestVisual = new Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeTestVisual.ItemTypeID != 0 ? SelectedItemTypeTestVisual.ItemTypeID : SelectedItemTypeTestVisual.Id,
                    }).OrderByDescending(x => x.CreatedOn).ToList();
                    var sTypes1 = new Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeTestVisual.ItemTypeID != 0 ? SelectedItemTypeTestVisual.ItemTypeID : SelectedItemTypeTestVisual.Id,
                    });

                    StandardsTestVisual = sTypes1.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case 2:
                    var sTypes2 = new Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeMPI.ItemTypeID != 0 ? SelectedItemTypeMPI.ItemTypeID : SelectedItemTypeMPI.Id,
                    });

                    StandardsMPI = sTypes2.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case 3:
                    var sTypes3 = new Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeDyePen.ItemTypeID != 0 ? SelectedItemTypeDyePen.ItemTypeID : SelectedItemTypeDyePen.Id,
                    });

                    StandardsDyePen = sTypes3.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case 4:
                    var sTypes4 = new Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedVisualItemType.ItemTypeID != 0 ? SelectedVisualItemType.ItemTypeID : SelectedVisualItemType.Id,
                    });

                    StandardsVisual = sTypes4.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case 1050:
                    var sTypes5 = new Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedUltraSonicItemType.ItemTypeID != 0 ? SelectedUltraSonicItemType.ItemTypeID : SelectedUltraSonicItemType.Id,
                    });

                    StandardsUltraSonic = sTypes5.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                // Categories 1051, 1037 and 1049 all key on SelectedItemType but write to
                // different lists.
                case 1051:
                    var sTypes6 = new Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id,
                    });

                    StandardsContainer = sTypes6.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case 5:
                    var sTypes7 = new Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeEddyCurrent.ItemTypeID != 0 ? SelectedItemTypeEddyCurrent.ItemTypeID : SelectedItemTypeEddyCurrent.Id,
                    });

                    StandardsEddyCurrent = sTypes7.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case 7:
                    var sTypes8 = new Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeQuarantine.ItemTypeID != 0 ? SelectedItemTypeQuarantine.ItemTypeID : SelectedItemTypeQuarantine.Id,
                    });

                    StandardsQuarantine = sTypes8.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case 8:
                    var sTypes9 = new Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeRejected.ItemTypeID != 0 ? SelectedItemTypeRejected.ItemTypeID : SelectedItemTypeRejected.Id,
                    });

                    StandardsRejected = sTypes9.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case 1037:
                    var sTypes10 = new Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id,
                    });

                    StandardsAnomalyVisual = sTypes10.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case 1049:
                    var sTypes11 = new Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id,
                    });

                    StandardsRopeAccess = sTypes11.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case 6:
                    break;
            }
        }
        private void SetSOPList()
        {
            // Only category 1 reloads SOPs; for any other category the SOPs list keeps its current
            // contents.
            switch (CurrentCategory)
            {
                case 1:
                    var sTypes1 = new SOPDAL().Get(new SOPModel
                    {
                        ItemtypeId = SelectedItemTypeTestVisual.ItemTypeID != 0 ? SelectedItemTypeTestVisual.ItemTypeID : SelectedItemTypeTestVisual.Id,
                    });

                    SOPs = sTypes1.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
            }
        }

        /// <summary>
        /// Opens the location dialog in add mode. After completion the popup is closed on the UI
        /// thread, and a successful save replaces LocationsList with a new collection instead of
        /// editing the old one in place.
        /// </summary>
        private void ExecuteAddNewLocationCommand(object obj)
        {
            locationPopup = new frmAddEditLocation();
            var vm = new LocationViewModel(true);
            vm.IsAddNew = true;
            vm.OnCompleted += (sender, e) =>
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    // close the popup :
                    locationPopup.Close();

                    // A false sender means the location was not saved. Any other sender reloads the
                    // list for the current rig, leaving out negative location ids and sorting by
                    // name.
                    if (sender is false)
                    {
                        frmMessageBox messageBox = new frmMessageBox()
                        {
                            Message = "Process Not Completed Successfully",
                            BoxTitle = "Adding New Location",
                            SubmitText = "OK",
                            CancelText = "Cancel"
                        };
                        messageBox.ShowDialog();
                    }
                    else
                        LocationsList = new ObservableCollection<LocationModel>(SQLiteManager.SQLite.GetAll<LocationModel>("", $"SELECT * FROM location l WHERE l.rigid = {FetchDataParam.rigId} AND l.locationid >= 0 ORDER BY l.locationname"));
                });
            };
            locationPopup.DataContext = vm;
            locationPopup.ShowDialog();
        }
        /// <summary>
        /// Rebuilds LocationsList from the same rig-filtered query used after adding a location. It
        /// then refreshes the default collection view of the new collection, so bound controls
        /// re-read it.
        /// </summary>
        public void ReloadLocations()
        {
            LocationsList = new ObservableCollection<LocationModel>(SQLiteManager.SQLite.GetAll<LocationModel>("", $"SELECT * FROM location l WHERE l.rigid = {FetchDataParam.rigId} AND l.locationid >= 0 ORDER BY l.locationname"));
            ICollectionView view = CollectionViewSource.GetDefaultView(LocationsList);
            if (view != null)
                view.Refresh();
        }

        /// <summary>
        /// Opens the inspection unit dialog with the first selected category preset, or with null
        /// when no category is selected.
        /// </summary>
        private void ExecuteInsepctionUnitAddCommand(object obj)
        {
            unitDialog = new frmInspectionUnitAddDialog();
            var vm = new InspectionUnitViewModel();
            vm.SelectedCategory = SelectedCategories.FirstOrDefault();
            // Removing the handler before adding it keeps UnitViewModel_OnCompleted attached once;
            // removing a handler that is not attached does nothing.
            vm.OnCompleted -= UnitViewModel_OnCompleted;
            vm.OnCompleted += UnitViewModel_OnCompleted;
            unitDialog.DataContext = vm;
            unitDialog.ShowDialog();
        }
        /// <summary>
        /// Handles a saved unit. The sender is cast to InspectionUnitModel, so any other sender
        /// type throws InvalidCastException. After the confirmation box is dismissed, the handler
        /// closes the first visible unit dialog, checked in the order UFI, eddy current, general.
        /// It then reloads the category's unit list from storage.
        /// </summary>
        private void UnitViewModel_OnCompleted(object sender, EventArgs e)
        {
            InspectionUnitModel unit = (InspectionUnitModel)sender;
            frmMessageBox messageBox = new frmMessageBox()
            {
                Message = "Unit saved successfully!",
                BoxTitle = "Inspection Management System",
                SubmitText = "Ok"
            };
            messageBox.ShowDialog();

            // Only one dialog is closed even if several are visible, because each test is an
            // else-if.
            if (unitDialogUFI != null && unitDialogUFI.IsVisible)
                unitDialogUFI.Close();
            else if (unitDialogEddyCurrent != null && unitDialogEddyCurrent.IsVisible)
                unitDialogEddyCurrent.Close();
            else if (unitDialog != null && unitDialog.IsVisible)
                unitDialog.Close();

            // Both fields are created here because FetchInsepctionUnit reads them for the query
            // and for the serial-number ordering.
            inspectionUnit = new InspectionUnit();
            comparer = new CustomUnitComparer();
            // Category 0, category 6 and any value without a case reload no unit list.
            switch (CurrentCategory)
            {
                case 1:
                    InspectionUnitsTestVisual = FetchInsepctionUnit(CurrentCategory);
                    break;
                case 2:
                    InspectionUnitsMPI = FetchInsepctionUnit(CurrentCategory);
                    break;
                case 3:
                    InspectionUnitsDyePen = FetchInsepctionUnit(CurrentCategory);
                    break;
                case 4:
                    InspectionUnitsVisual = FetchInsepctionUnit(CurrentCategory);
                    break;
                case 1050:
                    InspectionUnitsUltraSonic = FetchInsepctionUnit(CurrentCategory);
                    break;
                case 5:
                    InspectionUnitsEddyCurrent = FetchInsepctionUnit(CurrentCategory);
                    break;
                case 7:
                    InspectionUnitsQuarantine = FetchInsepctionUnit(CurrentCategory);
                    break;
                case 8:
                    InspectionUnitsRejected = FetchInsepctionUnit(CurrentCategory);
                    break;
                case 6:
                    break;
            }
        }

        private InspectionUnit inspectionUnit;
        private CustomUnitComparer comparer;

        /// <summary>
        /// The category's units, ordered by serial number as GetSortedUnits orders them.
        /// </summary>
        private List<InspectionUnitModel> FetchInsepctionUnit(int categoryId)
        {
            // Queries by CategoryId alone and sorts with comparer, so inspectionUnit and comparer
            // must be set before this is called.
            return inspectionUnit.Get(new InspectionUnitModel { CategoryId = categoryId })
                .OrderBy(u => u.UnitSerialNumber, comparer)
                .ToList();
        }

        /// <summary>
        /// Returns the serial in lower case, with outer whitespace trimmed and all inner spaces
        /// removed; null, empty or whitespace-only input becomes an empty string. For example, " AB
        /// 12-C " becomes "ab12-c". Inside the string only the space character is removed, so a tab
        /// between characters stays.
        /// </summary>
        private string NormalizeSerial(string serialNo)
        {
            if (string.IsNullOrWhiteSpace(serialNo))
                return string.Empty;

            return serialNo.ToLower().Trim().Replace(" ", "");
        }

        /// <summary>
        /// Moves the current quarantine item to the test register. The progress bar is shown on the
        /// calling thread. The save and the sync then run on a background task, and the method
        /// returns without waiting for them. Each outcome closes the progress bar and shows its
        /// message through the dispatcher, because windows can only be used on the UI thread.
        /// </summary>
        private void ExecuteMoveToTestCommand(object obj)
        {
            // CurrentItem is replaced by the quarantine item before the null check, so a null
            // quarantine item also leaves CurrentItem null.
            CurrentItem = CurrentQuarantineItem;

            if (CurrentItem == null)
                return;
            var item = new InspectionItem();
            // Set before the copy below so the saved model carries the current job number.
            CurrentItem.JobNo = FetchDataParam.jobNo;
            // show the progressbar 
            var progressBar = new frmProgressBar();
            // The bar is indeterminate because the save and sync report no progress to it.
            progressBar.IsIndeterminate = true;

            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            // 2. saving process :
            Task.Factory.StartNew(() =>
            {
                bool isSaved = false;
                try
                {
                    // The item is moved by setting its sub-category to the one named "Test Item
                    // Register". If no sub-category has that name, FirstOrDefault returns null,
                    // reading Id throws, and the catch block shows that exception's message.
                    CurrentItem.SubCategoryId = new SubCategory().Get(new DORVERIX.Entities.SubCategoryModel() { Name = "Test Item Register" }).FirstOrDefault().Id;
                    // The save and sync use this copy, while the pictures are read from
                    // CurrentItem.
                    var model = CurrentItem.CopyTo<InspectionItemModel>();

                    // A result above zero counts as saved; zero or a negative value leads to the
                    // failure message.
                    if (item.InsertUpdate(model) > 0)
                    {
                        // save the item pictures :
                        if (CurrentItem.InspectionItemPictures != null)
                        {
                            foreach (var itemPic in CurrentItem.InspectionItemPictures)
                            {
                                // Only new pictures (Id 0) or pictures flagged as updated are
                                // written, each linked to model.Id as its parent.
                                if (itemPic.Id == 0 || itemPic.IsUpdated > 0)
                                {
                                    itemPic.ItemMasterId = model.Id;
                                    new InspectionItemPictures().InsertUpdate(itemPic);
                                }
                            }
                        }

                        // item saved event:
                        OnItemSaved?.Invoke(model, null);
                        // OnItemSaved, raised just above, runs its handlers on this background
                        // thread; OnItemSynced below does the same.
                        isSaved = true;

                        // start the sync process :
                        int result = item.Sync(new List<InspectionItemModel> { model }, false);

                        // if the item sync was successfull then sync the items :
                        if (result >= 1)
                        {
                            // getting unsynced items :
                            var pics = SQLiteManager.SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures");
                            int picResult = 0;
                            if (pics.Count > 0)
                            {
                                // The unsynced picture rows are narrowed to this item's pictures,
                                // and each gets its local Id as text for SyncId before they are
                                // synced.
                                pics = pics.Where(x => x.ItemMasterId == model.Id).ToList();
                                //setting the sync id :
                                foreach (var pic in pics)
                                {
                                    pic.SyncId = pic.Id.ToString();
                                }
                                picResult = new InspectionItemPictures().Sync(pics);
                            }

                            // item synced event:
                            OnItemSynced?.Invoke(model, null);

                            // close the popup window :
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // Only this success path raises OnCompleted, with the saved model
                                // as sender, after the user dismisses the message.
                                progressBar.Close();
                                frmMessageBox popup = new frmMessageBox()
                                {
                                    Message = "Item Moved to Test Register and Synced Successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };
                                popup.ShowDialog();
                                OnCompleted?.Invoke(model, null);
                            }));
                        }
                        else
                        {
                            // The item has been saved locally but not synced; OnCompleted is not
                            // raised, so listeners see only OnItemSaved.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                progressBar.Close();

                                frmMessageBox popup = new frmMessageBox()
                                {
                                    Message = "Item not Synced. Please Sync Later",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok, Got It",
                                    CancelText = "Cancel"
                                };
                                popup.ShowDialog();
                            }));
                        }
                    }
                    else
                    {
                        isSaved = false;

                        // The item save failed, so no pictures were written and nothing was
                        // synced.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            progressBar.Close();

                            frmMessageBox popup = new frmMessageBox()
                            {
                                Message = "Process Failed. Try Again Later",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText = "Cancel"
                            };
                            popup.ShowDialog();
                        }));

                    }
                }
                catch (Exception exp)
                {
                    isSaved = false;

                    // Any exception thrown in the save or the sync ends here, including one thrown
                    // by an OnItemSaved or OnItemSynced handler. The progress bar is closed and
                    // the exception's message is shown.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        progressBar.Close();
                        frmMessageBox popup = new frmMessageBox()
                        {
                            Message = exp.Message,
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        };
                        popup.ShowDialog();
                    }));
                }

            });

        }
    }
}
