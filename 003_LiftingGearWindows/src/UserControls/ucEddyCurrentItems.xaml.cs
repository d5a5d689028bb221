/*
 * Code-behind for the eddy-current items view. The constructor loads its XAML-defined layout.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucEddyCurrentItems.xaml
    /// </summary>
    public partial class ucEddyCurrentItems : UserControl
    {
        public ucEddyCurrentItems()
        {
            InitializeComponent();
        }
    }
}
