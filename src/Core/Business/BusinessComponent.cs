using System;

using Welririx.Core.AccessControl;

namespace Welririx.Core.Business
{
	/// <summary>
	/// The base of the business components: each carries the user it works for.
	/// </summary>
	public abstract class BusinessComponent
	{
		public User User { get; set; }
	}
}
