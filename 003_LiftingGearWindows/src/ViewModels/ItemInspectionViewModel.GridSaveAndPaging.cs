/*
 * Saves edited inspection grid rows to the local store and pushes them to the server, handles the
 * back, filter and paging commands of the grid, and supplies helpers for certificate PDFs. Both
 * save commands copy the changed rows into InspectionItemModel records, call InsertUpdate then
 * Sync on a background task, and return to the UI thread through the Dispatcher to show a result
 * and reload the current page. The Rope Access save also validates rows, forces the Rope Access
 * item type, the 'NA' manufacturer and an 'NA' standard onto them, and then syncs corrective
 * actions and their pictures in a fixed order. Each paging command checks for unsaved changes,
 * replaces ItemsCollection, builds the new page off the UI thread and then updates the page
 * counters. The nested header event and the static helpers build the certificate header and table
 * cells with iTextSharp.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        #region Save Grid Command
        /// <summary>
        /// Rope Access save — after validation every modified row is stamped with the
        /// 'Rope Access' item type and the 'NA' manufacturer before it is saved.
        /// </summary>
        private void ExecuteSaveGridCommandRopeAccess(object obj)
        {
            // A null or empty grid stops here with a message, before any row selection or
            // validation runs.
            if (ItemsCollection == null || ItemsCollection.Count == 0)
            {
                frmMessageBox frmMessage = new frmMessageBox
                {
                    Message = "No data to save",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK"
                };
                frmMessage.ShowDialog();
                return;
            }

            // Rows are picked if flagged IsModified or if their Id is 0, so new rows that were
            // never flagged are saved as well.
            var modifiedRows = ItemsCollection.Where(x =>
                x.IsModified
                || x.Id == 0
            ).ToList();

            if (!modifiedRows.Any())
            {
                frmMessageBox frmMessage = new frmMessageBox
                {
                    Message = "No changes detected",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK"
                };
                frmMessage.ShowDialog();
                return;
            }

            // Required fields: Serial No, Location and Inspector.
            var invalidRow = modifiedRows.FirstOrDefault(x =>
                !(!string.IsNullOrWhiteSpace(x.SerialNo) && x.LocationId > 0)
                || !(x.InspectorId > 0)
            );

            // A row fails when its SerialNo is null or whitespace, its LocationId is 0 or less, or
            // its InspectorId is 0 or less; the first such row blocks the whole save and nothing
            // is written.
            if (invalidRow != null)
            {
                frmMessageBox frmMessage = new frmMessageBox
                {
                    Message = "Validation failed.\nSerial No, Location and Inspector are required fields.\nPlease complete all required fields before saving.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK"
                };
                frmMessage.ShowDialog();
                return;
            }

            // Duplicate serial number check within the grid
            var duplicateGroup = ItemsCollection
                .Where(x => !string.IsNullOrWhiteSpace(x.SerialNo))
                .GroupBy(x => x.SerialNo.Trim().ToLower().Replace(" ", ""))
                .FirstOrDefault(g => g.Count() > 1);

            // The check covers every row in the grid, not just modified ones, and compares serials
            // after trimming, lowercasing and removing spaces. For example " AB 12" and "ab12"
            // both become "ab12", which is the key shown in the message.
            if (duplicateGroup != null)
            {
                frmMessageBox frmMessage = new frmMessageBox
                {
                    Message = $"Duplicate Serial No detected.\n\nSerial No \"{duplicateGroup.Key}\" is used more than once.\nEach item must have a unique Serial No.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK"
                };
                frmMessage.ShowDialog();
                return;
            }

            // Resolve Rope Access item type + NA manufacturer once and force them
            // onto every row that is about to be saved.
            var raType = EnsureRopeAccessItemType();
            // Item type and manufacturer are resolved once, before the loop, and every later step
            // uses their ids; a null result aborts before any row has been changed.
            if (raType == null)
            {
                frmMessageBox frmMessage = new frmMessageBox
                {
                    Message = "Failed to resolve 'Rope Access' item type. Please try again.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK"
                };
                frmMessage.ShowDialog();
                return;
            }

            // Prefer ItemTypeID (server id), fall back to local Id.
            int raServerItemTypeId = raType.ItemTypeID > 0 ? raType.ItemTypeID : raType.Id;

            // The server id is used when it is above zero, otherwise the local id. For example an
            // item type with ItemTypeID 0 and Id 7 gives 7, and one with ItemTypeID 42 gives 42.
            // The NA manufacturer is looked up under that item type id.
            var naManufacturer = EnsureNaManufacturerForRopeAccess(raServerItemTypeId);
            if (naManufacturer == null)
            {
                frmMessageBox frmMessage = new frmMessageBox
                {
                    Message = "Failed to resolve 'NA' manufacturer. Please try again.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK"
                };
                frmMessage.ShowDialog();
                return;
            }
            // Same preference for the manufacturer: server id (ManufactureId), local fallback.
            int naServerManufactureId = naManufacturer.ManufactureId > 0
                ? naManufacturer.ManufactureId
                : naManufacturer.Id;

            // Force RA type + NA manufacturer on every modified row. Also fill in
            // AssetManufacturerName from the source asset if it is empty.
            foreach (var item in modifiedRows)
            {
                // The manufacturer name is copied only when the row's own name is blank and a
                // matching AssetInventoryId exists in AssetInventoryList with a non-blank name;
                // otherwise the row keeps what it has.
                if (string.IsNullOrWhiteSpace(item.AssetManufacturerName) && item.AssetInventoryId > 0)
                {
                    var src = AssetInventoryList?.FirstOrDefault(x => x.AssetInventoryId == item.AssetInventoryId);
                    if (src != null && !string.IsNullOrWhiteSpace(src.ManufacturerName))
                        item.AssetManufacturerName = src.ManufacturerName;
                }

                // These overwrite whatever type and manufacturer the user picked, and IsModified
                // is set so the row still counts as changed after this step.
                item.ItemType = raServerItemTypeId;
                item.ManufacturerId = naServerManufactureId;

                item.IsModified = true;
            }

            // Rows without a standard get the NA Standard of their item type.
            // NA Standards are cached per ItemType.
            var raNaStandardsByType = new Dictionary<int, StandardModel>();
            // The NA standard type is resolved and synced once per save, before any NA standard is
            // created, because each standard created below refers to it.
            var naStandardTypeRA = EnsureNaStandardType();
            SyncStandardTypeToServer(naStandardTypeRA);

            foreach (var item in modifiedRows)
            {
                // Only rows with StandardId 0 are filled; a standard the user already chose is
                // left alone.
                if (item.StandardId == 0)
                {
                    StandardModel naStd;
                    int lookupItemType = item.ItemType;

                    // The cache is keyed by item type, so each type resolves its NA standard once
                    // per save. A cached entry whose ItemtypeID no longer matches its key is
                    // resolved and synced again.
                    if (!raNaStandardsByType.TryGetValue(lookupItemType, out naStd)
                        || naStd.ItemtypeID != lookupItemType)
                    {
                        naStd = EnsureNaStandard(item.ItemType, naStandardTypeRA);
                        SyncStandardToServer(naStd);

                        // Reload fresh copy so we see the server-assigned StandardID
                        var refetch = new Standards().Get(null)
                            .FirstOrDefault(x => x.Id == naStd.Id);
                        // When the refetch finds no row or a StandardID of 0, naStd keeps the
                        // StandardID it already had, and that value is what the rows receive.
                        if (refetch?.StandardID > 0)
                            naStd.StandardID = refetch.StandardID;

                        raNaStandardsByType[lookupItemType] = naStd;
                    }

                    // Rows take the StandardID of the standard, not its local Id.
                    item.StandardId = naStd.StandardID;
                    item.IsModified = true;
                }
            }

            // Show progress while we batch-save + sync.
            frmSyncProgress progressBar = new frmSyncProgress();
            // The progress window opens on the UI thread before the task starts; every later path
            // closes it through the Dispatcher.
            progressBar.Show();

            // Everything from here runs off the UI thread, so the window and ItemsCollection are
            // only touched inside Dispatcher.Invoke calls.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    List<InspectionItemModel> list = new List<InspectionItemModel>();
                    int iCheckSave = 0;

                    foreach (var item in modifiedRows)
                    {
                        // Each row is copied into a separate model, and SyncId carries the grid
                        // row's local Id as text.
                        var model = CommonMethods.CopyTo<InspectionItemModel>(item);
                        model.SyncId = item.Id.ToString();
                        iCheckSave += new InspectionItem().InsertUpdate(model);

                        // Corrective action is only stored when a criticality was picked.
                        if (item.CorrectiveActionDataModel != null)
                        {
                            // The corrective action is linked through the model's Id and ItemId as
                            // they stand after InsertUpdate, so this must follow the row save.
                            var corAction = item.CorrectiveActionDataModel.CorActionModel;

                            if (corAction != null && corAction.CriticalityId > 0)
                            {
                                corAction.LocalItemId = model.Id;
                                corAction.ItemID      = model.ItemId;
                                corAction.JobNo       = FetchDataParam.jobNo;
                                // A Status of 0 or less becomes 1; any positive status is kept.
                                // ActiveSince is reset to now on every save.
                                corAction.Status      = corAction.Status <= 0 ? 1 : corAction.Status;
                                corAction.ActiveSince = DateTime.Now;
                                new CorrectiveActions().InsertUpdate(corAction);

                                // Only pictures with IsUpdated equal to 1 are written, each linked
                                // to the corrective action by its local Id through LocalCarId.
                                foreach (var picture in item.CorrectiveActionDataModel.CorActionPictures)
                                {
                                    if (picture.IsUpdated == 1)
                                    {
                                        picture.LocalCarId = corAction.Id;
                                        new CorrectiveActionsPictures().InsertUpdate(picture);
                                    }
                                }
                            }
                        }

                        list.Add(model);
                    }

                    // Both the success message and the follow-up syncs below read a result above
                    // zero as a completed online sync; at zero or less the records stay local
                    // only.
                    int syncResult = new InspectionItem().Sync(list, false);

                    // ---- If online sync succeeded, write the server-assigned ItemID onto
                    //      the corrective action, sync it, then sync its pictures. ----
                    if (syncResult > 0)
                    {
                        foreach (var model in list)
                        {
                            // Each saved row is read back by local Id to get the server ItemId;
                            // rows still without one are skipped and their corrective actions are
                            // not synced.
                            var savedRow = new InspectionItem()
                                .Get(new InspectionItemModel { Id = model.Id })
                                .FirstOrDefault();
                            if (savedRow == null || savedRow.ItemId <= 0) continue;

                            model.ItemId = savedRow.ItemId;

                            // The corrective action is found by the row's local Id. Its ItemID has
                            // to be the server ItemId before its own sync can go through.
                            var ca = SQLite.GetAll<CorrectiveActionsModel>("",
                                $"SELECT * FROM Corrective_Actions WHERE LocalItemId = {model.Id}")
                                .FirstOrDefault();
                            if (ca != null)
                            {
                                ca.ItemID  = savedRow.ItemId;
                                ca.SyncId  = ca.Id.ToString();
                                var caSync = new CorrectiveActions()
                                    .Sync(new List<CorrectiveActionsModel> { ca });
                                if (caSync > 0)
                                {
                                    var synced = SQLite.GetAll<CorrectiveActionsModel>("",
                                        $"SELECT * FROM Corrective_Actions WHERE Id = {ca.Id}")
                                        .FirstOrDefault();
                                    // The corrective action is read again to get the server carID;
                                    // without one the pictures are left unsynced for a later run.
                                    if (synced?.carID > 0)
                                    {
                                        // Only unsynced pictures of this corrective action are
                                        // sent, each stamped with the server carID first. The
                                        // order is row, then corrective action, then pictures,
                                        // since each needs the server id of the one before.
                                        var pictures = SQLite.GetUnsync<CorrectiveActionsPicturesModel>("Corrective_Actions_Pictures")
                                            .Where(p => p.LocalCarId == synced.Id)
                                            .ToList();
                                        foreach (var pic in pictures)
                                        {
                                            pic.CarID  = synced.carID;
                                            pic.SyncId = pic.Id.ToString();
                                        }
                                        new CorrectiveActionsPictures().Sync(pictures);
                                    }
                                }
                            }
                        }
                    }

                    // Pauses the task for one second before the completion event and the UI
                    // update.
                    Thread.Sleep(1000);

                    // Notify completion event
                    OnItemSynced?.Invoke(list, null);

                    // Update UI on main thread
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // OnItemSynced has already been raised from the background thread with the
                        // saved models; the UI work only starts after that.
                        progressBar.Close();
                        frmMessageBox syncMsg = new frmMessageBox
                        {
                            Message = syncResult > 0
                                ? "Changes saved and synced successfully"
                                : "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "OK",
                            CancelText = ""
                        };
                        syncMsg.ShowDialog();

                        // The page is reloaded at its current index so the user stays on the same
                        // page after the save.
                        int pageIndex = this.PageIndex;
                        LoadData("", pageIndex);
                    });
                }
                catch (Exception ex)
                {
                    // Any exception closes the progress window and shows its message, and the grid
                    // is not reloaded, so edits stay on screen.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        frmMessageBox errorMsg = new frmMessageBox
                        {
                            Message = $"Error saving changes: {ex.Message}",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "OK"
                        };
                        errorMsg.ShowDialog();
                    });
                }
            });
        }
        /// <summary>
        /// Plain grid save: only rows flagged IsModified are saved, with no field validation, no
        /// duplicate check, no type or standard changes and no corrective-action work.
        /// </summary>
        private void ExecuteSaveGridCommand(object obj)
        {
            // The hint is cleared first so a hint from an earlier attempt does not stay visible
            // after a successful save.
            ShowGridValidationHint = false;
            GridValidationHint = null;
            if (ItemsCollection == null || ItemsCollection.Count == 0)
            {
                frmMessageBox frmMessage = new frmMessageBox
                {
                    Message = "No data to save",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK"
                };
                frmMessage.ShowDialog();
                // The hint is shown only after the message box closes, because ShowDialog blocks
                // until then.
                GridValidationHint = "Please fill required fields highlighted in red before saving.";
                ShowGridValidationHint = true;
                return;
            }

            var modifiedRows = ItemsCollection.Where(x => x.IsModified).ToList();
            if (!modifiedRows.Any())
            {
                frmMessageBox frmMessage = new frmMessageBox
                {
                    Message = "No changes detected",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK"
                };
                frmMessage.ShowDialog();
                GridValidationHint = "Please fill required fields highlighted in red before saving.";
                ShowGridValidationHint = true;
                return;
            }

            // Show loading indicator
            frmSyncProgress progressBar = new frmSyncProgress();
            progressBar.Show();

            // Run save and sync in background thread
            Task.Factory.StartNew(() =>
            {
                try
                {
                    List<InspectionItemModel> list = new List<InspectionItemModel>();
                    int iCheckSave = 0;

                    // Rows are copied and saved in the same way as the Rope Access save, with the
                    // local Id as SyncId.
                    foreach (var item in modifiedRows)
                    {
                        var model = CommonMethods.CopyTo<InspectionItemModel>(item);
                        model.SyncId = item.Id.ToString();
                        iCheckSave += new InspectionItem().InsertUpdate(model);
                        list.Add(model);
                    }

                    // One Sync call covers the whole batch; its result alone decides which message
                    // is shown.
                    int syncResult = new InspectionItem().Sync(list, false);
                    Thread.Sleep(1000);

                    // Notify completion event
                    OnItemSynced?.Invoke(list, null);

                    // Update UI on main thread
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        // A result above zero is reported as synced; anything else is reported as
                        // saved offline.
                        if (syncResult > 0)
                        {

                            frmMessageBox syncMsg = new frmMessageBox
                            {
                                Message = "Changes saved and synced successfully",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "OK"
                            };
                            syncMsg.ShowDialog();
                        }
                        else
                        {
                            frmMessageBox offlineMsg = new frmMessageBox
                            {
                                Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "OK"
                            };
                            offlineMsg.ShowDialog();
                        }

                        // Refresh the data
                        int pageIndex = this.PageIndex;
                        // Reloads the page the user was on, read on the UI thread.
                        LoadData("", pageIndex);
                    });
                }
                catch (Exception ex)
                {
                    // Failures close the progress window and report the exception message without
                    // reloading the grid.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        frmMessageBox errorMsg = new frmMessageBox
                        {
                            Message = $"Error saving changes: {ex.Message}",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "OK"
                        };
                        errorMsg.ShowDialog();
                    });
                }
            });
        }
        #endregion

        #region RA Categories
        /// <summary>
        /// Loads the RA categories for the filter list and puts an "All" entry with id 0 at the
        /// top.
        /// </summary>
        private void LoadRACategories()
        {
            // When the query returns null or an empty list, RACategories is left unchanged and no
            // "All" entry is added.
            var categories = new RACategoryDAL().Get(null);
            if (categories != null && categories.Any())
            {
                // Add "All" option at the beginning
                var allCategory = new RACategoryModel
                {
                    RACategoryId = 0,
                    Name = "All"
                };
                categories.Insert(0, allCategory);

                RACategories = new ObservableCollection<RACategoryModel>(categories);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Leaving is blocked while EnsureNoUnsavedChanges returns false. Otherwise the grid is
        /// reset to page 1 before OnBackPressed is raised.
        /// </summary>
        public void ExecuteBackCommand(object obj)
        {
            if (!EnsureNoUnsavedChanges("back", false)) return;
            LoadData("", 1);
            OnBackPressed?.Invoke(null, null);
        }

        /// <summary>
        /// Changing the subcategory clears the grid and reloads from page 1. Drafts are turned off
        /// for subcategory 0 and on for any other value.
        /// </summary>
        public void FilterItems(int subCategoryId)
        {
            SelectedSubCategory = subCategoryId;

            ItemsCollection.Clear();

            if (subCategoryId == 0)
            {
                EnableDraft = false;
            }
            else
            {
                EnableDraft = true;
            }

            // Always starts at page 1, since the page count can change with the filter.
            LoadData("", 1);
        }


        // Paging Commands
        public ICommand FirstPageCommand { get; set; }
        /// <summary>
        /// Each paging command is bound to one of the MoveTo methods below and follows the same
        /// steps: guard, clear, build the page in the background, then update the counters.
        /// </summary>
        public ICommand PreviousPageCommand { get; set; }
        public ICommand NextPageCommand { get; set; }
        public ICommand LastPageCommand { get; set; }
        /// <summary>
        /// Does nothing when there are unsaved changes, when no page is loaded, or when the page
        /// index is already 1 or lower.
        /// </summary>
        private void MoveToFirstPage(object obj)
        {
            if (!EnsureNoUnsavedChanges("paging", false)) return;
            if (CurrentPage == null || CurrentPage.Data == null || CurrentPage.Index <= 1)
            {
                return;
            }

            ShowLoader = true;
            // A new empty collection replaces the grid's source at once, so the old page
            // disappears while the loader is showing.
            this.ItemsCollection = new ObservableCollection<ItemInspectionDataModel>();
            Task.Factory.StartNew(() =>
            {
                CurrentPage = Pagination.GetFirstPage(this.CurrentPage, this.OriginalList);

                if (CurrentPage != null && CurrentPage.Data != null)
                {
                    // The internet check runs once per page, and its result is passed to each
                    // thumbnail call instead of being checked per row.
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    foreach (var model in CurrentPage.Data)
                    {
                        SetInspectionItemThumbnail(model, hasInternet);
                        // Rows are added one at a time on the UI thread, so the grid fills as each
                        // thumbnail is set.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.ItemsCollection.Add(model);
                        });
                    }
                }

                // Counters are set on the UI thread after all rows are added. TotalRecords is the
                // size of the whole OriginalList, not of the page.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowLoader = false;
                    this.FirstIndex = this.CurrentPage.FirstIndex;
                    this.LastIndex = this.CurrentPage.LastIndex;
                    this.TotalRecords = this.OriginalList.Count;
                    this.PageIndex = this.CurrentPage.Index;
                    this.TotalPages = this.CurrentPage.TotalPages;
                });
            });
        }

        /// <summary>
        /// Same guard as the first-page command: a page index of 1 or lower means there is no
        /// earlier page.
        /// </summary>
        private void MoveToPreviousPage(object obj)
        {
            if (!EnsureNoUnsavedChanges("paging", false)) return;
            if (CurrentPage == null || CurrentPage.Data == null || CurrentPage.Index <= 1)
            {
                return;
            }
            ShowLoader = true;
            this.ItemsCollection = new ObservableCollection<ItemInspectionDataModel>();
            Task.Factory.StartNew(() =>
            {
                // Pagination works out the earlier page from the current page and the full
                // OriginalList.
                CurrentPage = Pagination.GetPreviousPage(this.CurrentPage, this.OriginalList);

                if (CurrentPage != null && CurrentPage.Data != null)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    foreach (var model in CurrentPage.Data)
                    {
                        SetInspectionItemThumbnail(model, hasInternet);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.ItemsCollection.Add(model);
                        });
                    }
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowLoader = false;
                    this.FirstIndex = this.CurrentPage.FirstIndex;
                    this.LastIndex = this.CurrentPage.LastIndex;
                    this.TotalRecords = this.OriginalList.Count;
                    this.PageIndex = this.CurrentPage.Index;
                    this.TotalPages = this.CurrentPage.TotalPages;
                });
            });
        }

        /// <summary>
        /// Does nothing when the current index already equals TotalPages. For example on page 5 of
        /// 5 the call returns before clearing the grid.
        /// </summary>
        private void MoveToNextPage(object obj)
        {
            if (!EnsureNoUnsavedChanges("paging", false)) return;
            if (CurrentPage == null || CurrentPage.Data == null || CurrentPage.Index == CurrentPage.TotalPages)
            {
                return;
            }
            ShowLoader = true;
            this.ItemsCollection = new ObservableCollection<ItemInspectionDataModel>();
            Task.Factory.StartNew(() =>
            {
                // The next page is built from the whole OriginalList, so edits made only to
                // ItemsCollection do not carry over to it.
                CurrentPage = Pagination.GetNextPage(this.CurrentPage, this.OriginalList);

                if (CurrentPage != null && CurrentPage.Data != null)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    foreach (var model in CurrentPage.Data)
                    {
                        SetInspectionItemThumbnail(model, hasInternet);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.ItemsCollection.Add(model);
                        });
                    }
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowLoader = false;
                    this.FirstIndex = this.CurrentPage.FirstIndex;
                    this.LastIndex = this.CurrentPage.LastIndex;
                    this.TotalRecords = this.OriginalList.Count;
                    this.PageIndex = this.CurrentPage.Index;
                    this.TotalPages = this.CurrentPage.TotalPages;
                });
            });
        }

        /// <summary>
        /// Shares the last-page guard with the next-page command, so on the last page the grid is
        /// not cleared or reloaded.
        /// </summary>
        private void MoveToLastPage(object obj)
        {
            if (!EnsureNoUnsavedChanges("paging", false)) return;
            if (CurrentPage == null || CurrentPage.Data == null || CurrentPage.Index == CurrentPage.TotalPages)
            {
                return;
            }
            ShowLoader = true;
            this.ItemsCollection = new ObservableCollection<ItemInspectionDataModel>();
            Task.Factory.StartNew(() =>
            {
                // The last page is worked out from the current page's TotalPages and the full
                // OriginalList.
                CurrentPage = Pagination.GetLastPage(this.CurrentPage, this.OriginalList);
                if (CurrentPage != null && CurrentPage.Data != null)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    foreach (var model in CurrentPage.Data)
                    {
                        SetInspectionItemThumbnail(model, hasInternet);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.ItemsCollection.Add(model);
                        });
                    }
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowLoader = false;
                    this.FirstIndex = this.CurrentPage.FirstIndex;
                    this.LastIndex = this.CurrentPage.LastIndex;
                    this.TotalRecords = this.OriginalList.Count;
                    this.PageIndex = this.CurrentPage.Index;
                    this.TotalPages = this.CurrentPage.TotalPages;
                });
            });
        }
        #endregion

        #region Implementation of IDisposable Interface and Destructuring
        /// <summary>
        /// Unsubscribes to the delegat events
        /// </summary>
        public void Dispose()
        {
            // Removes the same handler that CreateCallbackEvents attaches, so the detail view
            // model no longer calls into this one.
            DetailViewModel.OnCompleted -= DetailViewModel_OnCompleted;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Creates call back events
        /// </summary>
        public void CreateCallbackEvents()
        {
            // The handler is removed before it is added, so calling this more than once still
            // leaves only one subscription.
            DetailViewModel.OnCompleted -= DetailViewModel_OnCompleted;
            DetailViewModel.OnCompleted += DetailViewModel_OnCompleted;
        }

        #endregion
        public partial class CertificateHeaderEvent : PdfPageEventHelper
        {
            /// <summary>
            /// The logo stays null when the organization has none or loading fails, and the logo
            /// cell is then drawn empty. The fonts are built once here and reused on every page.
            /// </summary>
            private Image _logo;
            private string _certificateTitle;
            private string _companyInfo;
            private Font _headingFont;
            private Font _subHeadingFont;
            private Font _companyFont;

            public CertificateHeaderEvent(string logoPath, string certificateTitle, string companyInfo = null)
            {
                _certificateTitle = certificateTitle;
                _companyInfo = companyInfo ?? "";

                try
                {
                    // Organization logo
                    byte[] orgLogo = OrganizationHelper.GetOrganizationLogoBytes();
                    // The logo comes from the organization bytes, and the logoPath argument is not
                    // read. A failure is logged and does not stop the constructor.
                    if (orgLogo != null && orgLogo.Length > 0)
                    {
                        _logo = Image.GetInstance(orgLogo);
                        // Scales the logo to fit within 120 by 35 points while keeping its aspect
                        // ratio.
                        _logo.ScaleToFit(120f, 35f);
                    }
                }
                catch (Exception logoEx)
                {
                    CommonMethods.LogError(logoEx.Message, "PDF Logo Load", false);
                }

                _headingFont = FontFactory.GetFont("Helvetica-Bold", 12, BaseColor.Black);
                _subHeadingFont = FontFactory.GetFont("Helvetica-Oblique", 9, BaseColor.Gray);
                _companyFont = FontFactory.GetFont("Helvetica", 8, BaseColor.DarkGray);
            }

            public override void OnEndPage(PdfWriter writer, Document document)
            {
                try
                {
                    PdfContentByte cb = writer.DirectContent;
                    // The header is placed 60 points above the top margin line, inside the margin.
                    // For example a page height of 842 with a top margin of 100 gives 802.
                    float yPos = document.PageSize.Height - document.TopMargin + 60;

                    PdfPTable headerTable = new PdfPTable(3);
                    headerTable.TotalWidth = document.PageSize.Width - document.LeftMargin - document.RightMargin;
                    // Relative widths split the table 30:70 between logo and title, with the third
                    // column given a width of zero.
                    headerTable.SetWidths(new float[] { 30f, 70f, 0f });
                    headerTable.SpacingBefore = 0f;

                    // Logo on the left
                    PdfPCell logoCell = new PdfPCell();
                    logoCell.Border = 0;
                    if (_logo != null)
                    {
                        logoCell.AddElement(_logo);
                    }

                    // Center title
                    PdfPCell titleCell = new PdfPCell();
                    titleCell.Border = 0;
                    titleCell.HorizontalAlignment = Element.ALIGN_CENTER;
                    titleCell.VerticalAlignment = Element.ALIGN_MIDDLE;

                    titleCell.AddElement(new Phrase(_certificateTitle, _headingFont));
                    // The regulations subtitle is added only when the title contains this exact
                    // uppercase text.
                    if (_certificateTitle.Contains("CERTIFICATE OF THOROUGH EXAMINATION"))
                    {
                        titleCell.AddElement(new Phrase("\nLifting Operations and Lifting Equipment Regulations", _subHeadingFont));
                    }

                    // Right: Company info (optional)
                    PdfPCell companyCell = new PdfPCell();
                    companyCell.Border = 0;
                    companyCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                    companyCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    companyCell.AddElement(new Phrase(_companyInfo, _companyFont));

                    headerTable.AddCell(logoCell);
                    headerTable.AddCell(titleCell);
                    headerTable.AddCell(companyCell);

                    // Writes all rows (0 to -1) straight to the page content with the top left
                    // corner at the left margin and yPos, outside the normal document flow.
                    headerTable.WriteSelectedRows(0, -1, document.LeftMargin, yPos, cb);

                    // The footer is drawn after the header on every page. Errors from either are
                    // swallowed so one failed drawing does not stop the PDF from being written.
                    AddPageFooter(writer, document);
                }
                catch (Exception)
                {
                    // Ignore header/footer drawing errors
                }
            }
        }

        // --- Common header cell with light gray background
        static void AddHeaderCell(string text, ref QuestionTableContext context)
        {
            // Spans two columns of the questions table with a 1-point black border and 5-point
            // padding, using the small normal font from the context.
            PdfPCell c = new PdfPCell(new Phrase(text, context.smallNormal))
            {
                BorderWidth = 1f,
                BorderColor = BaseColor.Black,
                Padding = 5f,
                Colspan = 2,
                BackgroundColor = BaseColor.LightGray
            };
            context.questionsTable.AddCell(c);
        }

        // === Required-field guards — when no value is supplied the cell falls
        //     back to "NA" instead of showing a blank line. Whitespace-only
        //     values are treated as empty.
        internal static string NaIfEmpty(string value) => string.IsNullOrWhiteSpace(value) ? "NA" : value;
        /// <summary>
        /// Same rule as NaIfEmpty: null, "" or "  " give "NA", while "A1" is returned unchanged.
        /// </summary>
        internal static string NaIfBlank(string value) => string.IsNullOrWhiteSpace(value) ? "NA" : value;
        internal static string NaIfMissing(string value) => string.IsNullOrWhiteSpace(value) ? "NA" : value;
        internal static string NaIfUnset(string value) => string.IsNullOrWhiteSpace(value) ? "NA" : value;

    }
}
