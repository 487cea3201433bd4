/*
 * Static extension helpers for XML load and save through XmlSerializer, process-wide unique ids
 * for ints and for names ending in '_'-separated numbers, first or last substring replacement,
 * string-to-stream and file output, bulk toggling of GameObjects and components, matrix and
 * quaternion math, and tube mesh generation. The three loaders share one pattern: missing input
 * yields a fresh T, while a parse failure is logged and yields default(T). The three serializers
 * share another: namespace declarations are suppressed and, on request, members carrying
 * XmlCommentAttribute are written as XML comments after the root element. CreateFromPoints builds
 * a circular section and one matrix per path point, then hands both to ExtrudeMesh, which fills
 * the Mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Text;
using UnityEngine;

using System.Xml.Serialization;
using System.Reflection;

public static class UtilsExt
{
	#region Load/Save
	/// <summary>
	/// Shared counter for the int overload of SetUnique. It starts at -1, so the first id handed
	/// out is 0, and it lives for the whole process.
	/// </summary>
	private static int ID_GEN = -1;
	/// <summary>
	/// Separate counter for the string overload of SetUnique, also starting at -1, so the first
	/// suffix is 0.
	/// </summary>
	private static int STR_ID_GEN = -1;

	/// <summary>
	/// Attempts to load a System.Serializable object from an xml file at a specified path
	/// </summary>
	public static T LoadFromXMLFile< T > (string path) where T : new() {
		// A missing file is not an error: the caller gets a freshly constructed T, not default(T).
		// Only a read or parse failure returns default, which is null for reference types.
		if (File.Exists (path)) {
			try {
				XmlReaderSettings readerSettings = new XmlReaderSettings ();
				readerSettings.IgnoreComments = true;
				// The instance is built only to get the runtime type for the serializer.
				T a = new T ();
				XmlSerializer xmlSer = new XmlSerializer (a.GetType ());
				// The reader is disposed before the method returns, so the file handle is released
				// even though the return sits inside the using.
				using (XmlReader reader = XmlReader.Create (path, readerSettings)) {
					return ( T )xmlSer.Deserialize (reader);
				}	           
			} catch (Exception e) {
				Debug.LogError (e);
				return default(T);
			}
		}
		return new T ();
	}

	/// <summary>
	/// Attempts to load a System.Serializable object from a string
	/// </summary>
	public static T LoadFromXMLString< T > (string txt) where T : new() {
		// Null text yields a new T. An empty string reaches XmlReader, which throws, so it is
		// caught and yields default(T).
		if (txt != null) {
			try {
				XmlReaderSettings readerSettings = new XmlReaderSettings ();
				readerSettings.IgnoreComments = true;
				T a = new T ();
				XmlSerializer xmlSer = new XmlSerializer (a.GetType ());
				using (StringReader sr = new StringReader (txt)) {
					using (XmlReader reader = XmlReader.Create (sr, readerSettings)) {
						return ( T )xmlSer.Deserialize (reader);
					}
				} 
			} catch (Exception E) {
				// Unlike the file and document loaders, this path logs only the message at normal
				// level, not the full exception as an error.
				Debug.Log (E.Message);
				return default(T);
			}
		}
		return new T ();
	}

	/// <summary>
	/// Load an instance of class from xml doc
	/// </summary>
	public static T LoadFromXMLDocument<T> (XmlDocument doc) where T : new() {
		if (doc != null) {
			try {
				T inst = new T ();
				XmlSerializer ser = new XmlSerializer (inst.GetType ());
				// The reader starts at the root element, so comments after the root, such as those
				// written by the serializers below, are not seen by Deserialize.
				using (XmlReader reader = new XmlNodeReader (doc.DocumentElement)) {
					return (T)ser.Deserialize (reader);
				}
			} catch (Exception E) {
				Debug.LogError (E);
				return default (T);
			}
		}
		return new T ();
	}
    	
	/// <summary>
	/// Attempts to serialize a System.Serializable object to a string
	/// </summary>
	public static string SerializeToXMLString<T>(this T obj, bool specialComments = false) {
		// This stays empty only if an exception escapes, in which case nothing is returned anyway.
		string theString = string.Empty;

		// The serializer is built for the runtime type, not T, so a derived object passed through
		// a base-typed variable serializes with all of its own members.
		Type objClass = obj.GetType ();
		XmlSerializer xmlSer = new XmlSerializer (objClass);
		XmlWriterSettings settings = new XmlWriterSettings ();
		settings.Encoding = Encoding.UTF8;
		settings.Indent = true;
		settings.IndentChars = "\t";
		settings.NewLineChars = Environment.NewLine;
		settings.ConformanceLevel = ConformanceLevel.Document;

		// The writer is disposed before sw.ToString is read, which flushes any buffered output
		// into the string.
		using (TextWriter sw = new StringWriterExtended (Encoding.UTF8)) {
			using (XmlWriter writer = XmlWriter.Create (sw, settings)) {
				XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces ();
				// Mapping the empty prefix to the empty namespace stops XmlSerializer from adding
				// its default xsi and xsd declarations to the root element.
				namespaces.Add (string.Empty, string.Empty);
				xmlSer.Serialize (writer, obj, namespaces);
				// Serialize has already closed the root element at this point. Comments are
				// therefore appended after it, which ConformanceLevel.Document permits.
				if (specialComments) {
					// FIELDS
					IEnumerable<FieldInfo> fields = from fieldInfo in new List<FieldInfo> (objClass.GetFields ()) where fieldInfo.IsDefined (XmlCommentAttribute.type, true) select fieldInfo;
					// Only public fields are scanned here, since GetFields without flags returns
					// public members.
					foreach (FieldInfo fieldInfo in fields) {
						String tags = string.Empty;
						// For element fields the tag is the element name plus ": ". If ElementName
						// was left unset in the attribute, the tag is just ": ".
						if (fieldInfo.IsDefined (typeof(XmlElementAttribute), true))
							tags = ((XmlElementAttribute)(fieldInfo.GetCustomAttributes (typeof(XmlElementAttribute), true)) [0]).ElementName + ": ";
						else if (fieldInfo.IsDefined (typeof(XmlAttributeAttribute), true)) {
							// Attribute fields are tagged as owner@attribute, where owner comes
							// from the declaring type's XmlElement or XmlRoot attribute. For
							// example, a field marked XmlAttribute("id") in a type marked
							// XmlRoot("Item"), with comment text "unique", yields <!--Item@id:
							// unique-->.
							String attributeName = ((XmlAttributeAttribute)(fieldInfo.GetCustomAttributes (typeof(XmlAttributeAttribute), true)) [0]).AttributeName;
							String elName = string.Empty;
							if (fieldInfo.DeclaringType.IsDefined (typeof(XmlElementAttribute), true))
								elName = ((XmlElementAttribute)(fieldInfo.DeclaringType.GetCustomAttributes (typeof(XmlElementAttribute), true)) [0]).ElementName;
							else if (fieldInfo.DeclaringType.IsDefined (typeof(XmlRootAttribute), true))
								elName = ((XmlRootAttribute)(fieldInfo.DeclaringType.GetCustomAttributes (typeof(XmlRootAttribute), true)) [0]).ElementName;
							// When the declaring type has neither attribute, elName stays empty
							// and the tag begins with "@".
							tags = elName + "@" + attributeName + ": ";
						}
						object[] fComments = fieldInfo.GetCustomAttributes (XmlCommentAttribute.type, true);
						// There might be more comments per field!
						foreach (object o in fComments) {
							// One XML comment is written per XmlCommentAttribute instance, in the
							// order reflection returns them.
							writer.WriteComment (tags + ((XmlCommentAttribute)o).Value);
						}

					}
					// PROPERTIES
					IEnumerable<PropertyInfo> proprties = from propInfo in new List<PropertyInfo> (objClass.GetProperties ()) where propInfo.IsDefined (XmlCommentAttribute.type, true) select propInfo;
					// Property tags differ from field tags: they use the CLR property name and
					// carry no ": " separator. A property named Speed marked XmlElement with
					// comment " m/s" yields <!--Element Speed m/s-->.
					foreach (PropertyInfo propInfo in proprties) {
						String tags = string.Empty;
						if (propInfo.IsDefined (typeof(XmlElementAttribute), true))
							tags = "Element " + propInfo.Name;
						else if (propInfo.IsDefined (typeof(XmlAttributeAttribute), true))
							tags = "Attribute " + propInfo.Name;
						// A commented property with neither XML attribute gets an empty tag, so
						// only the comment text is written.
						object[] fComments = propInfo.GetCustomAttributes (XmlCommentAttribute.type, true);
						// There might be more comments per field!
						foreach (object o in fComments) {
							writer.WriteComment (tags + ((XmlCommentAttribute)o).Value);
						}
					}
				}
			}								
			theString = sw.ToString ();
		}
		return theString;
	}
	/// <summary>
	/// Attempts to serialize a System.Serializable object to an xml file
	/// </summary>
	public static void SerializeToXMLFile<T>(this T obj, string path, bool specialComments = false) {
		// Same output as SerializeToXMLString, except it goes to a file and is encoded as UTF-8
		// without a byte order mark.
		Type objClass = obj.GetType ();
		XmlSerializer xmlSer = new XmlSerializer (objClass);
		XmlWriterSettings settings = new XmlWriterSettings ();
		settings.Encoding = new UTF8Encoding (false); // no BOM
		settings.Indent = true;
		settings.IndentChars = "\t";
		settings.NewLineChars = Environment.NewLine;
		settings.ConformanceLevel = ConformanceLevel.Document;
		// FileMode.Create overwrites any existing file. If serialization throws partway, the file
		// is left truncated or partial.
		using (FileStream fs = new FileStream (path, FileMode.Create)) {
			// The XmlWriter is disposed before the FileStream because its using block is nested
			// inside, so all buffered XML is flushed to the stream before the stream closes.
			using (XmlWriter writer = XmlWriter.Create (fs, settings)) {
				XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces ();
				namespaces.Add (string.Empty, string.Empty);
				xmlSer.Serialize (writer, obj, namespaces);
				// As in the string version, these comments follow the closed root element in the
				// file.
				if (specialComments) {
					// FIELDS
					IEnumerable<FieldInfo> fields = from fieldInfo in new List<FieldInfo> (objClass.GetFields ()) where fieldInfo.IsDefined (XmlCommentAttribute.type, true) select fieldInfo;
					foreach (FieldInfo fieldInfo in fields) {
						String tags = string.Empty;
						if (fieldInfo.IsDefined (typeof(XmlElementAttribute), true))
							tags = ((XmlElementAttribute)(fieldInfo.GetCustomAttributes (typeof(XmlElementAttribute), true)) [0]).ElementName + ": ";
						else if (fieldInfo.IsDefined (typeof(XmlAttributeAttribute), true)) {
							String attributeName = ((XmlAttributeAttribute)(fieldInfo.GetCustomAttributes (typeof(XmlAttributeAttribute), true)) [0]).AttributeName;
							String elName = string.Empty;
							if (fieldInfo.DeclaringType.IsDefined (typeof(XmlElementAttribute), true))
								elName = ((XmlElementAttribute)(fieldInfo.DeclaringType.GetCustomAttributes (typeof(XmlElementAttribute), true)) [0]).ElementName;
							else if (fieldInfo.DeclaringType.IsDefined (typeof(XmlRootAttribute), true))
								elName = ((XmlRootAttribute)(fieldInfo.DeclaringType.GetCustomAttributes (typeof(XmlRootAttribute), true)) [0]).ElementName;
							tags = elName + "@" + attributeName + ": ";
						}
						object[] fComments = fieldInfo.GetCustomAttributes (XmlCommentAttribute.type, true);
						// There might be more comments per field!
						foreach (object o in fComments) {
							writer.WriteComment (tags + ((XmlCommentAttribute)o).Value);
						}
					}
					// PROPERTIES
					IEnumerable<PropertyInfo> proprties = from propInfo in new List<PropertyInfo> (objClass.GetProperties ()) where propInfo.IsDefined (XmlCommentAttribute.type, true) select propInfo;
					foreach (PropertyInfo propInfo in proprties) {
						String tags = string.Empty;
						if (propInfo.IsDefined (typeof(XmlElementAttribute), true))
							tags = "Element " + propInfo.Name;
						else if (propInfo.IsDefined (typeof(XmlAttributeAttribute), true))
							tags = "Attribute " + propInfo.Name;
						object[] fComments = propInfo.GetCustomAttributes (XmlCommentAttribute.type, true);
						// There might be more comments per field!
						foreach (object o in fComments) {
							writer.WriteComment (tags + ((XmlCommentAttribute)o).Value);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Attempts to serialize a System.Serializable to an xml doc
	/// </summary>
	public static XmlDocument SerializeToXMLDocument<T> (this T obj, bool specialComments = false) {
		// The runtime type is used here too, so the document matches what the other two
		// serializers produce.
		Type objClass = obj.GetType();
		XmlSerializer xmlSer = new XmlSerializer (objClass);
		XmlDocument toRet = new XmlDocument ();
		// The navigator's writer appends nodes straight into the empty document. They are
		// committed when the writer is disposed at the end of this block, so toRet must only be
		// returned after that.
		using (XmlWriter writer = toRet.CreateNavigator ().AppendChild ()) {
				

			XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces ();
			namespaces.Add (string.Empty, string.Empty);
			xmlSer.Serialize (writer, obj, namespaces);
			// Comments are appended after the root element as document-level nodes.
			// LoadFromXMLDocument ignores them because it reads from DocumentElement.
			if (specialComments) {
				// FIELDS
				IEnumerable<FieldInfo> fields = from fieldInfo in new List<FieldInfo> (objClass.GetFields ()) where fieldInfo.IsDefined (XmlCommentAttribute.type, true) select fieldInfo;
				foreach (FieldInfo fieldInfo in fields) {
					String tags = string.Empty;
					if (fieldInfo.IsDefined (typeof(XmlElementAttribute), true))
						tags = ((XmlElementAttribute)(fieldInfo.GetCustomAttributes (typeof(XmlElementAttribute), true)) [0]).ElementName + ": ";
					else if (fieldInfo.IsDefined (typeof(XmlAttributeAttribute), true)) {
						String attributeName = ((XmlAttributeAttribute)(fieldInfo.GetCustomAttributes (typeof(XmlAttributeAttribute), true)) [0]).AttributeName;
						String elName = string.Empty;
						if (fieldInfo.DeclaringType.IsDefined (typeof(XmlElementAttribute), true))
							elName = ((XmlElementAttribute)(fieldInfo.DeclaringType.GetCustomAttributes (typeof(XmlElementAttribute), true)) [0]).ElementName;
						else if (fieldInfo.DeclaringType.IsDefined (typeof(XmlRootAttribute), true))
							elName = ((XmlRootAttribute)(fieldInfo.DeclaringType.GetCustomAttributes (typeof(XmlRootAttribute), true)) [0]).ElementName;
						tags = elName + "@" + attributeName + ": ";
					}
					object[] fComments = fieldInfo.GetCustomAttributes (XmlCommentAttribute.type, true);
					// There might be more comments per field!
					foreach (object o in fComments) {
						writer.WriteComment (tags + ((XmlCommentAttribute)o).Value);
					}
				}
				// PROPERTIES
				IEnumerable<PropertyInfo> proprties = from propInfo in new List<PropertyInfo> (objClass.GetProperties ()) where propInfo.IsDefined (XmlCommentAttribute.type, true) select propInfo;
				foreach (PropertyInfo propInfo in proprties) {
					String tags = string.Empty;
					if (propInfo.IsDefined (typeof(XmlElementAttribute), true))
						tags = "Element " + propInfo.Name;
					else if (propInfo.IsDefined (typeof(XmlAttributeAttribute), true))
						tags = "Attribute " + propInfo.Name;
					object[] fComments = propInfo.GetCustomAttributes (XmlCommentAttribute.type, true);
					// There might be more comments per field!
					foreach (object o in fComments) {
						writer.WriteComment (tags + ((XmlCommentAttribute)o).Value);
					}
				}
			}
		}
		// The document is complete here because the writer has already been disposed.
		return toRet;
	}
    #endregion

    #region GETSET
    /// <summary>
    /// Returns v if it exceeds every id issued so far and raises the counter to v. Otherwise it
    /// returns the next counter value. For example, from the start, 0 gives 0, then 0 gives 1, then
    /// 10 gives 10, then 5 gives 11.
    /// </summary>
    public static int SetUnique(this int v)
    {
        // The counter is bumped before the comparison, so each call consumes at least one id, even
        // when v itself is kept.
        ID_GEN++;
        if (v > ID_GEN)
            ID_GEN = v;
        else
            v = ID_GEN;
        return v;
    }

    /// <summary>
    /// With append true, the next counter value is added after an underscore, so "box" becomes
    /// "box_0" on the first call. With append false, the last '_'-separated segment is replaced by
    /// an id chosen like the int overload.
    /// </summary>
    public static string SetUnique(this string v, bool append = true)
    {
        STR_ID_GEN++;
        if (append == false)
        {
            int id = 0;
            // Split always yields at least one element, so the fallback below on an empty array is
            // never taken.
            string[] ss = v.Split('_');
            if (ss.Length < 1)
                id = STR_ID_GEN;
            else
            {
                // A positive trailing number larger than the counter is kept and becomes the new
                // counter. For example, "box_7" with the counter at 1 stays "box_7", and the
                // counter becomes 7.
                if (int.TryParse(ss[ss.Length - 1], out id))
                {
                    int sign = Math.Sign(id);
                    if (sign > 0)
                    {
                        if (id <= STR_ID_GEN)
                            id = STR_ID_GEN;
                        else
                            STR_ID_GEN = id;
                    }
                    else
                        id = STR_ID_GEN;
                }
                else
                    id = STR_ID_GEN;
            }

            v = string.Empty;
            // All segments except the last are rejoined with '_'. A name without any '_' therefore
            // keeps no text at all: "box" becomes just the id, such as "3".
            for (int n = 0; n <= ss.Length - 2; n++)
                v += ss[n].ToString() + "_";
            v += id;
        }
        else
            v += "_" + STR_ID_GEN;
        return v;
    }
    #endregion

    #region ReplaceFirstLast

    public static string ReplaceFirst(this string text, string search, string replace)
    {
        // IndexOf with an empty search returns 0, so an empty search prepends replace to the text.
        int pos = text.IndexOf(search);
        if (pos < 0)
        {
            return text;
        }
        // For example, ReplaceFirst("a.b.c", ".", "-") finds position 1 and returns "a-b.c".
        // ReplaceLast finds position 3 and returns "a.b-c".
        return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
    }

    public static string ReplaceLast(this string text, string search, string replace)
    {
        int pos = text.LastIndexOf(search);
        if (pos < 0)
        {
            return text;
        }
        return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
    }
    #endregion

    #region String
    public static Stream ToStream(this string str)
    {
        // The caller owns the returned stream and must dispose it.
        MemoryStream stream = new System.IO.MemoryStream();
        // The writer is left undisposed on purpose, because disposing it would also close the
        // stream being returned. Flush pushes the text into the stream instead.
        StreamWriter writer = new StreamWriter(stream);
        writer.Write(str);
        writer.Flush();
        // The position is rewound so a reader starts at the first byte rather than at the end of
        // the written text.
        stream.Position = 0;
        return stream;
    }

    public static void SaveToFile(this string str, string path)
    {
        // This constructor overwrites an existing file and writes UTF-8. The using block closes
        // the file even if Write throws.
        using (StreamWriter writer = new StreamWriter(path))
        {
            writer.Write(str);
        }
    }
    #endregion

    #region Go

    public static void SetActive(this IEnumerable<GameObject> l, bool active)
    {
        foreach (GameObject go in l)
            go.active = active;
    }

    public static void Foreach(this GameObject go, Action<GameObject> toDo, bool exceptGo = false)
    {
        if (!exceptGo)
            toDo(go);
        foreach (Transform child in go.transform)
            child.gameObject.Foreach(toDo);
    }
    #endregion

    #region Enabled

    /// <summary>
    /// Each behaviour's enabled flag follows the argument. With activateGOToo, the owning
    /// GameObject is also activated or deactivated, which stops all of its components, not only
    /// this one.
    /// </summary>
    public static void SetEnabled<T>(this IEnumerable<T> l, bool enabled, bool activateGOToo = false) where T : MonoBehaviour
    {
        foreach (MonoBehaviour behaviour in l)
        {
            behaviour.enabled = enabled;
            if (activateGOToo)
                behaviour.gameObject.active = enabled;
        }
    }

    public static void SetEnabled(this IEnumerable<Collider> l, bool enabled)
    {
        foreach (Collider collider in l)
            collider.enabled = enabled;
    }
    #endregion

    #region Matrix

    public static Quaternion GetRotation(this Matrix4x4 matrix)
    {
        // A trace at or below zero makes the square root below unstable. In that case the rotation
        // is rebuilt from the third column as forward and the second column as up.
        if (matrix.m00 + matrix.m11 + matrix.m22 <= 0.0f)
            return Quaternion.LookRotation(new Vector3(matrix.m02, matrix.m12, matrix.m22), new Vector3(matrix.m01, matrix.m11, matrix.m21));
        // Standard trace-based conversion. For the identity matrix, w = sqrt(4)/2 = 1 and x, y and
        // z are 0, giving the identity quaternion. The matrix is assumed to carry no scale, or the
        // result is off.
        float w = Mathf.Sqrt(1.0f + matrix.m00 + matrix.m11 + matrix.m22) / 2.0f;
        float w4 = (4.0f * w);
        float x = (matrix.m21 - matrix.m12) / w4;
        float y = (matrix.m02 - matrix.m20) / w4;
        float z = (matrix.m10 - matrix.m01) / w4;
        return new Quaternion(x, y, z, w);
    }

    /// <summary>
    /// The translation sits in the fourth column of a TRS matrix.
    /// </summary>
    public static Vector3 GetPosition(this Matrix4x4 matrix)
    {
        var x = matrix.m03;
        var y = matrix.m13;
        var z = matrix.m23;

        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Each axis scale is the length of the matching basis column. A negative scale comes back
    /// positive, because signs are lost in the squares.
    /// </summary>
    public static Vector3 GetScale(this Matrix4x4 m)
    {
        float scaleX = Mathf.Sqrt(m.m00 * m.m00 + m.m10 * m.m10 + m.m20 * m.m20);
        float scaleY = Mathf.Sqrt(m.m01 * m.m01 + m.m11 * m.m11 + m.m21 * m.m21);
        float scaleZ = Mathf.Sqrt(m.m02 * m.m02 + m.m12 * m.m12 + m.m22 * m.m22);
        return new Vector3(scaleX, scaleY, scaleZ);
    }

    /// <summary>
    /// Every one of the 16 elements is negated in place through the ref receiver, so the caller's
    /// matrix itself changes.
    /// </summary>
    public static void Negate(this ref Matrix4x4 m)
    {
        m.m00 = -m.m00;
        m.m10 = -m.m10;
        m.m20 = -m.m20;
        m.m03 = -m.m03;
        m.m01 = -m.m01;
        m.m11 = -m.m11;
        m.m21 = -m.m21;
        m.m13 = -m.m13;
        m.m02 = -m.m02;
        m.m12 = -m.m12;
        m.m22 = -m.m22;
        m.m23 = -m.m23;
        m.m30 = -m.m30;
        m.m31 = -m.m31;
        m.m32 = -m.m32;
        m.m33 = -m.m33;
    }
    #endregion

    #region Scale
    /// <summary>
    /// These overloads scale each component by f in place. They need a ref receiver because the
    /// vectors are structs.
    /// </summary>
    public static void Scale(this ref Vector4 v, float f) { v.Scale(new Vector4(f, f, f, f)); }
    public static void Scale(this ref Vector3 v, float f) { v.Scale(new Vector3(f, f, f)); }
    public static void Scale(this ref Vector2 v, float f) { v.Scale(new Vector2(f, f)); }
    #endregion

    #region Quaternions
    public static Quaternion GetNormalized(this Quaternion q)
    {
        // Near-zero quaternions cannot be normalized meaningfully, so anything with a magnitude of
        // 0.0001 or less becomes the identity instead.
        var length = q.GetMagnitude();
        if (length > 0.0001)
        {
            q.x /= length;
            q.y /= length;
            q.z /= length;
            q.w /= length;
        }
        else
            q = Quaternion.identity;
        return q;
    }

    public static float GetMagnitude(this Quaternion q)
    {
        return Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
    }

    /// <summary>
    /// For a unit quaternion the conjugate is its inverse rotation.
    /// </summary>
    public static Quaternion GetConjuged(this Quaternion q)
    {
        return new Quaternion(-q.x, -q.y, -q.z, q.w);
    }

    public static Vector3 AsVector3(this Quaternion q)
    {
        return new Vector3(q.x, q.y, q.z);
    }

    /// <summary>
    /// With asVector true, w is 0, which is the pure-quaternion form for rotating a point as q * p
    /// * q⁻¹. With false, w is 1.
    /// </summary>
    public static Quaternion AsQuaternion(this Vector3 p, bool asVector)
    {
        return new Quaternion(p.x, p.y, p.z, asVector ? 0.0f : 1.0f);
    }
    #endregion Quaternions
   
    #region Mesh
    /// <summary>
    /// Needs at least two points, because lLine[1] is read for the first direction. lineWidth is
    /// the tube radius, not its diameter.
    /// </summary>
    public static void CreateFromPoints(this Mesh mesh, IList<Vector3> lLine, float lineWidth, int sectionNbPoints = 3, bool invertFaces = true)
    {
        //create the circle to extrude
        Vector3[] baseVertice = new Vector3[sectionNbPoints + 1];
        // The section has sectionNbPoints + 1 vertices: the extra one repeats the first at angle 0
        // with u = 1, so the texture seam has separate UVs. With 3 points, the vertices sit at 0°,
        // 120° and 240°, plus the copy at 0°.
        Vector2[] baseUV = new Vector2[baseVertice.Length];
        float angle = Mathf.PI * 2.0f / sectionNbPoints;
        float currentAngle = 0.0f;
        for (int i = 0; i < sectionNbPoints; i++)
        {
            baseVertice[i] = Vector3.zero;
            baseVertice[i].x = Mathf.Cos(currentAngle) * lineWidth;
            baseVertice[i].y = Mathf.Sin(currentAngle) * lineWidth;
            // u runs 0, 1/n, ..., (n-1)/n around the ring. The closing copy gets 1.
            baseUV[i] = new Vector2(((float)i) / (sectionNbPoints), 0);
            currentAngle += angle;
        }
        baseVertice[sectionNbPoints] = Vector3.zero;
        baseVertice[sectionNbPoints].x = lineWidth;
        baseVertice[sectionNbPoints].y = 0;
        baseUV[sectionNbPoints] = Vector2.right;

        //create the extrusion
        Matrix4x4[] extrusionMatrix = new Matrix4x4[lLine.Count];
        // Carries the previous orientation forward so each bend can be eased relative to it.
        Quaternion quaternion = Quaternion.identity;
        for (int i = 0; i < lLine.Count; i++)
        {
            if (i == 0)
            {
                Vector3 dir = (lLine[1] - lLine[0]);
                // LookRotation with an up of Vector3.up degenerates when a segment points straight
                // up or down.
                Quaternion qt = Quaternion.LookRotation(dir, Vector3.up);
                quaternion = qt;
                extrusionMatrix[i] = Matrix4x4.TRS(lLine[0], qt, Vector3.one);
            }
            else if (i != lLine.Count - 1)
            {
                Vector3 dir = (lLine[i + 1] - lLine[i]);
                Quaternion qt = Quaternion.LookRotation(dir, Vector3.up);
                float deltaAngle = Quaternion.Angle(quaternion, qt);
                // A turn sharper than 20 degrees is cut to the halfway rotation, so the ring sits
                // between the two segment directions and the tube pinches less at the corner.
                if (deltaAngle > 20)
                {
                    qt = Quaternion.Slerp(quaternion, qt, 0.5f);
                }
                quaternion = qt;
                extrusionMatrix[i] = Matrix4x4.TRS(lLine[i], qt, Vector3.one);
            }
            else
            {
                // The path counts as closed when its last point is within about 0.03 units of the
                // first (squared distance under 0.001). The last ring then reuses the start
                // direction so the two ends line up.
                if ((lLine[lLine.Count - 1] - lLine[0]).sqrMagnitude < 0.001f)
                {
                    Vector3 dir = (lLine[1] - lLine[0]);
                    Quaternion qt = Quaternion.LookRotation(dir, Vector3.up);
                    extrusionMatrix[i] = Matrix4x4.TRS(lLine[i], qt, Vector3.one);
                }
                else
                    extrusionMatrix[i] = Matrix4x4.TRS(lLine[i], quaternion, Vector3.one);
            }
        }

        //Extrude to build the line
        ExtrudeMesh(mesh, baseVertice, baseUV, extrusionMatrix, invertFaces);
    }

    /// <summary>
    /// Sweeps the section through each matrix in turn and stitches neighbouring rings into quads.
    /// At least two matrices are needed, since V is divided by the segment count.
    /// </summary>
    public static void ExtrudeMesh(this Mesh mesh, Vector3[] inputVertices, Vector2[] inputUV, Matrix4x4[] extrusion, bool invertFaces)
    {
        int extrusionSteps = extrusion.Length;
        int extrusionPathCount = extrusionSteps - 1;
        int inputVerticesLength = inputVertices.Length;
        int totalVertexCount = inputVerticesLength * extrusionSteps;
        // Each section edge becomes one quad, which is two triangles or six indices. For 4 section
        // vertices and 5 matrices, that gives 20 vertices, 18 indices per segment and 72 indices
        // in total.
        int extrusionFaceNumber = (inputVertices.Length - 1) * 6;
        int totalFaceNumber = extrusionFaceNumber * extrusionPathCount;
        Vector3[] vertices = new Vector3[totalVertexCount];
        Vector2[] uv = new Vector2[vertices.Length];
        int[] triangles = new int[totalFaceNumber];

        int vertexIndex = 0;
        for (int i = 0; i < extrusionSteps; i++)
        {
            Matrix4x4 m = extrusion[i];
            // V runs from 0 at the first ring to 1 at the last, evenly by ring index and not by
            // distance along the path.
            float currentV = (float)i / extrusionPathCount;
            for (int j = 0; j < inputVerticesLength; j++)
            {
                vertices[vertexIndex] = m.MultiplyPoint(inputVertices[j]);
                uv[vertexIndex] = new Vector2(inputUV[j].x, currentV);
                vertexIndex++;
            }
        }

        for (int i = 0; i < extrusionPathCount; i++)
        {
            // Ring i occupies vertices i*len to i*len+len-1. The quad between ring i and ring i+1
            // at edge j uses vertices j and j+1 of both rings.
            int baseIndex = inputVertices.Length * i;
            int nextBaseIndex = inputVertices.Length * (i + 1);
            for (int j = 0; j < inputVertices.Length - 1; j++)
            {
                int index = i * extrusionFaceNumber + j * 6;
                triangles[index] = baseIndex + j;
                triangles[index + 1] = nextBaseIndex + j;
                triangles[index + 2] = baseIndex + j + 1;
                triangles[index + 3] = nextBaseIndex + j;
                triangles[index + 4] = nextBaseIndex + j + 1;
                triangles[index + 5] = baseIndex + j + 1;
            }
        }

        if (invertFaces)
        {
            // Swapping the first two indices of each triangle reverses its winding, which flips
            // which side faces outward and the direction RecalculateNormals will produce.
            for (int i = 0; i < triangles.Length / 3; i++)
            {
                int temp = triangles[i * 3 + 0];
                triangles[i * 3 + 0] = triangles[i * 3 + 1];
                triangles[i * 3 + 1] = temp;
            }
        }

        // Vertices and UVs are assigned before the triangles, so every index refers to an existing
        // vertex when SetTriangles validates it.
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.SetTriangles(triangles, 0);
        mesh.RecalculateNormals();
    }
    #endregion Mesh
}
