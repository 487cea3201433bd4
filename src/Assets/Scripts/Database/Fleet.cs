/*
 * Root of the coverage database XML, read from a coveragezones element with name and version
 * attributes, a services list and satellite groups. Save writes the object as tab-indented UTF-8
 * with no namespace declarations. Load reads a file and LoadFromContent reads a string, and both
 * disable external resolution.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace CoverageDataManager.Core.Database
{
	[XmlRoot("coveragezones", Namespace="", IsNullable=false)]
	public class Fleet
	{
		#region Save and Load

		/// <summary>
		/// Saves the specified path.
		/// </summary>
		/// <param name="path">Path.</param>
		public void Save(string path)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(Fleet));
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			// Mapping the empty prefix to the empty namespace stops the serializer from adding xsi
			// and xsd declarations to the root.
			ns.Add("", "");

			// FileMode.Create replaces any existing file at the path.
			using (FileStream fileStream = new FileStream(path, FileMode.Create))
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = Encoding.UTF8;
				settings.Indent = true;
				settings.IndentChars = "\t";
				settings.NewLineChars = System.Environment.NewLine;
				settings.ConformanceLevel = ConformanceLevel.Document;
					
				using (XmlWriter writer = XmlWriter.Create(fileStream, settings))
				{
					xmlSerializer.Serialize(writer, this, ns);
				}
			}
		}
		
		/// <summary>
		/// Loads the specified path.
		/// </summary>
		/// <param name="path">Path.</param>
		public static Fleet Load(string path)
		{
			// A missing file gives an empty Fleet whose arrays are null, instead of an exception.
			if (File.Exists(path))
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(Fleet));
				using (StreamReader streamReader = new StreamReader(path))
				{
					XmlReaderSettings readerSettings = new XmlReaderSettings();
					// A null resolver stops the reader from fetching external resources that the
					// document references.
					readerSettings.XmlResolver = null;
					using (XmlReader xmlReader = XmlReader.Create(streamReader, readerSettings))
					{
						return xmlSerializer.Deserialize(xmlReader) as Fleet;
					}
				}
			}
			else
			{
				return new Fleet();
			}
		}


		public static Fleet LoadFromContent(string content)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(Fleet));
			StringReader reader = new StringReader(content);
			// A leading U+FEFF byte order mark in the string is skipped before parsing.
			if (reader.Peek() == 0xFEFF) reader.Read();
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			readerSettings.XmlResolver = null;
			using (XmlReader xmlReader = XmlReader.Create(reader, readerSettings))
			{

				return xmlSerializer.Deserialize(xmlReader) as Fleet;
			}

		}

		#endregion

		#region Fields

		[XmlAttribute("name")]
		public string Name;
		[XmlAttribute("version")]
		public string Version;

		[XmlArray("services")]
		[XmlArrayItem("service")]
		public Service[] Services;

		[XmlArray("satellites")]
		[XmlArrayItem("group")]
		public SatelliteCollection[] SatelliteGroups;

		#endregion

		#region Constructor
		public Fleet() {}

		#endregion

		#region Groups

		public class SatelliteCollection
		{
			[XmlAttribute("name")]
			public string Name;

			/// <summary>
			/// The satellites are repeated satellite elements directly inside the group, with no
			/// wrapper.
			/// </summary>
			[XmlElement("satellite")]
			public Satellite[] Satellites;
		}

		#endregion
	}
}
