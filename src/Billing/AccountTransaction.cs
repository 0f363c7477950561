using System;

namespace Welririx.Billing
{
	public class Account
	{
		public int AccountKey { get; set; }
	}

	public class Comments
	{
		public string Text = "";
	}

	/// <summary>
	/// A bill; a key of 1 is "not billed".
	/// </summary>
	public class Bill
	{
		public int BillKey { get; set; }
	}

	/// <summary>
	/// A line of the account: its print text and the bill that carries it.
	/// </summary>
	public class LineItem
	{
		public readonly Bill Bill = new Bill();
		public string PrintText { get; set; }
	}

	public interface IAccountTransaction
	{
		LineItem LineItem { get; }
	}

	public class AccountTransaction : IAccountTransaction
	{
		private readonly LineItem _LineItem = new LineItem();

		public LineItem LineItem
		{
			get { return _LineItem; }
		}

		public decimal Amount { get; set; }
		public decimal PaidAmount { get; set; }
	}
}
