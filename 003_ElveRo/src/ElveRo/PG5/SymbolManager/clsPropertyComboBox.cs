using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Collections;
using System.Windows.Forms.Design;
using System.IO;
using System.CodeDom.Compiler;
using System.Reflection;
using Microsoft.CSharp;

namespace ElveRo.PG5.SymbolManager
{
    /// <summary>
    /// Property grid extension.
    /// Provide support for using the a combo box as a custom property editor.
    /// </summary>
    internal class clsPropertyComboBox
    {
        /// <summary>
        /// Lists for every grid, keyed by getComboBoxID. The table is shared across the process, so
        /// two grids with the same Text read the same lists.
        /// </summary>
        static Hashtable s_htLists = new Hashtable();

        #region Custom ComboBox
        /// <summary>
        /// Combo box category and property identifier.
        /// E.g.  PropertyName: "Symbol File" and CategoryName: "Misc". It returns string: "&lt;PropertyGridName&gt;/Misc/Symbol File"
        /// </summary>
        /// <param name="PropertyGridName">The value should be PropertyGrid.Text. It will return the text of the selected PropertyGrid. For multiple PropertyGrid.</param>
        /// <param name="PropertyName"></param>
        /// <param name="CategoryName"></param>
        /// <returns></returns>
        public static string getComboBoxID(string PropertyGridName, string PropertyName, string CategoryName)
        {
            // Null maps to the default category the property grid reports for uncategorized
            // properties, so EditValue builds the same ID. For example, ("Grid1", "Symbol File",
            // null) gives "Grid1/Misc/Symbol File".
            if (CategoryName == null)
            {
                CategoryName = "Misc";
            }

            return PropertyGridName + "/" + CategoryName + "/" + PropertyName;
        }

        /// <summary>
        /// Use <see cref="addValue(string,object,object)"/> to provide values to the combo box
        /// </summary>
        /// <param name="PropertyGridName"></param>
        /// <param name="CategoryName">The category where the property is residing</param>
        /// <param name="PropertyName">Property name for which the ListBox should appear</param>
        /// <param name="isAutoSort">Component sorted automatically at listbox.</param>
        /// <returns>categoryPath</returns>
        public static String addComboBox(string PropertyGridName, string PropertyName, string CategoryName, bool isAutoSort)
        {
            String categoryPath = getComboBoxID(PropertyGridName, PropertyName, CategoryName);
            // Calling again for an existing ID keeps its values and its original isAutoSort.
            if (!s_htLists.ContainsKey(categoryPath))
            {
                propertyList list = new propertyList();
                list.isAutoSort = isAutoSort;
                s_htLists.Add(categoryPath, list);
            }
            return categoryPath;
        }

        public static String addComboBox(string PropertyGridName, string PropertyName, string CategoryName)
        {
            return addComboBox(PropertyGridName, PropertyName, CategoryName, true);
        }

        public static String addComboBox(string PropertyGridName, string PropertyName, bool isAutoSort)
        {
            return addComboBox(PropertyGridName, PropertyName, null, isAutoSort);
        }

        public static String addComboBox(string PropertyGridName, string PropertyName)
        {
            return addComboBox(PropertyGridName, PropertyName, null, true);
        }

        /// <summary>
        /// Value to be displayed by the combo.
        /// </summary>
        /// <param name="categoryPath">ID of the combo box. Must be created with addComboBox() function.</param>
        /// <param name="key">Should contain a data that represent the value that needs to be accessible from the PropertyGrid.
        /// Can be 'null'</param>
        /// <param name="value">Value that appears in the listbox</param>
        public static void addValue(string categoryPath, object key, object value)
        {
            // A list created here gets isAutoSort false, not the true used by the shorter
            // addComboBox overloads.
            if (!s_htLists.ContainsKey(categoryPath))
            {
                propertyList pList = new propertyList();
                s_htLists.Add(categoryPath, pList);
            }

            propertyList list = (propertyList)s_htLists[categoryPath];
            // Hashtable.Add throws on a key already present and on a null key. Use updateValue to
            // replace an entry.
            list.Values.Add(key, value);

            s_htLists[categoryPath] = list;
        }

        /// <summary>
        /// To update the value for a key.
        /// </summary>
        /// <param name="categoryPath">ID of the combo box. Must be created with addComboBox() function.</param>
        /// <param name="key">Key of the value to update.</param>
        /// <param name="value"></param>
        public static bool updateValue(string categoryPath, object key, object value)
        {
            propertyList list;
            if (!s_htLists.ContainsKey(categoryPath))
            {
                return false;
            }

            list = (propertyList)s_htLists[categoryPath];
            // The indexer adds the key when it is missing, so this also inserts. False means only
            // that the combo ID is unknown.
            list.Values[key] = value;

            s_htLists[categoryPath] = list;

            return true;
        }

        /// <summary>
        /// Get the value for the function call
        /// </summary>
        /// <param name="categoryPath">ID of the combo box.</param>
        /// <returns>Value already dumped within the dictionary previously. NULL if no available value.</returns>
        public static object getSelectedValue(string categoryPath)
        {
            if (!s_htLists.ContainsKey(categoryPath))
            {
                return null;
            }
            propertyList list = (propertyList)s_htLists[categoryPath];
            // Set only when the user picks an entry in the drop-down; null until then.
            return list.selectedValue;
        }

