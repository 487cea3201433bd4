using System;

/// <summary>
/// A comment that UtilsExt's serializers write beside the field or property (with specialComments).
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public class XmlCommentAttribute : Attribute
{
	public static readonly Type type = typeof(XmlCommentAttribute);

	public string Value { get; set; }

	public XmlCommentAttribute(string value)
	{
		Value = value;
	}
}
