using System;
using System.Diagnostics;
using System.Xml;

namespace IrLibrary.PublicClass
{
    public static class IrPublicExpand
    {
        public static bool IsNullOrEmpty(this string text) => string.IsNullOrEmpty(text);

        public static void ToDebug(this string text, string prefix) => Trace.WriteLine(prefix + text);

        public static void ToDebug(this Exception exception, string prefix) => Trace.WriteLine(prefix + exception);

        /// <summary>
        /// The child element called name, or null.
        /// </summary>
        public static XmlNode GetNode(this XmlNode node, string name) => node?[name];

        /// <summary>
        /// The text of the child element called name, or def when there is none.
        /// </summary>
        public static string GetString(this XmlNode node, string name, string def) => node.GetNode(name)?.InnerText ?? def;

        /// <summary>
        /// Sets the text of the child element called name, adding the element when it is missing.
        /// </summary>
        public static void SetString(this XmlNode node, string name, string value)
        {
            var child = node.GetNode(name) ?? node.AppendChild(node.OwnerDocument.CreateElement(name));
            child.InnerText = value;
        }
    }

    public static class IrXmlReader
    {
        public static XmlDocument ReadXml(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            return document;
        }
    }
}
