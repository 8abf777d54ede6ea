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

        [Fact]
        public void ReadsXmlAndRefusesADtd()
        {
            EF5DataSet ds = new EF5DataSet("Before");
            ds.ReadXml(Xml("<Shop><Item><Name>Pen</Name><Price>2</Price></Item><Item><Name>Ink</Name><Price>5</Price></Item></Shop>"));

            Assert.Equal("Shop", ds.DataSetName);
            EF5DataTable items = ds.Tables["item"];
            Assert.Equal(1, ds.Tables.Count);
            Assert.Equal(new[] { "Name", "Price" }, items.Columns.Cast<EF5DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "Ink", "5" }, items.Rows[1].ItemArray);
            items.Columns.Add("Qty", typeof(int));
            Assert.Equal(3, items.Rows[1].ItemArray.Length);
            Assert.True(items.Rows[1].IsNull("Qty"));

            Assert.Throws<XmlException>(() => ds.ReadXml(Xml("<!DOCTYPE Shop [<!ENTITY e \"x\">]><Shop><Item><Name>&e;</Name></Item></Shop>")));
            Assert.Equal("Shop", ds.DataSetName);
            Assert.Same(items, ds.Tables[0]);
            Assert.Equal(2, items.Rows.Count);
        }
    }
}
