/*
 * Manages the list of pipe details. All records are loaded into ItemsList, the unfiltered source,
 * and copied into ItemsCollection, which the view displays and Keyword filters. Add and Edit put a
 * new or selected model into CurrentModel and open the add/edit form bound to this same view
 * model. Save writes CurrentModel locally, tries to sync it to the server on a background task,
 * and reports the outcome through dialogs marshalled to the UI thread. New records are appended to
 * both lists, and OnCompleted and OnBackPressed let the hosting view react.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LiftingGear_Windows.Classes;
using System.Windows;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using System.Collections.ObjectModel;
using LiftingGear_Windows.DAL;
using ApiManager;
using ApiManager.Requests;
using System;

namespace LiftingGear_Windows.ViewModels
{
    public class PipeDetailViewModel : BaseViewModel
    {
        #region Private Fields
        /// <summary>
        /// Unfiltered source for searches; ItemsCollection is rebuilt from it.
        /// </summary>
        private List<PipeDetailModel> _itemsList;
        private ObservableCollection<PipeDetailModel> _itemsCollection;
        private PipeDetailModel _currentModel;
        private string _keyword;

        #endregion
        #region Properties

        public List<PipeDetailModel> ItemsList
        {
            get { return _itemsList; }
            set { _itemsList = value; }
        }

        public ObservableCollection<PipeDetailModel> ItemsCollection
        {
            get { return _itemsCollection; }
            set { SetProperty<ObservableCollection<PipeDetailModel>>(ref this._itemsCollection, value, nameof(ItemsCollection)); }

        }
        public PipeDetailModel CurrentModel
        {
            get { return _currentModel; }
            set { SetProperty<PipeDetailModel>(ref this._currentModel, value, nameof(CurrentModel)); }
        }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;
        public string Keyword
        {
            get { return _keyword; }
            set
            {
                SetProperty<string>(ref this._keyword, value, nameof(Keyword));
                // Case-insensitive substring match against the text of seven fields; an empty
                // keyword matches every record. For example, the keyword "nc" would match a
                // ThreadConnections value of "NC50" once both are lowercased.
                var results = ItemsList.Where(x => $"{x.PipeOD}".ToLower().Contains(value.ToLower()) ||
                                                         $"{x.Grade}".ToLower().Contains(value.ToLower()) ||
                                                          $"{x.Range}".ToLower().Contains(value.ToLower()) ||
                                                          $"{x.WeightlbOrft}".ToLower().Contains(value.ToLower()) ||
                                                          $"{x.NomWallThickness}".ToLower().Contains(value.ToLower()) ||
                                                          $"{x.ThreadConnections}".ToLower().Contains(value.ToLower()) ||
                                                          $"{x.ToolJointOD}".ToLower().Contains(value.ToLower())
                                                     ).ToList();

                // The existing collection is cleared and refilled rather than replaced, so the
                // view keeps its binding to the same instance.
                ItemsCollection.Clear();
                foreach (var item in results)
                {
                    ItemsCollection.Add(item);
                }
            }
        }
        #endregion
        /// <summary>
        /// Replaced with a new window on every Add or Edit; Save closes whichever instance is
        /// current.
        /// </summary>
        frmAddEditPipeDetail AddEditForm = new frmAddEditPipeDetail();
        #region Constructor
        public PipeDetailViewModel()
        {
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            ItemsCollection = new ObservableCollection<PipeDetailModel>();
            ItemsList = new PipeDetail().Get(null);

            foreach (var item in ItemsList)
            {
                ItemsCollection.Add(item);
            }
        }
        #endregion
        private void ExecuteEditCommand(object obj)
        {
            // CurrentModel is the selected object itself, so edits in the form change the record
            // shown in the list without re-adding it.
            CurrentModel = (PipeDetailModel)obj;
             
            AddEditForm = new frmAddEditPipeDetail();
            AddEditForm.DataContext = this;

            AddEditForm.ShowDialog();
        }

        private void ExecuteAddCommand(object obj)
        {
            CurrentModel = new PipeDetailModel();
            AddEditForm = new frmAddEditPipeDetail();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }
        private void ExecuteSaveCommand (object obj)
        {
            // The progress window is shown on the UI thread before the background task starts;
            // every outcome closes it inside a Dispatcher.Invoke.
            var progressBar = new frmSyncProgress();
            progressBar.Show();

            Task.Factory.StartNew(() =>
            {
                // The local save result gates everything: zero or less shows the not-saved dialog
                // and skips sync.
                var recordsAffected = new PipeDetail().InsertUpdate(CurrentModel);

                if (recordsAffected > 0)
                {
                    // The request copy carries the local Id as SyncId.
                    var requestModel = CommonMethods.CopyTo<PipeDetailRequestModel>(CurrentModel);
                    requestModel.SyncId = CurrentModel.Id;
                    recordsAffected += new PipeDetail().Sync(new List<PipeDetailRequestModel>() { requestModel });

                    // The local save count and the sync count are summed, and below two means the
                    // sync added nothing. For example, 1 saved plus 0 synced gives 1 and the
                    // saved-offline message, while 1 plus 1 gives 2 and the success message.
                    if (recordsAffected < 2)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            progressBar.Close();
                            frmMessageBox msgBox = new frmMessageBox
                            {
                                Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText = "Cancel"
                            };

                            msgBox.ShowDialog();
                            AddEditForm.Close();
                        }));
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            progressBar.Close();
                            frmMessageBox msgBox = new frmMessageBox
                            {
                                Message = "Pipe Detail Saved and Synced Successfully",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            };

                            msgBox.ShowDialog();
                            AddEditForm.Close();
                        }));
                    }

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // A PipeDetailId of zero is treated as a new record: it is re-read by
                        // local Id and appended to both lists, while edited records are already in
                        // them.
                        if (CurrentModel.PipeDetailId == 0)
                        {
                            var record = new PipeDetail().Get(new PipeDetailModel() { Id = CurrentModel.Id }).FirstOrDefault();
                            ItemsCollection.Add(record);
                            ItemsList.Add(record);
                        }
                    }));

                    // Runs on the background thread after the dialogs are dispatched; OnCompleted
                    // passes true as its sender.
                    CurrentModel = new PipeDetailModel();
                    OnCompleted?.Invoke(true, null);

                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        progressBar.Close();
                        frmMessageBox msgBox = new frmMessageBox
                        {
                            Message = "Pipe Detail Not Saved Properly. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "Cancel"
                        };

                        msgBox.ShowDialog();
                        AddEditForm.Close();
                    }));
                }
            });
        }
        private void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(null, null);
        }
    }
}
