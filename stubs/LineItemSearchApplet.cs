// STAND-IN for the product's line item search window, which is not part of this client: a grid
// of the one-off charge types whose code starts with the given code; a row click returns the
// grid's state (the chosen row's cells) to the opener.
using System;

using Welririx.Core;
using Welririx.Datasource;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	public class LineItemSearchApplet : ChildVisualApplet
	{
		protected override string PageUrl
		{
			get { return PagePath + "/LineItemSearch.aspx"; }
		}

		public Result InitView(object p_objTypeIndicator, object p_objCode, object p_objOneOff, object p_objFamily, object p_objOption)
		{
			SaveStateValue("Code", Converter.CastToString(p_objCode));
			return OpenModalWindow(PageUrl, 520, 320, "Line Item Search");
		}

		protected override Result InitialLoad()
		{
			((Grid)FindControl("dgLineItemSetups")).AddData(SqliteHelper.Query(
				"SELECT Code AS [LineItemSetup.Code], PrintText AS [LineItemSetup.PrintText], LineItemSetupKey AS [LineItemSetup.LineItemSetupKey], " +
				"CASE IsValueBased WHEN 1 THEN 'True' ELSE 'False' END AS [LineItemSetup.IsValueBased], " +
				"CASE IsQuantityBased WHEN 1 THEN 'True' ELSE 'False' END AS [LineItemSetup.IsQuantityBased] " +
				"FROM LineItemSetups WHERE TypeIndicator = @p0 AND Code LIKE @p1 ORDER BY Code, LineItemSetupKey",
				(int)LineItemSetupTypeIndicator.ONEOFFCHARGE, GetStateValue("Code") + "%"), false);
			return Result.Success;
		}

		protected override void CleanUpStateSettings()
		{
			ClearStateValue("Code");
		}

		public Result OnClickSelect()
		{
			return CloseModalView(GetControlValueContaining("dgLineItemSetups"));
		}
	}
}
