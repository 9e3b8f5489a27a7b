/*
 * Stream helpers for XML round-tripping through `XmlSerializer`, plus a lookup of the first
 * matching element's text in a loaded `XmlDocument`.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace InterOp.IO.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// A new serializer is built on every call. The optional overrides let the caller rename or
        /// remap members without changing the attributes on `T`.
        /// </summary>
        public static T Deserialize<T>(this Stream stream, XmlAttributeOverrides overrides = null) where T : class
        {
            var serializer = new XmlSerializer(typeof(T), overrides);
            // Malformed XML makes `XmlSerializer` throw, and `as T` gives null only when the
            // result is not a `T`.
            return serializer.Deserialize(stream) as T;
        }

        public static void Serialize<T>(this Stream stream, T obj, XmlAttributeOverrides overrides = null) where T : class
        {
            var serializer = new XmlSerializer(typeof(T), overrides);
            serializer.Serialize(stream, obj);
        }

        /// <summary>
        /// Only the first matching element in document order counts, and a tag that is absent
        /// yields an empty string rather than null.
        /// </summary>
        public static string GetValueFromXml(this XmlDocument document, string tagName)
        {
            var nodes = document.GetElementsByTagName(tagName);
            if (nodes != null && nodes.Count > 0) return nodes[0].InnerText;
            return string.Empty;
        }
    }
}
