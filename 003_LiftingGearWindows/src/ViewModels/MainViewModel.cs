/*
 * Drives the main window: it holds the fetched job details and per-category sync counts, exposes
 * Fetch and Sync commands, and reacts to events from a DataProcessor. On construction it either
 * creates a login session and downloads default data, or restores sync counts and job details from
 * the existing session. It then starts a 30-second timer that pushes pending local data once the
 * internet has been back for a while. Manual and automatic sync share the DisableControls flag and
 * the static FetchDataParam/SyncDataParam state. The processor's completion event is handled in
 * OnProcessCompleted, which reloads counts on the UI thread and tells the user the outcome.
 */
using System;
using System.Linq;
using LiftingGear_Windows.DAL;
using System.Windows.Input;
using System.Windows.Threading;
using LiftingGear_Windows.Classes;
using System.Windows;
using System.Windows.Controls;
using DORVERIX.Entities;
using System.Windows.Media;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Models;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// Inherits from ViewModelBase and represents the view model for the main view, and including properties and commands for it.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region Private Fields
        private string _selectedMenuTitle;
        private bool _disableControls;
        private FetchDataDetails _jobInfo;
        private SyncDetail _syncInfo;
        /// <summary>
        /// MinValue means no auto sync has been attempted yet, so the first attempt skips the retry
        /// wait.
        /// </summary>
        private DateTime _lastAutoSyncAttempt = DateTime.MinValue;
        private DispatcherTimer _autoSyncTimer;
        /// <summary>
        /// Time the timer first saw the connection after an offline period; reset to MinValue
        /// whenever a tick finds no internet.
        /// </summary>
        private DateTime _internetAvailableSince = DateTime.MinValue;
        /// <summary>
        /// Connection state seen by the previous tick, used to detect the offline-to-online
        /// transition.
        /// </summary>
        private bool _wasInternetAvailable = false;
        /// <summary>
        /// All three intervals are in seconds. The check interval is the timer period, so the other
        /// two only take effect at whole ticks: the 15-second start delay effectively becomes one
        /// 30-second tick.
        /// </summary>
        private const int AutoSyncCheckIntervalSeconds = 30;
        private const int AutoSyncStartDelaySeconds = 15;
        private const int AutoSyncRetryDelaySeconds = 120;
        private SolidColorBrush _inspectionItemStatusForeground;
        private SolidColorBrush _inspectionItemPicturesForeground;
        private SolidColorBrush _containerEqpForeground;
        private SolidColorBrush _corrActionStatusForeground;
        private SolidColorBrush _corrActionPicturesForeground;
        private Views.frmEditEquipmentColors _colorEditor;
        private Login _login = new Login();
        #endregion
        
        #region Properties
        public event EventHandler OnDataFetched;
        /// <summary>
        /// Gets or sets the FetchDataDetails object used to fetch data details.
        /// </summary>
        public FetchDataDetails JobInfo
        {
            get { return _jobInfo; }
            set { SetProperty<FetchDataDetails>(ref _jobInfo, value, "JobInfo"); }
        }
        public SolidColorBrush InspectionItemStatusForeground
        {
            get { return _inspectionItemStatusForeground; }
            set { SetProperty<SolidColorBrush>(ref _inspectionItemStatusForeground, value, "InspectionItemStatusForeground"); }
        }
        public SolidColorBrush InspectionItemPicturesForeground
        {
            get { return _inspectionItemPicturesForeground; }
            set { SetProperty<SolidColorBrush>(ref _inspectionItemPicturesForeground, value, "InspectionItemPicturesForeground"); }
        }
        public SolidColorBrush ContainerEqpForeground
        {
            get { return _containerEqpForeground; }
            set { SetProperty<SolidColorBrush>(ref _containerEqpForeground, value, "ContainerEqpForeground"); }
        }
        public SolidColorBrush CorrActionStatusForeground
        {
            get { return _corrActionStatusForeground; }
            set { SetProperty<SolidColorBrush>(ref _corrActionStatusForeground, value, "CorrActionStatusForeground"); }
        }
        public SolidColorBrush CorrActionPicturesForeground
        {
            get { return _corrActionPicturesForeground; }
            set { SetProperty<SolidColorBrush>(ref _corrActionPicturesForeground, value, "CorrActionPicturesForeground"); }
        }

        /// <summary>
        /// Gets or sets the SyncDetail object used to store sync details.
        /// </summary>
        public SyncDetail SyncInfo
        {
            get { return _syncInfo; }
            set
            {
                SetProperty<SyncDetail>(ref _syncInfo, value, "SyncInfo");
                // Each brush is recomputed from the new value after SetProperty stores it: red
                // when a category's total differs from its synced count, green when they are
                // equal. For example, TotalItems 10 and SyncedItems 7 gives Red for
                // InspectionItemStatusForeground. Assigning SyncInfo therefore refreshes all five
                // colours at once.
                InspectionItemStatusForeground = (_syncInfo.TotalItems != _syncInfo.SyncedItems)? Brushes.Red : Brushes.Green;
                InspectionItemPicturesForeground = (_syncInfo.TotalItemPictures != _syncInfo.SyncedItemPictures) ? Brushes.Red : Brushes.Green;
                ContainerEqpForeground = (_syncInfo. TotalContainerEquip != _syncInfo.SyncedContainerEquip)? Brushes.Red : Brushes.Green;
                CorrActionStatusForeground = (_syncInfo.TotalCorrectiveActions != _syncInfo.SyncedCorrectiveActions)? Brushes.Red : Brushes.Green;
                CorrActionPicturesForeground = (_syncInfo.TotalCorrectiveActionPictures != _syncInfo.SyncedCorrectiveActionPictures) ? Brushes.Red : Brushes.Green;
            }
        }

        /// <summary>
        /// Gets or sets the title of the selected menu item.
        /// </summary>
        public string SelectedMenuTitle
        {
            get { return _selectedMenuTitle; }
            set { SetProperty<string>(ref _selectedMenuTitle, value, "SelectedMenuTitle"); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the controls should be disabled.
        /// </summary>
        public bool DisableControls
        {
            get { return _disableControls; }
            set { SetProperty<bool>(ref _disableControls, value, "DisableControls"); }
        }
        /// <summary>
        /// Gets or sets the command to fetch data.
        /// </summary>
        public ICommand FetchCommand { get; set; }
        /// <summary>
        /// Gets or sets the command to sync data.
        /// </summary>
        public ICommand SyncCommand { get; set; }
        /// <summary>
        /// Gets or sets the data sync process.
        /// </summary>
        public DataProcessor DataHandler { get; set; }
        /// <summary>
        /// Occurs when a refresh is completed.
        /// </summary>
        public event EventHandler OnDataRefresh;
        public event EventHandler OnDataInitialized;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        public MainViewModel()
        {
            DisableControls = false;
            // DataHandler must exist before its events are subscribed below. SyncInfo starts as a
            // fresh SyncDetail so the brushes have values before any real counts are loaded.
            DataHandler = new DataProcessor();
            JobInfo = new FetchDataDetails();
            SyncInfo = new SyncDetail();
            DataHandler.OnSynced += OnSynced;
            DataHandler.OnCompleted += OnProcessCompleted;
            // A cancelled process only re-enables the controls; sync counts are not reloaded.
            DataHandler.OnCancelled += (s, e) => DisableControls = false;
            FetchCommand = new RelayCommand(ExecuteFetchCommand);
            SyncCommand = new RelayCommand(ExecuteSyncCommand);
            CommonMethods.LoadVersionInfo();
            // The warning shows only when the version check reports an outdated build and supplies
            // a message; an outdated result with no message leaves it hidden.
            if (!VersionCheckInfo.IsLatest && !string.IsNullOrEmpty(VersionCheckInfo.ErrorMessage))
            {
                VersionWarningMessage = VersionCheckInfo.ErrorMessage;
                IsVersionWarningVisible = true;
            }
            else
            {
                IsVersionWarningVisible = false;
            }
            // Without a stored login session, a session for the system user is created and default
            // data is downloaded, and GetDefaultData disables the controls. Otherwise the locally
            // stored sync counts are reloaded, and job details are restored from the session when
            // any of rig, job or client id is set.
            if (!_login.IsAvailableLoginSession())
            {
                _login.AddLoginSession(GetLoginParameter.SystemUser);

                GetDefaultData();
            }
            else
            {
                SyncInfo = CommonMethods.GetSyncInfo();
                if (FetchDataParam.rigId > 0 || FetchDataParam.jobNo > 0 || FetchDataParam.clientId > 0)
                    JobInfo = new FetchDataDetailsSession().GetDetail();
            }
            // The monitor starts last, after SyncInfo and JobInfo are in place.
            StartAutoSyncMonitor();
        }

        #endregion

        #region Events
        private void OnProcessCompleted(object sender, EventArgs e)
        {
            // Both sync flags are read before the Invoke so the branch below reflects the process
            // that just finished. An empty status message falls back to the default success text.
            var wasAutoSync = SyncDataParam.lastSyncWasAutomatic;
            var syncStatusMessage = string.IsNullOrWhiteSpace(SyncDataParam.lastSyncStatusMessage)
                ? "Auto sync completed successfully."
                : SyncDataParam.lastSyncStatusMessage;
            DisableControls = false;
            Application.Current.Dispatcher.Invoke(() =>
            {
                SyncInfo = CommonMethods.GetSyncInfo();

                // Auto sync shows a notification and clears both flags, so a later manual
                // completion is not mistaken for automatic. A manual run with any of client, rig
                // or job id at zero gets the fetch-first prompt instead of the completion message.
                if (wasAutoSync)
                {
                    new Alerts().ShowNotification(syncStatusMessage, true);
                    SyncDataParam.lastSyncWasAutomatic = false;
                    SyncDataParam.lastSyncStatusMessage = string.Empty;
                }
                else if ((FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0) || FetchDataParam.jobNo == 0)
                {
                    frmMessageBox msgBox = new frmMessageBox
                    {
                        Message = "Kindly Fetch the Client/Rig/Job Data First.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = ""
                    };

                    msgBox.ShowDialog();
                }
                else
                {
                    frmMessageBox msgBox = new frmMessageBox
                    {
                        Message = "Syncronization Completed ...",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = ""
                    };

                    msgBox.ShowDialog();
                }
                // Raised in every branch, after SyncInfo has been reloaded.
                OnDataInitialized?.Invoke(null, null);
            });
        }

        /// <summary>
        /// Starts timer that automatically syncs pending local data when internet is available.
        /// </summary>
        private void StartAutoSyncMonitor()
        {
            // A DispatcherTimer ticks on the dispatcher of the thread that created it, so the tick
            // handler touches bound properties and windows without marshalling.
            _autoSyncTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(AutoSyncCheckIntervalSeconds)
            };
            _autoSyncTimer.Tick += AutoSyncTimer_Tick;
            _autoSyncTimer.Start();
        }
        /// <summary>
        /// Returns true to let sync proceed. It does so immediately when there is no internet,
        /// skipping the token check, or when AuthSessionManager confirms a valid access token. When
        /// re-login is required it redirects to login and returns false. Any other failure returns
        /// false, with a message box only for manual sync, so the timer never waits on a dialog.
        /// Exceptions are logged and also return false.
        /// </summary>
        private bool EnsureAuthenticationBeforeSync(bool isAutoSync)
        {
            try
            {
                if (!InternetChecker.CheckForInternetConnection())
                    return true;
                var ready = AuthSessionManager.EnsureValidAccessToken();
                if (ready)
                    return true;
                if (AuthSessionManager.IsReLoginRequired)
                {
                    AuthSessionManager.RedirectToLoginForExpiredSession();
                    return false;
                }
                if (!isAutoSync)
                {
                    frmMessageBox msgBox = new frmMessageBox
                    {
                        Message = "The server session could not be verified at this time. Please try Sync again shortly. Your local data is safe and will remain available.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = ""
                    };
                    msgBox.ShowDialog();
                }
                return false;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "MainViewModel.EnsureAuthenticationBeforeSync");
                return false;
            }
        }
        /// <summary>
        /// Runs periodically to detect internet return and trigger sync automatically if there is pending local data.
        /// </summary>
        private void AutoSyncTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Skips the tick while a fetch or sync is running, controls are disabled or a
                // progress window is visible. Connection tracking is not updated on skipped ticks.
                if (FetchDataParam.isFetchInProgress || SyncDataParam.isSyncInProgress || DisableControls || IsAnyProgressWindowOpen())
                    return;

                var isInternetAvailable = InternetChecker.CheckForInternetConnection();
                if (!isInternetAvailable)
                {
                    // Going offline resets transition tracking, so the start delay applies again
                    // when the connection returns.
                    _wasInternetAvailable = false;
                    _internetAvailableSince = DateTime.MinValue;
                    return;
                }

                // The first tick online only records the time. With a 30-second period, the next
                // tick is already past the 15-second delay, so sync is considered one tick after
                // the connection is seen.
                if (!_wasInternetAvailable)
                {
                    _wasInternetAvailable = true;
                    _internetAvailableSince = DateTime.Now;
                    return;
                }

                if (_internetAvailableSince != DateTime.MinValue && (DateTime.Now - _internetAvailableSince).TotalSeconds < AutoSyncStartDelaySeconds)
                    return;

                // Retry throttle: after an attempt at time T, ticks at roughly T+30, T+60 and T+90
                // are skipped. The attempt can repeat around T+120 if data is still pending.
                if (_lastAutoSyncAttempt != DateTime.MinValue && (DateTime.Now - _lastAutoSyncAttempt).TotalSeconds < AutoSyncRetryDelaySeconds)
                    return;

                // Pending data is checked before authentication, so no token work happens when
                // nothing needs pushing.
                if (!HasPendingSyncData())
                    return;
                if (!EnsureAuthenticationBeforeSync(isAutoSync: true))
                    return;
                // The attempt time is stamped only after authentication passes, so a failed check
                // is retried on the next eligible tick rather than after 120 seconds.
                _lastAutoSyncAttempt = DateTime.Now;
                SyncDataParam.lastSyncWasAutomatic = true;
                SyncDataParam.lastSyncStatusMessage = string.Empty;
                new Alerts().ShowNotification("Auto sync started...", true);
                // Unlike manual sync, DisableControls is not set here. The flags set above make
                // OnProcessCompleted show a notification instead of a dialog.
                DataHandler.SyncData(isAutoSync: true);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so the timer keeps running.
                CommonMethods.LogError(ex.Message, "MainViewModel.AutoSyncTimer_Tick");
            }
        }

        /// <summary>
        /// Reloads sync counts, which also refreshes the status brushes through SyncInfo. Returns
        /// true when any total exceeds its synced count, the daily meeting DAL counts records with
        /// true, or deleted records await sync. For example, TotalItemPictures 4 and
        /// SyncedItemPictures 4, with every other pair equal, gives false unless meetings or
        /// deletions are pending. Errors are logged and treated as nothing pending.
        /// </summary>
        private bool HasPendingSyncData()
        {
            try
            {
                var info = CommonMethods.GetSyncInfo();
                SyncInfo = info;
                if (info == null) return false;
                var dailyMeetingSummary = new DailyMeetingDAL().Count(true);

                return info.TotalItems > info.SyncedItems ||
                    dailyMeetingSummary > 0 ||
                    info.TotalItemPictures > info.SyncedItemPictures ||
                    info.TotalCorrectiveActions > info.SyncedCorrectiveActions ||
                    info.TotalCorrectiveActionPictures > info.SyncedCorrectiveActionPictures ||
                    CommonMethods.HasPendingDeletedSync();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "MainViewModel.HasPendingSyncData");
                return false;
            }
        }

        private bool IsAnyProgressWindowOpen()
        {
            try
            {
                // Visible frmProgressBar windows count as a running operation; any exception while
                // enumerating windows is treated as none open.
                return Application.Current.Windows.OfType<frmProgressBar>().Any(x => x.IsVisible);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Fetch is blocked offline with an explanatory dialog; returns true only when a connection
        /// is detected.
        /// </summary>
        private bool EnsureInternetAvailableForFetch()
        {
            if (InternetChecker.CheckForInternetConnection())
                return true;

            frmMessageBox msgBox = new frmMessageBox
            {
                Message = "Internet connection is not available. Fetch requires an active internet connection because it downloads the latest data from the server. " +
                          "Please connect to the internet and try again. You can continue working offline with the data already available on this device.",
                BoxTitle = "Inspection Management System",
                SubmitText = "Ok",
                CancelText = ""
            };

            msgBox.ShowDialog();
            return false;
        }

        
        /// <summary>
        /// When the user clicks refresh button search for any change in server (for the current filter).
        /// It checks for any new records and load it, if that current filter is still active 
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteFetchCommand(object obj)
        {
            // Refuses a second fetch while FetchDataParam reports one running.
            if (FetchDataParam.isFetchInProgress)
            {
                frmMessageBox msgBox = new frmMessageBox
                {
                    Message = "Fetch is already running. Please wait for it to complete or use Cancel from the progress window.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = ""
                };

                msgBox.ShowDialog();
                return;
            }

            if (!EnsureInternetAvailableForFetch())
                return;

            // FetchViewModel's completion events are wired before ShowDialog so results from the
            // picker reach this view model. Close is called once the modal dialog returns.
            frmFetchData picker = new frmFetchData();
            FetchViewModel pickerVM = new FetchViewModel();
            pickerVM.OnFetchCompleted += OnFetchCompleted;
            pickerVM.OnRefreshCompleted += OnRefreshCompleted;
            picker.DataContext = pickerVM;
            picker.ShowDialog();
            picker.Close();
        }

        private void OnFetchCompleted(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Runs on the UI thread: job details come from the session and sync counts from
                // local storage, then OnDataFetched lets the view reload.
                JobInfo = new FetchDataDetailsSession().GetDetail();
                SyncInfo = CommonMethods.GetSyncInfo();
                OnDataFetched?.Invoke(null, null);
            });
        }

        private void OnRefreshCompleted(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Refresh updates job details and raises OnDataRefresh only when at least one of
                // rig, job or client id is set; sync counts are left unchanged.
                if (FetchDataParam.rigId > 0 || FetchDataParam.jobNo > 0 || FetchDataParam.clientId > 0)
                {
                    JobInfo = new FetchDataDetailsSession().GetDetail();
                    OnDataRefresh?.Invoke(null, null);
                }
            });
        }
        /// <summary>
        /// Syncs the data submitted into tablet to sever (submits local changes)
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteSyncCommand(object obj)
        {
            // Checks run in order: fetch running, sync running, authentication, then fetched ids.
            // Each failure shows a dialog or redirects to login, and stops before SyncData is
            // called.
            if (FetchDataParam.isFetchInProgress)
            {
                frmMessageBox msgBox = new frmMessageBox
                {
                    Message = "Fetch is currently running. Please wait for it to complete before starting sync.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = ""
                };

                msgBox.ShowDialog();
                return;
            }

            if (SyncDataParam.isSyncInProgress)
            {
                frmMessageBox msgBox = new frmMessageBox
                {
                    Message = "Sync is already running. Please wait for it to complete before starting another sync.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = ""
                };

                msgBox.ShowDialog();
                return;
            }

            if (!EnsureAuthenticationBeforeSync(isAutoSync: false))
                return;

            // Sync needs all three of client, rig and job id; any one at zero shows the
            // fetch-first prompt.
            if (FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                frmMessageBox msgBox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };

                msgBox.ShowDialog();
            }
            else
            {
                // The flags are cleared so OnProcessCompleted treats this as a manual sync.
                // DisableControls stays true until OnProcessCompleted or OnCancelled resets it.
                SyncDataParam.lastSyncWasAutomatic = false;
                SyncDataParam.lastSyncStatusMessage = string.Empty;
                DisableControls = true;
                DataHandler.SyncData(false);
            }
        }
        /// <summary>
        /// Occurs when a Sync process is done.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSynced(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() => {
                // Processor progress refreshes counts and brushes on the UI thread without
                // re-enabling controls.
                SyncInfo = CommonMethods.GetSyncInfo();
            });
            
        }
        /// <summary>
        /// When User Click MenuButton this event calls to load the selected page.
        /// </summary>
        /// <param name="obj"></param>
        public void OnMenuClick(object obj)
        {
            ListBoxItem selectedMenu = (ListBoxItem)obj;
            var title = selectedMenu.Content.ToString(); 
        }
        /// <summary>
        /// Download data from servers and store locally during initial stage
        /// </summary>
        public void GetDefaultData()
        {
            // Controls stay disabled until the processor raises OnCompleted or OnCancelled.
            DisableControls = true;
            DataHandler.DefaultOrRefreshData();
        }

        /// <summary>
        /// Opens the "Edit Equipment Colors" editor window
        /// for the current job's JobNo.
        /// </summary>
        public void OpenEditEquipmentColors(Window owner)
        {
            // A job number at or below zero means no job has been fetched, so the editor is not
            // opened.
            if (FetchDataParam.jobNo <= 0)
            {
                frmMessageBox msgBox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgBox.ShowDialog();
                return;
            }
            // The window is kept in a field so the save and cancel handlers below can close it
            // through the dispatcher.
            _colorEditor = new Views.frmEditEquipmentColors();
            var vm = new EditEquipmentColorsViewModel()
            {
                JobNo = FetchDataParam.jobNo
            };
            // Colours are loaded before the window is shown, so it opens with the job's current
            // values.
            vm.LoadColors();
            vm.OnSaved += (s, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // After saving, job details are reloaded from the session before the editor
                    // closes.
                    JobInfo = new FetchDataDetailsSession().GetDetail();
                    _colorEditor?.Close();
                });
            };
            vm.OnCancelled += (s, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _colorEditor?.Close();
                });
            };
            _colorEditor.DataContext = vm;
            // Setting Owner ties the modal editor to the calling window; ShowDialog blocks until
            // one of the handlers closes it.
            _colorEditor.Owner = owner;
            _colorEditor.ShowDialog();
        }
        #endregion
        #region Properties
        private string _versionWarningMessage;
        public string VersionWarningMessage
        {
            get => _versionWarningMessage;
            set => SetProperty<string>(ref _versionWarningMessage, value, "VersionWarningMessage");
        }
        private bool _isVersionWarningVisible;
        public bool IsVersionWarningVisible
        {
            get => _isVersionWarningVisible;
            set => SetProperty<bool>(ref _isVersionWarningVisible, value, "IsVersionWarningVisible");
        }
        #endregion
    }
}
