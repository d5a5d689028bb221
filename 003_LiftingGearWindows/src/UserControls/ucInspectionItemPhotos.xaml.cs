/*
 * Lets the user pick up to four photos for an inspection item. Clicking an image slot passes that
 * image's Tag to SelectPicture as a slot number. SelectPicture opens a file dialog and writes a
 * 200 × 200 PNG thumbnail beside the chosen file. It then loads the full picture into the
 * Pic1–Pic4 property of PhotosModel that matches the slot. The host must set PhotosModel before a
 * picture is chosen.
 */
using LiftingGear_Windows.DataModel;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucInspectionItemPhotos.xaml
    /// </summary>
    public partial class ucInspectionItemPhotos : UserControl
    {
        public PhotosDataModel PhotosModel { get; set; }

        public ucInspectionItemPhotos() {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e) {
            var image = (Image)sender;
            // Tag holds the slot number set in XAML, so a tag of "2" becomes 2. A null tag
            // converts to 0, which matches no slot.
            SelectPicture(Convert.ToInt32(image.Tag));
        }

        public void SelectPicture(int index) {
            var openFileDialog = new OpenFileDialog {Filter = "Image Only(*.jpg; *.jpeg; *.gif; *.bmp; *.png)|*.jpg; *.jpeg; *.gif; *.bmp; *.png"};
            openFileDialog.ShowDialog();
            // Cancelling the dialog leaves FileName empty, so no thumbnail is written and no
            // picture changes.
            if (!String.IsNullOrEmpty(openFileDialog.FileName))
            {
                using (var source = new System.Drawing.Bitmap(openFileDialog.FileName))
                using (var thumbnail = LiftingGear_Windows.Classes.CommonMethods.resizeImage(
                    source, new Size(200, 200)))
                {
                // For example, C:\photos\deck.jpg gives the thumbnail path
                // C:\photos\deck_thumb.png, always in the source file's folder.
                var thumbnailPath = Path.Combine(Path.GetDirectoryName(openFileDialog.FileName),
                    Path.GetFileNameWithoutExtension(openFileDialog.FileName) + "_thumb.png");
                thumbnail.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Png);
                }

                // A slot outside 1–4 still gets its thumbnail written but sets no picture.
                if (index == 1)
                    PhotosModel.Pic1 =
                        LiftingGear_Windows.Classes.CommonMethods.GetBitmapImage(openFileDialog.FileName, false);
                if (index == 2)
                    PhotosModel.Pic2 =
                        LiftingGear_Windows.Classes.CommonMethods.GetBitmapImage(openFileDialog.FileName, false);
                if (index == 3)
                    PhotosModel.Pic3 =
                        LiftingGear_Windows.Classes.CommonMethods.GetBitmapImage(openFileDialog.FileName, false);
                if (index == 4)
                    PhotosModel.Pic4 =
                        LiftingGear_Windows.Classes.CommonMethods.GetBitmapImage(openFileDialog.FileName, false);
            }
        }

    }
}
