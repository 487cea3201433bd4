/*
 * XML mapping of a service with name and Guid id attributes.
 */
using System;
using System.Xml.Serialization;

namespace CoverageDataManager.Core.Database
{
	public class Service
	{
		#region Constructor
		public Service()
		{
			this.Name = "ServiceName";
			// Each new instance gets a fresh Guid, which an id attribute overwrites on load.
			this.ID = Guid.NewGuid();
		}

		#endregion
		#region Properties
		
		[XmlAttribute("name")]
		public string Name { get; set; }
		[XmlAttribute("id")]
		public Guid ID { get; set; }

		#endregion
	}
}
