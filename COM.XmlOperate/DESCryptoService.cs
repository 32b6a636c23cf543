using HSUCF.WPF.Core;
using System;
using System.IO;
using System.Xml;

namespace COM.XmlOperate
{
    /// <summary>
    /// Loads the client's XML configuration files.
    /// </summary>
    public class DESCryptoService
    {
        /// <summary>
        /// The document at that path, relative to the working folder, or null when the file is
        /// missing or not well formed. The file is opened rather than looked up, so a path with
        /// backslashes also works where MONO_IOMAP maps it.
        /// </summary>
        public static XmlDocument GetDocument(string path)
        {
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(stream);
                    return doc;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is XmlException)
            {
                UcfContext.LogError(ex.ToString());
                return null;
            }
        }
    }
}
