using System;

namespace Welririx.Core.AccessControl
{
	/// <summary>
	/// An employee and the name of its contact.
	/// </summary>
	public class Employee
	{
		public int EmployeeID { get; set; }
		public readonly Contact Contact = new Contact();
	}

	public class Contact
	{
		public readonly Identity Identity = new Identity();
	}

	public class Identity
	{
		public string FullName = "";
	}
}
