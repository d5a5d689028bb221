/*
 * Checks the local SQLite data layer without any server. Each test works on a freshly reset
 * database through a real DAL class or the SQLite helpers directly. The tests cover insert then
 * update through the same model, filtered reads, picking unsynced rows and writing a server id
 * back, bulk insert after Clear, hard and soft delete, and the VIEW_INSPECTIONITEMS join.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using System.Linq;
using Xunit;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The local store the screens rest on: the real DAL classes on a fresh database.
    /// </summary>
    public class DalTests
    {
        /// <summary>
        /// xUnit creates the class once per test, so every test starts on an empty database.
        /// </summary>
        public DalTests() => TestDb.Fresh();

        [Fact]
        public void InsertReadBackUpdateAndFilter()
        {
            var dal = new Standards();
            var model = new StandardModel { Name = "API 2C", ItemtypeID = 7, Standardtypeid = 3 };
            // InsertUpdate returns the affected row count, fills model.Id and sets SyncId to that
            // Id. The later call on the same model updates its row instead of adding one, so only
            // two rows remain.
            Assert.Equal(1, dal.InsertUpdate(model));
            Assert.True(model.Id > 0);
            Assert.Equal(model.Id.ToString(), model.SyncId);
            dal.InsertUpdate(new StandardModel { Name = "EN 13414", ItemtypeID = 8 });

            model.Name = "API 2C rev";
            Assert.Equal(1, dal.InsertUpdate(model));

            Assert.Equal("API 2C rev", dal.Get(new StandardModel { ItemtypeID = 7 }).Single().Name);
            Assert.Equal(2, dal.Get(null).Count);
            // GetAll filters by the properties of an anonymous object, or, given an empty table
            // name, runs the SQL as written.
            Assert.Single(SQLite.GetAll<StandardModel>("Standard", new { ItemtypeID = 8 }));
            Assert.Single(SQLite.GetAll<StandardModel>("", "SELECT * FROM Standard WHERE Name LIKE 'EN%'"));
            // The lower-case name still matches, so the existence check ignores case.
            Assert.True(dal.CheckIfStandardsExists("api 2c rev", 7));
        }

        [Fact]
        public void GetUnsyncPicksOnlyUnsyncedRowsAndSyncResultWritesServerIdBack()
        {
            var dal = new Standards();
            var synced = new StandardModel { Name = "A", ItemtypeID = 1 };
            dal.InsertUpdate(synced);
            dal.InsertUpdate(new StandardModel { Name = "B", ItemtypeID = 1 });

            // Writes server id 900 into StandardID on the row whose SyncId matches A's; after that
            // only B counts as unsynced.
            SQLite.UpdateSyncResult("Standard", "StandardID", "900", synced.SyncId);

            Assert.Equal("B", dal.GetUnsync().Single().Name);
            Assert.Equal(900, dal.Get(new StandardModel { Name = "A" }).Single().StandardID);
        }

        [Fact]
        public void BulkInsertAfterClearAndHardDelete()
        {
            var dal = new Category();
            dal.BulkInsertUpdate(new[] { new CategoryModel { Id = 1, CategoryId = 1, CategoryName = "Old" } }.ToList());
            // Clear removes the earlier row, so the count and names below cover only the two
            // inserted afterwards; Delete(11) then removes the Slings row outright.
            dal.Clear();
            int inserted = dal.BulkInsertUpdate(new[] {
                new CategoryModel { Id = 11, CategoryId = 11, CategoryName = "Slings" },
                new CategoryModel { Id = 12, CategoryId = 12, CategoryName = "Shackles" } }.ToList());

            Assert.Equal(2, inserted);
            Assert.Equal(new[] { "Shackles", "Slings" }, dal.Get(null).Select(x => x.CategoryName).OrderBy(x => x));
            Assert.Equal(1, dal.Delete(11));
            Assert.Equal("Shackles", dal.Get(null).Single().CategoryName);
        }

        [Fact]
        public void SoftDeleteKeepsTheRowForSync()
        {
            var dal = new CorrectiveActions();
            var action = new CorrectiveActionsModel { Observation = "Worn sling", LocalItemId = 5 };
            dal.InsertUpdate(action);
            // The action gets a server carID first. Unlike Category.Delete, its delete keeps the
            // row with IsDeleted 1 and leaves it among the unsynced rows, so the deletion can
            // still be sent.
            SQLite.UpdateSyncResult("Corrective_Actions", "carID", "77", action.SyncId);

            dal.Delete(action);

            var row = SQLite.GetAll<CorrectiveActionsModel>("Corrective_Actions", new { Id = action.Id }).Single();
            Assert.Equal(1, row.IsDeleted);
            Assert.Contains(SQLite.GetUnsync<CorrectiveActionsModel>("Corrective_Actions"), x => x.Id == action.Id);
        }

        [Fact]
        public void InspectionItemsViewJoinsTheItemsNames()
        {
            new Category().BulkInsertUpdate(new[] { new CategoryModel { Id = 3, CategoryId = 3, CategoryName = "Lifting Gear" } }.ToList());
            new ItemType().BulkInsertUpdate(new[] { new ItemTypeModel { Id = 1, ItemTypeID = 50, Name = "Shackle", CategoryId = 3 } }.ToList());
            new Manufacturer().BulkInsertUpdate(new[] { new ManufacturerModel { Id = 1, ManufactureId = 60, ManufactureName = "Crosby" } }.ToList());
            // The item refers to item type 50 and manufacturer 60 by their server ids. The view
            // resolves those, and the item type's CategoryId 3, to names.
            new InspectionItem().BulkInsertUpdate(new[] { new InspectionItemModel { ItemId = 900, SerialNo = "SN-1", ItemType = 50, ManufacturerId = 60 } }.ToList());

            var row = SQLiteHelper.ExecuteTable("SELECT * FROM VIEW_INSPECTIONITEMS WHERE SerialNo = 'SN-1'").Rows[0];
            Assert.Equal("Shackle", row["ItemTypeName"]);
            Assert.Equal("Crosby", row["ManufactureName"]);
            Assert.Equal("Lifting Gear", row["CategoryName"]);
        }
    }
}
