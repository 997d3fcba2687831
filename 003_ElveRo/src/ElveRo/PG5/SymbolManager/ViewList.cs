using System;
using System.IO;
using System.Collections;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace ElveRo.PG5.SymbolManager {
	/// <summary>
	/// Store the list of view settings
	/// </summary>
	[XmlRoot("ViewList")]
	public class ViewList {	
		//store list of ViewProperties
		ArrayList m_Settings;
		#region Constructor 
		public ViewList()
		{
			m_Settings = new ArrayList();
		}
		
		#endregion Constructor 

		#region Properties

		/// <summary>
		/// Array of view settings
		/// </summary>
		[XmlElement("View")]
		public ViewProperties[] Views {
			get {
				// Returns a copy, so changing the array does not change the list. XmlSerializer
				// reads this property to write one View element per setting.
				ViewProperties[] settings = new ViewProperties[m_Settings.Count];
				m_Settings.CopyTo(settings);
				return settings;
			}
			set {
				// A null array leaves the current settings unchanged.
				if (value == null) {
					return;
				}
				ViewProperties[] settings = value;
				m_Settings.Clear();
				foreach (ViewProperties i in settings)
				{
					m_Settings.Add(i);
				}
			}
		}

		#endregion Properties


		#region Public method 

		/// <summary>
		/// Add ViewProperties object into the list 
		/// </summary>
		/// <param name="item">ViewProperties object which is to be added into the list</param>
		/// <returns>No of item in the list</returns>
		public int AddItem(ViewProperties item) {
			// FilterName is kept unique. A duplicate is not added, and 0 is returned, which is the
			// same value as the index of a first item.
			ViewProperties found = GetViewPropFromViewID(item.FilterName);
			if (found == null)
				return m_Settings.Add(item);
			else
				return 0;
		}

		/// <summary>
		/// Remove ViewProperties object from the list
		/// </summary>
		/// <param name="item">ViewProperties object which is to be removed from the list</param>
		public void RemoveItem(ViewProperties item) {
			m_Settings.Remove(item);
		}

		/// <summary>
		/// Clear Complete List
		/// </summary>
		public void Clear() {
			m_Settings.Clear();
		}

		/// <summary>
		/// Total item in the list
		/// </summary>
		public int Count {
			get { return m_Settings.Count; }
		}

		/// <summary>
		/// Return ViewProperties object
		/// </summary>
		/// <param name="index">Item which is to ve fetched</param>
		/// <returns>ViewProperties object item</returns>
		public ViewProperties Get(int index) {
			// Only the upper bound is checked. A negative index makes ArrayList throw
			// ArgumentOutOfRangeException.
			if (index < m_Settings.Count) {
				return (ViewProperties)m_Settings[index];
			}
			return null;

		}

		/// <summary>
		/// Return ViewProperties from view Unique name
		/// </summary>
		/// <param name="p_Name">View name which is to be fetched</param>
		/// <returns>ViewProperties object item</returns>
		public ViewProperties GetViewPropFromViewID(string p_Name) {
			if (m_Settings != null)
				foreach(ViewProperties view in m_Settings) {
					// Plain string equality, so names are compared case-sensitively and a null
					// name matches a null name.
					if (view.FilterName == p_Name)
						return view;
				}
			return null;		
		}

		/// <summary>
		/// Write Current list into Xml file
		/// </summary>
		/// <param name="filename">File path where list is to be stored</param>
		/// <returns>return true is save is successfull</returns>
		public bool Save(string filename) {
			bool ret = false;
			// An empty list is never written, so an existing file is left as it is and the method
			// returns false.
			if (Count > 0) {
				TextWriter xmltextwriter = new StreamWriter(filename);

				try {
					XmlSerializer serializer = new XmlSerializer(typeof(ViewList));
					if (serializer != null) {
						serializer.Serialize(xmltextwriter, this);
					}
					ret = true;
				}
				catch (Exception ex) {
					// Errors are shown to the user instead of thrown, and the method returns
					// false.
					MessageBox.Show(ex.Message);
				}
				xmltextwriter.Close();
			}
			return ret;
		}
		
		/// <summary>
		/// Load Xml file into ViewList object
		/// </summary>
		/// <param name="filename">File path where from list is tobe loaded</param>
		/// <returns>return true is load is successfull</returns>
		public bool Load(ViewList p_viewlist, string filename) {
			bool ret = false;
			try {
				// If the file is missing or the target is null, nothing is changed.
				if (File.Exists(filename) && p_viewlist != null) {
					TextReader xmltextReader = new StreamReader(filename);
					try {
						XmlSerializer serializer = new XmlSerializer(typeof(ViewList));
						if (serializer != null) {
							ViewList list = (ViewList)serializer.Deserialize(xmltextReader);
							// The deserialized settings replace the target's whole list; they are
							// not merged with it.
							p_viewlist.m_Settings = list.m_Settings;
							ret = true;
						}
					}
					catch (Exception ex) {
						MessageBox.Show(ex.Message);
					}
					xmltextReader.Close();
				}
			}
			catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}

			return ret;
		}
		#endregion Public Method 
	}
}
