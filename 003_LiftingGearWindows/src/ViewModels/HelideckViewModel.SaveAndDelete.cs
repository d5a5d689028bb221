/*
 * Covers adding a location or a facility name, loading an existing uninspected facility into the
 * form, preparing and starting a background save, and deleting a helideck or heliport inspection.
 * The add commands change CurrentItem and the Helidecks list. A SerialNo change then reaches
 * ApplyUninspectedFacility, which copies the stored item master into a new CurrentItem; the
 * _applyingFacility and _isEditing flags keep that from re-entering itself. Saving runs
 * ValidateForm, PrepareModelsForSave and the SubCategory lookup on the UI thread, then passes
 * detached copies to RunHelideckSave on a worker task. Deleting checks for linked corrective
 * actions, removes the HLL row and its parent item on a worker task, and sends every window call
 * back through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// Helideck / Heliport inspection MVVM ViewModel.
    /// Uses SubCategory 35 (Helideck) / 44 (Heliport) so the row
    /// shows up under the matching inspection category.
    /// </summary>
    public partial class HelideckViewModel : BaseViewModel
    {
        /// <summary>
        /// Add a new Location from the +ADD button. Opens the same
        /// frmAddEditLocation window used by the HLRO / Pad Eye flow,
        /// then reloads the dropdown and selects the new row.
        /// </summary>
        private void ExecuteAddNewLocationCommand(object obj)
        {
            // The popup is kept in a field so the OnCompleted handler can close it. The handler is
            // attached before ShowDialog because ShowDialog blocks until the window closes.
            _locationPopup = new frmAddEditLocation();
            var vm = new LocationViewModel(isAddUpdate: true);
            vm.IsAddNew = true;
            vm.OnCompleted += (sender, e) =>
            {
                // OnCompleted may be raised off the UI thread, so closing the popup and rebuilding
                // the bound Locations collection run on the dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _locationPopup?.Close();

                    // Only a sender that is the bool false counts as failure. A true, null or
                    // non-bool sender goes on to the reload.
                    if (sender is bool result && !result)
                    {
                        new frmMessageBox
                        {
                            Message = "Process Not Completed Successfully",
                            BoxTitle = "Adding New Location",
                            SubmitText = "OK",
                            CancelText = ""
                        }.ShowDialog();
                        return;
                    }

                    // A row that was not in the list before the reload is taken as the new one.
                    // Otherwise the row with the highest LocalInternalLocationId is taken as the
                    // newest.
                    var previousLocalIds = new HashSet<int>((Locations ?? new ObservableCollection<LocationModel>())
                                        .Select(x => x.LocalInternalLocationId));
                    // ReloadLocations replaces Locations with a new collection, which is why the
                    // old ids were captured just before this call.
                    ReloadLocations();
                    // Example: ids {3, 5} before and {3, 5, 8, 9} after leave 8 and 9 as new, and
                    // 9 is picked. With no new row, the highest id overall is used. An empty list
                    // gives null, and the form is left unchanged.
                    var newlyAdded = (Locations ?? new ObservableCollection<LocationModel>())
                                        .Where(x => !previousLocalIds.Contains(x.LocalInternalLocationId))
                                        .OrderByDescending(x => x.LocalInternalLocationId)
                                        .FirstOrDefault()
                                    ?? (Locations ?? new ObservableCollection<LocationModel>())
                                        .OrderByDescending(x => x.LocalInternalLocationId)
                                        .FirstOrDefault();
                    if (newlyAdded != null && CurrentItem != null)
                    {
                        CurrentItem.LocationId = newlyAdded.InternalRigLocationId;
                        // When the row has no positive local id, its Id is stored as the local
                        // location id instead.
                        CurrentItem.LocalLocationId = newlyAdded.LocalInternalLocationId > 0 ? newlyAdded.LocalInternalLocationId : newlyAdded.Id;
                        // Only nested properties of CurrentItem changed, so the change notice is
                        // raised by hand for the bindings.
                        OnPropertyChanged("CurrentItem");
                    }
                });
            };
            _locationPopup.DataContext = vm;
            _locationPopup.ShowDialog();
        }

        /// <summary>
        /// +ADD opens a plain text prompt, matching the stable Pad Eye facility
        /// flow, then looks up or creates the Helideck/Heliport name.
        /// </summary>
        private void ExecuteAddHelideckCommand(object obj)
        {
            // Adding a facility name is blocked while an existing inspection is being edited.
            if (_isEditing) return;

            // Cancel, closing the prompt or entering only blanks returns null or whitespace and
            // ends the command.
            string name = PromptForText("Add " + FacilityNameLabel, FacilityNameLabel + " / Serial No:");
            if (string.IsNullOrWhiteSpace(name)) return;
            name = name.Trim();

            int subCategoryId = 0;
            // If the lookup throws, the id falls back to 44 or 35 according to the IsHeliport
            // toggle.
            try { subCategoryId = ResolveHelideckSubCategoryId(); }
            catch { subCategoryId = IsHeliport ? 44 : 35; }

            var inspectionDal = new InspectionItem();
            // A name already taken for this SubCategory and job stops the command before the list
            // or the form is touched.
            if (inspectionDal.SerialNoTaken(name, subCategoryId, FetchDataParam.jobNo, 0))
            {
                ShowValidation("This " + FacilityNameLabel + " already exists.");
                return;
            }

            // A case-insensitive name match reuses an existing lookup. Otherwise a new lookup is
            // created whose Id and Name are both the trimmed text.
            var existing = Helidecks?.FirstOrDefault(x =>
                string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existing == null)
            {
                existing = new HelideckNameLookup { Id = name, Name = name };
                if (Helidecks == null) Helidecks = new ObservableCollection<HelideckNameLookup>();
                Helidecks.Add(existing);
                OnPropertyChanged("Helidecks");
            }

            if (CurrentItem != null)
            {
                // For a newly typed name, the lookup Id is the name itself, so SerialNo becomes
                // that text.
                CurrentItem.SerialNo = existing.Id;
                // The ids are cleared only for a brand-new facility: one with no linked item
                // master and no HLL row loaded. This makes the save insert a new item instead of
                // overwriting the one previously shown.
                if (!_isEditing && existing.ItemMasterId <= 0 && (CurrentModel == null || (CurrentModel.mHLLId <= 0 && CurrentModel.HLLId <= 0)))
                {
                    CurrentItem.Id = 0;
                    CurrentItem.ItemId = 0;
                    CurrentItem.CertId = 0;
                    CurrentItem.SyncId = null;
                    CurrentItem.IsUpdated = 1;
                }
            }
            OnPropertyChanged("CurrentItem");

            // A lookup tied to a stored item master then fills the form from that master.
            if (existing.ItemMasterId > 0) ApplyUninspectedFacility(existing);
        }

        private void CurrentItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only SerialNo changes are handled. Changes made while ApplyUninspectedFacility runs
            // are ignored, so assigning the new CurrentItem there cannot call it again.
            if (_applyingFacility || _isEditing || e.PropertyName != "SerialNo") return;
            if (CurrentItem == null || string.IsNullOrWhiteSpace(CurrentItem.SerialNo)) return;
            string selectedName = CurrentItem.SerialNo.Trim();
            // Only lookups carrying an item master id are applied. A name typed without a master
            // does nothing here.
            var existing = Helidecks?.FirstOrDefault(x =>
                x != null && x.ItemMasterId > 0 &&
                string.Equals(x.Name, selectedName, StringComparison.OrdinalIgnoreCase));
            if (existing != null) ApplyUninspectedFacility(existing);
        }

        public void ApplyUninspectedFacility(HelideckNameLookup picked)
        {
            // The method returns early on a null pick, a pick with no master, edit mode, or a call
            // that is already in progress.
            if (picked == null || picked.ItemMasterId <= 0 || _isEditing || _applyingFacility) return;
            // Editing an existing Helideck inspection keeps its inspection values.
            if (CurrentModel != null && (CurrentModel.mHLLId > 0 || CurrentModel.HLLId > 0)) return;
            // If the form already holds this master, it is not loaded again.
            if (CurrentItem != null && CurrentItem.Id == picked.ItemMasterId) return;

            // The master is read by its local Id. A missing master, or one with IsDeleted set to
            // any value other than 0, leaves the form as it is.
            var master = new InspectionItem().Get(new InspectionItemModel { Id = picked.ItemMasterId })
                              .FirstOrDefault();
            if (master == null || master.IsDeleted != 0) return;

            // The flag is set before CurrentItem is replaced. The finally block clears it again,
            // including on the early return when the copy is null.
            _applyingFacility = true;
            try
            {
                // The inspector is read before CurrentItem is replaced, so a chosen inspector
                // still applies when the master has none.
                int inspectorId = CurrentItem?.InspectorId ?? 0;
                // A copy is edited, so changes on the form do not write into the fetched master
                // object.
                var holder = CommonMethods.CopyTo<InspectionItemModel>(master);
                if (holder == null) return;
                // A blank serial on the master falls back to the lookup name. Otherwise the master
                // serial is trimmed.
                holder.SerialNo = string.IsNullOrWhiteSpace(master.SerialNo) ? picked.Name : master.SerialNo.Trim();
                holder.TValue = master.TValue;
                holder.DValue = master.DValue;
                holder.Installation = master.Installation;
                holder.LocationId = master.LocationId;
                holder.LocalLocationId = master.LocalLocationId;
                holder.ItemType = master.ItemType;
                holder.LocalItemTypeId = master.LocalItemTypeId;
                if (holder.InspectorId <= 0 && inspectorId > 0) holder.InspectorId = inspectorId;
                if (holder.JobNo <= 0 && FetchDataParam.jobNo > 0) holder.JobNo = FetchDataParam.jobNo;
                CurrentItem = holder;

                if (CurrentModel != null && holder.InspectorId > 0) CurrentModel.InspectorId = holder.InspectorId;
                DateTime date;
                // The date is parsed with the invariant culture first, then with the current
                // culture. If both fail, InspDate keeps its old value.
                if (DateTime.TryParse(master.InspectDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ||
                    DateTime.TryParse(master.InspectDate, out date))
                    InspDate = date;
                DateTime lastInsp;
                if (CurrentModel != null && (DateTime.TryParse(master.DateLastThInspection, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastInsp) ||
                    DateTime.TryParse(master.DateLastThInspection, out lastInsp)))
                    CurrentModel.LastInspDate = lastInsp;

                // The item type is searched in the loaded ItemTypes first, then by the item's own
                // ids.
                var itemType = FindItemTypeInList(ItemTypes, CurrentItem, null) ?? FindItemTypeForItem(CurrentItem);
                if (itemType != null)
                {
                    // The flag stops the item-type prompt while the type is set from code, and it
                    // is reset right after.
                    _suppressItemTypePrompt = true;
                    SelectedItemType = itemType;
                    _suppressItemTypePrompt = false;
                }

                OnPropertyChanged("CurrentItem");
                OnPropertyChanged("CurrentModel");
            }
            finally
            {
                _applyingFacility = false;
            }
        }

        private void ReloadItemTypes()
        {
            // Every row's ids are normalized before the rows become the full type list. The filter
            // is then reapplied without clearing a selection that no longer fits.
            var itemTypeDal = new ItemType();
            var rows = itemTypeDal.GetOrderedByName() ?? new List<ItemTypeModel>();
            foreach (var itemType in rows) NormalizeItemTypeIds(itemType);
            _allItemTypes = rows;
            ApplyItemTypeFilterForInspectType(clearSelectionIfInvalid: false);
        }

        private void ReloadLocations()
        {
            var locationDal = new Locations();
            // A null result becomes an empty list, and the ids are normalized before the rows are
            // wrapped for binding.
            var locations = locationDal.GetByRig2() ?? new List<LocationModel>();
            foreach (var location in locations) NormalizeLocationIds(location);
            Locations = new ObservableCollection<LocationModel>(locations);
            OnPropertyChanged("Locations");
        }

        private static string PromptForText(string title, string label)
        {
            // The modal text prompt is built in code, with one label, one text box and OK and
            // Cancel buttons.
            var dialog = new Window
            {
                Title = title,
                Width = 420,
                Height = 180,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.ToolWindow
            };
            // The owner is the active window, or else the first visible one. It is used only once
            // it is loaded, because WPF rejects an owner window that has not been shown.
            Window owner = Application.Current?.Windows
                .OfType<Window>()
                .FirstOrDefault(w => w.IsActive)
                ?? Application.Current?.Windows
                    .OfType<Window>()
                    .FirstOrDefault(w => w.IsVisible);
            if (owner != null && owner.IsLoaded)
            {
                dialog.Owner = owner;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            var panel = new System.Windows.Controls.StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = label,
                Margin = new Thickness(0, 0, 0, 8)
            });
            var box = new System.Windows.Controls.TextBox { Height = 32, Margin = new Thickness(0, 0, 0, 16) };
            panel.Children.Add(box);

            var buttons = new System.Windows.Controls.StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            // IsDefault lets Enter press OK, and IsCancel lets Esc close the dialog with a false
            // result.
            var ok = new System.Windows.Controls.Button { Content = "OK", Width = 90, Height = 32, Margin = new Thickness(0, 0, 8, 0), IsDefault = true };
            var cancel = new System.Windows.Controls.Button { Content = "Cancel", Width = 90, Height = 32, IsCancel = true };
            // The result is set only by OK, so closing from the title bar returns null.
            string result = null;
            ok.Click += (_, __) => { result = box.Text; dialog.DialogResult = true; };
            cancel.Click += (_, __) => dialog.DialogResult = false;
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            panel.Children.Add(buttons);

            dialog.Content = panel;
            box.Focus();
            // The text is returned untrimmed; callers trim it themselves.
            return dialog.ShowDialog() == true ? result : null;
        }

        /// <summary>
        /// Validate, prepare the models and take detached copies of everything
        /// the background save needs, so later edits on the form cannot change
        /// what gets written.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            // A failed validation returns before CanSave is changed or a progress window is
            // opened.
            if (!ValidateForm()) return;
            // Saving is disabled before any work starts, so a second click cannot start a second
            // save.
            CanSave = false;

            var progress = new frmProgressBar { Progress = 0 };
            progress.Show();
            progress.Start();

            // The live models are prepared first, so the copies below hold the normalized ids,
            // dates and job values.
            PrepareModelsForSave();
            // The SubCategory id is set on both the live item and its copy.
            int subCategoryId = ResolveHelideckSubCategoryId();
            CurrentItem.SubCategoryId = subCategoryId;

            // Copies separate the background write from the objects still bound to the form.
            var hllSnapshot = CommonMethods.CopyTo<HLLItemInspectionModel>(CurrentModel);
            var itemSnapshot = CommonMethods.CopyTo<InspectionItemModel>(CurrentItem);
            itemSnapshot.SubCategoryId = subCategoryId;
            // Null helicopter entries, and entries with no positive server, local or m id, are
            // dropped.
            var heloSnapshot = (SelectedHelicopterTypes ?? new ObservableCollection<HelicopterTypeModel>())
                .Where(x => x != null && (x.HelicopterId > 0 || x.mHelicopterId > 0 || x.LocalId > 0))
                .Select(x => CommonMethods.CopyTo<HelicopterTypeModel>(x))
                .ToList();
            // Pictures with a blank path are not sent to the save.
            var pictureSnapshot = (HelideckPictures ?? new ObservableCollection<InspectionItemPicturesModel>())
                .Where(p => p != null && !string.IsNullOrWhiteSpace(p.PicturePath))
                .Select(p => CommonMethods.CopyTo<InspectionItemPicturesModel>(p))
                .ToList();
            // The label is read now, on the UI thread, so a later toggle cannot change the wording
            // the save uses.
            string facilityLabel = FacilityNameLabel;

            // The progress window is passed to the worker, so closing it is left to
            // RunHelideckSave.
            Task.Factory.StartNew(() => RunHelideckSave(itemSnapshot, subCategoryId, progress, facilityLabel,
                pictureSnapshot, hllSnapshot, heloSnapshot));
        }

        /// <summary>
        /// Delete the helideck/heliport row. HelideckView passes the
        /// HLLItemInspectionModel as the command parameter. The delete is
        /// refused while a corrective action is still linked; otherwise the
        /// HLL row is hard-deleted, the parent InspectionItem is soft-deleted
        /// (or removed when it was never synced). The server learns of it when the
        /// next sync sends the soft-deleted parent item to DeleteInspectionItems.
        /// </summary>
        private void ExecuteDeleteCommand(object obj)
        {
            if (obj == null) return;
            var confirmBox = new frmMessageBox
            {
                Message = "Sure to Delete this Helideck Inspection?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete This",
                CancelText = "No, Keep This"
            };
            confirmBox.ShowDialog();
            // Declining the confirmation ends the command before any progress window or task
            // starts.
            if (!confirmBox.OkClicked) return;

            var row = (HLLItemInspectionModel)obj;

            var progress = new frmProgressBar { IsIndeterminate = true, Progress = 0 };
            progress.Show();
            progress.Start();

            // Database work runs on the thread pool, and every window call inside goes back
            // through Dispatcher.Invoke.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var dal = new HLLItemInspectionDAL();

                    // Look up the InspectionItem so we can soft-delete the
                    // parent row too.  The HLL row points at the InspectionItem
                    // via mItemId (local PK) or ItemId (server id).
                    int localItemId = row.mItemId;
                    int serverItemId = row.ItemId;
                    InspectionItemModel parentItem = null;
                    if (localItemId > 0)
                    {
                        parentItem = new InspectionItem()
                            .Get(new InspectionItemModel { Id = localItemId })
                            .FirstOrDefault();
                        if (parentItem != null)
                        {
                            // Ids from the stored parent replace the ones on the row. Example:
                            // mItemId 12 and ItemId 0 on the row, with a parent whose ItemId is
                            // 340, gives serverItemId 340 for the checks and deletes below.
                            if (parentItem.Id > 0) localItemId = parentItem.Id;
                            if (parentItem.ItemId > 0) serverItemId = parentItem.ItemId;
                        }
                    }

                    // If reading corrective actions throws, the error is logged and the delete
                    // goes on as if none were linked.
                    bool hasLinkedCorrectiveActions = false;
                    try
                    {
                        var correctiveActions = new CorrectiveActions().Get() ?? new List<CorrectiveActionsModel>();
                        hasLinkedCorrectiveActions = correctiveActions.Any(action =>
                            action != null &&
                            action.IsDeleted != 1 &&
                            CorrectiveActions.BelongsToInspectionItem(action.LocalItemId, action.ItemID, localItemId, serverItemId));
                    }
                    catch (Exception ex)
                    {
                        CommonMethods.LogError(ex.Message, "HelideckViewModel.ExecuteDeleteCommand.CorrectiveActionCheck", false);
                    }

                    // With a linked action still present, nothing is deleted: the progress window
                    // closes, a message is shown and the task ends.
                    if (hasLinkedCorrectiveActions)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progress.Close();
                            new frmMessageBox
                            {
                                Message = "This inspection cannot be deleted yet because a corrective action is still linked to it. Please delete the associated corrective action first, and then delete the inspection.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = ""
                            }.ShowDialog();
                        });
                        return;
                    }

                    // A hard-delete count of 0 or less skips all cleanup and the sync step, and
                    // the failure message is shown.
                    int hardDeleteResult = dal.HardDelete(row);
                    if (hardDeleteResult > 0)
                    {
                        if (parentItem != null && localItemId > 0)
                        {
                            // A parent that has a server id is soft-deleted and marked updated, so
                            // a later sync can send it. A parent that was never synced is removed
                            // locally instead.
                            if (serverItemId > 0)
                            {
                                parentItem.IsDeleted = 1;
                                parentItem.IsUpdated = 1;
                                new InspectionItem().InsertUpdate(parentItem);
                            }
                            else
                            {
                                new InspectionItem().DeleteNeverSynced(localItemId);
                            }
                        }
                        // Pictures and results are cleared by the local or server id even when no
                        // parent row was found.
                        new InspectionItemPictures().DeleteLocalForRemovedInspection(localItemId, serverItemId);
                        new InspectionResults().DeleteForItemTypeChange(localItemId, serverItemId);
                        // OnItemSaved is raised on the worker thread with null event args.
                        OnItemSaved?.Invoke(this, null);
                    }

                    // SyncDelete only removes local rows carrying this server HLLId; it
                    // calls no API.
                    if (hardDeleteResult > 0 && row.HLLId > 0)
                    {
                        dal.SyncDelete(new List<DeletedItem>
                        {
                            new DeletedItem { Id = row.HLLId }
                        });
                    }

                    // The message depends only on the hard-delete count.
                    string deleteMessage = hardDeleteResult > 0
                        ? "Helideck Inspection deleted successfully."
                        : "This inspection could not be deleted. Please try again.";
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progress.Close();
                        new frmMessageBox
                        {
                            Message = deleteMessage,
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = ""
                        }.ShowDialog();
                        // The list is reloaded with the current Keyword after the message closes.
                        // The exception path does not reload it.
                        LoadData(Keyword);
                    });
                }
                catch (Exception ex)
                {
                    // The full exception text is logged before the progress window is closed.
                    CommonMethods.LogError(ex.ToString(), "HelideckViewModel.ExecuteDeleteCommand", false);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progress.Close();
                        new frmMessageBox
                        {
                            Message = "Delete failed. See logs.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = ""
                        }.ShowDialog();
                    });
                }
            });
        }

        /// <summary>
        /// Copy modal picks into the persisted models so the save inserts
        /// the same values the user saw on screen.
        /// </summary>
        private void PrepareModelsForSave()
        {
            // A blank Description falls back to the SerialNo.
            CurrentItem.Description = string.IsNullOrWhiteSpace(CurrentItem.Description)
                ? CurrentItem.SerialNo
                : CurrentItem.Description;
            // Dates are stored as yyyy-MM-dd in the invariant culture. A null date leaves the
            // stored string unchanged.
            if (InspDate.HasValue)
                CurrentItem.InspectDate = InspDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (CurrentModel.LastInspDate.HasValue)
                CurrentItem.DateLastThInspection = CurrentModel.LastInspDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            // A location matches on its server id, or on a positive local id equal to either
            // stored id. Example: a row with server id 0 and local id 7, matched by LocationId 7,
            // ends with LocationId 0 and LocalLocationId 7.
            var selectedLocation = Locations?.FirstOrDefault(x =>
                x.InternalRigLocationId == CurrentItem.LocationId ||
                (x.LocalInternalLocationId > 0 && x.LocalInternalLocationId == CurrentItem.LocationId) ||
                (x.LocalInternalLocationId > 0 && x.LocalInternalLocationId == CurrentItem.LocalLocationId));
            if (selectedLocation != null)
            {
                NormalizeLocationIds(selectedLocation);
                CurrentItem.LocationId = selectedLocation.InternalRigLocationId;
                CurrentItem.LocalLocationId = selectedLocation.LocalInternalLocationId > 0 ? selectedLocation.LocalInternalLocationId : selectedLocation.Id;
            }

            // A selected item type takes priority. Without one, a type is looked up by ItemTypeID
            // or Id only when ItemType is set but the local type id is missing.
            if (SelectedItemType != null)
                ApplyItemTypeSelection(SelectedItemType);
            else if (CurrentItem.ItemType > 0 && CurrentItem.LocalItemTypeId <= 0)
            {
                var itemType = ItemTypes?.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType || x.Id == CurrentItem.ItemType);
                if (itemType != null) ApplyItemTypeSelection(itemType);
            }

            // The SubCategory is resolved here and again in ExecuteSaveCommand, and each call
            // reads the SubCategory table.
            CurrentItem.SubCategoryId = ResolveHelideckSubCategoryId();
            ApplyInstallationFlags(CurrentItem.Installation);

            // The inspector is matched by server id, or by a positive local Id, and is then stored
            // by its server id.
            var selectedInspector = Inspectors?.FirstOrDefault(x => x.InspectorId == CurrentModel.InspectorId ||
                                                                 (x.Id > 0 && x.Id == CurrentModel.InspectorId));
            if (selectedInspector != null)
            {
                NormalizeInspectorIds(selectedInspector);
                CurrentModel.InspectorId = selectedInspector.InspectorId;
            }

            // Job and rig come from FetchDataParam and overwrite the model values. The item's
            // inspector is then copied from the HLL model so the two agree.
            CurrentItem.JobNo  = FetchDataParam.jobNo;
            CurrentModel.JobNo = FetchDataParam.jobNo;
            CurrentModel.RigId = FetchDataParam.rigId;
            CurrentItem.InspectorId = CurrentModel.InspectorId;

            // Normalization runs last, after every field above has been assigned.
            HLLItemInspectionDAL.NormalizeRoundTripFields(CurrentModel);
        }

        /// <summary>
        /// Resolve the actual Helideck or Heliport SubCategory row instead of
        /// hard-coding 35/44 from the UI toggle. The API may have the correct
        /// category already even when the button/filter state is wrong.
        /// </summary>
        private int ResolveHelideckSubCategoryId()
        {
            int preferred = IsHeliport ? 44 : 35;
            try
            {
                var rows = new SubCategory().Get() ?? new List<SubCategoryModel>();
                // The toggle's id is used when the SubCategory table contains it. Otherwise a row
                // whose name matches exactly, ignoring case, is used.
                if (rows.Any(s => s.Id == preferred)) return preferred;

                string expectedName = IsHeliport ? "Heliport Inspection" : "Helideck Inspection";
                var match = rows.FirstOrDefault(s =>
                    !string.IsNullOrWhiteSpace(s.Name) &&
                    s.Name.Equals(expectedName, StringComparison.OrdinalIgnoreCase));
                if (match != null && match.Id > 0) return match.Id;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.ToString(), "HelideckViewModel.ResolveHelideckSubCategoryId", false);
            }
            // An empty table, no match, a match with id 0 or less, or an exception all return the
            // toggle's id.
            return preferred;
        }

        /// <summary>True when the picked InspectionItem belongs to a
        /// helideck or heliport SubCategory.</summary>
        private static bool IsHelideckOrHeliportMaster(InspectionItemModel master)
        {
            if (master == null) return false;
            // Ids 35 and 44 are accepted without reading the database. Any other id is checked
            // against its SubCategory name, which must contain "Helideck" or "Heliport".
            if (master.SubCategoryId == 35 || master.SubCategoryId == 44) return true;
            try
            {
                var rows = new SubCategory().Get() ?? new List<SubCategoryModel>();
                var sub = rows.FirstOrDefault(s => s != null && s.Id == master.SubCategoryId);
                if (sub == null || string.IsNullOrWhiteSpace(sub.Name)) return false;
                return sub.Name.IndexOf("Helideck", StringComparison.OrdinalIgnoreCase) >= 0
                    || sub.Name.IndexOf("Heliport", StringComparison.OrdinalIgnoreCase) >= 0;
            }
            catch { return false; }
        }
    }
}
