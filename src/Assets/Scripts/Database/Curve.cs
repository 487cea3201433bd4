/*
 * XML mapping of one curve: a gain attribute kept as text and a color element with four byte
 * channel attributes.
 */
using System.Xml.Serialization;

namespace CoverageDataManager.Core.Database
{
	public class Curve
	{
		
		[XmlAttribute("gain")]
		public string Gain { get; set; }
		[XmlElement("color")]
		public CurveColor Color { get; set; }
		public class CurveColor
		{
			#region Constructor

			/// <summary>
			/// Channels missing from the XML stay 255, so an empty color element gives opaque
			/// white.
			/// </summary>
			public CurveColor()
			{
				Red = 255;
				Green = 255;
				Blue = 255;
				Alpha = 255;
			}

			#endregion
			#region Properties

			[XmlAttribute("red")]
			public byte Red { get; set; }
			[XmlAttribute("green")]
			public byte Green { get; set; }
			[XmlAttribute("blue")]
			public byte Blue { get; set; }
			[XmlAttribute("alpha")]
			public byte Alpha { get; set; }

			#endregion
		}
	}
}
