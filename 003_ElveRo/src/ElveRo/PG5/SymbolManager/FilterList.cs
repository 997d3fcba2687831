using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections;

namespace ElveRo.PG5.SymbolManager {
	/// <summary>
	/// Store the list of filters
	/// </summary>
	[XmlRoot("FilterList")]
	public class FilterList {
		//store list of filter.
		ArrayList m_Filters;
#region Constructor 
		/// <summary>
		/// Default constructor
		/// </summary>
		public FilterList() {
			m_Filters = new ArrayList();
		}
#endregion 
#region Properties
        
		/// <summary>
		/// Array of Views
		/// </summary>
		[XmlElement("View")]
		public ViewFilter[] Views {
			get {
				// Returns a copy, so changing the array does not change the list. XmlSerializer
				// reads this property to write one View element per filter.
				ViewFilter[] filter = new ViewFilter[m_Filters.Count];
                m_Filters.CopyTo(filter);
				return filter;
			}
			set {
				// A null array leaves the current contents unchanged.
				if (value == null) { 
					return;
				}
				ViewFilter[]	filter = (ViewFilter[]) value;
                // The setter replaces the whole contents. XmlSerializer fills the list through
                // this setter when it reads the file.
                m_Filters.Clear();
				foreach (ViewFilter i in filter)
				{
					m_Filters.Add(i);
				}
			}
		}
#endregion 
#region public methods 
		/// <summary>
		/// Add one more Filter Item into filter list 
		/// </summary>
		/// <param name="item">ViewFilter Item</param>
		/// <returns>Number of Filter Item in m_Filters list</returns>
		public int AddItem(ViewFilter item) {
			// ArrayList.Add returns the zero-based index of the new item, not the new count.
			return m_Filters.Add(item);
		}

		/// <summary>
		/// Remove filter item from m_Filters list
		/// </summary>
		/// <param name="item">ViewFilter item which is to be removed</param>
		public void RemoveItem(ViewFilter item) {
			// Removes only the first equal item. An item not in the list is ignored.
			m_Filters.Remove(item);
		}


		/// <summary>
		/// remove all filters item from the filter list
		/// </summary>
		public void Clear() {
			m_Filters.Clear();
		}

		/// <summary>
		/// Check the item is in filter list or not
		/// </summary>
		/// <param name="item">query filter item</param>
		/// <returns>True or False</returns>
		public bool Contains(ViewFilter item) {
			return m_Filters.Contains(item);
		}
		/// <summary>
		/// Return total number of item in the filter list
		/// </summary>
		public int Count {
			get {return m_Filters.Count;}
		}

		/// <summary>
		/// Return specified ViewFilter set into ViewFilter object
		/// </summary>
		/// <param name="index">index item into the list</param>
		/// <returns>ViewFilter Item</returns>
		public ViewFilter Get(int index) {
			// Only the upper bound is checked. A negative index makes ArrayList throw
			// ArgumentOutOfRangeException.
			if (index < m_Filters.Count) {
				return (ViewFilter)m_Filters[index];
			}
			return null;

		}
		/// <summary>
		/// Save Filter Set list into xml file
		/// </summary>
		/// <param name="filename">destination filename</param>
		/// <returns>return if operation is successfull or not</returns>
		public bool Save(string filename) {
			bool ret = false;
			TextWriter xmltextwriter = new StreamWriter(filename);
			try {
				// Only the public Views property becomes XML. The private m_Filters field is not
				// written directly.
				XmlSerializer serializer = new XmlSerializer(typeof(FilterList));
				if (serializer != null) {
					serializer.Serialize(xmltextwriter, this);
				}
				ret = true;
			}
			catch (Exception ex) {
				// Errors are shown to the user instead of thrown, and the method returns false.
				MessageBox.Show(ex.Message);
			}

			xmltextwriter.Close();
			return ret;
		}
		/// <summary>
		/// Load filter list object from xml file
		/// </summary>
		/// <param name="filterlist">FilterList object</param>
		/// <param name="filename">source filename</param>
		/// <returns>Number of element is set to list or not</returns>
		public bool Load(FilterList filterlist, string filename) {
			bool ret = false;
			if (File.Exists(filename)) {
				TextReader xmltextReader = new StreamReader(filename);
				XmlSerializer serializer = new XmlSerializer(typeof(FilterList));
				if (serializer != null) {
					FilterList list = (FilterList)serializer.Deserialize(xmltextReader);
					// The loaded items replace the target's list. If the file is missing, the
					// target is left unchanged.
					filterlist.m_Filters = list.m_Filters;
					ret = true;
				}
				xmltextReader.Close();
			}
			return ret;
		}
#endregion 

	}

 }
