namespace Norsarix
{
    /// <summary>
    /// One named element written through an xmlWriter as an opening and a closing tag. The indent
    /// step and the two layout flags belong to a hand-laid-out file; the writer indents by itself,
    /// so they are not read.
    /// </summary>
    public class xmlElement
    {
        private string _strName;
        private bool _bOpened;

        public xmlElement(string strName)
        {
            _strName = strName;
        }

        /// <summary>
        /// Writes the opening tag. While the element is open, writing it again adds nothing, so
        /// all that follows stays inside one element.
        /// </summary>
        public void write(xmlWriter writer, int nIndentStep, bool bInline, bool bNewLine)
        {
            if (_bOpened) return;
            writer.getWriter().WriteStartElement(_strName);
            _bOpened = true;
        }

        /// <summary>
        /// Closes the element, opening it first when it was never written, so it comes out empty.
        /// </summary>
        public void writeClosingTag(xmlWriter writer, int nIndentStep, bool bInline, bool bNewLine)
        {
            write(writer, nIndentStep, bInline, bNewLine);
            writer.getWriter().WriteEndElement();
            _bOpened = false;
        }
    }
}
