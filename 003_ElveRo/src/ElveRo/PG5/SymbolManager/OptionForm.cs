/*
 * Dialog that edits an SEOptions instance through a property grid. SetOptions must run first,
 * because OK and Set Defaults both use the stored options. The grid edits the object in Properties
 * directly, so only validation gates closing with OK. The window position is restored on load and
 * saved on closing under the same pair of keys.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5;


namespace ElveRo.PG5.SymbolManager
{
	/// <summary>
	/// Description of OptionForm.
	/// </summary>
	public partial class OptionForm : System.Windows.Forms.Form
	{	
		private SEOptions m_options;
	
		private ElveRo.PG5.HelpManagement.HelpManager helpMan = 
				new ElveRo.PG5.HelpManagement.HelpManager();
		public ElveRo.PG5.LanguageManagement.LanguageManager languageManager;
		
		private ErrorProvider m_ep = new ErrorProvider();
						
		public OptionForm()
		{
			InitializeComponent();
			
			this.Load += new System.EventHandler(this.OptionForm_Load);
			this.FormClosing += new FormClosingEventHandler(this.OptionForm_FormClosing);
		}
		
		public void SetLanguage()
		{
			if (languageManager == null)
			{
				languageManager = new 
						ElveRo.PG5.LanguageManagement.LanguageManager(this);
			}
			languageManager.SetControlLanguage(this);
		}
		
		/* put the 'options' into the module */
		public void SetOptions(SEOptions p_options)
		{
			propGrid.Text="Prop";
			m_options = p_options;			
			// Changes made in the grid are written straight into this object, so Cancel does not
			// undo them.
			propGrid.SelectedObject = m_options.Properties;
		}
	
		#region Form Options Save/Restore

		void OptionForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			LanverexLib.SaveWindowPlacement(this, "SymbolEditor", "SEOptions");
		}

		void OptionForm_Load(object sender, System.EventArgs e)
		{
			LanverexLib.RestoreWindowPlacement(this, "SymbolEditor", "SEOptions", true);
		}
		#endregion Form Options Save/Restore

		#region Button Events
		void btOK_Click(object sender, EventArgs e)
		{
			/* as we are using propertygrid validate the options... */
			string sErr;
			// A failed validation leaves the dialog open and shows the message as an error icon
			// beside the grid.
			if (m_options.Validate(out sErr))
				DialogResult = DialogResult.OK;
			else
			{
				m_ep.SetError(propGrid, sErr);
			}			
		}
		
		void btCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		void btDefault_Click(object sender, EventArgs e)
		{
			m_options.SetDefaults();
			// Assigning the object again makes the grid show the reset values.
			propGrid.SelectedObject = m_options.Properties;
		}

		void btHelp_Click(object sender, EventArgs e)
		{
			helpMan.HelpFiles=ElveRo.PG5.SymbolManager.Properties.Settings.Default.HelpFile;
			helpMan.ShowTopic( this, "SEOptions" );		

		}

		#endregion Button Events
	}
}
