/*
 * Backs the daily report screens. It reads reports from the local SQLite store, filters them by
 * keyword and date, and drives the add/edit form with eight photo slots. It also saves, deletes
 * and syncs reports, IRATA hour rows and work-scope rows. Report, IRATA and work-scope saves and
 * deletes write locally first on a worker task, then try a server sync, and show the outcome in
 * dialogs marshalled back to the dispatcher. CurrentModel is the shared hub: setting it recomputes
 * work-scope totals and rewrites its Activity text, while setting InspectorId reloads the IRATA
 * grid. The PDF register exports the most recently loaded, filtered list.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// One instance holds the report list, the report being edited, the IRATA grid for InspectorId
    /// and the job's work-scope grid together. The commands below therefore act on this shared
    /// state rather than passing models between views.
    /// </summary>
    public class DailyMeetingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Bound list of reports. The property setter moves the CollectionChanged subscription to
        /// each new instance.
        /// </summary>
        ObservableCollection<DailyMeetingModel> _itemsCollection;
        private ObservableCollection<IRATAHoursModel> _irataItemsCollection;
        private ObservableCollection<WorkScopeModel> _wsItemsCollection;
        DailyMeetingModel _currentModel;
        DailyMeetingDataModel _dailyMeetingDataModel;
        DailyMeetingPhotosDataModel _dailyMeetingPhotos;
        ObservableCollection<DailyMeetingPicturesModel> _dailyMeetingPictures;
        bool _canSave;
        private DateFilterModel _dateFilter;
        private WorkScopeModel _dailyWorkScopeTotals;
        int _inspectorId;
        private string _formTitle;
        public bool IsEditing { get; set; }
        private List<DailyMeetingModel> DailyMeetingsList { get; set; }
        /// <summary>
        /// Filled in the constructor, cut down to the inspectors linked to the current job and
        /// sorted by name.
        /// </summary>
        public List<InspectorModel> Inspectors { get; set; }
        /// <summary>
        /// Result of the most recent LoadData after keyword and date filtering, assigned on the
        /// dispatcher. ExecuteAddDailyMeetingRegister exports this list when no single row is
        /// given, so the register follows the current filters.
        /// </summary>
        public List<DailyMeetingModel> ItemsList { get; set; }
        public bool CanSave { get => _canSave; set => SetProperty(ref _canSave, value); }
        /// <summary>
        /// Computed on read and raises no change by itself. The ItemsCollection setter and
        /// OnDownloadListChanged announce it whenever the list is swapped, or items are added,
        /// removed or cleared.
        /// </summary>
        public bool CanDownloadRegister => ItemsCollection != null && ItemsCollection.Count > 0;

        public ObservableCollection<DailyMeetingModel> ItemsCollection
        {
            get => _itemsCollection;
            // Order matters here. The old collection is unhooked before SetProperty replaces the
            // field and the new one is hooked after. A discarded collection then stops raising
            // CanDownloadRegister and no longer keeps a subscription to this view model.
            set
            {
                if (_itemsCollection != null)
                    _itemsCollection.CollectionChanged -= OnDownloadListChanged;

                
                SetProperty(ref _itemsCollection, value);

                if (_itemsCollection != null)
                    _itemsCollection.CollectionChanged += OnDownloadListChanged;

                OnPropertyChanged(nameof(CanDownloadRegister));
            }
        }

        /// <summary>
        /// Runs for every add, remove or clear on the current ItemsCollection, so the register
        /// button tracks whether any report is listed.
        /// </summary>
        private void OnDownloadListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            OnPropertyChanged(nameof(CanDownloadRegister));
        }
        public ObservableCollection<IRATAHoursModel> IRATAItemsCollection {
            get => _irataItemsCollection;                                     
            set => SetProperty(ref _irataItemsCollection, value);  
        }

        public ObservableCollection<WorkScopeModel> WSItemsCollection {
            get => _wsItemsCollection;                                     
            set => SetProperty(ref _wsItemsCollection, value);  
        }

        public DateFilterModel DateFilter {
            get => _dateFilter;
            set => SetProperty(ref _dateFilter, value);
        }
        /// <summary>
        /// Summary row built by UpdateWorkScopeTotals. It is null while the work-scope grid is
        /// empty.
        /// </summary>
        public WorkScopeModel DailyWorkScopeTotals
        {
            get => _dailyWorkScopeTotals;
            set => SetProperty(ref _dailyWorkScopeTotals, value);
        }

        public DailyMeetingModel CurrentModel
        {
            get
            {
                return _currentModel;
            }
            // Every assignment reruns UpdateWorkScopeTotals, including those from the add, edit
            // and delete commands. That call replaces the new model's Activity with the generated
            // work-scope paragraph.
            set
            {
                SetProperty(ref _currentModel, value);
                UpdateWorkScopeTotals();
            }
        }
        public DailyMeetingPhotosDataModel DailyMeetingPhotos { get => _dailyMeetingPhotos; set => SetProperty(ref _dailyMeetingPhotos, value); }
        public ObservableCollection<DailyMeetingPicturesModel> DailyMeetingPictures { get => _dailyMeetingPictures; set => SetProperty(ref _dailyMeetingPictures, value); }
        public int InspectorId
        {
            get => _inspectorId;
            // LoadIRATAHours runs on every assignment, even when the value is unchanged. It swaps
            // in a fresh IRATAItemsCollection, so rows held in the old grid are dropped, and a
            // value of 0 clears the grid instead.
            set {
                SetProperty(ref _inspectorId, value);
                LoadIRATAHours(value);
            }
        }
        /// <summary>
        /// The save and delete paths raise OnItemSaved and OnItemSynced from worker tasks, and
        /// picture removal raises OnItemSynced on the UI thread. Handlers must marshal to the
        /// dispatcher themselves. The sender is this view model, the saved request, the deleted
        /// model or the picture, depending on the caller.
        /// </summary>
        public event EventHandler OnBackPressed;
        public event EventHandler OnAddEditPressed;
        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;
        public event Action FocusFirstError;
        public ICommand AddCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand RemovePicCommand { get; set; }
        public ICommand BackCommand { get; private set; }
        public ICommand AddDailyMeetingRegister { get; set; }
        public ICommand AddIRATARowCommand { get; set; }
        public ICommand DeleteIRATARowCommand { get; set; }
        public ICommand SaveIRATAGridCommand {  get; set; }
        public ICommand DeleteWSRowCommand { get; set; }
        public ICommand SaveWorkScopeCommand { get; private set; }
        public ICommand AddWSRowCommand { get; set; }
        public ICommand ApplyDateFilterCommand   { get; private set; }
        public ICommand ClearDateFilterCommand   { get; private set; }
        /// <summary>
        /// Raised after a report save finishes. The constructor subscribes
        /// DetailViewModel_OnCompleted to it.
        /// </summary>
        public event EventHandler OnCompleted;
        public string Message { get; set; }
        private PagedData _currentPage;
        private int _firstIndex;
        private int _lastIndex;
        private int _totalRecordss;
        private int _pageIndex;
        private int _totalPages;
        private bool _showLoader;
        public PagedData CurrentPage
        {
            get { return _currentPage; }
            set { SetProperty(ref _currentPage, value); }
        }
        public int FirstIndex
        {
            get { return _firstIndex; }
            set { SetProperty(ref _firstIndex, value); }
        }
        public int LastIndex
        {
            get { return _lastIndex; }
            set { SetProperty(ref _lastIndex, value); }
        }
        public int TotalRecords
        {
            get { return _totalRecordss; }
            set { SetProperty(ref _totalRecordss, value); }
        }
        public int PageIndex
        {
            get { return _pageIndex; }
            set { SetProperty(ref _pageIndex, value); }
        }
        public int TotalPages
        {
            get { return _totalPages; }
            set { SetProperty(ref _totalPages, value); }
        }
        public bool ShowLoader
        {
            get => _showLoader;
            set => SetProperty(ref _showLoader, value);
        }

        public DailyMeetingDataModel DailyMeetingDataModel
        {
            get => _dailyMeetingDataModel;
            set
            {
                _dailyMeetingDataModel = value;
                OnPropertyChanged(nameof(DailyMeetingDataModel));
            }
        }

        string _keyword;
        public string Keyword
        {
            get => _keyword;
            // Each change reruns LoadData with the new text without awaiting it. The search itself
            // happens in memory after the whole table has been read.
            set
            {
                SetProperty(ref _keyword, value);
                LoadData(value);
            }
        }
        /// <summary>
        /// Reads CurrentModel.DailyWorkScope, not WSItemsCollection, and raises no change
        /// notification of its own. Null day fields count as 0, and an empty list or a zero total
        /// of days gives 0.
        /// </summary>
        public decimal TotalWSPctCompleted {
            get {
                var list = CurrentModel?.DailyWorkScope;
                if (list == null || list.Count == 0) return 0m;

                var totalOnTask = list.Sum(x => x.DaysOnTask ?? 0);
                var totalRemain = list.Sum(x => x.DaysRemaining ?? 0);

                var totalDays = totalOnTask + totalRemain;
                if (totalDays == 0) return 0m;

                // Share of on-task days within on-task plus remaining days, expressed as a
                // percentage and rounded to two places.
                return Math.Round((totalOnTask / totalDays) * 100m, 2);
            }
        }
        
        public string FormTitle { get => _formTitle; set => SetProperty(ref _formTitle, value); }

        #region Constructor
        /// <summary>
        /// Created together with the view model. ExecuteSaveCommand closes this instance after the
        /// message for each save outcome.
        /// </summary>
        frmAddEditDailyMeeting AddEditForm = new frmAddEditDailyMeeting();
        /// <summary>
        /// Commands and collections are created before LoadData and LoadJobWorkScope run, because
        /// both write into those collections. LoadData is started without awaiting, so the
        /// constructor returns while the table read is still running on a worker thread.
        /// </summary>
        public DailyMeetingsViewModel()
        {
            DailyMeetingDataModel = new DailyMeetingDataModel();
            IsEditing = false;
            CanSave = true;
            DailyMeetingPhotos = new DailyMeetingPhotosDataModel();
            Inspectors = new List<InspectorModel>();
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            DeleteCommand = new RelayCommand(ExecuteDeleteCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            RemovePicCommand = new RelayCommand(ExecuteRemovePicCommand);
            AddIRATARowCommand = new RelayCommand(ExecuteAddIRATARowCommand);
            DeleteIRATARowCommand = new RelayCommand(ExecuteDeleteIRATARowCommand);
            DeleteWSRowCommand = new RelayCommand(ExecuteDeleteWSRowCommand);
            SaveIRATAGridCommand = new RelayCommand(ExecuteSaveIRATACommand);
            SaveWorkScopeCommand = new RelayCommand(ExecuteSaveWorkScope);
            ApplyDateFilterCommand   = new RelayCommand(ExecuteApplyDateFilter);
            ClearDateFilterCommand   = new RelayCommand(ExecuteClearDateFilter);
            AddWSRowCommand = new RelayCommand(ExecuteAddWSRowCommand);
            AddDailyMeetingRegister = new RelayCommand(ExecuteAddDailyMeetingRegister);
            FormTitle = "Daily Report".ToUpper();
            OnCompleted += DetailViewModel_OnCompleted;
            DateFilter = new DateFilterModel();
            ItemsCollection = new ObservableCollection<DailyMeetingModel>();
            IRATAItemsCollection = new ObservableCollection<IRATAHoursModel>();     
            WSItemsCollection = new ObservableCollection<WorkScopeModel>();
            LoadData();
            // All inspectors are loaded first and then filtered to the ids found in JobInspector
            // for FetchDataParam.jobNo. An inspector with no JobInspector row for this job never
            // appears.
            Inspectors = new Inspector().Get(null)
             .OrderBy(x => x.InspectorName)
             .ToList();
            var jobInspectors = new JobInspector().Get(new JobInspectorModel
            {
                JobNo = FetchDataParam.jobNo
            });
            var jobInspectorIds = jobInspectors
            .Select(x => x.InspectorId)
            .ToList();
            Inspectors = Inspectors
            .Where(i => jobInspectorIds.Contains(i.InspectorId))
            .ToList();
            // Replaces the empty WSItemsCollection made above and wires its CollectionChanged to
            // the totals recalculation. CurrentModel is still null at this point, so no Activity
            // text is written yet.
            LoadJobWorkScope();
        }
        #endregion

        /// <summary>
        /// obj is the row bound to the button. That same list instance becomes CurrentModel, so
        /// edits change the listed object directly. Its slots are padded to eight, and an empty
        /// DailyMeetingPhotos is set before the view is asked to open.
        /// </summary>
        private void ExecuteEditCommand(object obj)
        {
            if (obj == null) return;

            IsEditing = true;
            CurrentModel = (DailyMeetingModel)obj;
            EnsurePictureSlots(CurrentModel);
            DailyMeetingPhotos = new DailyMeetingPhotosDataModel();
            OnAddEditPressed?.Invoke(this, null);
        }
        /// <summary>
        /// Creates a new ItemsCollection immediately, reads and filters on a worker thread, then
        /// fills the collection on the dispatcher. Any exception is logged and only the loader is
        /// hidden, which leaves the list empty.
        /// </summary>
        public async Task LoadData(string keyword = "")
        {
            var items = new ObservableCollection<DailyMeetingModel>();
            ItemsCollection = items;
            ItemsList = new List<DailyMeetingModel>();
            ShowLoader = true;
            Message = "Loading Daily Meetings...";

            try
            {
                var list = await Task.Run(() =>
                {
                    // Only rows with ISDELETED = 0 are read, newest CreatedOn first. Keyword and
                    // date filtering happen in memory afterwards.
                    string query = @"
                SELECT *
                FROM DailyMeeting
                WHERE ISDELETED = 0
                ORDER BY CreatedOn DESC";

                    var result = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetAll<DailyMeetingModel>(String.Empty, query);

                    // Case-insensitive substring match on ProjectName, Activity or WorkScope, with
                    // null fields treated as empty. For example, the keyword "Deck" becomes "deck"
                    // and matches an Activity of "Main deck survey".
                    if (!string.IsNullOrWhiteSpace(keyword))
                    {
                        keyword = keyword.ToLower();
                        result = result
                            .Where(x =>
                                (x.ProjectName ?? "").ToLower().Contains(keyword) ||
                                (x.Activity ?? "").ToLower().Contains(keyword) ||
                                (x.WorkScope ?? "").ToLower().Contains(keyword))
                            .ToList();
                    }
                    // DateFilter.Matches receives the meeting date as text from
                    // MeetingDate?.ToString(), so a report without a date passes null.
                    if (DateFilter != null && DateFilter.IsFilterActive)
                        result = result.Where(x => DateFilter.Matches(x.MeetingDate?.ToString())).ToList();

                    // Pictures are looked up one report at a time. A report with no server id
                    // (DailyMeetingId of 0 or less) is matched on LocalDailyMeetingId, otherwise
                    // on DailyMeetingId. Every report ends with a non-null DailyMeetingPictures,
                    // which is empty when the lookup returns null.
                    foreach (var item in result)
                    {
                        DailyMeetingPictures dmPicturesDAL = new DailyMeetingPictures();
                        DailyMeetingPicturesModel pic;
                        if (item.DailyMeetingId <= 0)
                        {
                            pic = new DailyMeetingPicturesModel();
                            pic.LocalDailyMeetingId= item.LocalDailyMeetingId;
                        }
                        else
                        {
                            pic = new DailyMeetingPicturesModel();
                            pic.DailyMeetingId = item.DailyMeetingId;
                        }
                        var filter = pic;
                        var pictures = dmPicturesDAL.Get(filter);
                        item.DailyMeetingPictures = pictures != null
                            ? new ObservableCollection<DailyMeetingPicturesModel>(pictures)
                            : new ObservableCollection<DailyMeetingPicturesModel>();
                    }

                    return result;
                });

                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (ItemsCollection != items) return;
                    ItemsList = list;
                    ItemsCollection.Clear();
                    foreach (var item in list)
                    {
                        // Thumbnails are built on the dispatcher thread from the first picture's
                        // ThumbnailPath. A report without pictures passes null to
                        // GetBitmapImage_New.
                        var thumb = item.DailyMeetingPictures?
                            .FirstOrDefault()?.ThumbnailPath;

                        item.ThumbnailPicture = CommonMethods.GetBitmapImage_New(thumb, view: true);
                        ItemsCollection.Add(item);
                    }
                    ShowLoader = false;
                    
                });
            }
            catch (Exception ex)
            {
                ShowLoader = false;
                CommonMethods.LogError(ex.ToString(), "DailyMeeting.LoadData()");
            }
        }

        /// <summary>
        /// Safely loads a BitmapImage even when offline or if the file doesn't exist.
        /// </summary>
        public static BitmapImage LoadBitmapSafe(string pathOrUrl)
        {
            // OnLoad reads the whole image during EndInit, so the file is not held open
            // afterwards. IgnoreImageCache makes a file replaced at the same path load fresh, and
            // Freeze lets the image be used from other threads. An empty path loads
            // Assets\notfound.png beside the executable, and the same file is used if
            // anything throws.
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;

                if (!string.IsNullOrWhiteSpace(pathOrUrl))
                    image.UriSource = new Uri(pathOrUrl, UriKind.Absolute);
                else
                    image.UriSource = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "notfound.png"), UriKind.Absolute);

                image.EndInit();
                image.Freeze();
                return image;
            }
            catch
            {
                // fallback
                return new BitmapImage(new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "notfound.png"), UriKind.Absolute));
            }
        }

        /// <summary>
        /// Runs when ExecuteSaveCommand raises OnCompleted. It reloads the list, then raises
        /// OnBackPressed with a null sender so the view can leave the form.
        /// </summary>
        private async void DetailViewModel_OnCompleted(object sender, EventArgs e)
        {
            await LoadData();
            OnBackPressed?.Invoke(null, null);
        }

        /// <summary>
        /// Rows with IsModified set hold up navigation until the user answers the prompt. The list
        /// is reloaded after OnBackPressed is raised.
        /// </summary>
        private async void ExecuteBackCommand(object obj)
        {
            // Check for unsaved changes in IRATA grid
            if (IRATAItemsCollection != null && IRATAItemsCollection.Any(x => x.IsModified))
            {
                var msgbox = new frmMessageBox()
                {
                    Message = "You have unsaved IRATA hours. What would you like to do?",
                    BoxTitle = "Inspection Management System - UNSAVED CHANGES",
                    SubmitText = "Save",
                    CancelText = "Discard"
                };
                msgbox.ShowDialog();

                // ExecuteSaveIRATACommand returns as soon as its worker task starts or a guard
                // message is closed, and navigation then proceeds either way.
                if (msgbox.OkClicked)
                {
                    // User clicked "Save" - save IRATA then go back
                    ExecuteSaveIRATACommand(null);
                }
                else
                {
                    // The other button returns without raising OnBackPressed. The user stays on
                    // the page and the rows stay flagged as modified.
                    return;
                }
            }

            OnBackPressed?.Invoke(null, null);
            await LoadData();
        }

        /// <summary>
        /// Builds a blank report dated today with eight empty picture slots. Assigning CurrentModel
        /// also fills its Activity with the work-scope paragraph from UpdateWorkScopeTotals.
        /// </summary>
        private void ExecuteAddCommand(object obj)
        {
            IsEditing = false;
            DailyMeetingPhotos = new DailyMeetingPhotosDataModel();
            CurrentModel = new DailyMeetingModel
            {
                MeetingDate = DateTime.Today,
                DailyMeetingPictures = new ObservableCollection<DailyMeetingPicturesModel>()
            };
            EnsurePictureSlots(CurrentModel);
            // ProjectName defaults to the job number. GetJobContextInfo always returns an object,
            // so the null test passes, and ProjectName stays null when no Job row matches.
            if (CurrentModel != null && string.IsNullOrWhiteSpace(CurrentModel.ProjectName))
            {
                var jobInfo = GetJobContextInfo();
                if (jobInfo != null)
                {
                    CurrentModel.ProjectName = jobInfo.JobNumber;
                }
            }
            // The logged-in user's inspector is taken only when none is chosen yet. The assignment
            // reloads the IRATA grid for that inspector, and a user without an inspector id sets
            // 0, which clears the grid.
            if (InspectorId == 0)
            {
                InspectorId = GetLoginParameter.SystemUser.InspectorId == null ? 0 : GetLoginParameter.SystemUser.InspectorId.Value;
            }
            OnAddEditPressed?.Invoke(this, null);
        }
        /// <summary>
        /// obj is the picture path as text and is used to look the picture up by PicturePath. The
        /// first match is removed through DeleteSync, and the screen changes only when DeleteSync
        /// reports a positive count.
        /// </summary>
        private void ExecuteRemovePicCommand(object obj)
        {
            if (!CommonMethods.ConfirmDeletePicture())
                return;

            var pictureModel = obj.ToString();
            
            var picDAL = new DailyMeetingPictures();
            var dailyMeetingValues = new DailyMeetingModel();
            var filter = new DailyMeetingPicturesModel()
            {
                PicturePath = pictureModel
            };
            
            var pictures = picDAL.Get(filter);
            if (pictures != null)
            {
                filter = pictures.FirstOrDefault();

                var deleteResult = new DailyMeetingPictures().DeleteSync(new List<DailyMeetingPicturesModel> { filter });
                if (deleteResult > 0 )
                {
                    OnItemSynced?.Invoke(filter, null);
                    // All eight previews are blanked first, so a slot emptied by the delete does
                    // not keep showing its old image.
                    DailyMeetingPhotos.Pic1 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic2 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic3 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic4 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic5 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic6 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic7 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic8 = CommonMethods.GetBitmapImage("", false);

                    // GetPictures is called on CurrentModel and the list is padded back to eight.
                    // Every Count test below therefore passes, and placeholder slots are drawn
                    // from their empty PicturePath.
                    dailyMeetingValues.GetPictures(CurrentModel);
                    EnsurePictureSlots(CurrentModel);
                    var pics = CurrentModel.DailyMeetingPictures;

                    if (pics.Count > 0)
                        DailyMeetingPhotos.Pic1 = CommonMethods.GetBitmapImage(pics[0].PicturePath, false);

                    if (pics.Count > 1)
                        DailyMeetingPhotos.Pic2 = CommonMethods.GetBitmapImage(pics[1].PicturePath, false);

                    if (pics.Count > 2)
                        DailyMeetingPhotos.Pic3 = CommonMethods.GetBitmapImage(pics[2].PicturePath, false);

                    if (pics.Count > 3)
                        DailyMeetingPhotos.Pic4 = CommonMethods.GetBitmapImage(pics[3].PicturePath, false);

                    if (pics.Count > 4)
                        DailyMeetingPhotos.Pic5 = CommonMethods.GetBitmapImage(pics[4].PicturePath, false);

                    if (pics.Count > 5)
                        DailyMeetingPhotos.Pic6 = CommonMethods.GetBitmapImage(pics[5].PicturePath, false);

                    if (pics.Count > 6)
                        DailyMeetingPhotos.Pic7 = CommonMethods.GetBitmapImage(pics[6].PicturePath, false);

                    if (pics.Count > 7)
                        DailyMeetingPhotos.Pic8 = CommonMethods.GetBitmapImage(pics[7].PicturePath, false);
                }
               
            }
        }

        /// <summary>
        /// The dialog result is not checked. A cancelled dialog leaves FileName empty, so only a
        /// chosen file reaches AddPhoto for the given 1-based slot.
        /// </summary>
        public void SelectPicture(int index)
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Image Only(*.jpg; *.jpeg; *.gif; *.bmp; *.png)|*.jpg; *.jpeg; *.gif; *.bmp; *.png";
            fileDialog.ShowDialog();

            if (!String.IsNullOrEmpty(fileDialog.FileName))
            {
                AddPhoto(index, fileDialog.FileName);
            }

        }
        /// <summary>
        /// Fills consecutive slots starting at index, one file per slot, and stops at slot 8,
        /// ignoring extra files. For example, four files dropped on slot 6 go to slots 6, 7 and 8,
        /// and the fourth is skipped. The array needs at least one path, and an index outside 1 to
        /// 8 changes nothing.
        /// </summary>
        public void DropPictures(int index, string[] files) {
            // Starting from the dropped index, apply images sequentially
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
                if (files.Length > 4)
                {
                    AddPhoto(5, files[4]);
                }
                if (files.Length > 5)
                {
                    AddPhoto(6, files[5]);
                }
                if (files.Length > 6)
                {
                    AddPhoto(7, files[6]);
                }
                if (files.Length > 7)
                {
                    AddPhoto(8, files[7]);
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
                if (files.Length > 3)
                {
                    AddPhoto(5, files[3]);
                }
                if (files.Length > 4)
                {
                    AddPhoto(6, files[4]);
                }
                if (files.Length > 5)
                {
                    AddPhoto(7, files[5]);
                }
                if (files.Length > 6)
                {
                    AddPhoto(8, files[6]);
                }
            }
            else if (index == 3)
            {
                AddPhoto(3, files[0]);
                if (files.Length > 1)
                {
                    AddPhoto(4, files[1]);
                }
                if (files.Length > 2)
                {
                    AddPhoto(5, files[2]);
                }
                if (files.Length > 3)
                {
                    AddPhoto(6, files[3]);
                }
                if (files.Length > 4)
                {
                    AddPhoto(7, files[4]);
                }
                if (files.Length > 5)
                {
                    AddPhoto(8, files[5]);
                }
            }
            else if (index == 4)
            {
                AddPhoto(4, files[0]);
                if (files.Length > 1)
                {
                    AddPhoto(5, files[1]);
                }
                if (files.Length > 2)
                {
                    AddPhoto(6, files[2]);
                }
                if (files.Length > 3)
                {
                    AddPhoto(7, files[3]);
                }
                if (files.Length > 4)
                {
                    AddPhoto(8, files[4]);
                }
            }
            else if (index == 5)
            {
                AddPhoto(5, files[0]);
                if (files.Length > 1)
                {
                    AddPhoto(6, files[1]);
                }
                if (files.Length > 2)
                {
                    AddPhoto(7, files[2]);
                }
                if (files.Length > 3)
                {
                    AddPhoto(8, files[3]);
                }
            }
            else if (index == 6)
            {
                AddPhoto(6, files[0]);
                if (files.Length > 1)
                {
                    AddPhoto(7, files[1]);
                }
                if (files.Length > 2)
                {
                    AddPhoto(8, files[2]);
                }
            }
            else if (index == 7)
            {
                AddPhoto(7, files[0]);
                if (files.Length > 1)
                {
                    AddPhoto(8, files[1]);
                }
            }
            else if (index == 8)
            {
                AddPhoto(8, files[0]);
            }
        }
        /// <summary>
        /// Builds the preview image, then a thumbnail of at most 200 by 200 stored as PNG before
        /// the slot is filled.
        /// </summary>
        private void AddPhoto(int index, string filePath)
        {
            var img = CommonMethods.GetBitmapImage(filePath, false);

            // Thumbnails live under BASE_DIR + "Photos\thumbs". The folder is created on first
            // use.
            string thumbDir = Globals.BASE_DIR + "Photos\\thumbs";
            if (!System.IO.Directory.Exists(thumbDir))
                System.IO.Directory.CreateDirectory(thumbDir);
            
            var fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            // The thumbnail name is the source file's base name plus "_thumb.png", so
            // C:\pics\IMG_01.jpg gives IMG_01_thumb.png.
            var thumb = thumbDir + "\\" + fileName + "_thumb.png";

            // An existing thumbnail with that name is reused as is. Two files with the same base
            // name in different folders therefore share one thumbnail.
            if (!System.IO.File.Exists(thumb))
            {
                try
                {
                    using (var bmp = new System.Drawing.Bitmap(filePath))
                    using (var newImg =  CommonMethods.resizeImage(bmp, new System.Windows.Size(200, 200)))
                    {
                        newImg.Save(thumb, System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
                catch (ArgumentException ex)
                {
                    CommonMethods.LogError(ex.ToString(), "DailyMeeting.AddPhoto()");
                    return;
                }
            }
            AddPhoto(index, filePath, thumb, img);
        }

        /// <summary>
        /// Only adds entries: a list already holding eight or more is left as it is, and a null
        /// model does nothing.
        /// </summary>
        static void EnsurePictureSlots(DailyMeetingModel model) {
            if (model == null) return;
            if (model.DailyMeetingPictures == null) model.DailyMeetingPictures = new ObservableCollection<DailyMeetingPicturesModel>();
            // Add placeholders so the UI always has 8 picture controls to bind
            while (model.DailyMeetingPictures.Count < 8)
                model.DailyMeetingPictures.Add(new DailyMeetingPicturesModel());
        }

        /// <summary>
        /// Writes into element index - 1, so index is 1-based and index 3 fills element 2. After
        /// padding, the append branch is reached only for an index beyond the list length.
        /// IsUpdated = 1 marks the slot as changed, and Comments defaults to the file's base name.
        /// </summary>
        private void AddPhoto(int index, string filePath, string thumb ,BitmapImage img)
        {
            EnsurePictureSlots(CurrentModel);

            if (CurrentModel.DailyMeetingPictures.Count > index - 1)
            {
                var picModel = CurrentModel.DailyMeetingPictures[index - 1];

                picModel.PicturePath = filePath;
                picModel.ThumbnailPath = thumb;
                picModel.Comments = System.IO.Path.GetFileNameWithoutExtension(filePath);
                picModel.IsUpdated = 1;
            }
            else
            {
                string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
                CurrentModel.DailyMeetingPictures.Add(new DailyMeetingPicturesModel
                {
                    PicturePath = filePath,
                    DailyMeetingId = CurrentModel.DailyMeetingId,
                    ThumbnailPath = thumb,
                    Comments = fileName,
                    IsUpdated = 1
                });
            }

            // Only indices 1 to 8 have a preview property. Any other index updates the model but
            // shows no preview.
            if (index == 1)
                DailyMeetingPhotos.Pic1 = img;
            else if (index == 2)
                DailyMeetingPhotos.Pic2 = img;
            else if (index == 3)
                DailyMeetingPhotos.Pic3 = img;
            else if (index == 4)
                DailyMeetingPhotos.Pic4 = img;
            else if (index == 5)
                DailyMeetingPhotos.Pic5 = img;
            else if (index == 6)
                DailyMeetingPhotos.Pic6 = img;
            else if (index == 7)
                DailyMeetingPhotos.Pic7 = img;
            else if (index == 8)
                DailyMeetingPhotos.Pic8 = img;
        }

        /// <summary>
        /// CurrentModel's indexer returns error text for a property name. The result is true only
        /// when both ProjectName and MeetingDate return null.
        /// </summary>
        public bool Validate()
        {
            var requiredProperties = new[] { nameof(DailyMeetingModel.ProjectName), nameof(DailyMeetingModel.MeetingDate)};
            var res = requiredProperties.All(property => CurrentModel[property] == null);
            return res;
        }
        /// <summary>
        /// Validates first, then saves on a worker task in three steps: a local InsertUpdate, an
        /// optional second write to set SyncId, then a server Sync. Progress and dialogs are
        /// marshalled to the dispatcher.
        /// </summary>
        void ExecuteSaveCommand(object obj)
        {            
            // Validate(true) marks the required fields in the form and sets IsValidForm. When it
            // is false nothing is written and the required-fields dialog appears.
            if (CurrentModel.Validate(true))
            {
                // Session details supply the JobId written onto the request.
                var param = new FetchDataDetailsSession().GetDetail(); 
                // CanSave stays false for the whole run and is restored in the finally block, even
                // if a write throws.
                CanSave = false;
                frmProgressBar progressBar = new frmProgressBar();
                progressBar.Progress = 0;
                progressBar.Show();
                progressBar.Start();
                // The worker uses request, built by CopyTo from CurrentModel. Its SyncId starts as
                // the model's local id.
                var request = CommonMethods.CopyTo<DailyMeetingModel>(CurrentModel);
                request.SyncId = CurrentModel.LocalDailyMeetingId.ToString();
                request.JobId = param.JobId;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        int retval = 0;

                        retval = new DailyMeetingDAL().InsertUpdate(request);

                        if (retval > 0)
                        {
                            // The test reads CurrentModel.SyncId, not request.SyncId, which was
                            // just set above. When the report has no SyncId yet, a second
                            // InsertUpdate stores SyncId as request.LocalDailyMeetingId, read
                            // after the first write.
                            if (string.IsNullOrEmpty(CurrentModel.SyncId) || CurrentModel.SyncId == "0")
                            {
                                request.SyncId = request.LocalDailyMeetingId.ToString();
                                new DailyMeetingDAL().InsertUpdate(request);
                            }
                            request.SyncId = request.LocalDailyMeetingId.ToString();
                            SavePictures(request);
                            OnItemSaved?.Invoke(this, null);
                            Application.Current.Dispatcher.Invoke(() =>
                            {                           
                                 progressBar.Progress = 50;                           
                               
                            });
                            // retval adds the local write result to the sync result, so 2 or more
                            // means both reported success. For example, 1 + 1 = 2 shows the synced
                            // message, while 1 + 0 = 1 shows the offline message. The second
                            // InsertUpdate's result is not counted.
                            retval += new DailyMeetingDAL().Sync(new List<DailyMeetingModel> { request });
                            if (retval >= 2)
                            {
                                SyncPictures(request);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Progress = 100;
                                });
                                // Keeps the full progress bar on screen for a second before it
                                // closes.
                                System.Threading.Thread.Sleep(1000);
                                OnItemSynced?.Invoke(request, null);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();

                                    frmMessageBox msg = new frmMessageBox { BoxTitle = "Inspection Management System", Message = "Daily Meeting Saved and Synced Successfully", SubmitText = "Ok", CancelText = "Cancel" };
                                    msg.ShowDialog();
                                    AddEditForm.Close();
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();

                                    frmMessageBox msg = new frmMessageBox { BoxTitle = "Inspection Management System", Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection." , SubmitText = "Ok, Got It", CancelText = "Cancel" };
                                    msg.ShowDialog();
                                    AddEditForm.Close();
                                });
                            }
                            
                            // Reloads the list on the dispatcher, then raises OnCompleted. Its
                            // handler reloads again and raises OnBackPressed.
                            Application.Current.Dispatcher.Invoke(async () =>
                            {
                                await LoadData();
                                OnCompleted?.Invoke(request, null);
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();

                                frmMessageBox msg = new frmMessageBox { BoxTitle = "Inspection Management System", Message = "Daily Meeting Not Saved Properly. Try Again Later" , SubmitText = "Ok", CancelText = "Cancel" };
                                msg.ShowDialog();
                                AddEditForm.Close();
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonMethods.LogError(ex.ToString(), "DailyMeeting.ExecuteSaveCommand()");
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            frmMessageBox msg = new frmMessageBox { BoxTitle = "Inspection Management System", Message = "Daily Meeting Not Saved Properly. Try Again Later" , SubmitText = "Ok", CancelText = "Cancel" };
                            msg.ShowDialog();
                        });
                    }
                    finally
                    {
                        // Runs on every path, including exceptions, so the Save button is always
                        // re-enabled.
                        Application.Current.Dispatcher.Invoke(() => CanSave = true);
                    }
                });
                
            }
            else
            {
                // Already on the UI thread here; the dialog only reports missing required fields.
                Application.Current.Dispatcher.Invoke(() =>
                {                                      
                    frmMessageBox msg = new frmMessageBox { BoxTitle = "Inspection Management System", Message = "Please fill in the required fields first.", SubmitText = "Ok, Got It", CancelText = "Cancel" };
                    msg.ShowDialog();                   
                });
            }
        }

        /// <summary>
        /// Keeps the photos put in the slots since the last save under the saved meeting's local id
        /// (and its server id once it has one).
        /// </summary>
        public void SavePictures(DailyMeetingModel meeting)
        {
            foreach (var pic in CurrentModel.DailyMeetingPictures.Where(x => x.IsUpdated == 1 && !string.IsNullOrEmpty(x.PicturePath)))
            {
                pic.LocalDailyMeetingId = meeting.LocalDailyMeetingId;
                pic.DailyMeetingId = meeting.DailyMeetingId;
                new DailyMeetingPictures().InsertUpdate(pic);
            }
        }

        /// <summary>
        /// Uploads the meeting's unsynced pictures. Called after the meeting's sync, which has
        /// linked them to its server id.
        /// </summary>
        public int SyncPictures(DailyMeetingModel meeting)
        {
            var pictures = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetUnsync<DailyMeetingPicturesModel>("Daily_Meeting_Pictures")
                .Where(x => x.LocalDailyMeetingId == meeting.LocalDailyMeetingId).ToList();
            return pictures.Count > 0 ? new DailyMeetingPictures().Sync(pictures) : 0;
        }

        /// <summary>
        /// Depth-first walk of the logical tree. It returns the first Control whose
        /// Validation.HasError is set, checking a child before that child's descendants and earlier
        /// children before later ones. The result is null when no control has an error.
        /// </summary>
        static Control FindFirstError(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is Control control && Validation.GetHasError(control))
                    return control;

                if (child is DependencyObject dependencyObject)
                {
                    var error = FindFirstError(dependencyObject);
                    if (error != null)
                        return error;
                }
            }
            return null;
        }
        /// <summary>
        /// After confirmation the row becomes CurrentModel, which also reruns UpdateWorkScopeTotals
        /// on it. The local delete is keyed by LocalDailyMeetingId, and the server delete only by
        /// DailyMeetingId.
        /// </summary>
        void ExecuteDeleteCommand(object obj)
        {
            if (obj == null) return;

            // ---------------- CONFIRMATION ----------------
            frmMessageBox msgbox = new frmMessageBox
            {
                Message = "Are you sure you want to delete this record?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete This",
                CancelText = "No, Keep This"
            };
            msgbox.ShowDialog();

            if (!msgbox.OkClicked) return;
            // ----------------------------------------------

            CurrentModel = (DailyMeetingModel)obj;
            var model = CommonMethods.CopyTo<DailyMeetingModel>(CurrentModel);

            frmProgressBar progressBar = new frmProgressBar();
            progressBar.IsIndeterminate = true;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                // A result that is not positive shows the failure dialog and leaves the list
                // unchanged.
                int result = new DailyMeetingDAL().Delete(model.LocalDailyMeetingId);

                if (result > 0)
                {
                    OnItemSaved?.Invoke(model, null);

                    var deletedItem = new DeletedItem
                    {
                        Id = model.DailyMeetingId
                    };
                    // A failed server delete does not undo the local delete; it only changes the
                    // message shown.
                    var syncResult = new DailyMeetingDAL().SyncDelete(new List<DeletedItem> { deletedItem });
                    if (syncResult > 0)
                    {

                        OnItemSynced?.Invoke(model, null);

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            frmMessageBox msg = new frmMessageBox
                            {
                                Message = "Item Deleted and Synced Successfully.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = ""
                            };
                            msg.ShowDialog();
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            frmMessageBox msg = new frmMessageBox
                            {
                                Message = "Record deleted locally.\n Please sync changes to the server when an internet connection is available.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            };
                            msg.ShowDialog();
                        });
                    }

                    // The row leaves the list after every successful local delete, synced or not.
                    // CurrentModel still refers to the removed row.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ItemsCollection.Remove(CurrentModel);                       
                    });
                    
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        frmMessageBox msg = new frmMessageBox
                        {
                            Message = "Process Failed. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        };
                        msg.ShowDialog();
                    });
                }
            });
        }

        /// <summary>
        /// Raises FocusFirstError for a view that subscribes to it.
        /// </summary>
        void OnFocusFirstError()
        {
            FocusFirstError?.Invoke();
        }

        /// <summary>
        /// A row passed as obj exports only that report. Otherwise ItemsList, the last filtered
        /// load, is exported. GenerateRegisterPdf repeats the empty check.
        /// </summary>
        private async void ExecuteAddDailyMeetingRegister(object obj)
        {
            // If row button pressed, prefer that row
            var selectedItem = obj as DailyMeetingModel;
            if (selectedItem != null)
            {
                await GenerateRegisterPdf(new List<DailyMeetingModel> { selectedItem });
                return;
            }
            // Fallback to all loaded items
            var meetings = ItemsList;
            if (meetings == null || meetings.Count == 0)
            {
                MessageBox.Show("No Daily Meeting data found.");
                return;
            }

            await GenerateRegisterPdf(meetings);
        }

        /// <summary>
        /// Asks for a file, builds the header, job info and a three-column register on a worker
        /// task with progress per row, then closes the document and opens the file with its default
        /// handler. Exceptions from the worker surface through the await into the async void
        /// caller.
        /// </summary>
        private async Task GenerateRegisterPdf(List<DailyMeetingModel> items)
        {
            if (items == null || items.Count == 0)
            {
                MessageBox.Show("No Daily Meeting data found.");
                return;
            }

            // The default name carries a timestamp down to milliseconds, so repeated exports get
            // distinct default names.
            var sfd = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Daily_Register_" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };

            // Cancelling returns before any file, document or progress bar exists.
            if (sfd.ShowDialog() != true) return;

            var titleFont = FontFactory.GetFont("Helvetica-Bold", 16);
            var headerFont = FontFactory.GetFont("Helvetica-Bold", 9);
            var normalFont = FontFactory.GetFont("Helvetica", 9);

            // A4 with 20-point margins. PdfWriter writes into the FileStream, and doc.Close below
            // finishes the file and closes the stream.
            Document doc = new Document(PageSize.A4, 20, 20, 20, 20);
            PdfWriter.GetInstance(doc, new FileStream(sfd.FileName, FileMode.Create));
            doc.Open();

            var jobInfo = GetJobContextInfo();
            // Client and rig are joined by '/' and outer slashes are trimmed. A null client with a
            // rig of "R7" gives "/R7" and then "R7"; both null gives "".
            string clientAndSite = $"{jobInfo?.ClientName}/{jobInfo?.RigName}".Trim('/');
            string supervisorName = GetJobSupervisorName();

            // ----------------------------
            // 🟩 PROGRESS BAR SETUP
            // ----------------------------
            var progressBar = new frmProgressBar
            {
                Progress = 0
            };
            progressBar.Show();

            // Progress for each row is currentItem * 100 / totalItems, truncated, so three items
            // report 33, 66 and then 100.
            int totalItems = items.Count;
            int currentItem = 0;

            // ----------------------------
            // 🟦 BACKGROUND TASK BLOCK
            // ----------------------------
            await Task.Run(() =>
            {
                // HEADER TABLE
                var headerTable = new PdfPTable(2);
                headerTable.WidthPercentage = 100;
                headerTable.SetWidths(new float[] { 30f, 70f });

                // Border 15 is iTextSharp's BOX value, which draws all four sides.
                var logoCell = new PdfPCell
                {
                    HorizontalAlignment = Element.ALIGN_CENTER,
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    MinimumHeight = 60,
                    Border = 15
                };

                // Logo bytes come from OrganizationHelper. Missing bytes or any load error put a
                // fixed text phrase in the cell instead, and errors are logged, so the export
                // continues.
                try
                {
                    var bytes = OrganizationHelper.GetOrganizationLogoBytes();
                    if (bytes != null && bytes.Length > 0)
                    {
                        var logo = iTextSharp.text.Image.GetInstance(bytes);
                        logo.ScaleToFit(100, 40);
                        logo.Alignment = Element.ALIGN_CENTER;
                        logoCell.AddElement(logo);
                    }
                    else
                    {
                        logoCell.AddElement(new Phrase("PRILAVEL\nPROJECTS GROUP", headerFont));
                    }
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "PDF Logo Load");
                    logoCell.AddElement(new Phrase("PRILAVEL\nPROJECTS GROUP", headerFont));
                }

                headerTable.AddCell(logoCell);
                headerTable.AddCell(
                    Cell("Daily Progress Report", titleFont, Element.ALIGN_CENTER, 1, 20));

                doc.Add(headerTable);
                doc.Add(new Paragraph("\n"));

                // INFO TABLE
                var infoTable = new PdfPTable(4);
                infoTable.WidthPercentage = 100;
                // DATE is the export day from DateTime.Now, not a meeting date. The 0 passed as
                // align is Element.ALIGN_LEFT.
                infoTable.AddCell(Cell("DATE:", headerFont, 0, 1, 20, BaseColor.LightGray));
                infoTable.AddCell(Cell(DateTime.Now.ToString("MM/dd/yyyy"), normalFont, 0, 1, 20));
                infoTable.AddCell(Cell("CLIENT AND SITE:", headerFont, 0, 1, 20, BaseColor.LightGray));
                infoTable.AddCell(Cell(clientAndSite, normalFont, 0, 1, 20));
                infoTable.AddCell(Cell("SUPERVISOR:", headerFont, 0, 1, 20, BaseColor.LightGray));
                infoTable.AddCell(Cell(supervisorName, normalFont, 0, 1, 20));
                infoTable.AddCell(Cell("JOB NUMBER:", headerFont, 0, 1, 20, BaseColor.LightGray));
                infoTable.AddCell(Cell(jobInfo?.JobNumber ?? "", normalFont, 0, 1, 20));

                doc.Add(infoTable);
                doc.Add(new Paragraph("\n"));

                // REGISTER TABLE
                // Columns: Date | Activity | Description
                var table = new PdfPTable(3);
                table.WidthPercentage = 100;
                table.SetWidths(new float[] { 22f, 34f, 44f });
                // HeaderRows = 1 repeats the column header row on every page the table spans. The
                // widths are relative, in the ratio 22:34:44.
                table.HeaderRows = 1;

                
                table.AddCell(Cell("Meeting date", headerFont, 0, 1, 24, BaseColor.LightGray));
                table.AddCell(Cell("Activity", headerFont, 0, 1, 24, BaseColor.LightGray));
                table.AddCell(Cell("Description", headerFont, 0, 1, 24, BaseColor.LightGray));

                foreach (var item in items)
                {
                    // Meeting dates print as day, abbreviated month and four-digit year. A missing
                    // date or text prints as an empty cell, and rows are top-aligned so long
                    // descriptions read from the top.
                    var dateCell = Cell(item.MeetingDate?.ToString("dd-MMM-yyyy") ?? "", normalFont, 0, 1, 28);
                    dateCell.VerticalAlignment = Element.ALIGN_TOP;
                    var activityCell = Cell(item.Activity ?? "", normalFont, 0, 1, 28);
                    activityCell.VerticalAlignment = Element.ALIGN_TOP;
                    var descCell = Cell(item.Description ?? "", normalFont, 0, 1, 28);
                    descCell.VerticalAlignment = Element.ALIGN_TOP;

                    table.AddCell(dateCell);
                    table.AddCell(activityCell);
                    table.AddCell(descCell);

                    currentItem++;
                    int progressValue = (int)(currentItem * 100d / totalItems);

                    // Invoke blocks the worker until the UI thread has applied each progress
                    // value.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Progress = progressValue;
                    });
                }

                doc.Add(table);
            });

            // Runs after the worker has added every table. The progress bar is then forced to 100
            // and closed.
            doc.Close();
            progressBar.Progress = 100;
            progressBar.Close();

            Process.Start(sfd.FileName);
        }

        /// <summary>
        /// Every cell gets vertical middle alignment and 5-point padding. MinimumHeight lets long
        /// text grow the row, and the background stays unset when bg is null.
        /// </summary>
        private PdfPCell Cell(string text, iTextSharp.text.Font font, int align = Element.ALIGN_LEFT, int colspan = 1, float height = 20, BaseColor bg = null)
        {
            var cell = new PdfPCell(new Phrase(text, font))
            {
                HorizontalAlignment = align,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                Colspan = colspan,
                MinimumHeight = height,
                Padding = 5
            };
            if (bg != null) cell.BackgroundColor = bg;
            return cell;
        }

        /// <summary>
        /// Chooses its content from NetworkInterface.GetIsNetworkAvailable. With a network and a
        /// path, the image is scaled to fit 250 by maxHeight. Without a network, any path, even a
        /// local file, shows an offline note. No path shows "No Image", and any load error shows
        /// "Invalid Image".
        /// </summary>
        private PdfPCell ImageCell(string imagePath, float maxHeight = 120)
        {
            var cell = new PdfPCell
            {
                Border = 15,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                MinimumHeight = maxHeight
            };

            try
            {
                // ⚡ Check if network is available
                bool hasInternet = NetworkInterface.GetIsNetworkAvailable();

                if (hasInternet && !string.IsNullOrWhiteSpace(imagePath))
                {
                    var img = iTextSharp.text.Image.GetInstance(imagePath);
                    img.ScaleToFit(250, maxHeight);
                    img.Alignment = Element.ALIGN_CENTER;
                    cell.AddElement(img);
                }
                else if (!hasInternet && !string.IsNullOrWhiteSpace(imagePath))
                {
                    // Show placeholder when offline
                    cell.AddElement(new Phrase("Images cannot be displayed while offline.", FontFactory.GetFont("Helvetica", 8)));
                }
                else
                {
                    cell.AddElement(new Phrase("No Image", FontFactory.GetFont("Helvetica", 8)));
                }
            }
            catch
            {
                cell.AddElement(new Phrase("Invalid Image", FontFactory.GetFont("Helvetica", 8)));
            }

            return cell;
        }
        /// <summary>
        /// Reads every DailyMeeting row on a worker thread over its own connection, newest first.
        /// Unlike LoadData, it has no ISDELETED condition and loads no pictures.
        /// </summary>
        public async Task<List<DailyMeetingModel>> GetAllItemsAsync()
        {
            return await Task.Run(() =>
            {
                var list = new List<DailyMeetingModel>();
                string query = @"
            SELECT           
                LocalDailyMeetingId,
                DailyMeetingId,
                MeetingDate,
                PrjStartDate,
                ProjectName,
                Activity,
                WorkScope,             
                Weather,
                ConReport,
                AddWork,
                Delays,
                PctWorkscope,
                AlloctDays,
                OnSiteDays,
                EstTime,                
                Toolbox,
                TimeKeep,
                PerformSwp,
                WindStrength_M,
                WindStrength_A,
                Temperature_M,
                Temperature_A,
                RelHumidity_M,
                RelHumidity_A,
                CloudCover_M,
                CloudCover_A,
                Precipitataion_M,
                Precipitataion_A,
                Description,

                JobId               
            FROM DailyMeeting
            ORDER BY CreatedOn DESC;
        ";

                using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    conn.Open();
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Dates map DBNull to null and ids map it to 0. Text columns go
                            // through ToString, which turns DBNull into an empty string, so these
                            // fields are never null here.
                            list.Add(new DailyMeetingModel
                            {
                                MeetingDate = reader["MeetingDate"] == DBNull.Value ? null : Convert.ToDateTime(reader["MeetingDate"]),
                                PrjStartDate = reader["PrjStartDate"] == DBNull.Value ? null : Convert.ToDateTime(reader["PrjStartDate"]),
                                
                                ProjectName = reader["ProjectName"]?.ToString(),
                                Activity = reader["Activity"]?.ToString(),
                                WorkScope = reader["WorkScope"]?.ToString(),
                                Weather = reader["Weather"]?.ToString(),
                                ConReport = reader["ConReport"]?.ToString(),
                                AddWork = reader["AddWork"]?.ToString(),
                                Delays = reader["Delays"]?.ToString(),
                                PctWorkscope = reader["PctWorkscope"]?.ToString(),
                                AlloctDays = reader["AlloctDays"]?.ToString(),
                                OnSiteDays = reader["OnSiteDays"]?.ToString(),
                                EstTime = reader["EstTime"]?.ToString(),
                                Toolbox = reader["Toolbox"]?.ToString(),
                                TimeKeep = reader["TimeKeep"]?.ToString(),
                                PerformSwp = reader["PerformSwp"]?.ToString(),
                                WindStrength_M = reader["WindStrength_M"]?.ToString(),
                                WindStrength_A = reader["WindStrength_A"]?.ToString(),
                                Temperature_M = reader["Temperature_M"]?.ToString(),
                                Temperature_A = reader["Temperature_A"]?.ToString(),
                                RelHumidity_M = reader["RelHumidity_M"]?.ToString(),
                                RelHumidity_A = reader["RelHumidity_A"]?.ToString(),
                                CloudCover_M = reader["CloudCover_M"]?.ToString(),
                                CloudCover_A = reader["CloudCover_A"]?.ToString(),
                                Precipitataion_M = reader["Precipitataion_M"]?.ToString(),
                                Precipitataion_A = reader["Precipitataion_A"]?.ToString(),
                                Description = reader["Description"]?.ToString(),

                                LocalDailyMeetingId = reader["LocalDailyMeetingId"] != DBNull.Value ? Convert.ToInt32(reader["LocalDailyMeetingId"]) : 0,
                                DailyMeetingId = reader["DailyMeetingId"] != DBNull.Value ? Convert.ToInt32(reader["DailyMeetingId"]) : 0,
                                JobId = reader["JobId"] != DBNull.Value ? Convert.ToInt32(reader["JobId"]) : 0,
                            });
                        }
                    }
                }
                return list;
            });
        }
        /// <summary>
        /// Returns null when no Inspector row has the id. Hours are summed per inspector over all
        /// IRATAHours rows in a grouped subquery, and IFNULL turns missing values, and inspectors
        /// with no rows, into 0.
        /// </summary>
        public InspectorInfo GetInspectorInfoById(int inspectorId)
        {
            InspectorInfo ins = null;

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                // WorkingHours adds all five hour columns and Other adds both other columns. For
                // example, a row with OS rope 4, OF rope 2, OS other 1, OF other 0 and training 3
                // gives OnRope 4, OffRope 2, Other 1 and WorkingHours 10.
                string query = @"
                        SELECT 
                                ins.InspectorId,
                                ins.InspectorName,
                                ins.Qualification,
                                ins.EmailAddress,
                                ins.SignatureUrl,
                                ins.SingImageBinary,
                                ins.PermitNo,
                                IFNULL(irata.WorkingHours, 0) AS WorkingHours,
                                IFNULL(irata.OnRope, 0)       AS OnRope,
                                IFNULL(irata.OffRope, 0)      AS OffRope,
                                IFNULL(irata.Other, 0)        AS Other
                            FROM Inspector ins
                            LEFT JOIN
                            (
                                SELECT 
                                    InspectorId,
                                    SUM(IFNULL(OS_RopeHrs,0)) AS OnRope,
                                    SUM(IFNULL(OF_RopeHrs,0)) AS OffRope,
                                    SUM(IFNULL(OS_OtherHrs,0) + IFNULL(OF_OtherHrs,0)) AS Other,
                                    SUM(
                                        IFNULL(OS_RopeHrs,0) +
                                        IFNULL(OF_RopeHrs,0) +
                                        IFNULL(OS_OtherHrs,0) +
                                        IFNULL(OF_OtherHrs,0) +
                                        IFNULL(TrainingHrs,0)
                                    ) AS WorkingHours
                                FROM IRATAHours
                                GROUP BY InspectorId
                            ) irata 
                            ON irata.InspectorId = ins.InspectorId
                            WHERE ins.InspectorId = @InspectorId
                            LIMIT 1;
                             ";

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@InspectorId", inspectorId);

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // SingImageBinary is read as raw bytes. PermitNo from DBNull becomes
                            // an empty string.
                            ins = new InspectorInfo()
                            {
                                InspectorName = reader["InspectorName"]?.ToString(),
                                Qualification = reader["Qualification"]?.ToString(),
                                SignatureUrl = reader["SignatureUrl"]?.ToString(),
                                SingImageBinary = reader["SingImageBinary"] != DBNull.Value ? (byte[])reader["SingImageBinary"] : null,
                                WorkingHours = reader["WorkingHours"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["WorkingHours"]),
                                PermitNo = reader["PermitNo"].ToString(),
                                OnRope = reader["OnRope"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["OnRope"]),
                                OffRope = reader["OffRope"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["OffRope"]),
                                Other = reader["Other"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["Other"])
                            };
                        }
                    }
                }
            }

            return ins;
        }
        /// <summary>
        /// Needs a selected inspector. The new row goes to the top of the grid with zero hours and
        /// IsModified set, so both the save command and the back prompt pick it up. It has no
        /// LocalIRATAExpId yet, which the delete command treats as unsaved.
        /// </summary>
        private void ExecuteAddIRATARowCommand(object obj)
        {
            if (InspectorId == 0)
            {
                new frmMessageBox
                {
                    Message = "Please select Inspector first.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                }.ShowDialog();
                return;
            }

            var newItem = new IRATAHoursModel
            {
                InspectorId = InspectorId,
                Details = "",
                OS_RopeHrs = 0,
                OS_OtherHrs = 0,
                OF_RopeHrs = 0,
                OF_OtherHrs = 0,
                TrainingHrs = 0,
                WorkingHrs = "",
                PermitNo = "",
                CreatedOn = DateTime.Now,
                CreatedBy = GetLoginParameter.UserId,
                IsModified = true
            };

            IRATAItemsCollection.Insert(0, newItem);
        }
        /// <summary>
        /// A row with LocalIRATAExpId 0 was never written, so it is only removed from the grid.
        /// Otherwise the local row is deleted by LocalIRATAExpId and the server delete is sent with
        /// IRATAExpId. Unlike report deletion, no success message is shown.
        /// </summary>
        private void ExecuteDeleteIRATARowCommand(object obj)
        {
            if (obj == null) return;

            var confirm = new frmMessageBox
            {
                Message = "Are you sure you want to delete this IRATA record?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete This",
                CancelText = "No, Keep This"
            };
            confirm.ShowDialog();

            if (!confirm.OkClicked) return;

            var currentModel = (IRATAHoursModel)obj;

            // If it's unsaved, just remove from UI
            if (currentModel.LocalIRATAExpId == 0)
            {
                IRATAItemsCollection.Remove(currentModel);
                return;
            }

            // The worker deletes using this copy, while currentModel is the instance removed from
            // the grid.
            var model = CommonMethods.CopyTo<IRATAHoursModel>(currentModel);

            var progressBar = new frmProgressBar
            {
                IsIndeterminate = true,
                Progress = 0
            };
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                var dal = new IRATAHoursDAL();
                int result = dal.Delete(model.LocalIRATAExpId);

                if (result > 0)
                {
                    OnItemSaved?.Invoke(model, null);

                    var deletedItem = new DeletedItem { Id = model.IRATAExpId };
                    var syncResult = dal.SyncDelete(new List<DeletedItem> { deletedItem });

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        if (syncResult > 0)
                            OnItemSynced?.Invoke(model, null);

                        // Removal happens whenever the local delete succeeded, whether or not the
                        // server delete did.
                        IRATAItemsCollection.Remove(currentModel);
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new frmMessageBox
                        {
                            Message = "Process Failed. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        }.ShowDialog();
                    });
                }
            });
        }
        /// <summary>
        /// Appends a blank row for the current job with IsModified set. The Add raises
        /// CollectionChanged, which reruns UpdateWorkScopeTotals and rewrites CurrentModel's
        /// Activity.
        /// </summary>
        private void ExecuteAddWSRowCommand(object obj)
        {

            var newItem = new WorkScopeModel
            {   
                JobNo = FetchDataParam.jobNo,
                WorkScope = "",
                EstDaysOnTask = 0,
                DaysOnTask = 0,
                DaysRemaining = 0,
                CreatedOn = DateTime.Now,
                CreatedBy = GetLoginParameter.UserId,
                IsModified = true
            };

            WSItemsCollection.Add(newItem);
        }
        private List<int> GetInspectorIdsByJobId(int jobId)
        {
            var list = new List<int>();

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                string query = @"
            SELECT InspectorId
            FROM JobInspector
            WHERE JobNo = @JobId;
        ";

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@JobId", jobId);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(Convert.ToInt32(reader["InspectorId"]));
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Prefers everyone assigned to the job: their distinct, non-blank names joined by ", ",
        /// such as "Name A, Name B". With none, it falls back to the logged-in user's inspector
        /// name. Otherwise, or after a logged exception, it returns "NA".
        /// </summary>
        private string GetJobSupervisorName()
        {
            try
            {
                var allInspectors = new Inspector().Get(null) ?? new List<InspectorModel>();
                var jobInspectors = new JobInspector().Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo });
                var jobInspectorIds = (jobInspectors ?? new List<JobInspectorModel>())
                    .Select(x => x.InspectorId)
                    .ToList();

                var jobNames = allInspectors
                    .Where(i => jobInspectorIds.Contains(i.InspectorId))
                    .Select(i => i.InspectorName)
                    .Where(n => !string.IsNullOrWhiteSpace(n))
                    .Distinct()
                    .ToList();

                if (jobNames.Count > 0)
                    return string.Join(", ", jobNames);

                int loginInspectorId = 0;
                if (GetLoginParameter.SystemUser != null && GetLoginParameter.SystemUser.InspectorId.HasValue)
                    loginInspectorId = GetLoginParameter.SystemUser.InspectorId.Value;

                if (loginInspectorId > 0)
                {
                    var supervisor = allInspectors.FirstOrDefault(i => i.InspectorId == loginInspectorId)?.InspectorName;
                    if (!string.IsNullOrWhiteSpace(supervisor))
                        return supervisor;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Daily Report Supervisor");
            }

            return "NA";
        }

        /// <summary>
        /// Never returns null; an empty JobContextInfo comes back when no Job row matches. Clients
        /// and Rigs are joined on the FetchDataParam ids passed as parameters, not on columns of
        /// the Job row, and only the first matching row is read.
        /// </summary>
        public JobContextInfo GetJobContextInfo()
        {
            JobContextInfo jobInfo = new JobContextInfo();

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                string query = @"
SELECT 
    c.ClientName,
    r.RigName,
    j.JobNumber,
    j.WONumber,
    j.PoNumber,
    j.CertifiedEquipmentColor,
    j.ReportIssueDate,
    j.CompanyAddress,
    j.RigLocation,
    j.ClientRepName,
    j.ClientRepSignatureUrl,
    j.JobDescription,
    j.ManagerName,
    j.ManagerSignatureUrl
    
FROM Job j
LEFT JOIN Clients c ON c.ClientId = @ClientId
LEFT JOIN Rigs r ON r.RigId = @RigId
WHERE j.JobNo = @JobNo
";

                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@ClientId", FetchDataParam.clientId);
                    cmd.Parameters.AddWithValue("@RigId", FetchDataParam.rigId);
                    cmd.Parameters.AddWithValue("@JobNo", FetchDataParam.jobNo);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            jobInfo.ClientName = reader["ClientName"]?.ToString();
                            jobInfo.RigName = reader["RigName"]?.ToString();
                            jobInfo.JobNumber = reader["JobNumber"]?.ToString();
                            jobInfo.WONumber = reader["WONumber"]?.ToString();
                            jobInfo.PoNumber = reader["PoNumber"]?.ToString();
                            jobInfo.CertifiedEquipmentColor = reader["CertifiedEquipmentColor"]?.ToString();
                            jobInfo.ReportIssueDate = reader["ReportIssueDate"]?.ToString();
                            jobInfo.CompanyAddress = reader["CompanyAddress"]?.ToString();
                            jobInfo.RigLocation = reader["RigLocation"]?.ToString();
                            jobInfo.ClientRepSignatureUrl = reader["ClientRepSignatureUrl"]?.ToString();
                            jobInfo.ClientRepName = reader["ClientRepName"]?.ToString();
                            jobInfo.JobDescription = reader["JobDescription"]?.ToString();
                            jobInfo.ManagerName = reader["ManagerName"]?.ToString();
                            jobInfo.ManagerSignatureUrl = reader["ManagerSignatureUrl"]?.ToString();
                        }
                    }
                }
            }

            return jobInfo;
        }
        /// <summary>
        /// An id of 0 clears the existing grid in place. Otherwise the inspector's rows are
        /// fetched, those with IsDeleted other than 0 are dropped, and a new collection is
        /// assigned.
        /// </summary>
        private void LoadIRATAHours(int inspectorId)
        {
            if (inspectorId == 0)
            {
                IRATAItemsCollection.Clear();
                return;
            }

            var irataDAL = new IRATAHoursDAL();
            var list = irataDAL.Get(new IRATAHoursModel 
            {
                InspectorId = inspectorId
            });

            // Filter out deleted items and reset modified flags
            list = list.Where(x => x.IsDeleted == 0).ToList();
            // Clearing IsModified means only later edits count as unsaved for the save command and
            // the back prompt.
            foreach (var item in list)
            {
                item.IsModified = false; // Reset after loading
            }

            // Assigning a new collection rather than refilling makes the grid rebind, and rows
            // held only in the old collection are discarded.
            IRATAItemsCollection = new ObservableCollection<IRATAHoursModel>(list);
        }
        /// <summary>
        /// Stops at the first bad row and returns one message for it: blank Details, or any of the
        /// five hour fields below 0. Zero hours pass.
        /// </summary>
        private bool ValidateIRATARows(List<IRATAHoursModel> rows, out string errorMessage)
        {
            errorMessage = null;

            foreach (var row in rows)
            {
                if (string.IsNullOrWhiteSpace(row.Details))
                {
                    errorMessage = "Details cannot be empty.";
                    return false;
                }

                // basic numeric validation
                if (row.OS_RopeHrs < 0 || row.OS_OtherHrs < 0 ||
                    row.OF_RopeHrs < 0 || row.OF_OtherHrs < 0 ||
                    row.TrainingHrs < 0)
                {
                    errorMessage = "Hours cannot be negative.";
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Guards run in order on the UI thread: an inspector must be chosen, the grid must not be
        /// empty, at least one row must be modified, and every modified row must validate. Only
        /// modified rows are written and synced.
        /// </summary>
        private void ExecuteSaveIRATACommand(object obj)
        {
            if (InspectorId == 0)
            {
                new frmMessageBox
                {
                    Message = "Please select Inspector.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                }.ShowDialog();
                return;
            }

            if (IRATAItemsCollection == null || IRATAItemsCollection.Count == 0)
            {
                new frmMessageBox
                {
                    Message = "No IRATA data to save.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                }.ShowDialog();
                return;
            }

            var modifiedRows = IRATAItemsCollection
                .Where(x => x.IsModified)
                .ToList();

            if (!modifiedRows.Any())
            {
                new frmMessageBox
                {
                    Message = "No changes detected.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                }.ShowDialog();
                return;
            }

            // Validate all modified rows
            string errorMessage;
            if (!ValidateIRATARows(modifiedRows, out errorMessage))
            {
                new frmMessageBox
                {
                    Message = errorMessage,
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                }.ShowDialog();
                return;
            }

            CanSave = false; 

            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                try
                {
                    int retval = 0;
                    int syncRet = 0;

                    var dal = new IRATAHoursDAL();

                    // ---------- SAVE ALL MODIFIED ITEMS ----------
                    foreach (var item in modifiedRows)
                    {
                        // Each row is stamped with the selected InspectorId before writing,
                        // whatever id it carried in the grid.
                        item.InspectorId = InspectorId;

                        retval += dal.InsertUpdate(item);

                        // ensure SyncId exists
                        if (string.IsNullOrEmpty(item.SyncId) || item.SyncId == "0")
                        {
                            // SyncId takes the row's LocalIRATAExpId as it stands after the first
                            // write and is stored by a second InsertUpdate, which also counts
                            // toward retval.
                            item.SyncId = item.LocalIRATAExpId.ToString();
                            retval += dal.InsertUpdate(item);
                        }
                    }

                    // retval is the sum of all write results, so any successful write counts as
                    // saved. For example, two new rows that each report 1 for both writes give 4.
                    // Flags are cleared before the sync, so rows saved offline no longer trigger
                    // the back prompt.
                    if (retval > 0)
                    {
                        // Reset IsModified flag for saved items
                        foreach (var item in modifiedRows)
                        {
                            item.IsModified = false;
                        }

                        // ---------- SYNC ALL ----------
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Progress = 50;
                        });

                        // One Sync call covers the whole batch. A positive count shows the synced
                        // message, and anything else shows the offline message.
                        syncRet = dal.Sync(modifiedRows);

                        if (syncRet > 0)
                        {
                            // Reset IsModified flag again after successful sync (in case sync updated data)
                            foreach (var item in modifiedRows)
                            {
                                item.IsModified = false;
                            }

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Progress = 100; 
                            });

                            // Keeps the full progress bar visible briefly before the dialog
                            // replaces it.
                            System.Threading.Thread.Sleep(800);

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();

                                new frmMessageBox
                                {
                                    Message = "IRATA Hours Saved and Synced Successfully",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok"
                                }.ShowDialog();
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                new frmMessageBox
                                {
                                    Message = "IRATA Hours saved offline. It will sync when internet is available.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok"
                                }.ShowDialog();
                            });
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            new frmMessageBox
                            {
                                Message = "IRATA Hours not saved properly.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok"
                            }.ShowDialog();
                        });
                    }
                }
                finally
                {
                    // Runs on every path, including exceptions, so CanSave is always restored on
                    // the UI thread.
                    Application.Current.Dispatcher.Invoke(() => CanSave = true);
                }
            });
        }
        /// <summary>
        /// Same flow as the IRATA save, without the inspector check. Only modified rows are
        /// validated, written locally and synced in one batch on a worker task, and CanSave stays
        /// off until the finally block.
        /// </summary>
        void ExecuteSaveWorkScope(object obj)
        {
            if (WSItemsCollection == null || WSItemsCollection.Count == 0)
            {
                new frmMessageBox
                {
                    Message = "No work scope data to save.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                }.ShowDialog();
                return;
            }

            var modifiedRows = WSItemsCollection
                .Where(x => x.IsModified)
                .ToList();

            if (!modifiedRows.Any())
            {
                new frmMessageBox
                {
                    Message = "No changes detected.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                }.ShowDialog();
                return;
            }

            string errorMessage;
            if (!ValidateWorkScopeRows(modifiedRows, out errorMessage))
            {
                new frmMessageBox
                {
                    Message = errorMessage,
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                }.ShowDialog();
                return;
            }

            CanSave = false;

            var progressBar = new frmProgressBar
            {
                Progress = 0
            };
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                try
                {
                    int retval = 0, syncRet = 0;
                    var dal = new WorkScopeDAL();

                    // ---------------- SAVE ----------------
                    foreach (var item in modifiedRows)
                    {
                        // Rows are stamped with the current job number before writing.
                        item.JobNo = FetchDataParam.jobNo;
                        retval += dal.InsertUpdate(item);

                        if (string.IsNullOrEmpty(item.SyncId) || item.SyncId == "0")
                        {
                            // SyncId takes LocalWorkScopeId as it stands after the first write.
                            // The second write's result is added to retval too.
                            item.SyncId = item.LocalWorkScopeId.ToString();
                            retval += dal.InsertUpdate(item);
                        }
                    }

                    // Any positive total counts as saved. Flags are cleared before the sync, so an
                    // offline save leaves no row marked as modified.
                    if (retval > 0)
                    {
                        // Reset modified flag after local save
                        foreach (var item in modifiedRows)
                            item.IsModified = false;

                        // ✅ Give some visible progress before sync
                        Application.Current.Dispatcher.Invoke(() =>
                            progressBar.Progress = 50);

                        syncRet = dal.Sync(modifiedRows);

                        if (syncRet > 0)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                                progressBar.Progress = 100);

                            System.Threading.Thread.Sleep(800); // small pause for visibility

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                new frmMessageBox
                                {
                                    Message = "Work Scope Saved and Synced Successfully",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok"
                                }.ShowDialog();
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                new frmMessageBox
                                {
                                    Message = "Work Scope saved offline. It will sync when internet is available.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok"
                                }.ShowDialog();
                            });
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            new frmMessageBox
                            {
                                Message = "Work Scope not saved properly.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok"
                            }.ShowDialog();
                        });
                    }
                }
                finally
                {
                    Application.Current.Dispatcher.Invoke(() => CanSave = true);
                }
            });
        }
        /// <summary>
        /// Rows with LocalWorkScopeId 0 were never saved and are only removed from the grid.
        /// Otherwise the local row is deleted by LocalWorkScopeId and the server delete is sent
        /// with WorkScopeId. Removing the row raises CollectionChanged, which recomputes totals and
        /// CurrentModel's Activity.
        /// </summary>
        private void ExecuteDeleteWSRowCommand(object obj)
        {
            if (obj == null) return;

            var item = (WorkScopeModel)obj;

            var msgbox = new frmMessageBox
            {
                Message = "Are you sure you want to delete this work scope item?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete",
                CancelText = "No, Keep"
            };
            msgbox.ShowDialog();

            if (!msgbox.OkClicked) return;

            if (item.LocalWorkScopeId == 0)
            {
                WSItemsCollection.Remove(item);
                return;
            }

            var model = CommonMethods.CopyTo<WorkScopeModel>(item);

            var progressBar = new frmProgressBar
            {
                IsIndeterminate = true
            };
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                var dal = new WorkScopeDAL();
                int result = dal.Delete(model.LocalWorkScopeId);

                if (result > 0)
                {
                    OnItemSaved?.Invoke(model, null);

                    var deleted = new DeletedItem { Id = model.WorkScopeId };
                    var sync = dal.SyncDelete(new List<DeletedItem> { deleted });

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        if (sync > 0)
                            OnItemSynced?.Invoke(model, null);

                        WSItemsCollection.Remove(item);
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new frmMessageBox
                        {
                            Message = "Delete failed.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok"
                        }.ShowDialog();
                    });
                }
            });
        }
        /// <summary>
        /// Recomputes everything from WSItemsCollection. An empty grid sets DailyWorkScopeTotals to
        /// null and leaves Activity untouched. Otherwise it builds a TOTAL row and, when
        /// CurrentModel exists, replaces its Activity with one line per scope row.
        /// </summary>
        private void UpdateWorkScopeTotals()
        {
            if (WSItemsCollection == null || WSItemsCollection.Count == 0)
            {
                DailyWorkScopeTotals = null;
                return;
            }

            var totals = new WorkScopeModel
            {
                WorkScope = "TOTAL",
                EstDaysOnTask = WSItemsCollection.Sum(x => x.EstDaysOnTask ?? 0),
                DaysOnTask = WSItemsCollection.Sum(x => x.DaysOnTask ?? 0),
                DaysRemaining = WSItemsCollection.Sum(x => x.DaysRemaining ?? 0)
            };

            // Percent complete is on-task days over on-task plus remaining days. DaysOnTask 6 and
            // DaysRemaining 2 give 6 / 8 * 100 = 75.00, and zero total days gives 0. EstDaysOnTask
            // is summed but plays no part in the percentage.
            decimal totalOnTask = totals.DaysOnTask ?? 0;
            decimal totalRemain = totals.DaysRemaining ?? 0;

            decimal totalDays = totalOnTask + totalRemain;
            totals.PctCompleted = totalDays > 0 ? Math.Round((totalOnTask / totalDays) * 100m, 2) : 0;

            // Build paragraph text
            var sb = new System.Text.StringBuilder();
            foreach (var item in WSItemsCollection)
            {
                // Each line uses the row's stored PctCompleted, not a recalculated one, and the
                // 0.## format drops trailing zeros. A value of 37.50 prints "Blasting is 37.5%
                // completed", and a null value prints 0.
                sb.AppendLine($"{item.WorkScope} is {item.PctCompleted ?? 0:0.##}% completed");
            }
            if (CurrentModel != null)
            {
                CurrentModel.Activity = sb.ToString().TrimEnd();
            }
            
            // Raised for CurrentModel as a whole, so bindings that go through it, such as
            // Activity, read the new text.
            OnPropertyChanged(nameof(CurrentModel));
            DailyWorkScopeTotals = totals;
        }

        /// <summary>
        /// CollectionChanged fires only when rows are added, removed, replaced, moved or reset, not
        /// when a value in an existing row changes. Edits to row values therefore need this call to
        /// update the totals and Activity.
        /// </summary>
        public void RefreshWorkScopeTotals()
        {
            UpdateWorkScopeTotals();
        }

        /// <summary>
        /// Only a blank WorkScope fails; negative or empty day counts pass. The first bad row stops
        /// the check.
        /// </summary>
        private bool ValidateWorkScopeRows(List<WorkScopeModel> rows, out string errorMessage)
        {
            errorMessage = null;

            foreach (var row in rows)
            {
                if (string.IsNullOrWhiteSpace(row.WorkScope))
                {
                    errorMessage = "Scope of Work cannot be empty.";
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Loads the rows for FetchDataParam.jobNo, clears their IsModified flags and assigns a new
        /// collection. The recalculation handler is an anonymous lambda attached to this instance
        /// only, and the totals are computed once immediately.
        /// </summary>
        private void LoadJobWorkScope()
        {
            var jobId = FetchDataParam.jobNo;
            var dal = new WorkScopeDAL();
            var list = dal.Get(new WorkScopeModel { JobNo = jobId });

            foreach (var item in list)
                item.IsModified = false;

            WSItemsCollection = new ObservableCollection<WorkScopeModel>(list);
            WSItemsCollection.CollectionChanged += (s, e) => UpdateWorkScopeTotals();
            UpdateWorkScopeTotals();

        }
        /// <summary>
        /// Rejects a From date later than the To date, comparing dates only, so equal days and
        /// open-ended ranges pass. This reload passes the current Keyword, as
        /// ExecuteClearDateFilter does.
        /// </summary>
        private void ExecuteApplyDateFilter   (object obj) {
            // Validate: DateFrom must not be after DateTo
            if (DateFilter.DateFrom.HasValue && DateFilter.DateTo.HasValue &&
                DateFilter.DateFrom.Value.Date > DateFilter.DateTo.Value.Date)
            {
                new frmMessageBox
                {
                    BoxTitle   = "Inspection Management System",
                    Message    = "\"Date From\" cannot be later than \"Date To\".\nPlease adjust the range.",
                    SubmitText = "OK",
                    CancelText = ""
                }.ShowDialog();
                return;
            }
            LoadData(Keyword);
        }
        /// <summary>
        /// Clears the filter and reloads with the current Keyword, so the text search survives the
        /// clear.
        /// </summary>
        private void ExecuteClearDateFilter   (object obj) { DateFilter.Clear(); LoadData(Keyword); }

    }
}
