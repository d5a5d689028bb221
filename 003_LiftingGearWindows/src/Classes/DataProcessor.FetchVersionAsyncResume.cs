/*
 * Runs one full pull of server data into the local store as a tracked fetch session. It opens or
 * resumes a session record, may empty the synced tables, then goes through a fixed sequence of
 * data groups. Each group is guarded by a sync flag and, in most cases, by the session's last
 * successful stage. Each group is a lambda handed to ExecuteFetchStepAsync that calls the API
 * through ExecuteFetchStep, bulk-saves the result and posts a count alert on the UI thread. Every
 * lambda captures the same currentFetchStage, currentProgress and fetchSessionId locals. The run
 * ends with the inspection template sync and a Completed, Cancelled or Failed session status.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using NLog;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : LiftingGear_Windows.ViewModels.BaseViewModel
    {
        /// <summary>
        /// Pulls each enabled data group from the server into the local database in a fixed order,
        /// recording stage and page checkpoints in a fetch session so an interrupted run can
        /// resume. isHardFetch clears synced tables first, but only on a fresh run outside
        /// DORVERIXTracks.
        /// </summary>
        public async Task FetchData(bool isLoader, bool isHardFetch = true)
        {
            // Progress counters shared by every stage lambda below. currentProgress grows by
            // halves or whole steps of progressPerItem after each call and save. On Inspection
            // Items pages it is combined with a page-based figure through Math.Max, so it is never
            // lowered there.
            int currentProgress = 0;
            int progressPerItem = 0;
            // Running stage counter, passed by ref to every UpdateFetchSessionStage,
            // ExecuteFetchStepAsync and ExecuteFetchStep call. Whatever value those calls leave
            // behind is written into the final Completed, Cancelled or Failed status.
            int currentFetchStage = 0;
            // Starts as the requested resume id. If something throws before CreateSession, the
            // outer catch can still mark that session Failed. CreateSession later replaces it with
            // the id it returns.
            string fetchSessionId = ResumeSessionId;
            // A resume needs both a resume request and a non-blank id. A request with a blank id
            // runs as a fresh fetch, so the hard-fetch cleanup below can still run for it.
            bool isResumeSession = IsResumeRequested && !string.IsNullOrWhiteSpace(ResumeSessionId);
            try
            {
                // The role model taken from this lookup decides the role string below. A null
                // user, or a user without APIRoles, sends the code to the fallback branch.
                var executingUser = _authorizationsDAL.GetUserRoleAndAuthorizations();
                var executingUserRoleModel = executingUser != null ? executingUser.APIRoles : null;
                var executingUsername = executingUser?.UserName;
                // An explicit value held by ApiHelper wins. Only when it has no value is the
                // company-user status worked out from the API client's tenant and the user's type,
                // each passed as null when its source is missing.
                var explicitCompanyUser = ApiHelper.IsDORVERIXCompanyUser;
                var isDORVERIXCompanyUser = explicitCompanyUser.HasValue
                    ? explicitCompanyUser.Value
                    : LiftingGear_Windows.Windows.LogInWindow.IsDORVERIXCompanyUserForClient(
                        ApiHelper.APIClient != null ? ApiHelper.APIClient.Tenant : null,
                        executingUser != null ? executingUser.UserType : null);
                string ExecutingRoles;
                string ExecutingUsername;
                Boolean IsDORVERIXCompanyUser;
                // Without a role model the role string is "PIT", which never equals "LICF". In
                // that case the RA Category and RA Equip Type group further down is always
                // skipped.
                if (executingUserRoleModel == null)
                {
                    ExecutingRoles = "PIT";
                    IsDORVERIXCompanyUser = false;
                    ExecutingUsername = null;
                }
                else
                {
                    ExecutingRoles = executingUserRoleModel.Role;
                    IsDORVERIXCompanyUser = isDORVERIXCompanyUser;
                    ExecutingUsername = executingUsername;
                }
                if (isLoader)
                {
                    currentProgress = 0;
                }
                try
                {
                    // Reset at the start of every run, before a session exists and before any
                    // cancellation check in the Inspection Items page loop can be reached.
                    IsFetchCancellationRequested = false;
                    // CreateSession receives the sync mode and the resume flag. The id it returns
                    // replaces the requested one, so every later status write and every stage
                    // lambda targets this returned id.
                    _fetchSessionId = _fetchSessionDAL.CreateSession(_isSync, isResumeSession);
                    fetchSessionId = _fetchSessionId;
                    // A resumed session is only set back to InProgress with the stage counter
                    // still at 0. A fresh session instead records a "Preparing sync setup" stage
                    // through UpdateFetchSessionStage, which gets currentFetchStage by ref.
                    if (isResumeSession)
                    {
                        _fetchSessionDAL.UpdateStatus(_fetchSessionId, (int)FetchSessionStatus.InProgress, currentFetchStage, "Resuming previously interrupted fetch", false);
                    }
                    else
                    {
                        UpdateFetchSessionStage(_fetchSessionId, ref currentFetchStage, "Preparing sync setup", 0, 0, 0);
                    }
                    bool hardFetchCleanupCompleted = false;

                    // ── Hard Fetch cleanup: clear all synced data tables so this is a true full refresh ──────
                    if (isHardFetch && !IsDORVERIXTracks && !isResumeSession)
                    {
                        try
                        {
                            UpdateFetchSessionStage(_fetchSessionId, ref currentFetchStage, "Hard Fetch: clearing existing local data (excluding inspection templates)", 0, 0, 0);
                            // Clear in FK-safe order (children before parents).
                            // NOTE: Inspections Templates are intentionally preserved.
                            string[] tablesToClear = {
                                "YoungInspectionAns",
                                "YoungInspectionPAQs",
                                "YoungInspectionAnsAttachments",
                                "YoungInspectionActionAttachments",
                                "YoungInspectionMedia",
                                "YoungInspectionActions",
                                "YoungInspectionHeaders",
                                "SOPJobTemplateMaps",
                                "SOPs",
                                "4A_ContainerEquipmentTypeMaps",
                                "4A_Container",
                                "4A_EquipmentReference",
                                "EquipmentType",
                                "ContainerType",
                                "TestType",
                                "EquipmentCategory",
                                "EquipmentStatus",
                                "EquipmentClassification",
                                "ConditionStatus",
                                "InspectionItemTests",
                                "InspectionItemAttachments",
                                "InspectionItemResult",
                                "InspectionItemResultAttachments",
                                "CorrectiveActionAttachments",
                                "CorrectiveActionItample1",
                                "CorrectiveAction",
                                "DailyMeetingPictures",
                                "DailyMeetings",
                                "InspectionItem",
                                "PipeInspectionTool",
                                "StandardType",
                                "Standards",
                                "RigLocation",
                                "InternalRigLocation",
                                "HeliDeckInspectors",
                                "JobInspectors",
                                "InspIRATAExp",
                                "WorkScope",
                            };
                            // Each table is cleared on its own. A table that cannot be cleared is
                            // logged by name, and the loop goes on to the next entry in the list,
                            // so one failure does not stop the refresh.
                            foreach (var tbl in tablesToClear)
                            {
                                try { _fetchSessionDAL.DeleteAllRows(tbl); }
                                catch (Exception tableEx) { CommonMethods.LogError($"Hard Fetch: could not clear table '{tbl}': {tableEx.Message}"); }
                            }
                            hardFetchCleanupCompleted = true;
                            // Written through LogError even though it reports success, so it ends
                            // up in the same log as the per-table failures above.
                            CommonMethods.LogError("Hard Fetch: local data cleared. Inspection Templates tables were preserved. Inspection Items, results, media, and media-holder attachment rows are now cleared for a child-first refresh.");
                            UpdateFetchSessionStage(_fetchSessionId, ref currentFetchStage, "Hard Fetch cleanup completed", 0, 0, 0);
                        }
                        catch (Exception cleanupEx)
                        {
                            // A failure of the cleanup block as a whole is logged and swallowed.
                            // The fetch then continues with whatever rows remain, relying on the
                            // BulkInsertUpdate calls below to write over existing data.
                            CommonMethods.LogError($"Hard Fetch pre-cleanup failed (non-fatal, continuing fetch): {cleanupEx.Message}");
                        }
                    }

                    // Called after the optional cleanup and before the first stage gate is
                    // evaluated.
                    InitializeResumeStateIfNeeded();

                    // On a resume, the preparation stage is not recorded a second time.
                    if (!isResumeSession)
                    {
                        UpdateFetchSessionStage(_fetchSessionId, ref currentFetchStage, "Preparing AD_TOOL sync tasks", 0, 0, 0);
                    }
                    // Gate pattern used by most groups below. A group runs only when its sync flag
                    // is on and ShouldSkipStage returns false. The second argument is true when
                    // the session's LastSuccessfulStage is at or beyond this group's
                    // FetchStageType value. This group queues three separate fetches, all with
                    // isParallel set: Pipe Inspection Tools, Standard Types and Standards.
                    if (SyncPITTool && !ShouldSkipStage(fetchSessionId, FetchStageState.LastSuccessfulStage >= (int)FetchStageType.SyncPITTool))
                    {
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued PIT fetch", () =>
                        {
                            // The server call runs inside ExecuteFetchStep, so it becomes its own
                            // named stage. A single request, page 1 with size 10000, is made for
                            // this list.
                            PipeInspectionToolListResponse PITResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Pipe Inspection Tools",
                                () => new PipeInspectionTool().Fetch("", 1, 10000));
                            // Each group splits its progress into two halves, one after the API
                            // call and one after saving. Both halves are added even when the
                            // server returned nothing.
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                            // Saving and the alert happen only for a non-empty list. The alert
                            // reads saved rows over the server's TotalRecords, for example
                            // 120/120, or 118/120 when BulkInsertUpdate reports fewer rows.
                            if (PITResponse.PipeInspectionToolList.Count > 0)
                            {
                                int TotalFetchedPITs = new PipeInspectionTool().BulkInsertUpdate(PITResponse.PipeInspectionToolList);
                                // Dispatcher.Invoke runs the alert on the WPF UI thread and blocks
                                // this lambda until it has been shown.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(TotalFetchedPITs + "/" + PITResponse.TotalRecords + " Pipe Inspection Tools Saved Successfully.", ShowAlerts: true);
                                });
                            }
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                        }, isParallel: true);

                        // Standard Types follow the same fetch, half-progress, save and alert
                        // sequence as Pipe Inspection Tools, with their own stage name.
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued Standard Types fetch", () =>
                        {
                            StandardTypesListResponse standardTypeResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Standard Types",
                                () => new StandardType().Fetch(1, 10000, 0, null, ""));
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                            if (standardTypeResponse.StandardTypes.Count > 0)
                            {
                                int TotalFetchedPITs = new StandardType().BulkInsertUpdate(standardTypeResponse.StandardTypes);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(TotalFetchedPITs + "/" + standardTypeResponse.TotalRecords + " Standard Types Saved Successfully.", ShowAlerts: true);
                                });
                            }
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                        }, isParallel: true);

                        // Standards are requested with the same page, size and filter arguments as
                        // Standard Types.
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued Standards fetch", () =>
                        {
                            StandardsListResponse standardResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Standards",
                                () => new Standards().Fetch(1, 10000, 0, null, ""));
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                            if (standardResponse.Standards.Count > 0)
                            {
                                int TotalFetchedPITs = new Standards().BulkInsertUpdate(standardResponse.Standards);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(TotalFetchedPITs + "/" + standardResponse.TotalRecords + " Standards Saved Successfully.", ShowAlerts: true);
                                });
                            }
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                        }, isParallel: true);
                    }
                    // Inspectors are requested for FetchDataParam.jobNo, and this group adds two
                    // half-steps of progress in total.
                    if (SyncInspectors && !ShouldSkipStage(fetchSessionId, FetchStageState.LastSuccessfulStage >= (int)FetchStageType.SyncInspectors))
                    {
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued Inspectors fetch", () =>
                        {
                            var inspResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspectors",
                                () => new Inspector().Fetch(LiftingGear_Windows.Models.FetchDataParam.jobNo, 1, 10000));
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                            if (inspResponse.inspectorList.Count > 0)
                            {
                                int TotalFetchedInspectors = new Inspector().BulkInsertUpdate(inspResponse.inspectorList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(TotalFetchedInspectors + "/" + inspResponse.TotalRecords + " Inspectors Saved Successfully.", ShowAlerts: true);
                                });
                            }
                            // The job-specific Job Inspectors list is only requested for a jobNo
                            // above 0. It is recorded as its own stage but adds no progress of its
                            // own.
                            if (LiftingGear_Windows.Models.FetchDataParam.jobNo > 0)
                            {
                                var jinspResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Job Inspectors",
                                    () => new JobInspector().Fetch(LiftingGear_Windows.Models.FetchDataParam.rigId, LiftingGear_Windows.Models.FetchDataParam.jobNo, 1, 10000));
                                if (jinspResponse.JobInspectorList.Count > 0)
                                {
                                    int TotalFetchedInspectors = new JobInspector().BulkInsertUpdate(jinspResponse.JobInspectorList);
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        new Alerts().ShowNotification(TotalFetchedInspectors + "/" + jinspResponse.TotalRecords + " Job Inspectors Saved Successfully.", ShowAlerts: true);
                                    });
                                }
                            }
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                        }, isParallel: true);
                    }
                    // Unlike the groups above, this one checks the returned list for null as well
                    // as for being empty before saving.
                    if (SyncAssetInventory && !ShouldSkipStage(fetchSessionId, FetchStageState.LastSuccessfulStage >= (int)FetchStageType.SyncAssetInventory))
                    {
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued Asset Inventory fetch", () =>
                        {
                            var AssetInvResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Asset Inventory",
                                () => new AssetInventoryDAL().Fetch(1, 10000));
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                            if (AssetInvResponse.AssetInventoryList != null && AssetInvResponse.AssetInventoryList.Count > 0)
                            {
                                int TotalAssetInv = new AssetInventoryDAL().BulkInsertUpdate(AssetInvResponse.AssetInventoryList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(TotalAssetInv + "/" + AssetInvResponse.TotalRecords + " Asset Inventory Saved Successfully.", ShowAlerts: true);
                                });
                            }
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                        }, isParallel: true);

                    }
                    // Besides its flag, this group needs the role string to be exactly "LICF". It
                    // checks the SyncEquipmentType checkpoint even though it fetches RA Category
                    // and RA Equip Type.
                    if (ExecutingRoles == "LICF" && SyncEquipmentType && !ShouldSkipStage(fetchSessionId, FetchStageState.LastSuccessfulStage >= (int)FetchStageType.SyncEquipmentType))
                    {
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued RA Category fetch", () =>
                        {
                            var RACategoryResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching RA Category",
                                () => new RACategoryDAL().Fetch(1, 10000));
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                            if (RACategoryResponse.RACategories != null && RACategoryResponse.RACategories.Count > 0)
                            {
                                int TotalFetchedRACategory = new RACategoryDAL().BulkInsertUpdate(RACategoryResponse.RACategories);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Here the denominator is the returned list's own count, not
                                    // TotalRecords, so the alert reads saved over received, for
                                    // example 40/40.
                                    new Alerts().ShowNotification(TotalFetchedRACategory + "/" + RACategoryResponse.RACategories.Count + " RACategory Records Saved Successfully.", ShowAlerts: true);
                                });
                            }
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                        }, isParallel: true);

                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued RA Equip Type fetch", () =>
                        {
                            var raEquipTypeResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching RA Equip Type",
                                () => new RAEquipTypeDAL().Fetch(1, 10000));
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                            // The ?. also covers a null response, not only a null list, before the
                            // count is read.
                            if (raEquipTypeResponse?.RAEquipTypes != null && raEquipTypeResponse.RAEquipTypes.Count > 0)
                            {
                                int TotalFetchedRAEquipType = new RAEquipTypeDAL().BulkInsertUpdate(raEquipTypeResponse.RAEquipTypes);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(TotalFetchedRAEquipType + "/" + raEquipTypeResponse.RAEquipTypes.Count + " RA Equip Type Records Saved Successfully.", ShowAlerts: true);
                                });
                            }
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                        }, isParallel: true);
                    }
                    // Gated by the SyncInspectionItems checkpoint, the same one the Inspection
                    // Items group uses. On a resume past that stage, both are skipped together.
                    if (SyncLifitingMedia && !ShouldSkipStage(fetchSessionId, FetchStageState.LastSuccessfulStage >= (int)FetchStageType.SyncInspectionItems))
                    {
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued Crane Lifting Media fetch", () =>
                        {
                            // The standalone media fetch is optional. Any exception inside this
                            // try, including one raised through ExecuteFetchStep, is caught below.
                            // The last API error held by ApiHelper is then cleared, the skip is
                            // logged and recorded as a stage, and the fetch goes on.
                            try
                            {
                                var CraneLifingResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Crane Lifting Media",
                                    () => new CraneLifingMediaDAL().Fetch(1, 10000));
                                currentProgress = currentProgress + (progressPerItem / 2);
                                UpdateProgress(currentProgress);
                                if (CraneLifingResponse.CraneLiftingMediaList != null && CraneLifingResponse.CraneLiftingMediaList.Count > 0)
                                {
                                    int TotalCraneMedia = new CraneLifingMediaDAL().BulkInsertUpdate(CraneLifingResponse.CraneLiftingMediaList);
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        new Alerts().ShowNotification(TotalCraneMedia + "/" + CraneLifingResponse.TotalRecords + " Crane Lifting Media Saved Successfully.", ShowAlerts: true);
                                    });
                                }
                            }
                            catch (Exception craneEx)
                            {
                                ApiHelper.ClearLastApiError();
                                CommonMethods.LogError($"Optional standalone Crane Lifting Media fetch skipped. The records will be loaded from Inspection Items. Error: {craneEx.Message}", "DataProcessor.FetchData.CraneLiftingMedia", false);
                                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Skipping standalone Crane Lifting Media fetch", 0, 0, 0);
                            }
                            // This second half of the progress is added whether the media fetch
                            // succeeded or was skipped.
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                        }, isParallel: false);
                    }

                    // Runs with isParallel false and pages through the list, so each saved page
                    // becomes its own resume checkpoint.
                    if (SyncInspectionItems && !ShouldSkipStage(fetchSessionId, FetchStageState.LastSuccessfulStage >= (int)FetchStageType.SyncInspectionItems))
                    {
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued Inspection Items fetch", () =>
                        {
                            // The start page comes from the resume helpers. On a resumed
                            // Inspection Items run, the last saved page and the total page count
                            // are read from FetchDataParam. Otherwise both start at 0, meaning
                            // nothing is saved yet and the total is unknown.
                            var startPage = GetInspectionItemsStartPage();
                            var pageSize = InspectionItemsFetchPageSize;
                            var LastSuccessfulPageInSession = IsInspectionItemsResumeRequested() ? LiftingGear_Windows.Models.FetchDataParam.resumeInspectionItemsLastSuccessfulPage : 0;
                            var expectedTotalPagesInSession = IsInspectionItemsResumeRequested() ? LiftingGear_Windows.Models.FetchDataParam.resumeInspectionItemsTotalPages : 0;
                            int InspectionItemsTotalFetched = 0;
                            int TotalItemsFetched = 0, TotalItemPicturesFetched = 0, TotalOtherRecordsFetched = 0;
                            int TotalResultsFetched = 0;
                            int TotalCorActionsFetched = 0, TotalCorActionPicsFetched = 0;
                            int TotalCraneLiftingMedia = 0;
                            // Marks the session resumable while pages are being saved. It is
                            // switched off again only after the last page is stored. The cancel
                            // and failure handlers switch it back on.
                            _fetchSessionDAL.UpdateResumeSupport(fetchSessionId, true);
                            if (IsInspectionItemsResumeRequested())
                            {
                                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage,
                                    $"Resuming Inspection Items from page {startPage}",
                                    startPage, expectedTotalPagesInSession, LastSuccessfulPageInSession);
                            }

                            // When the total is unknown, lastPage equals startPage, so the loop
                            // runs at least once and the first response sets the real bound.
                            // Example: startPage 1 with no stored total gives lastPage 1. After
                            // page 1 reports its total, lastPage is raised, and the for condition
                            // sees the new bound on its next check.
                            int lastPage = expectedTotalPagesInSession > 0 ? expectedTotalPagesInSession : startPage;
                            for (int i = startPage; i <= lastPage; i++)
                            {
                                // Cancellation is checked before each request, after the page
                                // count is settled and after each save. A cancel therefore stops
                                // the loop at the next of these points.
                                ThrowIfFetchCancellationRequested();

                                // If this call throws, the checkpoint updates further down are not
                                // reached, so LastSuccessfulPageInSession still names the previous
                                // page.
                                BulkItemsListResponse response = FetchInspectionItemsPageOrThrow(
                                    fetchSessionId, ref currentFetchStage, i, pageSize,
                                    expectedTotalPagesInSession, LastSuccessfulPageInSession);

                                // A response with TotalRecords of 0 keeps the earlier total, so a
                                // later empty page does not zero the figure used in the final
                                // alert.
                                if (response.TotalRecords > 0)
                                    InspectionItemsTotalFetched = response.TotalRecords;

                                // The total page count is worked out once, from the first
                                // response's TotalRecords and the page size. A result of 0 or
                                // less, as with no records at all, is forced to 1, so the count
                                // never drops below one page.
                                if (expectedTotalPagesInSession <= 0)
                                {
                                    expectedTotalPagesInSession = CalculateTotalPages(InspectionItemsTotalFetched, pageSize);
                                    if (expectedTotalPagesInSession <= 0) expectedTotalPagesInSession = 1;
                                    lastPage = expectedTotalPagesInSession;
                                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage,
                                        "Inspection Items total pages calculated",
                                        i, expectedTotalPagesInSession, LastSuccessfulPageInSession);
                                }

                                ThrowIfFetchCancellationRequested();

                                // Saves everything this page carries and adds to the seven running
                                // totals by ref. Those totals feed the summary alerts after the
                                // loop.
                                SaveInspectionItemsPage(fetchSessionId, ref currentFetchStage, i, expectedTotalPagesInSession,
                                    LastSuccessfulPageInSession, response,
                                    ref TotalItemsFetched, ref TotalItemPicturesFetched, ref TotalOtherRecordsFetched,
                                    ref TotalResultsFetched, ref TotalCorActionsFetched,
                                    ref TotalCorActionPicsFetched, ref TotalCraneLiftingMedia);

                                ThrowIfFetchCancellationRequested();

                                // The checkpoint moves only after the save has returned and the
                                // cancellation check has passed. It is kept in the local, in
                                // FetchDataParam and in the session stage. If the run stops during
                                // a save, that page is fetched again on the next resume.
                                LastSuccessfulPageInSession = i;
                                LiftingGear_Windows.Models.FetchDataParam.resumeInspectionItemsLastSuccessfulPage = LastSuccessfulPageInSession;

                                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage,
                                    $"Inspection Items page {i} saved successfully",
                                    i, expectedTotalPagesInSession, LastSuccessfulPageInSession);

                                // Pages are mapped onto the 60 to 80 band as 60 + Math.Round(i /
                                // total * 20). With 8 pages, page 1 gives 2.5, which the default
                                // round-to-even makes 2, so 62. Page 4 gives 70 and page 8 gives
                                // 80.
                                if (expectedTotalPagesInSession > 0)
                                {
                                    // Scale progress from 60 → 80 % across all pages
                                    int progressFromPage = 60 + (int)Math.Round((double)i /
                                        expectedTotalPagesInSession * 20);
                                    if (progressFromPage > 80) progressFromPage = 80;
                                    // Math.Max keeps the bar from moving back when earlier groups
                                    // already pushed currentProgress above the page-based value.
                                    currentProgress = Math.Max(currentProgress, progressFromPage);
                                    UpdateProgress(currentProgress);
                                }
                            }

                            // Reached only after the last page was saved without an exception.
                            // Resume support is then switched off and FetchDataParam's resume
                            // values are reset.
                            _fetchSessionDAL.UpdateResumeSupport(fetchSessionId, false);
                            LiftingGear_Windows.Models.FetchDataParam.ResetFetchResumeState();
                            // One summary alert per kind of record, shown after all pages. Only
                            // the Inspection Items line compares its count against a server total.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification(TotalItemsFetched + "/" + InspectionItemsTotalFetched + " Inspection Items Fetched Successfully.", ShowAlerts: true);
                                new Alerts().ShowNotification(TotalItemPicturesFetched + " Item Pictures Fetched Successfully.", ShowAlerts: true);
                                new Alerts().ShowNotification(TotalResultsFetched + " Inspection Results Fetched Successfully.", ShowAlerts: true);
                                new Alerts().ShowNotification(TotalOtherRecordsFetched + " Container Equipment Fetched Successfully.", ShowAlerts: true);
                                new Alerts().ShowNotification(TotalCorActionsFetched + " Corrective Actions Fetched Successfully.", ShowAlerts: true);
                                new Alerts().ShowNotification(TotalCorActionPicsFetched + " Corrective Action Pictures Fetched Successfully.", ShowAlerts: true);
                                new Alerts().ShowNotification(TotalCraneLiftingMedia + " Crane Lifting Media Fetched Successfully.", ShowAlerts: true);
                            });
                        }, isParallel: false);
                    }
                    // Organization Settings are mandatory. ExecuteCriticalFetchStep is used, and
                    // an empty list or a missing first entry throws instead of being skipped. Each
                    // progress update here adds a full progressPerItem rather than half.
                    if (SyncOrganization && !ShouldSkipStage(fetchSessionId, FetchStageState.LastSuccessfulStage >= (int)FetchStageType.SyncOrganization))
                    {
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued Organization Settings fetch", () =>
                        {
                            var orgResponse = ExecuteCriticalFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Organization Settings",
                                () => new OrganizationSetting().Fetch());
                            currentProgress = currentProgress + (progressPerItem);
                            UpdateProgress(currentProgress);
                            if ((orgResponse?.OrganizationSettings?.Count ?? 0) <= 0)
                            {
                                throw new Exception("Organization Settings API returned no data. Helideck screens require organization settings after Fetch.");
                            }

                            int TotalFetchedOrg = new OrganizationSetting().BulkInsertUpdate(orgResponse.OrganizationSettings);
                            // Only the first returned entry becomes Globals.CurrentOrganization.
                            // All entries were already passed to BulkInsertUpdate.
                            Globals.CurrentOrganization = orgResponse.OrganizationSettings.FirstOrDefault();
                            if (Globals.CurrentOrganization == null)
                            {
                                throw new Exception("Organization Settings could not be loaded into the app after Fetch.");
                            }

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification(TotalFetchedOrg + "/" + orgResponse.TotalRecords + " Organization Settings Saved Successfully.", ShowAlerts: true);
                            });
                            currentProgress = currentProgress + (progressPerItem);
                            UpdateProgress(currentProgress);
                        }, isParallel: false);
                    }
                    if (SyncLocations && !ShouldSkipStage(fetchSessionId, FetchStageState.LastSuccessfulStage >= (int)FetchStageType.SyncLocations))
                    {
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued Locations fetch", () =>
                        {
                            // Locations are filtered by FetchDataParam.rigId, and both progress
                            // increments use the full progressPerItem.
                            var locResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Locations",
                                () => new Locations().Fetch(LiftingGear_Windows.Models.FetchDataParam.rigId, 1, 10000));
                            currentProgress = currentProgress + (progressPerItem);
                            UpdateProgress(currentProgress);
                            if (locResponse?.LocationList != null && locResponse.LocationList.Count > 0)
                            {
                                int TotalFetchedLoc = new Locations().BulkInsertUpdate(locResponse.LocationList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(TotalFetchedLoc + "/" + locResponse.TotalRecords + " Locations Fetched Successfully.", ShowAlerts: true);
                                });
                            }
                            currentProgress = currentProgress + (progressPerItem);
                            UpdateProgress(currentProgress);
                        }, isParallel: false);
                    }
                    // Gated by the SyncProjectWorkScope flag but checkpointed as
                    // SyncProjectPlanning. It covers Daily Meetings, their pictures and the work
                    // scope for FetchDataParam.jobNo.
                    if (SyncProjectWorkScope && !ShouldSkipStage(fetchSessionId, FetchStageState.LastSuccessfulStage >= (int)FetchStageType.SyncProjectPlanning))
                    {
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued Project Planning fetch", () =>
                        {
                            // Meetings are requested newest first by CreatedOn. A null response or
                            // null list is turned into an empty list, so the counts below still
                            // work.
                            var dailyMResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Daily Meetings",
                                () => new DailyMeetingDAL().Fetch(LiftingGear_Windows.Models.FetchDataParam.jobNo, 1, 10000, null, "CreatedOn", "DESC"));
                            List<DailyMeetingPicturesModel> dailyMeetingPics = new List<DailyMeetingPicturesModel>();
                            List<DailyMeetingModel> dailyMeetings = dailyMResponse != null && dailyMResponse.DailyMeetingList != null ? dailyMResponse.DailyMeetingList : new List<DailyMeetingModel>();
                            currentProgress = currentProgress + (progressPerItem);
                            UpdateProgress(currentProgress);
                            if (dailyMeetings.Count > 0)
                            {
                                // Pictures arrive nested inside each meeting. They are flattened
                                // into one list so they can be saved separately after the
                                // meetings; meetings without pictures add nothing.
                                foreach (DailyMeetingModel daily in dailyMeetings)
                                {
                                    if (daily.DailyMeetingPictures != null)
                                    {
                                        dailyMeetingPics.AddRange(daily.DailyMeetingPictures);
                                    }
                                }
                                // Local rows matching the fetched meetings and pictures are
                                // removed first. The meetings are then saved through
                                // SaveListInBatches with a batch size of 250, and the returned
                                // total is shown in the alert.
                                RemoveExistingDailyMeetingData(dailyMeetings, dailyMeetingPics);
                                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Daily Meetings locally", 0, 0, 0);
                                int TotalFetchedDM = SaveListInBatches(dailyMeetings, 250, batch => new DailyMeetingDAL().BulkInsertUpdate(batch));
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(TotalFetchedDM + "/" + dailyMResponse.TotalRecords + " Daily Meetings Fetched Successfully.", ShowAlerts: true);
                                });
                            }
                            currentProgress = currentProgress + (progressPerItem);
                            UpdateProgress(currentProgress);
                            if (dailyMeetingPics != null && dailyMeetingPics.Count > 0)
                            {
                                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Daily Meeting Pictures locally", 0, 0, 0);
                                // Pictures are saved with a smaller batch size of 100, and the
                                // alert compares the saved count with the flattened list's count.
                                int TotalDMPics = SaveListInBatches(dailyMeetingPics, 100, batch => new DailyMeetingPictures().BulkInsertUpdate(batch));
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(TotalDMPics + "/" + dailyMeetingPics.Count + " Daily Meeting Pictures Fetched Successfully.", ShowAlerts: true);
                                });
                            }
                            currentProgress = currentProgress + (progressPerItem);
                            UpdateProgress(currentProgress);
                            // Work scope is fetched even when no meetings came back. When it has
                            // rows, the progress step inside the if is added on top of the
                            // unconditional step after it.
                            var workScopeResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Project Planning Work Scope",
                                () => new WorkScopeDAL().Fetch(LiftingGear_Windows.Models.FetchDataParam.jobNo));
                            if (workScopeResponse != null && workScopeResponse.DailyWorkScopeList != null && workScopeResponse.DailyWorkScopeList.Count > 0)
                            {
                                RemoveExistingWorkScopeData(workScopeResponse.DailyWorkScopeList);
                                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Project Planning Work Scope locally", 0, 0, 0);
                                int TotalDWS = SaveListInBatches(workScopeResponse.DailyWorkScopeList, 250, batch => new WorkScopeDAL().BulkInsertUpdate(batch));
                                currentProgress = currentProgress + (progressPerItem);
                                UpdateProgress(currentProgress);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(TotalDWS + "/" + workScopeResponse.DailyWorkScopeList.Count + " Project Planning (Work Scope) Fetched Successfully.", ShowAlerts: true);
                                });
                            }
                            currentProgress = currentProgress + (progressPerItem);
                            UpdateProgress(currentProgress);
                        }, isParallel: false);

                    }
                    // Under DORVERIXTracks this group still passes its gate and queues its step,
                    // but it adds no progress either.
                    if (SyncSOP && !ShouldSkipStage(fetchSessionId, FetchStageState.LastSuccessfulStage >= (int)FetchStageType.SyncSOP))
                    {
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued SOP fetch", () =>
                        {
                            // For DORVERIXTracks this stage is entered but fetches nothing.
                            if (!IsDORVERIXTracks)
                            {
                                var sopResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching SOP",
                                    () => new SOPDAL().Fetch(LiftingGear_Windows.Models.FetchDataParam.jobNo));
                                currentProgress = currentProgress + (progressPerItem / 2);
                                UpdateProgress(currentProgress);
                                if (sopResponse.sopList != null && sopResponse.sopList.Count > 0)
                                {
                                    int TotalFetchedSOP = new SOPDAL().BulkInsertUpdate(sopResponse.sopList);
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        new Alerts().ShowNotification(TotalFetchedSOP + "/" + sopResponse.TotalRecords + " SOPs Saved Successfully.", ShowAlerts: true);
                                    });
                                }
                                currentProgress = currentProgress + (progressPerItem / 2);
                                UpdateProgress(currentProgress);
                                // Reporting office option sets are fetched in the same group with
                                // a size of 10000. Their saved count is not shown in any alert.
                                var reportingOfficeOptions = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Reporting Office Options",
                                    () => new OptionSetDAL().Fetch(10000));
                                currentProgress = currentProgress + (progressPerItem / 2);
                                UpdateProgress(currentProgress);
                                if (reportingOfficeOptions != null && reportingOfficeOptions.Count > 0)
                                {
                                    int TotalFetchedROO = new OptionSetDAL().BulkInsertUpdate(reportingOfficeOptions);
                                }
                                currentProgress = currentProgress + (progressPerItem / 2);
                                UpdateProgress(currentProgress);
                            }
                        }, isParallel: false);

                    }
                    // This group has no ShouldSkipStage check, so whenever its flag is set it runs
                    // on a resume as well as on a fresh run.
                    if (SyncIRATAHours)
                    {
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued IRATA Hours fetch", () =>
                        {
                            IRATAHoursDAL _iRATAHoursDAL = new IRATAHoursDAL();
                            // Inspectors are read from the local store, not the server. A null
                            // result becomes an empty list, in which case no IRATA requests are
                            // made and only the final progress step is added.
                            List<InspectorModel> _InspectorModelList = new Inspector().Get(null);
                            List<InspectorModel> loggedInInspectors = _InspectorModelList == null ? new List<InspectorModel>() : _InspectorModelList.ToList();
                            foreach (InspectorModel loggedInspector in loggedInInspectors)
                            {
                                // One request per local inspector, keyed by AspNetUserID. Each is
                                // recorded as its own stage named after the inspector, and a full
                                // progressPerItem is added per inspector.
                                var irataHoursResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, $"Fetching IRATA Hours for {loggedInspector.InspectorName}",
                                    () => _iRATAHoursDAL.Fetch(loggedInspector.AspNetUserID));
                                currentProgress = currentProgress + (progressPerItem);
                                UpdateProgress(currentProgress);
                                if (irataHoursResponse != null && irataHoursResponse.InspIRATAExpList != null && irataHoursResponse.InspIRATAExpList.Count > 0)
                                {
                                    // Local IRATA rows matching the fetched ones are removed
                                    // before the new rows are saved in batches of 250.
                                    RemoveExistingIRATAHoursData(irataHoursResponse.InspIRATAExpList);
                                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, $"Saving IRATA Hours for {loggedInspector.InspectorName} locally", 0, 0, 0);
                                    int TotalIRATAHours = SaveListInBatches(irataHoursResponse.InspIRATAExpList, 250, batch => _iRATAHoursDAL.BulkInsertUpdate(batch));
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        new Alerts().ShowNotification(TotalIRATAHours + "/" + irataHoursResponse.InspIRATAExpList.Count + " IRATA Hours of " + loggedInspector.InspectorName + " Saved Successfully.", ShowAlerts: true);
                                    });
                                }

                            }
                            currentProgress = currentProgress + (progressPerItem);
                            UpdateProgress(currentProgress);
                        }, isParallel: false);
                    }
                    if (SyncInternalRigLocations && !ShouldSkipStage(fetchSessionId, FetchStageState.LastSuccessfulStage >= (int)FetchStageType.SyncInternalLocation))
                    {
                        ExecuteFetchStepAsync(_fetchSessionId, ref currentFetchStage, "Queued Internal Rig Locations fetch", () =>
                        {
                            // Internal rig locations are filtered by FetchDataParam.rigId.
                            // Matching local rows are removed before the batched save, as for
                            // IRATA Hours.
                            var internalLocResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Internal Rig Locations",
                                () => new InternalRigLocation().Fetch(LiftingGear_Windows.Models.FetchDataParam.rigId));
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                            if (internalLocResponse != null && internalLocResponse.InternalRigLocationList != null && internalLocResponse.InternalRigLocationList.Count > 0)
                            {
                                RemoveExistingInternalRigLocationData(internalLocResponse.InternalRigLocationList);
                                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Internal Rig Locations locally", 0, 0, 0);
                                int TotalFetchedLoc = SaveListInBatches(internalLocResponse.InternalRigLocationList, 250, batch => new InternalRigLocation().BulkInsertUpdate(batch));
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(TotalFetchedLoc + "/" + internalLocResponse.TotalRecords + " Internal Rig Locations Saved Successfully.", ShowAlerts: true);
                                });
                            }
                            currentProgress = currentProgress + (progressPerItem / 2);
                            UpdateProgress(currentProgress);
                        }, isParallel: false);
                    }

                    // Template sync is outside every stage gate and runs on each run that gets
                    // this far. A failure is logged and rethrown, so it reaches the Failed handler
                    // below, which leaves the session resumable.
                    try
                    {
                        // isUpdateOld follows FetchDataParam.isIspUpdateRequired. The tenant from
                        // ApiHelper.APIClient and the configured custom sheets are passed to
                        // EnsureSynced.
                        var safeTemplatesParam = new FetchTemplatesParam
                        {
                            UserType = ApiHelper.APIClient.Tenant,
                            isUpdateOld = LiftingGear_Windows.Models.FetchDataParam.isIspUpdateRequired
                        };
                        LiftingGear_Windows.Inspections.InspectionTemplateSync.EnsureSynced(
                            safeTemplatesParam, App.CustomSheetTabSetting.CustomSheets);
                    }
                    catch (Exception templateSyncEx)
                    {
                        CommonMethods.LogError($"Safe inspection template exact-nodeNo sync failed before fetch completion: {templateSyncEx.Message}");
                        throw;
                    }
                    // One more progress step is added for the template sync once it returns.
                    currentProgress = currentProgress + progressPerItem;
                    UpdateProgress(currentProgress);

                    // The completion stage is written before the status, and the Completed status
                    // carries the final currentFetchStage value.
                    UpdateFetchSessionStage(_fetchSessionId, ref currentFetchStage, "Fetch completed successfully", currentFetchStage, currentFetchStage, 0);
                    _fetchSessionDAL.UpdateStatus(_fetchSessionId, (int)FetchSessionStatus.Completed, currentFetchStage, "Fetch completed successfully", true);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is treated as resumable: the session is marked Cancelled,
                    // resume support is switched on, and no failure alert is shown.
                    _fetchSessionDAL.UpdateStatus(_fetchSessionId, (int)FetchSessionStatus.Cancelled, currentFetchStage, "Fetch cancelled by user", true);
                    _fetchSessionDAL.UpdateResumeSupport(_fetchSessionId, true);
                }
                catch (Exception ex)
                {
                    // Any other failure from a stage or from the template sync lands here. Resume
                    // support is switched on first. The exception then goes to the diagnostic log,
                    // the Failed status with its message, and the error log.
                    _fetchSessionDAL.UpdateResumeSupport(_fetchSessionId, true);
                    LiftingGear_Windows.FetchDiagnosticLogger.WriteException("DataProcessor", "Fetch failed and was marked resumable", ex);
                    _fetchSessionDAL.UpdateStatus(_fetchSessionId, (int)FetchSessionStatus.Failed, currentFetchStage, "Fetch failed", false, ex.Message);
                    CommonMethods.LogError($"Unhandled fetch failure: {ex.Message}", "DataProcessor.FetchData", true);
                    // The alert is created on the UI thread. The task that is awaited is the one
                    // returned by the async lambda passed to Dispatcher.Invoke.
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        new Alerts().ShowNotification("Fetch could not be completed. Please retry. Media and completed inspections will resume from the last successful checkpoint.", true);
                    });
                }
                finally
                {
                    // Runs after success, cancellation and failure alike, before control leaves
                    // the inner try.
                    ClearFetchProgressSession();
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside the inner try, such as the user and role lookup, or
                // an exception from the inner handlers or the finally. The status is written only
                // when a session id is known; before CreateSession, that is the requested resume
                // id.
                if (!string.IsNullOrWhiteSpace(fetchSessionId))
                {
                    _fetchSessionDAL.UpdateStatus(fetchSessionId, (int)FetchSessionStatus.Failed, currentFetchStage, "Fetch failed", false, ex.Message);
                }
                // Every failure that reaches this handler is logged and shown with the same
                // wording about the client API being unreachable, whatever its actual cause.
                CommonMethods.LogError($"Client API not reachable, Fetch data not possible. Error: {ex.Message}", "DataProcessor.FetchData.Api", false);
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    new Alerts().ShowNotification("Unable to receive Fetched Client data. Please retry once the client API is reachable.", true);
                });
            }
        }
    }
}
