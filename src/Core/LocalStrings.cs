using System;
using System.IO;
using System.Xml;

namespace Welririx.Core
{
	/// <summary>
	/// The strings of a class, read from Strings/[class name].xml in the site:
	/// &lt;Strings&gt;&lt;String id="..."&gt;text with {0} slots&lt;/String&gt;&lt;/Strings&gt;.
	/// </summary>
	public class LocalStrings
	{
		#region Result Codes
		public struct ResultCodes
		{
			public const long NOTFOUNDFile		= 1;
			public const long NOTFOUNDString	= 2;
			public const long INVALIDFile		= 3;
		}
		#endregion

		/// <summary>
		/// Loads the string p_strID of p_objOwner's class into p_strText, filling its slots with p_objArgs.
		/// </summary>
		public Result LoadLocalString(ref string p_strText, object p_objOwner, string p_strID, params object[] p_objArgs)
		{
			string l_strFile = ServerApplication.MapPath(Path.Combine("Strings", p_objOwner.GetType().Name + ".xml"));
			if (!File.Exists(l_strFile))
			{
				return new Result(this, ResultCodes.NOTFOUNDFile, ResultSeverity.Error, "Strings file not found: " + l_strFile);
			}
			try
			{
				XmlDocument l_objDocument = new XmlDocument();
				l_objDocument.Load(l_strFile);
				foreach (XmlElement l_objString in l_objDocument.DocumentElement.SelectNodes("String"))
				{
					if (l_objString.GetAttribute("id") == p_strID)
					{
						p_strText = p_objArgs != null && p_objArgs.Length > 0
							? string.Format(l_objString.InnerText, p_objArgs) : l_objString.InnerText;
						return Result.Success;
					}
				}
				return new Result(this, ResultCodes.NOTFOUNDString, ResultSeverity.Error, "String " + p_strID + " not found in " + l_strFile);
			}
			catch (XmlException l_objException)
			{
				return new Result(this, ResultCodes.INVALIDFile, ResultSeverity.Error, "Strings file is not valid XML: " + l_strFile, l_objException);
			}
		}
	}
}