        /// <summary>
        /// Get the <see cref="ElveRo.PG5.SymbolManager.clsPropertyComboBox.propertyList.selectedKey"/> for the function call
        /// </summary>
        /// <param name="categoryPath">ID of the combo box.</param>
        /// <returns><see cref="ElveRo.PG5.SymbolManager.clsPropertyComboBox.propertyList.selectedKey"/>. NULL if no available value.</returns>
        public static object getSelectedKey(string categoryPath)
        {
            if (!s_htLists.ContainsKey(categoryPath))
            {
                return null;
            }
            propertyList list = (propertyList)s_htLists[categoryPath];
            return list.selectedKey;
        }


        public static void Reset()
        {
            s_htLists.Clear();
        }

        /// <summary>
        /// Clears the entries only. The last selection and the sort flag survive.
        /// </summary>
        public static void Reset(string comboId)
        {
            if (s_htLists.ContainsKey(comboId))
            {
                propertyList list = (propertyList)s_htLists[comboId];
                list.Values.Clear();
            }
        }

        /// <summary>
        /// Combo box structure to store all information.
        /// </summary>
        private class propertyList
        {
            /// <summary>
            /// Selected key from this combobox.
            /// </summary>
            public object selectedKey;

            /// <summary>
            /// Selected value from this combobox.
            /// </summary>
            public object selectedValue;

            /// <summary>
            /// Specify if the listbox items are sorted automatically.
            /// </summary>
            public bool isAutoSort;

            /// <summary>
            /// Dictionary of key and value
            /// key: Should contain a data that represent the value that needs to be accessible from the PropertyGrid.
            /// Can be 'null'
            /// value: Value that appears in the listbox
            /// </summary>
            public Hashtable Values;

            public propertyList()
            {
                Values = new Hashtable();
            }
        }

        /// <summary>
        /// Property editor combobox class
        /// </summary>
        public class UITypeComboBox : UITypeEditor
        {
	    
		    /// <summary>
		    /// Kept as a field so the click handlers can close the drop-down that EditValue opened.
		    /// </summary>
		    private IWindowsFormsEditorService wfes = null;
            
		    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) 
		    {
			    return UITypeEditorEditStyle.DropDown;
		    }
            
            /// <summary>
            /// Finds the list by grid Text, category and display name. Returns the incoming value
            /// unchanged when the grid, the list or the editor service is missing, or when nothing
            /// is selected.
            /// </summary>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // Use the following 3 lines to get the property grid object
                PropertyInfo pi = context.GetType().GetProperty("OwnerGrid");
                // OwnerGrid is read by reflection because ITypeDescriptorContext does not expose
                // the grid itself.
                object obj = pi.GetValue(context, null);
                string PropertyGrid = "";
                if (null != obj && obj is PropertyGrid)
                {
                    PropertyGrid = ((PropertyGrid)obj).Text;
                }
                else
                {
                    return value;
                }
                
                string categoryPath = context.PropertyDescriptor.Category;
                string propertyPath = context.PropertyDescriptor.DisplayName;
                wfes = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                string comboId = getComboBoxID(PropertyGrid, propertyPath, categoryPath);
                if (wfes != null)
                {
                    propertyList pList;
                    if (!s_htLists.ContainsKey(comboId))
                    {
                        return value;
                    }
                    pList = (propertyList)s_htLists[comboId];
                    if (pList == null)
                    {
                        return value;
                    }

                    int i;

                    ListBox lb = new ListBox();

                    foreach (DictionaryEntry element in pList.Values)
                    {
                        i = lb.Items.Add(element.Value);
                        // Reference comparison: only the very object stored in the list preselects
                        // its entry.
                        if (value == element.Value)
                        {
                            lb.SelectedIndex = i;
                        }
                    }
                    // Affects display order only. The key lookup below goes by item object, not by
                    // index.
                    lb.Sorted = pList.isAutoSort;
                    lb.BorderStyle = BorderStyle.FixedSingle;
                    lb.DoubleClick += new EventHandler(lb_DoubleClick);
                    // A single click closes the drop-down, so the first clicked item is the
                    // choice.
                    lb.Click += new EventHandler(lb_Click);
                    // Returns only after the drop-down has closed.
                    wfes.DropDownControl(lb);
        	            
                    //If user actually clicked something, assign that value to user's variable
                    foreach (DictionaryEntry element in pList.Values)
                    {
                        // Matches by reference to recover the key of the chosen display value. If
                        // the same object is stored under several keys, the last one enumerated
                        // wins.
                        if (element.Value == lb.SelectedItem)
                        {
                            ((propertyList)s_htLists[comboId]).selectedValue = lb.SelectedItem;
                            ((propertyList)s_htLists[comboId]).selectedKey = element.Key;
                        }
                    }

                    //Return the value the way it was passed in unless user actually clicked something
                    if (lb.SelectedItem != null)
                    {
                        value = lb.SelectedItem;
                    }
                }
                return value;
            }


            private void lb_Click(object sender, EventArgs e)
            {
                closeDropdown();
            }

            private void lb_DoubleClick(object sender, EventArgs e)
            {
                closeDropdown();
            }

            /// <summary>
            /// Close the dropdown list
            /// </summary>
            private void closeDropdown()
            {
                if (wfes != null)
                {
                    wfes.CloseDropDown();
                }
            }

        }


    #endregion
	}
}
