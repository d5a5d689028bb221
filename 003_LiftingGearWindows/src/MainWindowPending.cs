// TEMPORARY build scaffold: lets the core compile before MainWindow.xaml(.cs) is in the build.
// Deleted when the start (issue 6) brings the real MainWindow in.
namespace LiftingGear_Windows
{
    public class MainWindow : System.Windows.Window
    {
        public void RedirectToLoginForExpiredSession() { Close(); }
    }
}
