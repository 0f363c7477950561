/*
 * Renders framed groups, text templates, view containers, button bars, buttons and tabs as HTML
 * for the client script, each writing its own markup straight to the writer. A GroupArea's
 * children go through PositionedControlCollection, which records a column and row for each control
 * placed in a cell. GroupArea.Render writes the unplaced children in Controls order, then one
 * table sized to the largest column and row used. Buttons and tab headers carry their rule in
 * data-rule.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// The controls of a group area: added at once to its Controls, either placed by their
	/// LEFT/TOP style or in a table cell (column, row).
	/// </summary>
	public class PositionedControlCollection
	{
		private readonly Control _Owner;
		/// <summary>
		/// Column and row of each control placed by AddAtPosition, read by GroupArea.Render; a
		/// child not in it is rendered outside the table.
		/// </summary>
		internal readonly Dictionary<Control, int[]> Cells = new Dictionary<Control, int[]>();

		internal PositionedControlCollection(Control p_objOwner)
		{
			_Owner = p_objOwner;
		}

		public void Add(Control p_objControl)
		{
			_Owner.Controls.Add(p_objControl);
		}

		public void Remove(Control p_objControl)
		{
			_Owner.Controls.Remove(p_objControl);
			// Dropping the cell as well means that adding the control again with Add renders it
			// outside the table rather than in its old cell.
			Cells.Remove(p_objControl);
		}

		public void AddAtPosition(Control p_objControl, int p_intColumn, int p_intRow)
		{
			_Owner.Controls.Add(p_objControl);
			// The indexer lets a second call for the same control move it to the new cell instead
			// of throwing.
			Cells[p_objControl] = new int[] { p_intColumn, p_intRow };
		}
	}

	/// <summary>
	/// A titled frame of controls.
	/// </summary>
	[ParseChildren(false), PersistChildren(true)]
	public class GroupArea : WebControl
	{
		public enum AutoLayoutStyle
		{
			Table
		}

		private readonly PositionedControlCollection _PositionedControls;

		public GroupArea()
		{
			_PositionedControls = new PositionedControlCollection(this);
		}

		public PositionedControlCollection PositionedControls { get { return _PositionedControls; } }
		public string Title { get; set; }
		public string IconUrl { get; set; }
		public bool FollowsBottomEdge { get; set; }
		public bool FollowsRightEdge { get; set; }
		public AutoLayoutStyle LayoutStyle { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			// The relative position lets children placed by their LEFT/TOP style be positioned
			// against the frame rather than the page.
			writer.Write("<fieldset class=\"wx-ga\"" + Html.Attr("id", ID) + Html.Style(this, "position:relative;") + ">");
			// Either a title or an icon is enough for a legend; an icon alone gives an image
			// followed by an empty encoded title.
			if (!string.IsNullOrEmpty(Title) || !string.IsNullOrEmpty(IconUrl))
			{
				// IconUrl is taken as relative to the application root, since "~/" is put in front
				// of it before it is made absolute.
				writer.Write("<legend>" + (string.IsNullOrEmpty(IconUrl) ? "" : "<img" + Html.Attr("src", VirtualPathUtility.ToAbsolute("~/" + IconUrl)) + " alt=\"\"> ")
					+ HttpUtility.HtmlEncode(Title) + "</legend>");
			}
			// Each count is one past the largest index seen: cells (0,0) and (2,1) give 3 columns
			// and 2 rows, so six td cells, four of them empty. With no placed child both stay 0
			// and no table is written.
			int l_intRows = 0, l_intColumns = 0;
			foreach (Control l_objChild in Controls)
			{
				int[] l_intCell;
				if (_PositionedControls.Cells.TryGetValue(l_objChild, out l_intCell))
				{
					l_intColumns = Math.Max(l_intColumns, l_intCell[0] + 1);
					l_intRows = Math.Max(l_intRows, l_intCell[1] + 1);
				}
				else
				{
					l_objChild.RenderControl(writer);
				}
			}
			if (l_intRows > 0)
			{
				writer.Write("<table class=\"wx-layout\">");
				for (int l_intRow = 0; l_intRow < l_intRows; l_intRow++)
				{
					writer.Write("<tr>");
					for (int l_intColumn = 0; l_intColumn < l_intColumns; l_intColumn++)
					{
						writer.Write("<td>");
						// Every child is scanned for each cell, so controls sharing a cell render
						// in Controls order; a control at a negative column or row is never
						// written.
						foreach (Control l_objChild in Controls)
						{
							int[] l_intCell;
							if (_PositionedControls.Cells.TryGetValue(l_objChild, out l_intCell) && l_intCell[0] == l_intColumn && l_intCell[1] == l_intRow)
							{
								l_objChild.RenderControl(writer);
							}
						}
						writer.Write("</td>");
					}
					writer.Write("</tr>");
				}
				writer.Write("</table>");
			}
			writer.Write("</fieldset>");
		}
	}

	/// <summary>
	/// Its children's HTML in the slots of Format ("{0}{1}"), in the order they were added.
	/// </summary>
	[ParseChildren(false), PersistChildren(true)]
	public class TextTemplate : WebControl
	{
		public string Format { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			// Each child renders into its own buffer so that its HTML can fill a slot of Format
			// instead of going straight to the writer.
			List<object> l_objSlots = new List<object>();
			foreach (Control l_objChild in Controls)
			{
				System.IO.StringWriter l_objHtml = new System.IO.StringWriter();
				l_objChild.RenderControl(new HtmlTextWriter(l_objHtml));
				l_objSlots.Add(l_objHtml.ToString());
			}
			// Padding to ten lets Format name slots {0} to {9} with fewer children: two children
			// and "{0}: {1} {4}" give both HTML strings and nothing for {4}. A slot of 10 or more
			// still needs that many children, or string.Format throws.
			while (l_objSlots.Count < 10)
			{
				l_objSlots.Add("");
			}
			writer.Write("<div class=\"wx-tt\"" + Html.Attr("id", ID) + Html.Style(this, "") + ">"
				+ (Format == null ? Html.Children(this) : string.Format(Format, l_objSlots.ToArray())) + "</div>");
		}
	}

	/// <summary>
	/// A region into which views (.ascx) are swapped.
	/// </summary>
	[ParseChildren(false), PersistChildren(true)]
	public class UserControlContainer : WebControl
	{
		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"wx-ucc\"" + Html.Attr("id", ID) + Html.Style(this, "") + ">" + Html.Children(this) + "</div>");
		}
	}

	/// <summary>
	/// The row of buttons at the foot of a window.
	/// </summary>
	[ParseChildren(false), PersistChildren(true)]
	public class NavigationBar : WebControl
	{
		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"wx-nb\"" + Html.Attr("id", ID) + Html.Style(this, "") + ">" + Html.Children(this) + "</div>");
		}
	}

	/// <summary>
	/// A button that raises Rule; the rule "__close" closes the window without a value.
	/// </summary>
	public class Button : WebControl
	{
		public string Text { get; set; }
		public string Rule { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<button type=\"button\"" + Html.Attr("id", ID) + Html.Attr("data-rule", Rule) + Html.Style(this, "") + ">" + HttpUtility.HtmlEncode(Text) + "</button>");
		}
	}

	/// <summary>
	/// Tabs: a header per Tab child; clicking one shows its pane and raises its Rule with the
	/// tab's id.
	/// </summary>
	[ParseChildren(false), PersistChildren(true)]
	public class TabPane : WebControl
	{
		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"wx-tabs\"" + Html.Attr("id", ID) + Html.Style(this, "") + "><div class=\"wx-tabbar\">");
			foreach (Control l_objChild in Controls)
			{
				Tab l_objTab = l_objChild as Tab;
				if (l_objTab != null)
				{
					// Only Tab children get a header. The "_h" suffix keeps the header's id apart
					// from the pane, which Tab.Render writes with the bare tab ID.
					writer.Write("<a" + Html.Attr("id", l_objTab.ID + "_h") + Html.Attr("data-tab", l_objTab.ID) + Html.Attr("data-rule", l_objTab.Rule)
						+ Html.Attr("data-args", l_objTab.ID) + ">" + HttpUtility.HtmlEncode(l_objTab.Text) + "</a>");
				}
			}
			writer.Write("</div>" + Html.Children(this) + "</div>");
		}
	}

	[ParseChildren(false), PersistChildren(true)]
	public class Tab : WebControl
	{
		public string Text { get; set; }
		public string Rule { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"wx-tab\"" + Html.Attr("id", ID) + ">" + Html.Children(this) + "</div>");
		}
	}
}
