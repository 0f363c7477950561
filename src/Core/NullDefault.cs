using System;

namespace Welririx.Core
{
	/// <summary>
	/// The values that stand for "not set".
	/// </summary>
	public static class NullDefault
	{
		public const string StringDefault = "";
		public const int IntDefault = 0;
		public const decimal DecimalDefault = 0m;
		public const double DoubleDefault = 0d;
		public static readonly DateTime DateTimeDefault = DateTime.MinValue;
	}
}
