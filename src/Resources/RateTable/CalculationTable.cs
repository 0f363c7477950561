/*
 * Reads one stored calculation table by key and exposes it through an interface of getters, while
 * the class keeps public setters for the code that fills it. Load takes the matching
 * CalculationTables row, turns each column through Converter so null or unparsable values become
 * zero, empty text or false, and loads the linked rate table setup by its key.
 */
using System;
using System.Data;

using Welririx.Core;
using Welririx.Datasource;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// Getters only; the class below adds the setters.
	/// </summary>
	public interface ICalculationTable
	{
		long CalculationTableKey { get; }
		RateTableSetup RateTable { get; }
		bool FormulaUsed { get; }
		bool FormulaLast { get; }
		string FormulaName { get; }
		decimal FormulaInput { get; }
		decimal FormulaOutput { get; }
		bool Prorated { get; }
		int UsageDays { get; }
		int CycleDays { get; }
		bool MaximumUsed { get; }
		decimal MaximumCharge { get; }
		bool MinimumUsed { get; }
		decimal MinimumCharge { get; }
	}

	/// <summary>
	/// What a calculation did after pricing the steps: proration, maximum, minimum and formula.
	/// </summary>
	public class CalculationTable : ICalculationTable
	{
		public long CalculationTableKey { get; set; }
		public RateTableSetup RateTable { get; set; }
		public bool FormulaUsed { get; set; }
		public bool FormulaLast { get; set; }
		public string FormulaName { get; set; }
		public decimal FormulaInput { get; set; }
		public decimal FormulaOutput { get; set; }
		public bool Prorated { get; set; }
		public int UsageDays { get; set; }
		public int CycleDays { get; set; }
		public bool MaximumUsed { get; set; }
		public decimal MaximumCharge { get; set; }
		public bool MinimumUsed { get; set; }
		public decimal MinimumCharge { get; set; }

		/// <summary>
		/// The table of that key; null when there is none.
		/// </summary>
		public static CalculationTable Load(long p_lngKey)
		{
			DataTable l_dtbTable = SqliteHelper.Query("SELECT * FROM CalculationTables WHERE CalculationTableKey = @p0", p_lngKey);
			// A key with no row gives null rather than an empty table, so callers must check for
			// null.
			if (l_dtbTable.Rows.Count == 0)
			{
				return null;
			}
			DataRow l_objRow = l_dtbTable.Rows[0];
			CalculationTable l_objTable = new CalculationTable();
			l_objTable.CalculationTableKey = p_lngKey;
			// The setup key goes through a double and is truncated, so a stored 12.9 would load
			// setup 12.
			l_objTable.RateTable = RateTableSetup.Load(Converter.CastToInt(l_objRow["RateTableSetupKey"]));
			// Flags are stored as numbers: any non-zero value, such as 2 or -1, reads as true, and
			// null reads as false.
			l_objTable.Prorated = Converter.CastToInt(l_objRow["Prorated"]) != 0;
			l_objTable.UsageDays = Converter.CastToInt(l_objRow["UsageDays"]);
			l_objTable.CycleDays = Converter.CastToInt(l_objRow["CycleDays"]);
			l_objTable.MaximumUsed = Converter.CastToInt(l_objRow["MaximumUsed"]) != 0;
			// Money columns pass through double before the decimal cast, so they carry only double
			// precision; a null column gives 0.
			l_objTable.MaximumCharge = (decimal)Converter.CastToDouble(l_objRow["MaximumCharge"]);
			l_objTable.MinimumUsed = Converter.CastToInt(l_objRow["MinimumUsed"]) != 0;
			l_objTable.MinimumCharge = (decimal)Converter.CastToDouble(l_objRow["MinimumCharge"]);
			l_objTable.FormulaUsed = Converter.CastToInt(l_objRow["FormulaUsed"]) != 0;
			l_objTable.FormulaLast = Converter.CastToInt(l_objRow["FormulaLast"]) != 0;
			l_objTable.FormulaName = Converter.CastToString(l_objRow["FormulaName"]);
			l_objTable.FormulaInput = (decimal)Converter.CastToDouble(l_objRow["FormulaInput"]);
			l_objTable.FormulaOutput = (decimal)Converter.CastToDouble(l_objRow["FormulaOutput"]);
			return l_objTable;
		}
	}
}
