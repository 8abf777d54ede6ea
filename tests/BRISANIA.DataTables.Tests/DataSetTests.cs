/*
 * Tests the data set's table collection, its Copy, Clear and PopulateFrom operations, conversion
 * to and from System.Data, and XML reading. Table lookups by name are expected to ignore case.
 * AssertRenamedInPlace is run after each structural change to check that a renamed table keeps its
 * position and its owning set. CaseSensitive, Locale, Namespace and Prefix set on the set or on
 * one table are expected to read back the same from the other tables.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using BRISANIA.DataTables;
using Xunit;

namespace BRISANIA.DataTables.Tests
{
    public class DataSetTests
    {
        private static Stream Xml(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Renames one table, then checks four things: a lowercased lookup of the new name finds
        /// it, its index is unchanged, the old name no longer resolves, and it still belongs to ds.
        /// </summary>
        private static void AssertRenamedInPlace(EF5DataSet ds, string oldName, string newName)
        {
            EF5DataTable table = ds.Tables[oldName];
            int pos = ds.Tables.IndexOf(oldName);
            table.TableName = newName;
            Assert.Same(table, ds.Tables[newName.ToLower()]);
            Assert.Equal(pos, ds.Tables.IndexOf(newName));
            Assert.Null(ds.Tables[oldName]);
            Assert.Same(ds, table.DataSet);
        }

        [Fact]
        public void KeepsTablesByName()
        {
            EF5DataSet ds = new EF5DataSet("Shop");
            EF5DataTable people = TableTests.People();
            ds.Tables.Add(people);
            EF5DataTable orders = ds.Tables.Add("Orders");
            Assert.Same(people, ds.Tables["PEOPLE"]);
            Assert.True(ds.Tables.Contains("orders"));
            Assert.Equal(1, ds.Tables.IndexOf("Orders"));
            Assert.Null(ds.Tables["Nothing"]);
            ds.CaseSensitive = true;
            orders.Locale = "cs-CZ";
            people.Namespace = "urn:shop";
            people.Prefix = "s";
            Assert.True(orders.CaseSensitive);
            Assert.Equal("cs-CZ", people.Locale);
            Assert.Equal("urn:shop", ds.Namespace);
            Assert.Equal("s", orders.Prefix);

            // The name matches Orders except for case, so the new table takes an existing slot
            // instead of becoming a third one, and the count stays 2.
            EF5DataTable replacement = new EF5DataTable("orders");
            ds.Tables.Add(replacement);
            Assert.Equal(2, ds.Tables.Count);
            AssertRenamedInPlace(ds, "Orders", "Sales");

            // The copy holds new table objects, so renaming People in the copy must leave the
            // original reachable as People (checked further down).
            EF5DataSet copy = ds.Copy();
            Assert.Equal("Shop", copy.DataSetName);
            Assert.NotSame(people, copy.Tables["People"]);
            AssertRenamedInPlace(copy, "People", "X");
            // The source set had CaseSensitive turned on, but the copied tables are expected to
            // report false.
            Assert.False(copy.Tables[0].CaseSensitive);
            // A table added after copying must also rename in place, which shows the copy's name
            // lookup tracks later additions.
            copy.Tables.Add(new EF5DataTable("Later"));
            AssertRenamedInPlace(copy, "Later", "Latest");
            Assert.Same(people, ds.Tables["People"]);

            // The copy holds X, Sales and Latest in that order, so removing Sales moves Latest
            // from index 2 to 1.
            copy.Tables.Remove("Sales");
            Assert.Equal(1, copy.Tables.IndexOf("Latest"));
            Assert.False(copy.Tables.Contains("Sales"));

            EF5DataSet target = ds.Copy();
            // Clear resets the set name to "dataset" and empties the rows but keeps the tables, so
            // People still resolves with 0 rows.
            target.Clear();
            Assert.Equal("dataset", target.DataSetName);
            Assert.Equal(0, target.Tables["People"].Rows.Count);
            target.PopulateFrom(ds);
            Assert.Equal("Shop", target.DataSetName);
            Assert.Equal(3, target.Tables["People"].Rows.Count);

            // The conversion keeps the table order and the row order, so row 1 of People is Ann
            // (Id order 3, 1, 2).
            System.Data.DataSet system = ds.ToSystemDataSet();
            Assert.Equal("Shop", system.DataSetName);
            Assert.Equal(new[] { "People", "Sales" }, system.Tables.Cast<System.Data.DataTable>().Select(t => t.TableName));
            Assert.Equal(new object[] { 1, "Ann" }, system.Tables["People"].Rows[1].ItemArray);

            // After the round trip the set must still find People by the lowercase name "people".
            EF5DataSet back = new EF5DataSet(system);
            Assert.Equal("Shop", back.DataSetName);
            Assert.Equal("Ann", back.Tables["people"].Rows[1]["Name"]);
            AssertRenamedInPlace(back, "People", "B");
        }

        [Fact]
        public void ReadsXmlAndRefusesADtd()
        {
            EF5DataSet ds = new EF5DataSet("Before");
            // The set was named Before; reading replaces that name with the Shop root element's
            // name.
            ds.ReadXml(Xml("<Shop><Item><Name>Pen</Name><Price>2</Price></Item><Item><Name>Ink</Name><Price>5</Price></Item></Shop>"));

            Assert.Equal("Shop", ds.DataSetName);
            EF5DataTable items = ds.Tables["item"];
            Assert.Equal(1, ds.Tables.Count);
            Assert.Equal(new[] { "Name", "Price" }, items.Columns.Cast<EF5DataColumn>().Select(c => c.ColumnName));
            // The values stay strings as read, so Price is "5" and not the number 5.
            Assert.Equal(new object[] { "Ink", "5" }, items.Rows[1].ItemArray);
            // Adding a column widens the existing rows from 2 to 3 values, and the new value
            // starts out null.
            items.Columns.Add("Qty", typeof(int));
            Assert.Equal(3, items.Rows[1].ItemArray.Length);
            Assert.True(items.Rows[1].IsNull("Qty"));

            // A document with a DTD is expected to fail with XmlException and to leave the set
            // unchanged: same name, same table object, same two rows.
            Assert.Throws<XmlException>(() => ds.ReadXml(Xml("<!DOCTYPE Shop [<!ENTITY e \"x\">]><Shop><Item><Name>&e;</Name></Item></Shop>")));
            Assert.Equal("Shop", ds.DataSetName);
            Assert.Same(items, ds.Tables[0]);
            Assert.Equal(2, items.Rows.Count);
        }
    }
}
