/*
 * Describes one macro as an XML-serializable object. Each public property maps to a named element,
 * the Action and Column enums are written by member name, and Filter nests a ViewFilter under a
 * Where element.
 */
namespace ElveRo.PG5.SymbolManager
{
    using System;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    public class MacroClass
    {
        private string m_sName;
        [XmlElement("MacroName")]
        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        private bool m_bSelected = false;
        [XmlElement("Selected")]
        public bool Selected
        {
            get { return m_bSelected; }
            set { m_bSelected = value; }
        }

        /// <summary>
        /// The count sits behind methods and a private field, so XmlSerializer never writes it. It
        /// starts at -1 on every new or deserialized instance.
        /// </summary>
        public void SetCount(int iCount)
        {
            m_iCount = iCount;
        }
        public int GetCount()
        {
            return m_iCount;
        }


        private int m_iCount = -1;
        
        private string m_sDescription;
        [XmlElement("Description")]
        public string Description
        {
            get { return m_sDescription; }
            set { m_sDescription = value; }
        }

        public enum Actions
        {
            Set,
            Clear,
            SetIncrement,
            Replace
        }
        private Actions m_Action = Actions.Set;
        [XmlElement("Action")]
        public Actions Action
        {
            get { return m_Action; }
            set { m_Action = value; }
        }

        private ViewFilter m_Filter;
        [XmlElement("Where")]
        public ViewFilter Filter
        {
            get { return m_Filter; }
            set { m_Filter = value; }
        }

        public enum Columns
        {
            Expression = 0,
            Name = 1,
            Comment = 2,
            Tag = 3,
            Address = 4,
            Value = 5
        }
        /// <summary>
        /// Zero is Expression, so a new macro targets that column until Column is set.
        /// </summary>
        private Columns m_Column = 0;
        [XmlElement("Column")]
        public Columns Column
        {
            get { return m_Column; }
            set { m_Column = value; }
        }

        private string m_sParameter;
        [XmlElement("Parameters")]
        public string Parameters
        {
            get { return m_sParameter; }
            set { m_sParameter = value; }
        }

        /// <summary>
        /// Starts empty rather than null, so Sets has a value when the element is absent from the
        /// XML.
        /// </summary>
        private string m_sSets = string.Empty;
        [XmlElement("Sets")]
        public string Sets
        {
            get { return m_sSets; }
            set { m_sSets = value; }
        }
    }
}
