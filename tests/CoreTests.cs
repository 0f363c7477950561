/*
 * Checks the core services the billing code relies on: how Results combine, how NewComponent
 * builds named classes for a user, how HasAccess reads the rights rows, how volume units convert
 * and how local strings are read. Each fact starts from a fresh TestDatabase.Create.
 */
using System;
using Xunit;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Datasource;

namespace Welririx.Tests
{
	public class CoreTests
	{
		public CoreTests()
		{
			TestDatabase.Create();
		}

		[Fact]
		public void ResultKeepsTheFirstFailureAndCarriesNoDataFound()
		{
			// Adding NoDataFound to Success keeps success and carries the flag; after the warning
			// is added, the later error does not replace its code or description.
			Result l_objResult = Result.Success + Result.NoDataFound;
			Assert.True(l_objResult.IsSuccess && l_objResult.IsNoDataFound);
			l_objResult += new Result(this, 2473999, ResultSeverity.Warning, "first");
			l_objResult += new Result(this, 1, ResultSeverity.Error, "second");
			Assert.False(l_objResult.IsSuccess);
			Assert.Equal(2473999, l_objResult.Code);
			Assert.Equal("first", l_objResult.Description);
			// A warning alone already counts as failure, while an informational result leaves
			// success intact.
			Assert.False(new Result(this, 5, ResultSeverity.Warning, "w").IsSuccess);
			Assert.True((Result.Success + new Result(this, 2, ResultSeverity.Informational, "i")).IsSuccess);
		}

		[Fact]
		public void NewComponentMakesTheNamedClassForTheUser()
		{
			User l_objUser = User.Load("clerk");
			BusinessComponent l_objComponent = ServerApplication.NewComponent("Welririx.Billing.OneoffCharge", l_objUser) as BusinessComponent;
			Assert.NotNull(l_objComponent);
			Assert.Same(l_objUser, l_objComponent.User);
			// An unknown class name gives null rather than an exception.
			Assert.Null(ServerApplication.NewComponent("Welririx.Billing.NoSuchComponent", l_objUser));
		}

		[Fact]
		public void HasAccessChecksTheRightsRows()
		{
			Assert.True(User.Load("clerk").HasAccess(9959));
			Assert.False(User.Load("guest").HasAccess(9959));
			// Adding the row is enough for guest to gain the right on the next User.Load.
			SqliteHelper.Execute("INSERT INTO UserRights VALUES (@p0, @p1)", "guest", 9959);
			Assert.True(User.Load("guest").HasAccess(9959));
			Assert.Equal("Pat Morgan", User.Load("clerk").Employee.Contact.Identity.FullName);
		}

		[Fact]
		public void UnitOfMeasureConvertsBetweenVolumeUnits()
		{
			UnitsOfMeasureConfig l_objConfig = ServerApplication.UnitsOfMeasureConfig;
			// One Hundred Cubic Feet is 100 Cubic Feet, and one Cubic Foot is 7.48052 Gallons to
			// four places.
			double l_dblFactor = UnitOfMeasure.Convert(1, l_objConfig.GetVolumeUnit("Hundred Cubic Feet"), l_objConfig.GetVolumeUnit("Cubic Feet"));
			Assert.Equal(100, l_dblFactor, 6);
			Assert.Equal(7.48052, UnitOfMeasure.Convert(1, l_objConfig.GetVolumeUnit("Cubic Feet"), l_objConfig.GetVolumeUnit("Gallons")), 4);
		}

		[Fact]
		public void LocalStringsAreReadWithAndWithoutArguments()
		{
			object l_objOwner = new Welririx.Billing.OneoffChargeInfoViewerApplet();
			string l_strText = "";
			// The argument fills the string's placeholder, giving the maximum text the rate table
			// tab shows; an unknown name fails.
			Assert.True(ServerApplication.Strings.LoadLocalString(ref l_strText, l_objOwner, "MaximumFinalCharge", "200.00").IsSuccess);
			Assert.Equal("Maximum charge of 200.00 applied", l_strText);
			Assert.True(ServerApplication.Strings.LoadLocalString(ref l_strText, l_objOwner, "NoTableProcessing").IsSuccess);
			Assert.Equal("No minimum, maximum, proration or formula applied", l_strText);
			Assert.False(ServerApplication.Strings.LoadLocalString(ref l_strText, l_objOwner, "NoSuchString").IsSuccess);
		}
	}
}
