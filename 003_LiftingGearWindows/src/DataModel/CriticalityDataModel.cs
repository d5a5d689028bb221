using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// One severity button of the corrective action form: the severity, whether it is chosen, and
    /// the colours it is drawn in.
    /// </summary>
    public class CriticalityDataModel : BaseModel
    {
        private CriticalityModel _severity;
        private bool _isSelected;
        private string _colorCode;
        private string _textColor;

        public CriticalityModel Severity { get => _severity; set => SetProperty(ref _severity, value); }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
        public string ColorCode { get => _colorCode; set => SetProperty(ref _colorCode, value); }
        public string TextColor { get => _textColor; set => SetProperty(ref _textColor, value); }
    }
}
