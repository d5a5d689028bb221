/*
 * Moves the current quarantine item into the visual items register and then syncs it and its
 * pictures. A progress bar is shown on the calling thread, and the save and sync run on a
 * background task. The item is saved locally first, and its new or changed pictures are saved
 * under its id. The item is then synced, and that item's unsynced pictures are synced after it.
 * Each outcome closes the progress bar and shows a message through the UI dispatcher, and the
 * events report each stage as it is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;

using System.Threading.Tasks;
using DORVERIX.Entities;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel:BaseViewModel
    {
        private void ExecuteMoveToVisualCommand(object obj)
        {
            
            // The quarantine selection becomes the working item, so the rest of the method reads
            // and edits CurrentItem.
            CurrentItem = CurrentQuarantineItem;
            if (CurrentItem == null)
                return;
                
                
                // The job number from the fetch parameters is stamped on the item before it is
                // copied and saved.
                CurrentItem.JobNo = FetchDataParam.jobNo;
            // The bar is created and shown here, before the task starts, so it exists on the UI
            // thread that must later close it.
            frmProgressBar progressBar = new frmProgressBar();
            progressBar.IsIndeterminate = true;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();
            Task.Factory.StartNew(() => {
            bool isSaved = false;
            try
            {
                    LiftingGear_Windows.DAL.SubCategory cat = new LiftingGear_Windows.DAL.SubCategory();
                    // The item's subcategory is set to the id of the first subcategory whose name
                    // matches the visual register name.
                    CurrentItem.SubCategoryId = cat.Get(new SubCategoryModel() { Name = "Visual Items Register" }).FirstOrDefault().Id;
                    InspectionItem db = new InspectionItem();
                    // The save and sync work on this copy, so mod.Id is the id that the pictures
                    // and events receive.
                    InspectionItemModel mod = CommonMethods.CopyTo<InspectionItemModel>(CurrentItem);


                    // A result greater than zero counts as a successful save, and only then are
                    // the pictures saved and the sync attempted.
                    if (db.InsertUpdate(mod) > 0)
                    {
                        if (CurrentItem.InspectionItemPictures != null)
                        {

                            foreach (var im in CurrentItem.InspectionItemPictures)
                            {
                                // A picture is written only if it is new (id 0) or marked as
                                // updated, and it is first linked to the saved item's id.
                                if(im.Id==0 || im.IsUpdated > 0)
                                {
                                    im.ItemMasterId = mod.Id;
                                    new InspectionItemPictures().InsertUpdate(im);
                                }
                            }

                        }


                        // OnItemSaved fires once the local save succeeds, whether or not the sync
                        // that follows succeeds.
                        OnItemSaved?.Invoke(mod, null);
                        isSaved = true;

                        // A result of at least one counts as a synced item, and only then are the
                        // pictures synced.
                        var res = db.Sync(new List<InspectionItemModel>() { mod }, false);
                        if (res >= 1)
                        {

                            // The fetch returns every unsynced picture, so the list is narrowed to
                            // this item's pictures below.
                            List<InspectionItemPicturesModel> imagesToSync = SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures");


                            int syncedImage = 0;

                            if (imagesToSync.Count > 0)
                            {
                                imagesToSync = imagesToSync.Where(x => x.ItemMasterId == mod.Id).ToList();

                                foreach (var im in imagesToSync)
                                {
                                    // Each picture's SyncId is set to its local id in string form
                                    // before the batch is sent.
                                    im.SyncId = im.Id.ToString();
                                }

                                syncedImage = new InspectionItemPictures().Sync(imagesToSync);


                            }

                            OnItemSynced?.Invoke(mod, null);
                            // Dispatcher.Invoke runs the UI work on the UI thread, because this
                            // code runs on a background task.
                            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                                progressBar.Close();
                                new frmMessageBox()
                                {
                                    Message = "Item Moved to Visual Register and Synced Successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                }.ShowDialog();
                                // OnCompleted is raised only on this path, after the item and its
                                // pictures have synced and the message box is closed.
                                OnCompleted?.Invoke(mod, null);
                                 });
                        }
                        else
                        {
                            // When the sync fails, the item stays saved locally and OnCompleted is
                            // not raised.
                            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                                progressBar.Close();
                                new frmMessageBox()
                                {
                                    Message = "Item not Synced. Please Sync Later",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok, Got It",
                                    CancelText = "Cancel"
                                }.ShowDialog();
                            });
                        }


                    }else
                    {
                        isSaved = false;
                        System.Windows.Application.Current.Dispatcher.Invoke(() => {
                            progressBar.Close();
                            new frmMessageBox()
                            {
                                Message = "Process Failed. Try Again Later",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText = "Cancel"
                            }.ShowDialog();
                        });
                    }

            }
            catch (Exception exp)
            {
                isSaved = false;
                // Any exception in the task ends up here, and its message is shown in place of a
                // success or failure message.
                System.Windows.Application.Current.Dispatcher.Invoke(() => {
                    progressBar.Close();
                    new frmMessageBox()
                    {
                        Message = exp.Message,
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel"
                    }.ShowDialog();
                });
            }
            });
        }

    }
}
