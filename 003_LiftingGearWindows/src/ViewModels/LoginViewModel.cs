/*
 * Signs a user in from the login form. The constructor fills the login fields from saved app
 * settings. The login command clears any stored version warning, then on a worker task saves or
 * clears the remembered credentials, validates the user and hides the progress flag. It then
 * either shows an error box on the UI dispatcher or fills the shared GetLoginParameter fields and
 * raises OnLogin. DoRememberMe depends on server settings being present and shows a message when
 * they are not.
 */
namespace LiftingGear_Windows.ViewModels
{
    using ApiManager.Response;
    using DORVERIX.Entities;
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using ApiManager.Requests;
    using System.Security.Principal;
    using LiftingGear_Windows.DAL;
    using LiftingGear_Windows.Models;
    using LiftingGear_Windows.Classes;
    using System.Timers;

    public class LoginViewModel : BaseViewModel
    {
        #region Initializing variables...
        bool _rememberMe;
       bool _showProgress;
        #endregion

        private LiftingGear_Windows.DAL.Login _loginHandler;

        #region Properties...
        public bool RememberMe
        {
            get { return _rememberMe; }
            set { SetProperty(ref _rememberMe, value); }
        }
        public bool ShowProgress
        {
            get { return _showProgress; }
            set { SetProperty(ref _showProgress, value); }
        }
        #endregion
        public LoginModel LoginData { get; set; }
        public ICommand LoginCommand { get; set; }
        public event EventHandler OnLogin;
        public LoginViewModel()
        {
            _loginHandler = new LiftingGear_Windows.DAL.Login();
            LoginData = new LoginModel();
            LoginCommand = new RelayCommand(ExecuteLoginCommand);
            var appSettings = CommonMethods.GetAppSettings();
            if (appSettings != null)
            {
                if (!string.IsNullOrEmpty(appSettings.UserName))
                {
                    LoginData.LoginId = appSettings.UserName;
                    // RememberMe starts as true only when a user name was saved. A saved password
                    // alone fills the field without ticking the option.
                    RememberMe = true;
                }
                if (!string.IsNullOrEmpty(appSettings.Password)) LoginData.Password = appSettings.Password;
            }
        }

        private async void ExecuteLoginCommand(object obj)
        {
            ShowProgress = true;
            ClearStaleVersionWarning();

            // The task is not awaited. The command returns at once, and ShowProgress stays true
            // until validation finishes.
            _ = Task.Factory.StartNew(() =>
            {
                if (RememberMe)
                {
                    DoRememberMe(LoginData.LoginId, LoginData.Password);
                }
                else
                {
                    // With RememberMe off, empty strings are saved, which overwrites any stored
                    // credentials.
                    DoRememberMe("", "");
                }
                var result = _loginHandler.ValidateUser(LoginData);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowProgress = false;
                });
                // A null result, or a known user who is not active for mobile, gets the
                // contact-administrator message. A result with an empty Id means the credentials
                // were rejected.
                if (result == null || (!string.IsNullOrEmpty(result.Id) && !result.IsActiveForMobile))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var pleaseContactMessageBox = new LiftingGear_Windows.Views.frmMessageBox()
                        {
                            Message = "Please Contact Your Administrator",
                            BoxTitle = "Inspection Management System - LOGIN",
                            SubmitText = "Ok, Got It"
                        };
                        pleaseContactMessageBox.ShowDialog();
                    });
                }
                else if (string.IsNullOrEmpty(result.Id))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var invalidLoginMessageBox = new LiftingGear_Windows.Views.frmMessageBox()
                        {
                            Message = "Invalid Credentials. Please Try Again with valid credentials",
                            BoxTitle = "Inspection Management System - LOGIN",
                            SubmitText = "Ok, Got It"
                        };
                        invalidLoginMessageBox.ShowDialog();
                    });
                }

                // Check if user is active for mobile...
                else if (result.IsActiveForMobile)
                {
                    // The entered password is kept on the user object before it becomes the shared
                    // SystemUser.
                    result.Password = LoginData.Password;
                    GetLoginParameter.UserId = result.Id;
                    if (result != null && result.UserRoles != null && result.UserRoles.Count > 0)
                    {
                        //This will fetch the first defined role assigned to the user
                        GetLoginParameter.UserRole = result.UserRoles[0].Role;
                    }
                    // Set current user data
                    GetLoginParameter.SystemUser = result;
                    // Raised on the worker thread, so subscribers must marshal any UI work to the
                    // dispatcher.
                    OnLogin?.Invoke(this, new EventArgs());
                }
            });
        }

        /// <summary>
        /// When settings are missing, a message is shown and nothing is saved. The caller still
        /// goes on to validate the login.
        /// </summary>
        private void DoRememberMe(string userName, string password)
        {
            var appSettings = CommonMethods.GetAppSettings();
            if (appSettings == null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var serverSettingMessageBox = new LiftingGear_Windows.Views.frmMessageBox()
                    {
                        BoxTitle = "Inspection Management System [1.0.2]",
                        Message = "Server Settings Not Available. Please Configure Server First",
                        SubmitText = "Ok, Got It"
                    };
                    serverSettingMessageBox.ShowDialog();
                });
                return;
            }
            CommonMethods.SaveRememberMeSettings(userName, password);
        }

        // An old blocking version message must not stay in the user settings...
        private static void ClearStaleVersionWarning()
        {
            // Resets both the saved user settings and the in-memory VersionCheckInfo to the fixed
            // "1.0.2" values with no error text. Any exception is swallowed, so a settings failure
            // does not stop the login.
            try
            {
                Properties.Settings.Default.IsLatest = true;
                Properties.Settings.Default.LatestVersion = "1.0.2";
                Properties.Settings.Default.ErrorMessage = "";
                Properties.Settings.Default.Save();

                VersionCheckInfo.IsLatest = true;
                VersionCheckInfo.LatestVersion = "1.0.2";
                VersionCheckInfo.ErrorMessage = "";
            }
            catch
            {
            }
        }

        private async Task CheckAppVersionAsync()
        {
            // Returns an already completed task and does no other work.
            await Task.CompletedTask;
        }
    }
}
