/*
 * A category record with change notification from BaseModel. Id and CategoryId are separate
 * integers, and CategoryTypeId may be null.
 */
namespace DORVERIX.Entities
{
    public class CategoryModel : BaseModel
    {
        private int _id;
        private int _categoryid;
        private string _categoryname;
        private int? _categorytypeid;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int CategoryId { get => _categoryid; set => SetProperty(ref _categoryid, value); }
        public string CategoryName { get => _categoryname; set => SetProperty(ref _categoryname, value); }
        public int? CategoryTypeId { get => _categorytypeid; set => SetProperty(ref _categorytypeid, value); }
        /// <summary>
        /// An auto-property that skips SetProperty, so changing SubCategoryId raises no
        /// PropertyChanged.
        /// </summary>
        public int SubCategoryId { get; set; }
    }
}
