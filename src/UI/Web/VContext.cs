using System;
using System.Collections;
using System.Collections.Generic;

namespace Welririx.UI.Web
{
	/// <summary>
	/// What the client sent with an event: every control's value (by control id), the rules
	/// of the controls (bind path, required, format, minimum) and the control that raised it.
	/// Values set by the applet during the request are kept apart to go back to the client.
	/// </summary>
	public class VContext
	{
		public readonly Hashtable ControlValues = new Hashtable();
		public readonly Dictionary<string, IDictionary<string, object>> ControlRules = new Dictionary<string, IDictionary<string, object>>();
		public readonly Dictionary<string, string> SetValues = new Dictionary<string, string>();
		public string SourceID { get; set; }
	}
}
