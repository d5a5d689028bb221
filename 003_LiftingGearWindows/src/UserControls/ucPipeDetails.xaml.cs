/*
 * Code-behind for a screen showing a Back button above a vertically scrolling list named
 * listItems; the constructor loads that layout from the markup, and the named elements exist only
 * after InitializeComponent returns.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DataModel;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucPipeDetails.xaml
    /// </summary>
    public partial class ucPipeDetails : UserControl
    {
        public ucPipeDetails()
        {
            InitializeComponent();
        }
    }
}
