/*
 * Saves a Helideck/Heliport inspection in two phases and reports the outcome through a progress
 * dialog and message boxes, sending every progress and UI update through the application
 * dispatcher. The local phase writes four things in order: the item master, its pictures, the
 * survey row and the helicopter type links. It stops at the first row that fails to persist. If a
 * connection check passes, the sync phase pushes the item first, then the survey row, then the
 * links. After each step it writes the server ids it gets back into the local rows, because each
 * later step needs the id from the step before. The final UI block chooses a result message,
 * updates the view model state, and either opens the checklist tab or says that no questions
 * exist.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace LiftingGear_Windows.ViewModels
{
    public partial class HelideckViewModel : BaseViewModel
    {
        private enum HelideckListFilter
        {
            /// <summary>
            /// All is 0, so a filter variable that is left at its default value means All.
            /// </summary>
            All = 0,
            Helideck = 1,
            Heliport = 2
        }

        private enum InspectTypeKind
        {
            /// <summary>
            /// Helideck is 0, so a default InspectTypeKind is Helideck.
            /// </summary>
            Helideck = 0,
            Heliport = 1
        }

        #region ICommands Methods

        /// <summary>
        /// Background part of the Helideck/Heliport save: local upserts of the item master,
        /// pictures, survey details and helicopter type links, then the server sync.
        /// </summary>
        private void RunHelideckSave(InspectionItemModel itemSnapshot, int subCategoryId, frmProgressBar progress, string facilityLabel,
            List<InspectionItemPicturesModel> pictureSnapshot, HLLItemInspectionModel hllSnapshot, List<HelicopterTypeModel> heloSnapshot)
        {
            // Any exception is logged and shown through ShowSaveFailed. The finally block
            // re-enables CanSave on every path, including the early returns after a failed step.
            try
            {
                // === Local save ===
                var del = new InspectionItem();
                var hllBll = new HLLItemInspectionDAL();
                var heliBll = new HelideckInspHeloTypeDAL();

                // SubCategoryId is set before the insert so the stored row carries it from the
                // start.
                itemSnapshot.SubCategoryId = subCategoryId;
                var itemSaved = del.InsertUpdate(itemSnapshot);
                // The save fails if the affected-row count is zero or negative, or if the snapshot
                // still has no positive Id after the call.
                if (itemSaved <= 0 || itemSnapshot.Id <= 0)
                {
                    ShowSaveFailed(progress, "ItemMaster (" + facilityLabel + " / type / location) not saved.");
                    return;
                }

                // The row is read back by local Id to confirm it exists and to pick up any server
                // ItemId already stored on it.
                var persistedItem = del.Get(new InspectionItemModel { Id = itemSnapshot.Id }).FirstOrDefault();
                if (persistedItem == null)
                {
                    ShowSaveFailed(progress, "ItemMaster save did not persist. Please try Save again.");
                    return;
                }

                itemSnapshot.Id = persistedItem.Id;
                // Only a positive stored ItemId overwrites the snapshot's value, so a server id
                // the snapshot already holds is not replaced with 0.
                if (persistedItem.ItemId > 0)
                    itemSnapshot.ItemId = persistedItem.ItemId;
                itemSnapshot.SubCategoryId = subCategoryId;
                // Stamps the subcategory and the current job number directly on the stored row.
                del.StampSubCategoryAndJob(itemSnapshot.Id, subCategoryId, FetchDataParam.jobNo);
                Application.Current.Dispatcher.Invoke(() => { progress.Progress = 20; });

                // Pictures are persisted only after the item has a confirmed local Id.
                PersistHelideckPictures(itemSnapshot, pictureSnapshot);
                Application.Current.Dispatcher.Invoke(() => { progress.Progress = 35; });

                // mItemId is the local item key. ItemId is copied from whichever side has a
                // positive value, with the item taking precedence: if the item has 0 and the
                // survey row has 42, the item takes 42.
                hllSnapshot.mItemId = itemSnapshot.Id;
                if (itemSnapshot.ItemId > 0)
                    hllSnapshot.ItemId = itemSnapshot.ItemId;
                else if (hllSnapshot.ItemId > 0)
                    itemSnapshot.ItemId = hllSnapshot.ItemId;
                hllSnapshot.JobNo = FetchDataParam.jobNo;
                hllSnapshot.RigId = FetchDataParam.rigId;
                hllSnapshot.InspectorId = itemSnapshot.InspectorId;
                var hllSaved = hllBll.InsertUpdate(hllSnapshot);
                // The key from HllPk is what the helicopter type links are stored under. It must
                // be positive for the local save to count as successful.
                var hllRowId = HllPk(hllSnapshot);
                if (hllSaved <= 0 || hllRowId <= 0)
                {
                    ShowSaveFailed(progress, "Helideck survey details could not be saved. Please try again.");
                    return;
                }
                Application.Current.Dispatcher.Invoke(() => { progress.Progress = 50; });

                // Links are saved against the local survey key together with HLLId, which may
                // still be 0 before the first sync.
                heliBll.SaveLinks(hllRowId, heloSnapshot, hllSnapshot.HLLId);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // OnItemSaved fires here once the local save is complete, and fires again in
                    // the final UI block.
                    OnItemSaved?.Invoke(this, null);
                    progress.Progress = 60;
                });

                // === Offline-first sync ===
                var hasInternet = InternetChecker.CheckForInternetConnection();
                // These stay at 0 or null when offline, and the result message is chosen from
                // them.
                var hllSyncCount = 0;
                string itemSyncMessage = null;
                string hllSyncMessage = null;

                if (hasInternet)
                {
                    itemSnapshot.SubCategoryId = subCategoryId;
                    // The item is synced first because the survey row and links need its server
                    // ItemId.
                    del.Sync(new List<InspectionItemModel> { itemSnapshot }, false);

                    // If the sync did not put an ItemId on the snapshot, the stored row is
                    // reloaded in case the id was written there.
                    if (itemSnapshot.ItemId <= 0 && itemSnapshot.Id > 0)
                    {
                        var reloadedItem = del.Get(new InspectionItemModel { Id = itemSnapshot.Id }).FirstOrDefault();
                        if (reloadedItem != null && reloadedItem.ItemId > 0)
                            itemSnapshot.ItemId = reloadedItem.ItemId;
                    }

                    // ResolveServerItemId is used only when the item still has no positive ItemId.
                    var serverItemId = itemSnapshot.ItemId > 0 ? itemSnapshot.ItemId : ResolveServerItemId(itemSnapshot, hllSnapshot, del);
                    if (serverItemId <= 0)
                    {
                        // Looks up the latest recorded sync error for this item's local Id whose
                        // entity name is null or INSPECTION_ITEMS. That message is only logged and
                        // checked when choosing the final text.
                        var latestItemError = new SyncResult().GetAll()?.LastOrDefault(x => x != null && x.ErrorOccured && x.SyncId == itemSnapshot.Id.ToString() && (x.EntityName == null || x.EntityName == "INSPECTION_ITEMS"));
                        itemSyncMessage = latestItemError?.ErrorMessage;
                        CommonMethods.LogError("ItemMaster sync did not return ItemId. Id=" + itemSnapshot.Id + " SubCategoryId=" + subCategoryId + " Msg=" + (itemSyncMessage ?? "(none)"), "HelideckViewModel.ExecuteSaveCommand", false);
                    }
                    else
                    {
                        // The server id is pushed into the snapshot, the survey row and the item's
                        // child rows so that later syncs reference it.
                        itemSnapshot.ItemId = serverItemId;
                        hllSnapshot.ItemId = serverItemId;
                        hllSnapshot.mItemId = itemSnapshot.Id;
                        hllBll.InsertUpdate(hllSnapshot);
                        hllBll.StampServerItemIds(hllRowId, serverItemId, itemSnapshot.Id);
                        del.StampChildServerItemIds(itemSnapshot.Id, serverItemId);
                    }

                    // Pictures are persisted again so they can reflect the server ItemId obtained
                    // above.
                    PersistHelideckPictures(itemSnapshot, pictureSnapshot);
                    Application.Current.Dispatcher.Invoke(() => { progress.Progress = 75; });

                    // The survey row is synced only when a server ItemId exists; otherwise
                    // hllSyncCount stays 0 and the result falls back to a saved-locally message.
                    if (hllSnapshot.ItemId > 0)
                    {
                        hllSyncCount = hllBll.Sync(new List<HLLItemInspectionModel> { hllSnapshot }, false);
                        if (hllSnapshot.HLLId > 0)
                            heliBll.UpdateHLLId(HllPk(hllSnapshot), hllSnapshot.HLLId);
                    }
                    Application.Current.Dispatcher.Invoke(() => { progress.Progress = 88; });

                    // HLLId is stamped on the links again outside the branch, so links also get an
                    // HLLId that was set earlier.
                    var linkRowId = HllPk(hllSnapshot);
                    if (hllSnapshot.HLLId > 0)
                        heliBll.UpdateHLLId(linkRowId, hllSnapshot.HLLId);

                    var heloTypeDal = new HelicopterTypeDAL();
                    var links = heliBll.GetByHLLId(linkRowId) ?? new List<HelideckInspHeloTypeModel>();
                    // Fills in the server HelicopterId for links that have only a local helicopter
                    // id. A link is skipped if it already has a server id, has no local id, or
                    // points to a helicopter type with no server id yet. The link row is addressed
                    // by mHInspHeloTypeId, or by LocalId when that is not positive.
                    foreach (var link in links)
                    {
                        if (link.HelicopterId > 0)
                            continue;
                        if (link.mHelicopterId <= 0)
                            continue;
                        var heloType = heloTypeDal.GetFirst(link.mHelicopterId);
                        if (heloType == null || heloType.HelicopterId <= 0)
                            continue;
                        link.HelicopterId = heloType.HelicopterId;
                        var linkId = link.mHInspHeloTypeId > 0 ? link.mHInspHeloTypeId : link.LocalId;
                        heliBll.StampHelicopterId(linkId, heloType.HelicopterId);
                    }

                    // Links are reloaded after stamping, and only those with a server HelicopterId
                    // that are not deleted are sent.
                    var linksToSync = heliBll.GetByHLLId(linkRowId)?.Where(h => h.HelicopterId > 0 && !h.IsDeleted).ToList() ?? new List<HelideckInspHeloTypeModel>();
                    if (linksToSync.Count > 0)
                        heliBll.Sync(linksToSync, false);

                    // When the item has a server id but the survey sync returned 0, the latest
                    // matching error is searched for. The match is on mHLLId (or LocalId) or on
                    // SyncId, with an entity name that is null or contains Helideck or HLL. If
                    // none is found, the last API error is used. Any exception during this lookup
                    // is ignored.
                    if (hllSyncCount <= 0 && itemSnapshot.ItemId > 0)
                    {
                        try
                        {
                            var syncKey = (hllSnapshot.mHLLId > 0 ? hllSnapshot.mHLLId : hllSnapshot.LocalId).ToString();
                            var latestSyncError = new SyncResult().GetAll()?.LastOrDefault(x => x != null && x.ErrorOccured && (x.SyncId == syncKey || x.SyncId == hllSnapshot.SyncId) && (x.EntityName == null || x.EntityName.IndexOf("Helideck", StringComparison.OrdinalIgnoreCase) >= 0 || x.EntityName.IndexOf("HLL", StringComparison.OrdinalIgnoreCase) >= 0));
                            hllSyncMessage = latestSyncError?.ErrorMessage;
                            if (string.IsNullOrWhiteSpace(hllSyncMessage)) hllSyncMessage = ApiHelper.GetLastApiErrorMessage();
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => { progress.Progress = 90; });
                }

                // Counts as fully synced only when there is a connection, the survey sync count is
                // positive and the item has a server id.
                var fullySynced = hasInternet && hllSyncCount > 0 && itemSnapshot.ItemId > 0;
                string saveMessage;
                // The first matching branch wins. Example: online, ItemId 57, hllSyncCount 0 and
                // hllSyncMessage "timeout" gives the saved-locally text followed by a new line and
                // "timeout".
                if (fullySynced)
                {
                    saveMessage = "Saved and synced successfully.";
                }
                else if (!hasInternet)
                {
                    saveMessage = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.";
                }
                else if (itemSnapshot.ItemId <= 0)
                {
                    saveMessage = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.";
                }
                else if (!string.IsNullOrWhiteSpace(hllSyncMessage))
                {
                    saveMessage = $"Saved locally. It will sync when connection is stable.{(string.IsNullOrWhiteSpace(hllSyncMessage) ? string.Empty : Environment.NewLine + hllSyncMessage)}";
                }
                else if (!string.IsNullOrWhiteSpace(itemSyncMessage))
                {
                    saveMessage = "Saved locally. It will sync when connection is stable.";
                }
                else
                {
                    saveMessage = "Saved locally. It will sync on the next Sync.";
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    progress.Progress = 100;
                    // The progress dialog is closed before the modal result message opens.
                    progress.Close();

                    frmMessageBox msg = new frmMessageBox
                    {
                        Message = saveMessage,
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = ""
                    };
                    msg.ShowDialog();

                    // The saved snapshots become the current model and item, and the form switches
                    // to editing mode.
                    CurrentModel = hllSnapshot;
                    CurrentItem = itemSnapshot;
                    SetIsEditing(true);
                    IsItemSaved = true;
                    LoadHelideckPictures();
                    OnItemSaved?.Invoke(this, null);
                    OnItemSynced?.Invoke(this, null);

                    // The item type is replaced with the checklist item type only when the
                    // resolved value is positive.
                    var checklistItemType = ResolveChecklistItemTypeId(itemSnapshot);
                    if (checklistItemType > 0)
                        itemSnapshot.ItemType = checklistItemType;
                    CurrentItem = itemSnapshot;

                    // When prompts exist, the tab switch and GotoChecklist are queued at
                    // Background priority, so they run after the work already pending on the
                    // dispatcher.
                    if (HasChecklistPrompts(itemSnapshot.ItemType))
                    {
                        AttachChecklistForCurrentItem(true);
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            IsItemSaved = true;
                            SelectedTabIndex = 1;
                            GotoChecklist?.Invoke(CurrentItem, null);
                        }), DispatcherPriority.Background);
                    }
                    else
                    {
                        // Without prompts, the checklist view model is cleared and the form stays
                        // on the first tab.
                        ChecklistViewModel = null;
                        SelectedTabIndex = 0;
                        frmMessageBox noPrompts = new frmMessageBox
                        {
                            Message = "Record saved. No inspection questions are set up for the selected item type.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = ""
                        };
                        noPrompts.ShowDialog();
                    }
                });
            }
            catch (Exception ex)
            {
                // The full exception text is logged under the save command's name before the
                // failure message.
                CommonMethods.LogError(ex.ToString(), "HelideckViewModel.ExecuteSaveCommand", false);
                ShowSaveFailed(progress, "Unexpected error while saving. See logs.");
            }
            finally
            {
                // CanSave is restored on the dispatcher thread whether the save succeeded, failed
                // early or threw.
                Application.Current.Dispatcher.Invoke(() => { CanSave = true; });
            }
        }

        #endregion ICommands Methods
    }

    /// <summary>
    /// Pairs a string Id and a display Name with an integer ItemMasterId.
    /// </summary>
    public class HelideckNameLookup
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int ItemMasterId { get; set; }
    }
}
