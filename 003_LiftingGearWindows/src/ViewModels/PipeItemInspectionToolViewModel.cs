/*
 * Loads the local pipe inspection tool records into a master list, and mirrors them into an
 * observable collection that the view binds to. Typing a Keyword rebuilds that collection from the
 * master list. Add and Edit point CurrentModel at a blank or chosen record and open a modal form
 * whose DataContext is this view model, so the form edits CurrentModel directly. Save writes
 * CurrentModel locally, then syncs it on a background task, and routes every window and collection
 * change through the UI dispatcher. Back raises OnBackPressed.
 */
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    public class PipeItemInspectionToolViewModel : BaseViewModel
    {
        #region Events
        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;
        #endregion Events

        #region Properties
        private ObservableCollection<PipeInspectionToolModel> _itemsCollection;
        public ObservableCollection<PipeInspectionToolModel> ItemsCollection
        {
            get => _itemsCollection;
            set => SetProperty(ref _itemsCollection, value);
        }
        private PipeInspectionToolModel _currentModel;
        public PipeInspectionToolModel CurrentModel
        {
            get => _currentModel;
            set => SetProperty(ref _currentModel, value);
        }

        private string _keyword;
        public string Keyword
        {
            get => _keyword;
            set
            {
                SetProperty(ref _keyword, value);
                // Matches are case-insensitive substrings of Model or Name. For example, keyword
                // "dri" keeps a tool whose Model is "Drill-5". The interpolation turns a null
                // Model or Name into an empty string, so those fields never throw.
                var filteredList = ItemsList.Where(x => $"{x.Model}".ToLower().Contains(value.ToLower()) || $"{x.Name}".ToLower().Contains(value.ToLower())).ToList();
                // The same collection instance is cleared and refilled, so bound views get change
                // notifications without rebinding.
                ItemsCollection.Clear();
                foreach (PipeInspectionToolModel model in filteredList)
                {
                    ItemsCollection.Add(model);
                }
            }
        }

        /// <summary>
        /// List of all pipe inspection tools
        /// </summary>
        public List<PipeInspectionToolModel> ItemsList { get; set; }

        #endregion Properties
        #region Commands
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand BackCommand { get; set; }
        /// <summary>
        /// This is replaced on every Add or Edit, so Save closes the most recently opened form.
        /// </summary>
        private frmAddEditPipeItemInspectionTool AddEditForm = new frmAddEditPipeItemInspectionTool();
        #endregion Commands

        #region Constructor
        public PipeItemInspectionToolViewModel()
        {
            
            ItemsList = new List<PipeInspectionToolModel>();

            ItemsCollection = new ObservableCollection<PipeInspectionToolModel>();
            CurrentModel = new PipeInspectionToolModel();

            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);

            // Replaces the empty list created above with the records Get returns for a null
            // filter. The collection is then filled from it, so both start with the same items.
            ItemsList = new PipeInspectionTool().Get(null);
            foreach (var item in ItemsList)
            {
                ItemsCollection.Add(item);
            }
        }
        #endregion Constructor

        #region Command Methods

        private void ExecuteEditCommand(object obj)
        {
            // The selected item itself becomes CurrentModel, so form bindings change the list
            // entry in place rather than a copy.
            CurrentModel = (PipeInspectionToolModel)obj;
            AddEditForm = new frmAddEditPipeItemInspectionTool();
            AddEditForm.DataContext = this;
            // ShowDialog blocks until the form closes, which normally happens when Save calls
            // AddEditForm.Close.
            AddEditForm.ShowDialog();
        }

        private void ExecuteAddCommand(object obj)
        {
            CurrentModel = new PipeInspectionToolModel();
            AddEditForm = new frmAddEditPipeItemInspectionTool();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }
       
        private void ExecuteSaveCommand(object obj)
        {
            
            frmSyncProgress progressBar = new frmSyncProgress();
            progressBar.Show();
            // The database write and sync run off the UI thread. Each window or collection change
            // is therefore wrapped in Dispatcher.Invoke.
            Task.Factory.StartNew(() =>
            {

                int result = new PipeInspectionTool().InsertUpdate(CurrentModel);
                // A positive result means the local write succeeded. The sync count is then added,
                // so 1 + 1 = 2 reports success, while 1 + 0 = 1 shows the offline message.
                if (result > 0)
                {
                    // The sync request copies CurrentModel's fields and takes the local Id as its
                    // SyncId.
                    PipeInspectionToolRequest customer = CurrentModel.CopyTo<PipeInspectionToolRequest>();
                    customer.SyncId = CurrentModel.Id;
                    result += new PipeInspectionTool().Sync(new List<PipeInspectionToolRequest>() { customer });

                    if (result >= 2)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            progressBar.Close();
                            new frmMessageBox() { Message = "Pipe Inspection Tool Saved and Synced Successfully", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                            AddEditForm.Close();
                        }));
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            progressBar.Close();
                            new frmMessageBox() { Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" }.ShowDialog();
                            AddEditForm.Close();
                        }));
                    }
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // When InspectionToolId is 0, the saved record is re-read by its local Id
                        // and appended to both the collection and the master list, so later
                        // keyword filters include it.
                        if (CurrentModel.InspectionToolId == 0)
                        {
                            ItemsCollection.Add(new PipeInspectionTool().Get(new PipeInspectionToolModel() { Id = CurrentModel.Id }).FirstOrDefault());                         
                            ItemsList.Add(ItemsCollection.Last());
                        }
                    }));
                    // Resets the model after a successful save so the next Add or Edit starts
                    // clean.
                    CurrentModel = new PipeInspectionToolModel();

                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        progressBar.Close();
                        new frmMessageBox() { Message = "Pipe Inspection Tool Not Saved Properly. Try Again Later", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                        AddEditForm.Close();
                    }));
                }


            });

        }

        private void ExecuteBackCommand(object obj)
        {
            // Raised with a null sender and null arguments.
            OnBackPressed?.Invoke(null, null);
        }
        #endregion Methods 
    }
}
