/*
 * Opens a corrective-action dialog for an inspection item marked as failed, and removes item
 * pictures and then reloads the picture slots on screen. CurrentItem_OnFailSelected reuses the
 * item's corrective-action data if it has any, or else loads it from storage or starts a new
 * draft. It then builds a CorrectiveActionsViewModel, wires its save, sync and back events to
 * handlers that forward to OnItemSaved and OnItemSynced, and shows frmAddEditCorrectiveAction
 * modally. The corActionScreen field is shared between that method, the back handler and the save
 * lambda. ExecuteRemovePicCommand picks a delete route by network availability and hands local
 * removal to DeleteLocalOnly, while GetCurrentCategory rebuilds the photo slots for whichever form
 * CurrentCategory selects.
 */
#region Using Directives

using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;

#endregion Using Directives

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Event handler whose sender is expected to be the failed ItemInspectionDataModel. It has
        /// two paths: one reuses data already attached to the item and returns early; the other
        /// loads or creates that data first. Both paths build the same view model and dialog.
        /// </summary>
        public void CurrentItem_OnFailSelected(object sender, EventArgs e)
        {
            try
            {
                // The "as" cast gives null for any other sender type, and the next line would then
                // throw. That exception is caught below and shown in the message box.
                CurrentItem = sender as ItemInspectionDataModel;

                CorrectiveActionsModel correctiveAction = null;
                // The item already carries corrective-action data from an earlier fail in this
                // session, so the storage lookup is skipped and the dialog always opens in draft
                // mode on that data.
                if (CurrentItem.CorrectiveActionDataModel != null)
                {
                    // The picture list is captured before the view model is built, so the slots
                    // below load from the data model as it stood when the handler started.
                    var existingImages = CurrentItem.CorrectiveActionDataModel.CorActionPictures;
                    CAViewModel = new CorrectiveActionsViewModel
                    {
                        IsDraftMode = true,
                        CurrentModel = CurrentItem.CorrectiveActionDataModel,
                        ShowItemSelection = false
                    };

                    // Each named handler is removed before it is added so that it is attached only
                    // once to this view model instance.
                    CAViewModel.OnSaved -= CAViewModel_OnSaved;
                    CAViewModel.OnSynced -= CAViewModel_OnSynced;
                    CAViewModel.OnSaved += CAViewModel_OnSaved;
                    CAViewModel.OnSynced += CAViewModel_OnSynced;
                    CAViewModel.OnBackPressed -= CAViewModel_OnBackPressed;
                    CAViewModel.OnBackPressed += CAViewModel_OnBackPressed;
                    // The lambda reads the corActionScreen field when OnSaved fires, not when it
                    // is subscribed, so it closes the dialog that is current at save time.
                    CAViewModel.OnSaved += (_, __) =>
                    {
                        corActionScreen.Close();
                    };

                    // This assignment comes before CopyTo, so the copied Item carries the changed
                    // SubCategoryId.
                    if (CurrentCategory == 1049)
                        CurrentItem.SubCategoryId = 78;

                    CAViewModel.CurrentModel.Item = CurrentItem.CopyTo<InspectionItemModel>();

                    // A stored criticality is mapped back to its list entry so the dialog shows it
                    // as selected. If the id is 0 or matches no entry in CriticalityList, nothing
                    // is selected.
                    if (CAViewModel.CurrentModel.CorActionModel.CriticalityId > 0)
                    {
                        var severity = CAViewModel.CriticalityList.FirstOrDefault(x =>
                            x.Severity.CriticalityId == CAViewModel.CurrentModel.CorActionModel.CriticalityId);
                        if (severity != null)
                        {
                            CAViewModel.SelectSeverity(severity.Severity);
                        }
                    }

                    // Every slot is assigned first, so a slot left from an earlier item is
                    // replaced even when this item has fewer than four pictures.
                    CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage("");
                    CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage("");
                    CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage("");
                    CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage("");

                    // Slots fill in list order and at most four pictures are shown. For example,
                    // with three pictures, Pic1 to Pic3 get their paths and Pic4 keeps the value
                    // set above.
                    if (existingImages?.Count > 0) CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage(existingImages[0].PicturePath);
                    if (existingImages?.Count > 1) CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage(existingImages[1].PicturePath);
                    if (existingImages?.Count > 2) CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage(existingImages[2].PicturePath);
                    if (existingImages?.Count > 3) CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage(existingImages[3].PicturePath);

                    corActionScreen = new frmAddEditCorrectiveAction
                    {
                        DataContext = CAViewModel
                    };

                    // ShowDialog blocks until the dialog closes, either through the save lambda or
                    // through CAViewModel_OnBackPressed.
                    corActionScreen.ShowDialog();
                    // The return keeps the lookup path below from replacing the data the item
                    // already holds.
                    return;
                }

                // An item without a server ItemId but with a local Id is matched by LocalItemId,
                // and otherwise by ItemId. When both are 0, no lookup runs, correctiveAction stays
                // null and a new draft is created below.
                if (CurrentItem.ItemId == 0 && CurrentItem.Id > 0)
                {
                    correctiveAction = new DAL.CorrectiveActions().Get(new CorrectiveActionsModel
                    {
                        LocalItemId = CurrentItem.Id
                    }).FirstOrDefault();
                }
                else if (CurrentItem.ItemId > 0)
                {
                    correctiveAction = new DAL.CorrectiveActions().Get(new CorrectiveActionsModel
                    { ItemID = CurrentItem.ItemId }).FirstOrDefault();
                }

                if (correctiveAction != null)
                {
                    // Pictures are fetched by the local row Id of the corrective action that was
                    // found, not by its server id.
                    var images = new CorrectiveActionsPictures().Get(new CorrectiveActionsPicturesModel
                    {
                        LocalCarId = correctiveAction.Id
                    });
                    // The record is copied into a fresh CorrectiveActionsModel, so edits in the
                    // dialog work on the copy until it is saved.
                    CurrentItem.CorrectiveActionDataModel = new CorrectiveActionDataModel
                    {
                        CorActionModel = correctiveAction.CopyTo<CorrectiveActionsModel>(),
                        CorActionPictures = images
                    };

                    // The prompt-result link is cleared on both branches, so the dialog never
                    // carries one over from storage.
                    CurrentItem.CorrectiveActionDataModel.CorActionModel.InspectionPromptResultId = null;
                }
                else
                {
                    // A new draft is stamped with the current job number and the current time as
                    // ActiveSince.
                    CurrentItem.CorrectiveActionDataModel = new CorrectiveActionDataModel();
                    CurrentItem.CorrectiveActionDataModel.CorActionModel.JobNo = FetchDataParam.jobNo;
                    CurrentItem.CorrectiveActionDataModel.CorActionModel.ActiveSince = DateTime.Now;
                    CurrentItem.CorrectiveActionDataModel.CorActionModel.InspectionPromptResultId = null;
                }

                // Draft mode is on only when nothing was found in storage. A stored record opens
                // for editing.
                CAViewModel = new CorrectiveActionsViewModel
                {
                    IsDraftMode = correctiveAction == null,
                    CurrentModel = CurrentItem.CorrectiveActionDataModel,
                    ShowItemSelection = false
                };

                // The setup from here to the dialog mirrors the early-return branch above. A
                // change to one path usually has to be made in the other too.
                CAViewModel.OnSaved -= CAViewModel_OnSaved;
                CAViewModel.OnSynced -= CAViewModel_OnSynced;
                CAViewModel.OnBackPressed -= CAViewModel_OnBackPressed;
                CAViewModel.OnSaved += CAViewModel_OnSaved;
                CAViewModel.OnSynced += CAViewModel_OnSynced;
                CAViewModel.OnBackPressed += CAViewModel_OnBackPressed;
                CAViewModel.OnSaved += (_, __) =>
                {
                    corActionScreen.Close();
                };

                if (CurrentCategory == 1049)
                    CurrentItem.SubCategoryId = 78;

                CAViewModel.CurrentModel.Item = CurrentItem.CopyTo<InspectionItemModel>();

                if (CAViewModel.CurrentModel.CorActionModel.CriticalityId > 0)
                {
                    var severity = CAViewModel.CriticalityList.FirstOrDefault(x =>
                        x.Severity.CriticalityId == CAViewModel.CurrentModel.CorActionModel.CriticalityId);
                    if (severity != null)
                    {
                        CAViewModel.SelectSeverity(severity.Severity);
                    }
                }

                CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage("");
                CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage("");
                CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage("");
                CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage("");

                // The pictures come from the data model attached above. On the stored path that is
                // the list loaded from CorrectiveActionsPictures, and on a new draft it is
                // whatever the new CorrectiveActionDataModel holds.
                var pictures = CAViewModel.CurrentModel.CorActionPictures;

                if (pictures?.Count > 0) CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage(pictures[0].PicturePath);
                if (pictures?.Count > 1) CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage(pictures[1].PicturePath);
                if (pictures?.Count > 2) CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage(pictures[2].PicturePath);
                if (pictures?.Count > 3) CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage(pictures[3].PicturePath);

                corActionScreen = new frmAddEditCorrectiveAction
                {
                    DataContext = CAViewModel
                };

                corActionScreen.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any exception in loading or in dialog setup is reported to the user in a message
                // box and is not rethrown.
                frmMessageBox frmMessageBox = new frmMessageBox
                {
                    Message = "An error occurred: " + ex.Message,
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                };

                frmMessageBox.ShowDialog();
            }
        }

        /// <summary>
        /// Forwards the corrective action's sync event under this view model's OnItemSynced,
        /// keeping the original sender and arguments.
        /// </summary>
        private void CAViewModel_OnSynced(object sender, EventArgs e)
        {
            OnItemSynced?.Invoke(sender, e);
        }

        /// <summary>
        /// Forwards the save event the same way through OnItemSaved. The dialog itself is closed by
        /// the separate lambda added next to this subscription.
        /// </summary>
        private void CAViewModel_OnSaved(object sender, EventArgs e)
        {
            OnItemSaved?.Invoke(sender, e);
        }

        /// <summary>
        /// Back detaches this view model's fail handler from _currentItem before closing the
        /// dialog. It does nothing when no dialog has been created yet.
        /// </summary>
        private void CAViewModel_OnBackPressed(object sender, EventArgs e)
        {
            if (corActionScreen != null)
            {
                _currentItem.OnFailSelected -= CurrentItem_OnFailSelected;
                corActionScreen.Close();
            }
        }

        /// <summary>
        /// Offers the job's office as the only reporting office, and selects it, when the job
        /// exists and its OfficeName is not blank. Otherwise the list is emptied and
        /// SelectedReportingOffice is left as it was.
        /// </summary>
        public void LoadOfficeNameFromJobNo(int jobNo)
        {
            // Only the first job returned for this number is used.
            var job = new Jobs().Get(new JobModel { JobNo = jobNo }).FirstOrDefault();

            if (job != null && !string.IsNullOrWhiteSpace(job.OfficeName))
            {
                ReportingOffices = new List<JobModel> { job };
                SelectedReportingOffice = job;
            }
            else
            {
                ReportingOffices = new List<JobModel>();
            }
        }

        /// <summary>
        /// Matches categoryNames against each trimmed CategoryName using exact, case-sensitive
        /// string equality. It then collects the units of all matching categories and sorts them by
        /// serial number with CustomUnitComparer.
        /// </summary>
        private List<InspectionUnitModel> GetSortedUnits(List<CategoryModel> allCategories, params string[] categoryNames)
        {
            var categoryIds = allCategories
                .Where(y => categoryNames.Contains(y.CategoryName.Trim()))
                .Select(x => x.CategoryId)
                .ToList();

            // When no names match, or none are passed, an empty list is returned without any unit
            // query.
            if (!categoryIds.Any())
                return new List<InspectionUnitModel>();

            // Units of every matching category are loaded.
            var units = categoryIds
                .SelectMany(id => new InspectionUnit().Get(new InspectionUnitModel { CategoryId = id }));

            // SelectMany is deferred, so the per-category Get calls run here during sorting. For
            // example, names matching categories 3 and 7 cause two queries, and their results are
            // merged into one sorted list.
            return units
                .OrderBy(u => u.UnitSerialNumber, new CustomUnitComparer())
                .ToList();
        }

        // removing image
        private void ExecuteRemovePicCommand(object obj)
        {
            // Nothing happens unless the user confirms the deletion.
            if (!CommonMethods.ConfirmDeletePicture())
                return;

            string pictureUriOrPath = obj.ToString();
            InspectionItemPicturesModel result = new InspectionItemPicturesModel();

            if (Uri.TryCreate(pictureUriOrPath, UriKind.Absolute, out Uri uri) && uri.IsFile)
            {
                pictureUriOrPath = uri.LocalPath;
            }

            result.PicturePath = pictureUriOrPath;

            // The record is found by path alone and the first match is taken. With no match, the
            // method returns without changing anything.
            var pictures = new InspectionItemPictures().Get(result);
            var pictureToDelete = pictures.FirstOrDefault();
            if (pictureToDelete == null) return;

            // GetIsNetworkAvailable reports only whether some network interface is up, not whether
            // the server can be reached.
            bool isOnline = NetworkInterface.GetIsNetworkAvailable();

            if (isOnline)
            {
                // Online, the picture is removed through DeleteSync first, and the local copy is
                // deleted only when that call reports a count above 0. If DeleteSync returns 0,
                // the local record stays.
                int deleteResult = new InspectionItemPictures().DeleteSync(new List<InspectionItemPicturesModel>
                {
                    pictureToDelete
                });

                // This refresh runs whether or not the sync delete succeeded. After a success,
                // DeleteLocalOnly refreshes a second time.
                GetCurrentCategory();

                if (deleteResult > 0)
                {
                    DeleteLocalOnly(pictureToDelete.Id);
                }

            }
            else
            {
                // Offline, the route depends on whether the record has a server PictureId above 0.
                if (pictureToDelete.PictureId > 0)
                {
                    // Exists on the server: only mark it as deleted
                    new InspectionItemPictures().MarkAsDeleted(pictureToDelete.PictureId);
                    GetCurrentCategory();
                }
                else
                {
                    // Not on the server: delete it locally
                    DeleteLocalOnly(pictureToDelete.Id);
                    GetCurrentCategory();
                }
            }
        }

        /// <summary>
        /// Rebuilds the photo slots of the active form from freshly loaded pictures. Each case
        /// resets its slots, calls GetPictures on that form's current item, then fills the slots in
        /// list order. Any extra pictures are not shown.
        /// </summary>
        private void GetCurrentCategory()
        {
            // Each category uses its own item and photo set. Inspection-form and unmatched values
            // change nothing.
            switch (CurrentCategory)
            {
                case (int)FormCategories.TEST_VISUAL_CATEGORY:
                    TestVisualPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    TestVisualPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    TestVisualPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    TestVisualPhotos.Pic4 = CommonMethods.GetBitmapImage("");

                    CurrentTestVisualItem.GetPictures();
                    var testVisualPictures = CurrentTestVisualItem.InspectionItemPictures;

                    if (testVisualPictures.Count > 0) TestVisualPhotos.Pic1 = CommonMethods.GetBitmapImage(testVisualPictures[0].PicturePath);
                    if (testVisualPictures.Count > 1) TestVisualPhotos.Pic2 = CommonMethods.GetBitmapImage(testVisualPictures[1].PicturePath);
                    if (testVisualPictures.Count > 2) TestVisualPhotos.Pic3 = CommonMethods.GetBitmapImage(testVisualPictures[2].PicturePath);
                    if (testVisualPictures.Count > 3) TestVisualPhotos.Pic4 = CommonMethods.GetBitmapImage(testVisualPictures[3].PicturePath);
                    break;

                // MPI has eight slots, so up to eight pictures are shown. Dye pen and eddy current
                // work the same way.
                case (int)FormCategories.MPI_CATEGORY:
                    MpiPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    CurrentMpiItem.GetPictures();
                    var mpiPictures = CurrentMpiItem.InspectionItemPictures;

                    if (mpiPictures.Count > 0) MpiPhotos.Pic1 = CommonMethods.GetBitmapImage(mpiPictures[0].PicturePath);
                    if (mpiPictures.Count > 1) MpiPhotos.Pic2 = CommonMethods.GetBitmapImage(mpiPictures[1].PicturePath);
                    if (mpiPictures.Count > 2) MpiPhotos.Pic3 = CommonMethods.GetBitmapImage(mpiPictures[2].PicturePath);
                    if (mpiPictures.Count > 3) MpiPhotos.Pic4 = CommonMethods.GetBitmapImage(mpiPictures[3].PicturePath);
                    if (mpiPictures.Count > 4) MpiPhotos.Pic5 = CommonMethods.GetBitmapImage(mpiPictures[4].PicturePath);
                    if (mpiPictures.Count > 5) MpiPhotos.Pic6 = CommonMethods.GetBitmapImage(mpiPictures[5].PicturePath);
                    if (mpiPictures.Count > 6) MpiPhotos.Pic7 = CommonMethods.GetBitmapImage(mpiPictures[6].PicturePath);
                    if (mpiPictures.Count > 7) MpiPhotos.Pic8 = CommonMethods.GetBitmapImage(mpiPictures[7].PicturePath);
                    break;

                case (int)FormCategories.DYE_PEN_TEST_CATEGORY:
                    DyePenPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    CurrentDyePenItem.GetPictures();
                    var dyePenPictures = CurrentDyePenItem.InspectionItemPictures;

                    if (dyePenPictures.Count > 0) DyePenPhotos.Pic1 = CommonMethods.GetBitmapImage(dyePenPictures[0].PicturePath);
                    if (dyePenPictures.Count > 1) DyePenPhotos.Pic2 = CommonMethods.GetBitmapImage(dyePenPictures[1].PicturePath);
                    if (dyePenPictures.Count > 2) DyePenPhotos.Pic3 = CommonMethods.GetBitmapImage(dyePenPictures[2].PicturePath);
                    if (dyePenPictures.Count > 3) DyePenPhotos.Pic4 = CommonMethods.GetBitmapImage(dyePenPictures[3].PicturePath);
                    if (dyePenPictures.Count > 4) DyePenPhotos.Pic5 = CommonMethods.GetBitmapImage(dyePenPictures[4].PicturePath);
                    if (dyePenPictures.Count > 5) DyePenPhotos.Pic6 = CommonMethods.GetBitmapImage(dyePenPictures[5].PicturePath);
                    if (dyePenPictures.Count > 6) DyePenPhotos.Pic7 = CommonMethods.GetBitmapImage(dyePenPictures[6].PicturePath);
                    if (dyePenPictures.Count > 7) DyePenPhotos.Pic8 = CommonMethods.GetBitmapImage(dyePenPictures[7].PicturePath);
                    break;

                case (int)FormCategories.VISUAL_CATEGORY:
                    VisualPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    VisualPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    VisualPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    VisualPhotos.Pic4 = CommonMethods.GetBitmapImage("");

                    CurrentVisualItem.GetPictures();
                    var visualPictures = CurrentVisualItem.InspectionItemPictures;

                    if (visualPictures.Count > 0) VisualPhotos.Pic1 = CommonMethods.GetBitmapImage(visualPictures[0].PicturePath);
                    if (visualPictures.Count > 1) VisualPhotos.Pic2 = CommonMethods.GetBitmapImage(visualPictures[1].PicturePath);
                    if (visualPictures.Count > 2) VisualPhotos.Pic3 = CommonMethods.GetBitmapImage(visualPictures[2].PicturePath);
                    if (visualPictures.Count > 3) VisualPhotos.Pic4 = CommonMethods.GetBitmapImage(visualPictures[3].PicturePath);
                    break;

                case (int)FormCategories.EDDY_CURRENT_CATEGORY:
                    EddyCurrentPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    CurrentEddyItem.GetPictures();
                    var eddyPictures = CurrentEddyItem.InspectionItemPictures;

                    if (eddyPictures.Count > 0) EddyCurrentPhotos.Pic1 = CommonMethods.GetBitmapImage(eddyPictures[0].PicturePath);
                    if (eddyPictures.Count > 1) EddyCurrentPhotos.Pic2 = CommonMethods.GetBitmapImage(eddyPictures[1].PicturePath);
                    if (eddyPictures.Count > 2) EddyCurrentPhotos.Pic3 = CommonMethods.GetBitmapImage(eddyPictures[2].PicturePath);
                    if (eddyPictures.Count > 3) EddyCurrentPhotos.Pic4 = CommonMethods.GetBitmapImage(eddyPictures[3].PicturePath);
                    if (eddyPictures.Count > 4) EddyCurrentPhotos.Pic5 = CommonMethods.GetBitmapImage(eddyPictures[4].PicturePath);
                    if (eddyPictures.Count > 5) EddyCurrentPhotos.Pic6 = CommonMethods.GetBitmapImage(eddyPictures[5].PicturePath);
                    if (eddyPictures.Count > 6) EddyCurrentPhotos.Pic7 = CommonMethods.GetBitmapImage(eddyPictures[6].PicturePath);
                    if (eddyPictures.Count > 7) EddyCurrentPhotos.Pic8 = CommonMethods.GetBitmapImage(eddyPictures[7].PicturePath);
                    break;

                // Ultrasonic resets eight slots but fills only the first four, so Pic5 to Pic8
                // keep their reset values.
                case (int)FormCategories.ULTRA_SONIC_TEST_CATEGORY:
                    UltraSonicPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    CurrentUltraSonicItem.GetPictures();
                    var ultraSonicPictures = CurrentUltraSonicItem.InspectionItemPictures;

                    if (ultraSonicPictures.Count > 0) UltraSonicPhotos.Pic1 = CommonMethods.GetBitmapImage(ultraSonicPictures[0].PicturePath);
                    if (ultraSonicPictures.Count > 1) UltraSonicPhotos.Pic2 = CommonMethods.GetBitmapImage(ultraSonicPictures[1].PicturePath);
                    if (ultraSonicPictures.Count > 2) UltraSonicPhotos.Pic3 = CommonMethods.GetBitmapImage(ultraSonicPictures[2].PicturePath);
                    if (ultraSonicPictures.Count > 3) UltraSonicPhotos.Pic4 = CommonMethods.GetBitmapImage(ultraSonicPictures[3].PicturePath);
                    break;

                case (int)FormCategories.QUARANTINE_CATEGORY:
                    QuarantinePhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    QuarantinePhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    QuarantinePhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    QuarantinePhotos.Pic4 = CommonMethods.GetBitmapImage("");

                    CurrentQuarantineItem.GetPictures();
                    var quarantinePictures = CurrentQuarantineItem.InspectionItemPictures;

                    if (quarantinePictures.Count > 0) QuarantinePhotos.Pic1 = CommonMethods.GetBitmapImage(quarantinePictures[0].PicturePath);
                    if (quarantinePictures.Count > 1) QuarantinePhotos.Pic2 = CommonMethods.GetBitmapImage(quarantinePictures[1].PicturePath);
                    if (quarantinePictures.Count > 2) QuarantinePhotos.Pic3 = CommonMethods.GetBitmapImage(quarantinePictures[2].PicturePath);
                    if (quarantinePictures.Count > 3) QuarantinePhotos.Pic4 = CommonMethods.GetBitmapImage(quarantinePictures[3].PicturePath);
                    break;

                case (int)FormCategories.REJECTED_CATEGORY:
                    RejectedPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    RejectedPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    RejectedPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    RejectedPhotos.Pic4 = CommonMethods.GetBitmapImage("");

                    CurrentRejectedItem.GetPictures();
                    var rejectedPictures = CurrentRejectedItem.InspectionItemPictures;

                    if (rejectedPictures.Count > 0) RejectedPhotos.Pic1 = CommonMethods.GetBitmapImage(rejectedPictures[0].PicturePath);
                    if (rejectedPictures.Count > 1) RejectedPhotos.Pic2 = CommonMethods.GetBitmapImage(rejectedPictures[1].PicturePath);
                    if (rejectedPictures.Count > 2) RejectedPhotos.Pic3 = CommonMethods.GetBitmapImage(rejectedPictures[2].PicturePath);
                    if (rejectedPictures.Count > 3) RejectedPhotos.Pic4 = CommonMethods.GetBitmapImage(rejectedPictures[3].PicturePath);
                    break;

                // With no form category, the generic Photos set is filled from CurrentItem, up to
                // four pictures.
                case (int)FormCategories.NONE:
                    Photos.Pic1 = CommonMethods.GetBitmapImage("");
                    Photos.Pic2 = CommonMethods.GetBitmapImage("");
                    Photos.Pic3 = CommonMethods.GetBitmapImage("");
                    Photos.Pic4 = CommonMethods.GetBitmapImage("");

                    CurrentItem.GetPictures();
                    var dynamicPictures = CurrentItem.InspectionItemPictures;

                    if (dynamicPictures.Count > 0) Photos.Pic1 = CommonMethods.GetBitmapImage(dynamicPictures[0].PicturePath);
                    if (dynamicPictures.Count > 1) Photos.Pic2 = CommonMethods.GetBitmapImage(dynamicPictures[1].PicturePath);
                    if (dynamicPictures.Count > 2) Photos.Pic3 = CommonMethods.GetBitmapImage(dynamicPictures[2].PicturePath);
                    if (dynamicPictures.Count > 3) Photos.Pic4 = CommonMethods.GetBitmapImage(dynamicPictures[3].PicturePath);
                    break;

                case (int)FormCategories.INSPECTION_FORM_CATEGORY: //No pictures
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Looks up the picture by its local Id, removes the stored record when deleteFile is true,
        /// then raises OnItemSynced with the picture as sender and null arguments and refreshes the
        /// slots. With deleteFile false, the record stays but the event and refresh still happen.
        /// An unknown id does nothing.
        /// </summary>
        public int DeleteLocalOnly(int pictureId, bool deleteFile = true)
        {
            int result = 0;
            try
            {
                var picture = new InspectionItemPictures().Get(new InspectionItemPicturesModel
                {
                    Id = pictureId
                }).FirstOrDefault();

                if (picture != null)
                {
                    if (deleteFile)
                    {
                        new InspectionItemPictures().Delete(pictureId);
                    }

                    OnItemSynced?.Invoke(picture, null);
                    GetCurrentCategory();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so callers such as ExecuteRemovePicCommand
                // carry on even when the local delete fails.
                CommonMethods.LogError("Error deleting picture locally: " + ex.Message, "Inspection_Item_Pictures.DeleteLocalOnly()");
            }

            // The value returned is the result variable as set at the top of the method.
            return result;
        }
    }
}
