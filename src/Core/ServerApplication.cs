using System;
using System.IO;
using System.Web;

using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Configuration;

namespace Welririx.Core
{
	/// <summary>
	/// The application's services: components by moniker, local strings and configuration.
	/// </summary>
	public static class ServerApplication
	{
		#region Member Variables
		private static string _RootPath;
		private static readonly LocalStrings _Strings = new LocalStrings();
		private static readonly SystemConfig _SysConfig = new SystemConfig();
		private static readonly UnitsOfMeasureConfig _UnitsOfMeasureConfig = new UnitsOfMeasureConfig();
		#endregion

		#region Properties
		/// <summary>
		/// The folder of the site (web/), where the strings and units files live. Outside a
		/// site it is the folder of the running program unless set.
		/// </summary>
		public static string RootPath
		{
			get
			{
				if (_RootPath == null)
				{
					_RootPath = HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
				}
				return _RootPath;
			}
			set { _RootPath = value; }
		}

		public static LocalStrings Strings
		{
			get { return _Strings; }
		}

		public static SystemConfig SysConfig
		{
			get { return _SysConfig; }
		}

		public static UnitsOfMeasureConfig UnitsOfMeasureConfig
		{
			get { return _UnitsOfMeasureConfig; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Finds the class of that full name in the loaded assemblies; null when there is none.
		/// </summary>
		public static Type FindType(string p_strMoniker)
		{
			foreach (System.Reflection.Assembly l_objAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type l_objType = l_objAssembly.GetType(p_strMoniker, false);
				if (l_objType != null)
				{
					return l_objType;
				}
			}
			return null;
		}

		/// <summary>
		/// Creates the component named by the moniker for the user; null for an unknown moniker.
		/// </summary>
		public static object NewComponent(string p_strMoniker, User p_objUser)
		{
			Type l_objType = FindType(p_strMoniker);
			if (l_objType == null || l_objType.IsAbstract)
			{
				return null;
			}
			object l_objComponent = Activator.CreateInstance(l_objType);
			BusinessComponent l_objBusiness = l_objComponent as BusinessComponent;
			if (l_objBusiness != null)
			{
				l_objBusiness.User = p_objUser;
			}
			return l_objComponent;
		}

		public static object NewComponent(string p_strMoniker, object p_objParent, User p_objUser)
		{
			return NewComponent(p_strMoniker, p_objUser);
		}

		/// <summary>
		/// A path under the site's folder.
		/// </summary>
		public static string MapPath(string p_strRelative)
		{
			return Path.Combine(RootPath, p_strRelative);
		}
		#endregion
	}
}
