using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Collections.Specialized;


using ElveRo.PG5;
using ElveRo.PG5.DevConfAuto;
using ElveRo.PG5.Messages;
using ElveRo.PG5.Build;
using ElveRo.PG5.LanguageManagement;






namespace ElveRo.PG5.SRIO
{
    /// <summary>
    /// Model of one RIO network: the manager station, the RIO stations, their modules and symbols,
    /// and the rules used to address, number and check them before a build. State is read from the
    /// .saiario file and the device configurator files, and written back by Write().
    /// </summary>
    public class Network
    {
        // -------------------------------------------------------------------
        // file version level
        // -------------------------------------------------------------------
        public const int FILE_VERSION = 3;

        public const int DefaultMasterBaseFlagAdds = 1000;
        public const int DefaultMasterBaseRegisterAdds = 1000;
        public const int DefaultSlaveBaseFlagAdds = 1000;
        public const int DefaultSlaveBaseRegisterAdds = 1000;

        /// <summary>
        /// Name of the network file inside the project folder.
        /// </summary>
        public static string RioFileName = "RIO Network.saiario";
        /// <summary>
        /// Highest register address accepted. RenumberMasterSymbols() and RenumberSlaveAddresses()
        /// report an overflow when the next free address passes MaxReg + 1.
        /// </summary>
        public static int MaxReg = 16383;
        /// <summary>
        /// Highest flag address accepted. The overflow test compares the next free flag with
        /// MaxFlag + 1.
        /// </summary>
        public static int MaxFlag = 16383;
        /// <summary>
        /// Station numbers read from file must lie in 0..MaxStations-1. Any other value sets the
        /// station number to -1 and forces a renumbering.
        /// </summary>
        public static int MaxStations = 128;
        /// <summary>
        /// Static, so the counter is shared by every Network instance in the process. Read() raises
        /// it past the highest StationID found in the file.
        /// </summary>
        protected static int NextStationID = 1;
        /// <summary>
        /// Static, like NextStationID. readModule() and readDataTransfer() raise it past every
        /// TransferID they read, so newly assigned IDs never repeat one already in the file.
        /// </summary>
        protected static int NextTransferID = 1;

        // Localized default strings
        protected LanguageManager languageManager;
        /// <summary>
        /// Localized texts. They are filled either with English defaults or through the
        /// LanguageManager setter.
        /// </summary>
        protected string sNotUsed;
        protected string sDataTransferArray;
        protected string sSlot;

        //-----------------------------------------------------------
        // Network serialized data
        //-----------------------------------------------------------


		
		protected StringBuilder messageBuilder = new StringBuilder(300);

		
		/// <summary>
		/// When false, new media symbols get empty manager names instead of generated ones. Base
		/// symbols are always named.
		/// </summary>
		public bool bCreateDefaultSymbolNames = true;
        public string FilePath;         // Path to main network file (saiario)
        public string NetworkName;      // Network Name
        public string HWPath;           // Path to SAIA5HW file
        public string MasterPath;       // Path to SAIA5PC file
        public bool IsReadOnly;         // Network file (.saiario) is read only
        public bool IsModified;         // Network was modified
        public bool bFileRead;          // All network files have been read, can be saved
        public int FileVersion;         // .saiario file version
        private bool bBroadcast;
               
        /// <summary>
        /// Example: offset 1024 and station number 3 give peripheral ID 1024 + 4 * 3 = 1036 (see
        /// GetPeripheralID).
        /// </summary>
        public int PeripheralIDOffset;  // RIO Peripheral ID = this offset + 4 * stn num
               
		public bool bMasterSymbolInvalid;
        public bool bSlaveSymbolInvalid;

        //
        // Master data
        //
        public int MasterID;
        /// <summary>
        /// Absolute addressing gives numeric manager addresses. Dynamic addressing gives "Base + n"
        /// expressions that are resolved at build time.
        /// </summary>
        public bool bMasterUsesAbsAddressing;
        public int MasterBaseFlagAdds = DefaultMasterBaseFlagAdds;
        public int MasterBaseRegisterAdds = DefaultMasterBaseRegisterAdds;
        // Diag flags are written to the .saiario file, because Network::Symbol::Build()
        // rewrites the .saiario file (when user changes first address and presses Build All),
        // i.e. the .saiario file is saved again, and losts the sDiagFlagAdds value, which 
        // immediately becomes blank, so next time build all Diag Flags are not externally 
        // defined and there are duplicate symbol errors.
        public string sDiagFlagAdds;
        /// <summary>
        /// Size of the diagnostic flag block. It is 8 flags plus 2 per station, rounded to a
        /// multiple of 8.
        /// </summary>
        public int DiagFlagCount;

        //
        // RIO Stations
        //
        public List<Station> Stations;

        //----------------------------------------------------------
        // Build list - paths to .saiario files of RIOs (including Master) that need rebuilding
        //----------------------------------------------------------
        private Hashtable BuildList = null;
        /// <summary>
        /// Set when a change invalidates every station's build output. Write() consumes it by
        /// calling ForceBuildAll() and then clears it.
        /// </summary>
        private bool bBuildAll = false;

        // Symbols found to be duplicated by ValidateNetwork()
        protected Hashtable duplicateSymbols;

        // Address expression checking
        private Scanner m_scanner;
        /// <summary>
        /// Created on the first call to CheckExpression() and reused for every later check.
        /// </summary>
        private ExpressionEvaluator m_expEval;

        // Master station (read from the .saia5pc device configurator file)
        private Station MasterStation;

        /// <summary>
        /// Upper bound on the bytes one transfer group may hold. addToList() starts a new group
        /// when adding a symbol would pass this limit.
        /// </summary>
        protected int MaxTransferLengthInBytes = 1024;

        //-----------------------------------------------------------
        // Serialized classes
        //-----------------------------------------------------------
        [Serializable]
        public class Station
        {
            public int StationID; // Must be unique for entire network (incl Master)
            public int StationNumber; // Must be unique for entire network (incl Master)
            public string StationName;
            public string Description;
            public string Address;
            public string DeviceType; // e.g. "PCD3.T668" - set by ReadSlaveModules()
            public string FilePath;
            public string ProgramVersion; // VerMajor and VerMinor from .saiaprj file [TargetPC] section
            public bool bStationRenamable; // True if station is allowed to be renamed
            public string OriginalStationName; // maintainted by RenameMasterBaseAddressSymbols
            public bool HasProgram;
            public bool IsEnabled;
            public bool IsReadOnly;
            public bool bSlaveUsesAbsAddressing;
            // Slave Diag Flags are NOT stored here.  If a change is made to a file in the Device Configurator
            // which is then saved, the Configurator reads back the .SaiaDEV file into the Configurator,
            // then saves it again with references to these symbols removed.
            // Since the system does the build from the .SaiaDEV file, they don't need to be defined.
            public int BaseFlagAdds;
            public int BaseRegisterAdds;
            public DateTime SaiaDevFileTime; // Time of Device Configurator file, we only update if file is changed

            public List<Module> Modules;
            public List<Module> DataTransfers; // e.g. Data Transfer Arrays

            /// <summary>
            /// A new station gets ID 0 and default base addresses. DataTransfers is left null.
            /// </summary>
            public Station()
            {
                StationID = 0; // Must be unique for network
                IsEnabled = true;
                BaseFlagAdds=DefaultSlaveBaseFlagAdds;
                BaseRegisterAdds=DefaultSlaveBaseRegisterAdds;
                Modules = new List<Module>();
            }

            /// <summary>
            /// Copies the station's settings but not its modules. Both module lists start empty,
            /// and DataTransfers is left null.
            /// </summary>
            public Station(Station stn, bool bUseNewID)
            {
                // Uses the post-increment, so the copy takes the current counter value and the
                // counter moves on by one.
                if (bUseNewID)
                    StationID = NextStationID++;
                else
                    StationID = stn.StationID;
                StationNumber = stn.StationNumber;
                StationName = stn.StationName;
                Description = stn.Description;
                Address = stn.Address;
                DeviceType = stn.DeviceType;
                FilePath = stn.FilePath;
                HasProgram = stn.HasProgram;
                IsEnabled = stn.IsEnabled;
                IsReadOnly = stn.IsReadOnly;
                SaiaDevFileTime = stn.SaiaDevFileTime;
                bSlaveUsesAbsAddressing = stn.bSlaveUsesAbsAddressing;
                BaseFlagAdds = stn.BaseFlagAdds;
                BaseRegisterAdds = stn.BaseRegisterAdds;
                ProgramVersion = stn.ProgramVersion;
                OriginalStationName = stn.OriginalStationName;
                bStationRenamable = stn.bStationRenamable;
                Modules = new List<Module>();
            }

            /// <summary>
            /// Counts slot modules and Data Transfer Arrays together. This is the index range
            /// accepted by GetModule().
            /// </summary>
            public int GetModuleCount()
            {
                if(DataTransfers!=null)
                    return Modules.Count+DataTransfers.Count;
                return Modules.Count;
            }

            /// <summary>
            /// Looks a module up by a combined index: slot modules come first, then Data Transfer
            /// Arrays. Example: with 3 modules, index 4 returns DataTransfers[1]. An index past
            /// both lists returns null.
            /// </summary>
            public Module GetModule(int ixModule)
            {
                if (ixModule < Modules.Count)
                    return (Modules[ixModule]);
                if (DataTransfers == null)
                    return null;
                ixModule -= Modules.Count;
                if (ixModule >= DataTransfers.Count)
                    return null;
                return (DataTransfers[ixModule]);
            }
        }

        [Serializable]
        public class Module
        {
            public string ModuleDesc; // e.g. "EH 485"
            public string ModuleID; // or "" for master
            /// <summary>
            /// -2 in the file marks a module that readModule() drops.
            /// </summary>
            public int SlotNumber; // -1 for master or DataTransferArray
            public int NumberOfSlots; // Default value = 1, for slave dig inp, dig out and analog modules
            public int NumberOfRanges;
            public bool TransferDisabled; // Set by easier dialog

            public List<Symbol> Symbols;

            public Module()
            {
                Symbols = new List<Symbol>();
            }

            /// <summary>
            /// Copies only the identity fields. Symbols start empty, and NumberOfSlots and
            /// NumberOfRanges are left at 0.
            /// </summary>
            public Module(Module module)
            {
                ModuleDesc = module.ModuleDesc;
                ModuleID = module.ModuleID;
                SlotNumber = module.SlotNumber;
                TransferDisabled = module.TransferDisabled;
                Symbols = new List<Symbol>();
            }
        }

        [Serializable]
        public class Symbol : ICloneable
        {
            public bool IsBaseSymbol;
            /// <summary>
            /// 0 means the symbol is not part of any exchange. A negative value marks an ID that
            /// AssignDataTransferIDs() must regenerate; its absolute value is kept so that ID is
            /// not reused.
            /// </summary>
            public int TransferID;
            public int TransferRate;
            public int NumberOfMedia;
            public string Type; // "R" or "F"
            public Modes Mode;
            public bool bNotUsed;

            public string MasterName = string.Empty; // Master symbol name; maybe blank
            public string MasterComment = string.Empty;
            public string MasterTagNames = string.Empty;
            public string MasterAddress = string.Empty; // Defined by network configurator setup

            public string SlaveName = string.Empty; // e.g. S.IO.Slot0.DigitalInput; maybe blank
            public string SlaveComment = string.Empty;
            public string SlaveTagNames = string.Empty;
            public string SlaveAddress = string.Empty; // could be "? + ?" to indicate that
                                        // address is to be defined by master and added
                                        // to constant value.

            public bool bMasterSymbolRenamable; // Set when symbol name is blank
            public bool bSlaveSymbolRenamable;

            

			public string OriginalMasterName;  // maintained by RenameMasterBaseAddressSymbols()
            // User can change this, in Network Configurator 
            // but not in other PG5 applications
            public string OriginalSlaveName;

            
            public enum Modes
            {
                None,
                DigitalInput,
                DigitalOutput,
                AnalogueInput,
                AnalogueOutput,
            }

            public Symbol()
            {
                Mode = Modes.None;
            }

            /// <summary>
            /// Field-by-field copy; the strings are shared, not cloned.
            /// </summary>
            public Symbol(Symbol symbol)
            {
                IsBaseSymbol = symbol.IsBaseSymbol;
                TransferID = symbol.TransferID;
                TransferRate = symbol.TransferRate;
                NumberOfMedia = symbol.NumberOfMedia;
                Type = symbol.Type;
                Mode = symbol.Mode;
                bNotUsed = symbol.bNotUsed;
                MasterAddress = symbol.MasterAddress;
                MasterName = symbol.MasterName;
                MasterComment = symbol.MasterComment;
                MasterTagNames = symbol.MasterTagNames;
                SlaveAddress = symbol.SlaveAddress;
                SlaveName = symbol.SlaveName;
                SlaveComment = symbol.SlaveComment;
                SlaveTagNames = symbol.SlaveTagNames;
                bMasterSymbolRenamable = symbol.bMasterSymbolRenamable;
                bSlaveSymbolRenamable = symbol.bSlaveSymbolRenamable;
                OriginalMasterName = symbol.OriginalMasterName;
                OriginalSlaveName = symbol.OriginalSlaveName;
            }

            public object Clone()
            {
                return new Symbol(this);
            }
        }

        //-------------------------------------------------------------------
        // FindAddressCollision support classes
        //-------------------------------------------------------------------

        protected class StationNameComparer : IComparer<Station>
        {
            /// <summary>
            /// Ordinal comparison, so names sort by character code. "Zeta" therefore sorts before
            /// "alpha".
            /// </summary>
            int IComparer<Station>.Compare(Station x, Station y)
            {
                return (Utils.OrdinalCompare(x.StationName, y.StationName));
            }
        }
        
		

        //-------------------------------------------------------------------
        // ValidateNetwork() support classes
        //-------------------------------------------------------------------
        public class ErrorInfo
        {
            public Station Station;
            public Module Module;
            public Symbol Symbol;

            public ErrorInfo(Station station, Module module, Symbol symbol)
            {
                Station = station;
                Module = module;
                Symbol = symbol;
            }
        }

        //-------------------------------------------------------------------
        // Misc
        //-------------------------------------------------------------------

        protected class SlotNumberComparer : IComparer<Module>
        {
            /// <summary>
            /// Subtraction is enough here because slot numbers are small. The -1 used by arrays
            /// sorts first.
            /// </summary>
            int IComparer<Module>.Compare(Module x, Module y)
            {
                return (x.SlotNumber - y.SlotNumber);
            }
        }
        /// <summary>
        /// One transfer group inside a station, built by addToList(). IsFull stops further symbols
        /// being added once the byte limit is reached.
        /// </summary>
        private class DtaList
        {
            public bool IsFull;
            public int NumberOfBytes;
            public List<Symbol> Symbols = new List<Symbol>();
        }

        //-------------------------------------------------------------------
        // Multi-language methods
        //-------------------------------------------------------------------
        public Network()
        {
            if (Program.Network != null)
            {
                LanguageManager = Program.Network.LanguageManager;
                return;
            }
            sNotUsed = "(not used)";
            sDataTransferArray = "Data Transfer Array";
            sSlot = "Slot";       
        }

