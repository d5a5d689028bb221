/*
 * A simple id and text pair; Value starts as an empty string rather than null.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    public class OptionSet
    {
        public int Id
        {
            get; set;
        }
        public string Value { get; set; } = string.Empty;
    }
}
