using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Welririx.Core.Configuration
{
	/// <summary>
	/// A volume unit of the units file: its id and how many cubic feet one unit holds.
	/// </summary>
	public class VolumeUnit
	{
		public string ID;
		public double Factor;
	}

	public static class UnitOfMeasure
	{
		/// <summary>
		/// Converts p_dblValue from one volume unit into another. An unknown unit (null)
		/// leaves the value as it is.
		/// </summary>
		public static double Convert(double p_dblValue, VolumeUnit p_objFrom, VolumeUnit p_objTo)
		{
			if (p_objFrom == null || p_objTo == null || p_objTo.Factor == 0)
			{
				return p_dblValue;
			}
			return p_dblValue * p_objFrom.Factor / p_objTo.Factor;
		}
	}

	/// <summary>
	/// The units file of the site, UnitsOfMeasure.xml: a UnitOfMeasurement node of
	/// &lt;Unit id="Cubic Feet" factor="1"/&gt; rows.
	/// </summary>
	public class UnitsOfMeasureConfig
	{
		#region Result Codes
		public struct ResultCodes
		{
			public const long NOTFOUNDFile					= 47000;
			public const long INVALIDNodeUnitOFMeasurement	= 47001;
			public const long INVALIDXml					= 2013997;
		}
		#endregion

		public const string FileName = "UnitsOfMeasure.xml";

		/// <summary>
		/// Reads the volume units of the units file.
		/// </summary>
		public Result LoadVolumeUnits(out List<VolumeUnit> p_objUnits)
		{
			p_objUnits = new List<VolumeUnit>();
			string l_strFile = ServerApplication.MapPath(FileName);
			if (!File.Exists(l_strFile))
			{
				return new Result(this, ResultCodes.NOTFOUNDFile, ResultSeverity.Error, "Units of measure file not found: " + l_strFile);
			}
			XmlDocument l_objDocument = new XmlDocument();
			try
			{
				l_objDocument.Load(l_strFile);
			}
			catch (XmlException l_objException)
			{
				return new Result(this, ResultCodes.INVALIDXml, ResultSeverity.Error, "Units of measure file is not valid XML.", l_objException);
			}
			XmlNode l_objNode = l_objDocument.SelectSingleNode("//UnitOfMeasurement");
			if (l_objNode == null)
			{
				return new Result(this, ResultCodes.INVALIDNodeUnitOFMeasurement, ResultSeverity.Error, "No UnitOfMeasurement node in the units of measure file.");
			}
			foreach (XmlElement l_objUnit in l_objNode.SelectNodes("Unit"))
			{
				VolumeUnit l_objVolumeUnit = new VolumeUnit();
				l_objVolumeUnit.ID = l_objUnit.GetAttribute("id");
				l_objVolumeUnit.Factor = double.Parse(l_objUnit.GetAttribute("factor"), CultureInfo.InvariantCulture);
				p_objUnits.Add(l_objVolumeUnit);
			}
			return Result.Success;
		}

		/// <summary>
		/// The volume unit of that id; null when the file or the unit is missing.
		/// </summary>
		public VolumeUnit GetVolumeUnit(string p_strUnit)
		{
			List<VolumeUnit> l_objUnits;
			LoadVolumeUnits(out l_objUnits);
			return l_objUnits.Find(delegate(VolumeUnit p_objUnit) { return p_objUnit.ID == p_strUnit; });
		}
	}
}
