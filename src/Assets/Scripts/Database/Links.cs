/*
 * XML mapping of a satellite's zones, split into downlink and uplink lists whose zone items are
 * read as Coverage.
 */
using System.Xml.Serialization;

namespace CoverageDataManager.Core.Database
{
	public class Links
	{
		#region Constructor

		public Links() { }

		#endregion
		#region Properties

		[XmlArray("downlink")]
		[XmlArrayItem("zone")]
		public Coverage[] Down { get; set; }
		[XmlArray("uplink")]
		[XmlArrayItem("zone")]
		public Coverage[] Up { get; set; }

		#endregion
	}
}
