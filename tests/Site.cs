/*
 * Starts the site as a child process for end-to-end tests and drives it over HTTP the way the
 * client script would. Site picks a free loopback port and runs the start script with its own run
 * directory. It then polls until the home page answers and points SqliteHelper at the site's own
 * database file. Browser keeps cookies for one session, parses controls marked data-v="1" into a
 * Window, and posts events whose answers update that Window. SiteCollection lets xUnit share one
 * Site across a collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;

using Welririx.Datasource;

namespace Welririx.Tests
{
	/// <summary>
	/// The site, started with the README's start command (start.sh) on a free loopback port
	/// with a fresh database, for the tests of one collection.
	/// </summary>
	public class Site : IDisposable
	{
		public readonly string BaseUrl;
		public readonly string RunDir;
		private readonly Process _Process;

		public Site()
		{
			// Binding port 0 lets the OS pick a free port; the listener is stopped at once so the
			// site can bind that port itself.
			TcpListener l_objListener = new TcpListener(IPAddress.Loopback, 0);
			l_objListener.Start();
			int l_intPort = ((IPEndPoint)l_objListener.LocalEndpoint).Port;
			l_objListener.Stop();
			BaseUrl = "http://127.0.0.1:" + l_intPort;
			// A new GUID per Site keeps each run's directory, and the database under it, apart
			// from any earlier run.
			RunDir = Path.Combine(Path.GetTempPath(), "welririx-site-" + Guid.NewGuid().ToString("N"));
			ProcessStartInfo l_objStart = new ProcessStartInfo("bash", Path.Combine(TestDatabase.Root, "start.sh"));
			l_objStart.UseShellExecute = false;
			l_objStart.EnvironmentVariables["PORT"] = l_intPort.ToString();
			l_objStart.EnvironmentVariables["RUN_DIR"] = RunDir;
			l_objStart.EnvironmentVariables["SKIP_BUILD"] = "1";
			_Process = Process.Start(l_objStart);
			// Polls the home page up to 300 times, 200 ms apart, so startup gets about 60 seconds.
			// The filter lets the failure of the last try escape, so the constructor throws if the
			// site never answers. BaseUrl must already be set here because Browser reads it.
			for (int i = 0; i < 300; i++)
			{
				try
				{
					new Browser(this).Get("/");
					break;
				}
				catch (Exception) when (i < 299)
				{
					Thread.Sleep(200);
				}
			}
			// From here on, test code using SqliteHelper reads and writes the same file the
			// running site uses.
			SqliteHelper.DatabasePath = Database;
		}

		public string Database
		{
			get { return Path.Combine(RunDir, "site", "App_Data", "welririx.db"); }
		}

		public void Dispose()
		{
			// Sends SIGTERM to the started bash process, then waits at most 10 seconds for it to
			// exit.
			Process.Start("kill", "-TERM " + _Process.Id).WaitForExit();
			_Process.WaitForExit(10000);
		}
	}

	/// <summary>
	/// xUnit creates one Site for all test classes in the "Site" collection and disposes it after
	/// they finish.
	/// </summary>
	[CollectionDefinition("Site")]
	public class SiteCollection : ICollectionFixture<Site> { }

	/// <summary>
	/// A window of the site as the client script sees it: its applet's page, its controls'
	/// values and rules.
	/// </summary>
	public class Window
	{
		public string Url;
		public string Html;
		/// <summary>
		/// Keyed by control id.
		/// </summary>
		public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		/// <summary>
		/// Maps a control id to a dictionary of that control's data- rules.
		/// </summary>
		public readonly Dictionary<string, object> Rules = new Dictionary<string, object>();
	}

	/// <summary>
	/// One user's session: GETs pages and posts events as the client script does.
	/// </summary>
	public class Browser
	{
		private static readonly JavaScriptSerializer _Json = new JavaScriptSerializer();
		private readonly Site _Site;
		/// <summary>
		/// The cookie container keeps cookies across calls, so one Browser stays one session.
		/// </summary>
		private readonly HttpClient _Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

		public Browser(Site p_objSite)
		{
			_Site = p_objSite;
		}

		public string Get(string p_strUrl)
		{
			HttpResponseMessage l_objResponse = _Client.GetAsync(_Site.BaseUrl + p_strUrl).Result;
			// Throws on a non-success status, which the startup poll in Site counts as not yet
			// ready.
			l_objResponse.EnsureSuccessStatusCode();
			return l_objResponse.Content.ReadAsStringAsync().Result;
		}

		public Window Open(string p_strUrl)
		{
			Window l_objWindow = new Window { Url = p_strUrl, Html = Get(p_strUrl) };
			ReadControls(l_objWindow, l_objWindow.Html);
			return l_objWindow;
		}

		/// <summary>
		/// Opens the window that the answer's CmdOpenWindow names.
		/// </summary>
		public Window OpenFrom(Dictionary<string, object> p_objAnswer)
		{
			// If the answer has no CmdOpenWindow command, Command returns null and the indexer
			// throws.
			return Open((string)Command(p_objAnswer, "CmdOpenWindow")["Url"]);
		}

		private static void ReadControls(Window p_objWindow, string p_strHtml)
		{
			// Matches opening tags of input, select, span or table that carry data-v="1". Group 3
			// is the text up to the next '<' and is used only for spans. Every match needs an id
			// attribute, or the lookup below throws.
			foreach (Match l_objControl in Regex.Matches(p_strHtml, "<(input|select|span|table)([^>]*data-v=\"1\"[^>]*)>([^<]*)"))
			{
				Dictionary<string, string> l_objAttributes = new Dictionary<string, string>();
				foreach (Match l_objAttribute in Regex.Matches(l_objControl.Groups[2].Value, "([\\w-]+)=\"([^\"]*)\""))
				{
					l_objAttributes[l_objAttribute.Groups[1].Value] = WebUtility.HtmlDecode(l_objAttribute.Groups[2].Value);
				}
				string l_strID = l_objAttributes["id"];
				// Example: <span id="t" data-v="1">a &amp; b</span> gives Values["t"] = "a & b",
				// and an input without a value attribute gives "". Existing entries are replaced;
				// none are removed.
				p_objWindow.Values[l_strID] = l_objControl.Groups[1].Value == "span" ? WebUtility.HtmlDecode(l_objControl.Groups[3].Value)
					: l_objAttributes.ContainsKey("value") ? l_objAttributes["value"] : "";
				Dictionary<string, object> l_objRules = new Dictionary<string, object>();
				foreach (string l_strRule in new string[] { "bind", "req", "fmt", "min", "label" })
				{
					if (l_objAttributes.ContainsKey("data-" + l_strRule)) l_objRules[l_strRule] = l_objAttributes["data-" + l_strRule];
				}
				// A control with none of the five rule attributes leaves Rules as it was.
				if (l_objRules.Count > 0) p_objWindow.Rules[l_strID] = l_objRules;
			}
		}

		/// <summary>
		/// Raises the rule with the window's values (and p_objValues typed over them), and
		/// applies the answer's regions and values to the window.
		/// </summary>
		public Dictionary<string, object> Raise(Window p_objWindow, string p_strRule, string p_strSource, object[] p_objArgs, params object[] p_objValues)
		{
			// p_objValues holds id/value pairs, so its length must be even.
			for (int i = 0; i < p_objValues.Length; i += 2)
			{
				p_objWindow.Values[(string)p_objValues[i]] = p_objValues[i + 1];
			}
			string l_strBody = _Json.Serialize(new Dictionary<string, object> { { "rule", p_strRule }, { "source", p_strSource },
				{ "args", p_objArgs ?? new object[0] }, { "values", p_objWindow.Values }, { "rules", p_objWindow.Rules } });
			HttpRequestMessage l_objRequest = new HttpRequestMessage(HttpMethod.Post, _Site.BaseUrl + p_objWindow.Url);
			l_objRequest.Headers.Add("X-Wx-Event", "1");
			l_objRequest.Content = new StringContent(l_strBody, Encoding.UTF8, "text/plain");
			HttpResponseMessage l_objResponse = _Client.SendAsync(l_objRequest).Result;
			l_objResponse.EnsureSuccessStatusCode();
			Dictionary<string, object> l_objAnswer = _Json.Deserialize<Dictionary<string, object>>(l_objResponse.Content.ReadAsStringAsync().Result);
			// Regions are read before the answer's values, so a value the answer sends wins over
			// one parsed from region HTML.
			foreach (Dictionary<string, object> l_objRegion in (System.Collections.ArrayList)l_objAnswer["regions"])
			{
				ReadControls(p_objWindow, (string)l_objRegion["html"]);
			}
			foreach (KeyValuePair<string, object> l_objValue in (Dictionary<string, object>)l_objAnswer["values"])
			{
				p_objWindow.Values[l_objValue.Key] = l_objValue.Value;
			}
			return l_objAnswer;
		}

		/// <summary>
		/// Returns the HTML of the first region with that id, or null if none matches.
		/// </summary>
		public static string Region(Dictionary<string, object> p_objAnswer, string p_strID)
		{
			foreach (Dictionary<string, object> l_objRegion in (System.Collections.ArrayList)p_objAnswer["regions"])
			{
				if ((string)l_objRegion["id"] == p_strID) return (string)l_objRegion["html"];
			}
			return null;
		}

		/// <summary>
		/// Returns the first command whose Cmd field matches, or null.
		/// </summary>
		public static Dictionary<string, object> Command(Dictionary<string, object> p_objAnswer, string p_strCmd)
		{
			foreach (Dictionary<string, object> l_objCommand in (System.Collections.ArrayList)p_objAnswer["commands"])
			{
				if ((string)l_objCommand["Cmd"] == p_strCmd) return l_objCommand;
			}
			return null;
		}
	}
}
