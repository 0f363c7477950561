// STAND-IN for the product's bill viewer, which is not part of this client: a window that shows
// the bill of the key it is given and the account transactions on it.
using System;

using Welririx.Core;
using Welririx.Datasource;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	public class BillInfoViewerApplet : ChildVisualApplet
	{
		protected override string PageUrl
		{
			get { return PagePath + "/BillInfoViewer.aspx"; }
		}

		public override Result InitView(object p_objBillKey)
		{
			SaveStateValue("BillKey", Converter.CastToInt(p_objBillKey));
			return OpenWindow(PageUrl, 600, 300);
		}

		protected override Result InitialLoad()
		{
			((Grid)FindControl("dgBill")).AddData(SqliteHelper.Query(
				"SELECT b.BillKey, b.AccountKey, date(b.BillDate) AS BillDate, printf('%.2f', b.Amount) AS BillAmount, t.PrintText, " +
				"printf('%.2f', t.Amount) AS Amount, printf('%.2f', t.PaidAmount) AS Paid FROM Bills b " +
				"LEFT JOIN AccountTransactions t ON t.BillKey = b.BillKey WHERE b.BillKey = @p0", GetStateValue("BillKey")), false);
			return Result.Success;
		}
	}
}
