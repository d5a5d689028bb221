/*
 * Exercises the local save, sync and delete paths for several inspection kinds against the
 * fixture's API server. Each test starts from a fresh database, a logged-in session and rig 1 /
 * job 1001. A typical test writes a record through a DAL InsertUpdate, pushes it with Sync, then
 * reads it back locally and through Fetch to compare server ids and fields. The helpers SaveUtm,
 * SaveAndSync and SaveEquipment repeat command steps that several tests share. The last test
 * builds a view model without its constructor and reads a private event field by reflection.
 */
using ApiManager.Response;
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
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Inspection kinds (UTM, NDT, containers, crane, rope access). Their view models and data models hold
    /// WPF-typed members, which Mono cannot load, so each test makes the DAL calls the command makes, in
    /// its order, on the same data, against the stand-in server.
    /// </summary>
    public class InspectionKindsTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. The database
        /// is reset first, so no rows carry over between tests. The base URL is set before Login
        /// and the fetch parameters. Rig 1 and job 1001 match the Fetch(1, 1001) calls the tests
        /// make.
        /// </summary>
        public InspectionKindsTests(ApiServerFixture server)
        {
            TestDb.Fresh();
            Globals.BASE_URL = server.BaseUrl;
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
            FetchDataParam.rigId = 1;
            FetchDataParam.jobNo = 1001;
        }

        /// <summary>UTMInspectionViewModel.LoadData's query for the UTM category's subcategory (63).</summary>
        private static List<UTMInspectionModel> UtmList() =>
            SQLite.GetAll<UTMInspectionModel>("", "SELECT * FROM UTM_Item_Inspections WHERE SUBCATEGORYID IN (63) AND ISDELETED = 0 ORDER BY createdon DESC");

        /// <summary>SaveCommand on a new inspection: the copy carries SyncId "0" (UTMId 0), InsertUpdate, then Sync.</summary>
        private static UTMInspectionModel SaveUtm()
        {
            // The measurements are carried as strings. OrgThk "12.5" is the value the listing test
            // later compares on the server copy.
            var request = new UTMInspectionModel { SerialNumber = "P-1", ItemtypeId = 5, InspectorId = 2, Representative = "TRUE", MaxAllowDim = "9",
                OrgThk = "12.5", RuleThk = "10", GaugedPort = "12.1", GaugedStarboard = "12.2", DimPort = "0.4", DimPortPct = "3", DimStarboard = "0.3", DimStarboardPct = "2", SyncId = "0" };
            // InsertUpdate must report one row written before Sync is given the same request
            // object, with false as its second argument.
            Assert.Equal(1, new UTMInspectionDAL().InsertUpdate(request));
            Assert.Equal(1, new UTMInspectionDAL().Sync(new List<UTMInspectionModel> { request }, false));
            // Single() fails the helper if more than one visible row exists, which holds because
            // each test starts from an empty table.
            return UtmList().Single();
        }

        [Fact]
        public void ANewUtmInspectionIsSavedListedAndSyncedWithItsServerId()
        {
            var saved = SaveUtm();

            Assert.Equal("P-1", saved.SerialNumber);
            // A positive UTMInspectId shows that the sync wrote the server's id back onto the
            // local row.
            Assert.True(saved.UTMInspectId > 0);
            // IsUpdated 0 means the row is no longer pending, and Count(true) is expected to be 0
            // once the only row has synced.
            Assert.Equal(0, saved.IsUpdated);
            Assert.Equal(0, new UTMInspectionDAL().Count(true));
            // The server record is matched to the local row through the UTMInspectId that the sync
            // stored, within the rig and job set in the constructor.
            var onServer = new UTMInspectionDAL().Fetch(1, 1001).UTM_Item_InspectionsList.Single(x => x.UTMInspectId == saved.UTMInspectId);
            Assert.Equal("12.5", onServer.OrgThk);
        }

        [Fact]
        public void DeletingASyncedUtmInspectionRemovesItHereAndOnTheServer()
        {
            var saved = SaveUtm();

            // DeleteCommand: soft delete, then SyncDelete by the server id.
            Assert.Equal(1, new UTMInspectionDAL().Delete(saved));
            // The soft-deleted row leaves the listing at once, before any server call, because
            // UtmList filters on ISDELETED = 0.
            Assert.Empty(UtmList());
            // SyncDelete identifies the record by its server id rather than the local Id, so it
            // needs the UTMInspectId that SaveUtm's sync wrote back.
            Assert.Equal(1, new UTMInspectionDAL().SyncDelete(new List<DeletedItem> { new DeletedItem { Id = saved.UTMInspectId } }));

            // Get() returns nothing after SyncDelete, so the local row is expected to be gone, not
            // just flagged as deleted.
            Assert.Empty(new UTMInspectionDAL().Get());
            Assert.DoesNotContain(new UTMInspectionDAL().Fetch(1, 1001).UTM_Item_InspectionsList, x => x.UTMInspectId == saved.UTMInspectId);
        }

        /// <summary>
        /// Finds an item among the job's server items by its server ItemId, so it only works after
        /// the item has synced. Single throws if the item is absent or appears twice.
        /// </summary>
        private static BulkItemResponse OnServer(InspectionItemModel item) =>
            new InspectionItem().Fetch(1, 1001).InspectionItems.Single(x => x.ItemId == item.ItemId);

        /// <summary>
        /// ItemDetailViewModel.ExecuteSaveCommand for an item of a kind: the item, its pictures and the item's
        /// sync; then the same item read back (the sync writes its server id there).
        /// </summary>
        private static InspectionItemModel SaveAndSync(InspectionItemModel model, params string[] pictureNames)
        {
            // This must succeed first, because model.Id is the local id the picture rows point at
            // through ItemMasterId.
            Assert.True(new InspectionItem().InsertUpdate(model) > 0);
            foreach (string name in pictureNames)
            {
                string path = Path.Combine(Globals.BASE_DIR, name);
                // Each picture name becomes a file in BASE_DIR holding the bytes decoded from the
                // fixed Base64 literal. The same path is stored as both the picture and the
                // thumbnail.
                File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
                new InspectionItemPictures().InsertUpdate(new InspectionItemPicturesModel { PicturePath = path, ThumbnailPath = path, ItemMasterId = model.Id, IsUpdated = 1 });
            }
            // The item is synced before its pictures, and Sync must report exactly one item.
            Assert.Equal(1, new InspectionItem().Sync(new List<InspectionItemModel> { model }, true));
            // GetUnsync returns pending rows from the whole table, so the Where keeps only this
            // item's pictures.
            var pictures = SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures").Where(x => x.ItemMasterId == model.Id).ToList();
            // Each picture's SyncId is set to its local Id as a string before the pictures are
            // synced.
            pictures.ForEach(x => x.SyncId = x.Id.ToString());
            // With no picture names, Sync is skipped and 0 is compared with 0. Otherwise Sync must
            // report one per picture, for example 1 for "n.png".
            Assert.Equal(pictureNames.Length, pictures.Count == 0 ? 0 : new InspectionItemPictures().Sync(pictures));
            // Reading the row back by local Id gives the copy that carries the server ItemId,
            // which callers then pass to OnServer.
            return new InspectionItem().Get(new InspectionItemModel { Id = model.Id }).Single();
        }

        /// <summary>
        /// Runs once per inline pair of category id and subcategory id, so the same save and sync
        /// path is checked for both NDT kinds.
        /// </summary>
        [Theory]
        [InlineData(2, 20)]  // MPI Items
        [InlineData(3, 30)]  // Dye pen Items
        public void AnNdtItemIsSavedWithItsPictureAndInspectionUnitAndSynced(int categoryId, int subCategoryId)
        {
            // The unit the editor offers for this category (GetSortedUnits).
            new InspectionUnit().InsertUpdate(new InspectionUnitModel { InspectionUnitId = 11, CategoryId = categoryId, UnitSerialNumber = "Y-7" });
            // Get filtered by CategoryId must return exactly the unit just inserted, so
            // InspectionUnitId 11 is the value the item carries to the server.
            var unit = new InspectionUnit().Get(new InspectionUnitModel { CategoryId = categoryId }).Single();

            var saved = SaveAndSync(new InspectionItemModel { SerialNo = "N-" + categoryId, SubCategoryId = subCategoryId, ItemType = 4, Description = "Hook",
                LocationId = 2, StandardId = 3, InspectorId = 2, InspectionUnitId = unit.InspectionUnitId, Technique = "Wet Visible", InspectDate = "2024-03-05", JobNo = 1001 }, "n.png");

            // A positive ItemId shows that SaveAndSync's read-back picked up the server id.
            Assert.True(saved.ItemId > 0);
            var onServer = OnServer(saved);
            // The server copy keeps unit 11 and the technique, and it holds the single picture
            // that SaveAndSync uploaded.
            Assert.Equal(11, onServer.InspectionUnitId);
            Assert.Equal("Wet Visible", onServer.Technique);
            Assert.Single(onServer.InspectionItemPictures);
        }

        [Fact]
        public void AnUltrasonicItemsUtAndTransducerUnitsAreSavedAndSyncedWithTheServerItemId()
        {
            // Subcategory 105 is the one this test uses for an ultrasonic item. The item is saved
            // locally here but not synced yet.
            var model = new InspectionItemModel { SerialNo = "U-1", SubCategoryId = 105, ItemType = 4, Description = "Weld", LocationId = 2, StandardId = 3, InspectorId = 2, JobNo = 1001 };
            Assert.True(new InspectionItem().InsertUpdate(model) > 0);
            // The UT asset and the transducer chosen on the form, saved before the item's sync (ItemId still 0).
            Assert.Equal(2, new InspectionItem().SaveInspectionItemsUnits(model.Id, model.ItemId, new List<InspectionItemsUnitsModel> {
                new InspectionItemsUnitsModel { AssetInventoryId = 31 }, new InspectionItemsUnitsModel { AssetInventoryId = 32 } }));
            // The item sync happens after its units were stored, so those unit rows still hold
            // ItemId 0.
            Assert.Equal(1, new InspectionItem().Sync(new List<InspectionItemModel> { model }, true));
            var synced = new InspectionItem().Get(new InspectionItemModel { Id = model.Id }).Single();

            // The units were saved while ItemId was 0, so the server ItemId is written into them
            // by local item id before they are synced.
            SQLiteHelper.ExecuteQuery($"UPDATE InspectionItems_Units SET ItemId = {synced.ItemId} WHERE LocalItemId = {model.Id}");
            // Only rows still marked IsUpdated 1 are picked, which should be the two units saved
            // above.
            var units = SQLite.GetAll<InspectionItemsUnitsModel>("", $"SELECT * FROM InspectionItems_Units WHERE LocalItemId = {model.Id} AND IsUpdated = 1");
            // Sync must report both units.
            Assert.Equal(2, new InspectionItem().SyncInspectionItemsUnits(units));

            var stored = SQLite.GetAll<InspectionItemsUnitsModel>("", $"SELECT * FROM InspectionItems_Units WHERE LocalItemId = {model.Id}");
            // AssetInventoryId is nullable, so the expected array is int?. Ordering makes the
            // check independent of the order rows come back in.
            Assert.Equal(new int?[] { 31, 32 }, stored.Select(x => x.AssetInventoryId).OrderBy(x => x));
            // After the sync, each unit row carries the item's server ItemId, a server unit id,
            // and IsUpdated 0.
            Assert.All(stored, x => { Assert.Equal(synced.ItemId, x.ItemId); Assert.True(x.InspectionItemsUnitsId > 0); Assert.Equal(0, x.IsUpdated); });
        }

        /// <summary>ExecuteSaveCommand's container step (category 1051): rows kept, rows gone from the grid deleted.</summary>
        private static void SaveEquipment(InspectionItemModel model, List<ContainerEquipmentModel> rows)
        {
            // One DAL instance is used for the read, the saves and the deletes in this helper.
            var dal = new ContainerEquipDAL();
            // Ids of the rows already stored for this item are taken before saving, so rows that
            // the grid no longer holds can be found afterwards.
            var existingIds = dal.GetByLocalItemId(model.Id).Select(x => x.LocalContainerEquipmentId).ToList();
            // Each row is tied to the item's local Id and its current server ItemId, which is 0 if
            // the item has not synced yet.
            foreach (var row in rows) { row.LocalItemId = model.Id; row.ItemId = model.ItemId; Assert.Equal(1, dal.InsertUpdate(row)); }
            // Rows whose LocalContainerEquipmentId is still 0 are not counted as kept. This relies
            // on InsertUpdate having set that id on each row it just saved.
            var keptIds = rows.Where(x => x.LocalContainerEquipmentId > 0).Select(x => x.LocalContainerEquipmentId).ToList();
            // For example, if stored ids are [a, b] and the grid now holds only a's row, keptIds
            // is [a], so b is deleted.
            foreach (int id in existingIds.Where(x => !keptIds.Contains(x))) dal.Delete(id);
        }

        [Fact]
        public void AContainersEquipmentRowsAreSavedWithItAndSyncedUnderItsServerId()
        {
            // Subcategory 151 is the container item here. It is saved locally first, so its ItemId
            // is still 0.
            var model = new InspectionItemModel { SerialNo = "C-1", SubCategoryId = 151, ItemType = 4, Description = "Container", LocationId = 2, StandardId = 3, InspectorId = 2, JobNo = 1001 };
            Assert.True(new InspectionItem().InsertUpdate(model) > 0);
            var rows = new List<ContainerEquipmentModel> {
                new ContainerEquipmentModel { Type = "Sling", SerialNumber = "S-1", SWL = "2t", IsModified = true },
                new ContainerEquipmentModel { Type = "Shackle", SerialNumber = "S-2", SWL = "1t", IsModified = true } };
            // The equipment is saved before the item syncs, so both rows are stored with ItemId 0.
            SaveEquipment(model, rows);
            // The item sync must report one item before the equipment can be sent under the item's
            // server id.
            Assert.Equal(1, new InspectionItem().Sync(new List<InspectionItemModel> { model }, true));
            // This relies on Sync having written the server ItemId onto model itself, since
            // OnServer(model) below also looks the item up by that id.
            rows.ForEach(x => x.ItemId = model.ItemId);
            // Sync must report both equipment rows.
            Assert.Equal(2, new ContainerEquipDAL().Sync(rows));

            // Ordering the serial numbers makes the comparison independent of the server's row
            // order.
            Assert.Equal(new[] { "S-1", "S-2" }, OnServer(model).ContainerEquipmentList.Select(x => x.SerialNumber).OrderBy(x => x));
            // Saved again with the second row removed from the grid: it is deleted locally.
            SaveEquipment(model, rows.Take(1).ToList());
            // Only S-1 remains stored for the local item after the second save.
            Assert.Equal("S-1", new ContainerEquipDAL().GetByLocalItemId(model.Id).Single().SerialNumber);
        }

        [Fact]
        public void ACraneLiftingMediaRowIsSavedSyncedAndShownAgainWhenTheCraneIsReopened()
        {
            // The crane is saved and synced without pictures, so crane.ItemId is the server id its
            // media rows are filed under.
            var crane = SaveAndSync(new InspectionItemModel { SerialNo = "K-1", SubCategoryId = 110, ItemType = 4, Description = "Crane", LocationId = 2, StandardId = 3, InspectorId = 2, JobNo = 1001 });
            var mediaTypes = new List<MediaTypeModel> { new MediaTypeModel { MediaType = "Crane Lifting Media", Medias = new List<string> { "Hoist Wire Rope (A)", "Hoist Wire Rope (B)" } } };
            // BuildDisplayList gives header rows (IsMediaType) and rows for the media names. Its
            // two non-header rows here are why Sync below reports 2.
            var grid = DisplayItemHelper.BuildDisplayList(mediaTypes, crane.ItemId, crane.Id);
            // Only the first media row is filled in, but the second media row is still saved and
            // synced by the loop below.
            var row = grid.First(x => !x.IsMediaType);
            row.IDNumber = "WR-9";
            row.MBL_SWL = "12t";

            // GridSaveCommand: every non-header row saved (a new one gets its Id as SyncId), then one sync.
            var dao = new CraneLifingMediaDAL();
            var entities = new List<CraneLiftingMediaModel>();
            foreach (var item in grid.Where(x => !x.IsMediaType))
            {
                // Media and MediaType are trimmed with null-safe calls. SyncId comes from the grid
                // row as it stands.
                var entity = new CraneLiftingMediaModel { MediaId = item.MediaId, ItemId = crane.ItemId, ItemMasterId = crane.Id, Media = item.Media?.Trim(), MediaType = item.MediaType?.Trim(),
                    IDNumber = item.IDNumber, MBL_SWL = item.MBL_SWL, SyncId = item.SyncId };
                Assert.Equal(1, dao.InsertUpdate(entity));
                // A row without a SyncId takes its own local Id as its SyncId. That value is
                // written with a second InsertUpdate whose count is not checked.
                if (string.IsNullOrEmpty(entity.SyncId)) { entity.SyncId = entity.Id.ToString(); dao.InsertUpdate(entity); }
                entities.Add(entity);
            }
            // One Sync call sends both media rows.
            Assert.Equal(2, dao.Sync(entities));

            // Reopening passes the stored rows for the crane's server and local ids, so the grid
            // can show saved values in place of blanks.
            var reopened = DisplayItemHelper.BuildDisplayList(mediaTypes, crane.ItemId, crane.Id, dao.GetByItemId(crane.ItemId, crane.Id));
            var shown = reopened.Single(x => x.Media == "Hoist Wire Rope (A)");
            Assert.Equal("WR-9", shown.IDNumber);
            // A positive MediaId shows that the sync stored a server id on the row, and the
            // reopened grid carried it.
            Assert.True(shown.MediaId > 0);
            // The server must hold a row with that MediaId and the "12t" rating.
            Assert.Contains(OnServer(crane).CraneLiftingMediaList, x => x.MediaId == shown.MediaId && x.MBL_SWL == "12t");
        }

        [Fact]
        public void ARopeAccessGridRowIsSavedWithTheNaManufacturerTheFirstSaveCreatedAndSynced()
        {
            // Lookups as fetched from the server: the "Rope Access" item type and its "NA" standard.
            new ItemType().InsertUpdate(new ItemTypeModel { ItemTypeID = 40, Name = "Rope Access", CategoryTypeId = 1 });
            // Standard 60, named "NA", belongs to item type 40.
            new Standards().InsertUpdate(new StandardModel { StandardID = 60, Name = "NA", ItemtypeID = 40 });
            var raType = new ItemType().GetExistingItemType("Rope Access");
            // ItemTypeID is used when it is set, otherwise the local Id. Here it is 40, since the
            // type was inserted with that id.
            int raTypeId = raType.ItemTypeID > 0 ? raType.ItemTypeID : raType.Id;

            // EnsureNaManufacturerForRopeAccess on the first grid save: no "NA" yet, so it is created (no address).
            var manufacturers = new Manufacturer();
            // Null means no "NA" manufacturer exists yet, which is the branch that creates one.
            Assert.Null(manufacturers.GetExistingManufacturer("NA"));
            var created = new ManufacturerModel { ManufactureName = "NA", ItemtypeId = raTypeId, IsNew = true };
            // The first insert must return a positive value. The row then takes its local Id as
            // SyncId.
            Assert.True(manufacturers.InsertUpdate(created) > 0);
            created.SyncId = created.Id.ToString();
            // The new manufacturer gets one more than the highest stored ManufactureId, for
            // example 1 when that maximum is 0, and is written again with both values.
            created.ManufactureId = manufacturers.GetMaxManufacturerID() + 1;
            manufacturers.InsertUpdate(created);
            // The next grid save finds it instead of creating another.
            var na = manufacturers.GetExistingManufacturer("NA");
            // The lookup returns the same local row, so a later grid save would reuse it rather
            // than add another "NA".
            Assert.Equal(created.Id, na.Id);

            // The row AddFromGrid made (subcategory 78), filled in, takes the type, NA manufacturer and NA standard.
            var row = new InspectionItemModel { SerialNo = "RA-1", SubCategoryId = 78, Quantity = "1", Result = "Accepted", Condition = "Pass", ReportType = "LEEA",
                InspectDate = DateTime.Now.ToString("dd/MMM/yyyy"), LocationId = 2, InspectorId = 2, JobNo = 1001 };
            row.ItemType = raTypeId;
            // ManufactureId is used when it is set, otherwise the local Id, the same fallback used
            // for the item type.
            row.ManufacturerId = na.ManufactureId > 0 ? na.ManufactureId : na.Id;
            // The standard is matched by name (compared in upper case) and by the row's item type,
            // which gives StandardID 60.
            row.StandardId = new Standards().Get(null).Single(x => x.Name.ToUpper() == "NA" && x.ItemtypeID == row.ItemType).StandardID;
            // SyncId is taken from row.Id before the row is inserted, so it holds whatever Id a
            // new model starts with.
            row.SyncId = row.Id.ToString();
            Assert.Equal(1, new InspectionItem().InsertUpdate(row));
            // Sync is called with false as its second argument, as the UTM save does.
            Assert.Equal(1, new InspectionItem().Sync(new List<InspectionItemModel> { row }, false));

            // The row is read back by local Id to get the server ItemId that OnServer needs.
            var onServer = OnServer(new InspectionItem().Get(new InspectionItemModel { Id = row.Id }).Single());
            Assert.Equal(40, onServer.ItemType);
            // The server keeps the ManufactureId assigned above, not the local Id.
            Assert.Equal(created.ManufactureId, onServer.ManufacturerId);
            Assert.Equal("Pass", onServer.Condition);
        }

        [Fact]
        public void ARowOnTheRopeAccessGridsSecondPageHasItsFailHandled()
        {
            // GetUninitializedObject creates the view model without running its constructor, so
            // only the members set below hold values.
            var vm = (ItemInspectionViewModel)FormatterServices.GetUninitializedObject(typeof(ItemInspectionViewModel));
            vm.ItemsCollection = new ObservableCollection<ItemInspectionDataModel>();
            // MoveToNextPage: a new collection, then the page's rows added to it.
            vm.ItemsCollection = new ObservableCollection<ItemInspectionDataModel>();
            var row = new ItemInspectionDataModel();
            vm.ItemsCollection.Add(row);

            // Condition set to Fail raises OnFailSelected; its handler GridItem_OnFailSelected opens the
            // corrective action through ItemDetailViewModel, which opens windows, so it is found, not run.
            var onFail = (EventHandler)typeof(ItemInspectionDataModel).GetField("OnFailSelected", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(row);
            // Exactly one handler must exist, and it must be this view model's
            // GridItem_OnFailSelected, so the row is not subscribed twice.
            Assert.Single(onFail.GetInvocationList(), h => h.Target == vm && h.Method.Name == "GridItem_OnFailSelected");
        }
    }
}
