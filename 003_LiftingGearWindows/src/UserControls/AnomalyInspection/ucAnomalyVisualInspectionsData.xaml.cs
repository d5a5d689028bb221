/*
 * Code-behind for a screen of visual inspection data with back and export buttons, an item list
 * and a loading overlay; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAnomalyVisualInspectionsData.xaml
    /// </summary>
    public partial class ucAnomalyVisualInspectionsData : UserControl
    {
        public ucAnomalyVisualInspectionsData()
        {
            InitializeComponent();
        }
    }
}
