/*
 * Code-behind for one derrick survey item: picture clicks and file drops are passed to the
 * ItemDetailViewModel in DataContext, using each Image's Tag as the picture slot number.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.DerrickSurvey
{
    /// <summary>
    /// Interaction logic for ucDerrickSurveyItem.xaml
    /// </summary>
    public partial class ucDerrickSurveyItem : UserControl
    {
        public ucDerrickSurveyItem()
        {
            InitializeComponent();
        }

       private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Tag holds the slot number; Convert.ToInt32 turns it into the index the view model
            // expects.
            Image pic = (Image)sender;
            if (this.DataContext != null)
            {
                ViewModels.ItemInspection.ItemDetailViewModel vvm = (ViewModels.ItemInspection.ItemDetailViewModel)this.DataContext;
                vvm.SelectPicture(Convert.ToInt32(pic.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image pic = (Image)sender;
            // Only file drops are handled; other dragged data is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                int picNo = Convert.ToInt32(pic.Tag);
                ViewModels.ItemInspection.ItemDetailViewModel vvm = (ViewModels.ItemInspection.ItemDetailViewModel)this.DataContext;
                vvm.DropPictures(picNo, files);
            }
        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key is swallowed, so the date can only be chosen through the picker, not
            // typed.
            e.Handled = true;
        }
    }
}
