/*
 * Extends the shared response base with a total record count for list results.
 */
namespace ApiManager.Response
{
	public class BaseListResponse : BaseResponse
	{
		public int TotalRecords { get; set; }
	}
}
