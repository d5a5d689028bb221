/*
 * Declares a processor class whose only member is an empty constructor.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiManager
{
    public class ApiProcessor
    {
        public ApiProcessor()
        {

        }    
    }
}
