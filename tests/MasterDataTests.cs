/*
 * Exercises master-data saves end to end: each test writes a model through its DAL class, builds a
 * request from the saved model, syncs it to the server fixture and reads the result back through
 * the DAL or a view model. xUnit builds a new instance for every test but shares the one fixture,
 * so the constructor resets the database, sets the server address and logs in before each test.
 * The saves follow a common order. A first InsertUpdate creates the row and its local Id, a second
 * one stores the SyncId and the next id from the table's maximum, then come any link rows, and
 * Sync runs last. Two tests create view models without running their constructors and fill only
 * the members their code paths read.
 */
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Master-data saves on a fresh database, synced to the stand-in API. View models that hold a
    /// form in a field cannot be constructed under Mono; for them the test makes the DAL calls of their
    /// SaveCommand, in its order, or runs their keyword filter and Edit on an instance made without the
    /// constructor. A sync count of 1 is what makes the command report "Saved and Synced".
    /// </summary>
    public class MasterDataTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// Runs before every test, so no test sees rows left by another. Globals.BASE_URL is
        /// assigned before Login so the login and later syncs address the fixture's server.
        /// </summary>
        public MasterDataTests(ApiServerFixture server)
        {
            TestDb.Fresh();
            Globals.BASE_URL = server.BaseUrl;
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
        }

        [Fact]
        public void StandardTypeIsSavedSyncedListedAndRefusedTwice()
        {
            var vm = new StandardTypeViewModel();
            vm.CurrentModel.StandardName = "ASME B30";
            // A null lookup is the duplicate check passing: no stored type has this name yet.
            Assert.Null(vm.GetStandardType(vm.CurrentModel.StandardName));
            var db = new StandardType();
            // The insert returns 1 and leaves the new local Id on CurrentModel, which the next
            // lines copy into the request's SyncId.
            Assert.Equal(1, db.InsertUpdate(vm.CurrentModel));
            var request = CommonMethods.CopyTo<StandardTypeRequestModel>(vm.CurrentModel);
            // The request carries the local row Id as its SyncId, tying the server's answer to
            // this row.
            request.SyncId = vm.CurrentModel.Id;
            Assert.Equal(1, db.Sync(new List<StandardTypeRequestModel> { request }));

            // Keyword is set by the initializer after the constructor has loaded the list, so the
            // filter runs on loaded rows. The lowercase "asme" matching "ASME B30" shows the
            // filter ignores case.
            var list = new StandardTypeViewModel { Keyword = "asme" };
            // Synced is true only if the sync wrote its result back onto the local row.
            Assert.True(list.ItemsCollection.Single().Synced);
            // A new entry of the same name finds a stored row with a StandardID: the save refuses it.
            Assert.True(list.GetStandardType("asme b30").StandardID > 0);
        }

        [Fact]
        public void StandardIsSavedWithNextIdAndRefusedTwice()
        {
            var db = new Standards();
            var model = new StandardModel { Name = "EN 13889", Standardtypeid = 3, ItemtypeID = 7, IsNew = true };
            // The existence check takes both the name and the item type.
            Assert.False(db.CheckIfStandardsExists(model.Name, model.ItemtypeID));
            // This first insert creates the row. The StandardID is assigned afterwards and stored
            // by the second InsertUpdate.
            Assert.Equal(1, db.InsertUpdate(model));
            // On a fresh database GetMaxStandardID gives 0 here, so 0 + 1 = 1, as the assertion
            // below checks.
            model.StandardID = db.GetMaxStandardID() + 1;
            db.InsertUpdate(model);
            Assert.Equal(1, model.StandardID);
            var request = CommonMethods.CopyTo<StandardRequestModel>(model);
            request.SyncId = model.Id;
            // An item type's failed upload under the same SyncId stays in the sync log for its retry.
            new SyncResult { ErrorOccured = true, EntityName = "ItemType", SyncId = model.Id.ToString(), ErrorMessage = "offline" }.Save();
            // The sync still returns 1 while an unrelated error entry sits in the log.
            Assert.Equal(1, db.Sync(new List<StandardRequestModel> { request }));
            // Only the entity name is matched, so the ItemType entry saved above is what satisfies
            // this.
            Assert.Contains(new SyncResult().GetAll(), x => x.EntityName == "ItemType");

            Assert.Contains(db.Fetch(1, 10000).Standards, x => x.Name == "EN 13889");
            // A lowercase name with item type 7 still counts as existing, so the duplicate check
            // is case-insensitive.
            Assert.True(db.CheckIfStandardsExists("en 13889", 7));
        }

        [Fact]
        public void ItemTypeIsSavedWithCategoryLinksAndRefusedTwice()
        {
            var db = new ItemType();
            var model = new ItemTypeModel { Name = "Shackle", CategoryTypeId = 2, IsNew = true };
            // Null means no stored item type has this name, so the save may go ahead.
            Assert.Null(db.GetExistingItemType(model.Name));
            Assert.Equal(1, db.InsertUpdate(model));
            // The SyncId is the local Id as a string. It can only be set after the first insert
            // has produced that Id.
            model.SyncId = model.Id.ToString();
            // Next server-style id: the table's maximum plus one.
            model.ItemTypeID = db.GetMaxItemTypeID() + 1;
            db.InsertUpdate(model);
            // Existing links for this item type are removed before the selected categories are
            // written. A re-save therefore replaces the links and never adds to them.
            new ItemTypeCategory().DeleteAll(model.ItemTypeID);
            // One link row per ticked category, holding both the server ItemTypeID and the local
            // Id.
            foreach (int category in new[] { 4, 5 })
                new ItemTypeCategory().InsertUpdate(new ItemTypeCategoryModel { CategoryId = category, ItemtypeId = model.ItemTypeID, LocalItemTypeId = model.Id });
            var request = model.CopyTo<ItemTypeRequestModel>();
            request.SyncId = model.Id;
            // The request lists the same category ids as the link rows just written.
            request.CategoryId = new List<int> { 4, 5 };
            Assert.Equal(1, db.Sync(new List<ItemTypeRequestModel> { request }));

            // Links are found by local Id, and exactly the two written ones come back.
            Assert.Equal(2, new ItemTypeCategory().Get(new ItemTypeCategoryModel { LocalItemTypeId = model.Id }).Count);
            // An uppercase name still finds the row, and it holds a positive ItemTypeID.
            Assert.True(db.GetExistingItemType("SHACKLE").ItemTypeID > 0);
        }

        [Fact]
        public void ItemTypeSavedFromThePopupIsSyncedWithItsServerIdWrittenBack()
        {
            // PopupSaveCommand: the write, its SyncId, the link, then the request built from the written row.
            var db = new ItemType();
            // Unlike the form save, this path never assigns an ItemTypeID from the table maximum
            // before syncing.
            var model = new ItemTypeModel { Name = "Audit sling", CategoryTypeId = 2, IsNew = true };
            Assert.Equal(1, db.InsertUpdate(model));
            model.SyncId = model.Id.ToString();
            db.InsertUpdate(model);
            // The link is written with whatever ItemTypeID the model still holds. Only the sync
            // supplies the real one.
            new ItemTypeCategory().InsertUpdate(new ItemTypeCategoryModel { CategoryId = 4, ItemtypeId = model.ItemTypeID, LocalItemTypeId = model.Id });
            var request = model.CopyTo<ItemTypeRequestModel>();
            request.SyncId = model.Id;
            request.CategoryId = new List<int> { 4 };
            Assert.Equal(1, db.Sync(new List<ItemTypeRequestModel> { request }));

            // The row is read again by local Id to see what the sync wrote back.
            var saved = db.Get(new ItemTypeModel { Id = model.Id }).Single();
            // A positive ItemTypeID can only have come from the server's reply, since none was
            // assigned locally.
            Assert.True(saved.ItemTypeID > 0);
            // IsUpdated is 0 after a successful sync.
            Assert.Equal(0, saved.IsUpdated);
            // The link row now holds the same server id, so the sync also updates links found by
            // LocalItemTypeId.
            Assert.Equal(saved.ItemTypeID, new ItemTypeCategory().Get(new ItemTypeCategoryModel { LocalItemTypeId = model.Id }).Single().ItemtypeId);
        }

        [Fact]
        public void EditingASecondItemTypeTicksOnlyItsOwnCategories()
        {
            // No constructor runs, so every field is at its default and only SelectedCategories is
            // filled in.
            var vm = (ItemTypeViewModel)FormatterServices.GetUninitializedObject(typeof(ItemTypeViewModel));
            vm.SelectedCategories = new[] { 4, 5, 6 }.Select(id => new MultipleChoiceItem { ID = id }).ToList();
            // ExecuteEditCommand is a private instance method, hence the non-public binding flags.
            var edit = typeof(ItemTypeViewModel).GetMethod("ExecuteEditCommand", BindingFlags.Instance | BindingFlags.NonPublic);
            // PopupModel is left unset, so each Edit stops after the ticks, before its form (no WPF here).
            foreach (var cats in new[] { new[] { 4, 5 }, new[] { 6 } })
                Record.Exception(() => edit.Invoke(vm, new object[] { new ItemTypeDataModel { ItemType = new ItemTypeModel(),
                    Categories = cats.Select(c => new ItemTypeCategoryModel { CategoryId = c }).ToList() } }));

            // After editing an item with 4 and 5 and then one with 6, only 6 is ticked. Edit must
            // clear the earlier item's ticks, not just add new ones.
            Assert.Equal(new[] { 6 }, vm.SelectedCategories.Where(x => x.IsSelected).Select(x => x.ID));
        }

        [Fact]
        public void ManufacturerIsSavedLinkedAndUnlinked()
        {
            var db = new Manufacturer();
            var model = new ManufacturerModel { ManufactureName = "Crosby", Address = "Tulsa", ItemtypeId = 9, IsNew = true };
            // Null means the name is free.
            Assert.Null(db.GetExistingManufacturer(model.ManufactureName));
            Assert.Equal(1, db.InsertUpdate(model));
            model.SyncId = model.Id.ToString();
            // Next manufacturer id: the maximum plus one.
            model.ManufactureId = db.GetMaxManufacturerID() + 1;
            db.InsertUpdate(model);
            // The link ties item type 9 to both the local and server manufacturer ids and reuses
            // the manufacturer's SyncId.
            var link = new ItemTypeManufacturerModel { ItemTypeId = 9, LocalManId = model.Id, ManufacturerId = model.ManufactureId, SyncId = model.SyncId };
            Assert.Equal(1, new ItemTypeManufacturer().InsertUpdate(link));
            var request = CommonMethods.CopyTo<ManufacturerRequestModel>(model);
            request.SyncId = model.Id;
            // The item type goes in twice, once as a plain id list and once as
            // item-type/manufacturer pairs.
            request.ItemTypeIdList = new List<int> { 9 };
            request.ItemTypeManufacturer = new List<ItemTypeManufacturerRequest> { new ItemTypeManufacturerRequest { ManufactureId = model.ManufactureId, ItemTypeId = 9 } };
            Assert.Equal(1, db.Sync(new List<ManufacturerRequestModel> { request }));

            // The lookup returns the same local Id, so the sync updated the existing row rather
            // than adding one.
            Assert.Equal(model.Id, db.GetExistingManufacturer("Crosby").Id);
            // Deleting by item type and manufacturer removes exactly one link row.
            Assert.Equal(1, new ItemTypeManufacturer().Delete(9, model.ManufactureId));
            Assert.Empty(new ItemTypeManufacturer().Get(new ItemTypeManufacturerModel { ManufacturerId = model.ManufactureId }));
        }

        [Fact]
        public void TwoLocationsSavedAndSyncedStayListedAfterTheRefillAndAreRefusedTwice()
        {
            // An item at server location 1, which is not the local location 1 synced below, keeps its location.
            new InspectionItem().BulkInsertUpdate(new List<InspectionItemModel> { new InspectionItemModel { ItemId = 900, SerialNo = "SN-1", LocationId = 1, LocalLocationId = 99 } });
            // Each name runs the full save. The second pass also shows that the refill keeps the
            // first location.
            foreach (string name in new[] { "Drill Floor", "Moonpool" })
            {
                // SaveCommand of a new location: the check, both rows, the sync, then the table refilled from the server.
                var vm = new LocationViewModel(isAddUpdate: true);
                // The check passes for a name that has not been stored yet.
                Assert.False(vm.CheckIfLocationExists(name));
                var location = new InternalRigLocationModel { Name = name };
                // The insert gives the internal location its LocalId, which the location row below
                // points to twice.
                Assert.Equal(1, new InternalRigLocation().InsertUpdate(location));
                // The client and rig are taken from the view model, so the row matches the list's
                // filters.
                Assert.Equal(1, new Locations().InsertUpdate(new LocationModel { LocationName = name, InternalRigLocationId = location.LocalId,
                    LocalInternalLocationId = location.LocalId, ClientId = vm.CurrentClient, RigId = vm.CurrentRig }));
                // The sync request carries the rig from the global fetch parameters.
                location.RigId = FetchDataParam.rigId;
                location.SyncId = location.LocalId.ToString();
                Assert.Equal(1, new InternalRigLocation().Sync(new LocationRequestModel { InternalRigLocationList = new List<InternalRigLocationModel> { location } }));
                // The local table is emptied and refilled from the server. A name stays listed
                // only if its sync reached the server.
                new Locations().Clear();
                new Locations().BulkInsertUpdate(new Locations().Fetch(FetchDataParam.rigId, 1, 10000).LocationList);
            }

            // This is built after both refills, so it lists what the server returned.
            var list = new LocationViewModel();
            Assert.Contains(list.ItemsCollection, x => x.LocationName == "Drill Floor");
            Assert.Equal("Moonpool", new LocationViewModel { Keyword = "moon" }.ItemsCollection.Single().LocationName);
            // A lowercase name counts as existing, so this check also ignores case.
            Assert.True(list.CheckIfLocationExists("drill floor"));
            // The single inspection item still holds LocationId 1 after both refills.
            Assert.Equal(1, new InspectionItem().Get(null).Single().LocationId);
        }

        [Fact]
        public void PipeDetailIsSaved()
        {
            var model = new PipeDetailModel { PipeOD = "5", Grade = "S-135", Range = "2" };
            // The insert returns 1 and sets the local Id used as the request's SyncId.
            Assert.Equal(1, new PipeDetail().InsertUpdate(model));
            var request = CommonMethods.CopyTo<PipeDetailRequestModel>(model);
            request.SyncId = model.Id;
            Assert.Equal(1, new PipeDetail().Sync(new List<PipeDetailRequestModel> { request }));

            // Get(null) returns every row. On a fresh database there is just this one.
            Assert.Equal("S-135", new PipeDetail().Get(null).Single().Grade);
        }

        [Fact]
        public void PipeInspectionToolIsSaved()
        {
            var model = new PipeInspectionToolModel { Name = "EMI unit", SerialNumber = "SN-1", Model = "T-9" };
            // The same insert-then-sync order as for pipe details.
            Assert.Equal(1, new PipeInspectionTool().InsertUpdate(model));
            var request = model.CopyTo<PipeInspectionToolRequest>();
            request.SyncId = model.Id;
            Assert.Equal(1, new PipeInspectionTool().Sync(new List<PipeInspectionToolRequest> { request }));

            // The only stored tool keeps the serial number it was saved with.
            Assert.Equal("SN-1", new PipeInspectionTool().Get(null).Single().SerialNumber);
        }

        [Fact]
        public void PipeKeywordSearchesFindARecordBesideOneWithEmptyFields()
        {
            // This row leaves Grade empty, so the filter must cope with missing fields.
            new PipeDetail().InsertUpdate(new PipeDetailModel { PipeOD = "5" });
            new PipeDetail().InsertUpdate(new PipeDetailModel { PipeOD = "6", Grade = "S-135" });
            new PipeInspectionTool().InsertUpdate(new PipeInspectionToolModel { Name = "EMI unit" });
            new PipeInspectionTool().InsertUpdate(new PipeInspectionToolModel { Name = "UT probe", Model = "T-9" });
            // Both view models hold a form in a field: their lists are filled here as their constructors fill them.
            var details = (PipeDetailViewModel)FormatterServices.GetUninitializedObject(typeof(PipeDetailViewModel));
            // These two lines set the members the constructor would have filled: the full list and
            // an empty collection for the matches.
            details.ItemsList = new PipeDetail().Get(null);
            details.ItemsCollection = new ObservableCollection<PipeDetailModel>();
            // "s-1" matches "S-135" case-insensitively. The row without a Grade is not matched.
            details.Keyword = "s-1";
            // Only the pipe detail with OD "6" has a matching grade.
            Assert.Equal("6", details.ItemsCollection.Single().PipeOD);

            var tools = (PipeItemInspectionToolViewModel)FormatterServices.GetUninitializedObject(typeof(PipeItemInspectionToolViewModel));
            tools.ItemsList = new PipeInspectionTool().Get(null);
            tools.ItemsCollection = new ObservableCollection<PipeInspectionToolModel>();
            // "t-9" matches the second tool's Model. The first tool has no Model.
            tools.Keyword = "t-9";
            Assert.Equal("UT probe", tools.ItemsCollection.Single().Name);
        }

        [Fact]
        public void SopIsSavedWithNextIdAndRefusedTwice()
        {
            var db = new SOPDAL();
            var model = new SOPModel { SOP = "Proof load to 2x WLL", ReportingOfficeId = 1, ItemtypeId = 7 };
            // False means the procedure text is not stored yet.
            Assert.False(db.IsSOPExists(model.SOP));
            Assert.Equal(1, db.InsertUpdate(model));
            // Zero on a fresh table plus one gives SopId 1, as asserted below.
            model.SopId = db.GetMaxSOPID() + 1;
            // Unlike the other entities, the SyncId here is the SopId as a string, not the local
            // row Id.
            model.SyncId = model.SopId.ToString();
            db.InsertUpdate(model);
            Assert.Equal(1, model.SopId);
            var request = model.CopyTo<SOPAreaRequestModel>();
            // The request repeats that SopId-based SyncId.
            request.SyncId = model.SopId.ToString();
            Assert.Equal(1, db.Sync(new List<SOPAreaRequestModel> { request }));

            // The check by text alone now finds the stored procedure.
            Assert.True(db.IsSOPExists("Proof load to 2x WLL"));
        }
    }
}
