using LiftingGear_Windows.Classes;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Sets the server address the program talks to: the saved one, else the configured default.
    /// </summary>
    public partial class frmServerSetting : Window
    {
        public frmServerSetting()
        {
            InitializeComponent();
            string saved = CommonMethods.GetAppSettings()?.ServerUrl;
            txtServerUrl.Text = string.IsNullOrEmpty(saved) ? CommonMethods.GetDefaultServerUrl() : saved;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (CommonMethods.SaveServerSettings(txtServerUrl.Text))
            {
                Globals.BASE_URL = CommonMethods.GetAppSettings()?.ServerUrl;
                Close();
            }
        }
    }
}
