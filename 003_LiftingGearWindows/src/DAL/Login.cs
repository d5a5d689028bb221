/*
 * Keeps the signed-in user in a local Login table and checks credentials against the server.
 * ValidateUser clears any auth session, logs in through AuthSessionManager, then posts the
 * credentials to the validateUser endpoint. A returned user without an Id counts as a failed
 * login, and the auth session is cleared again. AddLoginSession stores a user afterwards,
 * GetLoginSession and IsAvailableLoginSession read or test for it, and ClearSession removes it.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Login
    {
        public int AddLoginSession(SystemUser systemUser)
        {
            try
            {
                // A null user returns -1, the same value as a failed insert.
                if (systemUser == null) return -1;
                var role = systemUser.UserRole;
                // The first entry of UserRoles, when present, takes precedence over UserRole.
                if (systemUser.UserRoles != null && systemUser.UserRoles.Count > 0)
                {
                    role = systemUser.UserRoles[0].Role;
                }
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                // Null string fields are bound as empty strings, while InspectorId is bound as it
                // stands.
                parameters.Add(new SQLiteParameter("@UserName", systemUser.UserName ?? string.Empty));
                parameters.Add(new SQLiteParameter("@Password", systemUser.Password ?? string.Empty));
                parameters.Add(new SQLiteParameter("@Id", systemUser.Id ?? string.Empty));
                parameters.Add(new SQLiteParameter("@Email", systemUser.Email ?? string.Empty));
                parameters.Add(new SQLiteParameter("@InspectorId", systemUser.InspectorId));
                parameters.Add(new SQLiteParameter("@UserRole", string.IsNullOrWhiteSpace(role) ? string.Empty : role));

                return SQLiteHelper.ExecuteQuery(@"INSERT INTO Login
                                                                ([UserName],[Password],[Id],[Email],[InspectorId],[UserRole])
                                                    VALUES(@UserName, @Password, @Id, @Email,@InspectorId,@UserRole)", true, true, parameters);

            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Login.AddLoginSession");
                return -1;
            }
        }

        public SystemUser GetLoginSession()
        {
            try
            {
                SystemUser result = null;
                var list = SQLite.GetAll<SystemUser>("Login");
                // Only the first stored row is returned. The result is null when the table is
                // empty or the read fails.
                if (list.Count > 0) result = list[0];
                return result;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Login.GetLoginSession");
                return null;

            }
        }

        public bool IsAvailableLoginSession()
        {
            try
            {
                var result = SQLite.Exists("Login");
                return result;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Login.IsAvailableLoginSession");
                return false;
            }
        }

        public int ClearSession()
        {
            return SQLite.ClearTable("Login");
        }

        public SystemUser ValidateUser(LoginModel loginData)
        {
            // loginUser starts as an empty SystemUser, and the helper never returns null, so every
            // path returns a non-null user. Callers detect failure by a blank Id.
            SystemUser loginUser = new SystemUser();
            try
            {
                if (loginData == null) return loginUser;

                // Clearing first keeps a previous user's session from surviving a new attempt.
                CommonMethods.ClearAuthSession();

                AuthSessionManager.Login(loginData.LoginId, loginData.Password);

                loginUser = GetSystemUserFromLegacyValidateUser(loginData);

                // A blank Id means the server rejected the credentials, so the session opened by
                // AuthSessionManager.Login is cleared again.
                if (loginUser == null || string.IsNullOrWhiteSpace(loginUser.Id))
                {
                    CommonMethods.ClearAuthSession();
                    return loginUser ?? new SystemUser();
                }

                return loginUser;
            }
            catch (Exception ex)
            {
                CommonMethods.ClearAuthSession();
                CommonMethods.LogError(ex.Message, "Login.ValidateUser");
                return loginUser;
            }
        }

        private SystemUser GetSystemUserFromLegacyValidateUser(LoginModel loginData)
        {
            try
            {
                SystemUser loginUser = new SystemUser();
                var dataObj = ApiHelper.Execute<SystemUser>("api/authentication/validateUser", RestSharp.Method.POST, JsonConvert.SerializeObject(loginData));
                // A null response leaves the empty SystemUser in place, and an exception also
                // returns a new one.
                if (dataObj != null) loginUser = dataObj;

                return loginUser;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Login.GetSystemUserFromLegacyValidateUser");
                return new SystemUser();
            }
        }
    }
}
