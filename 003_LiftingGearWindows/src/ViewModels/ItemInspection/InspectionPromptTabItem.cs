/*
 * Holds one tab's inspection section as a replaceable property routed through the inherited
 * SetProperty, and starts it as a new SectionDataModel so bindings do not start against a null
 * section.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public class InspectionPromptTabItem : BaseModel
    {
        SectionDataModel _section;
        public SectionDataModel InspectionSection
        {
            get { return _section; }
            set
            {
                SetProperty(ref _section, value);
            }
        }

        public InspectionPromptTabItem()
        {
            InspectionSection = new SectionDataModel();
        }
    }
}
