/*
 * Code-behind for a screen with a Back button, a scrolling list named listItems, and a loading
 * overlay, gridLoading, that spans both rows and stays collapsed until made visible; the
 * constructor builds all of it from the markup.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DataModel;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucLiftingEquipment.xaml
    /// </summary>
    public partial class ucLiftingEquipment : UserControl
    {
        public ucLiftingEquipment()
        {
            InitializeComponent();
        }   
    }
}
