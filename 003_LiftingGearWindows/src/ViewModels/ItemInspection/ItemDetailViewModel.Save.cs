/*
 * Validates the item being edited in the inspection detail view, saves it to the local SQLite
 * store, and then tries to sync it to the server. ExecuteSaveCommand first selects the working
 * model for the current category into CurrentItem. It then runs a chain of checks, and the first
 * one that fails shows a message box and ends the save. Once every check passes, a background task
 * writes the item and its dependent records (corrective actions, container equipment, pictures,
 * ultrasonic units) under the new local Id. It then syncs the item, and after a successful sync it
 * syncs those dependents with the server ItemId. Every UI change goes through the dispatcher, and
 * CanSave is cleared before the task starts and set again on each of its four exit paths.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Zentanor.CodeBlocks;
using LiftingGear_Windows;
using System.Data;
using System.Drawing.Imaging;
using System.Threading.Tasks;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Executes the save command.
        /// </summary>
        /// <param name="obj">The object.</param>
        public void ExecuteSaveCommand(object obj)
        {
            // Declared here so the background lambda below can capture it; it is only assigned
            // once every validation step has passed.
            frmProgressBar progressBar;
            // One DAL instance serves the duplicate-serial checks, the local InsertUpdate, the
            // ultrasonic units save and the item Sync, and the background task captures it too.
            var db = new LiftingGear_Windows.DAL.InspectionItem();
            // Selects the per-category working model into CurrentItem. Value 0 means no category
            // is set yet, so it only adopts the first selected category's id and leaves
            // CurrentItem as it is. Case 6 and any unlisted value also keep the current
            // CurrentItem.
            switch (CurrentCategory)
            {
                case 0:
                    // When SelectedCategories is null or empty, CurrentCategory stays 0, and the
                    // later checks that compare it with 1036, 1050 or 1051 will not match.
                    CurrentCategory = SelectedCategories?.FirstOrDefault()?.CategoryId ?? 0;
                    break;
                case 1:
                    // The new instance is replaced at once by the category's own model, so later
                    // steps such as sub category defaulting and id mapping act on that model.
                    CurrentItem = new ItemInspectionDataModel();
                    CurrentItem = CurrentTestVisualItem;
                    break;
                case 2:
                    CurrentItem = new ItemInspectionDataModel();
                    CurrentItem = CurrentMpiItem;
                    break;
                case 3:
                    CurrentItem = new ItemInspectionDataModel();
                    CurrentItem = CurrentDyePenItem;
                    break;
                case 4:
                    CurrentItem = new ItemInspectionDataModel();
                    CurrentItem = CurrentVisualItem;
                    break;
                // The ultrasonic category uses id 1050 rather than a small number. The units save
                // further down also keys on 1050.
                case 1050:
                    CurrentItem = new ItemInspectionDataModel();
                    CurrentItem = CurrentUltraSonicItem;
                    break;
                case 5:
                    CurrentItem = new ItemInspectionDataModel();
                    CurrentItem = CurrentEddyItem;
                    break;
                case 7:
                    CurrentItem = new ItemInspectionDataModel();
                    CurrentItem = CurrentQuarantineItem;
                    break;
                case 8:
                    CurrentItem = new ItemInspectionDataModel();
                    CurrentItem = CurrentRejectedItem;
                    break;
                case 6:
                    break;
            }
            // This is empty when no category is selected. It is used for the category name checks
            // further down.
            string categoryName = SelectedCategories?.FirstOrDefault()?.CategoryName ?? string.Empty;

            // Pictures are required except for rejected, quarantine, test & visual and rope access items
            if (!categoryName.Contains("Rejected Items")
                && !categoryName.Contains("Quarantine Items")
                && !categoryName.Contains("Test & Visual Items")
                     && !categoryName.Contains("Rope Access Inspection"))
            {
                // A null list and an empty list both fail this check. The method returns before
                // CanSave or the progress bar is touched, so nothing has been written yet.
                if (CurrentItem.InspectionItemPictures == null || CurrentItem.InspectionItemPictures.Count == 0)
                {
                    frmMessageBox fbox = new frmMessageBox();
                    fbox.Message = "Attach Atleast One Picture.";
                    fbox.BoxTitle = "Inspection Management System";
                    fbox.SubmitText = "Ok, Got It";
                    fbox.CancelText = "Cancel";
                    fbox.ShowDialog();
                    return;
                }
            }

            // Outside IsDORVERIXTracks mode, an unset sub category takes the first sub category of
            // CurrentCategory. It stays 0 when that category has none.
            if (!IsDORVERIXTracks)
            {
                // An unset sub category is replaced by the first sub category stored for
                // CurrentCategory, so the later "Please Select Any Category First" check only
                // fires when the category has none.
                if (CurrentItem.SubCategoryId == 0)
                {
                    CategoryModel objCategory = SelectedCategories.FirstOrDefault();
                    // The lookup is keyed by CurrentCategory, not by the first selected category,
                    // so in case 0 it uses the id that was adopted just above.
                    List<SubCategoryModel> data1 = new SubCategory().Get(new SubCategoryModel() { CategoryId = CurrentCategory });
                    CurrentItem.SubCategoryId = (data1 != null && data1.Count > 0 ? data1.FirstOrDefault().Id : 0);
                }
            }
            // This second defaulting pass runs in both modes, but it only changes anything in
            // IsDORVERIXTracks mode, because outside that mode the same query has already run.
            // Categories 1, 2, 3 and 14 are never defaulted here, so in that mode they need a sub
            // category picked by the user.
            int[] excludedCategoryIds = { 1, 2, 3, 14 };
            if (CurrentItem.SubCategoryId == 0 && !excludedCategoryIds.Contains(CurrentCategory))
            {
                List<SubCategoryModel> data = new SubCategory().Get(new SubCategoryModel() { CategoryId = CurrentCategory });

                CurrentItem.SubCategoryId = data != null && data.Count > 0 ? data.FirstOrDefault().Id : 0;
            }
            // An ItemType of 0 or -1 counts as not selected. A positive value is also mapped to
            // its local sync id so the saved record links to the local item type row. Other
            // negative values pass without a mapped id.
            if (CurrentItem.ItemType == 0 || CurrentItem.ItemType == -1)
            {
                frmMessageBox fbox = new frmMessageBox();
                fbox.Message = "Please Select Item Type / Structure Name";
                fbox.BoxTitle = "Inspection Management System";
                fbox.SubmitText = "Ok, Got It";
                fbox.CancelText = "Cancel";
                fbox.ShowDialog();
                return;
            }
            else
            {
                if (CurrentItem.ItemType > 0)
                {
                    CurrentItem.LocalItemTypeId = Convert.ToInt32(ITDB.GetSyncIdByItemTypeId(CurrentItem.ItemType));
                }
            }
            // A description is only required when CurrentCategory is between 1 and 19. Larger ids
            // such as 1036, 1050 or 1051 may be saved without one.
            if (String.IsNullOrEmpty(CurrentItem.Description))
            {
                if (CurrentCategory > 0 && CurrentCategory < 20)
                {
                    frmMessageBox fbox = new frmMessageBox();
                    fbox.Message = "Please Enter Description";
                    fbox.BoxTitle = "Inspection Management System";
                    fbox.SubmitText = "Ok, Got It";
                    fbox.CancelText = "Cancel";
                    fbox.ShowDialog();
                    return;
                }
            }


            // The serial number is required for every category. Only the wording changes, and it
            // keys on CurrentItem.CategoryId (1037) rather than CurrentCategory.
            if (String.IsNullOrEmpty(CurrentItem.SerialNo))
            {
                if (CurrentItem.CategoryId == 1037)
                {
                    frmMessageBox fbox = new frmMessageBox();
                    fbox.Message = "Please Enter Serial / CVI_ID /Report Ref / Number";
                    fbox.BoxTitle = "Inspection Management System";
                    fbox.SubmitText = "Ok, Got It";
                    fbox.CancelText = "Cancel";
                    fbox.ShowDialog();
                }
                else
                {
                    frmMessageBox fbox = new frmMessageBox();
                    fbox.Message = "Please Enter Serial Number";
                    fbox.BoxTitle = "Inspection Management System";
                    fbox.SubmitText = "Ok, Got It";
                    fbox.CancelText = "Cancel";
                    fbox.ShowDialog();
                }
                // This one return serves both message branches, so an empty serial always stops
                // the save.
                return;
            }
            else if (!(!categoryName.Contains("Test & Visual Items") &&
                    !categoryName.Contains("Eddy Current Items") &&
                    !categoryName.Contains("Quarantine Items") &&
                     !categoryName.Contains("Rejected Items") &&
                     !categoryName.Contains("Rope Access Inspection")
                      && !categoryName.Contains("MPI Items") && !categoryName.Contains("Dye pen Items"))
                      || categoryName.Contains("Visual Inspection Items"))
            {
                // The branch is entered when the category name contains none of the listed names,
                // which includes an empty name, or when it contains "Visual Inspection Items".
                // Because it is an else-if after the serial check, it runs whenever a serial has
                // been entered.
                bool IsTVI = SelectedCategories.FirstOrDefault().CategoryName.Contains("Test & Visual Items");

                if (!IsTVI)
                {
                    // Items whose CategoryId is 2 or 3 skip the manufacturer rule. A positive
                    // ManufacturerId is mapped to its local sync id, 0 stops the save, and a
                    // negative value passes with no mapping.
                    if (CurrentItem.CategoryId != 2 && CurrentItem.CategoryId != 3)
                    {
                        if (CurrentItem.ManufacturerId > 0)
                        {
                            CurrentItem.LocalManufactureId = Convert.ToInt32(manuDB.GetSyncIdByManufactureId(CurrentItem.ManufacturerId));
                        }
                        else if (CurrentItem.ManufacturerId == 0)
                        {
                            frmMessageBox fbox = new frmMessageBox();
                            fbox.Message = "Please Select Manufacturer";
                            fbox.BoxTitle = "Inspection Management System";
                            fbox.SubmitText = "Ok, Got It";
                            fbox.CancelText = "Cancel";
                            fbox.ShowDialog();
                            return;
                        }
                    }
                }
                // A standard is required for every category that enters this branch, including
                // Test & Visual items that reach it through the "Visual Inspection Items" clause.
                if (CurrentItem.StandardId == 0)
                {
                    frmMessageBox fbox = new frmMessageBox();
                    fbox.Message = "Please Select Standard";
                    fbox.BoxTitle = "Inspection Management System";
                    fbox.SubmitText = "Ok, Got It";
                    fbox.CancelText = "Cancel";
                    fbox.ShowDialog();
                    return;
                }
            }

            // Both a non-zero LocationId and a selected location object are required. The local
            // location id is taken from SelectedLocation, not looked up from LocationId.
            if (CurrentItem.LocationId != 0)
            {
                if (SelectedLocation != null)
                {
                    CurrentItem.LocalLocationId = SelectedLocation.LocalInternalLocationId;
                }
                else
                {
                    frmMessageBox fbox = new frmMessageBox();
                    fbox.Message = "Please Select Location";
                    fbox.BoxTitle = "Inspection Management System";
                    fbox.SubmitText = "Ok, Got It";
                    fbox.CancelText = "Cancel";
                    fbox.ShowDialog();
                    return;
                }
            }
            else
            {
                frmMessageBox fbox = new frmMessageBox();
                fbox.Message = "Please Select Location";
                fbox.BoxTitle = "Inspection Management System";
                fbox.SubmitText = "Ok, Got It";
                fbox.CancelText = "Cancel";
                fbox.ShowDialog();
                return;
            }
            // Validate Equipment Type for Hydraulic Stands (CategoryID 1051)
            if (CurrentCategory == 1051 && WSConItemsCollection != null && WSConItemsCollection.Any())
            {
                // Every container equipment row must have a non-blank Type. The first blank row
                // stops the save, and an empty collection skips the check.
                foreach (var item in WSConItemsCollection)
                {
                    if (string.IsNullOrWhiteSpace(item.Type))
                    {
                        frmMessageBox fbox = new frmMessageBox();
                        fbox.Message = "Equipment Type is required.Please enter an Equipment Type before proceeding.";
                        fbox.BoxTitle = "Inspection Management System";
                        fbox.SubmitText = "Ok, Got It";
                        fbox.CancelText = "Cancel";
                        fbox.ShowDialog();
                        return;
                    }
                }
            }
            // MPI and Dye pen categories are excluded from the earlier standard check, so this is
            // where they get it. Visual Inspection items are checked a second time here.
            if (categoryName.Contains("MPI Items") || categoryName.Contains("Dye pen Items") || categoryName.Contains("Visual Inspection Items"))
            {
                if (CurrentItem.StandardId == 0)
                {
                    frmMessageBox fbox = new frmMessageBox();
                    fbox.Message = "Please Select Standard";
                    fbox.BoxTitle = "Inspection Management System";
                    fbox.SubmitText = "Ok, Got It";
                    fbox.CancelText = "Cancel";
                    fbox.ShowDialog();
                    return;
                }
            }
            // These two failures show a message without a return. The save still does not happen,
            // because all of the saving code sits in the final else of this chain.
            if (CurrentItem.SubCategoryId == 0)
            {
                frmMessageBox fbox = new frmMessageBox();
                fbox.Message = "Please Select Any Category First";
                fbox.BoxTitle = "Inspection Management System";
                fbox.SubmitText = "Ok, Got It";
                fbox.CancelText = "Cancel";
                fbox.ShowDialog();
            }
            else if (CurrentItem.InspectorId == 0)
            {
                frmMessageBox fbox = new frmMessageBox();
                fbox.Message = "Please Select Inspector";
                fbox.BoxTitle = "Inspection Management System";
                fbox.SubmitText = "Ok, Got It";
                fbox.CancelText = "Cancel";
                fbox.ShowDialog();
            }
            else
            {
                // Category 1036 additionally needs a suspect area before it can be saved.
                if (CurrentCategory == 1036)
                {
                    if (CurrentItem.SusAreaId == 0)
                    {
                        frmMessageBox fbox = new frmMessageBox();
                        fbox.Message = "Please Select Suspect Area";
                        fbox.BoxTitle = "Inspection Management System";
                        fbox.SubmitText = "Ok, Got It";
                        fbox.CancelText = "Cancel";
                        fbox.ShowDialog();
                        return;
                    }
                }
                // An Id of 0 or less means the item has not been stored locally yet. The serial
                // must then be unique within its sub category, as checked by IsExists.
                if (CurrentItem.Id <= 0)
                {
                   
                    bool isAlreadyExists = db.IsExists(CurrentItem.SerialNo, CurrentItem.SubCategoryId);

                    if (isAlreadyExists)
                    {
                        frmMessageBox fbox = new frmMessageBox();
                        fbox.Message = "This serial number already exists. Please provide a unique serial number.";
                        fbox.BoxTitle = "Inspection Management System";
                        fbox.SubmitText = "Ok, Got It";
                        fbox.CancelText = "Cancel";
                        fbox.ShowDialog();
                        return;
                    }
                }
                else
                {
                    // Edit mode: allow edit, but do NOT allow duplicates under the same sub category.
                    // If serial unchanged, allow. If changed, block only if it collides with another record.
                    var existing = new LiftingGear_Windows.DAL.InspectionItem()
                        .Get(new InspectionItemModel() { Id = CurrentItem.Id })
                        .FirstOrDefault();

                    // The stored serial is read back by local Id. When the normalized old and new
                    // serials match, no lookup is made, so an edited record is never flagged as a
                    // duplicate of itself. If the stored row cannot be found, the check is
                    // skipped.
                    if (existing != null && NormalizeSerial(existing.SerialNo) != NormalizeSerial(CurrentItem.SerialNo))
                    {
                        bool isAlreadyExists = db.IsExists(CurrentItem.SerialNo, CurrentItem.SubCategoryId);

                        if (isAlreadyExists)
                        {
                            frmMessageBox fbox = new frmMessageBox();
                            fbox.Message = "This serial number already exists. Please provide a unique serial number.";
                            fbox.BoxTitle = "Inspection Management System";
                            fbox.SubmitText = "Ok, Got It";
                            fbox.CancelText = "Cancel";
                            fbox.ShowDialog();
                            return;
                        }
                    }
                }
                // Turning CanSave off blocks a second save while the task runs. Each exit path of
                // the task turns it back on inside the dispatcher.
                CanSave = false;
                CurrentItem.JobNo = FetchDataParam.jobNo;
                // The progress bar is created and shown on the UI thread before the task starts.
                // From then on it is only touched through Dispatcher.Invoke.
                progressBar = new frmProgressBar();
                progressBar.Progress = 0;
                progressBar.Show();
                progressBar.Start();
                // The task is created and started explicitly and runs off the UI thread. Every
                // message box, progress change and CurrentItem reassignment inside it is
                // marshalled back with Dispatcher.Invoke.
                new System.Threading.Tasks.Task(() =>
                {
                    bool shouldSwitch = false;
                    try
                    {
                        // The DAL works on an InspectionItemModel copy. After InsertUpdate the
                        // code reads Id and ItemId back from that copy, so this step relies on
                        // InsertUpdate filling them in.
                        var model = (InspectionItemModel)CurrentItem.CopyTo<InspectionItemModel>();
                        if (db.InsertUpdate(model) > 0)
                        {
                            // Update the model id after inserting or updating
                            CurrentItem.Id = model.Id;
                            // Copying the ids back lets the dependent records below link to the
                            // local Id.
                            CurrentItem.ItemId = model.ItemId;

                            // Save Corrective Action data if available (for new items in category 1049/7)
                            bool isNewItem = CurrentItem.ItemId == 0 && (CurrentCategory == 1049 || CurrentCategory == 7);
                            if (isNewItem && CurrentItem.CorrectiveActionDataModel != null)
                            {
                                var caModel = CurrentItem.CorrectiveActionDataModel.CorActionModel;
                                // A corrective action is only stored when a criticality has been
                                // chosen. Its ItemID is still 0 at this point for a new item and
                                // is replaced after the item sync.
                                if (caModel != null && caModel.CriticalityId > 0)
                                {
                                    caModel.ItemID = CurrentItem.ItemId;
                                    caModel.LocalItemId = CurrentItem.Id;
                                    caModel.JobNo = FetchDataParam.jobNo;
                                    caModel.ModifiedOn = DateTime.Now;
                                    new LiftingGear_Windows.DAL.CorrectiveActions().InsertUpdate(caModel);

                                    // Save CA pictures
                                    foreach (var pic in CurrentItem.CorrectiveActionDataModel.CorActionPictures)
                                    {
                                        // Only pictures flagged IsUpdated == 1 are written. They
                                        // are linked through caModel.Id as read after the
                                        // corrective action's InsertUpdate.
                                        if (pic.IsUpdated == 1)
                                        {
                                            pic.LocalCarId = caModel.Id;
                                            new LiftingGear_Windows.DAL.CorrectiveActionsPictures().InsertUpdate(pic);
                                        }
                                    }
                                }
                            }

                            // Save Container Equipment data for Hydraulic Stands (CategoryID 1051)
                            if (CurrentCategory == 1051)
                            {
                                // A list snapshot of the UI collection is taken. When the
                                // collection is null, equipment rows are neither saved nor
                                // deleted.
                                var equipmentItems = WSConItemsCollection?.ToList();
                                if (equipmentItems != null)
                                {
                                    var equipDB = new LiftingGear_Windows.DAL.ContainerEquipDAL();
                                    
                                    // 1. Get existing items from DB for this parent
                                    var existingItems = equipDB.GetByLocalItemId(model.Id);
                                    // The stored ids are read before any insert, so rows added in
                                    // this save are never candidates for deletion.
                                    var existingIds = existingItems.Select(ei => ei.LocalContainerEquipmentId).ToList();

                                    // 2. Save current items (Insert or Update)
                                    foreach (var equipItem in equipmentItems)
                                    {
                                        equipItem.LocalItemId = model.Id;
                                        equipItem.ItemId = model.ItemId;
                                        var result = equipDB.InsertUpdate(equipItem);
                                        if (result > 0)
                                        {
                                            // IsModified is cleared only when that row's
                                            // InsertUpdate reports success.
                                            equipItem.IsModified = false;
                                        }
                                    }

                                    // 3. Delete the stored items that were removed in the UI
                                    var keptIds = equipmentItems.Where(e => e.LocalContainerEquipmentId > 0).Select(e => e.LocalContainerEquipmentId).ToList();
                                    // Example: the database holds rows 5, 6 and 7, and the UI
                                    // keeps 5 and 7 and adds a new row. existingIds is {5, 6, 7},
                                    // keptIds holds 5, 7 and any id the new row received, so only
                                    // row 6 is deleted.
                                    foreach (var existingId in existingIds)
                                    {
                                        if (!keptIds.Contains(existingId))
                                            equipDB.Delete(existingId);
                                    }
                                }
                            }

                            // Save Item Inspection Pictures if available
                            if (CurrentItem.InspectionItemPictures != null)
                            {
                                // Example: a picture with Id 12, IsUpdated 0 and no comments is
                                // skipped. The same picture with a comment is written again. A
                                // picture with Id 0 is always written.
                                foreach (var pic in CurrentItem.InspectionItemPictures)
                                {
                                    // Skip already-saved pictures unless they were updated or carry comments
                                    if ((pic.Id != 0 && pic.IsUpdated <= 0) && string.IsNullOrWhiteSpace(pic.Comments))
                                        continue;

                                    // ItemMasterId takes the local item Id, and IsUpdated is set
                                    // to 1 before the write.
                                    pic.ItemMasterId = model.Id;
                                    pic.IsUpdated = 1;
                                    new LiftingGear_Windows.DAL.InspectionItemPictures().InsertUpdate(pic);
                                }
                            }
                            // OnItemSaved is raised on the background thread with this as sender,
                            // after the local writes and before any sync is tried.
                            OnItemSaved?.Invoke(this, null);
                            shouldSwitch = false;
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Halfway on the bar marks the end of the local save. Full
                                // progress is only shown after a successful item sync.
                                progressBar.Progress = 50;
                            });


                            // Save InspectionItems_Units for ultrasonic items (CategoryID 1050)
                            if (CurrentCategory == 1050 && CurrentItem.Id > 0)
                            {
                                // The rows are built from CurrentUltraSonicItem's UT and
                                // transducer assets, not from CurrentItem. Only AssetInventoryId
                                // is set, and SaveInspectionItemsUnits receives both the local Id
                                // and the current ItemId.
                                var unitsList = new System.Collections.Generic.List<InspectionItemsUnitsModel>();
                                foreach (var asset in CurrentUltraSonicItem.UTAssets)
                                {
                                    unitsList.Add(new InspectionItemsUnitsModel()
                                    {
                                        AssetInventoryId = asset.AssetInventoryId

                                    });
                                }
                                foreach (var asset in CurrentUltraSonicItem.TransducerAssets)
                                {
                                    unitsList.Add(new InspectionItemsUnitsModel()
                                    {
                                        AssetInventoryId = asset.AssetInventoryId

                                    });
                                }
                                db.SaveInspectionItemsUnits(CurrentItem.Id, CurrentItem.ItemId, unitsList);
                            }

                            // The item is synced on its own in a one-element list. A result of 1
                            // or more takes the synced path. Anything lower falls to the offline
                            // branch, which leaves the record local.
                            int i = db.Sync(new System.Collections.Generic.List<InspectionItemModel> { model }, true);
                            if (i >= 1)
                            {
                                // Load the latest synced item to get updated data
                                #region Update UI after save                        
                                Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Progress = 100;
                            });

                                // The row is read back by local Id to pick up the server ItemId
                                // written during the sync. If the row is missing, the ItemId stays
                                // as it was.
                                var syncedItem = new LiftingGear_Windows.DAL.InspectionItem().Get(new InspectionItemModel() { Id = model.Id }).FirstOrDefault();
                                if (syncedItem != null)
                                {
                                // Set the updated data back
                                model.ItemId = syncedItem.ItemId;
                                    CurrentItem.ItemId = syncedItem.ItemId;

                                    // Update Corrective Actions ItemID after item sync (for new items)
                                    if (isNewItem && CurrentItem.CorrectiveActionDataModel?.CorActionModel?.CriticalityId > 0)
                                    {
                                        var caModel = CurrentItem.CorrectiveActionDataModel.CorActionModel;
                                        caModel.ItemID = CurrentItem.ItemId;
                                        // The corrective action is synced once it carries the
                                        // server ItemID. Its row is then read back by local Id to
                                        // get the carID the server assigned.
                                        int caResult = new LiftingGear_Windows.DAL.CorrectiveActions().Sync(new System.Collections.Generic.List<CorrectiveActionsModel> { caModel });
                                        if (caResult > 0)
                                        {
                                            // Get synced CA to retrieve carID
                                            var syncedCA = Zentanor.CodeBlocks.SQLiteManager.SQLite
                                                .GetAll<CorrectiveActionsModel>("", $"SELECT * FROM Corrective_Actions WHERE Id = {caModel.Id}").FirstOrDefault();

                                            // Only unsynced pictures linked to this corrective
                                            // action's local Id are sent. Each gets the server
                                            // carID and a SyncId equal to its local Id as text.
                                            if (syncedCA != null && syncedCA.carID > 0)
                                            {
                                                // Sync CA pictures with carID
                                                var caPicsToSync = Zentanor.CodeBlocks.SQLiteManager.SQLite
                                                    .GetUnsync<CorrectiveActionsPicturesModel>(EnumTables.Corrective_Actions_Pictures.ToString())
                                                    .Where(p => p.LocalCarId == syncedCA.Id).ToList();

                                                foreach (var pic in caPicsToSync)
                                                {
                                                    pic.CarID = syncedCA.carID;
                                                    pic.SyncId = pic.Id.ToString();
                                                }
                                                new LiftingGear_Windows.DAL.CorrectiveActionsPictures().Sync(caPicsToSync);
                                            }
                                        }
                                    }
                                }
                                // All unsynced item pictures are read and then narrowed to this
                                // item's local Id. imagecount stays 0 when none are unsynced, and
                                // a Sync result of -1 triggers the partial-failure message shown
                                // later.
                                var iipList = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures");
                                int imagecount = 0;
                                if (iipList.Count > 0)
                                {
                                    // Get only the unsynced pictures of this item
                                    iipList = iipList.Where(x => x.ItemMasterId == model.Id).ToList();
                                    foreach (var pic in iipList)
                                    {
                                        pic.SyncId = pic.Id.ToString();
                                    }

                                    imagecount = new LiftingGear_Windows.DAL.InspectionItemPictures().Sync(iipList);
                                }

                                // Sync InspectionItems_Units for ultrasonic items (CategoryID 1050)
                                if (CurrentCategory == 1050 && model.ItemId > 0)
                                {
                                    // Update ItemId for all units with this LocalItemId
                                    string updateCmd = $"UPDATE InspectionItems_Units SET ItemId = {model.ItemId} WHERE LocalItemId = {model.Id}";
                                    // Units rows saved earlier still carry the pre-sync ItemId, so
                                    // every row for this local Id is first updated to the server
                                    // ItemId. Only rows with IsUpdated = 1 are then sent.
                                    Zentanor.CodeBlocks.SQLiteManager.SQLiteHelper.ExecuteQuery(updateCmd);

                                    // Now sync units where IsUpdated = 1 for this LocalItemId
                                    var unitsToSync = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetAll<InspectionItemsUnitsModel>(
                                        "", $"SELECT * FROM InspectionItems_Units WHERE LocalItemId = {model.Id} AND IsUpdated = 1");

                                    if (unitsToSync.Any())
                                    {
                                        db.SyncInspectionItemsUnits(unitsToSync);
                                    }
                                }

                                // Sync Container Equipment Data for Hydraulic Stands (CategoryID 1051)
                                if (CurrentCategory == 1051 && model.ItemId > 0)
                                {
                                    // Update ItemId in ContainerEquipment from the newly synced item
                                    var equipmentItems = WSConItemsCollection?.ToList();
                                    // The server ItemId is stamped on each equipment row in the UI
                                    // collection before those rows are sent through
                                    // ContainerEquipDAL.Sync.
                                    if (equipmentItems != null && equipmentItems.Any())
                                    {
                                        foreach (var equipItem in equipmentItems)
                                        {
                                            equipItem.ItemId = model.ItemId;
                                        }
                                        
                                        // Sync the equipment items to server
                                        var equipmentDB = new LiftingGear_Windows.DAL.ContainerEquipDAL();
                                        int equipmentSyncResult = equipmentDB.Sync(equipmentItems);
                                    }
                                }

                                #endregion
                                // The background thread blocks for one second before OnItemSynced
                                // is raised with model as the sender.
                                System.Threading.Thread.Sleep(1000);
                                OnItemSynced?.Invoke(model, null);

                                #region Update UI after sync
                                // Everything in this block runs on the UI thread. CurrentItem gets
                                // both ids before the crane media save, the corrective action
                                // window and the reload use it.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Update CurrentItem with the synced ItemId
                                    CurrentItem.ItemId = model.ItemId;
                                    CurrentItem.Id = model.Id; // Ensure local ID is also properly set

                                    // Save Crane Lifting Inspection Media data after all tasks are completed
                                    if (SelectedCategories?.FirstOrDefault()?.CategoryId == 10)
                                    {
                                        // For category 10, any crane media row without a
                                        // ModifiedBy or CreatedBy gets the logged-in user's id
                                        // before the list is saved.
                                        if (CurrentItem.CraneLMediaList != null && CurrentItem.CraneLMediaList.Count > 0)
                                        {
                                            // Fill in missing user ids
                                            foreach (var craneMedia in CurrentItem.CraneLMediaList)
                                            {
                                                craneMedia.ModifiedBy = (craneMedia.ModifiedBy != null) ? craneMedia.ModifiedBy : GetLoginParameter.UserId;
                                                craneMedia.CreatedBy = (craneMedia.CreatedBy != null) ? craneMedia.CreatedBy : GetLoginParameter.UserId;
                                            }
                                            ExecuteCraneMediaSaveCommand(CurrentItem.CraneLMediaList);
                                        }
                                    }

                                    // The progress bar is closed before the modal result box so it
                                    // does not stay visible behind the dialog.
                                    progressBar.Close();

                                    var message = "";

                                    // imagecount is -1 only when picture sync reported a failure.
                                    // The item itself has synced in this branch, so only the
                                    // wording of the message changes.
                                    if(imagecount == -1)
                                    {
                                        message = "Item saved and synced successfully. However, some images failed to sync to the server. Please contact the Product Administrator for assistance.";
                                    }
                                    else
                                    {
                                        message = "Item Saved and Synced Successfully.";
                                    }

                                    frmMessageBox fbox = new frmMessageBox();
                                    fbox.Message = message;
                                    fbox.BoxTitle = "Inspection Management System";
                                    fbox.SubmitText = "Ok";
                                    fbox.CancelText = "";
                                    fbox.ShowDialog();

                                    // Refresh the model after sync
                                    model = new LiftingGear_Windows.DAL.InspectionItem().Get(new InspectionItemModel() { Id = model.Id }).FirstOrDefault();

                                    // The flag works once: it is cleared before the corrective
                                    // action window opens, so a later save does not open it again.
                                    if (_openCAAfterSave)
                                    {
                                        _openCAAfterSave = false;
                                        OpenCorrectiveActionForItem(CurrentItem);
                                    }

                                    // Category 1023 reloads CurrentItem from VIEW_INSPECTIONITEMS
                                    // and keeps the form open on it. Every other category raises
                                    // OnCompleted with the refreshed model instead.
                                    if (SelectedCategories?.FirstOrDefault()?.CategoryId == 1023)
                                        CurrentItem = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetAll<ItemInspectionDataModel>("", $"SELECT * FROM VIEW_INSPECTIONITEMS WHERE Id = {model.Id}").FirstOrDefault();
                                    else
                                        OnCompleted?.Invoke(model, null);
                                    // Re-enabling CanSave is the last step, after every dialog on
                                    // this path has been closed.
                                    CanSave = true;
                                });
                                #endregion
                            }
                            else
                            {
                                #region Update UI when not synced
                                // The offline path mirrors the synced path without syncing any
                                // dependents. Pictures, units and equipment stay local with their
                                // pending flags.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    CurrentItem.ItemId = model.ItemId;
                                    CurrentItem.Id = model.Id; // Ensure local ID is also properly set

                                    // Save Crane Lifting Inspection Media data locally
                                    if (SelectedCategories?.FirstOrDefault()?.CategoryId == 10)
                                    {
                                        if (CurrentItem.CraneLMediaList != null && CurrentItem.CraneLMediaList.Count > 0)
                                        {
                                            // Fill in missing user ids
                                            foreach (var craneMedia in CurrentItem.CraneLMediaList)
                                            {
                                                craneMedia.ModifiedBy = (craneMedia.ModifiedBy != null) ? craneMedia.ModifiedBy : GetLoginParameter.UserId;
                                                craneMedia.CreatedBy = (craneMedia.CreatedBy != null) ? craneMedia.CreatedBy : GetLoginParameter.UserId;
                                            }
                                            ExecuteCraneMediaSaveCommand(CurrentItem.CraneLMediaList);
                                        }
                                    }

                                    progressBar.Close();

                                    frmMessageBox fbox = new frmMessageBox();
                                    // The record is already stored at this point, so the wording
                                    // tells the user it will sync later rather than that the save
                                    // failed.
                                    fbox.Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.";
                                    fbox.BoxTitle = "Inspection Management System";
                                    fbox.SubmitText = "Ok";
                                    fbox.CancelText = "Cancel";
                                    fbox.ShowDialog();

                                    model = new LiftingGear_Windows.DAL.InspectionItem().Get(new InspectionItemModel() { Id = model.Id }).FirstOrDefault();

                                    if (_openCAAfterSave)
                                    {
                                        _openCAAfterSave = false;
                                        OpenCorrectiveActionForItem(CurrentItem);
                                    }

                                    if (SelectedCategories?.FirstOrDefault()?.CategoryId == 1023)
                                        CurrentItem = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetAll<ItemInspectionDataModel>("", $"SELECT * FROM VIEW_INSPECTIONITEMS WHERE Id = {model.Id}").FirstOrDefault();
                                    else
                                        OnCompleted?.Invoke(model, null);
                                    CanSave = true;
                                });
                                #endregion
                            }
                        }
                        else
                        {
                            // InsertUpdate returned 0 or less, so no dependent record was written.
                            // The user is told and CanSave is restored.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                frmMessageBox fbox = new frmMessageBox();
                                fbox.Message = "The item could not be saved.";
                                fbox.BoxTitle = "Inspection Management System";
                                fbox.SubmitText = "Ok";
                                fbox.CancelText = "Cancel";
                                fbox.ShowDialog();
                                CanSave = true;
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown anywhere in the task lands here, including after
                        // the local save. Rows already written stay in place, and only the
                        // progress bar, the message and CanSave are handled.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            frmMessageBox fbox = new frmMessageBox();
                            // The exception's message text is shown to the user as it is.
                            fbox.Message = $"An error occurred: {ex.Message}";
                            fbox.BoxTitle = "Inspection Management System";
                            fbox.SubmitText = "Ok";
                            fbox.CancelText = "Cancel";
                            fbox.ShowDialog();
                            CanSave = true;
                        });                        
                    }                    
                }).Start();


            }
        }
    }
}
