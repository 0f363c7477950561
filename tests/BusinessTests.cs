/*
 * Exercises the billing business objects directly, without pages: charges are made through
 * ServerApplication.NewComponent for the clerk, given a line item setup by key, and
 * CalculateOneoffCharge fills a CalculationDetailCollection whose step usages, charges, minimum
 * and maximum flags and proration the tests check. Other facts save a calculated charge with
 * AddOneoffChargeDetails and load it back with its transaction and rates, look up setups by code,
 * load service requests and read the units of measure file, checking the Result and its code in
 * each case.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.CRM;
using Welririx.Resources.RateTable;

namespace Welririx.Tests
{
	public class BusinessTests
	{
		private readonly User _User;

		/// <summary>
		/// xUnit builds a new instance for each fact, so TestDatabase.Create runs before every test
		/// here.
		/// </summary>
		public BusinessTests()
		{
			TestDatabase.Create();
			_User = User.Load("clerk");
		}

		/// <summary>
		/// The charge is made through NewComponent so that it carries the user, then given the
		/// setup whose rates CalculateOneoffCharge will use.
		/// </summary>
		private OneoffCharge NewCharge(int p_intSetupKey)
		{
			OneoffCharge l_objCharge = (OneoffCharge)ServerApplication.NewComponent("Welririx.Billing.OneoffCharge", _User);
			l_objCharge.LineItemSetup = LineItemSetup.Load(p_intSetupKey);
			return l_objCharge;
		}

		/// <summary>
		/// Always calculates for account 1001 and hands the Result back through the out parameter
		/// so tests can check both.
		/// </summary>
		private ICalculationDetailCollection Calculate(OneoffCharge p_objCharge, double p_dblValue, string p_strUOM, out Result p_objResult)
		{
			ICalculationDetailCollection l_objDetails = new CalculationDetailCollection();
			p_objResult = p_objCharge.CalculateOneoffCharge(1001, p_dblValue, p_strUOM, ref l_objDetails);
			return l_objDetails;
		}

		[Fact]
		public void StepRateTakesTheStepTheUnitsReachAndIsProrated()
		{
			OneoffCharge l_objCharge = NewCharge(13);
			Result l_objResult;
			// Single() also asserts that exactly one detail comes back.
			CalculationDetail l_objDetail = Calculate(l_objCharge, 300, "Cubic Feet", out l_objResult).Single();
			Assert.True(l_objResult.IsSuccess && !l_objResult.IsNoDataFound);
			// 300 Cubic Feet reach the step charged 40, which comes out as a full amount of 20
			// with Prorated set and 15 usage days; subtotal and amount follow that 20.
			Assert.Equal(40m, l_objDetail.SecondStepCharge);
			Assert.Equal(20m, l_objDetail.FullAmount);
			Assert.Equal(20m, l_objCharge.Subtotal);
			Assert.Equal(20m, l_objCharge.Amount);
			Assert.True(l_objDetail.CalculationTable.Prorated);
			Assert.Equal(15, l_objDetail.CalculationTable.UsageDays);
		}

		[Fact]
		public void BlockRateSplitsTheUnitsConvertedIntoTheRatesUnit()
		{
			Result l_objResult;
			// 400 Cubic Feet become 400 x 7.48052 = 2992.208 Gallons; the first block takes 1000
			// and the second the remaining 1992.208, charged 10 and 15.94 for 25.94 in all.
			CalculationDetail l_objDetail = Calculate(NewCharge(11), 400, "Cubic Feet", out l_objResult).Single();
			Assert.Equal(1000, l_objDetail.FirstStepUsage, 3);
			Assert.Equal(1992.208, l_objDetail.SecondStepUsage, 3);
			Assert.Equal(0, l_objDetail.ThirdStepUsage);
			Assert.Equal(10m, l_objDetail.FirstStepCharge);
			Assert.Equal(15.94m, l_objDetail.SecondStepCharge);
			Assert.Equal(25.94m, l_objDetail.FullAmount);
		}

		[Fact]
		public void MinimumAndMaximumAreAppliedAndRecorded()
		{
			Result l_objResult;
			// 100 Gallons price below the minimum, so the full amount is raised to 5 and only
			// MinimumUsed is set; 100000 Gallons are cut to the maximum of 200.
			ICalculationDetailCollection l_objDetails = Calculate(NewCharge(11), 100, "Gallons", out l_objResult);
			Assert.Equal(5m, l_objDetails.Single().FullAmount);
			Assert.True(l_objDetails.CalculationTableToAdd.MinimumUsed && !l_objDetails.CalculationTableToAdd.MaximumUsed);
			l_objDetails = Calculate(NewCharge(11), 100000, "Gallons", out l_objResult);
			Assert.Equal(200m, l_objDetails.Single().FullAmount);
			Assert.True(l_objDetails.CalculationTableToAdd.MaximumUsed && !l_objDetails.CalculationTableToAdd.MinimumUsed);
			Assert.Equal(200m, l_objDetails.CalculationTableToAdd.MaximumCharge);
		}

		[Fact]
		public void NoRateInForceGivesNoDataFoundAndNoAmount()
		{
			Result l_objResult;
			// Setup 12 yields no details and a Result that is both a success and NoDataFound.
			Assert.Empty(Calculate(NewCharge(12), 10, "Cubic Feet", out l_objResult));
			Assert.True(l_objResult.IsSuccess && l_objResult.IsNoDataFound);
			OneoffCharge l_objCharge = NewCharge(11);
			// Moving the charge date of setup 11 back to 2019 gives no details as well and leaves
			// Amount at 0.
			l_objCharge.ChargedDateTime = new DateTime(2019, 6, 1);
			Assert.Empty(Calculate(l_objCharge, 10, "Gallons", out l_objResult));
			Assert.True(l_objResult.IsNoDataFound);
			Assert.Equal(0m, l_objCharge.Amount);
		}

		[Fact]
		public void AddedChargeLoadsBackWithItsDetailsTableAndUnbilledTransaction()
		{
			OneoffCharge l_objCharge = NewCharge(11);
			l_objCharge.Account.AccountKey = 1002;
			l_objCharge.PrintText = "Meter test";
			l_objCharge.Value = 100000;
			l_objCharge.UnitOfMeasure = "Gallons";
			l_objCharge.ChargedBy.EmployeeID = 1;
			l_objCharge.Comments.Text = "Large meter";
			Result l_objResult;
			ICalculationDetailCollection l_objDetails = Calculate(l_objCharge, 100000, "Gallons", out l_objResult);
			// Saving assigns a key above 3, past the charges already seeded in the database.
			Assert.True(l_objCharge.AddOneoffChargeDetails(l_objDetails).IsSuccess);
			Assert.True(l_objCharge.OneoffChargeKey > 3);

			OneoffCharge l_objLoaded = (OneoffCharge)ServerApplication.NewComponent("Welririx.Billing.OneoffCharge", _User);
			l_objLoaded.OneoffChargeKey = l_objCharge.OneoffChargeKey;
			l_objResult = l_objLoaded.LoadByKey();
			Assert.True(l_objResult.IsSuccess && !l_objResult.IsNoDataFound);
			Assert.Equal(200m, l_objLoaded.Amount);
			Assert.Equal("METER", l_objLoaded.LineItemSetup.Code);
			Assert.Equal("Pat Morgan", l_objLoaded.ChargedBy.Contact.Identity.FullName);
			Assert.Equal("Large meter", l_objLoaded.Comments.Text);
			// Single() checks that the save made exactly one account transaction, which sits on
			// bill 1 and is not fully paid.
			IAccountTransaction l_objTransaction = l_objLoaded.AccountTransactions.Cast<IAccountTransaction>().Single();
			Assert.Equal(1, l_objTransaction.LineItem.Bill.BillKey);
			Assert.Equal("Meter test", l_objTransaction.LineItem.PrintText);
			Assert.False(l_objLoaded.IsFullyPaid);

			// The stored rates are loaded by the charge key and rebuild the same detail: 200 after
			// the maximum, 32 on the second step, a block rate from METER01.
			LineItemRateCollection l_objRates = new LineItemRateCollection();
			l_objRates.OneoffCharge = l_objCharge.OneoffChargeKey;
			Assert.True(l_objRates.Load().IsSuccess);
			CalculationDetail l_objDetail = l_objRates.Cast<ILineItemRate>().Single().CalculationDetail;
			Assert.Equal(200m, l_objDetail.FullAmount);
			Assert.Equal(32m, l_objDetail.SecondStepCharge);
			Assert.Equal(RateTableRateType.Block, l_objDetail.RateTableDetail.RateType);
			Assert.Equal("METER01", l_objDetail.CalculationTable.RateTable.RateCode.RateCode);
			Assert.True(l_objDetail.CalculationTable.MaximumUsed);

			// An unknown key loads as NoDataFound, not as a failure.
			l_objLoaded.OneoffChargeKey = 9999;
			Assert.True(l_objLoaded.LoadByKey().IsNoDataFound);
		}

		[Fact]
		public void CodeLookupFindsOneSeveralOrNone()
		{
			LineItemSetupCollection l_objSetups = new LineItemSetupCollection();
			// METER matches only setup 11, DUP matches two setups, and NOPE gives success with
			// NoDataFound.
			Assert.False(l_objSetups.LoadLineItemSetupCodeForOneoffCharge("METER").IsNoDataFound);
			Assert.Equal(11, l_objSetups[0].LineItemSetupKey);
			l_objSetups.LoadLineItemSetupCodeForOneoffCharge("DUP");
			Assert.Equal(2, l_objSetups.Count);
			Result l_objResult = l_objSetups.LoadLineItemSetupCodeForOneoffCharge("NOPE");
			Assert.True(l_objResult.IsSuccess && l_objResult.IsNoDataFound);
		}

		[Fact]
		public void ServiceRequestLoadsItsTypeOrFailsWith2473999()
		{
			ServiceRequest l_objRequest = new ServiceRequest();
			l_objRequest.ServiceRequestNumber = 7001;
			Assert.True(l_objRequest.Load().IsSuccess);
			ServiceRequestType l_objType = new ServiceRequestType();
			l_objType.RequestType = l_objRequest.RequestType.RequestType;
			Assert.True(l_objType.LoadByID().IsSuccess);
			Assert.Equal("HYDRANT", l_objType.OOCType.Code);
			l_objRequest.ServiceRequestNumber = 1234;
			Result l_objResult = l_objRequest.Load();
			Assert.False(l_objResult.IsSuccess);
			Assert.Equal(2473999, l_objResult.Code);
		}

		/// <summary>
		/// Reads the unit list into a scratch table and keeps only the Result code.
		/// </summary>
		private static long UnitListCode()
		{
			DataTable l_dtbUnits = new DataTable();
			return new OneoffCharge().GetUnitOFMeasurementList(ref l_dtbUnits).Code;
		}

		[Fact]
		public void UnitListFailsWithTheCodeOfEachBadFile()
		{
			DataTable l_dtbUnits = new DataTable();
			Assert.True(new OneoffCharge().GetUnitOFMeasurementList(ref l_dtbUnits).IsSuccess);
			// The served site's file lists Cubic Feet first.
			Assert.Equal("Cubic Feet", l_dtbUnits.Rows[0]["id"]);
			string l_strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(l_strDir);
			// RootPath is moved to an empty temp folder so each bad file can be written there: no
			// file gives 47000, an empty root element 47001 and an unclosed element 2013997.
			ServerApplication.RootPath = l_strDir;
			Assert.Equal(47000, UnitListCode());
			File.WriteAllText(Path.Combine(l_strDir, "UnitsOfMeasure.xml"), "<UnitsOfMeasure/>");
			Assert.Equal(47001, UnitListCode());
			File.WriteAllText(Path.Combine(l_strDir, "UnitsOfMeasure.xml"), "<UnitsOfMeasure>");
			Assert.Equal(2013997, UnitListCode());
		}
	}
}
