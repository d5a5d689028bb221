/*
 * A category type record whose four properties all notify through SetProperty.
 */
namespace DORVERIX.Entities
{
    public class CategoryTypeModel : BaseModel
    {
        private int _id;
        private int _categorytypeid;
        private string _categorytypename;
        private int _categorytypeorder;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int CategoryTypeId { get => _categorytypeid; set => SetProperty(ref _categorytypeid, value); }
        public string CategoryTypeName { get => _categorytypename; set => SetProperty(ref _categorytypename, value); }
        /// <summary>
        /// A plain int, so a record whose order was never set reads as 0.
        /// </summary>
        public int CategoryTypeOrder { get => _categorytypeorder; set => SetProperty(ref _categorytypeorder, value); }
    }
}
