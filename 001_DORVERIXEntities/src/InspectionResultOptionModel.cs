/*
 * Holds one result option with a name, an abbreviation and an order, each written through the
 * inherited SetProperty.
 */
namespace DORVERIX.Entities
{
    public class InspectionResultOptionModel : BaseModel
    {
        private int _id;
        private int _inspecpromptresultoptionid;
        private string _name;
        private string _abbreviation;
        private string _order;
        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int InspecPromptResultOptionId { get => _inspecpromptresultoptionid; set => SetProperty(ref _inspecpromptresultoptionid, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string Abbreviation { get => _abbreviation; set => SetProperty(ref _abbreviation, value); }
        /// <summary>
        /// Order is a string, so sorting by it compares text and "10" comes before "2".
        /// </summary>
        public string Order { get => _order; set => SetProperty(ref _order, value); }
    }
}
