using System.Collections.Generic;

namespace ApiManager.Response
{
	/// <summary>
	/// Represents the response of an helicopter types
	/// </summary>
	public class HelicopterTypeResponseModel : BaseListResponse
	{
		/// <summary>
		/// Represents the helicopter type list
		/// </summary>
		public List<DORVERIX.Entities.HelicopterTypeModel> HelicopterTypeList { get; set; }
	}
}
