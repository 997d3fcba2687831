/*
 * Holds a list of T in an ArrayList and persists it as XML, with a List root and one View element
 * per item. Views is the serializer's entry point: its getter copies the items into a new array,
 * and its setter replaces them. Save writes the current list to a file. Load reads a file into the
 * list passed to it, not into the instance it is called on.
 */
namespace ElveRo.PG5.SymbolManager
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;

    [XmlRoot("List")]
    public class TypeList<T>
    {
        private ArrayList m_Elements;

        public TypeList()
        {
            m_Elements = new ArrayList();
        }

        [XmlElement("View")]
        public T[] Views
        {
            get
            {
                T[] a = new T[m_Elements.Count];
                m_Elements.CopyTo(a); return a;
            }
            // A null array is ignored and leaves the items unchanged.
            set { if (value == null) return; T[] a = (T[])value; m_Elements.Clear(); foreach (T v in a) m_Elements.Add(v); }
        }

        public int AddItem(T item)
        {
            return m_Elements.Add(item);
        }

        public void RemoveItem(T item)
        {
            m_Elements.Remove(item);
        }

        public void Clear()
        {
            m_Elements.Clear();
        }

        public bool Contains(T item)
        {
            return m_Elements.Contains(item);
        }

        public int Count
        {
            get { return (m_Elements.Count); }
        }

        /// <summary>
        /// An index at or past Count returns default(T) instead of throwing. A negative index still
        /// reaches the ArrayList, which throws.
        /// </summary>
        public T Get(int index)
        {
            if (index < m_Elements.Count)
            {
                return ((T)m_Elements[index]);
            }

            return (default(T));
        }

        public bool Save(string filename)
        {
            bool bRes = false;
            // Errors while serializing are shown in a message box and return false, but a failure
            // to open the file is thrown to the caller.
            TextWriter fwrite = new StreamWriter(filename);
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(TypeList<T>));
                xs.Serialize(fwrite, this);
                bRes = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            fwrite.Close();

            return bRes;
        }

        public bool Load(TypeList<T> filterlist, string filename)
        {
            bool bRes = false;

            if (File.Exists(filename))
            {
                TextReader fread = new StreamReader(filename);

                XmlSerializer xs = new XmlSerializer(typeof(TypeList<T>));
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                TypeList<T> r = (TypeList<T>)xs.Deserialize(XmlReader.Create(fread, settings));
                // The target list takes over the deserialized item store. A missing file returns
                // false and changes nothing.
                filterlist.m_Elements = r.m_Elements;
                fread.Close();
                bRes = true;
            }
            return bRes;
        }

        public void InsertItem(int p, MacroClass mc)
        {
            m_Elements.Insert(p, mc);
        }
    }
}
