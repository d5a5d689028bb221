/*
 * Pushes locally stored records to the server in one fixed sequence of stages. The stages run from
 * item types and manufacturers through inspection items, results, helideck inspections, pictures,
 * meetings, hours, work scope and corrective actions. SyncData does its guard checks, session
 * start and progress-window setup on the calling thread, then runs the stages on a worker task and
 * returns at once. Most stages read pending rows, map or filter them, send them through
 * ExecuteSyncOperation or ExecuteSyncBatches, raise OnSynced and record counts with
 * CompleteSyncStep. Order matters because some stages use ids that earlier stages in the same run
 * have set, such as server item ids for helideck rows. SyncDataParam holds the shared in-progress
 * flag, session id and last status, and the worker's finally block clears the flag and session id
 * after every run.
 */
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;
using Zentanor.CodeBlocks;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        #region Sync
        /// <summary>
        /// Starts one sync run. isAutoSync marks a background run, which never shows the progress
        /// window or message boxes and reports through notifications instead. A manual run that
        /// cannot start raises OnCancelled. An auto run that cannot start returns silently with no
        /// event.
        /// </summary>
        public void SyncData(bool isAutoSync = false)
        {
            // Only one run at a time is allowed. The flag is raised below before the worker starts
            // and cleared in the worker's finally block, so any call made in between is turned
            // away here.
            if (SyncDataParam.isSyncInProgress)
            {
                if (!isAutoSync)
                {
                    // Dispatcher.Invoke runs the dialog on the UI thread and blocks this thread
                    // until the user dismisses it, because ShowDialog is modal.
                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        new frmMessageBox()
                        {
                            Message = "Sync is already running. Please wait for it to complete before starting another sync.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "",
                        }.ShowDialog();
                    }));
                    // Because Invoke waited for the dialog, OnCancelled is raised only after the
                    // user has closed the message. No OnCompleted follows on this path.
                    OnCancelled?.Invoke(null, null);
                }
                // Nothing has been changed at this point: the status fields, the session and the
                // error log are left exactly as the running sync has them.
                return;
            }

            // Connectivity is checked only once, before anything is written. A connection lost
            // after this point is not re-checked here, and any exception it causes inside a stage
            // lands in the worker's catch block.
            if (!InternetChecker.CheckForInternetConnection())
            {
                if (!isAutoSync)
                {
                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        new frmMessageBox()
                        {
                            Message = "Internet connection is not available. You can continue working offline. Sync will be available once the connection is restored.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "",
                        }.ShowDialog();
                    }));
                    // A manual run that cannot start is cancelled, so the caller enables its
                    // controls again without a success message.
                    OnCancelled?.Invoke(null, null);
                }
                // As with the busy check, an auto run returns here with no message and no event,
                // and the in-progress flag stays down.
                return;
            }

            // Both status fields are written before the worker starts, so anything reading them
            // during the run sees this run's mode and an empty message until the worker stores the
            // final status.
            SyncDataParam.lastSyncWasAutomatic = isAutoSync;
            SyncDataParam.lastSyncStatusMessage = string.Empty;

            // Done once per run, before any stage can log a warning, so the warning counts read at
            // the end of the worker belong to this run.
            ResetSyncErrorLog();

            // _activeSyncStage names the step currently running. The worker's catch block writes
            // it into the warning log and into the failure message, so it is given a value even
            // before the first stage starts.
            _activeSyncStage = isAutoSync ? "Preparing auto sync" : "Preparing sync";
            // Set to 0 first so that a failed StartSession leaves no session id from an earlier
            // run behind.
            _activeSyncSessionId = 0;
            try
            {
                // StartSession returns the new session id, which is also copied into SyncDataParam
                // so code outside this class can see which session is active.
                _activeSyncSessionId = _syncSessionDAL.StartSession(_activeSyncStage);
                SyncDataParam.syncSessionId = _activeSyncSessionId;
                SyncDataParam.isSyncInProgress = true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.SyncData.StartSession", false);
                // A failed session start does not stop the sync. The run goes on with session id
                // 0, and the in-progress flag is still raised so that a second run cannot begin
                // alongside it.
                SyncDataParam.isSyncInProgress = true;
            }

            // The progress window is created for every run but shown only for a manual one. For an
            // auto run it stays hidden, and the close at the end of the worker is skipped for it
            // as well.
            progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.StatusText = isAutoSync ? "Preparing auto sync..." : "Preparing sync...";
            // Cancel is hidden and disabled; the worker below checks no cancel request, so once
            // started it runs every stage in turn or stops only on an exception.
            progressBar.IsCancelEnabled = false;
            progressBar.IsCancelVisible = false;
            if (!isAutoSync)
            {
                progressBar.Show();
                progressBar.Start();
                progressBar.ShowInternetWarning = true;
            }

            // The stages run on a worker task, so SyncData returns before syncing finishes. Every
            // UI touch inside goes through Dispatcher.Invoke, and the end of the run is signalled
            // by OnCompleted (OnCancelled when a manual run fails).
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // i is the progress step. Each checkpoint below adds 4 to update, so Item
                    // Types report 4, Manufacturers 8, the checkpoint after Manufacturers 12 and
                    // SOP 16.
                    int i = 4;

                    #region Item Types

                    // update is the running progress value. It is passed to UpdateSyncStage and
                    // UpdateProgress, and to ExecuteSyncBatches as the starting point for batch
                    // progress.
                    int update = 0;
                    // A null list from GetUnsyncedItemTypes is treated as empty, so the Count
                    // checks below never meet null.
                    List<ItemTypeModel> unsyncItemTypes = GetUnsyncedItemTypes() ?? new List<ItemTypeModel>();

                    update = update + i;
                    // The stage is reported even when nothing is pending, so progress and stage
                    // text move on for empty tables too. Only the upload is skipped.
                    UpdateSyncStage(SyncStep.ItemTypes, "Syncing Item Types", update, unsyncItemTypes.Count);

                    if (unsyncItemTypes.Count > 0)
                    {
                        List<ItemTypeRequestModel> itemTypeRequests = new List<ItemTypeRequestModel>();

                        foreach (ItemTypeModel itemType in unsyncItemTypes)
                        {
                            // ItemTypeID is always sent as 0. The row's SyncId is converted to int
                            // and used both as the request's SyncId and as the key for looking up
                            // the item type's category ids.
                            ItemTypeRequestModel itemTypeRequestModel = new ItemTypeRequestModel()
                            {
                                ItemTypeID = 0,
                                Name = itemType.Name,
                                CategoryTypeId = itemType.CategoryTypeId,
                                IsContainsSections = itemType.IsContainsSections,
                                CreatedOn = itemType.CreatedOn,
                                ModifiedOn = itemType.ModifiedOn,
                                CreatedBy = itemType.CreatedBy,
                                ModifiedBy = itemType.ModifiedBy,
                                SyncId = Convert.ToInt32(itemType.SyncId),
                                CategoryId = GetCategoryIdsByLocalItemTypeId(Convert.ToInt32(itemType.SyncId)),
                            };

                            itemTypeRequests.Add(itemTypeRequestModel);
                        }

                        // ExecuteSyncOperation takes a step text, the expected count and a
                        // delegate that does the upload, and returns the count it reports as
                        // synced. CompleteSyncStep then receives both the pending count and that
                        // synced count.
                        int syncedCount = ExecuteSyncOperation("Syncing Item Types", itemTypeRequests.Count, () => new ItemType().Sync(itemTypeRequests));
                        // The tag strings given to OnSynced differ in style from stage to stage,
                        // for example "ItemTypes" and "Inspection Units", so a listener has to
                        // match each one exactly as written here.
                        OnSynced?.Invoke("ItemTypes", null);
                        CompleteSyncStep(SyncStep.ItemTypes, "Item Types synced", unsyncItemTypes.Count, syncedCount);
                    }
                    #endregion

                    #region Manufacturers

                    // GetUnsyncForCurrentMode is given the local table name and returns that
                    // table's pending rows as the requested model type.
                    List<ManufacturerModel> unsyncManufacturers = GetUnsyncForCurrentMode<ManufacturerModel>("Manufacturer");

                    update = update + i;
                    UpdateSyncStage(SyncStep.Manufacturers, "Syncing Manufacturers", update, unsyncManufacturers.Count);

                    if (unsyncManufacturers.Count > 0)
                    {
                        List<ManufacturerRequestModel> manufacturerRequests = new List<ManufacturerRequestModel>();

                        foreach (ManufacturerModel manufacturerModel in unsyncManufacturers)
                        {
                            // CopyTo fills the matching fields. SyncId is then set to the local
                            // Id, the item-type links are attached as a list of ids, and
                            // ItemTypeManufacturer is always sent as an empty list.
                            ManufacturerRequestModel manufacturerRequestModel = CommonMethods.CopyTo<ManufacturerRequestModel>(manufacturerModel);
                            manufacturerRequestModel.SyncId = manufacturerModel.Id;
                            manufacturerRequestModel.ItemTypeIdList = GetItemTypeIdsForManufacturer(manufacturerModel.Id);
                            manufacturerRequestModel.ItemTypeManufacturer = new List<ItemTypeManufacturerRequest>();
                            manufacturerRequests.Add(manufacturerRequestModel);
                        }

                        int syncedCount = ExecuteSyncOperation("Syncing Manufacturers", manufacturerRequests.Count, () => new Manufacturer().Sync(manufacturerRequests));
                        OnSynced?.Invoke("Manufacturers", null);
                        CompleteSyncStep(SyncStep.Manufacturers, "Manufacturers synced", unsyncManufacturers.Count, syncedCount);
                    }

                    // This checkpoint advances progress outside any stage, between Manufacturers
                    // and SOP, so the bar moves even when both lists were empty.
                    update = update + i;
                    UpdateProgress(update);

                    // The notification counts the rows found pending, not the rows the server
                    // accepted, and it is shown even when that count is 0.
                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        new Alerts().ShowNotification(unsyncManufacturers.Count.ToString() + " Manufacturers Synced Successfully.", true);
                    }));
                    #endregion

                    #region SOP

                    List<SOPModel> unsysncSop = GetUnsyncForCurrentMode<SOPModel>("SOP");

                    update = update + i;
                    UpdateSyncStage(SyncStep.SOP, "Syncing SOP", update, unsysncSop.Count);

                    if (unsysncSop.Count > 0)
                    {
                        List<SOPAreaRequestModel> itemTypeRequests = new List<SOPAreaRequestModel>();

                        foreach (SOPModel itemType in unsysncSop)
                        {
                            // SOP rows are mapped field by field. SyncId is passed on as a string
                            // and stays null when the local value is null.
                            SOPAreaRequestModel sOPAreaRequestModel = new SOPAreaRequestModel()
                            {
                                SopId = itemType.SopId,
                                SOP = itemType.SOP,
                                SOPUAE = itemType.SOPUAE,
                                SOPKSA = itemType.SOPKSA,
                                SOPQatar = itemType.SOPQatar,
                                ItemtypeId = itemType.ItemtypeId,
                                ItemTypeName = itemType.ItemTypeName,
                                ReportingOfficeId = itemType.ReportingOfficeId,
                                OfficeName = itemType.OfficeName,
                                CreatedOn = itemType.CreatedOn,
                                ModifiedOn = itemType.ModifiedOn,
                                SyncId = itemType.SyncId?.ToString(),
                                CreatedById = itemType.CreatedById,
                                ModifiedById = itemType.ModifiedById,
                                CreatedByName = itemType.CreatedByName,
                                ModifiedByName = itemType.ModifiedByName
                            };

                            itemTypeRequests.Add(sOPAreaRequestModel);
                        }

                        // SOPDAL.Sync receives the whole mapped list in a single call rather than
                        // in batches.
                        int syncedCount = ExecuteSyncOperation("Syncing SOP", itemTypeRequests.Count, () => new SOPDAL().Sync(itemTypeRequests));
                        OnSynced?.Invoke("SOP", null);
                        CompleteSyncStep(SyncStep.SOP, "SOP synced", unsysncSop.Count, syncedCount);
                    }

                    // Locations are synced within this step. The call reports no stage, count or
                    // OnSynced event of its own here.
                    SyncUnsyncedLocations();

                    update = update + i;
                    UpdateProgress(update);

                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        new Alerts().ShowNotification(unsyncManufacturers.Count.ToString() + " Manufacturers Synced Successfully.", true);
                    }));

                    #endregion

                    #region UTM Item Inspection
                    // UTM inspection rows are sent as read, with no mapping to request models, in
                    // a single call.
                    List<UTMInspectionModel> unsyncUTM = GetUnsyncForCurrentMode<UTMInspectionModel>("UTM_Item_Inspections");


                    update = update + i;
                    UpdateSyncStage(SyncStep.UTMInspection, "Syncing UTM Inspection Items", update, unsyncUTM.Count);

                    if (unsyncUTM.Count > 0)
                    {
                        int syncedCount = ExecuteSyncOperation("Syncing UTM Inspection Items", unsyncUTM.Count, () => new UTMInspectionDAL().Sync(unsyncUTM,false));
                        OnSynced?.Invoke("UTM Inspection Items", null);
                        CompleteSyncStep(SyncStep.UTMInspection, "UTM Inspection Items synced", unsyncUTM.Count, syncedCount);
                    }
                    #endregion

                    #region Inspection Unit
                    // Inspection units are also sent as read, in a single call, and are then
                    // recorded against their own step.
                    List<InspectionUnitModel> unsyncInspUnits = GetUnsyncForCurrentMode<InspectionUnitModel>("InspectionUnits");

                    update = update + i;
                    UpdateSyncStage(SyncStep.InspectionUnits, "Syncing Inspection Units", update, unsyncInspUnits.Count);

                    if (unsyncInspUnits.Count > 0)
                    {
                        int syncedCount = ExecuteSyncOperation("Syncing Inspection Units", unsyncInspUnits.Count, () => new InspectionUnit().Sync(unsyncInspUnits));
                        OnSynced?.Invoke("Inspection Units", null);
                        CompleteSyncStep(SyncStep.InspectionUnits, "Inspection Units synced", unsyncInspUnits.Count, syncedCount);
                    }
                    #endregion

                    #region Standard Types

                    // Standard types and standards are read through the _standardType and
                    // _standardModels members rather than GetUnsyncForCurrentMode. A null from
                    // GetUnsync counts as an empty list.
                    List<StandardTypeModel> unsyncStandardTypes = _standardType.GetUnsync() ?? new List<StandardTypeModel>();

                    update = update + i;
                    UpdateSyncStage(SyncStep.StandardTypes, "Syncing Standard Types", update, unsyncStandardTypes.Count);

                    if (unsyncStandardTypes.Count > 0)
                    {
                        // ExecuteSyncOperation is given the count of the converted list, while
                        // CompleteSyncStep is given the count read from the table.
                        List<StandardTypeRequestModel> standardTypeRequestModels = ConvertToStandardTypeRequestModel(unsyncStandardTypes);

                        int syncedCount = ExecuteSyncOperation("Syncing Standard Types", standardTypeRequestModels.Count, () => new StandardType().Sync(standardTypeRequestModels));
                        OnSynced?.Invoke("StandardType", null);
                        CompleteSyncStep(SyncStep.StandardTypes, "Standard Types synced", unsyncStandardTypes.Count, syncedCount);
                    }
                    #endregion

                    #region Standards

                    List<StandardModel> unsyncStandardModels = _standardModels.GetUnsync() ?? new List<StandardModel>();

                    update = update + i;
                    UpdateSyncStage(SyncStep.Standards, "Syncing Standards", update, unsyncStandardModels.Count);

                    if (unsyncStandardModels.Count > 0)
                    {
                        List<StandardRequestModel> standardRequestModels = ConvertToStandardRequestModel(unsyncStandardModels);

                        int syncedCount = ExecuteSyncOperation("Syncing Standards", standardRequestModels.Count, () => new Standards().Sync(standardRequestModels));
                        OnSynced?.Invoke("Standards", null);
                        CompleteSyncStep(SyncStep.Standards, "Standards synced", unsyncStandardModels.Count, syncedCount);
                    }
                    #endregion

                    #region Item Master

                    // Item master rows come from two sources: the mode-based pending list, and
                    // every live local row that still has no server ItemId.
                    List<InspectionItemModel> itemMasterSyncSource = this.GetUnsyncForCurrentMode<InspectionItemModel>("ItemMaster");
                    try
                    {
                        // The query takes rows whose ItemId is null or 0 and whose IsDeleted is
                        // null or 0, that is, items that carry no server ItemId and are not
                        // deleted locally.
                        List<InspectionItemModel> offlineItems = SQLiteManager.SQLite.GetAll<InspectionItemModel>("ItemMaster", "SELECT * FROM ItemMaster WHERE IFNULL(ItemId,0) = 0 AND IFNULL(IsDeleted,0) = 0") ?? new List<InspectionItemModel>();
                        foreach (InspectionItemModel offlineItem in offlineItems)
                        {
                            // Rows without a positive local Id cannot be matched against the
                            // pending list, so they are skipped.
                            if (offlineItem == null || offlineItem.Id <= 0)
                            {
                                continue;
                            }

                            // Deduplication is by local Id. When an item is already in the pending
                            // list, that copy is kept and the offline copy is dropped.
                            bool alreadyIncluded = itemMasterSyncSource.Any(x => x != null && x.Id == offlineItem.Id);
                            if (!alreadyIncluded)
                            {
                                // IsUpdated is set to 1 only on the in-memory copy, so the row
                                // carries the same flag as edited rows when the list is split
                                // below. Nothing here writes the flag back to the table.
                                offlineItem.IsUpdated = 1;
                                itemMasterSyncSource.Add(offlineItem);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed offline query is logged, and the stage goes on with the
                        // mode-based list alone.
                        CommonMethods.LogError(ex.Message, "DataProcessor.SyncData.OfflineItemMaster", false);
                    }

                    // The same source is split twice. GetRecordsForSync gives the rows to upload,
                    // and GetRecordsForDeleteSync gives the rows whose deletion is sent later,
                    // after the results stage.
                    List<InspectionItemModel> unsyncInspectionItems = this.GetRecordsForSync(itemMasterSyncSource);
                    List<InspectionItemModel> unsyncInspectionItemsForDelete = this.GetRecordsForDeleteSync(itemMasterSyncSource);

                    // Only auto runs pass the upload list through
                    // ExcludeBlockedInspectionItemsFromAutoSync. A manual run sends every row the
                    // split returned.
                    if (isAutoSync && unsyncInspectionItems.Count > 0)
                    {
                        unsyncInspectionItems = ExcludeBlockedInspectionItemsFromAutoSync(unsyncInspectionItems);
                    }

                    update = update + i;
                    // The stage count is the whole source, including rows meant for deletion and
                    // rows an auto run excluded, so it can be larger than the number actually
                    // sent.
                    UpdateSyncStage(SyncStep.InspectionItems, "Syncing Inspection Items", update, itemMasterSyncSource.Count);

                    if (unsyncInspectionItems.Count > 0)
                    {
                        // Items go in batches of 25, starting from the current progress value. The
                        // delegate is called with each batch in turn.
                        int syncedCount = this.ExecuteSyncBatches<InspectionItemModel>("Syncing Inspection Items", SyncStep.InspectionItems, unsyncInspectionItems, 25, update, currentBatch => new InspectionItem().Sync(currentBatch));
                        OnSynced?.Invoke("InspectionItems", null);
                        CompleteSyncStep(SyncStep.InspectionItems, "Inspection Items synced", unsyncInspectionItems.Count, syncedCount);
                    }
                    #endregion

                    #region Inspection Results

                    // ClearRowsThatCannotSync runs before the results are read, so the read sees
                    // the table after that cleanup.
                    resultDAL.ClearRowsThatCannotSync();
                    List<InspectionResultModel> resultSyncSource = GetUnsyncForCurrentMode<InspectionResultModel>("Inspection_Results") ?? new List<InspectionResultModel>();
                    // Nulls and rows with IsDeleted equal to 1 are dropped. This stage only
                    // uploads results and sends no result deletions.
                    resultSyncSource = resultSyncSource.Where(r => r != null && r.IsDeleted != 1).ToList();

                    if (isAutoSync && resultSyncSource.Count > 0)
                    {
                        // The exclusion call is given a table tag, a step text, a record label and
                        // the column names for this table. The same call shape repeats for most
                        // later stages.
                        resultSyncSource = ExcludeBlockedRecordsFromAutoSync(resultSyncSource, "INSPECTION_RESULTS", "Syncing Inspection Results", "Inspection Result", "InspectionPromptResultId", "Id", "SyncId");
                    }

                    // Unlike the earlier stages, results report their stage only when rows are
                    // pending, and update is not advanced here, so results share the progress
                    // value of the item stage.
                    if (resultSyncSource.Count > 0)
                    {
                        UpdateSyncStage(SyncStep.InspectionResults, "Syncing Inspection Results", update, resultSyncSource.Count);
                        int syncedCount = this.ExecuteSyncBatches<InspectionResultModel>("Syncing Inspection Results", SyncStep.InspectionResults, resultSyncSource, 25, update, currentBatch => resultDAL.Sync(currentBatch));
                        OnSynced?.Invoke("InspectionPrompts", null);
                        CompleteSyncStep(SyncStep.InspectionResults, "Inspection Results synced", resultSyncSource.Count, syncedCount);
                    }

                    // Item deletions run only after items and results have been sent, and they use
                    // the server ItemId of each row. The returned count is not used, and no
                    // CompleteSyncStep is recorded for them.
                    if (unsyncInspectionItemsForDelete.Count > 0)
                    {
                        List<DeletedItem> _deletedItems = new List<DeletedItem>();

                        unsyncInspectionItemsForDelete.ForEach(x =>
                        {
                            DeletedItem deleteItem = new DeletedItem()
                            {
                                Id = x.ItemId
                            };
                            _deletedItems.Add(deleteItem);
                        });

                        ExecuteSyncOperation("Deleting Inspection Items", _deletedItems.Count, () => new InspectionItem().SyncDelete(_deletedItems));
                        OnSynced?.Invoke("InspectionItems", null);
                    }

                    // Checkpoint closing the item and result stages. It is reached whether or not
                    // anything was sent or deleted.
                    update = update + i;
                    UpdateProgress(update);

                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // The count shown is the number of items left after any auto-sync
                        // exclusion, not the number the server accepted.
                        new Alerts().ShowNotification(unsyncInspectionItems.Count.ToString() + " Inspection Items Synced Successfully.", true);
                    }));

                    #endregion

                    #region Helideck Inspections (HLL_Item_Inspection)

                    // EnsureSchema is a static call made before the stage touches
                    // HLL_Item_Inspection through the DAL or the direct query below.
                    HLLItemInspectionDAL.EnsureSchema();
                    HLLItemInspectionDAL hllDal = new HLLItemInspectionDAL();
                    // Pending helideck rows start from GetPendingForSync, with null counting as
                    // empty.
                    List<HLLItemInspectionModel> unsyncHll = hllDal.GetPendingForSync() ?? new List<HLLItemInspectionModel>();

                    // Also pick up local HLL_Item_Inspection rows that have no server HLLId yet.
                    try
                    {
                        List<HLLItemInspectionModel> offlineHlls = SQLiteManager.SQLite.GetAll<HLLItemInspectionModel>("HLL_Item_Inspection", "SELECT * FROM HLL_Item_Inspection WHERE IFNULL(HLLId,0) = 0") ?? new List<HLLItemInspectionModel>();
                        foreach (HLLItemInspectionModel row in offlineHlls)
                        {
                            if (row == null) continue;
                            // A row's local key is mHLLId when that is positive, and LocalId
                            // otherwise. Rows with neither are skipped. For example, mHLLId 0 and
                            // LocalId 7 give key 7.
                            int localPk = row.mHLLId > 0 ? row.mHLLId : row.LocalId;
                            if (localPk <= 0) continue;
                            // A row counts as already pending when either of its key fields equals
                            // that key, so the same local row is not added twice.
                            bool already = unsyncHll.Any(x => x != null && (x.mHLLId == localPk || x.LocalId == localPk));
                            if (!already) unsyncHll.Add(row);
                        }
                    }
                    catch (Exception offlineHllEx)
                    {
                        // As with item master, a failed offline read is logged and the stage
                        // continues with the pending list only.
                        CommonMethods.LogError(offlineHllEx.Message, "DataProcessor.SyncData.OfflineHll", false);
                    }

                    update = update + i;
                    UpdateSyncStage(SyncStep.HelideckInspections, "Syncing Helideck Inspections", update, unsyncHll.Count);

                    if (unsyncHll.Count > 0)
                    {
                        LiftingGear_Windows.DAL.InspectionItem hllItemDal = new LiftingGear_Windows.DAL.InspectionItem();
                        foreach (HLLItemInspectionModel row in unsyncHll)
                        {
                            if (row == null) continue;
                            // A helideck row that lacks a server ItemId but has a local item id in
                            // mItemId looks up its item master row. The item master stage earlier
                            // in this run may have given that row its server ItemId.
                            if (row.ItemId <= 0 && row.mItemId > 0)
                            {
                                // Get is queried by local Id and the first match is used. When no
                                // row or no positive server ItemId is found, the helideck row is
                                // sent with its ItemId unchanged.
                                InspectionItemModel itemRow = hllItemDal.Get(new InspectionItemModel { Id = row.mItemId }).FirstOrDefault();
                                if (itemRow != null && itemRow.ItemId > 0)
                                {
                                    // The server item id is set on the in-memory row and also
                                    // passed to StampServerItemIds under the row's local key,
                                    // together with the local item id. This happens only when that
                                    // key is positive.
                                    row.ItemId = itemRow.ItemId;
                                    int pkForStamp = row.mHLLId > 0 ? row.mHLLId : row.LocalId;
                                    if (pkForStamp > 0)
                                        hllDal.StampServerItemIds(pkForStamp, itemRow.ItemId, row.mItemId);
                                }
                            }
                            // NormalizeRoundTripFields is applied to every non-null pending row
                            // just before sending, whether or not its item id changed.
                            HLLItemInspectionDAL.NormalizeRoundTripFields(row);
                        }
                        // A separate DAL instance does the upload, in batches of 25 rows.
                        HLLItemInspectionDAL hllDalSync = new HLLItemInspectionDAL();
                        int hllSynced = this.ExecuteSyncBatches<HLLItemInspectionModel>(
                            "Syncing Helideck Inspections", SyncStep.HelideckInspections, unsyncHll, 25, update,
                            batch => hllDalSync.Sync(batch));

                        // After the upload, every row that now holds a positive HLLId has its
                        // helicopter links updated from the local key to that id with UpdateHLLId.
                        // This runs before the link stage below reads the link table.
                        HelideckInspHeloTypeDAL heloLinkDalStamp = new HelideckInspHeloTypeDAL();
                        foreach (HLLItemInspectionModel row in unsyncHll)
                        {
                            if (row == null || row.HLLId <= 0) continue;
                            int localPkForStamp = row.mHLLId > 0 ? row.mHLLId : row.LocalId;
                            if (localPkForStamp <= 0) continue;
                            heloLinkDalStamp.UpdateHLLId(localPkForStamp, row.HLLId);
                        }

                        OnSynced?.Invoke("HelideckInspections", null);
                        // CompleteSyncStep and the notification both use hllSynced, the count
                        // returned by the batches. Most other stages show the pending count in
                        // their notification instead.
                        CompleteSyncStep(SyncStep.HelideckInspections, "Helideck Inspections synced", unsyncHll.Count, hllSynced);

                        App.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            new Alerts().ShowNotification(hllSynced.ToString() + " Helideck Inspection(s) Synced Successfully.", true);
                        }));
                    }

                    // Link rows are read in full with Get(null) and filtered in memory. Only links
                    // with no server id, meaning HInspHeloTypeId is 0, and with a positive
                    // HelicopterId and HLLId are sent. A link missing either value stays local.
                    HelideckInspHeloTypeDAL heloLinkDal = new HelideckInspHeloTypeDAL();
                    List<HelideckInspHeloTypeModel> unsyncHeloLinks = (heloLinkDal.Get(null) ?? new List<HelideckInspHeloTypeModel>())
                        .Where(x => x != null && x.HInspHeloTypeId == 0 && x.HelicopterId > 0 && x.HLLId > 0)
                        .ToList();
                    update = update + i;
                    UpdateSyncStage(SyncStep.HelideckHeloLinks, "Syncing Helideck Helicopter Links", update, unsyncHeloLinks.Count);
                    if (unsyncHeloLinks.Count > 0)
                    {
                        // The links go in batches of 25, using the same DAL instance that read
                        // them.
                        int syncedCount = this.ExecuteSyncBatches<HelideckInspHeloTypeModel>("Syncing Helideck Helicopter Links", SyncStep.HelideckHeloLinks, unsyncHeloLinks, 25, update, batch => heloLinkDal.Sync(batch));
                        OnSynced?.Invoke("HelideckHeloLinks", null);
                        CompleteSyncStep(SyncStep.HelideckHeloLinks, "Helideck helicopter links synced", unsyncHeloLinks.Count, syncedCount);
                    }
                    // Links SaveLinks soft-deleted while offline are sent to the server's delete.
                    heloLinkDal.SyncDelete((heloLinkDal.Get(null) ?? new List<HelideckInspHeloTypeModel>())
                        .Where(x => x != null && x.IsDeleted && x.HInspHeloTypeId > 0).Select(x => new DeletedItem { Id = x.HInspHeloTypeId }).ToList());

                    #endregion

                    #region Inspection Item Pictures

                    // Pictures are read and filtered here, but they are not uploaded until
                    // container equipment has been handled below.
                    List<InspectionItemPicturesModel> unsyncInspectionItemPictures = GetUnsyncForCurrentMode<InspectionItemPicturesModel>("Inspection_Item_Pictures");
                    var inspectionItemPicturesForSync = this.GetRecordsForSync(unsyncInspectionItemPictures);

                    // Auto runs drop blocked picture rows before the second filter is applied
                    // further down. Manual runs keep every row the split returned.
                    if (isAutoSync && inspectionItemPicturesForSync.Count > 0)
                    {
                        inspectionItemPicturesForSync = ExcludeBlockedRecordsFromAutoSync(inspectionItemPicturesForSync, "INSPECTION_ITEM_PICTURES", "Syncing Inspection Item Pictures", "Inspection Item Picture", "PictureId", "Id", "SyncId");
                    }

                    update = update + i;
                    // The pictures stage is reported here with the full, unfiltered count. Its
                    // batches run later, at a higher progress value.
                    UpdateSyncStage(SyncStep.InspectionItemPictures, "Syncing Inspection Item Pictures", update, unsyncInspectionItemPictures.Count);

                    // Container equipment follows the same read, split and auto-exclusion pattern.
                    // Its local key column is passed as LocalContainerEquipmentId rather than Id.
                    List<ContainerEquipmentModel> unsyncContainerEquipments = GetUnsyncForCurrentMode<ContainerEquipmentModel>("ContainerEquipment");
                    var containerEquipmentsForSync = this.GetRecordsForSync(unsyncContainerEquipments);

                    if (isAutoSync && containerEquipmentsForSync.Count > 0)
                    {
                        containerEquipmentsForSync = ExcludeBlockedRecordsFromAutoSync(containerEquipmentsForSync, "CONTAINER_EQUIPMENT", "Syncing Container Equipment", "Container Equipment", "ContainerEquipmentId", "LocalContainerEquipmentId", "SyncId");
                    }

                    update = update + i;
                    UpdateSyncStage(SyncStep.ContainerEquipment, "Syncing Container Equipment", update, unsyncContainerEquipments.Count);

                    // The delete list comes from the unfiltered table rows, so auto-sync exclusion
                    // never holds back a deletion. The same holds for picture deletions below.
                    var containerEquipmentsForDelete = this.GetRecordsForDeleteSync(unsyncContainerEquipments);
                    if (containerEquipmentsForSync.Count > 0)
                    {
                        int syncedCount = this.ExecuteSyncBatches<ContainerEquipmentModel>("Syncing Container Equipment", SyncStep.ContainerEquipment, containerEquipmentsForSync, 25, update, batch => new ContainerEquipDAL().Sync(batch));
                        OnSynced?.Invoke("ContainerEquipment", null);
                        CompleteSyncStep(SyncStep.ContainerEquipment, "Container Equipment synced", containerEquipmentsForSync.Count, syncedCount);
                    }

                    if (containerEquipmentsForDelete.Count > 0)
                    {
                        // Deletes are sent by server ContainerEquipmentId in batches of 25. Their
                        // count is recorded with CompleteSyncStep under the same step as the
                        // upload.
                        List<DeletedItem> _deletedItems = containerEquipmentsForDelete.Select(x => new DeletedItem() { Id = x.ContainerEquipmentId }).ToList();
                        int syncedCount = this.ExecuteSyncBatches<DeletedItem>("Deleting Container Equipment", SyncStep.ContainerEquipment, _deletedItems, 25, update, batch => new ContainerEquipDAL().SyncDelete(batch));
                        OnSynced?.Invoke("ContainerEquipment", null);
                        CompleteSyncStep(SyncStep.ContainerEquipment, "Container Equipment deleted", _deletedItems.Count, syncedCount);
                    }

                    // A second filter keeps only pictures flagged IsUpdated 1 or with a blank
                    // SyncId. A row that has a SyncId and an IsUpdated other than 1 is left out
                    // here.
                    List<InspectionItemPicturesModel> unsyncInspectionItemPicturesForSync = inspectionItemPicturesForSync.Where(x => x.IsUpdated == 1 || string.IsNullOrWhiteSpace(x.SyncId)).ToList();
                    List<InspectionItemPicturesModel> unsyncInspectionItemPicturesForDelete = this.GetRecordsForDeleteSync(unsyncInspectionItemPictures);

                    if (unsyncInspectionItemPicturesForSync.Count > 0)
                    {
                        // Pictures go in batches of 5 rather than 25.
                        int syncedCount = this.ExecuteSyncBatches<InspectionItemPicturesModel>("Syncing Inspection Item Pictures", SyncStep.InspectionItemPictures, unsyncInspectionItemPicturesForSync, 5, update, currentBatch => new InspectionItemPictures().Sync(currentBatch));
                        OnSynced?.Invoke("InspectionItemPictures", null);
                        CompleteSyncStep(SyncStep.InspectionItemPictures, "Inspection Item Pictures synced", unsyncInspectionItemPicturesForSync.Count, syncedCount);
                    }

                    if (unsyncInspectionItemPicturesForDelete.Count > 0)
                    {
                        // Deletions use DeleteSync on InspectionItemPictures and pass the picture
                        // models themselves, rather than DeletedItem ids.
                        int syncedCount = this.ExecuteSyncBatches<InspectionItemPicturesModel>("Deleting Inspection Item Pictures", SyncStep.InspectionItemPictures, unsyncInspectionItemPicturesForDelete, 5, update, currentBatch => new InspectionItemPictures().DeleteSync(currentBatch));
                        OnSynced?.Invoke("InspectionItemPictures", null);
                        CompleteSyncStep(SyncStep.InspectionItemPictures, "Inspection Item Pictures deleted", unsyncInspectionItemPicturesForDelete.Count, syncedCount);
                    }

                    // Checkpoint closing the container equipment and item picture stages.
                    update = update + i;
                    UpdateProgress(update);


                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // This notification counts every picture row read for the stage, including
                        // rows queued for deletion or excluded by the filters.
                        new Alerts().ShowNotification(unsyncInspectionItemPictures.Count.ToString() + " Inspection Items Pictures Synced Successfully.", true);
                    }));

                    #endregion

                    #region Daily Meeting

                    List<DailyMeetingModel> unsyncDMeeting = this.GetUnsyncForCurrentMode<DailyMeetingModel>("DailyMeeting");
                    // Daily meetings are split into uploads and deletions, and auto runs exclude
                    // blocked upload rows. The delete list again comes from the unfiltered rows.
                    var dMeetingForSync = this.GetRecordsForSync(unsyncDMeeting);

                    if (isAutoSync && dMeetingForSync.Count > 0)
                    {
                        dMeetingForSync = ExcludeBlockedRecordsFromAutoSync(dMeetingForSync, "DAILY_MEETINGS", "Syncing Daily Meetings", "Daily Meeting", "DailyMeetingId", "Id", "SyncId");
                    }

                    var _dMeetingForDelete = this.GetRecordsForDeleteSync(unsyncDMeeting);

                    update = update + i;
                    UpdateSyncStage(SyncStep.DailyMeetings, "Syncing Daily Meetings", update, unsyncDMeeting.Count);

                    if (dMeetingForSync.Count > 0)
                    {
                        // Meetings go in batches of 25. Their upload runs before the meeting
                        // pictures below.
                        var syncedCount = this.ExecuteSyncBatches<DailyMeetingModel>("Syncing Daily Meetings", SyncStep.DailyMeetings, dMeetingForSync, 25, update, currentBatch => new DailyMeetingDAL().Sync(currentBatch));
                        OnSynced?.Invoke("Daily Meeting", null);
                        CompleteSyncStep(SyncStep.DailyMeetings, "Daily Meetings synced", dMeetingForSync.Count, syncedCount);
                    }

                    if (_dMeetingForDelete.Count > 0)
                    {
                        List<DeletedItem> _deletedItems = new List<DeletedItem>();

                        _dMeetingForDelete.ForEach(x =>
                        {
                            DeletedItem deleteItem = new DeletedItem()
                            {
                                Id = x.DailyMeetingId
                            };
                            _deletedItems.Add(deleteItem);
                        });

                        // Meeting deletes are sent by DailyMeetingId. The returned count is not
                        // used, and no CompleteSyncStep is recorded for them.
                        this.ExecuteSyncBatches<DeletedItem>("Deleting Daily Meetings", SyncStep.DailyMeetings, _deletedItems, 25, update, currentBatch => new DailyMeetingDAL().SyncDelete(currentBatch));
                        OnSynced?.Invoke("Daily Meeting", null);
                    }

                    update = update + i;
                    UpdateProgress(update);

                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // The count shown is every meeting row read, including those queued for
                        // deletion.
                        new Alerts().ShowNotification(unsyncDMeeting.Count.ToString() + " Daily Meeting Synced Successfully.", true);
                    }));

                    // Meeting pictures go after their meetings, whose sync gave them the server
                    // DailyMeetingId. As with item pictures, only new or edited ones are sent.
                    List<DailyMeetingPicturesModel> unsyncDMeetingPictures = this.GetRecordsForSync(this.GetUnsyncForCurrentMode<DailyMeetingPicturesModel>("Daily_Meeting_Pictures"))
                        .Where(x => x.IsUpdated == 1 || string.IsNullOrWhiteSpace(x.SyncId)).ToList();
                    // Meeting pictures report under the DailyMeetings step and go in batches of 5.
                    // They have no delete pass.
                    if (unsyncDMeetingPictures.Count > 0)
                    {
                        int syncedCount = this.ExecuteSyncBatches<DailyMeetingPicturesModel>("Syncing Daily Meeting Pictures", SyncStep.DailyMeetings, unsyncDMeetingPictures, 5, update, currentBatch => new DailyMeetingPictures().Sync(currentBatch));
                        OnSynced?.Invoke("Daily Meeting Pictures", null);
                        CompleteSyncStep(SyncStep.DailyMeetings, "Daily Meeting Pictures synced", unsyncDMeetingPictures.Count, syncedCount);
                    }

                    update = update + i;
                    UpdateProgress(update);
                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // Shows the count of new or edited meeting pictures found, even when it is
                        // 0.
                        new Alerts().ShowNotification(unsyncDMeetingPictures.Count.ToString() + " Daily Meeting Pictures Synced Successfully.", true);
                    }));

                    #endregion

                    #region IRATA Hours


                    List<IRATAHoursModel> unsyncIRATAHours = this.GetUnsyncForCurrentMode<IRATAHoursModel>("IRATAHours");
                    // IRATA hours use the same split: uploads filtered for auto runs, and
                    // deletions taken from the unfiltered rows.
                    var IRATAHoursForSync = this.GetRecordsForSync(unsyncIRATAHours);

                    if (isAutoSync && IRATAHoursForSync.Count > 0)
                    {
                        IRATAHoursForSync = ExcludeBlockedRecordsFromAutoSync(IRATAHoursForSync, "IRATA_HOURS", "Syncing IRATA Hours", "IRATA Hours", "IRATAExpId", "Id", "SyncId");
                    }

                    var IRATAHoursForDelete = this.GetRecordsForDeleteSync(unsyncIRATAHours);

                    update = update + i;
                    UpdateSyncStage(SyncStep.IRATAHours, "Syncing IRATA Hours", update, unsyncIRATAHours.Count);

                    // Starts at 0 because CompleteSyncStep and OnSynced run for IRATA even when
                    // nothing is pending. The stages above skip both when their list is empty.
                    int syncedIRATAHoursCount = 0;
                    if (IRATAHoursForSync.Count > 0)
                    {
                        syncedIRATAHoursCount = this.ExecuteSyncBatches<IRATAHoursModel>("Syncing IRATA Hours", SyncStep.IRATAHours, IRATAHoursForSync, 25, update, currentBatch => new IRATAHoursDAL().Sync(currentBatch));
                    }

                    CompleteSyncStep(SyncStep.IRATAHours, "IRATA Hours synced", IRATAHoursForSync.Count, syncedIRATAHoursCount);

                    OnSynced?.Invoke("IRATA Hours", null);

                    if (IRATAHoursForDelete.Count > 0)
                    {
                        List<DeletedItem> _deletedItems = new List<DeletedItem>();

                        IRATAHoursForDelete.ForEach(x =>
                        {
                            DeletedItem deleteItem = new DeletedItem()
                            {
                                Id = x.IRATAExpId
                            };
                            _deletedItems.Add(deleteItem);
                        });

                        // IRATA deletes go by IRATAExpId, and their count is recorded as a
                        // separate CompleteSyncStep entry.
                        int deletedHoursCount = this.ExecuteSyncBatches<DeletedItem>("Deleting IRATA Hours", SyncStep.IRATAHours, _deletedItems, 25, update, currentBatch => new IRATAHoursDAL().SyncDelete(currentBatch));
                        CompleteSyncStep(SyncStep.IRATAHours, "IRATA Hours deleted", _deletedItems.Count, deletedHoursCount);
                        OnSynced?.Invoke("IRATA Hours", null);
                    }
                    #endregion

                    #region Asset Inventory

                    // Asset inventory has no upload and delete split. The whole pending list goes
                    // in one ExecuteSyncOperation call.
                    List<AssetInventoryModel> unsyncAssetInventory = this.GetUnsyncForCurrentMode<AssetInventoryModel>("AssetInventory");

                    update = update + i;
                    UpdateSyncStage(SyncStep.AssetInventory, "Syncing Asset Inventory", update, unsyncAssetInventory.Count);

                    if (unsyncAssetInventory.Count > 0)
                    {
                        int syncedCount = ExecuteSyncOperation("Syncing Asset Inventory", unsyncAssetInventory.Count, () => new AssetInventoryDAL().Sync(unsyncAssetInventory));
                        OnSynced?.Invoke("Asset Inventory", null);
                        CompleteSyncStep(SyncStep.AssetInventory, "Asset Inventory synced", unsyncAssetInventory.Count, syncedCount);
                    }
                    #endregion

                    #region WORK SCOPE

                    List<WorkScopeModel> unsyncWorkScope = this.GetUnsyncForCurrentMode<WorkScopeModel>("DailyWrokScope");
                    // Work scope follows the IRATA pattern: the step is completed and OnSynced is
                    // raised even when no row was sent.
                    var workScopeForSync = this.GetRecordsForSync(unsyncWorkScope);

                    if (isAutoSync && workScopeForSync != null && workScopeForSync.Count > 0)
                    {
                        workScopeForSync = ExcludeBlockedRecordsFromAutoSync(workScopeForSync, "WORK_SCOPE", "Syncing Work Scope", "Work Scope", "WorkScopeId", "Id", "SyncId");
                    }

                    var workScopeForDelete = this.GetRecordsForDeleteSync(unsyncWorkScope);

                    update = update + i;
                    UpdateSyncStage(SyncStep.WorkScope, "Syncing Work Scope", update, unsyncWorkScope.Count);

                    int syncedWorkScopeCount = 0;
                    if (workScopeForSync != null && workScopeForSync.Count > 0)
                    {
                        syncedWorkScopeCount = this.ExecuteSyncBatches<WorkScopeModel>("Syncing Work Scope", SyncStep.WorkScope, workScopeForSync, 25, update, currentBatch => new WorkScopeDAL().Sync(currentBatch));
                    }

                    CompleteSyncStep(SyncStep.WorkScope, "Work Scope synced", workScopeForSync.Count, syncedWorkScopeCount);

                    OnSynced?.Invoke("WorkScope", null);

                    if (workScopeForDelete != null && workScopeForDelete.Count > 0)
                    {
                        List<DeletedItem> deletedItems = new List<DeletedItem>();

                        workScopeForDelete.ForEach(x =>
                        {
                            DeletedItem deleteItem = new DeletedItem()
                            {
                                Id = x.WorkScopeId
                            };
                            deletedItems.Add(deleteItem);
                        });

                        // Work scope deletes are sent by WorkScopeId in batches of 25. Their
                        // returned count is not used.
                        this.ExecuteSyncBatches<DeletedItem>("Deleting Work Scope", SyncStep.WorkScope, deletedItems, 25, update, currentBatch => new WorkScopeDAL().SyncDelete(currentBatch));

                        OnSynced?.Invoke("Work Scope", null);
                    }

                    #endregion

                    #region Corrective Actions

                    List<CorrectiveActionsModel> unsyncCorrActions = this.GetUnsyncForCurrentMode<CorrectiveActionsModel>("Corrective_Actions");
                    // Corrective actions are split into uploads and deletions. Auto runs exclude
                    // blocked upload rows, using carID as the server key column.
                    List<CorrectiveActionsModel> unsyncCorrActionsForSync = this.GetRecordsForSync(unsyncCorrActions);

                    if (isAutoSync && unsyncCorrActionsForSync.Count > 0)
                    {
                        unsyncCorrActionsForSync = ExcludeBlockedRecordsFromAutoSync(unsyncCorrActionsForSync, "CORRECTIVE_ACTIONS", "Syncing Corrective Actions", "Corrective Action", "carID", "Id", "SyncId");
                    }

                    var unsyncCorrActionsForDelete = this.GetRecordsForDeleteSync(unsyncCorrActions);

                    update = update + i;
                    UpdateSyncStage(SyncStep.CorrectiveActions, "Syncing Corrective Actions", update, unsyncCorrActions.Count);

                    // Everything inside this block runs only when corrective actions are pending
                    // upload. Deletions alone do not trigger it.
                    if (unsyncCorrActionsForSync.Count > 0)
                    {
                        // Pre-sync pending inspection results so the rows referenced by
                        // these corrective actions already exist on the server.
                        List<InspectionResultModel> dependentResults = GetUnsyncForCurrentMode<InspectionResultModel>("Inspection_Results") ?? new List<InspectionResultModel>();
                        // The results table is read again, after the results stage above, so this
                        // list reflects what that stage left pending. Deleted rows are dropped,
                        // and auto runs exclude blocked ones, just as they were before.
                        dependentResults = dependentResults.Where(r => r != null && r.IsDeleted != 1).ToList();

                        if (isAutoSync && dependentResults.Count > 0)
                        {
                            dependentResults = ExcludeBlockedRecordsFromAutoSync(dependentResults, "INSPECTION_RESULTS", "Syncing Inspection Results", "Inspection Result", "InspectionPromptResultId", "Id", "SyncId");
                        }

                        if (dependentResults.Count > 0)
                        {
                            // This extra results upload makes no CompleteSyncStep call, and its
                            // returned count is not used.
                            this.ExecuteSyncBatches<InspectionResultModel>(
                                "Syncing Inspection Results", SyncStep.InspectionResults,
                                dependentResults, 25, update, currentBatch => resultDAL.Sync(currentBatch));
                            OnSynced?.Invoke("InspectionPrompts", null);
                        }

                        // Corrective actions go in batches of 25, after any dependent results.
                        int syncedCount = this.ExecuteSyncBatches<CorrectiveActionsModel>("Syncing Corrective Actions", SyncStep.CorrectiveActions, unsyncCorrActionsForSync, 25, update, currentBatch => new CorrectiveActions().Sync(currentBatch));
                        OnSynced?.Invoke("CorrectiveActions", null);
                        CompleteSyncStep(SyncStep.CorrectiveActions, "Corrective Actions synced", unsyncCorrActionsForSync.Count, syncedCount);
                    }

                    if (unsyncCorrActionsForDelete.Count > 0)
                    {
                        List<DeletedItem> _deletedCAs = new List<DeletedItem>();

                        unsyncCorrActionsForDelete.ForEach(x =>
                        {
                            DeletedItem deleteItem = new DeletedItem()
                            {
                                Id = x.carID
                            };
                            _deletedCAs.Add(deleteItem);
                        });

                        // Corrective action deletes are sent by carID. Their returned count is not
                        // used.
                        this.ExecuteSyncBatches<DeletedItem>("Deleting Corrective Actions", SyncStep.CorrectiveActions, _deletedCAs, 25, update, currentBatch => new CorrectiveActions().SyncDelete(currentBatch));
                        OnSynced?.Invoke("CorrectiveActions", null);
                    }

                    update = update + i;
                    UpdateProgress(update);

                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // The count shown is the number of corrective actions left for upload
                        // after any auto exclusion.
                        new Alerts().ShowNotification(unsyncCorrActionsForSync.Count.ToString() + " Corrective Actions Synced Successfully.", true);
                    }));

                    #endregion

                    #region Crane Lifting Media

                    // Crane lifting media have no upload and delete split. The pending list, after
                    // any auto exclusion, is sent whole in batches of 25.
                    List<CraneLiftingMediaModel> unsyncCraneLiftingMedia = GetUnsyncForCurrentMode<CraneLiftingMediaModel>("CraneLiftingMedia");
                    if (isAutoSync && unsyncCraneLiftingMedia.Count > 0)
                    {
                        unsyncCraneLiftingMedia = ExcludeBlockedRecordsFromAutoSync(unsyncCraneLiftingMedia, "CRANE_LIFTING_MEDIA", "Syncing Crane Lifting Media", "Crane Lifting Media", "Id", "MediaId", "CraneLiftingMediaId", "SyncId");
                    }

                    update = update + i;
                    UpdateSyncStage(SyncStep.CraneLiftingMedia, "Syncing Crane Lifting Media", update, unsyncCraneLiftingMedia.Count);

                    if (unsyncCraneLiftingMedia.Count > 0)
                    {
                        int syncedCount = this.ExecuteSyncBatches<CraneLiftingMediaModel>("Syncing Crane Lifting Media", SyncStep.CraneLiftingMedia, unsyncCraneLiftingMedia, 25, update, currentBatch => new CraneLifingMediaDAL().Sync(currentBatch));
                        OnSynced?.Invoke("CraneLiftingMedia", null);
                        CompleteSyncStep(SyncStep.CraneLiftingMedia, "Crane Lifting Media synced", unsyncCraneLiftingMedia.Count, syncedCount);
                    }

                    update = update + i;
                    UpdateProgress(update);

                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        new Alerts().ShowNotification(unsyncCraneLiftingMedia.Count.ToString() + " Crane Lifting Media Synced Successfully.", true);
                    }));

                    #endregion

                    #region Corr Actions Pictures

                    List<CorrectiveActionsPicturesModel> unsyncCorrActionsPictures = GetUnsyncForCurrentMode<CorrectiveActionsPicturesModel>("Corrective_Actions_Pictures");
                    // Corrective action pictures are split for upload only, with no delete pass,
                    // and go in batches of 5.
                    var unsyncCorrActionsPicturesForSync = this.GetRecordsForSync(unsyncCorrActionsPictures);

                    if (isAutoSync && unsyncCorrActionsPicturesForSync.Count > 0)
                    {
                        unsyncCorrActionsPicturesForSync = ExcludeBlockedRecordsFromAutoSync(unsyncCorrActionsPicturesForSync, "CORRECTIVE_ACTION_PICTURES", "Syncing Corrective Action Pictures", "Corrective Action Picture", "PictureId", "Id", "SyncId");
                    }

                    update = update + i;
                    UpdateSyncStage(SyncStep.CorrectiveActionPictures, "Syncing Corrective Action Pictures", update, unsyncCorrActionsPictures.Count);

                    if (unsyncCorrActionsPicturesForSync.Count > 0)
                    {
                        int syncedCount = this.ExecuteSyncBatches<CorrectiveActionsPicturesModel>("Syncing Corrective Action Pictures", SyncStep.CorrectiveActionPictures, unsyncCorrActionsPicturesForSync, 5, update, currentBatch => new CorrectiveActionsPictures().Sync(currentBatch));
                        OnSynced?.Invoke("CorrectiveActionPictures", null);
                        CompleteSyncStep(SyncStep.CorrectiveActionPictures, "Corrective Action Pictures synced", unsyncCorrActionsPicturesForSync.Count, syncedCount);
                    }

                    update = update + i;
                    UpdateProgress(update);

                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        new Alerts().ShowNotification(unsyncCorrActionsPicturesForSync.Count.ToString() + " Corrective Action Pictures Synced Successfully.", true);
                    }));

                    #endregion

                    // The final status depends on the warnings logged during this run and the
                    // records still pending afterwards. BuildPendingSyncSummary fills
                    // pendingSyncDetails and returns the pending count.
                    int syncWarningCount = GetSyncWarningCount();
                    int syncWarningRecordCount = GetSyncWarningRecordCount();
                    StringBuilder pendingSyncDetails = new StringBuilder();
                    int pendingSyncRecordCount = BuildPendingSyncSummary(pendingSyncDetails);

                    // Either warnings or pending records produce the "pending items" message. The
                    // session is completed, not failed, in both branches.
                    if (syncWarningCount > 0 || pendingSyncRecordCount > 0)
                    {
                        SyncDataParam.lastSyncStatusMessage = isAutoSync
                            ? "Auto sync completed with pending items. Please review sync_errlogs.txt if warnings were logged."
                            : "Sync completed with pending items. Please review the summary for details.";
                        CompleteSyncSession(SyncDataParam.lastSyncStatusMessage);
                    }
                    else
                    {
                        SyncDataParam.lastSyncStatusMessage = isAutoSync ? "Auto sync completed successfully." : "Sync completed successfully.";
                        CompleteSyncSession(SyncDataParam.lastSyncStatusMessage);
                    }

                    // All end-of-run UI work happens in one Invoke on the UI thread. The worker
                    // waits for it, including any dialog, before raising OnCompleted.
                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // Only a manual run showed the window, so only a manual run closes it.
                        if (!isAutoSync)
                            progressBar.Close();

                        if (syncWarningCount > 0 || pendingSyncRecordCount > 0)
                        {
                            if (isAutoSync)
                            {
                                // An auto run only shows a short notification, with no counts or
                                // details.
                                new Alerts().ShowNotification("Auto sync completed with pending items. It will retry later.", false);
                            }
                            else
                            {
                                // Example: with 2 warnings over 3 records and a non-empty summary,
                                // the message shows the pending line, then "Warnings: 2",
                                // "Affected records: 3" and the log file hint, then the pending
                                // records and the retry note.
                                string pendingDetailsText = pendingSyncDetails.Length > 0
                                    ? Environment.NewLine + Environment.NewLine + "Pending records:" + Environment.NewLine + pendingSyncDetails.ToString()
                                    : string.Empty;

                                string warningText = syncWarningCount > 0
                                    ? "Warnings: " + syncWarningCount + Environment.NewLine + "Affected records: " + syncWarningRecordCount + Environment.NewLine + "Details are available in sync_errlogs.txt."
                                    : "No sync warnings were logged.";

                                frmMessageBox msg = new frmMessageBox();
                                msg.Message = "Sync completed, but some records may still be pending."
                                    + Environment.NewLine + Environment.NewLine
                                    + warningText
                                    + pendingDetailsText
                                    + Environment.NewLine + "Pending records will be retried during the next manual or auto sync.";
                                msg.BoxTitle = "Inspection Management System";
                                msg.SubmitText = "Ok";
                                msg.CancelText = "";
                                msg.ShowDialog();
                            }
                        }
                    }));


                    // Raised when every stage ran without throwing; a failed manual run raises
                    // OnCancelled instead (below).
                    OnCompleted?.Invoke(null, null);
                }
                catch (Exception ex)
                {
                    // An exception from any stage ends the run here, and the stages after it are
                    // not attempted. Nothing in this block undoes rows that earlier stages already
                    // sent.
                    LogSyncWarning(_activeSyncStage, "Sync stopped before completion. Pending local records were not marked as posted and can be retried in the next sync run.", ex, 0);
                    // The session is marked failed here, before the finally block clears the
                    // session id.
                    FailSyncSession(ex.Message);
                    // Falls back to "Unknown" when no stage name was recorded.
                    string syncStageText = string.IsNullOrWhiteSpace(_activeSyncStage) ? "Unknown" : _activeSyncStage;
                    CommonMethods.LogError(ex.Message, "DataProcessor.SyncData", false);

                    App.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        if (!isAutoSync)
                        {
                            progressBar.Close();

                            frmMessageBox msg = new frmMessageBox();
                            msg.Message = "Sync could not complete. Please check your internet connection and try again."
                                + Environment.NewLine + Environment.NewLine
                                + "Last stage: " + syncStageText
                                + Environment.NewLine + "Details: " + ex.Message
                                + Environment.NewLine + Environment.NewLine
                                + "The failed records will remain pending locally and can be synced again after the issue is resolved."
                                + Environment.NewLine + "A detailed log has been written to sync_errlogs.txt.";
                            msg.BoxTitle = "Inspection Management System";
                            msg.SubmitText = "Ok";
                            msg.CancelText = "";
                            msg.ShowDialog();
                        }
                        else
                        {
                            new Alerts().ShowNotification("Auto sync failed. It will retry later.", false);
                            // After a failed auto run, the stored status no longer marks the last
                            // run as automatic, while the message still names the auto sync
                            // failure.
                            SyncDataParam.lastSyncWasAutomatic = false;
                            SyncDataParam.lastSyncStatusMessage = "Auto sync failed. It will retry later.";
                        }
                    }));

                    // Only a manual failure raises OnCancelled. A failed auto run raises neither
                    // OnCancelled nor OnCompleted.
                    if (!isAutoSync)
                        OnCancelled?.Invoke(null, null);
                }
                finally
                {
                    // Runs after both success and failure, so the next SyncData call is accepted.
                    // The session id and stage name are cleared together with the flag.
                    SyncDataParam.isSyncInProgress = false;
                    SyncDataParam.syncSessionId = 0;
                    _activeSyncSessionId = 0;
                    _activeSyncStage = string.Empty;
                }
            });
        }
        #endregion
    }
}
