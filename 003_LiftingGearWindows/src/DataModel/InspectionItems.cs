/*
 * Supplies two bindable models for inspection screens: a name and total pair for chart data, and a
 * per-prompt model that turns seven option flags into one result option id. Setting any option
 * flag to true clears the other six through their setters and writes that option's id into
 * PromptResult; setting a flag to false clears only that flag. Choosing the unsatisfactory option
 * also raises OnUnsatSelected once the other flags and the id are updated. PromptResult must be
 * assigned before any flag is set to true.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using DORVERIX.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Threading;
namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// One chart point: a category label and its total, kept as a double.
    /// </summary>
    public class InspectionItemChartDataModel : BaseModel
    {
        private string _categoryName;

        public string CategoryName
        {
            get { return _categoryName; }
            set { SetProperty(ref _categoryName, value); }
        }

        private double _totalItems;

        public double TotalItems
        {
            get { return _totalItems; }
            set { SetProperty(ref _totalItems, value); }
        }

    }

    public class InspectionPromptDataModel : BaseModel
    {
        private InspectionPromptModel _inspectionPrompt;
        private InspectionResultModel _promptResult;
        private CorrectiveActionsModel _corAction;
        private bool _hasCorAction;
        private string _corActionStatus;

        private bool _isSatisfactory;
        private bool _isUnSatisfactory;
        private bool _isNA;
        private bool _isPass;
        private bool _isToMonitoring;
        private bool _isToRepair;
        /// <summary>
        /// After any true assignment, at most one of these seven flags is true, and all seven can
        /// be false at once when no option has been chosen.
        /// </summary>
        private bool _isFail;

        /// <summary>
        /// Raised only from the IsUnsatisfactory setter, with null event args.
        /// </summary>
        public event EventHandler OnUnsatSelected;
        /// <summary>
        /// The constructor sets this to false, and nothing in this class sets it to true.
        /// </summary>
        public bool HasChanges { get; set; }

        #region Properties
        public bool HasCorAction
        {
            get { return _hasCorAction; }
            set { SetProperty(ref _hasCorAction, value); }
        }

        public CorrectiveActionsModel CorAction
        {
            get { return _corAction; }
            set { SetProperty(ref _corAction, value); }
        }

        public string CorActionStatus
        {
            get { return _corActionStatus; }
            set { SetProperty(ref _corActionStatus, value); }
        }

        public InspectionPromptModel InspectionPrompt
        {
            get
            {
                return _inspectionPrompt;
            }
            set
            {
                SetProperty(ref _inspectionPrompt, value);
            }
        }

        public InspectionResultModel PromptResult
        {
            get { return _promptResult; }
            set
            {
                SetProperty(ref _promptResult, value);
            }
        }

        /// <summary>
        /// The other flags are cleared before the id is written. Those false assignments run their
        /// own setters, but a false value leaves the id alone, so PromptResult ends with id 1.
        /// </summary>
        public bool IsSatisfactory
        {
            get { return _isSatisfactory; }
            set
            {
                SetProperty(ref _isSatisfactory, value);
                // The test is on the value rather than on a change, so assigning true again
                // repeats the clearing and rewrites the id.
                if (value == true)
                {
                    IsUnsatisfactory = false;
                    IsNA = false;
                    IsPass = false;
                    IsToMonitoring = false;
                    IsToRepair = false;
                    IsFail = false;

                    // Throws NullReferenceException if PromptResult is still null at this point.
                    PromptResult.InspecPromptResultOptionId = 1;
                }
            }
        }
        /// <summary>
        /// Writes option id 2 and is the only option that raises OnUnsatSelected.
        /// </summary>
        public bool IsUnsatisfactory
        {
            get { return _isUnSatisfactory; }
            set
            {
                SetProperty(ref _isUnSatisfactory, value);
                if (value == true)
                {
                    IsSatisfactory = false;
                    IsNA = false;
                    IsPass = false;
                    IsToMonitoring = false;
                    IsToRepair = false;
                    IsFail = false;

                    PromptResult.InspecPromptResultOptionId = 2;
                    // Raised last, so handlers see id 2 already written and every other flag
                    // already false.
                    OnUnsatSelected?.Invoke(this, null);
                }
            }
        }
        /// <summary>
        /// Writes option id 3.
        /// </summary>
        public bool IsNA
        {
            get { return _isNA; }
            set
            {
                SetProperty(ref _isNA, value);
                if (value == true)
                {
                    IsSatisfactory = false;
                    IsUnsatisfactory = false;
                    IsPass = false;
                    IsToMonitoring = false;
                    IsToRepair = false;
                    IsFail = false;

                    PromptResult.InspecPromptResultOptionId = 3;
                }
            }
        }


        /// <summary>
        /// Writes option id 5; none of these flags writes 4.
        /// </summary>
        public bool IsPass
        {
            get { return _isPass; }
            set
            {
                SetProperty(ref _isPass, value);
                if (value == true)
                {
                    IsSatisfactory = false;
                    IsUnsatisfactory = false;
                    IsNA = false;
                    IsToMonitoring = false;
                    IsToRepair = false;
                    IsFail = false;

                    PromptResult.InspecPromptResultOptionId = 5;
                }
            }
        }
        /// <summary>
        /// Writes option id 6.
        /// </summary>
        public bool IsToMonitoring
        {
            get { return _isToMonitoring; }
            set
            {
                SetProperty(ref _isToMonitoring, value);
                if (value == true)
                {
                    IsSatisfactory = false;
                    IsUnsatisfactory = false;
                    IsNA = false;
                    IsPass = false;
                    IsToRepair = false;
                    IsFail = false;

                    PromptResult.InspecPromptResultOptionId = 6;
                }
            }
        }
        /// <summary>
        /// Writes option id 7.
        /// </summary>
        public bool IsToRepair
        {
            get { return _isToRepair; }
            set
            {
                SetProperty(ref _isToRepair, value);
                if (value == true)
                {
                    IsSatisfactory = false;
                    IsUnsatisfactory = false;
                    IsNA = false;
                    IsPass = false;
                    IsToMonitoring = false;
                    IsFail = false;

                    PromptResult.InspecPromptResultOptionId = 7;
                }
            }
        }
        /// <summary>
        /// Writes option id 8, the highest id any flag writes.
        /// </summary>
        public bool IsFail
        {
            get { return _isFail; }
            set
            {
                SetProperty(ref _isFail, value);
                if (value == true)
                {
                    IsSatisfactory = false;
                    IsUnsatisfactory = false;
                    IsNA = false;
                    IsPass = false;
                    IsToMonitoring = false;
                    IsToRepair = false;

                    PromptResult.InspecPromptResultOptionId = 8;
                }
            }
        }
        #endregion

        private void ResetOtherOptions()
        {
            IsSatisfactory = false;
            IsUnsatisfactory = false;
            IsNA = false;
            IsPass = false;
            IsToMonitoring = false;
            IsToRepair = false;
            IsFail = false;
        }


        /// <summary>
        /// Every flag starts false and PromptResult starts null, so no option id is written until a
        /// flag is set to true.
        /// </summary>
        public InspectionPromptDataModel()
        {
            HasChanges = false;
        }
    }
}
