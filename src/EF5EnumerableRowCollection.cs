/*
 * Enumerable set of rows that also reports its element type and source table.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRISANIA.DataTables
{
    public interface EF5EnumerableRowCollection : IEnumerable
    {
        Type ElementType { get; }

        EF5DataTable Table { get; }
    }
}
