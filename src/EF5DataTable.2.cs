/*
 * Holds a named table of columns and rows that can be built empty, from a System.Data.DataTable or
 * from another table, and turned back into a System.Data.DataTable. The copying constructors call
 * Reset first, which ties the column and row collections to this table, sets the default name and
 * makes the default view. Column changes reach every row through DeleteColumn, AddColumn and
 * InsertColumn, so each row's values keep lining up with the columns. Several properties read and
 * write through the owning data set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace BRISANIA.DataTables
{
    public class EF5DataTable
    {
        public EF5DataTable()
        {
            Reset();
        }

        public EF5DataTable(string tableName)
        {
            Reset();
            _tableName = tableName;
        }

        /// <summary>
        /// Columns come over as a new collection, each primary key column as a new column object,
        /// and each row as a new row pointed at this table before it is added.
        /// </summary>
        public EF5DataTable(System.Data.DataTable table)
        {
            Reset();
            _tableName = table.TableName;

            // Copy columns.
            _columns = new EF5DataColumnCollection(table.Columns);
            // The collection that Reset pointed at this table has just been replaced, so the new
            // one is linked here.
            _columns.Table = this;

            // Copy primary keys.
            int constraintCount = table.PrimaryKey.Length;
            _primaryKey = new EF5DataColumn[constraintCount];

            for (int i = 0; i < constraintCount; i++)
            {
                _primaryKey[i] = new EF5DataColumn(table.PrimaryKey[i]);
            }

            // Copy rows.
            int numRows = table.Rows.Count;

            for (int r = 0; r < numRows; r++)
            {
                EF5DataRow row = new EF5DataRow(table.Rows[r]);
                row.Table = this;
                _rows.Add(row);
            }
        }

        /// <summary>
        /// Copy constructor that follows the same steps as the DataTable one.
        /// </summary>
        public EF5DataTable(EF5DataTable table)
        {
            Reset();
            _tableName = table.TableName;

            // Copy columns.
            _columns = new EF5DataColumnCollection(table.Columns);
            _columns.Table = this;

            // Copy primary keys.
            int constraintCount = table.PrimaryKey.Length;
            _primaryKey = new EF5DataColumn[constraintCount];

            for (int i = 0; i < constraintCount; i++)
            {
                _primaryKey[i] = new EF5DataColumn(table.PrimaryKey[i]);
            }

            // Copy rows.
            int numRows = table.Rows.Count;

            for (int r = 0; r < numRows; r++)
            {
                EF5DataRow row = new EF5DataRow(table.Rows[r]);
                row.Table = this;
                _rows.Add(row);
            }
        }

        /// <summary>
        /// Only the serialization info and context are stored; Reset does not run, so the name
        /// stays null, no default view exists and the collections keep their field initializers.
        /// </summary>
        public EF5DataTable(SerializationInfo info, StreamingContext context)
        {
            this.info = info;
            this.context = context;
        }

        internal int IndexOf(string columnName)
        {
            return _columns.IndexOf(columnName);
        }

        /// <summary>
        /// Builds a table with the same name and a new column collection, and hands the rows to the
        /// row collection's constructor with the new table; the new table keeps an empty primary
        /// key and no data set.
        /// </summary>
        public EF5DataTable Copy()
        {
            EF5DataTable newTable = new EF5DataTable();
            newTable.TableName = TableName;
            newTable._columns = new EF5DataColumnCollection(Columns);
            newTable._columns.Table = newTable;

            newTable._rows = new EF5DataRowCollection(newTable, _rows);

            return newTable;
        }

        /// <summary>
        /// Replaces all rows with rows from NewRow; each gets an array the length of the source
        /// row's values, and those values are copied into it by position.
        /// </summary>
        public void PopulateFrom(EF5DataTable oldTable)
        {
            _rows.Clear();

            foreach (EF5DataRow dr in oldTable.Rows)
            {
                EF5DataRow row = NewRow();
                row.ItemArray = new Object[dr.ItemArray.Length];
                dr.ItemArray.CopyTo(row.ItemArray, 0);

                _rows.Add(row);
            }
        }

        /// <summary>
        /// Both do nothing, so LoadDataRow works without calling them.
        /// </summary>
        public void BeginLoadData() { }

        public void EndLoadData() { }

        /// <summary>
        /// The row's width comes from data, not from the column count, and the values are copied
        /// into a new array before the row is added.
        /// </summary>
        public EF5DataRow LoadDataRow(Object[] data, bool test)
        {
            EF5DataRow row = NewRow();
            row.ItemArray = new Object[data.Length];
            data.CopyTo(row.ItemArray, 0);
            this.Rows.Add(row);

            return row;
        }

        /// <summary>
        /// The row is made through the overridable NewRowFromBuilder, linked to this table and
        /// given one null slot per column, but is not added to Rows.
        /// </summary>
        public EF5DataRow NewRow()
        {
            EF5DataRowBuilder rowBuilder = new EF5DataRowBuilder(this, 0);
            EF5DataRow row = NewRowFromBuilder(rowBuilder);
            row.Table = this;
            row.ItemArray = new Object[_columns.Count];

            return row;
        }

        /// <summary>
        /// inicializace tabulky - bez parametru
        /// </summary>
        public void Reset()
        {
            // The collections must be emptied and pointed at this table before the default view is
            // made, since the view is built over this table.
            _rows.Clear();
            _rows.Table = this;

            _columns.Table = this;
            _columns.Clear();
            
            _tableName = DEFAULT_TABLE_NAME;

            _defaultView = new EF5DataView(this);
        }

        /// <summary>
        /// Only the rows change here; _columns is not touched.
        /// </summary>
        internal void DeleteColumn(int columnPos)
        {
            foreach (EF5DataRow r in _rows)
            {
                r.DeleteColumn(columnPos);
            }
        }

        /// <summary>
        /// Each row gets one more slot of dataType at its end; _columns is not touched here.
        /// </summary>
        internal void AddColumn(string columnName, Type dataType)
        {
            foreach (EF5DataRow r in _rows)
            {
                r.AddColumnToEnd(dataType);
            }
        }

        internal void InsertColumn(int pos, EF5DataColumn col)
        {
            foreach (EF5DataRow r in _rows)
            {
                r.InsertColumnAt(pos, col.DataType);
            }
        }

        /// <summary>
        /// Columns, name and primary key stay; the default view is replaced, so a view taken
        /// earlier from DefaultView is no longer the table's default.
        /// </summary>
        public void Clear()
        {
            _rows.Clear();
            _defaultView = new EF5DataView(this);
        }

        /// <summary>
        /// Each row's values are added in column order, so every row's values must fit the
        /// converted columns.
        /// </summary>
        public DataTable ToSystemDataTable()
        {
            DataTable table = new DataTable(_tableName);

            System.Data.DataColumn[] cols = _columns.ToSystemDataColumns();
            table.Columns.AddRange(cols);

            foreach (EF5DataRow r in _rows)
            {
                table.Rows.Add(r.ItemArray);
            }

            return table;
        }

        /// <summary>
        /// Returns Copy, so the rows come along with the columns.
        /// </summary>
        public EF5DataTable Clone()
        {
            return this.Copy();
        }

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>
        /// Subclasses can override these two to make NewRow create their own row type.
        /// </summary>
        protected virtual Type GetRowType() { return typeof(EF5DataRow); }
        protected virtual EF5DataRow NewRowFromBuilder(EF5DataRowBuilder builder) { return new EF5DataRow(builder); }

        // properties
        public EF5DataSet DataSet { get; set; }

        public EF5DataRowCollection Rows { get { return _rows; } }

        public EF5DataColumnCollection Columns { get { return _columns; } }

        public EF5DataView DefaultView { get { return _defaultView; } }

        public string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                // With a data set present, it is told both the old and new name; without one, only
                // the field changes.
                string oldTableName = _tableName;
                _tableName = value;

                if (DataSet != null)
                    DataSet.RenameTable(oldTableName, value);
            }
        }

        public EF5DataColumn[] PrimaryKey { get { return _primaryKey; } set { _primaryKey = value; } }

        public EF5DataRow this[int index] { get { return _rows[index]; } set { _rows[index] = value; } }

        /// <summary>
        /// These four forward to DataSet and throw NullReferenceException when the table has no
        /// data set.
        /// </summary>
        public bool CaseSensitive { get { return DataSet.CaseSensitive; } set { DataSet.CaseSensitive = value; } }

        public string Locale { get { return DataSet.Locale; } set { DataSet.Locale = value; } }

        public string Namespace { get { return DataSet.Namespace; } set { DataSet.Namespace = value; } }

        public string Prefix { get { return DataSet.Prefix; } set { DataSet.Prefix = value; } }

        public int MinimumCapacity { get; set; }

        /// <summary>
        /// Initialized here because Reset clears and links them before any constructor replaces
        /// them.
        /// </summary>
        private EF5DataColumnCollection _columns = new EF5DataColumnCollection();
        private EF5DataRowCollection _rows = new EF5DataRowCollection();

        private EF5DataColumn[] _primaryKey = new EF5DataColumn[0];
        private string _tableName;
        private EF5DataView _defaultView;

        private SerializationInfo info;
        private StreamingContext context;

        private const string DEFAULT_TABLE_NAME = "NewTable";


    }
}
