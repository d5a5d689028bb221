/*
 * Manages saved locations for the current client and rig: it lists them in a filtered, paged grid
 * and adds or links them through a modal form. Records are read from the local SQLite Location
 * table into _originalList, and ApplyPagination filters that list by Keyword and copies one page
 * into ItemsCollection. Changing CurrentPage, PageSize or Keyword reruns the paging. Saving runs
 * on a worker task that writes the rig-location and location records and then tries to sync. It
 * reports back on the UI dispatcher and raises OnCompleted, which closes the dialog opened by
 * ShowAddEditForm.
 */
namespace LiftingGear_Windows.ViewModels
{
    using DORVERIX.Entities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
 
   
    
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using ApiManager.Requests;
    using System.Data;
    using System.Data.SQLite;
    using LiftingGear_Windows.DAL;
    using LiftingGear_Windows.Models;
    using LiftingGear_Windows.Classes;
    using Zentanor.CodeBlocks.SQLiteManager;

    public class LocationViewModel : BaseViewModel
    {
        #region Initializing Variables...
        private ObservableCollection<LocationModel> _itemsCollection;
        private LocationModel _currentModel;
        private InternalRigLocationModel _selectedLocation;
        private bool _isAddNew;
        private int _currentClient = 0;
        private int _currentRig = 0;
        private bool _editMode;
        
        private int _currentPage = 1;
        private int _pageSize = 100; // Default page size
        private int _totalPages = 0;
        private int _totalItems = 0;
        private bool _hasNextPage = false;
        private bool _hasPreviousPage = false;
        private string _keyword;
        /// <summary>
        /// Holds every row from the last LoadData query, so filtering and paging never query the
        /// database again.
        /// </summary>
        private List<LocationModel> _originalList = new List<LocationModel>(); // Store original data for filtering
        #endregion

        #region Initializing Variables...
        public int CurrentClient
        {
            get { return _currentClient; }
            set { SetProperty(ref _currentClient, value); }
        }
        public int CurrentRig
        {
            get { return _currentRig; }
            set { SetProperty(ref _currentRig, value); }
        }
        public bool IsAddNew
        {
            get { return _isAddNew; }
            // IsLocationNameReadOnly is raised only when the value really changes, since it is
            // derived from this flag and has no backing field of its own.
            set { if (SetProperty(ref _isAddNew, value)) { OnPropertyChanged(nameof(IsLocationNameReadOnly)); }; }
        }
        public bool IsLocationNameReadOnly
        {
            get { return !IsAddNew; }
        }
        public bool EditMode
        {
            get { return _editMode; }
            set { SetProperty(ref _editMode, value); }
        }
        /// <summary>
        /// Plain auto property with no change notification. ResetLocationForm replaces the list and
        /// raises the notification by hand.
        /// </summary>
        public List<InternalRigLocationModel> AvailableLocations { get; set; }
        public List<LocationModel> ItemsList { get; set; }
        public List<ClientModel> Clients { get; set; }
        public List<RigModel> Rigs { get; set; }
        public ObservableCollection<LocationModel> ItemsCollection
        {
            get { return _itemsCollection; }
            set { SetProperty(ref _itemsCollection, value); }
        }
        public LocationModel CurrentModel
        {
            get { return _currentModel; }
            set { SetProperty(ref _currentModel, value); }
        }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand BackCommand { get; set; }
        // Pagination commands...
        public ICommand FirstPageCommand { get; private set; }
        public ICommand PreviousPageCommand { get; private set; }
        public ICommand NextPageCommand { get; private set; }
        public ICommand LastPageCommand { get; private set; }

