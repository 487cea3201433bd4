using System.IO;
using System.Text;

/// <summary>
/// A StringWriter made with an Encoding, which it reports as its Encoding (an XmlWriter writes it in the declaration).
/// </summary>
public class StringWriterExtended : StringWriter
{
	private readonly Encoding mEncoding;

	public StringWriterExtended(Encoding encoding)
	{
		mEncoding = encoding;
	}

	public override Encoding Encoding
	{
		get { return mEncoding; }
	}
}
