using System.Xml;

namespace Norsarix
{
    /// <summary>
    /// Writes one XML file through System.Xml's XmlWriter, which indents the file itself. Elements
    /// left open are closed by close.
    /// </summary>
    public class xmlWriter
    {
        private XmlWriter _writer;

        public xmlWriter()
        {
        }

        public void open(string strFileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Line breaks inside values are written as character references, so they read back
            // unchanged.
            settings.NewLineHandling = NewLineHandling.Entitize;
            _writer = XmlWriter.Create(strFileName, settings);
        }

        public void close()
        {
            _writer.Close();
        }

        internal XmlWriter getWriter()
        {
            return _writer;
        }
    }
}
