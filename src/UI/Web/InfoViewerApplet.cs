using System;
using System.Collections.Generic;

using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	/// <summary>
	/// An applet that shows one record of a list: it keeps the key index (the keys of the grid
	/// whose row opened it) and the position in it, and Previous / Next walk it, wrapping round.
	/// </summary>
	public abstract class InfoViewerApplet : VisualApplet
	{
		private readonly List<object> _Keys = new List<object>();
		private int _Position;

		/// <summary>
		/// Takes the key index from the grid of the opener's event that holds p_objKey, or
		/// makes one of p_objKey alone.
		/// </summary>
		public Result InitInfoViewer(object p_objKey, string p_strCompListID)
		{
			_Keys.Clear();
			foreach (object l_objValue in VContext.ControlValues.Values)
			{
				GridState l_objGrid = l_objValue as GridState;
				if (l_objGrid != null && l_objGrid.Keys.Exists(delegate(object p_objGridKey) { return Equals(Converter.CastToString(p_objGridKey), Converter.CastToString(p_objKey)); }))
				{
					_Keys.AddRange(l_objGrid.Keys);
					break;
				}
			}
			if (_Keys.Count == 0)
			{
				_Keys.Add(p_objKey);
			}
			_Position = _Keys.FindIndex(delegate(object p_objGridKey) { return Converter.CastToString(p_objGridKey) == Converter.CastToString(p_objKey); });
			return Result.Success;
		}

		public virtual Result InfoPreviousButtonClicked(object p_objKey, bool p_bWindowClosed)
		{
			return Result.Success;
		}

		public virtual Result InfoNextButtonClicked(object p_objKey, bool p_bWindowClosed)
		{
			return Result.Success;
		}

		/// <summary>
		/// The Previous button's rule.
		/// </summary>
		public Result OnClickPrevious()
		{
			_Position = (_Position + _Keys.Count - 1) % _Keys.Count;
			return InfoPreviousButtonClicked(_Keys[_Position], false);
		}

		/// <summary>
		/// The Next button's rule.
		/// </summary>
		public Result OnClickNext()
		{
			_Position = (_Position + 1) % _Keys.Count;
			return InfoNextButtonClicked(_Keys[_Position], false);
		}

		/// <summary>
		/// Loads the .ascx view into the tab p_strTabID of the tab control that raised the event.
		/// </summary>
		public Result FillTab(string p_strSourceID, string p_strTabID, string p_strPath)
		{
			return SwapView(p_strTabID, p_strPath);
		}

		/// <summary>
		/// The id by which the client knows the control.
		/// </summary>
		public string GetDecoratedName(string p_strID)
		{
			return p_strID;
		}

		/// <summary>
		/// The applet's string p_strID with its slots filled; the id itself when it can't be read.
		/// </summary>
		public string LoadLocalString(string p_strID, params string[] p_strArgs)
		{
			string l_strText = p_strID;
			ServerApplication.Strings.LoadLocalString(ref l_strText, this, p_strID, p_strArgs);
			return l_strText;
		}
	}
}
