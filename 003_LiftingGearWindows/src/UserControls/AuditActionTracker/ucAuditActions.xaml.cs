/*
 * Code-behind for the audit actions view; it only builds its XAML layout and holds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.AuditActionTracker
{
    /// <summary>
    /// Interaction logic for ucAuditActions.xaml
    /// </summary>
    public partial class ucAuditActions : UserControl
    {
        public ucAuditActions()
        {
            InitializeComponent();
        }
    }
}
