/*
 * Wraps a list of DailyMeetingModel records in the shared BaseListResponse shape.
 */
using ApiManager.Response;
using LiftingGear_Windows.Classes;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace LiftingGear_Windows.DataModel
{
     public class DailyMeetingResponse : BaseListResponse
    {


        public List<DailyMeetingModel> DailyMeetingList { get; set; }
    }
}
