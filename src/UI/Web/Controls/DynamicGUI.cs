using System;
using System.Web.UI;

using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// Builds text templates and labels under a root group area: each is added under the
	/// current parent, which SetParent moves to any control under the root.
	/// </summary>
	public class DynamicGUI
	{
		public enum ControlAlignment
		{
			Left
		}

		public enum ControlIndentation
		{
			Left
		}

		private readonly GroupArea _Root;
		private Control _Parent;

		public DynamicGUI(GroupArea p_objRoot)
		{
			_Root = p_objRoot;
			_Parent = p_objRoot;
		}

		public void SetToDefaultParent()
		{
			_Parent = _Root;
		}

		/// <summary>
		/// Makes the control of that id under the root the parent; an unknown id leaves the
		/// parent as it is.
		/// </summary>
		public void SetParent(string p_strID)
		{
			Control l_objParent = Page.FindDeep(_Root, p_strID);
			if (l_objParent != null)
			{
				_Parent = l_objParent;
			}
		}

		public Result AddTextTemplate(string p_strID, string p_strFormat, int p_intWidth, bool p_bNewLine)
		{
			TextTemplate l_objTemplate = new TextTemplate();
			l_objTemplate.ID = p_strID;
			l_objTemplate.Format = p_strFormat;
			l_objTemplate.Width = p_intWidth;
			_Parent.Controls.Add(l_objTemplate);
			return Result.Success;
		}

		public Result AddLabel(string p_strID, string p_strText)
		{
			return AddLabel(p_strID, p_strText, "", true, ControlAlignment.Left, false, 0, "");
		}

		/// <summary>
		/// Adds a label of HTML text; with a click rule it raises that rule when clicked.
		/// </summary>
		public Result AddLabel(string p_strID, string p_strText, string p_strClickRule, bool p_bVisible,
			ControlAlignment p_Alignment, bool p_bWrap, int p_intWidth, string p_strToolTip)
		{
			Label l_objLabel = new Label();
			l_objLabel.ID = p_strID;
			l_objLabel.Text = p_strText;
			l_objLabel.SetInnerHtml = true;
			l_objLabel.ClickRule = p_strClickRule;
			l_objLabel.ToolTip = p_strToolTip;
			if (p_intWidth > 0)
			{
				l_objLabel.Width = p_intWidth;
			}
			return AddLabel(l_objLabel, p_Alignment, p_bWrap);
		}

		public Result AddLabel(Label p_objLabel, ControlAlignment p_Alignment, bool p_bWrap)
		{
			_Parent.Controls.Add(p_objLabel);
			return Result.Success;
		}

		/// <summary>
		/// A text template holding one label of plain text.
		/// </summary>
		public Result AddTextTemplateAndLabel(string p_strTemplateID, string p_strLabelID, string p_strText, int p_intWidth, ControlIndentation p_Indentation)
		{
			Result l_objResult = AddTextTemplate(p_strTemplateID, "{0}", p_intWidth, true);
			SetParent(p_strTemplateID);
			Label l_objLabel = new Label();
			l_objLabel.ID = p_strLabelID;
			l_objLabel.Text = p_strText;
			l_objResult += AddLabel(l_objLabel, ControlAlignment.Left, false);
			SetToDefaultParent();
			return l_objResult;
		}
	}
}
