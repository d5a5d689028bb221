/*
 * Builds a grid of SOP rows, each pairing a stored SOP record with its reporting office option and
 * item type. The offices come from all option sets or only those for a job number. The item types
 * are limited to the "Test & Visual Items" and "Load Test" categories. Edit opens a modal form
 * bound to the chosen SOP, and Add only resets CurrentModel. Save checks the name, the office and
 * duplicate names. It then stores the record on a background task, gives a new record a SopId of
 * the current maximum plus one, adds new rows to the grid, syncs, reports the outcome and raises
 * OnCompleted. OriginalList holds the same row objects as the grid and drives the duplicate and
 * new-row checks.
 */
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.ViewModels
{
    public class SOPViewModel : ViewModelBase
    {

        private readonly SOPDAL db = new SOPDAL();
        /// <summary>
        /// Stored SOPs sorted by SOP name; assigned once in the constructor.
        /// </summary>
        private readonly List<SOPModel> SOPsList;
        /// <summary>
        /// The initializer is replaced in the constructor by a snapshot of the grid rows, and saved
        /// new rows are appended to it.
        /// </summary>
        private readonly List<SOPDataModel> OriginalList = new List<SOPDataModel>();
        /// <summary>
        /// Stays null until the first Edit, which is why Save closes it with a null-conditional
        /// call.
        /// </summary>
        private frmAddNewSOP AddEditForm;


        #region Properties
        public List<OptionSet> OptionsSet { get; private set; }
        public List<ItemTypeModel> ItemTypes { get; private set; }
        public ObservableCollection<SOPDataModel> SOPsCollection { get; private set; }

        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;
        private SOPModel _currentModel;
        public SOPModel CurrentModel
        {
            get => _currentModel;
            set => SetProperty(ref _currentModel, value);
        }
        public ICommand AddCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand EditCommand { get; }
        public ICommand BackCommand { get; }
        private ItemTypeModel _selectedItemType;
        public ItemTypeModel SelectedItemType
        {
            get => _selectedItemType;
            set
            {
                // Copies the item type's id and name into CurrentModel only when the selection
                // actually changed to a non-null value.
                if (SetProperty(ref _selectedItemType, value))
                {
                    if (value != null)
                    {
                        CurrentModel.ItemtypeId = value.ItemTypeID;
                        CurrentModel.ItemTypeName = value.Name;
                    }
                }
            }
        }
        #endregion Properties


        public SOPViewModel(ItemTypeModel itemType = null, string jobNo = null)
        {
            AddCommand = new RelayCommand(ExecuteAddCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);

            SOPsList = db.Get(null).OrderBy(x => x.SOP).ToList();
            // With no job number, all option sets are loaded; otherwise only that job's options
            // are loaded. Either way they are sorted by Value, and a null result from the lookup
            // leaves OptionsSet null.
            OptionsSet = string.IsNullOrEmpty(jobNo) ? new OptionSetDAL().Get(null)?.OrderBy(x => x.Value).ToList() : new OptionSetDAL().GetOptionsByJobNo(jobNo)?.OrderBy(x => x.Value).ToList();
            var catgoryList = new Category().Get(null);
            // Names are trimmed before comparing, and the matching ids are joined for the SQL IN
            // clause. For example, categories 3 and 7 give "3,7".
            var commaseperatedCategoryList = string.Join(",", catgoryList.Where(y => (y.CategoryName.Trim() == "Test & Visual Items") || (y.CategoryName.Trim() == "Load Test")).ToList().Select(x => x.CategoryId).ToList());
            // Picks item types linked through itemtypecategory to any of those category ids,
            // ordered by name.
            ItemTypes = SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({commaseperatedCategoryList})) order by name");

            SOPsCollection = new ObservableCollection<SOPDataModel>(SOPsList.Select(item =>
            {
                // A row counts as unsynced when its SopId is 0 or it is flagged as updated or
                // deleted. Otherwise it counts as synced.
                item.Synced = item.SopId == 0 || item.IsUpdated == 1 || item.IsDeleted == 1 ? false : true;
                return new SOPDataModel()
                {
                    SOps = item,
                    OptionsSet = OptionsSet.FirstOrDefault(x => x.Id == item.ReportingOfficeId),
                    ItemType = ItemTypes.FirstOrDefault(x => x.ItemTypeID == item.ItemtypeId)
                };
            }));


            // Holds the same SOPDataModel instances as the grid, so later edits to a row show in
            // both.
            OriginalList = SOPsCollection.ToList();


            CurrentModel = new SOPModel();
            if (itemType != null)
            {
                CurrentModel.ItemtypeId = itemType.ItemTypeID;
                CurrentModel.ItemTypeName = itemType.Name;
                SelectedItemType = ItemTypes.FirstOrDefault(x => x.ItemTypeID == itemType.ItemTypeID);
            }
        }
        private void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(this, EventArgs.Empty);
        }

        private void ExecuteEditCommand(object obj)
        {
            var current = obj as SOPDataModel;
            if (current != null)
            {
                // The row's own SOPModel is edited through the form, so changes appear in the grid
                // before saving.
                CurrentModel = current.SOps;
                AddEditForm = new frmAddNewSOP() { DataContext = this };
                AddEditForm.ShowDialog();
            }
        }

        private void ExecuteAddCommand(object obj)
        {
            // Only resets the model; unlike Edit, no form is opened here.
            CurrentModel = new SOPModel();

        }
        private void ExecuteSaveCommand(object obj)
        {
            // Validation order is name first, then office. A ReportingOfficeId of 0 means no
            // office was chosen.
            if (String.IsNullOrWhiteSpace(CurrentModel.SOP))
            {
                MessageBox.Show("Please Enter SOP Name");
            }
            else if (CurrentModel.ReportingOfficeId == 0)
            {
                MessageBox.Show("Please Select Reporting Office.");
            }
            else
            {
                // Resolves the display names from the loaded lists before saving, so the stored
                // record carries the current office and item type names.
                var selectedOffice = OptionsSet.FirstOrDefault(x => x.Id == CurrentModel.ReportingOfficeId);
                if (selectedOffice != null)
                    CurrentModel.OfficeName = selectedOffice.Value;

                var selectedItemType = ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentModel.ItemtypeId);
                if (selectedItemType != null)
                    CurrentModel.ItemTypeName = selectedItemType.Name;



                // A name clash blocks saving only if the database already has the name and either
                // the record is new (Id 0) or another row holds that exact name. For example,
                // re-saving row 5 named "Lift A" passes, but a new "Lift A" is rejected. The
                // comparison is case-sensitive.
                var isSOPAlreadyExisting = db.IsSOPExists(CurrentModel.SOP) && (CurrentModel.Id == 0 || OriginalList.Any(x => x.SOps.Id != CurrentModel.Id && x.SOps.SOP == CurrentModel.SOP));


                if (isSOPAlreadyExisting)
                {
                    new frmMessageBox() { Message = "This SOP Name is already exist, please try other Name", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                }
                else
                {
                    frmSyncProgress progressBar = new frmSyncProgress();
                    progressBar.Show();

                    Task.Run(() =>
                    {
                        int result = db.InsertUpdate(CurrentModel);
                        if (result > 0)
                        {
                            // A record without a SopId gets the current maximum plus one: a
                            // maximum of 41 gives SopId 42 and SyncId "42". It is then saved a
                            // second time to store both values.
                            if (CurrentModel.SopId == 0)
                            {
                                CurrentModel.SopId = GetSOPIDMax() + 1;
                                CurrentModel.SyncId = CurrentModel.SopId.ToString();
                                db.InsertUpdate(CurrentModel);
                            }

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // A row whose Id is not yet in OriginalList is treated as new and
                                // added to both lists, so the grid shows it immediately.
                                if (!OriginalList.Any(x => x.SOps.Id == CurrentModel.Id))
                                {
                                    var newSOPDataModel = new SOPDataModel()
                                    {
                                        SOps = CurrentModel,
                                        OptionsSet = selectedOffice,
                                        ItemType = selectedItemType,
                                    };

                                    OriginalList.Add(newSOPDataModel);
                                    SOPsCollection.Add(newSOPDataModel);
                                }
                                progressBar.ItemName = CurrentModel.SOP;
                            });


                            SOPAreaRequestModel request = CurrentModel.CopyTo<SOPAreaRequestModel>();
                            request.SyncId = CurrentModel.SopId.ToString();
                            // The sync count is added to the local result of 1, so a total of 2 or
                            // more means both steps succeeded.
                            result += db.Sync(new List<SOPAreaRequestModel>() { request });
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                if (result >= 2)
                                {
                                    // On a successful sync, the row's office and item type
                                    // references are refreshed to match what was saved.
                                    var recordToUpdate = OriginalList.FirstOrDefault(x => x.SOps.Id == CurrentModel.Id);
                                    if (recordToUpdate != null)
                                    {
                                        recordToUpdate.OptionsSet = selectedOffice;
                                        recordToUpdate.ItemType = selectedItemType;
                                    }
                                    new frmMessageBox() { Message = "SOP Saved and Synced Successfully", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                                }
                                else
                                {
                                    new frmMessageBox() { Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.", BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" }.ShowDialog();
                                }
                                AddEditForm?.Close();
                            });

                            // Dispatcher.Invoke waits for the UI callbacks to finish, so they have
                            // used CurrentModel before it is replaced here.
                            CurrentModel = new SOPModel();
                            OnCompleted?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                new Alerts().ShowNotification("Failed to Save the record. Check logs for details.", false);
                            });
                            // OnCompleted is raised on the background thread after both success
                            // and failure.
                            OnCompleted?.Invoke(this, EventArgs.Empty);
                        }
                    });





                }
            }


        }



        /// <summary>
        /// Asks the data layer for the highest stored SOP id; Save adds one to it to number new
        /// records.
        /// </summary>
        private int GetSOPIDMax()
        {
            return db.GetMaxSOPID();
        }

    }
}
