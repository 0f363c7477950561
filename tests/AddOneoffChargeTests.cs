/*
 * Drives the start page and the Add One-off Charge dialog through a Browser that raises page rules
 * by name with control values and reads back the commands and page regions in each answer. The
 * constructor opens the start page, most tests then open the dialog from its Add rule for account
 * 1001, and later rules act on that same Window, whose Values follow what each answer sets. All
 * tests share the Site fixture and its database through the "Site" collection, so a test that
 * deletes a right or moves the units file puts it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

using Welririx.Core;
using Welririx.Datasource;

namespace Welririx.Tests
{
	/// <summary>
	/// The start page and the Add One-off Charge dialog, through the served pages.
	/// </summary>
	[Collection("Site")]
	public class AddOneoffChargeTests
	{
		/// <summary>
		/// Shared fixture of the "Site" collection; its RunDir and Database are used by the tests
		/// below.
		/// </summary>
		private readonly Site _Site;
		private readonly Browser _Browser;
		private readonly Window _Start;

		/// <summary>
		/// Points SqliteHelper at the site's own database, so the direct SQL in the tests reads and
		/// changes the same rows the served pages use.
		/// </summary>
		public AddOneoffChargeTests(Site p_objSite)
		{
			_Site = p_objSite;
			SqliteHelper.DatabasePath = _Site.Database;
			_Browser = new Browser(_Site);
			_Start = _Browser.Open("/");
		}

		/// <summary>
		/// Raises the start page's Add rule for account 1001 and opens the dialog named in the
		/// answer's open-window command.
		/// </summary>
		private Window OpenDialog()
		{
			return _Browser.OpenFrom(_Browser.Raise(_Start, "OnClickAdd", "btnAdd", null, "ebAccountKey", "1001"));
		}

		/// <summary>
		/// Sends a typed code as the dialog's text-change rule would receive it; the answer carries
		/// the re-rendered sections and any validation message.
		/// </summary>
		private Dictionary<string, object> TypeCode(Window p_objDialog, string p_strCode)
		{
			return _Browser.Raise(p_objDialog, "OnOneoffChargeTextChange", "ebOneoffCharge", null, "ebOneoffCharge", p_strCode);
		}

		[Fact]
		public void AddOpensTheDialogOnlyWithTheRightAndAKey()
		{
			// The open-window command carries the size and title of the dialog, and its Url is
			// then opened to check the defaults it renders.
			Dictionary<string, object> l_objOpen = Browser.Command(_Browser.Raise(_Start, "OnClickAdd", "btnAdd", null, "ebAccountKey", "1001"), "CmdOpenWindow");
			Assert.Equal(650, l_objOpen["Width"]);
			Assert.Equal(500, l_objOpen["Height"]);
			Assert.Equal("Add One-off Charge", l_objOpen["Title"]);
			Window l_objDialog = _Browser.Open((string)l_objOpen["Url"]);
			Assert.Equal("1", l_objDialog.Values["ebChargeBy"]);
			// The default charge date is today in M/d/yyyy under the invariant culture, so the
			// check does not depend on the machine's culture.
			Assert.Equal(DateTime.Today.ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture), l_objDialog.Values["ebChargeDate"]);
			// With an empty account key the Add rule returns no open-window command.
			Assert.Null(Browser.Command(_Browser.Raise(_Start, "OnClickAdd", "btnAdd", null, "ebAccountKey", ""), "CmdOpenWindow"));
			// Without right 9959 for the clerk the Add rule opens nothing either; the row is put
			// back in the finally block because later tests need it.
			SqliteHelper.Execute("DELETE FROM UserRights WHERE RightID = 9959");
			try
			{
				Assert.Null(Browser.Command(_Browser.Raise(_Start, "OnClickAdd", "btnAdd", null, "ebAccountKey", "1001"), "CmdOpenWindow"));
			}
			finally
			{
				SqliteHelper.Execute("INSERT INTO UserRights VALUES ('clerk', 9959)");
			}
		}

		[Fact]
		public void ServiceRequestFillsTheDialogOrWarnsOfAnUnknownNumber()
		{
			// Service request 7001 opens the dialog with its comments and the HYDRANT code already
			// filled and the calculate section rendered.
			Window l_objDialog = _Browser.OpenFrom(_Browser.Raise(_Start, "OnClickAddForServiceRequest", "", null, "ebAccountKey", "1001", "ebServiceRequest", "7001"));
			Assert.Equal("Hydrant flushing on Main St", l_objDialog.Values["ebComments"]);
			Assert.Equal("HYDRANT", l_objDialog.Values["ebOneoffCharge"]);
			Assert.Contains("btnCalculate", l_objDialog.Html);
			// An unknown request number still opens the dialog, which shows the not-found message.
			l_objDialog = _Browser.OpenFrom(_Browser.Raise(_Start, "OnClickAddForServiceRequest", "", null, "ebAccountKey", "1001", "ebServiceRequest", "1234"));
			Assert.Contains("Service request 1234 was not found.", l_objDialog.Html);
		}

		[Fact]
		public void TypedCodeRendersTheSectionOfItsKindOrSaysWhyNot()
		{
			Window l_objDialog = OpenDialog();
			// METER renders value and unit inputs but no subtotal, while LABOR renders no
			// calculate button at all.
			string l_strSection = Browser.Region(TypeCode(l_objDialog, "METER"), "uccCalculate");
			Assert.Contains("id=\"ebValue\"", l_strSection);
			Assert.Contains("id=\"ddUOM\"", l_strSection);
			Assert.DoesNotContain("id=\"ebSubtotal\"", l_strSection);
			Assert.DoesNotContain("btnCalculate", Browser.Region(TypeCode(l_objDialog, "LABOR"), "uccCalculate"));
			// FLAT renders the print text section and sets the amount to 25 directly.
			Dictionary<string, object> l_objAnswer = TypeCode(l_objDialog, "FLAT");
			Assert.Contains("id=\"ebPrintText\"", Browser.Region(l_objAnswer, "uccPrintText"));
			Assert.Equal("25", l_objDialog.Values["ebAmount"]);
			// DUP matches two setups, so the rule asks for a choice from the list; NOPE matches
			// none.
			Assert.Equal("More than one one-off charge type has this code; choose one from the list.",
				Browser.Command(TypeCode(l_objDialog, "DUP"), "CmdSetValidationMsg")["Message"]);
			Assert.Equal("Enter a valid one-off charge code.", Browser.Command(TypeCode(l_objDialog, "NOPE"), "CmdSetValidationMsg")["Message"]);
		}

		[Fact]
		public void PopupListsTheCodesAndTheChosenRowFillsTheDialog()
		{
			Window l_objDialog = OpenDialog();
			// The search window lists only codes starting with the typed "D", so the DUP rows
			// appear and METER does not.
			Window l_objSearch = _Browser.OpenFrom(_Browser.Raise(l_objDialog, "OnClickOneoffChargePopup", "ebOneoffCharge", null, "ebOneoffCharge", "D"));
			Assert.Contains("Duplicate code B", l_objSearch.Html);
			Assert.DoesNotContain("METER", l_objSearch.Html);
			// Grid state as the search grid posts it: row 15 is chosen and its cells mark the
			// setup as quantity based, not value based.
			Dictionary<string, object> l_objClose = _Browser.Raise(l_objSearch, "OnClickSelect", "dgLineItemSetups", null, "dgLineItemSetups",
				new Dictionary<string, object> { { "selectedKey", "15" }, { "keys", new object[] { "14", "15" } }, { "cells", new Dictionary<string, object> {
					{ "LineItemSetup.Code", "DUP" }, { "LineItemSetup.LineItemSetupKey", "15" }, { "LineItemSetup.IsValueBased", "False" }, { "LineItemSetup.IsQuantityBased", "True" } } } });
			// The child-closed rule, given the AppletID from the search window's close command,
			// hands the chosen cells to the dialog, which then shows the code, a quantity box and
			// focus on the charged-by field.
			Dictionary<string, object> l_objAnswer = _Browser.Raise(l_objDialog, "__ChildClosed", "", new object[] { Browser.Command(l_objClose, "CmdCloseWindow")["AppletID"] });
			Assert.Equal("DUP", l_objDialog.Values["ebOneoffCharge"]);
			Assert.Contains("id=\"ebQuantity\"", Browser.Region(l_objAnswer, "uccCalculate"));
			Assert.Equal("ebChargeBy", Browser.Command(l_objAnswer, "CmdSetFocus")["ControlID"]);
		}

		[Fact]
		public void CalculateAndChangedQuantityGiveTheAmount()
		{
			Window l_objDialog = OpenDialog();
			TypeCode(l_objDialog, "HYDRANT");
			// 300 Cubic Feet of HYDRANT gives a subtotal of 20.00, and a quantity of 2 makes the
			// amount 40.00.
			_Browser.Raise(l_objDialog, "OnClickCalculate", "btnCalculate", null, "ebValue", "300", "ddUOM", "Cubic Feet", "ebQuantity", "2");
			Assert.Equal("20.00", l_objDialog.Values["ebSubtotal"]);
			Assert.Equal("40.00", l_objDialog.Values["ebAmount"]);
			// Changing the quantity recomputes from the posted subtotal: 12.5 x 3 = 37.50.
			_Browser.Raise(l_objDialog, "CalculateAmount", "ebQuantity", null, "ebSubtotal", "12.5", "ebQuantity", "3");
			Assert.Equal("37.50", l_objDialog.Values["ebAmount"]);
		}

		[Fact]
		public void UnitListComesFromTheUnitsFileOrSaysItIsMissing()
		{
			Window l_objDialog = OpenDialog();
			Assert.Contains("<option value=\"Gallons\">Gallons</option>", Browser.Region(TypeCode(l_objDialog, "METER"), "uccCalculate"));
			// The file is moved aside rather than deleted so the finally block can restore it for
			// the other tests.
			string l_strFile = Path.Combine(_Site.RunDir, "site", "UnitsOfMeasure.xml");
			File.Move(l_strFile, l_strFile + ".away");
			try
			{
				Assert.Equal("The units of measure file was not found.", Browser.Command(TypeCode(l_objDialog, "METER"), "CmdShowMessageBox")["Text"]);
			}
			finally
			{
				File.Move(l_strFile + ".away", l_strFile);
			}
		}

		[Fact]
		public void ClearBlanksEveryControlButTheCommentsLabel()
		{
			Window l_objDialog = OpenDialog();
			TypeCode(l_objDialog, "FLAT");
			_Browser.Raise(l_objDialog, "OnClickClear", "btnClear", null);
			Assert.Equal("", l_objDialog.Values["ebOneoffCharge"]);
			Assert.Equal("", l_objDialog.Values["ebAmount"]);
			Assert.Equal("", l_objDialog.Values["ebPrintText"]);
			// Every control is blanked except this label, which keeps its caption.
			Assert.Equal("Comments on the charge", l_objDialog.Values["lblAddViewComments"]);
		}

		[Fact]
		public void DoneRefusesBadInputAndSavesAGoodCharge()
		{
			Window l_objDialog = OpenDialog();
			// On an empty dialog the code check fails first, yet with the charge date also blanked
			// the date message comes back instead, so the date is checked before the code.
			Assert.Equal("Enter a valid one-off charge code.", Browser.Command(_Browser.Raise(l_objDialog, "OnClickDone", "btnDone", null), "CmdSetValidationMsg")["Message"]);
			Assert.Equal("Charge Date is required.", Browser.Command(_Browser.Raise(l_objDialog, "OnClickDone", "btnDone", null, "ebChargeDate", ""), "CmdSetValidationMsg")["Message"]);
			TypeCode(l_objDialog, "LABOR");
			// 99999999.99 x 9999999 is about 1e15, too large to pass the Done checks, which point
			// the message at ebAmount.
			_Browser.Raise(l_objDialog, "CalculateAmount", "ebQuantity", null, "ebSubtotal", "99999999.99", "ebQuantity", "9999999", "ebChargeDate", DateTime.Today.ToShortDateString());
			Dictionary<string, object> l_objMessage = Browser.Command(_Browser.Raise(l_objDialog, "OnClickDone", "btnDone", null), "CmdSetValidationMsg");
			Assert.Equal("ebAmount", l_objMessage["ControlID"]);
			// A subtotal of 40 and quantity 2 save a charge of 80 whose transaction the test then
			// finds on bill 1.
			_Browser.Raise(l_objDialog, "CalculateAmount", "ebQuantity", null, "ebSubtotal", "40", "ebQuantity", "2", "ebComments", "Two hours");
			Dictionary<string, object> l_objClose = Browser.Command(_Browser.Raise(l_objDialog, "OnClickDone", "btnDone", null), "CmdCloseWindow");
			Assert.NotNull(l_objClose);
			int l_intKey = Converter.CastToInt(SqliteHelper.Scalar("SELECT MAX(OneoffChargeKey) FROM OneoffCharges WHERE Comments = 'Two hours'"));
			Assert.Equal(80.0, Converter.CastToDouble(SqliteHelper.Scalar("SELECT Amount FROM AccountTransactions WHERE OneoffChargeKey = @p0 AND BillKey = 1", l_intKey)));
			// Reporting the dialog's close to the start page reloads its grid, which now lists the
			// new charge's key.
			Dictionary<string, object> l_objReload = _Browser.Raise(_Start, "__ChildClosed", "", new object[] { l_objClose["AppletID"] });
			Assert.Contains("data-key=\"" + l_intKey + "\"", Browser.Region(l_objReload, "dgCharges"));
		}

		[Fact]
		public void DoneForAServiceRequestLinksTheCharge()
		{
			Window l_objDialog = _Browser.OpenFrom(_Browser.Raise(_Start, "OnClickAddForServiceRequest", "", null, "ebAccountKey", "1001", "ebServiceRequest", "7001"));
			Assert.NotNull(Browser.Command(_Browser.Raise(l_objDialog, "OnClickDone", "btnDone", null), "CmdCloseWindow"));
			// Done for a service request leaves a row in OOCServiceRequests that ties the new
			// charge to request 7001.
			Assert.Equal(7001, Converter.CastToInt(SqliteHelper.Scalar("SELECT o.ServiceRequestNumber FROM OOCServiceRequests o JOIN OneoffCharges c ON c.OneoffChargeKey = o.OneoffChargeKey AND c.ServiceRequestNumber = 7001")));
		}

		[Fact]
		public void AFailedRuleIsShownInAMessageBox()
		{
			// Raising a rule name that no page defines ends in a message box naming that rule.
			Assert.Equal("No rule OnClickNothing.", Browser.Command(_Browser.Raise(_Start, "OnClickNothing", "", null), "CmdShowMessageBox")["Text"]);
		}
	}
}
