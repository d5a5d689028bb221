/*
 * A media type name with its list of media entries; the list starts empty rather than null.
 */
using System.Collections.Generic;

namespace LiftingGear_Windows.Models
{
        public class MediaTypeModel
        {
            public string MediaType { get; set; }
            public List<string> Medias { get; set; } = new List<string>();
        }
    
}
