/*
 * XML mapping of one satellite: a longitude attribute, informations and coverages elements, and an
 * offered list of serviceref entries.
 */
using System;
using System.Xml.Serialization;

namespace CoverageDataManager.Core.Database
{
	public class Satellite
	{
		#region Constructor
		public Satellite() { }

		#endregion
		#region Properties

		[XmlAttribute("longitude")]
		public float Longitude { get; set; }

		[XmlElement("informations")]
		public Identity Informations { get; set; }
		[XmlElement("coverages")]
		public Links Coverages { get; set; }

		[XmlArray("offered")]
		[XmlArrayItem("serviceref")]
		public AvailableService[] ServicesOffered { get; set; }

		public class AvailableService
		{
			#region Constructor
			public AvailableService() { }

			#endregion
			#region Properties
			
			/// <summary>
			/// The id attribute must be Guid text for deserialization to succeed.
			/// </summary>
			[XmlAttribute("id")]
			public Guid ID { get; set; }

			#endregion
		}

		#endregion
	}
}
