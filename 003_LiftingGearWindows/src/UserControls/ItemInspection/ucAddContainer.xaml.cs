/*
 * Code-behind for a container detail form bound to an ItemDetailViewModel taken from DataContext.
 * Clicks and file drops on picture slots become a slot index, read from each Image's Tag, which is
 * handed to the view model's SelectPicture or DropPictures. On load it fills in today's inspection
 * date when none is set and clears the period choice for unsaved items. A later period choice
 * writes NextExamDuration only once an inspection date exists, and keyboard input to the date
 * picker is blocked.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucAddContainer.xaml
    /// </summary>
    public partial class ucAddContainer : UserControl
    {
        public ucAddContainer()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Open for change for selected picture
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Image's Tag holds its slot number: Convert.ToInt32 turns a Tag of "2" into 2,
            // and a null Tag into 0.
            Image img = (Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                viewModel.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }

        /// <summary>
        /// For drag and drop functionality allows to select specific pictures  can pass more than one 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            // Only file drops are handled; any other dragged data is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // All dropped file paths go to DropPictures as one array, together with the single
                // slot index of the image they landed on.
                string[] f = (string[])e.Data.GetData(DataFormats.FileDrop);
                int imgIndex = Convert.ToInt32(img.Tag);
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                viewModel.DropPictures(imgIndex, f);
            }
        }
        
        /// <summary>
        /// Testing button - No Use
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// Marking every key as handled stops typing into the picker's text box, so a date can only
        /// be chosen from its calendar.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //do not change
            e.Handled = true;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when nothing is chosen, for example after the selected index is
            // set to -1.
            if (cboPeriod.SelectedItem == null) return;

            ComboBoxItem comboItem = cboPeriod.SelectedItem as ComboBoxItem;
            
            if (this.DataContext != null)
            {
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                // The period is recorded only when an inspection date is present. A Tag of "12"
                // gives a NextExamDuration of 12.
                if (!string.IsNullOrEmpty(viewModel.CurrentItem.InspectDate))
                    viewModel.CurrentItem.NextExamDuration = Convert.ToInt32(comboItem.Tag);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ItemDetailViewModel vm = this.DataContext as ItemDetailViewModel;
            if (vm != null)
            {
                if (vm.CurrentItem != null && string.IsNullOrEmpty(vm.CurrentItem.InspectDate))
                {
                    // An empty date defaults to now, as a two-digit day, abbreviated month name
                    // and four-digit year; "/" in this pattern becomes the current culture's date
                    // separator.
                    vm.CurrentItem.InspectDate = DateTime.Now.ToString("dd/MMM/yyyy");
                }

                // An Id of 0 marks an item that has not been saved yet.
                if (vm.CurrentItem != null && vm.CurrentItem.Id == 0)
                {
                    //Date drop down has to be empty
                    vm.CurrentItem.NextExamSelectedIndex = -1;
                }
            }

                
        }
    }
}
