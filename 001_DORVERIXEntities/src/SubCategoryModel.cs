using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Sub-category of a category; Id is the server's id.
    /// </summary>
    public class SubCategoryModel : BaseModel
    {
        private int _id;
        private int _categoryId;
        private string _name;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int CategoryId { get => _categoryId; set => SetProperty(ref _categoryId, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
    }
}
