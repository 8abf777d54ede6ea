/*
 * Makes a view of a table with no filter, an empty sort and current rows.
 */
namespace BRISANIA.DataTables
{
    public class EF5DataViewManager
    {
        public EF5DataView CreateDataView(EF5DataTable table)
        {
            return new EF5DataView(table);
        }
    }
}
