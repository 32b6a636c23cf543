using System.Xml;

namespace COM.XmlOperate
{
    /// <summary>
    /// Display texts of the client, kept in Config/sys/MainDisplay.xml as Text elements with Key
    /// and Value attributes under the node of each window.
    /// </summary>
    public class XMLForTxtHelper
    {
        private const string txtPath = @"Config/sys/MainDisplay.xml";

        private static XmlDocument doc = null;

        /// <summary>
        /// The text named key under the node at xpath, empty when there is none.
        /// </summary>
        public static string GetMainContent(string xpath, string key)
        {
            if (doc == null)
            {
                doc = DESCryptoService.GetDocument(txtPath);
            }
            XmlNode parent = doc == null ? null : doc.SelectSingleNode(xpath);
            if (parent != null)
            {
                foreach (XmlElement text in parent.SelectNodes("Text"))
                {
                    if (text.GetAttribute("Key") == key)
                    {
                        return text.GetAttribute("Value");
                    }
                }
            }
            return string.Empty;
        }
    }
}
