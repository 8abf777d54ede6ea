/*
 * Tests the table type in several ways: building columns and rows in code, bulk loading, deep
 * copies, trading tables with System.Data, typed subclasses, and the CopyToDataTable query
 * extension. People builds the shared three-row fixture that ViewTests and DataSetTests also use.
 * Column and row lookups by name are expected to ignore case. Each change to the columns is
 * expected to resize every existing row's item array to match.
 */
using System;
using System.Linq;
using BRISANIA.DataTables;
using Xunit;

namespace BRISANIA.DataTables.Tests
{
    public class TableTests
    {
        /// <summary>
        /// The rows are entered with Ids 3, 1, 2, so tests can tell table order apart from sorted
        /// order.
        /// </summary>
        internal static EF5DataTable People()
        {
            EF5DataTable table = new EF5DataTable("People");
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add(new EF5DataColumn("Name", typeof(string)));
            table.Rows.Add(new object[] { 3, "Cid" });
            table.Rows.Add(new object[] { 1, "Ann" });
            table.Rows.Add(new object[] { 2, "Bob" });
            return table;
        }

        [Fact]
        public void BuildsATableInCode()
        {
            EF5DataTable table = People();
            table.Columns.Add("Age", typeof(int));
            table.Columns.Add(new EF5DataColumn("City", typeof(string)));
            table.Columns.Add("Note");
            EF5DataColumn first = new EF5DataColumn("First", typeof(string));
            // Index -1 puts First at the front. The column list then goes from Id, Name, Age,
            // City, Note to First, Id, Mid, Name, Age, City, Note. Removing name and renaming Age
            // gives the asserted order.
            table.Columns.InsertAfter(-1, first);
            table.Columns.InsertAfter(1, new EF5DataColumn("Mid", typeof(int)));
            table.Columns.Remove("name");
            table.Columns["AGE"].ColumnName = "Years";

            Assert.Equal(new[] { "First", "Id", "Mid", "Years", "City", "Note" },
                table.Columns.Cast<EF5DataColumn>().Select(c => c.ColumnName));
            Assert.True(table.Columns.Contains("years"));
            Assert.False(table.Columns.Contains("Age"));
            Assert.Equal(3, table.Columns.IndexOf("YEARS"));
            Assert.All(table.Rows.Cast<EF5DataRow>(), r => Assert.Equal(6, r.ItemArray.Length));

            // Row 1 is Ann, whose Id is 1. Index 1 now points to Id because First occupies index
            // 0. The columns added later start out null.
            EF5DataRow row = table.Rows[1];
            Assert.Equal(1, row[1]);
            Assert.Equal(1, row["id"]);
            Assert.True(row.IsNull(first));
            Assert.True(row.IsNull("Years"));
            row["Years"] = 40;
            Assert.False(row.IsNull("years"));
            Assert.Equal(40, row[table.Columns[3]]);

            // The new row is not in the table until InsertAt. The rows become 4, 3, 1, 2; removing
            // index 1 twice leaves 4 and 2.
            EF5DataRow added = table.NewRow();
            added["Id"] = 4;
            table.Rows.InsertAt(0, added);
            table.Rows.Remove(table.Rows[1]);
            table.Rows.RemoveAt(1);
            Assert.Equal(new object[] { 4, 2 }, table.Rows.Cast<EF5DataRow>().Select(r => r["Id"]));
            Assert.Equal(2, table.ToSystemDataTable().Rows.Count);
            table.Rows.Clear();
            Assert.Equal(0, table.Rows.Count);
        }

        [Fact]
        public void BulkLoadAppendsRows()
        {
            EF5DataTable table = new EF5DataTable("T");
            table.Columns.Add("Id", typeof(int));
            // The same buffer is passed to both loads. The first row must still read 1 after
            // buffer[0] changes, so LoadDataRow has to take its own copy of the values.
            object[] buffer = { 1 };
            table.BeginLoadData();
            table.LoadDataRow(buffer, true);
            buffer[0] = 2;
            EF5DataRow last = table.LoadDataRow(buffer, false);
            table.EndLoadData();

            Assert.Equal(2, table.Rows.Count);
            Assert.Same(last, table.Rows[1]);
            Assert.Equal(new object[] { 1, 2 }, table.Rows.Cast<EF5DataRow>().Select(r => r["id"]));
        }

