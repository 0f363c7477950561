using System;

namespace Welririx.Core
{
	/// <summary>
	/// How bad a Result is. Warning and Error are failures; Success and Informational are not.
	/// </summary>
	public enum ResultSeverity
	{
		Success,
		Informational,
		Warning,
		Error
	}

	/// <summary>
	/// The outcome of a call. Results are chained with +=: the first failure's code,
	/// description and exception are kept, with the highest severity seen.
	/// </summary>
	public class Result
	{
		#region Member Variables
		private readonly object _Source;
		private readonly long _Code;
		private readonly ResultSeverity _Severity;
		private readonly string _Description;
		private readonly Exception _Exception;
		private readonly bool _NoDataFound;
		#endregion

		#region Constructors
		public Result(object p_objSource, long p_lngCode, ResultSeverity p_Severity, string p_strDescription)
			: this(p_objSource, p_lngCode, p_Severity, p_strDescription, null)
		{
		}

		public Result(object p_objSource, long p_lngCode, ResultSeverity p_Severity, string p_strDescription, Exception p_objException)
			: this(p_objSource, p_lngCode, p_Severity, p_strDescription, p_objException, false)
		{
		}

		private Result(object p_objSource, long p_lngCode, ResultSeverity p_Severity, string p_strDescription, Exception p_objException, bool p_bNoDataFound)
		{
			_Source = p_objSource;
			_Code = p_lngCode;
			_Severity = p_Severity;
			_Description = p_strDescription == null ? "" : p_strDescription;
			_Exception = p_objException;
			_NoDataFound = p_bNoDataFound;
		}
		#endregion

		#region Properties
		/// <summary>
		/// A new success on every get, so no caller can change a shared instance.
		/// </summary>
		public static Result Success
		{
			get { return new Result(null, 0, ResultSeverity.Success, ""); }
		}

		/// <summary>
		/// A success that found no rows.
		/// </summary>
		public static Result NoDataFound
		{
			get { return new Result(null, 0, ResultSeverity.Success, "", null, true); }
		}

		public bool IsSuccess
		{
			get { return _Severity < ResultSeverity.Warning; }
		}

		public bool IsNoDataFound
		{
			get { return _NoDataFound; }
		}

		public long Code
		{
			get { return _Code; }
		}

		public string Description
		{
			get { return _Description; }
		}

		public Exception Exception
		{
			get { return _Exception; }
		}
		#endregion

		#region Operators
		public static Result operator +(Result p_objFirst, Result p_objSecond)
		{
			if (p_objFirst == null) return p_objSecond;
			if (p_objSecond == null) return p_objFirst;
			// The first failure names the outcome; between two successes the more severe one does.
			Result l_objKept = !p_objFirst.IsSuccess ? p_objFirst
				: (!p_objSecond.IsSuccess || p_objSecond._Severity > p_objFirst._Severity) ? p_objSecond : p_objFirst;
			ResultSeverity l_Severity = p_objFirst._Severity > p_objSecond._Severity ? p_objFirst._Severity : p_objSecond._Severity;
			return new Result(l_objKept._Source, l_objKept._Code, l_Severity, l_objKept._Description, l_objKept._Exception,
				p_objFirst._NoDataFound || p_objSecond._NoDataFound);
		}
		#endregion
	}
}
