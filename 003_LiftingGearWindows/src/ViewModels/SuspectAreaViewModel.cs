/*
 * Loads suspect areas through the data layer, sorted by name, flags each one as synced or not, and
 * wraps each in a SuspectAreaDataModel for SuspectAreasCollection. OriginalList holds the same
 * wrappers. Add and Edit put a record in CurrentModel and open a modal popup bound to this view
 * model, kept in AddEditForm. Save refuses duplicate names, then writes and syncs on a background
 * task. It adds new rows to both lists through the UI dispatcher, reports the sync outcome, closes
 * the popup and raises OnCompleted with the result.
 */
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    public class SuspectAreaViewModel : ViewModelBase
    {
        /// <summary>
        /// Data-layer object used to load records, check names, write and sync.
        /// </summary>
        private SuspectedAreas db;
        private List<SuspectAreaModel> SuspectAreasList { get; set; }
        public ObservableCollection<SuspectAreaDataModel> SuspectAreasCollection { get; set; }
        /// <summary>
        /// Edit sets this to the listed record object itself, so what the popup changes is already
        /// in the list.
        /// </summary>
        public SuspectAreaModel CurrentModel { get; set; }
        private ObservableCollection<SuspectAreaDataModel> _itemsCollection;
        public SuspectAreaPopupModel PopupModel { get; set; }
        private SuspectAreaPopupModel _popupModel;

        public ICommand AddCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand BackCommand { get; private set; }


        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;

        /// <summary>
        /// Save closes whichever popup is stored here. Add and Edit replace it with a new one
        /// before showing it.
        /// </summary>
        private frmAddNewSuspectAreaPopup AddEditForm = new frmAddNewSuspectAreaPopup();
        /// <summary>
        /// A separate list holding the same wrapper objects as SuspectAreasCollection.
        /// </summary>
        private List<SuspectAreaDataModel> OriginalList = new List<SuspectAreaDataModel>();
        public SuspectAreaViewModel()
        {
            AddCommand = new RelayCommand(ExecuteAddCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);

            db = new SuspectedAreas();
            SuspectAreasList = new List<SuspectAreaModel>();
            SuspectAreasCollection = new ObservableCollection<SuspectAreaDataModel>();
            CurrentModel = new SuspectAreaModel();
            SuspectAreasList = db.Get(null).OrderBy(x => x.SusAreaName).ToList();
            foreach (var item in SuspectAreasList)
            {
                // A record counts as synced only with a nonzero SusAreaId and neither IsUpdated
                // nor IsDeleted equal to 1.
                item.Synced = ((item.SusAreaId != 0 && item.IsUpdated != 1 && item.IsDeleted != 1) ? true : false);
                SuspectAreasCollection.Add(new SuspectAreaDataModel
                {
                    SuspectArea = item,
                });
            }
            OriginalList = SuspectAreasCollection.ToList();
        }
        private void ExecuteBackCommand(object obj)
        {
            // Raised with a null sender and null arguments.
            OnBackPressed?.Invoke(null, null);

        }
        private void ExecuteEditCommand(object obj)
        {
            // obj must be a SuspectAreaDataModel. The popup then edits its SuspectArea directly.
            CurrentModel = ((SuspectAreaDataModel)obj).SuspectArea;
            AddEditForm = new frmAddNewSuspectAreaPopup
            {
                DataContext = this
            };
            AddEditForm.ShowDialog();
        }

        private void ExecuteAddCommand(object obj)
        {
            // A fresh model replaces any record picked earlier by Edit before the popup opens.
            CurrentModel = new SuspectAreaModel();

            AddEditForm = new frmAddNewSuspectAreaPopup
            {
                DataContext = this
            };
            AddEditForm.ShowDialog();
        }

        private void ExecuteSaveCommand(object obj)
        {
            if (string.IsNullOrEmpty(CurrentModel.SusAreaName))
            {
                MessageBox.Show("Please Enter SuspectArea Name");
            }
            else
            {
                // A name that another stored area holds stops the save before anything is written.
                bool check = db.CheckIfSuspectAreasExists(CurrentModel.SusAreaName) && (CurrentModel.Id == 0 || SuspectAreasCollection.Any(x => x.SuspectArea.Id != CurrentModel.Id && string.Equals(x.SuspectArea.SusAreaName, CurrentModel.SusAreaName, StringComparison.OrdinalIgnoreCase)));
                if (check)
                {
                    frmMessageBox frmMsgBox = new frmMessageBox()
                    {
                        Message = "This Suspect Area Name is already exist, please try other Name",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = "Cancel"
                    };
                    frmMsgBox.ShowDialog();
                    return;
                }
                var progressBar = new frmSyncProgress();
                // Non-blocking progress window, closed on the UI thread in every outcome below.
                progressBar.Show();

                // Database and sync calls run off the UI thread. Windows and bound lists are
                // touched only inside Dispatcher.Invoke.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    var result = db.InsertUpdate(CurrentModel);
                    if (result > 0)
                    {
                        // Invoke waits for the UI thread, so CurrentModel is still the saved
                        // record inside. Rows already listed by Id are the edited objects and need
                        // no change; new ones are wrapped once and added to both lists.
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            //UI updates
                            if (OriginalList.Where(x => x.SuspectArea.Id == CurrentModel.Id).Count() <= 0)
                            {
                                var item = new SuspectAreaDataModel()
                                {
                                    SuspectArea = CurrentModel,
                                };
                                OriginalList.Add(item);
                                SuspectAreasCollection.Add(item);
                            }
                            //Set the itemname in the progressbar.
                            progressBar.ItemName = CurrentModel.SusAreaName;
                        }));
                        //Prepare Request
                        SuspectAreaRequestModel r =
                        CommonMethods.CopyTo<SuspectAreaRequestModel>(CurrentModel);
                        // The request's SyncId is the local Id as text.
                        r.SyncId = CurrentModel.Id + "";
                        result += db.Sync((new List<SuspectAreaRequestModel>() { r }));

                        // result sums the write and sync counts. With a write result of 1, the
                        // sync must return at least 1; anything less is reported as saved offline.
                        if (result >= 2)
                        {
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                progressBar.Close();
                                frmMessageBox frmMsgBox = new frmMessageBox()
                                {
                                    Message = "SuspectArea Saved and Synced Successfully",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };
                                frmMsgBox.ShowDialog();
                                // The popup closes only after the message box is dismissed.
                                AddEditForm.Close();
                            }));
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                progressBar.Close();
                                frmMessageBox frmMsgBox = new frmMessageBox()
                                {
                                    Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok, Got It",
                                    CancelText = "Cancel"
                                };
                                frmMsgBox.ShowDialog();
                                AddEditForm.Close();
                            }));
                        }
                        //Reinitialize the View Model
                        CurrentModel = new SuspectAreaModel();
                        OnCompleted?.Invoke(true, null);
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            progressBar.Close();
                            new Alerts().ShowNotification("Failed to Save the record. Please See Exception Logs for recent activity", false);
                        }));
                        // A failed write leaves the popup open with the entered values and raises
                        // OnCompleted with the sender false.
                        OnCompleted?.Invoke(false, null);
                    }
                });
            }
        }
    }
}
