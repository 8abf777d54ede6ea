/*
 * Tests views over a table: default order, row filters given as delegates, sorts on one or several
 * columns in either direction, and Find. Column reads one named value from each row in view order.
 * Sorted builds a view over current rows with the given sort.
 */
using System.Collections.Generic;
using System.Linq;
using BRISANIA.DataTables;
using Xunit;

namespace BRISANIA.DataTables.Tests
{
    public class ViewTests
    {
        private static List<object> Column(EF5DataView view, string name)
        {
            return view.Cast<EF5DataRowView>().Select(r => r[name]).ToList();
        }

        private static EF5DataView Sorted(EF5DataTable table, EF5SortInfo sort)
        {
            return new EF5DataView(table, null, sort, EF5DataViewRowState.CurrentRows);
        }

        [Fact]
        public void ListsRowsInTableOrderWithoutASort()
        {
            EF5DataTable table = TableTests.People();
            // Shows four ways to obtain a view; the last starts with no table and is handed one
            // afterwards. With no sort, each must list rows in table order 3, 1, 2.
            EF5DataView[] views = { table.DefaultView, new EF5DataSet().DefaultViewManager.CreateDataView(table), new EF5DataView(table), new EF5DataView() };
            views[3].Table = table;
            foreach (EF5DataView view in views)
            {
                Assert.Equal(3, view.Count);
                Assert.Equal("Ann", view[1]["Name"]);
                Assert.Equal(new object[] { 3, 1, 2 }, Column(view, "Id"));
            }

            // A filter or sort set after construction must take effect on the next enumeration.
            views[2].RowFilter = r => (int)r["Id"] != 1;
            Assert.Equal(new object[] { 3, 2 }, Column(views[2], "Id"));
            views[3].Sort = new EF5SortInfo("Id");
            Assert.Equal(new object[] { 1, 2, 3 }, Column(views[3], "Id"));
        }

        [Fact]
        public void SortsDescendingWhateverTheTableOrder()
        {
            EF5DataTable table = TableTests.People();
            Assert.Equal(new object[] { 3, 2, 1 }, Column(Sorted(table, new EF5SortInfo("Id", false)), "Id"));

            // Removing Cid and adding it back leaves the clone in ascending order 1, 2, 3. The
            // descending sort must still yield 3, 2, 1, so it cannot rely on the table order.
            EF5DataTable ordered = table.Clone();
            ordered.Rows.RemoveAt(0);
            ordered.Rows.Add(new object[] { 3, "Cid" });
            EF5DataView view = Sorted(ordered, new EF5SortInfo("Id", false));
            Assert.Equal(new object[] { 3, 2, 1 }, Column(view, "Id"));
            view.RowFilter = r => (int)r["Id"] > 1;
            Assert.Equal(new object[] { 3, 2 }, Column(view, "Id"));

            ordered.Rows.Clear();
            Assert.Equal(0, Sorted(ordered, new EF5SortInfo("Id", false)).Count);
        }

        [Fact]
        public void SortsAndFindsBySeveralColumns()
        {
            EF5DataTable table = new EF5DataTable("T");
            table.Columns.Add("A", typeof(int));
            table.Columns.Add("B", typeof(string));
            // The rows are (2,a), (1,z), (2,x), (1,b). Sorting by A then B ascending gives (1,b),
            // (1,z), (2,a), (2,x), which reads b, z, a, x in column B. Sorting descending reverses
            // this to x, a, z, b.
            table.Rows.Add(new object[] { 2, "a" });
            table.Rows.Add(new object[] { 1, "z" });
            table.Rows.Add(new object[] { 2, "x" });
            table.Rows.Add(new object[] { 1, "b" });

            string[] names = { "A", "B" };
            EF5DataView view = new EF5DataView(table);
            view.Sort = new EF5SortInfo(names);
            // Building the sort info must leave the caller's array of names unchanged.
            Assert.Equal(new[] { "A", "B" }, names);
            Assert.Equal("A, B ASC", view.Sort.ToString());
            Assert.Equal(new object[] { "b", "z", "a", "x" }, Column(view, "B"));
            Assert.Equal(new object[] { "x", "a", "z", "b" }, Column(Sorted(table, new EF5SortInfo(names, false)), "B"));

            Assert.Equal(1, view.Find(new object[] { 1, "z" }));
            Assert.Equal(2, view.Find(new object[] { 2, "x" }));
            // A key that matches no row yields -1.
            Assert.Equal(-1, view.Find(new object[] { 1, "x" }));
        }
    }
}
