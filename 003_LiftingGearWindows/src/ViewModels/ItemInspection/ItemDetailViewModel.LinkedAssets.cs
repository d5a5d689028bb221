/*
 * Part of the item detail view model that manages the equipment linked to an inspection item:
 * ultrasonic assets, container equipment rows and the asset inventory offered for selection. An
 * item can be keyed by its local Id, its server ItemId, or both, so loads query under each
 * positive key, merge the rows with the server rows first, and keep the first row per asset or
 * equipment id. The ultrasonic-asset removals delete link rows under each positive key. The
 * add-asset commands open the shared unitDialogUFI dialog modally and reload the matching
 * inventory list when it reports a saved asset. LoadAssetInventories and
 * UpdateCategoryFromItemType both write CurrentCategory, so whichever runs last decides its value.
 */
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.UserControls;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using Zentanor.CodeBlocks;
using Zentanor.CodeBlocks.SQLiteManager;
using DORVERIX.Entities;
using System.Windows.Threading;
using LiftingGear_Windows.UserControls.ItemInspection;
using Microsoft.Win32;
using System.Windows.Controls;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        // ========================================================
        // INDIVIDUALLY MANAGED ASSET COLLECTIONS
        // Each type is stored separately so multiple entries can be
        // added per inspection and correctly mapped to their UI controls.
        // ========================================================
        public void LoadLinkedAssets(int localItemId, int serverItemId, bool forceReload = false)
        {
            // A call made while a load is already running returns at once, so the lists are not
            // cleared while they are still being filled.
            if (_isLoadingAssets) return;
            _isLoadingAssets = true;

            // The finally block resets the flag even when a query or lookup throws; without it
            // every later load would return early.
            try
            {
                // Clear directly ON the item (no backing field)
                if (CurrentUltraSonicItem.UTAssets == null)
                    CurrentUltraSonicItem.UTAssets = new ObservableCollection<AssetInventoryModel>();
                else
                    CurrentUltraSonicItem.UTAssets.Clear();

                // Existing collections are cleared in place rather than replaced, so the same
                // ObservableCollection instance is reused and its listeners see the reset.
                if (CurrentUltraSonicItem.TransducerAssets == null)
                    CurrentUltraSonicItem.TransducerAssets = new ObservableCollection<AssetInventoryModel>();
                else
                    CurrentUltraSonicItem.TransducerAssets.Clear();

                // A link row may be stored under the server id, the local id, or both, so rows are
                // gathered under each positive key.
                var allAssetUnits = new List<InspectionItemsUnitsModel>();

                if (serverItemId > 0)
                    allAssetUnits.AddRange(SQLite.GetAll<InspectionItemsUnitsModel>("",
                        $"SELECT * FROM InspectionItems_Units WHERE ItemId = {serverItemId}"));

                if (localItemId > 0)
                    allAssetUnits.AddRange(SQLite.GetAll<InspectionItemsUnitsModel>("",
                        $"SELECT * FROM InspectionItems_Units WHERE LocalItemId = {localItemId}"));

                // Rows with no AssetInventoryId are dropped and one row is kept per asset, the
                // first one found; server rows come first. For example, server rows for assets 7
                // and 9 plus local rows for 9 and 12 give assets 7, 9 and 12.
                var distinctAssetUnits = allAssetUnits
                    .Where(l => l.AssetInventoryId.HasValue)
                    .GroupBy(l => l.AssetInventoryId)
                    .Select(g => g.First())
                    .ToList();

                foreach (var assetUnit in distinctAssetUnits)
                {
                    // Each asset is looked up on its own; a link whose inventory record is not
                    // found is skipped.
                    var assetInventory = new AssetInventoryDAL().GetById(assetUnit.AssetInventoryId.Value);
                    if (assetInventory == null) continue;

                    // Assets of any equipment type other than these two are not added to either
                    // list.
                    if (assetInventory.RAEquipTypeId == 5) // ID 5 = Thickness Gauge
                        CurrentUltraSonicItem.UTAssets.Add(assetInventory);
                    else if (assetInventory.RAEquipTypeId == 21) // ID 21 = Ultrasonic Transducer
                        CurrentUltraSonicItem.TransducerAssets.Add(assetInventory);
                }
            }
            finally
            {
                _isLoadingAssets = false;
            }
        }

        // ========================================================
        // REMOVAL & ADD COMMAND HELPERS
        // Each command executes purely on its own list — no shared state.
        // ========================================================
        void ExecuteRemoveUTAsset(AssetInventoryModel asset)
        {
            // The asset leaves the on-screen list first. Every link row for that asset is then
            // deleted under each positive key, because the row may be stored under either id. With
            // both ids at zero, only the in-memory list changes.
            if (asset == null) return;
            CurrentUltraSonicItem.UTAssets?.Remove(asset);

            int localItemId = CurrentUltraSonicItem.Id;
            int serverItemId = CurrentUltraSonicItem.ItemId;
            if (localItemId > 0)
                SQLiteHelper.ExecuteQuery($"DELETE FROM InspectionItems_Units WHERE LocalItemId = {localItemId} AND AssetInventoryId = {asset.AssetInventoryId}", false, true);
            if (serverItemId > 0)
                SQLiteHelper.ExecuteQuery($"DELETE FROM InspectionItems_Units WHERE ItemId = {serverItemId} AND AssetInventoryId = {asset.AssetInventoryId}", false, true);
        }

        /// <summary>
        /// Same steps as the UT removal, but applied to the transducer list.
        /// </summary>
        void ExecuteRemoveTransducerAsset(AssetInventoryModel asset)
        {
            if (asset == null) return;
            CurrentUltraSonicItem.TransducerAssets?.Remove(asset);

            int localItemId = CurrentUltraSonicItem.Id;
            int serverItemId = CurrentUltraSonicItem.ItemId;
            if (localItemId > 0)
                SQLiteHelper.ExecuteQuery($"DELETE FROM InspectionItems_Units WHERE LocalItemId = {localItemId} AND AssetInventoryId = {asset.AssetInventoryId}", false, true);
            if (serverItemId > 0)
                SQLiteHelper.ExecuteQuery($"DELETE FROM InspectionItems_Units WHERE ItemId = {serverItemId} AND AssetInventoryId = {asset.AssetInventoryId}", false, true);
        }

        void ExecuteAddNewNDTAsset(string equipTypeName)
        {
            // The new dialog is stored in the shared unitDialogUFI field, which the completion
            // handler closes.
            unitDialogUFI = new frmUFIUnitAddDialog();

            // The constructor flag is false here, whereas ExecuteAddNewAsset passes true for winch
            // or crane inspections.
            AssetInventoryViewModel vm = new AssetInventoryViewModel(false);
            vm.PreSelectEquipmentType(equipTypeName);

            vm.OnCompleted += (sender, e) =>
            {
                // The completion handler is marshalled to the UI thread, because it closes a
                // window and shows a message box.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    unitDialogUFI.Close();
                    var savedAsset = sender as AssetInventoryModel;
                    // The dialog is always closed, but the message and the list reload happen only
                    // when the sender is a saved AssetInventoryModel.
                    if (savedAsset != null)
                    {
                        new frmMessageBox() { Message = "Asset saved successfully!", BoxTitle = "Inspection Management System", SubmitText = "Ok" }.ShowDialog();
                        // Directly refresh the NDT inventory dropdown
                        LoadNDTAssetInventories();
                    }
                });
            };

            unitDialogUFI.DataContext = vm;
            // ShowDialog blocks until the dialog closes, which the OnCompleted handler does.
            unitDialogUFI.ShowDialog();
        }

        public void LoadEquipmentForCurrentItem()
        {
            // An item that is missing, or has neither a local nor a server id, gets an emptied
            // list and no query.
            if (CurrentItem == null || (CurrentItem.Id <= 0 && CurrentItem.ItemId <= 0))
            {
                WSConItemsCollection?.Clear();
                return;
            }

            ContainerEquipDAL equipDal = new ContainerEquipDAL();
            List<ContainerEquipmentModel> allEquip = new List<ContainerEquipmentModel>();

            // Server-keyed rows are added before local-keyed rows, so when both exist the server
            // copy is the one kept.
            if (CurrentItem.ItemId > 0)
                allEquip.AddRange(equipDal.GetByItemId(CurrentItem.ItemId));
            if (CurrentItem.Id > 0)
                allEquip.AddRange(equipDal.GetByLocalItemId(CurrentItem.Id));

            // Remove duplicates based on LocalContainerEquipmentId
            allEquip = allEquip.GroupBy(x => x.LocalContainerEquipmentId)
                               .Select(g => g.First())
                               .ToList();

            // A new collection replaces the property on every load, unlike the early-return path
            // above, which clears in place.
            WSConItemsCollection = new ObservableCollection<ContainerEquipmentModel>(allEquip);
        }

        void ExecuteAddConRow(object obj)
        {
            if (WSConItemsCollection == null)
                WSConItemsCollection = new ObservableCollection<ContainerEquipmentModel>();

            // The blank row is only added to the list and flagged IsModified. Nothing is written
            // to the database here.
            WSConItemsCollection.Add(new ContainerEquipmentModel()
            {
                Type = "",
                Description = "",
                SerialNumber = "",
                SWL = "",
                ManufacturerName = "",
                CoCNumber = "",
                ConformsTo = "",
                InService = null,
                PreviousExamination = null,
                IsModified = true
            });
        }

        void ExecuteDeleteConRow(object obj)
        {
            var item = obj as ContainerEquipmentModel;
            // A parameter that is null or not a ContainerEquipmentModel, or a missing list, makes
            // this a no-op.
            if (item == null || WSConItemsCollection == null) return;

            frmMessageBox msgBox = new frmMessageBox()
            {
                Message = "Are you sure you want to delete this Equipment?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete",
                CancelText = "No, Keep"
            };
            msgBox.ShowDialog();
            // Nothing is removed unless the user confirms.
            if (!msgBox.OkClicked) return;

            WSConItemsCollection.Remove(item);

            // A row with no positive local id is only removed from the list.
            if (item.LocalContainerEquipmentId > 0)
            {
                ContainerEquipDAL dal = new ContainerEquipDAL();
                // With a server id and a connection, SyncDelete is tried first. The local row is
                // deleted here only if SyncDelete returns zero or less. Offline, or with no server
                // id, the local row is deleted directly.
                if (item.ContainerEquipmentId > 0 && InternetChecker.CheckForInternetConnection())
                {
                    var deletedItem = new List<DeletedItem>()
                    {
                        new DeletedItem() { Id = item.ContainerEquipmentId }
                    };
                    int deletedResult = dal.SyncDelete(deletedItem);
                    if (deletedResult <= 0)
                    {
                        dal.Delete(item.LocalContainerEquipmentId);
                    }
                }
                else
                {
                    dal.Delete(item.LocalContainerEquipmentId);
                }
            }
            // Raised for every confirmed delete, including rows that existed only in memory, with
            // null event args.
            OnItemSynced?.Invoke(this, null);
        }

        void LoadAssetInventories()
        {
            // With no selected categories, the current list and CurrentCategory are left
            // unchanged.
            if (SelectedCategories == null || !SelectedCategories.Any())
                return;

            var list = new AssetInventoryDAL().Get(null);

            // CurrentCategory is reset to the first selected category. This overwrites any value
            // UpdateCategoryFromItemType set earlier.
            CurrentCategory = SelectedCategories.FirstOrDefault().CategoryId;
            int mpiEquipTypeId = 3;
            int eddyEquipTypeId = 1;

            int liftingRACategoryId = 14;

            // The category checks run in order, so a first category of 2 or 5 wins even when a
            // crane or winch category is also selected.
            if (CurrentCategory == 2)
            {
                AssetInventoryList = new ObservableCollection<AssetInventoryModel>(
                    list.Where(x => x.RAEquipTypeId == mpiEquipTypeId).ToList()
                );
            }
            else if (CurrentCategory == 5)
            {
                AssetInventoryList = new ObservableCollection<AssetInventoryModel>(
                    list.Where(x => x.RAEquipTypeId == eddyEquipTypeId).ToList()
                );
            }
            else if (SelectedCategories.Any(c => c.CategoryName.Contains("Crane") || c.CategoryName.Contains("Winch")))
            {
                AssetInventoryList = new ObservableCollection<AssetInventoryModel>(
                    list.Where(x => x.RACategoryId == liftingRACategoryId).ToList()
                );
            }
            else
            {
                AssetInventoryList = new ObservableCollection<AssetInventoryModel>(list);
            }
        }

        void ExecuteAddNewAsset(object parameter)
        {
            var equipTypeName = parameter as string;
            // The command parameter must be a non-blank equipment type name, or nothing opens.
            if (string.IsNullOrWhiteSpace(equipTypeName)) return;

            bool isWinchOrCrane = SelectedCategories != null &&
                (SelectedCategories.Any(c => c.CategoryName == "Winch Inspection") ||
                 SelectedCategories.Any(c => c.CategoryName == "Crane Inspection"));

            unitDialogUFI = new frmUFIUnitAddDialog();

            AssetInventoryViewModel vmDialog = new AssetInventoryViewModel(isWinchOrCrane);
            vmDialog.PreSelectEquipmentType(equipTypeName);

            vmDialog.OnCompleted += (sender, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    unitDialogUFI.Close();
                    var savedAsset = sender as AssetInventoryModel;
                    if (savedAsset != null)
                    {
                        new frmMessageBox() { Message = "Asset saved successfully!", BoxTitle = "Inspection Management System", SubmitText = "Ok" }.ShowDialog();
                        // The reload also runs LoadAssetInventories' reset of CurrentCategory to
                        // the first selected category.
                        LoadAssetInventories();
                    }
                });
            };

            unitDialogUFI.DataContext = vmDialog;
            unitDialogUFI.ShowDialog();
        }

        // ======================================================================
        // Auto-update CurrentCategory from ItemType using Category List
        // ======================================================================
        public void UpdateCategoryFromItemType()
        {
            // This runs only when an item type is chosen, categories are selected, and one of them
            // is named exactly as a winch or crane inspection.
            if (SelectedItemType == null || SelectedItemType.ItemTypeID <= 0) return;
            if (SelectedCategories == null || !SelectedCategories.Any()) return;

            // Check if this inspection contains winch or crane
            bool isWinchOrCrane = SelectedCategories.Any(c => c.CategoryName == "Winch Inspection") ||
                                  SelectedCategories.Any(c => c.CategoryName == "Crane Inspection");
            if (!isWinchOrCrane) return;

            // Fetch the mapped categories for this ItemType
            List<CategoryModel> itemTypeCategories = SQLite.GetAll<CategoryModel>("",
                @"SELECT c.* 
          FROM category c 
          INNER JOIN itemtypecategory itc ON c.CategoryId = itc.categoryid 
          WHERE itc.itemtypeid = " + SelectedItemType.ItemTypeID);

            if (itemTypeCategories == null || !itemTypeCategories.Any()) return;

            // Match the relevant category from the selected list to get the correct CategoryId
            var relevantCategory = itemTypeCategories.FirstOrDefault(c =>
                SelectedCategories.Any(sc => sc.CategoryId == c.CategoryId));

            if (relevantCategory != null)
            {
                CurrentCategory = relevantCategory.CategoryId;
            }
        }
    }
}
