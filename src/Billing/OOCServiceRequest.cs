/*
 * Records which service request a one-off charge was added for, as one row holding the charge's
 * key and the request's number. OneoffCharge must be set, and the ServiceRequest's number filled,
 * before Add is called.
 */
using System;
using Mono.Data.Sqlite;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.CRM;
using Welririx.Datasource;

namespace Welririx.Billing
{
	public interface IOOCServiceRequest
	{
		IOneoffCharge OneoffCharge { set; }
		IServiceRequest ServiceRequest { get; }
		Result Add();
	}

	/// <summary>
	/// The link between a one-off charge and the service request it was added for.
	/// </summary>
	public class OOCServiceRequest : BusinessComponent, IOOCServiceRequest
	{
		private IOneoffCharge _OneoffCharge;
		private readonly ServiceRequest _ServiceRequest = new ServiceRequest();

		public IOneoffCharge OneoffCharge
		{
			set { _OneoffCharge = value; }
		}

		public IServiceRequest ServiceRequest
		{
			get { return _ServiceRequest; }
		}

		public Result Add()
		{
			try
			{
				// The insert names no columns, so the two values fill the table's columns in their
				// declared order.
				SqliteHelper.Execute("INSERT INTO OOCServiceRequests VALUES (@p0, @p1)",
					_OneoffCharge.OneoffChargeKey, _ServiceRequest.ServiceRequestNumber);
				return Result.Success;
			}
			catch (SqliteException l_objException)
			{
				return new Result(this, 1, ResultSeverity.Error, "Unable to add the one-off charge service request in Add().", l_objException);
			}
		}
	}
}
