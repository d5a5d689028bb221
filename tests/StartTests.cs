/*
 * Exercises session start and logout against the API server fixture, each test on a freshly reset
 * local database with the base URL pointed at the fixture. LogIn validates the fixture's
 * credentials and stores the user in the static GetLoginParameter, whose UserId the later Fetch
 * calls read, so it must run before them. One test stores the login session and bulk-inserts
 * fetched rigs, jobs and clients. One saves server and remember-me settings and checks that a new
 * LoginViewModel picks them up. One logs out and checks that the refresh token, jobs table and
 * session are gone.
 */
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using Xunit;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The start and the end of a session: the calls that MainViewModel's constructor makes on a fresh
    /// database after login, and those of MainWindow's logout (ClearSession), against the API stand-in.
    /// </summary>
    public class StartTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// xUnit builds a new instance for every test while sharing one fixture, so this reset runs
        /// before each test.
        /// </summary>
        public StartTests(ApiServerFixture server)
        {
            TestDb.Fresh();
            Globals.BASE_URL = server.BaseUrl;
        }

        private static SystemUser LogIn()
        {
            SystemUser user = new Login().ValidateUser(new LoginModel { LoginId = ApiServerFixture.UserName, Password = ApiServerFixture.Password });
            GetLoginParameter.UserId = user.Id;
            GetLoginParameter.SystemUser = user;
            return user;
        }

        [Fact]
        public void FirstStartStoresTheLoginSessionAndFetchesTheDefaultData()
        {
            SystemUser user = LogIn();
            var login = new Login();
            // A fresh database holds no session, so this check shows that AddLoginSession below is
            // what creates it.
            Assert.False(login.IsAvailableLoginSession());

            login.AddLoginSession(user);
            // DataProcessor.DefaultOrRefreshData, the constructor's GetDefaultData.
            new Rigs().BulkInsertUpdate(new Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0).Rigs);
            new Jobs().BulkInsertUpdate(new Jobs().Fetch(GetLoginParameter.UserId, 1, 10000).Jobs);
            new Clients().BulkInsertUpdate(new Clients().Fetch(GetLoginParameter.UserId, 1, 10000, 0).Clients);

            Assert.True(login.IsAvailableLoginSession());
            Assert.Equal(user.UserName, login.GetLoginSession().UserName);
            Assert.NotEmpty(new Rigs().Get(null));
            Assert.NotEmpty(new Jobs().Get(null));
            Assert.NotEmpty(new Clients().Get(null));
        }

        [Fact]
        public void RememberedCredentialsFillTheNextLogin()
        {
            // Both settings are saved before the view model is built, because the assertions check
            // what its constructor loaded.
            CommonMethods.SaveServerSettings(Globals.BASE_URL);
            CommonMethods.SaveRememberMeSettings(ApiServerFixture.UserName, ApiServerFixture.Password);

            var vm = new LiftingGear_Windows.ViewModels.LoginViewModel();

            Assert.True(vm.RememberMe);
            Assert.Equal(ApiServerFixture.UserName, vm.LoginData.LoginId);
            Assert.Equal(ApiServerFixture.UserName, new Login().ValidateUser(vm.LoginData).UserName);
        }

        [Fact]
        public void LogoutEndsTheServerSessionAndClearsTheLocalTablesAndLogin()
        {
            SystemUser user = LogIn();
            new Login().AddLoginSession(user);
            new Jobs().BulkInsertUpdate(new Jobs().Fetch(GetLoginParameter.UserId, 1, 10000).Jobs);
            // A token must exist here, or the empty check after logout would pass without proving
            // anything.
            string refreshToken = CommonMethods.GetAppSettings().RefreshToken;
            Assert.False(string.IsNullOrEmpty(refreshToken));

            // MainWindow.ClearSession, in its order (a sample of its table clears).
            AuthSessionManager.Logout();
            new Jobs().Clear();
            SQLite.ClearTable("FetchSession");
            new Login().ClearSession();

            Assert.True(string.IsNullOrEmpty(CommonMethods.GetAppSettings().RefreshToken));
            Assert.Empty(new Jobs().Get(null));
            Assert.False(new Login().IsAvailableLoginSession());
        }
    }
}
