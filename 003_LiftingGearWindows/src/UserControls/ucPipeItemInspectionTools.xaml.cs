/*
 * Code-behind for a screen made of a Back button with a vertically scrolling list named listItems
 * below it; InitializeComponent in the constructor builds both from the markup before anything
 * else can reach them.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DataModel;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucPipeItemInspectionTools.xaml
    /// </summary>
    public partial class ucPipeItemInspectionTools : UserControl
    {
        public ucPipeItemInspectionTools()
        {
            InitializeComponent();
        }
    }
}