        public LanguageManager LanguageManager
        {
            get 
            {
                return languageManager;
            }

            // Setting the manager reloads the three default strings, so it must be set before
            // these strings are used.
            set
            {
                languageManager = value;
                sNotUsed = getString("N001", "(not used)");
                sDataTransferArray = getString("N008", "Data Transfer Array");
                sSlot = getString("N009", "Slot");
            }
        }
        /// <summary>
        /// Falls back to the English default when the language file has no text for the ID.
        /// </summary>
        protected string getString(string sID, string sDefault)
        {
            string s = languageManager.GetString("Network", sID);
            if (string.IsNullOrEmpty(s))
            {
                s = sDefault;
            }
            return s;
        }
		
		
		
		
		// Access to network type
		// ----------------------
		// The network is a star-configured network, with one master and
		// several slaves.
		// 
		// In broadcast mode, all slaves listen to a common send port in the
		// master, so that all data is exchanged with the slaves in one transfer.
		// In normal mode (non-broadcast), the master communicates with each slave
		// one-by-one individually.
		//---------------------------------------------------------------------
		// Changing the mode flags a rebuild
		public bool Broadcast
        {
            get { return (bBroadcast); }
            set
            {
                if (value != bBroadcast)
                    bBuildAll = true;
                bBroadcast = value;
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
		/// Called to obtain a unique serial number for the next station
        /// added to the network.
        /// </summary>
        //-------------------------------------------------------------------
        public int GetNewStationID()
        {
            // Pre-increment: the value returned is one above the counter before the call.
            ++NextStationID;
            return (NextStationID);
        }

        /// <summary>
        /// The table is case-insensitive, so two spellings of the same path give one entry. It is
        /// created on first use.
        /// </summary>
        private void AddToBuildList(string sPath)
        {
            if (BuildList == null)
                BuildList = CollectionsUtil.CreateCaseInsensitiveHashtable();
            if (!BuildList.ContainsKey(sPath))
                BuildList.Add(sPath, null);
        }
        

        /// <summary>
        /// Renumbers stations 0..n-1 in name order. Any change marks the network modified and
        /// forces a full build, because station numbers are compiled into the programs. StationID
        /// is not changed.
        /// </summary>
        protected void RenumberAllStations()
        {
            // This function renumbers the RIO stations in the network so that they
            // are in alphabetical order by Station name
            // it does not affect the Station ID.

            int nMin = 8 + Stations.Count * 2;
            // The diagnostic block must hold 8 flags plus 2 per station. The count is recomputed
            // only when it falls outside nMin..nMin+8.
            if ((DiagFlagCount < nMin) || (DiagFlagCount > (nMin + 8)))
            {
                // Rounds up to the next multiple of 8 above nMin. Example: 3 stations give nMin
                // 14, 14|7 = 15, +1 = 16. If nMin is already a multiple of 8, a further 8 are
                // added: 16 gives 24.
                DiagFlagCount = (nMin | 7) + 1;
            }

            // Sorts a copy, so the order of the Stations list itself is not changed.
            List<Station> sortList = new List<Station>(Stations.Count);
            foreach (Station stn in Stations)
            {
                sortList.Add(stn);
            }
            sortList.Sort(new StationNameComparer());

            int n = 0;
            foreach (Station stn in sortList)
            {
                if (stn.StationNumber != n)
                {
                    stn.StationNumber = n;
                    IsModified = true;
                    bBuildAll = true;
                }
                ++n;
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to read the saiario, PC and hardware configurator information.
        /// </summary>
        /// <param name="sPath">Path to saiario file</param>
        /// <returns>true for success, false for failure</returns>
        //-------------------------------------------------------------------
        public bool Read(string sPath, bool bReadDeviceConfigFiles)
        {
            bool bUpgradeV1ToV2 = false;
            bool bRenumberIDsNeeded = false;
            bool bFixOutOfBoundsRenumberingNeeded = false;

            // A Network is read only once. A second call is treated as a bug.
            if (bFileRead)
            {
                Program.Bug();
                return (false);
            }
            bFileRead = false;
            FilePath = sPath;

            // Calculate other file paths
            string sPathDir = Path.GetDirectoryName(sPath);
            // The network name is the name of the file's folder, not of the file. The hardware and
            // manager paths are built from that name.
            NetworkName = Path.GetFileNameWithoutExtension(sPathDir);
            HWPath = Path.Combine(sPathDir, NetworkName + ".5hw");
            MasterPath = Path.Combine(sPathDir, NetworkName + ".saia5pc");

            Stations = new List<Station>();

            // If .saiario file does not exist, then nothing more to do
            if (!File.Exists(sPath))
            {
                bFileRead = true;
                sDiagFlagAdds = "";
                DiagFlagCount = 8;
                
                FileAttributes attr=0;
                try
                {
                    attr = File.GetAttributes(this.MasterPath);
                    IsReadOnly = !((attr & FileAttributes.ReadOnly) == (FileAttributes)0);
                }
                catch
                {
                }
                
                return true;
            }

                        IniFile iniFile = new IniFile();
            if (!iniFile.Read(sPath))
            {
                Program.Bug(string.Format("Error in RIO network file: " + sPath, 0));
                return (false);
            }

            FileAttributes attributes;
            try
            {
                attributes = File.GetAttributes(sPath);
                IsReadOnly = !((attributes & FileAttributes.ReadOnly) == (FileAttributes)0);
            }
            catch{}
			
            // If nothing in .saiario file, the no stations, and nothing else to do
            if (iniFile.GetNumSections() == 0)
            {
                bFileRead = true;
                sDiagFlagAdds = "";
                DiagFlagCount = 8;
                return (true);
            }

            // Station paths in the file are relative to this folder. A relative sPath makes them
            // resolve from the working directory.
            if (Path.IsPathRooted(sPath))
                sPathDir = Path.GetDirectoryName(sPath);
            else
                sPathDir = Directory.GetCurrentDirectory();

            int nSection = iniFile.GetSectionIndex("Network");
            if (nSection < 0)
            {
                Program.Bug("Missing [Network] section");
                return (false);
            }


            // FileVersion is looked for in [General] first. Older files keep it in [Network].
            string s = iniFile.GetEntryValue("General", "FileVersion");
            if (!Int32.TryParse(s, out FileVersion))
            {
                // Backward compatibility
                s = iniFile.GetEntryValue(nSection, "FileVersion");
                if (!Int32.TryParse(s, out FileVersion))
                {
                    Program.Bug("Missing FileVersion=");
                    return (false);
                }
            }

            // Newer files created by later version of SRIO.exe, cannot be read 
            if (FileVersion > FILE_VERSION)
            {
                Program.Bug("File created by later version of SRio52.exe, it cannot be read.");
                return (false);
            }

            string sNetType = iniFile.GetEntryValue(nSection, "NetworkType");
            s = iniFile.GetEntryValue(nSection, "CommsType");
            bBroadcast = (s == "1");

            s = iniFile.GetEntryValue(nSection, "MasterID");
            if (!Int32.TryParse(s, out MasterID))
                MasterID = 1; // Default MasterID

            // Files without DiagFlagAdds come from before diagnostic flags existed. "?" detects a
            // missing key as opposed to one that is present but blank.
            sDiagFlagAdds = iniFile.GetEntryValue(nSection, "DiagFlagAdds", "?");
            if (sDiagFlagAdds == "?")
            {
                bUpgradeV1ToV2 = true;
                sDiagFlagAdds = "";
            }
            s = iniFile.GetEntryValue(nSection, "DiagFlagCount");
            if (!Int32.TryParse(s, out DiagFlagCount))
                DiagFlagCount = 0;

            s = iniFile.GetEntryValue(nSection, "AbsoluteAddressing");
            // Files without AbsoluteAddressing default to absolute addressing with the default
            // bases.
            if (String.IsNullOrEmpty(s))
            {
                bMasterUsesAbsAddressing = true;
                MasterBaseFlagAdds = DefaultMasterBaseFlagAdds;
                MasterBaseRegisterAdds = DefaultMasterBaseRegisterAdds;
            }
            else
            {
                bMasterUsesAbsAddressing = (s == "1");
                int nAdds;
                s = iniFile.GetEntryValue(nSection, "BaseFlagAdds");
                if (Int32.TryParse(s, out nAdds))
                    MasterBaseFlagAdds = nAdds;
                else
                    MasterBaseFlagAdds = DefaultMasterBaseFlagAdds;
                s = iniFile.GetEntryValue(nSection, "BaseRegisterAdds");
                if (Int32.TryParse(s, out nAdds))
                    MasterBaseRegisterAdds = nAdds;
                else
                    MasterBaseRegisterAdds = DefaultMasterBaseRegisterAdds;
            }

            s = iniFile.GetEntryValue(nSection, "PeripheralIDOffset");
            // 1024 is the offset used when the file has none.
            if (!Int32.TryParse(s, out PeripheralIDOffset))
                PeripheralIDOffset = 1024;

            s = iniFile.GetEntryValue(nSection, "NumberOfStations");
            int nNumStations = 0;
            if (!Int32.TryParse(s, out nNumStations))
            {
                Program.Bug();
                return (false);
            }

            // Fix stations created before DiagFlags added
            if (bUpgradeV1ToV2 || (DiagFlagCount == 0))
            {
                // Operator precedence: | binds looser than + and *, so this is 9 + ((n*2+8) | 7).
                // Example: 3 stations give 14|7 = 15, +9 = 24.
                DiagFlagCount = 9 + (nNumStations * 2 + 8 | 7);
            }


            for (int ixStn = 0; ixStn < nNumStations; ++ixStn)
            {
                // Station sections are numbered from 0 in file order. A missing one aborts the
                // read.
                string sSection = string.Format("Stn{0}", ixStn);
                int nStnSection = iniFile.GetSectionIndex(sSection);
                if (nStnSection < 0)
                {
                    Program.Bug();
                    return (false);
                }

                Station stn = new Station();
                Stations.Add(stn);
                stn.bStationRenamable = true; // maintained by RenameMasterBaseAddressSymbols
                stn.StationName = iniFile.GetEntryValue(nStnSection, "Name");

                string sStnID = iniFile.GetEntryValue(nStnSection, "StationID");
                // A missing or unparsable StationID causes all IDs to be renumbered after sorting,
                // further below.
                if (Int32.TryParse(sStnID, out stn.StationID))
                {
                    if ((stn.StationID != 0) && (NextStationID <= stn.StationID))
                        NextStationID = stn.StationID + 1;
                }
                else
                    bRenumberIDsNeeded = true;

                string sStnNum = iniFile.GetEntryValue(nStnSection, "StationNumber");
                int nStnNum = 0;
                if (!Int32.TryParse(sStnNum, out nStnNum))
                {
                    stn.StationNumber = -1;
                    bFixOutOfBoundsRenumberingNeeded = true;
                }
                else
                {
                    // Out-of-range or missing station numbers are set to -1 and repaired later by
                    // RenumberAllStations().
                    if (nStnNum < 0 || nStnNum >= Network.MaxStations)
                    {
                        stn.StationNumber = -1;
                        bFixOutOfBoundsRenumberingNeeded = true;
                    }
                    else
                        stn.StationNumber = nStnNum;
                }

                sStnNum = iniFile.GetEntryValue(nStnSection, "SaiaDevFileTime");
                long nFileTime=0;
                if (!Int64.TryParse(sStnNum, out nFileTime))
                    nFileTime = 0;
                // A time of 0 gives the file-time origin. CheckIPAddresses() treats that value as
                // "device file never read".
                stn.SaiaDevFileTime = DateTime.FromFileTime(nFileTime);

                stn.Description = s = iniFile.GetEntryValue(nStnSection, "Desc");
                // Write() stores line breaks as the two characters \n, so they are turned back
                // into CR LF here.
                stn.Description = s.Replace("\\n", "\r\n"); // restore line breaks in Description field

                stn.FilePath = LanverexLib.GetFullPath(sPathDir, iniFile.GetEntryValue(nStnSection, "Path"));
                string sAddress = iniFile.GetEntryValue(nStnSection, "Adds");
                stn.Address = Utils.NormalizeIPAdds(sAddress); // Remove leading zeroes

                // Fixup IP Address (it may be changed by user via Symbol Editor)
                {
                    // The station's own hardware file holds the current IP address. If it differs
                    // from the network file, it wins and the file is rewritten at the end of
                    // Read().
                    string sCurIP = Utils.GetIPAddress(stn.FilePath);
                    if (string.Compare(stn.Address, sCurIP) != 0)
                    {
                        stn.Address = sCurIP; // Update network file (batch writes at end of Read)
                        IsModified = true;
                    }
                }

                stn.ProgramVersion = iniFile.GetEntryValue(nStnSection, "ProgramVersion");
                s = iniFile.GetEntryValue(nStnSection, "Program");
                stn.HasProgram = iniFile.GetEntryValue(nStnSection, "Program") == "1";
                stn.IsEnabled = iniFile.GetEntryValue(nStnSection, "Disabled") != "1";
                s = iniFile.GetEntryValue(nStnSection, "AbsoluteAddressing");
                if (string.IsNullOrEmpty(s))
                {
                    stn.bSlaveUsesAbsAddressing = true;
                    stn.BaseFlagAdds = DefaultSlaveBaseFlagAdds;
                    stn.BaseRegisterAdds = DefaultSlaveBaseRegisterAdds;
                }
                else
                {
                    stn.bSlaveUsesAbsAddressing = (s == "1");
                    int nAdds;
                    s = iniFile.GetEntryValue(nStnSection, "BaseFlagAdds");
                    if (Int32.TryParse(s, out nAdds))
                        stn.BaseFlagAdds = nAdds;
                    else
                        stn.BaseFlagAdds = DefaultSlaveBaseFlagAdds;
                    s = iniFile.GetEntryValue(nStnSection, "BaseRegisterAdds");
                    if (Int32.TryParse(s, out nAdds))
                        stn.BaseRegisterAdds = nAdds;
                    else
                        stn.BaseRegisterAdds = DefaultSlaveBaseRegisterAdds;
                }

                s = iniFile.GetEntryValue(nStnSection, "NumberOfModules");
                int nModules = 0;
                // An empty count means 0. Anything else that does not parse aborts the read.
                if ((s.Length > 0) && !Int32.TryParse(s, out nModules))
                {
                    Program.Bug();
                    return (false);
                }

                s = iniFile.GetEntryValue(nStnSection, "NumberOfDataTransfers");
                int nDataTransfers = 0;
                if ((s.Length > 0) && !Int32.TryParse(s, out nDataTransfers))
                {
                    Program.Bug();
                    return (false);
                }

                // A read-only network makes every station read-only. Otherwise each station takes
                // the read-only attribute of its own file.
                stn.IsReadOnly = IsReadOnly;
                if (!stn.IsReadOnly)
                {
                    try
                    {
                        attributes = File.GetAttributes(stn.FilePath);
                        stn.IsReadOnly = !((attributes & FileAttributes.ReadOnly) == (FileAttributes)0);
                    }
                    catch
                    {
                    }
                }

                stn.DeviceType = "UNKNOWN";
                int nPcdType = Utils.GetPcdType(stn.FilePath);
                if (nPcdType == 34)
                    nPcdType = 41;
                stn.DeviceType = Utils.PcdGetPcdTypeString(nPcdType);

                for (int ixModule = 0; ixModule < nModules; ++ixModule)
                {
                    Module module = readModule(iniFile, ixStn, ixModule);
                    // readModule() returns null both for dropped modules (slot -2) and for damaged
                    // sections, so such modules are simply left out.
                    if (module != null)
                        stn.Modules.Add(module);
                }

                for (int ixModule = 0; ixModule < nDataTransfers; ++ixModule)
                {
                    if (stn.DataTransfers == null)
                        stn.DataTransfers = new List<Module>();
                    Module module = readDataTransfer(iniFile, stn, ixStn, ixModule);
                    if (module != null)
                        stn.DataTransfers.Add(module);
                }

            } // end for (ixStn)

            //
            // Read the .pcd device configurator files for all of the stations
            // This is needed to show slave symbol names, etc
            //
            bool bSlaveFilesChanged = false;
            // Any change found in the device files marks the network modified and redistributes
            // transfer IDs.
            if (bReadDeviceConfigFiles)
            {
                if (!ReadDeviceConfiguratorFiles(out bSlaveFilesChanged))
                {
                    Program.Bug("Error reading Device Configurator files");
                }
                if (bSlaveFilesChanged)
                {
                    IsModified = true;
                    AssignDataTransferIDs(0);
                }
            }

            // Sort stations by Station Name
            Stations.Sort(new StationNameComparer());

            // Renumbering restarts both counters at 1, so every transfer ID is reassigned as well.
            // This runs even when the reassignment above already ran.
            if (bRenumberIDsNeeded)
            {
                IsModified = true;
                NextStationID = 1;
                NextTransferID = 1;
                foreach (Station stn in Stations)
                    stn.StationID = NextStationID++;
                AssignDataTransferIDs(1);
            }

            if (bFixOutOfBoundsRenumberingNeeded)
            {
                IsModified = true;
                RenumberAllStations();
            }
            bFileRead = true;

            // Repairs made while reading are saved immediately. Write() does nothing if the file
            // is read-only.
            if (IsModified)
                Write(null);

            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Reads a single module from an open .saiario file
        /// </summary>
        /// <param name="iniFile">Open INI file</param>
        /// <param name="ixStn">Station number</param>
        /// <param name="ixModule">Module Index number (index in station's 
        /// Modules list)</param>
        /// <returns>New Module</returns>
        //-------------------------------------------------------------------
        protected Module readModule(IniFile iniFile, int ixStn, int ixModule)
        {
            string sSection = string.Format("Stn{0}:Module{1}", ixStn, ixModule);
            int nModuleSection = iniFile.GetSectionIndex(sSection);
            if (nModuleSection < 0)
            {
                Program.Bug();
                return (null);
            }

            string s = iniFile.GetEntryValue(nModuleSection, "SlotNumber");
            int nSlotNumber = 0;
            if (!Int32.TryParse(s, out nSlotNumber))
            {
                Program.Bug();
                return (null);
            }
            // Slot -2 is the marker for a module to drop, so it never enters the station.
            if (nSlotNumber == -2) // Ignore unwanted modules
                return null;

            Module module = new Module();
            module.SlotNumber = nSlotNumber;
            module.ModuleDesc = iniFile.GetEntryValue(nModuleSection, "ModuleDesc");
            module.ModuleID = iniFile.GetEntryValue(nModuleSection, "ModuleID");
            s = iniFile.GetEntryValue(nModuleSection, "NumberOfSlots");
            if (!Int32.TryParse(s, out module.NumberOfSlots))
            {
                Program.Bug();
                return (null);
            }
            s = iniFile.GetEntryValue(nModuleSection, "NumberOfRanges");
            if (!Int32.TryParse(s, out module.NumberOfRanges))
            {
                Program.Bug();
                return (null);
            }
            s = iniFile.GetEntryValue(nModuleSection, "TransferDisabled");
            module.TransferDisabled = (s == "1");

            // At most four ranges are read. The first missing range section ends the list.
            for (int ii = 0; ii < 4; ++ii)
            {
                sSection = string.Format("Stn{0}:Module{1}:Range{2}", ixStn, ixModule, ii);
                nModuleSection = iniFile.GetSectionIndex(sSection);
                if (nModuleSection < 0)
                    break;

                Symbol baseSymbol = new Symbol();
                module.Symbols.Add(baseSymbol);

                baseSymbol.IsBaseSymbol = true;
                baseSymbol.bMasterSymbolRenamable = true;
                baseSymbol.bSlaveSymbolRenamable = true;

                s = iniFile.GetEntryValue(nModuleSection, "TransferID");
                int nTransferID = 0;
                if (!Int32.TryParse(s, out nTransferID))
                    nTransferID = 0; // Default; symbol not assigned to a RIO exchange
                baseSymbol.TransferID = nTransferID;
                if ((nTransferID != 0) && (NextTransferID <= nTransferID))
                    NextTransferID = nTransferID + 1;

                s = iniFile.GetEntryValue(nModuleSection, "TransferRate");
                int nRate = 0;
                // Rates below 50 are treated as invalid and replaced by 100.
                if (!Int32.TryParse(s, out nRate) || (nRate < 50)) // sanity check
                    nRate = 100; // Default transfer rate if invalid
                baseSymbol.TransferRate = nRate;
                baseSymbol.Mode = GetSymbolMode(iniFile.GetEntryValue(
                    nModuleSection, "BaseMode"));
                baseSymbol.Type = iniFile.GetEntryValue(nModuleSection, "BaseType");
                baseSymbol.MasterName = iniFile.GetEntryValue(nModuleSection, "BaseName");
                baseSymbol.MasterComment = iniFile.GetEntryValue(nModuleSection, "BaseDesc");
                baseSymbol.MasterTagNames = iniFile.GetEntryValue(nModuleSection, "BaseTags");
                baseSymbol.MasterAddress = iniFile.GetEntryValue(nModuleSection, "BaseAdds");
                baseSymbol.SlaveName = iniFile.GetEntryValue(nModuleSection, "SlaveBaseName");
                baseSymbol.SlaveComment = iniFile.GetEntryValue(nModuleSection, "SlaveBaseDesc");
                baseSymbol.SlaveTagNames = iniFile.GetEntryValue(nModuleSection, "SlaveBaseTags");
                baseSymbol.SlaveAddress = iniFile.GetEntryValue(nModuleSection, "SlaveBaseAdds");

                s = iniFile.GetEntryValue(nModuleSection, "NumberOfMedia");
                int nNumberOfMedia = 0;
                if (!Int32.TryParse(s, out nNumberOfMedia))
                {
                    Program.Bug();
                    return (null);
                }
                baseSymbol.NumberOfMedia = nNumberOfMedia;

                Symbol.Modes symbolMode = baseSymbol.Mode;
                string symbolType = baseSymbol.Type;
                for (int jj = 0; jj < nNumberOfMedia; ++jj)
                {
                    Symbol symbol = new Symbol();
                    module.Symbols.Add(symbol);

                    symbol.IsBaseSymbol = false;
                    symbol.NumberOfMedia = 1;
                    symbol.Mode = symbolMode;
                    symbol.Type = symbolType;

                    if (module.SlotNumber == -2) // Slave data when not on this hardware
                    {
                        s = String.Format("Name{0}", jj);
                        symbol.SlaveName = iniFile.GetEntryValue(nModuleSection, s);
                        if(symbol.SlaveName.Length > 0)
                            symbol.bSlaveSymbolRenamable = true;

                        s = String.Format("Desc{0}", jj);
                        symbol.SlaveComment = iniFile.GetEntryValue(nModuleSection, s);
                        // The device configurator marks unused channels with "not used" in the
                        // comment. Those symbols are stored without a name and with the localized
                        // text.
                        if (symbol.SlaveComment.Contains("not used"))
                        {
                            symbol.bNotUsed = true;
                            symbol.SlaveName = string.Empty;
                            symbol.SlaveComment = sNotUsed;
                        }
                        s = String.Format("Tags{0}", jj);
                        symbol.SlaveTagNames = iniFile.GetEntryValue(nModuleSection, s);

                        s = String.Format("Adds{0}", jj);
                        symbol.SlaveAddress = iniFile.GetEntryValue(nModuleSection, s);
                    }
                    else // Data on this hardware
                    {
                        s = String.Format("Name{0}", jj);
                        symbol.MasterName = iniFile.GetEntryValue(nModuleSection, s);
                        if (symbol.MasterName.Length > 0)
                            symbol.bMasterSymbolRenamable = true;

                        s = String.Format("Desc{0}", jj);
                        symbol.MasterComment = iniFile.GetEntryValue(nModuleSection, s);
                        if (symbol.MasterComment.Contains("not used"))
                        {
                            symbol.bNotUsed = true;
                            symbol.MasterName = string.Empty;
                            symbol.MasterComment = sNotUsed;
                        }

                        s = String.Format("Tags{0}", jj);
                        symbol.MasterTagNames = iniFile.GetEntryValue(nModuleSection, s);

                        s = String.Format("Adds{0}", jj);
                        symbol.MasterAddress = iniFile.GetEntryValue(nModuleSection, s);

                        s = String.Format("SlaveName{0}", jj);
                        symbol.SlaveName = iniFile.GetEntryValue(nModuleSection, s);

                        s = String.Format("SlaveDesc{0}", jj);
                        symbol.SlaveComment = iniFile.GetEntryValue(nModuleSection, s);

                        s = String.Format("SlaveTags{0}", jj);
                        symbol.SlaveTagNames = iniFile.GetEntryValue(nModuleSection, s);

                        s = String.Format("SlaveAdds{0}", jj);
                        symbol.SlaveAddress = iniFile.GetEntryValue(nModuleSection, s);
                    }
                } // end for (jj)
            } // end for (ii)

                return (module);
        }


        /// <summary>
        /// A Data Transfer Array is stored in two sections: :Master holds the ID, mode, type, media
        /// count and manager names; :Slave holds the transfer ID and rate and the RIO-side names.
        /// Both sections must exist.
        /// </summary>
        protected Module readDataTransfer(IniFile iniFile, Station station, 
            int ixStn, int ixModule)
        {
            Module module = new Module();
            // Slot -1 is how the rest of the class tells an array from a slot module.
            module.SlotNumber = -1; // Slot -1 used to indicate Data Transfer Array
            module.NumberOfRanges = 1; // Only one data range per DTA, different from other modules
            module.NumberOfSlots = 0; // default for a variable
                    
            string sSection = string.Format("Stn{0}:DataTransfer{1}:Master", ixStn, ixModule);
            int nModuleSection = iniFile.GetSectionIndex(sSection);
            if (nModuleSection == -1)
            {
                Program.Bug(string.Format("Missing section [{0}]", sSection));
                return (null);
            }


            module.ModuleID = iniFile.GetEntryValue(nModuleSection, "ModuleID");
            // Array IDs are GUID strings. A short ID would be taken for a slot module by
            // IsModuleID().
            if (string.IsNullOrEmpty(module.ModuleID) || !IsDataTransferID(module.ModuleID))
            {
                Program.Bug(string.Format("Missing or invalid ModuleID= in [{0}]", sSection));
                return (null);
            }

            string s = iniFile.GetEntryValue(nModuleSection, "TransferDisabled");
            module.TransferDisabled = (s == "1");


            sSection = string.Format("Stn{0}:DataTransfer{1}:Slave", ixStn, ixModule);
            int nSlaveSection = iniFile.GetSectionIndex(sSection);
            if (nSlaveSection == -1)
            {
                Program.Bug(string.Format("Missing section [{0}]", sSection));
                return (null);
            }

            
            Symbol baseSymbol = new Symbol();
            module.Symbols.Add(baseSymbol);
            baseSymbol.IsBaseSymbol = true;

            int nTransferID;
            s = iniFile.GetEntryValue(nSlaveSection, "TransferID");
            if (!Int32.TryParse(s, out nTransferID))
                nTransferID = 0; // Default; symbol not assigned to a RIO exchange
            baseSymbol.TransferID = nTransferID;
            if ((nTransferID != 0) && (NextTransferID <= nTransferID))
                NextTransferID = nTransferID + 1;

            s = iniFile.GetEntryValue(nSlaveSection, "TransferRate");
            int nRate = 0;
            if (!Int32.TryParse(s, out nRate) || (nRate < 50)) // sanity check
                nRate = 100; // Default transfer rate if invalid
            baseSymbol.TransferRate = nRate;

            baseSymbol.Mode = GetSymbolMode(iniFile.GetEntryValue(
                nModuleSection, "BaseMode"));
            baseSymbol.Type = iniFile.GetEntryValue(nModuleSection, "BaseType");
            Symbol.Modes mode = baseSymbol.Mode;
            string type = baseSymbol.Type;

            s = iniFile.GetEntryValue(nModuleSection, "NumberOfMedia");
            int nNumberOfMedia = 0;
            if (!Int32.TryParse(s, out nNumberOfMedia))
            {
                Program.Bug(string.Format("Invalid NumberOfMedia in section [{0}]", sSection));
                return (null);
            }
            baseSymbol.NumberOfMedia = nNumberOfMedia;

            baseSymbol.MasterName = iniFile.GetEntryValue(nModuleSection, "BaseName");
            baseSymbol.MasterComment = iniFile.GetEntryValue(nModuleSection, "BaseDesc");
            baseSymbol.MasterTagNames = iniFile.GetEntryValue(nModuleSection, "BaseTags");
            baseSymbol.MasterAddress = iniFile.GetEntryValue(nModuleSection, "BaseAdds");

            baseSymbol.SlaveName = iniFile.GetEntryValue(nSlaveSection, "BaseName");
            baseSymbol.SlaveComment = iniFile.GetEntryValue(nSlaveSection, "BaseDesc");
            baseSymbol.SlaveTagNames = iniFile.GetEntryValue(nSlaveSection, "BaseTags");
            baseSymbol.SlaveAddress = iniFile.GetEntryValue(nSlaveSection, "BaseAdds");

            for (int ii = 0; ii < nNumberOfMedia; ++ii)
            {
                Symbol symbol = new Symbol();
                module.Symbols.Add(symbol);
                symbol.IsBaseSymbol = false;
                symbol.NumberOfMedia = 1;
                symbol.Mode = mode;
                symbol.Type = type;

                s = String.Format("Name{0}", ii);
                symbol.MasterName = iniFile.GetEntryValue(nModuleSection,s);
                symbol.SlaveName = iniFile.GetEntryValue(nSlaveSection,s);
                if (symbol.MasterName.Length > 0)
                    symbol.bMasterSymbolRenamable = true;
                if (symbol.SlaveName.Length > 0)
                    symbol.bSlaveSymbolRenamable = true;

                s = String.Format("Desc{0}", ii);
                symbol.MasterComment = iniFile.GetEntryValue(nModuleSection, s);
                symbol.SlaveComment = iniFile.GetEntryValue(nSlaveSection, s);

                s = String.Format("Tags{0}", ii);
                symbol.MasterTagNames = iniFile.GetEntryValue(nModuleSection, s);
                symbol.SlaveTagNames = iniFile.GetEntryValue(nSlaveSection, s);

                s = String.Format("Adds{0}", ii);
                symbol.MasterAddress = iniFile.GetEntryValue(nModuleSection, s);
                symbol.SlaveAddress = iniFile.GetEntryValue(nSlaveSection, s);

            } // end for (ii)

            
            return (module);
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Converts string to symbol mode
        /// </summary>
        /// <param name="sMode"></param>
        /// <returns></returns>
        //-----------------------------------------------------------------------
        public static Symbol.Modes GetSymbolMode(string sMode)
        {
            // Mode strings as written by the other overload. An unknown string is reported as a
            // bug and read as None.
            switch (sMode)
            {
                case "": 
                    return (Symbol.Modes.None);
                case "DigitalInput": 
                    return (Symbol.Modes.DigitalInput);
                case "DigitalOutput": 
                    return (Symbol.Modes.DigitalOutput);
                case "AnalogueInput": 
                    return (Symbol.Modes.AnalogueInput);
                case "AnalogueOutput": 
                    return (Symbol.Modes.AnalogueOutput);
            }
            Program.Bug();
            return Symbol.Modes.None;
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// Converts symbol mode to string
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        //-----------------------------------------------------------------------
        public static string GetSymbolMode(Symbol.Modes mode)
        {
            switch (mode)
            {
                case Symbol.Modes.None:
                    return ("");
                case Symbol.Modes.DigitalInput:
                    return ("DigitalInput");
                case Symbol.Modes.DigitalOutput:
                    return ("DigitalOutput");
                case Symbol.Modes.AnalogueInput:
                    return ("AnalogueInput");
                case Symbol.Modes.AnalogueOutput:
                    return ("AnalogueOutput");
            }
            Program.Bug();
            return "";
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to write the saiario file. Triggers the required rebuilds
        /// before writing.
        /// </summary>
        /// <param name="sPath">If not null, custom output file name </param>
        /// <returns>true for success, false for failure</returns>
        //-------------------------------------------------------------------
        public bool Write(string sPath)
        {
            StreamWriter swriter;

            if (!bFileRead)
            {
                Program.Bug();
                return (false);
            }
            // A read-only network returns false without writing anything.
            if (IsReadOnly)
                return (false);

            // Write to output file
            if (sPath == null)
                sPath = FilePath; // overwrite source file
            string sPathDir;
            if (!Path.IsPathRooted(sPath))
                sPathDir = Directory.GetCurrentDirectory();
            else
                sPathDir = Path.GetDirectoryName(sPath);

            // Either everything is marked for rebuild, or only the listed stations plus the
            // manager. The manager is always included because its program holds every station's
            // transfers.
            if (bBuildAll)
            {
                ForceBuildAll();
            }
            else if (BuildList != null)
            {
                ForceRebuild(MasterPath); // Master always needs to be rebuilt
                foreach (DictionaryEntry de in BuildList)
                {
                    ForceRebuild(de.Key as string);
                }
            }
            bBuildAll = false;
            if (BuildList != null)
                BuildList.Clear();

            // IDs are settled before writing, so the saved file never holds the negative IDs left
            // by edits.
            AssignDataTransferIDs(0);

            // Station sections are written in name order. This matches the order Read() produces.
            Stations.Sort(new StationNameComparer());

			// Write .saiario file
			// -------------------
            string sTempOutPath = Path.ChangeExtension(sPath, ".$$$"); // Temporary file till writing is complete
            Utils.DeleteFile(sTempOutPath);
            try
            {
                using (swriter = new StreamWriter(sTempOutPath, false,
                                                  System.Text.Encoding.Default))
                {
					//-------------------------------------------------------------------
                    // Write Header info
                    swriter.WriteLine(";Saia PG5 Smart RIO Network, created by RIO Network Configurator");
                    swriter.WriteLine();
                    swriter.WriteLine("[General]");
                    swriter.WriteLine("FileVersion=2");

                    // OS Version the file was written on
                    swriter.WriteLine("OSVersion={0}", System.Environment.OSVersion.ToString());

                    swriter.WriteLine();
                    swriter.WriteLine("[Network]");
                    swriter.WriteLine("NetworkType=Ethernet RIO");
                    swriter.WriteLine("CommsType={0}", bBroadcast ? "1" : "0");
                    swriter.WriteLine("MasterID={0}", MasterID);
                    swriter.WriteLine("DiagFlagAdds={0}", sDiagFlagAdds);
                    swriter.WriteLine("DiagFlagCount={0}", DiagFlagCount);
                    swriter.WriteLine("AbsoluteAddressing={0}", bMasterUsesAbsAddressing ? "1" : "0");
                    swriter.WriteLine("BaseFlagAdds={0}", MasterBaseFlagAdds);
                    swriter.WriteLine("BaseRegisterAdds={0}", MasterBaseRegisterAdds);
                    swriter.WriteLine("PeripheralIDOffset={0}", PeripheralIDOffset);
                    swriter.WriteLine("NumberOfStations={0}", Stations.Count);
                    swriter.WriteLine();

					//-------------------------------------------------------------------
                    // Write Stations
					Station stn = null;
                    for (int ixStn = 0; ixStn < Stations.Count; ++ixStn)
                    {
                        stn = Stations[ixStn];

                        swriter.WriteLine("[Stn{0}]", ixStn);
                        swriter.WriteLine("Name={0}", stn.StationName);
                        swriter.WriteLine("StationID={0}", stn.StationID);
                        swriter.WriteLine("StationNumber={0}", stn.StationNumber);
                        swriter.WriteLine("SaiaDevFileTime={0}", stn.SaiaDevFileTime.ToFileTime());
                        // Encode newline for ini file
                        swriter.WriteLine("Desc={0}", stn.Description.Replace("\r\n", "\\n"));
                        // Paths are stored relative to the file's folder, so the project can be
                        // moved.
                        swriter.WriteLine("Path={0}", LanverexLib.GetRelativePath(sPathDir, stn.FilePath));
                        swriter.WriteLine("Adds={0}", stn.Address);
                        swriter.WriteLine("ProgramVersion={0}", stn.ProgramVersion);
                        swriter.WriteLine("Program={0}", stn.HasProgram ? "1" : "0");
                        swriter.WriteLine("Disabled={0}", stn.IsEnabled ? "0" : "1");
                        swriter.WriteLine("AbsoluteAddressing={0}", stn.bSlaveUsesAbsAddressing ? "1" : "0");
                        swriter.WriteLine("BaseFlagAdds={0}", stn.BaseFlagAdds);
                        swriter.WriteLine("BaseRegisterAdds={0}", stn.BaseRegisterAdds);
                        // Diag Flags are not stored since configurator rebuilds them when Portal files open

                        int nModules = stn.Modules.Count;
                        int nDataTransfers = (stn.DataTransfers == null) ? 0 : stn.DataTransfers.Count;
                        swriter.WriteLine("NumberOfModules={0}", nModules);
                        swriter.WriteLine("NumberOfDataTransfers={0}", nDataTransfers);
                        swriter.WriteLine();

						//-------------------------------------------------------------------
                        // Write Modules
                        if (nModules > 0)
                        {
                            int nModWritten = writeModules(swriter, stn, ixStn);
                            if (nModWritten != nModules)
                                Program.Bug();
                        }
                        
                        // Write data transfers
                        if (nDataTransfers > 0)
                        {
                            int nxdtaWritten = writeDataTransfers(swriter, stn, ixStn);
                            if (nxdtaWritten != nDataTransfers)
                                Program.Bug();
                        }
                    } // end for (ixStn)
                }
                // The copy overwrites the target. The temporary file is deleted afterwards in both
                // the success and the failure path.
                File.Copy(sTempOutPath, sPath, true);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "RIO Network Configurator",
                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
                Utils.DeleteFile(sTempOutPath);
                return (false);
            }
            IsModified = false;
            Utils.DeleteFile(sTempOutPath);
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to write instances of RIO station Module in the saiario data.
        /// Modules = Input, output and analog modules in the RIO's slots.
        /// </summary>
        //-------------------------------------------------------------------
        protected int writeModules(StreamWriter sw, Station stn, int ixStn)
        {
            int ixModule = 0;
            Symbol baseSymbol;
            foreach (Module module in stn.Modules)
            {
                sw.WriteLine("[Stn{0}:Module{1}]", ixStn, ixModule);
                sw.WriteLine("ModuleDesc={0}", module.ModuleDesc);
                sw.WriteLine("ModuleID={0}", module.ModuleID);
                sw.WriteLine("SlotNumber={0}", module.SlotNumber);
                sw.WriteLine("NumberOfSlots={0}", module.NumberOfSlots);
                sw.WriteLine("NumberOfRanges={0}", module.NumberOfRanges);
                sw.WriteLine("TransferDisabled={0}", module.TransferDisabled ? "1" : "0");

                int ixRange = 0;
                int nMedia = 0;
                // A base symbol opens a new Range section. Each following media symbol is written
                // with an index that restarts at 0 for each range.
                foreach (Symbol symbol in module.Symbols)
                {
                    string sMode = GetSymbolMode(symbol.Mode);
                    string sType = symbol.Type;
                    if (symbol.IsBaseSymbol)
                    {
                        baseSymbol = symbol;
                        sw.WriteLine();
                        sw.WriteLine("[Stn{0}:Module{1}:Range{2}]", ixStn, ixModule, ixRange);
                        sw.WriteLine("TransferID={0}", baseSymbol.TransferID);
                        sw.WriteLine("TransferRate={0}", baseSymbol.TransferRate);
                        sw.WriteLine("NumberOfMedia={0}", baseSymbol.NumberOfMedia);
                        sw.WriteLine("BaseMode={0}", sMode);
                        sw.WriteLine("BaseType={0}", sType);
                        sw.WriteLine("BaseName={0}", baseSymbol.MasterName);
                        sw.WriteLine("BaseDesc={0}", baseSymbol.MasterComment);
                        sw.WriteLine("BaseTags={0}", baseSymbol.MasterTagNames);
                        sw.WriteLine("BaseAdds={0}", baseSymbol.MasterAddress);
                        sw.WriteLine("SlaveBaseName={0}", baseSymbol.SlaveName);
                        sw.WriteLine("SlaveBaseDesc={0}", baseSymbol.SlaveComment);
                        sw.WriteLine("SlaveBaseTags={0}", baseSymbol.SlaveTagNames);
                        sw.WriteLine("SlaveBaseAdds={0}", baseSymbol.SlaveAddress);

                        ++ixRange;
                        nMedia = 0;
                    }
                    else
                    {
                        sw.WriteLine("Mode{0}={1}", nMedia, sMode);
                        sw.WriteLine("Type{0}={1}", nMedia, sType);
                        sw.WriteLine("Name{0}={1}", nMedia, symbol.MasterName);
                        sw.WriteLine("Desc{0}={1}", nMedia, symbol.MasterComment);

                        sw.WriteLine("Tags{0}={1}", nMedia, symbol.MasterTagNames);

                        sw.WriteLine("Adds{0}={1}", nMedia, symbol.MasterAddress);

                        sw.WriteLine("SlaveName{0}={1}", nMedia, symbol.SlaveName);
                        sw.WriteLine("SlaveDesc{0}={1}", nMedia, symbol.SlaveComment);
                        sw.WriteLine("SlaveTags{0}={1}", nMedia, symbol.SlaveTagNames);
                        sw.WriteLine("SlaveAdds{0}={1}", nMedia, symbol.SlaveAddress);
                        ++nMedia;
                    }
                } // symbols

                sw.WriteLine();
                if (ixRange != module.NumberOfRanges)
                    Program.Bug();

                ++ixModule;
            }
            return (ixModule);
        }

        /// <summary>
        /// Writes each array as a :Master section and a :Slave section with the same media order,
        /// so readDataTransfer() can rebuild one symbol list from both.
        /// </summary>
        protected int writeDataTransfers(StreamWriter sw, Station stn, int ixStn)
        {
            int ixModule = 0;
            foreach (Module module in stn.DataTransfers)
            {
                // Only arrays with slot -1 and a 36-character ID are written. Skipped entries make
                // the count differ from NumberOfDataTransfers, which Write() reports.
                if (module.SlotNumber != -1)
                {
                    Program.Bug();
                    continue; // Skip bad entries
                }    
                if (module.ModuleID.Length != 36)
                {
                    Program.Bug();
                    continue;
                }
                int nMedia = 0;
                foreach (Symbol symbol in module.Symbols)
                {
                    string sMode = GetSymbolMode(symbol.Mode);
                    string sType = symbol.Type;
                    if (symbol.IsBaseSymbol)
                    {
                        sw.WriteLine("[Stn{0}:DataTransfer{1}:Master]", ixStn, ixModule);
                        sw.WriteLine("ModuleID={0}", module.ModuleID);
                        sw.WriteLine("TransferDisabled={0}", module.TransferDisabled ? "1" : "0");
                        sw.WriteLine("TransferID={0}", symbol.TransferID);
                        sw.WriteLine("TransferRate={0}", symbol.TransferRate);
                        sw.WriteLine("NumberOfMedia={0}", symbol.NumberOfMedia);
                        sw.WriteLine("BaseName={0}", symbol.MasterName);
                        sw.WriteLine("BaseDesc={0}", symbol.MasterComment);
                        sw.WriteLine("BaseTags={0}", symbol.MasterTagNames);
                        sw.WriteLine("BaseMode={0}", sMode);
                        sw.WriteLine("BaseType={0}", sType);
                        sw.WriteLine("BaseAdds={0}", symbol.MasterAddress);
                        nMedia = 0;
                    }
                    else
                    {
                        sw.WriteLine("Name{0}={1}", nMedia, symbol.MasterName);
                        sw.WriteLine("Desc{0}={1}", nMedia, symbol.MasterComment);
                        sw.WriteLine("Tags{0}={1}", nMedia, symbol.MasterTagNames);
                        sw.WriteLine("Mode{0}={1}", nMedia, sMode);
                        sw.WriteLine("Type{0}={1}", nMedia, sType);
                        sw.WriteLine("Adds{0}={1}", nMedia, symbol.MasterAddress);
                        ++nMedia;
                    }
                } // symbols
                sw.WriteLine();

                nMedia = 0;
                foreach (Symbol symbol in module.Symbols)
                {
                    string sMode = GetSymbolMode(symbol.Mode);
                    string sType = symbol.Type;
                    if (symbol.IsBaseSymbol)
                    {
                        sw.WriteLine("[Stn{0}:DataTransfer{1}:Slave]", ixStn, ixModule);
                        sw.WriteLine("ModuleID={0}", module.ModuleID);
                        sw.WriteLine("TransferDisabled={0}", module.TransferDisabled ? "1" : "0");
                        sw.WriteLine("TransferID={0}", symbol.TransferID);
                        sw.WriteLine("TransferRate={0}", symbol.TransferRate);
                        sw.WriteLine("BaseName={0}", symbol.SlaveName);
                        sw.WriteLine("BaseDesc={0}", symbol.SlaveComment);
                        sw.WriteLine("BaseTags={0}", symbol.SlaveTagNames);
                        sw.WriteLine("BaseMode={0}", sMode);
                        sw.WriteLine("BaseType={0}", sType);
                        sw.WriteLine("BaseAdds={0}", symbol.SlaveAddress);
                        sw.WriteLine("NumberOfMedia={0}", symbol.NumberOfMedia);
                        nMedia = 0;
                    }
                    else
                    {
                        sw.WriteLine("Name{0}={1}", nMedia, symbol.SlaveName);
                        sw.WriteLine("Desc{0}={1}", nMedia, symbol.SlaveComment);
                        sw.WriteLine("Tags{0}={1}", nMedia, symbol.SlaveTagNames);
                        sw.WriteLine("Mode{0}={1}", nMedia, sMode);
                        sw.WriteLine("Type{0}={1}", nMedia, sType);
                        sw.WriteLine("Adds{0}={1}", nMedia, symbol.SlaveAddress);
                        ++nMedia;
                    }
                } // symbols
                sw.WriteLine();
                ++ixModule;
            }
            return (ixModule);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to find a station by its name
        /// </summary>
        /// <param name="sStationName">Station name</param>
        /// <returns>Station found or null</returns>
        //-------------------------------------------------------------------
        public Station FindStationName(string sStationName)
        {
            foreach (Station stn in Stations)
            {
                // Station names match case-insensitively.
                if (string.Compare(sStationName, stn.StationName, StringComparison.OrdinalIgnoreCase) == 0)
                    return (stn);
            }
            return (null);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to find a station by its file path
        /// </summary>
        /// <param name="sFilePath">File path</param>
        /// <returns>Station found or null</returns>
        //-------------------------------------------------------------------
        public Station FindStationPath(string sFilePath)
        {
            foreach (Station stn in Stations)
            {
                if (string.Compare(sFilePath, stn.FilePath, StringComparison.OrdinalIgnoreCase) == 0)
                    return (stn);
            }
            return (null);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to find a station by its StationID
        /// </summary>
        /// <param name="stationID">Station ID value</param>
        /// <returns>Station found or null</returns>
        //-------------------------------------------------------------------
        public Station FindStationID(int stationID)
        {
            foreach (Station stn in Stations)
            {
                if (stn.StationID == stationID)
                    return (stn);
            }
            return (null);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to find a Module by its ModuleID in a modules list
        /// </summary>
        /// <param name="sModuleID">Module ID as string</param>
        /// <returns>Module found or null</returns>
        //-------------------------------------------------------------------
        public Module FindModuleID(List<Module> modules, string sModuleID)
        {
            // A null list (station without arrays) returns null.
            if (modules != null)
            {
                foreach (Module module in modules)
                {
                    if (module.ModuleID == sModuleID)
                        return (module);
                }
            }
            return (null);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Called to find a Module
        /// </summary>
        /// <param name="stationID">Station ID containing module</param>
        /// <param name="sModuleID">ModuleID of module in station</param>
        /// <returns>Module or null</returns>
        //---------------------------------------------------------------------
        public Module FindModule(int stationID, string sModuleID)
        {
            Station stn = FindStationID(stationID);
            if (stn == null)
                return (null);
            
            // Try to match the module ID to one of the Module IDs for "normal" modules
            if (IsModuleID(sModuleID))
            {
                return (FindModuleID(stn.Modules, sModuleID));
            }

            // ... then check for a matching data transfer
            return (FindModuleID(stn.DataTransfers, sModuleID));
        }

        /// Module IDs of RIO "normal" modules are 29 chars, where as DTAs are 36.
        public static bool IsModuleID(string sModuleID)
        {
            // Slot module IDs are 29 characters. A null ID throws here.
            return (sModuleID.Length < 30);
        }

        /// Module IDs of Data Transfer Arrays are 36 char (guid) 
        /// strings (other modules are 29 chars)
        public static bool IsDataTransferID(string sModuleID)
        {
            if (String.IsNullOrEmpty(sModuleID))
                return (false);
            // GUID strings are 36 characters. A 30-character ID is neither a module ID nor an
            // array ID.
            return (sModuleID.Length > 30);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to find a symbol. This function assumes that BaseIndex
        /// symbol is indeed a baseSymbol, else the symbol indexes should not have been
        /// used to identify it.
        /// </summary>
        /// <param name="stationID">Station ID</param>
        /// <param name="sModuleID">Module ID</param>
        /// <param name="baseIndex">Index of base symbol in Symbols list</param>
        /// <param name="symbolOffset">Offset of media in range 0 to NumberOfMedia-1</param>
        /// <returns></returns>
        //-------------------------------------------------------------------
        public Symbol FindSymbol(int stationID, string sModuleID,
            int baseIndex, int symbolOffset)
        {
            Module module = Program.Network.FindModule(stationID, sModuleID);
            if (module != null)
            {
                int baseIndex2 = baseIndex + 1 + symbolOffset;
                if (baseIndex2 < module.Symbols.Count)
                {
                    Symbol baseSymbol = module.Symbols[baseIndex];
                    if (baseSymbol != null && baseSymbol.IsBaseSymbol &&
                        (symbolOffset < baseSymbol.NumberOfMedia))
                    {
                        Symbol symbol = module.Symbols[baseIndex2];
                        if (symbol != null)
                            return (symbol);
                    }
                }
            }
            Program.Bug();
            return (null);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to assign new master base register and flag base addresses
        /// for the master manager. For absolute addressing, it is up to the
        /// caller to supply free register and flag address pools. For dynamic
        /// addressing, the previously defined base addresses are cleared
        /// so the Device Configurator can assign initial values dynamically.
        /// </summary>
        /// <param name="bAbsoluteAddressing">True for absolute addressing, else
        /// dynamic</param>
        /// <param name="firstRegisterAddress">First register address to use for
        /// absolute addressing</param>
        /// <param name="firstFlagAddress">First flag address to use for
        /// absolute addressing</param>
        /// <returns>True for success, else failure</returns>
        //-------------------------------------------------------------------
        public bool RenumberMasterSymbols(bool bAbsoluteAddressing,
            int firstRegisterAddress, int firstFlagAddress)
        {
            IsModified = true; // Default, changed below

            // Non-absolute addressing (dynamic)
            // ---------------------------------
            if (!bAbsoluteAddressing)
            {
                // Dynamic mode also drops the fixed diagnostic flag address.
                sDiagFlagAdds = string.Empty; // Remove user defined addresses

                string sBaseSymbol = "";
                int nOffset = 0;
                foreach (Station stn in Stations)
                {
                    foreach (Module module in stn.Modules)
                    {
                        // Example: base "S.RIO.A.Slot0.DigitalInput" gives media addresses
                        // "S.RIO.A.Slot0.DigitalInput + 0", "+ 1", and so on.
                        foreach (Symbol symbol in module.Symbols)
                        {
                            if (symbol.IsBaseSymbol)
                            {
                                symbol.MasterAddress = string.Empty;
                                sBaseSymbol = symbol.MasterName;
                                nOffset = 0;
                            }
                            else
                            {
                                symbol.MasterAddress = string.Format("{0} + {1}", sBaseSymbol, nOffset);
                                ++nOffset;
                            }
                        }
                    }
                    if (stn.DataTransfers != null)
                    {
                        foreach (Module module in stn.DataTransfers)
                        {
                            foreach (Symbol symbol in module.Symbols)
                            {
                                if (symbol.IsBaseSymbol)
                                {
                                    symbol.MasterAddress = string.Empty;
                                    sBaseSymbol = symbol.MasterName;
                                    nOffset = 0;
                                }
                                else
                                {
                                    symbol.MasterAddress = string.Format("{0} + {1}", sBaseSymbol, nOffset);
                                    ++nOffset;
                                }
                            }
                        }
                    }
                }
                return (true);
            }

            // Address the Diagnostic Flags
            if (firstFlagAddress >= 0)
            {
                // Example: first flag 2000 with 3 stations gives 8 + 6 = 14 flags, rounded to 16.
                // Module flags then start at 2016.
                sDiagFlagAdds = firstFlagAddress.ToString();

                DiagFlagCount = 8 + (Stations.Count * 2); // 2 flags per station
                if ((DiagFlagCount & 7) != 0)
                {
                    DiagFlagCount = (DiagFlagCount | 7) + 1;
                }
                firstFlagAddress += DiagFlagCount;
            }

            // Absolute addressing (user defined; explicit addressing)
            // -------------------
            int nRegNow = firstRegisterAddress;
            int nFlagNow = firstFlagAddress;

            int nRegSymEach = 0;
            int nFlagSymEach = firstFlagAddress >= 0 ? DiagFlagCount : 0;
            foreach (Station stn in Stations)
            {
                // Address the normal modules
                foreach (Module module in stn.Modules)
                {
                    if (module.TransferDisabled)
                    {
                        // Master isnt using Data from this RIO module,
                        // so dont care about the base addresses used in the
                        // program.
                        continue; 
                    }
                    int nBaseFound = 0;
                    foreach (Symbol symbol in module.Symbols)
                    {
                        string sNewAddress;
                        if (symbol.Type == "R")
                        {
                            // Skip if register not defined
                            if (firstRegisterAddress == -1)
                                continue;
                            // A base symbol takes the address of its first media symbol and does
                            // not advance the counter. Example: a base at 3000 with 4 media gives
                            // media 3000..3003, and the next range starts at 3004.
                            sNewAddress = nRegNow.ToString();
                            if (!symbol.IsBaseSymbol)
                            {
                                ++nRegNow;
                                ++nRegSymEach;
                            }
                        }
                        else if (symbol.Type == "F")
                        {
                            // Skip if flags not defined
                            if (firstFlagAddress == -1)
                                continue;
                            sNewAddress = nFlagNow.ToString();
                            if (!symbol.IsBaseSymbol)
                            {
                                ++nFlagNow;
                                ++nFlagSymEach;
                            }
                        }
                        else
                        {
                            Program.Bug();
                            return (false);
                        }
                        // Any change here means the compiled programs are stale, so a full build
                        // is forced.
                        if (symbol.MasterAddress != sNewAddress)
                        {
                            IsModified = true;
                            bBuildAll = true;
                        }
                        symbol.MasterAddress = sNewAddress;
                        if (symbol.IsBaseSymbol)
                            ++nBaseFound;
                    }
                    // The number of bases found must match NumberOfRanges, or the symbol list is
                    // not in base/media order.
                    if (nBaseFound != module.NumberOfRanges)
                    {
                        Program.Bug();
                        return (false);
                    }
                }

                // Address the Data Transfer Arrays
                if (stn.DataTransfers != null)
                {
                    foreach (Module module in stn.DataTransfers)
                    {
                        if (module.TransferDisabled)
                            continue;
                        int nBaseFound = 0;
                        foreach (Symbol symbol in module.Symbols)
                        {
                            string sNewAddress;
                            if (symbol.Type == "R")
                            {
                                if (firstRegisterAddress == -1)
                                    continue; // skip if register not defined
                                sNewAddress = nRegNow.ToString();
                                if (!symbol.IsBaseSymbol)
                                {
                                    ++nRegNow;
                                    ++nRegSymEach;
                                }
                            }
                            else if (symbol.Type == "F")
                            {
                                if (firstFlagAddress == -1)
                                    continue; // skip if flags not defined
                                sNewAddress = nFlagNow.ToString();
                                if (!symbol.IsBaseSymbol)
                                {
                                    ++nFlagNow;
                                    ++nFlagSymEach;
                                }
                            }
                            else
                            {
                                Program.Bug();
                                return (false);
                            }
                            if (symbol.MasterAddress != sNewAddress)
                            {
                                IsModified = true;
                                bBuildAll = true;
                            }
                            symbol.MasterAddress = sNewAddress;
                            if (symbol.IsBaseSymbol)
                                ++nBaseFound;
                        }
                        if (nBaseFound != module.NumberOfRanges)
                        {
                            Program.Bug();
                            return (false);
                        }
                    }
                }
            } // end for (stn)
            // MaxReg + 1 is allowed, because the counter ends one past the last address it
            // assigned.
            if (nRegNow > Network.MaxReg + 1)
                Program.Bug("Address overflow for Registers");
            if (nFlagNow > Network.MaxFlag + 1)
                Program.Bug("Address overflow for Flags");
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to set the base address of the Data Transfer Arrays on the
        /// slave RIO. If dynamic addressing is used, the base addresses are
        /// cleared and the media addresses are made relative to the base
        /// symbol. If absolute addressing is used, the addresses are assigned
        /// from the given start addresses.
        /// </summary>
        /// <param name="stationID">ID of station</param>
        /// <param name="bAbsoluteAddressing">True for absolute addressing,
        /// else dynamic</param>
        /// <param name="firstRegisterAddress">First base register address to
        /// use for absolute addressing</param>
        /// <param name="firstFlagAddress">First base flags address to use for
        /// absolute addressing</param>
        /// <returns>true for success, else error</returns>
        //-------------------------------------------------------------------
        public bool RenumberSlaveAddresses(int stationID, bool bAbsoluteAddressing,
            int firstRegisterAddress, int firstFlagAddress)
        {
            Station stn = FindStationID(stationID);
            if (stn == null)
            {
                Program.Bug();
                return (false);
            }

            // Dynamic addressing (addresses allocated at build time)
            // ----------------------
            if (!bAbsoluteAddressing)
            {
                // Renumber the Data Transfer Arrays (if any)
                if (stn.DataTransfers != null)
                {
                    string sBaseSymbol = "";
                    int nOffset = 0;
                    string sNewAddress;
                    foreach (Module dta in stn.DataTransfers)
                    {
                        foreach (Symbol symbol in dta.Symbols)
                        {
                            if (symbol.IsBaseSymbol)
                            {
                                // Dynamic RIO addresses leave the base empty and make each media
                                // "RioBase + n".
                                if (symbol.SlaveAddress.Length != 0)
                                {
                                    symbol.SlaveAddress = string.Empty;
                                    IsModified = true;
                                }
                                sBaseSymbol = symbol.SlaveName;
                                nOffset = 0;
                            }
                            else
                            {
                                sNewAddress = string.Format("{0} + {1}", sBaseSymbol, nOffset);
                                if (string.Compare(symbol.SlaveAddress, sNewAddress) != 0)
                                {
                                    symbol.SlaveAddress = sNewAddress;
                                    IsModified = true;
                                }
                                ++nOffset;
                            }
                        }
                    }
                }
                return (true);
            }

            // Absolute addressing (addresses allocated by Manager)
            // -------------------
            int nRegNow = firstRegisterAddress;
            int nFlagNow = firstFlagAddress;
            int nRegSymEach = 0;
            int nFlagSymEach = 0;

            // Renumber the Data Transfer Arrays (if any)
            if (stn.DataTransfers != null)
            {
                foreach (Module module in stn.DataTransfers)
                {
                    if (module.TransferDisabled)
                    {
                        continue; // Not using this module
                    }
                    foreach (Symbol symbol in module.Symbols)
                    {
                        string sNewAddress;
                        if (symbol.Type == "R")
                        {
                            // Skip this data type if not defined
                            if (firstRegisterAddress == -1)
                                continue;
                            sNewAddress = nRegNow.ToString();
                            if (!symbol.IsBaseSymbol)
                            {
                                ++nRegNow;
                                ++nRegSymEach;
                            }
                        }
                        else if (symbol.Type == "F")
                        {
                            if (firstFlagAddress == -1)
                                continue;
                            sNewAddress = nFlagNow.ToString();
                            if (!symbol.IsBaseSymbol)
                            {
                                ++nFlagNow;
                                ++nFlagSymEach;
                            }
                        }
                        else
                        {
                            Program.Bug();
                            return (false);
                        }
                        // Only changed addresses mark the network modified and force a full build.
                        if (string.Compare(symbol.SlaveAddress, sNewAddress) != 0)
                        {
                            symbol.SlaveAddress = sNewAddress;
                            bBuildAll = true;
                            IsModified = true;
                        }
                    }
                }
            }

            if (nRegNow > Network.MaxReg + 1)
                Program.Bug("Address overflow for Registers");
            if (nFlagNow > Network.MaxFlag + 1)
                Program.Bug("Address overflow for Flags");
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to get the address ranges *used* by the master in a RIO network.
        /// Find the min and max of the specified type in Master address from
        /// this project.
        /// 
        /// Usage Example
        /// -------------
        /// GetMasterAddressInfo( "F", nFirst, nNext, nMedia);
        /// newAddress = nNext;
        /// nNext += mediaOfFlagsNeeded; // skip over media of flags
        /// </summary>
        /// <param name="sType">String "F" for flags, or "R" for registers</param>
        /// <param name="firstAddress">Start of range to use, or
        /// 1st empty space if not given (e.g. F 1000)</param>
        /// <param name="nextAddress">1 + address of 1st empty space
        /// at the end of range (e.g. if last used address is F 1007 then
        /// nextAdds=F 1008</param> 
        /// <param name="numberOfMedia">Total number of media of this type</param>
        //-------------------------------------------------------------------
        public void GetMasterAddressInfo(string sType,
            out int firstAddress, out int nextAddress, out int numberOfMedia)
        {
            // numberOfMedia and FirstAddress are initialized for use when no items of the required type are found.
            if (sType == "F")
            {
                // Flag ranges are measured from the diagnostic block. Example: block at 1000 with
                // 16 flags gives next 1016 before any modules are counted.
                numberOfMedia = DiagFlagCount;
                int nAdds;
                if (!Int32.TryParse(sDiagFlagAdds, out nAdds))
                {
                    firstAddress = DefaultMasterBaseFlagAdds;
                    nextAddress = firstAddress + numberOfMedia;
                }
                else
                {
                    firstAddress = nAdds;
                    nextAddress = firstAddress + numberOfMedia;
                }
            }
            else
            {
                // Registers start from the default base with no media counted.
                firstAddress = DefaultMasterBaseRegisterAdds;
                numberOfMedia = 0;
                nextAddress = firstAddress;
            }

            foreach (Station station in Stations)
            {
                getInfo(true, station.Modules, sType, ref firstAddress, ref nextAddress, ref numberOfMedia);
                if (station.DataTransfers != null)
                {
                    getInfo(true, station.DataTransfers, sType, ref firstAddress, ref nextAddress, ref numberOfMedia);
                }
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to get RIO's address ranges *used*. Normal address
        /// ranges (firstAddress, nextAddress)
        /// </summary>
        /// <param name="stationID">Station ID</param>
        /// <param name="sType">String "F" for flags, or "R" for registers</param>
        /// <param name="firstAddress">Start of range to use, or
        /// 1st empty space if not given (e.g. F 1000)</param>
        /// <param name="nextAddress">1 + address of 1st empty space
        /// at the end of range (e.g. if last used address is F 1007 then
        /// nextAdds=F 1008</param> 
        /// <param name="numberOfMedia">Total number of media of this type</param>
        //-------------------------------------------------------------------
        public void GetSlaveAddressInfo(int stationID, string sType, out int firstAddress,
            out int nextAddress, out int numberOfMedia)
        {
            // numberOfMedia and FirstAddress are initialized for use when no items of the required type are found.
            if (sType == "F")
            {
                firstAddress = DefaultSlaveBaseFlagAdds;
                nextAddress = firstAddress;
            }
            else
            {
                firstAddress = DefaultSlaveBaseRegisterAdds;
                nextAddress = firstAddress;
            }
            numberOfMedia = 0;

            // Find number of Register or Flag Symbols used in this station
            Station stn = FindStationID(stationID);
            if (stn == null)
            {
                Program.Bug();
                return;
            }
            if (stn.DataTransfers != null)
            {
                getInfo(false, stn.DataTransfers, sType, ref firstAddress, ref nextAddress, ref numberOfMedia);
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to compute address info for master or slave RIO symbols.
        /// </summary>
        /// <param name="bMaster">True for master addresses, false for slave</param>
        /// <param name="modules"></param>
        /// <param name="sType"></param>
        /// <param name="firstAddress"></param>
        /// <param name="nextAddress"></param>
        /// <param name="numberOfMedia"></param>
        //-------------------------------------------------------------------
        private void getInfo(bool bMaster, List<Module> modules, string sType,
            ref int firstAddress, ref int nextAddress, ref int numberOfMedia)
        {
            foreach (Module module in modules)
            {
                if (module.TransferDisabled)
                    continue; // Ignore defaults, they may change later

                foreach (Symbol symbol in module.Symbols)
                {
                    if (!symbol.IsBaseSymbol)
                        continue;
                    if (symbol.Type != sType)
                        continue;
                    numberOfMedia += symbol.NumberOfMedia;
                    string sMasterAdds = bMaster ? symbol.MasterAddress : symbol.SlaveAddress;
                    if ((sMasterAdds.Length == 0) ||
                        !Int32.TryParse(sMasterAdds, out int nTempAddress))
                    {
                        continue; // Ignore defaults, they may change later
                    }
                    if (nTempAddress < firstAddress)
                        firstAddress = nTempAddress;
                    nTempAddress += symbol.NumberOfMedia;
                    if (nTempAddress > nextAddress)
                        nextAddress = nTempAddress;
                } // end for (Symbols)
            } // end for (Modules)
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to determine if the specified station in the network has 
        /// Data Transfer arrays defined and their program is to be loaded 
        /// on the Master.
        /// </summary>
        /// <param name="stationID">Station ID</param>
        /// <returns>True if arrays defined</returns>
        //-------------------------------------------------------------------
        public bool HasDataTransferArrays(int stationID)
        {
            Station stn = FindStationID(stationID);
            if (stn == null)
            {
                Program.Bug();
                return (false);
            }

            // If user doesnt want to load PC program to Master, then don't allow
            // loading of (possibly) runtime programs in RIO stations.
            if (!stn.HasProgram)
                return false;

            // A station without arrays or without a program has none to load.
            if (stn.DataTransfers == null)
                return (false);

            for (int ii = 0; ii < stn.DataTransfers.Count; ++ii)
            {
                Module module = stn.DataTransfers[ii];
                if (!module.TransferDisabled)
                    return (true); // Found one enabled array
            }
            return (false);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to obtain the count of DTA F and DTA R registers, as defined
        /// in the specified network station.
        /// </summary>
        /// <param name="stationID">Station to examine</param>
        /// <param name="numberOfFlags">On exit, the total number of flag 
        /// symbols defined in all of DTA arrays of the station.</param>
        /// <param name="numberOfRegisters">On exit, the total number of
        /// register symbols defined in all of the DTA arrays of the station</param>
        /// <returns>True for success, else station not found.</returns>
        //-------------------------------------------------------------------
        public bool GetDataTransferCounts(int stationID, out int numberOfFlags,
            out int numberOfRegisters)
        {
            numberOfFlags = 0;
            numberOfRegisters = 0;

            Station stn = FindStationID(stationID);
            if (stn == null)
                return (false);

            if (stn.DataTransfers != null)
            {
                foreach (Module module in stn.DataTransfers)
                {
                    if (!module.TransferDisabled &&
                        module.Symbols != null && (module.Symbols.Count > 0))
                    {
                        // Only the base symbol at index 0 is read. Its media count gives the size
                        // of the whole array.
                        Symbol symbol = module.Symbols[0]; // Base Symbol
                        if (symbol.Type == "F")
                            numberOfFlags += symbol.NumberOfMedia;
                        else if (symbol.Type == "R")
                            numberOfRegisters += symbol.NumberOfMedia;
                        // other values are unexpected
                    }
                } // end for (arrays)
            } // end if (array references not null)

            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to find the highest IP address currently used in the network.
        /// </summary>
        /// <returns>The highest IP address in use, or a default value</returns>
        //-------------------------------------------------------------------
        public string GetLastIPAddress()
        {
            uint nHigh = 0;
            uint nTemp;
            foreach (Station stn in Stations)
            {
                Utils.StrToIPAdds(stn.Address, out nTemp);
                if (nTemp > nHigh)
                    nHigh = nTemp;
            }

            // Nothing useful, so set a default value
            if (nHigh == 0)
                Utils.StrToIPAdds("192.168.10.100", out nHigh);
            return (Utils.IPAddsToStr(nHigh));
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to read parameters specifying the dynamic address allocation
        /// ranges from a .5hw file.
        /// </summary>
        /// <param name="sHWPath">Path to 5hw file</param>
        /// <param name="RFirst">Start of register address range (or -1)</param>
        /// <param name="RLast">End of register address range (or -1)</param>
        /// <param name="FFirst">Start of flag address  range (or -1)</param>
        /// <param name="FLast">End of flag address range (or -1)</param>
        /// <param name="VFFirst">Start of volflag address range (or -1)</param>
        /// <param name="VFLast">End of volflag address range (or -1)</param>
        /// <returns>True for success</returns>
        //-------------------------------------------------------------------
        public bool ReadDynamicAddressRanges(string sHWPath, out int RFirst, out int RLast,
            out int FFirst, out int FLast, out int VFFirst, out int VFLast)
        {
            RFirst = -1;
            RLast = -1;
            FFirst = -1;
            FLast = -1;
            VFFirst = -1;
            VFLast = -1;
            try
            {
                bool bMediaAssignParams = false;
                bool HasVolFlags = false;
                using (StreamReader reader = new StreamReader(sHWPath, System.Text.Encoding.Default))
                {
                    string sLine;
                    while ((sLine = reader.ReadLine()) != null)
                    {
                        if (sLine.StartsWith("[MediaAssignment]"))
                            bMediaAssignParams = true;
                        else if (bMediaAssignParams)
                        {
                            int nTemp;
                            // Each Substring length equals the length of the key prefix including
                            // "=". Example: "RFirst=" is 7 characters.
                            if (sLine.StartsWith("RFirst="))
                            {
                                if (Int32.TryParse(sLine.Substring(7), out nTemp))
                                    RFirst = nTemp;
                            }
                            else if (sLine.StartsWith("RLast="))
                            {
                                if (Int32.TryParse(sLine.Substring(6), out nTemp))
                                    RLast = nTemp;
                            }
                            else if (sLine.StartsWith("HasVolFlags="))
                                HasVolFlags = sLine[12] == '1';
                            else
                            {
                                // Volatile flag ranges are taken only after HasVolFlags=1 has been
                                // seen.
                                if (HasVolFlags)
                                {
                                    if (sLine.StartsWith("VFFirst="))
                                    {
                                        if (Int32.TryParse(sLine.Substring(8), out nTemp))
                                            VFFirst = nTemp;
                                        continue;
                                    }
                                    if (sLine.StartsWith("VFLast="))
                                    {
                                        if (Int32.TryParse(sLine.Substring(7), out nTemp))
                                            VFLast = nTemp;
                                        continue;
                                    }
                                }
                                if (sLine.StartsWith("FFirst="))
                                {
                                    if (Int32.TryParse(sLine.Substring(7), out nTemp))
                                        FFirst = nTemp;
                                }
                                else if (sLine.StartsWith("FLast="))
                                {
                                    if (Int32.TryParse(sLine.Substring(6), out nTemp))
                                        FLast = nTemp;
                                    break;
                                }
                            }
                        } // end if ( bMediaAssignParams )
                    }
                }
                return (true);
            }
            catch {}
            return (false);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called before doing a build, to check all makes are done  ok.
        /// </summary>
        /// <returns>true for success, false for failure</returns>
        //-------------------------------------------------------------------
        public bool ValidateNetwork(MessageList messages)
        {
            bMasterSymbolInvalid = false;
            bSlaveSymbolInvalid = false;
            // Duplicate names are collected again on each run. IsDuplicateSymbol() reads the
            // result of the last run.
            if (duplicateSymbols != null)
                duplicateSymbols.Clear();

            // Check for illegal CPU D4 in Broadcast Mode
            if (Broadcast)
            {
                int nPcdType = Utils.GetPcdType(MasterPath);
                switch (nPcdType)
                {
                    case 47:
                    case 56: //PCD3.M68xx D4 
                    case 57: //PCD3.M68xx D9 
                        {
                            string sBuf = getString("N038", "PCD3.M68xx cannot use Broadcast mode");
                            string context = languageManager.GetString("NetworkPropertiesForm", "NetworkPropertiesForm");
                            messages.AddMessage("ER_0018", context, null, sBuf, MessageContext.User);
                        }
                        break;
                }
            }

            // Check for illegal characters in RIO names
            CheckRIONames(messages);

            // Check for master address collisions
            CheckMasterOverlapDiagFlags(messages);

            // Check for all address collisions in netword
            CheckAddressCollisions(messages);

            // Check that RIO Flag and Register addresses dont overlap ranges used by dynamic addressing
            CheckMasterDynamicAddressCollisions(messages);

            // Check that all IP addresses are valid
            CheckIPAddresses(messages);

            // Validate the master's PLC program symbols
            CheckMasterSymbols(messages);

            // Validate the RIO symbols as well
            CheckSlaveSymbols(messages);

            // Check for unique Station IDs
            CheckForDuplicateIDs(messages);

            // Returns true if no error messages. This is used by
            // the Build code to determine if build can proceed.
            return (messages.Count == 0);
        }
        private void CheckRIONames(MessageList messages)
        {
            for (int ixStn = 0; ixStn < Stations.Count; ++ixStn)
            {
                Station stn = Stations[ixStn];
                // Names must pass IsValidRIOName() and may not start with an underscore. The
                // underscore message takes priority when both fail.
                bool rioNameOK = Utils.IsValidRIOName(stn.StationName);
                bool rioNameStartsWithUnderScore = !String.IsNullOrEmpty(stn.StationName)
                    && (stn.StationName[0] == '_');
                if (!rioNameOK || rioNameStartsWithUnderScore)
                {
                    ErrorInfo errInfo = new ErrorInfo(stn, null, null);
                    string s1 = stn.StationName;
                    string s2;
                    if (rioNameStartsWithUnderScore)
                        s2 = getString("N039", "Invalid RIO name, cannot begin with an underscore");
                    else
                        s2 = getString("N002", "Invalid RIO name, cannot contain accented characters or spaces, max. 19 characters");
                    messages.AddMessage("ER_0017", s1, errInfo, s2, MessageContext.User);
                }
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to see if a user provided symbol is in the duplicate list
        /// </summary>
        /// <param name="sSymbolName">Symbol to test</param>
        /// <returns>true if symbol is a duplicate, else false</returns>
        //-------------------------------------------------------------------
        public bool IsDuplicateSymbol(string sSymbolName)
        {
            if (duplicateSymbols == null)
                return (false);
            return (duplicateSymbols.ContainsKey(sSymbolName));
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to check that none of the address ranges of
        /// the slaves in this project overlap each other. Also that
        /// slave base addresses do not overlap ranges they use
        /// </summary>
        /// <param name="messages">Message table</param>
        //-------------------------------------------------------------------
        private void CheckAddressCollisions(MessageList messages)
		{
            for (int ixStn1 = 0; ixStn1 < Stations.Count; ++ixStn1)
            {
                Station station1 = Stations[ixStn1];
                int numModules = station1.GetModuleCount();
                int transferRate = 0;
                int transferRate2 = 0;
                bool bLoggedTransferRateError = false;
                for (int ixMod1 = 0; ixMod1 < numModules; ++ixMod1)
                {
                    Module module1 = station1.GetModule(ixMod1);
                    if (module1 == null)
                    {
                        Program.Bug();
                        return;
                    }
                    if (module1.TransferDisabled)
                        continue;

                    for (int ixSym1 = 0; ixSym1 < module1.Symbols.Count; ++ixSym1)
                    {
                        Symbol baseSymbol1;
                        Symbol symbol1 = module1.Symbols[ixSym1];
                        if (symbol1.IsBaseSymbol == false)
                            continue;
                        baseSymbol1 = symbol1;

                        // A station may use at most two different transfer rates. The first two
                        // distinct rates are remembered, and a third is reported once per station.
                        if (transferRate == 0)
                            transferRate = baseSymbol1.TransferRate;
                        else if ((transferRate2 == 0) && (transferRate != baseSymbol1.TransferRate))
                            transferRate2 = baseSymbol1.TransferRate;
                        if (transferRate != baseSymbol1.TransferRate &&
                            transferRate2 != 0 &&
                            transferRate2 != baseSymbol1.TransferRate)
                        {
                            if (!bLoggedTransferRateError)
                            {
                                ErrorInfo errInfo = new ErrorInfo(station1, module1, symbol1);
                                string s1 = station1.StationName;
                                string s2 = getString("N003", "RIO has more than two different transfer rates");
                                messages.AddMessage("ER_0015", s1, errInfo, s2, MessageContext.User);
                            }
                            bLoggedTransferRateError = true;
                        }

                        // Check for address being a number - no "?" or sym expression
                        int nMasterAdds;
                        // Overlaps can only be measured between numeric addresses. Symbolic
                        // manager addresses are checked only for duplicates.
                        if (Int32.TryParse(baseSymbol1.MasterAddress, out nMasterAdds))
                        {
                            // Check for collisions with Master I/O
                            CheckOverlapMasterIO(station1, module1, baseSymbol1, messages);

                            // Check for collisions with Master Diag flags
                            int nTempFlag;
                            if ((baseSymbol1.Type == "F") && Int32.TryParse(sDiagFlagAdds, out nTempFlag))
                            {
                                CheckOverlapDiagFlags(station1, module1, baseSymbol1, messages);
                            }

                            // Check for base address overlaps of this symbol base address with others
                            CheckOverlapForRange(true,
                                ixStn1, ixMod1, ixSym1, messages);
                        }

                        // Also check for duplicated Master base addresses (e.g. "1000 + X")
                        CheckDuplicateBaseAddress(true,
                         ixStn1, ixMod1, ixSym1, messages);

                        // Only numeric slave addresses can be checked for overlaps
                        CheckOverlapForRange(false,
                            ixStn1, ixMod1, ixSym1, messages);

                        CheckDuplicateBaseAddress(false,
                        ixStn1, ixMod1, ixSym1, messages);
                    } // end for (Symbols)
                } // end for (Modules)
            } // end for (Stations);
        } // end CheckAddressCollisions()

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to check if the master's flag media mappings overlap the
        /// master Diagnostic Flags. Report overlap if found.
        /// </summary>
        /// <param name="messages"></param>
        //-------------------------------------------------------------------
        protected void CheckMasterOverlapDiagFlags(MessageList messages)
        {
            // The manager station is known only after ReadMasterConfiguratorFile(). Without it, or
            // without a numeric diagnostic address, there is nothing to compare.
            if (MasterStation == null)
                return;

            int nStart;
            if (!Int32.TryParse(sDiagFlagAdds, out nStart))
                return; // fail, nothing to compare

            // Check all flag ranges for overlap
            int nCheck0;
            foreach (Module module in MasterStation.Modules)
            {
                foreach (Symbol symbol in module.Symbols)
                {
                    if (!symbol.IsBaseSymbol)
                        continue;
                    if (symbol.Type != "F")
                        continue;
                    // On the manager station, the manager's own mapping is held in SlaveAddress,
                    // because it was read as a device file.
                    if (!Int32.TryParse(symbol.SlaveAddress, out nCheck0))
                        continue;
                    int nCheck9 = nCheck0 + symbol.NumberOfMedia - 1;
                    int nLast = nStart + DiagFlagCount - 1;
                    if (isOverlapped(nCheck0, nCheck9, nStart, nLast))
                    {
                        string s1 = GetSlotDesc(module);
                        ErrorInfo errInfo = new ErrorInfo(MasterStation, module, symbol);
                        messageBuilder.Length = 0;
                        messageBuilder.AppendFormat("{0}, {1}, {2} {3}[{4}]",
                            MasterStation.StationName, s1,
                            symbol.Type, symbol.SlaveAddress, symbol.NumberOfMedia);
                        string sBuf1 = messageBuilder.ToString(); // the error message
                        string sBuf2 = getString("N004", "Manager's media mapping address overlaps Diagnostic Flags");
                        messages.AddMessage("ER_0013", sBuf1, errInfo, sBuf2, MessageContext.User);
                    }
                } // next symbol
            } // next module

        } // end CheckMasterOverlapDiagFlags()
        //-------------------------------------------------------------------
        /// <summary>
        /// Called to check if the specified baseSymbol overlaps 
        /// the Master's own media mapping addresses.
        /// </summary>
        /// <param name="station"></param>
        /// <param name="module"></param>
        /// <param name="baseSymbol"></param>
        /// <param name="messages"></param>
        //-------------------------------------------------------------------
        protected void CheckOverlapMasterIO(Station station, Module module, 
            Symbol baseSymbol, MessageList messages)
        {
            if (MasterStation == null)
                return;

            // Get start and end address of this range
            int nStart;
            // The RIO range is compared against every numeric base range of the manager's own
            // modules and arrays.
            if (!Int32.TryParse(baseSymbol.MasterAddress, out nStart))
                return; // Probably a '?' string
            int nLast = nStart + baseSymbol.NumberOfMedia - 1;

            // Check all register ranges in the master for overlap
            int nCheck0, nCheck9;
            foreach (Module moduleTest in MasterStation.Modules)
            {
                foreach (Symbol symbolTest in moduleTest.Symbols)
                {
                    if (symbolTest.IsBaseSymbol != true)
                        continue;

                    if (!Int32.TryParse(symbolTest.SlaveAddress, out nCheck0))
                        continue;
                    nCheck9 = nCheck0 + symbolTest.NumberOfMedia - 1;
                    if (isOverlapped(nStart, nLast, nCheck0, nCheck9))
                    {
                        MasterAddressOverlap(moduleTest, symbolTest,
                            station, module, baseSymbol, messages);
                    }
                } // next symbol
            } // next module

            // Check all register ranges in the master DTAs for overlap
            if (MasterStation.DataTransfers != null)
            {
                foreach (Module moduleTest in MasterStation.DataTransfers)
                {
                    foreach (Symbol symbolTest in moduleTest.Symbols)
                    {
                        if (symbolTest.IsBaseSymbol != true)
                            continue;

                        if (!Int32.TryParse(symbolTest.SlaveAddress, out nCheck0))
                            continue;
                        nCheck9 = nCheck0 + symbolTest.NumberOfMedia - 1;
                        if (isOverlapped(nStart, nLast, nCheck0, nCheck9))
                        {
                            MasterAddressOverlap(moduleTest, symbolTest,
                                station, module, baseSymbol, messages);
                        }
                    } // next symbol
                } // next module
            } // next module array
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to log an erorr message that a master address range used
        /// by a symbol is overlapping with the address ranges used by an
        /// operator entered RIO.
        /// </summary>
        /// <param name="masterModule">Module in master network using address range</param>
        /// <param name="masterBaseSymbol">Base symbol using conflicting addresses</param>
        /// <param name="rioStation">Station with base symbol's RIO address range</param>
        /// <param name="rioModule">Rio module with base symbol's RIO address range</param>
        /// <param name="rioBaseSymbol">Base symbol in RIO networkk with collision</param>
        /// <param name="messages">Error messages list</param>
        //-------------------------------------------------------------------
        protected void MasterAddressOverlap(Module masterModule, Symbol masterBaseSymbol,
            Station rioStation, Module rioModule, Symbol rioBaseSymbol, MessageList messages)
        {
            // Build error info with Symbol used by master
            string sAddress1 = masterBaseSymbol.SlaveAddress;
            string sAddress2 = rioBaseSymbol.MasterAddress;
            string s1 = GetSlotDesc(masterModule);
            string s2 = GetSlotDesc(rioModule);

            ErrorInfo errInfoMaster = new ErrorInfo(MasterStation, masterModule, masterBaseSymbol);
            ErrorInfo errInfoRio = new ErrorInfo(rioStation, rioModule, rioBaseSymbol);

            // Build first part of messages
            messageBuilder.Length = 0;
            messageBuilder.AppendFormat("{0}, {1}, {2} {3}[{4}]", MasterStation.StationName, s1,
                masterBaseSymbol.Type, sAddress1, masterBaseSymbol.NumberOfMedia);
            string s3 = messageBuilder.ToString();

            messageBuilder.Length = 0;
            messageBuilder.AppendFormat("{0}, {1}, {2} {3}[{4}]", rioStation.StationName, s2,
                rioBaseSymbol.Type, sAddress2, rioBaseSymbol.NumberOfMedia);
            string s4 = messageBuilder.ToString();

            // Build message strings
            string sBuf1 = getString("N005", "Manager and RIO addresses overlap");
            string sBuf2 = getString("N006", "RIO and Manager addresses overlap");
            string s5 = string.Format("{0}: {1}", sBuf1, s4); // For master error scroll lin in Make window
            string s6 = string.Format("{0}: {1}", sBuf2, s3); // For Slave error scroll line in Make window
                                                              
            // Log messages
            messages.AddMessage("ER_0011", s3, errInfoMaster, s5, MessageContext.User);
            messages.AddMessage("ER_0012", s4, errInfoRio, s6, MessageContext.User);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to check if the baseSymbol's address range overlaps 
        /// the Master's Diagnostic Flags address range. 
        /// </summary>
        /// <param name="station"></param>
        /// <param name="module"></param>
        /// <param name="baseSymbol"></param>
        /// <param name="messages"></param>
        //-------------------------------------------------------------------
        protected void CheckOverlapDiagFlags(Station station, Module module, 
            Symbol baseSymbol, MessageList messages)
        {
            int nStart;
            if (!Int32.TryParse(sDiagFlagAdds, out nStart))
                return; // fail, nothing to compare

            // Check the diag flag range for overlap
            int nTemp;
            if (!Int32.TryParse(baseSymbol.MasterAddress, out nTemp))
                return;
            int nCheck0 = nTemp;
            int nCheck9 = nCheck0 + baseSymbol.NumberOfMedia - 1;
            int nStart2 = nStart;
            int nLast2 = nStart + DiagFlagCount - 1;

            if (isOverlapped(nCheck0, nCheck9, nStart2, nLast2))
            {
                string sBuf1 = getString("N007", "Conflict with Manager's Diagnostic Flag address");
                string s1 = string.Format("{0}, {1}", station.StationName,
                  GetSlotDesc(module));
                ErrorInfo errInfo = new ErrorInfo(station, module, null);
                messages.AddMessage("ER_0001", s1, errInfo, sBuf1, MessageContext.User);
            }
        } // end CheckOverlapDiagFlags()

        //-------------------------------------------------------------------
        /// <summary>
        /// Called test if a user defined range overlaps any other
        /// user defined range in this same project
        /// </summary>
        /// <param name="ixStn1"></param>
        /// <param name="ixMod1"></param>
        /// <param name="ixSym1"></param>
        /// <param name="messages"></param>
        //-------------------------------------------------------------------
        protected void CheckOverlapForRange(bool bMaster,
            int ixStn1, int ixMod1, int ixSym1, MessageList messages)
        {
            Station station1 = Stations[ixStn1];
            Module module1 = station1.GetModule(ixMod1);
            if (module1 == null)
            {
                Program.Bug();
                return;
            }

            Symbol baseSymbol1 = module1.Symbols[ixSym1];
            if (baseSymbol1.IsBaseSymbol == false)
            {
                Program.Bug();
                return;
            }

            string sAddress;
            int nTemp;
            sAddress = bMaster ? baseSymbol1.MasterAddress : baseSymbol1.SlaveAddress;
            if (!Int32.TryParse(sAddress, out nTemp))
                return; // Cant compare addresses that arent numbers
            int nCheck0 = nTemp;
            int nCheck9 = nCheck0 + baseSymbol1.NumberOfMedia - 1;


            // Check for overlap with other base addresses in same module
            for (int ixSym2 = ixSym1 + 1; ixSym2 < module1.Symbols.Count; ++ixSym2)
            {
                Symbol baseSymbol2 = module1.Symbols[ixSym2];
                if (!baseSymbol2.IsBaseSymbol)
                    continue;
                // Also ignore symbols with different types
                if (baseSymbol1.Type != baseSymbol2.Type)
                    continue;
                sAddress = bMaster ? baseSymbol2.MasterAddress : baseSymbol2.SlaveAddress;
                if (!Int32.TryParse(sAddress, out int nTemp2))
                    continue; // Cant compare addresses that arent numbers
                int nCheck2_0 = nTemp2;
                int nCheck2_9 = nCheck2_0 + baseSymbol2.NumberOfMedia - 1;
                if (isOverlapped(nCheck0, nCheck9, nCheck2_0, nCheck2_9))
                {
                    AddressOverlap2(bMaster, station1, module1, baseSymbol1,
                        station1, module1, baseSymbol2, messages);
                }
            }

            // Check for overlap with other base addresses in same station
            // (ixMod1+1 because we already did ixSym under 1st mod ref)
            int nNumModules1 = station1.GetModuleCount();

            for (int ixMod2 = ixMod1 + 1; ixMod2 < nNumModules1; ++ixMod2)
            {
                Module module2 = station1.GetModule(ixMod2);
                if (module2 == null)
                {
                    Program.Bug();
                    return;
                }
                if (module2.TransferDisabled)
                    continue;
                for (int ixSym2 = 0; ixSym2 < module2.Symbols.Count; ++ixSym2)
                {
                    Symbol baseSymbol2 = module2.Symbols[ixSym2];
                    if (!baseSymbol2.IsBaseSymbol)
                        continue;
                    // Also ignore symbols with different types
                    if (baseSymbol1.Type != baseSymbol2.Type)
                        continue;
                    sAddress = bMaster ? baseSymbol2.MasterAddress : baseSymbol2.SlaveAddress;
                    if (!Int32.TryParse(sAddress, out int nTemp2))
                        continue; // Cant compare addresses that arent numbers
                    int nCheck2_0 = nTemp2;
                    int nCheck2_9 = nCheck2_0 + baseSymbol2.NumberOfMedia - 1;
                    if (isOverlapped(nCheck0, nCheck9, nCheck2_0, nCheck2_9))
                    {
                        AddressOverlap2(bMaster, station1, module1, baseSymbol1,
                            station1, module2, baseSymbol2, messages);
                    }
                }
            }

            // RIO addresses live in separate PLCs, so they are compared only within one station.
            if (!bMaster)
                return; // Stations do not compare when checking slave addresses

            // Check for overlap with other base addresses in other stations
            for (int ixStn2 = ixStn1 + 1; ixStn2 < Stations.Count; ++ixStn2)
            {
                Station station2 = Stations[ixStn2];
                nNumModules1 = station2.GetModuleCount();

                for (int ixMod2 = 0; ixMod2 < nNumModules1; ++ixMod2)
                {
                    Module module2 = station2.GetModule(ixMod2);
                    if (module2 == null)
                    {
                        Program.Bug();
                        return;
                    }
                    if (module2.TransferDisabled)
                        continue;
                    for (int ixSym2 = 0; ixSym2 < module2.Symbols.Count; ++ixSym2)
                    {
                        Symbol baseSymbol2 = module2.Symbols[ixSym2];
                        if (!baseSymbol2.IsBaseSymbol)
                            continue;
                        // Also ignore symbols with different types
                        if (baseSymbol1.Type != baseSymbol2.Type)
                            continue;
                        sAddress = bMaster ? baseSymbol2.MasterAddress : baseSymbol2.SlaveAddress;
                        if (!Int32.TryParse(sAddress, out int nTemp2))
                            continue; // Cant compare addresses that arent numbers
                        int nCheck2_0 = nTemp2;
                        int nCheck2_9 = nCheck2_0 + baseSymbol2.NumberOfMedia - 1;
                        if (isOverlapped(nCheck0, nCheck9, nCheck2_0, nCheck2_9))
                        {
                            AddressOverlap2(bMaster, station1, module1, baseSymbol1,
                                station2, module2, baseSymbol2, messages);
                        }
                    } // next Symbol
                } // next module
            } // next station
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to check if two ranges overlap each other
        /// </summary>
        /// <param name="firstAdds1"></param>
        /// <param name="lastAdds1"></param>
        /// <param name="firstAdds2"></param>
        /// <param name="lastAdds2"></param>
        /// <returns></returns>
        //-------------------------------------------------------------------
        protected bool isOverlapped(int firstAdds1, int lastAdds1, int firstAdds2, int lastAdds2)
        {
            if ((firstAdds1 < 0) || (lastAdds1 < 0))
                return false; // Base address not defined, cant overlap
            if ((lastAdds2 >= firstAdds1) && (lastAdds2 <= lastAdds1))
                return true;
            if ((firstAdds2 >= firstAdds1) && (firstAdds2 <= lastAdds1))
                return true;
            if ((firstAdds2 <= firstAdds1) && (lastAdds2 >= lastAdds1))
                return true;
            return false;
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to check if there is a duplicate use of the base address
        /// in dynamic addressing, e.g 1000 + 0 is twice in the system.
        /// </summary>
        /// <param name="ixStn1">Station owning the module containing the symbol being checked</param>
        /// <param name="ixMod1">Module owning the symbol being checked</param>
        /// <param name="ixSym1">Symbol to check for dynanic address collision</param>
        /// <param name="messages"></param>
        //-------------------------------------------------------------------
        protected void CheckDuplicateBaseAddress(bool bMaster,
            int ixStn1, int ixMod1, int ixSym1, MessageList messages)
        {
            Station station1 = Stations[ixStn1];
            Module module1 = station1.GetModule(ixMod1);
            if (module1 == null)
            {
                Program.Bug();
                return;
            }

            Symbol baseSymbol1 = module1.Symbols[ixSym1];
            if (baseSymbol1.IsBaseSymbol == false)
            {
                Program.Bug();
                return;
            }

            string sAddress;
            sAddress = bMaster ? baseSymbol1.MasterAddress : baseSymbol1.SlaveAddress;
            if (string.IsNullOrEmpty(sAddress))
                return;
            // Dont compare non dynamic addresses here
            if (Int32.TryParse(sAddress, out int nTemp))
                return; // Only non-numeric addresses are compared
            // Make string formatting consistent
            sAddress = sAddress.Replace(" ", "");

            // Check for duplicate base addresses in same module
            for (int ixSym2 = ixSym1 + 1; ixSym2 < module1.Symbols.Count; ++ixSym2)
            {
                Symbol baseSymbol2 = module1.Symbols[ixSym2];
                if (!baseSymbol2.IsBaseSymbol)
                    continue;
                // Also ignore symbols with different types
                if (baseSymbol1.Type != baseSymbol2.Type)
                    continue;
                string sSlaveAdds = bMaster ? baseSymbol2.MasterAddress : baseSymbol2.SlaveAddress;
                if (string.IsNullOrEmpty(sSlaveAdds))
                    continue;
                // We are only interestisted in dynamic addressing (e.g. "1000+0")
                if (Int32.TryParse(sSlaveAdds, out int nTemp2))
                    continue;
                sSlaveAdds = sSlaveAdds.Replace(" ", "");
                if (string.Compare(sAddress, sSlaveAdds) == 0)
                {
                    ConflictingBaseAddress(bMaster,
                        station1, module1, baseSymbol1,
                        station1, module1, baseSymbol2, messages);
                }
            }

            // Check for duplicates in other modules on same station
            // (ixMod1+1 because we already did ixSym under 1st mod ref)
            int nNumModules1 = station1.GetModuleCount();

            for (int ixMod2 = ixMod1 + 1; ixMod2 < nNumModules1; ++ixMod2)
            {
                Module module2 = station1.GetModule(ixMod2);
                if (module2 == null)
                {
                    Program.Bug();
                    return;
                }
                if (module2.TransferDisabled)
                    continue;
                for (int ixSym2 = 0; ixSym2 < module2.Symbols.Count; ++ixSym2)
                {
                    Symbol baseSymbol2 = module2.Symbols[ixSym2];
                    if (!baseSymbol2.IsBaseSymbol)
                        continue;
                    // Also ignore symbols with different types
                    if (baseSymbol1.Type != baseSymbol2.Type)
                        continue;
                    string sSlaveAdds = bMaster ? baseSymbol2.MasterAddress : baseSymbol2.SlaveAddress;
                    if (string.IsNullOrEmpty(sSlaveAdds))
                        continue;
                    if (Int32.TryParse(sSlaveAdds, out int nTemp2))
                        continue; // We are only interested in non-numeric addresses
                    sSlaveAdds = sSlaveAdds.Replace(" ", "");
                    if (string.Compare(sAddress, sSlaveAdds) == 0)
                    {
                        ConflictingBaseAddress(bMaster, station1, module1, baseSymbol1,
                                    station1, module2, baseSymbol2, messages);
                    }
                }
            }

            if (!bMaster)
                return; // Stations do not compare when checking slave addresses

            // Check for duplicates in other stations
            for (int ixStn2 = ixStn1 + 1; ixStn2 < Stations.Count; ++ixStn2)
            {
                Station station2 = Stations[ixStn2];
                nNumModules1 = station2.GetModuleCount();
                for (int ixMod2 = 0; ixMod2 < nNumModules1; ++ixMod2)
                {
                    Module module2 = station2.GetModule(ixMod2);
                    if (module2 == null)
                    {
                        Program.Bug();
                        return;
                    }
                    if (module2.TransferDisabled)
                        continue;
                    for (int ixSym2 = 0; ixSym2 < module2.Symbols.Count; ++ixSym2)
                    {
                        Symbol baseSymbol2 = module2.Symbols[ixSym2];
                        if (!baseSymbol2.IsBaseSymbol)
                            continue;
                        // Also ignore symbols with different types
                        if (baseSymbol1.Type != baseSymbol2.Type)
                            continue;
                        string sSlaveAdds = bMaster ? baseSymbol2.MasterAddress : baseSymbol2.SlaveAddress;
                        if (string.IsNullOrEmpty(sSlaveAdds))
                            continue;
                        // Ignore absolute base addresses
                        if (Int32.TryParse(sSlaveAdds, out int nTemp2))
                            continue;
                        sSlaveAdds = sSlaveAdds.Replace(" ", "");
                        if (string.Compare(sAddress, sSlaveAdds) == 0)
                        {
                            ConflictingBaseAddress(bMaster, station1, module1, baseSymbol1,
                                           station2, module2, baseSymbol2, messages);
                        }
                    } // next Symbol
                } // next module
            } // next station
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to log an erorr message that a two symbols have the base
        /// dynamic address (e.g. both "1000 + 0").
        /// </summary>
        /// <param name="station1">Level 1 station where base symbol ref 1 resides</param>
        /// <param name="module1">Module owning symbol</param>
        /// <param name="symbol1">Base symbol ref 1</param>
        /// <param name="station2">Level 1 station where base symbol ref 2 resides</param>
        /// <param name="module2">Module owning symbol</param>
        /// <param name="symbol2">Base symbol ref 2</param>
        /// <param name="messages">Error messages</param>
        //-------------------------------------------------------------------
        protected void ConflictingBaseAddress(
            bool bMaster,
            Station station1, Module module1, Symbol symbol1,
            Station station2, Module module2, Symbol symbol2, MessageList messages)
        {
            // Build error info with Symbol used by master
            string sBase = bMaster ? getString("N040", "Conflicting Manager base addresses") : getString("N041", "Conflicting RIO base addresses");
            string sAddress1 = bMaster ? symbol1.MasterAddress : symbol1.SlaveAddress;
            string sAddress2 = bMaster ? symbol2.MasterAddress : symbol2.SlaveAddress;
            string s1 = string.Format("{0}, {1}, {2} {3}", station1.StationName,
                GetSlotDesc(module1), symbol1.Type, sAddress1);
            string s2 = string.Format("{0}, {1}, {2} {3}", station2.StationName,
                GetSlotDesc(module2), symbol2.Type, sAddress2);
            string s3 = string.Format("{0}: {1} : {2}", sBase, sAddress1, s2);
            ErrorInfo errInfo1 = new ErrorInfo(station1, module1, symbol1);
            messages.AddMessage("ER_0019", s1, errInfo1, s3, MessageContext.User);

            // A second message is logged only when the two descriptions differ.
            if (s1 != s2) // ie different station, modile or symbol
            {
                string s4 = string.Format("{0}: {1} : {2}", sBase, sAddress2, s1);

                // Second error message to module 2
                ErrorInfo errInfo2 = new ErrorInfo(station2, module2, symbol2);
                messages.AddMessage("ER_0019", s2, errInfo2, s4, MessageContext.User);
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to get a human readable description of the slot number of a module
        /// </summary>
        /// <param name="module">Module in station</param>
        /// <returns>String describing a module</returns>
        //-------------------------------------------------------------------
        public string GetSlotDesc(Module module)
        {
            if (module == null)
                return ("");
            // Arrays have no slot, so they are shown by their localized name.
            if (module.SlotNumber == -1) // Special DTA module
                return sDataTransferArray;
            return string.Format("{0} {1}", sSlot, module.SlotNumber);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to log an error message regarding overlap of address ranges of
        /// a given symbol with another symbol's address range in the same project.
        /// </summary>
        /// <param name="station1"></param>
        /// <param name="module1"></param>
        /// <param name="baseSymbol1"></param>
        /// <param name="messages"></param>
        //-------------------------------------------------------------------
        protected void AddressOverlap2(bool bMaster,
            Station station1, Module module1, Symbol baseSymbol1,
            Station station2, Module module2, Symbol baseSymbol2, MessageList messages)
        {
            // Build error info
            string sAddress1 = bMaster ? baseSymbol1.MasterAddress : baseSymbol1.SlaveAddress;
            string sAddress2 = bMaster ? baseSymbol2.MasterAddress : baseSymbol2.SlaveAddress;
            string s3 = GetSlotDesc(module1);
            string s4 = GetSlotDesc(module2);

            ErrorInfo errInfo1 = new ErrorInfo(station1, module1, baseSymbol1);
            ErrorInfo errInfo2 = new ErrorInfo(station2, module2, baseSymbol2);

            // Build first part of messages
            messageBuilder.Length = 0;
            messageBuilder.AppendFormat("{0}, {1}, {2} {3}[{4}]", station1.StationName, s3,
                baseSymbol1.Type, sAddress1, baseSymbol1.NumberOfMedia);
            string s1 = messageBuilder.ToString();

            messageBuilder.Length = 0;
            messageBuilder.AppendFormat("{0}, {1}, {2} {3}[{4}]", station2.StationName, s4,
                baseSymbol2.Type, sAddress2, baseSymbol2.NumberOfMedia);
            string s2 = messageBuilder.ToString();

            // Build message strings
            string sBuf1 = bMaster ? getString("N010", "Manager addresses overlap") : getString("N011", "RIO addresses overlap");
            string s5 = string.Format("{0}: {1}", sBuf1, s2);
            string s6 = string.Format("{0}: {1}", sBuf1, s1);

            // Log messages
            string sError = bMaster ? "ER_0002" : "ER_0003";
            messages.AddMessage(sError, s1, errInfo1, s5, MessageContext.User);
            messages.AddMessage(sError, s2, errInfo2, s6, MessageContext.User);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to check if the stations in the network have their
        /// flags and or register ranges in overlap with
        /// addresses used by dynamic addressing at network build time
        /// </summary>
        /// <param name="messages">Message list</param>
        //-------------------------------------------------------------------
        private void CheckMasterDynamicAddressCollisions(MessageList messages)
        {
            // Without a readable manager .5hw file there are no ranges to check, and the check is
            // skipped.
            if (!ReadDynamicAddressRanges(HWPath, out int firstRegister,
                        out int lastRegister, out int firstFlag, out int lastFlag,
                        out int firstVFlag, out int lastVFlag))
            {
                return;
            }

            foreach (Station station1 in Stations)
            {
                // Read the dynamic address ranges used by the RIO's network PGU program (if built!)
                bool bHasDynamicAddresses = false;
                int rioFirstRegister = -1;
                int rioLastRegister = -1;
                int rioFirstFlag = -1;
                int rioLastFlag = -1;
                int rioFirstVFlag = -1;
                int rioLastVFlag = -1;
                // A RIO's own dynamic ranges are only known when it has a program whose .5hw file
                // can be read.
                if (station1.HasProgram)
                {
                    string sRioHwPath = Path.ChangeExtension(station1.FilePath, ".5hw");
                    if (ReadDynamicAddressRanges(sRioHwPath, out rioFirstRegister,
                        out rioLastRegister, out rioFirstFlag, out rioLastFlag,
                        out rioFirstVFlag, out rioLastVFlag))
                    {
                        if (rioFirstRegister >= 0)
                            bHasDynamicAddresses = true;
                    }
                }
                int numModules = station1.GetModuleCount();
                for (int ixMod = 0; ixMod < numModules; ++ixMod)
                {
                    Module module = station1.GetModule(ixMod);
                    if (module == null)
                    {
                        Program.Bug();
                        return;
                    }
                    if (module.TransferDisabled)
                        continue;

                    // Check that no register or flag addresses overlap dynamic addresses used by the Master
                    foreach (Symbol symbol1 in module.Symbols)
                    {
                        if (symbol1.IsBaseSymbol == false)
                            continue;
                        if (Int32.TryParse(symbol1.MasterAddress, out int nAddress1))
                        {
                            int nAddress1B = nAddress1 + symbol1.NumberOfMedia - 1;
                            string sMsg = null;
                            string sSrc;
                            if (symbol1.Type == "R")
                            {
                                if (isOverlapped(firstRegister, lastRegister, nAddress1, nAddress1B))
                                {
                                    sSrc = getString("N012", "Register address overlaps Manager's dynamic address range (R {0}..{1}), see {2} Build Options");
                                    sMsg = string.Format(sSrc,
                                        firstRegister, lastRegister, NetworkName);
                                    DynRangeError(station1, module, symbol1, sMsg, messages);
                                    // Only the first dynamic-range error in each module is
                                    // reported.
                                    break;
                                }
                            }
                            else if (symbol1.Type == "F")
                            {
                                if (isOverlapped(firstFlag, lastFlag, nAddress1, nAddress1B))
                                {
                                    sSrc = getString("N013", "Flag address overlaps Manager's dynamic address range (F {0}..{1}), see {2} Build Options");
                                    sMsg = string.Format(sSrc,
                                        firstFlag, lastFlag, NetworkName);
                                    DynRangeError(station1, module, symbol1, sMsg, messages);
                                    break;
                                }
                                else if (isOverlapped(firstVFlag, lastVFlag, nAddress1, nAddress1B))
                                {
                                    sSrc = getString("N014", "Flag address overlaps Manager's Volatile Flag dynamic address range (F VOL {0}..{1}), see {2} Build Options");
                                    sMsg = string.Format(sSrc,
                                        firstVFlag, lastVFlag, NetworkName);
                                    DynRangeError(station1, module, symbol1, sMsg, messages);
                                    break;
                                }
                            }
                        }
                    } // Next symbol

                    // Check that no register or flag addresses overlap the RIO's dynamic address ranges(!)
                    if (bHasDynamicAddresses)
                    {
                        foreach (Symbol symbol1 in module.Symbols)
                        {
                            if (symbol1.IsBaseSymbol == false)
                                continue;
                            if (Int32.TryParse(symbol1.SlaveAddress, out int nAddress1))
                            {
                                int nAddress1B = nAddress1 + symbol1.NumberOfMedia - 1;
                                string sMsg = null, sSrc;
                                if (symbol1.Type == "R")
                                {
                                    if (isOverlapped(rioFirstRegister, rioLastRegister, nAddress1, nAddress1B))
                                    {
                                        sSrc = getString("N015", "Register address overlaps RIO's dynamic address range (R {0}..{1}), see {2} Build Options");
                                        sMsg = string.Format(sSrc,
                                            rioFirstRegister, rioLastRegister, station1.StationName);
                                        DynRangeError(station1, module, symbol1, sMsg, messages);
                                        break;
                                    }
                                }
                                else if (symbol1.Type == "F")
                                {
                                    if (isOverlapped(rioFirstFlag, rioLastFlag, nAddress1, nAddress1B))
                                    {
                                        sSrc = getString("N016", "Flag address overlaps RIO's dynamic address range (F {0}..{1}), see {2} Build Options");
                                        sMsg = string.Format(sSrc,
                                            rioFirstFlag, rioLastFlag, station1.StationName);
                                        DynRangeError(station1, module, symbol1, sMsg, messages);
                                        break;
                                    }
                                    else if (isOverlapped(rioFirstVFlag, rioLastVFlag, nAddress1, nAddress1B))
                                    {
                                        sSrc = getString("N017", "Flag address overlaps RIO's Volatile Flag dynamic address range (F VOL {0}..{1}), see {2} Build Options");
                                        sMsg = string.Format(sSrc,
                                            rioFirstVFlag, rioLastVFlag, station1.StationName);
                                        DynRangeError(station1, module, symbol1, sMsg, messages);
                                        break;
                                    }
                                }
                            }
                        } // Next symbol
                    }
                } // Next module
            } // Next station
        }
        protected void DynRangeError(Station station, Module module, Symbol symbol, 
                                    string sMsg, MessageList messages)
        {
            string s1 = string.Format("{0}, {1}", station.StationName, GetSlotDesc(module));
            ErrorInfo errInfo = new ErrorInfo(station, module, symbol);
            messages.AddMessage("ER_0006", s1, errInfo, sMsg, MessageContext.User);
        }
		
		
		// Checks syntax of an address expression (e.g Pointval+1)
		public bool CheckExpression(string s)
        {
            // Create scanner and expeval if required
            if (m_scanner == null)
            {
                m_scanner = new Scanner();
                m_expEval = new ExpressionEvaluator();
            }

            m_scanner.StartStringScan(s);
            int num;
            DataType type;
            DataUnits unit;
            bool bSucceed;
            BuildError error = m_expEval.Evaluate(m_scanner, null,
                ExpressionEvaluator.ControlFlag.rightSide, out num, out type, out unit, out bSucceed);
            if (error != BuildError.noErrors)
                return false;

            // Reject other data units
            if (unit != DataUnits.bit && unit != DataUnits.bit)
                return false;

            // There should be nothing left in expression
            if (m_scanner.NextToken() != ScannerToken.tokend)
                return false;
            if (num < 0 || num > 65535)
                return false;
            return true;
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to validate all of the user defined symbols in this network
        /// project.
        /// </summary>
        /// <param name="messages"></param>
        //-------------------------------------------------------------------
        protected void CheckMasterSymbols(MessageList messages)
        {
            for (int ixStn1 = 0; ixStn1 < Stations.Count; ++ixStn1)
            {
                Station station1 = Stations[ixStn1];
                int numModules = station1.GetModuleCount();
                for (int ixMod1 = 0; ixMod1 < numModules; ++ixMod1)
                {
                    Module module1 = station1.GetModule(ixMod1);
                    if (module1 == null)
                    {
                        Program.Bug();
                        return;
                    }

                    // Do not check symbols on excluded modules
                    if (module1.TransferDisabled)
                        continue;

                    for (int ixSym1 = 0; ixSym1 < module1.Symbols.Count; ++ixSym1)
                    {
                        Symbol symbol1 = module1.Symbols[ixSym1];

                        // Base symbols have fixed names, we are only concerned with
                        // detecting incorrect address syntax, which shouldnt typically
                        // be present, due to editing widget syntax enforcement, but
                        // may be present in files edited with Notepad etc.
                        if (symbol1.IsBaseSymbol == true)
                        {
                            if (string.IsNullOrEmpty(symbol1.MasterAddress))
                                continue; // user didnt define register or flags

                            // can be "3840" or "640 + 20" etc
                            bool bValid = false;
                            // A leading digit is first tried as a plain number. "640 + 20" fails
                            // that test and is then parsed as an expression.
                            if (Char.IsDigit(symbol1.MasterAddress[0]))
                                bValid = Int32.TryParse(symbol1.MasterAddress, out int nAddr);
                            if (!bValid)
                                bValid = CheckExpression(symbol1.MasterAddress);
                            if (!bValid)
                            {
                                ErrorInfo errInfoMaster = new ErrorInfo(station1, module1, symbol1);
                                string s1 = string.Format("{0}, {1}", station1.StationName,
                                    GetSlotDesc(module1));
                                string localizedValidAddress = getString("N018", "Invalid Manager base address");
                                string s2 = string.Format("{0}: {1}",
                                    localizedValidAddress,
                                    symbol1.MasterAddress);
                                messages.AddMessage("ER_0014", s1, errInfoMaster, s2, MessageContext.User);
                            }
                            continue;
                        }


                        if (string.IsNullOrEmpty(symbol1.MasterName))
                            continue;
                        // Master manager is always built, to check command modules regardless
                        string sInvalid = CheckSymbolValid(symbol1.MasterName);
                        if (sInvalid != null)
                        {
                            bMasterSymbolInvalid = true;
                            ErrorInfo errInfoMaster = new ErrorInfo(station1, module1, symbol1);
                            string s1 = string.Format("{0}, {1}", station1.StationName,
                                GetSlotDesc(module1));
                            string localizedInvalidSymbol = getString("N019", "Invalid Manager symbol name");
                            string s2 = string.Format("{0}, {1} : {2}",
                               localizedInvalidSymbol,
                               sInvalid, symbol1.MasterName);
                            messages.AddMessage("ER_0004", s1, errInfoMaster, s2, MessageContext.User);
                            continue;
                        }

                        // Check against other symbols in this module
                        for (int ixSym2 = ixSym1 + 1; ixSym2 < module1.Symbols.Count; ++ixSym2)
                        {
                            Symbol symbol2 = module1.Symbols[ixSym2];
                            // Skip: base masters, empty symbols or non-duplicate symbols
                            if (symbol2.IsBaseSymbol || 
                                (string.IsNullOrEmpty(symbol2.MasterName)) ||
                                (String.Compare(symbol1.MasterName, symbol2.MasterName, StringComparison.OrdinalIgnoreCase) != 0))
                            {
                                continue;
                            }

                            DuplicateSymbol(true, station1, module1, symbol1,
                                station1, module1, symbol2, messages);
                        }

                        // Check against other modules in this station
                        // (ixMod1+1 because we already did ixSym under 1st mod ref)
                        int nNumModules1 = station1.GetModuleCount();
                        for (int ixMod2 = ixMod1 + 1; ixMod2 < nNumModules1; ++ixMod2)
                        {
                            Module module2 = station1.GetModule(ixMod2);
                            if (module2 == null)
                            {
                                Program.Bug();
                                return;
                            }
                            if (module2.TransferDisabled)
                                continue;
                            for (int ixSym2 = 0; ixSym2 < module2.Symbols.Count; ++ixSym2)
                            {
                                Symbol symbol2 = module2.Symbols[ixSym2];
                                // Skip: base masters, empty symbols or non-duplicate symbols
                                if (symbol2.IsBaseSymbol ||
                                    (string.IsNullOrEmpty(symbol2.MasterName)) ||
                                    (String.Compare(symbol1.MasterName, symbol2.MasterName, StringComparison.OrdinalIgnoreCase) != 0))
                                {
                                    continue;
                                }

                                DuplicateSymbol(true, station1, module1, symbol1,
                                    station1, module2, symbol2, messages);
                            }
                        }

                        // Check for symbol name collisions in other stations
                        for (int ixStn2 = ixStn1 + 1; ixStn2 < Stations.Count; ++ixStn2)
                        {
                            Station station2 = Stations[ixStn2];
                            int nNumModules2 = station2.GetModuleCount();
                            for (int ixMod2 = 0; ixMod2 < nNumModules2; ++ixMod2)
                            {
                                Module module2 = station2.GetModule(ixMod2);
                                if (module2 == null)
                                {
                                    Program.Bug();
                                    return;
                                }
                                if (module2.TransferDisabled)
                                    continue;
                                for (int ixSym2 = 0; ixSym2 < module2.Symbols.Count; ++ixSym2)
                                {
                                    Symbol symbol2 = module2.Symbols[ixSym2];
                                    // Skip: base masters, empty symbols or non-duplicate symbols
                                    if (symbol2.IsBaseSymbol ||
                                        (string.IsNullOrEmpty(symbol2.MasterName)) ||
                                        (String.Compare(symbol1.MasterName, symbol2.MasterName, StringComparison.OrdinalIgnoreCase) != 0))
                                    {
                                        continue;
                                    }

                                    DuplicateSymbol(true, station1, module1, symbol1,
                                        station2, module2, symbol2, messages);
                                }
                            } // next module
                        } // next station
                    } // end for (Symbols)
                } // end for (Modules)
            } // end for (Stations)
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to log a duplicate symbol error.
        /// </summary>
        /// <param name="station1">IO network's station for 1st symbol</param>
        /// <param name="module1">Module in IO network containing 1st symbol</param>
        /// <param name="symbol1">1st symbol in error</param> 
        /// <param name="station2">IO network's station for 2nd symbol</param>
        /// <param name="module2">Module containing 2nd symbol</param>
        /// <param name="symbol2">2nd symbol in error</param>
        /// <param name="messages">Error message table</param>
        //-------------------------------------------------------------------
        protected void DuplicateSymbol(
            bool bMaster,
            Station station1, Module module1, Symbol symbol1,
            Station station2, Module module2, Symbol symbol2,
            MessageList messages)
        {
            string sName1 = bMaster ? symbol1.MasterName : symbol1.SlaveName;
            string sName2 = bMaster ? symbol2.MasterName : symbol2.SlaveName;

            // Only log first instance of the duplicated symbol, but do all
            // symbols as soon as we get a hit.
            bool bIsInList = false;
            // The first report for a name adds a message on the first symbol. Each further partner
            // adds a message only on its own symbol, so the first symbol is not flooded with
            // messages.
            if (duplicateSymbols == null)
                duplicateSymbols = new Hashtable();

            // Add the symbol name to the duplicate list
            if (!duplicateSymbols.ContainsKey(sName1))
            {
                duplicateSymbols.Add(sName1, null);
                bIsInList = true;
            }

            // The 1st message is logged once per symbol
            string localizedDuplicate = bMaster ? getString("N020", "Duplicate Manager symbol name") : getString("N021", "Duplicate RIO symbol name");
            string s1 = string.Format("{0}, {1}, {2} {3}",
                station1.StationName,
                GetSlotDesc(module1),
                symbol1.Type,
                bMaster ? symbol1.MasterAddress : symbol1.SlaveAddress);
            string s2 = string.Format("{0}, {1}, {2} {3}",
                station2.StationName,
                GetSlotDesc(module2),
                symbol2.Type,
                bMaster ? symbol2.MasterAddress : symbol2.SlaveAddress);
            if (bIsInList) // first sighting
            {
                // These we log only one per duplicate symbol
                string sBug1 = string.Format("{0}: {1} : {2}", localizedDuplicate, sName1, s2);
                ErrorInfo errInfo1 = new ErrorInfo(station1, module1, symbol1);
                messages.AddMessage("ER_0005", s1, errInfo1, sBug1, MessageContext.User);
            }

            // the 2nd message is logged for each duplicated symbol
            string sBug2 = string.Format("{0}: {1} : {2}", localizedDuplicate, sName2, s1);
            ErrorInfo errInfo2 = new ErrorInfo(station2, module2, symbol2);
            messages.AddMessage("ER_0005", s2, errInfo2, sBug2, MessageContext.User);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to check that all RIO IP addresses are valid and unique,
        /// and differ from the master's IP address.
        /// </summary>
        /// <param name="messages">Message list</param>
        //-------------------------------------------------------------------
        private void CheckIPAddresses(MessageList messages)
        {
            // Check Master IP address is OK
            string sMasterAddress = Utils.GetIPAddress(MasterPath);
            uint nMasterAddress = 0;
            Utils.StrToIPAdds(sMasterAddress, out nMasterAddress);

            // Time value used when the device configurator file is missing
            DateTime dt = DateTime.FromFileTime(0L);

            for (int ixStn = 0; ixStn < Stations.Count; ++ixStn)
            {
                Station stn = Stations[ixStn];

                if (stn.SaiaDevFileTime == dt) // time not set, so no read has occurred!
                {
                    ErrorInfo errInfo = new ErrorInfo(stn, null, null);
                    string localizedRioConfigMissing = getString("N022", "Missing RIO device file");
                    string s2 = localizedRioConfigMissing + ": " + Path.ChangeExtension(stn.FilePath, ".saiadev");
                    messages.AddMessage("ER_0010", stn.StationName, errInfo, s2, MessageContext.User);
                    continue; // no file, so ignore IP address error
                }

                if (!Utils.StrToIPAdds(stn.Address, out uint nStnAddress))
                {
                    string s1 = stn.StationName;
                    string localizedInvalidAddress = getString("N023", "Invalid or undefined IP address");
                    string s2 = localizedInvalidAddress + ": " + stn.Address;
                    ErrorInfo errInfo = new ErrorInfo(stn, null, null);
                    messages.AddMessage("ER_0007", s1, errInfo, s2, MessageContext.User);
                    continue; // no point in doing any other checking of this station
                }

                // Check for same IP as Master
                if (nMasterAddress != 0 && nStnAddress != 0
                    && nMasterAddress == nStnAddress)
                {
                    string s1 = stn.StationName;
                    string localizedInvalidStationAddress = getString("N024", "RIO IP address is same as Manager's IP address");
                    string s2 = localizedInvalidStationAddress + ": " + stn.Address;
                    ErrorInfo errInfo = new ErrorInfo(stn, null, null);
                    messages.AddMessage("ER_0016", s1, errInfo, s2, MessageContext.User);
                }

                for (int ixStn2 = ixStn + 1; ixStn2 < Stations.Count; ++ixStn2)
                {
                    Station stn2 = Stations[ixStn2];
                    if (!object.ReferenceEquals(stn, stn2) &&
                         Utils.StrToIPAdds(stn2.Address, out uint nStn2Address) &&
                        nStn2Address != 0 &&
                        (nStnAddress == nStn2Address))
                    {
                        string localizedDuplicateAddress = getString("N025", "Duplicate IP address");
                        string s1 = localizedDuplicateAddress + ": " + stn.Address;
                        ErrorInfo errInfo1 = new ErrorInfo(stn, null, null);
                        messages.AddMessage("ER_0008", stn.StationName, errInfo1, s1, MessageContext.User);

                        string s2 = localizedDuplicateAddress + ": " + stn2.Address;
                        ErrorInfo errInfo2 = new ErrorInfo(stn2, null, null);
                        messages.AddMessage("ER_0008", stn2.StationName, errInfo2, s2, MessageContext.User);
                    }
                } // next stn2
            } // next stn1
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to validate RIO symbol information. Validate the symbols 
        /// belonging to all modules, in all stations.
        /// </summary>
        /// <param name="messages"></param>
        //-------------------------------------------------------------------
        protected void CheckSlaveSymbols(MessageList messages)
        {
            for (int ixStn1 = 0; ixStn1 < Stations.Count; ++ixStn1)
            {
                Station station1 = Stations[ixStn1];
                if (station1.HasProgram == false)
                    continue;
                int numModules = station1.GetModuleCount();
                for (int ixMod1 = 0; ixMod1 < numModules; ++ixMod1)
                {
                    Module module1 = station1.GetModule(ixMod1);
                    if (module1 == null)
                        return;

                    if (module1.TransferDisabled)
                        continue;

                    for (int ixSym1 = 0; ixSym1 < module1.Symbols.Count; ++ixSym1)
                    {
                        Symbol symbol1 = module1.Symbols[ixSym1];
                        // Base Symbol names are fixed, we only care about syntax!
                        if (symbol1.IsBaseSymbol == true)
                        {
                            // Only data transfer arrays support synbolic base addresses
                            if (IsDataTransferID(module1.ModuleID)
                                && !string.IsNullOrEmpty(symbol1.SlaveAddress))
                            {
                                // can be "3840" or "640 + 20" etc
                                bool bValid = false;
                                if (Char.IsDigit(symbol1.SlaveAddress[0]))
                                    bValid = Int32.TryParse(symbol1.SlaveAddress, out int nAddr);
                                if (!bValid)
                                    bValid = CheckExpression(symbol1.SlaveAddress);
                                if (!bValid)
                                {
                                    ErrorInfo errInfoMaster = new ErrorInfo(station1, module1, symbol1);
                                    string s1 = string.Format("{0}, {1}", station1.StationName,
                                        GetSlotDesc(module1));
                                    string localizedValidAddress = getString("N026", "Invalid RIO base address");
                                    string s2 = localizedValidAddress + ": " + symbol1.SlaveAddress;
                                    messages.AddMessage("ER_0014", s1, errInfoMaster, s2, MessageContext.User);
                                }
                            }
                            continue;
                        }
                        if (string.IsNullOrEmpty(symbol1.SlaveName))
                            continue;
                        string sInvalid = CheckSymbolValid(symbol1.SlaveName);
                        if (sInvalid != null)
                        {
                            bSlaveSymbolInvalid = true;
                            string localizedInvalidAddress = getString("N027", "Invalid RIO symbol name");
                            string s1 = string.Format("{0}, {1} {2}", station1.StationName,
                              sSlot, module1.SlotNumber);
                            string s2 = string.Format("{0}, {1} : {2}",
                                localizedInvalidAddress,
                                sInvalid, symbol1.SlaveName);
                            ErrorInfo errInfo1 = new ErrorInfo(station1, module1, symbol1);
                            messages.AddMessage("ER_0004", s1, errInfo1, s2, MessageContext.User);
                            continue;
                        }

                        // Check against other symbols in this module
                        for (int ixSym2 = ixSym1 + 1; ixSym2 < module1.Symbols.Count; ++ixSym2)
                        {
                            Symbol symbol2 = module1.Symbols[ixSym2];
                            if (string.IsNullOrEmpty(symbol2.SlaveName))
                                continue;

                            // Only log duplicates
                            if (String.Compare(symbol1.SlaveName, symbol2.SlaveName, StringComparison.OrdinalIgnoreCase) != 0)
                                continue;
                            DuplicateSymbol(false, station1, module1, symbol1,
                                station1, module1, symbol2, messages);
                        }

                        // Check against other modules in this station
                        // (ixMod1+1 because we already did ixSym under 1st mod ref)
                        int nNumModules1 = station1.GetModuleCount();
                        for (int ixMod2 = ixMod1 + 1; ixMod2 < nNumModules1; ++ixMod2)
                        {
                            Module module2 = station1.GetModule(ixMod2);
                            if (module2 == null)
                            {
                                Program.Bug();
                                return;
                            }
                            if (module2.TransferDisabled)
                                continue;
                            for (int ixSym2 = 0; ixSym2 < module2.Symbols.Count; ++ixSym2)
                            {
                                Symbol symbol2 = module2.Symbols[ixSym2];
                                if (string.IsNullOrEmpty(symbol2.SlaveName))
                                    continue;

                                // Only log duplicates
                                if (String.Compare(symbol1.SlaveName, symbol2.SlaveName, StringComparison.OrdinalIgnoreCase) != 0)
                                    continue;
                                DuplicateSymbol(false, station1, module1, symbol1,
                                    station1, module2, symbol2, messages);
                            }
                        }
                    } // end for (Symbols)
                } // end for (Modules)
            } // end for (Stations)
        } // end for (ValidateSlaveSymbols)

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to check if a given symbol has valid syntax.
        /// </summary>
        /// <param name="sSymbolName">Symbol to check</param>
        /// <returns>null if valid, else short string describing syntax convention</returns>
        //-------------------------------------------------------------------
        public string CheckSymbolValid(string sSymbolName)
        {
            // 0 means the name is valid. Any other code is turned into a short localized reason.
            int nStat = Sasm52.PcdIsSymbolValid(sSymbolName, true);
            if (nStat == 0)
                return (null);
            string s;
            switch ((Sasm52.SYMVALID)nStat)
            {
                case Sasm52.SYMVALID.SYMVALID_FieldNotSymbol:
                    s = getString("N028", "first character must be a letter");
                    break;
                case Sasm52.SYMVALID.SYMVALID_BadCharInSymbol:
                    s = getString("N029", "contains invalid characters");
                    break;
                case Sasm52.SYMVALID.SYMVALID_ReservedWord:
                    s = getString("N030", "reserved word");
                    break;
                case Sasm52.SYMVALID.SYMVALID_SymbolTooLong:
                    s = getString("N031", "too long (max. 80 characters)");
                    break;
                case Sasm52.SYMVALID.SYMVALID_SymbolIsEmpty:
                    s = getString("N032", "too short (min. 2 characters)");
                    break;
                default:
                    s = getString("N033", "unknown error");
                    break;

            }
            return (s);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to check that all stations in a network have unique IDs.
        /// </summary>
        /// <param name="messages"></param>
        //-------------------------------------------------------------------
        protected void CheckForDuplicateIDs(MessageList messages)
        {
            for (int ixStn = 0; ixStn < Stations.Count; ++ixStn)
            {
                Station stn = Stations[ixStn];
                // Both loops run over all stations, so each duplicate pair is visited in both
                // orders.
                for (int jxStn2 = 0; jxStn2 < Stations.Count; ++jxStn2)
                {
                    if (ixStn == jxStn2)
                        continue;
                    Station stn2 = Stations[jxStn2];
                    if (stn.StationID == stn2.StationID)
                    {
                        string localizedDuplicateID = getString("N034", "Duplicate RIO IDs");
                        string s1 = string.Format("{0}: {1}, ID={2}",
                            localizedDuplicateID, stn2.StationName, stn2.StationID);
                        ErrorInfo errInfo = new ErrorInfo(stn, null, null);
                        messages.AddMessage("ER_0009", stn.StationName,
                            errInfo, s1, MessageContext.User);

                        string s2 = string.Format("{0}: {1}, ID={2}",
                            localizedDuplicateID, stn.StationName, stn.StationID);
                        ErrorInfo errInfo2 = new ErrorInfo(stn2, null, null);
                        messages.AddMessage("ER_0009", stn2.StationName,
                            errInfo2, s2, MessageContext.User);

                    }
                }
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to read the Master .saia5pc file device configurator file, to save
        /// the masters Symbols. The Master file is not part of a RIO station.
        /// </summary>
        //-------------------------------------------------------------------
        public bool ReadMasterConfiguratorFile()
        {
            if (MasterStation == null)
            {
                MasterStation = new Station();
                MasterStation.FilePath = this.MasterPath;
            }

            bool bNet = bCreateDefaultSymbolNames;
            bCreateDefaultSymbolNames = false;
            bool bChanged = false;
            ReadDeviceConfiguratorFile(MasterStation, false, ref bChanged);
            bCreateDefaultSymbolNames = bNet;
            MasterStation.StationName = Path.GetFileNameWithoutExtension(MasterStation.FilePath);
            return bChanged;
        }

        /// <summary>
        /// Called to read the Device Configurator files for all  RIO stations.
        /// </summary>
        /// <returns></returns>
        private bool ReadDeviceConfiguratorFiles(out bool bChanged)
        {
            bChanged = false;

            // Do the master 'PCD device configurator file .saia5pc' too
            ReadMasterConfiguratorFile();

            foreach (Station stn in Stations)
            {
                bool bStnChanged;
                // Keeps the UI responsive while many device files are parsed.
                Application.DoEvents();
                bStnChanged = false;
                ReadDeviceConfiguratorFile(stn, false, ref bStnChanged);
                if (bStnChanged)
                {
                    bChanged = true;
                    ForceRebuild(stn.FilePath);
                }
            }
            if (bChanged)
                ForceRebuild(MasterPath);
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        ///  Called to read the saiadev file for a station, to load its symbols
        /// </summary>
        /// <param name="stn">Station to read</param>
        /// <param name="bUpdate">True if updating the file (assumed always in
        /// this app).</param>
        //-------------------------------------------------------------------
        public bool ReadDeviceConfiguratorFile(Station stn, bool bUpdate,
                                               ref bool bChanged)
        {
            bChanged = false;
            string sPath = Path.ChangeExtension(stn.FilePath, ".saiadev");

            if (!File.Exists(sPath))
            {
                stn.SaiaDevFileTime = DateTime.FromFileTime(0L);
                string localizedDeviceConfiguratorMissing = getString("N035", "Missing Device Configurator file");
                string localizedStationConfigurationWarning = string.Format(
                      "{0}:\n{1}",
                      localizedDeviceConfiguratorMissing,
                      sPath);
                // Headless commands (/validate) run before Program.MainForm exists: the error goes to
                // the Project Manager's output.
                if (Program.MainForm == null)
                    LanverexLib.SPGDisplayMessage(localizedStationConfigurationWarning + "\n", Interop.Pm.PMMESSAGE.PMMESSAGE_ERROR);
                else
                    Program.MainForm.Error(localizedStationConfigurationWarning);
                return (false);
            }

            DateTime dt = File.GetLastWriteTime(sPath);
            // An unchanged file is skipped. Files older than version 2 are always read again.
            if (dt == stn.SaiaDevFileTime && FileVersion >= 2)
                return true; // no change since file was last read
            stn.SaiaDevFileTime = dt;

            // Read symbols from Saia .saiadev file
            string sName = Utils.GetSymbolFromName(stn.StationName);
            string sDeviceType;
            List<Module> slaveModules;
            if (!ReadSlaveModules(sPath, out slaveModules, out sDeviceType))
            {
                string localizedSR1 = getString("N036", "Failed to read RIO symbols from file");
                string localizedStationConfigurationReadError = string.Format(
                      "{0}:\n{1}", localizedSR1, sPath);
                Program.Bug(localizedStationConfigurationReadError);
                return (false);
            }

            // Get the hardware type description
            stn.DeviceType = sDeviceType;

            // Remove stale Modules (those modules no longer in the
            // slaveModules list we just read)
            List<Module> missingModules = null; // modules only in project
            foreach (Module module1 in stn.Modules)
            {
                // Modules without an ID cannot be matched and are kept.
                if (string.IsNullOrEmpty(module1.ModuleID))
                    continue;
                Module module2 = FindModuleID(slaveModules, module1.ModuleID);
                if (module2 == null)
                {
                    // Module doesnt exist in configurator file
                    if (missingModules == null)
                        missingModules = new List<Module>();
                    missingModules.Add(module1);
                    continue;
                }
                if (module1.SlotNumber != module2.SlotNumber)
                    bChanged = true;
            }

            // Delete the modules no longer in the configurator file
            if (missingModules != null)
            {
                foreach (Module module in missingModules)
                {
                    stn.Modules.Remove(module);
                }
                bChanged = true;
            }

            // Address pools are taken before new modules are added, so their addresses follow
            // everything already in use.
            GetMasterAddressInfo("R", out int firstRegAddress, out int nextRegAddress, out int numberOfRegMedia);
            GetMasterAddressInfo("F", out int firstFlagAddress, out int nextFlagAddress, out int numberOfFlagMedia);

            // Add modules that are in the .saiadev file but not in the Network's module list
            foreach (Module module2 in slaveModules)
            {
                Module module1 = FindModuleID(stn.Modules, module2.ModuleID);
                if (module1 == null)
                {
                    AddNewModule(stn, module2, ref nextRegAddress, ref nextFlagAddress);
                    bChanged = true;
                }
                else // module matches between .saiario file and .saiadev file
                {
                    string sOldOffset = null, sNewOffset = null;
                    bool bRenamedModule = module1.SlotNumber != module2.SlotNumber;
                    if (bRenamedModule)
                    {
                        // After a slot move, "RIO.Stn.Slot1." becomes "RIO.Stn.Slot3." in names
                        // and in symbolic addresses.
                        sOldOffset = string.Format("RIO.{0}.Slot{1}.", sName, module1.SlotNumber);
                        sNewOffset = string.Format("RIO.{0}.Slot{1}.", sName, module2.SlotNumber);
                        bChanged = true;
                        module1.SlotNumber = module2.SlotNumber;
                    }

                    bool bModWasChanged = false;
                    // Any difference in the number, kind, size, type or mode of the ranges means
                    // the stored symbols cannot be matched by index. In that case the module is
                    // rebuilt from the file.
                    if (module1.Symbols.Count != module2.Symbols.Count)
                    {
                        bModWasChanged = true;
                    }
                    else // Check deeper for matching symbols
                    {
                        for (int ii = 0; ii < module1.Symbols.Count; ++ii)
                        {
                            Symbol symbol1 = module1.Symbols[ii];
                            Symbol symbol2 = module2.Symbols[ii];
                            if (symbol1.IsBaseSymbol != symbol2.IsBaseSymbol)
                            {
                                bModWasChanged = true;
                                break;
                            }
                            if (symbol1.IsBaseSymbol)
                            {
                                if (symbol1.NumberOfMedia != symbol2.NumberOfMedia)
                                {
                                    bModWasChanged = true;
                                    break;
                                }
                                if (symbol1.Type != symbol2.Type)
                                {
                                    bModWasChanged = true;
                                    break;
                                }
                                if (symbol1.Mode != symbol2.Mode)
                                {
                                    bModWasChanged = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (bModWasChanged)
                    {
                        // Replace the module with the new definition
                        DeleteModule(stn, module1);
                        AddNewModule(stn, module2, ref nextRegAddress, ref nextFlagAddress);
                        bChanged = true;
                        // Moves on to the next .saiadev module, so any modules after this one
                        // are still processed in this call.
                        continue;
                    }
					
					// Special cases
					// The B-160 & B-100 modules have undefined extra symbols in their .saiadev files
					// which if copied directly to the .saiario files would cause trouble when used
					// with a differently configured symbol, e.g if you configure 1 channel output
					// then SlaveComment will contain "not used", which upon reading back with
					// another definition, would not relate to the new symbol configuration.
					//
					// These symbols are filtered here for the two RIO I/O modules only - they are the only ones
					// that have user definable symbol assignment.

					bool bB100 = module1.ModuleDesc.StartsWith("PCD3.B100");
					bool bB160 = module1.ModuleDesc.StartsWith("PCD3.B160");
					
                    // The counts match here, so symbols are paired by index.
                    for (int ii = 0; ii < module1.Symbols.Count; ++ii)
                    {
                        Symbol symbol1 = module1.Symbols[ii];
                        Symbol symbol2 = module2.Symbols[ii];
                        // The device configurator marks unused channels with "not used" in the
                        // comment.
                        bool bNowNotUsed = symbol2.SlaveComment.Contains("not used");
                        if (bB100 || bB160)
                        {
                            if (symbol1.bNotUsed != bNowNotUsed)
                            {
                                if (symbol2.SlaveName.Length != 0)
                                    symbol1.MasterName = GetMasterSymbolName(symbol2, sName);
                                symbol1.MasterComment = symbol2.SlaveComment;
                            }
                        }
                        symbol1.SlaveAddress = symbol2.SlaveAddress;
                        symbol1.SlaveComment = symbol2.SlaveComment;
                        symbol1.bNotUsed = bNowNotUsed;
                        if (bNowNotUsed)
                        {
                            symbol1.MasterTagNames = string.Empty;
                            symbol1.SlaveTagNames = string.Empty;
                            symbol1.MasterName = string.Empty;
                            symbol1.SlaveName = string.Empty;
                            symbol1.MasterComment = sNotUsed;
                            symbol1.SlaveComment = sNotUsed;
                        }
                        else // not Not Used
                        {
                            symbol1.SlaveName = symbol2.SlaveName;
                            symbol1.SlaveTagNames = symbol2.SlaveTagNames;
                        }
                        if (bRenamedModule)
                        {
                            if (symbol1.IsBaseSymbol)
                                symbol1.MasterName = GetMasterSymbolName(symbol2, sName);
                            else // update symbol names since module number changed
                            {
                                if (symbol1.MasterName.StartsWith(sOldOffset))
                                    symbol1.MasterName = symbol1.MasterName.Replace(sOldOffset, sNewOffset);
                                if (symbol1.MasterAddress.StartsWith("S." + sOldOffset))
                                    symbol1.MasterAddress = symbol1.MasterAddress.Replace("S." + sOldOffset, "S." + sNewOffset);
                            }
                        }
                    }
                }
            }
            // Sort by slot number: this assures that station modules & symbols appear
            // in same order in network explorer and network configurator
            if (bChanged)
                stn.Modules.Sort(new SlotNumberComparer());

            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to handle when a new module is found in the slaveModules
        /// list which is not yet in the station.
        /// </summary>
        /// <param name="stn"></param>
        /// <param name="module"></param>
        /// <param name="nextRegisterAddress"></param>
        /// <param name="nextFlagAddress"></param>
        //-------------------------------------------------------------------
        protected void AddNewModule(Station stn, Module module, ref int nextRegisterAddress, ref int nextFlagAddress)
        {
            string sRioName = Utils.GetSymbolFromName(stn.StationName);
            string sMasterSymbol = null;
            int media = 0;
            foreach (Symbol symbol in module.Symbols)
			{
                symbol.bNotUsed = symbol.SlaveComment.Contains("not used");
                if (bCreateDefaultSymbolNames || symbol.IsBaseSymbol)
                {
                    if (!symbol.bNotUsed)
                        symbol.MasterName = GetMasterSymbolName(symbol, sRioName);
                    symbol.MasterComment = symbol.SlaveComment;
                    if (symbol.IsBaseSymbol)
                    {
                        media = 0;
                        sMasterSymbol = symbol.MasterName;
                        // The tags mark base symbols so they can be told apart in the symbol
                        // editor.
                        symbol.MasterTagNames = "S_RIO,S_RIOBASE";
                    }
                    else
                    {
                        if ((symbol.SlaveTagNames.Length == 0) || (symbol.SlaveTagNames == "S_IO"))
                            symbol.MasterTagNames = "S_RIO";
                        else
                            symbol.MasterTagNames = symbol.SlaveTagNames;
                    }
                }
                else
                {
                    symbol.MasterName = "";
                    symbol.MasterComment = "";
                    symbol.MasterTagNames = "";
                }

                // Assign master addresses for the new module
                if (bMasterUsesAbsAddressing)
				{
                    // A base symbol takes the current free address without advancing the counter,
                    // so it shares its address with its first media symbol.
                    int nAddress = symbol.Type == "R"
                        ? nextRegisterAddress
                        : nextFlagAddress;
					symbol.MasterAddress = nAddress.ToString();
				}
                else if (!symbol.IsBaseSymbol)
				{
					symbol.MasterAddress = string.Format("{0} + {1}", sMasterSymbol, media);
					++media;
				}

                if (symbol.IsBaseSymbol)
                {
                    // A new module starts outside any exchange. AssignDataTransferIDs() gives it
                    // an ID later.
                    symbol.TransferID = 0; // Not assigned to transfer area
                    symbol.TransferRate = 100;
                }
                else if (bMasterUsesAbsAddressing)
                {
                    if (symbol.Type == "R")
                        ++nextRegisterAddress;
                    else
                        ++nextFlagAddress;
                }
			}
            AddModule(stn, module);

        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to get a masterName for a given slave symbol. The slave 
        /// symbol fields are translated to the equivalent names in the master.
        /// E.g. S.IO.Slot0.DigitalInput becomes RIO.NN_00.Slot0.DigitalInput, etc...
        /// </summary>
        /// <param name="symbol">Symbol to transmogrify</param>
        /// <param name="sRioNameSymbol">Name of rio to insert into master name string</param>
        /// <returns></returns>
        //-------------------------------------------------------------------
        protected string GetMasterSymbolName(Symbol symbol, string sRioNameSymbol)
        {
            string name = null;
            if (!string.IsNullOrEmpty(symbol.SlaveName))
            {
                int startIx = 0; // 0 for RIO modules, 'IO.' length for EH I/O modules
                if (symbol.SlaveName.StartsWith("IO."))
                    startIx = 3;
                else if (symbol.SlaveName.StartsWith("S.IO."))
                    startIx = 5;
                name = symbol.SlaveName.Substring(startIx);
            }
            else
            {
                if (string.IsNullOrEmpty(symbol.MasterName))
                    return ("");
                // Check its not an existing RIO name in a different slot!
                int ix = symbol.MasterName.IndexOf(".Slot");
                if (ix < 0)
                    return ("");
                ix = symbol.MasterName.IndexOf('.', ix + 1);
                if (ix <= 0)
                    return ("");
                name = symbol.MasterName.Substring(ix + 1);
            }

            // Add a "0" leader if user change master name to "IN" etc
            if (name.Length > 1)
            {
                char ch = name[name.Length - 1];
                char ch2 = name[name.Length - 2];
                if (Char.IsDigit(ch) && !Char.IsDigit(ch2))
                    name = name.Insert(name.Length - 1, "0");
            }

            string sNetworkSymbol = symbol.IsBaseSymbol ? "S.RIO" : "RIO";
            return string.Format("{0}.{1}.{2}",
                sNetworkSymbol,
                sRioNameSymbol,
                name);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to read the modules contained in a saiadev configurator file.
        /// </summary>
        /// <param name="sDevPath">Path to the .saiadev file</param>
        /// <param name="slaveModules">On exit, the modules found</param>
        /// <param name="sDeviceType">On exit, the device description</param>
        //-------------------------------------------------------------------
        public bool ReadSlaveModules(string sDevPath,
                                                out List<Module> slaveModules,
                                                out string sDeviceType)
        {
            slaveModules = null;
            sDeviceType = null;
            if (!File.Exists(sDevPath))
                return (false);

            // Open the .saiadev file
            DevConfAuto.DevConfAuto devConf = new DevConfAuto.DevConfAuto();
            DevDocument devDoc = devConf.Open(sDevPath);
            if (devDoc == null)
            {
                Program.Bug("Can't open device file: " + sDevPath);
                return (false);
            }

            // Read from the devices peripherals in its device tree (DevDocument)
            DevTool.xDeviceRoot = devDoc.GetDeviceElement();
            sDeviceType = devDoc.DeviceDescription;

            // Get overal io mapping slot handling supported/disabled
            slaveModules = new List<Module>();
            XmlNodeList slotNodes = DevTool.GetSlotList("this");
            if (slotNodes.Count == 0)
            {
                devDoc.Close();
                return (true); // OK, but no modules/slots found on hardware
            }
            XmlNode node = slotNodes[0];
            // If I/O handling is unsupported or disabled, the station has no modules. This is
            // still a success.
            if (!DevTool.GetPropertyValueBoolFromSlot(node, "iohandlingsupported"))
            {
                devDoc.Close();
                return (true);
            }
            if (!DevTool.GetPropertyValueBoolFromSlot(node, "iohandlingenabled"))
            {
                devDoc.Close();
                return (true);
            }

            // Add each module to the list of modules in this station
            XmlNodeList allSlots = devConf.GetSlotList(devDoc);
            int slotIx = -1;
            foreach (XmlNode slotRef in allSlots)
            {
                if (slotRef.Attributes["name"].Value == "expansion")
                    continue; // Not a module (placeholder to avoid slot calc errors)
                XmlNode moduleRef = slotRef["Object"];
                string sXmlTemplateName = moduleRef.Attributes["name"].Value;
                if (sXmlTemplateName == "pcd3.onboard.riodiagnostic") continue;
                // Important: do this increment after checking for placeholder and
                // after getting xml template name, since it counts "real" slots in device
                ++slotIx;
                if (sXmlTemplateName == "" || sXmlTemplateName == "reserved")
                    continue;

                // Only create modules with at least 1 media mapping enabled - otherwise
                // they cant affect the Master Network Config Flags and Registers.
                bool bModuleExists = false;
                // At most four mappings are checked. A module counts once any mapping is enabled.
                for (int ixMedia = 0; ixMedia < 4; ++ixMedia)
                {
                    if (!DevTool.IsPropertyCategoryDefinedInSlot(slotRef,
                        "mediamapping" + ixMedia))
                        break;
                    string s1 = DevTool.GetPropertyValueStringFromSlot(slotRef,
                        "enabledmediamapping" + ixMedia);
                    if (!string.IsNullOrEmpty(s1) && (s1 == "1"))
                    {
                        bModuleExists = true;
                        break;
                    }
                }
                if (!bModuleExists)
                    continue;

                bool bIsB100 = string.Compare(sXmlTemplateName, "pcd3.digitalio.pcd3b100",
                    StringComparison.OrdinalIgnoreCase) == 0;
                bool bIsB160 = string.Compare(sXmlTemplateName, "pcd3.digitalio.pcd3b160",
                    StringComparison.OrdinalIgnoreCase) == 0;
                SaiaObjectData objMgrTull = devDoc.ObjectManager.GetObjectData(sXmlTemplateName);
                if (objMgrTull != null)
                {
                    // Allocate a module
                    Module newModule = new Module();
                    slaveModules.Add(newModule);

                    // Get description string for this module
                    newModule.ModuleDesc = objMgrTull.Desc;
                    newModule.ModuleID = DevTool.GetObjectIdFromSlot(null, slotRef, true);
                    newModule.SlotNumber = slotIx;

                    // NOTE: Slot numbers dont always align with the numbers in the 
                    //       saiaDEV file.
                    newModule.NumberOfSlots = devDoc.ObjectManager.GetNumberOfSlots(sXmlTemplateName);
                    if (newModule.NumberOfSlots > 1)
                        slotIx += (newModule.NumberOfSlots);

                    // Get the defined peripherals
                    newModule.NumberOfRanges = 0;
                    int ixMedia = 0;
                    bool bLoggedUnknownAddress = false;
                    // For each slot mediamapping sub element
                    while (DevTool.IsPropertyCategoryDefinedInSlot(slotRef,
                        "mediamapping" + ixMedia))
                    {
                        string sMedIx = ixMedia.ToString();
                        ++ixMedia;

                        // Check if flag/reg mapping is enabled
                        string s1 = DevTool.GetPropertyValueStringFromSlot(slotRef,
                            "enabledmediamapping" + sMedIx);
                        if (string.IsNullOrEmpty(s1) || (s1 != "1"))
                            continue;

                        // Get direction, type of media and mode
                        string s2 = DevTool.GetPropertyValueStringFromSlot(slotRef,
                            "directionmediamapping" + sMedIx);
                        string s3 = DevTool.GetPropertyValueStringFromSlot(slotRef,
                            "typemedia" + sMedIx);
                        bool bOutput = s2 == "peripheraltomedia";

                        Symbol.Modes symbolMode = Symbol.Modes.None;
                        string sSlaveType = string.Empty; // R or F
                        string sSlaveMode = "Unknown";

                        switch (s3)
                        {
                            case "flag":
                                {
                                    sSlaveType = "F";
                                    switch (s2)
                                    {
                                        case "peripheraltomedia":
                                            symbolMode = Symbol.Modes.DigitalInput;
                                            sSlaveMode = "DigitalInput";
                                            break;
                                        case "mediatoperipheral":
                                            symbolMode = Symbol.Modes.DigitalOutput;
                                            sSlaveMode = "DigitalOutput";
                                            break;
                                        default:
                                            Program.Bug(string.Format(
                                                "Unknown directionmediamapping{0} value ({1}) in file: {2}",
                                                sMedIx, s2, sDevPath));
                                            continue;
                                    }
                                    break;
                                }
                            case "register":
                                {
                                    sSlaveType = "R";
                                    switch (s2)
                                    {
                                        case "peripheraltomedia":
                                            symbolMode = Symbol.Modes.AnalogueInput;
                                            sSlaveMode = "AnalogueInput";
                                            break;
                                        case "mediatoperipheral":
                                            symbolMode = Symbol.Modes.AnalogueOutput;
                                            sSlaveMode = "AnalogueOutput";
                                            break;
                                        default:
                                            Program.Bug(string.Format(
                                                "Unknown directionmediamapping{0} value ({1}) in file: {2}",
                                                sMedIx, s2, sDevPath));
                                            continue;
                                    }
                                    break;
                                }
                            default:
                                {
                                    Program.Bug(string.Format(
                                        "Unknown typemedia value ({0}) in file: {1}",
                                        s3, sDevPath));
                                    continue;
                                }
                        }

                        // Explain why unknown symbol was dropped
                        if (sSlaveMode == "Unknown" && !bLoggedUnknownAddress)
                        {
                            bLoggedUnknownAddress = true;
                            Program.Bug(string.Format(
                                "Unknown IO mapping symbol type, module: {0}: {1}, in file: {2}",
                                Path.GetFileNameWithoutExtension(sDevPath), newModule.ModuleDesc,
                                sDevPath));
                            continue; // ignore unknown (e.g. priority, board on etc) symbols
                        }

                        // Allocate and add base symbol
                        ++newModule.NumberOfRanges;
                        Symbol baseSym = new Symbol();
                        newModule.Symbols.Add(baseSym);

                        // String can be empty, in which case the base symbol name is derived
                        string sBaseSymbols = DevTool.GetPropertyValueStringFromSlot(slotRef,
                            "basesymbols" + sMedIx);
                        if (!string.IsNullOrEmpty(sBaseSymbols))
                        {
                            baseSym.SlaveName = sBaseSymbols;
                        }
                        else // guess base symbol name
                        {
                            // Without an explicit base name, one is built as
                            // "S.IO.Slot<n>.<Mode>".
                            baseSym.SlaveName =
                                string.Format("S.IO.Slot{0}.{1}", slotIx, sSlaveMode);
                        }

                        sBaseSymbols = baseSym.SlaveName;
                        baseSym.Mode = symbolMode;
                        baseSym.Type = sSlaveType;
                        baseSym.IsBaseSymbol = true;
                        string sNumMedia = DevTool.GetPropertyValueStringFromSlot(slotRef,
                            "numbermedia" + sMedIx);
                        int numMedia = 0;
                        if (!Int32.TryParse(sNumMedia, out numMedia))
                        {
                            Program.Bug("Invalid number of media, module: " +
                                newModule.ModuleDesc + ", in file: " + sDevPath);
                            continue;
                        }
                        baseSym.NumberOfMedia = numMedia;
                        string sAddress = DevTool.GetPropertyValueStringFromSlot(slotRef,
                            "addressmedia" + sMedIx);
                        baseSym.SlaveAddress = sAddress;

                        // The address may be a symbol, in which case iteration is not possible
                        bool bCanEnumerateAddress = true;
                        int nAdds = 0;
                        // A symbolic base address cannot be counted up, so media become "Base + n"
                        // instead of numbers.
                        if (!Int32.TryParse(sAddress, out nAdds))
                            bCanEnumerateAddress = false;

                        baseSym.SlaveComment = "Base address";
                        baseSym.SlaveTagNames = "S_IO,S_IOBASE";

                        // Derive media symbols complete string of the form:
                        //	BasesymbolsMediaxName	BasesymbolsMediaxDesc	BasesymbolsMediaxTags	UsecheckboxMediax12Digit	
                        string sPropertyName = string.Format("{0}symbols{1}", s3, sMedIx);
                        string sSymInfo = DevTool.GetPropertyValueStringFromSlot(slotRef, sPropertyName);
                        if (sSymInfo == null)
                        {
                            string s = String.Format("Invalid I/O symbols list: Module={0} {1}, File={2}",
                                newModule.ModuleDesc, sPropertyName, sDevPath);
                            Program.Bug(s);
                            continue;
                        }
                        // Each channel is a triple of name, description and tags, so the list
                        // length must be a multiple of 3. The address list runs in parallel; its
                        // second field in each triple is the "in use" checkbox.
                        string[] symList1 = sSymInfo.Split(new char[] { '\t' });
                        string sMediaTypeAdds = string.Format("{0}address{1}", s3, sMedIx);
                        string sSymbolInfo = DevTool.GetPropertyValueStringFromSlot(slotRef, sMediaTypeAdds);
                        if (sSymbolInfo == null)
                        {
                            string s = String.Format("Invalid I/O symbols list: Module={0} {1}, File={2}",
                               newModule.ModuleDesc, sMediaTypeAdds, sDevPath);
                            Program.Bug(s);
                            continue;
                        }
                        string[] symList2 = sSymbolInfo.Split(new char[] { '\t' });
                        if (symList1.Length % 3 != 0)
                        {
                            string s = String.Format("Invalid I/O symbols list: Module={0} {1}, File={2}",
                                newModule.ModuleDesc, sPropertyName, sDevPath);
                            Program.Bug(s);
                            continue;
                        }
                        if (symList1.Length != symList2.Length)
                        {
                            string s = String.Format("Invalid I/O symbols list: Module={0} {1}, File={2}",
                                newModule.ModuleDesc, sMediaTypeAdds, sDevPath);
                            Program.Bug(s);
                            continue;
                        }

                        int ixVariable = nAdds;
                        int ixBit;
                        int countMedia = symList1.Length / 3;
                        for (ixBit = 0; ixBit < countMedia; ++ixBit)
                        {
                            int ixBase = ixBit * 3;
                            baseSym = new Symbol();
                            newModule.Symbols.Add(baseSym);
                            baseSym.Mode = symbolMode;
                            baseSym.Type = sSlaveType;
                            baseSym.IsBaseSymbol = false;
                            baseSym.NumberOfMedia = 1;

                            // Handle numeric addresses
                            if (bCanEnumerateAddress)
                            {
                                baseSym.SlaveAddress = ixVariable.ToString();
                            }
                            else // Extension of symbolic addresses
                            {
                                baseSym.SlaveAddress = sBaseSymbols + " + " + ixVariable;
                            }
                            baseSym.SlaveName = symList1[ixBase];
                            baseSym.SlaveComment = symList1[ixBase + 1];
                            baseSym.SlaveTagNames = symList1[ixBase + 2];
                            if (symList2[ixBase + 1] == "0") // checkbox property
                            {
                                baseSym.SlaveComment = sNotUsed;
                                baseSym.MasterComment = sNotUsed;
                                baseSym.SlaveTagNames = string.Empty;
                                baseSym.MasterTagNames = string.Empty;
                                baseSym.bNotUsed = true;
                            }
                            else
                            {
                                baseSym.bNotUsed = false;
                            }
                            ++ixVariable;
                        }

                        // Add unnamed media until this range's media count reaches the number of media
                        while (ixBit < numMedia)
                        {
                            baseSym = new Symbol();
                            newModule.Symbols.Add(baseSym);
                            baseSym.Mode = symbolMode;
                            baseSym.Type = sSlaveType;
                            baseSym.IsBaseSymbol = false;
                            baseSym.NumberOfMedia = 1;
                            if (bCanEnumerateAddress)
                                baseSym.SlaveAddress = ixVariable.ToString();
                            else
                                baseSym.SlaveAddress = sBaseSymbols + " + " + ixVariable;
                            baseSym.SlaveName = string.Empty;
                            baseSym.SlaveComment = string.Empty;
                            baseSym.SlaveTagNames = string.Empty;
                            ++ixVariable;
                            ++ixBit;
                        }
                    } // end while (enabled sub mediamapping elements at this level)

                    // special case fixup for PCD3.B100 channels
                    if (bIsB100)
                    {
                        // A B100 has 9 symbols with one range or 18 with two. Channels 2..5 can be
                        // set to input or output, and the side a channel is not configured for is
                        // marked unused.
                        if ((newModule.Symbols.Count != 9) && (newModule.Symbols.Count != 18))
                        {
                            Program.Bug("Invalid number of symbols for PCD3.B100 module, file: " + sDevPath);
                            continue;
                        }
						for (int ii = 2; ii <= 5; ++ii)
						{
							string sProp = "directionchannel" + ii;
							string s = DevTool.GetPropertyValueStringFromSlot(slotRef, sProp);
							if (string.IsNullOrEmpty(s) || ((s != "input") && (s != "output")))
							{
								Program.Bug(string.Format("Invalid {0} in file: {1}", sProp, sDevPath));
								break;
							}
							bool bIsInput = s == "input";
							Symbol sym = null;
							bool bIsNotUsed = false;
							if (newModule.Symbols.Count == 18)
							{
								// With two ranges, channel ii sits at index 1+ii in the output
								// range and at 10+ii in the input range.
								int sxOffset = bIsInput ? 10 : 1;
								bIsNotUsed = true;
								sym = newModule.Symbols[sxOffset + ii];
							}
							else
							{
								int sxOffset = 1;
								if (newModule.Symbols[0].Mode == Symbol.Modes.DigitalInput)
								{
									bIsNotUsed = !bIsInput;
								}
								else if (newModule.Symbols[0].Mode == Symbol.Modes.DigitalOutput)
								{
									bIsNotUsed = bIsInput;
								}
								else
								{
									Program.Bug();
									break;
								}
								sym = newModule.Symbols[sxOffset + ii];
							}
							sym.bNotUsed = bIsNotUsed;
							if (bIsNotUsed)
							{
								sym.MasterName = string.Empty;
								sym.MasterComment = sNotUsed;
								sym.MasterTagNames = string.Empty;
								sym.SlaveName = string.Empty;
								sym.SlaveComment = sNotUsed;
								sym.SlaveTagNames = string.Empty;
							}
                        } // end for ii
                    }

                    // special case fixup for PCD3.B160 channels
                    if (bIsB160)
                    {
                        // A B160 is expected to have 51 symbols. Groups of four channels are input
                        // or output; indexes 1+, 18+ and 35+ start the three ranges used below.
                        if (newModule.Symbols.Count != 51)
                        {
                            Program.Bug("Invalid number of symbols for PCD3.B160 module, in file: " + sDevPath);
                            continue;
                        }

                        // Remove range hints in parentheses from comments
                        for (int sx = 0; sx < 51; ++sx)
                        {
                            Symbol sym = newModule.Symbols[sx];
                            int ixFind = sym.SlaveComment.IndexOf('(');
                            // Drops the range hint in parentheses from comments. A "(" at index 0
                            // is kept.
                            if (ixFind > 0)
                                sym.SlaveComment = sym.SlaveComment.Substring(0, ixFind);
                            sym.bNotUsed = false;
                        }

                        // Mark unused channels as being not used
                        for (int ix4 = 0; ix4 < 4; ++ix4)
                        {
                            int sxOffset = ix4 * 4;
                            string sProp = "directionchannel" + sxOffset + "to" + (sxOffset + 3);
                            string sValue = DevTool.GetPropertyValueStringFromSlot(slotRef, sProp);
                            if (string.IsNullOrEmpty(sValue) ||
                                ((sValue != "input") && (sValue != "output")))
                            {
                                Program.Bug(string.Format(
                                    "Invalid {0} in file: {1}", sProp, sDevPath));
                                break;
                            }
                            bool bIsIn = sValue == "input";
                            Symbol sym;
                            if (bIsIn)
                            {
                                for (int six = 0; six < 4; ++six)
                                {
                                    sym = newModule.Symbols[35 + sxOffset + six];
                                    sym.MasterName = string.Empty;
                                    sym.MasterComment = sNotUsed;
                                    sym.SlaveName = string.Empty;
                                    sym.SlaveComment = sNotUsed;
                                    sym.bNotUsed = true;
                                    sym = newModule.Symbols[18 + sxOffset + six];
                                    sym.MasterName = string.Empty;
                                    sym.MasterComment = sNotUsed;
                                    sym.SlaveName = string.Empty;
                                    sym.SlaveComment = sNotUsed;
                                    sym.bNotUsed = true;
                                }
                            }
                            else // output
                            {
                                for (int six = 0; six < 4; ++six)
                                {
                                    sym = newModule.Symbols[1 + sxOffset + six];
                                    sym.MasterName = string.Empty;
                                    sym.MasterComment = sNotUsed;
                                    sym.SlaveName = string.Empty;
                                    sym.SlaveComment = sNotUsed;
                                    sym.bNotUsed = true;
                                }
                            }
                        }
                    }
                } // end if (xml template exists)
            } // end for (allSlot)

            devDoc.Close();
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to update a station's hardware and device configurator
        /// files with new IP address information.
        /// </summary>
        /// <param name="station"></param>
        /// <param name="sIPAddress"></param>
        /// <param name="sSubnetMask"></param>
        /// <param name="sDefaultRouter"></param>
        /// <returns></returns>
        //-------------------------------------------------------------------
        public bool UpdateIPSettingsInConfigFiles(Station station,
                                                  string sIPAddress,
                                                  string sSubnetMask,
                                                  string sDefaultRouter)
        {
            string s = Path.ChangeExtension(station.FilePath, ".5hw");
            if (sIPAddress != null)
                Utils.WritePrivateProfileString(
                    "IPModule", "IPAddress", sIPAddress, s);
            if (sSubnetMask != null)
                Utils.WritePrivateProfileString(
                    "IPModule", "IPSubnetmask", sSubnetMask, s);
            if (sDefaultRouter != null)
                Utils.WritePrivateProfileString(
                    "IPModule", "IPDefaultRouter", sDefaultRouter, s);
            // Null arguments make the profile API flush its cache, so the values are on disk
            // before the XML step.
            Utils.WritePrivateProfileString(null, null, null, s); // flush

            // Update the IP address etc in the PLC program
            string sFile = Path.ChangeExtension(station.FilePath, ".saiadev");
            if (!File.Exists(sFile))
                return (false);
            string sXmlPath = "/SaiaObjectData/Object[@name='pcd3.controllersmartrio.pcd3t66*']/SlotList/Category[@name='onboardcomms']/Slot[@name='ethernet']/Object[@name='pcd3.onboard.ethernetforrio']/PropertyList/Category[@name='tcpip']/Item[@name='ipaddress']";
            // The "*" in the path is replaced by the last digit of the device type. Example:
            // PCD3.T666 selects pcd3t666.
            if (station.DeviceType == "PCD3.T665")
                sXmlPath = sXmlPath.Replace('*', '5');
            else if (station.DeviceType == "PCD3.T666")
                sXmlPath = sXmlPath.Replace('*', '6');
            else if (station.DeviceType == "PCD3.T668")
                sXmlPath = sXmlPath.Replace('*', '8');
            else
            {
                Program.Bug("Unknown RIO type: " + station.DeviceType);
                return (false);
            }
            try
            {
                XmlDocument dom = new XmlDocument();
                dom.XmlResolver = null;
                // Keeps the original line layout when the document is saved again.
                dom.PreserveWhitespace = true; // fixes loss of N/L in added element bug
                dom.Load(sFile);
                bool bChanged = false;
                XmlNode node = dom.DocumentElement.SelectSingleNode(sXmlPath);
                if (node == null)
                {
                    Program.Bug(string.Format(
                        "XML Node Not Found\n{0}\nFile: {1}",
                        sXmlPath, sFile));
                    return (false);
                }
                if (sIPAddress != null)
                {
                    // The new address must already be stored on the station, because it is the
                    // station's value that gets written.
                    if (sIPAddress != station.Address)
                    {
                        Program.Bug("Network2:4073");
                        return (false);
                    }
                    if (node.InnerText != station.Address)
                    {
                        node.InnerText = station.Address;
                        bChanged = true;
                    }
                }

                sXmlPath = sXmlPath.Replace("/Item[@name='ipaddress']", "/Item[@name='subnetmask']");
                node = dom.DocumentElement.SelectSingleNode(sXmlPath);
                if (node == null)
                {
                    Program.Bug(string.Format(
                        "XML Node Not Found\n{0}\nFile: {1}",
                        sXmlPath, sFile));
                    return (false);
                }
                if (sSubnetMask != null)
                {
                    if (node.InnerText != sSubnetMask)
                    {
                        node.InnerText = sSubnetMask;
                        bChanged = true;
                    }
                }

                sXmlPath = sXmlPath.Replace("/Item[@name='subnetmask']", "/Item[@name='defaultrouter']");
                node = dom.DocumentElement.SelectSingleNode(sXmlPath);
                if (node == null)
                {
                    Program.Bug(string.Format(
                        "XML Node Not Found\n{0}\nFile: {1}",
                        sXmlPath, sFile));
                    return (false);
                }
                if (sDefaultRouter != null)
                {
                    if (node.InnerText != sDefaultRouter)
                    {
                        node.InnerText = sDefaultRouter;
                        bChanged = true;
                    }
                }
                if (bChanged)
                    dom.Save(sFile);
            }
            catch (Exception exc)
            {
                Program.Bug(string.Format("Error in XML data file: \n'{0}'\n\n{1}",
                    sFile, exc.Message));
                return (false);
            }
            return true;
        }
		
		
        //-------------------------------------------------------------------
        /// <summary>
        /// Called to add a new station to the network
        /// </summary>
        /// <param name="stn">The station to add</param>
        /// <param name="bRenumber">True to renumber all the stations
        /// after the new station is added</param>
        /// <returns>Count of stations, or -1 if error</returns>
        //-------------------------------------------------------------------
        public int AddStation(Station stn, bool bRenumber)
        {
            if (this.FindStationName(stn.StationName) != null)
            {
                Program.Bug();
                return (-1);
            }
            Stations.Add(stn);
            if (bRenumber)
                RenumberAllStations();
            return Stations.Count;
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to delete a station from the network
        /// </summary>
        /// <param name="stn">Station to delete (found by its StationID)</param>
        /// <param name="bRenumber">True to renumber all the stations
        /// after the station is deleted</param>
        /// <returns>True if station was deleted, or false if the station
        /// was not found.</returns>
        //-------------------------------------------------------------------
        public bool DeleteStation(Station stn, bool bRenumber)
        {
            // The station is looked up again by ID, so the instance removed is the one held in the
            // list.
            stn = FindStationID(stn.StationID);
            if (stn == null)
                return (false);

            Stations.Remove(stn);
            if (bRenumber)
                RenumberAllStations();
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to add a module to a station
        /// </summary>
        /// <param name="stn">Station to add to</param>
        /// <param name="module">Module to add (inserted in order of module slot number)</param>
        /// <returns></returns>
        //-------------------------------------------------------------------
        protected bool AddModule(Station stn, Module module)
        {
            if (!IsModuleID(module.ModuleID))
            {
                Program.Bug();
                return (false);
            }
            if (FindModuleID(stn.Modules, module.ModuleID) != null)
            {
                Program.Bug();
                return (false);
            }

            // Insert in order, so that Master manager addresses are attributed
            // in the order they appear in the pull down in the symbol edit box.
            for (int ii = 0; ii < stn.Modules.Count; ++ii)
            {
                Module module1 = stn.Modules[ii];
                if (module.SlotNumber < module1.SlotNumber)
                {
                    stn.Modules.Insert(ii, module);
                    return (true);
                }
            }

            // Just add at end
            stn.Modules.Add(module);
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to delete a module from a station
        /// </summary>
        /// <param name="stn">Station to delete from</param>
        /// <param name="module">Module to delete</param>
        /// <returns></returns>
        //-------------------------------------------------------------------
        protected bool DeleteModule(Station stn, Module module)
        {
            Module module2 = FindModuleID(stn.Modules, module.ModuleID);
            if (module2 == null)
                return (false);

            stn.Modules.Remove(module2);
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to do the real work of updating base address.
        /// This function changes the symbol that defines the base register or
        /// flag (e.g. Name="Pointval.68.SlotS7.AnalogueInput", address="123")
        /// and then updates the addresses of the media symbols attached to
        /// the base symbol (e.g. address="123+0").
        /// </summary>
        /// <param name="baseIndex">Index into Symbols of Base Symbol being modified</param>
        /// <param name="sNewAddress">New address for master or slave</param>
        /// <returns>true for success, false for failure</returns>
        //-------------------------------------------------------------------
        public bool UpdateBaseAddress(int stationID, string sModuleID,
                                      bool bMaster, int baseIndex,
                                      string sNewAddress)
        {
            Module module = FindModule(stationID, sModuleID);
            if (module == null || baseIndex >= module.Symbols.Count)
                return (false);
            Symbol baseSymbol = module.Symbols[baseIndex];
            if (!baseSymbol.IsBaseSymbol)
                return (false);

            // Save the base symbol
            if (bMaster)
                baseSymbol.MasterAddress = sNewAddress;
            else
                baseSymbol.SlaveAddress = sNewAddress;

            // Handle cases where sNewAddress is blank (means use default)
            int nBase = 0;
            bool bNumeric = Int32.TryParse(sNewAddress, out nBase);
            if (sNewAddress.Length == 0)
                sNewAddress = bMaster ? baseSymbol.MasterName : baseSymbol.SlaveName;

            // Update the symbols for this base symbol, so that subequent
            // symbols are appended after the base symbol (+0, +1 ...+numMedia-1).
            string sAddress;
            int ixSymbol = baseIndex + 1;
            for (int ixMedia = 0; ixMedia < baseSymbol.NumberOfMedia; ++ixMedia)
            {
                // A list shorter than NumberOfMedia stops with false after the media already
                // updated.
                if (ixSymbol >= module.Symbols.Count)
                    return (false);

                // Numeric addresses get the increment an actual absolute number e.g. 3841 etc..
                if (bNumeric)
                    sAddress = (nBase + ixMedia).ToString();
                else
                    sAddress = string.Format("{0} + {1}", sNewAddress, ixMedia);

                Symbol symbol = module.Symbols[ixSymbol];
                if (bMaster)
                    symbol.MasterAddress = sAddress;
                else
                    symbol.SlaveAddress = sAddress;
                ++ixSymbol;
            }

            IsModified = true;
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to update a symbol
        /// </summary>
        /// <param name="bMaster">True to update master symbol, false to
        /// update slave symbol</param>
        /// <param name="baseIndex">Index of base symbol, start of media mapping array</param>
        /// <param name="symbolOffset">Offset of media in range 0 to NumberOfMedia-1</param>
        /// <param name="sSymbolName"></param>
        /// <param name="sComment"></param>
        /// <returns>true for success, false if symbol not found</returns>
        //-------------------------------------------------------------------
        public bool UpdateSymbol(int stationID, string sModuleID,
                                        bool bMaster, int baseIndex,
                                        int symbolOffset, string sSymbolName,
                                        string sComment, string sTagNames)
        {
            Symbol symbol = FindSymbol(stationID, sModuleID, baseIndex, symbolOffset);
            if (symbol == null)
                return (false);
            if (bMaster)
            {
                // Record the original name the first time the symbol is renamed
                if (sSymbolName != null)
                {
                    if ((symbol.bMasterSymbolRenamable) &&
                         (symbol.OriginalMasterName == null) &&
                         (symbol.MasterName != sSymbolName) && (sSymbolName.Length != 0))
                    {
                        symbol.OriginalMasterName = symbol.MasterName;
                    }
                    else if ((symbol.OriginalMasterName != null) &&
                             string.Compare(sSymbolName, symbol.OriginalMasterName) == 0)
                    {
                        symbol.OriginalMasterName = null; // changed back
                    }
                    symbol.MasterName = sSymbolName;
                }
                if (sComment != null)
                    symbol.MasterComment = sComment;
                if (sTagNames != null)
                    symbol.MasterTagNames = sTagNames;
            }
            else // not master
            {
                // Record the original name the first time the symbol is renamed
                if (sSymbolName != null)
                {
                    if ((symbol.bSlaveSymbolRenamable) &&
                         (symbol.OriginalSlaveName == null) &&
                         (symbol.SlaveName != sSymbolName) && (sSymbolName.Length != 0))
                    {
                        symbol.OriginalSlaveName = symbol.SlaveName;
                    }
                    else if ((symbol.OriginalSlaveName != null) &&
                             (string.Compare(sSymbolName, symbol.OriginalSlaveName) == 0))
                    {
                        symbol.OriginalSlaveName = null; // changed back
                    }
                    symbol.SlaveName = sSymbolName;
                }
                if (sComment != null)
                    symbol.SlaveComment = sComment;
                if (sTagNames != null)
                    symbol.SlaveTagNames = sTagNames;
            }
            IsModified = true;
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to update the Data Transfer Control settings of a master
        /// module.  This flag indicates whether or not the Master Manager
        /// should record the flags and registers for a module as being used
        /// or not used. If it is not used, then no symbols referring to the
        /// module should be used in the master network program, else a
        /// symbol error will be reported.
        /// </summary>
        /// <param name="dataTransferDisabled">Indicates whether or not the
        /// module's data will be copied by the RIO exchanges.</param>
        //-------------------------------------------------------------------
        public bool UpdateMasterModule(int stationID, string sModuleID,
                                        bool dataTransferDisabled)
        {
            Module module = FindModule(stationID, sModuleID);
            if (module == null)
            {
                Program.Bug();
                return (false);
            }
            if (module.TransferDisabled != dataTransferDisabled)
                IsModified = true;
            module.TransferDisabled = dataTransferDisabled;
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to create and add a new Data Transfer Array Module into a Station.
        /// </summary>
        /// <param name="sType">"F" for flags, or "R" for registers.</param>
        /// <param name="numberOfMedia">Number of sub symbols in base symbol (e.g. DTAF 8, etc...)</param>
        /// <param name="direction">0 for output, 1 for input.</param>
        /// <param name="sArrayName">Symbol array name, excluding "S.Rio.NNNNN." prefix</param>
        //-------------------------------------------------------------------
        public Module CreateDataTransferModule(int stationID,
                            string sType, int numberOfMedia,
                            int direction, string sArrayName)
        {
            Station stn = FindStationID(stationID);
            if (stn == null)
            {
                Program.Bug();
                return (null);
            }

            if (stn.DataTransfers == null)
                stn.DataTransfers = new List<Module>();

            Module newModule = new Module();
            stn.DataTransfers.Add(newModule);

            // Initialize unique identifier
            newModule.ModuleID = System.Guid.NewGuid().ToString();
            newModule.SlotNumber = -1; // special slot number for data transfer area
            newModule.ModuleDesc = sDataTransferArray; // localization string
            newModule.NumberOfRanges = 1; // No other data ranges per DTA, unlike other modules

            // Allocate base symbol
            Symbol baseSymbol = new Symbol();
            newModule.Symbols.Add(baseSymbol);
            baseSymbol.IsBaseSymbol = true;
            baseSymbol.NumberOfMedia = numberOfMedia;
            baseSymbol.Type = sType;

            // Get base address ranges
            int freeReg = 0;
            if (bMasterUsesAbsAddressing)
            {
                Program.Network.GetMasterAddressInfo(sType, out int firstAddress,
                                                     out int nextAddress,
                                                     out int numberOfMedia2);
                // A negative next address falls back to the default base.
                if (nextAddress < 0)
                {
                    nextAddress = sType == "F" ?
                        DefaultMasterBaseFlagAdds : DefaultMasterBaseRegisterAdds;
                }
                freeReg = nextAddress;
            }

            int freeSlaveReg = 0;
            if (stn.bSlaveUsesAbsAddressing)
            {
                Program.Network.GetSlaveAddressInfo(stn.StationID, sType, out int firstAddress2,
                                                    out int nextAddress2, out int numberOfMedia3);
                if (nextAddress2 < 0)
                {
                    nextAddress2 = sType == "F" ?
                        DefaultSlaveBaseFlagAdds : DefaultSlaveBaseRegisterAdds;
                }
                freeSlaveReg = nextAddress2;
            }

            // Compose the free symbol name
            string sNm = Utils.GetSymbolFromName(stn.StationName);

            baseSymbol.MasterName = string.Format(
                "S.RIO.{0}.{1}", sNm, sArrayName);
            baseSymbol.SlaveName = string.Format("S.RIO.{0}", sArrayName);
            if (bMasterUsesAbsAddressing)
                baseSymbol.MasterAddress = freeReg.ToString();
            else
                baseSymbol.MasterAddress = "";
            if (stn.bSlaveUsesAbsAddressing)
                baseSymbol.SlaveAddress = freeSlaveReg.ToString();
            else
                baseSymbol.SlaveAddress = "";
            string localizedDataTransferBase = getString("N037", "Data Transfer Array base address");
            baseSymbol.MasterComment = localizedDataTransferBase;
            baseSymbol.SlaveComment = localizedDataTransferBase;
            baseSymbol.MasterTagNames = "S_RIO";
            baseSymbol.SlaveTagNames = "S_RIO";
            baseSymbol.IsBaseSymbol = true;
            baseSymbol.NumberOfMedia = numberOfMedia;
            baseSymbol.TransferID = 0; // Not assigned to a transfer area
            baseSymbol.TransferRate = 100; // default start value

            // Compute output vs input
            if (direction == 0) // output
                baseSymbol.Mode = sType == "R" ?
                            Symbol.Modes.AnalogueOutput : Symbol.Modes.DigitalOutput;
            else // input
                baseSymbol.Mode = sType == "R" ?
                            Symbol.Modes.AnalogueInput : Symbol.Modes.DigitalInput;

            // Allocate and add sub symbols
            for (int ii = 0; ii < numberOfMedia; ++ii)
            {
                Symbol symbol = new Symbol();
                newModule.Symbols.Add(symbol);
                symbol.IsBaseSymbol = false;
                symbol.NumberOfMedia = 1;
                symbol.Mode = baseSymbol.Mode;
                symbol.Type = sType;
                if (bCreateDefaultSymbolNames)
                {
                    symbol.MasterName = string.Format("RIO.{0}.{1}{2:00}", sNm, sArrayName, ii);
                    symbol.SlaveName = string.Format("RIO.{0}{1:00}", sArrayName, ii);
                }
                else
                {
                    symbol.MasterName = "";
                    symbol.SlaveName = "";
                }
                symbol.MasterComment = "";
                symbol.SlaveComment = "";
                symbol.MasterTagNames = "S_RIO";
                symbol.SlaveTagNames = "S_RIO";

                if (bMasterUsesAbsAddressing)
                {
                    symbol.MasterAddress = (freeReg).ToString();
                    ++freeReg;
                }
                else
                {
                    symbol.MasterAddress = string.Format("{0} + {1}",
                                                         baseSymbol.MasterName, ii);
                }

                if (stn.bSlaveUsesAbsAddressing)
                {
                    symbol.SlaveAddress = (freeSlaveReg).ToString();
                    ++freeSlaveReg;
                }
                else
                {
                    symbol.SlaveAddress = string.Format("{0} + {1}",
                                                        baseSymbol.SlaveName, ii);

                }
            }

            IsModified = true;
            // The station is marked for rebuild because its program must contain the new array.
            AddToBuildList(stn.FilePath);
            return (newModule);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to update a Data Transfer module
        /// </summary>
        /// <param name="sType">"F" or "R".</param>
        /// <param name="numberOfMedia">Count of media symbols in the DTA.</param>
        /// <param name="direction">0 for output, 1 for input.</param>
        /// <param name="sArrayName">New name of the DTA</param>
        //-------------------------------------------------------------------
        public Module UpdateDataTransferModule(int stationID, string sModuleID,
                    string sType, int numberOfMedia, int direction, string sArrayName)
        {
            Station stn = FindStationID(stationID);
            if (stn == null)
            {
                Program.Bug();
                return (null);
            }
            string sNm = Utils.GetSymbolFromName(stn.StationName);
            Module module = FindModule(stationID, sModuleID);
            if (module == null || (module.SlotNumber != -1) || (module.Symbols.Count < 1))
            {
                Program.Bug();
                return (null);
            }

            // Check array name and update as necessary
            Symbol baseSymbol = module.Symbols[0];
            if (!baseSymbol.IsBaseSymbol ||
                (baseSymbol.NumberOfMedia != (module.Symbols.Count - 1)))
            {
                Program.Bug();
                return (null);
            }
            int ix = baseSymbol.MasterName.LastIndexOf('.');
            if (ix <= 0)
            {
                Program.Bug();
                return (null);
            }
            bool bForceRename = false;

            // The name is the part after the last dot of the base name, compared
            // case-insensitively.
            if (sArrayName.Length != (baseSymbol.MasterName.Length - ix - 1))
                bForceRename = true;
            if (string.Compare(sArrayName, 0, baseSymbol.MasterName, ix + 1, sArrayName.Length, StringComparison.OrdinalIgnoreCase) != 0)
                bForceRename = true;
            if (bForceRename)
            {
                baseSymbol.MasterName = string.Format(
                    "S.RIO.{0}.{1}", sNm, sArrayName);
                baseSymbol.SlaveName = string.Format(
                    "S.RIO.{0}", sArrayName);
                UpdateBaseAddress(stationID, sModuleID, true, 0, baseSymbol.MasterAddress);
                UpdateBaseAddress(stationID, sModuleID, false, 0, baseSymbol.SlaveAddress);
            }

            IsModified = true;
            AddToBuildList(stn.FilePath);

            // Compute output vs input
            Symbol.Modes symbolMode = Symbol.Modes.None;
            if (direction == 0) // output
                symbolMode = sType == "R" ?
                            Symbol.Modes.AnalogueOutput : Symbol.Modes.DigitalOutput;
            else // input
                symbolMode = sType == "R" ?
                            Symbol.Modes.AnalogueInput : Symbol.Modes.DigitalInput;

            // Determine how the base addresses are defined
            bool bMasterHasNoRegisters = baseSymbol.MasterAddress.Length == 0;
            Int32 nTemp = 0;
            bool bMasterHasNoFlags = false;
            if (Int32.TryParse(baseSymbol.MasterAddress, out nTemp))
            {
                bMasterHasNoFlags = true;
            }
            bool bSlaveHasNoRegisters = baseSymbol.SlaveAddress.Length == 0;
            Int32 nSlaveTemp = 0;
            bool bSlaveHasNoFlags = false;
            if (Int32.TryParse(baseSymbol.SlaveAddress, out nSlaveTemp))
            {
                bSlaveHasNoFlags = true;
            }

            // Add new symbols if necessary
            if (baseSymbol.NumberOfMedia != numberOfMedia)
            {
                IsModified = true;
                int nNewSymbols = numberOfMedia - baseSymbol.NumberOfMedia;
                if (nNewSymbols > 0)
                {
                    // New media continue numbering from the current media count. Example: growing
                    // from 8 to 10 adds media 08 and 09.
                    int ii = module.Symbols.Count - 1;
                    while (nNewSymbols != 0)
                    {
                        Symbol symbol2 = new Symbol();
                        if (bCreateDefaultSymbolNames)
                        {
                            symbol2.MasterName = string.Format(
                                "RIO.{0}.{1}{2:00}", sNm, sArrayName, ii);
                            symbol2.SlaveName = string.Format(
                                "RIO.{0}{1:00}", sArrayName, ii);
                        }
                        symbol2.Type = sType;
                        symbol2.Mode = symbolMode;
                        if (bMasterHasNoRegisters)
                        {
                            symbol2.MasterAddress = string.Format(
                                "{0} + {1}", baseSymbol.MasterName, ii);
                        }
                        else if (bMasterHasNoFlags)
                        {
                            symbol2.MasterAddress = (nTemp + ii).ToString();
                        }
                        else
                        {
                            symbol2.MasterAddress = string.Format(
                                "{0} + {1}", baseSymbol.MasterAddress, ii);
                        }
                        if (bSlaveHasNoRegisters)
                        {
                            symbol2.SlaveAddress = string.Format(
                                "{0} + {1}", baseSymbol.SlaveName, ii);
                        }
                        else if (bSlaveHasNoFlags)
                        {
                            symbol2.SlaveAddress = (nSlaveTemp + ii).ToString();
                        }
                        else
                        {
                            symbol2.SlaveAddress = string.Format(
                                "{0} + {1}", baseSymbol.SlaveAddress, ii);
                        }
                        symbol2.MasterTagNames = "S_RIO";
                        symbol2.SlaveTagNames = "S_RIO";
                        module.Symbols.Add(symbol2);
                        --nNewSymbols;
                        ++ii;
                    }
                }
                else
                {
                    // Keeps the base at index 0 and the first numberOfMedia media. Example:
                    // shrinking 8 to 5 removes 3 symbols starting at index 6.
                    module.Symbols.RemoveRange(numberOfMedia + 1, -nNewSymbols);
                }
                baseSymbol.NumberOfMedia = numberOfMedia;
            }
            if (baseSymbol.Type != sType)
            {
                IsModified = true;
                foreach (Symbol symbol in module.Symbols)
                    symbol.Type = sType;
            }
            if (baseSymbol.Mode != symbolMode)
            {
                IsModified = true;
                foreach (Symbol symbol in module.Symbols)
                    symbol.Mode = symbolMode;
            }

            // Clear Transfer ID since changing parts of the DTA may move
            // it to a different area in the transfer buffer.
            if (baseSymbol.TransferID > 0)
                baseSymbol.TransferID = -baseSymbol.TransferID;

            return (module);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to delete a Data Transfer module that has been allocated by
        /// function CreateDataTransferModule()
        /// </summary>
        /// <param name="sModuleID">Module to delete</param>
        //-------------------------------------------------------------------
        public bool DeleteDataTransferModule(int stationID, string sModuleID)
        {
            Station stn = FindStationID(stationID);
            if (stn == null)
            {
                Program.Bug();
                return (false);
            }
            Module module = FindModuleID(stn.DataTransfers, sModuleID);
            if ((module == null) || (module.SlotNumber != -1))
            {
                Program.Bug();
                return (false);
            }
            stn.DataTransfers.Remove(module);
            IsModified = true;
            AddToBuildList(stn.FilePath);
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to see if the specified array name is already is use
        /// in a station's array list
        /// </summary>
        /// <param name="sArrayName">Name of array to compare</param>
        /// <param name="sModuleID">Module ID to exclude  from check</param>
        /// <returns></returns>
        //-------------------------------------------------------------------
        public bool DataTransferArrayNameUsed(int stationID, string sModuleID, string sArrayName)
        {
            Station stn = Program.Network.FindStationID(stationID);
            if (stn == null)
            {
                Program.Bug();
                return (true);
            }

            // Check network's DTAs for a symbol name match
            if (stn.DataTransfers == null)
                return (false);

            for (int ii = 0; ii < stn.DataTransfers.Count; ++ii)
            {
                Module module2 = stn.DataTransfers[ii];
                if (module2.Symbols == null || module2.Symbols.Count == 0)
                {
                    Program.Bug();
                    return (true);
                }
                if ((sModuleID != null) && sModuleID == module2.ModuleID)
                    continue;
                Symbol baseSymbol = module2.Symbols[0];
                int jxDot = baseSymbol.MasterName.LastIndexOf('.');
                if (jxDot < 0)
                {
                    Program.Bug();
                    return (true);
                }
                if ((sArrayName.Length == (baseSymbol.MasterName.Length - jxDot - 1)) &&
                    string.Compare(sArrayName, 0, baseSymbol.MasterName, jxDot + 1, sArrayName.Length, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (true);
                }
            }

            return (false);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to update the transfer rate for a master or data
        /// transfer array module
        /// </summary>
        /// <param name="stationID">Station</param>
        /// <param name="sModuleID">Module</param>
        /// <param name="baseIndex">Index of module's base symbol</param>
        /// <param name="transferRate">New master transfer rate value</param>
        /// <returns>false if parameters were corrupt, else true</returns>
        //-------------------------------------------------------------------
        public bool UpdateTransferRate(int stationID, string sModuleID,
                                       int baseIndex, int transferRate)
        {
            Station stn = FindStationID(stationID);
            Module module = FindModule(stationID, sModuleID);
            if (stn == null || module == null)
            {
                Program.Bug();
                return (false);
            }
            if (baseIndex >= module.Symbols.Count)
            {
                Program.Bug();
                return (false); // bad index supplied
            }
            Symbol baseSymbol = module.Symbols[baseIndex];
            if (!baseSymbol.IsBaseSymbol)
            {
                Program.Bug();
                return (false);  // bad index supplied
            }
            if (baseSymbol.TransferRate != transferRate)
            {
                baseSymbol.TransferRate = transferRate;
                IsModified = true;
                AddToBuildList(stn.FilePath);

                // Negate the transfer ID to cause regeneration
                if (baseSymbol.TransferID > 0)
                    baseSymbol.TransferID = -baseSymbol.TransferID;
            }
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to get info about the assigned StationIDs and TransferIDs
        /// </summary>
        /// <param name="FirstStationID">Lowest StationID of all Stations</param>
        /// <param name="LastStationID">Highest StationID of all Stations</param>
        /// <param name="NumStationIDs">Number of stations plus master</param>
        /// <param name="FirstTransferID">Lowest TransferAreaID</param>
        /// <param name="LastTransferID">Highest TransferAreaID</param>
        /// <param name="NumTransferIDs">Number of assigned transfer IDs</param>
        //-------------------------------------------------------------------
        public void GetIDInfo(out int FirstStationID, out int LastStationID, out int NumStationIDs,
            out int FirstTransferID, out int LastTransferID, out int NumTransferIDs)
        {
            int nFirstStationID = MasterID;
            int nLastStationID = 0;
            int nFirstTransferID = 0;
            int nLastTransferID = 0;
            int nNumTransferIDs = 0;
            foreach (Station station in Stations)
            {
                if (station.StationID < nFirstStationID || nFirstStationID == 0)
                    nFirstStationID = station.StationID;
                if (station.StationID > nLastStationID)
                    nLastStationID = station.StationID;
                foreach (Module module in station.Modules)
                {
                    foreach (Symbol symbol in module.Symbols)
                    {
                        if (symbol.IsBaseSymbol && symbol.TransferID >= 0)
                        {
                            if (symbol.TransferID < nFirstTransferID || nFirstTransferID == 0)
                                nFirstTransferID = symbol.TransferID;
                            if (symbol.TransferID > nLastTransferID)
                                nLastTransferID = symbol.TransferID;
                            ++nNumTransferIDs;
                        }
                    }
                }

                if (station.DataTransfers != null)
                {
                    foreach (Module module in station.DataTransfers)
                    {
                        foreach (Symbol symbol in module.Symbols)
                        {
                            if (symbol.IsBaseSymbol && symbol.TransferID >= 0)
                            {
                                if (symbol.TransferID < nFirstTransferID || nFirstTransferID == 0)
                                    nFirstTransferID = symbol.TransferID;
                                if (symbol.TransferID > nLastTransferID)
                                    nLastTransferID = symbol.TransferID;
                                ++nNumTransferIDs;
                            }
                        }
                    }
                }
            }

            FirstStationID = nFirstStationID;
            LastStationID = nLastStationID;
            NumStationIDs = Stations.Count + 1; // station ids plus master (counting from 1)
            FirstTransferID = nFirstTransferID;
            LastTransferID = nLastTransferID;
            NumTransferIDs = nNumTransferIDs;
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to renumber all of the stationIDs from firstID onwards
        /// </summary>
        /// <param name="firstID">First to use, subsequent issued sequentially</param>
        //-------------------------------------------------------------------
        public void SetStationIDs(int firstID)
        {
            if (MasterID != firstID)
            {
                IsModified = true;
                bBuildAll = true;
            }
            MasterID = firstID++;
            foreach (Station station in Stations)
            {
                if (station.StationID != firstID)
                {
                    IsModified = true;
                    bBuildAll = true;
                }
                station.StationID = firstID++;
            }

            NextStationID = firstID;
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to build peripheral ID string, used by the PLC runtime
        /// program to identify the RIO slave.
        /// </summary>
        /// <param name="stationNumber">Station number of slave</param>
        /// <returns>Peripheral ID string</returns>
        //-------------------------------------------------------------------
        public string GetPeripheralID(int stationNumber)
        {
            if (stationNumber < 0)
            {
                Program.Bug();
                return ("");
            }
            return ((Program.Network.PeripheralIDOffset + (stationNumber * 4)).ToString());
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to assign new Transfer ID values to base symbols
        /// whose ID is invalid or inconsistent. Transfer ID 0 symbols are not part
        /// of the RIO exchange mechanism (and no data space is allocated)
        /// The build will then automatically regenerate the network's program
        /// code to include the new symbols.
        /// </summary>
        /// <param name="firstID">First TransferID to use(or 0).</param>
        /// <returns>true if any changes were made, else false</returns>
        //-------------------------------------------------------------------
        public bool AssignDataTransferIDs(int firstID)
        {
            int nNextID = firstID > 0 ? firstID : NextTransferID;

            // Key is rate level + input/output, value is sym container.
            Hashtable dtaMap = new Hashtable(); // Map of trf IDs in each station
            Hashtable stationTKillMap = new Hashtable(); // IDs not to be reused
            bool bChanged = false;

            foreach (Station stn in Stations)
            {
                dtaMap.Clear();
                stationTKillMap.Clear();

                // Do the regular modules in the station
                foreach (Module module in stn.Modules)
                {
                    foreach (Symbol symbol in module.Symbols)
                    {
                        if (symbol.IsBaseSymbol) // only base symbols allocate ID range
                        {
                            if (module.TransferDisabled)
                            {
                                // The ID of a disabled module is remembered so no other group in
                                // this station takes it.
                                if (!stationTKillMap.Contains(symbol.TransferID))
                                    stationTKillMap.Add(symbol.TransferID, null);
                                symbol.TransferID = 0; // disable symbol
                                continue;
                            }
                            if (!addToList(ref dtaMap, symbol))
                                return (false);
                        }
                    }
                }

                // Do the data transfer arrays in the station
                if (stn.DataTransfers != null)
                {
                    foreach (Module module in stn.DataTransfers)
                    {
                        foreach (Symbol symbol in module.Symbols)
                        {
                            if (symbol.IsBaseSymbol) // only base symbols allocate ID range
                            {
                                if (module.TransferDisabled)
                                {
                                    if (!stationTKillMap.Contains(symbol.TransferID))
                                        stationTKillMap.Add(symbol.TransferID, null);
                                    symbol.TransferID = 0; // disable symbol
                                    continue;
                                }
                                if (!addToList(ref dtaMap, symbol))
                                    return (false);
                            }
                        }
                    }
                } 

                // When not forced with a first ID, only fix inconsistent
                // services: their IDs are marked as not to be reused.
                if (firstID <= 0)
                {
                    foreach (DictionaryEntry de in dtaMap)
                    {
                        DtaList symList = de.Value as DtaList;
                        if (symList == null)
                        {
                            Program.Bug();
                            return (false);
                        }
                        List<Symbol> sym2 = symList.Symbols;
                        int nTxId = 0;
                        bool bChange = false;
                        foreach (Symbol symbol in sym2)
                        {
                            if (symbol.TransferID <= 0)
                            {
                                bChange = true;
                                break;
                            }
                            if (nTxId == 0)
                                nTxId = symbol.TransferID;
                            else if (nTxId != symbol.TransferID) // first dup TX ID in same svr
                            {
                                bChange = true;
                                break;
                            }
                        }
                        if (bChange)
                        {
                            foreach (Symbol symbol in sym2)
                            {
                                int nID = (symbol.TransferID < 0) ?
                                    -symbol.TransferID : symbol.TransferID;
                                if (nID == 0)
                                    continue;
                                if (stationTKillMap.Contains(nID))
                                    continue;
                                stationTKillMap.Add(nID, null); // so we dont accidentally get this ID again
                            }
                        }
                    } // next service in station
                }

                // Regenerate transfer IDs for symbols in each service we found
                bool bNeedsRebuild = false;
                foreach (DictionaryEntry de in dtaMap)
                {
                    int nCurID = 0;
                    // A forced first ID renumbers every group.
                    bool bDidGen = firstID > 0;
                    DtaList symList = de.Value as DtaList;
                    List<Symbol> syms = symList.Symbols;
                    if (syms == null)
                    {
                        Program.Bug();
                        return (false);
                    }

                    // Dont reassign existing complete blocks ID's, 
                    // but force them to be complete if they are not
                    if (!bDidGen)
                    {
                        foreach (Symbol symbol in syms)
                        {
                            if (symbol.TransferID <= 0)
                            {
                                bDidGen = true;
                                break;
                            }
                            if (nCurID == 0)
                                nCurID = symbol.TransferID;
                            else if (nCurID != symbol.TransferID) // first dup TX ID in same svr
                            {
                                bDidGen = true;
                                break;
                            }
                            // A withdrawn ID is never kept, even if the group agrees on it.
                            if (stationTKillMap.Contains(symbol.TransferID))
                            {
                                bDidGen = true;
                                break;
                            }
                        }
                    }

                    // Assign symbols in service new ID.
                    if (bDidGen)
                    {
                        bNeedsRebuild = true;
                        bChanged = true;
                        foreach (Symbol symbol in syms)
                        {
                            symbol.TransferID = nNextID;
                        }
                        ++nNextID;
                    }
                } // next service in station
                if (bNeedsRebuild)
                    AddToBuildList(stn.FilePath);
            } // next station

            if (bChanged)
            {
                IsModified = true;
                NextTransferID = nNextID;
            }
            return (bChanged);
        }

        /// <summary>
        /// Adds a base symbol to the group for its direction and rate. Example keys: "I100" for
        /// inputs at rate 100 and "I100:1" for its overflow group. Flags take one byte per 8 (10
        /// flags give 2 bytes); registers take 4 bytes each (8 registers give 32 bytes).
        /// </summary>
        private bool addToList(ref Hashtable table, Symbol sym)
        {
            if (!sym.IsBaseSymbol)
            {
                Program.Bug();
                return (false);
            }

            // Byte size for this data item
            int nBytes = 0;
            if (sym.Type == "F")
                nBytes = (sym.NumberOfMedia + 7) / 8;
            else if (sym.Type == "R")
                nBytes = (sym.NumberOfMedia * 4);
            else
            {
                Program.Bug();
                return (false);
            }
            bool bIsInput = sym.Mode == Symbol.Modes.AnalogueInput || sym.Mode == Symbol.Modes.DigitalInput;
            string key = string.Format("{0}{1}", bIsInput ? 'I' : 'O', sym.TransferRate);
            string baseKey = key;
            DtaList list = null;
            int ix = 0;
            // Skips full groups to the first open one with the same key base.
            while (true)
            {
                if (!table.ContainsKey(key))
                    break;
                list = table[key] as DtaList;
                if (list == null)
                {
                    Program.Bug();
                    break;
                }
                if (!list.IsFull)
                    break;
                key = string.Format("{0}:{1}", baseKey, ++ix);
            }
            if (list == null)
            {
                list = new DtaList();
                table.Add(key, list);
            }
            else if ((nBytes + list.NumberOfBytes) > MaxTransferLengthInBytes)
            {
                list.IsFull = true;
                key = string.Format("{0}:{1}", baseKey, ++ix);
                if (table.ContainsKey(key))
                {
                    Program.Bug();
                    return (false);
                }
                list = new DtaList();
                table.Add(key, list);
            }

            // Add the totals
            list.NumberOfBytes += nBytes;
            list.Symbols.Add(sym);
            return (true);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to rename the Master symbols attached to a station after
        /// the station was renamed. Symbols that still have their default
        /// name are renamed, and symbolic addresses derived from a renamed
        /// base symbol are updated.
        /// </summary>
        /// <param name="sOldStationName">Original station name to locate
        ///                               existing Symbol names</param>
        //-------------------------------------------------------------------
        public void RenameMasterBaseAddressSymbols(ref Station station, 
            string sOldStationName)
        {
            string sOldName = Utils.GetSymbolFromName(sOldStationName);
            string sNewName = Utils.GetSymbolFromName(station.StationName);

            string oldText2 = null;
            string stationPrefix2 = null;

            bool dirty = false; // triggers file update at end of function
            foreach (Module module in station.Modules)
            {
                foreach (Symbol symbol in module.Symbols)
                {
                    // Query the default symbol name for a match
                    string sDefaultName = GetMasterSymbolName(symbol, sOldName);
                    if (string.Compare(symbol.MasterName, sDefaultName) == 0)
                    {
                        if (string.IsNullOrEmpty(symbol.OriginalMasterName))
                            symbol.OriginalMasterName = symbol.MasterName;
                        symbol.MasterName = GetMasterSymbolName(symbol, sNewName);
                        dirty = true;
                    }
                    // If base symbol uses symbolic address, remember the old name so that
                    // addresses derived from it are renamed too
                    if (symbol.IsBaseSymbol)
                    {
                        // Only a base with a blank address uses its default name in media
                        // addresses. oldText2 carries that name to the media symbols that follow.
                        oldText2 = string.IsNullOrEmpty(symbol.MasterAddress) ?
                                        sDefaultName : string.Empty;
                        stationPrefix2 = GetMasterSymbolName(symbol, sNewName);
                        // Track original symbol name for renaming
                        if (string.IsNullOrEmpty(symbol.OriginalMasterName))
                            symbol.OriginalMasterName = symbol.MasterName;
                        symbol.MasterName = stationPrefix2;
                        dirty = true;
                    }
                    else if (!string.IsNullOrEmpty(oldText2))
                    {
                        string sCheck = symbol.MasterAddress.Replace(oldText2, stationPrefix2);
                        if (sCheck != symbol.MasterAddress)
                        {
                            symbol.MasterAddress = sCheck;
                            dirty = true;
                        }
                    }
                }
            }

            if (dirty)
            {
                IsModified = true;
                AddToBuildList(MasterPath);
            }
        }

        /// <summary>
        /// Called after all renamable symbols have been renamed
        /// </summary>
        public void GlobalSymbolRenameDone()
        {
            foreach (Station station in Stations)
            {
                station.bStationRenamable = true;
                station.OriginalStationName = null;
                foreach (Module module in station.Modules)
                {
                    foreach (Symbol symbol in module.Symbols)
                    {
                        symbol.bMasterSymbolRenamable = true;
                        symbol.bSlaveSymbolRenamable = true;
                        symbol.OriginalMasterName = null;
                        symbol.OriginalSlaveName = null;
                    }
                }
                if (station.DataTransfers != null)
                {
                    foreach (Module module in station.DataTransfers)
                    {
                        foreach (Symbol symbol in module.Symbols)
                        {
                            symbol.bMasterSymbolRenamable = true;
                            symbol.bSlaveSymbolRenamable = true;
                            symbol.OriginalMasterName = null;
                            symbol.OriginalSlaveName = null;
                        }
                    }
                }
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to see if any stations or symbols were renamed.
        /// </summary>
        /// <returns></returns>
        //-------------------------------------------------------------------
        public bool GlobalSymbolRenamed()
        {
            // Renamings are ignored when global symbol renaming is not allowed
            if (!Utils.CanRenameGlobalSymbolReferences() || !bFileRead)
                return (false);

            foreach (Station station in Stations)
            {
                // Compare current (possibly changed) stationName with the previous
                if (station.bStationRenamable && station.OriginalStationName != null && string.Compare(station.OriginalStationName, station.StationName) != 0)
                    return (true); // station was renamed
                foreach (Module module in station.Modules)
                {
                    foreach (Symbol symbol in module.Symbols)
                    {
                        // Compare current (possibly changed) master name with the previous
                        // name. If they are different, then the name has been renamed.
                        if (symbol.bMasterSymbolRenamable &&
                            symbol.OriginalMasterName != null &&
                            symbol.MasterName.Length != 0)
                        {
                            if (string.Compare(symbol.OriginalMasterName, symbol.MasterName) != 0)
                                return (true);
                            // data transfer arrays also check the slave name
                            if (station.HasProgram && (module.SlotNumber == -1) && symbol.bSlaveSymbolRenamable &&
                                symbol.OriginalSlaveName != null &&
                                symbol.SlaveName.Length != 0 &&
                                string.Compare(symbol.OriginalSlaveName, symbol.SlaveName) != 0)
                            {
                                return (true);
                            }
                        }
                    }
                }
                if (station.DataTransfers != null)
                {
                    foreach (Module module in station.DataTransfers)
                    {
                        foreach (Symbol symbol in module.Symbols)
                        {
                            // Compare current (possibly changed) master name with the previous
                            // name. If they are different, then the name has been renamed.
                            if (symbol.bMasterSymbolRenamable &&
                                symbol.OriginalMasterName != null &&
                                symbol.MasterName.Length != 0)
                            {
                                if (string.Compare(symbol.OriginalMasterName, symbol.MasterName) != 0)
                                    return (true);
                                // data transfer arrays also check the slave name
                                if (station.HasProgram && (module.SlotNumber == -1) && symbol.bSlaveSymbolRenamable &&
                                    symbol.OriginalSlaveName != null &&
                                    symbol.SlaveName.Length != 0 &&
                                    string.Compare(symbol.OriginalSlaveName, symbol.SlaveName) != 0)
                                {
                                    return (true);
                                }
                            }
                        }
                    }
                }
            } // end for (Stations)
            return (false);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Called to perform build all of entire project.
        ///  Write "BuildAllRequired=1" entry in [MediaAssignment] section of the hardware file, and force rebuild of all stations.
        /// </summary>
        //-------------------------------------------------------------------
        public void ForceBuildAll()
        {
            // The flag in the hardware file makes the next build rebuild everything.
            Utils.WritePrivateProfileString(
                "MediaAssignment", "BuildAllRequired", "1", HWPath);
            foreach (Station  stn in Stations)
            {
                ForceRebuild(stn.FilePath);
            }
        }
        /// <summary>
        /// Called to force a rebuild of a file by deleting its build outputs
        /// </summary>
        /// <param name="sDevPath"></param>
        public void ForceRebuild(string sDevPath)
        {
            try
            {
                string sDir = Path.GetDirectoryName(sDevPath);
                string sRawName = Path.GetFileNameWithoutExtension(sDevPath);
                string s = Path.Combine(sDir, sRawName + ".srcrio");
                Utils.DeleteFile(s);
                s = Path.Combine(sDir, sRawName + ".pcd");
                Utils.DeleteFile(s);
                string[] list = Directory.GetFiles(sDir, "*.SRIO");
                foreach (string sFilePath in list)
                {
                    Utils.DeleteFile(sFilePath);
                }
            }
            catch
            {
            }
        }
    }	
}
