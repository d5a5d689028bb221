using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// The fetch window's completion message: the program's message box, opened over its Owner
    /// (the fetch window), which the caller closes when OK was clicked.
    /// </summary>
    public class frmFetchMessageBox : frmMessageBox
    {
        public frmFetchMessageBox()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }
}
