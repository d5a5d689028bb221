/*
 * Code-behind for the test and visual inspection grid. A display-mode list filters the items of
 * the ItemInspectionViewModel, and grid edits flag the affected ItemInspectionDataModel rows as
 * modified.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucTestAndVisual.xaml
    /// </summary>
    public partial class ucTestAndVisual : UserControl
    {
        public ucTestAndVisual()
        {
            InitializeComponent();
        }

        private void DisplayModeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext != null)
            {
                ItemInspectionViewModel vm = (ItemInspectionViewModel)DataContext;
                ListBoxItem item = (ListBoxItem)DisplayModeList.SelectedItem;
                // Each list entry's Tag is a filter code, which is converted to an integer before
                // FilterItems is called.
                vm.FilterItems(Convert.ToInt32(item.Tag));
            }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           
        }
        public class CustomWatermarkEventHandler : PdfPageEventHelper
        {
        
        }

        private void dataGridItems_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            var obj = e.Row.Item as DataModel.ItemInspectionDataModel;
            if (obj != null)
            {
                // Ending a row edit flags that row's data whether the edit was committed or
                // cancelled.
                obj.IsModified = true;
            }
        }

        private void dataGridItems_CurrentCellChanged(object sender, EventArgs e)
        {
            var obj = dataGridItems.CurrentItem as DataModel.ItemInspectionDataModel;
            if (obj != null)
            {
                // Moving to another cell flags the row that is now current, even if none of its
                // values change, and items of other types are ignored.
                obj.IsModified = true;
            }
        }
    }
}
