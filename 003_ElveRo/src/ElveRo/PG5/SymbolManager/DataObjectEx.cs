/*
 * A clipboard data object that fetches the requested data from the base class and returns it
 * unchanged. Each request for the CF_PG5_INTERNAL format, matched case-insensitively, also raises
 * ObjectPastedEvent.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;

namespace ElveRo.PG5.SymbolManager
{
    class DataObjectEx : DataObject, System.Runtime.InteropServices.ComTypes.IDataObject
    {
        public event ObjectPasted ObjectPastedEvent;

        public override object GetData(string format)
        {
            object returnObj = base.GetData(format);
            if (string.Compare(format, "CF_PG5_INTERNAL", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (ObjectPastedEvent != null)
                {
                    ObjectPastedEvent();
                }
            }
            return returnObj;
        }
    }
}
