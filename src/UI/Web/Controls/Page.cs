/*
 * Serves an applet's page in two modes chosen by IsEvent. OnLoad finds the applet in the session's
 * registry, creating the start applet once per session, and gives it a new VContext. An event then
 * reloads its swapped views, reads the posted values and rules, and dispatches the named rule by
 * reflection; a plain request runs defaults and the initial load instead; both end in PushValues.
 * Render writes the gathered commands, regions and values either as the whole page with an init
 * script or as one JSON object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A page of an applet. A GET renders the page of the applet named by ?applet= (or the
	/// page's start applet); a POST with the X-Wx-Event header is an event of the client
	/// script: the rule is called by name and the answer is JSON of the regions to replace,
	/// the control values and the commands.
	/// </summary>
	public class Page : System.Web.UI.Page
	{
		#region Member Variables
		/// <summary>
		/// Stays null when the requested id is not in the registry; Render then passes an empty id
		/// to Wx.init.
		/// </summary>
		private VisualApplet _Applet;
		private readonly List<Command> _Commands = new List<Command>();
		/// <summary>
		/// Controls whose HTML goes back in an event's answer; Refresh keeps each one only once.
		/// </summary>
		private readonly List<Control> _Regions = new List<Control>();
		/// <summary>
		/// Control id to string value, sent as "values" in an event's answer.
		/// </summary>
		private readonly Dictionary<string, string> _Values = new Dictionary<string, string>();
		private static readonly JavaScriptSerializer _Serializer = new JavaScriptSerializer();
		#endregion

		#region Properties
		/// <summary>
		/// The applet class of a start page, opened without ?applet=.
		/// </summary>
		protected virtual string StartApplet
		{
			// With null, a request without ?applet= finds no applet and gets the closed-window
			// message.
			get { return null; }
		}

		private bool IsEvent
		{
			// A POST without the header is not an event and takes the full-page path.
			get { return Request.HttpMethod == "POST" && Request.Headers["X-Wx-Event"] != null; }
		}
		#endregion

		#region Commands and regions
		/// <summary>
		/// Returns Success so that a rule can return this call directly as its own result.
		/// </summary>
		public Result AddCommand(Command p_objCommand)
		{
			_Commands.Add(p_objCommand);
			return Result.Success;
		}

		/// <summary>
		/// The control is sent again in this request's answer.
		/// </summary>
		public void Refresh(Control p_objControl)
		{
			if (!_Regions.Contains(p_objControl))
			{
				_Regions.Add(p_objControl);
			}
		}

		/// <summary>
		/// Used by SwapView; Refresh puts the container's new HTML into this event's answer.
		/// </summary>
		internal void LoadView(Control p_objContainer, string p_strPath)
		{
			p_objContainer.Controls.Clear();
			p_objContainer.Controls.Add(LoadControl(p_strPath));
			Refresh(p_objContainer);
		}
		#endregion

		#region Control tree
		/// <summary>
		/// Depth-first and root first, returning the first control whose ID matches.
		/// </summary>
		public static Control FindDeep(Control p_objRoot, string p_strID)
		{
			if (p_objRoot == null)
			{
				return null;
			}
			if (p_objRoot.ID == p_strID)
			{
				return p_objRoot;
			}
			foreach (Control l_objChild in p_objRoot.Controls)
			{
				Control l_objFound = FindDeep(l_objChild, p_strID);
				if (l_objFound != null)
				{
					return l_objFound;
				}
			}
			return null;
		}

		public static List<IValueControl> ValueControls(Control p_objRoot)
		{
			List<IValueControl> l_objFound = new List<IValueControl>();
			if (p_objRoot is IValueControl)
			{
				l_objFound.Add((IValueControl)p_objRoot);
			}
			foreach (Control l_objChild in p_objRoot.Controls)
			{
				l_objFound.AddRange(ValueControls(l_objChild));
			}
			return l_objFound;
		}
		#endregion

		#region Request
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			string l_strID = Request.QueryString["applet"];
			if (l_strID == null && StartApplet != null)
			{
				// The start applet lives as long as the session.
				l_strID = (string)Session["Welririx.Start." + StartApplet];
				// Get returns null for a null id, so the first visit of a session creates the
				// start applet and stores its id under a key per start applet class.
				if (AppletRegistry.Get(l_strID) == null)
				{
					VisualApplet l_objStart = (VisualApplet)Activator.CreateInstance(ServerApplication.FindType(StartApplet));
					AppletRegistry.Add(l_objStart);
					l_strID = l_objStart.ID;
					Session["Welririx.Start." + StartApplet] = l_strID;
				}
			}
			_Applet = AppletRegistry.Get(l_strID);
			if (_Applet == null)
			{
				// Returning here skips PushValues; the answer carries only this message.
				AddCommand(new CmdShowMessageBox("This window has closed; open it again.", CmdShowMessageBox.MessageBoxType.Warning));
				return;
			}
			// A new context each request, so the values, rules and SetValues of earlier requests
			// do not carry over.
			_Applet.VContext = new VContext();
			Result l_objResult = Result.Success;
			if (IsEvent)
			{
				Dictionary<string, object> l_objEvent = _Serializer.DeserializeObject(
					new StreamReader(Request.InputStream, Encoding.UTF8).ReadToEnd()) as Dictionary<string, object>;
				// The views are replayed in the order they were swapped, so that a container
				// inside an earlier view exists before a later view is loaded into it, and so that
				// the swapped controls exist before values are read and pushed. They are not
				// refreshed, so their HTML is not sent again.
				foreach (string[] l_strView in _Applet.Views)
				{
					Control l_objContainer = FindDeep(this, l_strView[0]);
					if (l_objContainer != null)
					{
						l_objContainer.Controls.Clear();
						l_objContainer.Controls.Add(LoadControl(l_strView[1]));
					}
				}
				ReadValues(l_objEvent);
				// Values are read first so that the rule sees the posted values and the bound
				// components already written.
				l_objResult += Dispatch((string)l_objEvent["rule"], (object[])l_objEvent["args"]);
			}
			else
			{
				// A full page starts from its markup alone; defaults run once per applet instance,
				// while InitialLoad runs on every full load.
				_Applet.Views.Clear();
				if (!_Applet.DefaultsSet)
				{
					l_objResult += _Applet.RunSetDefaultValues();
				}
				l_objResult += _Applet.RunInitialLoad();
			}
			if (!l_objResult.IsSuccess)
			{
				AddCommand(new CmdShowMessageBox(l_objResult.Description, CmdShowMessageBox.MessageBoxType.Warning));
			}
			PushValues();
		}

		/// <summary>
		/// Takes the posted values and rules, and writes each bound value into its component.
		/// </summary>
		private void ReadValues(Dictionary<string, object> p_objEvent)
		{
			VContext l_objContext = _Applet.VContext;
			l_objContext.SourceID = (string)p_objEvent["source"];
			foreach (KeyValuePair<string, object> l_objValue in (Dictionary<string, object>)p_objEvent["values"])
			{
				Dictionary<string, object> l_objGrid = l_objValue.Value as Dictionary<string, object>;
				// A JSON object posted as a value is a grid's state and becomes a GridState; other
				// values are kept as deserialized.
				l_objContext.ControlValues[l_objValue.Key] = l_objGrid != null ? (object)new GridState(l_objGrid) : l_objValue.Value;
			}
			foreach (KeyValuePair<string, object> l_objRules in (Dictionary<string, object>)p_objEvent["rules"])
			{
				Dictionary<string, object> l_objRule = (Dictionary<string, object>)l_objRules.Value;
				l_objContext.ControlRules[l_objRules.Key] = l_objRule;
				if (l_objRule.ContainsKey("bind"))
				{
					// Bound components get the posted text before the rule runs; Binding.Write
					// leaves the member unchanged when the text does not parse.
					Binding.Write(_Applet.CompList, (string)l_objRule["bind"], Converter.CastToString(l_objContext.ControlValues[l_objRules.Key]));
				}
			}
		}

		/// <summary>
		/// Calls the applet's rule by name; the framework's own rule __ChildClosed raises a
		/// closed child's callback and cleans the child up.
		/// </summary>
		private Result Dispatch(string p_strRule, object[] p_objArgs)
		{
			if (p_strRule == "__ChildClosed")
			{
				// The argument is the child's id. An unknown id does nothing and succeeds;
				// otherwise the child leaves the registry, its callback runs only if
				// CloseModalView set Returned, and then it cleans up.
				VisualApplet l_objChild = AppletRegistry.Get((string)p_objArgs[0]);
				Result l_objResult = Result.Success;
				if (l_objChild != null)
				{
					AppletRegistry.Remove(l_objChild.ID);
					if (l_objChild.Returned && l_objChild.Callback != null)
					{
						l_objResult += l_objChild.Callback(new object[] { l_objChild.ReturnValue });
					}
					l_objChild.RunCleanUp();
				}
				return l_objResult;
			}
			// A rule name with several public overloads makes GetMethod throw
			// AmbiguousMatchException, so each rule name should be unique.
			MethodInfo l_objRule = _Applet.GetType().GetMethod(p_strRule, BindingFlags.Public | BindingFlags.Instance);
			if (l_objRule == null || l_objRule.ReturnType != typeof(Result))
			{
				return new Result(this, VisualApplet.ResultCodes.NOTFOUNDRule, ResultSeverity.Error, "No rule " + p_strRule + ".");
			}
			// A rule takes no parameters, or one parameter that receives the whole args array.
			return (Result)l_objRule.Invoke(_Applet, l_objRule.GetParameters().Length == 0 ? null : new object[] { p_objArgs });
		}

		/// <summary>
		/// Pushes the components' bound values, and the values the applet set, into the controls
		/// and the answer.
		/// </summary>
		private void PushValues()
		{
			VContext l_objContext = _Applet.VContext;
			foreach (KeyValuePair<string, IDictionary<string, object>> l_objRules in l_objContext.ControlRules)
			{
				if (l_objRules.Value.ContainsKey("bind"))
				{
					// Posted rules with a bind path send the component's current value back, so
					// changes made by the rule reach the client.
					_Values[l_objRules.Key] = Binding.Read(_Applet.CompList, (string)l_objRules.Value["bind"]);
				}
			}
			foreach (IValueControl l_objControl in ValueControls(this))
			{
				if (!string.IsNullOrEmpty(l_objControl.Bind))
				{
					// Bound controls on the page get the component value in both the control and
					// the answer.
					l_objControl.Value = _Values[l_objControl.ID] = Binding.Read(_Applet.CompList, l_objControl.Bind);
				}
				if (l_objContext.SetValues.ContainsKey(l_objControl.ID))
				{
					// A value set by the applet overrides the bound one: a control bound to a
					// component holding "A" that the rule set to "B" ends with "B".
					l_objControl.Value = l_objContext.SetValues[l_objControl.ID];
				}
			}
			foreach (KeyValuePair<string, string> l_objValue in l_objContext.SetValues)
			{
				// Written last so that set values win in the answer, including for ids with no
				// control on the page.
				_Values[l_objValue.Key] = l_objValue.Value;
			}
		}
		#endregion

		#region Rendering
		protected override void Render(HtmlTextWriter writer)
		{
			string l_strCommands = _Serializer.Serialize(_Commands);
			if (!IsEvent)
			{
				base.Render(writer);
				// The commands gathered in OnLoad go with the full page for the client to run at
				// start.
				writer.Write("<script>Wx.init(" + _Serializer.Serialize(_Applet == null ? "" : _Applet.ID) + "," + l_strCommands + ");</script>");
				return;
			}
			List<object> l_objRegions = new List<object>();
			foreach (Control l_objRegion in _Regions)
			{
				// A region inside another region goes with it.
				if (_Regions.Exists(delegate(Control p_objOuter) { return p_objOuter != l_objRegion && FindDeep(p_objOuter, l_objRegion.ID) == l_objRegion; }))
				{
					continue;
				}
				StringWriter l_objHtml = new StringWriter();
				l_objRegion.RenderControl(new HtmlTextWriter(l_objHtml));
				Dictionary<string, string> l_objEntry = new Dictionary<string, string>();
				l_objEntry["id"] = l_objRegion.ID;
				l_objEntry["html"] = l_objHtml.ToString();
				l_objRegions.Add(l_objEntry);
			}
			Response.ContentType = "application/json";
			// The answer is {"regions":[{"id","html"}],"values":{id:value},"commands":[...]}.
			writer.Write("{\"regions\":" + _Serializer.Serialize(l_objRegions) + ",\"values\":" + _Serializer.Serialize(_Values)
				+ ",\"commands\":" + l_strCommands + "}");
		}
		#endregion
	}

	/// <summary>
	/// A Bind path is a CompList id and a property path: "OneoffCharge.LineItemSetup.Code".
	/// </summary>
	public static class Binding
	{
		/// <summary>
		/// The first part names a component of the CompList; each middle member is read to reach
		/// the next object; the last member is only found, not read. For
		/// "OneoffCharge.LineItemSetup.Code" this returns the LineItemSetup object with member
		/// Code. A path of one part leaves the member null.
		/// </summary>
		private static object Walk(CompList p_objCompList, string p_strBind, out MemberInfo p_objMember)
		{
			string[] l_strParts = p_strBind.Split('.');
			object l_objTarget = p_objCompList.GetByID(l_strParts[0]);
			p_objMember = null;
			for (int i = 1; i < l_strParts.Length && l_objTarget != null; i++)
			{
				MemberInfo[] l_objMembers = l_objTarget.GetType().GetMember(l_strParts[i]);
				// The first member of that name of any kind is taken; a missing one or a null
				// object on the way ends the walk.
				p_objMember = l_objMembers.Length == 0 ? null : l_objMembers[0];
				if (p_objMember == null)
				{
					return null;
				}
				if (i < l_strParts.Length - 1)
				{
					l_objTarget = Get(l_objTarget, p_objMember);
				}
			}
			return l_objTarget;
		}

		private static object Get(object p_objTarget, MemberInfo p_objMember)
		{
			// Properties are read without index arguments; any other member is read as a field.
			return p_objMember is PropertyInfo ? ((PropertyInfo)p_objMember).GetValue(p_objTarget, null) : ((FieldInfo)p_objMember).GetValue(p_objTarget);
		}

		public static string Read(CompList p_objCompList, string p_strBind)
		{
			MemberInfo l_objMember;
			object l_objTarget = Walk(p_objCompList, p_strBind, out l_objMember);
			if (l_objTarget == null || l_objMember == null)
			{
				return "";
			}
			object l_objValue = Get(l_objTarget, l_objMember);
			if (l_objValue is decimal)
			{
				// Decimals always show two places in invariant form: 12.5 gives "12.50".
				return ((decimal)l_objValue).ToString("0.00", CultureInfo.InvariantCulture);
			}
			if (l_objValue is DateTime)
			{
				// The short date follows the current culture, as does DateTime.Parse in Write, so
				// dates read back as written.
				return ((DateTime)l_objValue).ToShortDateString();
			}
			return Converter.CastToString(l_objValue);
		}

		/// <summary>
		/// Writes the text into the bound member; text that does not parse as its type is left out.
		/// </summary>
		public static void Write(CompList p_objCompList, string p_strBind, string p_strValue)
		{
			MemberInfo l_objMember;
			object l_objTarget = Walk(p_objCompList, p_strBind, out l_objMember);
			PropertyInfo l_objProperty = l_objMember as PropertyInfo;
			if (l_objTarget == null || l_objMember == null || (l_objProperty != null && !l_objProperty.CanWrite))
			{
				return;
			}
			Type l_objType = l_objProperty != null ? l_objProperty.PropertyType : ((FieldInfo)l_objMember).FieldType;
			object l_objValue;
			try
			{
				// An empty text becomes 0 for numeric members. Text that cannot convert, such as
				// "abc" for an int or "300" for a byte, leaves the member as it was.
				l_objValue = l_objType == typeof(string) ? p_strValue
					: l_objType == typeof(bool) ? Converter.StringToBoolean(p_strValue)
					: l_objType == typeof(DateTime) ? DateTime.Parse(p_strValue)
					: Convert.ChangeType(p_strValue == "" ? "0" : p_strValue, l_objType, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return;
			}
			catch (OverflowException)
			{
				return;
			}
			if (l_objProperty != null)
			{
				l_objProperty.SetValue(l_objTarget, l_objValue, null);
			}
			else
			{
				((FieldInfo)l_objMember).SetValue(l_objTarget, l_objValue);
			}
		}
	}
}
