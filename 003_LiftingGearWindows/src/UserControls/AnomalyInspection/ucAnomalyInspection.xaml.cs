/*
 * Sends clicks and file drops on item images to the ItemDetailViewModel held as the data context.
 * Each image's Tag carries its index, which Convert.ToInt32 turns into the number handed to the
 * view model.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAnomalyInspection.xaml
    /// </summary>
    public partial class ucAnomalyInspection : UserControl
    {
        public ucAnomalyInspection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The data context must be an ItemDetailViewModel, because the direct cast throws for any
        /// other type. A null Tag converts to 0, so an image with no Tag selects index 0.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;

            if (DataContext != null)
            {
                ItemDetailViewModel itemvm = (ItemDetailViewModel)DataContext;
                itemvm.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }

        /// <summary>
        /// Only drops in the DataFormats.FileDrop format are handled; other dragged data is
        /// ignored. For example, files dropped on the image tagged "2" send index 2 and the full
        /// path array to DropPictures.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] filePaths = (string[])e.Data.GetData(DataFormats.FileDrop);
                int ind = Convert.ToInt32(img.Tag);
                ItemDetailViewModel itemvm = (ItemDetailViewModel)DataContext;
                itemvm.DropPictures(ind, filePaths);
            }
        }
    }
}
