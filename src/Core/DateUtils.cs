using System;
using System.Globalization;

namespace Welririx.Core
{
	public static class DateUtils
	{
		/// <summary>
		/// Formats a date month first: 03/31/2026.
		/// </summary>
		public static string ToMonthDayDateString(DateTime p_dtmValue)
		{
			return p_dtmValue.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
		}
	}
}
