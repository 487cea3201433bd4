/*
 * XML mapping of one coverage zone: name, gxt and display attributes plus a curves list, while
 * IsOpened is kept out of the XML.
 */
using System.Xml.Serialization;

namespace CoverageDataManager.Core.Database
{
	public class Coverage
	{
		#region Fields

		#endregion
		#region Properties

		[XmlArray("curves")]
		[XmlArrayItem("curve")]
		public Curve[] Curves;

		[XmlAttribute("name")]
		public string Name { get; set; }
		[XmlAttribute("gxt")]
		public string GxtPath { get; set; }
		[XmlAttribute("display")]
		public string DisplayPath { get; set; }
		[XmlIgnore()]
		public bool IsOpened { get; set; }

		#endregion
		#region Constructor
		/// <summary>
		/// Strings start empty, so a missing attribute leaves an empty string rather than null.
		/// </summary>
		public Coverage () 
		{
			this.Name = string.Empty;
			this.GxtPath = string.Empty;
			this.DisplayPath = string.Empty;
			this.IsOpened = false;
		}

		#endregion
	}
}
