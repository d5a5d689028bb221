/*
 * Code-behind for the crane items list; it only builds its XAML layout and holds no logic of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.CraneInspection
{
    /// <summary>
    /// Interaction logic for ucCraneItems.xaml
    /// </summary>
    public partial class ucCraneItems : UserControl
    {
        public ucCraneItems()
        {
            InitializeComponent();
        }
    }
}
