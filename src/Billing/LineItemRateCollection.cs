/*
 * Rebuilds the rates that priced one stored one-off charge from its saved calculation details, so
 * a charge can be shown as it was calculated. A caller sets OneoffCharge, calls Load, and then
 * reads Count or enumerates. Each item is a LineItemRate whose CalculationDetail holds the limits,
 * day counts, full amount and per-step usage and charge that AddOneoffChargeDetails stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Datasource;
using Welririx.Resources.RateTable;

namespace Welririx.Billing
{
	public interface ILineItemRate
	{
		CalculationDetail CalculationDetail { get; }
	}

	/// <summary>
	/// A rate that priced a line item: its stored calculation detail.
	/// </summary>
	public class LineItemRate : ILineItemRate
	{
		public CalculationDetail CalculationDetail { get; set; }
	}

	public interface ILineItemRateCollection : IEnumerable
	{
		int OneoffCharge { set; }
		int Count { get; }
		Result Load();
	}

	/// <summary>
	/// The rates that priced a one-off charge (OneoffCharge is the charge's key).
	/// </summary>
	public class LineItemRateCollection : BusinessComponent, ILineItemRateCollection
	{
		private readonly List<LineItemRate> _Rates = new List<LineItemRate>();

		/// <summary>
		/// Write-only key of the charge whose details Load reads. It must be set before Load,
		/// because the default 0 is queried as it is.
		/// </summary>
		public int OneoffCharge { private get; set; }

		public int Count
		{
			get { return _Rates.Count; }
		}

		/// <summary>
		/// Loads the stored calculation details of the charge, each with its rate table detail
		/// and calculation table.
		/// </summary>
		public Result Load()
		{
			// Clearing first makes a repeated Load replace the rates rather than append to them.
			_Rates.Clear();
			foreach (DataRow l_objRow in SqliteHelper.Query(
				"SELECT * FROM CalculationDetails WHERE OneoffChargeKey = @p0 ORDER BY CalculationDetailKey", OneoffCharge).Rows)
			{
				CalculationDetail l_objDetail = new CalculationDetail();
				l_objDetail.RateTableDetail = new RateTableDetail();
				l_objDetail.RateTableDetail.RateTableDetailKey = Converter.CastToInt(l_objRow["RateTableDetailKey"]);
				Result l_objResult = l_objDetail.RateTableDetail.LoadByKey();
				// A rate table detail that fails to load stops the load and returns its result;
				// rates built before it stay in the collection.
				if (!l_objResult.IsSuccess)
				{
					return l_objResult;
				}
				// AddOneoffChargeDetails stores key 1 for every detail when it inserted no
				// calculation table.
				l_objDetail.CalculationTable = CalculationTable.Load(Convert.ToInt64(l_objRow["CalculationTableKey"]));
				l_objDetail.UnitOfMeasure = Converter.CastToString(l_objRow["UnitOfMeasure"]);
				l_objDetail.RatePerUnit = Converter.CastToDouble(l_objRow["RatePerUnit"]);
				l_objDetail.MinimumCharge = (decimal)Converter.CastToDouble(l_objRow["MinimumCharge"]);
				l_objDetail.MaximumCharge = (decimal)Converter.CastToDouble(l_objRow["MaximumCharge"]);
				l_objDetail.NumberUsageDays = Converter.CastToInt(l_objRow["NumberUsageDays"]);
				l_objDetail.StandardCycleDays = Converter.CastToInt(l_objRow["StandardCycleDays"]);
				l_objDetail.FullAmount = (decimal)Converter.CastToDouble(l_objRow["FullAmount"]);
				foreach (DataRow l_objStep in SqliteHelper.Query(
					"SELECT * FROM CalculationDetailSteps WHERE CalculationDetailKey = @p0", l_objRow["CalculationDetailKey"]).Rows)
				{
					// Steps are stored numbered from 1, so StepNumber 1 fills index 0 of the step
					// arrays.
					int i = Converter.CastToInt(l_objStep["StepNumber"]) - 1;
					l_objDetail.StepUsages[i] = Converter.CastToDouble(l_objStep["Usage"]);
					l_objDetail.StepCharges[i] = (decimal)Converter.CastToDouble(l_objStep["Charge"]);
				}
				LineItemRate l_objRate = new LineItemRate();
				l_objRate.CalculationDetail = l_objDetail;
				_Rates.Add(l_objRate);
			}
			return Result.Success;
		}

		public IEnumerator GetEnumerator()
		{
			return _Rates.GetEnumerator();
		}
	}
}
