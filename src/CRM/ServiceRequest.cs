/*
 * Reads a service request by its number. The caller sets ServiceRequestNumber and calls Load,
 * which fills the request type's name and the comments. The one-off charge type of the request
 * type is not read here; it needs a separate LoadByID on RequestType.
 */
using System;
using System.Data;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Datasource;

namespace Welririx.CRM
{
	public interface IServiceRequest
	{
		int ServiceRequestNumber { get; set; }
		IServiceRequestType RequestType { get; }
		string Comments { get; }
		Result Load();
	}

	/// <summary>
	/// A customer's service request: its number, request type and comments.
	/// </summary>
	public class ServiceRequest : BusinessComponent, IServiceRequest
	{
		#region Result Codes
		public struct ResultCodes
		{
			public const long NOTFOUNDServiceRequest = 2473999;
		}
		#endregion

		private readonly ServiceRequestType _RequestType = new ServiceRequestType();

		public int ServiceRequestNumber { get; set; }
		public string Comments { get; private set; }

		public IServiceRequestType RequestType
		{
			get { return _RequestType; }
		}

		public ServiceRequest()
		{
			Comments = NullDefault.StringDefault;
		}

		/// <summary>
		/// Loads the request of ServiceRequestNumber; an unknown number fails with 2473999.
		/// </summary>
		public Result Load()
		{
			// Load fills only the name of RequestType. A missing request returns a warning result
			// rather than an error, and leaves the request type and comments as they were.
			DataTable l_dtbRequest = SqliteHelper.Query(
				"SELECT RequestType, Comments FROM ServiceRequests WHERE ServiceRequestNumber = @p0", ServiceRequestNumber);
			if (l_dtbRequest.Rows.Count == 0)
			{
				return new Result(this, ResultCodes.NOTFOUNDServiceRequest, ResultSeverity.Warning,
					"Service request " + ServiceRequestNumber + " was not found.");
			}
			_RequestType.RequestType = Converter.CastToString(l_dtbRequest.Rows[0]["RequestType"]);
			Comments = Converter.CastToString(l_dtbRequest.Rows[0]["Comments"]);
			return Result.Success;
		}
	}
}
