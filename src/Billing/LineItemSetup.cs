using System;
using System.Collections.Generic;
using System.Data;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Datasource;

namespace Welririx.Billing
{
	/// <summary>
	/// The kinds of line item setup. Only one-off charges are used here.
	/// </summary>
	public enum LineItemSetupTypeIndicator
	{
		ONEOFFCHARGE = 1
	}

	public enum BillingFamily
	{
		NONE
	}

	public enum LineItemSetupOneOffOption
	{
		NONE
	}

	/// <summary>
	/// A charge type: its code, print text and whether it is priced from a value and/or a quantity.
	/// </summary>
	public class LineItemSetup
	{
		#region Properties
		public int LineItemSetupKey { get; set; }
		public string Code { get; set; }
		public string PrintText { get; set; }
		public bool IsPrintTextEditable { get; set; }
		public bool IsValueBased { get; set; }
		public bool IsQuantityBased { get; set; }
		#endregion

		public LineItemSetup()
		{
			Code = NullDefault.StringDefault;
			PrintText = NullDefault.StringDefault;
		}

		#region Methods
		public Result CopyFrom(LineItemSetup p_objSource)
		{
			LineItemSetupKey = p_objSource.LineItemSetupKey;
			Code = p_objSource.Code;
			PrintText = p_objSource.PrintText;
			IsPrintTextEditable = p_objSource.IsPrintTextEditable;
			IsValueBased = p_objSource.IsValueBased;
			IsQuantityBased = p_objSource.IsQuantityBased;
			return Result.Success;
		}

		/// <summary>
		/// The setup of that key; null when there is none.
		/// </summary>
		public static LineItemSetup Load(int p_intKey)
		{
			List<LineItemSetup> l_objSetups = Query("SELECT * FROM LineItemSetups WHERE LineItemSetupKey = @p0", p_intKey);
			return l_objSetups.Count == 0 ? null : l_objSetups[0];
		}

		public static List<LineItemSetup> Query(string p_strSql, params object[] p_objArgs)
		{
			List<LineItemSetup> l_objSetups = new List<LineItemSetup>();
			foreach (DataRow l_objRow in SqliteHelper.Query(p_strSql, p_objArgs).Rows)
			{
				LineItemSetup l_objSetup = new LineItemSetup();
				l_objSetup.LineItemSetupKey = Converter.CastToInt(l_objRow["LineItemSetupKey"]);
				l_objSetup.Code = Converter.CastToString(l_objRow["Code"]);
				l_objSetup.PrintText = Converter.CastToString(l_objRow["PrintText"]);
				l_objSetup.IsPrintTextEditable = Converter.CastToInt(l_objRow["IsPrintTextEditable"]) != 0;
				l_objSetup.IsValueBased = Converter.CastToInt(l_objRow["IsValueBased"]) != 0;
				l_objSetup.IsQuantityBased = Converter.CastToInt(l_objRow["IsQuantityBased"]) != 0;
				l_objSetups.Add(l_objSetup);
			}
			return l_objSetups;
		}
		#endregion
	}

	public interface ILineItemSetupCollection
	{
		Result LoadLineItemSetupCodeForOneoffCharge(string p_strCode);
		int Count { get; }
		LineItemSetup this[int p_intIndex] { get; }
	}

	/// <summary>
	/// Charge types found by code.
	/// </summary>
	public class LineItemSetupCollection : BusinessComponent, ILineItemSetupCollection
	{
		private List<LineItemSetup> _Setups = new List<LineItemSetup>();

		public int Count
		{
			get { return _Setups.Count; }
		}

		public LineItemSetup this[int p_intIndex]
		{
			get { return _Setups[p_intIndex]; }
		}

		/// <summary>
		/// Loads the one-off charge types with exactly that code; none found is a success
		/// that IsNoDataFound.
		/// </summary>
		public Result LoadLineItemSetupCodeForOneoffCharge(string p_strCode)
		{
			_Setups = LineItemSetup.Query(
				"SELECT * FROM LineItemSetups WHERE Code = @p0 AND TypeIndicator = @p1 ORDER BY LineItemSetupKey",
				p_strCode, (int)LineItemSetupTypeIndicator.ONEOFFCHARGE);
			return _Setups.Count == 0 ? Result.NoDataFound : Result.Success;
		}
	}
}
