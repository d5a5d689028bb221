/*
 * Holds one criticality level with an id, a name and a colour string, bindable through
 * BaseModel.SetProperty and mapped to JSON by Newtonsoft.Json.
 */
using Newtonsoft.Json;
namespace DORVERIX.Entities
{
    public class CriticalityModel : BaseModel
    {
        private int _criticalityid;
        public int CriticalityId
        {
            get { return _criticalityid; }
            set { SetProperty(ref _criticalityid, value); }
        }
        private string _criticalityname;
        public string CriticalityName
        {
            get { return _criticalityname; }
            set { SetProperty(ref _criticalityname, value); }
        }
        private string _colorcode;
        /// <summary>
        /// The wire name is "ColorHexCode" for both reading and writing, so a payload key
        /// "ColorCode" would not fill this property.
        /// </summary>
        [JsonProperty("ColorHexCode")]
        public string ColorCode
        {
            get { return _colorcode; }
            set { SetProperty(ref _colorcode, value); }
        }
    }
}
