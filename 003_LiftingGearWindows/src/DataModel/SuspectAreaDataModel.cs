/*
 * Wraps one suspect-area record on a view-model base, and it is assigned through SetProperty.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels;


namespace LiftingGear_Windows.DataModel
{
    public class SuspectAreaDataModel : BaseViewModel
    {
        private SuspectAreaModel _suspectarea;
        public SuspectAreaModel SuspectArea
        {
            get => _suspectarea;
            set => SetProperty(ref _suspectarea, value);
        }
    }
}
