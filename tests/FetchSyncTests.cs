/*
 * Drives the app's fetch and sync paths end to end against the HTTP server of ApiServerFixture and
 * a fresh local SQLite database. The constructor resets the database, points Globals.BASE_URL at
 * the fixture, logs in and sets the static ids that the DAL fetches read. RunFetch walks
 * FetchStepHelper's ordered steps and records each one in a FetchSession row. It sends every step
 * except InspectionItems through the Steps table and pages the items itself. OnServer seeds server
 * records through Post, and the sync tests write local rows and then push them stage by stage.
 * Because the state lives in statics (Globals, FetchDataParam, GetLoginParameter), every test
 * relies on the constructor running first.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Fetch and sync against the stand-in API. DataProcessor, FetchViewModel and MainViewModel open WPF windows
    /// and cannot run under Mono, so the tests make the DAL, session and helper calls that DataProcessor.FetchData
    /// and SyncData make, in their order, on the same data.
    /// </summary>
    public class FetchSyncTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// These ids are passed to every fetch and session call; OtherJob is used only for the rows
        /// that the sync test writes locally.
        /// </summary>
        private const int Client = 1, Rig = 1, Job = 1001, OtherJob = 1002;

        /// <summary>
        /// xUnit creates a new instance for each test, so each test starts from TestDb.Fresh's
        /// empty database. IClassFixture shares one server across the class, so records that one
        /// test posts are still there for later tests.
        /// </summary>
        public FetchSyncTests(ApiServerFixture server)
        {
            TestDb.Fresh();
            // Set on every construction because the failing-step and server-down tests overwrite
            // BASE_URL, and the next test must point back at the fixture.
            Globals.BASE_URL = server.BaseUrl;
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
            // The Rigs, Jobs and Clients steps pass this user id to their Fetch calls.
            GetLoginParameter.UserId = "5f2b7c1e-0001-4a00-9000-000000000001";
            // FetchDataParam is static and is set to the same ids as the constants above.
            FetchDataParam.clientId = Client;
            FetchDataParam.rigId = Rig;
            FetchDataParam.jobNo = Job;
        }

        /// <summary>The helideck steps of FetchData (DataProcessor.Fetch.cs) but the items: each fetches through its DAL and stores what comes back.</summary>
        private static readonly Dictionary<FetchStep, Action> Steps = new Dictionary<FetchStep, Action>
        {
            [FetchStep.SubCategories] = () => new SubCategory().BulkInsertUpdate(new SubCategory().Fetch(1, 10000).SubCategoryList),
            [FetchStep.CorrectiveActionStatus] = () => new CorrectiveActionStatus().BulkInsertUpdate(new CorrectiveActionStatus().Fetch(1, 10000).CorrectiveActionStatuses),
            [FetchStep.InspectionResultOptions] = () => new InspectionResultOption().BulkInsertUpdate(new InspectionResultOption().Fetch(1, 10000).InspectionPromptResultOptForMobileList),
            [FetchStep.Rigs] = () => new Rigs().BulkInsertUpdate(new Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0).Rigs),
            [FetchStep.Jobs] = () => new Jobs().BulkInsertUpdate(new Jobs().Fetch(GetLoginParameter.UserId, 1, 10000).Jobs),
            [FetchStep.Clients] = () => new Clients().BulkInsertUpdate(new Clients().Fetch(GetLoginParameter.UserId, 1, 10000, 0).Clients),
            [FetchStep.CategoryTypes] = () => new CategoryType().BulkInsertUpdate(new CategoryType().Fetch(1, 10000).CategoryTypMobileList),
            [FetchStep.Categories] = () => new Category().BulkInsertUpdate(new Category().Fetch(1, 10000).CategoryList),
            [FetchStep.ItemTypes] = () => new ItemType().BulkInsertUpdate(new ItemType().Fetch(1, 10000, 0, null, "CreatedOn", "DESC", "").ItemTypes),
            [FetchStep.ItemTypeCategories] = () => new ItemTypeCategory().BulkInsertUpdate(new ItemTypeCategory().Fetch(0, 0)),
            [FetchStep.InspectionPrompts] = () => new InspectionPrompts().BulkInsertUpdate(new InspectionPrompts().Fetch(1, 10000).InspectionPromptList),
            [FetchStep.Criticality] = () => new Criticality().BulkInsertUpdate(new Criticality().Fetch(1, 10000).CriticalityList),
            [FetchStep.Sections] = () => new Sections().BulkInsertUpdate(new Sections().Fetch().SectionDatalist),
            [FetchStep.Inspectors] = () =>
            {
                // Both the inspectors of the job and the job-inspector links for the rig and job
                // are stored in this one step.
                new Inspector().BulkInsertUpdate(new Inspector().Fetch(Job, 1, 10000).inspectorList);
                new JobInspector().BulkInsertUpdate(new JobInspector().Fetch(Rig, Job, 1, 10000).JobInspectorList);
            },
            [FetchStep.OrganizationSettings] = () =>
            {
                // The response is kept so that its list can be stored and its first entry made the
                // current organization. FirstOrDefault leaves CurrentOrganization null if the
                // server returns no settings.
                var response = new OrganizationSetting().Fetch();
                new OrganizationSetting().BulkInsertUpdate(response.OrganizationSettings);
                Globals.CurrentOrganization = response.OrganizationSettings.FirstOrDefault();
            },
            [FetchStep.Locations] = () => new Locations().BulkInsertUpdate(new Locations().Fetch(Rig, 1, 10000).LocationList),
            [FetchStep.DailyMeetings] = () =>
            {
                // A null DailyMeetingList becomes an empty list, so the BulkInsertUpdate calls and
                // the picture flattening below never receive null.
                List<DailyMeetingModel> meetings = new DailyMeetingDAL().Fetch(Job, 1, 10000, null, "CreatedOn", "DESC").DailyMeetingList ?? new List<DailyMeetingModel>();
                new DailyMeetingDAL().BulkInsertUpdate(meetings);
                // Pictures arrive nested in each meeting. Meetings whose picture list is null are
                // skipped before SelectMany flattens the rest into one batch.
                new DailyMeetingPictures().BulkInsertUpdate(meetings.Where(m => m.DailyMeetingPictures != null).SelectMany(m => m.DailyMeetingPictures).ToList());
                // A null work-scope list is likewise replaced by an empty one before it is stored.
                new WorkScopeDAL().BulkInsertUpdate(new WorkScopeDAL().Fetch(Job).DailyWorkScopeList ?? new List<WorkScopeModel>());
            },
            [FetchStep.IRATAHours] = () => new Inspector().Get(null).ForEach(i => new IRATAHoursDAL().BulkInsertUpdate(new IRATAHoursDAL().Fetch(i.InspectorId).InspIRATAExpList ?? new List<IRATAHoursModel>())),
            [FetchStep.InternalRigLocations] = () => new InternalRigLocation().BulkInsertUpdate(new InternalRigLocation().Fetch(Rig).InternalRigLocationList),
            [FetchStep.HelicopterTypes] = () =>
            {
                new HelicopterTypeDAL().BulkInsertUpdate(new HelicopterTypeDAL().Fetch(1, 10000).HelicopterTypeList);
                // Runs only after the helicopter types are stored, so they are already in the
                // local table when the links are redone.
                new HelideckInspHeloTypeDAL().RelinkLocalHelicopterIds();
            },
            [FetchStep.HelideckItems] = () =>
            {
                new HLLItemInspectionDAL().BulkInsertUpdate(new HLLItemInspectionDAL().Fetch(Rig, Job, 1, 10000).HLLList);
                // Runs after the HLL rows are stored; the full-fetch test later checks that a
                // survey's mItemId equals its item's local Id.
                new HLLItemInspectionDAL().LinkLocalItemMasterIds();
            },
        };

        /// <summary>
        /// RunFetchStep for each step from startStep on (UpdateStep, the step, MarkStepCompleted), the items step
        /// saving page by page as SaveInspectionItemsPage does and recording each saved page; Cancel after
        /// stopAfterPage marks the session cancelled there. At failAt the server goes away, and that step's API
        /// error throws as ExecuteCriticalFetchStep's does. Returns the steps run.
        /// </summary>
        private static List<FetchStep> RunFetch(int sessionId, FetchStep startStep, int pageSize, int startPage = 1, int stopAfterPage = 0, FetchStep failAt = FetchStep.Completed)
        {
            // A single FetchSessionDAL records the progress of every step of this run under
            // sessionId.
            var sessions = new FetchSessionDAL();
            var ran = new List<FetchStep>();
            // Steps before startStep are skipped, which is how a resumed run restarts at the step
            // where its session stopped. Every ordered step other than InspectionItems needs an
            // entry in Steps, or the indexer throws KeyNotFoundException.
            foreach (FetchStep step in FetchStepHelper.GetOrderedSteps().Where(s => s >= startStep))
            {
                // The step is recorded as current before its work begins, so a failure or cancel
                // leaves the session pointing at it.
                sessions.UpdateStep(sessionId, step, FetchStepHelper.GetDisplayName(step), 0, 0, 0);
                // A step is listed as run even if it then throws or is cancelled.
                ran.Add(step);
                // Redirecting BASE_URL before the step makes that step's API calls fail. The last
                // error is cleared right after, so the check below sees only this step's error.
                if (step == failAt) { Globals.BASE_URL = "http://127.0.0.1:9/"; ApiHelper.ClearLastApiError(); }
                if (step != FetchStep.InspectionItems)
                    Steps[step]();
                else for (int page = startPage, total = startPage; page <= total; page++)
                {
                    // total starts equal to startPage, so the loop runs at least once; each
                    // response then resets total from TotalRecords, which ends the loop.
                    BulkItemsListResponse response = new InspectionItem().Fetch(Rig, Job, page, pageSize);
                    List<BulkItemResponse> items = response.InspectionItems;
                    // This is ceiling division with a floor of 1. For example, 3 records at
                    // pageSize 2 give (3+2-1)/2 = 2 pages, and 0 records give Max(1, 0) = 1, so an
                    // empty result still counts as one page.
                    total = Math.Max(1, (response.TotalRecords + pageSize - 1) / pageSize);
                    // Each page stores its items first. Then the pictures, prompt results and
                    // helideck surveys nested in them are flattened, with null lists and null
                    // surveys skipped, and stored by their own DALs.
                    new InspectionItem().BulkInsertUpdate(items.CopyToList<InspectionItemModel>());
                    new InspectionItemPictures().BulkInsertUpdate(items.SelectMany(i => i.InspectionItemPictures ?? new List<InspectionItemPicturesModel>()).ToList());
                    new InspectionResults().BulkInsertUpdate(items.SelectMany(i => i.InspectionPromtResultList ?? new List<InspectionResultModel>()).ToList());
                    new HLLItemInspectionDAL().BulkInsertUpdate(items.Where(i => i.HelideckInspection != null).Select(i => i.HelideckInspection).ToList());
                    // The page is recorded as the last one saved, along with the current total.
                    // This must happen before the cancel check, because the resume test reads
                    // LastSuccessfulPage back.
                    sessions.UpdateStage(sessionId, "Inspection Items page " + page + " saved successfully", page, total, page, null);
                    // The default stopAfterPage of 0 never matches, because pages here start at 1
                    // or later.
                    if (page == stopAfterPage)
                    {
                        // Returning here skips MarkStepCompleted, so the items step stays the
                        // session's current, uncompleted step.
                        sessions.CancelSession(sessionId, "Fetching Inspection Items", "Fetch was cancelled by the user.");
                        return ran;
                    }
                }
                // The step's DAL calls are not relied on to throw. The recorded API error is
                // raised as an exception, and only at failAt, so the failing step is never marked
                // completed.
                if (step == failAt && ApiHelper.HasLastApiError()) throw new Exception(ApiHelper.GetLastApiErrorMessage());
                sessions.MarkStepCompleted(sessionId, step, FetchStepHelper.GetDisplayName(step) + " completed");
            }
            // Reached only when every step has finished, after which GetLatestIncomplete no longer
            // returns this session.
            sessions.CompleteSession(sessionId);
            return ran;
        }

        /// <summary>
        /// Serialises {listKey: [record]} as the body, POSTs it and returns the EntityId of the
        /// result. Single throws unless the server returns exactly one result.
        /// </summary>
        private static string Post(string path, string listKey, object record) =>
            ApiHelper.Execute<List<SyncResult>>(path, Method.POST, JsonConvert.SerializeObject(new Dictionary<string, object> { [listKey] = new[] { record } })).Single().EntityId;

        /// <summary>An item of the job on the server, with a picture, a result and its helideck survey.</summary>
        private static void OnServer(string serial)
        {
            // The item's server id, returned by the first post, links the picture, prompt result
            // and helideck survey posted after it.
            string itemId = Post("api/inspectionItems/saveInspectionItems", "InspectionItemList", new { SubCategoryId = 35, ItemType = 3, ItemSerialNumber = serial, RigId = Rig, JobNo = Job });
            Post("api/inspectionItemPictures/saveInspection_itemPictures", "Inspection_Item_PicturesList", new { ItemId = itemId, PictureDesc = serial });
            Post("api/inspectionPromptResult/saveInspectionPromptResult", "InspectionPromtResultList", new { ItemId = itemId, InspectionPromptId = 1, InspecPromptResultOptionId = 1 });
            Post("api/HelideckInspection/SaveHelideckInspection", "HLLList", new { ItemId = itemId, RigId = Rig, JobNo = Job, Coordinates = "57.1N 1.9E" });
        }

        [Fact]
        public void AFullFetchFillsTheLocalTablesWithTheServersRecords()
        {
            // Posted before the fetch, so the items step downloads the item together with its
            // children.
            OnServer("HD-1");
            var sessions = new FetchSessionDAL();
            int sessionId = sessions.StartSession(Client, Rig, Job, "Fetch started from Fetch window");

            // A page size of 500 keeps the items step to a single page unless the server holds
            // more than 500 items.
            RunFetch(sessionId, FetchStep.SubCategories, 500);

            // Each category screen's MainWindow filter finds its categories, with the ids the view models hard-code.
            List<CategoryModel> categories = new Category().Get(null);
            // Trim ignores padded names; Single throws if a name is missing or appears twice.
            int Id(string name) => categories.Single(y => y.CategoryName.Trim() == name).CategoryId;
            Assert.Equal(new[] { 1, 14, 2, 3, 4, 5, 7, 8, 9, 10, 1037, 1049, 1050, 1051 }, new[] { "Test & Visual Items", "Load Test", "MPI Items", "Dye pen Items",
                "Visual Inspection Items", "Eddy Current Items", "Quarantine Items", "Rejected Items", "Winch Inspection", "Crane Inspection",
                "Anomaly Visual Inspection", "Rope Access Inspection", "ULTRASONIC FLAW INSPECTION", "Container Inspection" }.Select(Id));
            // ToDictionary throws if two sub-categories share an Id.
            var subs = new SubCategory().Get(null).ToDictionary(s => s.Id);
            // Each entry reads "CategoryId Name". For example, sub-category 39 must sit under
            // category 14, which the name lookup above maps to Load Test.
            Assert.Equal(new[] { "1 Visual Items Register", "1 Test Item Register", "1 NOT FOUND", "14 Load Test Report" }, new[] { 1, 2, 19, 39 }.Select(s => subs[s].CategoryId + " " + subs[s].Name));
            // Compares, position by position, the category ids found by name with the categories
            // of the listed sub-category ids.
            Assert.Equal(new[] { "Helideck Inspection", "Heliport Inspection", "UTM", "Rope Access Inspection", "Derrick Survey Inspection", "Planned Inspection", "Anomaly Inspection" }.Select(Id),
                new[] { 35, 44, 63, 78, 110, 120, 130 }.Select(s => subs[s].CategoryId));
            Assert.Contains(new ItemType().Get(null), x => x.Name == "Helideck");
            // Filtering jobs by rig must leave exactly one job.
            Assert.Equal("J-1001", new Jobs().Get(new JobModel { RigID = Rig }).Single().JobNumber);
            InspectionItemModel item = new InspectionItem().Get(new InspectionItemModel { SerialNo = "HD-1" }).Single();
            Assert.Single(new InspectionItemPictures().Get(new InspectionItemPicturesModel { ItemId = item.ItemId }));
            // Results and helideck rows are read directly from their tables, filtered by the
            // item's server ItemId.
            Assert.Single(SQLite.GetAll<InspectionResultModel>("Inspection_Results", new { item.ItemId }));
            // The fetched survey's mItemId must equal the item's local Id, not its server ItemId.
            Assert.Equal(item.Id, SQLite.GetAll<HLLItemInspectionModel>("HLL_Item_Inspection", new { item.ItemId }).Single().mItemId);
            Assert.Equal("Stand-in Inspection Services", Globals.CurrentOrganization.OrganizationName);
            Assert.Single(new OrganizationSetting().Get(null));
            // Once the session completes, it is no longer returned as incomplete.
            Assert.Null(sessions.GetLatestIncomplete(Client, Rig, Job));
        }

        [Fact]
        public void AFetchCancelledMidwayIsOfferedAgainAndResumesFromItsStepAndPage()
        {
            // With at least two items and a page size of 1 there are at least two pages, so
            // cancelling after page 1 leaves work to resume.
            OnServer("R-1");
            OnServer("R-2");
            var sessions = new FetchSessionDAL();
            int sessionId = sessions.StartSession(Client, Rig, Job, "Fetch started from Fetch window");
            RunFetch(sessionId, FetchStep.SubCategories, 1, stopAfterPage: 1);

            // FetchViewModel's resume: the step the session stopped in, from the page after the last saved one.
            FetchSession unfinished = sessions.GetLatestIncomplete(Client, Rig, Job);
            Assert.Equal("Cancelled", unfinished.Status);
            // GetResumeStepIndex reads an index from the session, and Normalize turns it into a
            // FetchStep; for a cancelled session this is the step it was in.
            FetchStep resumeStep = FetchStepHelper.Normalize(FetchStepHelper.GetResumeStepIndex(unfinished));
            Assert.Equal(FetchStep.InspectionItems, resumeStep);
            Assert.Equal(1, unfinished.LastSuccessfulPage);
            sessions.ResumeFromStep(sessionId, resumeStep, "Fetch will resume from Inspection Items");
            // Starts at the page after the last saved one, so page 1 is not fetched again, and
            // every step before InspectionItems is skipped.
            List<FetchStep> ran = RunFetch(sessionId, resumeStep, 1, unfinished.LastSuccessfulPage + 1);

            Assert.Equal(FetchStep.InspectionItems, ran.First());
            // Every item the server reports is now stored locally, so the two partial runs
            // together lost no page.
            Assert.Equal(new InspectionItem().Fetch(Rig, Job, 1, 10000).TotalRecords, new InspectionItem().Get(null).Count);
            Assert.Null(sessions.GetLatestIncomplete(Client, Rig, Job));
        }

        [Fact]
        public void AFetchWhoseServerFailsMidwayIsRecordedFailedAndOfferedToResumeAtTheStepThatFailed()
        {
            var sessions = new FetchSessionDAL();
            int sessionId = sessions.StartSession(Client, Rig, Job, "Fetch started from Fetch window");

            // The server goes at Rigs (step 4, critical), which throws; FetchData's catch records the failure
            // (FailFetchSession), then raises OnCancelled.
            Exception failure = Assert.ThrowsAny<Exception>(() => RunFetch(sessionId, FetchStep.SubCategories, 500, failAt: FetchStep.Rigs));
            sessions.FailSession(sessionId, "Fetching Rigs", failure.Message);

            FetchSession unfinished = sessions.GetLatestIncomplete(Client, Rig, Job);
            Assert.Equal("Failed", unfinished.Status);
            // Only the steps before Rigs completed, so the last completed index is the step just
            // before it in the ordered list.
            Assert.Equal((int)FetchStep.InspectionResultOptions, unfinished.LastCompletedStepIndex);
            // A failed session resumes at the step after its last completed one, which is the step
            // that failed.
            Assert.Equal(FetchStep.Rigs, FetchStepHelper.Normalize(FetchStepHelper.GetResumeStepIndex(unfinished)));
        }

        [Fact]
        public void AnUnfinishedFetchResumesAfterItsLastCompletedStepAndIsNotOfferedOnceANewerOneCompletes()
        {
            var sessions = new FetchSessionDAL();
            int failed = sessions.StartSession(Client, Rig, Job, "Fetch started from Fetch window");
            // Only Rigs is marked completed before the session fails.
            sessions.UpdateStep(failed, FetchStep.Rigs, "Rigs", 0, 0, 0);
            sessions.MarkStepCompleted(failed, FetchStep.Rigs, "Rigs completed");
            sessions.FailSession(failed, "Fetching Jobs", "Jobs failed.");

            FetchSession unfinished = sessions.GetLatestIncomplete(Client, Rig, Job);
            Assert.Equal(failed, unfinished.Id);
            // The resume point is the step after the last completed one.
            Assert.Equal(FetchStep.Jobs, FetchStepHelper.Normalize(FetchStepHelper.GetResumeStepIndex(unfinished)));

            // Once a newer session for the same client, rig and job completes, the older failed
            // session is no longer returned.
            sessions.CompleteSession(sessions.StartSession(Client, Rig, Job, "Fetch started from Fetch window"));
            Assert.Null(sessions.GetLatestIncomplete(Client, Rig, Job));
        }

        [Fact]
        public void ASyncUploadsNewAndEditedRowsWritesTheServerIdsBackAndLeavesNothingPending()
        {
            // This row already holds a server ItemId and is then edited and saved locally, so the
            // sync covers an edited row as well as new ones.
            new InspectionItem().BulkInsertUpdate(new List<InspectionItemModel> { new InspectionItemModel { ItemId = 900, SerialNo = "OLD-1", SubCategoryId = 3, ItemType = 3, JobNo = OtherJob } });
            InspectionItemModel edited = new InspectionItem().Get(new InspectionItemModel { ItemId = 900 }).Single();
            edited.Description = "Re-inspected";
            new InspectionItem().InsertUpdate(edited);
            // One file, written from the base64 bytes, serves as the path of all three picture
            // rows.
            string photo = Globals.BASE_DIR + "photo.png";
            System.IO.File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
            var item = new InspectionItemModel { SerialNo = "NEW-1", SubCategoryId = 3, ItemType = 3, JobNo = OtherJob };
            // InsertUpdate fills item.Id, which the result, picture and corrective action rows
            // below use as their link.
            new InspectionItem().InsertUpdate(item);
            new InspectionResults().InsertUpdate(new InspectionResultModel { ItemMasterId = item.Id, InspectionPromptId = 1 });
            // IsUpdated = 1 lets the picture pass the filter that the picture sync stage applies.
            new InspectionItemPictures().InsertUpdate(new InspectionItemPicturesModel { ItemMasterId = item.Id, PicturePath = photo, IsUpdated = 1 });
            // The corrective action points at the item by local id, and its picture points at the
            // action by local id.
            var action = new CorrectiveActionsModel { Observation = "Worn sling", LocalItemId = item.Id };
            new CorrectiveActions().InsertUpdate(action);
            new CorrectiveActionsPictures().InsertUpdate(new CorrectiveActionsPicturesModel { LocalCarId = action.Id, PicturePath = photo });
            var meeting = new DailyMeetingModel { Activity = "Toolbox talk", JobId = OtherJob };
            new DailyMeetingDAL().InsertUpdate(meeting);
            // The meeting picture is linked through LocalDailyMeetingId until the sync gives the
            // meeting a server id.
            new DailyMeetingPictures().InsertUpdate(new DailyMeetingPicturesModel { LocalDailyMeetingId = meeting.LocalDailyMeetingId, PicturePath = photo, IsUpdated = 1 });

            // SyncData's stages, in order; the items go to another job, so the fetch tests do not meet them.
            new InspectionItem().Sync(SQLite.GetUnsync<InspectionItemModel>("ItemMaster"));
            // Each stage passes only the rows that GetUnsync returns for its table. The two
            // picture stages further keep only rows flagged IsUpdated or still lacking a SyncId.
            new InspectionResults().Sync(SQLite.GetUnsync<InspectionResultModel>("Inspection_Results"));
            new InspectionItemPictures().Sync(SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures").Where(x => x.IsUpdated == 1 || string.IsNullOrWhiteSpace(x.SyncId)).ToList());
            // Meetings are synced before their pictures; the assertion below checks that the
            // picture ends up with its meeting's server id.
            new DailyMeetingDAL().Sync(SQLite.GetUnsync<DailyMeetingModel>("DailyMeeting"));
            new DailyMeetingPictures().Sync(SQLite.GetUnsync<DailyMeetingPicturesModel>("Daily_Meeting_Pictures").Where(x => x.IsUpdated == 1 || string.IsNullOrWhiteSpace(x.SyncId)).ToList());
            new CorrectiveActions().Sync(SQLite.GetUnsync<CorrectiveActionsModel>("Corrective_Actions"));
            new CorrectiveActionsPictures().Sync(SQLite.GetUnsync<CorrectiveActionsPicturesModel>("Corrective_Actions_Pictures"));

            // A positive server id written back into each local row shows that every upload was
            // confirmed.
            Assert.True(new InspectionItem().Get(new InspectionItemModel { Id = item.Id }).Single().ItemId > 0);
            Assert.True(SQLite.GetAll<InspectionResultModel>("Inspection_Results").Single().InspectionPromptResultId > 0);
            Assert.True(SQLite.GetAll<InspectionItemPicturesModel>("Inspection_Item_Pictures").Single().PictureId > 0);
            Assert.True(new CorrectiveActions().Get(new CorrectiveActionsModel { Id = action.Id }).Single().carID > 0);
            Assert.True(SQLite.GetAll<CorrectiveActionsPicturesModel>("Corrective_Actions_Pictures").Single().CarPicId > 0);
            int serverMeetingId = SQLite.GetAll<DailyMeetingModel>("DailyMeeting").Single().DailyMeetingId;
            DailyMeetingPicturesModel meetingPicture = SQLite.GetAll<DailyMeetingPicturesModel>("Daily_Meeting_Pictures").Single();
            Assert.True(serverMeetingId > 0 && meetingPicture.PictureId > 0);
            // The picture's DailyMeetingId now holds the server id of its meeting.
            Assert.Equal(serverMeetingId, meetingPicture.DailyMeetingId);
            // MainViewModel.HasPendingSyncData's test, so auto-sync has nothing left to repeat.
            SyncDetail info = CommonMethods.GetSyncInfo();
            Assert.Equal(new[] { info.TotalItems, info.TotalItemPictures, info.TotalCorrectiveActions, info.TotalCorrectiveActionPictures },
                new[] { info.SyncedItems, info.SyncedItemPictures, info.SyncedCorrectiveActions, info.SyncedCorrectiveActionPictures });
            // Count(true) must be 0 once the meeting stage has run.
            Assert.Equal(0, new DailyMeetingDAL().Count(true));
            // No soft-deleted row is waiting for a delete upload either.
            Assert.False(CommonMethods.HasPendingDeletedSync());
        }

        [Fact]
        public void ASyncWithTheServerDownUploadsNothingAndLeavesTheRowsPending()
        {
            // The action already carries both a local and a server item id, so only the server
            // being down keeps it from uploading.
            var action = new CorrectiveActionsModel { Observation = "Cracked hook", LocalItemId = 1, ItemID = 5 };
            new CorrectiveActions().InsertUpdate(action);
            // From here on, every call to the server fails, as the connection check below
            // confirms.
            Globals.BASE_URL = "http://127.0.0.1:9/";

            // SyncData's first check fails, so the run ends (a manual one raising OnCancelled) before any upload;
            // a stage whose server is gone mid-run counts nothing as confirmed.
            Assert.False(InternetChecker.CheckForInternetConnection());
            // Sync returns a number; a value of zero or less means no upload was confirmed.
            Assert.True(new CorrectiveActions().Sync(SQLite.GetUnsync<CorrectiveActionsModel>("Corrective_Actions")) <= 0);

            SyncDetail info = CommonMethods.GetSyncInfo();
            // Exactly one corrective action is still counted as not synced.
            Assert.Equal(1, info.TotalCorrectiveActions - info.SyncedCorrectiveActions);
            // No server carID was written back to the local row.
            Assert.Equal(0, new CorrectiveActions().Get(new CorrectiveActionsModel { Id = action.Id }).Single().carID);
        }
    }
}
