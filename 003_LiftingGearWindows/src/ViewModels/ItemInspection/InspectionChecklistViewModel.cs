/*
 * Builds and saves the inspection checklist for one item. The constructor loads the sections for
 * the item's type, the prompts of each section and, per prompt, the item's earlier non-deleted
 * result; it wraps them into tab items and then matches stored corrective actions to prompts. When
 * a prompt raises its unsatisfactory event, the handler saves a new result if needed, opens a
 * modal corrective action dialog and then runs the matching again. The save command writes every
 * answered prompt result, then syncs or stores locally depending on connectivity. _viewMode is
 * true only while the constructor runs, so the unsatisfactory handler ignores events raised during
 * loading.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public class InspectionChecklistViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept in a field so the back-pressed handler can close the dialog the unsatisfactory
        /// handler opened.
        /// </summary>
        LiftingGear_Windows.Views.Popups.frmAddEditCorrectiveAction corActionScreen;
        private List<InspectionResultOptionModel> _resultOptions;
        private System.Collections.ObjectModel.ObservableCollection<InspectionPromptTabItem> _tabItems;
        /// <summary>
        /// Both Id and ItemId of this item are used to decide which results and corrective actions
        /// belong to it.
        /// </summary>
        private InspectionItemModel CurrentItem;
        private InspectionResults resultDAL;
        private InspectionPrompts promptDAL;
        private Sections sectionDAL;
        /// <summary>
        /// Replaced with a fresh instance each time the corrective action dialog opens; only those
        /// instances get the save, sync and back handlers attached.
        /// </summary>
        public CorrectiveActionsViewModel CAViewModel;

        /// <summary>
        /// Raised with the corrective action view model's sender and arguments when its save event
        /// fires.
        /// </summary>
        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;

        public System.Collections.ObjectModel.ObservableCollection<InspectionPromptTabItem> TabItems
        {
            get { return _tabItems; }
            set { SetProperty(ref _tabItems, value, "TabItems"); }
        }

        public List<InspectionResultOptionModel> ResultOptions
        {
            get { return _resultOptions; }
            set { SetProperty(ref _resultOptions, value, "ResultOptions"); }
        }

        /// <summary>
        /// False while the constructor builds the tabs and true once loading and action matching
        /// are done.
        /// </summary>
        public bool IsLoaded { get; set; }

        public ICommand SaveChecklistCommand { get; set; }
        /// <summary>
        /// Raised only when at least one result was written by the save command.
        /// </summary>
        public event EventHandler ChecklistSaved;
        /// <summary>
        /// Set to true at the start of the constructor and back to false at its end, so the
        /// unsatisfactory handler does nothing while the constructor restores prompt state.
        /// </summary>
        bool _viewMode = false;

        /// <summary>
        /// The data access objects and TabItems must exist before the section loop, and corrective
        /// actions are attached only after every tab has been added, because that step walks
        /// TabItems.
        /// </summary>
        public InspectionChecklistViewModel(InspectionItemModel _item)
        {
            _viewMode = true;
            IsLoaded = false;
            resultDAL = new InspectionResults();
            promptDAL = new InspectionPrompts();
            sectionDAL = new Sections();
            TabItems = new System.Collections.ObjectModel.ObservableCollection<InspectionPromptTabItem>();
            ResultOptions = new InspectionResultOption().Get(null);
            CAViewModel = new CorrectiveActionsViewModel();
            CurrentItem = _item;
            SaveChecklistCommand = new RelayCommand(this.ExecuteSaveChecklistCommand);

            // Only the sections whose ItemTypeId equals the current item's type become tabs.
            List<SectionModel> sections = sectionDAL.Get(new SectionModel() { ItemTypeId = CurrentItem.ItemType });

            foreach (SectionModel section in sections)
            {
                SectionDataModel dmSection = new SectionDataModel();
                dmSection.Section = section;
                dmSection.Prompts = new List<InspectionPromptDataModel>();

                var prompts = promptDAL.Get(new InspectionPromptModel() { SectionId = section.SectionId });
                foreach (InspectionPromptModel prompt in prompts)
                {
                    InspectionPromptDataModel dmPrompt = new InspectionPromptDataModel();

                    // The handler is attached before the earlier state is restored; any event
                    // raised during that restore is ignored because _viewMode is still true.
                    dmPrompt.OnUnsatSelected += _inspectionPrompt_OnUnsatSelected;
                    if (!string.IsNullOrWhiteSpace(prompt.PromptText))
                    {
                        // Stored text holds literal backslash-n pairs; for example "Check
                        // hook\nCheck latch" is shown on two lines.
                        prompt.PromptText = prompt.PromptText.Replace(@"\n", System.Environment.NewLine);
                    }
                    dmPrompt.InspectionPrompt = prompt;
                    // A blank result keyed to this item and prompt is the default, so unanswered
                    // prompts still carry the ids needed when they are saved later.
                    dmPrompt.PromptResult = new InspectionResultModel() 
                    {
                        ItemId = CurrentItem.ItemId, 
                        ItemMasterId = CurrentItem.Id,
                        InspectionPromptId = prompt.InspectionPromptId
                    };

                    // The query is by prompt only, so results of other items come back too; the
                    // first non-deleted one that passes ResultBelongsToCurrentItem, in the order
                    // the data layer returns them, is reused.
                    List<InspectionResultModel> prevResults = resultDAL.Get(new InspectionResultModel() { InspectionPromptId = prompt.InspectionPromptId });
                    InspectionResultModel prevResult = prevResults?
                        .FirstOrDefault(r => r != null && r.IsDeleted != 1 && ResultBelongsToCurrentItem(r));
                    if (prevResult != null)
                    {
                        // Prompts that do not show a date and certificate never keep a stored
                        // result date.
                        if (!prompt.IsShowDateAndCert) prevResult.ResultDate = null;
                        dmPrompt.PromptResult = prevResult;
                        SetPromptStateBasedOnResult(dmPrompt);
                    }

                    dmSection.Prompts.Add(dmPrompt);
                }

                TabItems.Add(new InspectionPromptTabItem() { InspectionSection = dmSection });
            }

            AttachCorrectiveActionsForItem();

            IsLoaded = true;

            _viewMode = false;
        }

        /// <summary>
        /// Looks up the result option by the result's option id and sets exactly one state flag
        /// from its abbreviation. No option found or an abbreviation not listed leaves every flag
        /// untouched; flags are only ever set to true here, never cleared.
        /// </summary>
        void SetPromptStateBasedOnResult(InspectionPromptDataModel _inspectionPrompt) 
        {
            List<InspectionResultOptionModel> result = new InspectionResultOption().Get(new InspectionResultOptionModel() { InspecPromptResultOptionId = _inspectionPrompt.PromptResult.InspecPromptResultOptionId });
            if (result != null)
            {
                switch (result.FirstOrDefault()?.Abbreviation)
                {
                    case "Sat":
                        _inspectionPrompt.IsSatisfactory = true;
                        break;
                    case "Unsat":
                        _inspectionPrompt.IsUnsatisfactory = true;
                        break;
                    case "A":
                        _inspectionPrompt.IsPass = true;
                        break;
                    case "AM":
                        _inspectionPrompt.IsToMonitoring = true;
                        break;
                    case "AR":
                        _inspectionPrompt.IsToRepair = true;
                        break;
                    case "R":
                        _inspectionPrompt.IsFail = true;
                        break;
                    case "NA":
                        _inspectionPrompt.IsNA = true; 
                        break;
                }
            }
        }

        /// <summary>
        /// Matches a result to the current item by three rules. Example with item Id 7 and ItemId
        /// 120: a result with ItemMasterId 7 matches by the first rule; ItemMasterId 0 and ItemId
        /// 120 matches by the second; ItemMasterId 9 and ItemId 120 fails, because the item has a
        /// positive Id. If the item's Id were 0, that last result would match by the third rule.
        /// </summary>
        private bool ResultBelongsToCurrentItem(InspectionResultModel result)
        {
            if (result == null || CurrentItem == null) return false;

            if (CurrentItem.Id > 0 && result.ItemMasterId == CurrentItem.Id) return true;

            if (CurrentItem.ItemId > 0 && result.ItemId == CurrentItem.ItemId && result.ItemMasterId <= 0) return true;

            if (CurrentItem.Id <= 0 && CurrentItem.ItemId > 0 && result.ItemId == CurrentItem.ItemId) return true;

            return false;
        }

        /// <summary>
        /// Links corrective actions to prompts in two passes: first by an exact result id link,
        /// then by handing unlinked actions to unsatisfactory prompts that still have none. It
        /// returns early when there is no item, no prompt or no matching action.
        /// </summary>
        private void AttachCorrectiveActionsForItem()
        {
            if (CurrentItem == null) return;

            List<InspectionPromptDataModel> prompts = new List<InspectionPromptDataModel>();
            foreach (InspectionPromptTabItem item in TabItems)
            {
                if (item?.InspectionSection?.Prompts == null) continue;
                foreach (InspectionPromptDataModel prompt in item.InspectionSection.Prompts)
                {
                    if (prompt != null) prompts.Add(prompt);
                }
            }
            if (prompts.Count == 0) return;

            // Every action is loaded and filtered in memory; a null list from the data layer is
            // treated as empty.
            var allActions = new CorrectiveActions().Get(null) ?? new List<CorrectiveActionsModel>();
            var itemActions = new List<CorrectiveActionsModel>();
            foreach (var a in allActions)
            {
                if (a == null) continue;
                if (a.IsDeleted == 1) continue;
                if (a.Id <= 0) continue;
                // Whether an action belongs to this item is decided by
                // CorrectiveActions.BelongsToInspectionItem from the action's and the item's two
                // ids.
                if (!CorrectiveActions.BelongsToInspectionItem(a.LocalItemId, a.ItemID, CurrentItem.Id, CurrentItem.ItemId)) continue;
                itemActions.Add(a);
            }
            if (itemActions.Count == 0) return;

            // Sorting by Id fixes the order of both passes, so the lowest-numbered action wins
            // when two could fit the same prompt.
            itemActions = itemActions.OrderBy(a => a.Id).ToList();

            // Ids of actions already given to a prompt, so that no action is attached to two
            // prompts.
            var used = new HashSet<int>();

            foreach (var prompt in prompts)
            {
                // First pass: each prompt takes the first unused action linked to its result
                // through PromptOwnsAction.
                var match = itemActions.Find(delegate(CorrectiveActionsModel a)
                {
                    return !used.Contains(a.Id) && PromptOwnsAction(prompt.PromptResult, a);
                });
                if (match == null) continue;
                used.Add(match.Id);
                ApplyCorrectiveAction(prompt, match);
            }

            // Second pass candidates: prompts still without an action that are flagged
            // unsatisfactory or whose result has option id 2.
            var leftovers = new List<InspectionPromptDataModel>();
            foreach (var prompt in prompts)
            {
                if (prompt.HasCorAction) continue;
                bool isUnsat = prompt.IsUnsatisfactory
                    || (prompt.PromptResult != null && prompt.PromptResult.InspecPromptResultOptionId == 2);
                if (isUnsat) leftovers.Add(prompt);
            }
            // Ordered by the prompt order text, compared as strings, so "10" sorts before "2"; a
            // missing order counts as an empty string and sorts first.
            leftovers = leftovers
                .OrderBy(p => p.InspectionPrompt != null ? (p.InspectionPrompt.InspectionPromptOrder ?? "") : "")
                .ToList();
            // Example: actions 5, 8 and 11 where 8 was linked in the first pass, and
            // unsatisfactory prompts A then B without actions: 5 goes to A, 11 to B. The loop
            // stops once no prompt without an action is left.
            foreach (var action in itemActions)
            {
                if (used.Contains(action.Id)) continue;
                var prompt = leftovers.Find(p => !p.HasCorAction);
                if (prompt == null) break;
                ApplyCorrectiveAction(prompt, action);
            }
        }

        /// <summary>
        /// An action belongs to a result when the result's positive InspectionPromptResultId equals
        /// the action's (a null action value counts as 0), or when the result's positive local Id
        /// equals the action's positive LocalInspectionPromptResultId. Zero or negative ids never
        /// match.
        /// </summary>
        private static bool PromptOwnsAction(InspectionResultModel result, CorrectiveActionsModel action)
        {
            if (result == null || action == null) return false;
            int actionPromptResultId = action.InspectionPromptResultId ?? 0;

            if (result.InspectionPromptResultId > 0
                && actionPromptResultId == result.InspectionPromptResultId)
                return true;

            if (result.Id > 0
                && action.LocalInspectionPromptResultId > 0
                && action.LocalInspectionPromptResultId == result.Id)
                return true;

            return false;
        }

        /// <summary>
        /// The status name is looked up from the action's Status id and stays null if no status is
        /// found.
        /// </summary>
        private void ApplyCorrectiveAction(InspectionPromptDataModel prompt, CorrectiveActionsModel action)
        {
            if (prompt == null || action == null) return;
            prompt.CorAction = action;
            prompt.HasCorAction = true;
            prompt.CorActionStatus = new CorrectiveActionStatus()
                .Get(new CorrectiveActionStatusModel { Id = action.Status })
                ?.FirstOrDefault()?.Name;
        }

        /// <summary>
        /// Finds the single action for one prompt, searching by InspectionPromptResultId when it is
        /// non-zero and otherwise by the result's local Id. If both are zero, or no non-deleted
        /// action matches, the prompt is left unchanged.
        /// </summary>
        void HandleCorrectiveActions(InspectionPromptDataModel _inspectionPrompt)
        {
            if (_inspectionPrompt.PromptResult.InspectionPromptResultId != 0)
            {
                List<CorrectiveActionsModel> corAction = new CorrectiveActions().Get(new CorrectiveActionsModel() { InspectionPromptResultId = _inspectionPrompt.PromptResult.InspectionPromptResultId });
                if (corAction != null && corAction.Count > 0)
                {
                    var matchingAction = corAction.FirstOrDefault(action => 
                        action != null &&
                        action.IsDeleted != 1 &&
                        action.InspectionPromptResultId == _inspectionPrompt.PromptResult.InspectionPromptResultId);
                    
                    if (matchingAction != null)
                    {
                        _inspectionPrompt.CorAction = matchingAction;
                        _inspectionPrompt.HasCorAction = true;
                        _inspectionPrompt.CorActionStatus = new CorrectiveActionStatus().Get(new CorrectiveActionStatusModel() { Id = matchingAction.Status })?.FirstOrDefault()?.Name;
                    }
                }
            }
            else if (_inspectionPrompt.PromptResult.Id != 0)
            {
                List<CorrectiveActionsModel> corAction = new CorrectiveActions().Get(new CorrectiveActionsModel() { LocalInspectionPromptResultId = _inspectionPrompt.PromptResult.Id });
                if (corAction != null && corAction.Count > 0)
                {
                    var matchingAction = corAction.FirstOrDefault(action => 
                        action != null &&
                        action.IsDeleted != 1 &&
                        action.LocalInspectionPromptResultId == _inspectionPrompt.PromptResult.Id);
                    
                    if (matchingAction != null)
                    {
                        _inspectionPrompt.CorAction = matchingAction;
                        _inspectionPrompt.HasCorAction = true;
                        _inspectionPrompt.CorActionStatus = new CorrectiveActionStatus().Get(new CorrectiveActionStatusModel() { Id = matchingAction.Status })?.FirstOrDefault()?.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the tab whose section equals the selected one and shows a message box once for
        /// every prompt in it that has unsaved changes; it does not stop the change itself.
        /// </summary>
        public void OnSectionChange(InspectionPromptTabItem selectedItem)
        {
            InspectionPromptTabItem item = TabItems.Where(x => x.InspectionSection.Equals(selectedItem.InspectionSection)).FirstOrDefault();
            if (null != item)
            {
                List<InspectionPromptDataModel> prompts = item.InspectionSection.Prompts;
                foreach (InspectionPromptDataModel prompt in prompts)
                {
                    if (prompt.HasChanges)
                    {
                        System.Windows.MessageBox.Show("save first");
                    }
                }
            }
        }
        /// <summary>
        /// Opens the corrective action dialog for the prompt that raised the event, reusing its
        /// attached action or preparing a new one linked to the prompt's result and the item.
        /// </summary>
        private void _inspectionPrompt_OnUnsatSelected(object sender, EventArgs e)
        {
            var _inspectionPrompt = (InspectionPromptDataModel)sender;
            if (!_viewMode)
            {
                // A result without a local Id is inserted and, when the insert returns a positive
                // id, synced before a corrective action can be tied to it.
                if (_inspectionPrompt.PromptResult.Id <= 0)
                {
                    var resultId = resultDAL.InsertUpdate(_inspectionPrompt.PromptResult);
                    if (resultId > 0)
                    {
                        _inspectionPrompt.PromptResult.ResultDate = "";

                        resultId = resultDAL.Sync(new List<InspectionResultModel> { _inspectionPrompt.PromptResult });
                    }
                }

                // Re-reads the result by its local Id so the new action gets the stored ids; if
                // nothing is found the in-memory result is used.
                var promptResult = resultDAL.Get(new InspectionResultModel() { Id = _inspectionPrompt.PromptResult.Id })?.FirstOrDefault() ?? _inspectionPrompt.PromptResult;

                CorrectiveActionDataModel DMcorrectiveAction = new CorrectiveActionDataModel();
            
                if (_inspectionPrompt.HasCorAction)
                {
                    DMcorrectiveAction.CorActionModel = _inspectionPrompt.CorAction;
                    // An action with carID 0 has its pictures looked up by its local Id, otherwise
                    // by carID.
                    if (_inspectionPrompt.CorAction.carID == 0)
                    {
                        DMcorrectiveAction.CorActionPictures = new CorrectiveActionsPictures().Get(new DORVERIX.Entities.CorrectiveActionsPicturesModel() { LocalCarId = _inspectionPrompt.CorAction.Id });
                    }
                    else
                    {
                        DMcorrectiveAction.CorActionPictures = new CorrectiveActionsPictures().Get(new DORVERIX.Entities.CorrectiveActionsPicturesModel() { CarID = _inspectionPrompt.CorAction.carID });
                    }
                    DMcorrectiveAction.Severity = new Criticality().Get(new CriticalityModel() { CriticalityId = _inspectionPrompt.CorAction.CriticalityId })?.FirstOrDefault();
                }
                else 
                {
                    // A new action is linked to both ids of the result and both ids of the item;
                    // Severity stays null.
                    DMcorrectiveAction.CorActionModel = new CorrectiveActionsModel()
                    {
                        InspectionPromptResultId = promptResult.InspectionPromptResultId,
                        LocalInspectionPromptResultId = promptResult.Id,
                        ItemID = CurrentItem.ItemId,
                        LocalItemId = CurrentItem.Id,
                        ActiveSince = DateTime.Now
                    };
                }

                // A new view model per dialog, with its events forwarded to this class's events
                // and its back event closing the dialog.
                CAViewModel = new CorrectiveActionsViewModel();

                CAViewModel.OnSaved += CAViewModel_OnSaved;
                CAViewModel.OnSynced += CAViewModel_OnSynced;
                CAViewModel.ShowItemSelection = false;
                CAViewModel.OnBackPressed += CAViewModel_OnBackPressed;
                CAViewModel.CurrentModel = DMcorrectiveAction;
                CAViewModel.CurrentModel.Item = CurrentItem;

                if (CAViewModel.CurrentModel != null)
                {
                    // All four picture slots are reset first, then filled from the first four
                    // stored pictures in order; any further pictures are not shown.
                    CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage("");
                    CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage("");
                    CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage("");
                    CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage("");

                    if (CAViewModel.CurrentModel.CorActionPictures != null)
                    {
                        if (CAViewModel.CurrentModel.CorActionPictures.Count > 0)
                        {
                            CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage(CAViewModel.CurrentModel.CorActionPictures[0].PicturePath);
                        }

                        if (CAViewModel.CurrentModel.CorActionPictures.Count > 1)
                        {
                            CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage(CAViewModel.CurrentModel.CorActionPictures[1].PicturePath);
                        }

                        if (CAViewModel.CurrentModel.CorActionPictures.Count > 2)
                        {
                            CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage(CAViewModel.CurrentModel.CorActionPictures[2].PicturePath);
                        }

                        if (CAViewModel.CurrentModel.CorActionPictures.Count > 3)
                        {
                            CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage(CAViewModel.CurrentModel.CorActionPictures[3].PicturePath);
                        }
                    }

                    CAViewModel.SelectSeverity(CAViewModel.CurrentModel.Severity);
                }

                corActionScreen = new LiftingGear_Windows.Views.Popups.frmAddEditCorrectiveAction();
                corActionScreen.DataContext = CAViewModel;
                // ShowDialog blocks until the dialog closes; the matching then runs again so an
                // action saved in the dialog appears on its prompt.
                corActionScreen.ShowDialog();

                AttachCorrectiveActionsForItem();
            }
        }


        private void CAViewModel_OnSynced(object sender, EventArgs e)
        {
            if (null != OnItemSynced)
            {
                OnItemSynced(sender, e);
            }
        }

        private void CAViewModel_OnSaved(object sender, EventArgs e)
        {
            if (null != OnItemSaved)
            {
                OnItemSaved(sender, e);
            }
        }

        /// <summary>
        /// Closes the dialog opened by the unsatisfactory handler, which returns control to the
        /// code after ShowDialog.
        /// </summary>
        private void CAViewModel_OnBackPressed(object sender, EventArgs e)
        {
            if (corActionScreen != null)
            {
                this.corActionScreen.Close();
            }
        }

        /// <summary>
        /// True when any prompt has an option id above 0; a prompt holding only a comment or
        /// certificate number does not count here, although the save command still saves it.
        /// </summary>
        public bool CanSave
        {
            get
            {
                return TabItems.Any(item =>
                    item.InspectionSection.Prompts.Any(prompt =>
                        prompt.PromptResult.InspecPromptResultOptionId > 0));
            }
        }

        /// <summary>
        /// Writes each answered result, then either syncs the list or stores it locally, tells the
        /// user the outcome, and raises ChecklistSaved when something was written.
        /// </summary>
        private void ExecuteSaveChecklistCommand(object obj)
        {
          // Moving focus to the main window and clearing keyboard focus lets a binding that
          // updates on lost focus write its value before the results are read.
          FocusManager.SetFocusedElement(FocusManager.GetFocusScope(Application.Current.MainWindow), Application.Current.MainWindow);
          Keyboard.ClearFocus();

          List<InspectionResultModel> results = new List<InspectionResultModel>();
            foreach (InspectionPromptTabItem tabItem in TabItems)
            {
                SectionDataModel section = tabItem.InspectionSection;
                foreach (InspectionPromptDataModel promptData in section.Prompts)
                {
                        InspectionResultModel result = promptData.PromptResult;

                        // A prompt with no option, no comment and no certificate number is
                        // skipped.
                        if (result.InspecPromptResultOptionId <= 0 && string.IsNullOrEmpty(result.Comments) && string.IsNullOrEmpty(result.CertNumber)) continue;

                        // The item, section and prompt ids are stamped onto the result on every
                        // save, whatever the result held before.
                        result.ItemId = CurrentItem.ItemId;
                        result.ItemMasterId = CurrentItem.Id;
                        result.SectionId = section.Section.SectionId;
                        result.InspectionPromptId = promptData.InspectionPrompt.InspectionPromptId;
                        if (promptData.InspectionPrompt == null || !promptData.InspectionPrompt.IsShowDateAndCert) result.ResultDate = null;

                        // For items with SubCategoryId 41, an empty Comments is filled from
                        // CertNumber.
                        if (CurrentItem.SubCategoryId == 41) 
                        {
                            result.Comments = !string.IsNullOrEmpty(result.Comments) ? result.Comments : result.CertNumber;
                        }

                        // For items with SubCategoryId 62, option id 0 or 1 is saved as 3; for
                        // example, a prompt with only a comment and option 0 is stored with option
                        // 3.
                        if (CurrentItem.SubCategoryId == 62 && (result.InspecPromptResultOptionId == 0 || result.InspecPromptResultOptionId == 1))
                        {
                            result.InspecPromptResultOptionId = 3;
                        }

                        // Only results for which the insert returned a positive id are passed on
                        // to sync or local save.
                        var resultId = resultDAL.InsertUpdate(result);
                        if (resultId > 0)
                        {
                            results.Add(result);
                        }
                    
                }
            }
            // Nothing was written, so only a message is shown and ChecklistSaved is not raised.
            if (results.Count == 0)
            {
                frmMessageBox msgBox = new frmMessageBox()
                {
                    Message = "No prompt results were entered to save.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                };
                msgBox.ShowDialog();
            }
            else 
            {
                // Connectivity is checked once for the whole batch.
                if (IsOnline())
                {
                    resultDAL.Sync(results);
                    frmMessageBox msgBox = new frmMessageBox()
                    {
                        Message = "All the Prompt Results Saved and Synced Successfully.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = "Cancel"
                    };
                    msgBox.ShowDialog();
                }
                else
                {
                    SaveOfflineResults(results);
                    frmMessageBox msgBox = new frmMessageBox()
                    {
                        Message = "Prompt Results Saved Locally. Sync will happen when back online.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = "Cancel"
                    };
                    msgBox.ShowDialog();
                }

                if (null != ChecklistSaved)
                {
                    ChecklistSaved(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Delegates to InternetChecker.CheckForInternetConnection.
        /// </summary>
        private bool IsOnline()
        {
            return InternetChecker.CheckForInternetConnection();
        }

        /// <summary>
        /// Calls InsertUpdate once more for each result that was already written in the save loop.
        /// </summary>
        private void SaveOfflineResults(List<InspectionResultModel> results)
        {
            foreach (var result in results)
            {
                resultDAL.InsertUpdate(result);
            }
        }
    }
}
