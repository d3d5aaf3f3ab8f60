using System.Xml.Linq;

namespace Norsarix
{
    /// <summary>
    /// Reads a whole XML file through System.Xml.
    /// </summary>
    public class xmlReader
    {
        public xmlReader()
        {
        }

        internal XElement load(string strFileName)
        {
            // Whitespace is kept, so a value of only spaces reads back whole.
            return XDocument.Load(strFileName, LoadOptions.PreserveWhitespace).Root;
        }
    }
}
