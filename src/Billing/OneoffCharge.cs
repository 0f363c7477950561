/*
 * Prices a one-off charge from the rate tables of its charge type, stores it, and reads it back.
 * CalculateOneoffCharge fills a caller's detail collection with one CalculationDetail per rate
 * table detail and a single CalculationTable shared by all of them, and sets Subtotal and Amount.
 * AddOneoffChargeDetails then writes that collection with the charge in one database transaction
 * and sets OneoffChargeKey. Update and LoadByKey work on a charge that is already stored, found by
 * OneoffChargeKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.CRM;
using Welririx.Datasource;
using Welririx.Resources.RateTable;

namespace Welririx.Billing
{
	public interface IOneoffCharge
	{
		int OneoffChargeKey { get; set; }
		Account Account { get; }
		LineItemSetup LineItemSetup { get; set; }
		string PrintText { get; set; }
		decimal Amount { get; set; }
		decimal Subtotal { get; set; }
		double Quantity { get; set; }
		double Value { get; set; }
		string UnitOfMeasure { get; set; }
		Employee ChargedBy { get; }
		DateTime ChargedDateTime { get; set; }
		Comments Comments { get; }
		IServiceRequest ServiceRequestNumber { get; }
		bool IsFullyPaid { get; }
		IEnumerable AccountTransactions { get; }
		Result CalculateOneoffCharge(int p_intAccountKey, double p_dblValue, string p_strUOM, ref ICalculationDetailCollection p_objDetails);
		Result AddOneoffChargeDetails(ICalculationDetailCollection p_objDetails);
		Result Update();
		Result LoadByKey();
		Result GetUnitOFMeasurementList(ref DataTable p_dtbUnits);
	}

	/// <summary>
	/// A charge added to an account once, outside the billing cycle.
	/// </summary>
	public class OneoffCharge : BusinessComponent, IOneoffCharge
	{
		#region Result Codes
		public struct ResultCodes
		{
			public const long FAILEDAdd		= 1;
			public const long FAILEDUpdate	= 2;
		}
		#endregion

		#region Member Variables
		private readonly Account _Account = new Account();
		private readonly Employee _ChargedBy = new Employee();
		private readonly Comments _Comments = new Comments();
		private readonly ServiceRequest _ServiceRequest = new ServiceRequest();
		private readonly List<AccountTransaction> _AccountTransactions = new List<AccountTransaction>();
		#endregion

		#region Properties
		public int OneoffChargeKey { get; set; }
		public LineItemSetup LineItemSetup { get; set; }
		public string PrintText { get; set; }
		public decimal Amount { get; set; }
		public decimal Subtotal { get; set; }
		public double Quantity { get; set; }
		public double Value { get; set; }
		public string UnitOfMeasure { get; set; }
		public DateTime ChargedDateTime { get; set; }

		public Account Account { get { return _Account; } }
		public Employee ChargedBy { get { return _ChargedBy; } }
		public Comments Comments { get { return _Comments; } }
		public IServiceRequest ServiceRequestNumber { get { return _ServiceRequest; } }
		public IEnumerable AccountTransactions { get { return _AccountTransactions; } }

		/// <summary>
		/// True when the charge's account transactions are paid in full.
		/// </summary>
		public bool IsFullyPaid
		{
			get
			{
				// A charge with no transactions counts as not paid. With transactions of 50.00
				// paid 50.00 and 20.00 paid 10.00, the result is false.
				return _AccountTransactions.Count > 0
					&& _AccountTransactions.TrueForAll(delegate(AccountTransaction p_objTrans) { return p_objTrans.PaidAmount >= p_objTrans.Amount; });
			}
		}
		#endregion

		/// <summary>
		/// The charge date chooses which rates CalculateOneoffCharge finds, so it must be changed
		/// before that call to price a different date.
		/// </summary>
		public OneoffCharge()
		{
			LineItemSetup = new LineItemSetup();
			PrintText = NullDefault.StringDefault;
			UnitOfMeasure = NullDefault.StringDefault;
			Quantity = 1;
			ChargedDateTime = DateTime.Now;
		}

		#region Methods
		/// <summary>
		/// Prices p_dblValue (in p_strUOM) with the rate tables of the charge type in force on the
		/// charge date: one calculation detail per rate table detail, and the collection's
		/// calculation table telling which of proration, maximum and minimum applied. Subtotal and
		/// Amount become the sum of the full amounts. No rate in force is a success that
		/// IsNoDataFound, with no details and a zero amount.
		/// </summary>
		public Result CalculateOneoffCharge(int p_intAccountKey, double p_dblValue, string p_strUOM, ref ICalculationDetailCollection p_objDetails)
		{
			// Clearing and zeroing first keeps a repeated call from adding to the details or
			// amounts of an earlier one.
			p_objDetails.Clear();
			Subtotal = 0;
			Amount = 0;
			// For each rate code of the charge type, the setup with the latest effective date
			// that is not after the charge date.
			DataTable l_dtbSetups = SqliteHelper.Query(
				"SELECT * FROM RateTableSetups s WHERE s.LineItemSetupKey = @p0 AND s.EffectiveDate <= @p1 AND NOT EXISTS " +
				"(SELECT 1 FROM RateTableSetups n WHERE n.LineItemSetupKey = s.LineItemSetupKey AND n.RateCode = s.RateCode " +
				"AND n.EffectiveDate <= @p1 AND n.EffectiveDate > s.EffectiveDate) ORDER BY s.RateTableSetupKey",
				LineItemSetup.LineItemSetupKey, ChargedDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
			// Suppose one rate code has setups effective at A and at a later B, neither after the
			// charge date: the query keeps only B, and a setup after the charge date is ignored.
			// The date is sent as yyyy-MM-dd HH:mm:ss text, so these comparisons follow time order
			// when EffectiveDate is stored in the same form.
			if (l_dtbSetups.Rows.Count == 0)
			{
				return Result.NoDataFound;
			}
			// Every detail of this call shares one table, and the first setup read becomes its
			// RateTable. Once any detail sets a proration, minimum or maximum flag, that flag
			// stays set. The day counts and limits hold the values of the last detail that set
			// them.
			CalculationTable l_objTable = new CalculationTable();
			// An unknown unit gives null here, and then every conversion returns the value
			// unchanged.
			VolumeUnit l_objFrom = ServerApplication.UnitsOfMeasureConfig.GetVolumeUnit(p_strUOM);
			foreach (DataRow l_objRow in l_dtbSetups.Rows)
			{
				RateTableSetup l_objSetup = RateTableSetup.FromRow(l_objRow);
				if (l_objTable.RateTable == null)
				{
					l_objTable.RateTable = l_objSetup;
				}
				foreach (RateTableDetail l_objRate in RateTableDetail.LoadForSetup(l_objSetup))
				{
					// The value is converted into the rate's own unit. For example, 10 units of
					// factor 1, priced by a rate in a unit of factor 0.5, become 10 × 1 / 0.5 = 20
					// units.
					double l_dblUnits = Welririx.Core.Configuration.UnitOfMeasure.Convert(p_dblValue, l_objFrom,
						ServerApplication.UnitsOfMeasureConfig.GetVolumeUnit(l_objRate.UnitOfMeasure));
					CalculationDetail l_objDetail = CalculateDetail(l_objRate, l_dblUnits, l_objTable);
					p_objDetails.Add(l_objDetail);
					Subtotal += l_objDetail.FullAmount;
				}
			}
			p_objDetails.CalculationTableToAdd = l_objTable;
			Amount = Subtotal;
			return Result.Success;
		}

		/// <summary>
		/// Prices the units with one rate table detail.
		/// </summary>
		private static CalculationDetail CalculateDetail(RateTableDetail p_objRate, double p_dblUnits, CalculationTable p_objTable)
		{
			CalculationDetail l_objDetail = new CalculationDetail();
			l_objDetail.RateTableDetail = p_objRate;
			l_objDetail.CalculationTable = p_objTable;
			l_objDetail.UnitOfMeasure = p_objRate.UnitOfMeasure;
			l_objDetail.RatePerUnit = p_objRate.RatePerUnit;
			l_objDetail.MinimumCharge = p_objRate.MinimumCharge;
			l_objDetail.MaximumCharge = p_objRate.MaximumCharge;
			l_objDetail.NumberUsageDays = p_objRate.NumberUsageDays;
			l_objDetail.StandardCycleDays = p_objRate.StandardCycleDays;

			decimal l_decFull = 0;
			int l_intSteps = p_objRate.NumberOfSteps;
			// With no steps the units are charged at RatePerUnit, so 12.5 units at 0.4 give 5.00.
			// The amount is not rounded until the end.
			if (l_intSteps == 0)
			{
				l_decFull = (decimal)(p_dblUnits * p_objRate.RatePerUnit);
			}
			else if (p_objRate.RateType == RateTableRateType.Step)
			{
				// The whole charge is the rate of the first step whose quantity reaches the units
				// (the last step when none does).
				int i = 0;
				// Take step quantities 10, 20, 30 and rates 5, 8, 12. Then 15 units stop at index
				// 1 and the charge is 8, while 40 units pass every quantity and the loop halts at
				// the last index, charging 12.
				while (i < l_intSteps - 1 && p_objRate.StepQuantities[i] < p_dblUnits)
				{
					i++;
				}
				l_decFull = (decimal)p_objRate.StepRates[i];
				l_objDetail.StepUsages[i] = p_dblUnits;
				l_objDetail.StepCharges[i] = l_decFull;
			}
			else
			{
				// Each step charges the part of the units between the previous step's quantity and its own.
				double l_dblPrevious = 0;
				for (int i = 0; i < l_intSteps; i++)
				{
					// With quantities 10, 20, 30 and 25 units, the usages are 10, 10 and 5. At 5
					// units the second step gives min(5, 20) - 10 = -5, which Math.Max turns into
					// 0. Units beyond the last quantity fall in no step.
					double l_dblUsage = Math.Max(0, Math.Min(p_dblUnits, p_objRate.StepQuantities[i]) - l_dblPrevious);
					l_objDetail.StepUsages[i] = l_dblUsage;
					// Each step charge is rounded to cents before it is added, so the full amount
					// is a sum of rounded step charges.
					l_objDetail.StepCharges[i] = Math.Round((decimal)(l_dblUsage * p_objRate.StepRates[i]), 2);
					l_decFull += l_objDetail.StepCharges[i];
					l_dblPrevious = p_objRate.StepQuantities[i];
				}
			}
			// Proration runs before the limits, so the limits bound the prorated amount: 30.00
			// over 15 of 30 days becomes 15.00. A zero in either day count turns proration off and
			// keeps the division from running with a zero divisor.
			if (p_objRate.NumberUsageDays > 0 && p_objRate.StandardCycleDays > 0)
			{
				l_decFull = l_decFull * p_objRate.NumberUsageDays / p_objRate.StandardCycleDays;
				p_objTable.Prorated = true;
				p_objTable.UsageDays = p_objRate.NumberUsageDays;
				p_objTable.CycleDays = p_objRate.StandardCycleDays;
			}
			// A limit of zero means no limit. The maximum is checked after the minimum, so with a
			// minimum of 20.00 and a maximum of 15.00, an amount of 10.00 becomes 20.00 and then
			// 15.00, and both flags are set.
			if (p_objRate.MinimumCharge > 0 && l_decFull < p_objRate.MinimumCharge)
			{
				l_decFull = p_objRate.MinimumCharge;
				p_objTable.MinimumUsed = true;
				p_objTable.MinimumCharge = p_objRate.MinimumCharge;
			}
			if (p_objRate.MaximumCharge > 0 && l_decFull > p_objRate.MaximumCharge)
			{
				l_decFull = p_objRate.MaximumCharge;
				p_objTable.MaximumUsed = true;
				p_objTable.MaximumCharge = p_objRate.MaximumCharge;
			}
			// Math.Round on a decimal rounds halves to even, so 2.345 becomes 2.34 and 2.355
			// becomes 2.36.
			l_objDetail.FullAmount = Math.Round(l_decFull, 2);
			return l_objDetail;
		}

		/// <summary>
		/// Stores the charge, its calculation details and table, and an unbilled account
		/// transaction, in one transaction; sets OneoffChargeKey.
		/// </summary>
		public Result AddOneoffChargeDetails(ICalculationDetailCollection p_objDetails)
		{
			try
			{
				using (SqliteConnection l_objConnection = SqliteHelper.Open())
				using (SqliteTransaction l_objTransaction = l_objConnection.BeginTransaction())
				{
					// Every detail row gets key 1 for its calculation table when no table with a
					// rate table is inserted.
					long l_lngTableKey = 1;
					CalculationTable l_objTable = p_objDetails.CalculationTableToAdd;
					if (l_objTable != null && l_objTable.RateTable != null)
					{
						l_lngTableKey = Insert(l_objConnection,
							"INSERT INTO CalculationTables (RateTableSetupKey, Prorated, UsageDays, CycleDays, MaximumUsed, MaximumCharge, MinimumUsed, MinimumCharge) " +
							"VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
							l_objTable.RateTable.RateTableSetupKey, l_objTable.Prorated, l_objTable.UsageDays, l_objTable.CycleDays,
							l_objTable.MaximumUsed, l_objTable.MaximumCharge, l_objTable.MinimumUsed, l_objTable.MinimumCharge);
						l_objTable.CalculationTableKey = l_lngTableKey;
					}
					// The charge row goes in after the table and before the details, because each
					// detail row carries both keys. OneoffChargeKey is set before Commit. If a
					// later insert throws, the property keeps this key, while disposing the
					// uncommitted transaction rolls the rows back.
					OneoffChargeKey = (int)Insert(l_objConnection,
						"INSERT INTO OneoffCharges (AccountKey, LineItemSetupKey, PrintText, Amount, Subtotal, Quantity, Value, UnitOfMeasure, " +
						"ChargedBy, ChargedDateTime, Comments, ServiceRequestNumber) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)",
						Account.AccountKey, LineItemSetup.LineItemSetupKey, PrintText, Amount, Subtotal, Quantity, Value, UnitOfMeasure,
						ChargedBy.EmployeeID, ChargedDateTime, Comments.Text, ServiceRequestNumber.ServiceRequestNumber);
					foreach (CalculationDetail l_objDetail in p_objDetails)
					{
						long l_lngDetailKey = Insert(l_objConnection,
							"INSERT INTO CalculationDetails (OneoffChargeKey, RateTableDetailKey, CalculationTableKey, UnitOfMeasure, RatePerUnit, " +
							"MinimumCharge, MaximumCharge, NumberUsageDays, StandardCycleDays, FullAmount) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
							OneoffChargeKey, l_objDetail.RateTableDetail.RateTableDetailKey, l_lngTableKey, l_objDetail.UnitOfMeasure,
							l_objDetail.RatePerUnit, l_objDetail.MinimumCharge, l_objDetail.MaximumCharge, l_objDetail.NumberUsageDays,
							l_objDetail.StandardCycleDays, l_objDetail.FullAmount);
						// Step rows are numbered from 1 and written for the rate detail's
						// NumberOfSteps; LineItemRateCollection.Load reads them back into the
						// zero-based step arrays.
						for (int i = 0; i < l_objDetail.RateTableDetail.NumberOfSteps; i++)
						{
							Insert(l_objConnection, "INSERT INTO CalculationDetailSteps VALUES (@p0, @p1, @p2, @p3)",
								l_lngDetailKey, i + 1, l_objDetail.StepUsages[i], l_objDetail.StepCharges[i]);
						}
					}
					Insert(l_objConnection, "INSERT INTO AccountTransactions (AccountKey, OneoffChargeKey, PrintText, Amount) VALUES (@p0, @p1, @p2, @p3)",
						Account.AccountKey, OneoffChargeKey, PrintText, Amount);
					l_objTransaction.Commit();
				}
				return Result.Success;
			}
			catch (SqliteException l_objException)
			{
				// Only a SqliteException becomes a FAILEDAdd result; any other exception leaves
				// the method.
				return new Result(this, ResultCodes.FAILEDAdd, ResultSeverity.Error, "Unable to add the one-off charge in AddOneoffChargeDetails().", l_objException);
			}
		}

		/// <summary>
		/// Runs one statement and returns the row id SQLite assigned to it. last_insert_rowid is
		/// kept per connection, so both commands must use the same connection for the key to belong
		/// to this insert.
		/// </summary>
		private static long Insert(SqliteConnection p_objConnection, string p_strSql, params object[] p_objArgs)
		{
			SqliteHelper.NewCommand(p_objConnection, p_strSql, p_objArgs).ExecuteNonQuery();
			return (long)SqliteHelper.NewCommand(p_objConnection, "SELECT last_insert_rowid()").ExecuteScalar();
		}

		/// <summary>
		/// Saves the charge's service request number.
		/// </summary>
		public Result Update()
		{
			try
			{
				// Only the service request number is written; the other fields of the stored
				// charge are left as they are.
				SqliteHelper.Execute("UPDATE OneoffCharges SET ServiceRequestNumber = @p0 WHERE OneoffChargeKey = @p1",
					ServiceRequestNumber.ServiceRequestNumber, OneoffChargeKey);
				return Result.Success;
			}
			catch (SqliteException l_objException)
			{
				return new Result(this, ResultCodes.FAILEDUpdate, ResultSeverity.Error, "Unable to update the one-off charge in Update().", l_objException);
			}
		}

		/// <summary>
		/// Loads the charge of OneoffChargeKey with its charge type, charged-by employee and
		/// account transactions. No such charge is a success that IsNoDataFound.
		/// </summary>
		public Result LoadByKey()
		{
			DataTable l_dtbCharge = SqliteHelper.Query(
				"SELECT c.*, e.FullName FROM OneoffCharges c LEFT JOIN Employees e ON e.EmployeeID = c.ChargedBy WHERE c.OneoffChargeKey = @p0",
				OneoffChargeKey);
			// Transactions are cleared before the not-found check, so a miss leaves none and
			// IsFullyPaid false.
			_AccountTransactions.Clear();
			if (l_dtbCharge.Rows.Count == 0)
			{
				return Result.NoDataFound;
			}
			DataRow l_objRow = l_dtbCharge.Rows[0];
			Account.AccountKey = Converter.CastToInt(l_objRow["AccountKey"]);
			// A charge type key with no stored setup gives an empty LineItemSetup rather than
			// null.
			LineItemSetup = LineItemSetup.Load(Converter.CastToInt(l_objRow["LineItemSetupKey"])) ?? new LineItemSetup();
			PrintText = Converter.CastToString(l_objRow["PrintText"]);
			Amount = (decimal)Converter.CastToDouble(l_objRow["Amount"]);
			Subtotal = (decimal)Converter.CastToDouble(l_objRow["Subtotal"]);
			Quantity = Converter.CastToDouble(l_objRow["Quantity"]);
			Value = Converter.CastToDouble(l_objRow["Value"]);
			UnitOfMeasure = Converter.CastToString(l_objRow["UnitOfMeasure"]);
			ChargedBy.EmployeeID = Converter.CastToInt(l_objRow["ChargedBy"]);
			ChargedBy.Contact.Identity.FullName = Converter.CastToString(l_objRow["FullName"]);
			ChargedDateTime = Convert.ToDateTime(l_objRow["ChargedDateTime"]);
			Comments.Text = Converter.CastToString(l_objRow["Comments"]);
			ServiceRequestNumber.ServiceRequestNumber = Converter.CastToInt(l_objRow["ServiceRequestNumber"]);
			foreach (DataRow l_objTrans in SqliteHelper.Query(
				"SELECT * FROM AccountTransactions WHERE OneoffChargeKey = @p0 ORDER BY AccountTransactionKey", OneoffChargeKey).Rows)
			{
				AccountTransaction l_objTransaction = new AccountTransaction();
				l_objTransaction.LineItem.PrintText = Converter.CastToString(l_objTrans["PrintText"]);
				l_objTransaction.LineItem.Bill.BillKey = Converter.CastToInt(l_objTrans["BillKey"]);
				l_objTransaction.Amount = (decimal)Converter.CastToDouble(l_objTrans["Amount"]);
				l_objTransaction.PaidAmount = (decimal)Converter.CastToDouble(l_objTrans["PaidAmount"]);
				_AccountTransactions.Add(l_objTransaction);
			}
			return Result.Success;
		}

		/// <summary>
		/// The volume units of the units file, in a table with the columns id and value.
		/// </summary>
		public Result GetUnitOFMeasurementList(ref DataTable p_dtbUnits)
		{
			List<VolumeUnit> l_objUnits;
			Result l_objResult = ServerApplication.UnitsOfMeasureConfig.LoadVolumeUnits(out l_objUnits);
			// The columns are added to the table passed in, so it must not already have id or
			// value columns. The unit-reading result is returned only after filling, so a failed
			// read yields these columns with no rows. Each row carries the unit's ID in both
			// columns.
			p_dtbUnits.Columns.Add("id", typeof(string));
			p_dtbUnits.Columns.Add("value", typeof(string));
			foreach (VolumeUnit l_objUnit in l_objUnits)
			{
				p_dtbUnits.Rows.Add(l_objUnit.ID, l_objUnit.ID);
			}
			return l_objResult;
		}
		#endregion
	}
}
