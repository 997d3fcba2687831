/*
 * Data holder for one script function parameter: its name, type text, description and default
 * value, all strings.
 */
using System;

namespace ElveRo.PG5.SymbolManager
{
    [Serializable()]
    public class ParamClass
    {
        private string m_Name = "";
        /// <summary>
        /// Arguments go in the order name, type, description, value, which differs from the order
        /// of the fields below.
        /// </summary>
        public ParamClass(string p_sName, string p_type,string p_sDesc, string p_sValue)
        {
            this.m_Name = p_sName;
            this.m_Type = p_type;
            this.m_sDescription = p_sDesc;
            this.m_sDefaultValue = p_sValue;
        }

        public ParamClass()
        {
        }

        private string m_sDescription = "";
        [System.Xml.Serialization.XmlElement("Name")]
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        [System.Xml.Serialization.XmlElement("Description")]
        public string Description
        {
            get { return m_sDescription; }
            set { m_sDescription = value; }
        }

        /// <summary>
        /// CodeClass saves this in a Value element, whatever name this attribute gives it;
        /// CreateCode does not use it.
        /// </summary>
        private string m_sDefaultValue = "";
        [System.Xml.Serialization.XmlElement("DefaultValue")]
        public string Value
        {
            get { return m_sDefaultValue; }
            set { m_sDefaultValue = value; }
        }

        /// <summary>
        /// Defaults to int when the parameterless constructor is used; CreateCode writes this text
        /// directly as the parameter's C# type.
        /// </summary>
        private string m_Type = "int"; 
        [System.Xml.Serialization.XmlElement("Type")]
        public string TypeOf
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

    }
}
