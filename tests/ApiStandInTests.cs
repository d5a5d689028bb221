using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Models.Auth;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The program's API path (AuthSessionManager, ApiHelper, DAL Fetch/Sync/SyncDelete) against the
    /// stand-in server of stubs/ApiServer.
    /// </summary>
    public class ApiStandInTests : IClassFixture<ApiServerFixture>
    {
        private readonly ApiServerFixture _server;

        public ApiStandInTests(ApiServerFixture server)
        {
            _server = server;
            TestDb.Fresh();
            Globals.BASE_URL = server.BaseUrl;
        }

        private static LoginModel Credentials(string password) =>
            new LoginModel { LoginId = ApiServerFixture.UserName, Password = password };

        [Fact]
        public void LoginSucceedsForTheConfiguredUserAndAWrongPasswordFailsWithTheServersText()
        {
            SystemUser user = new Login().ValidateUser(Credentials(ApiServerFixture.Password));
            Assert.False(string.IsNullOrEmpty(user.Id));
            Assert.True(user.IsActiveForMobile);
            Assert.False(string.IsNullOrEmpty(AuthSessionManager.GetAccessToken()));

            Assert.True(string.IsNullOrEmpty(new Login().ValidateUser(Credentials("wrong")).Id));
            Assert.Null(AuthSessionManager.GetAccessToken());
            var ex = Assert.Throws<Exception>(() => AuthSessionManager.Login(ApiServerFixture.UserName, "wrong"));
            Assert.Contains("Invalid user name or password.", ex.Message);
        }

        [Fact]
        public void AnAccessTokenTheServerHasExpiredIsRefreshedOnceOn401AndTheCallGoesThrough()
        {
            using (var shortLived = ApiServerFixture.Start("--StandIn:AccessTokenSeconds=1"))
            {
                Globals.BASE_URL = shortLived.BaseUrl;
                ApiLoginResponse login = AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
                // The client still holds the token for valid; only the server knows it has expired.
                login.AccessTokenExpiryUtc = DateTime.UtcNow.AddHours(1);
                CommonMethods.SaveAuthSession(login);
                Thread.Sleep(1500);

                CategoryListResponse categories = new Category().Fetch();

                Assert.Equal(3, categories.CategoryList.Count);
                Assert.NotEqual(login.AccessToken, AuthSessionManager.GetAccessToken());
                Assert.Equal(login.SessionId, CommonMethods.GetAppSettings().SessionId);
            }
        }

        [Fact]
        public void FetchBringsDownTheServersRecords()
        {
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);

            CategoryListResponse categories = new Category().Fetch();
            Assert.Equal(3, categories.TotalRecords);
            Assert.Contains(categories.CategoryList, c => c.CategoryId == 2 && c.CategoryName == "Lifting Accessories");

            JobsListResponse jobs = new Jobs().Fetch("any-user", 1, 10);
            Assert.Equal("J-1001", jobs.Jobs.Single().JobNumber);
        }

        [Fact]
        public void SyncStoresNewRowsWithAiWordingAndWritesServerIdsBackAndSyncDeleteRemovesThem()
        {
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
            var itemTypes = new ItemType();
            itemTypes.BulkInsertUpdate(itemTypes.Fetch(1, 10000).ItemTypes);
            // The parent item is on the server already (InspectionItem.Sync names WPF types, so it is posted as its Sync posts it).
            var upload = new { InspectionItemList = new[] { new InspectionItemRequestModel { SerialNo = "SN-CA-1", SubCategoryId = 1, ItemType = 1, JobNo = "1001", RigId = 1, SyncId = "1" } } };
            string serverItemId = ApiHelper.Execute<List<SyncResult>>("api/inspectionItems/saveInspectionItems", Method.POST, JsonConvert.SerializeObject(upload)).Single().EntityId;
            var items = new InspectionItem();
            var item = new InspectionItemModel { SerialNo = "SN-CA-1", SubCategoryId = 1, ItemType = 1, JobNo = 1001 };
            items.InsertUpdate(item);
            SQLite.UpdateSyncResult("ItemMaster", "ItemId", serverItemId, item.SyncId);

            var actions = new CorrectiveActions();
            actions.InsertUpdate(new CorrectiveActionsModel { LocalItemId = item.Id, Observation = "hook latch   bent", RecomendedActions = "replace latch", AiImproveRequested = 1 });
            actions.InsertUpdate(new CorrectiveActionsModel { LocalItemId = item.Id, Observation = "Chain worn." });

            Assert.Equal(2, actions.Sync(SQLite.GetUnsync<CorrectiveActionsModel>("Corrective_Actions")));

            List<CorrectiveActionsModel> local = actions.Get(null);
            Assert.All(local, a => Assert.True(a.carID > 0));
            Assert.Contains(local, a => a.Observation == "During inspection of the Chain Block, the following was found: hook latch bent.");
            var onServer = items.Fetch(1, 1001).InspectionItems.Single(i => i.ItemId.ToString() == serverItemId).CorrectiveActions;
            Assert.Equal(local.Select(a => a.carID).OrderBy(x => x), onServer.Select(a => a.carID).OrderBy(x => x));

            Assert.Equal(2, actions.SyncDelete(local.Select(a => new DeletedItem { Id = a.carID }).ToList()));

            Assert.Empty(actions.Get(null));
            Assert.Empty(items.Fetch(1, 1001).InspectionItems.Single(i => i.ItemId.ToString() == serverItemId).CorrectiveActions);
        }
    }
}
