/*
 * Wraps an XmlDocument, parsed from a string or passed in, and turns the whole document or one
 * XPath-selected node back into XML text; a static helper escapes text for use as a node value.
 */
using System;
using System.Security;
using System.Xml;

namespace GardeTix
{
    /// <summary>
    /// e4x形式的xml文档对象
    /// </summary>
    public class EvnovexE4x
    {
        private XmlDocument Doc = null;
        public EvnovexE4x(string xml)
        {
            Doc = new XmlDocument();
            Doc.LoadXml(xml);
        }
        public EvnovexE4x(XmlDocument doc)
        {
            Doc = doc;
        }

        /// <summary>
        /// 转义为xml节点的文本值
        /// </summary>
        public static string ToXmlValue(string str)
        {
            return SecurityElement.Escape(str);
        }

        /// <summary>
        /// xpath选中节点的xml文本，xpath为null时是整个文档，isHeader为true时带xml声明
        /// </summary>
        public string ToStr(string xpath = null, bool isHeader = true)
        {
            // When the XPath selects nothing, the result is the declaration alone with isHeader
            // true, or null with isHeader false; the declaration is fixed text and always says
            // utf-8.
            XmlNode node = xpath == null ? Doc.DocumentElement : Doc.SelectSingleNode(xpath);
            string xml = node?.OuterXml;
            if (isHeader) xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + xml;
            return xml;
        }
    }
}
