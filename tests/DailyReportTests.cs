/*
 * Checks the daily report flow: meetings with photo slots, work-scope rows and IRATA hours rows,
 * each written locally, synced to the fixture's API server and read back from both sides. The
 * constructor resets the database, logs in and sets the static job number 1001 and user id that
 * the DAL and view model read. NewViewModel builds a DailyMeetingsViewModel without running its
 * constructor. NewMeetingWithTwoPhotos and Save replay the add and save commands step by step,
 * while OnServer and Stored read the server and local copies. The last two tests check validation
 * and property-change notifications on the model alone.
 */
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using Xunit;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The daily report (DailyMeetingsViewModel) on a fresh database against the API stand-in. The
    /// view model's constructor opens a Window, so it is made without it; its commands show
    /// dialogs, so their DAL calls run here in the commands' order on the same data.
    /// </summary>
    public class DailyReportTests : IClassFixture<ApiServerFixture>
    {
        // A 1x1 PNG: the photo files the slots point at.
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        /// <summary>
        /// FetchDataParam.jobNo and GetLoginParameter.UserId are static, so every test sets them
        /// again. Save takes the meeting's JobId from jobNo.
        /// </summary>
        public DailyReportTests(ApiServerFixture server)
        {
            TestDb.Fresh();
            Globals.BASE_URL = server.BaseUrl;
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
            FetchDataParam.jobNo = 1001;
            GetLoginParameter.UserId = "u1";
        }

        static DailyMeetingsViewModel NewViewModel()
        {
            // GetUninitializedObject skips the constructor, so every field starts at its default.
            // Only the two collections the tests use are created; everything else stays null.
            var vm = (DailyMeetingsViewModel)FormatterServices.GetUninitializedObject(typeof(DailyMeetingsViewModel));
            vm.IRATAItemsCollection = new ObservableCollection<IRATAHoursModel>();
            vm.WSItemsCollection = new ObservableCollection<WorkScopeModel>();
            return vm;
        }

        /// <summary>ExecuteAddCommand's new report with its eight slots, two holding photos as AddPhoto leaves them.</summary>
        static DailyMeetingModel NewMeetingWithTwoPhotos(DailyMeetingsViewModel vm)
        {
            // ProjectName comes from the view model's job context, which the first test expects to
            // hold the Job row's JobNumber, J-1001. All eight slots start empty and only slots 0
            // and 3 get files, so two pictures are expected after the save.
            var model = new DailyMeetingModel { MeetingDate = DateTime.Today, ProjectName = vm.GetJobContextInfo().JobNumber, Activity = "Rigging survey",
                DailyMeetingPictures = new ObservableCollection<DailyMeetingPicturesModel>(Enumerable.Range(0, 8).Select(_ => new DailyMeetingPicturesModel())) };
            foreach (var slot in new[] { 0, 3 })
            {
                string file = Path.Combine(Globals.BASE_DIR, "photo" + slot + ".png");
                File.WriteAllBytes(file, Png);
                var pic = model.DailyMeetingPictures[slot];
                pic.PicturePath = file;
                pic.ThumbnailPath = file;
                pic.Comments = "photo" + slot;
                // IsUpdated = 1 marks a filled slot as changed; after the picture sync the first
                // test expects it back at 0.
                pic.IsUpdated = 1;
            }
            return model;
        }

        /// <summary>ExecuteSaveCommand's worker: local write, SyncId, pictures, sync, pictures' sync.</summary>
        static DailyMeetingModel Save(DailyMeetingsViewModel vm)
        {
            // Validate(true) must pass first; SaveIsRefusedWhileTheActivityIsEmpty shows it fails
            // while Activity is empty.
            Assert.True(vm.CurrentModel.Validate(true));
            var request = CommonMethods.CopyTo<DailyMeetingModel>(vm.CurrentModel);
            // For a new meeting LocalDailyMeetingId is still 0, so SyncId starts as "0". The first
            // insert fills LocalDailyMeetingId, for example 1, and the branch below stores SyncId
            // "1".
            request.SyncId = vm.CurrentModel.LocalDailyMeetingId.ToString();
            request.JobId = FetchDataParam.jobNo; // FetchDataDetailsSession.GetDetail().JobId (internal): the Job row of jobNo
            Assert.Equal(1, new DailyMeetingDAL().InsertUpdate(request));
            // The branch tests CurrentModel's SyncId, not request's. A new meeting has none, so it
            // gets the second write. A meeting re-read with Stored already has one, so it skips
            // it.
            if (string.IsNullOrEmpty(vm.CurrentModel.SyncId) || vm.CurrentModel.SyncId == "0")
            {
                request.SyncId = request.LocalDailyMeetingId.ToString();
                new DailyMeetingDAL().InsertUpdate(request);
            }
            // SyncId is set again unconditionally, so the picture save and both syncs below always
            // use the local id as the key.
            request.SyncId = request.LocalDailyMeetingId.ToString();
            // Pictures are saved before the meeting's sync and synced after it. The first test
            // then expects each picture's DailyMeetingId to equal the meeting's server id.
            vm.SavePictures(request);
            Assert.Equal(1, new DailyMeetingDAL().Sync(new List<DailyMeetingModel> { request }));
            vm.SyncPictures(request);
            return request;
        }

        /// <summary>
        /// Fetches job 1001's meetings from the server and keeps those with the given server id; an
        /// empty result means the server no longer holds the meeting.
        /// </summary>
        static IEnumerable<DailyMeetingModel> OnServer(int id) =>
            new DailyMeetingDAL().Fetch(1001).DailyMeetingList.Where(x => x.DailyMeetingId == id);

        /// <summary>
        /// Looks up the local row by local id; Single fails the test unless exactly one row
        /// matches.
        /// </summary>
        static DailyMeetingModel Stored(int localId) =>
            new DailyMeetingDAL().Get(new DailyMeetingModel { LocalDailyMeetingId = localId }).Single();

        [Fact]
        public void NewMeetingWithTwoPhotosIsSavedAndSyncedWithBothPictures()
        {
            // A Job row for 1001 is stored first so the job context can supply J-1001; the other
            // meeting tests do not check ProjectName.
            new Jobs().InsertUpdate(new JobModel { JobNo = 1001, JobNumber = "J-1001" });
            var vm = NewViewModel();
            vm.CurrentModel = NewMeetingWithTwoPhotos(vm);

            var saved = Save(vm);

            var row = Stored(saved.LocalDailyMeetingId);
            Assert.True(row.DailyMeetingId > 0);
            Assert.Equal("J-1001", row.ProjectName);
            Assert.Equal("Rigging survey", OnServer(row.DailyMeetingId).Single().Activity);

            var pictures = new DailyMeetingPictures().Get(new DailyMeetingPicturesModel { LocalDailyMeetingId = saved.LocalDailyMeetingId });
            Assert.Equal(2, pictures.Count);
            // Each picture must have a server id, the meeting's server id and a cleared IsUpdated
            // flag, and its PicturePath must download non-empty bytes from the server.
            using (var web = new WebClient())
                foreach (var pic in pictures)
                {
                    Assert.True(pic.PictureId > 0);
                    Assert.Equal(row.DailyMeetingId, pic.DailyMeetingId);
                    Assert.Equal(0, pic.IsUpdated);
                    Assert.NotEmpty(web.DownloadData(pic.PicturePath));
                }
        }

        [Fact]
        public void EditedMeetingUpdatesItsServerRecord()
        {
            var vm = NewViewModel();
            vm.CurrentModel = NewMeetingWithTwoPhotos(vm);
            var first = Save(vm);

            // The edit starts from the stored row, whose DailyMeetingId is already set. The
            // asserts below show the second save updates the same server record and local row
            // instead of adding new ones.
            vm.CurrentModel = Stored(first.LocalDailyMeetingId);
            // GetPictures loads the saved pictures into the model; after the second save there are
            // still only two picture rows.
            vm.CurrentModel.GetPictures(vm.CurrentModel);
            vm.CurrentModel.Activity = "Rigging survey, day 2";
            Save(vm);

            Assert.Equal("Rigging survey, day 2", OnServer(vm.CurrentModel.DailyMeetingId).Single().Activity);
            Assert.Single(new DailyMeetingDAL().Get(null));
            Assert.Equal(2, new DailyMeetingPictures().Get(null).Count);
        }

        [Fact]
        public void DeletedMeetingIsRemovedHereAndOnTheServer()
        {
            var vm = NewViewModel();
            vm.CurrentModel = NewMeetingWithTwoPhotos(vm);
            // The stored row is re-read by local id so model holds the server DailyMeetingId that
            // the delete sync needs.
            var model = CommonMethods.CopyTo<DailyMeetingModel>(Stored(Save(vm).LocalDailyMeetingId));

            // The local delete goes by local id and SyncDelete by server id; after both, neither
            // the local table nor the server has the meeting.
            Assert.Equal(1, new DailyMeetingDAL().Delete(model.LocalDailyMeetingId));
            Assert.Equal(1, new DailyMeetingDAL().SyncDelete(new List<DeletedItem> { new DeletedItem { Id = model.DailyMeetingId } }));

            Assert.Empty(new DailyMeetingDAL().Get(null));
            Assert.Empty(OnServer(model.DailyMeetingId));
        }

        [Fact]
        public void WorkScopeRowIsSavedAndSyncedAndItsTotalsRewriteTheActivity()
        {
            var vm = NewViewModel();
            vm.CurrentModel = new DailyMeetingModel();
            // ExecuteAddWSRowCommand's row, filled in the grid.
            var row = new WorkScopeModel { JobNo = FetchDataParam.jobNo, WorkScope = "Blasting", EstDaysOnTask = 10, DaysOnTask = 6, DaysRemaining = 2, IsModified = true };
            vm.WSItemsCollection.Add(row);

            var dal = new WorkScopeDAL();
            // The first insert assigns LocalWorkScopeId; SyncId is then set to it and stored
            // before the sync, the same two-step pattern as the meeting save.
            dal.InsertUpdate(row);
            row.SyncId = row.LocalWorkScopeId.ToString();
            dal.InsertUpdate(row);
            Assert.Equal(1, dal.Sync(new List<WorkScopeModel> { row }));
            // The totals and Activity asserted below are read after RefreshWorkScopeTotals.
            // CurrentModel was set to a new meeting first because the refresh rewrites its
            // Activity.
            vm.RefreshWorkScopeTotals();

            Assert.True(dal.Get(new WorkScopeModel { LocalWorkScopeId = row.LocalWorkScopeId }).Single().WorkScopeId > 0);
            Assert.Contains(dal.Fetch(1001).DailyWorkScopeList, x => x.WorkScope == "Blasting");
            Assert.Equal(75m, vm.DailyWorkScopeTotals.PctCompleted);
            Assert.Equal("Blasting is 75% completed", vm.CurrentModel.Activity);

            // Editing the row's days on task in the grid refreshes its shown percentage.
            var changed = new List<string>();
            // Setting DaysOnTask must also raise PropertyChanged for PctCompleted, so a bound grid
            // redraws the percentage.
            row.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            row.DaysOnTask = 7;
            Assert.Contains("PctCompleted", changed);
        }

        [Fact]
        public void WorkScopeRowSavedTwiceInOneVisitStaysOneServerRecord()
        {
            // ExecuteSaveWorkScope's worker, run twice on the same grid row.
            var row = new WorkScopeModel { WorkScope = "Painting" };
            var dal = new WorkScopeDAL();
            // Two passes save the same row twice. Only the first pass takes the SyncId branch,
            // because afterwards SyncId is neither empty nor "0".
            foreach (var days in new[] { 2m, 5m })
            {
                row.DaysOnTask = days;
                row.JobNo = FetchDataParam.jobNo;
                dal.InsertUpdate(row);
                if (string.IsNullOrEmpty(row.SyncId) || row.SyncId == "0") { row.SyncId = row.LocalWorkScopeId.ToString(); dal.InsertUpdate(row); }
                Assert.Equal(1, dal.Sync(new List<WorkScopeModel> { row }));
            }

            var onServer = dal.Fetch(1001).DailyWorkScopeList.Single(x => x.WorkScope == "Painting");
            // Single finds exactly one Painting record, and it holds the second value, 5, so the
            // second sync updated that record. The row also got back the server's WorkScopeId.
            Assert.Equal(5m, onServer.DaysOnTask);
            Assert.Equal(onServer.WorkScopeId, row.WorkScopeId);
        }

        [Fact]
        public void IrataHoursRowIsSavedSyncedAndLoadedForItsInspector()
        {
            var vm = NewViewModel();
            // ExecuteAddIRATARowCommand's row, filled in the grid and stamped by the save.
            var row = new IRATAHoursModel { InspectorId = 1, Details = "Rope access, module 3", OS_RopeHrs = 4, TrainingHrs = 1, CreatedOn = DateTime.Now, IsModified = true };

            var dal = new IRATAHoursDAL();
            dal.InsertUpdate(row);
            row.SyncId = row.LocalIRATAExpId.ToString();
            dal.InsertUpdate(row);
            Assert.Equal(1, dal.Sync(new List<IRATAHoursModel> { row }));
            // Setting InspectorId fills IRATAItemsCollection. The loaded row has a server id and
            // IsModified back at false.
            vm.InspectorId = 1;

            var loaded = vm.IRATAItemsCollection.Single();
            Assert.True(loaded.IRATAExpId > 0);
            Assert.Equal(5m, loaded.TotalHrs);
            Assert.False(loaded.IsModified);
        }

        [Fact]
        public void SaveIsRefusedWhileTheActivityIsEmpty()
        {
            var model = new DailyMeetingModel { MeetingDate = DateTime.Today, ProjectName = "J-1001" };
            // A failed Validate(true) sets IsValidForm to false and exposes the message through
            // the model's string indexer under the property name.
            Assert.False(model.Validate(true));
            Assert.False(model.IsValidForm);
            Assert.Equal("This field is required.", model["Activity"]);

            model.Activity = "Rigging survey";
            Assert.True(model.Validate(true));
        }

        [Fact]
        public void BoundViewsHearTheMeetingsSetters()
        {
            var heard = new List<string>();
            INotifyPropertyChanged model = new DailyMeetingModel();
            model.PropertyChanged += (s, e) => heard.Add(e.PropertyName);

            ((DailyMeetingModel)model).MeetingDate = DateTime.Today;
            ((DailyMeetingModel)model).Validate(true);

            // The exact sequence is asserted: MeetingDate twice (from the setter and then from
            // Validate) followed by Activity. Any change in what Validate notifies breaks this
            // test.
            Assert.Equal(new[] { "MeetingDate", "MeetingDate", "Activity" }, heard);
        }
    }
}
