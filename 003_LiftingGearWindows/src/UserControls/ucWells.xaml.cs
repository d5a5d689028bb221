/*
 * Code-behind for the wells control, limited to loading its XAML markup.
 */
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucWells.xaml
    /// </summary>
    public partial class ucWells : UserControl
    {
        public ucWells()
        {
            InitializeComponent();
        }

    }
}
