using DORVERIX.Entities;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ApiManager.Response
{
	/// <summary>
	/// Represents the response of an helideck inspection helicopter types
	/// </summary>
	public class HelideckInspHeloTypeResponseModel : BaseListResponse
	{
		/// <summary>
		/// Represents the helicopter type list
		/// </summary>
		public List<DORVERIX.Entities.HelicopterTypeModel> HelideckInspHeloTypeList { get; set; }

		/// <summary>
		/// Second JSON key for the same list. The setter only assigns while
		/// HelideckInspHeloTypeList is null or empty, so it never replaces items already read.
		/// </summary>
		[JsonProperty("HelicopterTypeList")]
		public List<DORVERIX.Entities.HelicopterTypeModel> HelicopterTypeList
		{
			get { return this.HelideckInspHeloTypeList; }
			set
			{
				if (HelideckInspHeloTypeList == null || HelideckInspHeloTypeList.Count == 0)
					HelideckInspHeloTypeList = value;
			}
		}
	}
}
