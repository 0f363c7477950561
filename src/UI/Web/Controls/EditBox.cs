/*
 * Renders labelled input controls as HTML strings and checks posted values against an edit box's
 * rules. EditBox, DropDownBox and Label each write an element marked data-v with data-bind, using
 * the Html helpers, which drop empty attributes and encode values. EditBox writes its rules as
 * data-label, data-fmt, data-min and data-req, and Validate reads the same rules back from a
 * dictionary keyed label, fmt, min and req, returning a message or null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A control whose value the client posts, and that a Bind path may tie to a component.
	/// </summary>
	public interface IValueControl
	{
		string ID { get; }
		string Bind { get; }
		string Value { get; set; }
	}

	/// <summary>
	/// The HTML of the controls.
	/// </summary>
	internal static class Html
	{
		/// <summary>
		/// A value that converts to empty text adds nothing, so null and empty properties leave no
		/// attribute; otherwise it gives a leading space, the name and the encoded value, as
		/// Attr("maxlength", 20) gives ' maxlength="20"'.
		/// </summary>
		public static string Attr(string p_strName, object p_objValue)
		{
			string l_strValue = Converter.CastToString(p_objValue);
			return l_strValue == "" ? "" : " " + p_strName + "=\"" + HttpUtility.HtmlAttributeEncode(l_strValue) + "\"";
		}

		/// <summary>
		/// The control's style, with its width and height.
		/// </summary>
		public static string Style(WebControl p_objControl, string p_strMore, bool p_bSize = true)
		{
			StringBuilder l_objStyle = new StringBuilder(p_strMore);
			// Only a control with LEFT or TOP in its style gets a position rule, written before
			// the control's own style text so entries there can override it.
			if (p_objControl.Style["LEFT"] != null || p_objControl.Style["TOP"] != null)
			{
				// A tab pane is moved from its place; other controls are placed in their group area.
				l_objStyle.Append(p_objControl is TabPane ? "position:relative;" : "position:absolute;");
			}
			l_objStyle.Append(p_objControl.Style.Value);
			// Width and height follow the style text after a semicolon; passing p_bSize false
			// leaves them off so an inner element can carry them.
			if (p_bSize && !p_objControl.Width.IsEmpty) l_objStyle.Append(";width:" + p_objControl.Width);
			if (p_bSize && !p_objControl.Height.IsEmpty) l_objStyle.Append(";height:" + p_objControl.Height);
			return Attr("style", l_objStyle.ToString());
		}

		/// <summary>
		/// The label of a box, none when it has no text.
		/// </summary>
		public static string Label(string p_strFor, string p_strText, string p_strTip, Unit p_objOffset)
		{
			// An empty offset gives no style attribute, since Attr drops the empty value.
			return string.IsNullOrEmpty(p_strText) ? "" : "<label" + Attr("for", p_strFor) + Attr("title", p_strTip)
				+ Attr("style", p_objOffset.IsEmpty ? "" : "width:" + p_objOffset) + ">" + HttpUtility.HtmlEncode(p_strText) + "</label>";
		}

		/// <summary>
		/// Renders each child in order into one string, for embedding in hand-built markup.
		/// </summary>
		public static string Children(Control p_objControl)
		{
			System.IO.StringWriter l_objHtml = new System.IO.StringWriter();
			HtmlTextWriter l_objWriter = new HtmlTextWriter(l_objHtml);
			foreach (Control l_objChild in p_objControl.Controls)
			{
				l_objChild.RenderControl(l_objWriter);
			}
			return l_objHtml.ToString();
		}
	}

	/// <summary>
	/// A labelled text box. Its rules (Required, FormatType, RangeMinValid) go to the client
	/// with it and come back with each event for ValidatePageControls.
	/// </summary>
	public class EditBox : WebControl, IValueControl
	{
		public enum TextFormats
		{
			Text,
			GreaterThanEqualTo0,
			GreaterThanEqualTo0Decimal2,
			ShortDate,
			FixedPoint,
			FloatingPoint
		}

		#region Properties
		public string Text { get; set; }
		public string Bind { get; set; }
		public string OnTextChangedRule { get; set; }
		public string PopupRule { get; set; }
		public TextFormats FormatType { get; set; }
		public int MaxLength { get; set; }
		public string RangeMinValid { get; set; }
		public short DecimalPlaces { get; set; }
		public bool HasPopupButton { get; set; }
		public string LabelTip { get; set; }
		public string LabelText { get; set; }
		public Unit LabelOffset { get; set; }
		public bool Required { get; set; }

		public string Value
		{
			get { return Text; }
			set { Text = value; }
		}
		#endregion

		/// <summary>
		/// Why the value breaks the rules, or null when it keeps them.
		/// </summary>
		public static string Validate(string p_strValue, IDictionary<string, object> p_objRules)
		{
			// Every rule is optional: a missing label gives "This box", a missing fmt gives Text,
			// and only the presence of req, whatever its value, makes an empty value fail.
			string l_strLabel = p_objRules.ContainsKey("label") ? (string)p_objRules["label"] : "This box";
			// Only the empty string counts as empty; null goes on to the format checks.
			if (p_strValue == "")
			{
				return p_objRules.ContainsKey("req") ? l_strLabel + " is required." : null;
			}
			string l_strFormat = p_objRules.ContainsKey("fmt") ? (string)p_objRules["fmt"] : "Text";
			double l_dblValue;
			if (l_strFormat == "ShortDate")
			{
				DateTime l_dtmValue;
				// Dates parse with the current culture, while numbers below use the invariant
				// culture.
				return DateTime.TryParse(p_strValue, out l_dtmValue) ? null : l_strLabel + " must be a date.";
			}
			if (l_strFormat == "Text")
			{
				return null;
			}
			// Float allows a sign, a decimal point and an exponent but no thousands separator, so
			// "1,000" fails and "1e3" passes.
			if (!double.TryParse(p_strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out l_dblValue))
			{
				return l_strLabel + " must be a number.";
			}
			// The prefix also matches GreaterThanEqualTo0Decimal2. With min "5", "3" gives "must
			// be at least 5."; with no min and a GreaterThanEqualTo0 format, "-1" gives "must be
			// at least 0.".
			if ((l_strFormat.StartsWith("GreaterThanEqualTo0") && l_dblValue < 0)
				|| (p_objRules.ContainsKey("min") && l_dblValue < Converter.CastToDouble(p_objRules["min"])))
			{
				return l_strLabel + " must be at least " + (p_objRules.ContainsKey("min") ? p_objRules["min"] : "0") + ".";
			}
			return null;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// The box's width and height are the input's.
			writer.Write("<span class=\"wx-eb\"" + Html.Style(this, "", false) + ">" + Html.Label(ID, LabelText, LabelTip, LabelOffset));
			// Maxlength and tabindex are written only when positive or non-zero, and a disabled
			// box gets the bare disabled attribute.
			writer.Write("<input data-v=\"1\"" + Html.Attr("id", ID) + Html.Attr("name", ID) + Html.Attr("value", Text) + Html.Attr("title", ToolTip)
				+ Html.Attr("style", (Width.IsEmpty ? "" : "width:" + Width + ";") + (Height.IsEmpty ? "" : "height:" + Height))
				+ Html.Attr("data-bind", Bind) + Html.Attr("data-label", LabelText) + Html.Attr("data-fmt", FormatType) + Html.Attr("data-min", RangeMinValid)
				+ (Required ? " data-req=\"1\"" : "") + (MaxLength > 0 ? Html.Attr("maxlength", MaxLength) : "") + Html.Attr("data-change", OnTextChangedRule)
				+ (TabIndex != 0 ? Html.Attr("tabindex", TabIndex) : "") + (Enabled ? "" : " disabled") + ">");
			if (HasPopupButton)
			{
				// The button names its rule in data-rule and its box in data-src; type button
				// keeps it from submitting a form.
				writer.Write("<button type=\"button\"" + Html.Attr("data-rule", PopupRule) + Html.Attr("data-src", ID) + ">...</button>");
			}
			writer.Write("</span>");
		}
	}

	public class DropDownItem
	{
		public string Value { get; private set; }
		public string Text { get; private set; }
		public string ToolTip { get; private set; }

		public DropDownItem(string p_strValue, string p_strText, string p_strToolTip)
		{
			Value = p_strValue;
			Text = p_strText;
			ToolTip = p_strToolTip;
		}
	}

	/// <summary>
	/// A labelled list to choose from; its first choice is blank (nothing chosen).
	/// </summary>
	public class DropDownBox : WebControl, IValueControl
	{
		private readonly List<DropDownItem> _Items = new List<DropDownItem>();

		public List<DropDownItem> Items { get { return _Items; } }
		public string Value { get; set; }
		public string Bind { get; set; }
		public string Moniker { get; set; }
		public string LabelTip { get; set; }
		public string LabelText { get; set; }
		public Unit LabelOffset { get; set; }
		public bool DisabledCanEdit { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<span class=\"wx-eb\"" + Html.Style(this, "") + ">" + Html.Label(ID, LabelText, LabelTip, LabelOffset));
			// The blank first option has an empty value, so when Value matches no item no option
			// is marked selected and the blank one shows.
			writer.Write("<select data-v=\"1\"" + Html.Attr("id", ID) + Html.Attr("name", ID) + Html.Attr("data-bind", Bind)
				+ (TabIndex != 0 ? Html.Attr("tabindex", TabIndex) : "") + "><option value=\"\"></option>");
			foreach (DropDownItem l_objItem in _Items)
			{
				// Each item whose value equals Value is marked selected; the comparison is ordinal
				// and case-sensitive.
				writer.Write("<option" + Html.Attr("value", l_objItem.Value) + Html.Attr("title", l_objItem.ToolTip)
					+ (l_objItem.Value == Value ? " selected" : "") + ">" + HttpUtility.HtmlEncode(l_objItem.Text) + "</option>");
			}
			writer.Write("</select></span>");
		}
	}

	/// <summary>
	/// Text, or HTML when SetInnerHtml; with a ClickRule it raises that rule when clicked.
	/// </summary>
	public class Label : WebControl, IValueControl
	{
		public string Text { get; set; }
		public bool SetInnerHtml { get; set; }
		public string InfoViewer { get; set; }
		public string ClickRule { get; set; }
		public string Bind { get; set; }

		public string Value
		{
			get { return Text; }
			set { Text = value; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// With SetInnerHtml the text is written unencoded as HTML, otherwise encoded; a
			// ClickRule puts pointer and underline before the control's own style.
			writer.Write("<span data-v=\"1\"" + Html.Attr("id", ID) + Html.Attr("data-bind", Bind) + Html.Attr("title", ToolTip) + Html.Attr("data-rule", ClickRule)
				+ (SetInnerHtml ? " data-html=\"1\"" : "") + Html.Style(this, string.IsNullOrEmpty(ClickRule) ? "" : "cursor:pointer;text-decoration:underline;") + ">"
				+ (SetInnerHtml ? Text : HttpUtility.HtmlEncode(Text)) + "</span>");
		}
	}
}
