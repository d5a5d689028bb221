/*
 * Code-behind for the UTM inspections data control, which adds nothing beyond loading its XAML in
 * the constructor.
 */
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.UTMInspections
{
    /// <summary>
    /// Interaction logic for ucUTMInspectionsData.xaml
    /// </summary>
    public partial class ucUTMInspectionsData : UserControl
    {
        public ucUTMInspectionsData()
        {
            InitializeComponent();
        }
    }
}
