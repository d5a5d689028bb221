/*
 * Drives the fetch window. The user picks a client, then a rig, then a job, from lists that
 * cascade from the local Clients, Rigs and Jobs DALs. The user can then refresh those lists or
 * download the chosen job's data from the server through a DataProcessor. Before a fetch starts,
 * the code requires internet access, all three selections and no pending unsynced local records,
 * and it offers to resume an incomplete fetch session saved for the same selection. The selection
 * and any resume state are written into FetchDataParam, and a session row is started or resumed
 * through FetchSessionDAL, before the DataProcessor starts. Completion and cancellation come back
 * through DataProcessor events, which are handled on the UI dispatcher.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    public class FetchViewModel : BaseViewModel
    {
        /// <summary>
        /// Cleared and then added again at each fetch start, after FetchDataParam has taken the new
        /// selection.
        /// </summary>
        FetchDataDetailsSession _fetchDataParam = new FetchDataDetailsSession();
        FetchSessionDAL _fetchSessionDAL = new FetchSessionDAL();
        /// <summary>
        /// Each refresh or fetch replaces this with a new instance and attaches the handlers to it,
        /// so handlers from an earlier run stay on the old instance only.
        /// </summary>
        DataProcessor dp = new DataProcessor();

        public List<ClientModel> Clients { get; set; }
        public ObservableCollection<RigModel> Rigs { get; set; }
        public ObservableCollection<JobModel> Jobs { get; set; }
        public ICommand FetchCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public event EventHandler OnFetchCompleted;
        public event EventHandler OnRefreshCompleted;
        /// <summary>
        /// Tells OnCompleted which message and which completion event to use; it is true only for a
        /// run started by RefreshData.
        /// </summary>
        public bool IsRefreshing = false;

        /// <summary>
        /// Changing the client resets the rig and job selections by writing their backing fields
        /// directly. This bypasses the SelectedRig setter and its job reload. The job list is
        /// emptied here and the new client's rigs are loaded last.
        /// </summary>
        public int SelectedClient
        {
            get { return _selectedClient; }
            set
            {
                _selectedClient = value;
                OnPropertyChanged("SelectedClient");

                _selectedRig = 0;
                OnPropertyChanged("SelectedRig");

                _selectedJob = 0;
                OnPropertyChanged("SelectedJob");

                Jobs = new ObservableCollection<JobModel>();
                OnPropertyChanged("Jobs");

                LoadRigsForClient(_selectedClient);
            }
        }
        /// <summary>
        /// Clears the job selection and reloads jobs for the new rig; the client selection is not
        /// touched.
        /// </summary>
        public int SelectedRig
        {
            get { return _selectedRig; }
            set
            {
                _selectedRig = value;
                OnPropertyChanged("SelectedRig");

                _selectedJob = 0;
                OnPropertyChanged("SelectedJob");

                LoadJobsForRig(_selectedRig);
            }
        }
        public int SelectedJob
        {
            get { return _selectedJob; }
            set { SetProperty(ref _selectedJob, value); }
        }

        private int _selectedClient;
        private int _selectedRig;
        private int _selectedJob;
        private bool _disableControls;
        /// <summary>
        /// Set true while a refresh or fetch runs. It goes back to false on cancellation, or when
        /// FetchData finds no connection at its start.
        /// </summary>
        public bool DisableControls
        {
            get { return _disableControls; }
            set { SetProperty(ref _disableControls, value); }
        }

        /// <summary>
        /// The fetch session table is ensured before anything queries it. All clients are loaded
        /// sorted by name, and the last selection is restored from FetchDataParam. The backing
        /// fields are assigned directly, after both lists are loaded, so the cascading setters
        /// cannot reset the restored rig and job to zero.
        /// </summary>
        public FetchViewModel()
        {
            Clients = new List<ClientModel>();
            Rigs = new ObservableCollection<RigModel>();
            Jobs = new ObservableCollection<JobModel>();
            FetchCommand = new RelayCommand(ExecuteFetchCommand);
            RefreshCommand = new RelayCommand(ExecuteRefreshCommand);

            _fetchSessionDAL.EnsureTable();

            Clients = new Clients().Get(null).OrderBy(x => x.ClientName).ToList();

            LoadRigsForClient(FetchDataParam.clientId);
            LoadJobsForRig(FetchDataParam.rigId);

            _selectedClient = FetchDataParam.clientId;
            _selectedRig = FetchDataParam.rigId;
            _selectedJob = FetchDataParam.jobNo;
        }

        /// <summary>
        /// A client id of zero or less gives an empty rig list without a query, and a null result
        /// from Get is treated as empty. A new collection is assigned each time, so the view learns
        /// of it through the property change, not through collection events.
        /// </summary>
        private void LoadRigsForClient(int clientId)
        {
            List<RigModel> rigs = new List<RigModel>();

            if (clientId > 0)
            {
                rigs = new Rigs().Get(new RigModel { ClientID = clientId }) ?? new List<RigModel>();

                rigs = rigs
                    .OrderBy(x => x.RigName)
                    .ToList();
            }

            Rigs = new ObservableCollection<RigModel>(rigs);
            OnPropertyChanged("Rigs");
        }

        /// <summary>
        /// Same pattern as LoadRigsForClient: no query for a rig id of zero or less, null treated
        /// as empty, and jobs sorted by JobNumber.
        /// </summary>
        private void LoadJobsForRig(int rigId)
        {
            List<JobModel> jobs = new List<JobModel>();

            if (rigId > 0)
            {
                jobs = new Jobs().Get(new JobModel { RigID = rigId }) ?? new List<JobModel>();

                jobs = jobs
                    .OrderBy(x => x.JobNumber)
                    .ToList();
            }

            Jobs = new ObservableCollection<JobModel>(jobs);
            OnPropertyChanged("Jobs");
        }

        /// <summary>
        /// With no connection the message appears once, from this check, because the method returns
        /// before RefreshData runs its own check.
        /// </summary>
        private void ExecuteRefreshCommand(object obj)
        {
            if (!EnsureInternetAvailableForFetch())
                return;

            RefreshData();
        }

        /// <summary>
        /// The gates run in order: connectivity, then complete selection, then pending sync data,
        /// then resume or fresh-fetch confirmation. Each gate shows its own dialog and stops the
        /// fetch.
        /// </summary>
        private void ExecuteFetchCommand(object obj)
        {
            if (!EnsureInternetAvailableForFetch())
                return;

            // Zero is the value the cascading setters reset to, so it means that level is not
            // selected.
            if ((SelectedRig == 0 || SelectedJob == 0) || SelectedClient == 0)
            {
                frmMessageBox msg = new frmMessageBox
                {
                    Message = "Please select all fields",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = "Cancel"
                };
                msg.ShowDialog();
                return;
            }

            string unsyncedDataMessage;
            // A fetch is refused while any local record is still pending sync. This check runs
            // before any fetch session is looked up.
            if (HasUnsyncedLocalData(out unsyncedDataMessage))
            {
                frmMessageBox unsyncedDataMessageBox = new frmMessageBox
                {
                    BoxTitle = "Inspection Management System [Ver:1.0.2]", Message = unsyncedDataMessage,
                    SubmitText = "Ok, Got It",CancelText = ""
                    
                };
                unsyncedDataMessageBox.ShowDialog();
                return;
            }

            // Only a session recorded for exactly this client, rig and job counts. If the user
            // declines to resume, the code falls through to the erase-and-refetch confirmation;
            // declining that as well starts nothing.
            FetchSession incompleteSession = _fetchSessionDAL.GetLatestIncomplete(
                SelectedClient,
                SelectedRig,
                SelectedJob);

            if (incompleteSession != null)
            {
                if (incompleteSession != null)
                {
                    bool resumeFetch = AskUserToResumeFetch(incompleteSession);

                    if (resumeFetch)
                    {
                        FetchData(true, incompleteSession, false);
                        return;
                    }
                }
            }

            frmMessageBox msg2 = new frmMessageBox
            {
                BoxTitle = "Inspection Management System [Ver:1.0.2]",
                Message = "Do you want to erase saved data and Refetch?",
                SubmitText = "Yes, Go Ahead!",
                CancelText = "No, Keep It"
            };
            msg2.ShowDialog();
            if (msg2.OkClicked)
            {
                FetchData();
            }
        }

        /// <summary>
        /// Unlike FetchData, this path writes no selection or session state. It disables the
        /// controls, sets IsRefreshing so completion reports a list refresh, and runs
        /// DefaultOrRefreshData on a fresh DataProcessor.
        /// </summary>
        public void RefreshData()
        {
            if (!EnsureInternetAvailableForFetch())
                return;

            DisableControls = true;
            IsRefreshing = true;
            dp = new DataProcessor();
            dp.OnCompleted += OnCompleted;
            dp.OnCancelled += OnCancelled;
            dp.DefaultOrRefreshData();
        }

        public void FetchData()
        {
            FetchData(false, null, false);
        }

        /// <summary>
        /// The current selection is copied into FetchDataParam first. Both branches call
        /// ResetFetchResumeState before setting anything, so resume flags from an earlier run do
        /// not carry over, and both set hasIncompleteFetchSession to false. Resuming reuses the old
        /// session id and marks the session resumed; otherwise a new session is started and its id
        /// is stored.
        /// </summary>
        public void FetchData(bool resumeFromIncompleteSession, FetchSession incompleteSession, bool continueWithoutClearing)
        {
            if (!EnsureInternetAvailableForFetch())
            {
                DisableControls = false;
                return;
            }

            DisableControls = true;
            IsRefreshing = false;

            FetchDataParam.rigId = SelectedRig;
            FetchDataParam.jobNo = SelectedJob;
            FetchDataParam.clientId = SelectedClient;

            _fetchDataParam.Clear();
            _fetchDataParam.Add();

            if (resumeFromIncompleteSession && incompleteSession != null)
            {
                // The same GetResumeStepIndex and Normalize pair is used in AskUserToResumeFetch,
                // so the step shown to the user matches the step resumed here.
                int resumeStepIndex = FetchStepHelper.GetResumeStepIndex(incompleteSession);
                FetchStep resumeStep = FetchStepHelper.Normalize(resumeStepIndex);

                FetchDataParam.ResetFetchResumeState();
                FetchDataParam.fetchSessionId = incompleteSession.Id;
                FetchDataParam.resumeFetchFromStep = true;
                FetchDataParam.resumeFetchStepIndex = (int)resumeStep;
                FetchDataParam.hasIncompleteFetchSession = false;

                // Page-level resume applies only to the inspection items step with at least one
                // saved page. For example, LastSuccessfulPage 4 and TotalPages 10 set the fetch to
                // start at page 5 of 10; with LastSuccessfulPage 0 the step runs from its start.
                if (resumeStep == FetchStep.InspectionItems && incompleteSession.LastSuccessfulPage > 0)
                {
                    FetchDataParam.resumeInspectionItemsFetch = true;
                    FetchDataParam.resumeInspectionItemsLastSuccessfulPage = incompleteSession.LastSuccessfulPage;
                    FetchDataParam.resumeInspectionItemsStartPage = incompleteSession.LastSuccessfulPage + 1;
                    FetchDataParam.resumeInspectionItemsTotalPages = incompleteSession.TotalPages;
                }

                _fetchSessionDAL.ResumeFromStep(
                    incompleteSession.Id,
                    resumeStep,
                    "Fetch will resume from " + FetchStepHelper.GetDisplayName(resumeStep));
            }
            else
            {
                FetchDataParam.ResetFetchResumeState();
                FetchDataParam.fetchSessionId = _fetchSessionDAL.StartSession(
                    SelectedClient,
                    SelectedRig,
                    SelectedJob,
                    "Fetch started from Fetch window");
                FetchDataParam.hasIncompleteFetchSession = false;
            }

            dp = new DataProcessor();
            dp.OnCompleted += OnCompleted;
            dp.OnCancelled += OnCancelled;
            dp.FetchData();
        }
        /// <summary>
        /// Returns true at once when the connectivity check passes. Otherwise it shows the offline
        /// explanation and returns false, and every caller then returns without starting work.
        /// </summary>
        private bool EnsureInternetAvailableForFetch()
        {
            if (InternetChecker.CheckForInternetConnection())
                return true;

            frmMessageBox msg = new frmMessageBox
            {
                Message =
                    "Internet connection is not available. " +
                    "Fetch requires an active internet connection because it downloads the latest data from the server. " +
                    "Please connect to the internet and try again. " +
                    "You can continue working offline with the data already available on this device.",
                BoxTitle = "Inspection Management System [Ver:1.0.2]",
                SubmitText = "Ok",
                CancelText = ""
            };
            msg.ShowDialog();

            return false;
        }
        /// <summary>
        /// Each pending count is a total minus its synced count from the shared sync summary, plus
        /// whatever DailyMeetingDAL.Count(true) returns for meetings. For example, 120 items with
        /// 118 synced plus 3 meetings gives 2 + 3 = 5, which blocks the fetch. The message stays
        /// empty when the method returns false.
        /// </summary>
        private bool HasUnsyncedLocalData(out string message)
        {
            message = string.Empty;

            // Use same source used by Sync Window
            SyncDetail detail = CommonMethods.GetSyncInfo();

            int inspectionItemsOut = detail.TotalItems - detail.SyncedItems;
            int dailyMeetingsOut = new DailyMeetingDAL().Count(true);
            int inspectionPicturesOut = detail.TotalItemPictures - detail.SyncedItemPictures;
            int correctiveActionsOut = detail.TotalCorrectiveActions - detail.SyncedCorrectiveActions;
            int correctiveActionPicturesOut = detail.TotalCorrectiveActionPictures - detail.SyncedCorrectiveActionPictures;

            int totalUnsynced = inspectionItemsOut +
                                dailyMeetingsOut +
                                inspectionPicturesOut +
                                correctiveActionsOut +
                                correctiveActionPicturesOut;

            if (totalUnsynced > 0)
            {
                message =
                    "Refetch cannot continue because there is still local data waiting to sync." +
                    Environment.NewLine + Environment.NewLine +
                    "Pending records summary:" + Environment.NewLine +
                    "Inspection records: " + inspectionItemsOut + Environment.NewLine +
                    "Daily Meeting records: " + dailyMeetingsOut + Environment.NewLine +
                    "Inspection / Daily Meeting pictures: " + inspectionPicturesOut + Environment.NewLine +
                    "Corrective actions: " + correctiveActionsOut + Environment.NewLine +
                    "Corrective action pictures: " + correctiveActionPicturesOut +
                    Environment.NewLine + Environment.NewLine +
                    "Please sync pending data first, then try Fetch again.";

                return true;
            }

            return false;
        }

        /// <summary>
        /// As a side effect, hasIncompleteFetchSession is set true before asking; FetchData sets it
        /// back to false on either path. The text depends on the resume step: inspection items with
        /// saved pages name the next page, for example page 7 after LastSuccessfulPage 6, while
        /// other steps are described as redone in full. Only the resume button returns true.
        /// </summary>
        private bool AskUserToResumeFetch(FetchSession incompleteSession)
        {
            if (incompleteSession == null)
                return false;

            FetchDataParam.hasIncompleteFetchSession = true;

            int resumeStepIndex = FetchStepHelper.GetResumeStepIndex(incompleteSession);
            FetchStep resumeStep = FetchStepHelper.Normalize(resumeStepIndex);
            string resumeStepName = FetchStepHelper.GetDisplayName(resumeStep);

            string message =
                "Previous fetch did not complete properly." +
                Environment.NewLine + Environment.NewLine +
                "Status: " + incompleteSession.Status + Environment.NewLine +
                "Last stage: " + incompleteSession.CurrentStage + Environment.NewLine +
                "Resume from step: " + resumeStepName + Environment.NewLine +
                "Last updated: " + incompleteSession.UpdatedOn;

            if (!string.IsNullOrWhiteSpace(incompleteSession.ErrorMessage))
            {
                message +=
                    Environment.NewLine +
                    "Error: " + incompleteSession.ErrorMessage;
            }

            message +=
                Environment.NewLine + Environment.NewLine +
                "If you resume, the app will not clear all local tables.";

            if (resumeStep == FetchStep.InspectionItems && incompleteSession.LastSuccessfulPage > 0)
            {
                message +=
                    Environment.NewLine +
                    "Inspection Items will continue from page " +
                    (incompleteSession.LastSuccessfulPage + 1).ToString() + "." +
                    Environment.NewLine +
                    "Before saving a resumed page, the app will remove any existing rows for that page to avoid duplicates.";
            }
            else
            {
                message +=
                    Environment.NewLine +
                    "It will clear only the data related to the resume step, fetch that step again, and then continue the remaining steps.";
            }

            message +=
                Environment.NewLine + Environment.NewLine +
                "Do you want to resume the fetch process?";

            frmMessageBox msg = new frmMessageBox
            {
                BoxTitle = "Inspection Management System [Ver:1.0.2]",
                Message = message,
                SubmitText = "Resume Fetch",
                CancelText = "Start Clean"
            };

            msg.ShowDialog();

            return msg.OkClicked;
        }

        /// <summary>
        /// The handler goes through the UI dispatcher with Invoke before it changes the bound
        /// property.
        /// </summary>
        private void OnCancelled(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                DisableControls = false;
            });
        }

        /// <summary>
        /// The message depends on IsRefreshing. After the dialog closes, OnRefreshCompleted or
        /// OnFetchCompleted is raised with null sender and args. If OK was clicked, the first open
        /// fetch data window, used as the dialog's owner, is closed; if none is open, Owner is null
        /// and nothing closes.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                frmFetchMessageBox msg = new frmFetchMessageBox
                {
                    Owner = Application.Current.Windows.OfType<Views.frmFetchData>().FirstOrDefault(),
                    BoxTitle = "Inspection Management System [Ver:1.0.2]",
                    Message = IsRefreshing == true ? "Clients, Rigs and Jobs populated successfully in the dropdowns." : "Selected job data fetched successfully.",
                    SubmitText = "OK"
                };
                msg.ShowDialog();
                if (IsRefreshing) OnRefreshCompleted?.Invoke(null, null);
                else OnFetchCompleted?.Invoke(null, null);
                if (msg.OkClicked)
                {
                    msg.Owner?.Close();
                }
            });
        }
    }
}
