/*
 * Drives the One-off Charge info viewer as the start page's grid opens it: a row click posts the
 * grid's selected key and all its keys, and the viewer's later rules act on the Window it opens.
 * Tests share the Site fixture and its database through the "Site" collection, so the one that
 * deletes right 9958 restores it in a finally block, and the viewer's tab rules are checked
 * through the region each answer re-renders.
 */
using System;
using System.Collections.Generic;
using Xunit;

using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Datasource;
using Welririx.Resources.RateTable;

namespace Welririx.Tests
{
	/// <summary>
	/// The One-off Charge info viewer, opened from the start page's grid.
	/// </summary>
	[Collection("Site")]
	public class InfoViewerTests
	{
		private readonly Browser _Browser;
		private readonly Window _Start;

		public InfoViewerTests(Site p_objSite)
		{
			SqliteHelper.DatabasePath = p_objSite.Database;
			_Browser = new Browser(p_objSite);
			_Start = _Browser.Open("/");
		}

		/// <summary>
		/// Posts the grid state with keys 1, 2 and 3 in order, which the viewer keeps for Previous
		/// and Next.
		/// </summary>
		private Dictionary<string, object> ClickRow(object p_objKey)
		{
			return _Browser.Raise(_Start, "OnClickCharge", "dgCharges", null, "ebAccountKey", "1001", "dgCharges",
				new Dictionary<string, object> { { "selectedKey", p_objKey }, { "keys", new object[] { "1", "2", "3" } }, { "cells", null } });
		}

		private Window OpenViewer(string p_strKey)
		{
			return _Browser.OpenFrom(ClickRow(p_strKey));
		}

		/// <summary>
		/// Raises a tab rule with the tab's ID as argument and returns that tab's re-rendered
		/// region.
		/// </summary>
		private string Tab(Window p_objViewer, string p_strRule, string p_strTab)
		{
			return Browser.Region(_Browser.Raise(p_objViewer, p_strRule, "tabOneoffCharge", new object[] { p_strTab }), p_strTab);
		}

		[Fact]
		public void RowOpensTheViewerWithItsHeaderOnlyWithRight9958()
		{
			// The open command sets a 750 x 672 window, and the page shows the bill number as a
			// link to the bill rule.
			Dictionary<string, object> l_objOpen = Browser.Command(ClickRow("1"), "CmdOpenWindow");
			Assert.Equal(750, l_objOpen["Width"]);
			Assert.Equal(672, l_objOpen["Height"]);
			string l_strPage = _Browser.Get((string)l_objOpen["Url"]);
			Assert.Contains("data-rule=\"OnClickBillNo\"", l_strPage);
			Assert.Contains(">500</span>", l_strPage);
			Assert.Contains("One-off:</B>&nbsp;FLAT", l_strPage);
			Assert.Contains("Print Text:</B>&nbsp;Flat service fee", l_strPage);
			Assert.Contains(">Unbilled</span>", OpenViewer("2").Html);
			// A null selected key ends in a message box instead of a viewer.
			Assert.Equal("NULL One-off key in InitView()", Browser.Command(ClickRow(null), "CmdShowMessageBox")["Text"]);
			SqliteHelper.Execute("DELETE FROM UserRights WHERE RightID = 9958");
			try
			{
				// Without right 9958 the click returns an empty command list.
				Assert.Empty((System.Collections.ArrayList)ClickRow("1")["commands"]);
			}
			finally
			{
				SqliteHelper.Execute("INSERT INTO UserRights VALUES ('clerk', 9958)");
			}
		}

		[Fact]
		public void PreviousAndNextWrapRoundTheGridsKeys()
		{
			Window l_objViewer = OpenViewer("3");
			// From key 3, Next wraps to key 1 (FLAT); Previous then goes back to 3 (LABOR) and on
			// to 2 (METER).
			Assert.Contains("FLAT", Browser.Region(_Browser.Raise(l_objViewer, "OnClickNext", "btnNext", null), "uccOneoffChargeInformation"));
			Assert.Contains("LABOR", Browser.Region(_Browser.Raise(l_objViewer, "OnClickPrevious", "btnPrevious", null), "uccOneoffChargeInformation"));
			Assert.Contains("METER", Browser.Region(_Browser.Raise(l_objViewer, "OnClickPrevious", "btnPrevious", null), "uccOneoffChargeInformation"));
		}

