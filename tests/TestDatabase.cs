/*
 * Builds a fresh SQLite database that tests use in-process. Create points the application root at
 * web/ and SqliteHelper at a new temp file, then runs the schema and sample data in that file.
 * Test parallelization is off for the assembly, since SqliteHelper.DatabasePath is static and is
 * set both here and by Site.
 */
using System;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

using Welririx.Core;
using Welririx.Datasource;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Tests
{
	/// <summary>
	/// A fresh SQLite file made from db/schema.sql and stubs/sample-data.sql, with the site's
	/// files (web/) as the application's folder.
	/// </summary>
	public static class TestDatabase
	{
		public static readonly string Root = FindRoot();

		static string FindRoot()
		{
			string l_strDir = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the test binaries' folder until it finds a directory holding
			// db/schema.sql. If none exists up to the filesystem root, the walk ends in an
			// exception.
			while (!File.Exists(Path.Combine(l_strDir, "db", "schema.sql")))
			{
				l_strDir = Path.GetDirectoryName(l_strDir.TrimEnd('/'));
			}
			return l_strDir;
		}

		public static void Create()
		{
			ServerApplication.RootPath = Path.Combine(Root, "web");
			SqliteHelper.DatabasePath = Path.Combine(Path.GetTempPath(), "welririx-test-" + Guid.NewGuid().ToString("N") + ".db");
			using (SqliteConnection l_objConnection = SqliteHelper.Open())
			{
				string l_strSql = File.ReadAllText(Path.Combine(Root, "db", "schema.sql"))
					+ File.ReadAllText(Path.Combine(Root, "stubs", "sample-data.sql"));
				// Both scripts run as one command, with the schema first so the sample rows find
				// their tables.
				SqliteHelper.NewCommand(l_objConnection, l_strSql).ExecuteNonQuery();
			}
		}
	}
}
