/*
 * Runs the corrective-action data layer end to end. Each test starts on a fresh local database,
 * points the API client at the fixture's server and logs in. It then drives the CorrectiveActions
 * and CorrectiveActionsPictures DAL classes, ApiHelper and the AI client. ServerItem registers an
 * inspection item on the server and mirrors it locally, so actions can carry a server item id.
 * SaveWithTwoPicturesAndSync replays the save sequence, and results are read back from the local
 * tables and through InspectionItem.Fetch. The audit test rebuilds the category-type filter from
 * lookup tables, and the last two tests cover improve-with-AI when the server answers and when it
 * cannot be reached.
 */
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Corrective actions and the audit tracker. CorrectiveActionsViewModel names WPF types in its
    /// fields, so Mono cannot load it: each test makes the DAL and client calls its command makes,
    /// in its order, against the stand-in server.
    /// </summary>
    public class CorrectiveActionsTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own DAL objects over
        /// the database the constructor has just reset.
        /// </summary>
        private readonly CorrectiveActions _actions = new CorrectiveActions();
        private readonly CorrectiveActionsPictures _pictures = new CorrectiveActionsPictures();

        public CorrectiveActionsTests(ApiServerFixture server)
        {
            // The order matters. The database is reset first so no rows leak in from an earlier
            // test. BASE_URL is set before Login so the login request reaches the fixture's
            // server.
            TestDb.Fresh();
            Globals.BASE_URL = server.BaseUrl;
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
        }

        /// <summary>An inspection item the server holds, stored locally with its server id.</summary>
        private static InspectionItemModel ServerItem()
        {
            // Single() requires exactly one SyncResult back, and its EntityId is the server's id
            // for the item, as a string.
            var upload = new { InspectionItemList = new[] { new InspectionItemRequestModel { SerialNo = "SN-7", SubCategoryId = 1, ItemType = 1, JobNo = "1001", RigId = 1, SyncId = "1" } } };
            string id = ApiHelper.Execute<List<SyncResult>>("api/inspectionItems/saveInspectionItems", Method.POST, JsonConvert.SerializeObject(upload)).Single().EntityId;
            var item = new InspectionItemModel { SerialNo = "SN-7", SubCategoryId = 1, ItemType = 1, JobNo = 1001 };
            // The local insert fills item.Id and item.SyncId. UpdateSyncResult then writes the
            // server id into ItemMaster.ItemId on the row with that SyncId. The model's ItemId is
            // set to match, so actions built from it carry the server id.
            new InspectionItem().InsertUpdate(item);
            SQLite.UpdateSyncResult("ItemMaster", "ItemId", id, item.SyncId);
            item.ItemId = int.Parse(id);
            return item;
        }

        /// <summary>
        /// Fetches job 1001's items from the server and returns the action list of the item whose
        /// ItemId matches. Single throws if the server does not return that item.
        /// </summary>
        private static List<CorrectiveActionsResponse> OnServer(InspectionItemModel item) =>
            new InspectionItem().Fetch(1, 1001).InspectionItems.Single(i => i.ItemId == item.ItemId).CorrectiveActions;

        /// <summary>SaveCommand: the action, its changed pictures, the action's sync, then every unsynced picture.</summary>
        private CorrectiveActionsModel SaveWithTwoPicturesAndSync(InspectionItemModel item)
        {
            // ItemID holds the server item id and LocalItemId the local row id. Without ItemID the
            // sync sends nothing, as AnActionWhoseItemTheServerDoesNotHoldYetIsKeptLocalAndNotSent
            // shows.
            var action = new CorrectiveActionsModel { ItemID = item.ItemId, LocalItemId = item.Id, Observation = "Sling frayed", Status = 1, CriticalityId = 3, JobNo = 1001 };
            Assert.Equal(1, _actions.InsertUpdate(action));
            foreach (string name in new[] { "a.png", "b.png" })
            {
                // Real files are written under BASE_DIR so the picture sync has bytes to upload.
                // IsUpdated = 1 marks each picture as changed, and LocalCarId ties it to the
                // action's local row.
                string path = Path.Combine(Globals.BASE_DIR, name);
                File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
                Assert.Equal(1, _pictures.InsertUpdate(new CorrectiveActionsPicturesModel { PicturePath = path, ThumbnailPath = path, IsUpdated = 1, LocalCarId = action.Id }));
            }
            // The action is synced before its pictures. The first test expects each picture's
            // CarID to equal the action's server carID afterwards.
            Assert.Equal(1, _actions.Sync(new List<CorrectiveActionsModel> { action }));
            var unsynced = SQLite.GetUnsync<CorrectiveActionsPicturesModel>("Corrective_Actions_Pictures");
            // Each unsynced picture's SyncId is set to its local Id before upload, and the sync
            // must report both pictures sent.
            unsynced.ForEach(p => p.SyncId = p.Id.ToString());
            Assert.Equal(2, _pictures.Sync(unsynced));
            // Re-reads the action from the database so the returned model carries what the sync
            // wrote, such as carID.
            return _actions.Get(null).Single();
        }

        [Fact]
        public void ANewActionWithTwoPicturesIsSavedAndSyncedAndTheLocalRowsGetServerIds()
        {
            var item = ServerItem();

            var saved = SaveWithTwoPicturesAndSync(item);

            Assert.True(saved.carID > 0);
            var pictures = _pictures.Get(null);
            Assert.Equal(2, pictures.Count);
            // After sync each picture has a server CarPicId and the action's server carID, and its
            // PicturePath now begins with BASE_URL instead of the local file path.
            Assert.All(pictures, p => { Assert.True(p.CarPicId > 0); Assert.Equal(saved.carID, p.CarID); Assert.StartsWith(Globals.BASE_URL, p.PicturePath); });
            var onServer = OnServer(item).Single();
            Assert.Equal(saved.carID, onServer.carID);
            Assert.Equal("Sling frayed", onServer.Observation);
            // The id lists are sorted before comparing, so the order in which the server returns
            // pictures does not matter.
            Assert.Equal(pictures.Select(p => p.CarPicId).OrderBy(x => x), onServer.CorrectiveActionPictures.Select(p => p.CarPicId).OrderBy(x => x));
        }

        [Fact]
        public void DeleteFlagsTheActionThenItsSyncRemovesItAndItsPicturesHereAndOnTheServer()
        {
            var item = ServerItem();
            var saved = SaveWithTwoPicturesAndSync(item);

            // Delete only flags the local row, as SoftDeleteKeepsTheRowForSync shows. SyncDelete
            // then sends the server carID, and afterwards the action, its pictures and the server
            // copy are all gone.
            Assert.Equal(1, _actions.Delete(saved));
            Assert.Equal(1, _actions.SyncDelete(new List<DeletedItem> { new DeletedItem { Id = saved.carID } }));

            Assert.Empty(_actions.Get(null));
            Assert.Empty(_pictures.Get(null));
            Assert.Empty(OnServer(item));
        }

        [Fact]
        public void AnActionWhoseItemTheServerDoesNotHoldYetIsKeptLocalAndNotSent()
        {
            // The item is stored only locally, so it has no server ItemId, and the action below
            // has no ItemID either.
            var item = new InspectionItemModel { SerialNo = "SN-LOCAL", SubCategoryId = 1, ItemType = 1, JobNo = 1001 };
            new InspectionItem().InsertUpdate(item);
            var action = new CorrectiveActionsModel { LocalItemId = item.Id, Observation = "Cracked", Status = 1, CriticalityId = 1 };
            _actions.InsertUpdate(action);

            // Sync reports no action sent, and the stored action's carID stays 0.
            Assert.Equal(0, _actions.Sync(new List<CorrectiveActionsModel> { action }));

            Assert.Equal(0, _actions.Get(null).Single().carID);
        }

        [Fact]
        public void TheAuditTrackerListsOnlyActionsOfItemsUnderTheAuditCategoryType()
        {
            // These rows form two chains. Subcategory 3 leads to category 3 and type 2 (Helideck);
            // subcategory 91 leads to category 90 and type 9 (Audit).
            new CategoryType().BulkInsertUpdate(new List<CategoryTypeModel> {
                new CategoryTypeModel { Id = 2, CategoryTypeId = 2, CategoryTypeName = "Helideck" },
                new CategoryTypeModel { Id = 9, CategoryTypeId = 9, CategoryTypeName = "Audit" } });
            new Category().BulkInsertUpdate(new List<CategoryModel> {
                new CategoryModel { Id = 3, CategoryId = 3, CategoryName = "Helideck", CategoryTypeId = 2 },
                new CategoryModel { Id = 90, CategoryId = 90, CategoryName = "Safety Audit", CategoryTypeId = 9 } });
            new SubCategory().BulkInsertUpdate(new List<SubCategoryModel> {
                new SubCategoryModel { Id = 3, CategoryId = 3, Name = "Helideck Lighting" },
                new SubCategoryModel { Id = 91, CategoryId = 90, Name = "Permit to Work" } });
            // One item and one action per chain; each action's Observation is its item's serial,
            // so the listed action can be told apart.
            foreach (var (serial, sub) in new[] { ("HD-1", 3), ("AU-1", 91) })
            {
                var item = new InspectionItemModel { SerialNo = serial, SubCategoryId = sub, ItemType = 1, JobNo = 1001 };
                new InspectionItem().InsertUpdate(item);
                _actions.InsertUpdate(new CorrectiveActionsModel { LocalItemId = item.Id, Observation = serial, Status = 1, CriticalityId = 1 });
            }

            // MainWindow hands on the Audit type; LoadData maps each action's item to its category.
            int audit = new CategoryType().Get(null).Single(t => t.CategoryTypeName == "Audit").CategoryTypeId;
            // Items are keyed by negated local Id and looked up with -LocalItemId, which matches
            // the same item as keying by Id. TryGetValue drops any action whose item is not found.
            var items = new InspectionItem().Get(null).ToDictionary(i => -i.Id);
            var subCategories = new SubCategory().Get(null).ToDictionary(s => s.Id);
            var categories = new Category().Get(null).ToDictionary(c => c.CategoryId);
            // For AU-1 the lookup runs from the item to SubCategoryId 91, then CategoryId 90, then
            // CategoryTypeId 9, which equals audit, so the action is kept. HD-1 resolves to type 2
            // and is dropped. The indexers throw if a subcategory or category row is missing.
            var listed = _actions.Get(null).Where(a =>
                items.TryGetValue(-a.LocalItemId, out var item)
                && categories[subCategories[item.SubCategoryId].CategoryId].CategoryTypeId == audit);

            Assert.Equal("AU-1", listed.Single().Observation);
        }

        [Fact]
        public void ImproveWithAiFillsTheObservationAndRecommendedActionFromTheServersAnswer()
        {
            // The observation carries repeated spaces; the server's wording asserted below has
            // them collapsed.
            var action = new CorrectiveActionsModel { Observation = "hook latch   bent", RecomendedActions = "replace latch" };
            _actions.InsertUpdate(action);
            var client = new AiFindingClient();

            AiSuggestResult result = client.TrySuggest(new ImproveFindingRequest { ItemType = "Chain Block", StandardName = "LOLER 1998", Observation = action.Observation, RecommendedAction = action.RecomendedActions });
            AiWording wording = client.ReadWording(result.Response, true);
            // The accepted wording is copied onto the model and stored with SaveAcceptedAiWording.
            // The final asserts show this also sets IsUpdated to 1.
            action.Observation = wording.Observation;
            action.RecomendedActions = wording.RecomendedActions;
            _actions.SaveAcceptedAiWording(action);

            var row = _actions.Get(null).Single();
            Assert.Equal("During inspection of the Chain Block, the following was found: hook latch bent.", row.Observation);
            Assert.Equal("Replace latch in accordance with LOLER 1998, then re-inspect the Chain Block before it is returned to service.", row.RecomendedActions);
            Assert.Equal(1, row.IsUpdated);
        }

        [Fact]
        public void WithTheServerUnreachableTheImproveRequestIsMarkedOnTheSavedAction()
        {
            var action = new CorrectiveActionsModel { Observation = "hook latch bent" };
            _actions.InsertUpdate(action);
            // Port 1 on the loopback address refuses the connection. TrySuggest then returns a
            // result marked as a connectivity failure, and the request is recorded on the action
            // instead.
            Globals.BASE_URL = "http://127.0.0.1:1/";

            AiSuggestResult result = new AiFindingClient().TrySuggest(new ImproveFindingRequest { ItemType = "Chain Block", Observation = action.Observation });
            Assert.False(result.Succeeded);
            Assert.True(result.IsConnectivityFailure);
            _actions.MarkAiImproveRequested(action);

            // SQLite returns integers as 64-bit values, hence the 1L.
            Assert.Equal(1L, SQLite.RunQuery("SELECT AiImproveRequested FROM Corrective_Actions WHERE Id = " + action.Id));
        }
    }
}
