/*
 * Code-behind for the visual inspection form. It forwards picture clicks and file drops to the
 * ItemDetailViewModel in its DataContext, the same view model type the crane item form uses.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditVisualInspection.xaml
    /// </summary>
    public partial class ucAddEditVisualInspection : UserControl
    {
        public ucAddEditVisualInspection()
        {
            InitializeComponent();
        }
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            // A click before the DataContext is set is ignored rather than failing on the cast.
            if (this.DataContext != null)
            {
                ItemDetailViewModel idvm = (ItemDetailViewModel)this.DataContext;
                idvm.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }
        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // The Tag, converted to an int, tells DropPictures which picture box the files
                // landed on, for example Tag "1" passes 1 together with the paths.
                int tag = Convert.ToInt32(img.Tag);
                ItemDetailViewModel idvm = (ItemDetailViewModel)this.DataContext;
                idvm.DropPictures(tag, files);
            }
        }
    }
}
