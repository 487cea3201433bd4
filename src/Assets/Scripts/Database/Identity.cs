/*
 * XML mapping of a satellite's descriptive block: title, subtitle, orbit and description elements,
 * plus characteristics made of titled sections holding label and value pairs.
 */
using System.Xml.Serialization;

namespace CoverageDataManager.Core.Database
{
	public class Identity
	{
		#region Constructor
		public Identity() { }

		#endregion
		#region Properties
		
		[XmlElement("title")]
		public string Title { get; set; }
		[XmlElement("subtitle")]
		public string Subtitle { get; set; }
		[XmlElement("orbit")]
		public string OrbitalPosition { get; set; }
		[XmlElement("description")]
		public string Description { get; set; }

		/// <summary>
		/// The wrapper is characteristics, each item is a sections element, and each label and
		/// value pair inside it is a section element.
		/// </summary>
		[XmlArray("characteristics")]
		[XmlArrayItem("sections")]
		public AttributeCollection[] Characteristics { get; set; }

		#endregion

		#region Groups

		public class AttributeCollection
		{
			#region Constructor

			public AttributeCollection() {}
			#endregion

			#region Properties

			[XmlAttribute("title")]
			public string Title { get; set; }
			[XmlElement("section")]
			public Attribute[] Attributes { get; set; }

			#endregion
		}
		#endregion

		#region Attributes
		/// <summary>
		/// Inside Identity, the short name Attribute refers to this nested class, not
		/// System.Attribute.
		/// </summary>
		public class Attribute
		{
			#region Constructor

			public Attribute() {}

			#endregion
			#region Properties

			[XmlAttribute("label")]
			public string Label { get; set; }
			[XmlAttribute("value")]
			public string Value { get; set; }

			#endregion
		}
		
		#endregion
	}
}
