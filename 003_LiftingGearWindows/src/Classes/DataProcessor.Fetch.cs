/*
 * Fills the local SQLite store from the server and pushes some local edits back. FetchData runs on
 * a pool thread: it opens or reuses a fetch session and checks the API. Unless it is resuming, it
 * then clears local data, and it runs a fixed list of steps through RunFetchStep, each fetching
 * with ExecuteFetchStep or ExecuteCriticalFetchStep and saving with a DAL BulkInsertUpdate.
 * Progress, the resume point and cancellation are shared through the static FetchDataParam, the
 * progress window and the _active* fields, which the finally block resets. The other methods sync
 * locations or jobs, copy models into request shapes, or read ids straight from SQLite.
 */
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Windows;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        /// <summary>
        /// Copies each local standard into its request shape, one to one and in the same order. An
        /// empty list gives an empty list; a null list throws at the loop.
        /// </summary>
        private List<StandardRequestModel> ConvertToStandardRequestModel(List<StandardModel> standardModels)
        {
            // Only StandardID, Standardtypeid, ItemtypeID, Name, the audit fields, SyncId and
            // IsNew reach the request. Id, StandardTypeName, ItemTypeName and CurrentInspection
            // are dropped.
            List<StandardRequestModel> standardRequestModels = new List<StandardRequestModel>();
            foreach (var standardModel in standardModels)
            {
                // Convert.ToInt32 turns a null SyncId into 0 and throws on text that is not a
                // whole number.
                var requestModel = new StandardRequestModel
                {
                    StandardID = standardModel.StandardID,
                    Standardtypeid = standardModel.Standardtypeid,
                    ItemtypeID = standardModel.ItemtypeID,
                    Name = standardModel.Name,
                    CreatedBy = standardModel.CreatedBy,
                    CreatedOn = standardModel.CreatedOn,
                    ModifiedBy = standardModel.ModifiedBy,
                    ModifiedOn = standardModel.ModifiedOn,
                    SyncId = Convert.ToInt32(standardModel.SyncId),
                    IsNew = standardModel.IsNew
                };
                standardRequestModels.Add(requestModel);
            }
            // The returned list and its request objects are all new, so later edits to them do not
            // touch the caller's models.
            return standardRequestModels;
        }
     
        /// <summary>
        /// Copies each local standard type into its request shape, one to one and in the same
        /// order. An empty list gives an empty list; a null list throws at the loop.
        /// </summary>
        private List<StandardTypeRequestModel> ConvertToStandardTypeRequestModel(List<StandardTypeModel> standardTypes)
        {
            // Id and CurrentInspection of each standard type are not carried into the request.
            List<StandardTypeRequestModel> standardTypeRequestModels = new List<StandardTypeRequestModel>();
            foreach (var standardType in standardTypes)
            {
                // Same SyncId conversion as in the standards copy: null becomes 0, and non-numeric
                // text throws.
                var requestModel = new StandardTypeRequestModel
                {
                    StandardID = standardType.StandardID,
                    StandardName = standardType.StandardName,
                    CreatedBy = standardType.CreatedBy,
                    CreatedOn = standardType.CreatedOn,
                    ModifiedBy = standardType.ModifiedBy,
                    ModifiedOn = standardType.ModifiedOn,
                    SyncId = Convert.ToInt32(standardType.SyncId),
                    IsNew = standardType.IsNew
                };
                standardTypeRequestModels.Add(requestModel);
            }
            // A new list is returned on every call, including an empty one for empty input.
            return standardTypeRequestModels;
        }

        /// <summary>
        /// Uploads InternalRigLocation rows that the local store reports as unsynced, then reloads
        /// the Locations table from the server. It does nothing when there are no such rows.
        /// </summary>
        public void SyncUnsyncedLocations()
        {
            // Count is read without a null check, so this relies on GetUnsyncLocation returning a
            // list even when nothing is pending.
            var unsyncedLocations = SQLite.GetUnsyncLocation<InternalRigLocationModel>("InternalRigLocation");

            // Skip sync if there are no unsynced locations
            if (unsyncedLocations.Count > 0)
            {

                // The loop edits the models in place. The same objects go into the request below,
                // so the upload carries these changes.
                foreach (var location in unsyncedLocations)
                {
                    // Rows saved without a rig get the currently selected rig before upload.
                    if (location.RigId==0)
                    {
                        // FetchDataParam.rigId is static shared state. The same rig id is used
                        // again for the reload fetch further down.
                        location.RigId = FetchDataParam.rigId;
                    }
                    // Each row's SyncId is set to its LocalId as text for this upload, replacing
                    // any previous value.
                    location.SyncId = location.LocalId.ToString();
                }

                // The request wraps the edited list itself rather than a copy.
                var locationRequest = new LocationRequestModel
                {
                    InternalRigLocationList = unsyncedLocations,

                };
                // The returned count decides the refresh below; zero leaves Locations as it is.
                var intSyncCount = new InternalRigLocation().Sync(locationRequest);

                // A count of 0 or below means nothing was confirmed, so the local Locations table
                // is left untouched.
                if (intSyncCount >= 1)
                {
                    // LocationList is read below without a null check, so the response must carry
                    // a list.
                    var response = new Locations().Fetch(FetchDataParam.rigId, 1, 10000);

                    // The Locations table is emptied only when the fetch returned rows to refill it.
                    if (response.LocationList.Count > 0)
                    {
                        // Clear runs before the insert. Afterwards the table holds only the rows
                        // the server returned, and a local row absent from the response is gone.
                        new Locations().Clear();
                        new Locations().BulkInsertUpdate(response.LocationList);
                    }
                }

            }

        }
        public void SyncUnsyncedSusAreas()
        {
         
        }

        /// <summary>
        /// Syncs jobs with IsUpdated=1.
        /// </summary>
        public void SyncUnsyncedJobColors()
        {
            // The list comes from GetUnsyncForCurrentMode for the "Job" table. The filter below
            // then narrows it further.
            List<DORVERIX.Entities.JobModel> allJobs = GetUnsyncForCurrentMode<DORVERIX.Entities.JobModel>("Job");
            // Only jobs whose IsUpdated is exactly 1 are sent; any other value is left out.
            List<DORVERIX.Entities.JobModel> updatedJobs =
                System.Linq.Enumerable.ToList(
                    System.Linq.Enumerable.Where(allJobs, x => ((DORVERIX.Entities.BaseModel)x).IsUpdated == 1));

            // With nothing to send, no server call is made and OnSynced is not raised.
            if (updatedJobs.Count == 0) return;

            // OnSynced fires with "JobColors" only when the server reports at least one synced
            // job.
            int syncCount = new LiftingGear_Windows.DAL.Jobs().Sync(updatedJobs);
            // The count comes from the Jobs DAL sync call. Only a positive value raises the event,
            // and the second argument is always null.
            if (syncCount > 0)
                OnSynced?.Invoke("JobColors", null);
        }

        /// <summary>
        /// Returns the ItemTypeId of each Item_Type_Manufacturer row whose SyncId equals the given
        /// id, or an empty list when none match. It is static and opens its own connection per
        /// call.
        /// </summary>
        public static List<int> GetItemTypeIdsForManufacturer(int manufacturerId)
        {
            List<int> itemTypeIds = new List<int>();

            // Rows are matched on their SyncId column, and the id is bound as a parameter rather
            // than joined into the SQL text.
            string query = "SELECT ItemTypeId FROM Item_Type_Manufacturer WHERE SyncId = @ManufacturerId";

            // Each call opens and disposes its own connection from
            // Connections.GetSqliteConnection. The using blocks close reader, command and
            // connection even when a read throws.
            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                using (var command = new SQLiteCommand(query, conn))
                {
                    command.Parameters.AddWithValue("@ManufacturerId", manufacturerId);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A NULL ItemTypeId throws here.
                            itemTypeIds.Add(reader.GetInt32(0));
                        }
                    }
                }
            }

            // An id present in no row gives an empty list, not null.
            return itemTypeIds;


        }

        /// <summary>
        /// Returns the CategoryId values linked to a local item type id, or an empty list when none
        /// are. It opens its own connection per call.
        /// </summary>
        public List<int> GetCategoryIdsByLocalItemTypeId(int localItemTypeId)
        {
            List<int> categoryIds = new List<int>();
            // The filter is on LocalItemTypeId, so callers pass the local id of the item type, not
            // a server id.
            string query = "SELECT CategoryId FROM ItemTypeCategory WHERE LocalItemTypeId = @LocalItemTypeId";

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@LocalItemTypeId", localItemTypeId);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A NULL CategoryId throws here.
                            categoryIds.Add(reader.GetInt32(0));
                        }
                    }
                }
            }

            // Duplicate CategoryId rows are kept, so the list can hold the same id more than once.
            return categoryIds;
        }

        /// <summary>
        /// Reads every ItemType row flagged IsUpdated = 1 into models, or returns an empty list
        /// when there are none.
        /// </summary>
        public List<ItemTypeModel> GetUnsyncedItemTypes()
        {
            List<ItemTypeModel> unsyncedItemTypes = new List<ItemTypeModel>();

            // This opens a connection of its own, separate from any other open in the process.
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                // Query to fetch unsynced records (IsUpdated = 1)
                string query = "SELECT * FROM ItemType WHERE IsUpdated = 1";
                using (var command = new SQLiteCommand(query, conn))
                {
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Id, ItemTypeID, Name and CategoryTypeId are read without a NULL
                            // check, so a NULL in any of them throws. NULL dates become
                            // DateTime.MinValue and NULL text columns become null.
                            ItemTypeModel unsyncedItemType = new ItemTypeModel
                            {
                                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                                ItemTypeID = reader.GetInt32(reader.GetOrdinal("ItemTypeID")),
                                Name = reader.GetString(reader.GetOrdinal("Name")),                                
                                SyncId = reader.IsDBNull(reader.GetOrdinal("SyncId")) ? null : reader.GetString(reader.GetOrdinal("SyncId")),
                                CreatedOn = reader.IsDBNull(reader.GetOrdinal("CreatedOn")) ? default(DateTime) : reader.GetDateTime(reader.GetOrdinal("CreatedOn")),
                                ModifiedOn = reader.IsDBNull(reader.GetOrdinal("ModifiedOn")) ? default(DateTime) : reader.GetDateTime(reader.GetOrdinal("ModifiedOn")),
                                CategoryTypeId = reader.GetInt32(reader.GetOrdinal("CategoryTypeId")),
                                CreatedBy = reader.IsDBNull(reader.GetOrdinal("CreatedBy")) ? null : reader.GetString(reader.GetOrdinal("CreatedBy")),
                                ModifiedBy = reader.IsDBNull(reader.GetOrdinal("ModifiedBy")) ? null : reader.GetString(reader.GetOrdinal("ModifiedBy")),
                            };

                            // Rows are added in the order SQLite returns them. The query has no
                            // ORDER BY, so that order is not fixed.
                            unsyncedItemTypes.Add(unsyncedItemType);
                        }
                    }
                }
            }

            return unsyncedItemTypes;
        }

        /// <summary>
        /// Starts a full or resumed fetch and returns at once, leaving the work to a background
        /// task. A fresh run calls ClearAllFetchData and saves the selection before the first step.
        /// A resume keeps existing rows and hands GetStartFetchStep's step to every RunFetchStep.
        /// Success completes the session and shows a summary before OnCompleted. A cancel or any
        /// other exception records the session as cancelled or failed and raises OnCancelled.
        /// Either way the in-progress flag and active fields are reset.
        /// </summary>
        public void FetchData()
        {
            // Only one fetch runs at a time. The flag is set below and reset in the finally of the
            // background task.
            if (FetchDataParam.isFetchInProgress)
            {
                // The second argument is false, so the user sees this as a failure notice. Nothing
                // else is changed before returning.
                InformUI("Fetch is already running. Please wait for it to complete or cancel it from the progress window.", false);
                return;
            }

            // This is checked before the flag is set and the progress window opens, so a failed
            // check leaves nothing to undo.
            if (!EnsureInternetAvailableForServerOperation("Fetch", true))
                return;

            // Cleared before the new run, so a cancel left over from an earlier run cannot stop
            // this one.
            _isFetchCancellationRequested = false;
            // The flag is set on the UI thread before the task starts, so a second call made while
            // the window is opening is already refused.
            FetchDataParam.isFetchInProgress = true;
            progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.StatusText = "Preparing fetch...";
            progressBar.IsCancelVisible = true;
            progressBar.IsCancelEnabled = true;
            // The handler is attached to this window only. A cancel takes effect at the
            // ThrowIfFetchCancellationRequested calls in this method, which end the run through
            // the OperationCanceledException catch.
            progressBar.CancelRequested += RequestFetchCancellation;
            progressBar.Show();
            progressBar.Start();
            // The internet warning is switched on after Show and Start have already run.
            progressBar.ShowInternetWarning = true;
            

            // The fetch runs on a pool thread. The completion summary is sent to the UI thread
            // through the dispatcher.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // A session id of zero or below means no session exists yet. One is created and
                // written back to FetchDataParam so that a later resume reuses it.
                int fetchSessionId = FetchDataParam.fetchSessionId;
                // currentFetchStage is passed by ref into every helper, so it always holds the
                // last stage text written. The catch blocks report that text.
                string currentFetchStage = "Starting fetch";

                // These fields mirror the locals for code outside this lambda. The finally block
                // sets them back to 0 and empty.
                _activeFetchSessionId = fetchSessionId;
                _activeFetchStage = currentFetchStage;
                // The error log is reset at the start of each run, before any session or step
                // call.
                ResetFetchErrorLog();

                try
                {
                    // The table is ensured before any session call below uses it.
                    _fetchSessionDAL.EnsureTable();

                    // Example: fetchSessionId 0 means a new session is started. A stored 7 is
                    // reused as-is and no new one is made.
                    if (fetchSessionId <= 0)
                    {
                        fetchSessionId = _fetchSessionDAL.StartSession(
                            FetchDataParam.clientId,
                            FetchDataParam.rigId,
                            FetchDataParam.jobNo,
                            "Fetch started from DataProcessor");

                        FetchDataParam.fetchSessionId = fetchSessionId;
                        _activeFetchSessionId = fetchSessionId;
                    }

                    _activeFetchSessionId = fetchSessionId;

                    // startStep is computed once and handed unchanged to every RunFetchStep below.
                    FetchStep startStep = GetStartFetchStep();
                    // The resume flag is read once here and chooses between the clearing path and
                    // the resume path.
                    bool isResumeFetch = FetchDataParam.resumeFetchFromStep;
                    // The flag is always true here and is passed unchanged to every step.
                    bool dataFillEnabled = true;

                    if (!isResumeFetch)
                    {
                        // This check runs ahead of ClearAllFetchData. If it throws, the general
                        // catch runs before any local data has been cleared, so keep it first.
                        VerifyApiBeforeClearingLocalData(fetchSessionId, ref currentFetchStage);

                        // The three trailing numbers are the page, the total pages and the last
                        // saved page, as in the Inspection Items call further down. Zeros mean no
                        // paging applies to this stage.
                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Clearing existing local data before fetch", 0, 0, 0);
                        // This is the last cancellation check before the clear. A cancel here
                        // leaves local data untouched.
                        ThrowIfFetchCancellationRequested();
                        // Each clear-and-save call sits between the two cancel checks, so a cancel
                        // raised during them is seen only at the second check.
                        ClearAllFetchData();
                        // The selection is saved right after the clear, before any data arrives.
                        PersistFetchDataSelection();
                        // This second check comes after the clear and the saved selection, and
                        // before any step runs.
                        ThrowIfFetchCancellationRequested();
                    }
                    else
                    {
                        // The resume path clears nothing, so rows written by steps that finished
                        // in the earlier run stay in place.
                        VerifyApiBeforeContinuingFetch(fetchSessionId, ref currentFetchStage);
                        // A cancel here ends the run before the session is marked as resumed.
                        ThrowIfFetchCancellationRequested();
                        // The resume point is recorded in the session before the stage text is
                        // updated.
                        _fetchSessionDAL.ResumeFromStep(
                            fetchSessionId,
                            startStep,
                            "Resuming fetch from " + LiftingGear_Windows.Models.FetchStepHelper.GetDisplayName(startStep));
                        // The same display name is used for the session note and the stage text,
                        // so both read alike.
                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Resuming fetch from " + LiftingGear_Windows.Models.FetchStepHelper.GetDisplayName(startStep), 0, 0, 0);
                    }


                    // Steps run one after another in the order written here, and each gets
                    // startStep and the shared currentFetchStage. A step that throws skips every
                    // later step, and the catch blocks below report whatever stage it last
                    // recorded.
                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.SubCategories,
                        "Fetching Sub Categories",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // ExecuteFetchStep's result is checked with ?. here, so a null
                            // response or a null or empty list writes nothing and the step still
                            // completes.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Sub Categories", () => new LiftingGear_Windows.DAL.SubCategory().Fetch(1, 10000));
                            if (response?.SubCategoryList?.Count > 0) new LiftingGear_Windows.DAL.SubCategory().BulkInsertUpdate(response.SubCategoryList);
                        });

                    // Steps that follow differ only in their DAL, stage text and response list,
                    // except where noted.
                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.CorrectiveActionStatus,
                        "Fetching Corrective Action Status",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Corrective Action Status", () => new LiftingGear_Windows.DAL.CorrectiveActionStatus().Fetch(1, 10000));
                            if (response?.CorrectiveActionStatuses?.Count > 0) new LiftingGear_Windows.DAL.CorrectiveActionStatus().BulkInsertUpdate(response.CorrectiveActionStatuses);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.InspectionResultOptions,
                        "Fetching Inspection Result Options",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspection Result Options", () => new LiftingGear_Windows.DAL.InspectionResultOption().Fetch(1, 10000));
                            if (response?.InspectionPromptResultOptForMobileList?.Count > 0) new LiftingGear_Windows.DAL.InspectionResultOption().BulkInsertUpdate(response.InspectionPromptResultOptForMobileList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Rigs,
                        "Fetching Rigs",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // This step uses ExecuteCriticalFetchStep, and its response is read
                            // without ?., so it relies on that helper returning a response or
                            // throwing.
                            var response = ExecuteCriticalFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Rigs", () => new LiftingGear_Windows.DAL.Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0));
                            // An empty Rigs list writes nothing but does not fail the step.
                            if (response.Rigs?.Count > 0) new LiftingGear_Windows.DAL.Rigs().BulkInsertUpdate(response.Rigs);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.JobEquipment,
                        "Fetching Job Equipment",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Job equipment is filtered by FetchDataParam.jobNo, the job chosen
                            // for this fetch.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Job Equipment", () => new LiftingGear_Windows.DAL.JobEquipmentDAL().Fetch(FetchDataParam.jobNo, 1, 10000));
                            if (response?.JobEquipmentsList?.Count > 0) new LiftingGear_Windows.DAL.JobEquipmentDAL().BulkInsertUpdate(response.JobEquipmentsList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Jobs,
                        "Fetching Jobs",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Jobs and Clients are fetched for GetLoginParameter.UserId, the
                            // logged-in user, not for the fetch selection.
                            var response = ExecuteCriticalFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Jobs", () => new LiftingGear_Windows.DAL.Jobs().Fetch(GetLoginParameter.UserId, 1, 10000));
                            if (response.Jobs?.Count > 0) new LiftingGear_Windows.DAL.Jobs().BulkInsertUpdate(response.Jobs);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Clients,
                        "Fetching Clients",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // This is a critical step like Rigs and Jobs, with the same unguarded
                            // read of the response.
                            var response = ExecuteCriticalFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Clients", () => new LiftingGear_Windows.DAL.Clients().Fetch(GetLoginParameter.UserId, 1, 10000, 0));
                            if (response.Clients?.Count > 0) new LiftingGear_Windows.DAL.Clients().BulkInsertUpdate(response.Clients);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.InspectionUnits,
                        "Fetching Inspection Units",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Several fetches pass 0, null and empty-string arguments alongside 1
                            // and 10000. These are passed through unchanged to the DAL.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspection Units", () => new LiftingGear_Windows.DAL.InspectionUnit().Fetch(1, 10000, 0, null, ""));
                            if (response?.InspectionUnitList?.Count > 0) new LiftingGear_Windows.DAL.InspectionUnit().BulkInsertUpdate(response.InspectionUnitList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.CategoryTypes,
                        "Fetching Category Types",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Category types are saved before categories, which come next in the
                            // list.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Category Types", () => new LiftingGear_Windows.DAL.CategoryType().Fetch(1, 10000));
                            if (response?.CategoryTypMobileList?.Count > 0) new LiftingGear_Windows.DAL.CategoryType().BulkInsertUpdate(response.CategoryTypMobileList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Categories,
                        "Fetching Categories",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Categories follow category types in this fixed order.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Categories", () => new LiftingGear_Windows.DAL.Category().Fetch(1, 10000));
                            if (response?.CategoryList?.Count > 0) new LiftingGear_Windows.DAL.Category().BulkInsertUpdate(response.CategoryList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.ItemTypes,
                        "Fetching Item Types",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Item types are requested with "CreatedOn" and "DESC" as the sort
                            // arguments.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Item Types", () => new LiftingGear_Windows.DAL.ItemType().Fetch(1, 10000, 0, null, "CreatedOn", "DESC", ""));
                            if (response?.ItemTypes?.Count > 0) new LiftingGear_Windows.DAL.ItemType().BulkInsertUpdate(response.ItemTypes);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.ItemTypeCategories,
                        "Fetching Item Type Categories",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // This DAL returns the list itself, so Count is read directly from the
                            // response.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Item Type Categories", () => new LiftingGear_Windows.DAL.ItemTypeCategory().Fetch(0, 0));
                            if (response?.Count > 0) new LiftingGear_Windows.DAL.ItemTypeCategory().BulkInsertUpdate(response);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.InspectionPrompts,
                        "Fetching Inspection Prompts",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Inspection prompts run after item types and categories in the step
                            // list.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspection Prompts", () => new LiftingGear_Windows.DAL.InspectionPrompts().Fetch(1, 10000));
                            if (response?.InspectionPromptList?.Count > 0) new LiftingGear_Windows.DAL.InspectionPrompts().BulkInsertUpdate(response.InspectionPromptList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Criticality,
                        "Fetching Criticality List",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Criticality follows the same null-and-empty guard as the other
                            // non-critical steps.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Criticality List", () => new LiftingGear_Windows.DAL.Criticality().Fetch(1, 10000));
                            if (response?.CriticalityList?.Count > 0) new LiftingGear_Windows.DAL.Criticality().BulkInsertUpdate(response.CriticalityList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Sections,
                        "Fetching Sections",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Sections are fetched with no arguments at all.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Sections", () => new LiftingGear_Windows.DAL.Sections().Fetch());
                            if (response?.SectionDatalist?.Count > 0) new LiftingGear_Windows.DAL.Sections().BulkInsertUpdate(response.SectionDatalist);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Manufacturers,
                        "Fetching Manufacturers",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Manufacturers are requested sorted by "ManufactureId" "ASC". Their
                            // links to item types are fetched in the next step.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Manufacturers", () => new LiftingGear_Windows.DAL.Manufacturer().Fetch(1, 10000, 0, "ManufactureId", "ASC"));
                            if (response?.ManufactureList?.Count > 0) new LiftingGear_Windows.DAL.Manufacturer().BulkInsertUpdate(response.ManufactureList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.ItemTypeManufacturers,
                        "Fetching Item Type Manufacturers",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Item-type-to-manufacturer links come after both item types and
                            // manufacturers have been saved.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Item Type Manufacturers", () => new LiftingGear_Windows.DAL.ItemTypeManufacturer().Fetch(1, 10000));
                            if (response?.ItemType_M_List?.Count > 0) new LiftingGear_Windows.DAL.ItemTypeManufacturer().BulkInsertUpdate(response.ItemType_M_List);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.PipeDetails,
                        "Fetching Pipe Details",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Pipe details pass "DESC" as the last argument.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Pipe Details", () => new LiftingGear_Windows.DAL.PipeDetail().Fetch(1, 10000, 0, null, "", "DESC"));
                            if (response?.PipeDetailsList?.Count > 0) new LiftingGear_Windows.DAL.PipeDetail().BulkInsertUpdate(response.PipeDetailsList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.PipeInspectionTools,
                        "Fetching Pipe Inspection Tools",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Pipe inspection tools take an empty string as their first argument.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Pipe Inspection Tools", () => new LiftingGear_Windows.DAL.PipeInspectionTool().Fetch("", 1, 10000));
                            if (response?.PipeInspectionToolList?.Count > 0) new LiftingGear_Windows.DAL.PipeInspectionTool().BulkInsertUpdate(response.PipeInspectionToolList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.StandardTypes,
                        "Fetching Standard Types",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Standard types are saved one step before standards.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Standard Types", () => new LiftingGear_Windows.DAL.StandardType().Fetch(1, 10000, 0, null, ""));
                            if (response?.StandardTypes?.Count > 0) new LiftingGear_Windows.DAL.StandardType().BulkInsertUpdate(response.StandardTypes);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Standards,
                        "Fetching Standards",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Standards come last of the master lists before the job-specific
                            // steps.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Standards", () => new LiftingGear_Windows.DAL.Standards().Fetch(1, 10000, 0, null, ""));
                            if (response?.Standards?.Count > 0) new LiftingGear_Windows.DAL.Standards().BulkInsertUpdate(response.Standards);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Inspectors,
                        "Fetching Inspectors and Job Inspectors",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Two fetches share one step. If the second throws, the inspectors
                            // from the first are already saved while the step as a whole fails.
                            var inspectors = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspectors", () => new LiftingGear_Windows.DAL.Inspector().Fetch(FetchDataParam.jobNo, 1, 10000));
                            if (inspectors?.inspectorList?.Count > 0) new LiftingGear_Windows.DAL.Inspector().BulkInsertUpdate(inspectors.inspectorList);
                            // Job inspectors are filtered by both the selected rig and the
                            // selected job.
                            var jobInspectors = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Job Inspectors", () => new LiftingGear_Windows.DAL.JobInspector().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo, 1, 10000));
                            if (jobInspectors?.JobInspectorList?.Count > 0) new LiftingGear_Windows.DAL.JobInspector().BulkInsertUpdate(jobInspectors.JobInspectorList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.AssetInventory,
                        "Fetching Asset Inventory",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Asset inventory is fetched without any rig or job filter.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Asset Inventory", () => new LiftingGear_Windows.DAL.AssetInventoryDAL().Fetch(1, 10000));
                            if (response?.AssetInventoryList?.Count > 0) new LiftingGear_Windows.DAL.AssetInventoryDAL().BulkInsertUpdate(response.AssetInventoryList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.RACategory,
                        "Fetching RA Category",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // RA categories are saved before RA equipment types, which follow.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching RA Category", () => new LiftingGear_Windows.DAL.RACategoryDAL().Fetch(1, 10000));
                            if (response?.RACategories?.Count > 0) new LiftingGear_Windows.DAL.RACategoryDAL().BulkInsertUpdate(response.RACategories);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.RAEquipType,
                        "Fetching RA Equip Type",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // RA equipment types run right after their categories.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching RA Equip Type", () => new LiftingGear_Windows.DAL.RAEquipTypeDAL().Fetch(1, 10000));
                            if (response?.RAEquipTypes?.Count > 0) new LiftingGear_Windows.DAL.RAEquipTypeDAL().BulkInsertUpdate(response.RAEquipTypes);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.CraneLiftingMedia,
                        "Fetching Crane Lifting Media",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Crane lifting media uses the same guard as the other non-critical
                            // steps.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Crane Lifting Media", () => new LiftingGear_Windows.DAL.CraneLifingMediaDAL().Fetch(1, 10000));
                            if (response?.CraneLiftingMediaList?.Count > 0) new LiftingGear_Windows.DAL.CraneLifingMediaDAL().BulkInsertUpdate(response.CraneLiftingMediaList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.InspectionItems,
                        "Fetching Inspection Items",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Pages of 500 are fetched and saved one by one, each saved page becoming the resume
                            // point. A resume starts after the last saved page, with the total pages it had.
                            int lastSuccessfulPage = IsInspectionItemsResumeRequested() ? FetchDataParam.resumeInspectionItemsLastSuccessfulPage : 0;
                            // On a fresh run both values stay 0 until the first response arrives.
                            int totalPages = IsInspectionItemsResumeRequested() ? FetchDataParam.resumeInspectionItemsTotalPages : 0;
                            int savedItems = 0, savedPictures = 0, savedContainerEquipment = 0, savedResults = 0, savedActions = 0, savedActionPictures = 0, savedMedia = 0;
                            // GetInspectionItemsStartPage chooses the first page, for both fresh
                            // and resumed runs.
                            int startPage = GetInspectionItemsStartPage();
                            // Until the total is known, lastPage equals startPage, so the loop
                            // runs once and then widens. Example: a fresh run from page 1 gets
                            // lastPage 1; if CalculateTotalPages returns 3 for the first response,
                            // pages 2 and 3 follow.
                            int lastPage = totalPages > 0 ? totalPages : startPage;
                            // Example resume: stored totalPages 5 gives lastPage 5 from the start,
                            // and the total is never recomputed. If startPage is above 5, the body
                            // never runs.
                            for (int page = startPage; page <= lastPage; page++)
                            {
                                // The response is used without a null check. The helper receives
                                // the totals known so far: 0 and 0 on the first page of a fresh
                                // run.
                                BulkItemsListResponse response = FetchInspectionItemsPageOrThrow(fetchSessionId, ref currentFetchStage, page, InspectionItemsFetchPageSize, totalPages, lastSuccessfulPage);
                                if (totalPages <= 0)
                                {
                                    // The first page tells the total; at least one page is assumed.
                                    totalPages = Math.Max(1, CalculateTotalPages(response.TotalRecords, InspectionItemsFetchPageSize));
                                    lastPage = totalPages;
                                }

                                // The counters are passed by ref and add up over every page of
                                // this step.
                                SaveInspectionItemsPage(fetchSessionId, ref currentFetchStage, page, totalPages, lastSuccessfulPage, response,
                                    ref savedItems, ref savedPictures, ref savedContainerEquipment, ref savedResults, ref savedActions, ref savedActionPictures, ref savedMedia);
                                // A cancel here comes after the page is saved but before it
                                // becomes the resume point, so a later resume fetches that page
                                // again.
                                ThrowIfFetchCancellationRequested();

                                lastSuccessfulPage = page;
                                // FetchDataParam is static, so the checkpoint outlives this run
                                // and is read back on resume.
                                FetchDataParam.resumeInspectionItemsLastSuccessfulPage = page;
                                // The stage text and the three numbers give the page, the total
                                // and the last saved page.
                                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Inspection Items page " + page + " saved successfully", page, totalPages, lastSuccessfulPage);
                            }
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Well,
                        "Fetching Well",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Wells are fetched for the selected rig.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Well", () => new LiftingGear_Windows.DAL.Well().Fetch(FetchDataParam.rigId, 1, 10000));
                            if (response?.WellList?.Count > 0) new LiftingGear_Windows.DAL.Well().BulkInsertUpdate(response.WellList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.OrganizationSettings,
                        "Fetching Organization Settings",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // The helideck screens need the organisation, so this stage is critical.
                            var response = ExecuteCriticalFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Organization Settings", () => new LiftingGear_Windows.DAL.OrganizationSetting().Fetch());
                            // A null or empty list throws. The general catch then marks the
                            // session failed at this stage.
                            if ((response.OrganizationSettings?.Count ?? 0) <= 0)
                                throw new Exception("Organization Settings API returned no data. Helideck screens require organization settings after Fetch.");
                            new LiftingGear_Windows.DAL.OrganizationSetting().BulkInsertUpdate(response.OrganizationSettings);
                            // Globals.CurrentOrganization is replaced with the first fetched
                            // setting, the same global App.OnStartup loads from the local table.
                            Globals.CurrentOrganization = response.OrganizationSettings.FirstOrDefault();
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Locations,
                        "Fetching Locations",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Locations", () => new LiftingGear_Windows.DAL.Locations().Fetch(FetchDataParam.rigId, 1, 10000));
                            if (response?.LocationList?.Count > 0) new LiftingGear_Windows.DAL.Locations().BulkInsertUpdate(response.LocationList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.DailyMeetings,
                        "Fetching Daily Meetings and Work Scope",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // A null response becomes an empty list, so the batch saves below
                            // receive an empty list rather than null.
                            var meetingResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Daily Meetings", () => new DailyMeetingDAL().Fetch(FetchDataParam.jobNo, 1, 10000, null, "CreatedOn", "DESC"));
                            List<DailyMeetingModel> meetings = meetingResponse?.DailyMeetingList ?? new List<DailyMeetingModel>();
                            // Each meeting carries its own pictures.
                            List<DailyMeetingPicturesModel> pictures = meetings.Where(x => x.DailyMeetingPictures != null).SelectMany(x => x.DailyMeetingPictures).ToList();
                            // Meetings are saved in batches of 250 and their pictures in batches
                            // of 100.
                            SaveListInBatches(meetings, 250, batch => new DailyMeetingDAL().BulkInsertUpdate(batch));
                            SaveListInBatches(pictures, 100, batch => new LiftingGear_Windows.DAL.DailyMeetingPictures().BulkInsertUpdate(batch));

                            // The work scope is fetched after the meetings are saved, so a failure
                            // here leaves the meetings stored.
                            var workScopeResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Project Planning Work Scope", () => new WorkScopeDAL().Fetch(FetchDataParam.jobNo));
                            if (workScopeResponse?.DailyWorkScopeList?.Count > 0)
                                SaveListInBatches(workScopeResponse.DailyWorkScopeList, 250, batch => new WorkScopeDAL().BulkInsertUpdate(batch));
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.UTMInspections,
                        "Fetching UTM Inspections",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // UTM inspections are filtered by rig and job, and the response items
                            // are mapped into local models before the save.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching UTM Inspections", () => new UTMInspectionDAL().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo));
                            if (response?.UTM_Item_InspectionsList?.Count > 0)
                                new UTMInspectionDAL().BulkInsertUpdate(MapToUTMInspectionModel(response.UTM_Item_InspectionsList));
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.SOP,
                        "Fetching SOP and Reporting Office Options",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // SOPs are used only by organisations other than DORVERIX tracks.
                            if (IsDORVERIXTracks)
                                return;
                            // The SOP fetch is filtered by the selected job.
                            var sopResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching SOP", () => new SOPDAL().Fetch(FetchDataParam.jobNo));
                            if (sopResponse?.sopList?.Count > 0) new SOPDAL().BulkInsertUpdate(sopResponse.sopList);
                            // The office options come back as a list, so Count is read on the
                            // response itself.
                            var officeOptions = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Reporting Office Options", () => new OptionSetDAL().Fetch(10000));
                            if (officeOptions?.Count > 0) new OptionSetDAL().BulkInsertUpdate(officeOptions);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.IRATAHours,
                        "Fetching IRATA Hours",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Hours are fetched for each inspector the Inspectors step saved.
                            foreach (InspectorModel inspector in new LiftingGear_Windows.DAL.Inspector().Get(null) ?? new List<InspectorModel>())
                            {
                                // One call is made per inspector. A throw for one inspector ends
                                // the step, and later inspectors are not fetched.
                                var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching IRATA Hours for " + inspector.InspectorName, () => new IRATAHoursDAL().Fetch(inspector.InspectorId));
                                // Each inspector's hours are saved in batches of 250.
                                if (response?.InspIRATAExpList?.Count > 0)
                                    SaveListInBatches(response.InspIRATAExpList, 250, batch => new IRATAHoursDAL().BulkInsertUpdate(batch));
                            }
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.InternalRigLocations,
                        "Fetching Internal Rig Locations",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Internal rig locations are fetched only for the selected rig.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Internal Rig Locations", () => new LiftingGear_Windows.DAL.InternalRigLocation().Fetch(FetchDataParam.rigId));
                            if (response?.InternalRigLocationList?.Count > 0) new LiftingGear_Windows.DAL.InternalRigLocation().BulkInsertUpdate(response.InternalRigLocationList);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.HelicopterTypes,
                        "Fetching Helicopter Types",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // Helicopter types are saved before the relink call, which runs even
                            // when the fetch returned nothing.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Helicopter Types", () => new HelicopterTypeDAL().Fetch(1, 10000));
                            if (response?.HelicopterTypeList?.Count > 0) new HelicopterTypeDAL().BulkInsertUpdate(response.HelicopterTypeList);
                            // Local helicopter links are pointed at the types now saved.
                            new HelideckInspHeloTypeDAL().RelinkLocalHelicopterIds();
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.HelideckItems,
                        "Fetching Helideck Inspections",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // The response may fill either list. HLLList is preferred, and
                            // HelideckInspectionList is used only when HLLList is null.
                            var response = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Helideck Inspections", () => new HLLItemInspectionDAL().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo, 1, 10000));
                            var inspections = response?.HLLList ?? response?.HelideckInspectionList;
                            if (inspections == null || inspections.Count == 0)
                                return;

                            // EnsureSchema runs before any normalising or saving of these
                            // inspections.
                            HLLItemInspectionDAL.EnsureSchema();
                            // Every fetched inspection is normalised, including those filtered out
                            // of the save below.
                            foreach (var inspection in inspections)
                                HLLItemInspectionDAL.NormalizeRoundTripFields(inspection);
                            // Only inspections that carry survey data are saved, then linked to their local items.
                            var toSave = inspections.Where(HasHelideckSurveyPayload).ToList();
                            if (toSave.Count > 0)
                            {
                                new HLLItemInspectionDAL().BulkInsertUpdate(toSave);
                                // Linking to local items runs only after a save. When nothing
                                // qualified, it is skipped.
                                new HLLItemInspectionDAL().LinkLocalItemMasterIds();
                            }

                            // One DAL instance serves every inspection's helicopter links.
                            var heloLinkDal = new HelideckInspHeloTypeDAL();
                            foreach (var inspection in inspections)
                            {
                                // Null entries and ids of 0 or below are skipped. This loop covers
                                // all fetched inspections, not only the saved ones.
                                if (inspection == null || inspection.HLLId <= 0) continue;
                                try
                                {
                                    // HelideckInspHeloTypeList is preferred, and
                                    // HelicopterTypeList is the fallback.
                                    List<HelicopterTypeModel> heloList = inspection.HelideckInspHeloTypeList ?? inspection.HelicopterTypeList;
                                    if (heloList == null || heloList.Count == 0) continue;
                                    heloLinkDal.ApplyFetch(inspection.HLLId, new HelideckInspHeloTypeResponseModel { HelideckInspHeloTypeList = heloList });
                                }
                                catch (Exception heloEx)
                                {
                                    // Link errors are logged per inspection and the loop goes on,
                                    // so one failure does not fail the step.
                                    CommonMethods.LogError(heloEx.Message, "DataProcessor.FetchData.HelideckHeloLinks", false);
                                }
                            }
                        });

                    // The text depends on the warning count gathered during the steps. A run with
                    // warnings still counts as completed.
                    string completionStatusText = GetFetchWarningCount() > 0 ? "Fetch completed with API warnings" : "Fetch completed successfully";
                    // The selection is saved again once every step has succeeded, as it was after
                    // the clear at the start.
                    PersistFetchDataSelection();
                    // The final stage text is written before the session is marked complete.
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, completionStatusText, 0, 0, 0);
                    // The session is completed before the window closes and the summary appears.
                    CompleteFetchSession(fetchSessionId);
                    // The progress window closes before the summary is shown.
                    CloseProgressBarSafely();



                    // Dispatcher.Invoke waits until ShowFetchCompletionSummary returns, so
                    // OnCompleted is raised only after that.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {

                        // Application.Current is used here without a null check.
                        ShowFetchCompletionSummary();

                    });

                    // Both arguments are always null.
                    OnCompleted?.Invoke(null, null);
                }
                catch (OperationCanceledException cancelEx)
                {
                    // Recording the cancel is wrapped on its own. A failure there is only logged,
                    // and the window still closes and OnCancelled still fires.
                    try
                    {
                        _fetchSessionDAL.CancelSession(
                            fetchSessionId,
                            currentFetchStage,
                            cancelEx.Message);
                    }
                    catch (Exception sessionEx)
                    {
                        // The LogError call passes false, as in the helideck link handler.
                        CommonMethods.LogError(sessionEx.Message, "DataProcessor.FetchData.CancelSession", false);
                    }

                    // The window closes before the user is told, matching the order used on
                    // success.
                    CloseProgressBarSafely();
                    // InformUI is given false, so the cancel is shown like a failure notice.
                    InformUI("Fetch was cancelled. You can resume it later from the last saved checkpoint.", false);
                    // OnCancelled is raised for a user cancel here and also for any failure below,
                    // so listeners cannot tell the two apart by this event.
                    OnCancelled?.Invoke(null, null);
                }
                catch (Exception ex)
                {
                    // The session is marked failed with the stage reached when the exception was
                    // thrown, so it can be resumed. OnCancelled gives the caller its controls back.
                    FailFetchSession(fetchSessionId, currentFetchStage, ex);

                    // On failure the window also closes before any message is shown.
                    CloseProgressBarSafely();


                    // These message boxes are raised from the pool thread. The inner exception's
                    // message, when present, appears in a second box.
                    MessageBox.Show(ex.Message);
                    if (ex.InnerException != null) MessageBox.Show(ex.InnerException.Message);
                    // OnCancelled is raised only after both message boxes have returned.
                    OnCancelled?.Invoke(null, null);
                }
                finally
                {
                    // This runs on every outcome, so the in-progress flag cannot block a later
                    // FetchData. FetchDataParam.fetchSessionId is not reset here, so the next run
                    // picks up the same session instead of starting a new one.
                    FetchDataParam.isFetchInProgress = false;
                    // Clearing the cancel request here means a cancel pressed near the end cannot
                    // reach the next run.
                    _isFetchCancellationRequested = false;
                    _activeFetchSessionId = 0;
                    // The active stage is cleared to an empty string, not null.
                    _activeFetchStage = string.Empty;
                }
            });
        }

    }
}