        [Fact]
        public void CopiesOwnTheirRows()
        {
            EF5DataTable table = People();
            // Copy, Clone and the copy constructor are each expected to copy rows and columns. A
            // row edit or an added column in a copy must not reach the source, which keeps 2
            // columns.
            EF5DataTable[] copies = { table.Copy(), table.Clone(), new EF5DataTable(table) };
            foreach (EF5DataTable copy in copies)
            {
                Assert.Equal("People", copy.TableName);
                Assert.Equal(2, copy.Columns.Count);
                Assert.Equal(3, copy.Rows.Count);
                copy.Rows[0]["Name"] = "Changed";
                copy.Columns.Add("Extra");
                Assert.Equal("Cid", table.Rows[0]["Name"]);
                Assert.Equal(3, copy.Rows[0].ItemArray.Length);
            }
            Assert.Equal(2, table.Rows[0].ItemArray.Length);

            EF5DataTable target = table.Clone();
            target.Rows.Clear();
            target.Rows.Add(new object[] { 9, "Old" });
            // PopulateFrom replaces the target's own row (9, Old) with copies of the source rows.
            // The copies belong to the target, so editing them leaves the source untouched.
            target.PopulateFrom(table);
            Assert.Equal(new object[] { 3, 1, 2 }, target.Rows.Cast<EF5DataRow>().Select(r => r["Id"]));
            Assert.Same(target, target.Rows[0].Table);
            target.Rows[0]["Name"] = "Changed";
            Assert.Equal("Cid", table.Rows[0]["Name"]);
        }

        [Fact]
        public void TradesTablesWithSystemData()
        {
            System.Data.DataTable source = new System.Data.DataTable("Stock");
            source.Columns.Add("K", typeof(int));
            source.Columns.Add("V", typeof(string));
            source.Rows.Add(1, "a");
            source.Rows.Add(2, "b");

            // A table built from a System.Data table is expected to keep its name, and to find
            // columns by name ignoring case.
            EF5DataTable table = new EF5DataTable(source);
            Assert.Equal("b", table.Rows[1]["v"]);
            table.Columns.Add("L", typeof(string));
            // The columns go from K, V, L to K, M, V, L, and removing V leaves K, M, L, which
            // makes the three-value row fit.
            table.Columns.InsertAfter(0, new EF5DataColumn("M", typeof(int)));
            table.Columns.Remove("V");
            table.Rows.Add(new object[] { 3, 30, "c" });
            Assert.Equal(3, new EF5DataView(table, null, new EF5SortInfo("K"), EF5DataViewRowState.CurrentRows).Count);

            System.Data.DataTable back = table.ToSystemDataTable();
            Assert.Equal("Stock", back.TableName);
            Assert.Equal(new[] { "K", "M", "L" }, back.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(typeof(int), back.Columns["M"].DataType);
            // Row 1 held (2, "b"). Dropping V removed "b", and the added columns M and L were
            // never set, so they come back as DBNull.
            Assert.Equal(new object[] { 2, DBNull.Value, DBNull.Value }, back.Rows[1].ItemArray);
            Assert.Equal(new object[] { 3, 30, "c" }, back.Rows[2].ItemArray);
        }

        private class PersonRow : EF5DataRow
        {
            public PersonRow(EF5DataRowBuilder builder) : base(builder) { }

            public string Name { get { return (string)this["Name"]; } }
        }

        private class PersonTable : EF5TypedTableBase<PersonRow>
        {
            public PersonTable()
            {
                Columns.Add("Name", typeof(string));
            }

            /// <summary>
            /// Overriding this factory makes NewRow and Rows.Add(object[]) both produce PersonRow
            /// instances, which lets the table enumerate as PersonRow.
            /// </summary>
            protected override EF5DataRow NewRowFromBuilder(EF5DataRowBuilder builder)
            {
                return new PersonRow(builder);
            }
        }

        [Fact]
        public void TypedTableMakesAndEnumeratesItsRowType()
        {
            PersonTable table = new PersonTable();
            EF5DataRow row = table.NewRow();
            Assert.IsType<PersonRow>(row);
            row["Name"] = "Ann";
            table.Rows.Add(row);
            // A row added from a value array must also come out as a PersonRow, or the Select
            // below would fail on it.
            table.Rows.Add(new object[] { "Bob" });

            Assert.Equal(new[] { "Ann", "Bob" }, table.Select(p => p.Name));
        }

        [Fact]
        public void CopyToDataTableMakesOrFillsATable()
        {
            EF5DataTable table = People();
            // Keeps the rows with Id above 1, which are Cid (3) and Bob (2), in table order.
            var query = table.Rows.Cast<EF5DataRow>().Where(r => (int)r["Id"] > 1);

            // With no target, the result takes its column names and types from the source rows.
            EF5DataTable result = query.CopyToDataTable();
            Assert.Equal(new[] { "Id", "Name" }, result.Columns.Cast<EF5DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(typeof(int), result.Columns["Id"].DataType);
            Assert.Equal(new object[] { "Cid", "Bob" }, result.Rows.Cast<EF5DataRow>().Select(r => r["Name"]));

            // Passing a target appends the same two rows again, making 4. The appended rows are
            // copies, so editing them does not change the source.
            query.CopyToDataTable(result);
            Assert.Equal(4, result.Rows.Count);
            result.Rows[2]["Name"] = "Changed";
            Assert.Equal("Cid", table.Rows[0]["Name"]);

            // An empty sequence is expected to throw InvalidOperationException when no target
            // table is given.
            Assert.Throws<InvalidOperationException>(() => query.Where(r => false).CopyToDataTable());
        }
    }
}
