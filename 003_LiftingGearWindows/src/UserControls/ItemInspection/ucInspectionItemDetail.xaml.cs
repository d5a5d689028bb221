/*
 * Turns clicks and file drops on the item detail screen's picture slots into calls on the
 * ItemDetailViewModel held in DataContext. Each Image stores its slot number in Tag, so a Tag of
 * "2" sends slot 2 to SelectPicture or DropPictures.
 */
namespace LiftingGear_Windows.UserControls.ItemInspection
    {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using LiftingGear_Windows.ViewModels.ItemInspection;

    /// <summary>
    /// Interaction logic for ucInspectionItemDetail.xaml
    /// </summary>
    public partial class ucInspectionItemDetail : UserControl
        {
        public ucInspectionItemDetail()
            {
            InitializeComponent();
            }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
            {
            Image element = (Image)sender;
            // Before a DataContext is set there is no view model to call, so the click is ignored
            // then.
            if (this.DataContext != null)
                ((ItemDetailViewModel)this.DataContext).SelectPicture(Convert.ToInt32(element.Tag));
            }

        private void Image_Drop(object sender, DragEventArgs e)
            {
            Image element = (Image)sender;
            // Only files dragged from the desktop or Explorer are taken; other dragged data is
            // ignored, and every dropped path goes to the same slot.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                int tag = Convert.ToInt32(element.Tag) ;
                ((ItemDetailViewModel)this.DataContext).DropPictures(tag,files);
                }
            }

        private void Image_DragOver(object sender, DragEventArgs e)
            {
            }

        private void Image_DragLeave(object sender, DragEventArgs e)
            {
            }
        }
    }
