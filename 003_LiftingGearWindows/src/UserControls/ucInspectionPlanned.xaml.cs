/*
 * Code-behind for a screen with Back and Export buttons, a scrolling list named listItems, and a
 * semi-transparent gridLoading overlay that spans both rows and starts collapsed; the constructor
 * builds it all from the markup.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucInspectionPlanned.xaml
    /// </summary>
    public partial class ucInspectionPlanned : UserControl
    {
        public ucInspectionPlanned()
        {
            InitializeComponent();
        }
    }
}
