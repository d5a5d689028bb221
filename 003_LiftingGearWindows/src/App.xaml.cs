using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using System.IO;
using System.Linq;
using System.Windows;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows
{
    /// <summary>
    /// The program's start: the data folder and server address, the local database (its schema
    /// is made when it is new), the last fetch selection and organisation, then the login window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Directory.CreateDirectory(Globals.BASE_DIR);
            Globals.BASE_URL = CommonMethods.GetAppSettings()?.ServerUrl;
            SQLiteHelper.Connect();
            new FetchDataDetailsSession().Get();
            Globals.CurrentOrganization = new OrganizationSetting().Get(null)?.FirstOrDefault();
            new frmLogin().Show();
        }
    }
}
