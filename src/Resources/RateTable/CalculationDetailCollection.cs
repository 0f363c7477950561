using System;
using System.Collections;
using System.Collections.Generic;

using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources.RateTable
{
	public interface ICalculationDetailCollection : IEnumerable<CalculationDetail>
	{
		Result Clear();
		Result CopyFrom(ICalculationDetailCollection p_objSource);
		void Add(CalculationDetail p_objDetail);
		CalculationTable CalculationTableToAdd { get; set; }
	}

	/// <summary>
	/// The calculation details of one charge, and the calculation table to store with them.
	/// </summary>
	public class CalculationDetailCollection : BusinessComponent, ICalculationDetailCollection
	{
		private readonly List<CalculationDetail> _Details = new List<CalculationDetail>();

		public CalculationTable CalculationTableToAdd { get; set; }

		public Result Clear()
		{
			_Details.Clear();
			CalculationTableToAdd = null;
			return Result.Success;
		}

		/// <summary>
		/// Replaces the details with those of p_objSource (its table is assigned apart).
		/// </summary>
		public Result CopyFrom(ICalculationDetailCollection p_objSource)
		{
			_Details.Clear();
			_Details.AddRange(p_objSource);
			return Result.Success;
		}

		public void Add(CalculationDetail p_objDetail)
		{
			_Details.Add(p_objDetail);
		}

		public IEnumerator<CalculationDetail> GetEnumerator()
		{
			return _Details.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
