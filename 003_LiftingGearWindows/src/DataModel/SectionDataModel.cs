/*
 * Pairs a section with its inspection prompts; because Prompts is a plain List set through
 * SetProperty, only replacing the whole list goes through change notification, not adding or
 * removing prompts.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace LiftingGear_Windows.DataModel
{
    public class SectionDataModel: BaseModel
    {
        private SectionModel _section;
        private List<InspectionPromptDataModel> _prompts;
        public SectionModel Section
          {
            get => _section;
            set => SetProperty(ref _section, value);
          }
        public List<InspectionPromptDataModel> Prompts
          {
            get => _prompts;
            set => SetProperty(ref _prompts, value);
          }
    }
}
