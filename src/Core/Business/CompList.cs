using System;
using System.Collections;

namespace Welririx.Core.Business
{
	/// <summary>
	/// The components of an applet, by id.
	/// </summary>
	public class CompList
	{
		private readonly Hashtable _Components = new Hashtable();

		public void Add(object p_objComponent, string p_strID)
		{
			_Components[p_strID] = p_objComponent;
		}

		/// <summary>
		/// The component of that id; null for an unknown id.
		/// </summary>
		public object GetByID(string p_strID)
		{
			return _Components[p_strID];
		}
	}
}
