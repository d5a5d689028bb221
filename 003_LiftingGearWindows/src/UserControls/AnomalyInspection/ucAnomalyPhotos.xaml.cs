/*
 * Shows the current item's pictures as two lists, plain photos and PDF sketches, split by each
 * picture's IsSketch flag. Users add to either list through popup dialogs and remove entries with
 * per-row buttons. The view model's CurrentItem.InspectionItemPictures list holds the data. Photos
 * and SketchPhotos are rebuilt from it on load and after a removal. Additions go both to that list
 * and to the matching collection, so the screen updates without a rebuild.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAnomalyPhotos.xaml
    /// </summary>
    public partial class ucAnomalyPhotos : UserControl
    {
        /// <summary>
        /// Bound to PhotosList; holds only pictures whose IsSketch is false.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DORVERIX.Entities.InspectionItemPicturesModel> Photos { get; set; } = new System.Collections.ObjectModel.ObservableCollection<DORVERIX.Entities.InspectionItemPicturesModel>();
        /// <summary>
        /// Bound to SketchesList; holds pictures whose IsSketch is true, which includes every entry
        /// added through the PDF dialog.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DORVERIX.Entities.InspectionItemPicturesModel> SketchPhotos { get; set; } = new System.Collections.ObjectModel.ObservableCollection<DORVERIX.Entities.InspectionItemPicturesModel>();
        public System.Windows.Input.ICommand SaveCommand2 { get; set; }
        /// <summary>
        /// While this field is null, RefreshImagesList reads the pictures from the view model's
        /// CurrentItem instead.
        /// </summary>
        private DataModel.ItemInspectionDataModel CurrentItem;
        public ucAnomalyPhotos()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Needs the data context to be an ItemDetailViewModel. When the item or its picture list
        /// is null, the two collections are not cleared and keep what they held before.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;

            if (vm.CurrentItem?.InspectionItemPictures != null)
            {
                Photos.Clear();
                SketchPhotos.Clear();
                foreach (var pic in vm.CurrentItem.InspectionItemPictures)
                {
                    if (!pic.IsSketch) Photos.Add(pic);
                    else SketchPhotos.Add(pic);
                }
            }

            // Setting ItemsSource to null first makes the next assignment a real change, so each
            // list rebinds even though the same collection instance is assigned every time.
            if (PhotosList.ItemsSource != null) PhotosList.ItemsSource = null;
            PhotosList.ItemsSource = Photos;

            if (SketchesList.ItemsSource != null) SketchesList.ItemsSource = null;
            SketchesList.ItemsSource = SketchPhotos;
        }

        private void AddPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            Views.Popups.frmAddPhotos frm = new Views.Popups.frmAddPhotos();

            // ShowDialog returns a nullable bool; only an explicit true adds a photo, while false
            // or null leaves everything unchanged.
            if (frm.ShowDialog() == true)
            {
                var copiedPath = frm.ImagePath;
                var pictureName = frm.PictureName;
                var comments = frm.DescriptionTextBox.Text;

                var vm = (ItemDetailViewModel)this.DataContext;
                // The new entry is flagged IsUpdated = 1 and IsSketch = false, so any later
                // rebuild files it under Photos.
                var newPhoto = new DORVERIX.Entities.InspectionItemPicturesModel
                {
                    PicturePath = copiedPath,
                    Picture = pictureName,
                    Comments = comments,
                    IsUpdated = 1,
                    IsSketch = false
                };
                // The picture list is created on first use, so an item with no pictures can still
                // take its first one. The entry goes into the model list and into Photos, so it
                // shows at once.
                if (vm.CurrentItem.InspectionItemPictures == null) vm.CurrentItem.InspectionItemPictures = new List<DORVERIX.Entities.InspectionItemPicturesModel>();
                vm.CurrentItem.InspectionItemPictures.Add(newPhoto);
                Photos.Add(newPhoto);
            }
        }

        /// <summary>
        /// Empties both collections and refills them from the CurrentItem field when it is set, or
        /// else from the view model's item, then rebinds both lists. Unlike the Loaded handler, it
        /// reads InspectionItemPictures without a null check, so that list must exist.
        /// </summary>
        public void RefreshImagesList()
        {
            Photos.Clear();
            SketchPhotos.Clear();

            if (CurrentItem == null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                foreach (var pic in vm.CurrentItem.InspectionItemPictures)
                {
                    if (!pic.IsSketch) Photos.Add(pic);
                    else SketchPhotos.Add(pic);
                }
            }
            else
            {
                foreach (var pic in CurrentItem.InspectionItemPictures)
                {
                    if (!pic.IsSketch) Photos.Add(pic);
                    else SketchPhotos.Add(pic);
                }
            }

            PhotosList.ItemsSource = null;
            PhotosList.ItemsSource = Photos;

            SketchesList.ItemsSource = null;
            SketchesList.ItemsSource = SketchPhotos;

        }

        /// <summary>
        /// Serves the remove buttons of both lists. The button's Tag, read as a string (null if it
        /// is not one), goes to RemoveCranePicCommand.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                string imagePath = btn.Tag as string;
                ((ItemDetailViewModel)this.DataContext).RemoveCranePicCommand.Execute(imagePath);
                // Rebuilding after the command re-reads the model list, so both collections show
                // whatever the command left there.
                this.RefreshImagesList();
            }
        }

        /// <summary>
        /// Works like AddPhotoButton_Click but for PDFs: the entry gets IsSketch = true and goes to
        /// SketchPhotos, so a later rebuild keeps it in the sketch list.
        /// </summary>
        private void UploadPdfButton_Click(object sender, RoutedEventArgs e)
        {
            Views.Popups.frmAddPDFs frm = new Views.Popups.frmAddPDFs();

            if (frm.ShowDialog() == true)
            {
                var copiedPath = frm.PDFPath;
                var pictureName = frm.PDFName;
                var comments = frm.DescriptionTextBox.Text;

                var vm = (ItemDetailViewModel)this.DataContext;
                var newPhoto = new DORVERIX.Entities.InspectionItemPicturesModel
                {
                    PicturePath = copiedPath,
                    Picture = pictureName,
                    Comments = comments,
                    IsUpdated = 1,
                    IsSketch = true
                };
                if (vm.CurrentItem.InspectionItemPictures == null) vm.CurrentItem.InspectionItemPictures = new List<DORVERIX.Entities.InspectionItemPicturesModel>();
                vm.CurrentItem.InspectionItemPictures.Add(newPhoto);
                SketchPhotos.Add(newPhoto);
            }
        }

        /// <summary>
        /// Process.Start with a bare path opens the file through the shell's default handler for
        /// its type. A sender that is not a TextBlock does nothing.
        /// </summary>
        private void PdfLink_Click(object sender, RoutedEventArgs e)
        {
            var textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                var pdfPath = textBlock.Text;
                try
                {
                    System.Diagnostics.Process.Start(pdfPath);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Cannot open file: " + ex.Message);
                }
            }
        }
    }
}
