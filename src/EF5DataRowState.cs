using System;
using System.Linq;


namespace BRISANIA.DataTables
{
    /// <summary>
    /// Values are distinct powers of two, so states can be combined with bitwise OR.
    /// </summary>
    [Flags]
    public enum EF5DataRowState
    {
        Detached = 1,
        //
        // Summary:
        //     The row was not changed.
        Unchanged = 2,
        //
        // Summary:
        //     The row was added to the table.
        Added = 4,
        //
        // Summary:
        //     The row was deleted from a table.
        Deleted = 8,
        //
        // Summary:
        //     The row was changed.
        Modified = 16
    }
}
