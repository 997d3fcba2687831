/*
 * Main window of an Ethernet RIO network configurator that the Project Manager starts with a
 * command line. The constructor loads options, language and docking setup, then parses the
 * arguments. Some commands (validate, file saved, rename symbols) run at once without a window and
 * end the program. The others are stored and run by the Load handler after it reads the network
 * file, fills the network, media mapping and errors views and validates. Menu commands then
 * create, edit, import, copy, delete and renumber stations in the shared Program.Network, and most
 * of them send delimited messages to the Project Manager between a lock and an unlock.
 * ValidateNetwork is rerun after nearly every change, and closing asks to save or confirm before
 * unlocking.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Media;
using System.Text;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;
using System.Threading;
using Syncfusion.Runtime.Serialization;

using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.MessageWindow;
using ElveRo.PG5.Messages;
using ElveRo.PG5.Printing;
using ElveRo.PG5.SRIO.Printing;

namespace ElveRo.PG5.SRIO
{
   /// <summary>
   /// The form is its own language source through ILanguage. The views and dialogs reach it through
   /// Program.MainForm for errors, strings, Project Manager messages and station changes, so its
   /// public members act as the application's shared services.
   /// </summary>
   public class MainForm : System.Windows.Forms.Form, ILanguage {

      /// <summary>
      /// The same key is passed to RestoreWindowPlacement and SaveWindowPlacement, so the window
      /// placement is stored under the same per-user name as the print settings.
      /// </summary>
      private const string SPECIFIC_PRINT_SETTINGS_FILE = "SRio52"; //used to customize all per-user print settings

      //window messages
      private const int WM_ACTIVATE = 0x0006;
      /// <summary>
      /// WndProc hands these five messages to the desktop docking client only while docking is both
      /// enabled and subscribed; WM_ACTIVATE is checked in every case.
      /// </summary>
      private const int WM_WINDOWPOSCHANGING = 0x0046;
      private const int WM_WINDOWPOSCHANGED = 0x0047;
      private const int WM_NCHITTEST = 0x0084;
      private const int WM_SYSCOMMAND = 0x0112;
      private const int WM_SIZING = 0x0214;
      private const int WM_MOVING = 0x0216;

      /// <summary>
      /// Passed to ShowWindow to restore another window that may be minimized (an instance already
      /// editing this network, or the Project Manager) before it is brought to the foreground.
      /// </summary>
      private const int SW_RESTORE = 9;

      //delimiter of the messages sent to the Project Manager
      private const char MessageDelimiter = '\u007F';

      /// <summary>
      /// Created in the constructor. Only renumbering manager addresses, renumbering IDs and
      /// transfer-rate changes are registered here through AddAction. DoDeleteStations clears it,
      /// because the saved undo lists walk the station list and do not survive a change to it.
      /// </summary>
      public UndoRedoManager UndoRedoManager;
      /// <summary>
      /// Created on the first SetLanguage call, which the constructor makes right after
      /// InitializeComponent; getString dereferences it, so no localized string can be fetched
      /// before that call.
      /// </summary>
      public LanguageManager LanguageManager;
      /// <summary>
      /// Built from the executable folder and the current language; ShowHelp does its own file
      /// search and does not go through this object.
      /// </summary>
      public ElveRo.PG5.HelpManagement.HelpManager HelpManager;
      /// <summary>
      /// Loaded from the per-user ini file before InitializeComponent; its UseDesktopDocking entry
      /// is read at start-up and again after the Options dialog closes with OK.
      /// </summary>
      public Options Options;

      //some strings to allow localisation
      protected string sUndo;
      protected string sRedo;
      protected string sCut;
      protected string sCopy;
      protected string sPaste;
      protected string sDelete;
      /// <summary>
      /// Used by StatusBarMessage whenever it is given null, which is how every operation resets
      /// the status bar when it finishes.
      /// </summary>
      protected string sReady;

      //desktop docking
      private DesktopDockingClient DesktopDockingClient;
      /// <summary>
      /// True only while DesktopDockingClient.Subscribe has succeeded and no Unsubscribe has
      /// followed; WndProc forwards window messages only when this and bUseDesktopDocking are both
      /// set.
      /// </summary>
      private bool bDesktopDockingSubscribed;
      /// <summary>
      /// When false, the window placement is restored and saved through the per-user settings
      /// instead of the docking client.
      /// </summary>
      private bool bUseDesktopDocking;

      /// <summary>
      /// Owns the print document, per-user print settings and the setup form; the menu handlers
      /// only forward to it.
      /// </summary>
      PrintManager<RioPrintDocument, RioSpecificPrintSettings, PrintSetupForm> printManager;

      [Browsable(false)]
      public NetworkView NetworkView { get { return networkView1; } } //used by TransferRatesOverviewForm
      [Browsable(false)]
      public MediaMappingView2 MediaMappingView { get { return mediaMappingView2; } } //used by TransferRatesOverviewForm


      /** Set if the main form is opened (just before it is shown) */
      protected bool bMainFormOpened;
      /** Set if the main form is loaded (once it is shown) */
      protected bool bMainFormLoaded;
      /** Set if the app is closing */
      protected bool bClosing;

      /// <summary>
      /// Replaced by the localized title in SetLanguage before it is used for the window text, the
      /// docking subscription and message box captions.
      /// </summary>
      public string Title = "Lanverex PG5 RIO Network Configurator";


      /// <summary>
      /// Commands accepted on the command line. ProcessCommandLine runs Validate, FileSaved and
      /// RenameSymbols itself and ends the program; the other parsed ones wait in m_Command until
      /// ExecuteCommandLine runs them after loading.
      /// </summary>
      public enum Command {
         None,
         New,
         Edit,
         Modified,
         Delete,
         DeleteAll,
         FileSaved,
         Validate,
         Renamed,
         Copied,
         SelectSymbol,
         RenameSymbols
      }
      /// <summary>
      /// Set by ProcessCommandLine and consumed by ExecuteCommandLine, which resets it to None
      /// before acting so a stored command runs once.
      /// </summary>
      protected Command m_Command;
      /// <summary>
      /// Path argument of the stored command; cleared together with m_Command when the command is
      /// taken.
      /// </summary>
      protected string m_sCommandPath;
      /// <summary>
      /// Set only for /sym=; ExecuteCommandLine reads it but does not clear it.
      /// </summary>
      protected string m_sSymbol;

      /// <summary>
      /// Saved by ValidateNetwork before it shows its own progress text and restored afterwards, so
      /// the status bar returns to what an outer operation was showing.
      /// </summary>
      public string sLastStatusBarMessage;
      /// <summary>
      /// Cached chm path, null until ShowHelp first finds a file; a failed search leaves it null so
      /// the next request searches again.
      /// </summary>
      protected string sHelpPath;
      /// <summary>
      /// Set while ShowHelp shows its error box, so a help request raised during that box returns
      /// at once instead of opening a second error.
      /// </summary>
      protected bool bShowingHelpError;

      //associate with DockingManager
      protected Form helpParentForm;

      /// <summary>
      /// Modified state the title bar last showed; OnUpdateUI edits the asterisk only when
      /// Program.Network.IsModified differs from it.
      /// </summary>
      protected bool bWasModified;
      /// <summary>
      /// Configuration file the next new station is based on. It is set to the default
      /// configuration path on the first NewStation and then follows whatever the new-station
      /// dialog returns.
      /// </summary>
      private string m_sBasedOnPath;    // used only for NewStation(s)

      /// <summary>
      /// Re-entry guard: while a deletion runs, DeleteStations returns at once.
      /// </summary>
      protected bool bDeletingStations;
      /// <summary>
      /// Remembers the retain-in-project choice of the last delete dialog. DoDeleteStations turns
      /// true into a "Remove" message and false into "Delete".
      /// </summary>
      protected bool bDontDelete;

      /// <summary>
      /// Times each full validation run so slow networks can switch automatic validation off.
      /// </summary>
      protected Stopwatch stopWatch = new Stopwatch();
      /// <summary>
      /// A full validation that takes longer than this sets bValidationDisabled, for example a run
      /// of 1200 ms against the limit of 1000.
      /// </summary>
      protected int MaxValidationTimeMS = 1000;
      /// <summary>
      /// While set, ValidateNetwork only refreshes the station count in the dock label. Explicit
      /// validation, saving, closing and the renumbering commands clear it first so the check
      /// really runs.
      /// </summary>
      protected bool bValidationDisabled;

      public delegate void UpdateEventHandler(object sender, UpdateEventArgs e);
      /// <summary>
      /// The views listen here. Station additions, selections, deletions, edits, renames and device
      /// configuration changes are pushed through this event with the station ID in
      /// UpdateEventArgs, and every raise is skipped when nothing subscribed.
      /// </summary>
      public event UpdateEventHandler m_OnUpdateEventHandler;

      //import
      protected OpenFileDialog importDlg;
      /// <summary>
      /// Start folder of the import dialog: the project folder at first, then two folders up from
      /// the last imported device file.
      /// </summary>
      protected string sImportDir;

      //designer
      private IContainer components;
      private ElveRo.PG5.StatusBarControl.StatusBar statusStrip1;
      public ElveRo.PG5.MessageWindow.MessageWindow messageWindow1;
      private MainFrameBarManager mainFrameBarManager1;
      private ParentBarItem parentBarItem1;
      private Bar bar1;
      private BarItem idSaveMediaMapping;
      private BarItem idPrint;
      private BarItem idExit;
      private ParentBarItem parentBarItem2;
      private BarItem barItem9;
      private BarItem barItem10;
      private BarItem barItem11;
      private BarItem barItem12;
      private BarItem barItem13;
      private BarItem barItem14;
      private BarItem barItem15;
      private ParentBarItem parentBarItem3;
      private BarItem barItem16;
      private BarItem barItem17;
      private BarItem barItem18;
      private ParentBarItem parentBarItem4;
      private BarItem barItem2;
      private BarItem barItem4;
      private BarItem barItem5;
      private ParentBarItem idTools;
      private BarItem idDefaultConfiguration;
      private BarItem idOptions;
      private ParentBarItem parentBarItem6;
      private BarItem barItem24;
      private BarItem barItem25;
      private Bar bar2;
      private ParentBarItem parentBarItem7;
      private BarItem barItem26;
      private BarItem barItem27;
      private BarItem barItem28;
      private BarItem barItem29;
      /// <summary>
      /// Public so other forms can use the same menu images.
      /// </summary>
      public ImageList imageList1;
      private BarItem idTransferRateOverview;
      private BarItem idRenumberMasterAddresses;
      private BarItem idRenumberIDs;
      private BarItem idRenumberIPAddresses;
      private BarItem idRenumberSlaveAddresses;
      private BarItem idRenameMasterSymbols;
      /// <summary>
      /// Hosts the network, media mapping and errors views. Its ActiveControl decides which
      /// ISRIOView receives menu commands and UI updates, and its dock labels show the station
      /// count.
      /// </summary>
      protected DockingManager dockingManager1;
      private BarItem barItem19;
      private BarItem barItem20;
      /// <summary>
      /// Media mapping view. Several commands end its editing first, and it is refreshed after
      /// renumbering, transfer-rate changes and symbol selection.
      /// </summary>
      protected MediaMappingView2 mediaMappingView2;
      private BarItem barItem1;
      private BarItem barItem6;
      private BarItem barItem7;
      private BarItem idPrintPreview;
      private BarItem idPrintSetup;
      /// <summary>
      /// Network view that lists stations. Error navigation and command-line commands find stations
      /// through it by file path.
      /// </summary>
      protected NetworkView networkView1;

      /// <summary>
      /// The order matters: the options and docking state file come before the designer controls,
      /// the language before any localized string, and the command line before the window exists.
      /// </summary>
      public MainForm(string[] args)
      {
         // "When an application is starting another process from an asynchronous call, it should call the
         //  AllowSetForegroundWindow() function to allow the process being called to set its window into the foreground."
         Process currentProcess = Process.GetCurrentProcess();
         Utils.AllowSetForegroundWindow((uint)currentProcess.Id);


         // The docking manager has PersistState on. The serializer singleton that stores its
         // layout is pointed at this per-user XML file before InitializeComponent creates that
         // manager.
         string sFilePath = Path.Combine(LanverexLib.GetUserLocalAppDataDir(), "SRio52.saialay");
         AppStateSerializer.InitializeSingleton(SerializeMode.XMLFile, sFilePath);  //for docking
         // Keeps the layout file name exactly as given, without an added extension.
         AppStateSerializer.AppendFileExtension = false;

         // User options are stored here
         sFilePath = Path.Combine(LanverexLib.GetLanverexPG5LocalDirectory(), "SRio52Options.ini");
         Options = new Options();
         // Loaded before InitializeComponent so the docking choice below can be read right after
         // parsing.
         Options.Load(sFilePath);

         InitializeComponent();
         // Must follow InitializeComponent because it localizes the menu bar and docking manager,
         // and must precede ProcessCommandLine, whose error texts and headless validation need the
         // LanguageManager.
         SetLanguage();

         // False means a bad command line, a missing file, or a command already run without a
         // window. Closing here leaves bMainFormOpened false, so the closing handler skips saving
         // and validation.
         if (!ProcessCommandLine(args))
         {
            this.Close();
            return;
         }


         //set current for app
         string sDir;
         // The master's folder becomes the current directory; a missing folder or a failure to
         // switch is ignored.
         if (!string.IsNullOrEmpty(Program.sMasterPath))
         {
            sDir = Path.GetDirectoryName(Program.sMasterPath);
            if (Directory.Exists(sDir))
            {
               try
               {
                  Directory.SetCurrentDirectory(sDir);
               }
               catch
               {
               }
            }
         }

         //For desktop docking
         DesktopDockingClient = new DesktopDockingClient();

         // The default "1" turns desktop docking on unless the options file says otherwise.
         bUseDesktopDocking = Options.Get("UseDesktopDocking", "1") == "1";

         if (bUseDesktopDocking)
         {
            // On success the docking client takes over the window position, so no saved placement
            // is restored.
            bDesktopDockingSubscribed = DesktopDockingClient.Subscribe(this, Title);
         }
         else
         {
            // Without desktop docking the saved placement is restored here; the closing handler
            // saves it again.
            LanverexLib.RestoreWindowPlacement(this, SPECIFIC_PRINT_SETTINGS_FILE, this.Name, true);
            bDesktopDockingSubscribed = false;
         }


         // Created only after the command line is accepted, so commands run without a window never
         // have an undo stack.
         UndoRedoManager = new UndoRedoManager();

         //Help manager (Has to be created after InitializeComponent because it uses the LanguageManager)
         string sHlp = string.Format("SRio52_{0}.chm", LanguageManager.Language);
         // sDir now holds the executable folder; it held the master folder above.
         sDir = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
         sHlp = Path.Combine(sDir, sHlp);
         // Help file name follows the language chosen in SetLanguage, for example SRio52_en.chm
         // when the language is en.
         HelpManager = new ElveRo.PG5.HelpManagement.HelpManager(sHlp, LanguageManager.Language);

         // Print settings are saved per user under the same key used for the window placement.
         printManager = new PrintManager<RioPrintDocument, RioSpecificPrintSettings, PrintSetupForm>(new RioPrintDocument(), SPECIFIC_PRINT_SETTINGS_FILE);
         printManager.HelpManager = HelpManager;

         string sDevice = getString("M001", "device not defined");
         string sTitle = string.IsNullOrEmpty(Program.sMasterPath) ? sDevice : Path.GetFileNameWithoutExtension(Program.sMasterPath);
         // Caption is "title - master file name without extension", for example "... - Master" for
         // Master.lanverex5pc, or the localized "device not defined" text when no master path is
         // known.
         this.Text = string.Format("{0} - {1}", Title, sTitle);

         // Marks that the constructor finished; OnMainFormClosing does nothing beyond ending edits
         // until this is set.
         bMainFormOpened = true;
      }

      /// <summary>
      /// Runs once on Load: it closes in favour of another window already editing the same network,
      /// otherwise it reads the network, fills the views, validates, runs the stored command and
      /// enables the form.
      /// </summary>
      private void OnMainFormLoad(object sender, EventArgs e)
      {
         // Check for Master file or command line args that need more processing
         IntPtr Handle;
         string path;
         // Network file path built from the master folder and Network.RioFileName; the instance
         // search and the read below both use it.
         string rioPath = Path.Combine(Path.GetDirectoryName(Program.sMasterPath), Network.RioFileName);
         // Program.sMasterPath is cleared during the window search and restored afterwards. When
         // another window, not this one, already has this network, that window is restored and
         // brought forward and this instance closes.
         if (!string.IsNullOrEmpty(Program.sMasterPath))
         {
            path = Program.sMasterPath;
            Program.sMasterPath = null;
            Handle = Program.PG5Messaging.FindSRIOWindow(rioPath);
            if (Handle != IntPtr.Zero && Handle != Program.PG5Messaging.Handle)
            {
               PG5Messaging.ShowWindow(Handle, SW_RESTORE);
               PG5Messaging.SetForegroundWindow(Handle);
               Close();
               return;
            }
            Program.sMasterPath = path;
         }

         //show form
         Show();
         // Paints the form before the read so the starting message is visible; the view icons need
         // the form shown first.
         this.Update();
         string sMsg = getString("M002", "Starting...");
         StatusBarMessage(sMsg, false);

         //Read the RIO network - must be after Show to show icons in list view.
         if (!Program.Network.Read(rioPath, true))
         {
            // An unreadable network file ends the program after the error box.
            sMsg = getString("M003", "Error reading network file");
            string szMsg = string.Format("{0}: '{1}'", sMsg, rioPath);
            Error(szMsg);
            Close();
            return;
         }

         // Wait cursor and disabled form while views are filled, the network validated and the
         // stored command run.
         Cursor = Cursors.WaitCursor;
         Enabled = false;

         if (Program.Network.IsReadOnly)
         {
            // Read-only networks get a suffix on the caption; OnUpdateUI uses IsReadOnly to
            // disable every editing command.
            this.Text = this.Text + " " + getString("M004", "(Read-Only)");
         }

         // Both views read from Program.Network, so they are filled only after the successful read
         // above.
         networkView1.InitializeView();
         mediaMappingView2.InitializeView();

         dockingManager1.ActivateControl(networkView1);

         // Validated before the stored command so the Errors window already lists problems when
         // the command's dialog opens.
         ValidateNetwork();

         // Runs at most one stored command; it needs the filled views to find stations by path and
         // symbols by name.
         ExecuteCommandLine();

         // Attached only now: during loading, deactivation does not end media mapping edits and
         // selecting a message does nothing.
         Deactivate += new EventHandler(DeactivateEvent);
         messageWindow1.MWMessageSelected += new MessageWindow.MessageWindow.DelegateMessageSelected(MessageSelectedEvent);

         //update dock labels for current language
         string s = getString("messageWindow1DOCKLABEL", "Errors");
         // Dock labels are set again here because the designer code wrote the English labels.
         dockingManager1.SetDockLabel(messageWindow1, s);
         s = getString("mediaMappingView2DOCKLABEL", "Media Mapping");
         dockingManager1.SetDockLabel(mediaMappingView2, s);

         // Null resets the status bar to the localized Ready text.
         StatusBarMessage(null, false);
         Cursor = Cursors.Default;
         // DoEvents runs while the form is still disabled, so messages queued during loading are
         // handled before input is accepted again.
         Application.DoEvents();
         Enabled = true;
         bMainFormLoaded = true;
      }

      /// <summary>
      /// Any refusal (an edit that cannot end, a cancelled save, a "No" on the errors prompt, a
      /// cancelled rename dialog) cancels the close and clears bClosing again.
      /// </summary>
      private void OnMainFormClosing(object sender, FormClosingEventArgs e)
      {
         // An edit in the media mapping view that cannot be ended blocks closing before anything
         // else is checked.
         if (!mediaMappingView2.EndEditing())
         {
            e.Cancel = true;
            return;
         }

         // Set before the checks so a shutdown message arriving during a dialog does not start a
         // second Close; every cancel path clears it again.
         bClosing = true;
         if (!bMainFormOpened)
         {
            // The constructor closed the form itself, so there is nothing to save, unlock or
            // store.
            return;
         }

         // A modified network goes through DoSave, which validates, asks and handles renamed
         // global symbols itself; an unmodified one is only validated and confirmed.
         if (Program.Network.IsModified)
         {
            //DoSave handles validation as required
            if (!DoSave(false))
            {
               bClosing = false;
               e.Cancel = true;
               return;
            }
         }
         else
         {
            //Validate network and ask user what to do
            Cursor = Cursors.WaitCursor;
            // Cleared so validation really runs even if a slow earlier run had switched it off.
            bValidationDisabled = false;
            bool bOk = ValidateNetwork();
            Cursor = Cursors.Default;

            if (!bOk)
            {
               string szMsg = getString("M005", "The RIO network contains errors, see Errors window.\n\nDo you really want to exit?");
               DialogResult result = MessageBox.Show(szMsg, Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
               if (result != DialogResult.Yes)
               {
                  bClosing = false;
                  e.Cancel = true;
                  return;
               }
            }

            // Only reached in the unmodified branch, because DoSave already handles renamed global
            // symbols when it saves.
            if (!ManageGlobalSymbolRenaming())
            {
               bClosing = false;
               e.Cancel = true;
               return;
            }
         }

         Cursor = Cursors.WaitCursor;

         // Sent on every completed close, even when no lock was taken in this session.
         UnlockSPM();
         networkView1.SaveColumnWidths();

         // Desktop docking keeps the placement itself, otherwise it is saved here
         if (bUseDesktopDocking)
         {
            // The docking client keeps the placement, so only the subscription is released;
            // otherwise the placement is saved for the next start.
            DesktopDockingClient.Unsubscribe();
         }
         else
         {
            LanverexLib.SaveWindowPlacement(this, SPECIFIC_PRINT_SETTINGS_FILE, this.Name);
         }
      }

      /// <summary>
      /// Returns false only when the user cancels the rename dialog. When global symbols were
      /// renamed and the dialog is accepted, the Project Manager is told the network file was
      /// saved; with no renamed symbols it returns true without any message.
      /// </summary>
      protected bool ManageGlobalSymbolRenaming()
      {
         if (Program.Network.GlobalSymbolRenamed())
         {
            //ask the user what s/he wants to do
            RenameGlobalSymbolsForm2 dlg = new RenameGlobalSymbolsForm2();
            DialogResult result = dlg.ShowDialog(this);
            if (result == DialogResult.Cancel)
            {
               return false;
            }

            //for the message window text update
            this.Update();
            // The update lets the message window repaint before the notification is sent.
            Program.PG5Messaging.SPMNotifyFileSaved(Program.sMasterPath, Program.Network.FilePath);
         }
         return true;
      }

      /// <summary>
      /// Routes a selected error to its source. Messages without ErrorInfo may open the network
      /// properties, ErrorInfo without a module selects the station in the network view, and
      /// ErrorInfo with a module selects the symbol or opens the master's configuration.
      /// </summary>
      protected void MessageSelectedEvent(object sender, MessageSelectionEventArgs e)
      {
         // Non-network messages are matched by their Item text against the localized
         // NetworkPropertiesForm string; any other message without location data only shows an
         // error.
         Network.ErrorInfo errInfo = e.Message.Tag as Network.ErrorInfo;
         if(errInfo == null)
         {
            //support for network properties messages
            string network = LanguageManager.GetString("NetworkPropertiesForm", "NetworkPropertiesForm");
            if (e.Message.Item == network)
            {
               OnNetworkProperties(sender, EventArgs.Empty);
               return;
            }

            string sMsg = getString("M007", "Error location not available");
            Error(sMsg);
            return;
         }


         // A null module means the error belongs to the station as a whole, so the network view is
         // shown or activated and the station selected by its file path.
         if(errInfo.Module == null)
         {
            if(!networkView1.Visible)
            {
               OnViewNetworkWindow(this, EventArgs.Empty);
            }
            else
            {
               dockingManager1.ActivateControl(networkView1);
            }
            Network.Station stn = networkView1.SelectStationFromPath(errInfo.Station.FilePath);
            if (stn == null)
            {
               string sMsg = getString("M008", "RIO not found");
               Error(sMsg + ": " + Path.GetFileNameWithoutExtension(errInfo.Station.FilePath));
            }
            return;
         }


         // Symbol-level errors need the media mapping view visible before a symbol can be selected
         // in it.
         if (!mediaMappingView2.Visible)
         {
            OnViewMediaMapping(this, EventArgs.Empty);
         }
         else
         {
            dockingManager1.ActivateControl(mediaMappingView2);
         }

         //Check if the error is for SRIOMaster
         if (string.Compare(errInfo.Station.FilePath, Program.sMasterPath, StringComparison.OrdinalIgnoreCase) == 0)
         {
            string sDevFilePath = Path.ChangeExtension(Program.sMasterPath, ".saiadev");

            if (!Utils.OpenDeviceConfigurator(sDevFilePath, null, false))
            {
               string sMsg = getString("M009", "Failed to start Device Configurator");
               Error(sMsg);
               return;
            }
         }
         else
         {
            // A null result means the station, module and symbol from the error no longer match
            // anything in the view.
            TreeListView.Node sym = mediaMappingView2.SelectSymbol(errInfo.Station, errInfo.Module, errInfo.Symbol);
            if (sym == null)
            {
               string sMsg = getString("M010", "Symbol not found");
               Error(sMsg);
            }
         }
      }

      protected void DeactivateEvent(object sender, System.EventArgs e)
      {
         // Ends pending media mapping edits when the form loses activation; WndProc does the same
         // on WM_ACTIVATE.
         mediaMappingView2.EndEditing(true);
      }

      #region Initialisation
      //-----------------------------------------------------------------------
      public void SetLanguage()
      {
         // The application language drives both the UI strings and the help file name; it is fixed
         // before the LanguageManager is created so the manager starts in the right language.
         string sLanguage = LanverexLib.GetAppLanguage();
         if (sLanguage == "it")
         {
            //S-RIO doesn't support Italian
            sLanguage = "en";
         }

         // The static language setting is changed on every call, while the manager instance is
         // created only once.
         ElveRo.PG5.LanguageManagement.LanguageManager.Language = sLanguage;

         // Reused on later calls; the manager created here is also handed to Program.Network so
         // the network can translate its texts.
         if (LanguageManager == null)
         {
            LanguageManager = new LanguageManager(this);
         }

         // Localizes the form's controls, menu bar items and dock labels from the same resource
         // set.
         LanguageManager.SetControlLanguage(this, mainFrameBarManager1, dockingManager1, null);
 
         //must be managed before the data is loaded because it needs to keep track of the changes
         Program.Network.LanguageManager = LanguageManager;

         //get strings
         Title = getString("MainForm", "Lanverex PG5 RIO Network Configurator");
         // Cached here because OnUpdateUI rewrites these menu texts on every update pass.
         sUndo = getString("M069", "&Undo");
         sRedo = getString("M070", "&Redo");
         sCut = getString("M071", "Cu&t");
         sCopy = getString("M072", "&Copy");
         sPaste = getString("M073", "&Paste");
         sDelete = getString("M074", "&Delete");
         // Shown whenever StatusBarMessage gets null.
         sReady = getString("M015", "Ready");
      }

      //Internal use only
      //-----------------------------------------------------------------------
      protected string getString(string sID, string sDefault)
      {
         //language support
         string s = LanguageManager.GetString(this.Name, sID);

         // Null and empty both fall back, so a missing ID "M999" with default "Ready" yields
         // "Ready".
         if (s == null || s.Length == 0)
         {
            return sDefault;
         }
         return s;
      }

      //External use only
      public string GetString(string sID, string sDefault)
      {
         //language support
         return getString(sID, sDefault);
      }


      /// <summary>
      /// Localizes the dock context menu. One counter numbers top-level items and their children in
      /// menu order, so the IDs are dockContextMenu_0, _1 and so on.
      /// </summary>
      private void OnDockContextMenu(object sender, Syncfusion.Windows.Forms.Tools.DockContextMenuEventArgs arg)
      {
         //language support for dock manager context menu
         int index = 0;

         foreach (BarItem item in arg.ContextMenu.ParentBarItem.Items)
         {
            // Hides whichever top-level item is reached when the counter is 2: with two plain
            // items first that is the third; a parent with children earlier moves the counter past
            // 2 and nothing is hidden.
            if (index == 2)
            {
               item.Visible = false;
            }

            string sID = "dockContextMenu_" + index++;
            item.Text = getString(sID, item.Text);

            // Child items take the following numbers, so a parent at number 1 with two children
            // gives them 2 and 3 and the next top-level item becomes 4.
            if (item is ParentBarItem)
            {
               ParentBarItem pbar = (ParentBarItem)item;
               foreach (BarItem p in pbar.Items)
               {
                  sID = "dockContextMenu_" + index++;
                  p.Text = getString(sID, p.Text);
               }
            }
         }
      }
      #endregion

      #region Command line handling
      //-----------------------------------------------------------------------
      protected override void WndProc(ref Message m)
      {
         //For desktop docking
         //Do not process some window messages if we are not subscribed
         if (bUseDesktopDocking && bDesktopDockingSubscribed)
         {
            // Cases that break still fall through to the normal processing below; the cases that
            // return keep the message from the base window procedure.
            switch (m.Msg)
            {
               case WM_WINDOWPOSCHANGING:
                  // Lets the docking client adjust or record the position while the window is
                  // moved or resized.
                  DesktopDockingClient.OnWindowPosChanging(m.WParam, m.LParam);
                  break;

               case WM_WINDOWPOSCHANGED:
                  DesktopDockingClient.OnWindowPosChanged(m.WParam, m.LParam);
                  break;

               case WM_NCHITTEST:
                  // The base procedure computes the hit-test first; the docking client may then
                  // replace the result, and returning skips a second base call that would
                  // overwrite it.
                  base.WndProc(ref m);
                  m.Result = (IntPtr) DesktopDockingClient.OnNcHitTest((uint) (int) m.Result);
                  return;

               case WM_MOVING:
                  DesktopDockingClient.OnMoving(m.WParam, m.LParam);
                  break;

               case WM_SIZING:
                  // Sizing is reported through OnMoving, the same client method used for
                  // WM_MOVING.
                  DesktopDockingClient.OnMoving(m.WParam, m.LParam);
                  break;

               case WM_SYSCOMMAND:
                  // A true return means the docking client handled the system command, so the base
                  // never sees it.
                  if (DesktopDockingClient.OnSysCommand(m.WParam, m.LParam))
                  {
                     return;
                  }
                  break;

               default:
                  // The docking manager's registered message number is only known at run time, so
                  // it cannot be a case label.
                  if (m.Msg == (long)DesktopDockingClient.DesktopDockingMsg)
                  {
                     //Is a msg from the manager
                     DesktopDockingClient.OnMsgFromManager(ref m);
                     return;
                  }
                  break;
            }
         }

         //to clear selections in Free port data tag names grid
         if (m.Msg == WM_ACTIVATE)
         {
            // Deactivate
            if ((((int)m.WParam) & 0x0000FFFF) == 0)
            {
               // Checked for null because activation messages can arrive before
               // InitializeComponent creates the view.
               if (mediaMappingView2 != null)
               {
                  // A zero low word of wParam is WA_INACTIVE, so the window is losing activation;
                  // pending edits are ended and the message still reaches the base procedure.
                  mediaMappingView2.EndEditing(true);
               }
            }
         }
         else if (Program.PG5Messaging != null && m.Msg == Program.PG5Messaging.MsgShutdown)
         {
            // The Project Manager's shutdown message closes the form unless a close is already
            // running; the message is not passed to the base procedure.
            if (!bClosing)
            {
               this.Close();
            }
            return;
         }

         base.WndProc(ref m);
      }

      /// <summary>
      /// Decodes the command line. Returns false if the application must not continue.
      /// </summary>
      public bool ProcessCommandLine(string[] args)
      {
         // Parsing errors are collected in badCommandLine instead of returning, so every argument
         // is scanned and a single error is shown at the end.
         Command command = Command.None;
         string sDevicePath = "";
         string sCommandPath = "";
         string sSymbol = null;

         bool badCommandLine = false;
         int i;

         // Each argument is matched case-insensitively on its prefix, so "/EDIT=a.x" and
         // "/edit=a.x" both give Edit with path "a.x".
         for (i=0; i<args.Length; i++)
         {
            // This is a fixed argument for having more info in command line args
            if (String.Compare(args[i], 0, "/device=", 0, 8, StringComparison.OrdinalIgnoreCase) == 0)
            {
               // /device= may appear with any command and gives the master device file, the only
               // mandatory argument.
               sDevicePath = args[i].Substring(8);

               // A device that differs from an already known master path is rejected, so this
               // instance never switches master.
               if (Program.sMasterPath != null && String.Compare(sDevicePath, Program.sMasterPath, StringComparison.OrdinalIgnoreCase) != 0)
               {
                  badCommandLine = true;
               }
            }
            else
            {
               // The other ones are exclusive, one can't mix commands
               if (command != Command.None)
               {
                  // Command switches are exclusive: in "/new /deleteall" the second switch marks
                  // the line bad, although command still takes the last one parsed.
                  badCommandLine = true;
               }

               if (String.Compare(args[i], "/new", StringComparison.OrdinalIgnoreCase) == 0)
               {
                  // /new, /deleteall and /validate must match exactly, so "/newx" falls through to
                  // the bad-argument branch.
                  command = Command.New;
               }
               else if (String.Compare(args[i], 0, "/edit=", 0, 6, StringComparison.OrdinalIgnoreCase) == 0)
               {
                  command = Command.Edit;
                  sCommandPath = args[i].Substring(6);
               }
               else if (String.Compare(args[i], 0, "/delete=", 0, 8, StringComparison.OrdinalIgnoreCase) == 0)
               {
                  command = Command.Delete;
                  sCommandPath = args[i].Substring(8);
               }
               else if (String.Compare(args[i], 0, "/modified=", 0, 10, StringComparison.OrdinalIgnoreCase) == 0)
               {
                  command = Command.Modified;
                  sCommandPath = args[i].Substring(10);
               }
               else if (String.Compare(args[i], 0, "/filesaved=", 0, 11, StringComparison.OrdinalIgnoreCase) == 0)
               {
                  command = Command.FileSaved;
                  sCommandPath = args[i].Substring(11);
               }
               else if (String.Compare(args[i], "/deleteall", StringComparison.OrdinalIgnoreCase) == 0)
               {
                  command = Command.DeleteAll;
               }
               else if (String.Compare(args[i], "/validate", StringComparison.OrdinalIgnoreCase) == 0)
               {
                  command = Command.Validate;
               }
               else if (String.Compare(args[i], 0, "/copied=", 0, 8, StringComparison.OrdinalIgnoreCase) == 0)
               {
                  command = Command.Copied;
                  // The path given is the station being copied; ExecuteCommandLine passes it to
                  // CopyStation as the source.
                  sCommandPath = args[i].Substring(8); //Copy original
               }
               else if (String.Compare(args[i], 0, "/sym=", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
               {
                  command = Command.SelectSymbol;
                  // The symbol name is kept only in the local variable until validation succeeds;
                  // it reaches m_sSymbol at the end.
                  sSymbol = args[i].Substring(5);
               }
               else if (String.Compare(args[i], 0, "/renamesymbols=", 0, 15, StringComparison.OrdinalIgnoreCase) == 0)
               {
                  command = Command.RenameSymbols;
                  sCommandPath = args[i].Substring(15);
               }
               else
               {
                  // Any unknown switch makes the whole line invalid.
                  badCommandLine = true;
               }
            }
         }

         string sMsg;

         //The only file needed is the /device path to the SRIOMaster.lanverex5pc
         if (string.IsNullOrEmpty(sDevicePath))
         {
            // A missing /device= is reported as a bad command line, while a device file that does
            // not exist gets its own "File not found" message.
            badCommandLine = true;
         }
         else if (!File.Exists(sDevicePath))
         {
            // Missing files return at once, before the generic bad-command-line message.
            sMsg = getString("M011", "File not found");
            Error(String.Format("{0}: {1}", sMsg, sDevicePath));
            return false;
         }

         switch (command)
         {
            case Command.New:
            case Command.DeleteAll:
            case Command.SelectSymbol:
            case Command.RenameSymbols:
               break;

            case Command.Edit:
            case Command.Modified:
            case Command.FileSaved:
            case Command.Copied:
               // These commands act on an existing file, so the path must be given and exist.
               if (string.IsNullOrEmpty(sCommandPath))
               {
                  badCommandLine = true;
               }
               else if (!File.Exists(sCommandPath))
               {
                  sMsg = getString("M011", "File not found");
                  Error(String.Format("{0}: {1}", sMsg, sCommandPath));
                  return false;
               }
               break;

            case Command.Delete:
               // Delete only needs a path, because the station file may already be gone.
               if (string.IsNullOrEmpty(sCommandPath))
               {
                  badCommandLine = true;
               }
               break;

            case Command.Validate:
               if (string.IsNullOrEmpty(sDevicePath))
               {
                  badCommandLine = true;
               }
               break;
         }

         if (badCommandLine)
         {
            // One message covers every parse error found above.
            sMsg = getString("M012", "Invalid command line, cannot continue");
            Error(sMsg);
            return false;
         }

         // Stored for ExecuteCommandLine; the headless commands below still find them set but end
         // the program first.
         m_Command = command;
         m_sCommandPath = sCommandPath;
         m_sSymbol = null;

         // Only the first call derives the master and project paths, so a later command line
         // cannot change them.
         if (Program.sMasterPath == null)
         {
            // The project file sits two levels up and is named after its folder. For example,
            // C:\P\Proj\Master\Master.lanverex5pc gives C:\P\Proj\Proj.lanverex5pj.
            Program.sMasterPath = sDevicePath;
            string path = Path.GetDirectoryName(sDevicePath);
            string path2 = Path.GetDirectoryName(path);

            string projectFilename = Path.GetFileName(path2) + ".lanverex5pj";
            Program.sProjectPath = Path.Combine(path2, projectFilename);
         }

         // Headless validation: errors go to the Project Manager's message output and set the exit
         // code to 1; returning false closes the form before it is shown.
         if (command == Command.Validate)
         {
            if (!ValidateNetwork(sDevicePath))
            {
               Program.ReturnValue = 1;
            }
            return false;
         }

         // Headless file-saved check; exit code 1 only when the network file cannot be read.
         if (command == Command.FileSaved)
         {
            if (!FileSaved(sCommandPath))
            {
               Program.ReturnValue = 1;
            }
            return false;
         }

         // Headless symbol rename; the exit code is 0 whatever the rename found.
         if (command == Command.RenameSymbols)
         {
            RenameSymbols(Program.sMasterPath, sCommandPath);
            Program.ReturnValue = 0;
            return false;
         }

         // Only SelectSymbol keeps a symbol name; every other command leaves m_sSymbol null.
         if (command == Command.SelectSymbol)
         {
            m_sSymbol = sSymbol;
         }

         return true;
      }

      //----------------------------------
      // Execute the command given on the command line
      //
      public void ExecuteCommandLine()
      {
          // check if anything to do
          if (m_Command == Command.None)
          {
              // Nothing to do when the program was started without a command switch.
              return;
          }

          // get command
          Command command = m_Command;

          // Cleared before acting, so the command cannot run twice if this method is called again.
          m_Command = Command.None;

          // get file path
          string sCommandPath = m_sCommandPath;
          // m_sCommandPath is null for New, DeleteAll and SelectSymbol; String.Compare orders null
          // before any string, so those commands never take the master branch below.
          m_sCommandPath = null;

          // Get a station based on the Command Path
          // For File reload I return the Master
          if (String.Compare(sCommandPath, Program.sMasterPath, StringComparison.OrdinalIgnoreCase) == 0)
          {
              // A Modified notice for the master file reloads the master configuration and
              // revalidates; any other command naming the master file is reported as a bug.
              if (command == Command.Modified)
              {
                  // reload
                  Program.Network.ReadMasterConfiguratorFile();
                  ValidateNetwork();
                  return;
              }
              else
              {
                  // error
                  Program.Bug();
                  return;
              }
          }

          // Only Edit, Modified and Delete address a single station; the others work on the whole
          // network or create a station.
          Network.Station station = null;

          // Get Station for path
          if (command == Command.Edit ||
              command == Command.Modified ||
              command == Command.Delete)
          {
              // Selecting the station also shows it in the network view before the command acts on
              // it.
              station = networkView1.SelectStationFromPath(sCommandPath);
              if (station == null)
              {
                  // error, except may have been deleted
                  if (command != Command.Delete)
                  {
                      string sMsg = getString("M008", "RIO not found");
                      Error(String.Format("{0}: {1}", sMsg, sCommandPath));
                  }
                  return;
              }
          }

          switch (command)
          {
            case Command.New:
                NewStation();
                break;

            case Command.Edit:
                StationProperties(station);
                break;

            case Command.Modified:
                StationModified(station);
                break;

            case Command.Delete:
                // A single-ID list goes through the normal delete path, with its confirmation
                // dialog since bSilent is false.
                List<int> stationIDs = new List<int>(1);
                stationIDs.Add(station.StationID);
                DeleteStations(stationIDs, false);
                break;

            case Command.DeleteAll:
                DeleteAllStations();
                break;

            case Command.Copied:
                // The current network file is offered as the place to look the source station up
                // in.
                CopyStation(Program.Network.FilePath, sCommandPath);
                break;

            case Command.SelectSymbol:
                // m_sSymbol was filled by ProcessCommandLine for /sym=.
                mediaMappingView2.SelectSymbol(m_sSymbol);
                break;

            default:
                Program.Bug();
                break;
          }
      }
      #endregion Command line handling

      #region Save & Validate
      /// <summary>
      /// Returns false only when the user cancels the save prompt or the rename dialog, or when the
      /// write fails. Read-only networks return true without writing.
      /// </summary>
      public bool DoSave(bool bWithoutAsking)
      {
         if (Program.Network.IsReadOnly)
         {
            return true;
         }

         //DoSave handles validation as required
         bool bOk = true;
         // Validation runs only for a modified network; an invalid network always gets the prompt,
         // even when the caller asked for no questions.
         if (Program.Network.IsModified)
         {
            Cursor = Cursors.WaitCursor;
            bValidationDisabled = false;
            bOk = ValidateNetwork();
            Cursor = Cursors.Default;

            if (!bOk)
            {
               bWithoutAsking = false;
            }
         }


         bool bSave = true;
         // An unmodified network gets no prompt and still goes on to the write below.
         if (!bWithoutAsking && Program.Network.IsModified)
         {
            string szMsg;
            if (!bOk)
            {
               szMsg = getString("M013", "The modified Ethernet RIO network contains errors.\n\nDo you want to save it?");
            }
            else
            {
               szMsg = getString("M014", "Save changes to Ethernet RIO network?");
            }

            DialogResult result = MessageBox.Show(szMsg, Title, MessageBoxButtons.YesNoCancel, (bOk ? MessageBoxIcon.Question : MessageBoxIcon.Warning));
            this.Update(); //for the error window display

            // Cancel returns false, which makes the closing handler keep the window open.
            if (result == DialogResult.Cancel)
            {
               return false;
            }
            else if (result == DialogResult.No) //Question is 'Save changes' : No means do not save changes
            {
               // No returns true without writing, so closing continues and the changes are lost.
               bSave = false;
            }
         }

         if (!bSave)
         {
            return true;
         }

         //Handle renamed global symbols
         if (Program.Network.GlobalSymbolRenamed())
         {
            //ask the user what s/he wants to do
            RenameGlobalSymbolsForm2 dlg = new RenameGlobalSymbolsForm2();
            // Cancelling the rename dialog stops the save before anything is written.
            DialogResult result = dlg.ShowDialog(this);
            if (result == DialogResult.Cancel)
            {
               return false;
            }
         }

         Cursor = Cursors.WaitCursor;
         // Null lets the network choose its own file path.
         bool bRes = Program.Network.Write(null);
         Cursor = Cursors.Default;

         // The Project Manager is notified whether or not the write succeeded; the return value
         // carries the write result.
         Program.PG5Messaging.SPMNotifyFileSaved(Program.sMasterPath, Program.Network.FilePath);
         return bRes;
      }
      #endregion

      /// <summary>
      /// Error boxes restore and activate the window first so they are not hidden behind other
      /// programs. The MsgBox helper is used only after loading finished and the plain MessageBox
      /// before.
      /// </summary>
      public void Error(string sMsg)
      {
         WindowState = FormWindowState.Normal;

         Utils.SetForegroundWindow(this.Handle);

         this.Activate();

         if (bMainFormLoaded)
         {
            MsgBox.Show(this, sMsg, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
         else
         {
            MessageBox.Show(this, sMsg, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
         }

         //for message window display
         this.Update();
      }

      #region SPM Messaging
      /// <summary>
      /// Message from the SPM that a file was saved
      /// </summary>
      public void OnSPMNotifyFileSaved(string sDevicePath, string sFilePath)
      {
          // Check file extension for .saiadev file type
          if (String.Compare(Path.GetExtension(sFilePath), ".saiadev", StringComparison.OrdinalIgnoreCase) != 0)
          {
              // should not happen
              Program.Bug();
              // Only .saiadev saves are expected from the Project Manager; anything else is
              // reported as a bug.
              return;
          }

          // With no listener nothing is updated. The station is looked up by the saved file name
          // without its extension, so RIO_01.saiadev must belong to station RIO_01.
          if (m_OnUpdateEventHandler != null)
          {
              // access the station name and see if it is in the network list
              string sStnName = Path.GetFileNameWithoutExtension(sFilePath);
              Network.Station stn = Program.Network.FindStationName(sStnName);
              if (stn == null)
              {
                  // Should not happen
                  Program.Bug();
                  return;
              }

              // update event : DeviceConfigChanged
              UpdateEventArgs args = new UpdateEventArgs(UpdateEventArgs.EventType.DeviceConfigChanged, stn.StationID);

              // Listeners reread the station's device configuration, and the network view is
              // re-sorted after them.
              this.m_OnUpdateEventHandler(this, args);

              // sort after device configurator handling
              this.NetworkView.Sort();
          }
      }
      #endregion SPM Messaging

      #region Status bar handling
      //---------------------------------------------------------------------
      public void StatusBarMessage(string sMsg, bool bError)
      {
         // Null means "back to Ready"; the unpadded text is stored so ValidateNetwork can restore
         // it.
         if (sMsg == null)
         {
            sMsg = sReady;
         }

         //store for reset in StationModified
         sLastStatusBarMessage = sMsg;
         // A space is put in front of any non-empty text, for example "Ready" becomes " Ready"; an
         // empty string stays empty.
         if (sMsg.Length > 0)
         {
             sMsg = ' ' + sMsg;
         }

         statusStrip1.SetMessage(sMsg, bError);

         // Painted at once so the text shows during long synchronous operations.
         statusStrip1.Update();

         // Only error messages play the system error sound.
         if (sMsg != null &&
             bError)
         {
            //play windows error alert
            SystemSounds.Hand.Play();
         }
      }

      /// <summary>
      /// Lets views set their own dock labels through the shared docking manager; the label length
      /// is limited by the docking manager.
      /// </summary>
      public void SetDockLabel(Control view, string text) //share the dock manager
      {
         dockingManager1.SetDockLabel(view, text);  //there is a maximum length for this!
      }
      #endregion

      #region SPM window handling
      //---------------------------------------------------------------------
      public bool IsSPMOpen()
      {
         // Looks for the Project Manager window of this project; when none exists it shows the
         // error itself, so callers just return.
         if (Program.PG5Messaging.FindSPMWindow(Program.sProjectPath))
         {
            return true;
         }

         string sMsg = getString("M016", "Cannot execute command.\nThe project is not open in Project Manager.");
         Error(sMsg);
         return false;
      }

      //---------------------------------------------------------------------
      public bool IsDeviceConfiguratorOpen()
      {
         // Opposite sense to IsSPMOpen: true means any Device Configurator window is open and the
         // error is already shown, so the caller must stop.
         if (Program.PG5Messaging.FindDeviceConguratorWindow(null) != IntPtr.Zero)
         {
            string sMsg = getString("M017", "Please close the Device Configurator before using this command.");
            Error(sMsg);
            return true;
         }
         return false;
      }
      #endregion

      #region Interactions pages/dialogs

      /// <summary>
      /// The media mapping view is shown or activated before it is told to go to the station.
      /// </summary>
      public void OnGotoMediaMapping(Network.Station stn)
      {
         if (!mediaMappingView2.Visible)
         {
            OnViewMediaMapping(this, EventArgs.Empty);
         }
         else
         {
             dockingManager1.ActivateControl(mediaMappingView2);
         }

         //go to media mapping of this station
         mediaMappingView2.OnGotoMediaMapping(stn);
      }

      /// <summary>
      /// Looks for the language's chm in the application folder, then the startup folder, then the
      /// English file in the same two folders; the first hit is cached in sHelpPath.
      /// </summary>
      public void ShowHelp(string sTopic)
      {
         // Stops re-entry while the help error box is open.
         if (bShowingHelpError)
         {
            return;
         }

         //this is associated with the dock manager
         if (helpParentForm == null)
         {
            // A hidden form created once serves as the owner of the help window.
            helpParentForm = new Form();
         }

         //if previous error don't attempt again - prevents looping on error
         if (sHelpPath == null)
         {
            string sHlp = string.Format("SRio52_{0}.chm", this.LanguageManager.CurrentLanguage);

            string sPath = Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), sHlp);
            if (!File.Exists(sPath))
            {
               // backup source directory
               sPath = Path.Combine(Application.StartupPath, sHlp);

               if (!File.Exists(sPath))
               {
                  // English fallback
                  sPath = Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), String.Format("SRio52_{0}.chm", "en"));
                  if (!File.Exists(sPath))
                  {
                     // English fallback in backup source directory
                     sPath = Path.Combine(Application.StartupPath, String.Format("SRio52_{0}.chm", "en"));
                     if (!File.Exists(sPath))
                     {
                        // The flag is held only while the error box is open; sHelpPath stays null
                        // so the next request searches again.
                        bShowingHelpError = true;
                        string sMsg = getString("M018", "Can't open help file");
                        string errMsg = String.Format("{0}:\n{1}", sMsg, sHlp);
                        Error(errMsg);
                        bShowingHelpError = false;
                        return;
                     }
                  }
               }
            }

            // Later calls skip the search and use this path.
            sHelpPath = sPath;
         }

         //show topic in .chm file sHelpPath
         Help.ShowHelp(helpParentForm, sHelpPath, HelpNavigator.Topic, sTopic + ".htm");
      }
      #endregion Interactions pages/dialogs

      #region RIO handling

      /// <summary>
      /// Checks whether a RIO name is already taken anywhere in the project: as a CPU path in the
      /// project file, or as a station in the network file of another CPU whose hardware file marks
      /// it with EthernetRio type 2.
      /// </summary>
      public bool IsDeviceNameUsed(string sRioName)
      {
         //Checks project file for all RIOs and checks network bundle reference for SRIO page used
         string sMsg;

         // A missing project file is reported as a bug and the name is treated as unused.
         if (!File.Exists(Program.sProjectPath))
         {
            sMsg = getString("M019", "Missing project file");
            Program.Bug(string.Format("{0}:\n'{1}'", sMsg, Program.sProjectPath));
            return false;
         }

         // The project file is read as an ini file; NumberOfCpus must parse as an integer or the
         // search stops with a bug report.
         string sSection = Utils.GetPrivateProfileString("Project", "NumberOfCpus", "", Program.sProjectPath);
         int nCpus = 0;
         if (!int.TryParse(sSection, out nCpus))
         {
            Program.Bug(string.Format("Invalid [Project] NumberOfCpus entry in file: \n'{0}'", Program.sProjectPath));
            return false;
         }

         // CPU sections are numbered from 1, so n = 0 reads [CPU1].
         for (int n = 0; n < nCpus; n++)
         {
            sSection = string.Format("CPU{0}", n + 1);
            string sPath = Utils.GetPrivateProfileString(sSection, "Path", "", Program.sProjectPath);

            // This compare is case-sensitive, unlike the path compares around it.
            if (string.Compare(sRioName, sPath) == 0)
            {
               return true;
            }

            // For example, the path Rio1 gives <project dir>\Rio1\Rio1.lanverex5pc.
            string sCpuPath = Path.GetDirectoryName(Program.sProjectPath) + Path.DirectorySeparatorChar + sPath + Path.DirectorySeparatorChar + sPath + ".lanverex5pc";
            // The master's own CPU is skipped, so its network does not count its own stations.
            if (string.Compare(Program.sMasterPath, sCpuPath, StringComparison.OrdinalIgnoreCase) == 0)
            {
               continue; //skip the new master
            }

            //Get 5HW NetworkType and only accept if Ethernet RIO type is 2
            sCpuPath = Path.ChangeExtension(sCpuPath, ".5hw");
            // Read from the CPU's .5hw file, which sits beside its device file.
            sSection = Utils.GetPrivateProfileString("IPModule", "EthernetRio", "", sCpuPath);

            // Only CPUs with the value "2" have a RIO network file worth searching.
            if (sSection == "2")
            {
               //Get the RIO network file and see if it has this station
               sCpuPath = Path.Combine(Path.GetDirectoryName(sCpuPath), Network.RioFileName);
               // Searches the network file kept in that CPU's folder.
               if (Program.MainForm.isRioNameUsed(sCpuPath, sRioName))
               {
                  return true;
               }
            }
         }
         return false;
      }

      protected bool isRioNameUsed(string sNetworkPath, string sRioName)
      {
         // Stations are stored relative to the network folder, for example
         // ..\RIO_01\RIO_01.lanverex5pc. They are matched ignoring case.
         string sStation = string.Format("..\\{0}\\{1}.lanverex5pc", sRioName, sRioName);
         IniFile iniFile = new IniFile();
         // An unreadable network file counts as "not used".
         if (!iniFile.Read(sNetworkPath))
         {
            return false;
         }

         // A NumberOfStations entry that does not parse is reported as a bug and also counts as
         // "not used".
         string sNum = iniFile.GetEntryValue("Network", "NumberOfStations");
         int nRIOs;
         if (!int.TryParse(sNum, out nRIOs))
         {
            //Should never happen
            Program.Bug("IsRIOUsed:3101");
            return false;
         }
         // Station sections are numbered from 0, so three stations are Stn0, Stn1 and Stn2.
         for (int i = 0; i < nRIOs; i++)
         {
            string sEntry = string.Format("Stn{0}", i);
            string sPath = iniFile.GetEntryValue(sEntry, "Path");
            if (string.Compare(sStation, sPath, StringComparison.OrdinalIgnoreCase) == 0)
            {
               return true;
            }
         }
         return false;
      }

      #endregion RIO handling

      #region Updates
      //---------------------------------------------------------------------
      public void UpdateIsModified()
      {
         //object state is changed status
         if (Program.MainForm.UndoRedoManager.UndoStackCount == 1)
         {
            // Called after an undo: when the undo stack holds exactly one entry the network is
            // marked unmodified and the UI refreshed; any other count leaves IsModified as it is.
            Program.Network.IsModified = false;
            Program.MainForm.OnUpdateUI(this, EventArgs.Empty);
         }
      }

      //---------------------------------------------------------------------
      public void OnUpdateUI(object sender, EventArgs e)
      {
         // Called by each menu item's UpdateUI event and directly with the form as sender; nothing
         // is updated before a network is loaded.
         if (Program.Network.Stations == null)
         {
            return;
         }

         // The asterisk is edited only when the modified state changed since the last pass, for
         // example "... - Master" becomes "... - Master *" and back.
         if (bWasModified != Program.Network.IsModified)
         {
            //update modified flag in main window title bar
            bWasModified = Program.Network.IsModified;
            string sTitle = this.Text;
            bool hasAsteriks = sTitle.EndsWith("*");
            if (bWasModified)
            {
               if (!hasAsteriks)
               {
                  sTitle += " *";
               }
            }
            else
            {
               if (hasAsteriks)
               {
                  sTitle = sTitle.Replace(" *", "");
               }
            }
            this.Text = sTitle;
         }

         // Direct calls stop here after updating the title, since they have no menu item to
         // enable.
         if (sender.GetType() != typeof(BarItem))
         {
            return;
         }

         BarItem menu = (BarItem)sender;

         Control active = this.dockingManager1.ActiveControl;
         // True only when the media mapping view is the active dock control, which Find and
         // Replace require.
         bool ed = (dockingManager1.ActiveControl == mediaMappingView2);

         // Commands that need stations are disabled when the list is empty.
         bool bHasStations = Program.Network.Stations.Count > 0; //Normally more than 0, but they could be lost due to corrupt files?

         //Set defaults now - handled below if done otherwise
         bool enabled = false;
         bool bChecked = false;

         bool bSet = false;
         string sText = null;

         //Pass to current view to see if it is handled, if not default action
         ISRIOView it = dockingManager1.ActiveControl as ISRIOView;
         // The active view decides first; when it reports the item as handled its enabled and
         // checked values stand, and its text replaces the menu text if given.
         if (it != null)
         {
            bSet = it.OnUpdateUI(menu.ID, ref sText, ref enabled, ref bChecked);
            if (bSet && sText != null)
            {
               menu.Text = sText;
            }
         }

         // Fallback rules used when the active view did not handle the item; every editing command
         // also needs a writable network.
         if (!bSet)
         {
            bool networkWriteable = !Program.Network.IsReadOnly;
            switch (menu.ID)
            {
               case "idSaveMediaMapping":
                  // Saving is blocked while the Project Manager builds and when nothing changed.
                  enabled = (Program.Network.IsModified && !PG5Messaging.SPMIsBuilding()) && networkWriteable;
                  break;

               case "idNewStation":
                  enabled = !PG5Messaging.SPMIsBuilding() && networkWriteable;
                  break;

               case "idPrint":
               case "idValidateNetwork":
               case "idNetworkProperties":
                  // These work in read-only networks as well.
                  enabled = true;
                  break;

               case "idUndo":
                  // The next action's description is appended, for example "&Undo Renumber IDs".
                  // The tooltip replaces each "&" by a space, giving " Undo Renumber IDs".
                  enabled = UndoRedoManager.CanUndo() && networkWriteable;
                  if (enabled)
                  {
                     menu.Text = string.Format("{0} {1}", sUndo, this.UndoRedoManager.GetUndoDescription());
                  }
                  else
                  {
                     menu.Text = sUndo;
                  }
                  //Trim off "&"
                  menu.Tooltip = menu.Text.Replace("&", " ");
                  break;

               case "idRedo":
                  enabled = UndoRedoManager.CanRedo() && networkWriteable;
                  if (enabled)
                  {
                     menu.Text = string.Format("{0} {1}", sRedo, this.UndoRedoManager.GetRedoDescription());
                  }
                  else
                  {
                     menu.Text = sRedo;
                  }
                  menu.Tooltip = menu.Text.Replace("&", " ");
                  break;

               case "idNetworkWindow":
                  enabled = true;
                  bChecked = networkView1.Visible;
                  break;

               case "idMediaMappingWindow":
                  enabled = true;
                  bChecked = mediaMappingView2.Visible;
                  break;

               case "idMessagesWindow":
                  enabled = true;
                  bChecked = messageWindow1.Visible;
                  break;

               case "idToolBar":
                  enabled = true;
                  // The toolbar menu item is checked while the Visible bit of bar2 is set.
                  bChecked = (bar2.BarStyle & BarStyle.Visible) != 0;
                  break;

               case "idTransferRateOverview":
                  enabled = bHasStations;
                  break;

               case "idRenumberIPAddresses":
               case "idRenumberMasterAddresses":
               case "idRenumberIDs":
               case "idRenameMasterSymbols":
               case "idRenumberSlaveAddresses":
                  enabled = bHasStations && networkWriteable;
                  break;

               //enabled by the views
               case "idCut":
                  // Only the text is reset here; these items stay disabled unless the active view
                  // enabled them.
                  menu.Text = sCut;
                  break;
               case "idPaste":
                  menu.Text = sPaste;
                  break;
               case "idCopy":
                  menu.Text = sCopy;
                  break;
               case "idDelete":
                  menu.Text = sDelete;
                  break;

               case "idFind":
                  // Find needs the media mapping view active, stations present and a writable
                  // network.
                  enabled = ed && bHasStations && networkWriteable;
                  break;

               case "idFindAndReplace":
                  enabled = ed && bHasStations && networkWriteable;
                  break;

               case "idImportRIO":
                  enabled = networkWriteable;
                  break;


               // Items not listed here stay disabled and unchecked when the view did not handle
               // them.
               default: break;
            }
         }

         // Written on every pass, so the values computed above replace any earlier state.
         menu.Enabled = enabled;
         menu.Checked = bChecked;
      }
      #endregion
      #region Command processing

      //-----------------------------------------------------------------------
      private void OnNewStation(object sender, EventArgs e)
      {
         // NewStation repeats this check; here it only keeps the dialog from opening.
         if (!IsDeviceConfiguratorOpen())
         {
            NewStation();
         }
      }

      private void OnSaveMediaMapping(object sender, EventArgs e)
      {
         // Saves without asking unless validation finds errors, in which case DoSave still
         // prompts.
         DoSave(true);
      }

      private void OnPrint(object sender, EventArgs e)
      {
         printManager.ShowPrintDialog();
      }

      private void OnPrintPreview(object sender, EventArgs e)
      {
         printManager.ShowPrintPreview(this);
      }

      private void OnPrintSetup(object sender, EventArgs e)
      {
         printManager.ShowPrintSetup();
      }

      private void OnExit(object sender, EventArgs e)
      {
         // Goes through OnMainFormClosing, which may save, ask or cancel.
         Close();
      }

      private void OnUndo(object sender, EventArgs e)
      {
         // The description is read before Undo, because afterwards it would describe the next
         // action on the stack.
         string sActionDescription = UndoRedoManager.GetUndoDescription();
         bool bActionDone = UndoRedoManager.Undo();

         if (!bActionDone)
         {
            string sMsg = getString("M020", "Undo is not implemented for this item");
            Error(sMsg + ":\n" + sActionDescription);
         }
      }

      private void OnRedo(object sender, EventArgs e)
      {
         string sActionDescription = UndoRedoManager.GetRedoDescription();

         // A false return means the action had no redo handler.
         if (UndoRedoManager.Redo())
         {
            return;
         }

         string sMsg = getString("M021", "Redo is not implemented for this item");
         Error(sMsg + ":\n" + sActionDescription);
      }

      private void OnValidateNetwork(object sender, EventArgs e)
      {
         // Forces a full run even if slow validation had switched it off; errors stay in the
         // Errors window and only a clean result gets a message box.
         Cursor = Cursors.WaitCursor;
         bValidationDisabled = false;
         bool bOk = ValidateNetwork(); //leaves the messages in the Error window
         Cursor = Cursors.Default;

         if (bOk)
         {
            string msg = getString("M022", "Validation complete, no errors.");
            string caption = getString("M023", "Validate Network");
            MessageBox.Show(this, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
         }
      }

      //-----------------------------------------------------------------------
      private void OnProjectManager(object sender, EventArgs e)
      {
          // Search for an already opened ProjectManager
          IntPtr spmHandle = PG5Messaging.FindWindow("Lanverex52:SpmWClass", null);
          // The window class string identifies the Project Manager's main window.
          if (spmHandle != IntPtr.Zero)
          {
              PG5Messaging.ShowWindow(spmHandle, SW_RESTORE);
              PG5Messaging.SetForegroundWindow(spmHandle);
              return;
          }
            
          // An open Project Manager window is restored and brought forward. Only when none exists
          // is a new one started with the project path.
          Utils.OpenProjectManager(Program.sProjectPath);            
      }
      #endregion Command processing

      /// <summary>
      /// The dialog result is not checked; a change is detected by comparing the broadcast flag
      /// before and after, which marks the network modified and revalidates.
      /// </summary>
      private void OnNetworkProperties(object sender, EventArgs e)
      {
          NetworkPropertiesForm dlg = new NetworkPropertiesForm();
          dlg.bBroadcast = Program.Network.Broadcast;

          dlg.ShowDialog(this);

          if (dlg.bBroadcast != Program.Network.Broadcast)
          {
              Program.Network.Broadcast = dlg.bBroadcast;
              Program.Network.IsModified = true;
              ValidateNetwork();
          }
      }

      #region Miscellaneous

      //-----------------------------------------------------------------------
      private string CreateDefaultConfiguration()
      {
         // Returns the path of the project's default configuration file, creating it when needed,
         // or null on failure. The file name depends on the master's device type code: 57 selects
         // the T668 name, any other code the RIO name.
         string sNetworkDir = Path.GetDirectoryName(Program.sMasterPath);
         string sProjectDir = Path.GetDirectoryName(sNetworkDir);

         int iPcdType = Utils.GetPcdType(Program.Network.MasterPath);
         bool isT668 = (iPcdType == 57);
         string szFilename = (isT668 ? "Default T668 Configuration" : "Default RIO Configuration");
         string sFilePath = Path.Combine(sProjectDir, szFilename + ".saiadev");

         // Create default configuration file if needed (or if 5hw file is broken)
         string sFilePathHw = Path.ChangeExtension(sFilePath, ".5hw");
         // Stays 0 when the .5hw file does not exist.
         int szFileLength = 0;
         try
         {
            System.IO.FileInfo fi = new System.IO.FileInfo(sFilePathHw);
            szFileLength = (int)fi.Length;
         }
         catch (Exception)
         {
         }

         // The files are rebuilt when the .5hw file is shorter than 180 bytes or the .saiadev file
         // is missing; a missing .5hw has length 0 and is always rebuilt.
         if (szFileLength < 180 || !File.Exists(sFilePath))
         {
            try
            {
               // Overwrites any existing .5hw file with a minimal hardware file; the .saiadev file
               // is then produced by the Device Configurator from it.
               using (StreamWriter sw = new StreamWriter(sFilePathHw, false, System.Text.Encoding.Default))
               {
                  sw.WriteLine("[Pcd]");

                  // The code written is 58 when the master's code was 57 and 42 otherwise.
                  if (isT668)
                  {
                     sw.WriteLine("PcdType=58");
                  }
                  else
                  {
                     sw.WriteLine("PcdType=42");
                  }

                  sw.WriteLine("[IPModule]");
                  sw.WriteLine("IPModuleUsed=1");
                  sw.WriteLine("IPAddress=192.168.10.100");
                  sw.WriteLine("IPSubnetMask=255.255.255.0");
                  sw.WriteLine("IPDefaultRouter=0.0.0.0");
                  sw.WriteLine("IPGateway=0.0.0.0");
                  sw.WriteLine("IPNotNetworked=1");
                  sw.WriteLine("IPClientFlags=0");
                  sw.WriteLine("IPServerFlags=0");
                  sw.WriteLine("IPNode=0");
                  sw.Close();
               }
            }
            catch (Exception)
            {
               // Any write failure returns null, so the caller gets no configuration path.
               string s = getString("M024", "Failed to create file");
               Error(String.Format("{0}: '{1}'", s, sFilePathHw));
               return null;
            }

            // A window appears on the top left corner if this progress form is not shown.
            ProgressForm prg = new ProgressForm(this);
            prg.Title = getString("M077", "Creating Default RIO Configuration");
            prg.EnableCancel = false;
            prg.EnableProgress = false;
            prg.Text2 = getString("M078", "Please wait...");

            // The Device Configurator builds the .saiadev file from the new .5hw file; the
            // progress form stays open only until this call returns.
            bool bRes = Utils.OpenDeviceConfigurator(sFilePath, "/create", true);
            prg.Close();
            if (!bRes)
            {
               string msg = getString("M009", "Failed to start Device Configurator");
               Error(msg);
               return null;
            }
         }

         // Delete old .src/.inc if any
         string sTempPath = Path.Combine(sProjectDir, "__" + szFilename + ".src");
         // Old generated files are removed on every call, for example "__Default RIO
         // Configuration.src" and its .inc, even when nothing was rebuilt.
         Utils.DeleteFile(sTempPath);
         sTempPath = Path.ChangeExtension(sTempPath, ".inc");
         Utils.DeleteFile(sTempPath);

         return sFilePath;
      }

      //-----------------------------------------------------------------------
      private void OnDefaultConfiguration(object sender, EventArgs e)
      {
         // Opens the default configuration for editing, after creating it if it did not exist yet.
         string sFilePath = CreateDefaultConfiguration();
         if (string.IsNullOrEmpty(sFilePath))
         {
            return;
         }

         bool bRes = Utils.OpenDeviceConfigurator(sFilePath, null, false);
         if (!bRes)
         {
            string msg = getString("M009", "Failed to start Device Configurator");
            Error(msg);
            return;
         }
      }

      private void OnOptions(object sender, EventArgs e)
      {
         OptionsForm dlg = new OptionsForm(Options);
         if (dlg.ShowDialog(this) == DialogResult.OK)
         {
            // Only an OK closes with the new setting applied.
            bUseDesktopDocking = Options.Get("UseDesktopDocking", "1") == "1";

            if (bUseDesktopDocking)
            {
               // The placement is saved before the first subscription so it can be restored when
               // docking is turned off later; an existing subscription is left alone.
               if(!bDesktopDockingSubscribed)
               {
                  //Only needed first time!
                  LanverexLib.SaveWindowPlacement(this, SPECIFIC_PRINT_SETTINGS_FILE, this.Name);
                  bDesktopDockingSubscribed = DesktopDockingClient.Subscribe(this, Title);
               }
            }
            else
            {
               // Switching docking off releases the subscription at once; the placement is saved
               // again when the window closes.
               DesktopDockingClient.Unsubscribe();
               bDesktopDockingSubscribed = false;
            }
         }
      }

      private void OnHelpContents(object sender, EventArgs e)
      {
         ShowHelp("Introduction");
      }

      private void OnAbout(object sender, EventArgs e)
      {
         AboutForm dlg = new AboutForm();
         dlg.ShowDialog(this);
      }

      private void OnCommandForView(object sender, EventArgs e)
      {
         // Only plain BarItem senders are routed; the item's ID goes to the active view, and
         // nothing happens when the active control is not an ISRIOView.
         if (sender.GetType() != typeof(BarItem))
         {
            return;
         }

         BarItem item = (BarItem)sender;
         ISRIOView pView = dockingManager1.ActiveControl as ISRIOView;
         if (pView != null)
         {
            pView.DoCommand(item.ID);
         }
      }

      //-----------------------------------------------------------------------
      public void OnViewNetworkWindow(object sender, EventArgs e)
      {
         //Toggle visibility
         bool bView = !(networkView1.Visible == true);

         // Shows the view when hidden and hides it when visible; a view made visible is also
         // activated.
         dockingManager1.SetDockVisibility(networkView1, bView);
         if(bView)
         {
             dockingManager1.ActivateControl(networkView1);
         }
      }

      //-----------------------------------------------------------------------
      public void OnViewMediaMapping(object sender, EventArgs e)
      {
         //Toggle visibility
         bool bView = !(mediaMappingView2.Visible == true);

         // Same toggle as the network view, for the media mapping view.
         dockingManager1.SetDockVisibility(mediaMappingView2, bView);
         if(bView)
         {
             dockingManager1.ActivateControl(mediaMappingView2);
         }
      }

      public void OnViewMessages(object sender, EventArgs e)
      {
         //Toggle visibility
         bool bView = !(messageWindow1.Visible == true);

         // Same toggle for the Errors window.
         dockingManager1.SetDockVisibility(messageWindow1, bView);
         if(bView)
         {
             dockingManager1.ActivateControl(messageWindow1);
         }
      }

      /// <summary>
      /// XOR flips only the Visible bit and keeps the other style bits of the toolbar.
      /// </summary>
      private void OnViewToolbar(object sender, EventArgs e)
      {
         //Toggle visibility bit field:
         bar2.BarStyle ^= BarStyle.Visible;
      }
      #endregion Miscellaneous

      #region Communication with SPM handling
      //------------------------------------------------------------------
      public bool LockSPM()
      {
         // Lock requires an open Project Manager; a reply of 0 means it is busy and the calling
         // operation must stop.
         if(!Program.MainForm.IsSPMOpen())
         {
            return false;
         }

         //Send lock
         if (Program.PG5Messaging.SendMessageToSPM(Program.AppID, "Lock") == 0)
         {
            string sMsg = getString("M025", "Project Manager is busy, the command was not executed, please retry.");
            Error(sMsg);
            return false;
         }
         return true;
      }

      //------------------------------------------------------------------
      public bool UnlockSPM()
      {
         // Sends Unlock up to ten times and returns true at the first send whose reply is 0; ten
         // non-zero replies give false.
         for (int i = 0; i < 10; i++)
         {
            UInt32 dwHandled = Program.PG5Messaging.SendMessageToSPM(Program.AppID, "Unlock");
            if (dwHandled == 0)
            {
               return true;
            }
         }

         return false;
      }

      //------------------------------------------------------------------
      public bool UpdateSPMDevice(string sAction, string sStnName, Network.Station stn)
      {
         // Same message with an empty based-on path.
         return UpdateSPMDevice(sAction, sStnName, stn, string.Empty);
      }

      /// <summary>
      /// Builds one message with eleven fields, each followed by the delimiter: action, master
      /// path, target name, station name, address, description, has-program, based-on path,
      /// enabled, read-only and program version. A null station leaves its seven fields empty but
      /// keeps every delimiter, so the fields stay at fixed positions. Returns true when the
      /// Project Manager's reply is not 0.
      /// </summary>
      public bool UpdateSPMDevice(string sAction, string sStnName, Network.Station stn, string sBasedOnPath)
      {
         string szString;

         //Build string, using the delimiter
         StringBuilder buf = new StringBuilder();

         buf.Length = 0;
         buf.Append(sAction);
         buf.Append(MessageDelimiter);
         buf.Append(Program.sMasterPath);
         buf.Append(MessageDelimiter);
         buf.Append(sStnName);
         buf.Append(MessageDelimiter);

         // If stn is null we may only be locking the SPM
         if (stn != null)
         {
            buf.Append(stn.StationName);
         }
         buf.Append(MessageDelimiter);

         if (stn != null)
         {
            buf.Append(stn.Address);
         }
         buf.Append(MessageDelimiter);

         if (stn != null)
         {
            buf.Append(stn.Description);
         }
         buf.Append(MessageDelimiter);

         if (stn != null)
         {
            // Booleans are sent as "1" or "0".
            buf.Append(stn.HasProgram ? "1" : "0");
         }
         buf.Append(MessageDelimiter);

         buf.Append(sBasedOnPath);
         buf.Append(MessageDelimiter);

         if (stn != null)
         {
            buf.Append(stn.IsEnabled ? "1" : "0");
         }
         buf.Append(MessageDelimiter);

         if (stn != null)
         {
            buf.Append(stn.IsReadOnly ? "1" : "0");
         }
         buf.Append(MessageDelimiter);

         if (stn != null)
         {
            buf.Append(stn.ProgramVersion);
         }
         buf.Append(MessageDelimiter);
         szString = buf.ToString();

         // Send complete message
         return Program.PG5Messaging.SendMessageToSPM(Program.AppID, szString) != 0;
      }
      #endregion Communication with SPM handling

      #region Network handling
      public void NewStation()
      {
         string szMsg;

         // The station limit is checked before any window or dialog is used.
         if (Program.Network.Stations.Count >= Network.MaxStations)
         {
            szMsg = getString("M026", "No more RIOs can be created, the maximum is {0}.");
            string s = string.Format(szMsg, Network.MaxStations);
            Error(s);
            return;
         }

         if (!IsSPMOpen())
         {
            return;
         }

         if (Program.MainForm.IsDeviceConfiguratorOpen())
         {
            return;
         }

         // Create or get default configuration
         string sDevicePath = CreateDefaultConfiguration();
         // Only the first new station takes the default configuration; later ones keep the
         // configuration chosen in the dialog.
         if (string.IsNullOrEmpty(m_sBasedOnPath) && !string.IsNullOrEmpty(sDevicePath))
         {
            m_sBasedOnPath = sDevicePath;
         }

         Cursor = Cursors.WaitCursor;

         // Setup a default station
         // - use previous IP address + 1
         string sCurrentIPAddress, sPrevNetMask, sPrevDefaultRoute;

         // New stations are placed in folders directly under the project folder.
         string projectDir = Path.GetDirectoryName(Program.sProjectPath);

         // Used only when no IP address can be read from the master or the last station.
         string temp_cur_station_str = "192.168.10.100"; //default starting address
         string szDestPath = null;
         string sPrevStationName = null;
         // IP settings are taken from the master when the network is empty, otherwise from the
         // last station in the list, which also gives the starting name.
         if (Program.Network.Stations.Count == 0)
         {
            //get defaults from master
            szDestPath = Program.sMasterPath;
         }
         else
         {
            Network.Station lastStn = Program.Network.Stations[Program.Network.Stations.Count-1];
            szDestPath = lastStn.FilePath;
            sPrevStationName = lastStn.StationName;
         }

         string sCurSubSettings = null;
         Utils.GetIPSettings(szDestPath, out sCurrentIPAddress, out sPrevNetMask, out sPrevDefaultRoute);
         // The proposed address is the one after the source's address.
         if (!string.IsNullOrEmpty(sCurrentIPAddress))
         {
            sCurrentIPAddress = Utils.GetNextIPAddress(sCurrentIPAddress);
            temp_cur_station_str = sCurrentIPAddress;

            sCurSubSettings = sCurrentIPAddress;
         }

         // Without a source address the proposal is the address after the built-in default, not
         // the default itself.
         if (string.IsNullOrEmpty(sCurSubSettings))
         {
            sCurSubSettings = Utils.GetNextIPAddress(temp_cur_station_str);
         }

         //Find the next available station name
         Network.Station stn = new Network.Station();

         // With no stations the name search starts at RIO_00 with index 0; otherwise it starts
         // from the last station's name with index 1.
         int index = 0; //Initial conditions: suffix is not used.
         string szStationName = "RIO_00";
         if (sPrevStationName != null)
         {
            index = 1;
            szStationName = sPrevStationName;
         }

         //Calculate next station name offset
         string szStationOutput;
         string szStationPath;
         // Loops until a name is unused in the network and has no .lanverex5pc file on disk.
         while (true)
         {
            // The index grows until the name is neither in the network nor used by an existing
            // .lanverex5pc file in the project.
            szStationName = Utils.CreateStationName(szStationName, index);
            if (null == Program.Network.FindStationName(szStationName))
            {
               szStationOutput = projectDir + '\\' + szStationName;
               szStationPath = szStationOutput + '\\' + szStationName + ".lanverex5pc";
               if (!File.Exists(szStationPath))
               {
                  stn.StationName = szStationName;
                  break;
               }
            }
            ++index;
         }

         stn.Address = sCurSubSettings;

         // The full file path of the new station, project\name\name.lanverex5pc.
         stn.FilePath = projectDir + '\\' + stn.StationName + '\\' + stn.StationName + ".lanverex5pc";
         stn.HasProgram = false;
         stn.StationID = Program.Network.GetNewStationID();
         stn.ProgramVersion = "1.0";
         Cursor = Cursors.Default;

         //Don't know path until after dialog run
         NewStationForm dlg = new NewStationForm();
         // The dialog receives the prepared station and based-on path and may change both; a
         // cancel leaves the network untouched.
         dlg.m_bNew = true;
         dlg.m_stn = stn;                       // init with new defaults
         dlg.m_sBasedOnPath = m_sBasedOnPath;   // init with previously created config

         if (dlg.ShowDialog() != DialogResult.OK)
         {
            return;
         }

         // Add a new Station to the list
         m_sBasedOnPath = dlg.m_sBasedOnPath; //update

         // Lets the main window repaint after the dialog closes before the long creation starts.
         this.Update();

         // Param1 is the count, Param2 the template station, Param5 "mask;router" from the source
         // station, Param6 the based-on configuration. No undo is registered for new stations.
         Action action = new Action();
         action.Command = Action.Commands.NewStation;
         action.Param1 = dlg.m_numberOfStationsToCreate;
         action.Param2 = stn;
         action.Param5 = string.Format("{0};{1}", sPrevNetMask, sPrevDefaultRoute);
         action.Param6 = m_sBasedOnPath;

         DoNewStation(action);
         ValidateNetwork();
      }

      /// <summary>
      /// Creates one or more stations for NewStation or, as PasteStation, for CopyStation. Under a
      /// Project Manager lock, each round registers the device with the Project Manager, adds it
      /// locally, writes its IP settings and rereads its files; the network is then written once.
      /// </summary>
      public bool DoNewStation(object a)
      {
         Action action = (Action)a;

         int numberOfStationsToCreate = (int)action.Param1;
         Network.Station newStation = action.Param2 as Network.Station;
         // A count of 0 or a missing template station is a bug.
         if (numberOfStationsToCreate == 0 || newStation == null)
         {
            Program.Bug();
            return false;
         }

         string sStationBaseName = newStation.StationName;
         string sStationDestPath = newStation.FilePath;

         bool bCopy = false;

         string sCopySrcName = null;
         string sCopySrcIp = null;

         string sCmd = null;
         if (action.Command == Action.Commands.NewStation)
         {
            // The Project Manager message action is "New" for new stations and "Copy" for pasted
            // ones; copies also take their first name and address from Param3 and Param4.
            sCmd = "New";
         }
         else if (action.Command == Action.Commands.PasteStation)
         {
            sCmd = "Copy";
            bCopy = true;

            sCopySrcName = (string)action.Param3;
            sCopySrcIp = (string)action.Param4;
         }
         else
         {
            Program.Bug();
            return false;
         }

         // IP Settings (Subnet Mask & Gateway)
         string sMask = null;
         string sRouter = null;
         string szIpSettings = action.Param5 as string;
         if (szIpSettings != null)
         {
            // Split at the first ';' only when the mask part is non-empty: "a;b" gives mask a and
            // router b, while ";b" leaves both null so the config files keep their own values.
            int p = szIpSettings.IndexOf(';');
            if (p > 0)
            {
               sMask = szIpSettings.Substring(0, p);
               sRouter = szIpSettings.Substring(p + 1);
            }
         }

         string sBasedOnPath = action.Param6 as string;
         // An empty based-on path is sent as is; a given one must have its .5hw file, which the
         // Device Configurator creates with /create when missing.
         if (sBasedOnPath == null)
         {
            sBasedOnPath = string.Empty;
         }
         else
         {
            string sbasedon5hwPath = Path.ChangeExtension(sBasedOnPath, ".5hw");
            if (!File.Exists(sbasedon5hwPath) &&
               !Utils.OpenDeviceConfigurator(sBasedOnPath, "/create", true))
            {
               string sMessage = getString("M009", "Failed to start Device Configurator");
               Error(sMessage);
               return false;
            }
         }


         //Second level check - station not created if locked
         if (!IsSPMOpen())
         {
            // Checked again here because the action may be run without the checks NewStation made.
            return false;
         }

         if (IsDeviceConfiguratorOpen())
         {
            return false;
         }

         // No return follows until UnlockSPM below, so every path out of the loop releases the
         // lock.
         if (!LockSPM())
         {
            return false;
         }

         //show progress window
         ProgressForm PrgOp = null;
         // A progress form is shown only for more than one station; a single one uses the wait
         // cursor.
         if (numberOfStationsToCreate > 1)
         {
            PrgOp = new ProgressForm(this);
            PrgOp.Title = getString("M029", "Creating RIOs");
            PrgOp.Maximum = numberOfStationsToCreate;
         }
         else
         {
            Cursor = Cursors.WaitCursor;
         }

         // The form stays disabled until the end so the user cannot start other commands between
         // the DoEvents calls.
         this.Enabled = false;

         string projectDir = Path.GetDirectoryName(Program.sProjectPath);
         string szNetworkFolder = Path.GetDirectoryName(Program.sMasterPath);

         // For a paste, the first station takes the new name chosen by CopyStation.
         string sStationName = bCopy ? sCopySrcName : newStation.StationName;

         //if we are already on the right path (e.g. imported) then don't mess with the settings!
         bool bSameCatFolder = true;
         // Compares the folder two levels above the station file with the project folder,
         // case-sensitively; only a station outside the project is sent to the Project Manager by
         // its full path instead of its name.
         string sStnPathNoCat = Path.GetDirectoryName(newStation.FilePath);
         if (!string.IsNullOrEmpty(sStnPathNoCat))
         {
            sStnPathNoCat = Path.GetDirectoryName(sStnPathNoCat);
            if (!string.IsNullOrEmpty(sStnPathNoCat) &&
               string.Compare(projectDir, sStnPathNoCat) != 0)
            {
               bSameCatFolder = false;
            }
         }

         string sStationMatch = newStation.StationName;
         string sCurrStationIp = bCopy ? sCopySrcIp : newStation.Address;

         // One event object is reused, with only the station ID changed per round.
         UpdateEventArgs args = new UpdateEventArgs(UpdateEventArgs.EventType.AddStation, 0);
         bool bProgressCancelled = false;
         bool bFailed = false;

         int numberOfStationsSuccessfullyCreated = 0;

         for (int nTimes = 0; nTimes < numberOfStationsToCreate; nTimes++)
         {
            // Keeps the progress form and status bar responsive between stations.
            Application.DoEvents();

            //show message in status bar
            string format = getString("M030", "Adding '{0}'...");
            StatusBarMessage(string.Format(format, sStationName), false);

            //show message dialog
            if (PrgOp != null)
            {
               PrgOp.Text2 = sStationName;
               // DoProgress returns false when the user cancels, which ends the loop before the
               // next station.
               bProgressCancelled = !PrgOp.DoProgress(nTimes);

               //get out if progress meter aborted
               if (bProgressCancelled)
               {
                  break;
               }
            }

            // The template is renamed and readdressed in place for each round.
            newStation.StationName = sStationName;
            newStation.Address = sCurrStationIp;

            //Add to SPM list
            if (!UpdateSPMDevice(sCmd, bSameCatFolder ? sStationMatch : sStationDestPath, newStation, sBasedOnPath))
            {
               // Stops at the first station the Project Manager refuses; stations created earlier
               // remain.
               bFailed = true;
               break;
            }

            //Create device from a template
            Network.Station device = new Network.Station(newStation, true);
            device.FilePath = projectDir + '\\' + sStationName + '\\' + sStationName + ".lanverex5pc";
            // Every created station gets a fresh ID from the network.
            device.StationID = Program.Network.GetNewStationID();

            //Read PCD type from path
            int nPcd_type = Utils.GetPcdType(device.FilePath);
            device.DeviceType = Utils.PcdGetPcdTypeString(nPcd_type);

            // Add to Network. If it failed, exit.
            if (Program.Network.AddStation(device, true) < 0)
            {
               // A local add that fails stops the loop the same way as a Project Manager refusal.
               bFailed = true;
               break;
            }

            // Writes the station's address and the mask and router from Param5 into its device
            // files.
            Program.Network.UpdateIPSettingsInConfigFiles(device, device.Address, sMask, sRouter);

            // Notify SPM of new station
            UpdateSPMDevice("Modify", device.StationName, device);

            //update station list in grid
            if (m_OnUpdateEventHandler != null)
            {
               // The event's station ID is updated before each raise.
               args.StationID = device.StationID;
               m_OnUpdateEventHandler(this, args);
            }

            // Rereads the new station's files, so address, device type and configuration match
            // what was just written.
            StationModified(device);
            ++numberOfStationsSuccessfullyCreated;

            //update for next station
            if (nTimes + 1 < numberOfStationsToCreate)
            {
               // Later rounds derive the name from the base name with the round number and the
               // address from the previous one, so three stations get indices 0, 1 and 2 and three
               // consecutive addresses.
               sStationName = Utils.CreateStationName(sStationBaseName, nTimes + 1);
               sCurrStationIp = Utils.GetNextIPAddress(sCurrStationIp);
               sStationMatch = sStationName;
            }
         }

         // The network is written even after a cancel or failure, so stations already created are
         // kept.
         Program.Network.Write(null);

         // Releases the lock taken above.
         UnlockSPM();

         NetworkView.Sort();
         MediaMappingView.ViewUpdateDiagnosticFlags();

         if (bFailed)
         {
            string szMsg = getString("M031", "Failed to create device in Project Manager");
            // Names the station at which creation stopped.
            Error(szMsg + ": " + sStationName);
         }

         if (PrgOp != null)
         {
            if (!bProgressCancelled && !bFailed)
            {
               string format = getString("M032", "{0} RIOs created");
               PrgOp.Text2 = string.Format(format, numberOfStationsSuccessfullyCreated);
               // The result stays visible for 1.5 seconds before the progress form closes.
               PrgOp.Wait(1500);
            }
            PrgOp.Close();
         }
         else
         {
            Cursor = Cursors.Default;
         }

         StatusBarMessage(null, false);

         // Pastes are not validated here; a single new station is validated again by NewStation.
         if (!bCopy)
         {
            ValidateNetwork();
         }

         StatusBarMessage(null, false);

         this.Enabled = true;
         // Returns true once past the lock checks, even when a round failed or was cancelled.
         return true;
      }

      protected bool UndoNewStation(object action)
      {
         return false;
      }

      /// <summary>
      /// Opens the properties dialog for one station and applies the result through
      /// DoModifyStation; no undo is registered.
      /// </summary>
      public void StationProperties(Network.Station stn)
      {
         if (!IsSPMOpen())
         {
            return;
         }

         if (Program.MainForm.IsDeviceConfiguratorOpen())
         {
            return;
         }

         // No property changes while the Device Configurator edits this file
         string sDevPath = Path.ChangeExtension(stn.FilePath, ".saiadev");
         // Refuses when the Device Configurator has this station's .saiadev file open.
         if (Program.PG5Messaging.FindDeviceConguratorWindow(sDevPath) != IntPtr.Zero)
         {
            string szMsg = getString("M033", "The Device Configurator is editing this file, please close the Device Configurator before using this command.");
            Program.MainForm.Error(szMsg);
            return;
         }

         NewStationForm dlg = new NewStationForm();
         dlg.m_bNew = false;
         // The dialog edits a station built from stn; the original stays as Param1 so the change
         // can be compared and replaced.
         dlg.m_stn = new Network.Station(stn, false);

         if (dlg.ShowDialog() != DialogResult.OK)
         {
            return;
         }

         //make sure it is redrawn
         this.Update();

         Action action = new Action();
         action.Command = Action.Commands.ModifyStation;
         action.Param1 = stn;
         action.Param2 = dlg.m_stn;

         // Runs the change directly.
         DoModifyStation(action);
      }

      /// <summary>
      /// Replaces a station with its edited version after the Project Manager accepted the change;
      /// both stations must carry the same ID.
      /// </summary>
      protected bool DoModifyStation(object a)
      {
         if (!Program.MainForm.IsSPMOpen())
         {
            return false;
         }

         Action action = (Action)a;
         Network.Station oldStation = action.Param1 as Network.Station;
         Network.Station newStation = action.Param2 as Network.Station;
         if (oldStation == null ||
            newStation == null ||
            oldStation.StationID != newStation.StationID)
         {
            Program.Bug();
            return false;
         }

         //Rename (if required), Update control and Network
         Cursor = Cursors.WaitCursor;

         string format = getString("M034", "Updating '{0}'...");
         StatusBarMessage(string.Format(format, oldStation.StationName), false);

         //Update Project Manager, can be locked so show error
         if (!UpdateSPMDevice("Modify", oldStation.StationName, newStation))
         {
            // A refused Project Manager update leaves the local network unchanged.
            Cursor = Cursors.Default;

            //show error
            string sMsg = getString("M035", "Failed to update device in Project Manager");
            Error(sMsg + ": " + oldStation.StationName);
            this.Update();
            StatusBarMessage(null, false);
            return false;
         }

         //Update local network
         newStation.Modules = oldStation.Modules;
         // The edited station takes over the old station's module and data transfer lists before
         // it replaces the old station.
         newStation.DataTransfers = oldStation.DataTransfers;
         Program.Network.IsModified = true;

         // Case-sensitive, so a case-only change also counts as a rename.
         if (String.Compare(newStation.StationName, oldStation.StationName) != 0)
         {
            // Check RIO renaming symbols
            Program.Network.RenameMasterBaseAddressSymbols(ref newStation, oldStation.StationName);

            // Set Station OriginalName to mark the station as renamed
            if (newStation.bStationRenamable && newStation.OriginalStationName == null)
            {
               // Only the first rename is recorded, so A renamed to B and then to C keeps A as the
               // original name.
               newStation.OriginalStationName = oldStation.StationName;
            }
         }

         //replace the station in our local data
         Program.Network.DeleteStation(oldStation, false);
         // The edited station is added after the old one is removed and keeps the old ID, so
         // listeners find it under the same ID.
         Program.Network.AddStation(newStation, true);
         Program.Network.UpdateIPSettingsInConfigFiles(newStation, newStation.Address, null, null);
         Program.Network.Write(null); //write changes to disk

         //update station list in grid
         if (m_OnUpdateEventHandler != null)
         {
            // A changed name is sent as RenameStation, anything else as ModifyStation.
            UpdateEventArgs.EventType type = (oldStation.StationName != newStation.StationName) ? UpdateEventArgs.EventType.RenameStation : UpdateEventArgs.EventType.ModifyStation;

            UpdateEventArgs args = new UpdateEventArgs(type, oldStation.StationID);
            m_OnUpdateEventHandler(this, args);
         }

         // Revalidated after the write, since the new address and name can create duplicates.
         ValidateNetwork();

         StatusBarMessage(null, false);
         Cursor = Cursors.Default;
         return true;
      }

      protected bool UndoModifyStation(object action)
      {
         return false;
      }

      //-------------------------------------------------------------------
      /// <summary>
      /// Handling of deleting stations
      /// </summary>
      /// <param name="stationIDs"></param>
      /// <param name="bSilent"></param>
      public void DeleteStations(List<int> stationIDs, bool bSilent)
      {
         // An empty selection does nothing.
         if (stationIDs.Count == 0) // Nothing selected?
         {
            return;
         }

         if (!IsSPMOpen())
         {
            return;
         }

         if (IsDeviceConfiguratorOpen())
         {
            return;
         }

         // Set after the window checks; every return after this point clears it again.
         if (bDeletingStations)
         {
            return;
         }
         bDeletingStations = true;

         // Silent calls skip the confirmation and reuse the remembered retain-in-project choice.
         if (!bSilent)
         {
            DeleteRIOForm dlg = new DeleteRIOForm();
            // The dialog opens with the choice made last time.
            dlg.DontDelete = bDontDelete;

            if (stationIDs.Count == 1)
            {
               dlg.label1.Text = getString("M036", "Delete the selected RIO?");
            }
            else
            {
               string format = getString("M037", "Delete the {0} selected RIOs?");
               dlg.label1.Text = string.Format(format, stationIDs.Count);
            }

            DialogResult result = dlg.ShowDialog(this);
            if (result != DialogResult.OK)
            {
               bDeletingStations = false;
               return;
            }
            bDontDelete = dlg.DontDelete;
         }

         // Checked after the dialog, so a build started while the dialog was open is caught too.
         if (PG5Messaging.SPMIsBuilding())
         {
            string sMsg = getString("M038", "Cannot delete RIOs while the Project Manager is building the program.");
            Error(sMsg);
            bDeletingStations = false;
            return;
         }

         Action action = new Action();
         action.Command = Action.Commands.DeleteStations;
         action.Param1 = stationIDs;
         action.Param2 = bDontDelete;

         DoDeleteStations(action);
         bDeletingStations = false;
      }

      /// <summary>
      /// Deletes stations one by one under a Project Manager lock. Each station is removed locally
      /// only after the Project Manager accepted its Remove or Delete message; the network is then
      /// written, the master marked for rebuild and fully revalidated.
      /// </summary>
      public bool DoDeleteStations(object a)
      {
         Action action = (Action)a;
         List<int> stationIDs = action.Param1 as List<int>;

         bool bRetainInProject = (bool)action.Param2;
         // "Remove" keeps the device in the project, "Delete" removes it there too.
         string sDivideOp = bRetainInProject ? "Remove" : "Delete";

         if (action.Command != Action.Commands.DeleteStations || stationIDs == null)
         {
            Program.Bug();
            return false;
         }

         if (!IsSPMOpen())
         {
            return false;
         }

         // No return follows until UnlockSPM below, so the lock is always released.
         if (!LockSPM())
         {
            return false;
         }

         //Clears undo/redo stack as soon as a station is deleted
         this.UndoRedoManager.Clear();

         // One event object is reused, switching between SelectStation and DeleteStation for each
         // station.
         UpdateEventArgs eventArgs = new UpdateEventArgs();
         eventArgs.Type = UpdateEventArgs.EventType.DeleteStation;

         //start progress dialog
         ProgressForm PrgOp = null;
         int stationIDs_cnt = stationIDs.Count;
         // A progress form is shown only for more than one station.
         if (stationIDs_cnt > 1)
         {
            PrgOp = new ProgressForm(this);
            PrgOp.Title = getString("M041", "Deleting RIOs");
            PrgOp.Maximum = stationIDs_cnt;
         }
         else
         {
            //show waitcursor
            this.Cursor = Cursors.WaitCursor;
         }

         bool bCancelled = false;
         int indexProgress = 0;
         int nDeleted = 0;

         foreach (int stnId in stationIDs)
         {
            // A station that no longer exists is reported as a bug and stops the loop; the write
            // and unlock below still run.
            Network.Station stn = Program.Network.FindStationID(stnId);
            if (stn == null)
            {
               Program.Bug();
               break;
            }

            Application.DoEvents();

            //show message dialog
            if (PrgOp != null)
            {
               PrgOp.Text2 = stn.StationName;
               bCancelled = !PrgOp.DoProgress(indexProgress);

               //get out if progress meter aborted
               if (bCancelled)
               {
                  break;
               }
            }
            ++indexProgress;

            //select the station in the list
            if (m_OnUpdateEventHandler != null)
            {
               // The station is selected before deletion so the view shows which one is being
               // removed.
               eventArgs.Type = UpdateEventArgs.EventType.SelectStation;
               eventArgs.StationID = stn.StationID;
               m_OnUpdateEventHandler(this, eventArgs);
            }

            //show message in status bar
            string format = getString("M042", "Deleting '{0}'...");
            string szMsg = string.Format(format, stn.StationName);
            StatusBarMessage(szMsg, false);

            //Notify SPM
            if (Program.MainForm.UpdateSPMDevice(sDivideOp, stn.StationName, stn))
            {
               // A station the Project Manager refused is skipped and stays in the network.
               if (!Program.Network.DeleteStation(stn, true))
               {
                  Program.Bug();
                  break;
               }
               ++nDeleted;

               //update the RIO list
               if (m_OnUpdateEventHandler != null)
               {
                  eventArgs.Type = UpdateEventArgs.EventType.DeleteStation;
                  eventArgs.StationID = stn.StationID;
                  m_OnUpdateEventHandler(this, eventArgs);
               }

               // With validation disabled each call only updates the station count in the dock
               // label, so the Errors window is refilled just once at the end.
               bValidationDisabled = true; //don't alert Errors window each time
               ValidateNetwork();
            }
         }

         // The master is marked for rebuild because its stations changed.
         Program.Network.Write(null);
         Program.Network.ForceRebuild(Program.Network.MasterPath);

         UnlockSPM();

         MediaMappingView.ViewUpdateDiagnosticFlags();

         // One full validation after all deletions.
         bValidationDisabled = false;
         ValidateNetwork();

         if (PrgOp != null)
         {
            // The result count is shown only when the run was not cancelled.
            if (!bCancelled)
            {
               string format = getString("M043", "{0} RIOs deleted");
               PrgOp.Text2 = string.Format(format, nDeleted);
               PrgOp.Wait(1500);
            }
            PrgOp.Close();
         }
         else
         {
            this.Cursor = Cursors.Default;
         }

         networkView1.Focus();
         StatusBarMessage(null, false);
         return true;
      }

      public bool UndoDeleteStations(object a)
      {
         //not implemented
         return false;
      }

      /// <summary>
      /// Deletes every station after a confirmation whose retain choice starts cleared each time
      /// and is not remembered for later deletes.
      /// </summary>
      protected void DeleteAllStations()
      {
         if (!IsSPMOpen())
         {
            return;
         }

         if (IsDeviceConfiguratorOpen())
         {
            return;
         }

         DeleteRIOForm dlg = new DeleteRIOForm();
         dlg.DontDelete = false;
         dlg.label1.Text = getString("M044", "Are you sure you want to delete all the RIOs?");
         DialogResult result = dlg.ShowDialog();
         if (result != DialogResult.OK)
         {
            return;
         }
         bool bRetainInProject = dlg.DontDelete;

         if (PG5Messaging.SPMIsBuilding())
         {
            string sMsg = getString("M038", "Cannot delete RIOs while the Project Manager is building the program.");
            Error(sMsg);
            return;
         }

         // Set so DeleteStations calls made during the run return at once.
         bDeletingStations = true;
         Action action = new Action();
         action.Command = Action.Commands.DeleteStations;

         // The IDs are collected first because the deletion loop removes stations from this list.
         List<int> stationIDs = new List<int>(Program.Network.Stations.Count);
         foreach (Network.Station stn in Program.Network.Stations)
         {
            stationIDs.Add(stn.StationID);
         }
         action.Param1 = stationIDs;

         action.Param2 = bRetainInProject;

         DoDeleteStations(action);

         bDeletingStations = false;
      }

      /// <summary>
      /// Runs the device configurator for the station.
      /// </summary>
      //-----------------------------------------------------------------------
      public void DeviceConfigurator(Network.Station stn)
      {
         // Station paths may be relative to the network folder; they are resolved before the
         // .saiadev file is opened.
         var sNetworkDir = Path.GetDirectoryName(Program.sMasterPath);
         var sDevPath = LanverexLib.GetFullPath(sNetworkDir, stn.FilePath);
         sDevPath = Path.ChangeExtension(sDevPath, ".saiadev");

         // Only an existing .saiadev file is opened.
         if (!File.Exists(sDevPath))
         {
            string s = getString("M045", "File not found");
            Program.MainForm.Error(String.Format("{0}: {1}", s, sDevPath));
            return;
         }

         Utils.OpenDeviceConfigurator(sDevPath, null, false);
      }

      /// <summary>
      /// Rereads a station's address, device type and device configuration from its files. The
      /// network is marked for rebuild and written only when something differed, while listeners
      /// and validation run in every case.
      /// </summary>
      protected void StationModified(Network.Station stn)
      {
         Cursor = Cursors.WaitCursor;

         string format = getString("M034", "Updating '{0}'...");
         StatusBarMessage(string.Format(format, stn.StationName), false);

         bool bModified = false;

         string sAddress = Utils.GetIPAddress(stn.FilePath);
         // Case-sensitive compare of the stored address with the one in the file.
         if (string.Compare(stn.Address, sAddress) != 0)
         {
            bModified = true;
            stn.Address = sAddress;
         }

         int nPcdType = Utils.GetPcdType(stn.FilePath);
         string sDeviceType = Utils.PcdGetPcdTypeString(nPcdType);
         if (string.Compare(stn.DeviceType, sDeviceType) != 0)
         {
            stn.DeviceType = sDeviceType;
            bModified = true;
         }

         // May set bModified as well when the device configuration file changed.
         Program.Network.ReadDeviceConfiguratorFile(stn, true, ref bModified);

         if (bModified)
         {
            // The station is marked for rebuild before the network is written.
            Program.Network.ForceRebuild(stn.FilePath);
            Program.Network.Write(null);
         }

         if (m_OnUpdateEventHandler != null)
         {
            UpdateEventArgs args = new UpdateEventArgs(UpdateEventArgs.EventType.DeviceConfigChanged, stn.StationID);
            m_OnUpdateEventHandler(this, args);

            this.NetworkView.Sort();
         }

         ValidateNetwork();

         StatusBarMessage(null, false);
         Cursor = Cursors.Default;
      }
      #endregion Network handling

      #region Renumbering

      //----------------------------------------------------------
      public void RenumberIPAddresses(List<int> stationIDs)
      {
         // Callers must pass a non-empty selection; an empty one is a bug.
         if (stationIDs.Count == 0)
         {
            Program.Bug();
            return;
         }

         if (!IsSPMOpen())
         {
            return;
         }

         if (IsDeviceConfiguratorOpen())
         {
            return;
         }

         // Every selected station is checked first, so one read-only station stops the whole
         // command before any dialog.
         foreach (int stnId in stationIDs)
         {
            Network.Station stn = Program.Network.FindStationID(stnId);
            if (stn == null)
            {
               Program.Bug();
               return;
            }

            if (stn.IsReadOnly)
            {
               string s = getString("M075", "Cannot renumber IP addresses, a RIO is read-only.");
               Error(s);
               return;
            }
         }

         //IP-Settings of the first station
         Network.Station stn0 = Program.Network.FindStationID(stationIDs[0]);
         if (stn0 == null)
         {
            Program.Bug();
            return;
         }
         string szIpAddress;
         string subnetMask;
         string gateway;
         // Only the mask and router are taken from the first station's file; the proposed address
         // comes from its stored Address.
         Utils.GetIPSettings(stn0.FilePath, out szIpAddress, out subnetMask, out gateway);


         RenumIPAddsForm2 dlg = new RenumIPAddsForm2();
         dlg.m_sIPAddress = stn0.Address;
         dlg.m_bDoAddress = true;
         dlg.m_sSubnetMask = subnetMask;
         dlg.m_sDefaultRouter = gateway;

         DialogResult result = dlg.ShowDialog();
         if (result != DialogResult.OK)
         {
            return;
         }

         if (PG5Messaging.SPMIsBuilding())
         {
            string sMsg = getString("M046", "Cannot renumber while the Project Manager is building the program.");
            Error(sMsg);
            return;
         }

         Action action = new Action();
         action.Command = Action.Commands.RenumberIPAddresses;
         action.Param1 = stationIDs;
         // Only the fields ticked in the dialog are set, so unticked ones stay null and are left
         // unchanged by DoRenumberIPAddresses.
         if (dlg.m_bDoAddress)
         {
            action.Param2 = dlg.m_sIPAddress;
         }
         if (dlg.m_bDoSubnetMask)
         {
            action.Param3 = dlg.m_sSubnetMask;
         }
         if (dlg.m_bDoDefaultRouter)
         {
            action.Param4 = dlg.m_sDefaultRouter;
         }

         // Runs without an undo entry.
         DoRenumberIPAddresses(action);
      }

      /// <summary>
      /// Applies new IP settings under a Project Manager lock. The first station gets the given
      /// address and each later station the next one, while mask and router, when given, are the
      /// same for all.
      /// </summary>
      public bool DoRenumberIPAddresses(object a)
      {
         Action action = (Action)a;
         List<int> stationIDs = action.Param1 as List<int>;
         string address = action.Param2 as string;
         string subnetMask = action.Param3 as string;
         string defaultRouter = action.Param4 as string;

         if (action.Command != Action.Commands.RenumberIPAddresses || stationIDs == null)
         {
            Program.Bug();
            return false;
         }

         if (!IsSPMOpen())
         {
            return false;
         }

         if (IsDeviceConfiguratorOpen())
         {
            return false;
         }

         // No return follows until UnlockSPM below.
         if (!LockSPM())
         {
            return false;
         }

         string sMsg = getString("M047", "Renumbering IP addresses...");
         StatusBarMessage(sMsg, false);
         Cursor = Cursors.WaitCursor;

         foreach (int stnId in stationIDs)
         {
            Network.Station stn = Program.Network.FindStationID(stnId);

            // With a null address the Project Manager is not updated and the device files get only
            // the mask and router.
            if (null != address)
            {
               stn.Address = address;

               //update Project Manager
               if (!UpdateSPMDevice("Modify", stn.StationName, stn))
               {
                  sMsg = getString("M048", "Project Manager failed to update IP address for RIO");
                  string szStationError = string.Format("{0}:\n{1}", sMsg, stn.StationName);
                  Error(szStationError);
               }
            }

            //update Device Configurator file
            if (!Program.Network.UpdateIPSettingsInConfigFiles(stn, address, subnetMask, defaultRouter))
            {
               sMsg = getString("M049", "Failed to update Device Configurator IP address for RIO");
               string szStationError = string.Format("{0}:\n{1}", sMsg, stn.StationName);
               Error(szStationError);
            }

            // Listeners refresh each station as soon as its files are written.
            if (m_OnUpdateEventHandler != null)
            {
               UpdateEventArgs args = new UpdateEventArgs();
               args.Type = UpdateEventArgs.EventType.ModifyStation;
               args.StationID = stnId;
               m_OnUpdateEventHandler(this, args);
            }

            // Ready for next station
            address = Utils.GetNextIPAddress(address);
         }

         // Written once after all stations, then the lock is released.
         Program.Network.Write(null);

         UnlockSPM();

         NetworkView.Sort();

         bValidationDisabled = false;
         ValidateNetwork();

         StatusBarMessage(null, false);
         Cursor = Cursors.Default;
         return true;
      }

      public bool UndoRenumberIPAddresses(object a)
      {
         if (PG5Messaging.SPMIsBuilding())
         {
            return false;
         }

         ValidateNetwork();
         return false;
      }

      /// <summary>
      /// Proposes the current manager register and flag ranges, with the stored base addresses
      /// replacing the first address when they are 0 or more.
      /// </summary>
      private void OnRenumberMasterAddresses(object sender, EventArgs e)
      {
         int nFirstRegister, nLastRegister, nRegisterCount;
         Program.Network.GetMasterAddressInfo("R", out nFirstRegister, out nLastRegister, out nRegisterCount);
         int nFirstFlag, nLastFlag, nFlagCount;
         Program.Network.GetMasterAddressInfo("F", out nFirstFlag, out nLastFlag, out nFlagCount);

         if (Program.Network.MasterBaseFlagAdds >= 0)
         {
            nFirstFlag = Program.Network.MasterBaseFlagAdds;
         }
         if (Program.Network.MasterBaseRegisterAdds >= 0)
         {
            nFirstRegister = Program.Network.MasterBaseRegisterAdds;
         }

         RenumAddsForm2 dlg = new RenumAddsForm2();
         dlg.FirstRegisterAddress = nFirstRegister;
         dlg.NumberOfRegisters = nRegisterCount;
         dlg.FirstFlagAddress = nFirstFlag;
         dlg.NumberOfFlags = nFlagCount;
         dlg.bAbsoluteAddressing = Program.Network.bMasterUsesAbsAddressing;
         if (dlg.ShowDialog(this) != DialogResult.OK)
         {
            return;
         }

         // The network is marked modified only when a value changed, but the dialog values are
         // stored in every case.
         if (Program.Network.bMasterUsesAbsAddressing != dlg.bAbsoluteAddressing ||
             Program.Network.MasterBaseFlagAdds != dlg.FirstFlagAddress ||
             Program.Network.MasterBaseRegisterAdds != dlg.FirstRegisterAddress)
         {
            Program.Network.IsModified = true;
         }
         Program.Network.bMasterUsesAbsAddressing = dlg.bAbsoluteAddressing;
         Program.Network.MasterBaseFlagAdds = dlg.FirstFlagAddress;
         Program.Network.MasterBaseRegisterAdds = dlg.FirstRegisterAddress;

         Action action = new Action();
         action.Command = Action.Commands.RenumberMasterAddresses;
         action.Param1 = dlg.FirstRegisterAddress;
         action.Param2 = dlg.FirstFlagAddress;
         action.Param3 = dlg.bAbsoluteAddressing;

         // Registered for undo with DoRenumberMasterAddresses as its redo, so redo reuses the same
         // action and its saved undo data.
         if (DoRenumberMasterAddresses(action))
         {
            string sDescription = getString("M061", "Renumber Manager Addresses");
            Program.MainForm.UndoRedoManager.AddAction(action, sDescription, new UndoRedoManager.UndoHandler(UndoRenumberMasterAddresses), new UndoRedoManager.RedoHandler(DoRenumberMasterAddresses));
         }
      }

      public bool DoRenumberMasterAddresses(object a)
      {
         Cursor = Cursors.WaitCursor;

         Action action = (Action)a;
         int firstRegister = (int)action.Param1;
         int firstFlag = (int)action.Param2;
         bool bAbsoluteAddressing = (bool)action.Param3;

         //keep the old addresses for undo, only the first time
         bool bRedo = action.UndoData != null;
         // The undo list is built only on the first run. It holds the diagnostic flag addresses,
         // their count, and then one manager address per symbol, walking stations, their modules
         // and then their data transfers; a network with two symbols gives four entries. A redo
         // finds the list set and keeps it.
         if (!bRedo)
         {
            List<string> undoData = new List<string>();
            undoData.Add(Program.Network.sDiagFlagAdds);
            undoData.Add(Program.Network.DiagFlagCount.ToString());
            foreach (Network.Station stn in Program.Network.Stations)
            {
               foreach (Network.Module module in stn.Modules)
               {
                  foreach (Network.Symbol sym in module.Symbols)
                  {
                     undoData.Add(sym.MasterAddress);
                  }
               }
               if (stn.DataTransfers != null)
               {
                  foreach (Network.Module module in stn.DataTransfers)
                  {
                     foreach (Network.Symbol sym in module.Symbols)
                     {
                        undoData.Add(sym.MasterAddress);
                     }
                  }
               }
            }
            action.UndoData = undoData;
         }

         // Renumbers every manager symbol from the new first register and first flag.
         Program.Network.RenumberMasterSymbols(bAbsoluteAddressing, firstRegister, firstFlag);

         mediaMappingView2.ViewUpdateDiagnosticFlags();
         mediaMappingView2.ViewUpdateMasterAddresses();

         bValidationDisabled = false;
         ValidateNetwork();

         Cursor = Cursors.Default;
         return true;
      }

      /// <summary>
      /// Restores the saved addresses in the same order they were saved. This only works while the
      /// stations, modules and symbols are unchanged, which is why deleting stations clears the
      /// undo stack.
      /// </summary>
      public bool UndoRenumberMasterAddresses(object a)
      {
         Action action = (Action)a;
         List<string> undoData = action.UndoData as List<string>;
         if (undoData == null)
         {
            // Missing undo data is reported as a bug; returning true still counts the undo as
            // done.
            Program.Bug();
            return true;
         }

         Cursor = Cursors.WaitCursor;

         try
         {
            Program.Network.sDiagFlagAdds = undoData[0];
            // The count was saved as text and is parsed back straight into the network field.
            if (!int.TryParse(undoData[1], out Program.Network.DiagFlagCount))
            {
               Program.Bug();
            }

            // Symbol addresses start at entry 2, after the two diagnostic entries.
            int index = 2;
            foreach (Network.Station stn in Program.Network.Stations)
            {
               foreach (Network.Module module in stn.Modules)
               {
                  foreach (Network.Symbol sym in module.Symbols)
                  {
                     sym.MasterAddress = undoData[index++];
                  }
               }
               if (stn.DataTransfers != null)
               {
                  foreach (Network.Module module in stn.DataTransfers)
                  {
                     foreach (Network.Symbol sym in module.Symbols)
                     {
                        sym.MasterAddress = undoData[index++];
                     }
                  }
               }
            }

            // Entries left over mean the symbol list changed since the renumbering.
            if (index != undoData.Count)
            {
               Program.Bug();
            }
         }
         catch (System.Exception ex)
         {
            // Too few entries make the list index throw; the exception is reported and the views
            // are still refreshed.
            Program.Bug(ex.Message);
         }

         mediaMappingView2.ViewUpdateDiagnosticFlags();
         mediaMappingView2.ViewUpdateMasterAddresses();

         // The network may be back to unmodified when this was the last change on the stack.
         UpdateIsModified();

         bValidationDisabled = false;
         ValidateNetwork();

         Cursor = Cursors.Default;
         return true;
      }

      /// <summary>
      /// Registered for undo only when the renumbering ran.
      /// </summary>
      private void OnRenumberIDs(object sender, EventArgs e)
      {
         RenumIDsForm dlg = new RenumIDsForm();
         if (dlg.ShowDialog(this) != DialogResult.OK)
         {
            return;
         }

         Action action = new Action();
         action.Command = Action.Commands.RenumberIDs;
         action.Param1 = dlg.FirstStationID;
         action.Param2 = dlg.FirstDataID;

         if (DoRenumberIDs(action))
         {
            string sDescription = getString("M062", "Renumber IDs");
            Program.MainForm.UndoRedoManager.AddAction(action, sDescription, new UndoRedoManager.UndoHandler(UndoRenumberIDs), new UndoRedoManager.RedoHandler(DoRenumberIDs));
         }
      }

      private bool DoRenumberIDs(object a)
      {
         Cursor = Cursors.WaitCursor;

         Action action = (Action)a;
         int firstStationID = (int)action.Param1;
         int firstDataID = (int)action.Param2;

         //keep the old IDs for undo, only the first time
         bool bRedo = action.UndoData != null;
         // Each block is saved only when its first value is above 0: the manager and station IDs first, then the
         // TransferID of every base symbol. For example, FirstStationID 0 with FirstDataID 10
         // saves only the transfer IDs. UndoRenumberIDs reads Param1 and Param2 to know which
         // blocks the list holds.
         if (!bRedo)
         {
            List<int> undoData = new List<int>();
            if (firstStationID > 0)
            {
               undoData.Add(Program.Network.MasterID);
               foreach (Network.Station stn in Program.Network.Stations)
               {
                  undoData.Add(stn.StationID);
               }
            }
            if (firstDataID > 0)
            {
               foreach (Network.Station stn in Program.Network.Stations)
               {
                  foreach (Network.Module module in stn.Modules)
                  {
                     foreach (Network.Symbol sym in module.Symbols)
                     {
                        if (sym.IsBaseSymbol)
                        {
                           undoData.Add(sym.TransferID);
                        }
                     }
                  }
               }
            }
            action.UndoData = undoData;
         }

         // A first value of 0 or less leaves that kind of ID unchanged.
         if (firstStationID > 0)
         {
            // Station IDs change what the media mapping shows, so it is redrawn.
            Program.Network.SetStationIDs(firstStationID);
            mediaMappingView2.DisplayView();
         }
         if (firstDataID > 0)
         {
            Program.Network.AssignDataTransferIDs(firstDataID);
         }

         // The network view shows station numbers and IDs, which may both have changed.
         networkView1.UpdateStationNumbersAndIDs();

         bValidationDisabled = false;
         ValidateNetwork();

         Cursor = Cursors.Default;
         return true;
      }

      /// <summary>
      /// Reads the undo list in the layout DoRenumberIDs wrote, using the action's first IDs to
      /// know which blocks are present.
      /// </summary>
      private bool UndoRenumberIDs(object a)
      {
         Action action = (Action)a;
         int firstStationID = (int)action.Param1;
         int firstDataID = (int)action.Param2;
         List<int> undoData = action.UndoData as List<int>;
         if (undoData == null)
         {
            Program.Bug();
            return true;
         }

         Cursor = Cursors.WaitCursor;

         try
         {
            int index = 0;
            if (firstStationID > 0)
            {
               // The manager ID comes first, then one ID per station in list order.
               Program.Network.MasterID = undoData[index++];
               foreach (Network.Station stn in Program.Network.Stations)
               {
                  stn.StationID = undoData[index++];
               }
               mediaMappingView2.DisplayView();
            }
            if (firstDataID > 0)
            {
               foreach (Network.Station stn in Program.Network.Stations)
               {
                  foreach (Network.Module module in stn.Modules)
                  {
                     foreach (Network.Symbol sym in module.Symbols)
                     {
                        if (sym.IsBaseSymbol)
                        {
                           // Only base symbols have a saved transfer ID, matching the order used
                           // when saving.
                           sym.TransferID = undoData[index++];
                        }
                     }
                  }
               }
            }

            // Leftover entries mean the stations or symbols changed since the renumbering.
            if (index != undoData.Count)
            {
               Program.Bug();
            }
         }
         catch (System.Exception ex)
         {
            Program.Bug(ex.Message);
         }

         networkView1.UpdateStationNumbersAndIDs();

         // May clear the modified flag when the stack is back to its first entry.
         UpdateIsModified();

         bValidationDisabled = false;
         ValidateNetwork();

         Cursor = Cursors.Default;
         return true;
      }

      private void OnRenumberIPAddresses(object sender, EventArgs e)
      {
         // Renumbering IP addresses starts in the network view, which knows the selected stations.
         networkView1.OnRenumberIPAddresses(sender, e);
      }

      private void OnRenumberDataTransferAddresses(object sender, EventArgs e)
      {
         // Data transfer addresses are renumbered by the media mapping view.
         mediaMappingView2.OnRenumberSlaveAddresses(sender, e);
      }

      private void OnRenameMasterSymbols(object sender, EventArgs e)
      {
         // Manager symbol renaming is handled by the media mapping view.
         mediaMappingView2.OnRenameMasterSymbols(sender, e);
      }
      #endregion Renumbering

      #region Transfer rates
      private void OnTransferRatesOverview(object sender, EventArgs e)
      {
         // An open edit that cannot be ended stops the command.
         if (mediaMappingView2.IsEditing() && !mediaMappingView2.EndEditing())
         {
            return;
         }

         TransferRatesOverviewForm dlg = new TransferRatesOverviewForm();
         if (dlg.ShowDialog() != DialogResult.OK)
         {
            return;
         }

         // A null list means the dialog changed nothing.
         if (dlg.ChangedRateList == null)
         {
            return;
         }

         Action action = new Action();
         action.Command = Action.Commands.ChangeTransferRates;
         action.Param1 = dlg.ChangedRateList;

         // Registered for undo only when the change ran.
         if (DoChangeTransferRates(action))
         {
            string sDescription = getString("M060", "Change Transfer Rates");
            Program.MainForm.UndoRedoManager.AddAction(action, sDescription, new UndoRedoManager.UndoHandler(UndoChangeTransferRates), new UndoRedoManager.RedoHandler(DoChangeTransferRates));
         }
      }

      private bool DoChangeTransferRates(object a)
      {
         return ChangeTransferRates(a, false);
      }

      private bool UndoChangeTransferRates(object a)
      {
         return ChangeTransferRates(a, true);
      }

      /// <summary>
      /// Serves both do and undo: each changed rate gets its new value, or its old one when
      /// undoing, and its symbol is redrawn in the media mapping view.
      /// </summary>
      private bool ChangeTransferRates(object a, bool bUndo)
      {
         Action action = (Action)a;
         List<TransferRatesOverviewForm.ChangedRate> changedRates = (List<TransferRatesOverviewForm.ChangedRate>)action.Param1;

         // One tag object is reused for every changed rate.
         MediaMappingView2.TagData tagData = new MediaMappingView2.TagData(0, null, 0, 0);
         foreach (TransferRatesOverviewForm.ChangedRate rate in changedRates)
         {
            int iRate = bUndo ? rate.iOldRate : rate.iNewRate;
            Program.Network.UpdateTransferRate(rate.StationID, rate.sModuleID, rate.BaseIndex, iRate);

            tagData.StationID = rate.StationID;
            tagData.sModuleID = rate.sModuleID;
            tagData.BaseIndex = rate.BaseIndex;
            // An offset of -1 is passed with each station, module and base index to redraw the
            // symbol.
            tagData.SymbolOffset = -1;
            mediaMappingView2.ViewUpdateSymbol(tagData);
         }

         // After the rates change, data transfer IDs are reassigned with argument 0 and the
         // network revalidated.
         Program.Network.AssignDataTransferIDs(0);
         ValidateNetwork();
         return true;
      }
      #endregion Transfer rates

      #region Copy and validate

      /// <summary>
      /// Copies a station file under a new free name. The source is looked up in the current
      /// network when it lies in this project, then in the network file sRioPath, and is otherwise
      /// built from the device file's own settings; the copy is then created by DoNewStation as a
      /// paste.
      /// </summary>
      public bool CopyStation(string sRioPath, string sOld5pcPath)
      {
         string sMsg;
         // The source device file must exist.
         if (!File.Exists(sOld5pcPath))
         {
            sMsg = getString("M052", "Device file not found");
            Program.MainForm.Error(sMsg + ":\n" + sOld5pcPath);
            return false;
         }

         string sName = Path.GetFileNameWithoutExtension(sOld5pcPath);

         Network.Station srcStn = null;
         bool bCurrentMasterCat = false;

         //See if the file is in the same directory
         string sOldStnProjPath = Path.GetDirectoryName(Path.GetDirectoryName(sOld5pcPath));
         string sCurProjPath = Path.GetDirectoryName(Program.sProjectPath);
         // The folder two levels above the source file is compared with the project folder,
         // ignoring case, to decide whether the source lies in this project.
         if (string.Compare(sCurProjPath, sOldStnProjPath, StringComparison.OrdinalIgnoreCase) == 0)
         {
            srcStn = Program.Network.FindStationName(sName);
            if (srcStn != null)
            {
               bCurrentMasterCat = true;
            }
         }

         Network srcNetwork = null;
         // Only a readable network file is searched; a failed read falls through to building the
         // station from its files.
         if (srcStn == null &&
            sRioPath != null &&
            File.Exists(sRioPath))
         {
            srcNetwork = new Network();
            if (srcNetwork.Read(sRioPath, false))
            {
               srcStn = srcNetwork.FindStationName(sName);
            }
         }

         if (srcStn == null)
         {
            srcStn = new Network.Station();
            srcStn.StationName = sName;
            srcStn.FilePath = sOld5pcPath;
            srcStn.StationID = Program.Network.GetNewStationID();

            //Read PCD type from path
            int nPcdType = Utils.GetPcdType(sOld5pcPath);
            srcStn.DeviceType = Utils.PcdGetPcdTypeString(nPcdType);

            //to preserve .saiadev details
            srcStn.Description = Utils.GetPrivateProfileString("Device", "Description", "", sOld5pcPath);
            string sDevices = Utils.GetPrivateProfileString("Device", "NumberOfFiles", "", sOld5pcPath);
            // The program flag is true when NumberOfFiles starts with a digit other than 0, so "3"
            // and "10" give true while "0", "05" and "" give false.
            srcStn.HasProgram = (sDevices.Length > 0 && sDevices[0] != '0');

            srcStn.Address = Utils.GetIPAddress(sOld5pcPath);
         }

         if (srcStn == null)
         {
            Program.Bug();
            return false;
         }

         // The copy starts from the source station's settings.
         Network.Station stnNew = new Network.Station(srcStn, true);

         //Find a new name and directory for the station
         string sNewName = null;
         string sNet = Path.GetDirectoryName(Program.sProjectPath);
         // Copies of a station already in this network start at index 1, other copies at index 0.
         int nLastdnz = bCurrentMasterCat ? 1 : 0;
         // The index grows until the name is free in the network and no folder of that name exists
         // in the project.
         while (true)
         {
            sNewName = Utils.CreateStationName(sName, nLastdnz);
            if (Program.Network.FindStationName(sNewName) == null)
            {
               string sNewDir = Path.Combine(sNet, sNewName);
               if (!Directory.Exists(sNewDir))
               {
                  break;
               }
            }
            ++nLastdnz;
         }

         Action action = new Action();
         action.Command = Action.Commands.PasteStation;
         // Exactly one station is created; Param3 holds its new name.
         action.Param1 = 1;
         action.Param2 = stnNew;
         action.Param3 = sNewName;
         // A copy within the same network takes the address after the network's last one;
         // otherwise the copy keeps the source's address.
         if (bCurrentMasterCat)  //we are copying from the same project directory
         {
            string szLastIpAddress = Program.Network.GetLastIPAddress();
            string szNextIpAddress = Utils.GetNextIPAddress(szLastIpAddress);
            action.Param4 = szNextIpAddress;
         }
         else
         {
            action.Param4 = stnNew.Address;
         }

         // Goes through the same creation path as a new station, with a Copy message to the
         // Project Manager.
         return Program.MainForm.DoNewStation(action);
      }

      /// <summary>
      /// Validates the loaded network and shows the messages in the Errors window.
      /// </summary>
      public bool ValidateNetwork()
      {
         // Before a network is read, the label is reset and validation reports success.
         string sText = getString("networkView1DOCKLABEL", "Network");
         if (!Program.Network.bFileRead)
         {
            //reset the network view dock window title bar
            dockingManager1.SetDockLabel(networkView1, sText);
            return true;
         }

         // The label shows the count, for example "Network - 1 RIO" or "Network - 3 RIOs".
         if (Program.Network.Stations.Count == 1)
         {
            sText += " - " + getString("M053", "1 RIO");
         }
         else
         {
            string format = getString("M054", "{0} RIOs");

            string message = string.Format(format, Program.Network.Stations.Count);
            sText += " - " + message;
         }
         dockingManager1.SetDockLabel(networkView1, sText);

         // When disabled, only the label is updated and the network counts as valid.
         if (bValidationDisabled)
         {
            return true;
         }
         stopWatch.Reset();
         stopWatch.Start();

         // Saved so the outer operation's status text returns after validation.
         string sOldStatusBarMessage = sLastStatusBarMessage;
         string format2 = getString("M055", "Validating Network...");
         StatusBarMessage(format2, false);

         bool bOk = true;

         //saved focus
         Control viewFocus = this.dockingManager1.ActiveControl;

         //empty list window first
         messageWindow1.ClearList();
         // The Errors window is cleared before the check, so an error-free run leaves it empty.
         MessageList messages = new MessageList();

         Program.Network.ValidateNetwork(messages);

         //pass back messages to top level if something to report
         if (messages.Count > 0)
         {
            //in case user closed the Messages window
            if (!messageWindow1.Visible)
            {
               // Reopened when the user had closed it, because errors must be visible.
               dockingManager1.SetDockVisibility(messageWindow1, true);
            }

            //make visible, and refill
            dockingManager1.ActivateControl(messageWindow1);
            // The Errors window is activated to be filled, then focus goes back to the view that
            // had it.
            messageWindow1.SetMessages(messages);

            //restore focus
            dockingManager1.ActivateControl(viewFocus);

            bOk = false;
         }

         //restore status bar text
         StatusBarMessage(sOldStatusBarMessage, false);

         //disable validation if it takes over MaxValidationTimeMS
         stopWatch.Stop();
         // A run over the limit switches off later automatic validations until a caller clears the
         // flag.
         if (stopWatch.ElapsedMilliseconds > MaxValidationTimeMS)
         {
            bValidationDisabled = true;
         }

         return bOk;
      }

      /// <summary>
      /// Validates the network of the given master and reports the errors to the Project Manager.
      /// </summary>
      /// <param name="sMasterPath"></param>
      /// <returns></returns>
      protected bool ValidateNetwork(string sMasterPath)
      {
         // Validates the network file beside the given master without touching Program.Network;
         // results go to the Project Manager's message output.
         string sRioPath = Path.Combine(Path.GetDirectoryName(sMasterPath), Network.RioFileName);

         // A separate network instance is read so the headless check does not depend on the
         // interactive state.
         Network nt = new Network();
         nt.LanguageManager = Program.Network.LanguageManager;
         // SetLanguage already set the shared network's LanguageManager in the constructor, which
         // runs before the command line is processed.
         if (nt.LanguageManager == null)
         {
            Program.Bug("LanguageManager==null");
         }
         // A read failure is reported to the Project Manager and counts as a failed validation.
         if (!nt.Read(sRioPath, true))
         {
            string sMsg = getString("M056", "Error: Failed to read network file");
            string szMsg;
            szMsg = String.Format("{0}: {1}\n", sMsg, sRioPath);
            LanverexLib.SPGDisplayMessage(szMsg, Interop.Pm.PMMESSAGE.PMMESSAGE_ERROR);
            return false;
         }

         MessageList ml = new MessageList();
         nt.ValidateNetwork(ml);

         if (ml.Count == 0)
         {
            return true;
         }

         // At most ten messages are sent.
         int mISTATUSLENGTH = ml.Count > 10 ? 10 : ml.Count; //10 messages are more than enough


         // An empty line goes out first to separate these messages from earlier output.
         LanverexLib.SPGDisplayMessage("\n", 0);
         for (int i = 0; i < mISTATUSLENGTH; i++)
         {
            MessageData md = (MessageData)ml.Messages[i];
            string sErr = getString("M057", "RIO Error");
            // Each line reads "RIO Error id: item: description", with the localized prefix first.
            string szMsg = string.Format("{3} {0}: {1}: {2}\n", md.MessageIDString, md.Item, md.Description, sErr);
            LanverexLib.SPGDisplayMessage(szMsg, Interop.Pm.PMMESSAGE.PMMESSAGE_ERROR);
         }
         // The rest are summarized, for example 14 errors give ten lines and then "Plus 4 more
         // errors".
         mISTATUSLENGTH = ml.Count - mISTATUSLENGTH;
         if (mISTATUSLENGTH != 0)
         {
            string sMsgDevErrors = getString("M058", "Plus {0} more errors, see RIO Network Configurator");
            string szPlusErrors = string.Format(sMsgDevErrors, mISTATUSLENGTH);
            string szMsg = szPlusErrors + "\n";
            LanverexLib.SPGDisplayMessage(szMsg, Interop.Pm.PMMESSAGE.PMMESSAGE_ERROR);
         }

         return false;
      }

      /// <summary>
      /// Checks that the network file of the master can be read.
      /// </summary>
      protected bool FileSaved(string sCpuPath)
      {
         // Only checks that the current master's network file can be read, reporting a failure to
         // the Project Manager's message output.
         string sRioPath = Path.Combine(Path.GetDirectoryName(Program.sMasterPath), Network.RioFileName);

         Network nt = new Network();
         if (!nt.Read(sRioPath, true))
         {
            string sMsg = getString("M059", "Error: Failed to read network file");

            string szMsg;
            szMsg = String.Format("{0}: {1}\n", sMsg, sRioPath);

            LanverexLib.SPGDisplayMessage(szMsg, Interop.Pm.PMMESSAGE.PMMESSAGE_ERROR);
            return false;
         }

         return true;
      }

      public void RenameSymbols(string sCpuPath, string sChgPath)
      {
         // Changes for another CPU are ignored.
         if (string.Compare(Program.sMasterPath, sCpuPath, StringComparison.OrdinalIgnoreCase) != 0)
         {
            return;
         }

         // Started headless (/renamesymbols=): the network is read here and written back renamed.
         bool bHeadless = !Program.Network.bFileRead;
         // A headless run has not read the network yet, so it reads it here and stops silently
         // when that fails.
         if (bHeadless && !Program.Network.Read(Path.Combine(Path.GetDirectoryName(sCpuPath), Network.RioFileName), true))
         {
            return;
         }

         // The change file holds "old=new" lines under its [<network file>] line.
         foreach (string sLine in File.ReadAllLines(sChgPath, Encoding.Default))
         {
            // Splits at the first '=', so "Old=New" renames Old to New and "a=b=c" gives new name
            // "b=c"; header lines starting with '[' and lines with '=' first or missing are
            // skipped.
            int p = sLine.IndexOf('=');
            if (p > 0 && sLine[0] != '[')
            {
               RenameSymbol(sLine.Substring(0, p), sLine.Substring(p + 1));
            }
         }

         // Only a headless run writes here; an interactive run leaves the change marked modified
         // for the user to save.
         if (bHeadless && Program.Network.IsModified)
         {
            Program.Network.Write(null);
         }
      }

      /// <summary>
      /// A symbol renamed elsewhere (the Lanverex52.RenameSymbols message or a change file): the
      /// manager symbols of that name take the new name.
      /// </summary>
      public void RenameSymbol(string sOldName, string sNewName)
      {
         // Every station is scanned, and each renamed station raises one ModifyStation event.
         foreach (Network.Station stn in Program.Network.Stations)
         {
            bool bRenamed = false;
            // Modules and data transfers are both scanned; a null data transfer list is treated as
            // empty.
            foreach (List<Network.Module> modules in new[] { stn.Modules, stn.DataTransfers })
            {
               foreach (Network.Module module in modules ?? new List<Network.Module>())
               {
                  foreach (Network.Symbol sym in module.Symbols)
                  {
                     // Names match ignoring case, so "motor" also renames "MOTOR".
                     if (string.Compare(sym.MasterName, sOldName, StringComparison.OrdinalIgnoreCase) == 0)
                     {
                        sym.MasterName = sNewName;
                        bRenamed = true;
                     }
                  }
               }
            }

            if (bRenamed)
            {
               Program.Network.IsModified = true;
               if (m_OnUpdateEventHandler != null)
               {
                  m_OnUpdateEventHandler(this, new UpdateEventArgs(UpdateEventArgs.EventType.ModifyStation, stn.StationID));
               }
            }
         }
      }
      #endregion Copy and validate

      #region Help and import
      private void OnMessageViewHelpRequested(object sender, HelpEventArgs hlpevent)
      {
         // Marked handled so the form's own help handler does not run as well.
         ShowHelp("MessageView");
         hlpevent.Handled = true;
      }

      private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
      {
         // importDlg is set only while the import dialog is open, so help then shows the import
         // topic.
         if (importDlg != null)
         {
            ShowHelp("ImportRIO");
         }
         else
         {
            ShowHelp("Introduction");
         }
         hlpevent.Handled = true;
      }

      private void OnPrintFormHelpRequested(object sender, EventArgs e)
      {
         // Help topic for the print form.
         ShowHelp("PrintForm");
      }

      /// <summary>
      /// Asks for a device file and imports it. The folder two levels above the chosen file becomes
      /// the next start folder.
      /// </summary>
      public void OnImportRIO(object sender, EventArgs e)
      {
         if (!IsSPMOpen())
         {
            return;
         }

         if (sImportDir == null)
         {
            sImportDir = Path.GetDirectoryName(Program.sProjectPath);
         }

         // Kept in a field so OnHelpRequested can tell that the import dialog is open.
         importDlg = new OpenFileDialog();
         importDlg.DefaultExt = "lanverex5pc";
         importDlg.CheckFileExists = true;
         importDlg.InitialDirectory = sImportDir;
         importDlg.ShowHelp = true;
         importDlg.Title = getString("M063", "Import RIO");
         importDlg.Filter = getString("M064", "RIO Device Files (*.lanverex5pc)|*.lanverex5pc|All Files (*.*)|*.*||");
         importDlg.HelpRequest += new EventHandler(ImportRIOHelpRequested);

         DialogResult result = importDlg.ShowDialog(this);
         // The file name is read before Dispose, and the field is cleared so help requests go back
         // to the main topic.
         string sFilePath = importDlg.FileName;
         importDlg.Dispose();
         importDlg = null;

         if (result != DialogResult.OK)
         {
            return;
         }

         if (string.IsNullOrEmpty(sFilePath))
         {
            Program.Bug();
            return;
         }

         //remember the project directory of the imported device
         string sDir = Path.GetDirectoryName(sFilePath);
         // Two folders up, so a file in project\RIO_01\RIO_01.lanverex5pc makes project the next
         // start folder.
         if (!string.IsNullOrEmpty(sDir))
         {
            sDir = Path.GetDirectoryName(sDir);
         }
         if (!string.IsNullOrEmpty(sDir))
         {
            sImportDir = sDir;
         }

         ImportRIO(sFilePath);
      }

      protected void ImportRIOHelpRequested(object sender, EventArgs e)
      {
         // Help topic for the import dialog.
         ShowHelp("ImportRIO");
      }

      /// <summary>
      /// Imports a device file: files of this network or of another project, and names already used
      /// in the project, become copies; a device of this project that is not yet used is added as
      /// it is.
      /// </summary>
      protected bool ImportRIO(string sDevicePath)
      {
         string sMsg;
         if (!File.Exists(sDevicePath))
         {
            sMsg = getString("M011", "File not found");
            Error(sMsg + ":\n" + sDevicePath);
            return false;
         }

         string sStationName = Path.GetFileNameWithoutExtension(sDevicePath);

         int nPcdType = Utils.GetPcdType(sDevicePath);
         // A type code of 0 means the type could not be read, which the error text attributes to a
         // missing .5hw file.
         if (nPcdType == 0)
         {
            string format = getString("M065", "Import failed.\nUnknown device type or missing .5hw file: {0}\n\nTip: Run the Device Configurator to create the hardware settings file.");
            Error(string.Format(format, sDevicePath));
            return false;
         }

         // Only type codes 41, 42 and 58 are accepted.
         if (nPcdType != 41 && nPcdType != 42 && nPcdType != 58)
         {
            sMsg = getString("M066", "Import failed.\nThis device is not an Ethernet Smart RIO");
            Error(sMsg + ":\n" + sDevicePath);
            return false;
         }

         //already in the network: make a copy
         if (Program.Network.FindStationPath(sDevicePath) != null)
         {
            // A device already in the network is copied under a new name instead.
            return CopyStation(Program.Network.FilePath, sDevicePath);
         }

         //in the same project?
         bool bSameProject = false;
         // The device belongs to this project when its folder sits directly in the project folder.
         string sProjectDir = Path.GetDirectoryName(Program.sProjectPath);
         string sDeviceProjectDir = Path.GetDirectoryName(sDevicePath);
         if (!string.IsNullOrEmpty(sDeviceProjectDir))
         {
            sDeviceProjectDir = Path.GetDirectoryName(sDeviceProjectDir);
         }
         if (!string.IsNullOrEmpty(sDeviceProjectDir) &&
             string.Compare(sProjectDir, sDeviceProjectDir, StringComparison.OrdinalIgnoreCase) == 0)
         {
            bSameProject = true;
         }

         // A device from another project, or one whose name is already used, is imported as a
         // copy.
         if (!bSameProject || IsDeviceNameUsed(sStationName))
         {
            return CopyStation(null, sDevicePath);
         }

         string sDescription = Utils.GetPrivateProfileString("Device", "Description", "", sDevicePath);

         // The station keeps its own file path, name and address; only its ID is new.
         Network.Station stn = new Network.Station();
         stn.StationName = sStationName;
         stn.FilePath = sDevicePath;
         stn.StationID = Program.Network.GetNewStationID();
         stn.DeviceType = Utils.PcdGetPcdTypeString(nPcdType);
         stn.Description = sDescription;
         stn.HasProgram = false;
         stn.Address = Utils.GetIPAddress(sDevicePath);
         stn.SaiaDevFileTime = DateTime.FromFileTime(0L);

         // The Project Manager must accept the device before it is added locally.
         if (!UpdateSPMDevice("Modify", sStationName, stn))
         {
            sMsg = getString("M067", "Project Manager failed to update device");
            Error(sMsg + ":\n" + sDevicePath);
            return false;
         }

         // A failed local add returns without an error box.
         if (Program.Network.AddStation(stn, true) < 0)
         {
            return false;
         }

         if (m_OnUpdateEventHandler != null)
         {
            UpdateEventArgs args = new UpdateEventArgs(UpdateEventArgs.EventType.AddStation, stn.StationID);
            m_OnUpdateEventHandler(this, args);
         }

         // Reads the station's configuration files, then sorts the list and validates before the
         // final write.
         StationModified(stn);
         NetworkView.Sort();
         ValidateNetwork();

         // The import counts as failed when the network file cannot be written.
         if (!Program.Network.Write(null))
         {
            sMsg = getString("M068", "Failed to write network file");
            Error(sMsg + ":\n" + Program.Network.FilePath);
            return false;
         }

         return true;
      }
      #endregion Help and import

      #region Designer
      protected override void Dispose(bool disposing)
      {
         // Disposes the designer components, including the docking manager, status bar and image
         // list created with this container.
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Builds the docking manager, three views, status bar, menu and toolbar. Each menu item's ID
      /// string is what OnUpdateUI and the views' DoCommand match on, and items without an UpdateUI
      /// handler (Exit, Project Manager, Print Setup, Print Preview, Options, Default
      /// Configuration, the Help items) are never enabled or disabled by OnUpdateUI.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
         Syncfusion.Windows.Forms.Tools.CaptionButtonsCollection ccbmessageWindow1 = new Syncfusion.Windows.Forms.Tools.CaptionButtonsCollection();
         Syncfusion.Windows.Forms.Tools.CaptionButtonsCollection ccbnetworkView1 = new Syncfusion.Windows.Forms.Tools.CaptionButtonsCollection();
         Syncfusion.Windows.Forms.Tools.CaptionButtonsCollection ccbmediaMappingView2 = new Syncfusion.Windows.Forms.Tools.CaptionButtonsCollection();
         this.dockingManager1 = new Syncfusion.Windows.Forms.Tools.DockingManager(this.components);
         this.messageWindow1 = new ElveRo.PG5.MessageWindow.MessageWindow();
         this.networkView1 = new NetworkView();
         this.mediaMappingView2 = new MediaMappingView2();
         this.statusStrip1 = new ElveRo.PG5.StatusBarControl.StatusBar(this.components);
         this.mainFrameBarManager1 = new Syncfusion.Windows.Forms.Tools.XPMenus.MainFrameBarManager(this);
         this.bar1 = new Syncfusion.Windows.Forms.Tools.XPMenus.Bar(this.mainFrameBarManager1, "MainMenu");
         this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
         this.idSaveMediaMapping = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.imageList1 = new System.Windows.Forms.ImageList(this.components);
         this.idPrintSetup = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.idPrintPreview = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.idPrint = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.idExit = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.parentBarItem2 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
         this.barItem9 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem10 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem11 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem12 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem13 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem14 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem15 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem19 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem20 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.parentBarItem7 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
         this.barItem26 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem27 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem29 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem28 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.parentBarItem3 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
         this.barItem18 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem16 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem17 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.parentBarItem4 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
         this.barItem2 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem6 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem4 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem5 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.idTools = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
         this.idRenumberIPAddresses = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.idRenumberMasterAddresses = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.idRenumberSlaveAddresses = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.idRenumberIDs = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.idRenameMasterSymbols = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem7 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.idTransferRateOverview = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.idDefaultConfiguration = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.idOptions = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.parentBarItem6 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
         this.barItem24 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.barItem25 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
         this.bar2 = new Syncfusion.Windows.Forms.Tools.XPMenus.Bar(this.mainFrameBarManager1, "MainToolbar");
         ((System.ComponentModel.ISupportInitialize)(this.dockingManager1)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.mainFrameBarManager1)).BeginInit();
         this.SuspendLayout();
         // 
         // dockingManager1
         // 
         this.dockingManager1.ActiveCaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.dockingManager1.BrowsingKey = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.LButton | System.Windows.Forms.Keys.Back) | System.Windows.Forms.Keys.Control)));
         this.dockingManager1.DockLayoutStream = ((System.IO.MemoryStream)(resources.GetObject("dockingManager1.DockLayoutStream")));
         this.dockingManager1.DockToFill = true;
         this.dockingManager1.HostControl = this;
         this.dockingManager1.InActiveCaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.dockingManager1.PersistState = true;
         this.dockingManager1.ReduceFlickeringInRtl = false;
         this.dockingManager1.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2003;
         this.dockingManager1.DockContextMenu += new Syncfusion.Windows.Forms.Tools.DockContextMenuEventHandler(this.OnDockContextMenu);
         this.dockingManager1.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Close, "CloseButton"));
         this.dockingManager1.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Pin, "PinButton"));
         this.dockingManager1.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Menu, "MenuButton"));
         this.dockingManager1.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Maximize, "MaximizeButton"));
         this.dockingManager1.CaptionButtons.Add(new Syncfusion.Windows.Forms.Tools.CaptionButton(Syncfusion.Windows.Forms.Tools.CaptionButtonType.Restore, "RestoreButton"));
         this.dockingManager1.SetDockLabel(this.messageWindow1, "Errors");
         this.dockingManager1.SetEnableDocking(this.messageWindow1, true);
         ccbmessageWindow1.MergeWith(this.dockingManager1.CaptionButtons, false);
         this.dockingManager1.SetCustomCaptionButtons(this.messageWindow1, ccbmessageWindow1);
         this.dockingManager1.SetDockLabel(this.networkView1, "Network");
         this.dockingManager1.SetEnableDocking(this.networkView1, true);
         ccbnetworkView1.MergeWith(this.dockingManager1.CaptionButtons, false);
         this.dockingManager1.SetCustomCaptionButtons(this.networkView1, ccbnetworkView1);
         this.dockingManager1.SetDockLabel(this.mediaMappingView2, "Media Mapping");
         this.dockingManager1.SetEnableDocking(this.mediaMappingView2, true);
         ccbmediaMappingView2.MergeWith(this.dockingManager1.CaptionButtons, false);
         this.dockingManager1.SetCustomCaptionButtons(this.mediaMappingView2, ccbmediaMappingView2);
         // 
         // messageWindow1
         // 
         this.messageWindow1.BackColor = System.Drawing.SystemColors.Window;
         this.messageWindow1.Location = new System.Drawing.Point(1, 26);
         this.messageWindow1.Name = "messageWindow1";
         this.messageWindow1.Size = new System.Drawing.Size(740, 96);
         this.messageWindow1.TabIndex = 11;
         this.messageWindow1.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnMessageViewHelpRequested);
         // 
         // networkView1
         // 
         this.networkView1.Location = new System.Drawing.Point(1, 26);
         this.networkView1.Name = "networkView1";
         this.networkView1.Size = new System.Drawing.Size(740, 108);
         this.networkView1.TabIndex = 12;
         // 
         // mediaMappingView2
         // 
         this.mediaMappingView2.Location = new System.Drawing.Point(1, 26);
         this.mediaMappingView2.Name = "mediaMappingView2";
         this.mediaMappingView2.Size = new System.Drawing.Size(740, 113);
         this.mediaMappingView2.TabIndex = 14;
         // 
         // statusStrip1
         // 
         this.statusStrip1.Font = new System.Drawing.Font("Tahoma", 8F);
         this.statusStrip1.Location = new System.Drawing.Point(0, 456);
         this.statusStrip1.Name = "statusStrip1";
         this.statusStrip1.ShowPanels = true;
         this.statusStrip1.Size = new System.Drawing.Size(742, 22);
         this.statusStrip1.TabIndex = 8;
         this.statusStrip1.Text = "statusStrip1";
         // 
         // mainFrameBarManager1
         // 
         this.mainFrameBarManager1.AllowUserRenaming = false;
         this.mainFrameBarManager1.AutoPersistCustomization = false;
         this.mainFrameBarManager1.BarPositionInfo = ((System.IO.MemoryStream)(resources.GetObject("mainFrameBarManager1.BarPositionInfo")));
         this.mainFrameBarManager1.Bars.Add(this.bar1);
         this.mainFrameBarManager1.Bars.Add(this.bar2);
         this.mainFrameBarManager1.Categories.Add("File");
         this.mainFrameBarManager1.Categories.Add("Edit");
         this.mainFrameBarManager1.Categories.Add("View");
         this.mainFrameBarManager1.Categories.Add("Network");
         this.mainFrameBarManager1.Categories.Add("Station");
         this.mainFrameBarManager1.Categories.Add("Tools");
         this.mainFrameBarManager1.Categories.Add("Help");
         this.mainFrameBarManager1.CurrentBaseFormType = "System.Windows.Forms.Form";
         this.mainFrameBarManager1.EnableCustomizing = false;
         this.mainFrameBarManager1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mainFrameBarManager1.Form = this;
         this.mainFrameBarManager1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.idTools,
            this.idTransferRateOverview,
            this.idRenumberMasterAddresses,
            this.parentBarItem7,
            this.idDefaultConfiguration,
            this.idOptions,
            this.parentBarItem3,
            this.barItem26,
            this.parentBarItem1,
            this.barItem27,
            this.barItem18,
            this.barItem29,
            this.idSaveMediaMapping,
            this.barItem28,
            this.barItem16,
            this.idPrint,
            this.barItem17,
            this.idExit,
            this.parentBarItem2,
            this.barItem9,
            this.barItem10,
            this.barItem11,
            this.barItem12,
            this.barItem13,
            this.barItem14,
            this.barItem15,
            this.parentBarItem4,
            this.barItem2,
            this.barItem4,
            this.barItem5,
            this.parentBarItem6,
            this.barItem24,
            this.barItem25,
            this.idRenumberIDs,
            this.idRenumberIPAddresses,
            this.idRenameMasterSymbols,
            this.idRenumberSlaveAddresses,
            this.barItem19,
            this.barItem20,
            this.barItem1,
            this.barItem6,
            this.barItem7,
            this.idPrintPreview,
            this.idPrintSetup});
         this.mainFrameBarManager1.ResetCustomization = false;
         this.mainFrameBarManager1.ShowItemsInCustomizationDialog = false;
         this.mainFrameBarManager1.Style = Syncfusion.Windows.Forms.VisualStyle.Office2003;
         this.mainFrameBarManager1.UpdateUIMFCStyle = true;
         this.mainFrameBarManager1.UsePartialMenus = false;
         // 
         // bar1
         // 
         this.bar1.AllowCustomizing = false;
         this.bar1.BarName = "MainMenu";
         this.bar1.BarStyle = ((Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle)((Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle.DrawDragBorder | Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle.Visible)));
         this.bar1.Caption = "MainMenu";
         this.bar1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.parentBarItem1,
            this.parentBarItem2,
            this.parentBarItem7,
            this.parentBarItem3,
            this.parentBarItem4,
            this.idTools,
            this.parentBarItem6});
         this.bar1.Manager = this.mainFrameBarManager1;
         // 
         // parentBarItem1
         // 
         this.parentBarItem1.CategoryIndex = 0;
         this.parentBarItem1.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.parentBarItem1.ID = "idFile";
         this.parentBarItem1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.idSaveMediaMapping,
            this.idPrintSetup,
            this.idPrintPreview,
            this.idPrint,
            this.idExit});
         this.parentBarItem1.SeparatorIndices.AddRange(new int[] {
            1,
            4});
         this.parentBarItem1.Text = "&File";
         // 
         // idSaveMediaMapping
         // 
         this.idSaveMediaMapping.CategoryIndex = 0;
         this.idSaveMediaMapping.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idSaveMediaMapping.ID = "idSaveMediaMapping";
         this.idSaveMediaMapping.ImageIndex = 2;
         this.idSaveMediaMapping.ImageList = this.imageList1;
         this.idSaveMediaMapping.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
         this.idSaveMediaMapping.Text = "&Save Media Mapping";
         this.idSaveMediaMapping.Tooltip = "Save Media Mapping";
         this.idSaveMediaMapping.Click += new System.EventHandler(this.OnSaveMediaMapping);
         this.idSaveMediaMapping.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // imageList1
         // 
         this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
         this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
         this.imageList1.Images.SetKeyName(0, "new");
         this.imageList1.Images.SetKeyName(1, "open");
         this.imageList1.Images.SetKeyName(2, "save");
         this.imageList1.Images.SetKeyName(3, "saveAll");
         this.imageList1.Images.SetKeyName(4, "cut");
         this.imageList1.Images.SetKeyName(5, "copy");
         this.imageList1.Images.SetKeyName(6, "paste");
         this.imageList1.Images.SetKeyName(7, "");
         this.imageList1.Images.SetKeyName(8, "");
         this.imageList1.Images.SetKeyName(9, "");
         this.imageList1.Images.SetKeyName(10, "");
         this.imageList1.Images.SetKeyName(11, "undo");
         this.imageList1.Images.SetKeyName(12, "redo");
         this.imageList1.Images.SetKeyName(13, "");
         this.imageList1.Images.SetKeyName(14, "exclamation");
         this.imageList1.Images.SetKeyName(15, "");
         this.imageList1.Images.SetKeyName(16, "");
         this.imageList1.Images.SetKeyName(17, "");
         this.imageList1.Images.SetKeyName(18, "");
         this.imageList1.Images.SetKeyName(19, "configurator");
         this.imageList1.Images.SetKeyName(20, "properties");
         this.imageList1.Images.SetKeyName(21, "messages");
         this.imageList1.Images.SetKeyName(22, "ChangeType.ico");
         this.imageList1.Images.SetKeyName(23, "ChangeDeviceType.ico");
         this.imageList1.Images.SetKeyName(24, "projectManager");
         // 
         // idPrintSetup
         // 
         this.idPrintSetup.CategoryIndex = 0;
         this.idPrintSetup.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idPrintSetup.ID = "idPrintSetup";
         this.idPrintSetup.Text = "Print Set&up...";
         this.idPrintSetup.Click += new System.EventHandler(this.OnPrintSetup);
         // 
         // idPrintPreview
         // 
         this.idPrintPreview.CategoryIndex = 0;
         this.idPrintPreview.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idPrintPreview.ID = "idPrintPreview";
         this.idPrintPreview.Text = "Print Pre&view...";
         this.idPrintPreview.Click += new System.EventHandler(this.OnPrintPreview);
         // 
         // idPrint
         // 
         this.idPrint.CategoryIndex = 0;
         this.idPrint.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idPrint.ID = "idPrint";
         this.idPrint.ImageList = this.imageList1;
         this.idPrint.Text = "&Print...";
         this.idPrint.Click += new System.EventHandler(this.OnPrint);
         this.idPrint.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // idExit
         // 
         this.idExit.CategoryIndex = 0;
         this.idExit.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idExit.ID = "idExit";
         this.idExit.Text = "E&xit";
         this.idExit.Click += new System.EventHandler(this.OnExit);
         // 
         // parentBarItem2
         // 
         this.parentBarItem2.CategoryIndex = 1;
         this.parentBarItem2.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.parentBarItem2.ID = "idEdit";
         this.parentBarItem2.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItem9,
            this.barItem10,
            this.barItem11,
            this.barItem12,
            this.barItem13,
            this.barItem14,
            this.barItem15,
            this.barItem19,
            this.barItem20});
         this.parentBarItem2.SeparatorIndices.AddRange(new int[] {
            2,
            6,
            7});
         this.parentBarItem2.Text = "&Edit";
         // 
         // barItem9
         // 
         this.barItem9.CategoryIndex = 1;
         this.barItem9.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem9.ID = "idUndo";
         this.barItem9.ImageIndex = 11;
         this.barItem9.ImageList = this.imageList1;
         this.barItem9.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
         this.barItem9.Text = "&Undo";
         this.barItem9.Tooltip = "Undo";
         this.barItem9.Click += new System.EventHandler(this.OnUndo);
         this.barItem9.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem10
         // 
         this.barItem10.CategoryIndex = 1;
         this.barItem10.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem10.ID = "idRedo";
         this.barItem10.ImageIndex = 12;
         this.barItem10.ImageList = this.imageList1;
         this.barItem10.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
         this.barItem10.Text = "&Redo";
         this.barItem10.Tooltip = "Redo";
         this.barItem10.Click += new System.EventHandler(this.OnRedo);
         this.barItem10.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem11
         // 
         this.barItem11.CategoryIndex = 1;
         this.barItem11.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem11.ID = "idCut";
         this.barItem11.ImageIndex = 4;
         this.barItem11.ImageList = this.imageList1;
         this.barItem11.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
         this.barItem11.Text = "Cu&t";
         this.barItem11.Tooltip = "Cut";
         this.barItem11.Click += new System.EventHandler(this.OnCommandForView);
         this.barItem11.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem12
         // 
         this.barItem12.CategoryIndex = 1;
         this.barItem12.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem12.ID = "idCopy";
         this.barItem12.ImageIndex = 5;
         this.barItem12.ImageList = this.imageList1;
         this.barItem12.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
         this.barItem12.Text = "&Copy";
         this.barItem12.Tooltip = "Copy";
         this.barItem12.Click += new System.EventHandler(this.OnCommandForView);
         this.barItem12.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem13
         // 
         this.barItem13.CategoryIndex = 1;
         this.barItem13.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem13.ID = "idPaste";
         this.barItem13.ImageIndex = 6;
         this.barItem13.ImageList = this.imageList1;
         this.barItem13.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
         this.barItem13.Text = "&Paste";
         this.barItem13.Tooltip = "Paste";
         this.barItem13.Click += new System.EventHandler(this.OnCommandForView);
         this.barItem13.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem14
         // 
         this.barItem14.CategoryIndex = 1;
         this.barItem14.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem14.ID = "idDelete";
         this.barItem14.Shortcut = System.Windows.Forms.Shortcut.Del;
         this.barItem14.Text = "&Delete";
         this.barItem14.Click += new System.EventHandler(this.OnCommandForView);
         this.barItem14.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem15
         // 
         this.barItem15.CategoryIndex = 1;
         this.barItem15.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem15.ID = "idSelectAll";
         this.barItem15.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
         this.barItem15.Text = "Select &All";
         this.barItem15.Click += new System.EventHandler(this.OnCommandForView);
         this.barItem15.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem19
         // 
         this.barItem19.CategoryIndex = 1;
         this.barItem19.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem19.ID = "idFind";
         this.barItem19.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
         this.barItem19.Text = "&Find...";
         this.barItem19.Click += new System.EventHandler(this.OnCommandForView);
         this.barItem19.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem20
         // 
         this.barItem20.CategoryIndex = 1;
         this.barItem20.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem20.ID = "idFindAndReplace";
         this.barItem20.Shortcut = System.Windows.Forms.Shortcut.CtrlH;
         this.barItem20.Text = "Find and &Replace...";
         this.barItem20.Click += new System.EventHandler(this.OnCommandForView);
         this.barItem20.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // parentBarItem7
         // 
         this.parentBarItem7.CategoryIndex = 2;
         this.parentBarItem7.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.parentBarItem7.ID = "idView";
         this.parentBarItem7.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItem26,
            this.barItem27,
            this.barItem29,
            this.barItem28});
         this.parentBarItem7.SeparatorIndices.AddRange(new int[] {
            3});
         this.parentBarItem7.Text = "&View";
         // 
         // barItem26
         // 
         this.barItem26.CategoryIndex = 2;
         this.barItem26.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem26.ID = "idNetworkWindow";
         this.barItem26.Text = "&Network View";
         this.barItem26.Click += new System.EventHandler(this.OnViewNetworkWindow);
         this.barItem26.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem27
         // 
         this.barItem27.CategoryIndex = 2;
         this.barItem27.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem27.ID = "idMediaMappingWindow";
         this.barItem27.Text = "&Media Mapping View";
         this.barItem27.Click += new System.EventHandler(this.OnViewMediaMapping);
         this.barItem27.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem29
         // 
         this.barItem29.CategoryIndex = 2;
         this.barItem29.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem29.ID = "idMessagesWindow";
         this.barItem29.Text = "&Errors View";
         this.barItem29.Click += new System.EventHandler(this.OnViewMessages);
         this.barItem29.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem28
         // 
         this.barItem28.CategoryIndex = 2;
         this.barItem28.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem28.ID = "idToolBar";
         this.barItem28.Text = "&Toolbar";
         this.barItem28.Click += new System.EventHandler(this.OnViewToolbar);
         this.barItem28.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // parentBarItem3
         // 
         this.parentBarItem3.CategoryIndex = 3;
         this.parentBarItem3.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.parentBarItem3.ID = "idNetwork";
         this.parentBarItem3.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItem18,
            this.barItem16,
            this.barItem17});
         this.parentBarItem3.SeparatorIndices.AddRange(new int[] {
            2});
         this.parentBarItem3.Text = "&Network";
         // 
         // barItem18
         // 
         this.barItem18.CategoryIndex = 3;
         this.barItem18.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem18.ID = "idProjectManager";
         this.barItem18.ImageIndex = 24;
         this.barItem18.ImageList = this.imageList1;
         this.barItem18.Text = "&Project Manager";
         this.barItem18.Tooltip = "Project Manager";
         this.barItem18.Click += new System.EventHandler(this.OnProjectManager);
         // 
         // barItem16
         // 
         this.barItem16.CategoryIndex = 3;
         this.barItem16.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem16.ID = "idValidateNetwork";
         this.barItem16.Text = "&Validate Network";
         this.barItem16.Tooltip = "Valdate Network";
         this.barItem16.Click += new System.EventHandler(this.OnValidateNetwork);
         this.barItem16.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem17
         // 
         this.barItem17.CategoryIndex = 3;
         this.barItem17.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem17.ID = "idNetworkProperties";
         this.barItem17.ImageIndex = 20;
         this.barItem17.ImageList = this.imageList1;
         this.barItem17.Text = "&Network Properties...";
         this.barItem17.Tooltip = "Network Properties";
         this.barItem17.Click += new System.EventHandler(this.OnNetworkProperties);
         this.barItem17.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // parentBarItem4
         // 
         this.parentBarItem4.CategoryIndex = 4;
         this.parentBarItem4.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.parentBarItem4.ID = "idStation";
         this.parentBarItem4.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItem2,
            this.barItem6,
            this.barItem4,
            this.barItem5});
         this.parentBarItem4.SeparatorIndices.AddRange(new int[] {
            2});
         this.parentBarItem4.Text = "&RIO";
         // 
         // barItem2
         // 
         this.barItem2.CategoryIndex = 4;
         this.barItem2.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem2.ID = "idNewStation";
         this.barItem2.ImageIndex = 0;
         this.barItem2.ImageList = this.imageList1;
         this.barItem2.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
         this.barItem2.Text = "&New RIO...";
         this.barItem2.Tooltip = "New RIO";
         this.barItem2.Click += new System.EventHandler(this.OnNewStation);
         this.barItem2.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem6
         // 
         this.barItem6.CategoryIndex = 4;
         this.barItem6.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem6.ID = "idImportRIO";
         this.barItem6.Shortcut = System.Windows.Forms.Shortcut.CtrlI;
         this.barItem6.Text = "&Import RIO...";
         this.barItem6.Click += new System.EventHandler(this.OnImportRIO);
         this.barItem6.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem4
         // 
         this.barItem4.CategoryIndex = 4;
         this.barItem4.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem4.ID = "idDeviceConfigurator";
         this.barItem4.ImageIndex = 19;
         this.barItem4.ImageList = this.imageList1;
         this.barItem4.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
         this.barItem4.Text = "&Device Configurator";
         this.barItem4.Tooltip = "Open Device Configurator";
         this.barItem4.Click += new System.EventHandler(this.OnCommandForView);
         this.barItem4.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem5
         // 
         this.barItem5.CategoryIndex = 4;
         this.barItem5.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem5.ID = "idStationProperties";
         this.barItem5.ImageIndex = 20;
         this.barItem5.ImageList = this.imageList1;
         this.barItem5.Shortcut = System.Windows.Forms.Shortcut.AltBksp;
         this.barItem5.ShortcutText = "Alt+Enter";
         this.barItem5.Text = "RIO &Properties...";
         this.barItem5.Tooltip = "RIO Properties";
         this.barItem5.Click += new System.EventHandler(this.OnCommandForView);
         this.barItem5.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // idTools
         // 
         this.idTools.CategoryIndex = 5;
         this.idTools.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idTools.ID = "idTools";
         this.idTools.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.idRenumberIPAddresses,
            this.idRenumberMasterAddresses,
            this.idRenumberSlaveAddresses,
            this.idRenumberIDs,
            this.idRenameMasterSymbols,
            this.barItem1,
            this.barItem7,
            this.idTransferRateOverview,
            this.idDefaultConfiguration,
            this.idOptions});
         this.idTools.SeparatorIndices.AddRange(new int[] {
            4,
            7,
            8});
         this.idTools.Text = "&Tools";
         // 
         // idRenumberIPAddresses
         // 
         this.idRenumberIPAddresses.CategoryIndex = 5;
         this.idRenumberIPAddresses.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idRenumberIPAddresses.ID = "idRenumberIPAddresses";
         this.idRenumberIPAddresses.Text = "Renumber IP &Addresses...";
         this.idRenumberIPAddresses.Click += new System.EventHandler(this.OnRenumberIPAddresses);
         this.idRenumberIPAddresses.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // idRenumberMasterAddresses
         // 
         this.idRenumberMasterAddresses.CategoryIndex = 5;
         this.idRenumberMasterAddresses.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idRenumberMasterAddresses.ID = "idRenumberMasterAddresses";
         this.idRenumberMasterAddresses.Text = "Renumber &Manager Media Addresses...";
         this.idRenumberMasterAddresses.Click += new System.EventHandler(this.OnRenumberMasterAddresses);
         this.idRenumberMasterAddresses.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // idRenumberSlaveAddresses
         // 
         this.idRenumberSlaveAddresses.CategoryIndex = 5;
         this.idRenumberSlaveAddresses.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idRenumberSlaveAddresses.ID = "idRenumberSlaveAddresses";
         this.idRenumberSlaveAddresses.Text = "Renumber &RIO Data Transfer Addresses...";
         this.idRenumberSlaveAddresses.Click += new System.EventHandler(this.OnRenumberDataTransferAddresses);
         this.idRenumberSlaveAddresses.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // idRenumberIDs
         // 
         this.idRenumberIDs.CategoryIndex = 5;
         this.idRenumberIDs.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idRenumberIDs.ID = "idRenumberIDs";
         this.idRenumberIDs.Text = "Renumber &IDs...";
         this.idRenumberIDs.Click += new System.EventHandler(this.OnRenumberIDs);
         this.idRenumberIDs.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // idRenameMasterSymbols
         // 
         this.idRenameMasterSymbols.CategoryIndex = 5;
         this.idRenameMasterSymbols.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idRenameMasterSymbols.ID = "idRenameMasterSymbols";
         this.idRenameMasterSymbols.Text = "&Rename Manager Symbols...";
         this.idRenameMasterSymbols.Click += new System.EventHandler(this.OnRenameMasterSymbols);
         this.idRenameMasterSymbols.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem1
         // 
         this.barItem1.CategoryIndex = 5;
         this.barItem1.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem1.ID = "idRenameSlaveSymbols";
         this.barItem1.Text = "Re&name RIO Symbols...";
         this.barItem1.Click += new System.EventHandler(this.OnCommandForView);
         this.barItem1.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // barItem7
         // 
         this.barItem7.CategoryIndex = 5;
         this.barItem7.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem7.ID = "idSymbolTagNames";
         this.barItem7.Shortcut = System.Windows.Forms.Shortcut.CtrlG;
         this.barItem7.ShortcutText = "Ctrl+G";
         this.barItem7.Text = "Symbol Ta&g Names...";
         this.barItem7.Click += new System.EventHandler(this.OnCommandForView);
         this.barItem7.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // idTransferRateOverview
         // 
         this.idTransferRateOverview.CategoryIndex = 5;
         this.idTransferRateOverview.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idTransferRateOverview.ID = "idTransferRateOverview";
         this.idTransferRateOverview.Text = "&Transfer Rates Overview...";
         this.idTransferRateOverview.Click += new System.EventHandler(this.OnTransferRatesOverview);
         this.idTransferRateOverview.UpdateUI += new System.EventHandler(this.OnUpdateUI);
         // 
         // idDefaultConfiguration
         // 
         this.idDefaultConfiguration.CategoryIndex = 5;
         this.idDefaultConfiguration.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idDefaultConfiguration.ID = "idDefaultConfiguration";
         this.idDefaultConfiguration.Text = "Default RIO &Configuration";
         this.idDefaultConfiguration.Click += new System.EventHandler(this.OnDefaultConfiguration);
         // 
         // idOptions
         // 
         this.idOptions.CategoryIndex = 5;
         this.idOptions.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.idOptions.ID = "idOptions";
         this.idOptions.Text = "&Options...";
         this.idOptions.Click += new System.EventHandler(this.OnOptions);
         // 
         // parentBarItem6
         // 
         this.parentBarItem6.CategoryIndex = 6;
         this.parentBarItem6.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.parentBarItem6.ID = "idHelp";
         this.parentBarItem6.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItem24,
            this.barItem25});
         this.parentBarItem6.SeparatorIndices.AddRange(new int[] {
            1});
         this.parentBarItem6.Text = "&Help";
         this.parentBarItem6.UpdateUIMFCStyle = true;
         // 
         // barItem24
         // 
         this.barItem24.CategoryIndex = 6;
         this.barItem24.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem24.ID = "idHelpContents";
         this.barItem24.Text = "&Help Introduction";
         this.barItem24.Click += new System.EventHandler(this.OnHelpContents);
         // 
         // barItem25
         // 
         this.barItem25.CategoryIndex = 6;
         this.barItem25.CustomTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.barItem25.ID = "idAbout";
         this.barItem25.Text = "&About S-RIO";
         this.barItem25.Click += new System.EventHandler(this.OnAbout);
         // 
         // bar2
         // 
         this.bar2.AllowCustomizing = false;
         this.bar2.BarName = "MainToolbar";
         this.bar2.BarStyle = ((Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle)((Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle.Visible | Syncfusion.Windows.Forms.Tools.XPMenus.BarStyle.UseWholeRow)));
         this.bar2.Caption = "S-RIO Toolbar";
         this.bar2.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItem2,
            this.idSaveMediaMapping,
            this.barItem11,
            this.barItem12,
            this.barItem13,
            this.barItem9,
            this.barItem10,
            this.barItem5,
            this.barItem4,
            this.barItem18});
         this.bar2.Manager = this.mainFrameBarManager1;
         this.bar2.SeparatorIndices.AddRange(new int[] {
            2,
            5,
            7});
         // 
         // MainForm
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(742, 478);
         this.Controls.Add(this.statusStrip1);
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.MinimumSize = new System.Drawing.Size(330, 330);
         this.Name = "MainForm";
         this.Text = "Lanverex PG5 RIO Network Configurator";
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnMainFormClosing);
         this.Load += new System.EventHandler(this.OnMainFormLoad);
         this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
         ((System.ComponentModel.ISupportInitialize)(this.dockingManager1)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.mainFrameBarManager1)).EndInit();
         this.ResumeLayout(false);
      }
      #endregion Designer
   }
}
