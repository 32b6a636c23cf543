// Stand-in for the framework's XML reader: only the members the client libraries call.
using System.Xml;

namespace HSUCF.Tools
{
    public class HSXmlReader
    {
        public XmlDocument Document { get; set; }

        public XmlNodeList GetXmlNodeList(string xpath)
        {
            return Document.SelectNodes(xpath);
        }
    }
}
