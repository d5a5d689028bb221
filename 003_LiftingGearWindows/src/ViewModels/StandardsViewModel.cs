/*
 * Loads standards, standard types and item types through the DAL classes and joins them into
 * StandardDataModel rows. The full joined list is kept in OriginalList, and every filter or page
 * change rebuilds StandardsCollection from it through ApplyPagination. The keyword filter is a
 * case-insensitive substring match on the standard name, item type name or standard type name. Add
 * and Edit open a modal dialog bound to this same view model, so the dialog edits CurrentModel.
 * Save validates the model, saves and syncs it on a background task, patches OriginalList on the
 * UI thread, reports the outcome and raises OnCompleted.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using ApiManager.Requests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using LiftingGear_Windows.DAL;
using System.Collections.ObjectModel;

namespace LiftingGear_Windows.ViewModels
{
    public class StandardsViewModel : BaseViewModel
    {
        private DAL.Standards db;
        private frmAddUpdateStandards AddEditForm = new frmAddUpdateStandards();
        private string _keyword;
        /// <summary>
        /// Unfiltered, unpaged source of every row; StandardsCollection only ever holds the current
        /// page taken from this list.
        /// </summary>
        private List<StandardDataModel> OriginalList = new List<StandardDataModel>();
        private List<StandardModel> StandardsList { get; set; }
        public List<StandardTypeModel> StandardTypes { get; set; }
        public List<ItemTypeModel> ItemTypes { get; set; }
        /// <summary>
        /// Bound collection for the grid; it is cleared and refilled on each ApplyPagination call,
        /// so it never holds more than PageSize rows.
        /// </summary>
        public ObservableCollection<StandardDataModel> StandardsCollection { get; set; }
        public StandardModel CurrentModel { get; set; }
        public ICommand AddCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand BackCommand { get; private set; }
        public ICommand FirstPageCommand { get; private set; }
        public ICommand PreviousPageCommand { get; private set; }
        public ICommand NextPageCommand { get; private set; }
        public ICommand LastPageCommand { get; private set; }
        /// <summary>
        /// Raised with the success flag as the sender (true after a successful save, false on
        /// failure) and from the background save task rather than the UI thread.
        /// </summary>
        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;

        // Pagination properties
        private int _currentPage = 1;
        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                // SetProperty returns true only when the value changes, so assigning the same page
                // number does not rebuild the collection.
                if (SetProperty(ref _currentPage, value))
                {
                    ApplyPagination();
                }
            }
        }

        private int _pageSize = 100; // Default page size
        public int PageSize
        {
            get => _pageSize;
            set
            {
                if (SetProperty(ref _pageSize, value))
                {
                    // Setting CurrentPage may already reapply pagination if the page changes; the
                    // explicit call below covers the case where the page was already 1.
                    CurrentPage = 1; // Reset to first page when page size changes
                    ApplyPagination();
                }
            }
        }

        private int _totalPages = 0;
        public int TotalPages
        {
            get => _totalPages;
            set => SetProperty(ref _totalPages, value);
        }

        private int _totalItems = 0;
        public int TotalItems
        {
            get => _totalItems;
            set => SetProperty(ref _totalItems, value);
        }

        private bool _hasNextPage = false;
        public bool HasNextPage
        {
            get => _hasNextPage;
            set => SetProperty(ref _hasNextPage, value);
        }

        private bool _hasPreviousPage = false;
        public bool HasPreviousPage
        {
            get => _hasPreviousPage;
            set => SetProperty(ref _hasPreviousPage, value);
        }

        // Pagination command handlers
        private void ExecuteFirstPageCommand(object obj)
        {
            if (CurrentPage > 1)
            {
                CurrentPage = 1;
            }
        }

        private void ExecutePreviousPageCommand(object obj)
        {
            if (CurrentPage > 1)
            {
                CurrentPage--;
            }
        }

        private void ExecuteNextPageCommand(object obj)
        {
            if (CurrentPage < TotalPages)
            {
                CurrentPage++;
            }
        }

        private void ExecuteLastPageCommand(object obj)
        {
            if (CurrentPage < TotalPages)
            {
                CurrentPage = TotalPages;
            }
        }

        // Apply pagination to the current list
        private void ApplyPagination()
        {
            // Get filtered list
            var filteredList = string.IsNullOrEmpty(Keyword) 
                ? OriginalList 
                : OriginalList.Where(x => (x.Standard?.Name != null && x.Standard.Name.ToLower().Contains(Keyword.ToLower())) ||
                                          (x.ItemType?.Name != null && x.ItemType.Name.ToLower().Contains(Keyword.ToLower())) ||
                                          (x.StandardType?.StandardName != null && x.StandardType.StandardName.ToLower().Contains(Keyword.ToLower()))).ToList();

            // Update total items count
            TotalItems = filteredList.Count;

            // Calculate total pages
            TotalPages = (int)Math.Ceiling((double)TotalItems / PageSize);

            // Ensure current page is within valid range
            if (CurrentPage > TotalPages && TotalPages > 0)
                CurrentPage = TotalPages;
            else if (CurrentPage < 1 && TotalPages > 0)
                CurrentPage = 1;

            // Update navigation flags
            HasPreviousPage = CurrentPage > 1;
            // TotalPages is ceil(TotalItems / PageSize): 250 matches at PageSize 100 gives
            // ceil(2.5) = 3 pages. With no matches TotalPages is 0, the clamps above are skipped,
            // both flags end false and the page is empty. The clamp assignments to CurrentPage
            // re-enter this method through its setter before this call continues.
            HasNextPage = CurrentPage < TotalPages;

            // Get paginated list
            var skip = (CurrentPage - 1) * PageSize;
            // Page 3 of the 250-row example skips (3 - 1) * 100 = 200 rows and takes the remaining
            // 50.
            var paginatedList = filteredList.Skip(skip).Take(PageSize).ToList();

            // Update the collection
            StandardsCollection.Clear();

            foreach (var item in paginatedList)
            {
                StandardsCollection.Add(item);
            }
        }

        /// <summary>
        /// Search Keyword
        /// </summary>
        public String Keyword
        {
            get => _keyword;
            set
            {
                // Any keyword change, including clearing it to null or empty, jumps back to page
                // 1; the explicit ApplyPagination handles the case where the page was already 1
                // and the setter did not fire a rebuild.
                SetProperty(ref _keyword, value);
                // Reset to first page when filtering
                CurrentPage = 1;
                ApplyPagination();
            }
        }


        /// <summary>
        /// The optional item type only preselects ItemtypeID on the initial CurrentModel; it does
        /// not filter the list.
        /// </summary>
        public StandardsViewModel(ItemTypeModel _itemType = null)
        {
            AddCommand = new RelayCommand(new Action<object>(ExecuteAddCommand));
            SaveCommand = new RelayCommand(new Action<object>(ExecuteSaveCommand));
            EditCommand = new RelayCommand(new Action<object>(ExecuteEditCommand));
            BackCommand = new RelayCommand(new Action<object>(ExecuteBackCommand));
            FirstPageCommand = new RelayCommand(new Action<object>(ExecuteFirstPageCommand));
            PreviousPageCommand = new RelayCommand(new Action<object>(ExecutePreviousPageCommand));
            NextPageCommand = new RelayCommand(new Action<object>(ExecuteNextPageCommand));
            LastPageCommand = new RelayCommand(new Action<object>(ExecuteLastPageCommand));
            db = new DAL.Standards();
            StandardsList = new List<StandardModel>();
            StandardsCollection = new ObservableCollection<StandardDataModel>();
            CurrentModel = new StandardModel();
            StandardTypes = new DAL.StandardType().Get();
            if (StandardTypes != null)
            {
                StandardTypes = StandardTypes.OrderBy(x => x.StandardName).ToList();
            }
            ItemTypes = new DAL.ItemType().Get();
            ItemTypes = ItemTypes.OrderBy(x => x.Name).ToList();
            // Standards are sorted by name once here; later filtering and paging keep this order,
            // and rows added by Save go to the end of OriginalList.
            StandardsList = db.Get().OrderBy(x => x.Name).ToList();
            foreach (StandardModel item in StandardsList)
            {
                // A row counts as synced only when it has a nonzero StandardID and is flagged
                // neither updated nor deleted; for example StandardID 7 with IsUpdated 1 gives
                // false.
                item.Synced = item.StandardID != 0 && item.IsUpdated != 1 && item.IsDeleted != 1 ? true : false;
                StandardsCollection.Add(new StandardDataModel()
                {
                    Standard = item,
                    StandardType = StandardTypes?.Where(x => x.StandardID == item.Standardtypeid).FirstOrDefault(),
                    ItemType = ItemTypes.Where(x => x.ItemTypeID == item.ItemtypeID).FirstOrDefault(),
                });
            }
            // The constructor fills StandardsCollection with every row only to snapshot it here;
            // ApplyPagination below then cuts it down to the first page.
            OriginalList = StandardsCollection.ToList();
            if (_itemType != null)
            {
                CurrentModel.ItemtypeID = _itemType.ItemTypeID;
            }
            var t = db.GetUnsync();
            ApplyPagination();
        }

        /// <summary>
        /// Execute Back Command to close the Form
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(null, null);
        }

        /// <summary>
        /// Executed by Edit Icon on Grid Row
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteEditCommand(object obj)
        {
            // The dialog edits the row's own StandardModel instance, so changes show in that row
            // even before Save runs.
            CurrentModel = ((StandardDataModel)obj).Standard;
            CurrentModel.IsNew = false;
            AddEditForm = new frmAddUpdateStandards();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        /// <summary>
        /// Executed by Add Button
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteAddCommand(object obj)
        {
            // IsNew marks the model for the dialog and save path; a new StandardModel starts with
            // StandardID 0, which Save uses to detect a new record.
            CurrentModel = new StandardModel();
            CurrentModel.IsNew = true;
            AddEditForm = new frmAddUpdateStandards();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        /// <summary>
        /// Executed by Save/Save Button
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteSaveCommand(object obj)
        {
            // Name is checked before standard type, so only the first missing field is reported
            // and nothing is saved.
            if (string.IsNullOrEmpty(CurrentModel.Name))
            {
                MessageBox.Show("Please Enter Standard Name");
                return;
            }
            else if (CurrentModel.Standardtypeid == 0)
            {
                MessageBox.Show("Please Select Standard Type Also.");
                return;
            }
            // When no item type is chosen, the item type whose ItemTypeID is 0 is looked up and
            // its Id is stored as the ItemtypeID.
            if (CurrentModel.ItemtypeID == 0)
            {
                var firstItem = ItemTypes.FirstOrDefault(x => x.ItemTypeID == 0);
                if (firstItem != null)
                {
                    CurrentModel.ItemtypeID = firstItem.Id;
                }
            }
            // The duplicate check only blocks new records (StandardID 0); an edited existing
            // standard may keep its name and item type.
            if (db.CheckIfStandardsExists(CurrentModel.Name, CurrentModel.ItemtypeID) && CurrentModel.StandardID == 0)
            {
                frmMessageBox frm = new frmMessageBox();
                frm.Message = "This Standard Name is already exist against this item type, please try other Name";
                frm.BoxTitle = "Inspection Management System";
                frm.SubmitText = "Ok";
                frm.CancelText = "Cancel";
                frm.ShowDialog();
                return;
            }
            // Shown non-modally so the background task can run while it is open; each outcome
            // branch closes it on the UI thread.
            var progressBar = new frmSyncProgress();
            progressBar.Show();
            Task.Factory.StartNew(() =>
            {
                var result = db.InsertUpdate(CurrentModel);
                if (result > 0)
                {
                    // The first InsertUpdate returned a positive result but left StandardID at 0,
                    // so an ID one above the current maximum is assigned and the record is saved a
                    // second time; with a maximum of 41 the new standard gets 42.
                    if (CurrentModel.StandardID == 0)
                    {
                        // a new record that is saved now
                        CurrentModel.StandardID = GetStandardIDMax() + 1;
                        CurrentModel.IsNew = true;
                        db.InsertUpdate(CurrentModel);
                    }
                    // OriginalList, StandardsCollection and the progress window belong to the UI
                    // thread, so this work is marshalled through the dispatcher instead of running
                    // on the task thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Rows are matched on the local Id rather than StandardID; no match means
                        // a newly added standard, which is appended to the end of OriginalList.
                        var record = OriginalList.FirstOrDefault(x => x.Standard.Id == CurrentModel.Id);
                        if (record == null)
                        {
                            var rec = new StandardDataModel()
                            {
                                Standard = CurrentModel,
                                StandardType = StandardTypes?.FirstOrDefault(x => x.StandardID == CurrentModel.Standardtypeid),
                                ItemType = ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentModel.ItemtypeID),
                            };
                            OriginalList.Add(rec);
                        }
                        else
                        {
                            record.Standard = CurrentModel;
                            record.StandardType = StandardTypes?.FirstOrDefault(x => x.StandardID == CurrentModel.Standardtypeid);
                            record.ItemType = ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentModel.ItemtypeID);
                        }

                        ApplyPagination();
                        progressBar.ItemName = CurrentModel.Name;
                    });
                    // The sync request carries the local Id as SyncId so the sync call can relate
                    // the server record to the local row.
                    var _r = CommonMethods.CopyTo<StandardRequestModel>(CurrentModel);
                    _r.SyncId = CurrentModel.Id;
                    result = result + db.Sync(new List<StandardRequestModel>() { _r });
                    // result adds the save count to the sync count, so a save of 1 plus a sync of
                    // 1 gives 2 and counts as synced, while a failed sync of 0 leaves 1 and takes
                    // the offline branch.
                    if (result >= 2)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            var record = OriginalList.FirstOrDefault(x => x.Standard.Id == CurrentModel.Id);
                            if (record != null)
                            {
                                record.Standard.Synced = true;
                            }
                            frmMessageBox frm = new frmMessageBox();
                            frm.Message = "Standard Saved and Synced Successfully";
                            frm.BoxTitle = "Inspection Management System";
                            frm.SubmitText = "Ok";
                            frm.CancelText = "Cancel";
                            frm.ShowDialog();
                            AddEditForm.Close();
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            frmMessageBox frm = new frmMessageBox();
                            frm.Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.";
                            frm.BoxTitle = "Inspection Management System";
                            frm.SubmitText = "Ok, Got It";
                            frm.CancelText = "Cancel";
                            frm.ShowDialog();
                            AddEditForm.Close();
                        });
                    }
                    // CurrentModel is replaced on the task thread after the dialog-closing work
                    // has already run through the dispatcher, so the next Add or Edit starts from
                    // a fresh model.
                    CurrentModel = new StandardModel();
                    OnCompleted?.Invoke(true, null);
                }
                else
                {
                    // A save result of zero or less leaves OriginalList and the grid unchanged;
                    // only the progress window is closed and a notification shown.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new Alerts().ShowNotification("Failed to Save the record. Please See Exception Logs for recent activity", false);
                    });
                    OnCompleted?.Invoke(false, null);
                }
            });
        }

        /// <summary>
        /// Get Max Standard ID
        /// </summary>
        /// <returns></returns> 
        private int GetStandardIDMax()
        {
            return db.GetMaxStandardID();
        }
    }
}
