/*
 * Loads rate tables from the SQLite store: a setup row gives a rate code and an effective date,
 * and each detail row of a setup gives a unit, rate type, per-unit rate, minimum and maximum
 * charge, day counts and its ordered steps from RateTableSteps. Fill is the one place a row
 * becomes a detail: it copies the columns, loads the setup by key and reloads the steps, so
 * LoadByKey and LoadForSetup give the same shape. The numbered step properties read the step lists
 * by 1-based position.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Datasource;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// How a detail's steps price the units: Step takes the rate of the step the units fall
	/// in as the whole charge; Block charges each step's share of the units at its rate.
	/// </summary>
	public enum RateTableRateType
	{
		/// <summary>
		/// Stored as integers in the RateType column; Fill casts the column straight to this enum,
		/// so NULL gives Step and an integer other than 0 or 1 gives an unnamed value, not an
		/// error.
		/// </summary>
		Step = 0,
		Block = 1
	}

	/// <summary>
	/// A rate code's name.
	/// </summary>
	public class RateTableRateCode
	{
		public string RateCode { get; set; }
	}

	/// <summary>
	/// A rate table: its rate code, the charge type it prices and the date it takes effect.
	/// </summary>
	public class RateTableSetup
	{
		public int RateTableSetupKey { get; set; }
		public DateTime EffectiveDate { get; set; }
		public readonly RateTableRateCode RateCode = new RateTableRateCode();

		public static RateTableSetup FromRow(DataRow p_objRow)
		{
			RateTableSetup l_objSetup = new RateTableSetup();
			l_objSetup.RateTableSetupKey = Converter.CastToInt(p_objRow["RateTableSetupKey"]);
			// Unlike the Converter casts, Convert.ToDateTime throws on DBNull or text that is not
			// a date, so EffectiveDate must be set on every setup row.
			l_objSetup.EffectiveDate = Convert.ToDateTime(p_objRow["EffectiveDate"]);
			l_objSetup.RateCode.RateCode = Converter.CastToString(p_objRow["RateCode"]);
			return l_objSetup;
		}

		/// <summary>
		/// The setup of that key; null when there is none.
		/// </summary>
		public static RateTableSetup Load(int p_intKey)
		{
			DataTable l_dtbSetup = SqliteHelper.Query("SELECT * FROM RateTableSetups WHERE RateTableSetupKey = @p0", p_intKey);
			// When several rows share the key, only the first is used.
			return l_dtbSetup.Rows.Count == 0 ? null : FromRow(l_dtbSetup.Rows[0]);
		}
	}

	public interface IRateTableDetail
	{
		int RateTableDetailKey { get; set; }
		Result LoadByKey();
		RateTableRateType RateType { get; }
		int NumberOfSteps { get; }
		RateTableSetup RateTableSetup { get; }
		double RateStep1 { get; } double RateStep2 { get; } double RateStep3 { get; } double RateStep4 { get; } double RateStep5 { get; }
		double RateStep6 { get; } double RateStep7 { get; } double RateStep8 { get; } double RateStep9 { get; } double RateStep10 { get; }
		double RateForStep1 { get; } double RateForStep2 { get; } double RateForStep3 { get; } double RateForStep4 { get; } double RateForStep5 { get; }
		double RateForStep6 { get; } double RateForStep7 { get; } double RateForStep8 { get; } double RateForStep9 { get; } double RateForStep10 { get; }
	}

	/// <summary>
	/// A detail of a rate table: its unit, rate type, up to 10 steps (the quantity each step
	/// reaches and its rate), rate per unit, minimum, maximum and proration days.
	/// </summary>
	public class RateTableDetail : BusinessComponent, IRateTableDetail
	{
		#region Result Codes
		public struct ResultCodes
		{
			public const long FAILEDLoad = 1;
		}
		#endregion

		#region Properties
		public int RateTableDetailKey { get; set; }
		public RateTableRateType RateType { get; set; }
		public RateTableSetup RateTableSetup { get; set; }
		public string UnitOfMeasure { get; set; }
		public double RatePerUnit { get; set; }
		/// <summary>
		/// Both money limits come from a double column cast to decimal: 12.5 becomes 12.5m and NULL
		/// becomes 0.
		/// </summary>
		public decimal MinimumCharge { get; set; }
		public decimal MaximumCharge { get; set; }
		public int NumberUsageDays { get; set; }
		public int StandardCycleDays { get; set; }
		/// <summary>
		/// Parallel lists: index i of each belongs to step i + 1, and Fill always adds to both
		/// together so their counts match.
		/// </summary>
		public readonly List<double> StepQuantities = new List<double>();
		public readonly List<double> StepRates = new List<double>();

		/// <summary>
		/// The count of loaded steps, not capped at ten; the numbered properties reach only the
		/// first ten.
		/// </summary>
		public int NumberOfSteps { get { return StepQuantities.Count; } }

		/// <summary>
		/// With three steps loaded, RateStep3 reads StepQuantities[2] and RateStep4 gives 0.
		/// </summary>
		public double RateStep1 { get { return StepQuantity(1); } }
		public double RateStep2 { get { return StepQuantity(2); } }
		public double RateStep3 { get { return StepQuantity(3); } }
		public double RateStep4 { get { return StepQuantity(4); } }
		public double RateStep5 { get { return StepQuantity(5); } }
		public double RateStep6 { get { return StepQuantity(6); } }
		public double RateStep7 { get { return StepQuantity(7); } }
		public double RateStep8 { get { return StepQuantity(8); } }
		public double RateStep9 { get { return StepQuantity(9); } }
		public double RateStep10 { get { return StepQuantity(10); } }
		public double RateForStep1 { get { return StepRate(1); } }
		public double RateForStep2 { get { return StepRate(2); } }
		public double RateForStep3 { get { return StepRate(3); } }
		public double RateForStep4 { get { return StepRate(4); } }
		public double RateForStep5 { get { return StepRate(5); } }
		public double RateForStep6 { get { return StepRate(6); } }
		public double RateForStep7 { get { return StepRate(7); } }
		public double RateForStep8 { get { return StepRate(8); } }
		public double RateForStep9 { get { return StepRate(9); } }
		public double RateForStep10 { get { return StepRate(10); } }
		#endregion

		#region Methods
		private double StepQuantity(int p_intStep)
		{
			return p_intStep <= StepQuantities.Count ? StepQuantities[p_intStep - 1] : NullDefault.DoubleDefault;
		}

		private double StepRate(int p_intStep)
		{
			return p_intStep <= StepRates.Count ? StepRates[p_intStep - 1] : NullDefault.DoubleDefault;
		}

		/// <summary>
		/// Loads the detail of RateTableDetailKey with its setup and steps.
		/// </summary>
		public Result LoadByKey()
		{
			// RateTableDetailKey must be set before the call; the default 0 finds only a row whose
			// key is 0.
			DataTable l_dtbDetail = SqliteHelper.Query("SELECT * FROM RateTableDetails WHERE RateTableDetailKey = @p0", RateTableDetailKey);
			if (l_dtbDetail.Rows.Count == 0)
			{
				return new Result(this, ResultCodes.FAILEDLoad, ResultSeverity.Error, "No rate table detail " + RateTableDetailKey + " in LoadByKey().");
			}
			// Fill overwrites every field, including the key, from the row.
			Fill(l_dtbDetail.Rows[0]);
			return Result.Success;
		}

		/// <summary>
		/// The details of a rate table setup, with their steps.
		/// </summary>
		public static List<RateTableDetail> LoadForSetup(RateTableSetup p_objSetup)
		{
			List<RateTableDetail> l_objDetails = new List<RateTableDetail>();
			// Fill runs two more queries per detail (its setup and its steps), so a setup with n
			// details costs 1 + 2n queries, and each detail gets its own setup object, separate
			// from p_objSetup.
			foreach (DataRow l_objRow in SqliteHelper.Query(
				"SELECT * FROM RateTableDetails WHERE RateTableSetupKey = @p0 ORDER BY RateTableDetailKey", p_objSetup.RateTableSetupKey).Rows)
			{
				RateTableDetail l_objDetail = new RateTableDetail();
				l_objDetail.Fill(l_objRow);
				l_objDetails.Add(l_objDetail);
			}
			return l_objDetails;
		}

		private void Fill(DataRow p_objRow)
		{
			RateTableDetailKey = Converter.CastToInt(p_objRow["RateTableDetailKey"]);
			RateType = (RateTableRateType)Converter.CastToInt(p_objRow["RateType"]);
			// Null when the setup row is missing; a NULL key becomes 0.
			RateTableSetup = RateTableSetup.Load(Converter.CastToInt(p_objRow["RateTableSetupKey"]));
			UnitOfMeasure = Converter.CastToString(p_objRow["UnitOfMeasure"]);
			RatePerUnit = Converter.CastToDouble(p_objRow["RatePerUnit"]);
			MinimumCharge = (decimal)Converter.CastToDouble(p_objRow["MinimumCharge"]);
			MaximumCharge = (decimal)Converter.CastToDouble(p_objRow["MaximumCharge"]);
			NumberUsageDays = Converter.CastToInt(p_objRow["NumberUsageDays"]);
			StandardCycleDays = Converter.CastToInt(p_objRow["StandardCycleDays"]);
			// Cleared first so a reload of the same object replaces the old steps rather than
			// appending to them.
			StepQuantities.Clear();
			StepRates.Clear();
			// Ordered by StepNumber so list position follows step order; numbers 1, 2, 4 still
			// land at positions 1, 2, 3.
			foreach (DataRow l_objStep in SqliteHelper.Query(
				"SELECT Quantity, Rate FROM RateTableSteps WHERE RateTableDetailKey = @p0 ORDER BY StepNumber", RateTableDetailKey).Rows)
			{
				// A NULL quantity or rate is stored as 0.
				StepQuantities.Add(Converter.CastToDouble(l_objStep["Quantity"]));
				StepRates.Add(Converter.CastToDouble(l_objStep["Rate"]));
			}
		}
		#endregion
	}
}
