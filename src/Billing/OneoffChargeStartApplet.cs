using System;
using System.Data;

using Welririx.Core;
using Welririx.Datasource;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
	/// <summary>
	/// The start page: an account's one-off charges, and the Add One-off Charge dialog for the
	/// account or for a service request.
	/// </summary>
	public class OneoffChargeStartApplet : VisualApplet
	{
		private const string _AddOneoffChargeMoniker	= "Welririx.Billing.AddOneoffChargeApplet";
		private const string _InfoViewerMoniker			= "Welririx.Billing.OneoffChargeInfoViewerApplet";

		protected override string PageUrl
		{
			get { return "~/Default.aspx"; }
		}

		/// <summary>
		/// The typed value of the box, or null when it is empty.
		/// </summary>
		private object TypedValue(string p_strID)
		{
			string l_strValue = Converter.CastToString(GetControlValueContaining(p_strID)).Trim();
			return l_strValue == NullDefault.StringDefault ? null : l_strValue;
		}

		public Result OnClickShowCharges()
		{
			DataTable l_dtbCharges = SqliteHelper.Query(
				"SELECT c.OneoffChargeKey, s.Code, c.PrintText, printf('%.2f', c.Amount) AS Amount, date(c.ChargedDateTime) AS ChargeDate, " +
				"CASE WHEN t.BillKey > 1 THEN t.BillKey ELSE 'Unbilled' END AS Bill FROM OneoffCharges c " +
				"JOIN LineItemSetups s ON s.LineItemSetupKey = c.LineItemSetupKey " +
				"LEFT JOIN AccountTransactions t ON t.OneoffChargeKey = c.OneoffChargeKey " +
				"WHERE c.AccountKey = @p0 ORDER BY c.OneoffChargeKey", Converter.CastToInt(TypedValue("ebAccountKey")));
			((Grid)FindControl("dgCharges")).AddData(l_dtbCharges, false);
			return Result.Success;
		}

		public Result OnClickAdd()
		{
			return CallChildApplet(_AddOneoffChargeMoniker, new EventDelegate(OnAddOneoffChargeClosed), TypedValue("ebAccountKey"));
		}

		public Result OnClickAddForServiceRequest()
		{
			return CallChildApplet(_AddOneoffChargeMoniker, new EventDelegate(OnAddOneoffChargeClosed),
				TypedValue("ebAccountKey"), TypedValue("ebServiceRequest"), "ServiceRequest");
		}

		/// <summary>
		/// The dialog closed with the new charge's key: the grid shows it.
		/// </summary>
		public Result OnAddOneoffChargeClosed(params object[] p_return)
		{
			return OnClickShowCharges();
		}

		public Result OnClickCharge()
		{
			GridState l_objGrid = GetControlValueContaining("dgCharges") as GridState;
			return CallChildApplet(_InfoViewerMoniker, null, l_objGrid.SelectedKey);
		}
	}
}
