using System;

namespace Welririx.Core
{
	/// <summary>
	/// The system's formatting settings.
	/// </summary>
	public class SystemConfig
	{
		public string FormatToShortDateString(DateTime p_dtmValue)
		{
			return p_dtmValue.ToShortDateString();
		}
	}
}
