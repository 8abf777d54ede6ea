/*
 * Builds a three-row People table and prints its rows through a view sorted by Name. It then
 * converts the table to System.Data and prints its name and counts. Last, it reads a small XML
 * document into a data set and prints the rows of each table.
 */
using System;
using System.IO;
using System.Text;
using BRISANIA.DataTables;

// A caller of the library: builds a table, views it sorted, converts it and reads XML.
EF5DataTable table = new EF5DataTable("People");
table.Columns.Add("Id", typeof(int));
table.Columns.Add("Name", typeof(string));
table.Rows.Add(new object[] { 3, "Cid" });
table.Rows.Add(new object[] { 1, "Ann" });
table.Rows.Add(new object[] { 2, "Bob" });

// The rows were added with Ids 3, 1, 2, so sorting on Name prints Ann, Bob, Cid instead of the
// insertion order.
EF5DataView view = new EF5DataView(table, null, new EF5SortInfo("Name"), EF5DataViewRowState.CurrentRows);
Console.WriteLine("People sorted by Name:");
foreach (EF5DataRowView row in view)
{
    Console.WriteLine("  {0} {1}", row["Id"], row["Name"]);
}

System.Data.DataTable systemTable = table.ToSystemDataTable();
Console.WriteLine("System.Data table {0}: {1} columns, {2} rows",
    systemTable.TableName, systemTable.Columns.Count, systemTable.Rows.Count);

string xml = "<Shop><Item><Name>Pen</Name><Price>2</Price></Item><Item><Name>Ink</Name><Price>5</Price></Item></Shop>";
EF5DataSet dataSet = new EF5DataSet();
// The Shop root names the data set, and the repeated Item elements become the rows of one table.
dataSet.ReadXml(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
Console.WriteLine("Data set {0} read from XML:", dataSet.DataSetName);
foreach (EF5DataTable read in dataSet.Tables)
{
    Console.WriteLine("  table {0}", read.TableName);
    foreach (EF5DataRow row in read.Rows)
    {
        Console.WriteLine("    {0}", string.Join(", ", row.ItemArray));
    }
}
