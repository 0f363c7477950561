/*
 * Each call opens its own connection to the database file, runs one statement and disposes the
 * connection before returning, so no connection or transaction lasts between calls. Query returns
 * all rows as a DataTable, Scalar returns one value and Execute returns a row count. All three
 * build their command through NewCommand, which binds the arguments by position.
 */
using System;
using System.Configuration;
using System.Data;
using Mono.Data.Sqlite;

using Welririx.Core;

namespace Welririx.Datasource
{
	/// <summary>
	/// The one data store: a SQLite file. Values always go in as parameters @p0, @p1, ...
	/// </summary>
	public static class SqliteHelper
	{
		private static string _DatabasePath;

		/// <summary>
		/// The database file: the "Database" setting of Web.config, under the site's folder,
		/// unless set.
		/// </summary>
		public static string DatabasePath
		{
			get
			{
				if (_DatabasePath == null)
				{
					// Resolved on the first read and then cached, so a later change to the setting
					// is not seen; the setting must exist, since Path.Combine throws on a null
					// part.
					_DatabasePath = ServerApplication.MapPath(ConfigurationManager.AppSettings["Database"]);
				}
				return _DatabasePath;
			}
			set { _DatabasePath = value; }
		}

		public static SqliteConnection Open()
		{
			// The caller owns the opened connection and must dispose it, as Query, Scalar and
			// Execute do with using.
			SqliteConnection l_objConnection = new SqliteConnection("Data Source=" + DatabasePath);
			l_objConnection.Open();
			return l_objConnection;
		}

		public static SqliteCommand NewCommand(SqliteConnection p_objConnection, string p_strSql, params object[] p_objArgs)
		{
			SqliteCommand l_objCommand = p_objConnection.CreateCommand();
			l_objCommand.CommandText = p_strSql;
			for (int i = 0; i < p_objArgs.Length; i++)
			{
				// Argument i binds to @p{i}, so placeholders follow argument order: ("... Code =
				// @p0 AND TypeIndicator = @p1", code, 1) binds code to @p0; a null argument is
				// sent as DBNull.Value.
				l_objCommand.Parameters.AddWithValue("@p" + i, p_objArgs[i] ?? DBNull.Value);
			}
			return l_objCommand;
		}

		public static DataTable Query(string p_strSql, params object[] p_objArgs)
		{
			using (SqliteConnection l_objConnection = Open())
			using (SqliteDataReader l_objReader = NewCommand(l_objConnection, p_strSql, p_objArgs).ExecuteReader())
			{
				// Filled by hand: DataTable.Load would enforce the keys of the reader's schema.
				DataTable l_dtbResult = new DataTable();
				for (int i = 0; i < l_objReader.FieldCount; i++)
				{
					// Every column is typed object, so values keep the provider's own types (long,
					// double, string, DBNull) and readers cast them through Converter.
					l_dtbResult.Columns.Add(l_objReader.GetName(i), typeof(object));
				}
				object[] l_objValues = new object[l_objReader.FieldCount];
				while (l_objReader.Read())
				{
					// The buffer is reused on each row; Rows.Add copies its values into a new row,
					// so earlier rows are not overwritten.
					l_objReader.GetValues(l_objValues);
					l_dtbResult.Rows.Add(l_objValues);
				}
				return l_dtbResult;
			}
		}

		public static object Scalar(string p_strSql, params object[] p_objArgs)
		{
			using (SqliteConnection l_objConnection = Open())
			{
				// Gives null when no row comes back and DBNull when the first value is NULL.
				return NewCommand(l_objConnection, p_strSql, p_objArgs).ExecuteScalar();
			}
		}

		public static int Execute(string p_strSql, params object[] p_objArgs)
		{
			using (SqliteConnection l_objConnection = Open())
			{
				// The number of rows the statement changed.
				return NewCommand(l_objConnection, p_strSql, p_objArgs).ExecuteNonQuery();
			}
		}
	}
}
