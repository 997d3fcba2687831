/*
 * Holds a list of script function definitions, saves it to and loads it from an XML file, and
 * turns it into C# source. SaveFunctions builds a MacroCodes/Functions tree through CreateSubNode,
 * and LoadFunctions reads the same layout back, replacing the list. CreateCode wraps every
 * function as a public static int method of Script.UserScript, the type name PropertyScritpRunner
 * looks up after compilation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.CodeDom;

namespace ElveRo.PG5.SymbolManager
{
    public class CodeClass
    {
        /// <summary>
        /// Public and mutable; its order is the order of the methods in CreateCode and of the
        /// Function elements in the saved file.
        /// </summary>
        public List<FunctionClass> m_functions = new List<FunctionClass>();

        public void AddFunction(FunctionClass fc)
        {
            m_functions.Add(fc);
        }

        /// <summary>
        /// Load the function definition from xml.
        /// </summary>
        /// <param name="sFile"></param>
        internal void LoadFunctions(string sFile)
        {
            // A missing file is ignored and leaves the current list as it is.
            if (System.IO.File.Exists(sFile))
            {
                XmlDocument d = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                d.XmlResolver = null;
                
                using (StreamReader reader = new StreamReader(sFile, Encoding.UTF8))
                {
                    d.Load(reader);
                }

                // Cleared only after Load has parsed the file, so a parse exception leaves the
                // previous list intact.
                m_functions.Clear();

                // Expects a MacroCodes root with a Functions child; each child of Functions is
                // cast to XmlElement and read for its name attribute.
                XmlNode root = d["MacroCodes"];
                XmlNode functions = root["Functions"];
                foreach (XmlNode nf in functions.ChildNodes)
                {
                    FunctionClass fclass = new FunctionClass();
                    fclass.Name = ((XmlElement)nf).Attributes["name"].Value;
                    foreach (XmlNode node in nf)
                    {
                        // Unknown child elements are ignored, and a missing one leaves the
                        // FunctionClass default of an empty string.
                        switch (node.Name)
                        {
                            case "DisplayName":
                                fclass.DisplayName = node.InnerText; break;
                            case "Description":
                                fclass.Description = node.InnerText; break;
                            case "Parameters":
                                if (node.HasChildNodes == true)
                                {
                                    foreach (XmlNode np in node.ChildNodes)
                                    {
                                        ParamClass pClass = new ParamClass();
                                        pClass.Name = ((XmlElement)np).Attributes["name"].Value;
                                        foreach (XmlNode cp in np.ChildNodes)
                                        {
                                            switch (cp.Name)
                                            {
                                                case "TypeOf":
                                                    pClass.TypeOf = cp.InnerText;
                                                    break;
                                                case "Description":
                                                    pClass.Description = cp.InnerText;
                                                    break;
                                                case "Value":
                                                    pClass.Value = cp.InnerText;
                                                    break;
                                            }
                                        }
                                        fclass.Params.Add(pClass);
                                    }
                                }
                                break;
                            case "Code":
                                // InnerText returns plain text, mirroring the InnerText write in
                                // CreateSubNode, so the text round-trips unchanged.
                                fclass.CodeString = node.InnerText; break;
                        }
                    }

                    m_functions.Add(fclass);
                }

            }
        }

        /// <summary>
        /// Serializing the FunctionClasses to Xml.
        /// </summary>
        /// <param name="sFile"></param>
        internal void SaveFunctions(string sFile)
        {
            XmlDocument d = new XmlDocument();

            // An empty list writes nothing, so an existing file is neither overwritten nor
            // emptied.
            if (m_functions.Count > 0)
            {
                XmlNode rootNode = d.CreateNode(XmlNodeType.Element, "MacroCodes", "");
                d.AppendChild(rootNode);

                XmlNode functionsNode = CreateSubNode(rootNode, "Functions", "", "");
                foreach (FunctionClass fc in m_functions)
                {
                    XmlNode node = CreateSubNode(functionsNode, "Function", fc.Name, "");
                    CreateSubNode(node, "DisplayName", "", fc.DisplayName);
                    CreateSubNode(node, "Description", "", fc.Description);
                    CreateSubNode(node, "Code", "", fc.CodeString);
                    XmlNode pNode = CreateSubNode(node, "Parameters", "", "");
                    foreach(ParamClass p in fc.Params){
                        // node is reused for each Parameter element; the Function element's own
                        // children were already added above.
                        node = CreateSubNode(pNode, "Parameter", p.Name, "");
                        CreateSubNode(node, "TypeOf", "", p.TypeOf);
                        CreateSubNode(node, "Description", "", p.Description);
                        CreateSubNode(node, "Value", "", p.Value);
                    }
                }

                // For a file at a drive root such as D:\func.xml this gives D:\, which already
                // exists.
                string dirName = Path.GetDirectoryName(sFile);
                try
                {
                    if (Directory.Exists(dirName) == false)
                    {
                        Directory.CreateDirectory(dirName);
                    }
                    using (StreamWriter sw = new StreamWriter(sFile, false, Encoding.UTF8))
                    {
                        d.Save(sw);
                    }
                }
                catch (Exception ex)
                {
                    // Failures while creating the folder or writing the file are only shown to the
                    // user; the caller gets no exception.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Creates an element named title under p_node and returns it, setting the name attribute
        /// and the text only when those strings are non-empty. Both strings must be non-null,
        /// because Length is read on them.
        /// </summary>
        public XmlNode CreateSubNode(XmlNode p_node, String title, String p_nameattr, String p_value)
        {
            XmlNode resultNode = p_node.OwnerDocument.CreateElement(title);
            XmlElement elem = (XmlElement)resultNode;

            if (p_nameattr.Length > 0)
            {
                elem.SetAttribute("name", p_nameattr);
            }

            if (p_value.Length > 0)
            {
                // Written as text, so characters such as '<' or '&' are escaped by the document.
                resultNode.InnerText = p_value;
            }

            p_node.AppendChild(resultNode);
            return resultNode;
        }

        /// <summary>
        /// Create the source code for the script.
        /// </summary>
        /// <returns></returns>
        public string CreateCode()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("using System;\r\n");
            builder.Append("namespace Script\r\n{\r\n");
            builder.Append("public class UserScript\r\n{\r\n");

            // Example: Calc with one int parameter iStart and code "ret = iStart;" becomes "public
            // static int Calc(int iStart){", then "int ret = -1;", the code, "return ret;" and a
            // closing brace.
            for (int i = 0; i < m_functions.Count; i++)
            {
                FunctionClass fc = m_functions[i];
                builder.Append("public static int ");
                builder.AppendFormat("{0}(", fc.Name); //function name
                
                //Add parameter
                for (int j = 0; j < fc.Params.Count; j++)
                {
                    ParamClass p = fc.Params[j];
                    // TypeOf and Name are inserted verbatim, so they must be valid C# type and
                    // identifier text; parameters are joined by a bare comma, and Value is not
                    // used.
                    builder.AppendFormat("{0} {1}", p.TypeOf.ToString(), p.Name);
                    if (j < fc.Params.Count - 1)
                    {
                        builder.Append(",");
                    }
                }
                builder.Append("){\r\n");
                // A body that never assigns ret makes the method return -1.
                builder.Append("int ret = -1;\r\n");
                builder.Append(fc.CodeString);
                builder.Append("\r\nreturn ret;\r\n}\r\n");
            }

            builder.Append("\r\n}\r\n}");

            return builder.ToString();
        }


    }
}
