/*
 * Code-behind for one winch item, which forwards image clicks and file drops to the
 * ItemDetailViewModel in its data context and blocks typing into a date picker.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;


namespace LiftingGear_Windows.UserControls.WinchInspection
{
    /// <summary>
    /// Interaction logic for ucWinchItem.xaml
    /// </summary>
    public partial class ucWinchItem : UserControl
    {
        public ucWinchItem()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var obj = (Image)sender;
            if (DataContext != null)
            {
                var item = (ItemDetailViewModel)DataContext;
                // Each image's Tag holds its picture slot number, so a Tag of "2" converts to 2
                // and selects that picture.
                item.SelectPicture(Convert.ToInt32(obj.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            var obj = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                // Dropped files arrive as an array of full paths, and all of them are passed along
                // with the slot number of the image they landed on.
                string[] droppedFilePaths = (string[])e.Data.GetData(DataFormats.FileDrop, true);

                var imageSequence = Convert.ToInt32(obj.Tag);
                var item = (ItemDetailViewModel)DataContext;
                item.DropPictures(imageSequence, droppedFilePaths);

            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ZentanorCombo_Loaded(object sender, RoutedEventArgs e)
        {

        }


        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every key as handled stops typed input, so dates are chosen through the
            // calendar rather than typed.
            e.Handled = true;
        }
    }
}
