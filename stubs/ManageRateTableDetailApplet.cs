// STAND-IN for the product's rate table maintenance screen, which is not part of this client: a
// window that shows the rate table setup of the key it is given, with its details and steps.
using System;

using Welririx.Core;
using Welririx.Datasource;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Resources.RateTable
{
	public class ManageRateTableDetailApplet : ChildVisualApplet
	{
		protected override string PageUrl
		{
			get { return PagePath + "/ManageRateTableDetail.aspx"; }
		}

		public override Result InitView(object p_objRateTableSetupKey)
		{
			SaveStateValue("RateTableSetupKey", Converter.CastToInt(p_objRateTableSetupKey));
			return OpenModalWindow(PageUrl, 600, 320, "Rate Table Detail");
		}

		protected override Result InitialLoad()
		{
			((Grid)FindControl("dgRateTable")).AddData(SqliteHelper.Query(
				"SELECT s.RateCode, date(s.EffectiveDate) AS EffectiveDate, CASE d.RateType WHEN 0 THEN 'Step' ELSE 'Block' END AS RateType, " +
				"d.UnitOfMeasure, p.StepNumber, p.Quantity, p.Rate FROM RateTableSetups s JOIN RateTableDetails d ON d.RateTableSetupKey = s.RateTableSetupKey " +
				"LEFT JOIN RateTableSteps p ON p.RateTableDetailKey = d.RateTableDetailKey WHERE s.RateTableSetupKey = @p0 " +
				"ORDER BY d.RateTableDetailKey, p.StepNumber", GetStateValue("RateTableSetupKey")), false);
			return Result.Success;
		}
	}
}
