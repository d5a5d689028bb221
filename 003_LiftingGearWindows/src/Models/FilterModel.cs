/*
 * Pairs a string key with a value of any type.
 */
namespace LiftingGear_Windows.Models
{
    public class FilterModel
    {
        public string Key { get; set; }
        public object Value { get; set; }
    }
}
