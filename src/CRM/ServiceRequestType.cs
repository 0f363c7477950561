using System;

using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Datasource;

namespace Welririx.CRM
{
	public interface IServiceRequestType
	{
		string RequestType { get; set; }
		LineItemSetup OOCType { get; }
		Result LoadByID();
	}

	/// <summary>
	/// A kind of service request and the one-off charge type (OOC type) charged for it.
	/// </summary>
	public class ServiceRequestType : BusinessComponent, IServiceRequestType
	{
		#region Result Codes
		public struct ResultCodes
		{
			public const long NOTFOUNDRequestType = 1;
		}
		#endregion

		public string RequestType { get; set; }
		public LineItemSetup OOCType { get; private set; }

		public ServiceRequestType()
		{
			RequestType = NullDefault.StringDefault;
			OOCType = new LineItemSetup();
		}

		/// <summary>
		/// Loads the one-off charge type of RequestType.
		/// </summary>
		public Result LoadByID()
		{
			object l_objKey = SqliteHelper.Scalar("SELECT OOCTypeKey FROM ServiceRequestTypes WHERE RequestType = @p0", RequestType);
			if (l_objKey == null)
			{
				return new Result(this, ResultCodes.NOTFOUNDRequestType, ResultSeverity.Error,
					"Service request type '" + RequestType + "' was not found in LoadByID().");
			}
			OOCType = LineItemSetup.Load(Converter.CastToInt(l_objKey)) ?? new LineItemSetup();
			return Result.Success;
		}
	}
}
