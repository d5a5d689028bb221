/*
 * Loads, edits and saves the certified, quarantined and rejected equipment colors of one job. A
 * caller sets JobNo and then calls LoadColors, which reads the job through the Jobs DAL and copies
 * its three colors into the bound properties. The view offers AvailableEquipmentColors as choices.
 * SaveCommand writes the colors to the local SQLite Job row, tries an immediate server sync
 * through Jobs.Sync, reports which of the two happened and then raises OnSaved. CancelCommand only
 * raises OnCancelled and leaves closing the view to subscribers.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;

namespace LiftingGear_Windows.ViewModels
{
    public class EditEquipmentColorsViewModel : BaseViewModel
    {
        /// <summary>
        /// Must be set before LoadColors or a save; zero or a negative number is treated as no job
        /// selected.
        /// </summary>
        public int JobNo { get; set; }

        private string _certifiedEquipmentColor;
        public string CertifiedEquipmentColor
        {
            get => _certifiedEquipmentColor;
            set => SetProperty(ref _certifiedEquipmentColor, value);
        }

        private string _quarantinedEquipmentColor;
        public string QuarantinedEquipmentColor
        {
            get => _quarantinedEquipmentColor;
            set => SetProperty(ref _quarantinedEquipmentColor, value);
        }

        private string _rejectedEquipmentColor;
        public string RejectedEquipmentColor
        {
            get => _rejectedEquipmentColor;
            set => SetProperty(ref _rejectedEquipmentColor, value);
        }

        /// <summary>
        /// Fixed choices for the view; a color loaded from the job that is not in this list is
        /// still held by the property unchanged, since nothing here validates it.
        /// </summary>
        public List<string> AvailableEquipmentColors { get; } = new List<string>
        {
            "", "White", "Black", "Red", "Green", "Yellow", "Blue",
            "Orange", "Purple", "Gray", "Brown", "Pink", "Cyan", "Magenta", "N/A"
        };

        public System.Windows.Input.ICommand SaveCommand { get; }
        public System.Windows.Input.ICommand CancelCommand { get; }

        /// <summary>
        /// Raised only after the local update changed at least one row, whether the server sync
        /// succeeded or not; no error path raises it.
        /// </summary>
        public event EventHandler OnSaved;
        public event EventHandler OnCancelled;

        public EditEquipmentColorsViewModel()
        {
            SaveCommand = new RelayCommand(ExecuteSave);
            CancelCommand = new RelayCommand(ExecuteCancel);
        }

        /// <summary>
        /// With no valid JobNo all three colors are reset to empty. With a job number that matches
        /// no record, the current values are left as they are. Exceptions are logged and swallowed,
        /// so a failed load also keeps the previous values.
        /// </summary>
        public void LoadColors()
        {
            try
            {
                if (JobNo <= 0)
                {
                    CertifiedEquipmentColor = "";
                    QuarantinedEquipmentColor = "";
                    RejectedEquipmentColor = "";
                    return;
                }

                // Get filters by the JobNo of the model passed in, and only the first match is
                // used.
                JobModel job = new DAL.Jobs().Get(new JobModel { JobNo = JobNo }).FirstOrDefault();
                if (job != null)
                {
                    // Null database values become empty strings, so the bound properties never
                    // hold null after a successful load.
                    CertifiedEquipmentColor = job.CertifiedEquipmentColor ?? "";
                    QuarantinedEquipmentColor = job.QuarantinedEquipmentColor ?? "";
                    RejectedEquipmentColor = job.RejectedEquipmentColor ?? "";
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "EditEquipmentColorsViewModel.LoadColors", false);
            }
        }

        private void ExecuteSave(object obj)
        {
            try
            {
                if (JobNo <= 0)
                {
                    new Views.frmMessageBox { Message = "No job selected.", BoxTitle = "Inspection Management System", SubmitText = "Ok" }.ShowDialog();
                    return;
                }

                // Update local SQLite
                var updateParams = new List<SQLiteParameter>
                {
                    new SQLiteParameter("@cert",  (object)CertifiedEquipmentColor    ?? DBNull.Value),
                    new SQLiteParameter("@quar",  (object)QuarantinedEquipmentColor  ?? DBNull.Value),
                    new SQLiteParameter("@rej",   (object)RejectedEquipmentColor     ?? DBNull.Value),
                    new SQLiteParameter("@jobNo", JobNo)
                };

                // Besides the three colors, the update sets IsUpdated to 1 to flag the row as
                // changed locally. Null colors are stored as database NULL through DBNull.Value,
                // not as empty strings.
                int rows = Zentanor.CodeBlocks.SQLiteManager.SQLiteHelper.ExecuteQuery(
                    "UPDATE Job\r\n                      SET CertifiedEquipmentColor   = @cert,\r\n                          QuarantinedEquipmentColor = @quar,\r\n                          RejectedEquipmentColor    = @rej,\r\n                          IsUpdated                 = 1\r\n                      WHERE JobNo = @jobNo",
                    false, true, updateParams);

                // Zero rows means no local Job row has this JobNo, so the save stops before any
                // server sync and OnSaved is not raised.
                if (rows <= 0)
                {
                    new Views.frmMessageBox { Message = "No matching job found in local database.", BoxTitle = "Inspection Management System", SubmitText = "Ok" }.ShowDialog();
                    return;
                }

                // Sync to server immediately
                var updated = new JobModel
                {
                    JobNo                     = JobNo,
                    CertifiedEquipmentColor   = CertifiedEquipmentColor   ?? "",
                    QuarantinedEquipmentColor = QuarantinedEquipmentColor ?? "",
                    RejectedEquipmentColor    = RejectedEquipmentColor    ?? ""
                };

                var jobDAL = new DAL.Jobs();
                // The model sent to the server carries only JobNo and the three colors, with nulls
                // turned into empty strings. A result above zero counts as synced; otherwise the
                // user is told the change is only stored locally.
                int synced  = jobDAL.Sync(new List<JobModel> { updated });

                new Views.frmMessageBox
                {
                    Message    = synced > 0
                        ? "Equipment colors saved and synced successfully."
                        : "Colors saved locally. They will sync on the next online cycle.",
                    BoxTitle   = "Inspection Management System",
                    SubmitText = "Ok"
                }.ShowDialog();

                OnSaved?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Errors from the database, the sync or the dialogs all end here. If the failure
                // came from the sync, the local update has already been committed, but OnSaved is
                // still not raised.
                CommonMethods.LogError(ex.Message, "EditEquipmentColorsViewModel.ExecuteSave", false);
                new Views.frmMessageBox { Message = "Error saving colors: " + ex.Message, BoxTitle = "Inspection Management System", SubmitText = "Ok" }.ShowDialog();
            }
        }

        private void ExecuteCancel(object obj)
        {
            OnCancelled?.Invoke(this, EventArgs.Empty);
        }
    }
}
