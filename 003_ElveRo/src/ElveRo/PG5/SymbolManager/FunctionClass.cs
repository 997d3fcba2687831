/*
 * Data holder for one script function: its name, display name, description, code body and
 * parameter list, with every string defaulting to empty.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace ElveRo.PG5.SymbolManager
{
    public class FunctionClass
    {
        /// <summary>
        /// Set and read only through SetChanged and IsChanged; none of the property setters touch
        /// it.
        /// </summary>
        private bool m_bChanged;

        public void SetChanged(bool bChanged)
        {
            this.m_bChanged = bChanged;
        }

        public bool IsChanged()
        {
            return this.m_bChanged;
        }

        private string m_sDisplayName = "";
        /// <summary>
        /// These attributes affect only XmlSerializer; CodeClass reads and writes its own element
        /// names by hand.
        /// </summary>
        [XmlElement("DisplayName")]
        public string DisplayName
        {
            get { return m_sDisplayName; }
            set { m_sDisplayName = value; }
        }

        private string m_sDescription = "";
        [XmlElement("Description")]
        public string Description
        {
            get { return m_sDescription; }
            set { m_sDescription = value; }
        }

        List<ParamClass> m_Params = new List<ParamClass>();
        public List<ParamClass> Params
        {
            get { return m_Params; }
            set { m_Params = value; }
        }

        private string m_sName = "";
        [XmlElement("Name")]
        public string Name{
            get { return m_sName; }
            set { m_sName = value; }
        }

        private string m_sCode = "";
        /// <summary>
        /// CodeClass.CreateCode pastes this unchanged into the generated method body, so it must be
        /// valid C# statements that assign ret.
        /// </summary>
        [XmlElement("Code")]
        public string CodeString
        {
            get {return m_sCode;}
            set { m_sCode = value;}
        }
    }

}
