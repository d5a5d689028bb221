/*
 * Tests item inspection jobs: the list query, saves with corrective actions or pictures, deletes,
 * moves between registers, checklist answers, kit box picks, asset creation and next-exam dates.
 * The class fixture Api holds one ApiServerFixture for all of the class's tests and disposes it at
 * the end. Before each test the constructor resets the database, logs in against that server for
 * job 1 on rig 1, and seeds three subcategories. Item inserts a local row and List runs the
 * listing query, and most tests build on both. Some tests create view models with
 * GetUninitializedObject and set or invoke by reflection only what a command uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using Xunit;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Item inspection jobs. The view models' constructors open windows, which Mono cannot, so each test
    /// makes the DAL and helper calls their command makes, in its order, on an InspectionItemModel of the
    /// same data, or runs a command's own method on an ItemInspectionViewModel or ItemDetailViewModel made without its constructor.
    /// </summary>
    public class ItemInspectionTests : IClassFixture<ItemInspectionTests.Api>
    {
        /// <summary>
        /// Wraps the server so xUnit shares one instance across this class's tests and disposes it
        /// once, through Dispose, after they finish.
        /// </summary>
        public sealed class Api : IDisposable
        {
            public readonly ApiServerFixture Server = new ApiServerFixture();

            public void Dispose() => Server.Dispose();
        }

        /// <summary>
        /// These are the category ids for the seeded subcategories 70 and 20.
        /// </summary>
        private const int Quarantine = 7, Mpi = 2;  // category ids

        public ItemInspectionTests(Api api)
        {
            TestDb.Fresh();
            Globals.BASE_URL = api.Server.BaseUrl;
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
            FetchDataParam.rigId = 1;
            // Job 1 matches the JobNo that Item gives every row it creates.
            FetchDataParam.jobNo = 1;
            // Subcategories 70, 20 and 40 are seeded for categories 7, 2 and 4. The move test
            // later finds 40 by its name.
            new SubCategory().BulkInsertUpdate(new List<SubCategoryModel> {
                new SubCategoryModel { Id = 70, CategoryId = Quarantine, Name = "Quarantine Items" },
                new SubCategoryModel { Id = 20, CategoryId = Mpi, Name = "MPI Items" },
                new SubCategoryModel { Id = 40, CategoryId = 4, Name = "Visual Items Register" } });
        }

        private static InspectionItemModel Item(string serial, int subCategory, string inspectDate = "2024-03-05")
        {
            // Every item gets ItemType 5 and job 1. Only the serial, subcategory and inspect date
            // vary.
            var m = new InspectionItemModel { SerialNo = serial, SubCategoryId = subCategory, ItemType = 5, Description = "Sling " + serial, InspectDate = inspectDate, JobNo = 1 };
            // The test fails unless exactly one row is written. The model is returned with its
            // local Id but no server ItemId until it syncs.
            Assert.Equal(1, new InspectionItem().InsertUpdate(m));
            return m;
        }

        /// <summary>LoadData's query: newest row per serial and sub-category, deleted rows out, date range inside.</summary>
        private static List<InspectionItemModel> List(string subCategoryIds, string dateWhereClause = "")
        {
            // An empty clause adds nothing. Otherwise it is appended after AND inside the inner
            // query.
            string dateFilterClause = string.IsNullOrEmpty(dateWhereClause) ? string.Empty : " AND " + dateWhereClause;
            // MAX(Id) per SerialNo and SubCategoryId keeps the most recently inserted row. Because
            // the date filter is applied before grouping, an older row in range can be listed when
            // the newest is out of range.
            return SQLite.GetAll<InspectionItemModel>("", $@"SELECT DISTINCT * FROM VIEW_INSPECTIONITEMS WHERE Id IN (
                SELECT MAX(Id) FROM VIEW_INSPECTIONITEMS WHERE SUBCATEGORYID IN ({subCategoryIds}) AND ISDELETED = 0 {dateFilterClause}
                GROUP BY SerialNo, SubCategoryId) ORDER BY CreatedOn DESC");
        }

        [Fact]
        public void ListShowsNewestRowPerSerialAndFiltersByDate()
        {
            Item("Q-1", 70, "2024-01-10");
            // Q-1 is inserted twice, and the later insert has the higher Id, so it is the row
            // listed.
            var newer = Item("Q-1", 70, "2024-03-05");
            Item("Q-2", 70, "2023-06-01");
            Item("M-1", 20);
            var deleted = Item("Q-3", 70);
            // Q-3 is soft deleted, so ISDELETED keeps it out of the list.
            new InspectionItem().Delete(deleted);

            var all = List("70");
            // M-1 is in subcategory 20, so only Q-1 and Q-2 appear for subcategory 70.
            Assert.Equal(new[] { "Q-1", "Q-2" }, all.Select(x => x.SerialNo).OrderBy(s => s));
            Assert.Equal(newer.Id, all.Single(x => x.SerialNo == "Q-1").Id);

            // BuildDateWhereClause's form for a range 2024-01-01..2024-12-31.
            var dated = List("70", "date(InspectDate) BETWEEN '2024-01-01' AND '2024-12-31'");
            // Q-1's newest row (March 2024) is in range. Q-2's row is from June 2023, so it drops
            // out.
            Assert.Equal("Q-1", Assert.Single(dated).SerialNo);
        }

        [Fact]
        public void SavingAQuarantineItemWithACorrectiveActionSyncsBoth()
        {
            // ItemDetailViewModel.ExecuteSaveCommand for a new category 7 item with a chosen criticality.
            var model = Item("Q-9", 70);
            // The action is linked by LocalItemId, while ItemID still holds the item's unsynced
            // ItemId.
            var ca = new CorrectiveActionsModel { CriticalityId = 2, Observation = "Cracked link", ItemID = model.ItemId, LocalItemId = model.Id, JobNo = FetchDataParam.jobNo, ModifiedOn = DateTime.Now };
            new CorrectiveActions().InsertUpdate(ca);

            // Sync is called with only the list here, and the check is that at least one record
            // synced.
            Assert.True(new InspectionItem().Sync(new List<InspectionItemModel> { model }) >= 1);
            var synced = new InspectionItem().Get(new InspectionItemModel { Id = model.Id }).Single();
            Assert.True(synced.ItemId > 0);

            // The action's ItemID is replaced with the server id before the action is synced.
            ca.ItemID = synced.ItemId;
            Assert.True(new CorrectiveActions().Sync(new List<CorrectiveActionsModel> { ca }) > 0);
            var savedCa = SQLite.GetAll<CorrectiveActionsModel>("", $"SELECT * FROM Corrective_Actions WHERE Id = {ca.Id}").Single();
            // A positive carID shows the server assigned an id to the action, and the stored row
            // keeps the server ItemId.
            Assert.True(savedCa.carID > 0);
            Assert.Equal(synced.ItemId, savedCa.ItemID);
        }

        [Fact]
        public void SavingAnMpiItemWithAPictureSyncsThePicture()
        {
            var model = Item("M-9", 20);
            string path = System.IO.Path.Combine(Globals.BASE_DIR, "m9.png");
            // An 8 by 8 bitmap saved as PNG provides a real file at the stored path.
            using (var bmp = new System.Drawing.Bitmap(8, 8)) bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            var pic = new InspectionItemPicturesModel { PicturePath = path, ItemMasterId = model.Id, IsUpdated = 1 };
            new InspectionItemPictures().InsertUpdate(pic);

            Assert.True(new InspectionItem().Sync(new List<InspectionItemModel> { model }) >= 1);
            var pics = SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures").Where(x => x.ItemMasterId == model.Id).ToList();
            Assert.Single(pics);
            // As in the other picture saves, each picture's SyncId is set to its local Id as a
            // string before the sync.
            foreach (var p in pics) p.SyncId = p.Id.ToString();
            Assert.Equal(1, new InspectionItemPictures().Sync(pics));
            // After the sync, no pending picture rows remain anywhere in the table.
            Assert.Empty(SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures"));
        }

        [Fact]
        public void DeletingASyncedItemRemovesItEverywhere()
        {
            var model = Item("Q-5", 70);
            // The count from Sync is not checked. The reload gives the server ItemId that
            // SyncDelete needs.
            new InspectionItem().Sync(new List<InspectionItemModel> { model });
            model = new InspectionItem().Get(new InspectionItemModel { Id = model.Id }).Single();

            // ExecuteDeleteCommand: soft delete, then SyncDelete by the server ItemId.
            Assert.True(new InspectionItem().Delete(model) > 0);
            // The soft delete alone removes the item from the listing.
            Assert.Empty(List("70"));
            Assert.Equal(1, new InspectionItem().SyncDelete(new List<DeletedItem> { new DeletedItem { Id = model.ItemId } }));
            // After SyncDelete the local row is gone, not just flagged.
            Assert.Empty(new InspectionItem().Get(new InspectionItemModel { Id = model.Id }));
        }

        [Fact]
        public void MovingAnItemToTheVisualRegisterChangesItsSubCategory()
        {
            var model = Item("Q-6", 70);

            // ExecuteMoveToVisualCommand.
            model.SubCategoryId = new SubCategory().Get(new SubCategoryModel { Name = "Visual Items Register" }).First().Id;
            // The item is saved again with the same local Id, so it moves rather than being
            // copied, which is why subcategory 70's list becomes empty.
            Assert.True(new InspectionItem().InsertUpdate(model) > 0);
            Assert.True(new InspectionItem().Sync(new List<InspectionItemModel> { model }) >= 1);

            Assert.Empty(List("70"));
            Assert.Equal("Q-6", Assert.Single(List("40")).SerialNo);
        }

        [Fact]
        public void AnUnsatisfactoryChecklistAnswerIsSavedWithItsCorrectiveAction()
        {
            var model = Item("Q-7", 70);
            new InspectionItem().Sync(new List<InspectionItemModel> { model });
            var prompt = new InspectionPromptDataModel { InspectionPrompt = new InspectionPromptModel { InspectionPromptId = 11 }, PromptResult = new InspectionResultModel { ItemId = model.ItemId, ItemMasterId = model.Id, InspectionPromptId = 11 } };
            bool unsatRaised = false;
            prompt.OnUnsatSelected += (s, e) => unsatRaised = true;
            // Setting IsUnsatisfactory must raise OnUnsatSelected and set PromptResult's option id
            // to 2.
            prompt.IsUnsatisfactory = true;
            Assert.True(unsatRaised);
            Assert.Equal(2, prompt.PromptResult.InspecPromptResultOptionId);

            // _inspectionPrompt_OnUnsatSelected: the result row first, then the action pointing at it.
            var results = new InspectionResults();
            // The result row is saved and synced first, so it has a server
            // InspectionPromptResultId that the action can point at.
            Assert.True(results.InsertUpdate(prompt.PromptResult) > 0);
            results.Sync(new List<InspectionResultModel> { prompt.PromptResult });
            var saved = results.Get(new InspectionResultModel { Id = prompt.PromptResult.Id }).Single();
            Assert.True(saved.InspectionPromptResultId > 0);

            // The action links to the result by both its server id and its local id.
            var ca = new CorrectiveActionsModel { InspectionPromptResultId = saved.InspectionPromptResultId, LocalInspectionPromptResultId = saved.Id, LocalItemId = model.Id, CriticalityId = 1, ActiveSince = DateTime.Now };
            Assert.True(new CorrectiveActions().InsertUpdate(ca) > 0);
            // Exactly one action is stored for the item, and it points at the local result row.
            Assert.Equal(saved.Id, new CorrectiveActions().Get(new CorrectiveActionsModel { LocalItemId = model.Id }).Single().LocalInspectionPromptResultId);
        }

        [Fact]
        public void AKitBoxsSelectedItemsAreAddedToTheRopeAccessGrid()
        {
            // KB-1 and KB-2 share kit box 5. L-1 belongs to no kit box.
            new AssetInventoryDAL().BulkInsertUpdate(new List<AssetInventoryModel> {
                new AssetInventoryModel { AssetInventoryId = 1, SerialNumber = "KB-1", KitBoxId = 5, KitBoxName = "Rescue kit" },
                new AssetInventoryModel { AssetInventoryId = 2, SerialNumber = "KB-2", KitBoxId = 5, KitBoxName = "Rescue kit" },
                new AssetInventoryModel { AssetInventoryId = 3, SerialNumber = "L-1" } });
            // The rope-access view model's grid and asset list as its constructor fills them (the constructor opens windows).
            var vm = (ItemInspectionViewModel)FormatterServices.GetUninitializedObject(typeof(ItemInspectionViewModel));
            vm.ItemsCollection = new ObservableCollection<ItemInspectionDataModel>();
            vm.AssetInventoryList = new ObservableCollection<AssetInventoryModel>(new AssetInventoryDAL().Get());
            // Run invokes a non-public instance method by name, passing one argument, which is
            // null for the add step.
            void Run(string command, object parameter) => typeof(ItemInspectionViewModel).GetMethod(command, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(vm, new[] { parameter });

            // OpenKitBoxCommand on the kit box's header row (BuildGroupedAssetInventory's, which needs WPF's
            // ListCollectionView), "Select all", one unticked, then AddSelectedKitBoxItemsCommand.
            Run("ExecuteOpenKitBoxCommand", new AssetInventoryModel { KitBoxId = 5, KitBoxName = "Rescue kit", IsKitBoxHeader = true });
            // The header row for kit box 5 opens the popup and fills KitBoxItems with that box's
            // assets.
            Assert.True(vm.IsKitBoxPopupOpen);
            // Select-all ticks both kit box items, and KB-1 is then unticked, so only KB-2 remains
            // selected.
            vm.IsAllKitBoxItemsSelected = true;
            vm.KitBoxItems.Single(x => x.SerialNumber == "KB-1").IsSelectedForGrid = false;
            Run("ExecuteAddSelectedKitBoxItems", null);

            // Only KB-2 is added, as a row in subcategory 78, and adding the items closes the
            // popup.
            var row = Assert.Single(vm.ItemsCollection);
            Assert.Equal("KB-2", row.SerialNo);
            Assert.Equal(78, row.SubCategoryId);
            Assert.False(vm.IsKitBoxPopupOpen);
        }

        [Fact]
        public void AnAssetAddedFromTheMpiEditorIsInItsAssetListAndStoredOnTheItem()
        {
            // The fetch steps for the asset categories and equipment types (DataProcessor.Fetch.cs).
            new RACategoryDAL().BulkInsertUpdate(new RACategoryDAL().Fetch(1, 10000).RACategories);
            new RAEquipTypeDAL().BulkInsertUpdate(new RAEquipTypeDAL().Fetch(1, 10000).RAEquipTypes);

            // ExecuteAddNewAsset with the MPI editor's "New Asset" parameter, then the dialog's Save.
            var dialog = new AssetInventoryViewModel(false);
            dialog.PreSelectEquipmentType("MPI");
            dialog.CurrentModel.AssetName = "Yoke";
            dialog.CurrentModel.SerialNumber = "Y-1";
            object saved = null;
            // The handler keeps the sender, which must be the dialog's CurrentModel once Save
            // completes.
            dialog.OnCompleted += (sender, e) => saved = sender;
            dialog.SaveCommand.Execute(null);
            Assert.Same(dialog.CurrentModel, saved);

            // LoadAssetInventories for an MPI item (category 2: equipment type 3) lists it, with its server id.
            var asset = new AssetInventoryDAL().Get(null).Single(x => x.RAEquipTypeId == 3);
            Assert.Equal("Y-1", asset.SerialNumber);
            // A positive AssetInventoryId shows the saved asset carries a server id.
            Assert.True(asset.AssetInventoryId > 0);

            // Picked in the editor's Asset list, it is saved with the item.
            var item = new ItemInspectionDataModel { SerialNo = "M-1", SubCategoryId = 20, ItemType = 5, JobNo = 1, AssetInventoryId = asset.AssetInventoryId };
            // CopyTo maps the grid model to an InspectionItemModel, and AssetInventoryId must
            // survive both the copy and the insert.
            var model = CommonMethods.CopyTo<InspectionItemModel>(item);
            Assert.Equal(1, new InspectionItem().InsertUpdate(model));
            Assert.Equal(asset.AssetInventoryId, new InspectionItem().Get(new InspectionItemModel { Id = model.Id }).Single().AssetInventoryId);
        }

        [Fact]
        public void TheEditorsResultsAndStatusesAreTwoLists()
        {
            var stored = Item("V-1", 40);
            stored.Result = "Pass";
            stored.Status = "Not Ok";
            // The item is saved again with a result and a status, on the same local row.
            new InspectionItem().InsertUpdate(stored);

            // The ItemDetailViewModel constructor's loads (the constructor opens windows): results, then statuses.
            var vm = (ItemDetailViewModel)FormatterServices.GetUninitializedObject(typeof(ItemDetailViewModel));
            // Both lists are read from the same ITEMMASTER table, and empty values are excluded,
            // so each list holds the one stored value.
            vm.Results = SQLite.GetDistinct("SELECT DISTINCT RESULT FROM ITEMMASTER WHERE RESULT != ''");
            vm.Statuses = SQLite.GetDistinct("SELECT DISTINCT Status FROM ITEMMASTER WHERE Status != ''");

            Assert.Equal(new[] { "Pass" }, vm.Results);
            Assert.Equal(new[] { "Not Ok" }, vm.Statuses);
        }

        [Fact]
        public void AThreeMonthPeriodMovesTheNextExamWithTheInspectDate()
        {
            // The editor's period combo (ComboBox_SelectionChanged) sets 3 months, then the date is changed.
            var item = new ItemInspectionDataModel { InspectDate = "01/10/2026" };
            // Three months from 02/20/2026 (month/day/year) gives 2026-05-20. The January date no
            // longer counts once the inspect date changes.
            item.NextExamDuration = 3;
            item.InspectDate = "02/20/2026";
            Assert.Equal("2026-05-20", item.DateNextThExam);
        }

        [Fact]
        public void AnItemWithoutSubCategoryIsRefusedByTheServerAndStaysUnsynced()
        {
            // Subcategory 0 means the item has none.
            var model = Item("X-1", 0);
            // Sync reports 0, ItemId stays 0 and IsUpdated stays 1, so the row is left pending for
            // a later sync.
            Assert.Equal(0, new InspectionItem().Sync(new List<InspectionItemModel> { model }));
            var stored = new InspectionItem().Get(new InspectionItemModel { Id = model.Id }).Single();
            Assert.Equal(0, stored.ItemId);
            Assert.Equal(1, stored.IsUpdated);
        }
    }
}