		[Fact]
		public void SummaryShowsTheChargeAndReverseIsUnderConstruction()
		{
			Window l_objViewer = OpenViewer("3");
			string l_strSummary = Tab(l_objViewer, "OnClickSummaryTab", "Summarytab");
			Assert.Contains("Unpaid", l_strSummary);
			Assert.Contains("Principal Charges $100.00", l_strSummary);
			Assert.Contains("Subtotal 40", l_strSummary);
			Assert.Contains("Quantity 2.5", l_strSummary);
			Assert.Contains("Charged By Lee Chen", l_strSummary);
			// The comments are HTML-encoded, and with no unit of measure on charge 3 no UOM row is
			// shown.
			Assert.Contains("Replaced &lt;valve&gt; &amp; tested", l_strSummary);
			Assert.DoesNotContain("UOM", l_strSummary);
			Assert.Contains("Fully paid", Tab(OpenViewer("1"), "OnClickSummaryTab", "Summarytab"));
			Assert.Equal("Under construction...", Browser.Command(_Browser.Raise(l_objViewer, "OnClickReverse", "lblReverse", null), "CmdShowMessageBox")["Text"]);
		}

		[Fact]
		public void CalculationShowsTheAmountAndCaptionOfTheKind()
		{
			Window l_objViewer = OpenViewer("2");
			string l_strCalculation = Tab(l_objViewer, "OnClickCalculationTab", "Calculationtab");
			// Charge 2 is rate table based and shows 26 under that caption; charge 3 uses the
			// amount-or-rate-table-times-quantity caption.
			Assert.Contains("value=\" Rate Table Details\"", l_strCalculation);
			Assert.Contains("value=\"26\" title=\"Rate Table Details\"", l_strCalculation);
			Assert.Contains("value=\" ( Amount or Rate Table Details ) x Quantity\"", Tab(OpenViewer("3"), "OnClickCalculationTab", "Calculationtab"));
		}

		[Fact]
		public void RateTableShowsBlockStepsAndEachCalculationTableOnce()
		{
			string l_strRates = Tab(OpenViewer("2"), "OnClickRateTableTab", "RateTabletab");
			Assert.Contains("<td data-col=\"gcRateCode\">METER01</td>", l_strRates);
			// 3000 Gallons at factor 1 stay 3000 Gallons; the second block bills 2000 and the
			// total is 26.
			Assert.Contains("title=\"( 3000 Gallons * 1 ) = 3000 Gallons )\"", l_strRates);
			Assert.Contains("id=\"ebBilledUsag01\" name=\"ebBilledUsag01\" value=\"2000\"", l_strRates);
			Assert.Contains("id=\"ebTotalCharge0\" name=\"ebTotalCharge0\" value=\"26\"", l_strRates);
			Assert.Contains("Minimum Charge 5", l_strRates);
			Assert.Contains("No minimum, maximum, proration or formula applied", l_strRates);
			Assert.Contains("Fixed Charge&nbsp;&nbsp;&nbsp;25", Tab(OpenViewer("1"), "OnClickRateTableTab", "RateTabletab"));

			// A charge whose maximum applied, added as the dialog adds it.
			OneoffCharge l_objCharge = (OneoffCharge)ServerApplication.NewComponent("Welririx.Billing.OneoffCharge", User.Load("clerk"));
			l_objCharge.LineItemSetup = LineItemSetup.Load(11);
			l_objCharge.Account.AccountKey = 1002;
			ICalculationDetailCollection l_objDetails = new CalculationDetailCollection();
			l_objCharge.CalculateOneoffCharge(1002, 100000, "Gallons", ref l_objDetails);
			l_objCharge.AddOneoffChargeDetails(l_objDetails);
			Assert.Contains("Maximum charge of 200.00 applied", Tab(OpenViewer(l_objCharge.OneoffChargeKey.ToString()), "OnClickRateTableTab", "RateTabletab"));
		}

		[Fact]
		public void RateTableTabIsHiddenWithoutRates()
		{
			// Charge 3 has no rates, so its page hides the rate table tab through the
			// tab-visibility setting; charge 2 does not.
			Assert.Contains("{\"TabControlID\":\"tabOneoffCharge\",\"TabID\":\"RateTabletab\",\"Visible\":false", OpenViewer("3").Html);
			Assert.DoesNotContain("RateTabletab\",\"Visible\":false", OpenViewer("2").Html);
		}

		[Fact]
		public void RateRowAndBillNumberOpenTheirScreens()
		{
			Window l_objViewer = OpenViewer("1");
			Tab(l_objViewer, "OnClickRateTableTab", "RateTabletab");
			// Clicking a rate row opens the rate table window for key 100, listing FLAT01.
			Window l_objRates = _Browser.OpenFrom(_Browser.Raise(l_objViewer, "OnClickRateCode", "dgRateInformation", null, "dgRateInformation",
				new Dictionary<string, object> { { "selectedKey", "100" }, { "keys", new object[] { "100" } }, { "cells", null } }));
			Assert.Contains("<td data-col=\"RateCode\">FLAT01</td>", l_objRates.Html);
			// The bill number opens the bill viewer for the charge's bill.
			Window l_objBill = _Browser.OpenFrom(_Browser.Raise(l_objViewer, "OnClickBillNo", "lblBillNoValue", null));
			Assert.Contains("<td data-col=\"BillDate\">2026-11-01</td>", l_objBill.Html);
		}
	}
}
