/*
 * Runs a dialog where the user picks how symbol values of chosen types are realigned, then
 * computes the rewritten values. The caller registers type names with EnableTypes, binds the grid
 * with Init (which builds the property bag once, from the types registered so far), shows the
 * form, and after OK calls GetTypeValue for each symbol. The grid reads and writes through the
 * GetValue/SetValue handlers into m_IndexFrom and the TypeValue entries in m_types. GetTypeValue
 * then uses that shared state and advances each type's running offset as it goes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Converters;
using Flobbster.Windows.Forms;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.Build;
using System.Text;
using ElveRo.PG5.SymbolDB;

namespace ElveRo.PG5.SymbolManager
{
  public class ResourceForm : Form
  {
    #region PropDefines
    /// <summary>
    /// Created by SetLanguage in the constructor; every property label and lookup below goes
    /// through it.
    /// </summary>
    public LanguageManager m_languageManager;
    #endregion

    #region Data members
    private PropertyBag m_objPropertyBag;
    /// <summary>
    /// Selected mode: 0 StartFrom, 1 OffsetTo, 2 Clear; starts at 0.
    /// </summary>
    private int m_IndexFrom = 0 ;
    /// <summary>
    /// Maps each registered type name to its TypeValue; keys are the untranslated names, while grid
    /// properties carry their translated text.
    /// </summary>
    private Hashtable m_types = new Hashtable();

    private IContainer components = null;
    private Button btCancel;
    private Button btOK;
    private PropertyGrid propGrid;
    #endregion

    #region Constructor
    public ResourceForm()
		{
      InitializeComponent();
      Load += new EventHandler(ResourceForm_Load);
      FormClosing += new FormClosingEventHandler(ResourceForm_FormClosing);
      // Runs after InitializeComponent so the language manager can relabel the controls just
      // created.
      SetLanguage();
    }

    void ResourceForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      ElveRo.PG5.LanverexLib.SaveWindowPlacement(this, "SymbolEditor", "AlignWindow");
    }

    void ResourceForm_Load(object sender, EventArgs e)
    {
      ElveRo.PG5.LanverexLib.RestoreWindowPlacement(this, "SymbolEditor", "AlignWindow", true);
    }

    public void SetLanguage()
    {
      if (m_languageManager == null)
      {
        m_languageManager = new LanguageManager(this);
      }
      m_languageManager.SetControlLanguage(this);
    }

    #endregion Constructor

    #region internal data access

    /// <summary>
    /// Built on first access only, so types passed to EnableTypes after that never appear in the
    /// grid.
    /// </summary>
    public PropertyBag Properties
    {
      get
      {
        if (null == m_objPropertyBag)
        {
          CreateObjProperties();
        };
        return m_objPropertyBag;
      }
    }

    /// <summary>
    /// Looks up a localized string by prefixing the key with @; description lookups add the suffix
    /// desc.
    /// </summary>
    internal string GetPropText(string p_prop)
    {
      return m_languageManager.GetMessage(string.Format("@{0}", p_prop));
    }

    internal string GetPropDescription(string p_prop)
    {
      return m_languageManager.GetMessage(string.Format("@{0}desc", p_prop));
    }


    internal string GetTypeDescription(string p_prop)
    {
      return m_languageManager.GetMessage(string.Format("@Valuedesc", p_prop));
    }

    private void CreateObjProperties()
    {
      // Create object
      m_objPropertyBag = new Flobbster.Windows.Forms.PropertyBag();

      // Add the mode property
      PropertySpecOptions mode = new PropertySpecOptions(GetPropText("Mode"));
      mode.Category = GetPropText("Offset");
      mode.Description = GetPropDescription("Mode");
      mode.ValuesList.Add(GetPropText("StartFrom"));
      mode.ValuesList.Add(GetPropText("OffsetTo"));
      mode.ValuesList.Add(GetPropText("Clear"));
      m_objPropertyBag.Properties.Add(mode);
 
      // Add types
      PropertySpec types;
      foreach(string p_tError in m_types.Keys)
      {
        // One free-text string property per registered type, named by its translated text.
        types = new PropertySpec(GetPropText(p_tError), typeof(string));
        types.Category = GetPropText("Types");
        types.Description = GetTypeDescription(p_tError);
        types.DefaultValue = "";
        m_objPropertyBag.Properties.Add(types);
      }

      // Hook up event handlers
      m_objPropertyBag.GetValue += new PropertySpecEventHandler(objPropertyBag_GetValue);
      m_objPropertyBag.SetValue += new PropertySpecEventHandler(objPropertyBag_SetValue);
    }

    /// <summary>
    /// Properties are matched by translated display text, so the first type whose text equals the
    /// edited name takes the value. Any Mode text other than StartFrom or OffsetTo selects Clear
    /// (2).
    /// </summary>
    protected void objPropertyBag_SetValue(object sender, PropertySpecEventArgs e)
    {
      if (e.Property.Name == GetPropText("Mode"))
      {
        if (String.Compare(e.Value.ToString(), GetPropText("StartFrom")) == 0)
          m_IndexFrom = 0;
        else if (String.Compare(e.Value.ToString(), GetPropText("OffsetTo")) == 0)
          m_IndexFrom = 1;
        else
          m_IndexFrom = 2;
      }
      else
      {
        foreach (string p_tError in m_types.Keys)
        {
          if (e.Property.Name == GetPropText(p_tError))
          {
            TypeValue p_Err = m_types[p_tError] as TypeValue;
            // An entry that is not a TypeValue ends the search without storing anything.
            if (p_Err == null) break;
            p_Err.sValue = e.Value.ToString();
            break;
          }
        } 
      }
    }

    /// <summary>
    /// Mirror of the set handler: reports the mode text for m_IndexFrom (anything above 1 shows
    /// Clear) and the stored text for a type.
    /// </summary>
    private void objPropertyBag_GetValue(object sender, PropertySpecEventArgs e)
    {
      if (e.Property.Name == GetPropText("Mode"))
      {
        if (m_IndexFrom == 0)
          e.Value = GetPropText("StartFrom");
        else if (m_IndexFrom == 1)
          e.Value = GetPropText("OffsetTo");
        else
          e.Value = GetPropText("Clear");
      }
      else
      {
        foreach (string p_tError in m_types.Keys)
        {
          if (e.Property.Name == GetPropText(p_tError))
          {
            e.Value = ((TypeValue)m_types[p_tError]).sValue;
            break;
          }
        } 
      }
    }

    /// <summary>
    /// Each new type starts with an empty value and offset 0; Hashtable.Add throws on a name
    /// already registered.
    /// </summary>
    internal void EnableTypes(List<string> p_typeList)
    {
      foreach(string p_type in p_typeList)
      {
        TypeValue type = new TypeValue();
        type.iOffset = 0;
        type.sValue = "";
        m_types.Add(p_type, type);
      }
    }

    /// <summary>
    /// Returns p_sValue unchanged unless the type is registered, the symbol has no expression part,
    /// and the user's entry for that type is non-empty and valid. Otherwise it builds a new value
    /// for the current mode, followed by the bracketed address and the name part parsed from
    /// p_sValue.
    /// </summary>
    public string GetTypeValue(string sName, string p_sType, string p_sValue)
    {

      if (m_types.ContainsKey(p_sType))
      {
        string expr = String.Empty;
        string cname = String.Empty;
        string addr = String.Empty;
        int temp = -1;
        int addrEx = 0;
        // Fills temp, addr, expr and cname from the existing value through the symbol database; an
        // empty value leaves them at -1 and empty strings.
        if (!String.IsNullOrEmpty(p_sValue))
          Symbols.GetAddressSizeValue(p_sValue, ref temp, ref addr, ref expr, ref cname);

        if (String.IsNullOrEmpty(p_sValue) || expr.Length == 0)
        {
          // Evaluate new code
          int type;
          string overwrite;
          overwrite = ((TypeValue)m_types[p_sType]).sValue;
          StringBuilder value = new StringBuilder();
          if (overwrite.Length > 0 && CheckValueDefinition(ref overwrite))
          {
            // A non-integer entry is treated as an expression and marked with type -1.
            if (!int.TryParse(overwrite, out type))
              type = -1;

            if (m_IndexFrom == 0)
            {
              // check if expr is junk
              if (expr.StartsWith("{") && expr.EndsWith("}")) expr = String.Empty;
              // create value
              String noBrAdr = addr.Replace("[", "");
              noBrAdr = addr.Replace("[", "");
              // In StartFrom mode, a non-integer entry yields "{entry + offset}" and an integer
              // entry yields entry plus offset. The offset then grows by the address when that
              // parses as an integer, otherwise by 1. For example, entry 100, offset 0 and address
              // 4 give "100", and the next symbol of this type gets 104.
              if (type == -1)
              {
                value.AppendFormat("{{{0} + {1}}}", overwrite, ((TypeValue)m_types[p_sType]).iOffset);
                if (int.TryParse(noBrAdr, out addrEx))
                  ((TypeValue)m_types[p_sType]).iOffset += addrEx;
                else
                  ((TypeValue)m_types[p_sType]).iOffset += 1;
              }
              else if (int.TryParse(noBrAdr, out addrEx))
              {
                value.Append(type + ((TypeValue)m_types[p_sType]).iOffset);
                ((TypeValue)m_types[p_sType]).iOffset += addrEx;
              }
              else
              {
                value.Append(type + ((TypeValue)m_types[p_sType]).iOffset);
                ((TypeValue)m_types[p_sType]).iOffset += 1;
              }
            }
            else if (m_IndexFrom == 1)
            {
              // In OffsetTo mode the symbol's parsed integer is shifted: temp 10 with entry 5
              // gives "15", or "{10 + ($ * 5)}" when the name contains # or $. A non-integer entry
              // gives "{10 + entry}". Without a parsed integer the value stays as it was.
              if (temp > -1)
              {
                if (type > -1)
                {
                  if (sName.Contains("#") || sName.Contains("$"))
                    value.AppendFormat("{{{0} + ($ * {1})}}", temp, type);
                  else
                    value.Append(temp + type);
                }
                else
                  value.AppendFormat("{{{0} + {1}}}", temp, overwrite);
              }
              else
              {
                return p_sValue;
              }
                
            }
            else
            {
              // Clear
              if (overwrite != "1")
                return p_sValue;
              // check if expr is junk
              if (expr.StartsWith("{") && expr.EndsWith("}")) expr = String.Empty;
            }
            // In Clear mode only an entry of "1" gets here, with the builder still empty, so the
            // result holds just the address and name parts, each preceded by a space.
            if (expr.Length > 0)
            {
              value.Append(" ");
              value.Append(expr);
            }

            if (addr.Length > 0)
            {
              value.Append(" ");
              value.Append(string.Format("[{0}]", addr));     
            }

            if (cname.Length > 0)
            {
              value.Append(" ");
              value.Append(cname);     
            }
            return value.ToString();
          }
        }
      }
      return p_sValue;
    }

    #endregion internal data access

    #region Button handling
    /// <summary>
    /// Must run after EnableTypes, since it triggers the one-time construction of the property bag.
    /// </summary>
    internal void Init()
    {
      propGrid.SelectedObject = Properties;
    }

    /// <summary>
    /// An empty value counts as valid. Otherwise field 1 of it is extracted and evaluated, and a
    /// nonzero status rejects it.
    /// </summary>
    private bool CheckValueDefinition(ref string sVal)
    {
      if (sVal.Length > 0)
      {
        int ty;
        string strAr = ElveRo.PG5.SymbolDB.Symbols.EvaluateField(sVal, 1);
        if (Sasm52.EvaluateExpression(strAr, out ty) != 0)
          return false;
      }
      return true;
    }

    private void btOK_Click(object sender, EventArgs e)
    {
      // Each failing type shows its own message box, so several may appear. DialogResult is set
      // only when none failed, which keeps the dialog open otherwise.
      bool bDlgOk = true;
      string p_TypeError;

      if (m_IndexFrom < 2) // On Mode 0 and 1 we check also the fields
      {
        foreach (string p_tError in m_types.Keys)
        {
          p_TypeError = ((TypeValue)m_types[p_tError]).sValue;
          if (!CheckValueDefinition(ref p_TypeError))
          {
            MessageBox.Show(string.Format(GetPropText("TypeError"), p_tError), "Symbol Editor");
            bDlgOk = false;
          }
        }
      }
      else // On clear mode we check only for 0 and 1
      {
        string tmp;
        foreach (string p_tError in m_types.Keys)
        {
          tmp = ((TypeValue)m_types[p_tError]).sValue;
          if (!String.IsNullOrEmpty(tmp) && 
               tmp != "0" && 
               tmp != "1")
          {
            MessageBox.Show(string.Format(GetPropText("ClearTypeError"), p_tError), "Symbol Editor");
            bDlgOk = false;
          }
        }
      }
      if (bDlgOk)
        DialogResult = DialogResult.OK;
    }
    #endregion Button handling

    #region Windows Form Designer generated code
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.btCancel = new System.Windows.Forms.Button();
      this.btOK = new System.Windows.Forms.Button();
      this.propGrid = new System.Windows.Forms.PropertyGrid();
      this.SuspendLayout();
      // 
      // btCancel
      // 
      this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(177, 336);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 1;
      this.btCancel.Text = "Cancel";
      this.btCancel.UseVisualStyleBackColor = true;
      // 
      // btOK
      // 
      this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btOK.Location = new System.Drawing.Point(96, 336);
      this.btOK.Name = "btOK";
      this.btOK.Size = new System.Drawing.Size(75, 23);
      this.btOK.TabIndex = 2;
      this.btOK.Text = "OK";
      this.btOK.UseVisualStyleBackColor = true;
      this.btOK.Click += new System.EventHandler(this.btOK_Click);
      // 
      // propGrid
      // 
      this.propGrid.Location = new System.Drawing.Point(12, 12);
      this.propGrid.Name = "propGrid";
      this.propGrid.Size = new System.Drawing.Size(240, 316);
      this.propGrid.TabIndex = 4;
      this.propGrid.ToolbarVisible = false;
      // 
      // ResourceForm
      // 
      this.AcceptButton = this.btOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(264, 366);
      this.Controls.Add(this.propGrid);
      this.Controls.Add(this.btOK);
      this.Controls.Add(this.btCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ResourceForm";
      this.Text = "Align Addresses";
      this.ResumeLayout(false);
    }
    #endregion

  }

  /// <summary>
  /// Per-type state shared by the grid and GetTypeValue: sValue holds the user's entry, and iOffset
  /// is the running offset that StartFrom adds and then advances for each symbol of that type.
  /// </summary>
  internal class TypeValue
  {
    public string sValue;
    public int iOffset;
  }
}
