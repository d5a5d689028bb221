/*
 * Base for responses: errors added through AddError decide success, and Id and ErrorMessage are
 * carried alongside.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ApiManager.Response
{
	public class BaseResponse
	{
		public BaseResponse()
		{
			Errors = new List<string>();
		}

		public void AddError(string error)
		{
			Errors.Add(error);
		}

		public int Id { get; set; }

		public string ErrorMessage { get; set; }

		/// <summary>
		/// True only when Errors is empty; ErrorMessage is not consulted, and a null Errors list
		/// makes this throw.
		/// </summary>
		public bool Success => !Errors.Any();

		public List<string> Errors { get; set; }
	}
}
