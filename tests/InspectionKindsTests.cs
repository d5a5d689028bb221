using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Inspection kinds (UTM, NDT, containers, crane, rope access). Their view models and data models hold
    /// WPF-typed members, which Mono cannot load, so each test makes the DAL and client calls the command
    /// makes, in its order, on the same data, against the stand-in server.
    /// </summary>
    public class InspectionKindsTests : IClassFixture<ApiServerFixture>
    {
        public InspectionKindsTests(ApiServerFixture server)
        {
            TestDb.Fresh();
            Globals.BASE_URL = server.BaseUrl;
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
            FetchDataParam.rigId = 1;
            FetchDataParam.jobNo = 1001;
        }

        /// <summary>
        /// UTMInspectionDAL.Sync's request and write-back, as it makes them: Sync itself names MessageBox
        /// (its refused-row log), so Mono cannot run it.
        /// </summary>
        private static List<SyncResult> SyncUtm(UTMInspectionModel model)
        {
            var request = CommonMethods.CopyToList<UTMInspRequestModel>(new List<UTMInspectionModel> { model });
            request.ForEach(r => { r.RigId = FetchDataParam.rigId; r.JobNo = FetchDataParam.jobNo; r.SyncId = r.UTMId.ToString(); r.SubcategoryId = 63; });
            var results = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/saveUTMItemInspections", Method.POST,
                JsonConvert.SerializeObject(new Dictionary<string, object> { ["UTMItemInspectionsList"] = request }));
            foreach (var r in results.Where(r => !r.ErrorOccured))
                SQLite.UpdateSyncResult("UTM_Item_Inspections", "UTMInspectId", r.EntityId, r.SyncId);
            return results;
        }

        /// <summary>UTMInspectionViewModel.LoadData's query for the UTM category's subcategory (63).</summary>
        private static List<UTMInspectionModel> UtmList() =>
            SQLite.GetAll<UTMInspectionModel>("", "SELECT * FROM UTM_Item_Inspections WHERE SUBCATEGORYID IN (63) AND ISDELETED = 0 ORDER BY createdon DESC");

        /// <summary>SaveCommand on a new inspection: the copy carries SyncId "0" (UTMId 0), InsertUpdate, then Sync.</summary>
        private static UTMInspectionModel SaveUtm()
        {
            var request = new UTMInspectionModel { SerialNumber = "P-1", ItemtypeId = 5, InspectorId = 2, Representative = "TRUE", MaxAllowDim = "9",
                OrgThk = "12.5", RuleThk = "10", GaugedPort = "12.1", GaugedStarboard = "12.2", DimPort = "0.4", DimPortPct = "3", DimStarboard = "0.3", DimStarboardPct = "2", SyncId = "0" };
            Assert.Equal(1, new UTMInspectionDAL().InsertUpdate(request));
            Assert.False(Assert.Single(SyncUtm(request)).ErrorOccured);
            return UtmList().Single();
        }

        [Fact]
        public void ANewUtmInspectionIsSavedListedAndSyncedWithItsServerId()
        {
            var saved = SaveUtm();

            Assert.Equal("P-1", saved.SerialNumber);
            Assert.True(saved.UTMInspectId > 0);
            Assert.Equal(0, saved.IsUpdated);
            Assert.Equal(0, new UTMInspectionDAL().Count(true));
            var onServer = new UTMInspectionDAL().Fetch(1, 1001).UTM_Item_InspectionsList.Single(x => x.UTMInspectId == saved.UTMInspectId);
            Assert.Equal("12.5", onServer.OrgThk);
        }

        [Fact]
        public void DeletingASyncedUtmInspectionRemovesItHereAndOnTheServer()
        {
            var saved = SaveUtm();

            // DeleteCommand: soft delete, then SyncDelete by the server id.
            Assert.Equal(1, new UTMInspectionDAL().Delete(saved));
            Assert.Empty(UtmList());
            Assert.Equal(1, new UTMInspectionDAL().SyncDelete(new List<DeletedItem> { new DeletedItem { Id = saved.UTMInspectId } }));

            Assert.Empty(new UTMInspectionDAL().Get());
            Assert.DoesNotContain(new UTMInspectionDAL().Fetch(1, 1001).UTM_Item_InspectionsList, x => x.UTMInspectId == saved.UTMInspectId);
        }
    }
}
