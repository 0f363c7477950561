/*
 * Holds how one rate table detail priced a charge as plain settable data: the detail and
 * calculation table it came from, the unit, rate, minimum and maximum, the day counts, the full
 * amount, and two fixed ten-slot arrays of per-step usage and charge. The numbered step properties
 * only read those arrays, so filling the array slots is the one way to set them.
 */
using System;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// How one rate table detail priced a charge: the units in its unit, each step's usage and
	/// charge, and the full amount after proration, minimum and maximum.
	/// </summary>
	public class CalculationDetail
	{
		#region Properties
		public RateTableDetail RateTableDetail { get; set; }
		public ICalculationTable CalculationTable { get; set; }
		public string UnitOfMeasure { get; set; }
		public double RatePerUnit { get; set; }
		public decimal MinimumCharge { get; set; }
		public decimal MaximumCharge { get; set; }
		public int NumberUsageDays { get; set; }
		public int StandardCycleDays { get; set; }
		public decimal FullAmount { get; set; }
		/// <summary>
		/// Readonly fixes the array reference, not its contents; callers write into the slots, and
		/// there is no eleventh step (index 10 throws).
		/// </summary>
		public readonly double[] StepUsages = new double[10];
		public readonly decimal[] StepCharges = new decimal[10];

		/// <summary>
		/// First through Tenth read indexes 0 through 9, and a step never written reads as zero.
		/// </summary>
		public decimal FirstStepCharge { get { return StepCharges[0]; } }
		public decimal SecondStepCharge { get { return StepCharges[1]; } }
		public decimal ThirdStepCharge { get { return StepCharges[2]; } }
		public decimal FourthStepCharge { get { return StepCharges[3]; } }
		public decimal FifthStepCharge { get { return StepCharges[4]; } }
		public decimal SixthStepCharge { get { return StepCharges[5]; } }
		public decimal SeventhStepCharge { get { return StepCharges[6]; } }
		public decimal EighthStepCharge { get { return StepCharges[7]; } }
		public decimal NinthStepCharge { get { return StepCharges[8]; } }
		public decimal TenthStepCharge { get { return StepCharges[9]; } }
		public double FirstStepUsage { get { return StepUsages[0]; } }
		public double SecondStepUsage { get { return StepUsages[1]; } }
		public double ThirdStepUsage { get { return StepUsages[2]; } }
		public double FourthStepUsage { get { return StepUsages[3]; } }
		public double FifthStepUsage { get { return StepUsages[4]; } }
		public double SixthStepUsage { get { return StepUsages[5]; } }
		public double SeventhStepUsage { get { return StepUsages[6]; } }
		public double EighthStepUsage { get { return StepUsages[7]; } }
		public double NinthStepUsage { get { return StepUsages[8]; } }
		public double TenthStepUsage { get { return StepUsages[9]; } }
		#endregion
	}
}
