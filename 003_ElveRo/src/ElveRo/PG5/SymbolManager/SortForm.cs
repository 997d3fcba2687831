/*
 * Lets the user choose up to three sort keys, each ascending or descending, and returns them as a
 * comma-separated sort-order string. InitColumnList must run first: it stores the column list,
 * fills the three combo boxes and preselects them from an existing order string. InitSortList
 * rebuilds the second and third lists so each omits columns chosen at higher levels, and the
 * handlers for the first two combo boxes repeat this whenever their choice changes. GetDisplayName
 * and GetColumnName translate between stored column names and the labels shown in the lists.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.SymbolManager.Properties;

namespace ElveRo.PG5.SymbolManager
{
    public partial class SortForm : Form
    {
        public LanguageManager languageManager;
        private string[] sColList;
        private HelpManager helpMan = new HelpManager();
        
        /// <summary>
        /// Creates a language manager only if none was assigned, then gives the help manager the
        /// same language so both stay in step.
        /// </summary>
        public void SetLanguage()
        {
            if (languageManager == null)
                languageManager = new LanguageManager(this);
            languageManager.SetControlLanguage(this);
            helpMan.Language = languageManager.CurrentLanguage;
        }

        public SortForm()
        {
            InitializeComponent();
            SetLanguage();
        }

        /// <summary>
        /// sSortOrder is parsed in the form GetSortOrder writes, e.g. "Expression DESC ,ScopeID ASC
        /// ".
        /// </summary>
        public void InitColumnList(string[] colList, string sSortOrder)
        {
            sColList = colList;
            foreach (string s in colList)
            {
                cbSortBy1.Items.Add(s);
                cbSortBy2.Items.Add(s);
                cbSortBy3.Items.Add(s);
            }
            // Only the lower two levels get a blank entry, which means no further sort key.
            cbSortBy2.Items.Add("");
            cbSortBy3.Items.Add("");
            string[] Elements = sSortOrder.Split(',');
            ComboBox[] cbSortBy = { cbSortBy1, cbSortBy2, cbSortBy3 };
            RadioButton[] rbAscDes = { rbAsc1, rbAsc2, rbAsc3, rbDesc1, rbDesc2, rbDesc3 }; 

            for (int i = 0; i < Elements.Length; i++)
            {
                // Parts that don't split into exactly a name and a direction leave that level
                // unchanged; any direction other than "ASC" checks Descending.
                string[] opt = Elements[i].Trim().Split(' ');
                if (opt.Length == 2)
                {
                    cbSortBy[i].SelectedItem = GetDisplayName(opt[0]);
                    rbAscDes[i].Checked = opt[1] == "ASC";
                    rbAscDes[i + 3].Checked = opt[1] != "ASC";
                }
            }
            // The lower lists are filtered directly here because the selection handlers are
            // attached only when the form loads.
            InitSortList(1);
            InitSortList(2);
            groupBox2.Enabled = !string.IsNullOrEmpty((string)cbSortBy2.SelectedItem);
        }

        /// <summary>
        /// Case-insensitive; e.g. "scopeid" gives "Scope", and unmapped names pass through
        /// unchanged.
        /// </summary>
        private string GetDisplayName(string sDisplayName)
        {
            if (string.Compare(sDisplayName, "Expression", StringComparison.OrdinalIgnoreCase) == 0)
                return "Address/Value";
            if (string.Compare(sDisplayName, "ScopeID", StringComparison.OrdinalIgnoreCase) == 0)
                return "Scope";
            if (string.Compare(sDisplayName, "Tags", StringComparison.OrdinalIgnoreCase) == 0)
                return "Tag";
            return sDisplayName;
        }

        private string GetColumnName(string sDisplayName)
        {
            if (string.Compare(sDisplayName, "Address/Value", StringComparison.OrdinalIgnoreCase) == 0)
                return "Expression";
            if (string.Compare(sDisplayName, "Scope", StringComparison.OrdinalIgnoreCase) == 0)
                return "ScopeID";
            if (string.Compare(sDisplayName, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
                return "Tags";
            return sDisplayName;
        }

        private void SortForm_Load(object sender, EventArgs e)
        {
            cbSortBy1.SelectedIndexChanged += new EventHandler(cbSortBy1_SelectedIndexChanged);
            cbSortBy2.SelectedIndexChanged += new EventHandler(cbSortBy2_SelectedIndexChanged);
        }

        private void cbSortBy2_SelectedIndexChanged(object sender, EventArgs e)
        {
            groupBox2.Enabled = !string.IsNullOrEmpty((string)cbSortBy2.SelectedItem);
            InitSortList(2);
        }

        private void cbSortBy1_SelectedIndexChanged(object sender, EventArgs e)
        {
            groupBox2.Enabled = groupBox1.Enabled = !string.IsNullOrEmpty((string)cbSortBy1.SelectedItem);
            InitSortList(1);
            InitSortList(2);
        }

        /// <summary>
        /// ix 1 rebuilds the second list and ix 2 the third; any other value does nothing.
        /// </summary>
        private void InitSortList(int ix)
        {
            ComboBox cb = null;
            switch (ix)
            {
                case 1:
                    cb = cbSortBy2;
                    break;
                case 2:
                    cb = cbSortBy3;
                    break;
            }
            if (cb != null)
            {
                // After Clear this list's own selection is gone, so rebuilding the second list
                // excludes only the first level's column.
                string sel = (string)cb.SelectedItem;
                cb.Items.Clear();
                int j = 0, sj = 0;
                // Example: columns Name, Type, Scope with Name first and Type previously second
                // give the items Type, Scope, "" and reselect Type at index 0.
                foreach (string str in sColList)
                {
                    if (string.Compare((string)cbSortBy1.SelectedItem, str) != 0)
                    {
                        if (string.Compare((string)cbSortBy2.SelectedItem, str) != 0)
                        {
                            cb.Items.Add(str);
                            if (string.Compare(sel, str) == 0)
                                sj = j;
                            j++;
                        }
                    }
                }       
                cb.Items.Add("");
                // A blank previous choice reselects the trailing blank; a previous column that is
                // now excluded falls back to index 0.
                if (string.IsNullOrEmpty(sel))
                    sj = j;
                // This can raise the list's SelectedIndexChanged, so rebuilding the second list
                // may also rebuild the third.
                cb.SelectedIndex = sj;
            }
        }

        /// <summary>
        /// A level is omitted when its choice is blank or its group is disabled, and its direction
        /// is ASC unless Descending is checked. Address/Value descending then Scope ascending
        /// yields "Expression DESC ,ScopeID ASC ".
        /// </summary>
        internal string GetSortOrder()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty((string)cbSortBy1.SelectedItem))
            {
                sb.AppendFormat("{0} ", GetColumnName((string)cbSortBy1.SelectedItem));
                sb.AppendFormat("{0} ", rbDesc1.Checked ? "DESC" : "ASC");
            }
            if (!string.IsNullOrEmpty((string)cbSortBy2.SelectedItem) && groupBox1.Enabled)
            {
                sb.Append(",");
                sb.AppendFormat("{0} ", GetColumnName((string)cbSortBy2.SelectedItem));
                sb.AppendFormat("{0} ", rbDesc2.Checked ? "DESC" : "ASC");
            }
            if (!string.IsNullOrEmpty((string)cbSortBy3.SelectedItem) && groupBox2.Enabled)
            {
                sb.Append(",");
                sb.AppendFormat("{0} ", GetColumnName((string)cbSortBy3.SelectedItem));
                sb.AppendFormat("{0} ", rbDesc3.Checked ? "DESC" : "ASC");
            }
            return sb.ToString();
        }
        #region BUTTON EventHandler

        private void btOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void btHelp_Click(object sender, EventArgs e)
        {
            // The help file path is reread from settings on each click.
            helpMan.HelpFiles = Settings.Default.HelpFile;
            helpMan.ShowTopic(this, "Sort_dlg");
        }

        #endregion
    }
}
