/*
 * Passes picture clicks and file drops on its Image elements to an ItemDetailViewModel data
 * context. Each Image's Tag holds its picture slot number. Loading the control sets the view
 * model's CurrentCategory to a fixed value, and the date picker refuses keyboard input.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    /// <summary>
    /// Interaction logic for ucAddEditUltraSonic.xaml
    /// </summary>
    public partial class ucAddEditUltraSonic : UserControl
    {
        public ucAddEditUltraSonic()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image selectedImage = (Image)sender;
            if (this.DataContext != null)
            {
                // A direct cast, so a DataContext of another type throws here.
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                vm.SelectPicture(Convert.ToInt32(selectedImage.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image selectedImage = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // A Tag of "2" sends the dropped file paths to slot 2.
                int index = Convert.ToInt32(selectedImage.Tag);

                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(index, files);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // Unlike the picture handlers, the as-cast skips quietly when the DataContext is
                // another type.
                ItemDetailViewModel vm = this.DataContext as ItemDetailViewModel;
                if(vm!=null)
                {
                    // This runs on each load and overwrites whatever category the view model held
                    // before.
                    vm.CurrentCategory = 1050;
                }
            }
        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handling every key keeps the keyboard from changing the date.
            e.Handled = true;
        }
    }
}