        // Pagination properties...

        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                // Runs the paging only on a real change. ApplyPagination can set this property
                // again to clamp it, which then reruns the paging with the corrected page.
                if (SetProperty(ref _currentPage, value))
                {
                    ApplyPagination();
                }
            }
        }

        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                // Setting CurrentPage to 1 reruns the paging only if the page was not already 1.
                // The explicit call below covers that case.
                if (SetProperty(ref _pageSize, value))
                {
                    // Reset to page 1 when changing page size
                    CurrentPage = 1;
                    ApplyPagination();
                }
            }
        }

        public int TotalPages
        {
            get { return _totalPages; }
            set { SetProperty(ref _totalPages, value); }
        }

        public int TotalItems
        {
            get { return _totalItems; }
            set { SetProperty(ref _totalItems, value); }
        }

        public bool HasNextPage
        {
            get { return _hasNextPage; }
            set { SetProperty(ref _hasNextPage, value); }
        }

        public bool HasPreviousPage
        {
            get { return _hasPreviousPage; }
            set { SetProperty(ref _hasPreviousPage, value); }
        }

        public string Keyword
        {
            get { return _keyword; }
            set
            {
                // The page reset and the paging run on every assignment, even when the keyword is
                // unchanged.
                SetProperty(ref _keyword, value);
                // Reset pagination when filter changes
                CurrentPage = 1;
                ApplyPagination();
            }
        }
        /// <summary>
        /// Ticket counter for SelectedLocation. Each selection and each form reset increments it,
        /// so a callback scheduled by an earlier selection sees a mismatch and does nothing.
        /// </summary>
        private int _nameRefresh = 0;




        #endregion

        public event EventHandler OnCompleted;

        public event EventHandler OnBackPressed;

        public InternalRigLocationModel SelectedLocation
        {
            get { return _selectedLocation; }
            set
            {
                SetProperty(ref _selectedLocation, value);
                // Nothing happens before a model exists. A null selection stores null and leaves
                // the name untouched.
                if (value == null || CurrentModel == null) return;
                // Captures the ticket for this selection, so that the deferred step below can tell
                // whether it is still the latest one.
                var ticket = ++_nameRefresh;
                var isAdd = value.Id == 0;
                // The flag is forced to true and the name is cleared first. Id 0 is the "-- ADD
                // NEW --" entry, which leaves the form in add mode with an empty editable name.
                IsAddNew = true; CurrentModel.LocationName = "";
                if (!isAdd) CurrentModel.LocationName = value.Name ?? "";
                if (isAdd) return;

                // For an existing location, the flag goes back to false on a later dispatcher pass
                // at Background priority. IsLocationNameReadOnly therefore changes twice: first
                // editable, then read-only again. The switch is skipped if another selection or a
                // reset happened in between.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ticket != _nameRefresh) return;
                    IsAddNew = false;
                }),
                System.Windows.Threading.DispatcherPriority.Background);
            }
        }
        /// <summary>
        /// isAddUpdate sets the starting add mode. It is assigned last, after EditMode, so nothing
        /// loaded earlier in the constructor overrides it.
        /// </summary>
        public LocationViewModel(bool isAddUpdate = false)
        {
            ItemsList = new List<LocationModel>();
            ItemsCollection = new ObservableCollection<LocationModel>();
            Clients = new List<ClientModel>();
            Rigs = new List<RigModel>();
            CurrentModel = new LocationModel();
            AvailableLocations = new List<InternalRigLocationModel>();
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            FirstPageCommand = new RelayCommand(ExecuteFirstPageCommand);
            PreviousPageCommand = new RelayCommand(ExecutePreviousPageCommand);
            NextPageCommand = new RelayCommand(ExecuteNextPageCommand);
            LastPageCommand = new RelayCommand(ExecuteLastPageCommand);

            Clients = new LiftingGear_Windows.DAL.Clients().Get(null);
            Rigs = new LiftingGear_Windows.DAL.Rigs().Get(null);
            // Client and rig are taken from the shared fetch parameters when the view model is
            // built. Later saves stamp these values on the record.
            CurrentClient = FetchDataParam.clientId;
            CurrentRig = FetchDataParam.rigId;
            // Sentinel entry with Id 0 at the top of the list. SelectedLocation and
            // ResetLocationForm treat Id 0 as "add a new location".
            AvailableLocations.Add(new InternalRigLocationModel() { Name = "-- ADD NEW --", Id = 0 });
            var available = new LiftingGear_Windows.DAL.Locations().GetAvailable();
            AvailableLocations.AddRange(available);
            LoadData();
            EditMode = false;
            IsAddNew = isAddUpdate;
        }

        // Pagination execute methods...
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
            // TotalPages is 0 when no rows match, so the next and last commands do nothing then.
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
            // When no rows were loaded, nothing below runs, so the totals and ItemsCollection keep
            // their previous values.
            if (_originalList != null && _originalList.Any())
            {
                // Apply keyword filter first...
                var filteredList = string.IsNullOrEmpty(Keyword)
                ? _originalList
                : _originalList.Where(x => (x?.LocationName ?? string.Empty)
                               .ToLower()
                               .Contains(Keyword.ToLower())
                         ).ToList();

                // Calculate total pages based on filtered results... 
                TotalItems = filteredList.Count;
                // Example: 250 matching rows at 100 per page give Ceiling(2.5) = 3 pages. Zero
                // rows give 0 pages.
                TotalPages = (int)Math.Ceiling((double)TotalItems / PageSize);

                // Ensure current page is within bounds...
                if (CurrentPage > TotalPages && TotalPages > 0)
                    CurrentPage = TotalPages;
                else if (CurrentPage < 1 && TotalPages > 0)
                    CurrentPage = 1;

                // Update navigation properties...
                HasPreviousPage = CurrentPage > 1;
                HasNextPage = CurrentPage < TotalPages;

                // Apply pagination...
                int skip = (CurrentPage - 1) * PageSize;
                // Example: page 3 with PageSize 100 skips 200 rows and takes the last 50 of 250.
                var paginatedItems = filteredList
                   .Skip(skip)
                   .Take(PageSize)
                   .ToList();

                // Update ItemsList...
                ItemsList = paginatedItems;

                // Clear and repopulate ItemsCollection for display in DataGrid...
                ItemsCollection.Clear();
                foreach (var item in paginatedItems)
                {
                    ItemsCollection.Add(item);
                }
            }
        }

        /// <summary>
        /// The Keyword setter never calls this, so the keyword branch only applies when a keyword
        /// is already set at reload time.
        /// </summary>
        private void LoadData()
        {
            if (string.IsNullOrEmpty(Keyword))
                _originalList = SQLite.GetAll<LocationModel>("Locations", "SELECT * FROM LOCATION order by locationname");
            else
                _originalList = SQLite.GetAll<LocationModel>("Locations", $"SELECT * FROM LOCATION WHERE LocationName like '%{Keyword.Replace("'", "''")}%' order by locationname");

            ApplyPagination();
        }

        #region Command To Execute...

        private void ExecuteEditCommand(object obj)
        {
            // The command parameter must be a LocationModel row. The cast throws on any other
            // type.
            CurrentModel = (LocationModel)obj;
            IsAddNew = false;
            ShowAddEditForm();
        }

        private void ExecuteAddCommand(object obj)
        {
            CurrentModel = new LocationModel();
            IsAddNew = true;
            ShowAddEditForm();
        }

        /// <summary>
        /// Opens the form on this view model and closes it when the save reports back, as the popup
        /// callers do.
        /// </summary>
        private void ShowAddEditForm()
        {
            var form = new LiftingGear_Windows.Views.frmAddEditLocation { DataContext = this };
            EventHandler close = (s, e) => form.Dispatcher.Invoke(form.Close);
            OnCompleted += close;
            form.ShowDialog();
            OnCompleted -= close;
        }

        private void ExecuteSaveCommand(object obj)
        {
            // Link mode needs a picked location with a name. Add mode needs a typed name.
            if (IsAddNew == false)
            {
                if (SelectedLocation == null || string.IsNullOrEmpty(SelectedLocation.Name))
                {
                    var pleaseEnterLocationMessageBox = new LiftingGear_Windows.Views.frmMessageBox()
                    {
                        Message = "Please select a location before proceeding.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = "Cancel"
                    };
                    pleaseEnterLocationMessageBox.ShowDialog();
                    return;
                }
            }
            else
            {
                if (CurrentModel == null || string.IsNullOrEmpty(CurrentModel.LocationName))
                {
                    var pleaseEnterLocationMessageBox = new LiftingGear_Windows.Views.frmMessageBox()
                    {
                        Message = "Please Enter a location before proceeding.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = "Cancel"
                    };
                    pleaseEnterLocationMessageBox.ShowDialog();
                    return;
                }
            }
            
            // The duplicate check uses CurrentModel.LocationName in both modes. In link mode the
            // SelectedLocation setter has already filled it with the picked location's name.
            bool isLocationExist = CheckIfLocationExists(CurrentModel.LocationName);
            if (isLocationExist)
            {
                var messageBox = new LiftingGear_Windows.Views.frmMessageBox()
                {
                    Message = "This Location is already exist, please try other location",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                };
                messageBox.ShowDialog();
            }
            else
            {
                var progressBar = new LiftingGear_Windows.Views.frmSyncProgress();
                progressBar.Show();
                // The database and sync work runs off the UI thread. Every window is shown or
                // closed through Application.Current.Dispatcher, and the progress window stays
                // open until one of those callbacks closes it.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                    var location = new InternalRigLocationModel();
                    // In add mode a new rig-location record is written first, and its LocalId is
                    // read back into both id fields of the location. In link mode both ids come
                    // from the picked entry.
                    if (IsAddNew)
                    {
                        location.Name = CurrentModel.LocationName;
                        var resultInner = new LiftingGear_Windows.DAL.InternalRigLocation().InsertUpdate(location);
                        CurrentModel.InternalRigLocationId = location.LocalId;
                        CurrentModel.LocalInternalLocationId = location.LocalId;
                    }
                    else
                    {
                        CurrentModel.InternalRigLocationId = SelectedLocation.Id;
                        CurrentModel.LocalInternalLocationId = SelectedLocation.LocalId;
                    }
                    CurrentModel.ClientId = CurrentClient;
                    CurrentModel.RigId = CurrentRig;
                    var result = new LiftingGear_Windows.DAL.Locations().InsertUpdate(CurrentModel);
                    // A result above zero means the local write succeeded. Only then is a sync
                    // attempted.
                    if (result > 0)
                    {
                        var syncObjectLocation = IsAddNew ? location : SelectedLocation;
                        syncObjectLocation.RigId = FetchDataParam.rigId;
                        // SyncId is the local id as text. RigId comes from FetchDataParam rather
                        // than CurrentRig.
                        syncObjectLocation.SyncId = syncObjectLocation.LocalId.ToString();
                        var syncModel = new LocationRequestModel();
                        syncModel.InternalRigLocationList = new List<InternalRigLocationModel>();
                        syncModel.InternalRigLocationList.Add(syncObjectLocation);
                        var response = new LiftingGear_Windows.DAL.InternalRigLocation().Sync(syncModel);
                        if (response >= 1)
                        {
                            // After a successful sync, the local table is cleared and refilled
                            // from the server with up to 10000 rows for the rig. An empty or null
                            // reply leaves the local rows as they are.
                            var locations = new LiftingGear_Windows.DAL.Locations().Fetch(FetchDataParam.rigId, 1, 10000);
                            if (locations?.LocationList?.Count > 0)
                            {
                                new LiftingGear_Windows.DAL.Locations().Clear();
                                new LiftingGear_Windows.DAL.Locations().BulkInsertUpdate(locations.LocationList);
                            }
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                progressBar.Close();
                                var messageBox = new LiftingGear_Windows.Views.frmMessageBox()
                                {
                                    Message = "Location Saved and Synced Successfully",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };
                                messageBox.ShowDialog();
                            }));
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                progressBar.Close();
                                var messageBox = new LiftingGear_Windows.Views.frmMessageBox()
                                {
                                    Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok, Got It",
                                    CancelText = "Cancel"
                                };
                                messageBox.ShowDialog();
                            }));
                        }
                        // The list is reloaded before the form is reset, so the saved row is
                        // already in the grid when the fields clear.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            LoadData();
                            // Reset form after successful save...
                            ResetLocationForm();
                        }));
                        // The sender carries the outcome (true or false), and the event is raised
                        // on the worker thread, so handlers must marshal any UI work.
                        OnCompleted?.Invoke(true, null);
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            progressBar.Close();
                            var messageBox = new LiftingGear_Windows.Views.frmMessageBox()
                            {
                                Message = "Location Not Saved Properly. Try Again Later",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            };
                            messageBox.ShowDialog();
                        }));
                        OnCompleted?.Invoke(false, null);
                    }
                    }
                    catch (Exception)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // An exception can occur after the progress window was already closed
                            // on the success path, so it is closed only if still visible.
                            if (progressBar.IsVisible) progressBar.Close();
                            var messageBox = new LiftingGear_Windows.Views.frmMessageBox()
                            {
                                Message = "Location Not Saved Properly. Try Again Later",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            };
                            messageBox.ShowDialog();
                        }));
                        OnCompleted?.Invoke(false, null);
                    }
                });
            }
        }

        /// <summary>
        /// Counts rows whose lower-cased name equals the lower-cased input, so "Deck" and "DECK"
        /// count as the same location. Opens its own connection for each call.
        /// </summary>
        public bool CheckIfLocationExists(string locationName)
        {
            var sql = @" 
        SELECT COUNT(1) 
        FROM Location 
        WHERE LOWER(LocationName) = @LocationName ";
            using (var cn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                cn.Open();
                using (var cmd = new SQLiteCommand(sql, cn))
                {
                    cmd.Parameters.AddWithValue("@LocationName", locationName.ToLower());
                    return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
        }

        private void ResetLocationForm()
        {
            // Clear all form fields...
            CurrentModel = new LocationModel();
            // The backing field is written directly and the change is raised by hand, which skips
            // the setter's name filling and deferred callback.
            _selectedLocation = null;
            OnPropertyChanged(nameof(SelectedLocation));
            
            IsAddNew = false;

            // Any callback still queued from an earlier selection now sees a different ticket and
            // leaves IsAddNew alone.
            _nameRefresh++; // invalidate any scheduled callbacks...

            // Reload available locations (exclude already added ones)
            var availableLocations = new List<InternalRigLocationModel>
            { new InternalRigLocationModel { Name = "-- ADD NEW --", Id = 0 }
            };
            // If repository returns null, use an empty list...
            availableLocations.AddRange(new LiftingGear_Windows.DAL.Locations().GetAvailable() ?? new List<InternalRigLocationModel>());
            // A new list is assigned and the change is raised here because the property setter
            // sends no notification.
            AvailableLocations = availableLocations;
            OnPropertyChanged(nameof(AvailableLocations));            
        }

        private void ExecuteBackCommand(object obj)
        {
            // Raised with null sender and null arguments. Subscribers get no context from them.
            this.OnBackPressed?.Invoke(null, null);
        }

       
        #endregion
    }

    public class LocationDataModel
    {
        public int LocationId { get; set; }
    }
}
