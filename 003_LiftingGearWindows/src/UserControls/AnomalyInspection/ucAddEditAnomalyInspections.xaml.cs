/*
 * Code-behind for the anomaly inspection add and edit view; it loads its XAML layout and adds no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditAnomalyInspections.xaml
    /// </summary>
    public partial class ucAddEditAnomalyInspections : UserControl
    {
        public ucAddEditAnomalyInspections()
        {
            InitializeComponent();
        }
    }
}
