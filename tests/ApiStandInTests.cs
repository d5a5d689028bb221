using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Models.Auth;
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
        public ApiStandInTests(ApiServerFixture server)
        {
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

                Assert.Equal(20, categories.CategoryList.Count);
                Assert.NotEqual(login.AccessToken, AuthSessionManager.GetAccessToken());
                Assert.Equal(login.SessionId, CommonMethods.GetAppSettings().SessionId);
            }
        }

        [Fact]
        public void ARefreshTokenTheServerRefusesEndsTheSession()
        {
            ApiLoginResponse login = AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
            login.RefreshToken = "revoked";
            CommonMethods.SaveAuthSession(login);

            Assert.False(AuthSessionManager.TryRefreshAfterUnauthorized());
            Assert.True(AuthSessionManager.IsReLoginRequired);
            Assert.Null(AuthSessionManager.GetAccessToken());
        }

        [Fact]
        public void AnEmptyAnswerAfterAFailedCallClearsTheStoredError()
        {
            string server = Globals.BASE_URL;
            Globals.BASE_URL = "http://127.0.0.1:9/";
            new Category().Fetch();
            Assert.True(ApiHelper.HasLastApiError());

            // The stand-in answers a logout with 200 and no body.
            Globals.BASE_URL = server;
            ApiHelper.Execute<object>("api/authentication/Logout", RestSharp.Method.POST, "{}");
            Assert.False(ApiHelper.HasLastApiError());
        }

        [Fact]
        public void FetchBringsDownTheServersRecords()
        {
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);

            CategoryListResponse categories = new Category().Fetch();
            Assert.Equal(20, categories.TotalRecords);
            Assert.Contains(categories.CategoryList, c => c.CategoryId == 2 && c.CategoryName == "MPI Items");

            JobsListResponse jobs = new Jobs().Fetch("any-user", 1, 10);
            Assert.Equal("J-1001", jobs.Jobs.Single().JobNumber);
        }

        [Fact]
        public void SyncStoresNewRowsAndWritesServerIdsBackAndSyncDeleteRemovesThem()
        {
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
            var dal = new ContainerEquipDAL();
            dal.InsertUpdate(new ContainerEquipmentModel { ItemId = 70, EquipmentName = "Sling set", Type = "Sling" });
            dal.InsertUpdate(new ContainerEquipmentModel { ItemId = 70, EquipmentName = "Top link", Type = "Master link" });

            Assert.Equal(2, dal.Sync(SQLite.GetUnsync<ContainerEquipmentModel>("ContainerEquipment")));

            List<ContainerEquipmentModel> local = dal.Get(null);
            Assert.All(local, x => Assert.True(x.ContainerEquipmentId > 0 && x.IsUpdated == 0));
            Assert.Equal(local.Select(x => x.ContainerEquipmentId).OrderBy(x => x),
                dal.Fetch(70).ContainerEquipmentList.Select(x => x.ContainerEquipmentId).OrderBy(x => x));

            Assert.Equal(2, dal.SyncDelete(local.Select(x => new DeletedItem { Id = x.ContainerEquipmentId }).ToList()));

            Assert.Empty(dal.Get(null));
            Assert.Empty(dal.Fetch(70).ContainerEquipmentList);
        }
    }
}
