/*
 * Attaches photos to the inspection item of the current category, saves crane media records and an
 * inspection item with its pictures, and loads the NDT assets used on the ultrasonic card. A
 * picture chosen in a file dialog or dropped onto a slot goes through AddPhoto(index, path). That
 * builds a thumbnail and hands off to the overload, which writes the picture into the picture list
 * of the item chosen by CurrentCategory and puts the image into the matching photo holder. Both
 * save commands open a progress window on the UI thread and do the database work on a background
 * task. Closing that window and showing result messages happen back on the UI thread through
 * Application.Current.Dispatcher. All methods share the view model's current items, the photo
 * holders and CurrentCategory.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Saves every crane media entry whose IsMediaType is false, then passes the saved rows to
        /// dao.Sync in one call. Entries with IsMediaType true take no part in the emptiness check
        /// or the loop, so a list that holds only such entries shows the "No Crane Medias to save."
        /// message.
        /// </summary>
        private void ExecuteCraneMediaSaveCommand(object obj)
        {
            // A null collection, or one with no entry whose IsMediaType is false, returns here
            // before any progress window is created.
            if (CraneMedias == null || !CraneMedias.Any(x => !x.IsMediaType))
            {
                new Views.frmMessageBox()
                {
                    Message = "No Crane Medias to save.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                }.ShowDialog();
                return;
            }

            // The window is created and shown on the calling UI thread. Every path inside the task
            // closes it through the Dispatcher, because the window belongs to the UI thread.
            var progressBar = new frmSyncProgress();
            progressBar.Show();

            // The try/catch wraps the whole task body, so an exception from the DAL ends as a
            // message box and the progress window is still closed.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    var dao = new LiftingGear_Windows.DAL.CraneLifingMediaDAL();
                    var entities = new System.Collections.Generic.List<CraneLiftingMediaModel>();
                    int savedCount = 0;

                    foreach (var item in CraneMedias.Where(x => !x.IsMediaType))
                    {
                        // Each record is linked to the open item through CurrentItem.ItemId and
                        // CurrentItem.Id. Media and MediaType are trimmed with the
                        // null-conditional operator, so a null value stays null instead of
                        // throwing.
                        var entity = new CraneLiftingMediaModel
                        {
                            MediaId = item.MediaId,
                            ItemId = CurrentItem.ItemId,
                            ItemMasterId = CurrentItem.Id,
                            Media = item.Media?.Trim(),
                            MediaType = item.MediaType?.Trim(),
                            Description = item.Description,
                            IDNumber = item.IDNumber,
                            MBL_SWL = item.MBL_SWL,
                            Manufacturer_DOM = item.Manufacturer_DOM,
                            ECDeclarationOfConformity = item.ECDeclarationOfConformity,
                            DateOfInstallation = item.DateOfInstallation,
                            SyncId = item.SyncId,
                        };

                        // A result above zero counts as saved. Only those records are counted and
                        // queued for sync; a record returning zero or less is dropped silently
                        // from both.
                        int res = dao.InsertUpdate(entity);
                        if (res > 0)
                        {
                            // A record with no SyncId gets one built from entity.Id as it stands
                            // after the first write, and is then written a second time so the
                            // stored row carries it. For example, a record with Id 42 after saving
                            // gets SyncId "42".
                            if (string.IsNullOrEmpty(entity.SyncId))
                            {
                                entity.SyncId = entity.Id.ToString();
                                dao.InsertUpdate(entity);
                            }
                            entities.Add(entity);
                            savedCount++;
                        }
                    }

                    int syncRes = 0;
                    // Nothing is synced when no record saved, so a run where every InsertUpdate
                    // returned zero makes no Sync call.
                    if (entities.Any())
                    {
                        syncRes = dao.Sync(entities);
                    }

                    // Dispatcher.Invoke is synchronous, so the background task waits here until
                    // the modal message box on the UI thread is dismissed.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        // The message depends only on savedCount, not on the Sync result. For
                        // example, three saved records show "Saved 3 Crane Media records."
                        if (savedCount > 0)
                        {
                            new Views.frmMessageBox()
                            {
                                Message = string.Format("Saved {0} Crane Media records.", savedCount),
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok"
                            }.ShowDialog();
                        }
                        else
                        {
                            new Views.frmMessageBox()
                            {
                                Message = "No changes saved.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok"
                            }.ShowDialog();
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Any exception from saving or syncing ends here. The progress window is
                    // closed first, then the exception text is shown after a fixed prefix.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new Views.frmMessageBox()
                        {
                            Message = "Error saving Crane Medias: " + ex.Message,
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok"
                        }.ShowDialog();
                    });
                }
            });
        }

        /// <summary>
        /// Saves CurrentItem and its new or changed pictures locally, syncs the item, and on
        /// success syncs this item's unsynced pictures. The progress bar moves from 0 to 50 after
        /// the local writes, then to 100 once the item sync succeeds.
        /// </summary>
        public void ExecuteSaveCommand2(object obj)
        {
            // An item with no pictures cannot be saved through this command. The check uses the
            // standard WPF MessageBox instead of frmMessageBox.
            if (CurrentItem == null || CurrentItem.InspectionItemPictures == null || !CurrentItem.InspectionItemPictures.Any())
            {
                System.Windows.MessageBox.Show("No images or item data to save.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return;
            }
            var db = new InspectionItem();
            // JobNo is set before the copy at the start of the task, so the saved model carries
            // the current job number.
            CurrentItem.JobNo = FetchDataParam.jobNo;

            // The bar is shown and started on the UI thread before the task begins. Later updates
            // to Progress go through the Dispatcher.
            var progressBar = new frmProgressBar();
            int startSeconds = 0;
            progressBar.Progress = startSeconds;
            progressBar.Show();
            progressBar.Start();

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                bool isSuccess = false;
                try
                {
                    // The save works on a copy made by CommonMethods.CopyTo. The model's Id, as it
                    // stands after InsertUpdate, is what links the pictures to the item further
                    // down.
                    var model = Classes.CommonMethods.CopyTo<InspectionItemModel>(CurrentItem);
                    int saveRes = db.InsertUpdate(model);
                    if (saveRes > 0)
                    {
                        if (CurrentItem.InspectionItemPictures != null)
                        {
                            foreach (var item in CurrentItem.InspectionItemPictures)
                            {
                                // Only pictures not yet stored (Id 0) or marked changed (IsUpdated
                                // above zero, which AddPhoto sets to 1) are written. For example,
                                // with [Id 7 / IsUpdated 0, Id 0 / IsUpdated 1], only the second
                                // is inserted.
                                if (item.Id == 0 || item.IsUpdated > 0)
                                {
                                    // Setting ItemMasterId from model.Id ties each picture row to
                                    // the saved item. The filter on unsynced pictures later
                                    // depends on it.
                                    item.ItemMasterId = model.Id;
                                    new InspectionItemPictures().InsertUpdate(item);
                                }
                            }
                        }

                        // Halfway mark: the item and its pictures are written locally, and syncing
                        // has not started.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Progress = 50;
                        });

                        // The item is synced as a one-element list with the flag set to true. Any
                        // result of 1 or more counts as success and leads to the picture sync.
                        int syncRes = db.Sync(new System.Collections.Generic.List<InspectionItemModel>() { model }, true);
                        if (syncRes >= 1)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Progress = 100;
                            });

                            // GetUnsync reads the unsynced rows of the Inspection_Item_Pictures
                            // table. When there are any, they are narrowed to this item's
                            // ItemMasterId so pictures of other items are left alone.
                            var unsyncedPictures = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures");
                            if (unsyncedPictures.Count > 0)
                            {
                                unsyncedPictures = unsyncedPictures.Where(x => x.ItemMasterId == model.Id).ToList();
                                foreach (var item in unsyncedPictures)
                                {
                                    // Each picture's SyncId is taken from its own Id before
                                    // syncing; for example, Id 15 gives SyncId "15".
                                    item.SyncId = item.Id.ToString();
                                }
                                int sync = new InspectionItemPictures().Sync(unsyncedPictures);
                            }

                            System.Threading.Thread.Sleep(1000);
                            // OnItemSynced is raised directly on the background task thread with
                            // the model as sender and null arguments. Handlers that touch UI
                            // elements must dispatch themselves.
                            OnItemSynced?.Invoke(model, null);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                new Views.frmMessageBox()
                                {
                                    Message = "Item Saved and Synced Successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "",
                                }.ShowDialog();
                            });
                        }
                        else
                        {
                            // Item sync returned less than 1. The item and pictures stay saved
                            // locally, and the user is told to sync later.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                new Views.frmMessageBox()
                                {
                                    Message = "Item not Synced. Please Sync Later",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "",
                                }.ShowDialog();
                            });
                        }
                    }
                    else
                    {
                        // InsertUpdate on the item returned zero or less. No pictures were written
                        // and nothing was synced.
                        isSuccess = false;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            new Views.frmMessageBox()
                            {
                                Message = "Process Failed. Try Again Later",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText = ""
                            }.ShowDialog();
                        });
                    }
                }
                catch (Exception ex)
                {
                    isSuccess = false;
                    // Any exception in the save or sync chain closes the progress window and shows
                    // the raw exception message. Unlike the other results, this dialog has a
                    // Cancel button.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new Views.frmMessageBox()
                        {
                            Message = ex.Message,
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        }.ShowDialog();
                    });
                }
                finally { }

            });
        }

        /// <summary>
        /// Opens a file dialog limited to jpg, jpeg, gif, bmp and png, and adds the chosen file to
        /// the given slot. The dialog result is not read; a cancelled dialog leaves FileName empty,
        /// so nothing is added.
        /// </summary>
        public void SelectPicture(int index)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "Image Only(*.jpg; *.jpeg; *.gif; *.bmp; *.png)|*.jpg; *.jpeg; *.gif; *.bmp; *.png";
            openFileDialog.ShowDialog();
            if (!string.IsNullOrEmpty(openFileDialog.FileName))
            {
                AddPhoto(index, openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Fills slots from the drop target upward, stopping at slot 4; files beyond the free slots
        /// are ignored. For example, three files dropped on slot 2 fill slots 2, 3 and 4, and three
        /// files dropped on slot 3 fill 3 and 4 only. A drop index other than 1 to 4 adds nothing,
        /// even in categories whose holders have eight slots.
        /// </summary>
        public void DropPictures(int index, string[] files)
        {
            if (index == 1)
            {
                AddPhoto(1, files[0]);
                if (files.Length > 1)
                {
                    AddPhoto(2, files[1]);
                }
                if (files.Length > 2)
                {
                    AddPhoto(3, files[2]);
                }
                if (files.Length > 3)
                {
                    AddPhoto(4, files[3]);
                }
            }
            else if (index == 2)
            {
                AddPhoto(2, files[0]);
                if (files.Length > 1)
                {
                    AddPhoto(3, files[1]);
                }
                if (files.Length > 2)
                {
                    AddPhoto(4, files[2]);
                }
            }
            else if (index == 3)
            {
                AddPhoto(3, files[0]);
                if (files.Length > 1)
                {
                    AddPhoto(4, files[1]);
                }
            }
            else if (index == 4)
            {
                AddPhoto(4, files[0]);
            }
        }

        /// <summary>
        /// Loads the image, makes sure the thumbs folder under Globals.BASE_DIR exists, and creates
        /// a PNG thumbnail resized to 200 by 200 if none exists yet. It then hands the file path,
        /// thumbnail path and image to the overload.
        /// </summary>
        private void AddPhoto(int index, string filePath)
        {
            var img = Classes.CommonMethods.GetBitmapImage(filePath, false);
            var ext = filePath.Split('.');
            var thumbsPath = Globals.BASE_DIR + @"Photos\thumbs\";
            if (!System.IO.Directory.Exists(thumbsPath))
                System.IO.Directory.CreateDirectory(thumbsPath);

            var thumb = System.IO.Path.GetFileNameWithoutExtension(filePath);
            // The thumbnail name comes from the file name without folder or extension. For
            // example, C:\pics\hook.jpg maps to Photos\thumbs\hook_thumb.png, and any other source
            // file named hook reuses that same thumbnail.
            var thumb_image = thumbsPath + thumb + "_thumb.png";
            if (!System.IO.File.Exists(thumb_image))
            {
                try
                {
                    // System.Drawing.Bitmap throws ArgumentException for a file it cannot read as
                    // an image. That is logged, and the return skips the overload, so the picture
                    // list and photo holders stay unchanged. Both bitmaps are disposed by the
                    // using blocks even when saving fails.
                    using (var src_bitmap = new System.Drawing.Bitmap(filePath))
                    using (var img_thumb_bitmap = Classes.CommonMethods.resizeImage(src_bitmap, new System.Windows.Size(200, 200)))
                    {
                        img_thumb_bitmap.Save(thumb_image, System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
                catch (ArgumentException ex)
                {
                    Classes.CommonMethods.LogError(ex.ToString(), "ItemDetailViewModel.AddPhoto()");
                    return;
                }
            }
            AddPhoto(index, filePath, thumb_image, img);
        }

        /// <summary>
        /// CurrentCategory selects which inspection item receives the picture and which photo
        /// holder shows it. The slot index is 1-based and maps to list position index - 1. Every
        /// new picture takes its ItemId from CurrentItem, whichever item's list it goes into.
        /// </summary>
        private void AddPhoto(int index, string filePath, string thumb, BitmapImage img)
        {
            switch (CurrentCategory)
            {
                case 0:
                    if (CurrentItem.InspectionItemPictures == null)
                        CurrentItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                    // If the list already has an entry at position index - 1, that entry is
                    // overwritten in place, keeping its Id so a later save updates it. Otherwise
                    // the new picture is appended at the end. For example, with an empty list and
                    // index 3, the picture lands at position 0.
                    if (CurrentItem.InspectionItemPictures.Count > index - 1)
                    {
                        var picture = CurrentItem.InspectionItemPictures[index - 1];
                        picture.PicturePath = filePath;
                        picture.ThumbnailPath = thumb;
                        picture.IsUpdated = 1;
                        // IsGraphic is reset to false only in the branches for CurrentItem
                        // (category 0 and the default). The other categories leave that flag as it
                        // was.
                        picture.IsGraphic = false;
                    }
                    else
                    {
                        CurrentItem.InspectionItemPictures.Add(new InspectionItemPicturesModel
                        {
                            PicturePath = filePath,
                            ItemId = CurrentItem.ItemId,
                            ThumbnailPath = thumb,
                            IsUpdated = 1,
                            IsGraphic = false
                        });
                    }

                    // Photos has four slots. An index outside 1 to 4 still updates the picture
                    // list but sets no holder image.
                    if (index == 1)
                        Photos.Pic1 = img;
                    else if (index == 2)
                        Photos.Pic2 = img;
                    else if (index == 3)
                        Photos.Pic3 = img;
                    else if (index == 4)
                        Photos.Pic4 = img;
                    break;
                // Test-visual category: the same replace-or-append rule applied to
                // CurrentTestVisualItem. No Comments are set, and there are four holder slots.
                case 1:
                    if (CurrentTestVisualItem.InspectionItemPictures == null)
                        CurrentTestVisualItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                    if (CurrentTestVisualItem.InspectionItemPictures.Count > index - 1)
                    {
                        var picture = CurrentTestVisualItem.InspectionItemPictures[index - 1];
                        picture.PicturePath = filePath;
                        picture.ThumbnailPath = thumb;
                        picture.IsUpdated = 1;
                    }
                    else
                    {
                        CurrentTestVisualItem.InspectionItemPictures.Add(new InspectionItemPicturesModel
                        {
                            PicturePath = filePath,
                            ItemId = CurrentItem.ItemId,
                            ThumbnailPath = thumb,
                            IsUpdated = 1
                        });
                    }

                    if (index == 1)
                        TestVisualPhotos.Pic1 = img;
                    else if (index == 2)
                        TestVisualPhotos.Pic2 = img;
                    else if (index == 3)
                        TestVisualPhotos.Pic3 = img;
                    else if (index == 4)
                        TestVisualPhotos.Pic4 = img;
                    break;
                case 2:
                    if (CurrentMpiItem.InspectionItemPictures == null)
                        CurrentMpiItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                    // For this category the picture's Comments are set to the file name without
                    // extension. For example, weld_03.png gives "weld_03".
                    string name = System.IO.Path.GetFileNameWithoutExtension(filePath);
                    if (CurrentMpiItem.InspectionItemPictures.Count > index - 1)
                    {
                        var picture = CurrentMpiItem.InspectionItemPictures[index - 1];
                        picture.PicturePath = filePath;
                        picture.ThumbnailPath = thumb;
                        picture.Comments = name;
                        picture.IsUpdated = 1;
                    }
                    else
                    {
                        CurrentMpiItem.InspectionItemPictures.Add(new InspectionItemPicturesModel
                        {
                            PicturePath = filePath,
                            ItemId = CurrentItem.ItemId,
                            ThumbnailPath = thumb,
                            Comments = name,
                            IsUpdated = 1
                        });
                    }
                    // Reassigning a fresh copy of the list runs the property's setter with a new
                    // list reference. The in-place edits above do not pass through the setter.
                    CurrentMpiItem.InspectionItemPictures = new List<InspectionItemPicturesModel>(CurrentMpiItem.InspectionItemPictures);
                    // MPI pictures have eight holder slots, so indexes 5 to 8 chosen with
                    // SelectPicture show up here.
                    if (index == 1)
                        MpiPhotos.Pic1 = img;
                    else if (index == 2)
                        MpiPhotos.Pic2 = img;
                    else if (index == 3)
                        MpiPhotos.Pic3 = img;
                    else if (index == 4)
                        MpiPhotos.Pic4 = img;
                    else if (index == 5)
                        MpiPhotos.Pic5 = img;
                    else if (index == 6)
                        MpiPhotos.Pic6 = img;
                    else if (index == 7)
                        MpiPhotos.Pic7 = img;
                    else if (index == 8)
                        MpiPhotos.Pic8 = img;
                    break;
                case 3:
                    // Dye-penetrant category: same steps as the MPI branch, including Comments
                    // from the file name, list reassignment and eight holder slots.
                    if (CurrentDyePenItem.InspectionItemPictures == null)
                        CurrentDyePenItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                    string dpName = System.IO.Path.GetFileNameWithoutExtension(filePath);
                    if (CurrentDyePenItem.InspectionItemPictures.Count > index - 1)
                    {
                        var picture = CurrentDyePenItem.InspectionItemPictures[index - 1];
                        picture.PicturePath = filePath;
                        picture.ThumbnailPath = thumb;
                        picture.Comments = dpName;
                        picture.IsUpdated = 1;
                    }
                    else
                    {
                        CurrentDyePenItem.InspectionItemPictures.Add(new InspectionItemPicturesModel
                        {
                            PicturePath = filePath,
                            ItemId = CurrentItem.ItemId,
                            ThumbnailPath = thumb,
                            Comments = dpName,
                            IsUpdated = 1
                        });
                    }
                    CurrentDyePenItem.InspectionItemPictures = new List<InspectionItemPicturesModel>(CurrentDyePenItem.InspectionItemPictures);
                    if (index == 1)
                        DyePenPhotos.Pic1 = img;
                    else if (index == 2)
                        DyePenPhotos.Pic2 = img;
                    else if (index == 3)
                        DyePenPhotos.Pic3 = img;
                    else if (index == 4)
                        DyePenPhotos.Pic4 = img;
                    else if (index == 5)
                        DyePenPhotos.Pic5 = img;
                    else if (index == 6)
                        DyePenPhotos.Pic6 = img;
                    else if (index == 7)
                        DyePenPhotos.Pic7 = img;
                    else if (index == 8)
                        DyePenPhotos.Pic8 = img;
                    break;
                case 4:
                    // Visual category: Comments are taken from the file name and the list is
                    // reassigned, but the holder has only four slots.
                    if (CurrentVisualItem.InspectionItemPictures == null)
                        CurrentVisualItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                    string viName = System.IO.Path.GetFileNameWithoutExtension(filePath);
                    if (CurrentVisualItem.InspectionItemPictures.Count > index - 1)
                    {
                        var picture = CurrentVisualItem.InspectionItemPictures[index - 1];
                        picture.PicturePath = filePath;
                        picture.ThumbnailPath = thumb;
                        picture.Comments = viName;
                        picture.IsUpdated = 1;
                    }
                    else
                    {
                        CurrentVisualItem.InspectionItemPictures.Add(new InspectionItemPicturesModel
                        {
                            PicturePath = filePath,
                            ItemId = CurrentItem.ItemId,
                            ThumbnailPath = thumb,
                            Comments = viName,
                            IsUpdated = 1
                        });
                    }
                    CurrentVisualItem.InspectionItemPictures = new List<InspectionItemPicturesModel>(CurrentVisualItem.InspectionItemPictures);
                    if (index == 1)
                        VisualPhotos.Pic1 = img;
                    else if (index == 2)
                        VisualPhotos.Pic2 = img;
                    else if (index == 3)
                        VisualPhotos.Pic3 = img;
                    else if (index == 4)
                        VisualPhotos.Pic4 = img;
                    break;
                case 1050:
                    // Category 1050 writes to CurrentUltraSonicItem, taking Comments from the file
                    // name, reassigning the list and using four holder slots.
                    if (CurrentUltraSonicItem.InspectionItemPictures == null)
                        CurrentUltraSonicItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                    string usName = System.IO.Path.GetFileNameWithoutExtension(filePath);
                    if (CurrentUltraSonicItem.InspectionItemPictures.Count > index - 1)
                    {
                        var picture = CurrentUltraSonicItem.InspectionItemPictures[index - 1];
                        picture.PicturePath = filePath;
                        picture.ThumbnailPath = thumb;
                        picture.Comments = usName;
                        picture.IsUpdated = 1;
                    }
                    else
                    {
                        CurrentUltraSonicItem.InspectionItemPictures.Add(new InspectionItemPicturesModel
                        {
                            PicturePath = filePath,
                            ItemId = CurrentItem.ItemId,
                            ThumbnailPath = thumb,
                            Comments = usName,
                            IsUpdated = 1
                        });
                    }
                    CurrentUltraSonicItem.InspectionItemPictures = new List<InspectionItemPicturesModel>(CurrentUltraSonicItem.InspectionItemPictures);
                    if (index == 1)
                        UltraSonicPhotos.Pic1 = img;
                    else if (index == 2)
                        UltraSonicPhotos.Pic2 = img;
                    else if (index == 3)
                        UltraSonicPhotos.Pic3 = img;
                    else if (index == 4)
                        UltraSonicPhotos.Pic4 = img;
                    break;
                case 5:
                    // Eddy-current category: the same pattern as MPI, with eight holder slots.
                    if (CurrentEddyItem.InspectionItemPictures == null)
                        CurrentEddyItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                    string ecName = System.IO.Path.GetFileNameWithoutExtension(filePath);
                    if (CurrentEddyItem.InspectionItemPictures.Count > index - 1)
                    {
                        var picture = CurrentEddyItem.InspectionItemPictures[index - 1];
                        picture.PicturePath = filePath;
                        picture.ThumbnailPath = thumb;
                        picture.Comments = ecName;
                        picture.IsUpdated = 1;
                    }
                    else
                    {
                        CurrentEddyItem.InspectionItemPictures.Add(new InspectionItemPicturesModel
                        {
                            PicturePath = filePath,
                            ItemId = CurrentItem.ItemId,
                            ThumbnailPath = thumb,
                            Comments = ecName,
                            IsUpdated = 1
                        });
                    }
                    CurrentEddyItem.InspectionItemPictures = new List<InspectionItemPicturesModel>(CurrentEddyItem.InspectionItemPictures);
                    if (index == 1)
                        EddyCurrentPhotos.Pic1 = img;
                    else if (index == 2)
                        EddyCurrentPhotos.Pic2 = img;
                    else if (index == 3)
                        EddyCurrentPhotos.Pic3 = img;
                    else if (index == 4)
                        EddyCurrentPhotos.Pic4 = img;
                    else if (index == 5)
                        EddyCurrentPhotos.Pic5 = img;
                    else if (index == 6)
                        EddyCurrentPhotos.Pic6 = img;
                    else if (index == 7)
                        EddyCurrentPhotos.Pic7 = img;
                    else if (index == 8)
                        EddyCurrentPhotos.Pic8 = img;
                    break;
                case 7:
                    // Quarantine category: replace-or-append only, with no Comments, no list
                    // reassignment and four holder slots.
                    if (CurrentQuarantineItem.InspectionItemPictures == null)
                        CurrentQuarantineItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                    if (CurrentQuarantineItem.InspectionItemPictures.Count > index - 1)
                    {
                        var picture = CurrentQuarantineItem.InspectionItemPictures[index - 1];
                        picture.PicturePath = filePath;
                        picture.ThumbnailPath = thumb;
                        picture.IsUpdated = 1;
                    }
                    else
                    {
                        CurrentQuarantineItem.InspectionItemPictures.Add(new InspectionItemPicturesModel
                        {
                            PicturePath = filePath,
                            ItemId = CurrentItem.ItemId,
                            ThumbnailPath = thumb,
                            IsUpdated = 1
                        });
                    }

                    if (index == 1)
                        QuarantinePhotos.Pic1 = img;
                    else if (index == 2)
                        QuarantinePhotos.Pic2 = img;
                    else if (index == 3)
                        QuarantinePhotos.Pic3 = img;
                    else if (index == 4)
                        QuarantinePhotos.Pic4 = img;
                    break;
                case 8:
                    // Rejected category: handled the same way as quarantine, writing to
                    // CurrentRejectedItem and RejectedPhotos.
                    if (CurrentRejectedItem.InspectionItemPictures == null)
                        CurrentRejectedItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                    if (CurrentRejectedItem.InspectionItemPictures.Count > index - 1)
                    {
                        var picture = CurrentRejectedItem.InspectionItemPictures[index - 1];
                        picture.PicturePath = filePath;
                        picture.ThumbnailPath = thumb;
                        picture.IsUpdated = 1;
                    }
                    else
                    {
                        CurrentRejectedItem.InspectionItemPictures.Add(new InspectionItemPicturesModel
                        {
                            PicturePath = filePath,
                            ItemId = CurrentItem.ItemId,
                            ThumbnailPath = thumb,
                            IsUpdated = 1
                        });
                    }

                    if (index == 1)
                        RejectedPhotos.Pic1 = img;
                    else if (index == 2)
                        RejectedPhotos.Pic2 = img;
                    else if (index == 3)
                        RejectedPhotos.Pic3 = img;
                    else if (index == 4)
                        RejectedPhotos.Pic4 = img;
                    break;
                default:
                    // Any category value not listed above is treated like category 0 and writes to
                    // CurrentItem and Photos.
                    if (CurrentItem.InspectionItemPictures == null)
                        CurrentItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                    if (CurrentItem.InspectionItemPictures.Count > index - 1)
                    {
                        var picture = CurrentItem.InspectionItemPictures[index - 1];
                        picture.PicturePath = filePath;
                        picture.ThumbnailPath = thumb;
                        picture.IsUpdated = 1;
                        picture.IsGraphic = false;
                    }
                    else
                    {
                        CurrentItem.InspectionItemPictures.Add(new InspectionItemPicturesModel
                        {
                            PicturePath = filePath,
                            ItemId = CurrentItem.ItemId,
                            ThumbnailPath = thumb,
                            IsUpdated = 1,
                            IsGraphic = false
                        });
                    }

                    if (index == 1)
                        Photos.Pic1 = img;
                    else if (index == 2)
                        Photos.Pic2 = img;
                    else if (index == 3)
                        Photos.Pic3 = img;
                    else if (index == 4)
                        Photos.Pic4 = img;
                    break;
            }
        }

        // Loads NDT category assets of equipment types 5 (Ultra Sonic) and 21 (Transducer)
        private void LoadNDTAssetInventories()
        {
            // All assets are read once with a null filter, and both lists are built from that one
            // result. A category counts as NDT after trimming and a case-insensitive comparison,
            // so " ndt " matches. A blank category is excluded, and a null RAEquipTypeId becomes 0
            // and matches neither list.
            var allAssets = new AssetInventoryDAL().Get(null);
            UTAssetInventoryList = new System.Collections.ObjectModel.ObservableCollection<AssetInventoryModel>(
                allAssets.Where(x => !string.IsNullOrWhiteSpace(x.Category)
                    && x.Category.Trim().Equals("NDT", StringComparison.OrdinalIgnoreCase)
                    && x.RAEquipTypeId.GetValueOrDefault() == 5).ToList());
            // Same filter as the list above, differing only in the equipment type id checked.
            TransducerAssetInventoryList = new System.Collections.ObjectModel.ObservableCollection<AssetInventoryModel>(
                allAssets.Where(x => !string.IsNullOrWhiteSpace(x.Category)
                    && x.Category.Trim().Equals("NDT", StringComparison.OrdinalIgnoreCase)
                    && x.RAEquipTypeId.GetValueOrDefault() == 21).ToList());
        }

        // Adds the asset to the current Ultra Sonic item's UT or Transducer list
        private void AddUltraSonicAssetRow(AssetInventoryModel asset, string section)
        {
            // The match on "UT" is exact and case-sensitive. Any other value, including null, goes
            // to the transducer branch.
            if (section == "UT")
            {
                if (CurrentUltraSonicItem.UTAssets == null) CurrentUltraSonicItem.UTAssets = new System.Collections.ObjectModel.ObservableCollection<AssetInventoryModel>();
                // Duplicates are detected by AssetInventoryId only, so a different instance of the
                // same asset is still refused.
                bool alreadyAdded = CurrentUltraSonicItem.UTAssets.Any(x => x.AssetInventoryId == asset.AssetInventoryId);
                if (alreadyAdded)
                {
                    // Dispatcher.Invoke lets this run from a background thread as well. When
                    // called on the UI thread, it runs the dialog directly.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        new Views.frmMessageBox()
                        {
                            Message = "'" + asset.AssetName + "' is already added in the card.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok"
                        }.ShowDialog();
                    });
                }
                else
                {
                    CurrentUltraSonicItem.UTAssets.Add(asset);
                }
                // The selection is cleared through the backing field, and the change is then
                // raised by hand so the picker resets. This happens whether the asset was added or
                // refused.
                _selectedUTAsset = null;
                OnPropertyChanged(nameof(SelectedUTAsset));
            }
            else // Transducer
            {
                if (CurrentUltraSonicItem.TransducerAssets == null) CurrentUltraSonicItem.TransducerAssets = new System.Collections.ObjectModel.ObservableCollection<AssetInventoryModel>();
                bool alreadyAdded = CurrentUltraSonicItem.TransducerAssets.Any(x => x.AssetInventoryId == asset.AssetInventoryId);
                if (alreadyAdded)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        new Views.frmMessageBox()
                        {
                            Message = "'" + asset.AssetName + "' is already added in the card.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok"
                        }.ShowDialog();
                    });
                }
                else
                {
                    CurrentUltraSonicItem.TransducerAssets.Add(asset);
                }
                _selectedTransducerAsset = null;
                OnPropertyChanged(nameof(SelectedTransducerAsset));
            }
        }

        /// <summary>
        /// Sets _openCAAfterSave to true, then runs the normal save, so the flag is already true
        /// when ExecuteSaveCommand starts.
        /// </summary>
        private void ExecuteSaveAndCreateCACommand(object obj)
        {
            _openCAAfterSave = true;
            ExecuteSaveCommand(obj);
        }
    }
}
