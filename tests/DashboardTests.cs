/*
 * Checks the figures the dashboard shows and the equipment-colour editor. The first test seeds
 * lookup tables, inspection items and corrective actions, then runs the queries the dashboard
 * refresh uses. Each figure is checked against counts worked out from that seed. The second test
 * stores job rows fetched from the fixture's server, loads and edits their colours, and applies
 * the save's UPDATE and job sync. A fresh editor and the server must then both return the new
 * values.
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
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Xunit;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The dashboard's figures and the equipment-colour editor. DashboardViewModel builds brushes and hands every
    /// result to the WPF dispatcher, so its figures are checked through the DAL and SQL calls its refresh runs, in order.
    /// </summary>
    public class DashboardTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// The database and BASE_URL are set for every test. The colour test logs in on its own
        /// because it is the only one that calls the server.
        /// </summary>
        public DashboardTests(ApiServerFixture server)
        {
            TestDb.Fresh();
            Globals.BASE_URL = server.BaseUrl;
        }

        [Fact]
        public void DashboardFiguresComeFromTheLocalDatabase()
        {
            FetchDataParam.jobNo = 7;
            new Category().BulkInsertUpdate(new[] { new CategoryModel { Id = 1, CategoryId = 1, CategoryName = "Lifting Gear" },
                new CategoryModel { Id = 2, CategoryId = 2, CategoryName = "Helideck" } }.ToList());
            new SubCategory().BulkInsertUpdate(new[] { new SubCategoryModel { Id = 10, CategoryId = 1, Name = "Slings" },
                new SubCategoryModel { Id = 20, CategoryId = 2, Name = "Decks" } }.ToList());
            new CategoryType().BulkInsertUpdate(new[] { new CategoryTypeModel { Id = 1, CategoryTypeId = 5, CategoryTypeName = "Offshore" },
                new CategoryTypeModel { Id = 2, CategoryTypeId = 6, CategoryTypeName = "Onshore" } }.ToList());
            new ItemType().BulkInsertUpdate(new[] { new ItemTypeModel { Id = 1, ItemTypeID = 50, Name = "Shackle", CategoryTypeId = 5 },
                new ItemTypeModel { Id = 2, ItemTypeID = 51, Name = "Sling", CategoryTypeId = 6 } }.ToList());
            var start = new DateTime(2026, 1, 1);
            // Items 1 to 4 fall in subcategory 10 (Lifting Gear) and 5 to 6 in subcategory 20
            // (Helideck). Odd ids get item type 50 (category type 5) and even ids 51 (type 6), and
            // CreatedOn rises with the id.
            var items = Enumerable.Range(1, 6).Select(i => new InspectionItemModel { Id = i, SerialNo = "SN-" + i, JobNo = 7,
                SubCategoryId = i <= 4 ? 10 : 20, ItemType = i % 2 == 1 ? 50 : 51, CreatedOn = start.AddDays(i) }).ToList();
            // Item 8 belongs to job 8 and item 9 is soft-deleted, so neither appears in the job-7
            // pie; item 8 still counts in the per-type totals.
            items.Add(new InspectionItemModel { Id = 8, SerialNo = "SN-8", JobNo = 8, SubCategoryId = 10, ItemType = 51, CreatedOn = start });
            items.Add(new InspectionItemModel { Id = 9, SerialNo = "SN-9", JobNo = 7, SubCategoryId = 10, ItemType = 50, CreatedOn = start.AddDays(9), IsDeleted = 1 });
            new InspectionItem().BulkInsertUpdate(items);
            new Criticality().BulkInsertUpdate(new[] { new CriticalityModel { CriticalityId = 1, CriticalityName = "Critical", ColorCode = "#C62828" },
                new CriticalityModel { CriticalityId = 2, CriticalityName = "Major", ColorCode = "#F9A825" },
                new CriticalityModel { CriticalityId = 3, CriticalityName = "Minor", ColorCode = "#2E7D32" } }.ToList());
            var actions = new CorrectiveActions();
            // Criticalities 3, 1, 2, 2, 1, 3, 3, all with Status 1 except one Major with Status 2.
            // A Critical action is then added and soft-deleted.
            foreach (var (crit, status) in new[] { (3, 1), (1, 1), (2, 2), (2, 1), (1, 1), (3, 1), (3, 1) })
                actions.InsertUpdate(new CorrectiveActionsModel { CriticalityId = crit, Status = status, LocalItemId = 1, Observation = "x" });
            var deleted = new CorrectiveActionsModel { CriticalityId = 1, Status = 2, LocalItemId = 1 };
            actions.InsertUpdate(deleted);
            actions.Delete(deleted);

            // RefreshCharts: items per category of the job (the pie).
            string itemQuery = "SELECT cat.CategoryName AS CategoryName, COUNT(*) AS TotalItems FROM ItemMaster inspitems INNER JOIN SubCategory subcat ON subcat.Id = inspitems.SubCategoryId INNER JOIN Category cat ON cat.CategoryId = subcat.CategoryId WHERE inspitems.JobNo = " + FetchDataParam.jobNo.ToString() + " AND IFNULL(inspitems.IsDeleted, 0) = 0  GROUP BY cat.CategoryName";
            // For job 7 and not deleted, items 1 to 4 give Lifting Gear 4 and items 5 to 6 give
            // Helideck 2. Item 9 is excluded by IsDeleted and item 8 by JobNo.
            var pie = SQLite.GetAll<InspectionItemChartDataModel>("", itemQuery).ToDictionary(x => x.CategoryName, x => x.TotalItems);
            Assert.Equal(4, pie["Lifting Gear"]);
            Assert.Equal(2, pie["Helideck"]);

            // The five latest items of VIEW_INSPECTIONITEMS (read as a table: ItemInspectionDataModel holds a WPF image).
            var latest = SQLiteHelper.ExecuteTable("SELECT * FROM VIEW_INSPECTIONITEMS WHERE IFNULL(IsDeleted,0) = 0 ORDER BY CreatedOn DESC LIMIT 5");
            // The view has no job filter. Item 9 would be newest but is deleted; items 6 down to 2
            // come next, and items 1 and 8 fall outside the limit of five.
            Assert.Equal(new[] { "SN-6", "SN-5", "SN-4", "SN-3", "SN-2" }, latest.Rows.Cast<DataRow>().Select(r => (string)r["SerialNo"]));

            // The open corrective actions, by criticality, each with its severity and item.
            var open = actions.Get(null).Where(y => y.Status == 1).OrderBy(x => x.CriticalityId).Take(5).ToList();
            Assert.Equal(new[] { "Critical", "Critical", "Major", "Minor", "Minor" },
                open.Select(cor => new Criticality().Get(new CriticalityModel { CriticalityId = cor.CriticalityId }).FirstOrDefault().CriticalityName));
            Assert.Equal("SN-1", new InspectionItem().Get(new InspectionItemModel { Id = open[0].LocalItemId }).FirstOrDefault().SerialNo);

            // PopulateRegisteredItems: items of every job per category type.
            Assert.Equal(new[] { 3.0, 4.0 }, new CategoryType().Get(null).OrderBy(x => x.CategoryTypeId).Select(cat =>
                Convert.ToDouble(SQLiteHelper.ExecuteScalar("select count(*) from itemmaster where IFNULL(IsDeleted,0) = 0 and itemtype in (select distinct itemtypeid from itemtype where categorytypeid = " + cat.CategoryTypeId.ToString() + ")"))));

            // PopulateCorrectiveActionsData: non-deleted actions of any status per criticality.
            Assert.Equal(new[] { 2, 2, 3 }, new Criticality().Get(null).OrderBy(c => c.CriticalityId).Select(crit =>
                Convert.ToInt32(SQLiteHelper.ExecuteScalar($"SELECT COUNT(*) FROM corrective_actions WHERE IFNULL(IsDeleted,0) = 0 AND criticalityid = {crit.CriticalityId}"))));
        }

        [Fact]
        public void EquipmentColoursAreSavedToTheJobRowAndSyncedToTheServer()
        {
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
            var jobs = new Jobs();
            // Job rows are fetched from the server and stored locally so LoadColors has job 1001
            // to read; the certified colour asserted next comes from that fetch.
            jobs.BulkInsertUpdate(jobs.Fetch("any-user", 1, 10).Jobs);
            var vm = new EditEquipmentColorsViewModel { JobNo = 1001 };
            vm.LoadColors();
            Assert.Equal("#2E7D32", vm.CertifiedEquipmentColor);
            vm.CertifiedEquipmentColor = "Green";
            vm.QuarantinedEquipmentColor = "Yellow";
            // Rejected is set to null. The UPDATE stores it as DBNull and the sync sends it as an
            // empty string, and both come back as "".
            vm.RejectedEquipmentColor = null;

            // ExecuteSave (it ends in a message box): the Job row is updated, then the colours go to the server.
            Func<int, int> update = jobNo => SQLiteHelper.ExecuteQuery(
                "UPDATE Job\r\n                      SET CertifiedEquipmentColor   = @cert,\r\n                          QuarantinedEquipmentColor = @quar,\r\n                          RejectedEquipmentColor    = @rej,\r\n                          IsUpdated                 = 1\r\n                      WHERE JobNo = @jobNo",
                false, true, new List<SQLiteParameter> { new SQLiteParameter("@cert", (object)vm.CertifiedEquipmentColor ?? DBNull.Value),
                    new SQLiteParameter("@quar", (object)vm.QuarantinedEquipmentColor ?? DBNull.Value),
                    new SQLiteParameter("@rej", (object)vm.RejectedEquipmentColor ?? DBNull.Value), new SQLiteParameter("@jobNo", jobNo) });
            // No Job row has JobNo 999, so the UPDATE affects 0 rows; for 1001 it affects exactly
            // one.
            Assert.Equal(0, update(999));
            Assert.Equal(1, update(vm.JobNo));
            Assert.Equal(1, jobs.Sync(new List<JobModel> { new JobModel { JobNo = vm.JobNo, CertifiedEquipmentColor = vm.CertifiedEquipmentColor ?? "",
                QuarantinedEquipmentColor = vm.QuarantinedEquipmentColor ?? "", RejectedEquipmentColor = vm.RejectedEquipmentColor ?? "" } }));

            // The fresh editor reads the local Job row, showing the UPDATE; the server fetch below
            // shows what the sync sent.
            var reloaded = new EditEquipmentColorsViewModel { JobNo = 1001 };
            reloaded.LoadColors();
            Assert.Equal(new[] { "Green", "Yellow", "" }, new[] { reloaded.CertifiedEquipmentColor, reloaded.QuarantinedEquipmentColor, reloaded.RejectedEquipmentColor });
            var onServer = jobs.Fetch("any-user", 1, 10).Jobs.Single();
            Assert.Equal(new[] { "Green", "Yellow", "" }, new[] { onServer.CertifiedEquipmentColor, onServer.QuarantinedEquipmentColor, onServer.RejectedEquipmentColor });
        }
    }
}
