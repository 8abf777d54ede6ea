/*
 * Serializable mapping kinds numbered one to four; zero matches none of them.
 */
using System;

namespace BRISANIA.DataTables
{
    [Serializable]
    public enum EF5MappingType
    {
        Element = 1,
        Attribute = 2,
        SimpleContent = 3,
        Hidden = 4
    }
}
