using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.UI;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	/// <summary>
	/// The controller of a window. Each opening is a new instance, kept in the user's Session
	/// (AppletRegistry) until its window closes.
	/// </summary>
	public abstract class VisualApplet
	{
		#region Result Codes
		public struct ResultCodes
		{
			public const long NOTFOUNDApplet	= 1;
			public const long NOTFOUNDControl	= 2;
			public const long NOTFOUNDRule		= 3;
		}
		#endregion

		#region Member Variables
		private readonly string _ID = Guid.NewGuid().ToString("N");
		private readonly CompList _CompList = new CompList();
		internal VisualApplet Parent;
		internal EventDelegate Callback;
		internal bool Returned;
		internal object ReturnValue;
		internal bool DefaultsSet;
		/// <summary>
		/// The views swapped into containers, in order ({container id, .ascx path}); each
		/// request loads them again before the posted values are bound.
		/// </summary>
		internal readonly List<string[]> Views = new List<string[]>();
		#endregion

		#region Properties
		public string ID
		{
			get { return _ID; }
		}

		protected abstract string PageUrl { get; }

		/// <summary>
		/// The folder of the applet's pages: its namespace under Welririx ("~/Billing").
		/// </summary>
		protected string PagePath
		{
			get { return "~/" + GetType().Namespace.Substring("Welririx.".Length).Replace('.', '/'); }
		}

		public CompList CompList
		{
			get { return _CompList; }
		}

		public VContext VContext { get; internal set; }

		/// <summary>
		/// The page of the current request (the opener's page while a child applet starts).
		/// </summary>
		public Welririx.UI.Web.Controls.Page Page
		{
			get { return HttpContext.Current.Handler as Welririx.UI.Web.Controls.Page; }
		}

		/// <summary>
		/// The signed-in user, read once a request.
		/// </summary>
		public User CurrentUser
		{
			get
			{
				IDictionary l_objItems = HttpContext.Current.Items;
				if (l_objItems["Welririx.User"] == null)
				{
					l_objItems["Welririx.User"] = SignIn.CurrentUser;
				}
				return (User)l_objItems["Welririx.User"];
			}
		}
		#endregion

		#region Life cycle
		protected virtual Result SetDefaultValues()
		{
			return Result.Success;
		}

		protected virtual Result InitialLoad()
		{
			return Result.Success;
		}

		protected virtual void CleanUpStateSettings()
		{
		}

		internal Result RunSetDefaultValues()
		{
			DefaultsSet = true;
			return SetDefaultValues();
		}

		internal Result RunInitialLoad()
		{
			return InitialLoad();
		}

		internal void RunCleanUp()
		{
			CleanUpStateSettings();
		}
		#endregion

		#region Components and state
		public object NewComponent(string p_strMoniker)
		{
			return ServerApplication.NewComponent(p_strMoniker, CurrentUser);
		}

		public object NewComponent(string p_strMoniker, User p_objUser)
		{
			return ServerApplication.NewComponent(p_strMoniker, p_objUser);
		}

		private string StateKey(string p_strKey)
		{
			return "Welririx.State." + GetType().FullName + "." + p_strKey;
		}

		/// <summary>
		/// State values live in the Session per applet class.
		/// </summary>
		public void SaveStateValue(string p_strKey, object p_objValue)
		{
			HttpContext.Current.Session[StateKey(p_strKey)] = p_objValue;
		}

		public object GetStateValue(string p_strKey)
		{
			return HttpContext.Current.Session[StateKey(p_strKey)];
		}

		public void ClearStateValue(string p_strKey)
		{
			HttpContext.Current.Session.Remove(StateKey(p_strKey));
		}
		#endregion

		#region Windows
		private Result Open(string p_strUrl, int p_intWidth, int p_intHeight, string p_strTitle, bool p_bModal)
		{
			AppletRegistry.Add(this);
			CmdOpenWindow l_objCommand = new CmdOpenWindow();
			l_objCommand.AppletID = ID;
			l_objCommand.Url = VirtualPathUtility.ToAbsolute(p_strUrl) + "?applet=" + ID;
			l_objCommand.Width = p_intWidth;
			l_objCommand.Height = p_intHeight;
			l_objCommand.Title = p_strTitle;
			l_objCommand.Modal = p_bModal;
			return Page.AddCommand(l_objCommand);
		}

		public Result OpenModalWindow(string p_strUrl, int p_intWidth, int p_intHeight, string p_strTitle)
		{
			return Open(p_strUrl, p_intWidth, p_intHeight, p_strTitle, true);
		}

		public Result OpenWindow(string p_strUrl, int p_intWidth, int p_intHeight)
		{
			return Open(p_strUrl, p_intWidth, p_intHeight, "", false);
		}

		/// <summary>
		/// Closes the window and keeps p_objReturnValue for the parent's callback, which the
		/// opener raises on its own page.
		/// </summary>
		public Result CloseModalView(object p_objReturnValue)
		{
			Returned = true;
			ReturnValue = p_objReturnValue;
			CmdCloseWindow l_objCommand = new CmdCloseWindow();
			l_objCommand.AppletID = ID;
			return Page.AddCommand(l_objCommand);
		}

		public Result OpenMessageBox(string p_strText, CmdShowMessageBox.MessageBoxType p_Type)
		{
			return Page.AddCommand(new CmdShowMessageBox(p_strText, p_Type));
		}

		public Result OpenMessageBox(string p_strText)
		{
			return OpenMessageBox(p_strText, CmdShowMessageBox.MessageBoxType.Information);
		}

		/// <summary>
		/// Creates the applet of that class, remembers this applet and the callback, and calls
		/// its InitView that takes as many arguments.
		/// </summary>
		public Result CallChildApplet(string p_strMoniker, EventDelegate p_objCallback, params object[] p_objArgs)
		{
			Type l_objType = ServerApplication.FindType(p_strMoniker);
			MethodInfo l_objInitView = l_objType == null ? null : Array.Find(l_objType.GetMethods(),
				delegate(MethodInfo p_objMethod) { return p_objMethod.Name == "InitView" && p_objMethod.GetParameters().Length == p_objArgs.Length; });
			if (l_objInitView == null)
			{
				return new Result(this, ResultCodes.NOTFOUNDApplet, ResultSeverity.Error, "No applet " + p_strMoniker + " with an InitView of " + p_objArgs.Length + " arguments.");
			}
			VisualApplet l_objChild = (VisualApplet)Activator.CreateInstance(l_objType);
			l_objChild.Parent = this;
			l_objChild.Callback = p_objCallback;
			l_objChild.VContext = VContext;
			return (Result)l_objInitView.Invoke(l_objChild, p_objArgs);
		}
		#endregion

		#region Controls
		public Control FindControl(string p_strID)
		{
			return Welririx.UI.Web.Controls.Page.FindDeep(Page, p_strID);
		}

		/// <summary>
		/// Loads the .ascx view into the container, in place of what it held.
		/// </summary>
		public Result SwapView(string p_strContainerID, string p_strPath)
		{
			Control l_objContainer = FindControl(p_strContainerID);
			if (l_objContainer == null)
			{
				return new Result(this, ResultCodes.NOTFOUNDControl, ResultSeverity.Error, "No container " + p_strContainerID + " for " + p_strPath + ".");
			}
			Page.LoadView(l_objContainer, p_strPath);
			// A view swapped again replaces its earlier self and everything swapped after it.
			int l_intIndex = Views.FindIndex(delegate(string[] p_strView) { return p_strView[0] == p_strContainerID; });
			if (l_intIndex >= 0)
			{
				Views.RemoveRange(l_intIndex, Views.Count - l_intIndex);
			}
			Views.Add(new string[] { p_strContainerID, p_strPath });
			return Result.Success;
		}

		public Result SetControlValue(string p_strID, string p_strValue)
		{
			VContext.ControlValues[p_strID] = p_strValue;
			VContext.SetValues[p_strID] = p_strValue;
			return Result.Success;
		}

		/// <summary>
		/// Sets every control whose id ends with p_strIDPart, posted or on the page.
		/// </summary>
		public Result SetControlValueContaining(string p_strIDPart, string p_strValue)
		{
			List<string> l_objIDs = new List<string>();
			foreach (object l_objKey in VContext.ControlValues.Keys)
			{
				l_objIDs.Add((string)l_objKey);
			}
			foreach (IValueControl l_objControl in Welririx.UI.Web.Controls.Page.ValueControls(Page))
			{
				l_objIDs.Add(l_objControl.ID);
			}
			foreach (string l_strID in l_objIDs)
			{
				if (l_strID.EndsWith(p_strIDPart))
				{
					SetControlValue(l_strID, p_strValue);
				}
			}
			return Result.Success;
		}

		/// <summary>
		/// The posted value of the control whose id is, or else ends with, p_strIDPart: a string,
		/// or a GridState for a grid; null when there is none.
		/// </summary>
		public object GetControlValueContaining(string p_strIDPart)
		{
			if (VContext.ControlValues.ContainsKey(p_strIDPart))
			{
				return VContext.ControlValues[p_strIDPart];
			}
			foreach (DictionaryEntry l_objEntry in VContext.ControlValues)
			{
				if (((string)l_objEntry.Key).EndsWith(p_strIDPart))
				{
					return l_objEntry.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Checks the posted controls' Required, FormatType and RangeMinValid (MaxLength is kept
		/// by the input itself); each refusal is a validation message at its control.
		/// </summary>
		public bool ValidatePageControls()
		{
			bool l_bValid = true;
			foreach (KeyValuePair<string, IDictionary<string, object>> l_objRules in VContext.ControlRules)
			{
				string l_strValue = Converter.CastToString(VContext.ControlValues[l_objRules.Key]).Trim();
				string l_strMessage = EditBox.Validate(l_strValue, l_objRules.Value);
				if (l_strMessage != null)
				{
					Page.AddCommand(new CmdSetValidationMsg(l_objRules.Key, l_strMessage));
					l_bValid = false;
				}
			}
			return l_bValid;
		}
		#endregion
	}

	/// <summary>
	/// The applets of the user's open windows, by id.
	/// </summary>
	public static class AppletRegistry
	{
		private static Dictionary<string, VisualApplet> Applets
		{
			get
			{
				System.Web.SessionState.HttpSessionState l_objSession = HttpContext.Current.Session;
				if (l_objSession["Welririx.Applets"] == null)
				{
					l_objSession["Welririx.Applets"] = new Dictionary<string, VisualApplet>();
				}
				return (Dictionary<string, VisualApplet>)l_objSession["Welririx.Applets"];
			}
		}

		public static void Add(VisualApplet p_objApplet)
		{
			Applets[p_objApplet.ID] = p_objApplet;
		}

		public static VisualApplet Get(string p_strID)
		{
			VisualApplet l_objApplet;
			return p_strID != null && Applets.TryGetValue(p_strID, out l_objApplet) ? l_objApplet : null;
		}

		public static void Remove(string p_strID)
		{
			Applets.Remove(p_strID);
		}
	}
}
