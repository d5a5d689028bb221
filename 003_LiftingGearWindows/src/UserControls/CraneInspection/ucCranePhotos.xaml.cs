/*
 * Shows the current inspection item's pictures that are graphics and not sketches, including
 * attached PDFs, in PhotosList, and lets the user add, delete and open them. The DataContext must
 * be an ItemDetailViewModel. On load and on refresh, the control copies matching entries from the
 * view model's CurrentItem.InspectionItemPictures into the Photos collection. Adding writes to
 * that model list first and then to Photos, so the two agree. Deleting runs the view model's
 * RemoveCranePicCommand and then rebuilds Photos from the model, and PDFs open in the system's
 * default application.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using DORVERIX.Entities;
using LiftingGear_Windows.Views.Popups;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.CraneInspection
{
    public partial class ucCranePhotos : UserControl
    {
        // Photos and documents shown in the list
        public ObservableCollection<InspectionItemPicturesModel> Photos { get; set; } = new ObservableCollection<InspectionItemPicturesModel>();

        // Stores the current item inspection data
        private ItemInspectionDataModel CurrentItem;

        public ICommand SaveCommand2 { get; set; }

        public ucCranePhotos()
        {
            InitializeComponent();
        }

        // Loads photos from the ViewModel
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The DataContext must already be an ItemDetailViewModel when the control loads, or
            // the cast fails.
            ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;

            // When the item has no picture list, Photos keeps whatever it already held and is
            // rebound unchanged.
            if (viewModel.CurrentItem?.InspectionItemPictures != null)
            {
                // Clearing first means a repeated Loaded event, such as when the control re-enters
                // the visual tree, does not add the same pictures twice.
                Photos.Clear();

                // Filters and loads non-sketch graphic pictures
                var filteredPictures = viewModel.CurrentItem.InspectionItemPictures
                    .Where(picture => !picture.IsSketch && picture.IsGraphic);

                foreach (var picture in filteredPictures)
                {
                    Photos.Add(picture);
                }
            }

            // Update the UI
            PhotosList.ItemsSource = null;
            // Setting ItemsSource to null first forces the list to rebind even though the same
            // collection instance is assigned again.
            PhotosList.ItemsSource = Photos;
        }

        // Opens a dialog to add a new photo
        private void AddPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the window closes, and only a true result, meaning the user
            // confirmed, adds anything.
            frmAddPhotos addPhotoWindow = new frmAddPhotos();
            var result = addPhotoWindow.ShowDialog();

            if (result == true)
            {
                // Extracts metadata from the add photo window
                string photoPath = addPhotoWindow.ImagePath;
                string photoName = addPhotoWindow.PictureName;
                string description = addPhotoWindow.DescriptionTextBox.Text;

                // Adds photo to view model
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                // IsUpdated = 1 marks the entry as changed. The IsSketch and IsGraphic values
                // match the filter used on load and refresh, so the new photo survives a later
                // rebuild of Photos.
                InspectionItemPicturesModel newPhoto = new InspectionItemPicturesModel
                {
                    PicturePath = photoPath,
                    Picture = photoName,
                    Comments = description,
                    IsUpdated = 1,
                    IsSketch = false,
                    IsGraphic = true
                };

                // Initialize list if null
                if (viewModel.CurrentItem.InspectionItemPictures == null)
                {
                    viewModel.CurrentItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                }
                // The model list is written as well as Photos, so a refresh that rebuilds from the
                // model still includes this photo.
                viewModel.CurrentItem.InspectionItemPictures.Add(newPhoto);

                // Display photo in UI
                Photos.Add(newPhoto);
            }
        }

        // Refreshes the crane photos list in the view
        public void RefreshImagesList()
        {
            // Photos is emptied before either branch, so it always ends up holding exactly the
            // filtered pictures of the chosen source.
            Photos.Clear();

            // While the private CurrentItem field is null, the pictures come from the view model's
            // current item, whose picture list must then be non-null for Where to run; otherwise
            // they come from the field's own item.
            if (CurrentItem == null)
            {
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;

                // Filter and add pictures that are not sketches and are graphics
                var filteredPictures = viewModel.CurrentItem.InspectionItemPictures
                    .Where(pic => !pic.IsSketch && pic.IsGraphic);

                foreach (var pic in filteredPictures)
                {
                    Photos.Add(pic);
                }
            }
            else
            {
                // Filter and add pictures from the CurrentItem
                var filteredPictures = CurrentItem.InspectionItemPictures
                    .Where(pic => !pic.IsSketch && pic.IsGraphic);

                foreach (var pic in filteredPictures)
                {
                    Photos.Add(pic);
                }
            }

            // Refresh the UI
            PhotosList.ItemsSource = null;
            PhotosList.ItemsSource = Photos;
        }

        // Handles the click event for delete buttons
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                string imagePath = button.Tag as string;

                // Delete picture
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                // The button's Tag holds the picture path and is passed as the command parameter;
                // Photos is rebuilt afterwards so the list shows whatever the command left in the
                // model.
                viewModel.RemoveCranePicCommand.Execute(imagePath);
                RefreshImagesList();
            }
        }

        // Opens the PDF file when the associated link is clicked
        private void PdfLink_Click(object sender, RoutedEventArgs e)
        {
            if (sender is TextBlock textBlock)
            {
                // The TextBlock's displayed text is used directly as the path, so the link must
                // show the full file path; Process.Start opens it with the associated application.
                string pdfPath = textBlock.Text;
                try
                {
                    Process.Start(new ProcessStartInfo(pdfPath) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Cannot open file: " + ex.Message);
                }
            }
        }

        // Opens the attached file when it is a PDF
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Image img && img.DataContext is InspectionItemPicturesModel picture)
            {
                // Lowercasing the extension makes the check case-insensitive, so "REPORT.PDF" also
                // matches; clicks on any other file type do nothing.
                string extension = Path.GetExtension(picture.PicturePath).ToLower();

                if (extension == ".pdf")
                {
                    // UseShellExecute lets Windows open the document with its registered viewer.
                    // Failures, such as a missing file or no PDF viewer, are shown in a message
                    // box instead of ending the app.
                    try
                    {
                        // Attempt to open PDF file with the default application
                        Process.Start(new ProcessStartInfo(picture.PicturePath) { UseShellExecute = true });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Cannot open file: " + ex.Message);
                    }
                }
            }
        }
    }
}
