/*
 * One selectable choice with an id, a name and an IsSelected flag. Each property raises change
 * notification through SetProperty from BaseModel, so bound views see selection changes.
 */
using DORVERIX.Entities;

namespace LiftingGear_Windows.Models
{
    public class MultipleChoiceItem : BaseModel
    {
        private int _id;
        private string _choiceName;
        private bool _isSelected;
        public int ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public string ChoiceName
        {
            get { return _choiceName; }
            set { SetProperty(ref _choiceName, value); }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
