/*
 * Provides the shared machinery for the fetch workflow: progress-window updates, user
 * cancellation, session bookkeeping, per-step clearing of local tables, a per-run warning log, and
 * wrappers around API calls. RunFetchStep drives each step. It checks for cancellation, skips
 * steps that are already done or outside the helideck set, records the step in the fetch session
 * store, clears the step's tables, runs the step's action and marks the step completed. Critical
 * calls throw on any API problem, while ordinary calls log a warning and continue with an empty
 * response. Inspection items are fetched page by page and can resume from the page stored in
 * FetchDataParam.
 */
using DORVERIX.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : LiftingGear_Windows.ViewModels.BaseViewModel
    {

        public event EventHandler OnCompleted;
        public event EventHandler OnSynced;
        public event EventHandler OnCancelled;

        /// <summary>
        /// The progress window is shared by every UI helper below, and each helper reaches it only
        /// through the dispatcher, so the fetch logic can call them from a non-UI thread.
        /// </summary>
        frmProgressBar progressBar = new frmProgressBar();
        private ObservableCollection<ItemTypeModel> _selectedItemTypes;
        private List<MultipleChoiceItem> _selectedCategories;
        private DAL.InspectionResults resultDAL;
        private DAL.Standards _standardModels = new DAL.Standards();
        private DAL.StandardType _standardType = new DAL.StandardType();

        private DAL.FetchSessionDAL _fetchSessionDAL = new DAL.FetchSessionDAL();
        private DAL.SyncSessionDAL _syncSessionDAL = new DAL.SyncSessionDAL();

        private int _activeSyncSessionId = 0;
        private string _activeSyncStage = string.Empty;
        private readonly object _syncWarningLock = new object();
        private int _syncWarningCount = 0;
        private int _syncWarningRecordCount = 0;

        /// <summary>
        /// One lock covers both the warning counter and the writes to errlogs.txt, so the count
        /// shown in the final summary matches the entries in the file.
        /// </summary>
        private readonly object _fetchWarningLock = new object();
        private int _fetchWarningCount = 0;
        /// <summary>
        /// The cancel handler sets this flag on the UI thread and the fetch code reads it at its
        /// checkpoints, so it is marked volatile to make the change visible without a lock.
        /// </summary>
        private volatile bool _isFetchCancellationRequested = false;
        /// <summary>
        /// These mirror the running session and stage so the cancel handler, which cannot see the
        /// caller's ref stage variable, can record where the fetch stopped.
        /// </summary>
        private int _activeFetchSessionId = 0;
        private string _activeFetchStage = string.Empty;

        /// <summary>
        /// This flag will identify if the data is saved by DORVERIX or any other organization.
        /// </summary>
        private bool _isDORVERIXTracks;
        /// <summary>
        /// The value is worked out from Globals.CurrentOrganization on each read: an empty
        /// organization name gives true, otherwise the case-insensitive comparison with the single
        /// literal decides the result.
        /// </summary>
        public bool IsDORVERIXTracks
        {
            get
            {
                if (string.IsNullOrEmpty(Globals.CurrentOrganization.Organization))
                    return true;

                return Globals.CurrentOrganization.Organization.ToLower() != "solnolor";
            }
            set
            {
                SetProperty(ref _isDORVERIXTracks, value);
            }
        }

        public List<MultipleChoiceItem> SelectedCategories
        {
            get => _selectedCategories;
            set
            {
                SetProperty(ref _selectedCategories, value);
            }
        }

        /// <summary>
        /// Inspection items are requested this many per page; CalculateTotalPages turns a record
        /// count into pages, so 1234 records give 3 pages of 500.
        /// </summary>
        const int InspectionItemsFetchPageSize = 500;
        const int InspectionItemsSyncBatchSize = 25;
        const int ImageSyncBatchSize = 5;
        const int DetailSyncBatchSize = 25;

        List<ItemTypeDataModel> OriginalList = new List<ItemTypeDataModel>();


        public DataProcessor()
        {
            resultDAL = new DAL.InspectionResults();
        }










        #region "UI Interactions"
        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the notification has been created and shown on
        /// the UI thread.
        /// </summary>
        private void InformUI(string message, bool isSuccess)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Alerts alert = new Alerts();
                alert.ShowNotification(message, isSuccess);
            });
        }

        private void UpdateProgress(int progress)
        {
            UpdateProgress(progress, null);
        }

        /// <summary>
        /// Out-of-range values are clamped inside the dispatcher call: 130 becomes 100 and -5
        /// becomes 0. A null or blank status keeps the text that was shown before.
        /// </summary>
        private void UpdateProgress(int progress, string statusText)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (progress > 100)
                    progress = 100;
                if (progress < 0)
                    progress = 0;
                progressBar.Progress = progress;

                if (!string.IsNullOrWhiteSpace(statusText))
                    progressBar.StatusText = statusText;
            });
        }

        /// <summary>
        /// Blank text returns before any dispatcher call, so callers can pass an empty stage name
        /// without wiping the current status.
        /// </summary>
        private void UpdateProgressStatus(string statusText)
        {
            if (string.IsNullOrWhiteSpace(statusText))
                return;

            Application.Current.Dispatcher.Invoke(() =>
            {
                progressBar.StatusText = statusText;
            });
        }

        /// <summary>
        /// This handler only raises the flag and updates the session record; the fetch itself stops
        /// at its next ThrowIfFetchCancellationRequested checkpoint. Repeated clicks return at the
        /// first check. Errors from the session store are logged rather than thrown, because this
        /// runs as an event handler.
        /// </summary>
        private void RequestFetchCancellation(object sender, EventArgs e)
        {
            if (_isFetchCancellationRequested)
                return;

            _isFetchCancellationRequested = true;
            UpdateProgressStatus("Cancel requested. Please wait while the current safe operation finishes...");

            try
            {
                if (_activeFetchSessionId > 0)
                {
                    _fetchSessionDAL.CancelSession(_activeFetchSessionId,
                        string.IsNullOrWhiteSpace(_activeFetchStage) ? "Fetch cancellation requested" : _activeFetchStage,
                        "Fetch cancellation was requested by the user.");
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.RequestFetchCancellation", false);
            }
        }

        /// <summary>
        /// This is the cancellation checkpoint used before and after every API call and step. It
        /// records the cancellation in the session store again with the current stage, then throws
        /// OperationCanceledException. The fetch wrappers rethrow that exception instead of turning
        /// it into a warning.
        /// </summary>
        private void ThrowIfFetchCancellationRequested()
        {
            if (!_isFetchCancellationRequested)
                return;

            try
            {
                if (_activeFetchSessionId > 0)
                {
                    _fetchSessionDAL.CancelSession(_activeFetchSessionId,
                        string.IsNullOrWhiteSpace(_activeFetchStage) ? "Fetch cancelled" : _activeFetchStage,
                        "Fetch was cancelled by the user.");
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.ThrowIfFetchCancellationRequested", false);
            }

            throw new OperationCanceledException("Fetch was cancelled by the user.");
        }

        /// <summary>
        /// The cancel handler is removed before closing, so the window no longer calls back into
        /// this instance. Any exception from closing, such as from a window that is already closed,
        /// is swallowed.
        /// </summary>
        private void CloseProgressBarSafely()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    progressBar.CancelRequested -= RequestFetchCancellation;
                    progressBar.Close();
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// When the connection check passes, no dialog is shown. Otherwise an optional dialog with
        /// an empty cancel text is shown modally through Invoke, which blocks the caller until it
        /// is dismissed, and the method returns false so the server operation is not started.
        /// </summary>
        private bool EnsureInternetAvailableForServerOperation(string operationName, bool showMessage)
        {
            if (InternetChecker.CheckForInternetConnection())
                return true;

            if (showMessage)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    frmMessageBox objMessage = new frmMessageBox();
                    objMessage.Message = operationName + " cannot start because internet connection is not available. Please connect to the internet and try again. You can continue working offline with the data already available on this device.";
                    objMessage.BoxTitle = "Inspection Management System";
                    objMessage.SubmitText = "Ok";
                    objMessage.CancelText = "";
                    objMessage.ShowDialog();
                });
            }

            return false;
        }

        /// <summary>
        /// The stage is written to four places: the caller's local through ref, the shared fields
        /// read by the cancel handler, the status text, and the session store. The page suffix
        /// appears only when both numbers are positive, so page 3 of 12 shows "stage (Page 3 of
        /// 12)". A failure in the store is logged and does not stop the fetch.
        /// </summary>
        private void UpdateFetchSessionStage(int sessionId, ref string currentFetchStage, string stageName,
                                             int currentPage = 0, int totalPages = 0, int lastSuccessfulPage = 0)
        {
            currentFetchStage = stageName;
            _activeFetchSessionId = sessionId;
            _activeFetchStage = stageName;

            string progressText = stageName;
            if (currentPage > 0 && totalPages > 0)
                progressText = stageName + " (Page " + currentPage.ToString() + " of " + totalPages.ToString() + ")";

            UpdateProgressStatus(progressText);

            try
            {
                if (sessionId > 0)
                {
                    _fetchSessionDAL.UpdateStage(sessionId, stageName, currentPage, totalPages, lastSuccessfulPage, null);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.UpdateFetchSessionStage", false);
            }
        }

        /// <summary>
        /// Order matters here. The cancel check comes first. Resume and helideck filtering skip the
        /// step before anything is recorded. Tables are cleared only after the step is registered,
        /// and the step is marked completed only after its action and a second cancel check. A step
        /// cancelled or failed midway therefore stays incomplete and runs again on resume.
        /// </summary>
        private void RunFetchStep(int sessionId,
                                  ref string currentFetchStage,
                                  FetchStep step,
                                  string stageName,
                                  FetchStep startStep,
                                  bool clearDataBeforeStep,
                                  Action stepAction)
        {
            ThrowIfFetchCancellationRequested();

            // On resume, steps whose enum value is lower than the stored start step finished in an
            // earlier run, so they are skipped without clearing or refetching their data.
            if ((int)step < (int)startStep)
                return;

            // HelideckInspection handles only HelideckInspection-related fetch stages.
            if (!FetchStepHelper.IsHelideckRelatedFetchStep(step))
                return;

            string resolvedStageName = string.IsNullOrWhiteSpace(stageName) ? FetchStepHelper.GetDisplayName(step) : stageName;
            currentFetchStage = resolvedStageName;

            List<FetchStep> orderedSteps = FetchStepHelper.GetOrderedSteps();
            // A step missing from the ordered list gives IndexOf -1, so stepNumber becomes 0. The
            // status then shows no "Step x of y" text, and the progress computed after the step is
            // 0.
            int stepNumber = orderedSteps.IndexOf(step) + 1;
            if (stepNumber > 0)
                UpdateProgressStatus(resolvedStageName + " (Step " + stepNumber.ToString() + " of " + orderedSteps.Count.ToString() + ")");
            else
                UpdateProgressStatus(resolvedStageName);

            // A resumed inspection-items step carries the saved page position into the session
            // record. Every other step records zeros, meaning no paging state.
            if (ShouldKeepExistingDataForFetchStep(step))
            {
                _fetchSessionDAL.UpdateStep(sessionId, step, resolvedStageName,
                    FetchDataParam.resumeInspectionItemsStartPage,
                    FetchDataParam.resumeInspectionItemsTotalPages,
                    FetchDataParam.resumeInspectionItemsLastSuccessfulPage);
            }
            else
            {
                _fetchSessionDAL.UpdateStep(sessionId, step, resolvedStageName, 0, 0, 0);
            }

            // Resumed inspection items keep the rows from pages already stored, so clearing them
            // here would lose the work the resume is meant to keep, even when the caller asks for
            // clearing.
            if (clearDataBeforeStep && !ShouldKeepExistingDataForFetchStep(step))
            {
                ClearDataForFetchStep(step);
            }

            stepAction();

            ThrowIfFetchCancellationRequested();
            // With integer division, step 3 of 40 sets the bar to 300 / 40 = 7. The last step in
            // the list gives exactly 100.
            _fetchSessionDAL.MarkStepCompleted(sessionId, step, FetchStepHelper.GetDisplayName(step) + " completed");
            // The bar shows the share of the ordered steps done, so it reaches 100 at the last one.
            UpdateProgress(stepNumber * 100 / orderedSteps.Count);
        }

        /// <summary>
        /// A fresh fetch starts at SubCategories. A resumed fetch uses the stored step index after
        /// FetchStepHelper.Normalize has mapped it to a step.
        /// </summary>
        private FetchStep GetStartFetchStep()
        {
            if (!FetchDataParam.resumeFetchFromStep)
                return FetchStep.SubCategories;

            return FetchStepHelper.Normalize(FetchDataParam.resumeFetchStepIndex);
        }

        /// <summary>
        /// The selection is stored only when client, rig and job numbers are all positive. Clear
        /// runs before Add, so the earlier saved selection is removed before the new one is
        /// written. Errors are logged and never interrupt the fetch.
        /// </summary>
        private void PersistFetchDataSelection()
        {
            try
            {
                if (FetchDataParam.clientId <= 0 || FetchDataParam.rigId <= 0 || FetchDataParam.jobNo <= 0)
                    return;

                DAL.FetchDataDetailsSession fetchDataSession = new DAL.FetchDataDetailsSession();
                fetchDataSession.Clear();
                fetchDataSession.Add();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.PersistFetchDataSelection", false);
            }
        }

        /// <summary>
        /// Wipes every local table this fetch fills, along with the application log, in one pass.
        /// No session record or FetchDataParam state is touched here.
        /// </summary>
        private void ClearAllFetchData()
        {
            new DAL.CorrectiveActionStatus().Clear();
            new DAL.InspectionResultOption().Clear();
            new DAL.InternalRigLocation().Clear();
            new DAL.Rigs().Clear();
            new DAL.Jobs().Clear();
            new DAL.Clients().Clear();
            CommonMethods.ClearLogs();
            new DAL.InspectionUnit().Clear();
            new DAL.CategoryType().Clear();
            new DAL.Category().Clear();
            new DAL.SubCategory().Clear();
            new DAL.InspectionPromptOptions().Clear();
            new DAL.Manufacturer().Clear();
            new DAL.ItemTypeManufacturer().Clear();
            new DAL.PipeDetail().Clear();
            new DAL.PipeInspectionTool().Clear();
            new DAL.StandardType().Clear();
            new DAL.Standards().Clear();
            new DAL.ItemType().Clear();
            new DAL.ItemTypeCategory().Clear();
            new DAL.InspectionPrompts().Clear();
            new DAL.Criticality().Clear();
            new DAL.Sections().Clear();
            new DAL.Inspector().Clear();
            new DAL.JobInspector().Clear();
            new DAL.SuspectedAreas().Clear();

            new DAL.OrganizationSetting().Clear();
            new DAL.Well().Clear();
            new DAL.Locations().Clear();
            new DAL.InspectionItem().Clear();
            new DAL.InspectionItemPictures().Clear();
            new DAL.InspectionResults().Clear();
            new DAL.CorrectiveActions().Clear();
            new DAL.CorrectiveActionsPictures().Clear();
            new DAL.DailyMeetingPictures().Clear();
            new DAL.DailyMeetingDAL().Clear();
            new DAL.UTMInspectionDAL().Clear();
            new DAL.UTMInspPicturesDAL().Clear();
            new DAL.SOPDAL().Clear();
            new DAL.OptionSetDAL().Clear();
            new DAL.CraneLifingMediaDAL().Clear();
            new DAL.JobEquipmentDAL().Clear();
            new DAL.IRATAHoursDAL().Clear();
            new DAL.WorkScopeDAL().Clear();

            new DAL.AssetInventoryDAL().Clear();
            new DAL.RACategoryDAL().Clear();
            new DAL.RAEquipTypeDAL().Clear();
            new DAL.ContainerEquipDAL().Clear();
            new DAL.HelicopterTypeDAL().Clear();
            new DAL.HLLItemInspectionDAL().Clear();
            new DAL.HelideckInspHeloTypeDAL().Clear();
        }

        /// <summary>
        /// Clears only the tables belonging to one fetch step, so a rerun of that step does not mix
        /// old and new rows. Some steps clear several tables: Inspectors also clears job
        /// inspectors, and InspectionItems clears nine tables, including pictures, results and
        /// corrective actions. HelideckItems, and any step not listed, clears nothing.
        /// </summary>
        private void ClearDataForFetchStep(FetchStep step)
        {
            switch (step)
            {
                case FetchStep.SubCategories:
                    new DAL.SubCategory().Clear();
                    break;
                case FetchStep.CorrectiveActionStatus:
                    new DAL.CorrectiveActionStatus().Clear();
                    break;
                case FetchStep.InspectionResultOptions:
                    new DAL.InspectionResultOption().Clear();
                    break;
                case FetchStep.Rigs:
                    new DAL.Rigs().Clear();
                    break;
                case FetchStep.JobEquipment:
                    new DAL.JobEquipmentDAL().Clear();
                    break;
                case FetchStep.Jobs:
                    new DAL.Jobs().Clear();
                    break;
                case FetchStep.Clients:
                    new DAL.Clients().Clear();
                    break;
                case FetchStep.InspectionUnits:
                    new DAL.InspectionUnit().Clear();
                    break;
                case FetchStep.CategoryTypes:
                    new DAL.CategoryType().Clear();
                    break;
                case FetchStep.Categories:
                    new DAL.Category().Clear();
                    break;
                case FetchStep.ItemTypes:
                    new DAL.ItemType().Clear();
                    break;
                case FetchStep.ItemTypeCategories:
                    new DAL.ItemTypeCategory().Clear();
                    break;
                case FetchStep.InspectionPrompts:
                    new DAL.InspectionPrompts().Clear();
                    break;
                case FetchStep.Criticality:
                    new DAL.Criticality().Clear();
                    break;
                case FetchStep.Sections:
                    new DAL.Sections().Clear();
                    break;
                case FetchStep.Manufacturers:
                    new DAL.Manufacturer().Clear();
                    break;
                case FetchStep.ItemTypeManufacturers:
                    new DAL.ItemTypeManufacturer().Clear();
                    break;
                case FetchStep.PipeDetails:
                    new DAL.PipeDetail().Clear();
                    break;
                case FetchStep.PipeInspectionTools:
                    new DAL.PipeInspectionTool().Clear();
                    break;
                case FetchStep.StandardTypes:
                    new DAL.StandardType().Clear();
                    break;
                case FetchStep.Standards:
                    new DAL.Standards().Clear();
                    break;
                case FetchStep.Inspectors:
                    new DAL.Inspector().Clear();
                    new DAL.JobInspector().Clear();
                    break;
                case FetchStep.SuspectAreas:
                    new DAL.SuspectedAreas().Clear();
                    break;
                case FetchStep.AssetInventory:
                    new DAL.AssetInventoryDAL().Clear();
                    break;
                case FetchStep.RACategory:
                    new DAL.RACategoryDAL().Clear();
                    break;
                case FetchStep.RAEquipType:
                    new DAL.RAEquipTypeDAL().Clear();
                    break;
                case FetchStep.CraneLiftingMedia:
                    new DAL.CraneLifingMediaDAL().Clear();
                    break;
                case FetchStep.InspectionItems:
                    new DAL.InspectionItem().Clear();
                    new DAL.InspectionItemPictures().Clear();
                    new DAL.ContainerEquipDAL().Clear();
                    new DAL.InspectionResults().Clear();
                    new DAL.CorrectiveActions().Clear();
                    new DAL.CorrectiveActionsPictures().Clear();
                    new DAL.CraneLifingMediaDAL().Clear();
                    new DAL.HLLItemInspectionDAL().Clear();
                    new DAL.HelideckInspHeloTypeDAL().Clear();
                    break;
                case FetchStep.Well:
                    new DAL.Well().Clear();
                    break;
                case FetchStep.OrganizationSettings:
                    new DAL.OrganizationSetting().Clear();
                    break;
                case FetchStep.Locations:
                    new DAL.Locations().Clear();
                    break;
                case FetchStep.DailyMeetings:
                    new DAL.DailyMeetingPictures().Clear();
                    new DAL.DailyMeetingDAL().Clear();
                    new DAL.WorkScopeDAL().Clear();
                    break;
                case FetchStep.UTMInspections:
                    new DAL.UTMInspectionDAL().Clear();
                    new DAL.UTMInspPicturesDAL().Clear();
                    break;
                case FetchStep.SOP:
                    new DAL.SOPDAL().Clear();
                    new DAL.OptionSetDAL().Clear();
                    break;
                case FetchStep.IRATAHours:
                    new DAL.IRATAHoursDAL().Clear();
                    break;
                case FetchStep.InternalRigLocations:
                    new DAL.InternalRigLocation().Clear();
                    break;
                case FetchStep.HelicopterTypes:
                    new DAL.HelicopterTypeDAL().Clear();
                    break;
                case FetchStep.HelideckItems:
                    break;
            }
        }

        /// <summary>
        /// After the session is closed in the store, the FetchDataParam resume state is reset so
        /// the next fetch starts from the beginning. A session id of 0 skips the store but still
        /// resets that state. If CompleteSession throws, the reset lines are skipped and the error
        /// is only logged.
        /// </summary>
        private void CompleteFetchSession(int sessionId)
        {
            try
            {
                if (sessionId > 0)
                {
                    _fetchSessionDAL.CompleteSession(sessionId);
                }

                FetchDataParam.hasIncompleteFetchSession = false;
                FetchDataParam.fetchSessionId = 0;
                FetchDataParam.ResetFetchResumeState();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.CompleteFetchSession", false);
            }
        }

        /// <summary>
        /// Records the failed stage and message, using a fixed text when the exception is null, and
        /// sets hasIncompleteFetchSession so a later fetch can offer to continue. The session id
        /// and resume fields are left as they are.
        /// </summary>
        private void FailFetchSession(int sessionId, string currentFetchStage, Exception exception)
        {
            try
            {
                if (sessionId > 0)
                {
                    string errorMessage = exception == null ? "Unknown fetch error." : exception.Message;
                    _fetchSessionDAL.FailSession(sessionId, currentFetchStage, errorMessage);
                }

                FetchDataParam.hasIncompleteFetchSession = true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.FailFetchSession", false);
            }
        }

        /// <summary>
        /// The warning log sits in the application's base directory, and the completion summary
        /// shows this same path.
        /// </summary>
        private string GetFetchErrorLogFilePath()
        {
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "errlogs.txt");
        }

        /// <summary>
        /// Overwrites the log with a header for the current client, rig and job, and resets the
        /// counter, so both the file and the count describe only this run. The write happens under
        /// the warning lock.
        /// </summary>
        private void ResetFetchErrorLog()
        {
            lock (_fetchWarningLock)
            {
                _fetchWarningCount = 0;

                try
                {
                    string header = "Fetch started on: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine +
                                    "ClientId: " + FetchDataParam.clientId.ToString() +
                                    ", RigId: " + FetchDataParam.rigId.ToString() +
                                    ", JobNo: " + FetchDataParam.jobNo.ToString() +
                                    Environment.NewLine +
                                    "Only warnings/errors from this fetch run are shown in this file." +
                                    Environment.NewLine + Environment.NewLine;

                    System.IO.File.WriteAllText(GetFetchErrorLogFilePath(), header);
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "DataProcessor.ResetFetchErrorLog", false);
                }
            }
        }

        /// <summary>
        /// The counter is increased before the file write, so a warning still counts when appending
        /// fails. Blank stage or message values are replaced with placeholder text. The general
        /// application log is written outside the lock.
        /// </summary>
        private void LogFetchWarning(string stageName, string message, Exception exception = null)
        {
            lock (_fetchWarningLock)
            {
                _fetchWarningCount = _fetchWarningCount + 1;

                try
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    builder.AppendLine("------------------------------------------------------------");
                    builder.AppendLine("Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    builder.AppendLine("Stage: " + (string.IsNullOrWhiteSpace(stageName) ? "Unknown stage" : stageName));
                    builder.AppendLine("Message: " + (string.IsNullOrWhiteSpace(message) ? "Unknown API warning." : message));

                    if (exception != null)
                    {
                        builder.AppendLine("Exception: " + exception.Message);
                        if (exception.InnerException != null)
                        {
                            builder.AppendLine("Inner Exception: " + exception.InnerException.Message);
                        }
                    }

                    builder.AppendLine();
                    System.IO.File.AppendAllText(GetFetchErrorLogFilePath(), builder.ToString());
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "DataProcessor.LogFetchWarning", false);
                }
            }

            CommonMethods.LogError("Stage=" + stageName + ", Message=" + message, "DataProcessor.FetchData.NonBlockingApiWarning", false);
        }

        private int GetFetchWarningCount()
        {
            lock (_fetchWarningLock)
            {
                return _fetchWarningCount;
            }
        }

        /// <summary>
        /// Builds an instance with the parameterless constructor and replaces null List or
        /// ObservableCollection properties with empty ones. Callers of a skipped stage can then
        /// loop over the result without null checks. Other property types are left unchanged. Any
        /// exception, such as a missing parameterless constructor, yields default(T), which is null
        /// for reference types.
        /// </summary>
        private T CreateEmptyFetchResponse<T>()
        {
            try
            {
                T response = Activator.CreateInstance<T>();
                if (response == null)
                    return default(T);

                foreach (System.Reflection.PropertyInfo property in typeof(T).GetProperties())
                {
                    if (!property.CanRead || !property.CanWrite)
                        continue;

                    object currentValue = property.GetValue(response, null);
                    if (currentValue != null)
                        continue;

                    Type propertyType = property.PropertyType;
                    if (propertyType.IsGenericType &&
                        (propertyType.GetGenericTypeDefinition() == typeof(List<>) ||
                         propertyType.GetGenericTypeDefinition() == typeof(ObservableCollection<>)))
                    {
                        object collection = Activator.CreateInstance(propertyType);
                        property.SetValue(response, collection, null);
                    }
                }

                return response;
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Any API error or null response throws and ends the run, unlike ExecuteFetchStep. The
        /// stored API error is cleared before the call, so an error left over from an earlier stage
        /// is not blamed on this one.
        /// </summary>
        private T ExecuteCriticalFetchStep<T>(int sessionId, ref string currentFetchStage, string stageName, Func<T> fetchAction)
        {
            UpdateFetchSessionStage(sessionId, ref currentFetchStage, stageName, 0, 0, 0);

            ThrowIfFetchCancellationRequested();

            ApiHelper.ClearLastApiError();
            T response = fetchAction();
            ThrowIfFetchCancellationRequested();

            if (ApiHelper.HasLastApiError())
            {
                throw new Exception(stageName + " failed. " + ApiHelper.GetLastApiErrorMessage());
            }

            if (response == null)
            {
                throw new Exception(stageName + " failed because API returned an empty response.");
            }

            return response;
        }

        /// <summary>
        /// Non-critical stages never throw except for cancellation. An API error or exception
        /// becomes a logged warning and an empty response, while a non-null response that carries
        /// an API error is still returned as is. The stored API error is cleared after each warning
        /// so it cannot fail the next stage.
        /// </summary>
        private T ExecuteFetchStep<T>(int sessionId, ref string currentFetchStage, string stageName, Func<T> fetchAction)
        {
            UpdateFetchSessionStage(sessionId, ref currentFetchStage, stageName, 0, 0, 0);

            ThrowIfFetchCancellationRequested();

            ApiHelper.ClearLastApiError();

            try
            {
                T response = fetchAction();
                ThrowIfFetchCancellationRequested();

                if (ApiHelper.HasLastApiError())
                {
                    string apiMessage = ApiHelper.GetLastApiErrorMessage();
                    LogFetchWarning(stageName, apiMessage);

                    ApiHelper.ClearLastApiError();

                    return response == null ? CreateEmptyFetchResponse<T>() : response;
                }

                if (response == null)
                {
                    LogFetchWarning(stageName, "API returned an empty response. Fetch will continue with empty data for this stage.");
                    return CreateEmptyFetchResponse<T>();
                }

                return response;
            }
            catch (OperationCanceledException)
            {
                // Cancellation must reach the caller, so it is rethrown here before the general
                // handler below can turn it into a warning.
                throw;
            }
            catch (Exception ex)
            {
                string errorMessage = ApiHelper.HasLastApiError() ? ApiHelper.GetLastApiErrorMessage() : ex.Message;
                LogFetchWarning(stageName, errorMessage, ex);

                ApiHelper.ClearLastApiError();

                return CreateEmptyFetchResponse<T>();
            }
        }

        private void VerifyApiBeforeClearingLocalData(int sessionId, ref string currentFetchStage)
        {
            // The organization settings call only tests the API: its result is discarded, and an
            // unreachable API throws before any local table is emptied.
            ExecuteCriticalFetchStep(sessionId, ref currentFetchStage, "Checking API connection before clearing local data",
                () => new DAL.OrganizationSetting().Fetch());
        }

        private void VerifyApiBeforeContinuingFetch(int sessionId, ref string currentFetchStage)
        {
            // Same probe as the one before clearing, run before a resumed fetch continues so a
            // dead API stops the run before more steps are attempted.
            ExecuteCriticalFetchStep(sessionId, ref currentFetchStage, "Checking API connection before continuing incomplete fetch",
                () => new DAL.OrganizationSetting().Fetch());
        }

        private void ShowFetchCompletionSummary()
        {
            // Nothing is shown when the run logged no warnings. Otherwise a modal warning box
            // reports the count and the log file path.
            int warningCount = GetFetchWarningCount();
            if (warningCount <= 0)
                return;

            string message = "Fetch completed, but " + warningCount.ToString() + " API warning(s) were found." + Environment.NewLine + Environment.NewLine +
                             "The application continued the fetch process and skipped the failed API stage(s)." + Environment.NewLine +
                             "Please review errlogs.txt for details:" + Environment.NewLine +
                             GetFetchErrorLogFilePath();

            MessageBox.Show(message, "Fetch completed with warnings", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private bool IsInspectionItemsResumeRequested()
        {
            // Both conditions are needed: the resume flag alone does not count without a positive
            // session id to continue.
            return FetchDataParam.resumeInspectionItemsFetch && FetchDataParam.fetchSessionId > 0;
        }

        /// <summary>
        /// The start page is chosen in this order: the stored start page, then the last successful
        /// page plus one, then 1. For example, a start page of 0 with a last successful page of 7
        /// resumes at page 8.
        /// </summary>
        private int GetInspectionItemsStartPage()
        {
            if (!IsInspectionItemsResumeRequested())
                return 1;

            if (FetchDataParam.resumeInspectionItemsStartPage > 0)
                return FetchDataParam.resumeInspectionItemsStartPage;

            if (FetchDataParam.resumeInspectionItemsLastSuccessfulPage > 0)
                return FetchDataParam.resumeInspectionItemsLastSuccessfulPage + 1;

            return 1;
        }

        private bool ShouldKeepExistingDataForFetchStep(FetchStep step)
        {
            return step == FetchStep.InspectionItems && IsInspectionItemsResumeRequested();
        }

        /// <summary>
        /// The result rounds up: 1001 records at 500 per page gives 1001 / 500 = 2.002, so 3 pages.
        /// A zero or negative input gives 0, which the page fetch treats as an unknown total and
        /// omits "of N" from its status.
        /// </summary>
        private int CalculateTotalPages(int totalRecords, int pageSize)
        {
            if (totalRecords <= 0 || pageSize <= 0)
                return 0;

            return (int)Math.Ceiling((double)totalRecords / (double)pageSize);
        }

        /// <summary>
        /// Unlike ExecuteFetchStep, a failed page is logged and then rethrown, so paging stops at
        /// that page instead of skipping it. The exception message names the last successful page
        /// so a later run can resume from there. A null item list in a successful response is
        /// replaced with an empty list.
        /// </summary>
        private ApiManager.Response.BulkItemsListResponse FetchInspectionItemsPageOrThrow(
            int sessionId,
            ref string currentFetchStage,
            int pageNumber,
            int pageSize,
            int totalPages,
            int lastSuccessfulPage)
        {
            string stageText = totalPages > 0
                ? "Fetching Inspection Items page " + pageNumber.ToString() + " of " + totalPages.ToString()
                : "Fetching Inspection Items page " + pageNumber.ToString();

            // The page numbers are saved in the session record before the request, so an
            // interrupted run still knows which page it was on.
            UpdateFetchSessionStage(sessionId, ref currentFetchStage, stageText, pageNumber, totalPages, lastSuccessfulPage);

            ThrowIfFetchCancellationRequested();

            ApiHelper.ClearLastApiError();

            try
            {
                ApiManager.Response.BulkItemsListResponse response = new DAL.InspectionItem().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo, pageNumber, pageSize);
                ThrowIfFetchCancellationRequested();

                if (ApiHelper.HasLastApiError())
                {
                    throw new Exception(ApiHelper.GetLastApiErrorMessage());
                }

                if (response == null)
                {
                    throw new Exception("API returned an empty response for Inspection Items page " + pageNumber.ToString() + ".");
                }

                if (response.InspectionItems == null)
                {
                    response.InspectionItems = new List<ApiManager.Response.BulkItemResponse>();
                }

                return response;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                string failureMessage = "Inspection Items page " + pageNumber.ToString() + " could not be fetched. The last successful page was " + lastSuccessfulPage.ToString() + ". Fetch can continue from this point when it is started again.";
                LogFetchWarning(stageText, failureMessage, ex);
                ApiHelper.ClearLastApiError();
                throw new Exception(failureMessage, ex);
            }
        }
        #endregion

    }
}
