using System;
using System.Globalization;

namespace Welririx.Core
{
	/// <summary>
	/// Casts that never throw: null, DBNull and text that does not parse give the null default.
	/// </summary>
	public static class Converter
	{
		public static int CastToInt(object p_objValue)
		{
			return (int)Math.Truncate(CastToDouble(p_objValue));
		}

		public static double CastToDouble(object p_objValue)
		{
			if (p_objValue == null || p_objValue is DBNull)
			{
				return NullDefault.DoubleDefault;
			}
			if (p_objValue is IConvertible && !(p_objValue is string))
			{
				return Convert.ToDouble(p_objValue, CultureInfo.InvariantCulture);
			}
			double l_dblValue;
			return double.TryParse(p_objValue.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out l_dblValue)
				? l_dblValue : NullDefault.DoubleDefault;
		}

		public static string CastToString(object p_objValue)
		{
			if (p_objValue == null || p_objValue is DBNull)
			{
				return NullDefault.StringDefault;
			}
			return Convert.ToString(p_objValue, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// "true", "yes", "y" and "1" are true, in any case; anything else is false.
		/// </summary>
		public static bool StringToBoolean(string p_strValue)
		{
			string l_strValue = CastToString(p_strValue).Trim().ToLowerInvariant();
			return l_strValue == "true" || l_strValue == "yes" || l_strValue == "y" || l_strValue == "1";
		}
	}
}
