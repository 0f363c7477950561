using System;
using System.Data;

using Welririx.Datasource;

namespace Welririx.Core.AccessControl
{
	/// <summary>
	/// A user of the system, with the employee it signs in as and its rights rows.
	/// </summary>
	public class User
	{
		public string UserName { get; private set; }
		public Employee Employee { get; private set; }

		/// <summary>
		/// Loads the user of that name; null when there is no such user.
		/// </summary>
		public static User Load(string p_strUserName)
		{
			DataTable l_dtbUser = SqliteHelper.Query(
				"SELECT u.EmployeeID, e.FullName FROM Users u LEFT JOIN Employees e ON e.EmployeeID = u.EmployeeID WHERE u.UserName = @p0",
				p_strUserName);
			if (l_dtbUser.Rows.Count == 0)
			{
				return null;
			}
			User l_objUser = new User();
			l_objUser.UserName = p_strUserName;
			l_objUser.Employee = new Employee();
			l_objUser.Employee.EmployeeID = Converter.CastToInt(l_dtbUser.Rows[0]["EmployeeID"]);
			l_objUser.Employee.Contact.Identity.FullName = Converter.CastToString(l_dtbUser.Rows[0]["FullName"]);
			return l_objUser;
		}

		/// <summary>
		/// True when the user holds the access right.
		/// </summary>
		public bool HasAccess(int p_intRight)
		{
			return Converter.CastToInt(SqliteHelper.Scalar(
				"SELECT COUNT(*) FROM UserRights WHERE UserName = @p0 AND RightID = @p1", UserName, p_intRight)) > 0;
		}
	}
}
