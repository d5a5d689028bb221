/*
 * Login window that owns a LoginViewModel, makes it the DataContext on load, and listens for its
 * OnLogin event. When OnLogin fires, it opens MainWindow and closes itself. The password is copied
 * by hand between the PasswordBox and the view model, because PasswordBox.Password is not a
 * dependency property and cannot be bound. When no server URL is stored, the login window is
 * hidden while a modal server settings dialog runs. The settings are then read again and used to
 * prefill the credentials.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.Classes;
using DORVERIX.Entities;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmLogin.xaml
    /// </summary>
    public partial class frmLogin : Window
    {
        public frmLogin()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Field initializers run before the constructor body, so viewModel already exists when any
        /// handler runs.
        /// </summary>
        private LoginViewModel viewModel = new LoginViewModel();

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // Every keystroke copies the whole current password into the view model.
                viewModel.LoginData.Password = ((PasswordBox)sender).Password;
            }
            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lblVersion.Content = "1.0.2";
            this.DataContext = viewModel;
            viewModel.OnLogin += ViewModel_OnLogin;
            
            // Setting Password raises PasswordChanged, which writes the same value straight back
            // into LoginData.
            txtPassword.Password = viewModel.LoginData.Password;
            LiftingGear_Windows.Classes.AppSettings appSetting =  LiftingGear_Windows.Classes.CommonMethods.GetAppSettings();
            // A missing settings object and an empty ServerUrl both count as unconfigured.
            if(appSetting == null || string.IsNullOrEmpty(appSetting.ServerUrl))
            {
                frmServerSetting serverSetting = new frmServerSetting();
                // ShowDialog blocks until the settings dialog closes, so this window stays hidden
                // for that whole time and is shown again afterwards.
                this.Hide();
                serverSetting.ShowDialog();
                this.Show();
                // Settings are read again because the dialog may have saved new values. The
                // credentials are applied only if a settings object now exists.
                appSetting = LiftingGear_Windows.Classes.CommonMethods.GetAppSettings();
                if (appSetting != null)
                {
                    viewModel.LoginData.LoginId = appSetting.UserName;
                    viewModel.LoginData.Password = appSetting.Password;
                    // The box is updated as well as the model, so the displayed password matches
                    // LoginData.
                    txtPassword.Password = appSetting.Password;
                }
            }
        }

        private void ViewModel_OnLogin(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                // MainWindow is shown before this window closes, so a window is open at all times.
                var mainWindow = new MainWindow();
                mainWindow.Show();
                this.Close();
            });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void PackIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void icoSetting_MouseDown(object sender, MouseButtonEventArgs e)
        {
            frmServerSetting serverSetting = new frmServerSetting();
            // Unlike the load path, nothing is reloaded into the view model after this dialog
            // closes.
            serverSetting.ShowDialog();  
        }
        private void userguideIcon_Click(object sender, MouseButtonEventArgs e)
        {
            OpenUserGuidePdf openUserGuide = new OpenUserGuidePdf();
            openUserGuide.OpenPdfForUserGuide();
        }
    }
}
