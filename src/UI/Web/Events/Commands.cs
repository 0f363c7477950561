using System;

using Welririx.Core;

namespace Welririx.UI.Web.Events
{
	/// <summary>
	/// A rule's method, or a child applet's callback, called with the event's arguments.
	/// </summary>
	public delegate Result EventDelegate(params object[] args);

	/// <summary>
	/// A command for the client script; it is sent with its public properties and its class
	/// name in Cmd.
	/// </summary>
	public abstract class Command
	{
		public string Cmd
		{
			get { return GetType().Name; }
		}
	}

	public class CmdSetFocus : Command
	{
		public string ControlID { get; private set; }

		public CmdSetFocus(string p_strControlID)
		{
			ControlID = p_strControlID;
		}
	}

	/// <summary>
	/// Shows a message at a control.
	/// </summary>
	public class CmdSetValidationMsg : Command
	{
		public string ControlID { get; private set; }
		public string Message { get; private set; }

		public CmdSetValidationMsg(string p_strControlID, string p_strMessage)
		{
			ControlID = p_strControlID;
			Message = p_strMessage;
		}
	}

	public class CmdShowMessageBox : Command
	{
		public enum MessageBoxType
		{
			Information,
			Warning
		}

		public string Text { get; private set; }
		public string Type { get; private set; }

		public CmdShowMessageBox(string p_strText, MessageBoxType p_Type)
		{
			Text = p_strText;
			Type = p_Type.ToString();
		}
	}

	/// <summary>
	/// Shows or hides a tab of a tab control.
	/// </summary>
	public class CmdShowTab : Command
	{
		public string TabControlID { get; private set; }
		public string TabID { get; private set; }
		public bool Visible { get; private set; }

		public CmdShowTab(string p_strTabControlID, string p_strTabID, bool p_bVisible)
		{
			TabControlID = p_strTabControlID;
			TabID = p_strTabID;
			Visible = p_bVisible;
		}
	}

	/// <summary>
	/// Opens an applet's page in a window of the opener's page.
	/// </summary>
	public class CmdOpenWindow : Command
	{
		public string AppletID { get; set; }
		public string Url { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public string Title { get; set; }
		public bool Modal { get; set; }
	}

	/// <summary>
	/// Closes the applet's window; its opener then raises the child's callback.
	/// </summary>
	public class CmdCloseWindow : Command
	{
		public string AppletID { get; set; }
	}
}
