using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A grid's value as the client posts it: the keys of its rows, the selected row's key
	/// and that row's cells by column.
	/// </summary>
	public class GridState
	{
		public class GridCell
		{
			public object Value { get; set; }
		}

		public class GridRow
		{
			public readonly Dictionary<string, GridCell> Cells = new Dictionary<string, GridCell>();
		}

		public readonly List<GridRow> SelectedRows = new List<GridRow>();
		public readonly List<object> Keys = new List<object>();
		public object SelectedKey { get; set; }

		public GridState(Dictionary<string, object> p_objPosted)
		{
			SelectedKey = p_objPosted["selectedKey"];
			Keys.AddRange((object[])p_objPosted["keys"]);
			Dictionary<string, object> l_objCells = p_objPosted["cells"] as Dictionary<string, object>;
			if (l_objCells != null)
			{
				GridRow l_objRow = new GridRow();
				foreach (KeyValuePair<string, object> l_objCell in l_objCells)
				{
					l_objRow.Cells[l_objCell.Key] = new GridCell { Value = l_objCell.Value };
				}
				SelectedRows.Add(l_objRow);
			}
		}
	}

	/// <summary>
	/// Rows of data; Columns lists the shown columns ("id:Header,..."), KeyColumn the hidden
	/// column of the row keys, and a row click raises Rule.
	/// </summary>
	public class Grid : WebControl
	{
		private DataTable _Data;

		public string Columns { get; set; }
		public string KeyColumn { get; set; }
		public string Rule { get; set; }

		/// <summary>
		/// Shows the rows of the table, sent again in this request's answer.
		/// </summary>
		public void AddData(DataTable p_dtbData, bool p_bAppend)
		{
			_Data = p_dtbData;
			((Page)Page).Refresh(this);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<table class=\"wx-grid\" data-grid=\"1\" data-v=\"1\"" + Html.Attr("id", ID) + Html.Attr("data-rule", Rule) + Html.Style(this, "") + "><tr>");
			List<string> l_strColumns = new List<string>();
			foreach (string l_strColumn in (Columns ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] l_strParts = l_strColumn.Split(':');
				l_strColumns.Add(l_strParts[0].Trim());
				writer.Write("<th>" + HttpUtility.HtmlEncode(l_strParts[l_strParts.Length - 1]) + "</th>");
			}
			writer.Write("</tr>");
			if (_Data != null)
			{
				foreach (DataRow l_objRow in _Data.Rows)
				{
					writer.Write("<tr" + Html.Attr("data-key", KeyColumn == null ? null : l_objRow[KeyColumn]) + ">");
					foreach (string l_strColumn in l_strColumns)
					{
						writer.Write("<td" + Html.Attr("data-col", l_strColumn) + ">" + HttpUtility.HtmlEncode(Converter.CastToString(l_objRow[l_strColumn])) + "</td>");
					}
					foreach (DataColumn l_objColumn in _Data.Columns)
					{
						if (!l_strColumns.Contains(l_objColumn.ColumnName))
						{
							writer.Write("<td hidden" + Html.Attr("data-col", l_objColumn.ColumnName) + ">" + HttpUtility.HtmlEncode(Converter.CastToString(l_objRow[l_objColumn])) + "</td>");
						}
					}
					writer.Write("</tr>");
				}
			}
			writer.Write("</table>");
		}
	}
}
