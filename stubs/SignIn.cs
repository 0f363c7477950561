// STAND-IN for the product's sign-in, which is not part of this client: the signed-in user is
// the one that the "SignedInUser" setting of Web.config names, loaded from the Users table.
using System;
using System.Configuration;

namespace Welririx.Core.AccessControl
{
	public static class SignIn
	{
		public static User CurrentUser
		{
			get { return User.Load(ConfigurationManager.AppSettings["SignedInUser"]); }
		}
	}
}
