/*
 * Holds two plain data carriers: an Action that pairs a command from a fixed list with six untyped
 * parameters and undo fields, and event arguments that give an event kind with a station ID.
 * Callers fill and read the public fields directly.
 */
namespace ElveRo.PG5.SRIO
{
    using System;

    public class Action
    {
        public Commands Command;
        /// <summary>
        /// The parameters are typed as Object, so readers must cast each one back to the type its
        /// producer stored.
        /// </summary>
        public Object Param1;
        public Object Param2;
        public Object Param3;
        public Object Param4;
        public Object Param5;
        public Object Param6;

        /// <summary>
        /// The undo fields start out null, and UndoCellIndex at 0, until a caller sets them.
        /// </summary>
        public Object UndoData = null;
        public MediaMappingView2.TagData UndoNodeTagData = null;
        public int UndoCellIndex;

        public enum Commands
        {
            /// <summary>
            /// None is 0, so a new Action's Command is None until it is assigned.
            /// </summary>
            None = 0,
            NewStation,
            ModifyStation,
            DeleteStations,
            DeleteAllStations,
            RenumberIPAddresses,
            RenumberMasterAddresses,
            DeleteSymbols,
            RestoreDefaultSymbols,
            RenameMasterSymbols,
            RenameSlaveSymbols,
            TransferDisable,
            NewDataTransferArray,
            EditDataTransferArray,
            DeleteDataTransferArray,
            RenumberSlaveAddresses,
            RenumberIDs,
            ModifyTransferRates,
            ChangeTransferRates,
            ChangeTransferRate,
            PasteStation,
            PasteSymbols,
            PasteDataTransferArray,
            PasteComments,
            FindAndReplace,
            FindAndReplaceAll,
            EditSymbol,
            EditComment,
            EditTagNames,
            EditBaseAddress,
            EditDiagFlagAddress,
            DeleteBaseAddress,
            PasteBaseAddress
        }
    }

    public class UpdateEventArgs : EventArgs
    {
        public enum EventType
        {
            None = 0,
            SelectStation,
            AddStation,
            ModifyStation,
            RenameStation,
            DeleteStation,
            DeviceConfigChanged,
            MasterAddressesRenumbered
        }

        public EventType Type;
        public int StationID;

        /// <summary>
        /// Leaves Type at None and StationID at 0.
        /// </summary>
        public UpdateEventArgs()
        { }

        public UpdateEventArgs(EventType eventType, int stationID)
        {
            Type = eventType;
            StationID = stationID;
        }

    }
}
