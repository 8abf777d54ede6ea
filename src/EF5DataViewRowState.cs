/*
 * Row state filter for views, with one named value.
 */
namespace BRISANIA.DataTables
{
    public enum EF5DataViewRowState
    {
        /// <summary>
        /// 22 equals Unchanged, Added and Modified of EF5DataRowState added together.
        /// </summary>
        CurrentRows = 22
    }
}
