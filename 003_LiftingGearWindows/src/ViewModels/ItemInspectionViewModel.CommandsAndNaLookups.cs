/*
 * Holds the row-level commands of the item inspection grid, plus helpers that find or create "NA"
 * lookup records and a "Rope Access" item type in the local store and push them to the server.
 * Delete, move-to-test and move-to-visual show a progress bar on the UI thread, do their database
 * and sync work on a background task, and return to the UI thread through the dispatcher to close
 * the bar, show a message and update ItemsCollection. Copy, view, edit and add only prepare
 * CurrentModel and raise OnAddEditPressed so an editor can open it. The lookup helpers depend on
 * each other's results: EnsureNaStandard needs the StandardType returned by EnsureNaStandardType,
 * and the manufacturer helper takes the item type id as its argument.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System.Windows;
using LiftingGear_Windows.DAL;
using Zentanor.CodeBlocks;
using DORVERIX.Entities;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel:BaseViewModel,IDisposable
    {
        /// <summary>
        /// Deletes the given grid item after the user confirms. The local delete must report
        /// affected rows before anything else happens. Container equipment cleanup and the server
        /// delete follow. The row leaves ItemsCollection whether or not the server delete succeeds.
        /// </summary>
        void ExecuteDeleteCommand(object obj)
        {
            if (obj == null)
                return;

            // The dialog is modal, so the check below runs only after the user answers. Cancelling
            // returns before CurrentModel is touched.
            var messageBox = new frmMessageBox() { Message = "Sure to Delete this Item", BoxTitle="Inspection Management System - CONFIRMATION", SubmitText="Yes, Delete This", CancelText="No, Keep This"};
            messageBox.ShowDialog();

            if (!messageBox.OkClicked)
                return;

            // CurrentModel is assigned only once deletion is confirmed.
            CurrentModel = (ItemInspectionDataModel)obj;

            // The DAL works on InspectionItemModel, so the data model is copied into one. current
            // keeps a reference to this exact row, so the background work still removes the right
            // item if CurrentModel changes meanwhile.
            var model = CommonMethods.CopyTo<InspectionItemModel>(CurrentModel);
            var current = CurrentModel;

            // Each outcome below, including a faulted task, closes this bar through the
            // dispatcher, because it belongs to the UI thread.
            var progressBar = new frmProgressBar();
            progressBar.IsIndeterminate = true;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();
            Task.Factory.StartNew(() =>
            {
                // A positive row count from the local delete is the only condition that leads on
                // to cleanup and server sync.
                if (new DAL.InspectionItem().Delete(model) > 0)
                {
                    OnItemSaved?.Invoke(model, null);

                    // The server delete request uses ItemId, not the local Id.
                    DeletedItem di = new DeletedItem() { Id = model.ItemId };

                    if (current.CategoryId == 1051)    // Containers
                    {
                        var contDAL = new ContainerEquipDAL();

                        // The children are read before their local rows are removed, so their
                        // ContainerEquipmentId values are still known for the server delete below.
                        var contItems = contDAL.GetByLocalItemId(current.Id);
                        // Child rows are deleted by local Id and then by ItemId. A zero value
                        // skips that branch, so an item without a server id removes only its
                        // local-linked rows.
                        if (current.Id > 0)
                            contDAL.DeleteByLocalItemId(current.Id);

                        if (model.ItemId > 0)
                            contDAL.DeleteByItemId(model.ItemId);

                        // Only children that carry a server id are sent for server deletion. For
                        // example, children with ContainerEquipmentId 5, 0 and 7 give two
                        // DeletedItem entries, 5 and 7.
                        var childs = contItems.Where(x => x.ContainerEquipmentId > 0).
                                     Select(x => new DeletedItem() { Id = x.ContainerEquipmentId }).ToList();

                        if (childs.Any())
                            contDAL.SyncDelete(childs);
                    }


                    // This sends the item's own server delete. A positive count selects the
                    // success path; zero selects the "deleted locally" message.
                    var rowsAffected = new DAL.InspectionItem().SyncDelete(new List<DeletedItem>() { di });

                    if (rowsAffected > 0)
                    {
                        OnItemSynced?.Invoke(model, null);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            // RefreshCommand receives the DeletedItem before the success message
                            // is shown.
                            RefreshCommand.Execute(di);
                            new frmMessageBox() { Message = "Item Deleted and Synced Successfully.", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "" }.ShowDialog();
                        });
                    }
                    else
                    {
                        // The local delete stands even though the server delete reported no rows.
                        // The user is told to sync later.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            new frmMessageBox() { Message = "Record deleted locally.\n Please sync changes to the server when an internet connection is available. \n If the problem persists, contact the Product Administrator for assistance.", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                        });
                    }

                    // Dispatcher.Invoke runs synchronously and the message box above is modal, so
                    // the row is removed only after the user closes that message.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ItemsCollection.Remove(current);
                    });
                }
                else
                {
                    // Local delete affected no rows. Nothing was synced, and the row stays in the
                    // grid.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new frmMessageBox() { Message = "Process Failed. Try Again Later", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It" , CancelText = "Cancel"}.ShowDialog();
                    });
                }
            }).ContinueWith(t => Application.Current.Dispatcher.Invoke(() =>
            {
                // This continuation runs only when the background task throws, so a DAL exception
                // ends here instead of leaving the progress bar open.
                progressBar.Close();
                new frmMessageBox() { Message = "Process Failed. Try Again Later", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" }.ShowDialog();
            }), TaskContinuationOptions.OnlyOnFaulted);
        }
        /// <summary>
        /// Prepares a copy of the selected row as a new item and opens it in the editor. Nothing is
        /// saved here.
        /// </summary>
        void ExecuteCopyCommand(object obj)
        {
            if (obj == null)
                return;

            // Working on a copy leaves the selected grid row unchanged while the editor modifies
            // the new item.
            CurrentModel = ((ItemInspectionDataModel)obj).ShallowCopy();

            // Both the local and server ids are cleared, so the copy is not tied to the source
            // record.
            CurrentModel.Id = 0;

            CurrentModel.ItemId = 0;

            // Serial number and condition start empty on the copy.
            CurrentModel.SerialNo = "";

            CurrentModel.Condition = "";

            // A fresh list means the copy starts with no pictures and does not hold the source's
            // list.
            CurrentModel.InspectionItemPictures = new List<DORVERIX.Entities.InspectionItemPicturesModel>();

            CurrentModel.CorrectiveActionDataModel = null;

            // Removing a handler that was never attached is a no-op in C#, so this line is
            // harmless when nothing was subscribed.
            CurrentModel.OnFailSelected -= GridItem_OnFailSelected;

            OnAddEditPressed?.Invoke(this, null);
        }
        /// <summary>
        /// Moves the row into the sub-category named "Test Item Register", saves it locally, syncs
        /// that one item, and removes it from this grid.
        /// </summary>
        void ExecuteMoveToTestCommand(object obj)
        {
            if (obj == null)
                return;

            CurrentModel = (ItemInspectionDataModel)obj;

            var db = new DAL.InspectionItem();

            // The job number is stamped before CopyTo so the saved record carries the current
            // FetchDataParam.jobNo.
            CurrentModel.JobNo = FetchDataParam.jobNo;

            var progressBar = new frmProgressBar();
            progressBar.IsIndeterminate = true;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();
            var current = CurrentModel;
            Task.Factory.StartNew(() =>
            {
                // The sub-category is looked up by exact name on the background thread. If none
                // matches, the null result throws here, and the faulted continuation shows the
                // failure message.
                current.SubCategoryId = new DAL.SubCategory().Get(new SubCategoryModel() { Name = "Test Item Register" }).FirstOrDefault().Id;

                var itemModel = CommonMethods.CopyTo<InspectionItemModel>(current);

                // InsertUpdate must report a positive count before the item is synced or removed
                // from the grid.
                if (db.InsertUpdate(itemModel) > 0)
                {
                    OnItemSaved?.Invoke(itemModel, null);

                    // A single-item list is sent to the server. At least one affected row counts
                    // as synced.
                    var rowsAffected = db.Sync(new List<DORVERIX.Entities.InspectionItemModel>() { itemModel }, false);
                    if (rowsAffected >= 1)
                    {
                        OnItemSynced?.Invoke(itemModel, null);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            new frmMessageBox() { Message = "Item Moved to Test Register and Synced Successfully.", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            new frmMessageBox() { Message = "Item not Synced. Please Sync Later", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" }.ShowDialog();
                        });
                    }
                    // Once the local save has worked, the row leaves this grid whether or not the
                    // sync succeeded.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ItemsCollection.Remove(current);
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new frmMessageBox() { Message = "Process Failed. Try Again Later", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" }.ShowDialog();
                    });
                }
            }).ContinueWith(t => Application.Current.Dispatcher.Invoke(() =>
            {
                progressBar.Close();
                new frmMessageBox() { Message = "Process Failed. Try Again Later", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" }.ShowDialog();
            }), TaskContinuationOptions.OnlyOnFaulted);
        }
        /// <summary>
        /// Works like ExecuteMoveToTestCommand, but targets the sub-category named "Visual Items
        /// Register" and shows its own success text.
        /// </summary>
        void ExecuteMoveToVisualCommand(object obj)
        {
            if (obj == null)
                return;

            CurrentModel = (ItemInspectionDataModel)obj;

            var db = new DAL.InspectionItem();

            CurrentModel.JobNo = FetchDataParam.jobNo;

            var progressBar = new frmProgressBar();
            progressBar.IsIndeterminate = true;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();
            var current = CurrentModel;
            Task.Factory.StartNew(() =>
            {
                // A missing sub-category name makes this line throw, which routes to the faulted
                // continuation below.
                current.SubCategoryId = new DAL.SubCategory().Get(new SubCategoryModel() { Name = "Visual Items Register" }).FirstOrDefault().Id;

                var itemModel = CommonMethods.CopyTo<InspectionItemModel>(current);

                if (db.InsertUpdate(itemModel) > 0)
                {
                    OnItemSaved?.Invoke(itemModel, null);

                    var rowsAffected = db.Sync(new List<DORVERIX.Entities.InspectionItemModel>() { itemModel }, false);
                    if (rowsAffected >= 1)
                    {
                        OnItemSynced?.Invoke(itemModel, null);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            new frmMessageBox() { Message = "Item Moved to Visual Register and Synced Successfully.", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            new frmMessageBox() { Message = "Item not Synced. Please Sync Later", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" }.ShowDialog();
                        });
                    }
                    // The row is removed after the sync message has been dismissed, because Invoke
                    // and ShowDialog both block.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ItemsCollection.Remove(current);
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new frmMessageBox() { Message = "Process Failed. Try Again Later", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" }.ShowDialog();
                    });
                }
            }).ContinueWith(t => Application.Current.Dispatcher.Invoke(() =>
            {
                progressBar.Close();
                new frmMessageBox() { Message = "Process Failed. Try Again Later", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" }.ShowDialog();
            }), TaskContinuationOptions.OnlyOnFaulted);
        }
        /// <summary>
        /// Opens the selected row in the editor unless its CategoryId is in the listed set. For
        /// those categories a message is shown and nothing else happens.
        /// </summary>
        void ExecuteViewCommand(object obj)
        {
            if (obj == null)
                return;

            CurrentModel = (ItemInspectionDataModel)obj;


            // These category ids are refused before IsEditing is set, so a refused view leaves the
            // editing state untouched.
            if (CurrentModel.CategoryId == 9 || CurrentModel.CategoryId == 10 || CurrentModel.CategoryId == 1023 || CurrentModel.CategoryId == 1025 || CurrentModel.CategoryId == 1049)
            {
                new frmMessageBox() { Message = "This Item does not support viewing from here.", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It" }.ShowDialog();
                return;
            }

            // Unlike edit and copy, this path does not detach OnFailSelected from the row.
            IsEditing = true;

            OnAddEditPressed?.Invoke(this, null);
        }
        /// <summary>
        /// Opens the selected grid row for editing in place. The editor receives the same object
        /// that the grid shows.
        /// </summary>
        void ExecuteEditCommand(object obj)
        {
            if (obj == null)
                return;

            // IsEditing is set before CurrentModel changes, so anything reacting to the flag sees
            // the old model at that moment.
            IsEditing = true;

            CurrentModel = (ItemInspectionDataModel)obj;

            CurrentModel.OnFailSelected -= GridItem_OnFailSelected;

            OnAddEditPressed?.Invoke(this, null);
        }
        /// <summary>
        /// Starts a new item with default values. It stops if CanNavigateAway, given "Rope Access",
        /// returns false.
        /// </summary>
        void ExecuteAddCommand(object obj)
        {
            if (!CanNavigateAway("Rope Access"))
                return;

            CurrentModel = new ItemInspectionDataModel();
            CurrentModel.ManufactureDate = "Unknown";
            CurrentModel.Comments = "None";
            CurrentModel.Quantity = "1";
            CurrentModel.Result = "Accepted";
            // The "dd/MMM/yyyy" pattern gives a two-digit day, the abbreviated month name of the
            // current culture and a four-digit year.
            CurrentModel.InspectDate = DateTime.Now.ToString("dd/MMM/yyyy");
            CurrentModel.ManufactureName = "Unknow";
            CurrentModel.ManufacturerId = 0;
            CurrentModel.ReportType = "LEEA";
            // A user without an InspectorId gets 0 instead of a null dereference.
            CurrentModel.InspectorId = GetLoginParameter.SystemUser.InspectorId == null ? 0 : GetLoginParameter.SystemUser.InspectorId.Value;
            // The new model is flagged as modified from the start.
            CurrentModel.IsModified = true;

            CurrentModel.OnFailSelected -= GridItem_OnFailSelected;

            OnAddEditPressed?.Invoke(this, null);
        }

        void ExecuteSaveCommand(object obj) { }

        #region Auto-create NA Location for Rope Access assets

        /// <summary>
        /// Finds or creates the InternalRigLocation named "NA", then finds or creates the Location
        /// linked to it, and returns that Location. Both lookups load every row through Get(null)
        /// and filter in memory. Names are compared after ToUpper, so "na" or "Na" also match.
        /// </summary>
        private LocationModel EnsureNaLocation()
        {
            var locationDAL = new Locations();
            var internalRigLocationDAL = new InternalRigLocation();

            // First, ensure InternalRigLocation exists for NA under the current rig
            var internalNA = internalRigLocationDAL
                .Get(null)
                .FirstOrDefault(x => x.Name.ToUpper() == "NA");

            // A missing NA entry is created with the current FetchDataParam.rigId.
            if (internalNA == null)
            {
                internalNA = new DORVERIX.Entities.InternalRigLocationModel
                {
                    Name = "NA",
                    RigId = Models.FetchDataParam.rigId
                };
                // The LocalId used in the link below is read from internalNA after this
                // InsertUpdate.
                internalRigLocationDAL.InsertUpdate(internalNA);
            }

            // Then check if a Location record links to this InternalRigLocation
            var existing = locationDAL
                .Get(null)
                .FirstOrDefault(x => x.InternalRigLocationId == internalNA.LocalId);

            // Reusing an existing linked Location keeps repeated calls from adding duplicate NA
            // locations.
            if (existing != null)
                return existing;

            // Create a new Location record linking to the NA InternalRigLocation
            var newLocation = new LocationModel
            {
                LocationName = "NA",
                ClientId = FetchDataParam.clientId,
                RigId = FetchDataParam.rigId,
                InternalRigLocationId = internalNA.LocalId,
                LocalInternalLocationId = internalNA.LocalId
            };

            // The returned object is the one built here, not a re-read copy, so it holds only the
            // fields set above plus whatever InsertUpdate fills in.
            locationDAL.InsertUpdate(newLocation);

            return newLocation;
        }

        /// <summary>
        /// Pushes the InternalRigLocation linked to the given Location to the server. Only the
        /// internal rig location goes in the request; the Location itself is not sent.
        /// </summary>
        private void SyncLocationToServer(LocationModel location)
        {
            // Find the linked InternalRigLocation and sync it to the server
            var internalRigLocationDAL = new InternalRigLocation();
            var internalLocation = internalRigLocationDAL
                .Get(null)
                .FirstOrDefault(x => x.LocalId == location.InternalRigLocationId);

            // If no internal location has the linked LocalId, nothing is synced and no error is
            // raised.
            if (internalLocation == null)
                return;

            // The internal location takes the Location's RigId before it is sent.
            internalLocation.RigId = location.RigId;

            var syncModel = new ApiManager.Requests.LocationRequestModel
            {
                InternalRigLocationList = new List<DORVERIX.Entities.InternalRigLocationModel> { internalLocation }
            };

            internalRigLocationDAL.Sync(syncModel);
        }

        #endregion

        #region Auto-create NA Standard for Rope Access assets

        /// <summary>
        /// Returns the Standard named "NA" for the given item type, creating it when absent.
        /// naStandardType must be non-null because its StandardID is read. EnsureNaStandardType
        /// supplies such a value with StandardID greater than 0.
        /// </summary>
        private StandardModel EnsureNaStandard(int itemTypeId, StandardTypeModel naStandardType)
        {
            var standardDAL = new DAL.Standards();

            // The match needs both the name, compared after ToUpper, and the item type. So each
            // item type gets its own NA standard.
            var existing = standardDAL
                .Get(null)
                .FirstOrDefault(x => x.Name.ToUpper() == "NA"
                                     && x.ItemtypeID == itemTypeId);

            if (existing != null)
                return existing;

            // The new StandardID is one above the current maximum. For example, a maximum of 41
            // gives 42.
            var newStandard = new StandardModel
            {
                Name = "NA",
                ItemtypeID = itemTypeId,
                StandardID = GetStandardIDMax() + 1,
                IsNew = true,
                Standardtypeid = naStandardType.StandardID
            };

            standardDAL.InsertUpdate(newStandard);

            // The standard is read back after the insert, so the caller gets the stored record.
            // The result is null if the insert left no matching row.
            return standardDAL.Get(null).FirstOrDefault(x => x.Name.ToUpper() == "NA"
                                                              && x.ItemtypeID == itemTypeId);
        }

        /// <summary>
        /// Returns the current maximum StandardID from the Standards DAL. EnsureNaStandard adds one
        /// to it for a new standard.
        /// </summary>
        private int GetStandardIDMax()
        {
            var dal = new DAL.Standards();
            return dal.GetMaxStandardID();
        }

        #endregion

        #region Auto-create NA StandardType (required for Standard.Standardtypeid FK)

        /// <summary>
        /// Returns the NA StandardType, creating it if it doesn't exist.
        /// StandardID of the returned model is guaranteed to be > 0.
        /// </summary>
        private StandardTypeModel EnsureNaStandardType()
        {
            var standardTypeDAL = new DAL.StandardType();

            var existing = standardTypeDAL
                .Get(null)
                .FirstOrDefault(x => x.StandardName.ToUpper() == "NA");

            if (existing == null)
            {
                var newStandardType = new StandardTypeModel
                {
                    StandardName = "NA"
                };

                standardTypeDAL.InsertUpdate(newStandardType);

                // Re-fetch to get the auto-assigned StandardID from the DB
                existing = standardTypeDAL
                    .Get(null)
                    .FirstOrDefault(x => x.StandardName.ToUpper() == "NA");
            }

            // Throwing here means callers never receive a StandardType with a non-positive
            // StandardID to use as Standardtypeid.
            if (existing == null || existing.StandardID <= 0)
                throw new Exception("Failed to create or retrieve NA StandardType");

            return existing;
        }

        #endregion

        #region Server sync helpers for auto-created lookup records

        /// <summary>
        /// Syncs the given Standard to the server.
        /// </summary>
        private void SyncStandardToServer(DORVERIX.Entities.StandardModel standard)
        {
            // Properties with matching names are copied into the request. SyncId is then
            // overwritten with the local Id, and the request is sent as a one-element list.
            var syncModel = CommonMethods.CopyTo<ApiManager.Requests.StandardRequestModel>(standard);
            syncModel.SyncId = standard.Id;
            new DAL.Standards().Sync(new List<ApiManager.Requests.StandardRequestModel> { syncModel });
        }

        private void SyncStandardTypeToServer(DORVERIX.Entities.StandardTypeModel standardType)
        {
            // A null StandardType, or one with no local Id, is skipped silently instead of being
            // sent.
            if (standardType == null || standardType.Id <= 0)
                return;

            var syncModel = CommonMethods.CopyTo<ApiManager.Requests.StandardTypeRequestModel>(standardType);
            syncModel.SyncId = standardType.Id;
            new DAL.StandardType().Sync(new List<ApiManager.Requests.StandardTypeRequestModel> { syncModel });
        }

        /// <summary>
        /// Returns the Rope Access ItemType, creating and syncing it if it doesn't exist.
        /// </summary>
        private DORVERIX.Entities.ItemTypeModel EnsureRopeAccessItemType()
        {
            // Checks for an existing item type by name first. An existing record with a positive
            // Id is returned as is, without creating or syncing anything.
            var itemTypeDAL = new ItemType();

            // Check for an existing Rope Access item type first
            var existing = itemTypeDAL.GetExistingItemType("Rope Access");
            if (existing != null && existing.Id > 0)
                return existing;

            // Create a new item type record
            int categoryTypeId = (SelectedCategories != null && SelectedCategories.Any()
                ? SelectedCategories.Select(x => (int?)x.CategoryTypeId).FirstOrDefault()
                : 1).Value;

            int categoryId = (SelectedCategories != null && SelectedCategories.Any()
                ? SelectedCategories.Select(x => x.CategoryId).FirstOrDefault()
                : 1);

            var newItemType = new DORVERIX.Entities.ItemTypeModel
            {
                Name = "Rope Access",
                CategoryTypeId = categoryTypeId,
                CategoryId = categoryId,
                CreatedBy = GetLoginParameter.UserId,
                ModifiedBy = GetLoginParameter.UserId,
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                IsNew = true
            };

            // If the insert reports no rows, the method returns the unsaved newItemType at the
            // end.
            int result = itemTypeDAL.InsertUpdate(newItemType);

            if (result > 0)
            {
                // The cast reads and writes the SyncId declared on BaseModel. When that SyncId is
                // empty or "0", it is set from the local Id, ItemTypeID is set one above the
                // current maximum, and a second InsertUpdate stores both.
                if (string.IsNullOrEmpty(((DORVERIX.Entities.BaseModel)newItemType).SyncId) || ((DORVERIX.Entities.BaseModel)newItemType).SyncId == "0")
                {
                    ((DORVERIX.Entities.BaseModel)newItemType).SyncId = newItemType.Id.ToString();
                    newItemType.ItemTypeID = itemTypeDAL.GetMaxItemTypeID() + 1;
                    itemTypeDAL.InsertUpdate(newItemType);
                }

                // Sync back to server so ItemType data stays consistent
                Task.Factory.StartNew(() =>
                {
                    var syncModel = CommonMethods.CopyTo<ApiManager.Requests.ItemTypeRequestModel>(newItemType);
                    syncModel.SyncId = newItemType.Id;
                    // The request is sent with an empty CategoryId list.
                    syncModel.CategoryId = new List<int>();
                    itemTypeDAL.Sync(new List<ApiManager.Requests.ItemTypeRequestModel> { syncModel });
                });
                // Return the full record with ItemTypeID populated so the ViewModel can use it directly
                var fetched = itemTypeDAL.Get(new DORVERIX.Entities.ItemTypeModel { Id = newItemType.Id }).FirstOrDefault();
                if (fetched != null && fetched.ItemTypeID > 0)
                    return fetched;
            }

            return newItemType;
        }

        /// <summary>
        /// Returns the NA Manufacturer, creating and syncing it if it doesn't exist, and links it to the ItemType record.
        /// </summary>
        private DORVERIX.Entities.ManufacturerModel EnsureNaManufacturerForRopeAccess(int ropeAccessItemTypeId)
        {
            // Returns the Manufacturer named "NA" and makes sure it is linked to the given item
            // type. Both an existing and a newly created manufacturer go through
            // EnsureManufacturerItemTypeLink, so the link is checked on each call.
            var manufacturerDAL = new Manufacturer();

            var existing = manufacturerDAL.GetExistingManufacturer("NA");
            if (existing != null && existing.Id > 0)
            {
                EnsureManufacturerItemTypeLink(existing, ropeAccessItemTypeId);
                return existing;
            }

            var newManufacturer = new DORVERIX.Entities.ManufacturerModel
            {
                ManufactureName = "NA",
                ItemtypeId = ropeAccessItemTypeId,
                IsNew = true
            };

            int result = manufacturerDAL.InsertUpdate(newManufacturer);

            if (result > 0)
            {
                // The SyncId on BaseModel is filled from the local Id when empty or "0", and
                // ManufactureId is set one above the maximum. This must happen before the link is
                // created, because the link stores ManufactureId.
                if (string.IsNullOrEmpty(((DORVERIX.Entities.BaseModel)newManufacturer).SyncId) || ((DORVERIX.Entities.BaseModel)newManufacturer).SyncId == "0")
                {
                    ((DORVERIX.Entities.BaseModel)newManufacturer).SyncId = newManufacturer.Id.ToString();
                    newManufacturer.ManufactureId = manufacturerDAL.GetMaxManufacturerID() + 1;
                    manufacturerDAL.InsertUpdate(newManufacturer);
                }

                // The link is written after the second InsertUpdate, so it records the
                // ManufactureId just assigned.
                EnsureManufacturerItemTypeLink(newManufacturer, ropeAccessItemTypeId);

                // The server sync runs in the background and is not awaited. It sends the
                // manufacturer together with a single item-type link for ropeAccessItemTypeId.
                Task.Factory.StartNew(() =>
                {
                    var syncModel = CommonMethods.CopyTo<ApiManager.Requests.ManufacturerRequestModel>(newManufacturer);
                    syncModel.SyncId = newManufacturer.Id;
                    syncModel.ItemTypeIdList = new List<int> { ropeAccessItemTypeId };
                    syncModel.ItemTypeManufacturer = new List<ApiManager.Requests.ItemTypeManufacturerRequest>
                    {
                        new ApiManager.Requests.ItemTypeManufacturerRequest
                        {
                            ManufactureId = newManufacturer.ManufactureId,
                            ItemTypeId = ropeAccessItemTypeId,
                            ManufactureName = "NA"
                        }
                    };

                    manufacturerDAL.Sync(new List<ApiManager.Requests.ManufacturerRequestModel> { syncModel });
                });
                // Fetch the full record with ManufactureId populated by Id lookup
                var fetched = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetAll<DORVERIX.Entities.ManufacturerModel>(
                    "",
                    string.Format("SELECT * FROM Manufacturer WHERE Id = {0} LIMIT 1", newManufacturer.Id)
                ).FirstOrDefault();
                if (fetched != null && fetched.ManufactureId > 0)
                    return fetched;
            }

            return newManufacturer;
        }

        /// <summary>
        /// Adds an Item_Type_Manufacturer row for this manufacturer and item type unless one
        /// already exists, so repeated calls do not create duplicates. The lookup uses the
        /// manufacturer's ManufactureId, not its local Id.
        /// </summary>
        private void EnsureManufacturerItemTypeLink(DORVERIX.Entities.ManufacturerModel manufacturer, int itemTypeId)
        {
            var existingLink = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetAll<DORVERIX.Entities.ItemTypeManufacturerModel>(
                "",
                string.Format("SELECT * FROM Item_Type_Manufacturer WHERE ManufacturerId = {0} AND ItemTypeId = {1} LIMIT 1",
                    manufacturer.ManufactureId,
                    itemTypeId)
            ).FirstOrDefault();

            if (existingLink != null)
                return;

            // ItemTypeId and LocalItemTypeId both receive the same itemTypeId. LocalManId and
            // SyncId come from the manufacturer's local Id.
            var link = new DORVERIX.Entities.ItemTypeManufacturerModel
            {
                ItemTypeId = itemTypeId,
                ManufacturerId = manufacturer.ManufactureId,
                LocalManId = manufacturer.Id,
                LocalItemTypeId = itemTypeId,
                SyncId = manufacturer.Id.ToString()
            };

            new DAL.ItemTypeManufacturer().InsertUpdate(link);
        }

        /// <summary>
        /// Fills a blank AssetManufacturerName on each grid item from its matching
        /// AssetInventoryList entry. An asset with no manufacturer name yields "NA". Items are
        /// changed in place and nothing is saved.
        /// </summary>
        private void RestoreAssetManufacturerNames()
        {
            // If either collection is null, nothing changes.
            if (ItemsCollection == null || AssetInventoryList == null)
                return;

            foreach (var item in ItemsCollection)
            {
                // Items that already have a name, or that have no positive AssetInventoryId, are
                // skipped. An item whose asset is not in the list stays blank.
                if (!string.IsNullOrWhiteSpace(item.AssetManufacturerName))
                    continue;

                if (item.AssetInventoryId <= 0)
                    continue;

                var asset = AssetInventoryList.FirstOrDefault(x => x.AssetInventoryId == item.AssetInventoryId);
                if (asset != null)
                    item.AssetManufacturerName = !string.IsNullOrWhiteSpace(asset.ManufacturerName)
                        ? asset.ManufacturerName
                        : "NA";
            }
        }

        #endregion
    }
}
