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
            return standardRequestModels;
        }
     
        /// <summary>
        /// Copies each local standard type into its request shape, one to one and in the same
        /// order. An empty list gives an empty list; a null list throws at the loop.
        /// </summary>
        private List<StandardTypeRequestModel> ConvertToStandardTypeRequestModel(List<StandardTypeModel> standardTypes)
        {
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
            return standardTypeRequestModels;
        }

        /// <summary>
        /// Uploads InternalRigLocation rows that the local store reports as unsynced, then reloads
        /// the Locations table from the server. It does nothing when there are no such rows.
        /// </summary>
        public void SyncUnsyncedLocations()
        {
            var unsyncedLocations = SQLite.GetUnsyncLocation<InternalRigLocationModel>("InternalRigLocation");

            // Skip sync if there are no unsynced locations
            if (unsyncedLocations.Count > 0)
            {

                foreach (var location in unsyncedLocations)
                {
                    // Rows saved without a rig get the currently selected rig before upload.
                    if (location.RigId==0)
                    {
                        location.RigId = FetchDataParam.rigId;
                    }
                    // Each row's SyncId is set to its LocalId as text for this upload, replacing
                    // any previous value.
                    location.SyncId = location.LocalId.ToString();
                }

                var locationRequest = new LocationRequestModel
                {
                    InternalRigLocationList = unsyncedLocations,

                };
                // The returned count decides the refresh below; zero leaves Locations as it is.
                var intSyncCount = new InternalRigLocation().Sync(locationRequest);

                if (intSyncCount >= 1)
                {
                    // The Locations table is emptied before the fetch below runs. If that fetch
                    // throws or returns an empty list, the table stays empty until the next fetch.
                    // This only happens when the upload reports at least one synced row.
                    new Locations().Clear();

                    var response = new Locations().Fetch(FetchDataParam.rigId, 1, 10000);

                    // A null LocationList throws here.
                    if (response.LocationList.Count > 0)
                    {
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

            string query = "SELECT ItemTypeId FROM Item_Type_Manufacturer WHERE SyncId = @ManufacturerId";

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

            return itemTypeIds;


        }

        /// <summary>
        /// Returns the CategoryId values linked to a local item type id, or an empty list when none
        /// are. It opens its own connection per call.
        /// </summary>
        public List<int> GetCategoryIdsByLocalItemTypeId(int localItemTypeId)
        {
            List<int> categoryIds = new List<int>();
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

            return categoryIds;
        }

        /// <summary>
        /// Reads every ItemType row flagged IsUpdated = 1 into models, or returns an empty list
        /// when there are none.
        /// </summary>
        public List<ItemTypeModel> GetUnsyncedItemTypes()
        {
            List<ItemTypeModel> unsyncedItemTypes = new List<ItemTypeModel>();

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

                            unsyncedItemTypes.Add(unsyncedItemType);
                        }
                    }
                }
            }

            return unsyncedItemTypes;
        }

        public void FetchData()
        {
            // Only one fetch runs at a time. The flag is set below and reset in the finally of the
            // background task.
            if (FetchDataParam.isFetchInProgress)
            {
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
            FetchDataParam.isFetchInProgress = true;
            progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.StatusText = "Preparing fetch...";
            progressBar.IsCancelVisible = true;
            progressBar.IsCancelEnabled = true;
            progressBar.CancelRequested += RequestFetchCancellation;
            progressBar.Show();
            progressBar.Start();
            progressBar.ShowInternetWarning = true;
            

            // The fetch runs on a pool thread. The completion summary is sent to the UI thread
            // through the dispatcher.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // A session id of zero or below means no session exists yet. One is created and
                // written back to FetchDataParam so that a later resume reuses it.
                int fetchSessionId = FetchDataParam.fetchSessionId;
                string currentFetchStage = "Starting fetch";

                _activeFetchSessionId = fetchSessionId;
                _activeFetchStage = currentFetchStage;
                ResetFetchErrorLog();

                try
                {
                    // The table is ensured before any session call below uses it.
                    _fetchSessionDAL.EnsureTable();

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

                    FetchStep startStep = GetStartFetchStep();
                    bool isResumeFetch = FetchDataParam.resumeFetchFromStep;
                    bool dataFillEnabled = true;
                    // Integer division by the number of ordered steps truncates. If that list held
                    // 37 steps, each would get 2, adding up to 74 rather than 100. An empty list
                    // throws DivideByZeroException, which lands in the general catch below.
                    int progressPerItem = 100 / LiftingGear_Windows.Models.FetchStepHelper.GetOrderedSteps().Count;
                    // A resumed run starts the progress count at 5 instead of 0.
                    int currentProgress = isResumeFetch ? 5 : 0;

                    if (!isResumeFetch)
                    {
                        // This check runs ahead of ClearAllFetchData. If it throws, the general
                        // catch runs before any local data has been cleared, so keep it first.
                        VerifyApiBeforeClearingLocalData(fetchSessionId, ref currentFetchStage);

                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Clearing existing local data before fetch", 0, 0, 0);
                        // This is the last cancellation check before the clear. A cancel here
                        // leaves local data untouched.
                        ThrowIfFetchCancellationRequested();
                        ClearAllFetchData();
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
                        ThrowIfFetchCancellationRequested();
                        // The resume point is recorded in the session before the stage text is
                        // updated.
                        _fetchSessionDAL.ResumeFromStep(
                            fetchSessionId,
                            startStep,
                            "Resuming fetch from " + LiftingGear_Windows.Models.FetchStepHelper.GetDisplayName(startStep));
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
                        () => new LiftingGear_Windows.DAL.SubCategory().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.CorrectiveActionStatus,
                        "Fetching Corrective Action Status",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.CorrectiveActionStatus().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.InspectionResultOptions,
                        "Fetching Inspection Result Options",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.InspectionResultOption().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Rigs,
                        "Fetching Rigs",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.Rigs().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.JobEquipment,
                        "Fetching Job Equipment",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.JobContainerEquipment().Fetch(1, 10000, FetchDataParam.clientId, FetchDataParam.rigId));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Jobs,
                        "Fetching Jobs",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.Jobs().Fetch(1, 10000, FetchDataParam.clientId, FetchDataParam.rigId));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Clients,
                        "Fetching Clients",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.Clients().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.InspectionUnits,
                        "Fetching Inspection Units",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.InspectionUnit().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.CategoryTypes,
                        "Fetching Category Types",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.CategoryType().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Categories,
                        "Fetching Categories",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.Category().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.ItemTypes,
                        "Fetching Item Types",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.ItemType().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.ItemTypeCategories,
                        "Fetching Item Type Categories",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.ItemTypeCategory().GetAllAsync());

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.InspectionPrompts,
                        "Fetching Inspection Prompts",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.InspectionPrompt().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Criticality,
                        "Fetching Criticality List",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.Criticality().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Sections,
                        "Fetching Sections",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.Sections().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Manufacturers,
                        "Fetching Manufacturers",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.Manufacturer().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.ItemTypeManufacturers,
                        "Fetching Item Type Manufacturers",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.ItemTypeManufacturer().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.PipeDetails,
                        "Fetching Pipe Details",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.PipeDetail().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.PipeInspectionTools,
                        "Fetching Pipe Inspection Tools",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.PipeInspectionTool().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.StandardTypes,
                        "Fetching Standard Types",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.StandardType().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Standards,
                        "Fetching Standards",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.Standard().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Inspectors,
                        "Fetching Inspectors and Job Inspectors",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            new LiftingGear_Windows.DAL.Inspectors().Fetch(1, 10000);
                            new LiftingGear_Windows.DAL.JobInspectors().Fetch(1, 10000, FetchDataParam.clientId, FetchDataParam.rigId);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.AssetInventory,
                        "Fetching Asset Inventory",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.AssetInventory().Fetch(FetchDataParam.rigId));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.RACategory,
                        "Fetching RA Category",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.RACategory().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.RAEquipType,
                        "Fetching RA Equip Type",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.RAEquipType().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.CraneLiftingMedia,
                        "Fetching Crane Lifting Media",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.CraneLiftingMedia().Fetch(FetchDataParam.clientId, FetchDataParam.rigId, 1, 10000));

                    // This is the only step that passes 100000 rather than 10000. It also takes
                    // the job number and client id.
                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.InspectionItems,
                        "Fetching Inspection Items",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.InspectionItem().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo, 1, 100000, FetchDataParam.clientId));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Well,
                        "Fetching Well",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.Package().FetchWell(FetchDataParam.rigId));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.OrganizationSettings,
                        "Fetching Organization Settings",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.OrganizationSetting().Fetch());

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.Locations,
                        "Fetching Locations",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.Locations().Fetch(FetchDataParam.rigId, 1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.DailyMeetings,
                        "Fetching Daily Meetings and Work Scope",
                        startStep,
                        dataFillEnabled,
                        () =>
                        {
                            // One meetings response feeds two tables, meetings and their pictures.
                            // If Fetch returns null, reading MeetingList throws and the step
                            // fails.
                            var dailyMeetingResponse = new LiftingGear_Windows.DAL.DailyMeeting().Fetch(FetchDataParam.clientId, FetchDataParam.rigId, FetchDataParam.jobNo, 1, 10000);
                            new LiftingGear_Windows.DAL.DailyMeeting().BulkInsertUpdate(dailyMeetingResponse.MeetingList);
                            new LiftingGear_Windows.DAL.DailyMeetingPictures().BulkInsertUpdate(dailyMeetingResponse.MeetingPicturesList);

                            var workScopeResponse = new WorkScope().Fetch(FetchDataParam.clientId, FetchDataParam.rigId, FetchDataParam.jobNo, 1, 10000);
                            new LiftingGear_Windows.DAL.WorkScope().BulkInsertUpdate(workScopeResponse.WorkScopeList);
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
                            List<BulkUTMItemResponse> BulkUTMResponses = new LiftingGear_Windows.DAL.UTMInspection().FetchUTM(FetchDataParam.rigId, FetchDataParam.jobNo, "1");

                            // This builds one head record per server response. ClientId and RigId
                            // come from the current fetch parameters, not from the response. A
                            // response whose UTMHeadRecord is null throws here and fails the step.
                            List<UTMInspectionModel> UTMInspections = BulkUTMResponses.ConvertAll(temp => new UTMInspectionModel
                            {
                                Classification = temp.UTMHeadRecord.Classification,
                                ClassificationDate = temp.UTMHeadRecord.ClassificationDate,
                                ClassificationType = temp.UTMHeadRecord.ClassificationType,
                                CreatedBy = temp.UTMHeadRecord.CreatedBy,
                                CreatedOn = temp.UTMHeadRecord.CreatedOn,
                                ModifiedOn = temp.UTMHeadRecord.ModifiedOn,
                                InspectionId = temp.UTMHeadRecord.InspectionId,
                                IsDeleted = temp.UTMHeadRecord.IsDeleted,
                                IsUpdated = temp.UTMHeadRecord.IsUpdated,
                                LTIRCJob = temp.UTMHeadRecord.LTIRCJob,
                                SyncId = temp.UTMHeadRecord.SyncId,
                                ResultReading = temp.UTMHeadRecord.ResultReading,
                                ResultReading2 = temp.UTMHeadRecord.ResultReading2,
                                ResultReading3 = temp.UTMHeadRecord.ResultReading3,
                                ResultReading4 = temp.UTMHeadRecord.ResultReading4,
                                ResultReading5 = temp.UTMHeadRecord.ResultReading5,
                                ResultReading6 = temp.UTMHeadRecord.ResultReading6,
                                ClientId = FetchDataParam.clientId,
                                RigId = FetchDataParam.rigId,
                                ModifiedBy = temp.UTMHeadRecord.ModifiedBy,
                                JobNo = temp.UTMHeadRecord.JobNo,
                                UTM = temp.UTM,
                                Pipe_Thickness = temp.Pipe_Thickness
                            });

                            // Heads are written before the items below.
                            new LiftingGear_Windows.DAL.UTMInspection().BulkInsertUpdate(UTMInspections);

                            // Each response also carries one UTMItems record. A null UTMItems
                            // throws here and fails the step.
                            var UTMItems = BulkUTMResponses
                                .ConvertAll(temp => new UTMModel
                                {
                                    CMLNumber = temp.UTMItems.CMLNumber,
                                    CreatedBy = temp.UTMItems.CreatedBy,
                                    CreatedOn = temp.UTMItems.CreatedOn,
                                    ModifiedOn = temp.UTMItems.ModifiedOn,
                                    IsUpdated = temp.UTMItems.IsUpdated,
                                    IsDeleted = temp.UTMItems.IsDeleted,
                                    HitPoint = temp.UTMItems.HitPoint,
                                    UTMHeadId = temp.UTMItems.UTMHeadId,
                                    ModifiedBy = temp.UTMItems.ModifiedBy,
                                    InspectionItemReading = temp.UTMItems.InspectionItemReading,
                                    SyncId = temp.UTMItems.SyncId,
                                    UTMId = temp.UTMItems.UTMId,
                                    AllowedTML = temp.UTMItems.AllowedTML,
                                    Qty = temp.UTMItems.Qty
                                })
                                .FindAll(x => x != null);

                            // When the server returned no UTM responses, nothing is written and
                            // UpdateMissingSuperiors is not called.
                            if (UTMItems.Count > 0)
                            {
                                new LiftingGear_Windows.DAL.UTMItems().BulkInsertUpdate(UTMItems);
                                new LiftingGear_Windows.DAL.UTMInspection().UpdateMissingSuperiors();
                            }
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
                            new SOP().Fetch(FetchDataParam.organizationId, 1, 10000);
                            new ReportingOfficeOption().Fetch(FetchDataParam.organizationId, 1, 10000);
                        });

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.IRATAHours,
                        "Fetching IRATA Hours",
                        startStep,
                        dataFillEnabled,
                        () => new IRATAHours().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo, 1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.InternalRigLocations,
                        "Fetching Internal Rig Locations",
                        startStep,
                        dataFillEnabled,
                        () => new InternalRigLocation().Fetch(1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.HelicopterTypes,
                        "Fetching Helicopter Types",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.HelicopterType().Fetch(FetchDataParam.rigId, 1, 10000));

                    RunFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        FetchStep.HelideckItems,
                        "Fetching Helideck Inspections",
                        startStep,
                        dataFillEnabled,
                        () => new LiftingGear_Windows.DAL.HLLItemInspection().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo, 1, 10000));

                    // The text depends on the warning count gathered during the steps. A run with
                    // warnings still counts as completed.
                    string completionStatusText = GetFetchWarningCount() > 0 ? "Fetch completed with API warnings" : "Fetch completed successfully";
                    // The selection is saved again once every step has succeeded, as it was after
                    // the clear at the start.
                    PersistFetchDataSelection();
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, completionStatusText, 0, 0, 0);
                    CompleteFetchSession(fetchSessionId);
                    // The progress window closes before the summary is shown.
                    CloseProgressBarSafely();



                    // Dispatcher.Invoke waits until ShowFetchCompletionSummary returns, so
                    // OnCompleted is raised only after that.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {

                        ShowFetchCompletionSummary();

                    });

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
                        CommonMethods.LogError(sessionEx.Message, "DataProcessor.FetchData.CancelSession", false);
                    }

                    CloseProgressBarSafely();
                    InformUI("Fetch was cancelled. You can resume it later from the last saved checkpoint.", false);
                    OnCancelled?.Invoke(null, null);
                }
                catch (Exception ex)
                {
                    // The session is marked failed with the stage reached when the exception was
                    // thrown. Neither OnCompleted nor OnCancelled is raised on this path.
                    FailFetchSession(fetchSessionId, currentFetchStage, ex);

                    CloseProgressBarSafely();


                    MessageBox.Show(ex.Message);
                    if (ex.InnerException != null) MessageBox.Show(ex.InnerException.Message);
                }
                finally
                {
                    // This runs on every outcome, so the in-progress flag cannot block a later
                    // FetchData. FetchDataParam.fetchSessionId is not reset here, so the next run
                    // picks up the same session instead of starting a new one.
                    FetchDataParam.isFetchInProgress = false;
                    _isFetchCancellationRequested = false;
                    _activeFetchSessionId = 0;
                    _activeFetchStage = string.Empty;
                }
            });
        }

    }
}
