/*
 * Provides the list, filter, paging and add/edit/copy/delete logic for UTM inspection records in
 * the selected categories, backed by local SQLite tables and a DAL that saves and syncs records.
 * The constructor loads lookup lists and then calls LoadData, which queries rows on a worker task,
 * attaches item type names, applies the Keyword filter and pages the result 50 at a time.
 * OriginalList holds every row that survived filtering, and ItemsCollection holds what the view
 * shows: the current page, or the rows of one item type. Commands put the chosen row in
 * CurrentModel and raise OnAddEditPressed so the host can open the editor. Saving raises
 * OnCompleted, whose handler reloads the data and raises OnBackPressed.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Zentanor.CodeBlocks.SQLiteManager;
using System.Data.SQLite;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// Every background step (loading, paging, saving, deleting) changes bound collections and
    /// shows message boxes only through Application.Current.Dispatcher, because the view binds to
    /// these members.
    /// </summary>
    public class UTMInspectionViewModel : BaseViewModel, IDisposable
    {
        private bool _enableDraft;
        bool _showLoader;
        string _message;
        /// <summary>
        /// Backs ItemsCollection. LoadData and the paging methods replace the instance rather than
        /// only clearing it, so the view rebinds through the property change.
        /// </summary>
        ObservableCollection<UTMInspDataModel> _utmItemCollection;
        string _formTitle;
        /// <summary>
        /// Result of the Pagination helpers. Its Index, TotalPages, FirstIndex and LastIndex are
        /// copied into the flat bound properties after each load or page move.
        /// </summary>
        PagedData _currentPage;
        /// <summary>
        /// Backs OriginalList: every row that passed the query and the Keyword filter, across all
        /// pages. Paging and the SelectedItemType filter both read it.
        /// </summary>
        List<UTMInspDataModel> _originalList;
        int _firstIndex;
        int _lastIndex;
        int _totalRecordss;
        int _pageIndex;
        int _totalPages;
        int _selectedTabIndex;
        bool _isItemSaved;
        PhotosDataModel _photos;
        private ItemTypeModel _selectedItemType;
        private string _keyword;
        private List<string> _representative;
        /// <summary>
        /// Set to true by the view and edit commands. Add and copy leave it as it was.
        /// </summary>
        public bool IsEditing { get; set; }
        public bool EnableDraft
        {
            get => _enableDraft; set => SetProperty(ref _enableDraft, value);
        }
        public int FirstIndex
        {
            get => _firstIndex; set => SetProperty(ref _firstIndex, value);
        }
        public int LastIndex
        {
            get => _lastIndex; set => SetProperty(ref _lastIndex, value);
        }
        public int TotalRecords
        {
            get => _totalRecordss; set => SetProperty(ref _totalRecordss, value);
        }
        public int PageIndex
        {
            get => _pageIndex; set => SetProperty(ref _pageIndex, value);
        }
        public int TotalPages
        {
            get => _totalPages; set => SetProperty(ref _totalPages, value);
        }
        public bool IsItemSaved
        {
            get => _isItemSaved; set => SetProperty(ref _isItemSaved, value);
        }
        public string FormTitle
        {
            get => _formTitle; set => SetProperty(ref _formTitle, value);
        }
        public bool ShowLoader
        {
            get => _showLoader; set => SetProperty(ref _showLoader, value);
        }
        public string Message
        {
            get => _message; set => SetProperty(ref _message, value);
        }
        public List<ItemTypeModel> ItemTypes { get; set; }
        public List<StandardTypeModel> StandardTypes { get; set; }
        public List<InspectorModel> Inspectors { get; set; }
        public List<CategoryModel> SelectedCategories { get; set; }
        public List<SubCategoryModel> SubCategories { get; set; }
        public List<UTMInspectionModel> ItemsList { get; set; }
        public List<UTMInspDataModel> OriginalList
        {
            get => _originalList; set => SetProperty(ref _originalList, value);
        }
        public ObservableCollection<UTMInspDataModel> ItemsCollection
        {
            get => _utmItemCollection; set => SetProperty(ref _utmItemCollection, value);
        }
        /// <summary>
        /// The record the editor works on. Edit, view and delete point it at the row the caller
        /// passed, copy points it at a shallow copy, and add and a successful sync point it at a
        /// fresh instance.
        /// </summary>
        public UTMInspDataModel CurrentModel { get; set; }
        public PagedData CurrentPage
        {
            get => _currentPage; set => SetProperty(ref _currentPage, value);
        }
        public PhotosDataModel Photos
        {
            get => _photos; set => SetProperty(ref _photos, value);
        }

        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand ViewCommand { get; private set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand CopyCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand AddExport { get; set; }
        public ICommand Addpdf { get; set; }
        public ICommand Docketpdf { get; set; }

        public ICommand FirstPageCommand { get; set; }
        public ICommand PreviousPageCommand { get; set; }
        public ICommand NextPageCommand { get; set; }
        public ICommand LastPageCommand { get; set; }

        /// <summary>
        /// These events carry no data. Most pass this as sender, but OnItemSynced passes the saved
        /// request and OnCompleted passes the reset CurrentModel.
        /// </summary>
        public event EventHandler OnBackPressed;
        public event EventHandler OnAddEditPressed;
        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;
        public event EventHandler OnCompleted;
        public event EventHandler GotoChecklist;

        /// <summary>
        /// When greater than zero, LoadData's default query is limited to this one subcategory
        /// instead of all subcategories of the selected categories.
        /// </summary>
        public int SelectedSubCategory { get; set; }
        public ItemTypeModel SelectedItemType
        {
            get => _selectedItemType;
            set
            {
                // Every set rebuilds ItemsCollection from OriginalList, not from the current page.
                // A chosen type can therefore show rows from any page, and the paging labels are
                // not updated.
                SetProperty(ref _selectedItemType, value);
                ItemsCollection.Clear();
                // A null type and a type whose ItemTypeID is 0 both mean "all types", so both copy
                // the whole of OriginalList back.
                if (_selectedItemType == null)
                {
                    foreach (var x in OriginalList)
                    {
                        ItemsCollection.Add(x);
                    }
                    return;
                }
                if(_selectedItemType.ItemTypeID == 0)
                {
                    foreach (var x in OriginalList)
                    {
                        ItemsCollection.Add(x);
                    }
                    return;
                }
                // For example, ItemTypeID 4 keeps only the rows whose ItemtypeId is 4. The
                // matching is on the numeric id, not on the name.
                var list = OriginalList.Where(x => x.ItemtypeId == _selectedItemType.ItemTypeID).ToList();
                foreach (var x in list)
                {
                    ItemsCollection.Add(x);
                }
            }
        }

        public string Keyword
        {
            get => _keyword;
            set
            {
                // The value is stored before reloading because LoadData reads Keyword itself when
                // it filters.
                SetProperty(ref _keyword, value);
                ItemsCollection.Clear();
                // Both branches call LoadData with the default query. An empty or whitespace
                // Keyword yields the unfiltered list because LoadData skips filtering when Keyword
                // is empty.
                if (string.IsNullOrWhiteSpace(value))
                {
                    LoadData("");
                }
                else
                {
                    LoadData("");
                }
            }
        }

        public List<string> Representative
        {
            get => _representative;
            set => SetProperty(ref _representative, value);
        }

        /// <summary>
        /// Expects at least one category in cats: with an empty list, FirstOrDefault returns null
        /// and reading CategoryName throws.
        /// </summary>
        public UTMInspectionViewModel(List<CategoryModel> cats)
        {
            // Initialization

            {
                IsEditing = false;
                Photos = new PhotosDataModel();
                StandardTypes = new List<StandardTypeModel>();
                Inspectors = new List<InspectorModel>();
                ItemTypes = new List<ItemTypeModel>();
                ItemsList = new List<UTMInspectionModel>();
                ItemsCollection = new ObservableCollection<UTMInspDataModel>();
                OriginalList = new List<UTMInspDataModel>();
                CurrentModel = new UTMInspDataModel();
                SubCategories = new List<SubCategoryModel>();
                SelectedCategories = cats;

                // Five or more categories get a generic title. With one to four, the first
                // category's name is shown in upper case.
                if (SelectedCategories.Count > 4)
                    FormTitle = "Inspection Items";
                else
                    FormTitle = SelectedCategories.FirstOrDefault().CategoryName.ToUpper();

                // Subscribed here so that OnCompleted, raised after a save without a null check,
                // always has this handler: it reloads the list and raises OnBackPressed.
                OnCompleted += UTMViewModel_OnCompleted;

                AddCommand = new RelayCommand(ExecuteAddCommand);
                EditCommand = new RelayCommand(ExecuteEditCommand);
                SaveCommand = new RelayCommand(ExecuteSaveCommand);
                BackCommand = new RelayCommand(ExecuteBackCommand);
                ViewCommand = new RelayCommand(ExecuteViewCommand);
                DeleteCommand = new RelayCommand(ExecuteDeleteCommand);
                CopyCommand = new RelayCommand(ExecuteCopyCommand);
                RefreshCommand = new RelayCommand(ExecuteRefreshCommand);
                FirstPageCommand = new RelayCommand(MoveToFirstPage);
                PreviousPageCommand = new RelayCommand(MoveToPreviousPage);
                NextPageCommand = new RelayCommand(MoveToNextPage);
                LastPageCommand = new RelayCommand(MoveToLastPage);

                StandardTypes = new StandardType().Get();
                // Inspectors are sorted by name and then cut down to those linked to the current
                // job number by the JobInspector rows.
                Inspectors = new Inspector().Get().OrderBy(x => x.InspectorName).ToList();
                var jitems = new JobInspector().Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo });
                var jins = jitems.Select(x => x.InspectorId).ToList();
                Inspectors = Inspectors.Where(i => jins.Contains(i.InspectorId)).ToList();
                // OriginalList is still empty here, so whatever ItemTypeID the new instance has,
                // the setter leaves ItemsCollection empty. It mainly gives SelectedItemType a
                // non-null starting value.
                SelectedItemType = new ItemTypeModel();

                // Builds a comma list of category ids for the IN clauses below. Categories 2 and 5
                // give "2,5", so the query reads "categoryid in (2,5)".
                string ids = string.Join(",", SelectedCategories.Select(k => k.CategoryId).ToList());
                SubCategories = SQLite.GetAll<SubCategoryModel>("", $"select * from subcategory where categoryid in ({ids}) order by name");

                // Item types are limited to those linked to any selected category through the
                // itemtypecategory table.
                var itemTypes = SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({ids})) order by name");
                ItemTypes.AddRange(itemTypes);
            }

            // Load Data

            LoadData();
            // This runs synchronously while LoadData's query is still running on its worker task.
            // SubCategories must already be filled above, because LoadData's default query is
            // built from it.
            LoadRepresentatives();
        }

        /// <summary>
        /// An empty query builds the default one from the selected categories and subcategories.
        /// Any other text is run as the full SQL statement, and the Keyword filter and paging still
        /// apply to its rows.
        /// </summary>
        private void LoadData(string query = "")
        {
            // The loader flag and the text are set, and the lists are replaced, on the calling
            // thread, so the view empties and shows the loader before the worker starts.
            ShowLoader = true;
            Message = "Please wait while the system is loading data...";
            ItemsList = new List<UTMInspectionModel>();
            ItemsCollection = new ObservableCollection<UTMInspDataModel>();
            OriginalList = new List<UTMInspDataModel>();

            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (string.IsNullOrEmpty(query))
                    {
                        // Base query for searching multiple subcategories
                        if (SelectedCategories == null || SelectedCategories.Count == 0)
                            throw new Exception("No categories selected.");

                        // Collects the ids of the SubCategories rows whose CategoryId is among the
                        // selected categories. A null SubCategories gives an empty list, which the
                        // check below turns into an error message.
                        List<int> FindSubCategoryIdsByCategoryIds = SubCategories?.Where(x => SelectedCategories.Select(k => k.CategoryId).Contains(x.CategoryId))?.Select(y => y.Id)?.ToList() ?? new List<int>();
                        // A chosen subcategory 7 gives "(7)", so the query reads "IN ((7))".
                        // Otherwise subcategories 3 and 8 give "3,8", so it reads "IN (3,8)".
                        string subCategoryIds = SelectedSubCategory > 0
                            ? $"({SelectedSubCategory})"
                            : string.Join(",", FindSubCategoryIdsByCategoryIds);

                        if (string.IsNullOrEmpty(subCategoryIds))
                            throw new Exception("No subcategories found.");

                        // Soft-deleted rows are excluded, and the newest records come first.
                        query = $"SELECT * FROM UTM_Item_Inspections WHERE SUBCATEGORYID IN ({subCategoryIds}) AND ISDELETED = 0 ORDER BY createdon DESC";

                    }

                    var resultList = SQLite.GetAll<UTMInspDataModel>("", query);

                    // Fetch Itemtype Name
                    foreach (var item in resultList)
                    {
                        // Runs one GetItemTypeNameById lookup, each with its own connection, for
                        // every row. A missing type leaves ItemTypeName null.
                        item.ItemTypeName = GetItemTypeNameById(item.ItemtypeId);
                    }

                    // Apply dynamic filtering if Keyword is specified
                    if (!string.IsNullOrEmpty(Keyword))
                    {
                        // This is a case-insensitive substring match over seven text fields. A
                        // null field gives a null comparison, which is false, so it never matches.
                        // For example, Keyword "ab" matches SerialNumber "XAB-1".
                        resultList = resultList.Where(item =>
                            (item.SerialNumber?.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                            (item.ItemTypeName?.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                            (item.OrgThk?.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                            (item.RuleThk?.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                            (item.MaxAllowDim?.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                            (item.GaugedPort?.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                            (item.DimPort?.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                            )
                            .ToList();
                    }


                    // The filtered rows are split into pages of 50, and the first page is returned
                    // in UTMData.
                    var paginatedData = Pagination.UTMPaginate(resultList, 50);

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ItemsCollection.Clear();
                        foreach (var item in paginatedData.UTMData)
                        {
                            ItemsCollection.Add(item);
                        }

                        // OriginalList keeps all filtered rows, so TotalRecords counts them all.
                        // For example, 120 rows give TotalRecords 120 while ItemsCollection holds
                        // only the first page's rows.
                        OriginalList = resultList;
                        CurrentPage = paginatedData;
                        FirstIndex = CurrentPage.FirstIndex;
                        LastIndex = CurrentPage.LastIndex;
                        TotalRecords = OriginalList.Count;
                        PageIndex = CurrentPage.Index;
                        TotalPages = CurrentPage.TotalPages;
                        ShowLoader = false;
                    });
                }
                catch (Exception ex)
                {
                    // On failure the emptied collection stays in place and Message, which also
                    // serves as the loader text, shows the error.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ShowLoader = false;
                        Message = $"An error occurred while loading data: {ex.Message}";
                    });
                }
            });
        }


        /// <summary>
        /// The result always holds both "TRUE" and "FALSE". The order is TRUE then FALSE unless the
        /// table holds only "FALSE" values, which gives FALSE then TRUE.
        /// </summary>
        private void LoadRepresentatives()
        {
            Representative = new List<string>();
            var reps = SQLite.GetDistinct($"SELECT DISTINCT Representative FROM UTM_Item_Inspections WHERE Representative != ''");
            if (reps.Contains("TRUE"))
                Representative.Add("TRUE");
            if (reps.Contains("FALSE"))
                Representative.Add("FALSE");

            if (!Representative.Contains("TRUE"))
                Representative.Add("TRUE");
            if (!Representative.Contains("FALSE"))
                Representative.Add("FALSE");
        }


        /// <summary>
        /// Returns null when no row matches or when the query throws. The error only goes to the
        /// console, so callers cannot tell the two cases apart.
        /// </summary>
        public string GetItemTypeNameById(int itemTypeId)
        {
            string itemTypeName = null;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(Classes.Connections.GetSqliteConnection()))
                {
                    conn.Open();

                    string query;
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        // An id of 0 is matched against the Id column. Any other value is matched
                        // against ItemTypeID.
                        if(itemTypeId == 0)
                        {
                            query = "SELECT Name FROM ItemType WHERE Id = @Id";
                            cmd.CommandText = query;
                            cmd.Parameters.AddWithValue("@Id", itemTypeId);
                        }
                        else
                        {
                            query = "SELECT Name FROM ItemType WHERE ItemTypeID = @ItemtypeId";
                            cmd.CommandText = query;
                            cmd.Parameters.AddWithValue("@ItemtypeId", itemTypeId);
                        }
                        
                        var result = cmd.ExecuteScalar();
                        if (result != null)
                        {
                            itemTypeName = result.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error fetching ItemTypeName: " + ex.Message);
            }

            return itemTypeName;
        }


        /// <summary>
        /// Returns without saving on the first missing value. Only when every check passes does it
        /// save locally and then try to sync, both on a worker task.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            var dal = new UTMInspectionDAL();
            CurrentModel.Validate(true);
            
           
            if (SelectedItemType != null)
            {
                // Uses ItemTypeID when it is non-zero and falls back to Id. The name found is
                // stored on CurrentModel before the checks below run.
                CurrentModel.ItemTypeName = GetItemTypeNameById(SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id);
            }
            else
            {
                var confirmation1 = new frmMessageBox()
                {
                    Message = "Please Enter Structural Component",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = "Cancel"
                };
                confirmation1.ShowDialog();
                return;
            }
            


            // The checks run in a fixed order, and only the first empty field is reported per
            // click. The user must press save again after each correction.
            if (CurrentModel.InspectorId == 0)
            {
                var confirmation1 = new frmMessageBox()
                {
                    Message = "Please Select Inspector",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = "Cancel"
                };
                confirmation1.ShowDialog();
            }
            else if (string.IsNullOrEmpty(CurrentModel.SerialNumber))
            {
                var confirmation1 = new frmMessageBox()
                { Message = "Please Enter Point Id", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                confirmation1.ShowDialog();
            }
            else if (string.IsNullOrEmpty(CurrentModel.Representative))
            {
                var confirmation1 = new frmMessageBox()
                { Message = "Please Enter Representative", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                confirmation1.ShowDialog();
            }
            else if (string.IsNullOrEmpty(CurrentModel.MaxAllowDim))
            {
                var confirmation1 = new frmMessageBox()
                { Message = "Please Enter MaxAllowDim", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                confirmation1.ShowDialog();
            }
            else if (string.IsNullOrEmpty(CurrentModel.OrgThk))
            {
                var confirmation1 = new frmMessageBox()
                { Message = "Please Enter OrgThk", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                confirmation1.ShowDialog();
            }
            else if (string.IsNullOrEmpty(CurrentModel.RuleThk))
            {
                var confirmation1 = new frmMessageBox()
                { Message = "Please Enter RuleThk", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                confirmation1.ShowDialog();
            }
            else if (string.IsNullOrEmpty(CurrentModel.GaugedStarboard))
            {
                var confirmation1 = new frmMessageBox()
                { Message = "Please Enter GaugedStarboard", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                confirmation1.ShowDialog();
            }
            else if (string.IsNullOrEmpty(CurrentModel.GaugedPort))
            {
                var confirmation1 = new frmMessageBox()
                { Message = "Please Enter GaugedPort", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                confirmation1.ShowDialog();
            }
            else if (string.IsNullOrEmpty(CurrentModel.DimPort))
            {
                var confirmation1 = new frmMessageBox()
                { Message = "Please Enter DimPort", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                confirmation1.ShowDialog();
            }
            else if (string.IsNullOrEmpty(CurrentModel.DimPortPct))
            {
                var confirmation1 = new frmMessageBox()
                { Message = "Please Enter Dim Port Pct", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                confirmation1.ShowDialog();
            }
            else if (string.IsNullOrEmpty(CurrentModel.DimStarboardPct))
            {
                var confirmation1 = new frmMessageBox()
                { Message = "Please Enter Dim Starboard Pct", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                confirmation1.ShowDialog();
            }
            else if (string.IsNullOrEmpty(CurrentModel.DimStarboard))
            {
                var confirmation1 = new frmMessageBox()
                { Message = "Please Enter DimStarboard", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                confirmation1.ShowDialog();
            }

            else
            {
                if (CurrentModel != null)
                {

                    var fetchData = new FetchDataDetailsSession().GetDetail();
                    var progressBar = new frmSyncProgress();
                    progressBar.Show();
                    // The editor model is mapped onto the DAL model. SyncId carries UTMId as text,
                    // so a new record with UTMId 0 syncs with "0".
                    var request = CurrentModel.CopyTo<UTMInspectionModel>();
                    request.SyncId = CurrentModel.UTMId.ToString();
                    // The progress window stays open while the worker saves. Every branch below
                    // closes it on the UI thread.
                    Task.Factory.StartNew(() =>
                    {
                        // A result greater than zero means the local insert or update succeeded.
                        // Zero or less goes straight to the failure message.
                        int result = new UTMInspectionDAL().InsertUpdate(request);
                        if (result > 0)
                        {
                            // Raised on the worker thread, so handlers that touch the UI must
                            // marshal to it themselves.
                            OnItemSaved?.Invoke(this, null);
                            // The sync count is added to the local count. Local 1 plus sync 1
                            // gives 2, which means synced; a failed sync (0) leaves 1, which takes
                            // the offline branch.
                            result += new UTMInspectionDAL().Sync(new List<UTMInspectionModel> { request }, false);

                            if (result >= 2)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();
                                    // CurrentModel is reset before OnCompleted, so that event's
                                    // sender is the blank model. The handler reloads the list and
                                    // raises OnBackPressed.
                                    CurrentModel = new UTMInspDataModel();
                                    OnItemSynced?.Invoke(request, null);
                                    var confirmation1 = new frmMessageBox()
                                    { Message = "UTM Inspection Saved and Synced Successfully", BoxTitle = "Inspection Management System", SubmitText = "Ok" };
                                    confirmation1.ShowDialog();
                                    OnCompleted.Invoke(CurrentModel, null);
                                });
                            }
                            else
                            {
                                // The record is kept locally, and the flow still raises
                                // OnCompleted, so the list reloads just as it does after a
                                // successful sync.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();
                                    var confirmation1 = new frmMessageBox()
                                    { Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.", BoxTitle = "Inspection Management System", SubmitText = "Ok" };
                                    confirmation1.ShowDialog();
                                    OnCompleted.Invoke(CurrentModel, null);
                                });
                            }
                        }
                        else
                        {
                            // When the local save fails, CurrentModel is kept and OnCompleted is
                            // not raised, so the editor stays open for another try.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                var confirmation1 = new frmMessageBox()
                                { Message = "Process Failed. Try Again Later", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                                confirmation1.ShowDialog();
                            });
                        }
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var confirmation1 = new frmMessageBox()
                        { Message = "Please fill in the required fields first.", BoxTitle = "Inspection Management System", SubmitText = "Ok" };
                        confirmation1.ShowDialog();
                    });
                }
            }
        }

        private void ExecuteBackCommand(object obj)
        {
            // Reloads before raising OnBackPressed, so the list the user returns to includes any
            // changes made in the editor.
            LoadData();
            OnBackPressed?.Invoke(this, null);
        }

        private void ExecuteRefreshCommand(object obj)
        {
            LoadData();
        }

        /// <summary>
        /// Asks for confirmation, deletes locally, then tries to sync the deletion. A failed sync
        /// still counts as a local delete, and the row is removed from the view.
        /// </summary>
        private void ExecuteDeleteCommand(object obj)
        {
            if (obj == null) return;
            var confirmation = new frmMessageBox()
            { Message = "Sure to Delete this Item?", BoxTitle = "Inspection Management System - CONFIRMATION", SubmitText = "Yes, Delete This", CancelText = "No, Keep This" };
            confirmation.ShowDialog();
            if (!confirmation.OkClicked) return;

            // CurrentModel is set here so that the later removal from ItemsCollection targets the
            // same row object.
            CurrentModel = (UTMInspDataModel)obj;
            var model = CurrentModel.CopyTo<UTMInspectionModel>();
            var progressBar = new frmProgressBar();
            progressBar.IsIndeterminate = true;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                int local = new UTMInspectionDAL().Delete(model);
                if (local > 0)
                {
                    DeletedItem di = new DeletedItem();
                    // The server-side delete is keyed by UTMInspectId, not by UTMId.
                    di.Id = model.UTMInspectId;

                    int online = new UTMInspectionDAL().SyncDelete(new List<DeletedItem> { di });
                    if (online > 0)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            // RefreshCommand runs ExecuteRefreshCommand, which ignores its
                            // argument and reloads the data on its own task.
                            RefreshCommand.Execute(di);
                            var confirmation1 = new frmMessageBox()
                            { Message = "Item Deleted and Synced Successfully.", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "" };
                            confirmation1.ShowDialog();
                        });

                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            var confirmation1 = new frmMessageBox()
                            { Message = "Record deleted locally.\n Please sync changes to the server when an internet connection is available.", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" };
                            confirmation1.ShowDialog();
                        });

                    }
                    // Runs after either sync outcome and removes the deleted row from whatever
                    // collection ItemsCollection refers to at that moment.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ItemsCollection.Remove(CurrentModel);
                    });
                }
                else
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        var confirmation1 = new frmMessageBox()
                        { Message = "Process Failed. Try Again Later", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                        confirmation1.ShowDialog();
                    });

            });
        }

        private void ExecuteCopyCommand(object obj)
        {
            if (obj == null) return;
            // The copy becomes a new record: both ids are reset to 0 and the point id is cleared,
            // so the user must type a new SerialNumber before the save checks pass.
            CurrentModel = ((UTMInspDataModel)obj).ShallowCopy();
            CurrentModel.UTMId = 0;
            CurrentModel.UTMInspectId = 0;
            CurrentModel.SerialNumber = "";
            OnAddEditPressed?.Invoke(this, null);
            return;
        }

        private void ExecuteViewCommand(object obj)
        {
            if (obj == null) return;
            CurrentModel = (UTMInspDataModel)obj;
            // Rows in categories 9, 10, 1023 and 1025 only get a message. All other categories
            // open the editor in editing mode.
            if (CurrentModel.CategoryId == 9 || CurrentModel.CategoryId == 10 || CurrentModel.CategoryId == 1023 || CurrentModel.CategoryId == 1025)
            {
                new frmMessageBox { Message = "This Item does not support viewing from here.", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It" }.ShowDialog();
            }
            else
            {
                IsEditing = true;
                OnAddEditPressed?.Invoke(this, null);
            }
        }

        private void ExecuteEditCommand(object obj)
        {
            if (obj == null) return;

            CurrentModel = (UTMInspDataModel)obj;
            // Assigning SelectedItemType runs its setter, which refills ItemsCollection with every
            // OriginalList row of this item type. It also gives the save step a type whose
            // ItemTypeID is already set.
            SelectedItemType = new ItemTypeModel
            {
                ItemTypeID = CurrentModel.ItemtypeId,
                Name = CurrentModel.ItemTypeName
            };
            IsEditing = true;
            OnAddEditPressed?.Invoke(this, null);
        }

        private void ExecuteAddCommand(object obj)
        {
            // Setting the type to null makes the setter restore all of OriginalList to
            // ItemsCollection. It also makes a save fail with the structural component prompt
            // until a type is chosen.
            SelectedItemType = null;
            CurrentModel = new UTMInspDataModel();
            // A logged-in user with no inspector gives 0, which the save step rejects with "Please
            // Select Inspector".
            CurrentModel.InspectorId = GetLoginParameter.SystemUser.InspectorId == null ? 0 : GetLoginParameter.SystemUser.InspectorId.Value;
            OnAddEditPressed?.Invoke(this, null);
        }

        private void MoveToFirstPage(object obj)
        {
            if (CurrentPage == null) return;
            if (CurrentPage.UTMData == null) return;
            // On page 1, or with no page yet, the first-page and previous-page commands do
            // nothing.
            if (CurrentPage.Index <= 1) return;
            ShowLoader = true;
            // The view is emptied on the UI thread first. The worker then adds the new page's rows
            // one dispatcher call at a time.
            ItemsCollection = new ObservableCollection<UTMInspDataModel>();
            Task.Factory.StartNew(() =>
            {
                // CurrentPage is assigned on the worker thread, and the labels below are read from
                // it inside the final dispatcher call.
                CurrentPage = Pagination.GetUTMFirstPage(CurrentPage, OriginalList);
                if (CurrentPage != null)
                    if (CurrentPage.UTMData != null)
                        foreach (var model in CurrentPage.UTMData)
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ItemsCollection.Add(model);
                            });

                // The labels are refreshed from the new page. TotalRecords still counts all
                // filtered rows in OriginalList.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowLoader = false;
                    FirstIndex = CurrentPage.FirstIndex;
                    LastIndex = CurrentPage.LastIndex;
                    TotalRecords = OriginalList.Count;
                    PageIndex = CurrentPage.Index;
                    TotalPages = CurrentPage.TotalPages;
                });
            });
        }

        /// <summary>
        /// Steps back one page within OriginalList. It is skipped on the first page, exactly like
        /// MoveToFirstPage.
        /// </summary>
        private void MoveToPreviousPage(object obj)
        {
            if (CurrentPage == null) return;
            if (CurrentPage.UTMData == null) return;
            if (CurrentPage.Index <= 1) return;
            ShowLoader = true;
            ItemsCollection = new ObservableCollection<UTMInspDataModel>();
            Task.Factory.StartNew(() =>
            {
                // The Pagination helper works out the previous page from the current page and the
                // full list.
                CurrentPage = Pagination.GetUTMPreviousPage(CurrentPage, OriginalList);
                if (CurrentPage != null)
                    if (CurrentPage.UTMData != null)
                        foreach (var model in CurrentPage.UTMData)
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ItemsCollection.Add(model);
                            });

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowLoader = false;
                    FirstIndex = CurrentPage.FirstIndex;
                    LastIndex = CurrentPage.LastIndex;
                    TotalRecords = OriginalList.Count;
                    PageIndex = CurrentPage.Index;
                    TotalPages = CurrentPage.TotalPages;
                });
            });
        }

        /// <summary>
        /// Skipped when Index equals TotalPages. For example, on page 3 of 3 the command does
        /// nothing.
        /// </summary>
        private void MoveToNextPage(object obj)
        {
            if (CurrentPage == null) return;
            if (CurrentPage.UTMData == null) return;
            if (CurrentPage.Index == CurrentPage.TotalPages) return;
            ShowLoader = true;
            ItemsCollection = new ObservableCollection<UTMInspDataModel>();
            Task.Factory.StartNew(() =>
            {
                // The next page is also drawn from OriginalList, so the Keyword filter applied at
                // load time is kept while moving between pages.
                CurrentPage = Pagination.GetUTMNextPage(CurrentPage, OriginalList);
                if (CurrentPage != null)
                    if (CurrentPage.UTMData != null)
                        foreach (var model in CurrentPage.UTMData)
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ItemsCollection.Add(model);
                            });

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowLoader = false;
                    FirstIndex = CurrentPage.FirstIndex;
                    LastIndex = CurrentPage.LastIndex;
                    TotalRecords = OriginalList.Count;
                    PageIndex = CurrentPage.Index;
                    TotalPages = CurrentPage.TotalPages;
                });
            });
        }

        /// <summary>
        /// Skipped when the last page is already shown, using the same Index and TotalPages check
        /// as MoveToNextPage.
        /// </summary>
        private void MoveToLastPage(object obj)
        {
            if (CurrentPage == null) return;
            if (CurrentPage.UTMData == null) return;
            if (CurrentPage.Index == CurrentPage.TotalPages) return;
            ShowLoader = true;
            ItemsCollection = new ObservableCollection<UTMInspDataModel>();
            Task.Factory.StartNew(() =>
            {
                // The Pagination helper jumps straight to the final page of OriginalList.
                CurrentPage = Pagination.GetUTMLastPage(CurrentPage, OriginalList);
                if (CurrentPage != null)
                    if (CurrentPage.UTMData != null)
                        foreach (var model in CurrentPage.UTMData)
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ItemsCollection.Add(model);
                            });

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowLoader = false;
                    FirstIndex = CurrentPage.FirstIndex;
                    LastIndex = CurrentPage.LastIndex;
                    TotalRecords = OriginalList.Count;
                    PageIndex = CurrentPage.Index;
                    TotalPages = CurrentPage.TotalPages;
                });
            });
        }

        /// <summary>
        /// Runs after every save that reached the local database: it reloads the list and returns
        /// the host to it.
        /// </summary>
        private void UTMViewModel_OnCompleted(object sender, EventArgs e)
        {
            LoadData();
            OnBackPressed?.Invoke(this, null);
        }

        public void Dispose()
        {
        }

        public void SelectPicture(int index)
        {
        }

        public void DropPictures(int index, string[] files)
        {
        }

        private void AddPhoto(int index, string filePath)
        {
        }

        private void AddPhoto(int index, string filePath, string thumb, BitmapImage img)
        {
        }
    }
}
