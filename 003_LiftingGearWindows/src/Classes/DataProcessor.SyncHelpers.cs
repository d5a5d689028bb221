/*
 * Helpers for the sync run: they count the records still pending upload, push records in batches,
 * and check how many records the server confirmed. They also record stage and session progress,
 * and keep records that the server rejected earlier out of auto sync. Every sync call goes through
 * ExecuteSyncOperation, which turns exceptions and short confirmations into warnings through
 * LogSyncWarning. These warnings add to lock-guarded counters that GetSyncWarningCount and
 * GetSyncWarningRecordCount read back. Stage updates write to the sync session only while
 * _activeSyncSessionId is positive, and FailSyncSession reports whatever stage UpdateSyncStage
 * stored last. Failures in counting, logging or session bookkeeping are logged and swallowed, so
 * they never stop the sync itself.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        /// <summary>
        /// Appends a timestamped block to the sync error log file and bumps the warning counters,
        /// then also sends a one-line entry to the general error log.
        /// </summary>
        void LogSyncWarning(string stageName, string message, Exception exception = null, int affectedRecords = 0)
        {
            // The lock covers the counter updates and the file append, so concurrent warnings
            // neither lose increments nor interleave their text in the file.
            lock (_syncWarningLock)
            {
                // Every call counts as one warning, while the record counter only grows for
                // positive affectedRecords, so a warning with 0 or a negative count adds nothing
                // to it.
                _syncWarningCount++;
                if (affectedRecords > 0)
                    _syncWarningRecordCount += affectedRecords;

                // A failure to write the file is only logged; the counters above are already
                // incremented, so the totals still include this warning.
                try
                {
                    StringBuilder log = new StringBuilder();
                    log.AppendLine("------------------------------------------------------------");
                    log.AppendLine("Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    log.AppendLine("Stage: " + (string.IsNullOrWhiteSpace(stageName) ? "Unknown sync stage" : stageName));
                    log.AppendLine("Affected Records: " + affectedRecords);
                    log.AppendLine("Message: " + (string.IsNullOrWhiteSpace(message) ? "Unknown sync warning." : message));

                    if (exception != null)
                    {
                        log.AppendLine("Exception: " + exception.Message);
                        if (exception.InnerException != null)
                            log.AppendLine("Inner Exception: " + exception.InnerException.Message);
                    }

                    log.AppendLine();
                    File.AppendAllText(GetSyncErrorLogFilePath(), log.ToString());
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "DataProcessor.LogSyncWarning", false);
                }
            }

            // This call sits outside the lock and takes the raw stageName and message, so a blank
            // stage shows here as empty rather than as the placeholder used in the file.
            CommonMethods.LogError("Stage=" + stageName + ", Message=" + message, "DataProcessor.SyncData.Warning", false);
        }

        /// <summary>
        /// Reads under the same lock that LogSyncWarning uses for writes, so the caller sees a
        /// consistent value.
        /// </summary>
        int GetSyncWarningCount()
        {
            lock (_syncWarningLock)
            {
                return _syncWarningCount;
            }
        }

        int GetSyncWarningRecordCount()
        {
            lock (_syncWarningLock)
            {
                return _syncWarningRecordCount;
            }
        }

        /// <summary>
        /// Adds up the pending record count of each sync table and, when pendingDetails is not
        /// null, writes one "Name: count" line per table that has any pending records. Each source
        /// is wrapped so that a failing query counts as zero, which means the total can undercount
        /// but never throws.
        /// </summary>
        int BuildPendingSyncSummary(StringBuilder pendingDetails)
        {
            int totalPendingRecords = 0;

            // Item types, standard types and standards use their own counting helpers instead of
            // GetUnsyncForCurrentMode, so the table filter applied in that method does not touch
            // them.
            totalPendingRecords += AppendPendingCount(pendingDetails, "Item Types", GetSafeUnsyncedItemTypeCount());
            totalPendingRecords += AppendPendingSyncCount<ManufacturerModel>(pendingDetails, "Manufacturers", "Manufacturer");
            totalPendingRecords += AppendPendingSyncCount<SOPModel>(pendingDetails, "SOP", "SOP");
            totalPendingRecords += AppendPendingSyncCount<UTMInspectionModel>(pendingDetails, "UTM Inspection Items", "UTM_Item_Inspections");
            totalPendingRecords += AppendPendingSyncCount<InspectionUnitModel>(pendingDetails, "Inspection Units", "InspectionUnits");
            totalPendingRecords += AppendPendingCount(pendingDetails, "Standard Types", GetSafeUnsyncedStandardTypeCount());
            totalPendingRecords += AppendPendingCount(pendingDetails, "Standards", GetSafeUnsyncedStandardCount());

            totalPendingRecords += AppendPendingSyncCount<InspectionItemModel>(pendingDetails, "Inspection Items", "ItemMaster");
            totalPendingRecords += AppendPendingSyncCount<InspectionResultModel>(pendingDetails, "Inspection Results", "Inspection_Results");
            totalPendingRecords += AppendPendingSyncCount<InspectionItemPicturesModel>(pendingDetails, "Inspection Item Pictures", "Inspection_Item_Pictures");

            try
            {
                // Helideck inspections come from their own DAL and skip the table filter; a null
                // list counts as zero.
                List<HLLItemInspectionModel> helideckInspections = new HLLItemInspectionDAL().GetPendingForSync();
                totalPendingRecords += AppendPendingCount(pendingDetails, "Helideck Inspections", helideckInspections?.Count ?? 0);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.PendingHelideckInspections", false);
            }

            totalPendingRecords += AppendPendingSyncCount<DailyMeetingModel>(pendingDetails, "Daily Meetings", "DailyMeeting");
            totalPendingRecords += AppendPendingSyncCount<IRATAHoursModel>(pendingDetails, "IRATA Hours", "IRATAHours");
            totalPendingRecords += AppendPendingSyncCount<WorkScopeModel>(pendingDetails, "Work Scope", "DailyWrokScope");

            totalPendingRecords += AppendPendingSyncCount<CorrectiveActionsModel>(pendingDetails, "Corrective Actions", "Corrective_Actions");
            totalPendingRecords += AppendPendingSyncCount<CraneLiftingMediaModel>(pendingDetails, "Crane Lifting Media", "CraneLiftingMedia");
            totalPendingRecords += AppendPendingSyncCount<CorrectiveActionsPicturesModel>(pendingDetails, "Corrective Action Pictures", "Corrective_Actions_Pictures");

            // Internal rig locations use the location-specific unsynced query, which also bypasses
            // GetUnsyncForCurrentMode.
            totalPendingRecords += AppendPendingLocationSyncCount<InternalRigLocationModel>(pendingDetails, "Internal Rig Locations", "InternalRigLocation");

            return totalPendingRecords;
        }

        /// <summary>
        /// Zero or negative counts return 0 and write no line, so the summary lists only tables
        /// that have pending work. For example, a count of 4 for "SOP" writes "SOP: 4" and returns
        /// 4.
        /// </summary>
        int AppendPendingCount(StringBuilder pendingDetails, string displayName, int pendingCount)
        {
            if (pendingCount <= 0)
                return 0;

            if (pendingDetails != null)
                pendingDetails.AppendLine(displayName + ": " + pendingCount);

            return pendingCount;
        }

        /// <summary>
        /// Returns an empty list for any table that FetchStepHelper.IsHelideckRelatedSyncTable
        /// rejects, so such tables show no pending records in this mode; a null result from SQLite
        /// also becomes an empty list.
        /// </summary>
        List<T> GetUnsyncForCurrentMode<T>(string tableName)
        {
            if (!FetchStepHelper.IsHelideckRelatedSyncTable(tableName))
                return new List<T>();

            return SQLite.GetUnsync<T>(tableName) ?? new List<T>();
        }

        /// <summary>
        /// Counts the filtered unsynced rows of one table; any exception is logged with the table
        /// name and the table counts as zero pending.
        /// </summary>
        int AppendPendingSyncCount<T>(StringBuilder pendingDetails, string displayName, string tableName)
        {
            try
            {
                List<T> records = GetUnsyncForCurrentMode<T>(tableName);
                return AppendPendingCount(pendingDetails, displayName, records.Count);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.AppendPendingSyncCount." + tableName, false);
                return 0;
            }
        }

        /// <summary>
        /// Same as AppendPendingSyncCount but uses SQLite.GetUnsyncLocation and no table filter.
        /// </summary>
        int AppendPendingLocationSyncCount<T>(StringBuilder pendingDetails, string displayName, string tableName)
        {
            try
            {
                List<T> records = SQLite.GetUnsyncLocation<T>(tableName) ?? new List<T>();
                return AppendPendingCount(pendingDetails, displayName, records.Count);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.AppendPendingLocationSyncCount." + tableName, false);
                return 0;
            }
        }

        /// <summary>
        /// These three helpers wrap their own unsynced queries so that a null result or an
        /// exception yields 0 instead of breaking the summary.
        /// </summary>
        int GetSafeUnsyncedItemTypeCount()
        {
            try
            {
                List<ItemTypeModel> items = GetUnsyncedItemTypes() ?? new List<ItemTypeModel>();
                return items.Count;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.GetSafeUnsyncedItemTypeCount", false);
                return 0;
            }
        }

        int GetSafeUnsyncedStandardTypeCount()
        {
            try
            {
                List<StandardTypeModel> records = _standardType.GetUnsync() ?? new List<StandardTypeModel>();
                return records.Count;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.GetSafeUnsyncedStandardTypeCount", false);
                return 0;
            }
        }

        int GetSafeUnsyncedStandardCount()
        {
            try
            {
                List<StandardModel> records = _standardModels.GetUnsync() ?? new List<StandardModel>();
                return records.Count;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.GetSafeUnsyncedStandardCount", false);
                return 0;
            }
        }

        /// <summary>
        /// Splits records into consecutive chunks of batchSize and runs syncAction on each through
        /// ExecuteSyncOperation, reporting stage progress before and after each batch. It returns
        /// the sum of confirmed records. For example, 25 records with batchSize 10 give 3 batches
        /// of 10, 10 and 5, labelled "batch 1 of 3" and so on.
        /// </summary>
        int ExecuteSyncBatches<T>(string stageName, SyncStep step, List<T> records, int batchSize, int progress, Func<List<T>, int> syncAction)
        {
            if (records == null || records.Count == 0)
                return 0;

            // A missing action still logs a warning for all records, so the warning counts show
            // that they stayed pending.
            if (syncAction == null)
            {
                LogSyncWarning(stageName, "Sync operation was not available for this stage.", null, records.Count);
                return 0;
            }

            // A batch size of zero or less means everything goes in a single batch, which also
            // keeps the division below from dividing by zero.
            if (batchSize <= 0)
                batchSize = records.Count;

            int confirmedRecords = 0;
            int processedRecords = 0;
            int totalBatches = Convert.ToInt32(Math.Ceiling((double)records.Count / batchSize));

            for (int batchIndex = 0; batchIndex < totalBatches; batchIndex++)
            {
                // Skip/Take on the index keeps batch order equal to list order; the empty check
                // only guards against a batch that would be empty.
                List<T> currentBatch = records.Skip(batchIndex * batchSize).Take(batchSize).ToList();
                if (currentBatch.Count == 0)
                    continue;

                string batchStageName = stageName + " batch " + (batchIndex + 1) + " of " + totalBatches;
                // The same progress value goes to every batch, so only the record counts and stage
                // text move during the loop, not the percentage.
                UpdateSyncStage(step, batchStageName, progress, records.Count, processedRecords);

                // The lambda captures currentBatch, a fresh list in each iteration, so each call
                // gets its own batch. A failed batch returns 0 and the loop goes on to the next
                // one.
                int batchConfirmedRecords = ExecuteSyncOperation(batchStageName, currentBatch.Count, () => syncAction(currentBatch));
                if (batchConfirmedRecords > 0)
                    confirmedRecords += batchConfirmedRecords;

                // processedRecords counts attempted records whether or not the server confirmed
                // them, so "completed" means attempted here.
                processedRecords += currentBatch.Count;
                UpdateSyncStage(step, batchStageName + " completed", progress, records.Count, processedRecords);
            }

            return confirmedRecords;
        }

        /// <summary>
        /// Runs one sync call and returns the number of records the server confirmed, never a
        /// negative number. A null action or an exception is logged as a warning covering every
        /// attempted record, and the method returns 0.
        /// </summary>
        int ExecuteSyncOperation(string stageName, int attemptedRecords, Func<int> syncAction)
        {
            if (attemptedRecords <= 0)
                return 0;

            if (syncAction == null)
            {
                LogSyncWarning(stageName, "Sync operation was not available for this stage.", null, attemptedRecords);
                return 0;
            }

            try
            {
                int confirmedRecords = syncAction();
                return ValidateSyncResult(stageName, attemptedRecords, confirmedRecords);
            }
            catch (Exception ex)
            {
                // The exception is only logged, not rethrown, so the caller goes on to the next
                // batch or stage.
                LogSyncWarning(stageName, "This sync step could not complete. The records remain pending locally and will be retried in the next sync.", ex, attemptedRecords);
                return 0;
            }
        }

        /// <summary>
        /// Checks a server count against the attempted count. A negative value means the server
        /// gave no confirmation: it logs a warning for all attempted records and returns 0. A lower
        /// count logs only the shortfall, for example 7 of 10 confirmed gives a warning covering 3
        /// records, and returns 7. A count equal to or above attempted is returned unchanged
        /// without a warning.
        /// </summary>
        int ValidateSyncResult(string stageName, int attemptedRecords, int confirmedRecords)
        {
            if (attemptedRecords <= 0)
                return 0;

            if (confirmedRecords < 0)
            {
                LogSyncWarning(stageName, "The server did not confirm this sync step. The records remain pending locally and will be retried in the next sync.", null, attemptedRecords);
                return 0;
            }

            if (confirmedRecords < attemptedRecords)
            {
                int unconfirmedRecords = attemptedRecords - confirmedRecords;
                LogSyncWarning(stageName, "Only " + confirmedRecords + " of " + attemptedRecords + " records were confirmed by the server. Unconfirmed records remain pending locally.", null, unconfirmedRecords);
            }

            return confirmedRecords;
        }

        /// <summary>
        /// Stores the stage name, even when no session is active, so that FailSyncSession can
        /// report it later. It then persists the stage to the session only when one is active. A
        /// DAL failure is logged, and the progress update still runs afterwards.
        /// </summary>
        void UpdateSyncStage(SyncStep step, string stageName, int progress, int totalRecords = 0, int processedRecords = 0)
        {
            _activeSyncStage = string.IsNullOrWhiteSpace(stageName) ? "Syncing data" : stageName;

            try
            {
                if (_activeSyncSessionId > 0)
                {
                    _syncSessionDAL.UpdateStage(_activeSyncSessionId, _activeSyncStage, (int)step, totalRecords, processedRecords);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.UpdateSyncStage", false);
            }

            UpdateProgress(progress, _activeSyncStage);
        }

        /// <summary>
        /// Marks a step as done in the session record; a blank name becomes a generic label, and
        /// the call is skipped when no session is active.
        /// </summary>
        void CompleteSyncStep(SyncStep step, string stageName, int totalRecords = 0, int processedRecords = 0)
        {
            try
            {
                if (_activeSyncSessionId > 0)
                {
                    _syncSessionDAL.CompleteStep(_activeSyncSessionId, string.IsNullOrWhiteSpace(stageName) ? "Sync step completed" : stageName, (int)step, totalRecords, processedRecords);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.CompleteSyncStep", false);
            }
        }

        void CompleteSyncSession(string message)
        {
            try
            {
                if (_activeSyncSessionId > 0)
                    _syncSessionDAL.CompleteSession(_activeSyncSessionId, message);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.CompleteSyncSession", false);
            }
        }

        /// <summary>
        /// Passes _activeSyncStage, the last stage set by UpdateSyncStage, so the failure is
        /// recorded against the stage where the sync stopped.
        /// </summary>
        void FailSyncSession(string message)
        {
            try
            {
                if (_activeSyncSessionId > 0)
                    _syncSessionDAL.FailSession(_activeSyncSessionId, _activeSyncStage, message);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.FailSyncSession", false);
            }
        }

        /// <summary>
        /// Returns the records not flagged as deleted; GetRecordsForDeleteSync returns the flagged
        /// ones, so together the two split a list into upload and delete sets. A null list gives an
        /// empty result.
        /// </summary>
        List<T> GetRecordsForSync<T>(List<T> records)
        {
            if (records == null)
                return new List<T>();

            return records
                .Where(x => !IsRecordMarkedAsDeleted(x))
                .ToList();
        }

        List<T> GetRecordsForDeleteSync<T>(List<T> records)
        {
            if (records == null)
                return new List<T>();

            return records
                .Where(IsRecordMarkedAsDeleted)
                .ToList();
        }

        /// <summary>
        /// A record counts as deleted only when its IsDeleted value converts to the integer 1, so
        /// 1, "1" and true all match. Missing properties, nulls, DBNull and values that fail to
        /// convert all count as not deleted.
        /// </summary>
        bool IsRecordMarkedAsDeleted<T>(T record)
        {
            if (record == null)
                return false;

            try
            {
                // Looks the property up on the static type T, not on the runtime type, so a record
                // passed as object never shows a property and is never treated as deleted.
                PropertyInfo property = typeof(T).GetProperty("IsDeleted");

                if (property == null)
                    return false;

                object value = property.GetValue(record, null);

                if (value == null || value == DBNull.Value)
                    return false;

                return Convert.ToInt32(value) == 1;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Finds stored sync results with an error and a non-blank SyncId whose EntityName equals
        /// "INSPECTION_ITEMS", ignoring case but without normalization, and whose message reports a
        /// deleted asset inventory. A failure to read the results is logged, and it yields no
        /// conflicts.
        /// </summary>
        List<SyncResult> GetBlockingInspectionItemSyncConflicts()
        {
            try
            {
                List<SyncResult> allSyncResults = new SyncResult().GetAll() ?? new List<SyncResult>();

                return allSyncResults
                    .Where(x => x != null
                                && x.ErrorOccured
                                && !string.IsNullOrWhiteSpace(x.SyncId)
                                && string.Equals(x.EntityName, "INSPECTION_ITEMS", StringComparison.OrdinalIgnoreCase)
                                && IsDeletedAssetInventorySyncError(x.ErrorMessage))
                    .ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.GetBlockingInspectionItemSyncConflicts", false);
                return new List<SyncResult>();
            }
        }

        /// <summary>
        /// Case-insensitive, and both phrases must appear anywhere in the message; their order does
        /// not matter.
        /// </summary>
        bool IsDeletedAssetInventorySyncError(string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(errorMessage))
                return false;

            string normalizedMessage = errorMessage.ToLower();
            return normalizedMessage.Contains("asset inventory")
                   && normalizedMessage.Contains("deleted");
        }

        /// <summary>
        /// Removes inspection items that still match a deleted-asset-inventory rejection and logs
        /// one warning listing up to ten skipped local Ids, with "..." when there are more. When
        /// there are no conflicts, the same list instance is returned unfiltered.
        /// </summary>
        List<InspectionItemModel> ExcludeBlockedInspectionItemsFromAutoSync(List<InspectionItemModel> records)
        {
            if (records == null || records.Count == 0)
                return new List<InspectionItemModel>();

            List<SyncResult> blockingConflicts = GetBlockingInspectionItemSyncConflicts();
            if (blockingConflicts.Count == 0)
                return records;

            List<InspectionItemModel> allowedRecords = new List<InspectionItemModel>();
            List<string> skippedLocalItemIds = new List<string>();

            foreach (InspectionItemModel record in records)
            {
                if (IsInspectionItemBlockedByConflict(record, blockingConflicts))
                {
                    // Items with no readable Id are still skipped, but they show up as "Unknown"
                    // in the warning.
                    string localItemId = GetPropertyValueAsString(record, "Id");
                    skippedLocalItemIds.Add(string.IsNullOrWhiteSpace(localItemId) ? "Unknown" : localItemId);
                    continue;
                }

                allowedRecords.Add(record);
            }

            if (skippedLocalItemIds.Count > 0)
            {
                string idsPreview = string.Join(", ", skippedLocalItemIds.Take(10));
                if (skippedLocalItemIds.Count > 10)
                    idsPreview += "...";

                LogSyncWarning(
                    "Syncing Inspection Items",
                    skippedLocalItemIds.Count + " Inspection Item(s) were skipped during auto sync because the server previously rejected them due to a deleted Asset Inventory record. They remain pending locally. Please open the item, select a valid Asset Inventory, save it again, and then run sync. Local item Id(s): " + idsPreview,
                    null,
                    skippedLocalItemIds.Count);
            }

            return allowedRecords;
        }

        /// <summary>
        /// Matches conflicts by comparing the item's Id to SyncId, ignoring case. A matching
        /// conflict blocks the item unless the item has an asset inventory id, the conflict's
        /// EntityId parses as an int, and the two differ. For example, item inventory 7 against
        /// EntityId "5" is not blocked, because the item now points elsewhere; against "7" or a
        /// non-numeric EntityId it is blocked.
        /// </summary>
        bool IsInspectionItemBlockedByConflict(InspectionItemModel record, List<SyncResult> blockingConflicts)
        {
            if (record == null || blockingConflicts == null || blockingConflicts.Count == 0)
                return false;

            string localItemId = GetPropertyValueAsString(record, "Id");
            if (string.IsNullOrWhiteSpace(localItemId))
                return false;

            List<SyncResult> matchingConflicts = blockingConflicts
                .Where(x => string.Equals(x.SyncId, localItemId, StringComparison.OrdinalIgnoreCase))
                .ToList();

            if (matchingConflicts.Count == 0)
                return false;

            // Tries both spellings of the property name in order, and takes the first that holds a
            // value that can be parsed.
            int? assetInventoryId = GetNullableIntPropertyValue(record, "AssetInventoryId", "AssetInventoryID");

            foreach (SyncResult conflict in matchingConflicts)
            {
                int conflictedAssetInventoryId;

                if (assetInventoryId.HasValue
                    && int.TryParse(conflict.EntityId, out conflictedAssetInventoryId)
                    && assetInventoryId.Value != conflictedAssetInventoryId)
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads a property by name from the record's runtime type and returns it as a string, or
        /// an empty string when the record, name or property is missing, the value is null or
        /// DBNull, or the read throws.
        /// </summary>
        string GetPropertyValueAsString(object record, string propertyName)
        {
            if (record == null || string.IsNullOrWhiteSpace(propertyName))
                return string.Empty;

            try
            {
                PropertyInfo property = record.GetType().GetProperty(propertyName);
                if (property == null)
                    return string.Empty;

                object value = property.GetValue(record, null);
                return value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Generic version of the inspection-item filter: it drops records whose first non-blank
        /// key property equals the SyncId of a business-validation conflict for entityName, and
        /// logs one warning with up to ten of the skipped keys. When nothing is blocked, the same
        /// list instance is returned.
        /// </summary>
        List<T> ExcludeBlockedRecordsFromAutoSync<T>(
            List<T> records,
            string entityName,
            string stageName,
            string displayName,
            params string[] keyPropertyNames)
        {
            if (records == null || records.Count == 0)
                return new List<T>();

            List<SyncResult> blockingConflicts = GetBlockingSyncConflicts(entityName);
            if (blockingConflicts.Count == 0)
                return records;

            // With no key names given, a fixed list of common id property names is tried in order;
            // the first non-blank one is the key that gets compared.
            if (keyPropertyNames == null || keyPropertyNames.Length == 0)
            {
                keyPropertyNames = new[]
                {
                    "Id",
                    "SyncId",
                    "ItemId",
                    "PictureId",
                    "carID",
                    "DailyMeetingId",
                    "IRATAExpId",
                    "WorkScopeId",
                    "CraneLiftingMediaId",
                    "MediaId"
                };
            }

            List<T> allowedRecords = new List<T>();
            List<string> skippedLocalIds = new List<string>();

            foreach (T record in records)
            {
                string matchingKey = GetFirstMatchingPropertyValue(record, keyPropertyNames);
                // Records with no readable key can never be blocked and always pass through.
                bool isBlocked = !string.IsNullOrWhiteSpace(matchingKey)
                                 && blockingConflicts.Any(x =>
                                        string.Equals(Convert.ToString(x.SyncId), matchingKey, StringComparison.OrdinalIgnoreCase));

                if (isBlocked)
                {
                    skippedLocalIds.Add(matchingKey);
                    continue;
                }

                allowedRecords.Add(record);
            }

            if (skippedLocalIds.Count > 0)
            {
                string idsPreview = string.Join(", ", skippedLocalIds.Take(10));
                if (skippedLocalIds.Count > 10)
                    idsPreview += "...";

                LogSyncWarning(
                    stageName,
                    skippedLocalIds.Count + " " + displayName + " record(s) were skipped during auto sync because the server previously rejected them with a business validation error. They remain pending locally. Please review the record(s), correct the data if required, and then run manual sync. Local Id(s): " + idsPreview,
                    null,
                    skippedLocalIds.Count);
            }

            return allowedRecords;
        }

        /// <summary>
        /// Entity names are compared after normalization, so "Inspection_Items" and "inspection
        /// items" both match "INSPECTIONITEMS". Only errors judged as business validation failures
        /// count as blocking.
        /// </summary>
        List<SyncResult> GetBlockingSyncConflicts(string entityName)
        {
            if (string.IsNullOrWhiteSpace(entityName))
                return new List<SyncResult>();

            try
            {
                string normalizedEntityName = NormalizeSyncEntityName(entityName);
                List<SyncResult> allSyncResults = new SyncResult().GetAll() ?? new List<SyncResult>();

                return allSyncResults
                    .Where(x => x != null
                                && x.ErrorOccured
                                && !string.IsNullOrWhiteSpace(x.SyncId)
                                && NormalizeSyncEntityName(x.EntityName) == normalizedEntityName
                                && IsBusinessValidationSyncError(x.ErrorMessage))
                    .ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.GetBlockingSyncConflicts", false);
                return new List<SyncResult>();
            }
        }

        /// <summary>
        /// Sorts an error message by substring checks on its lowercase form. Any transient marker
        /// wins, so "connection not found" is not treated as business validation, and a message
        /// containing "500" anywhere, even inside a longer number, counts as transient.
        /// </summary>
        bool IsBusinessValidationSyncError(string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(errorMessage))
                return false;

            string message = errorMessage.ToLower();

            // Transient failures must retry on next full sync and should not be permanently skipped.
            bool isTransientFailure =
                message.Contains("timeout")
                || message.Contains("timed out")
                || message.Contains("connection")
                || message.Contains("internet")
                || message.Contains("network")
                || message.Contains("temporarily")
                || message.Contains("gateway")
                || message.Contains("service unavailable")
                || message.Contains("500")
                || message.Contains("502")
                || message.Contains("503")
                || message.Contains("504");

            if (isTransientFailure)
                return false;

            // Business/data validation failures should be skipped during auto sync until corrected.
            bool isBusinessValidationFailure =
                message.Contains("deleted")
                || message.Contains("not found")
                || message.Contains("invalid")
                || message.Contains("required")
                || message.Contains("validation")
                || message.Contains("cannot")
                || message.Contains("does not exist")
                || message.Contains("already exists");

            return isBusinessValidationFailure;
        }

        /// <summary>
        /// Keeps only letters and digits in upper case, so "Inspection_Items" becomes
        /// "INSPECTIONITEMS".
        /// </summary>
        string NormalizeSyncEntityName(string entityName)
        {
            if (string.IsNullOrWhiteSpace(entityName))
                return string.Empty;

            return new string(entityName
                .Where(char.IsLetterOrDigit)
                .Select(char.ToUpperInvariant)
                .ToArray());
        }

        /// <summary>
        /// Tries the names in order and returns the first non-blank value as a string, or an empty
        /// string when none has one.
        /// </summary>
        string GetFirstMatchingPropertyValue(object record, params string[] propertyNames)
        {
            if (record == null || propertyNames == null)
                return string.Empty;

            foreach (string propertyName in propertyNames)
            {
                string value = GetPropertyValueAsString(record, propertyName);
                if (!string.IsNullOrWhiteSpace(value))
                    return value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the first value among the named properties that parses as an int after
        /// conversion to a string. Blank names, missing properties, null values, values that fail
        /// to parse and read errors are skipped. For example, with "AssetInventoryId" missing and
        /// "AssetInventoryID" set to 12, it returns 12.
        /// </summary>
        int? GetNullableIntPropertyValue(object record, params string[] propertyNames)
        {
            if (record == null || propertyNames == null)
                return null;

            foreach (string propertyName in propertyNames)
            {
                if (string.IsNullOrWhiteSpace(propertyName))
                    continue;

                try
                {
                    PropertyInfo property = record.GetType().GetProperty(propertyName);
                    if (property == null)
                        continue;

                    object value = property.GetValue(record, null);
                    if (value == null || value == DBNull.Value)
                        continue;

                    int convertedValue;
                    if (int.TryParse(Convert.ToString(value), out convertedValue))
                        return convertedValue;
                }
                catch
                {
                }
            }

            return null;
        }
    }
}
