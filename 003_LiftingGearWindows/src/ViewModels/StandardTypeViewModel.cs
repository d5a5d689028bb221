/*
 * Loads standard type records through the data layer, sorted by name, flags each one as synced or
 * not, and keeps them in OriginalList. ApplyPagination builds the filtered page shown in
 * ItemsCollection from that list, and setting Keyword, CurrentPage or PageSize reruns it. Add and
 * Edit put a record in CurrentModel and open a modal form bound to this view model. Save checks
 * the name against the SQLite table, then writes and syncs on a background task, pushes list and
 * progress-window changes back through the UI dispatcher, and raises OnCompleted once a write
 * succeeds.
 */
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{

    public class StandardTypeViewModel : BaseViewModel
    {
        /// <summary>
        /// Data-layer object used for loading, writing, syncing and reading the highest StandardID.
        /// </summary>
        private StandardType db;
        /// <summary>
        /// Filled once by the constructor. Saves later add to OriginalList, not to this list,
        /// though both lists hold the same model objects.
        /// </summary>
        public List<StandardTypeModel> StandardTypeList { get; set; }
        private ObservableCollection<StandardTypeModel> _itemsCollection;
        public ObservableCollection<StandardTypeModel> ItemsCollection
        {
            get => _itemsCollection;
            set => SetProperty(ref _itemsCollection, value);
        }
        /// <summary>
        /// Record the form edits and Save writes. Edit assigns the listed row object itself, so
        /// changes to it show in OriginalList too.
        /// </summary>
        public StandardTypeModel CurrentModel { get; set; }
        public ICommand AddCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand EditCommand { get; set; }
        public ICommand BackCommand { get; private set; }
        public ICommand FirstPageCommand { get; private set; }
        public ICommand PreviousPageCommand { get; private set; }
        public ICommand NextPageCommand { get; private set; }
        public ICommand LastPageCommand { get; private set; }
        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;
        /// <summary>
        /// Unfiltered source for every page. ApplyPagination only reads it; only Save adds to it or
        /// updates it.
        /// </summary>
        private List<StandardTypeModel> OriginalList = new List<StandardTypeModel>();
        private int _currentPage = 1;
        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                // Paging reruns only when the page number actually changes. ApplyPagination can
                // set CurrentPage itself when clamping, which reruns it once more from inside with
                // the same final result.
                if (SetProperty(ref _currentPage, value))
                {
                    ApplyPagination();
                }
            }
        }

        private int _pageSize = 100;
        public int PageSize
        {
            get => _pageSize;
            set
            {
                if (SetProperty(ref _pageSize, value))
                {
                    // Going back to page 1 reruns paging only if the page changed, so the explicit
                    // call below covers the case where it was already 1.
                    CurrentPage = 1;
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

        private string _keyword;

        public string Keyword
        {
            get => _keyword;
            set
            {
                // Unlike the other setters, this one resets the page and reruns paging even when
                // the keyword is unchanged.
                SetProperty(ref _keyword, value);
                CurrentPage = 1;
                ApplyPagination();
            }
        }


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
            // With no items TotalPages is 0, so Next and Last do nothing.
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

        private void ApplyPagination()
        {
            // A null or empty keyword uses OriginalList as it is. Otherwise names are matched as
            // case-insensitive substrings, so the keyword "abc" matches a name "XABCY".
            var filteredList =
                string.IsNullOrEmpty(Keyword)
                    ? OriginalList
                    : OriginalList.Where(x =>
                        (x.StandardName.ToLower()
                            .Contains(Keyword.ToLower()))
                    ).ToList();

            TotalItems = filteredList.Count;
            // Rounds up: 250 matches with a page size of 100 give 3 pages, and 0 matches give 0
            // pages.
            TotalPages = (int)Math.Ceiling((double)TotalItems / (double)PageSize);


            // Clamps the page only when something matched. With 0 pages the page number is left as
            // it is and the slice below comes out empty.
            if (CurrentPage > TotalPages && TotalPages > 0) CurrentPage = TotalPages;
            else if (CurrentPage < 1 && TotalPages > 0) CurrentPage = 1;

            // On page 2 of 3 both flags are true; on page 3 of 3 only HasPreviousPage is.
            HasPreviousPage = CurrentPage > 1;
            HasNextPage = CurrentPage < TotalPages;

            // Apply pagination
            var skipCount = (CurrentPage - 1) * PageSize;
            // Page 3 with a size of 100 skips 200 items and takes up to 100, so 250 matches leave
            // items 201 to 250.
            var paginatedList = filteredList
                .Skip(skipCount)
                .Take(PageSize)
                .ToList();

            // Update collections
            ItemsCollection.Clear();

            // The collection is cleared and refilled rather than replaced, so bindings to it stay
            // attached.
            foreach (StandardTypeModel item in paginatedList)
            {
                ItemsCollection.Add(item);
            }
        }


        public StandardTypeViewModel()
        {
            AddCommand = new RelayCommand(ExecuteAddCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            FirstPageCommand = new RelayCommand(ExecuteFirstPageCommand);
            PreviousPageCommand = new RelayCommand(ExecutePreviousPageCommand);
            NextPageCommand = new RelayCommand(ExecuteNextPageCommand);
            LastPageCommand = new RelayCommand(ExecuteLastPageCommand);

            db = new StandardType();
            StandardTypeList = new List<StandardTypeModel>();
            ItemsCollection = new ObservableCollection<StandardTypeModel>();
            CurrentModel = new StandardTypeModel();
            // Replaces the empty list created just above with the records from db.Get(null),
            // ordered by name.
            StandardTypeList = db.Get(null).OrderBy(x => x.StandardName).ToList();
            foreach (var item in StandardTypeList)
            {
                // A record counts as synced only when it has a nonzero StandardID and neither
                // IsUpdated nor IsDeleted is 1. A record with StandardID 0 shows as unsynced.
                item.Synced = ((item.StandardID != 0 && item.IsUpdated != 1 && item.IsDeleted != 1) ? true : false);
            }
            // ToList makes a separate list, so adding to OriginalList on save leaves
            // StandardTypeList unchanged.
            OriginalList = StandardTypeList.ToList();
            ApplyPagination();
        }

        private void ExecuteEditCommand(object obj)
        {
            CurrentModel = (StandardTypeModel)obj;
            frmAddUpdateStandardType add = new frmAddUpdateStandardType
            {
                DataContext = this
            };
            // ShowDialog blocks until the form closes. The form works on this view model through
            // its DataContext.
            add.ShowDialog();
        }

        private void ExecuteBackCommand(object obj)
        {
            // Raised with a null sender and null arguments, so listeners get no data from it.
            OnBackPressed?.Invoke(null, null);

        }

        private void ExecuteAddCommand(object obj)
        {
            // A fresh model replaces any record picked earlier by Edit before the form opens.
            CurrentModel = new StandardTypeModel();

            frmAddUpdateStandardType add = new frmAddUpdateStandardType
            {
                DataContext = this
            };
            add.ShowDialog();
        }

        /// <summary>
        /// A name must be entered. When a stored name matches ignoring case, the save is an update
        /// if that row is the current model and it already has a StandardID. It is refused if the
        /// stored row is another one with a StandardID. Otherwise the model is written as it is.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            if (string.IsNullOrEmpty(CurrentModel.StandardName))
            {
                MessageBox.Show("Please Enter Standard Name");
            }
            else
            {
                // Looks up the stored row whose name matches ignoring case. The result is null
                // when none does.
                StandardTypeModel st = GetStandardType(CurrentModel.StandardName);
                if (st != null && st.Id > 0 && CurrentModel.StandardID > 0 && st.Id == CurrentModel.Id)
                {
                    //Update the existing StandardType
                    CurrentModel.Id = st.Id;
                    CurrentModel.StandardID = st.StandardID;
                    // An update records the logged-in user in CreatedBy.
                    CurrentModel.CreatedBy = GetLoginParameter.UserId;
                    CurrentModel.SyncId = st?.SyncId;

                }
                else if (st != null && st.Id > 0 && st.StandardID > 0)
                {
                    //Show Alert that StandardType is already there. No need to add a new one and choose that from the dropdownlist carefully if you want to edit it.

                    frmMessageBox frmMsgBox = new frmMessageBox()
                    {
                        Message = "Standard type ‘" + CurrentModel.StandardName + "’ already exists. Please select it from the dropdown.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = "Cancel"
                    };
                    frmMsgBox.ShowDialog();
                    return;
                }
                // The progress window is shown without blocking so the background task can run.
                // Every outcome below closes it on the UI thread.
                var progressBar = new frmSyncProgress();
                progressBar.Show();

                // Database and sync work runs off the UI thread. Every touch of windows or bound
                // lists goes through Dispatcher.Invoke.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    var result = db.InsertUpdate(CurrentModel);
                    // A positive count from the write is taken as success.
                    if (result > 0)
                    {
                        if (CurrentModel.StandardID == 0)
                        {
                            // A record with no StandardID yet gets one above the current maximum,
                            // for example 42 when the highest is 41. It also gets IsNew and its
                            // local Id as text for SyncId, and is written a second time; that
                            // second result is not added to result.
                            CurrentModel.StandardID = GetStandardTypeIDMax() + 1;
                            CurrentModel.IsNew = true;
                            CurrentModel.SyncId = CurrentModel.Id + "";
                            db.InsertUpdate(CurrentModel);

                        }
                        // Invoke waits for the UI thread, so the list is updated before the
                        // request is built, and CurrentModel is still the saved record inside.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            //UI updates
                            var item = OriginalList.FirstOrDefault(x => x.Id == CurrentModel.Id);
                            // A row with the same local Id is updated in place and marked
                            // unsynced. Otherwise CurrentModel itself is added to the list.
                            if (item != null)
                            {
                                item.StandardName = CurrentModel.StandardName;
                                item.StandardID = CurrentModel.StandardID;
                                item.SyncId = CurrentModel.SyncId;
                                item.Synced = false;
                            }
                            else
                            {
                                CurrentModel.Synced = false;
                                OriginalList.Add(CurrentModel);
                            }
                            ApplyPagination();


                            progressBar.ItemName = CurrentModel.StandardName;
                        });

                        //Prepare Request

                        StandardTypeRequestModel r =
                        CommonMethods.CopyTo<StandardTypeRequestModel>(CurrentModel);
                        r.StandardName = CurrentModel.StandardName;
                        // The request carries the local Id as its SyncId.
                        r.SyncId = CurrentModel.Id;

                        result += db.Sync(new List<StandardTypeRequestModel>() { r });

                        // result adds the write and sync counts. With a write result of 1, the
                        // sync must return at least 1 for the save to count as synced.
                        if (result >= 2)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                var item = OriginalList.FirstOrDefault(x => x.Id == CurrentModel.Id);
                                if (item != null)
                                {
                                    // Marks the saved row synced once the server call counts as
                                    // successful.
                                    item.Synced = true;
                                }

                                progressBar.Close();
                                new Alerts().ShowNotification("New Standard Type Saved and Synced Successfully", true);

                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                new Alerts().ShowNotification("Failed to Sync the Standard Type to Server.", true);

                            });
                        }
                        //Reinitialize the View Model
                        CurrentModel = new StandardTypeModel();
                        OnCompleted?.Invoke(true, null);
                    }
                    else
                    {
                        // On a failed write only the progress window closes and a notice shows.
                        // OnCompleted is not raised, and CurrentModel keeps the entered values.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            //UI updates
                            progressBar.Close();
                            new Alerts().ShowNotification("Failed to Save the record. Please See Exception Logs for recent activity", true);
                        });
                    }
                });
            }
        }

        private int GetStandardTypeIDMax()
        {
            // Returns the highest StandardID from the data layer, which is used to number new
            // records.
            return db.GetMaxStandardTypeID();
        }

        public StandardTypeModel GetStandardType(string standardName)
        {
            // Matches names ignoring case by lowering both the column and the parameter. LIMIT 1
            // with no ORDER BY returns whichever match SQLite reads first.
            string sql = @" 

        SELECT Id, StandardID, CurrentInspection, CreatedBy, SyncId 

        FROM StandardType 

        WHERE LOWER(StandardName) = @StandardName 

        LIMIT 1; 

    ";

            // The connection, command and reader are disposed when the method returns, including a
            // return from inside the read.
            using (var con = new System.Data.SQLite.SQLiteConnection(Classes.Connections.GetSqliteConnection()))
            {
                con.Open();
                using (var cmd = new System.Data.SQLite.SQLiteCommand(sql, con))
                {
                    // standardName must not be null here. ExecuteSaveCommand calls this only after
                    // its empty-name check.
                    cmd.Parameters.AddWithValue("@StandardName", standardName.ToLower());
                    using (var rd = cmd.ExecuteReader())
                    {
                        if (rd.Read())
                        {
                            // A null CurrentInspection reads as false, and a null CreatedBy or
                            // SyncId stays null. Id and StandardID are read without a null check.
                            return new StandardTypeModel
                            {
                                Id = rd.GetInt32(0),
                                StandardID = rd.GetInt32(1),
                                CurrentInspection = !rd.IsDBNull(2) ? rd.GetBoolean(2) : false,
                                CreatedBy = rd.IsDBNull(3) ? null : rd.GetString(3),
                                SyncId = rd.IsDBNull(4) ? null : rd.GetString(4)
                            };
                        }
                    }
                }
            }

            // No matching row gives null, which Save treats as a new name.
            return null;
        }



    }
}
