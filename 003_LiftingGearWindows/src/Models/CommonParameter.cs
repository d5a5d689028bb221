/*
 * Two process-wide static ids, one for an item type and one for a sub-category, shared without
 * being passed between callers.
 */
namespace LiftingGear_Windows.Models
{
    public class CommonParameter
    {
        public static int ItemtypeId { get; set; }
        public static int SubCategoryId { get; set; }
    }
}
