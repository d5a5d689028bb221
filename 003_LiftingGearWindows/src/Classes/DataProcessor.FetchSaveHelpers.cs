/*
 * Writes the results of server fetches into the local SQLite tables and reloads the rig, job and
 * client lists. A page of bulk inspection items is split into one flat list per table, and each
 * helideck record gets its missing keys filled from its parent item and the fetch parameters.
 * Local rows matching the page's ids are then deleted, and each list is saved in batches, with a
 * fetch-stage update before every step. Deletes and batch saves check for fetch cancellation
 * between chunks. Other helpers delete daily meeting, work scope, hours and rig location rows by
 * id, map UTM responses, and reset the per-run sync warning log under a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;

using RestSharp;
using Settings = LiftingGear_Windows.Properties.Settings;
using System.Reflection;
using System.Data.SQLite;
using System.Threading.Tasks;
using System.Globalization;
using System.IO;
using System.Windows;
using Newtonsoft.Json;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        /// <summary>
        /// Turns one bulk response into one list per local table, flattening child collections
        /// across all items. Each helideck inspection is attached to its item and gets blank keys
        /// and date filled before it is collected, so the saving code receives records that are
        /// ready to insert.
        /// </summary>
        private void SplitInspectionItemsResponse(BulkItemsListResponse response,
            out List<InspectionItemModel> itemsList,
            out List<InspectionItemPicturesModel> itemPics,
            out List<ContainerEquipmentModel> containerEquipment,
            out List<InspectionResultModel> inspResults,
            out List<CorrectiveActionsModel> corActionsResults,
            out List<CorrectiveActionsPicturesModel> corActionPics,
            out List<CraneLiftingMediaModel> craneLiftingMediaList,
            out List<HLLItemInspectionModel> helideckInspections) {
            // Assigned before any return, so callers always get non-null lists, even empty ones;
            // SaveInspectionItemsPage relies on this when it reads itemsList.Count.
            itemsList = new List<InspectionItemModel>();
            itemPics = new List<InspectionItemPicturesModel>();
            containerEquipment = new List<ContainerEquipmentModel>();
            inspResults = new List<InspectionResultModel>();
            corActionsResults = new List<CorrectiveActionsModel>();
            corActionPics = new List<CorrectiveActionsPicturesModel>();
            craneLiftingMediaList = new List<CraneLiftingMediaModel>();
            helideckInspections = new List<HLLItemInspectionModel>();

            // A null response, a null item list or an empty item list leaves all eight lists
            // empty.
            if (response == null || response.InspectionItems == null || response.InspectionItems.Count == 0)
                return;

            // Items are converted as one batch here; the loop below only collects their children
            // and helideck data.
            itemsList.AddRange(response.InspectionItems.CopyToList<InspectionItemModel>());

            foreach (var item in response.InspectionItems) {
                // A null child collection adds nothing, so an item with no pictures, equipment,
                // results or media still goes through.
                craneLiftingMediaList.AddRange(
                    item.CraneLiftingMediaList ?? new List<CraneLiftingMediaModel>());
                itemPics.AddRange(
                    item.InspectionItemPictures ?? new List<InspectionItemPicturesModel>());
                containerEquipment.AddRange(
                    item.ContainerEquipmentList ?? new List<ContainerEquipmentModel>());
                inspResults.AddRange(
                    item.InspectionPromtResultList ?? new List<InspectionResultModel>());

                // Corrective actions are copied as a list, and each action's pictures are gathered
                // separately, so pictures end up in their own flat list apart from their action.
                if (item.CorrectiveActions != null) {
                    corActionsResults.AddRange(
                        item.CorrectiveActions.CopyToList<CorrectiveActionsModel>());
                    foreach (var corAct in item.CorrectiveActions) {
                        corActionPics.AddRange(
                            corAct.CorrectiveActionPictures ?? new List<CorrectiveActionsPicturesModel>());
                    }
                }

                var heli = item.HelideckInspection;
                // Everything after this point concerns the helideck record, so items without one
                // skip to the next item.
                if (heli == null) continue;

                // Zero or negative ids count as missing and take the parent item's value; ids
                // already set are kept.
                if (heli.ItemId <= 0) heli.ItemId = item.ItemId;
                if (heli.InspectorId <= 0) heli.InspectorId = item.InspectorId;

                // Fallback order for JobNo: the item's JobNo read through its string form (for
                // example 1234 or "1234" gives 1234, while "", "0" or text fails), then
                // FetchDataParam.jobNo if it is positive, otherwise the value is left unchanged.
                if (heli.JobNo <= 0) {
                    int parsedJobNo;
                    if (int.TryParse(Convert.ToString(item.JobNo), out parsedJobNo) && parsedJobNo > 0)
                        heli.JobNo = parsedJobNo;
                    else if (FetchDataParam.jobNo > 0)
                        heli.JobNo = FetchDataParam.jobNo;
                }

                // RigId has no item-level source, so only the fetch parameter can fill it, and
                // only when that is positive.
                if (heli.RigId <= 0 && FetchDataParam.rigId > 0)
                    heli.RigId = FetchDataParam.rigId;

                // Only filled when the record has no date. Blank text and the literals "N/A" and
                // "null" in any case are rejected before parsing; text that parses under the
                // invariant culture is kept as a date with its time part removed.
                if (!heli.LastInspDate.HasValue) {
                    var rawInspDate = item.DateLastThInspection;
                    DateTime parsedInspDate;
                    if (!string.IsNullOrWhiteSpace(rawInspDate) &&
                        !string.Equals(rawInspDate.Trim(), "N/A", StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(rawInspDate.Trim(), "null", StringComparison.OrdinalIgnoreCase) &&
                        DateTime.TryParse(rawInspDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out parsedInspDate)) {
                        heli.LastInspDate = parsedInspDate.Date;
                    }
                }

                // Called on every collected record after the keys and date above are filled, so
                // normalisation sees the final values.
                HLLItemInspectionDAL.NormalizeRoundTripFields(heli);
                helideckInspections.Add(heli);
            }
        }

        /// <summary>
        /// Clears the local rows a page is about to replace, so that re-saving a page does not
        /// leave stale children behind. Child tables are cleared before their parents, ending with
        /// ItemMaster. Each child table is cleared both by its own ids and by the page's ItemIds,
        /// which also removes local children the server no longer returns for those items. Crane
        /// lifting media is cleared only by ItemId, and helideck rows are not touched here.
        /// </summary>
        private void RemoveExistingInspectionItemsPageData(int sessionId, ref string currentFetchStage,
            int pageNumber, int totalPages, int lastSuccessfulPage,
            List<InspectionItemModel> itemsList,
            List<InspectionItemPicturesModel> itemPics,
            List<ContainerEquipmentModel> containerEquipment,
            List<InspectionResultModel> inspResults,
            List<CorrectiveActionsModel> corActionsResults,
            List<CorrectiveActionsPicturesModel> corActionPics) {
            // When every list is null or empty, nothing is deleted and no stage message is posted.
            if ((itemsList == null || itemsList.Count == 0) &&
                (itemPics == null || itemPics.Count == 0) &&
                (inspResults == null || inspResults.Count == 0) &&
                (corActionsResults == null || corActionsResults.Count == 0) &&
                (corActionPics == null || corActionPics.Count == 0) &&
                (containerEquipment == null || containerEquipment.Count == 0)) {
                return;
            }

            // With page 3 of 10 this gives "3 of 10"; with totalPages 0 (unknown) it gives just
            // "3".
            string pageText = totalPages > 0
                ? pageNumber + " of " + totalPages
                : pageNumber.ToString();

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Preparing local Inspection Items page " + pageText + " for save",
                pageNumber,
                totalPages,
                lastSuccessfulPage);

            // Ids are read by property name, so each string must match the model's property name
            // exactly, including case (for example "carID"). A name that doesn't match yields an
            // empty list, and that delete is skipped without any error.
            List<int> itemIds = GetIntPropertyValues(itemsList, "ItemId");
            List<int> pictureIds = GetIntPropertyValues(itemPics, "PictureId");
            List<int> containerEquipmentIds = GetIntPropertyValues(containerEquipment, "ContainerEquipmentId");
            List<int> inspectionPromptResultIds = GetIntPropertyValues(inspResults, "InspectionPromptResultId");
            List<int> carIds = GetIntPropertyValues(corActionsResults, "carID");
            List<int> corPictureIds = GetIntPropertyValues(corActionPics, "CarPicId");

            // Corrective action pictures go first, then the actions, so picture rows are removed
            // before the actions they belong to.
            DeleteRowsByIds("Corrective_Actions_Pictures", "CarPicId", corPictureIds);
            DeleteRowsByIds("Corrective_Actions_Pictures", "CarID", carIds);
            DeleteRowsByIds("Corrective_Actions", "carID", carIds);
            DeleteRowsByIds("Corrective_Actions", "ItemID", itemIds);
            DeleteRowsByIds("Inspection_Results", "InspectionPromptResultId", inspectionPromptResultIds);
            DeleteRowsByIds("Inspection_Results", "ItemId", itemIds);
            DeleteRowsByIds("Inspection_Item_Pictures", "PictureId", pictureIds);
            DeleteRowsByIds("Inspection_Item_Pictures", "ItemId", itemIds);
            DeleteRowsByIds("ContainerEquipment", "ItemId", itemIds);
            DeleteRowsByIds("ContainerEquipment", "ContainerEquipmentId", containerEquipmentIds);
            DeleteRowsByIds("CraneLiftingMedia", "ItemId", itemIds);
            // ItemMaster is cleared last, after every table keyed by ItemId.
            DeleteRowsByIds("ItemMaster", "ItemId", itemIds);
        }

        /// <summary>
        /// Reads one property from every record by reflection on the static type T and returns the
        /// distinct positive ints. Each value is converted through ToString and int.TryParse, so
        /// null records, null values, non-numeric text, zero and negatives are dropped; values 5,
        /// 5, 0 and -2 give [5]. A null list, a blank name or a property T lacks gives an empty
        /// list.
        /// </summary>
        private List<int> GetIntPropertyValues<T>(IEnumerable<T> records, string propertyName) {
            var values = new List<int>();
            if (records == null || string.IsNullOrWhiteSpace(propertyName)) return values;

            PropertyInfo prop = typeof(T).GetProperty(propertyName);
            if (prop == null) return values;

            foreach (var record in records) {
                if (record == null) continue;

                object rawValue = prop.GetValue(record, null);
                if (rawValue == null) continue;

                int parsedValue;
                if (int.TryParse(rawValue.ToString(), out parsedValue) && parsedValue > 0) {
                    values.Add(parsedValue);
                }
            }

            return values.Distinct().ToList();
        }

        /// <summary>
        /// Deletes rows whose column value is in the list, issuing one DELETE per chunk of 250 ids;
        /// 600 ids produce three statements of 250, 250 and 100. A failed statement is logged and
        /// the loop continues with the next chunk. The cancellation check sits outside the try, so
        /// whatever it raises reaches the caller, and chunks already run stay deleted.
        /// </summary>
        private void DeleteRowsByIds(string tableName, string columnName, List<int> ids) {
            if (string.IsNullOrWhiteSpace(tableName) || string.IsNullOrWhiteSpace(columnName) || ids == null || ids.Count == 0)
                return;

            // Filtered again because this method accepts any list, not only those built by
            // GetIntPropertyValues.
            var safeIds = ids.Where(x => x > 0).Distinct().ToList();
            if (safeIds.Count == 0) return;

            const int chunkSize = 250;
            for (int i = 0; i < safeIds.Count; i += chunkSize) {
                ThrowIfFetchCancellationRequested();

                var chunk = safeIds.Skip(i).Take(chunkSize).ToList();
                string idList = string.Join(",", chunk);
                if (string.IsNullOrWhiteSpace(idList)) continue;

                // The table and column names go into the SQL text exactly as given, so they must
                // match the local schema spelling.
                string query = "DELETE FROM " + tableName
                    + " WHERE " + columnName + " IN (" + idList + ");";

                try {
                    Zentanor.CodeBlocks.SQLiteManager.SQLiteHelper.ExecuteQuery(query, false, false, null);
                } catch (Exception ex) {
                    CommonMethods.LogError(ex.Message, "DataProcessor.DeleteRowsByIds", false);
                }
            }
        }

        /// <summary>
        /// Saves one fetched page: it splits the response, deletes the matching local rows, then
        /// inserts items, item pictures, results, container equipment, corrective actions, action
        /// pictures, crane media and helideck data, in that order. The saved counters are passed by
        /// ref and only added to, so the caller can total them across pages. Helideck saves are not
        /// counted.
        /// </summary>
        private void SaveInspectionItemsPage(int sessionId, ref string currentFetchStage,
            int pageNumber, int totalPages, int lastSuccessfulPage,
            BulkItemsListResponse response,
            ref int savedItems,
            ref int savedItemPictures,
            ref int savedContainerEquipment,
            ref int savedInspectionResults,
            ref int savedCorrectiveActions,
            ref int savedCorrectiveActionPictures,
            ref int savedCraneLiftingMedia) {
            List<InspectionItemModel> itemsList;
            List<InspectionItemPicturesModel> itemPics;
            List<ContainerEquipmentModel> containerEquipment;
            List<InspectionResultModel> inspResults;
            List<CorrectiveActionsModel> corActionsResults;
            List<CorrectiveActionsPicturesModel> corActionPics;
            List<CraneLiftingMediaModel> craneLiftingMediaList;
            List<HLLItemInspectionModel> helideckInspections;

            SplitInspectionItemsResponse(
                response,
                out itemsList,
                out itemPics,
                out containerEquipment,
                out inspResults,
                out corActionsResults,
                out corActionPics,
                out craneLiftingMediaList,
                out helideckInspections);

            // An empty item list means the response was null or empty; nothing is deleted, saved
            // or reported, and the counters are unchanged.
            if (itemsList.Count == 0) return;

            string pageText = totalPages > 0
                ? pageNumber + " of " + totalPages
                : pageNumber.ToString();

            // Deletion must come before the inserts below, otherwise it would remove rows that
            // were just saved for this page.
            RemoveExistingInspectionItemsPageData(
                sessionId,
                ref currentFetchStage,
                pageNumber,
                totalPages,
                lastSuccessfulPage,
                itemsList,
                itemPics,
                containerEquipment,
                inspResults,
                corActionsResults,
                corActionPics);

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Inspection Items page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);
            // Items are inserted in a single call before their children; the child lists are split
            // into batches of 100 for pictures and container equipment and 250 for results,
            // actions and media.
            savedItems += new InspectionItem().BulkInsertUpdate(itemsList);

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Inspection Item Pictures for page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);
            // For example, 230 pictures are saved as batches of 100, 100 and 30, and the counts
            // returned by those batches are added together.
            savedItemPictures += SaveListInBatches(itemPics, 100, batch => new InspectionItemPictures().BulkInsertUpdate(batch));

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Inspection Results for page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);
            savedInspectionResults += SaveListInBatches(inspResults, 250, batch => new InspectionResults().BulkInsertUpdate(batch));

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Container Equipment for page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);
            savedContainerEquipment += SaveListInBatches(containerEquipment, 100, batch => new ContainerEquipDAL().BulkInsertUpdate(batch));

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Corrective Actions for page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);
            savedCorrectiveActions += SaveListInBatches(corActionsResults, 250, batch => new CorrectiveActions().BulkInsertUpdate(batch));

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Corrective Action Pictures for page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);
            savedCorrectiveActionPictures += SaveListInBatches(corActionPics, 100, batch => new CorrectiveActionsPictures().BulkInsertUpdate(batch));

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Crane Lifting Media for page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);
            savedCraneLiftingMedia += SaveListInBatches(craneLiftingMediaList, 250, batch => new CraneLifingMediaDAL().BulkInsertUpdate(batch));

            // The helideck schema is ensured before insert, and LinkLocalItemMasterIds runs after
            // both the helideck insert and the ItemMaster save above.
            if (helideckInspections != null && helideckInspections.Count > 0) {
                UpdateFetchSessionStage(
                    sessionId,
                    ref currentFetchStage,
                    "Saving Helideck Inspections for page " + pageText + " locally",
                    pageNumber,
                    totalPages,
                    lastSuccessfulPage);
                HLLItemInspectionDAL.EnsureSchema();
                new HLLItemInspectionDAL().BulkInsertUpdate(helideckInspections);
                new HLLItemInspectionDAL().LinkLocalItemMasterIds();

                // One DAL instance is reused for the helicopter type links of every record;
                // records whose HLLId isn't positive are skipped.
                var heloDal = new HelideckInspHeloTypeDAL();
                foreach (var heli in helideckInspections) {
                    if (heli == null || heli.HLLId <= 0) continue;
                    try {
                        // HelicopterTypeList is used only when HelideckInspHeloTypeList is null;
                        // an empty first list does not fall back and is skipped by the count
                        // check.
                        List<HelicopterTypeModel> heloList = heli.HelideckInspHeloTypeList ?? heli.HelicopterTypeList;
                        if (heloList == null || heloList.Count == 0) continue;
                        heloDal.ApplyFetch(heli.HLLId, new HelideckInspHeloTypeResponseModel { HelideckInspHeloTypeList = heloList });
                    } catch (Exception heliHeloEx) {
                        // A failure for one record is logged, and the remaining records still get
                        // their links.
                        CommonMethods.LogError(heliHeloEx.Message, "DataProcessor.SaveInspectionItemsPage.HelideckHeloLinks", false);
                    }
                }
            }
        }



        /// <summary>
        /// Returns true as soon as any survey field is non-blank, ClassofUseId is positive,
        /// LastInspDate is set, or either helicopter list has entries. Keys such as ItemId, JobNo,
        /// RigId and InspectorId are not checked, so a record with only keys filled returns false;
        /// null returns false.
        /// </summary>
        private static bool HasHelideckSurveyPayload(HLLItemInspectionModel h) {
            if (h == null) return false;
            if (!string.IsNullOrWhiteSpace(h.Coordinates)) return true;
            if (!string.IsNullOrWhiteSpace(h.Position)) return true;
            if (!string.IsNullOrWhiteSpace(h.HElevation)) return true;
            if (!string.IsNullOrWhiteSpace(h.ClassofUseName)) return true;
            if (h.ClassofUseId > 0) return true;
            if (!string.IsNullOrWhiteSpace(h.HLATemplate)) return true;
            if (!string.IsNullOrWhiteSpace(h.HOpsManual)) return true;
            if (!string.IsNullOrWhiteSpace(h.LastInspectionReport)) return true;
            if (!string.IsNullOrWhiteSpace(h.OIMName) || !string.IsNullOrWhiteSpace(h.OIMTel)) return true;
            if (!string.IsNullOrWhiteSpace(h.SafteyName) || !string.IsNullOrWhiteSpace(h.SafteyTel)) return true;
            if (!string.IsNullOrWhiteSpace(h.InspCarriedName) || !string.IsNullOrWhiteSpace(h.InspCarriedTel)) return true;
            if (h.LastInspDate.HasValue) return true;
            if (h.HelicopterTypeList != null && h.HelicopterTypeList.Count > 0) return true;
            if (h.HelideckInspHeloTypeList != null && h.HelideckInspHeloTypeList.Count > 0) return true;
            return false;
        }

        /// <summary>
        /// Splits a list into consecutive batches and returns the sum of what saveBatch reports,
        /// which may differ from the number of records passed. A batch size of zero or less becomes
        /// 100. A null or empty list, or a null delegate, returns 0 without checking cancellation.
        /// Checking after each batch as well as before lets a cancel raised during the last batch
        /// surface before the method returns.
        /// </summary>
        private int SaveListInBatches<T>(List<T> records, int batchSize, Func<List<T>, int> saveBatch) {
            if (records == null || records.Count == 0 || saveBatch == null) return 0;
            if (batchSize <= 0) batchSize = 100;

            int savedCount = 0;
            for (int i = 0; i < records.Count; i += batchSize) {
                ThrowIfFetchCancellationRequested();
                var batch = records.Skip(i).Take(batchSize).ToList();
                savedCount += saveBatch(batch);
                ThrowIfFetchCancellationRequested();
            }

            return savedCount;
        }

        /// <summary>
        /// Picture rows are cleared by their own ids and by meeting id before the meeting rows
        /// themselves.
        /// </summary>
        private void RemoveExistingDailyMeetingData(List<DailyMeetingModel> dailyMeetings, List<DailyMeetingPicturesModel> dailyMeetingPictures) {
            List<int> dailyMeetingIds = GetIntPropertyValues(dailyMeetings, "DailyMeetingId");
            List<int> pictureIds = GetIntPropertyValues(dailyMeetingPictures, "PictureId");

            DeleteRowsByIds("Daily_Meeting_Pictures", "PictureId", pictureIds);
            DeleteRowsByIds("Daily_Meeting_Pictures", "DailyMeetingId", dailyMeetingIds);
            DeleteRowsByIds("DailyMeeting", "DailyMeetingId", dailyMeetingIds);
        }

        /// <summary>
        /// Clearing by DailyMeetingId removes every work scope of each listed meeting, including
        /// scopes missing from the list.
        /// </summary>
        private void RemoveExistingWorkScopeData(List<WorkScopeModel> workScopeList) {
            List<int> workScopeIds = GetIntPropertyValues(workScopeList, "WorkScopeId");
            List<int> dailyMeetingIds = GetIntPropertyValues(workScopeList, "DailyMeetingId");

            DeleteRowsByIds("DailyWrokScope", "WorkScopeId", workScopeIds);
            DeleteRowsByIds("DailyWrokScope", "DailyMeetingId", dailyMeetingIds);
        }

        /// <summary>
        /// Clearing by InspectorId removes every hours row of each inspector in the list, not only
        /// the listed entries.
        /// </summary>
        private void RemoveExistingIRATAHoursData(List<IRATAHoursModel> irataHoursList) {
            List<int> irataExpIds = GetIntPropertyValues(irataHoursList, "IRATAExpId");
            List<int> inspectorIds = GetIntPropertyValues(irataHoursList, "InspectorId");

            DeleteRowsByIds("IRATAHours", "IRATAExpId", irataExpIds);
            DeleteRowsByIds("IRATAHours", "InspectorId", inspectorIds);
        }

        private void RemoveExistingInternalRigLocationData(List<InternalRigLocationModel> internalLocations) {
            List<int> internalIds = GetIntPropertyValues(internalLocations, "Id");

            DeleteRowsByIds("InternalRigLocation", "Id", internalIds);
        }

        /// <summary>
        /// Starts a background task and returns at once. Clients, rigs and jobs are each fetched as
        /// page 1 with a page size of 10000 and saved if the page has records. Only the client save
        /// is reported through InformUI; the final notification is marshalled to the UI thread. Any
        /// exception, including one from a response with a null list, stops the remaining steps, is
        /// logged and is shown in a message box on the UI thread.
        /// </summary>
        public void GetInitialData() {
            Task.Factory.StartNew(() => {
                try {
                ClientsListResponse clientsResponse = new Clients().Fetch(GetLoginParameter.UserId, 1, 10000, 0);
                if (clientsResponse.Clients.Count > 0) {
                    int savedClients = new Clients().BulkInsertUpdate(clientsResponse.Clients);
                    InformUI(savedClients + "/" + clientsResponse.TotalRecords + " Clients Saved Successfully.", true);
                }

                RigsListResponse rigsResponse = new Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0);
                if (rigsResponse.Rigs.Count > 0) {
                    int savedRigs = new Rigs().BulkInsertUpdate(rigsResponse.Rigs);
                }

                JobsListResponse jobsResponse = new Jobs().Fetch(GetLoginParameter.UserId, 1, 10000);
                if (jobsResponse.Jobs.Count > 0) {
                    int savedJobs = new Jobs().BulkInsertUpdate(jobsResponse.Jobs);
                }

                Application.Current.Dispatcher.Invoke(new Action(() => {
                    new Alerts().ShowNotification("System Initialized Successfully.", true);
                }));
                } catch (Exception ex) {
                    CommonMethods.LogError(ex.Message, "DataProcessor.GetInitialData", false);
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        MessageBox.Show(ex.Message);
                    }));
                }
            });
        }

        /// <summary>
        /// Returns without doing anything when the internet check fails. Otherwise it resets the
        /// sync warning log, shows a progress bar and, on a background task, clears the local rig,
        /// job and client tables before fetching and saving each in turn. OnCompleted is raised
        /// with null arguments only when every step succeeds.
        /// </summary>
        public void DefaultOrRefreshData() {
            if (!EnsureInternetAvailableForServerOperation("Fetch latest rig data", true)) return;
            ResetSyncErrorLog();
            progressBar = new frmProgressBar();
            progressBar.IsCancelVisible = false;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();
            Task.Factory.StartNew(() => {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    progressBar.Start();
                }));
                try {
                    new Rigs().Clear();
                    new Jobs().Clear();
                    new Clients().Clear();
                    // Integer division makes each step 33 / 2 = 16, so the six updates report 16,
                    // 32, 48, 64, 80 and 96; the bar is closed without reaching 100.
                    int progress = 33;
                    int count = 0;
                    RigsListResponse rigsResponse = new Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0);
                    count += progress / 2;
                    UpdateProgress(count);
                    // Only the rig response is checked for a null list; a null job or client list
                    // throws and ends up in the catch below.
                    if (rigsResponse.Rigs != null && rigsResponse.Rigs.Count > 0) {
                        int savedRigs = new Rigs().BulkInsertUpdate(rigsResponse.Rigs);
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            new Alerts().ShowNotification(savedRigs + "/" + rigsResponse.TotalRecords + " Rigs Saved Successfully.", true);
                        }));
                    }
                    count += progress / 2;
                    UpdateProgress(count);
                    JobsListResponse jobsResponse = new Jobs().Fetch(GetLoginParameter.UserId, 1, 10000);
                    count += progress / 2;
                    UpdateProgress(count);
                    if (jobsResponse.Jobs.Count > 0) {
                        int savedJobs = new Jobs().BulkInsertUpdate(jobsResponse.Jobs);
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            new Alerts().ShowNotification(savedJobs + "/" + jobsResponse.TotalRecords + " Jobs Saved Successfully.", true);
                        }));
                    }
                    count += progress / 2;
                    UpdateProgress(count);
                    ClientsListResponse clientsResponse = new Clients().Fetch(GetLoginParameter.UserId, 1, 10000, 0);
                    count += progress / 2;
                    UpdateProgress(count);
                    if (clientsResponse.Clients.Count > 0) {
                        int savedClients = new Clients().BulkInsertUpdate(clientsResponse.Clients);
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            new Alerts().ShowNotification(savedClients + "/" + clientsResponse.TotalRecords + " Clients Saved Successfully.", true);
                        }));
                    }
                    count += progress / 2;
                    UpdateProgress(count);
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        progressBar.Close();
                    }));
                    OnCompleted?.Invoke(null, null);
                } catch (Exception ex) {
                    // The progress bar is closed first, then the exception message and, if
                    // present, the inner exception message are shown; OnCompleted is not raised on
                    // this path.
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        progressBar.Close();
                    }));
                    MessageBox.Show(ex.Message);
                    if (ex.InnerException != null) MessageBox.Show(ex.InnerException.Message);
                }
            });
        }

        /// <summary>
        /// Builds one UTMInspectionModel per response element, keeping their order. Null ids become
        /// 0 and null dates become DateTime.MinValue, while the text and measurement fields are
        /// copied unchanged. A null responseList throws from Select.
        /// </summary>
        private List<UTMInspectionModel> MapToUTMInspectionModel(List<BulkUTMItemResponse> responseList) {
            return responseList.Select(item => new UTMInspectionModel {
                UTMInspectId = item.UTMInspectId ?? 0,
                ItemtypeId = item.ItemtypeId ?? 0,
                JobNo = item.JobNo ?? 0,
                InspectorId = item.InspectorId ?? 0,
                StandardId = item.StandardId ?? 0,
                SubcategoryId = item.SubcategoryId ?? 0,
                CategoryId = item.CategoryId ?? 0,
                SerialNumber = item.SerialNumber,
                Representative = item.Representative,
                OrgThk = item.OrgThk,
                RuleThk = item.RuleThk,
                MaxAllowDim = item.MaxAllowDim,
                GaugedPort = item.GaugedPort,
                GaugedStarboard = item.GaugedStarboard,
                DimPort = item.DimPort,
                DimPortPct = item.DimPortPct,
                DimStarboard = item.DimStarboard,
                DimStarboardPct = item.DimStarboardPct,
                Comments = item.Comments,
                CreatedOn = item.CreatedOn ?? DateTime.MinValue,
                CreatedBy = item.CreatedBy,
                ModifiedOn = item.ModifiedOn ?? DateTime.MinValue,
                ModifiedBy = item.ModifiedBy
            }).ToList();
        }



        /// <summary>
        /// The log file sits in the application's base directory, not in a per-user folder.
        /// </summary>
        private string GetSyncErrorLogFilePath() {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sync_errlogs.txt");
        }

        /// <summary>
        /// Zeroes the warning counters and overwrites the log file with a header stamped in local
        /// time, all under _syncWarningLock so both happen together with respect to other code
        /// taking that lock. If writing fails, the failure is logged and the counters stay reset.
        /// </summary>
        private void ResetSyncErrorLog() {
            lock (_syncWarningLock) {
                _syncWarningCount = 0;
                _syncWarningRecordCount = 0;
                try {
                    string logContent = "Sync started on: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine
                        + "Only warnings/errors from this sync run are shown in this file." + Environment.NewLine
                        + Environment.NewLine;
                    File.WriteAllText(GetSyncErrorLogFilePath(), logContent);
                } catch (Exception ex) {
                    CommonMethods.LogError(ex.Message, "DataProcessor.ResetSyncErrorLog", false);
                }
            }
        }
    }
}
