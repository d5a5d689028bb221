/*
 * Drives the well list screen. It loads stored well records into a bindable collection, opens an
 * entry dialog bound to itself for a new record, and saves that record off the UI thread. The save
 * result picks one of three notices: saved and synced, saved but not synced, or not saved.
 * Listeners hear of a finished save through OnCompleted and of going back through OnBackPressed.
 */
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
    public class WellViewModel
    {
        public List<WellModel> ItemsList { get; set; }
        public ObservableCollection<WellModel> ItemsCollection { get; set; }
        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;

        public WellModel CurrentModel { get; set; }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand BackCommand { get; set; }

        public WellViewModel()
        {
            ItemsList = new List<WellModel>();
            ItemsCollection = new ObservableCollection<WellModel>();
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            ItemsCollection = new ObservableCollection<WellModel>();
            // Loads every stored well and copies each into the bound collection, so the list is
            // filled as soon as the screen opens.
            ItemsList = new Well().Get();
            foreach (WellModel item in ItemsList)
            {
                ItemsCollection.Add(item);
            }
        }

        private void ExecuteEditCommand(object obj)
        {
        }

        private void ExecuteAddCommand(object obj)
        {
            CurrentModel = new WellModel();
            frmAddEditPipeDetail Win = new frmAddEditPipeDetail();
            Win.DataContext = this;
            // ShowDialog blocks until the form closes; with this view model as DataContext, the
            // form's bindings reach CurrentModel and the commands here.
            Win.ShowDialog();
        }

        private void ExecuteSaveCommand(object obj)
        {
            frmSyncProgress progressBar = new frmSyncProgress();
            progressBar.Show();
            // Database work runs on a pool thread so the progress window stays responsive; every
            // window and collection change is sent back through the dispatcher.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
              
                int ret = new Well().InsertUpdate(CurrentModel);
                // A ret of 0 or less means the local save failed, 1 means saved but the sync
                // failed, and 2 or more means saved and synced; for example, ret 1 shows the
                // sync-failure notice.
                if (ret > 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Adds the record only if no listed item has the same Id, so saving an
                        // existing record does not duplicate it.
                        if (ItemsCollection.Count(x => x.Id == CurrentModel.Id) <= 0)
                            ItemsCollection.Add(CurrentModel);
                        progressBar.ItemName = "Well";
                    });
                    if (ret >= 2)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            Alerts notify = new Alerts();
                            notify.ShowNotification("New Well Record Saved and Synced Successfully", true);
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            Alerts notify = new Alerts();
                            notify.ShowNotification("Failed to Sync Well to Server.", false);
                        });
                    }

                    // Resets the form's record and raises OnCompleted with a boxed true as sender;
                    // this runs on the pool thread.
                    CurrentModel = new WellModel();
                    OnCompleted?.Invoke(true, null);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        Alerts notify = new Alerts();
                        notify.ShowNotification("Failed to Save the record. Please See Exception Logs for recent ativity", false);
                    });
                }
            });
        }

        private void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(null, null);
        }
    }
}
