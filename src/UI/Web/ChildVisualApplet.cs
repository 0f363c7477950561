using System;

using Welririx.Core;

namespace Welririx.UI.Web
{
	/// <summary>
	/// An applet that another applet opens with a key (CallChildApplet calls its InitView).
	/// </summary>
	public abstract class ChildVisualApplet : VisualApplet
	{
		public virtual Result InitView(object p_objKey)
		{
			return Result.Success;
		}
	}
}
