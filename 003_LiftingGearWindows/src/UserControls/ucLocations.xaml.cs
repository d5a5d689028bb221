/*
 * Code-behind for a screen holding a Back button over a vertically scrolling list named listItems;
 * the constructor creates these named elements from the markup, so they can only be used after
 * InitializeComponent has run.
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
    /// Interaction logic for ucLocations.xaml
    /// </summary>
    public partial class ucLocations : UserControl
    {
        public ucLocations()
        {
            InitializeComponent();
        }
    }
}
