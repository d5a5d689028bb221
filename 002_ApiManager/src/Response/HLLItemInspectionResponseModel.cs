using System.Collections.Generic;
using DORVERIX.Entities;
using Newtonsoft.Json;

namespace ApiManager.Response
{
	/// <summary>
	/// Represents the response of an HLL item inspections
	/// </summary>
	public class HLLItemInspectionResponseModel : BaseListResponse
	{
		/// <summary>
		/// Represents the HLL item inspection list
		/// </summary>
		[JsonProperty("HLLList")]
		public List<DORVERIX.Entities.HLLItemInspectionModel> HLLList { get; set; }

		/// <summary>
		/// Second JSON key for the same list. A null value is ignored, so it cannot clear a list
		/// already read from "HLLList".
		/// </summary>
		[JsonProperty("HelideckInspectionList")]
		public List<DORVERIX.Entities.HLLItemInspectionModel> HelideckInspectionList
		{
			get { return HLLList; }
			set
			{
				if (value != null)
					HLLList = value;
			}
		}
	}
}
