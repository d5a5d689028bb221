/*
 * Sends picture-slot clicks and file drops on rope access items to the ItemDetailViewModel held in
 * DataContext, using each image's Tag as the slot number, and blocks typing in date pickers.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.RopeAccessInspection
{
    /// <summary>
    /// Interaction logic for ucRopeAccessItems.xaml
    /// </summary>
    public partial class ucRopeAccessItems : System.Windows.Controls.UserControl
    {
        public ucRopeAccessItems()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Tag carries the slot number, so Convert.ToInt32 turns a Tag of "2" into 2 and a missing
        /// Tag into 0; clicks before a DataContext is set are ignored.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = (System.Windows.Controls.Image)sender;
            if (this.DataContext != null)
            {
                var vm = (ItemDetailViewModel)this.DataContext;
                vm.SelectPicture(Convert.ToInt32(image.Tag));
            }
        }

        /// <summary>
        /// Only file drops are handled, and the whole array of dropped paths is passed with the
        /// target slot number.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            var image = (System.Windows.Controls.Image)sender;

            // If the DataObject contains dropped files, extract them.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                int picNo = Convert.ToInt32(image.Tag);
                var vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(picNo, files);
            }
        }

        /// <summary>
        /// Swallowing every key leaves the calendar as the only way to pick a date.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Disable key
            e.Handled = true;
        }
    }
}
