/*
 * Holds the settings of one symbol-view filter, lets the user edit them in a property grid, and
 * turns them into one filter string of AND-joined clauses. The grid rows are built on first access
 * to Properties, and each row is labelled by a localized text that the GetValue and SetValue
 * handlers match to find the field behind it. Edits are checked by the Check and IsValid helpers
 * before being stored, except for tags and scope or media selections, which are stored without
 * checks. GetFilterString reads the stored fields and builds the string. Views register through
 * AttachView and DetachView and are told of changes through FilterChangedEvent.
 * StringBoolPairEditor supplies the modal list dialog used by the tag, scope and media rows.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Drawing.Design;

using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.SymbolDB;

using Flobbster.Windows.Forms;


namespace ElveRo.PG5.SymbolManager
{


    /// <summary>
    /// Serializable layout settings of one view. The XML element names differ from the property
    /// names (Size is written as Width, FilterName as Filter), so renaming an element stops files
    /// already saved from loading those values.
    /// </summary>
    public class ViewProperties : BaseObject
    {
        private string m_FilterName = "";
		private string m_Cols;
        private int m_Size;
		[XmlElement("Filter")]
        public string FilterName
        {
            get { return m_FilterName; }
            set { m_FilterName = value; }
        }
        [XmlElement("Cols")]
        public string Cols
        {
            get { return m_Cols; }
            set {m_Cols = value; }
        }
        [XmlElement("Width")]
        public int Size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }
		public ViewProperties()
		{
		}
	}
    /// <summary>
    /// This class handles Predefined views
    /// </summary>
	public class ViewFilter : BaseObject
	{
        /// <summary>
        /// Raised with this filter as the argument by UpdateViews and FilterChanged; no setter or
        /// grid edit raises it.
        /// </summary>
        public event FilterChangedDelegate FilterChangedEvent;

        /// <summary>
        /// Parsed scope selection. It is kept in step with the m_Scopes text only by the Scopes
        /// setter (text to object) and SetScopeString (object to text).
        /// </summary>
        private Converters.Scopetypes m_scope = new Converters.Scopetypes();
        [NonSerialized()]
        private Converters.TagTypes m_tagList = new Converters.TagTypes();

		[TypeConverter(typeof(Converters.ScopeConverter))]
		public Converters.Scopetypes Scope
		{
			get{return m_scope;}
			set{m_scope = value;}
		}
        [TypeConverter(typeof(Converters.TagConverter))]
        private Converters.MediaTypes m_type = new Converters.MediaTypes();
        private bool m_EditOverrides = true;

        [TypeConverter(typeof(Converters.MediaConverter))]
        public Converters.MediaTypes MediaType
        {
            get { return m_type; }
            set { m_type = value; }
        }

        private int m_index;
        public int Index
        {
            get { return m_index; }
            set { m_index = value; }
        }

        public bool EditOverrides
        {
            get { return m_EditOverrides; }
            set { m_EditOverrides = value; }
        }

        private SymbolDataBase m_DB;

        public SymbolDataBase DB
        {
            get { return m_DB; }
            set { m_DB = value; }
        }

        private bool m_bInternals;
        [XmlElement("Internals")]
        public bool ShowInternals
        {
            get { return m_bInternals; }
            set { m_bInternals = value; }
        }
        private int m_Icon;
        [XmlElement("icon")]
        public int IconIndex
        {
            get { return m_Icon; }
            set { m_Icon = value; }
        }
        private bool m_bUserView;
        [XmlElement("UserView")]
        public bool UserView
        {
            get { return m_bUserView; }
            set { m_bUserView = value; }
        }
        /// <summary>
        /// Set to true when the grid's project-filter row is answered "No" and shown back as "No",
        /// so the row reads as the inverse of this flag.
        /// </summary>
        public bool m_bGlobalFilter = false;
        private bool m_bEditable = false;
        private bool m_bDynamic = true;
        [XmlElement("Dynamic")]
        public bool Dynamic
        {
            get { return m_bDynamic; }
            set { m_bDynamic = value; }
        }
        [XmlElement("Editable")]
        public bool Editable
        {
            get { return m_bEditable; }
            set { m_bEditable = value; }
        }

        private string m_NodeName = "";
        [XmlElement("treenodename")]
        public string TreeNodeName
        {
            get { return m_NodeName; }
            set { m_NodeName = value; }
        }
        private string m_Root = "";
        [XmlElement("parentnode")]
        public string Root
        {
            get { return m_Root; }
            set { m_Root = value; }
        }
        private ViewType m_ViewType = ViewType.symbol;
        [XmlElement("blockview")]
        public ViewType BlockView
        {
            get { return m_ViewType; }
            set { m_ViewType = value; }
        }
        private UsedDataSource m_DataSource = UsedDataSource.global;
        [XmlElement("DataSource")]
        public UsedDataSource DataSource
        {
            get { return m_DataSource; }
            set { m_DataSource = value; }
        }
        private PropertyBag objPropertyBag;
        public PropertyBag Properties
        {
            // The bag is built only on the first read. DB or DataSource changes made later do not
            // rebuild it, so the tag choices and the set of visible rows reflect the state at that
            // first access.
            get
            {
                if (objPropertyBag == null)
                {
                    CreateObjProperties();
                }
                return objPropertyBag;
            }
        }

        private string m_Name = "Symbols";
        [XmlAttribute("name")]
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }


        /// <summary>
        /// GetFilterString adds a BlockID clause for any value other than 0. The default of -1
        /// therefore yields "BlockID = -1", and 0 is the value that leaves the clause out.
        /// </summary>
        private int m_iBlock = -1;
        [XmlElement("BlockID")]
        public int Block
        {
            get{
                return m_iBlock;
            }
            set
            {
                m_iBlock = value;
            }
        }
        private string m_NameFilter = "";
        [XmlElement("NameFilter")]
        public string NameFilter
        {
            get { return m_NameFilter; }
            set { m_NameFilter = value; }
        }
        private string m_GroupFilter = "";
        [XmlElement("GroupFilter")]
        public string GroupFilter
        {
            get { return m_GroupFilter; }
            set { m_GroupFilter = value; }
        }
        private string m_CommentFilter = "";
        [XmlElement("CommentFilter")]
        public string CommentFilter
        {
            get { return m_CommentFilter; }
            set { m_CommentFilter = value; }
        }
        private string m_Expression = "";
        [XmlElement("ExpressionFilter")]
        public string Expression
        {
            get { return m_Expression; }
            set { m_Expression = value; }
        }
        private string m_ActualValue = "";
        [XmlElement("ActualValueFilter")]
        public string ActualValue
        {
            get { return m_ActualValue; }
            set { m_ActualValue = value; }
        }
        private string m_Module = "";
        [XmlElement("ModuleFilter")]
        public string Module
        {
            get { return m_Module; }
            set { m_Module = value; }
        }
        private string m_Types = "";
        [XmlElement("TypeFilter")]
        public string Type
        {
            get { return m_Types; }
            // Besides storing the text, this setter parses it into m_type, so the media selection
            // follows whatever is deserialized here.
            set {
                m_Types = value;
                m_type.FromString(m_Types);
            }
        }
        private string m_Tags = "";
        [XmlElement("TagsFilter")]
        public string Tag
        {
            get { return m_Tags; }
            // Stored as raw comma-separated text with no parsing. GetFilterString splits it on
            // commas when it builds the tag clause.
            set {
                m_Tags = value;
            }
        }
        private string m_Scopes = "";
        [XmlElement("ScopeFilter")]
        public string Scopes
        {
            get { return m_Scopes; }
            set
            {
                m_Scopes = value;
                m_scope.FromString(m_Scopes);
            }
        }

        public void SetScopeString()
        {
            // Needed after grid edits, because SetValue only updates m_scope. Without this call,
            // Scopes and its XML element still hold the old text.
            m_Scopes = m_scope.CreateValue();
        }
        public void SetTypeString()
        {
            // Same as SetScopeString for the media selection. Call it before Type is read or
            // serialized after the media selection has changed.
            m_Types = m_type.CreateValue();
        }
        private string m_FreeFilter;
        [XmlElement("SpecFilter")]
        public string FreeFilter
        {
            // GetFilterString inserts this text verbatim, with no escaping or checking, so it must
            // already be a complete clause.
            get { return m_FreeFilter; }
            set { m_FreeFilter = value; }
        }


        private string m_sDesc = "";

        /// <summary>
        /// Description of the filter
        /// </summary>
        [XmlElement("Description")]
        public string Description
        {
            get { return m_sDesc; }
            set { m_sDesc = value; }
        }

		internal string GetPropText(int p_prop)
		{
			// The message key is the FilterProp index plus one, so Tags (10) looks up "@fnItem11".
			// The returned text also serves as the property name that the grid handlers compare
			// against. It needs languageManager, which is created in CreateObjProperties before
			// the handlers are attached.
			return languageManager.GetMessage(String.Format("@fnItem{0}",(p_prop+1).ToString()));
		}

		internal string GetPropDescription(int p_prop)
		{
			// Uses the same numbering as GetPropText with the "@fd" prefix, so Tags (10) reads
			// "@fdItem11".
			return languageManager.GetMessage(String.Format("@fdItem{0}",(p_prop+1).ToString()));
		}
		/// <summary>
		/// The values index cFilterType, cFilterGroup and the message keys, so their order must
		/// match those arrays. Last (12) is the loop bound for building the grid rows.
		/// </summary>
		public enum FilterProp
		{
			GeneralName=0,		// Different General Filer tags
            GeneralComment=1,
            ProjectFilter=2,
			Name,
			Group,
			Media,
			Expression,
			Address,
			Comment,
			Scopes,
            Tags,
			Internal,
			Last
		}
        // Types of symboldatabase filter
        private string[] cFilterType = new string[] {
            typeof(String).ToString(),
            typeof(String).ToString(),
            "YesNo",
			typeof(String).ToString(),
			typeof(String).ToString(),
			typeof(String).ToString(),
			typeof(String).ToString(),
			typeof(String).ToString(),
			typeof(String).ToString(),
			typeof(String).ToString(),
			typeof(String).ToString(),
            "YesNo",
            typeof(String).ToString()};
        //Filter groups
		public string[] cFilterGroup = new string[] {
            "General",
            "General",
			"General",
            "View Filter",
            "View Filter", 
            "View Filter",
            "View Filter",
            "View Filter",
            "View Filter",
            "View Filter",
            "View Filter",
            "View Filter", 
            "View Filter"
            };
		/// <summary>
		/// Shared by every ViewFilter and created by the first instance that builds its property
		/// bag.
		/// </summary>
		private static LanguageManager languageManager;

        /// <summary>
        /// Create all filter properties
        /// </summary>
        private  void CreateObjProperties()
		{
			// Builds one grid row per FilterProp value before Last. Tags, Scopes and Media get
			// list rows edited by StringBoolPairEditor, the two rows typed "YesNo" get a Yes/No
			// option list, and the remaining rows are plain string specs. The get and set handlers
			// are attached only at the end.
			int i;
			if(languageManager == null)
			{
				languageManager = new LanguageManager(this);
			}
			// Sets the static language to English each time a bag is built, which also affects
			// every other user of LanguageManager.Language.
			LanguageManager.Language = "en";

			// Prepare Property Grid
			objPropertyBag = new PropertyBag();

			for(i=0;i<(int)(FilterProp.Last);i++)
			{
				PropertySpec ps = null;
                if (i == (int)FilterProp.Tags)
				{
					// Tag choices come first from the global dataset's TagTable and then from the
					// local one. The second pass skips names already in the list, so a tag present
					// in both appears once.
					ps = new PropertySpecTags(GetPropText(i),cFilterType[i],cFilterGroup[i],GetPropDescription(i),"",typeof(StringBoolPairEditor),"");
					if(m_DB != null && m_DB.GetGlobalDataSet() != null)
					{
						Symbols ds = (Symbols)m_DB.GetGlobalDataSet();
						foreach(DataRow dw in ds.TagTable.Rows)
						{
                            (ps as PropertySpecTags).ValuesList.Add((string)dw["Name"]);
						}
					}
					if(m_DB != null && m_DB.GetDataSet() != null)
					{
						Symbols ds = (Symbols)m_DB.GetDataSet();
						foreach(DataRow dw in ds.TagTable.Rows)
						{
                            if (!(ps as PropertySpecTags).ValuesList.Contains((string)dw["Name"]))
							{
                                (ps as PropertySpecTags).ValuesList.Add((string)dw["Name"]);
							}
						}
					}
					
				}
                else if (i == (int)FilterProp.Scopes)
				{
					// Scope choices are a fixed list rather than coming from the database.
					ps = new PropertySpecTags(GetPropText(i),cFilterType[i],cFilterGroup[i],GetPropDescription(i),"",typeof(StringBoolPairEditor),"");

                    (ps as PropertySpecTags).ValuesList.Add("Public");
                    (ps as PropertySpecTags).ValuesList.Add("Local");
                    (ps as PropertySpecTags).ValuesList.Add("External");
				}
                else if (i == (int)FilterProp.Media)
				{
					ps = new PropertySpecTags(GetPropText(i),cFilterType[i],cFilterGroup[i],GetPropDescription(i),"",typeof(StringBoolPairEditor),"");

					Converters.MediaTypes mt = new Converters.MediaTypes();

                    // Each public instance property of MediaTypes is switched on alone, the
                    // resulting CreateValue text is recorded as one choice, and the property is
                    // switched off again. Every such property must therefore accept a bool, and
                    // the choices appear in reflection order.
                    PropertyInfo[] pl = typeof(Converters.MediaTypes).GetProperties(BindingFlags.Public | BindingFlags.Instance);
					foreach(PropertyInfo pw in pl)
					{
						pw.SetValue(mt,true,null);
                        (ps as PropertySpecTags).ValuesList.Add(mt.CreateValue());
						pw.SetValue(mt,false,null);
					}

				}
				else if(cFilterType[i] == "YesNo")
				{
					// Yes/No rows are added here directly. ps stays null, so the common add step
					// below skips them.
					PropertySpecOptions pso = new PropertySpecOptions(GetPropText(i));
					pso.Category = cFilterGroup[i];
					pso.Description = GetPropDescription(i);
					pso.ValuesList.Add("Yes");
					pso.ValuesList.Add("No");
                    bool isPCD = false;
                    if (DB != null && DB.GetDataSet() != null)
                    {
						Symbols ds = (Symbols)m_DB.GetDataSet();
                        // The local dataset counts as a project file when its owner path ends in
                        // .pcd or .pcx, compared without regard to case.
                        isPCD =  String.Compare(Path.GetExtension(ds.FOwner),".pcd",StringComparison.OrdinalIgnoreCase)==0 || String.Compare(Path.GetExtension(ds.FOwner),".pcx",StringComparison.OrdinalIgnoreCase)==0;
                    }
                    // Outside the global source, the Yes/No rows appear only for a .pcd or .pcx
                    // owner. With no DB or no local dataset, isPCD stays false and the rows are
                    // hidden.
                    if (DataSource == UsedDataSource.global || isPCD)
                    {
                        objPropertyBag.Properties.Add(pso);
                    }
				}
				else
				{
					ps = new PropertySpec(GetPropText(i),cFilterType[i],cFilterGroup[i],GetPropDescription(i),"");

				}
				if(ps != null)
                {
                    // Among the rows built as specs, only Scopes is left out, and only when the
                    // data source is global.
                    if (i == (int)FilterProp.Internal && DataSource == UsedDataSource.global)
                        objPropertyBag.Properties.Add(ps);
                    else if (DataSource != UsedDataSource.global || i != (int)FilterProp.Scopes)
                        objPropertyBag.Properties.Add(ps);
                }
			}
			// These handlers are what connect the grid rows to the private fields. Before this
			// point the bag shows rows but stores nothing.
			objPropertyBag.GetValue+=new PropertySpecEventHandler(objPropertyBag_GetValue);
			objPropertyBag.SetValue+=new PropertySpecEventHandler(objPropertyBag_SetValue);
		}

        /// <summary>
        /// Checks whether filter is global or not
        /// </summary>
        /// <returns></returns>
        public bool IsGlobalFilter()
        {
            // True only for a .pcd or .pcx name, in any case, that has no invalid file-name
            // characters. For example, "Main.PCX" gives true, while "Symbols" and "a\b.pcd" give
            // false.
            if (Name.EndsWith(".pcd", StringComparison.OrdinalIgnoreCase) || Name.EndsWith(".pcx", StringComparison.OrdinalIgnoreCase))
                if (Name.IndexOfAny(Path.GetInvalidFileNameChars()) == -1) 
                    return true;
            return false;
        }

		protected void objPropertyBag_SetValue(object sender, PropertySpecEventArgs e)
		{

			// Dispatches on the display text of the row. Invalid input shows an error and keeps
			// the previous value, except for Address, which is cleared. Nothing here raises
			// FilterChangedEvent, so callers must call UpdateViews or FilterChanged themselves.
			if(e.Property.Name == GetPropText((int)FilterProp.GeneralName))
			{
				if(IsValidName((string)e.Value))
				{
					m_Name = (string)e.Value;
				}
				else
				{
					MessageBox.Show(languageManager.GetMessage("@INVALIDNAME"),
									"Symbol Editor",
									MessageBoxButtons.OK,
									MessageBoxIcon.Error);
				}
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.GeneralComment))
			{
				m_sDesc = (string)e.Value;
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.ProjectFilter))
			{
				// A "No" answer (in any case) sets the flag to true, and any other answer sets it
				// to false, matching the inverted display in the GetValue handler.
				m_bGlobalFilter =  String.Compare(e.Value.ToString(),"No",StringComparison.OrdinalIgnoreCase)==0;
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Name))
			{
				if(CheckNameFilter((string)e.Value))
				{
					m_NameFilter = (string)e.Value;
				}
				else
				{
					MessageBox.Show(languageManager.GetMessage("@INVALIDSYMNAME"),
									"Symbol Editor",
									MessageBoxButtons.OK,
									MessageBoxIcon.Error);
				}
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Group))
			{
				// Group text goes through the same check as names, so dots are rejected here even
				// though GetFilterString matches groups against dotted FullName values.
				if(CheckNameFilter((string)e.Value))
				{
					m_GroupFilter = (string)e.Value;
				}
				else
				{
					MessageBox.Show(languageManager.GetMessage("@INVALIDSYMNAME"),
									"Symbol Editor",
									MessageBoxButtons.OK,
									MessageBoxIcon.Error);
				}

			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Expression))
			{
				if(CheckExpression((string)e.Value))
				{
					m_Expression = (string)e.Value;
				}
				else
				{
					MessageBox.Show(languageManager.GetMessage("@INVALIDEXPRESSION"),
									"Symbol Editor",
									MessageBoxButtons.OK,
									MessageBoxIcon.Error);
				}

			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Comment))
			{
				m_CommentFilter = (string)e.Value;
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Address))
			{
				// The value is stored first and then normalized in place through the ref argument.
				// For example, "5" becomes "= 5". On failure it is reset to "", so rejected text
				// never stays. An empty entry also fails and shows the error.
				m_ActualValue = (string)e.Value;
				if(!IsValidAddressExpr(ref m_ActualValue))
				{
					MessageBox.Show(languageManager.GetMessage("@INVALIDVALUE"),
									"Symbol Editor",
									MessageBoxButtons.OK,
									MessageBoxIcon.Error);
					m_ActualValue="";
				}
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Scopes))
			{
				// Only the parsed object is updated. m_Scopes changes when SetScopeString is
				// called.
				m_scope.FromString((string)e.Value);
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Media))
			{
				// Only the parsed object is updated. m_Types changes when SetTypeString is called.
				m_type.FromString((string)e.Value);
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Tags))
			{
				m_Tags = (string)e.Value;
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Internal))
			{
				// Only "Yes", in any case, turns internals on.
				m_bInternals = String.Compare(e.Value.ToString(),"Yes",StringComparison.OrdinalIgnoreCase)==0;
			}
		}

        /// <summary>
        /// Checks whether expression is valid or not.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool CheckExpression(string p)
		{
			// Counts '*' characters so that at most one wildcard is allowed. Null or empty text
			// passes and means no expression filter.
			int i = 0;
			if(p != null && p.Length>0)
			{
				// The first character must be a letter, a digit, '*', '_', '+', '-', '[' or '('. A
				// leading ')' , ']', '.' or ',' is refused even though these are allowed later.
				if(!Char.IsLetterOrDigit(p[0])
					&& p[0] != '*'
					&& p[0] != '_'
                    && p[0] != '+' && p[0] != '-' && p[0] != '[' && p[0] != '(')
				{
					return false;
				}
				for(int j=0;j<p.Length;j++)
				{
					// "Var*[1]" passes, while "a*b*" fails at the second star. Any character
					// outside the allowed set, such as a space or a quote, also fails.
					if(p[j] == '*')
					{
						i++;
						if(i>1)
						{
							return false;
						}
					}
                    else if (!Char.IsLetterOrDigit(p[j])
                        && p[j] != '_'
                        && p[j] != '+' && p[j] != '-' && p[j] != '[' && p[j] != '(' && p[j] != ')' && p[j] != ']' && p[j]!='.'
                        && p[j] != ',')
                    {
                        return false;
                    }
				}
			}
			return true;
		}
		private bool CheckNameFilter(string p)
		{
			// Null or empty passes. Otherwise the text must start with a letter, '*' or '_',
			// continue with letters, digits or '_', and hold at most one '*'. For example,
			// "Valve*" passes, while "1Valve" and "A.B" fail.
			int i = 0;
			if(p != null && p.Length>0)
			{
				if(!Char.IsLetter(p[0])
					&& p[0] != '*'
					&& p[0] != '_')
				{
					return false;
				}
				for(int j=0;j<p.Length;j++)
				{
					if(p[j] == '*')
					{
						i++;
						if(i>1)
						{
							return false;
						}
					}
					else if(!Char.IsLetterOrDigit(p[j])
						&& p[j] != '_')
					{
						return false;
					}
				}
			}
			return true;
		}

		private bool IsValidName(string pName)
		{
			// Only the first character is checked. "A b!" passes, while "" and "1A" fail.
			if(pName == null || pName.Length == 0)
			{
				return false;
			}

			if(!Char.IsLetter(pName[0]))
			{
				return false;
			}
			return true;
		}

		public override string ToString()
		{
			// Gives the media selection's text, not the filter's name.
			return m_type.CreateValue();
		}


		private void objPropertyBag_GetValue(object sender, PropertySpecEventArgs e)
		{
			// Mirrors the set handler row by row. A row whose text matches none of these branches
			// leaves e.Value unchanged.
			if(e.Property.Name == GetPropText((int)FilterProp.GeneralName))
			{
				e.Value = m_Name;
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.GeneralComment))
			{
				e.Value = m_sDesc;
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.ProjectFilter))
			{
				e.Value = (m_bGlobalFilter?"No":"Yes");
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Name))
			{
				e.Value = m_NameFilter;
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Group))
			{
				e.Value = m_GroupFilter;
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Expression))
			{
				e.Value = m_Expression;
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Comment))
			{
				e.Value = m_CommentFilter;
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Address))
			{
				e.Value = m_ActualValue;
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Scopes))
			{
				// Scopes are shown with CreateValue2 and media with CreateValue.
				// StringBoolPairEditor uses the same pairing, so the two must change together.
				e.Value = m_scope.CreateValue2();
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Media))
			{
				e.Value = m_type.CreateValue();
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Tags))
			{
				e.Value = m_Tags;
			}
			else if(e.Property.Name == GetPropText((int)FilterProp.Internal))
			{
				e.Value = (m_bInternals?"Yes":"No");
			}
		}

		private bool IsValidAddressExpr(ref string m_ActualValue)
		{
			// Rewrites the text into the form "operator number" and succeeds only if the result
			// splits into exactly two parts. For example, "> 10" stays "> 10", "  5" becomes "=
			// 5", "10 >" fails, and ">=10" fails at '=' because a second operator follows a
			// non-digit. Any other character, such as '-' or '.', fails at once.
			StringBuilder sb = new StringBuilder();
			char lastChar = '\0';

            int i;
            char nextChar;
			for(i=0;i<m_ActualValue.Length;i++)
			{
                nextChar = m_ActualValue[i];
				// The operator is always followed by a space in the output, and lastChar is set to
				// a space so that input spaces after it are collapsed.
				if(nextChar == '>' || nextChar == '<' || nextChar == '=')
				{
					if(lastChar != '\0')
					{
						// A digit directly before an operator gets a separating space. An operator
						// after a space or after another operator is refused.
						if(Char.IsNumber(lastChar))
						{
							sb.Append(' ');
						}
						else if(nextChar != ' ')
						{
							return false;
						}
					}
					sb.Append(nextChar);
					sb.Append(' ');
					lastChar = ' ';
				}else if(Char.IsNumber(nextChar))
				{
					// A number with nothing before it is read as an equality test, which is why a
					// plain "5" is accepted.
					if(lastChar == '\0')
					{
						sb.Append('=');
						sb.Append(' ');
					}
					sb.Append(nextChar);
					lastChar = nextChar;
				}
				else if(nextChar==' ')
				{
					// Leading spaces and repeated spaces are dropped, but one trailing space is
					// kept. That extra part makes "> 10 " fail the two-part test.
					if(lastChar != ' ' && lastChar != '\0')
					{
						sb.Append(nextChar);
						lastChar = nextChar;
					}
				}
				else
				{
					return false;
				}
			}
			string s = sb.ToString();
			string[] slist = s.Split(new char[]{' '});
			// The two parts are the operator and the number. More parts (such as a second number)
			// or fewer parts (such as empty text or a lone operator) fail.
			if(slist.Length == 2)
			{
				m_ActualValue = sb.ToString();
				return true;
			}
			return false;
		}
        /// <summary>
        /// Returns string for filter
        /// </summary>
        /// <returns></returns>
        public string GetFilterString(string p_Filter)
        {
            // Appends each active criterion as "clause AND " and trims the final " AND ". p_Filter
            // must not be null; pass "" for none. Quoted values go through EscapeLiteral, but
            // FreeFilter, p_Filter, scope and media text are inserted as given. The address is
            // rechecked here and may be rewritten in m_ActualValue.
            StringBuilder sb = new StringBuilder();
            // Symbol views hide hidden and deleted rows, block views keep non-deleted blocks only,
            // and any other view type adds no prefix.
            if (BlockView == ViewType.symbol)
            {
                sb.Append("Hidden = 0 AND Deleted = 0 AND ");
            }
            if (BlockView == ViewType.block)
            {
                sb.Append("Deleted = 0 AND IsBlock = 1 AND ");
            }
            if (m_FreeFilter != null && m_FreeFilter.Length > 0)
            {
                sb.Append(String.Format("{0} AND ", m_FreeFilter));
            }
            // Revalidation normalizes the stored value. For example, "5" becomes "= 5", giving
            // "Address = 5".
            if (m_ActualValue.Length > 0 && IsValidAddressExpr(ref m_ActualValue))
            {
                sb.Append(String.Format("Address {0} AND ", m_ActualValue));

            }
            if (p_Filter.Length > 0)
            {
                sb.Append(String.Format("{0} AND ", p_Filter));
            }
            // A lone "*" means no comment filter. An empty value is also skipped.
            if (m_CommentFilter.CompareTo("*") != 0)
            {
                if (m_CommentFilter.Length > 0)
                {
                    // A wildcard only in the middle is split into a prefix test and a suffix test.
                    // For example, "Mo*or" gives Comment LIKE 'Mo*' AND Comment LIKE '*or'. Two or
                    // more inner stars give more than two parts, so the text is used as one
                    // pattern.
                    if (m_CommentFilter.Contains("*") && !m_CommentFilter.EndsWith("*") && !m_CommentFilter.StartsWith("*"))
                    {
                        string[] Content = m_CommentFilter.Split('*');
                        if (Content.Length == 2)
                        {
                            sb.Append(String.Format("Comment LIKE '{0}*' AND Comment LIKE '*{1}' AND ", EscapeLiteral(Content[0]), EscapeLiteral(Content[1])));
                        }
                        else
                        {
                            sb.Append(String.Format("Comment LIKE '{0}' AND ", EscapeLiteral(m_CommentFilter)));
                        }
                    }
                    else
                    {
                        sb.Append(String.Format("Comment LIKE '{0}' AND ", EscapeLiteral(m_CommentFilter)));
                    }
                }
            }
            // Unlike the comment and name filters, a lone "*" is not skipped here and becomes
            // Expression LIKE '*'.
            if (m_Expression.Length > 0)
            {
                if (m_Expression.Contains("*") && !m_Expression.EndsWith("*") && !m_Expression.StartsWith("*"))
                {
                    string[] Content = m_Expression.Split('*');
                    if (Content.Length == 2)
                    {
                        sb.Append(String.Format("Expression LIKE '{0}*' AND Expression LIKE '*{1}' AND ", EscapeLiteral(Content[0]), EscapeLiteral(Content[1])));
                    }
                    else
                    {
                        sb.Append(String.Format("Expression LIKE '{0}' AND ", EscapeLiteral(m_Expression)));
                    }
                }
                else
                {
                    sb.Append(String.Format("Expression LIKE '{0}' AND ", EscapeLiteral(m_Expression)));
                }
            }


            if (m_iBlock != 0)
            {
                sb.Append(String.Format("BlockID = {0} AND ", m_iBlock.ToString()));
            }

            // Same wildcard handling as the comment filter, applied to Name.
            if (m_NameFilter.Length > 0 && m_NameFilter.CompareTo("*") != 0)
            {
                if (m_NameFilter.Contains("*") && !m_NameFilter.EndsWith("*") && !m_NameFilter.StartsWith("*"))
                {
                    string[] Content = m_NameFilter.Split('*');
                    if (Content.Length == 2)
                    {
                        sb.Append(String.Format("Name LIKE '{0}*' AND Name LIKE '*{1}' AND ", EscapeLiteral(Content[0]), EscapeLiteral(Content[1])));
                    }
                    else
                    {
                        sb.Append(String.Format("Name LIKE '{0}' AND ", EscapeLiteral(m_NameFilter)));
                    }
                }
                else
                {

                    sb.Append(String.Format("Name LIKE '{0}' AND ", EscapeLiteral(m_NameFilter)));
                }
            }
            if (m_GroupFilter.Length > 0 && m_GroupFilter.CompareTo("*") != 0)
            {
                // An inner wildcard gives a prefix test plus a suffix test that is also open at
                // the end. For example, "Plant*Pump" gives FullName LIKE 'Plant*' AND FullName
                // LIKE '*Pump*'.
                if (m_GroupFilter.Contains("*") && !m_GroupFilter.EndsWith("*") && !m_GroupFilter.StartsWith("*"))
                {
                    string[] Content = m_GroupFilter.Split('*');
                    
                    if (Content.Length == 2)
                    {
                        sb.Append(String.Format("FullName LIKE '{0}*' AND FullName LIKE '*{1}*' AND ", EscapeLiteral(Content[0]), EscapeLiteral(Content[1])));
                    }
                    else
                    {
                        sb.Append(String.Format("FullName LIKE '{0}' AND ", EscapeLiteral(m_GroupFilter)));
                    }
                }
                else if (m_GroupFilter.Contains("*") && m_GroupFilter.EndsWith("*"))
                {
                    sb.Append(String.Format("FullName LIKE '{0}' AND ", EscapeLiteral(m_GroupFilter)));
                }
                else
                {
                    // Text without a trailing star is treated as a group prefix. For example,
                    // "Motor" gives FullName LIKE 'Motor.*', and "*Pump" gives '*Pump.*'.
                    sb.Append(String.Format("FullName LIKE '{0}.*' AND ", EscapeLiteral(m_GroupFilter)));
                }
            }

            if (m_Module.Length > 0)
            {
                // The module text is passed as a LIKE pattern after quote escaping, so any
                // wildcards it holds stay active.
                sb.Append(String.Format("Source LIKE '{0}' AND ", EscapeLiteral(m_Module)));
            }
            // The clause text comes from the scope object's ToString and is added only when that
            // text is non-empty.
            if (Scope.ToString().Length > 0)
            {
                sb.Append(String.Format("{0} AND ", Scope.ToString()));
            }
            if (Tag.Length > 0)
            {
                StringBuilder brackets = new StringBuilder();
                // Each comma-separated tag, trimmed, is matched as the whole Tags value, as the
                // first item, as the last item or as a middle item. For example, "A, B" gives
                // ((Tags LIKE 'A' OR Tags LIKE 'A,*' OR ...) OR (Tags LIKE 'B' OR ...)).
                string[] l = Tag.Split(',');
                if (l.Length > 0)
                {
                    brackets.Append("(");
                    foreach (string s in l)
                    {
                        brackets.Append(String.Format("(Tags LIKE '{0}' OR Tags LIKE '{0},*' OR Tags LIKE '*,{0}' OR Tags LIKE '*,{0},*') OR ", EscapeLiteral(s.Trim())));
                    }
                    string sall = brackets.ToString();
                    if (sall.Length > 0 && sall.EndsWith(" OR "))
                    {
                        // Removes the trailing " OR " left after the last tag group, so that the
                        // closing bracket follows a complete term.
                        sall = sall.Remove(sall.Length - 4);
                    }
                    sb.Append(sall);
                    sb.Append(") AND ");
                }
            }
            if (m_type.ToString().Length > 0)
            {
                sb.Append(String.Format("{0} AND ", m_type.ToString()));
            }
            string pcdFile = String.Empty;
            // The owner path of the local dataset decides, below, whether a project file is open.
            // Without a DB it stays empty.
            if (m_DB != null && (m_DB.GetDataSet() as Symbols)!=null)
            {
                pcdFile = (m_DB.GetDataSet() as Symbols).FOwner;
            }

            if (!m_bInternals)
            {
                // With internals off, rows whose Name or FullName starts with an underscore are
                // hidden. This applies for the global source, for a filter whose name is a .pcd or
                // .pcx file name, and when the local owner is such a file. This clause has no
                // trailing AND.
                if (DataSource == UsedDataSource.global || IsGlobalFilter() || 
                    String.Compare(Path.GetExtension(pcdFile), ".pcd", StringComparison.OrdinalIgnoreCase) == 0 ||
                    String.Compare(Path.GetExtension(pcdFile), ".pcx", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    sb.Append("Name NOT LIKE '_*' AND FullName NOT LIKE '_*'");
                }
            }

            string tss = sb.ToString();
            // Removes the final " AND " left by the last clause. An empty builder stays empty.
            if (tss.Length > 0 && tss.EndsWith(" AND "))
            {
                tss = tss.Remove(tss.Length - 5);
            }

            return tss;
        }

        /// <summary>
        /// Doubles single quotes so that a value can be used inside a quoted filter literal
        /// </summary>
        private static string EscapeLiteral(string p_Value)
        {
            // Null passes through unchanged. Otherwise each quote is doubled, so "it's" becomes
            // "it''s" and the enclosing literal is not ended early.
            if (p_Value == null)
            {
                return p_Value;
            }
            return p_Value.Replace("'", "''");
        }

        /// <summary>
        /// Needed to see how many views are attached to a filter
        /// </summary>
        public int m_ViewCount = 0;

        public int GetViewCount()
        {
            // Number of views currently attached. Each AttachView must be paired with one
            // DetachView for the count to stay meaningful.
            return m_ViewCount;
        }

        /// <summary>
        /// Attach a view
        /// </summary>
        public void AttachView()
        {
            // Called when a view starts using this filter.
            m_ViewCount++;
        }

        /// <summary>
        /// detach a view
        /// </summary>
        public void DetachView()
        {
            // Called when a view stops using this filter.
            m_ViewCount--;
        }

        public string m_sState;

        /// <summary>
        /// refresh all views that are attached to filter
        /// </summary>
        public void UpdateViews()
        {
            // Notifies every subscriber, passing this filter. Nothing happens when no view has
            // subscribed.
            if (FilterChangedEvent != null)
            {
                FilterChangedEvent(this);
            }
        }
        /// <summary>
        /// Notifies all views that the filter has changed.
        /// </summary>
        internal void FilterChanged()
        {
            // Behaves the same as UpdateViews, but is reachable only from within this assembly.
            if (FilterChangedEvent != null)
            {
                FilterChangedEvent(this);
            }
        }

    }
    /// <summary>
    /// tag editor
    /// </summary>
    public class StringBoolPairEditor : UITypeEditor
    {
        /// <summary>
        /// Owner window for the selection dialog. It is static, so every editor instance shares
        /// whatever was set last.
        /// </summary>
        public static IWin32Window parent;

        /// <summary>
        /// to give the edit style
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal style makes the grid show a button that opens the dialog, instead of a
            // dropdown.
            return UITypeEditorEditStyle.Modal;
        }


        /// <summary>
        /// to show the value or not
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            // The grid draws no preview of the value in the row.
            return false;
        }

        /// <summary>
        /// Called when the value in the GUI is edited.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            //grab the selected index - just getting the value of the property doesn't reflect
            //unless you're using a custom GridItem
            PropertyBag bag = (PropertyBag)context.Instance;
            // Finds the grid row by its display name to get the choice list. context.Instance must
            // be a PropertyBag and value must be non-null, or the casts and GetType calls below
            // throw.
            int index = bag.Properties.IndexOf(context.PropertyDescriptor.DisplayName);
            PropertySpecTags spec = bag.Properties[index] as PropertySpecTags;

            TagSelectDlg Tag = new TagSelectDlg();
            Tag.TagList=spec.ValuesList;
            // The runtime type of the value selects the dialog caption and the text form. Scopes
            // use CreateValue2 and media use CreateValue, matching the bag's get handler.
            if (value.GetType() == typeof(String))
            {
                Tag.Text = "Select Elements";
                Tag.Values = (string)value;
            }
            else if (value.GetType() == typeof(Converters.MediaTypes))
            {
                Tag.Text = "Select Types";
                Tag.Values = (value as Converters.MediaTypes).CreateValue();
            }
            else if (value.GetType() == typeof(Converters.Scopetypes))
            {
                Tag.Text = "Select Scopes";
                Tag.Values =  (value as Converters.Scopetypes).CreateValue2();
            }
            // On OK, a string value is replaced, while media and scope objects are updated in
            // place through FromString. On cancel the value is left as it was.
            if (Tag.ShowDialog(parent) == DialogResult.OK)
            {
                if (value.GetType() == typeof(String))
                {
                    value = Tag.Values;
                
                }
                else if (value.GetType() == typeof(Converters.MediaTypes))
                {
                    (value as Converters.MediaTypes).FromString(Tag.Values);
                }
                else if (value.GetType() == typeof(Converters.Scopetypes))
                {
                    (value as Converters.Scopetypes).FromString(Tag.Values);
                }
            }

            // Returns the original reference for the converter objects, so the grid sees the same
            // object with its new contents.
            return value;
        }
    }
}
