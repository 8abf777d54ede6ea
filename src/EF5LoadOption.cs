/*
 * Load choices numbered one to three, so the zero default names none of them.
 */
namespace BRISANIA.DataTables
{
    public enum EF5LoadOption
    {
        OverwriteChanges = 1,
        PreserveChanges = 2,
        Upsert = 3,
    }
}
