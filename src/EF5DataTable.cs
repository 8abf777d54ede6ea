/*
 * Mirrors part of the ADO.NET in-memory table model: a data set holds named tables, a table holds
 * column and row collections, rows keep their values in an object array, and row views and a row
 * builder sit beside them. Tables and columns are found by name through a dictionary from the
 * upper-cased name to the position in a parallel list, so every add, insert, remove or rename must
 * keep that dictionary and list in step. Column changes flow from EF5DataColumnCollection into its
 * owning EF5DataTable, and a column's name and type setters call back into its collection to rekey
 * or retype the lookup. EF5DataSet loads itself from XML or a System.Data.DataSet, copies itself
 * table by table, and can rebuild a System.Data.DataSet.
 */
using System.Runtime.Serialization;
using System.Collections;
using System.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace BRISANIA.DataTables
{
    //Local copy of various ADO.net Datatable Objects

    //The builder (See MSDN http://msdn.microsoft.com/en-us/library/system.data.datarowbuilder%28v=vs.110%29.aspx)
    public sealed class EF5DataRowBuilder
    {
        #region constructor

        /// <summary>
        /// Initializes a new instance of the BRISANIA.DataTables.EF5DataRowBuilder class.
        /// </summary>
        /// <param name="table">table to link to this builder (one time only)</param>
        /// <param name="record">Record that constructed the BRISANIA.DataTables.EF5DataRow</param>
        public EF5DataRowBuilder(EF5DataTable table, int record)
        {
            // EF5DataRow's builder constructor reads both fields: _record becomes the row's
            // temporary record number and _table becomes its owning table.
            _table = table;
            _record = record;
        }

        #endregion constructor

        #region fields

        /// <summary>
        /// Internal so that EF5DataRow can read them directly without accessors.
        /// </summary>
        internal readonly EF5DataTable _table; //Internal table reference
        internal int _record; //Link to the record number

        #endregion fields
    }

    //Datatable from http://msdn.microsoft.com/en-us/library/system.data.datatable%28v=vs.110%29.aspx
    public abstract class EF5TypedTableBase<T> : EF5DataTable, IEnumerable<T> where T : EF5DataRow
    {
        #region public functions

        /// <summary>
        /// Protected, so only derived typed tables can be created; construction is left entirely to
        /// EF5DataTable.
        /// </summary>
        protected EF5TypedTableBase() : base()
        {
        }

        /// <summary>
        /// The serialization constructor passes straight through to EF5DataTable's.
        /// </summary>
        protected EF5TypedTableBase(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion

        public IEnumerator<T> GetEnumerator()
        {
            // Cast<T> converts each row as enumeration reaches it, so a row that is not a T throws
            // InvalidCastException only when it is reached, not when GetEnumerator is called.
            return this.Rows.Cast<T>().GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator reuses the typed one, so both walk the rows in the same
        /// order.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

    }

    //Data row collection from http://msdn.microsoft.com/en-us/library/system.data.datarowcollection%28v=vs.110%29.aspx
    public class EF5DataRowCollection : IEnumerable
    {
        #region constants

        private const int DELTA_SIZE = 500;

        #endregion constants

        #region public functions

        public EF5DataRowCollection()
        {
            // No table is set here, so Add(object[]) would have no table to call NewRow on until
            // the Table property is assigned.
            _rows = new List<EF5DataRow>();
        }

        /// <summary>
        /// Builds one new row per source row through the new table's NewRow. Each row gets its own
        /// value array, but the value objects themselves are shared with the source, because CopyTo
        /// copies references.
        /// </summary>
        public EF5DataRowCollection(EF5DataTable table, EF5DataRowCollection origRows)
        {
            _table = table;
            _rows = new List<EF5DataRow>(origRows.Count);
            for (int i = 0; i < origRows.Count; i++)
            {
                EF5DataRow row = _table.NewRow();
                // Replaces the array NewRow produced with one sized to the source row, so a copied
                // row has the source row's width even if the table's column count differs.
                row.ItemArray = new object[origRows[i].ItemArray.Length];
                origRows[i].ItemArray.CopyTo(row.ItemArray, 0);
                _rows.Add(row);
            }
        }

        #endregion public functions

        #region fields
        private EF5DataTable _table;
        private List<EF5DataRow> _rows;
        #endregion fields

        #region properties

        internal EF5DataTable Table
        {
            get { return _table; }

            set { _table = value; }
        }

        public EF5DataRow this[int index]
        {
            // Maps straight onto the list, so an index outside 0..Count-1 throws
            // ArgumentOutOfRangeException.
            get { return _rows[index]; }
            set { _rows[index] = value; }
        }

        public int Count
        {
            get { return _rows.Count; }
        }

        public EF5DataRow this[string name]
        {
            get
            {
                name = name.ToUpper();
                int pos = _table.Columns.IndexOf(name);
                return _rows[pos];
            }

        }
        #endregion properties

        #region public methods

        /// <summary>
        /// Copies the values into a fresh array, so later changes to the caller's array do not
        /// reach the row. Requires Table to be set, since the row comes from the table's NewRow.
        /// </summary>
        public void Add(Object[] itemArray)
        {
            EF5DataRow row = _table.NewRow();
            row.ItemArray = new object[itemArray.Length];
            itemArray.CopyTo(row.ItemArray, 0);
            this.Add(row);

        }

        /// <summary>
        /// No check for duplicates or for which table owns the row, so the same row can be added
        /// twice.
        /// </summary>
        public void Add(EF5DataRow row)
        {
            _rows.Add(row);
        }

        public void InsertAt(int pos, EF5DataRow row)
        {
            _rows.Insert(pos, row);
        }

        public void Clear()
        {
            _rows.Clear();
        }

        public void Remove(EF5DataRow row)
        {
            // Removes only the first occurrence and does nothing if the row is absent. With no
            // Equals override shown on EF5DataRow, rows match by reference.
            _rows.Remove(row);
        }

        public void RemoveAt(int index)
        {
            _rows.RemoveAt(index);
        }

        #endregion public methods

        #region interface functions

        public IEnumerator GetEnumerator()
        {
            // The enumerator is given the list and its count at the time of the call.
            return new EF5DataRowEnumerator(_rows, Count);
        }

        #endregion interface functions
    }

    /// <summary>
    /// Named tables are kept in a list plus a dictionary from upper-cased name to list position,
    /// giving case-insensitive lookup by name alongside access by index.
    /// </summary>
    public class EF5DataTableCollection : IEnumerable
    {
        #region constants

        private const int DELTA_SIZE = 10;

        #endregion constants

        #region public functions

        public EF5DataTableCollection()
        {

        }

        /// <summary>
        /// For creating a copy of a passed Datatablecollection
        /// </summary>
        /// <param name="origTables">Origional data Datatablecollection</param>
        public EF5DataTableCollection(EF5DataTableCollection origTables)
        {
            _tables.Clear();
            _tablePos.Clear();
            for (int i = 0; i < origTables.Count; i++)
            {
                // Each table is copied through the EF5DataTable copy constructor, and its
                // dictionary position equals its list index. Two names that differ only in case
                // would collide in Dictionary.Add and throw ArgumentException.
                EF5DataTable table = new EF5DataTable(origTables[i]);
                _tablePos.Add(table.TableName.ToUpper(), i);
                _tables.Add(table);
            }
        }

        /// <summary>
        /// For creating a copy of a SDTC
        /// </summary>
        /// <param name="origTables"></param>
        public EF5DataTableCollection(EF5DataSet ds, DataTableCollection origTables)
        {
            // Set before the loop so that each copied table can be given the same owning set.
            this.DataSet = ds;
            _tables.Clear();
            _tablePos.Clear();
            for (int i = 0; i < origTables.Count; i++)
            {
                EF5DataTable table = new EF5DataTable(origTables[i]);
                table.DataSet = ds;
                _tablePos.Add(table.TableName.ToUpper(), i);
                _tables.Add(table);
            }
        }

        public int Count
        {
            get { return _tables.Count; }
        }


        public EF5DataTable this[int index]
        {
            get { return _tables[index]; }
        }

        /// <summary>
        /// Returns null for an unknown name, whereas the integer indexer throws for a bad position.
        /// </summary>
        public EF5DataTable this[string name]
        {
            get
            {
                EF5DataTable table = null;
                name = name.ToUpper();
                if (_tablePos.ContainsKey(name))
                {
                    int pos = _tablePos[name];
                    table = _tables[pos];
                }

                return table;
            }
        }


        /// <summary>
        /// Add copies this onto every table it receives, so it should be set before tables are
        /// added.
        /// </summary>
        internal EF5DataSet DataSet { get; set; }

        public bool Contains(string tableName)
        {
            return IndexOf(tableName) >= 0;
        }

        /// <summary>
        /// Returns -1 when the name is absent. For example, "Orders" and "orders" both map to the
        /// key "ORDERS" and return the same position.
        /// </summary>
        public int IndexOf(string name)
        {
            int n = -1;
            string nName = name.ToUpper();
            if (_tablePos.ContainsKey(nName))
            {
                n = _tablePos[nName];
            }

            return n;
        }

        /// <summary>
        /// If a table with the same name already exists, the new empty table replaces it in place
        /// rather than being added beside it.
        /// </summary>
        public EF5DataTable Add(string tableName)
        {
            EF5DataTable dt = new EF5DataTable(tableName);
            this.Add(dt);
            return dt;
        }

        /// <summary>
        /// A table whose name already exists (ignoring case) replaces the old one at the same
        /// position. Either way the table gets this collection's DataSet assigned here.
        /// </summary>
        public void Add(EF5DataTable table)
        {
            // The lookup is done before anything changes, so a replacement keeps the old position
            // and its dictionary entry stays valid.
            int pos = this.IndexOf(table.TableName);
            table.DataSet = this.DataSet;
            if (pos == -1)
            {
                // The new index equals the current count, so after the list Add the dictionary
                // entry points at the table just appended.
                pos = _tables.Count;
                _tablePos.Add(table.TableName.ToUpper(), pos);
                _tables.Add(table);
            }
            else
            {
                // On replacement the key is unchanged, since both names upper-case to the same
                // key.
                _tables[pos] = table;
            }
        }

        public void Remove(string tableName)
        {
            // For an unknown name the indexer yields null, and Remove(EF5DataTable) then reads
            // TableName from it, so this throws NullReferenceException instead of doing nothing.
            Remove(this[tableName]);
        }

        /// <summary>
        /// Changes only the dictionary key; the table's list position and the table object stay the
        /// same. If the new key already exists, Dictionary.Add throws ArgumentException after the
        /// old key has been removed.
        /// </summary>
        internal void Rename(string oldName, string newName)
        {
            string oldKey = oldName.ToUpper();
            int pos = this.IndexOf(oldKey);
            if (pos >= 0)
            {
                _tablePos.Remove(oldKey);
                _tablePos.Add(newName.ToUpper(), pos);
            }
        }

        public void Remove(EF5DataTable table)
        {
            string name = table.TableName.ToUpper();
            int pos = IndexOf(name);
            if (pos >= 0)
            {
                _tables.RemoveAt(pos);
                // A copy is edited because _tablePos is being enumerated below, and changing a
                // dictionary while enumerating it invalidates the enumerator. Example: A@0, B@1,
                // C@2, removing B gives A@0, C@1.
                Dictionary<string, int> newTablePos = new Dictionary<string, int>(_tablePos);
                newTablePos.Remove(name);
                foreach (KeyValuePair<string, int> kv in _tablePos)
                {
                    if (kv.Value > pos)
                    {
                        newTablePos[kv.Key] = newTablePos[kv.Key] - 1;
                    }
                }
                _tablePos = newTablePos;
            }

        }

        /// <summary>
        /// Empties both structures together so they stay in step; EF5DataSet.ReadXml calls this
        /// before reloading.
        /// </summary>
        internal void Clear()
        {
            _tables.Clear();
            _tablePos.Clear();
        }


        #endregion public functions

        #region fields

        private List<EF5DataTable> _tables = new List<EF5DataTable>();
        private Dictionary<string, int> _tablePos = new Dictionary<string, int>();

        #endregion fields

        #region interface functions

        public IEnumerator GetEnumerator()
        {
            return new EF5DataTableEnumerator(_tables, _tables.Count);
        }

        #endregion interface functions
    }

    //http://msdn.microsoft.com/en-us/library/System.Data.DataColumnCollection%28v=vs.71%29.aspx
    public class EF5DataColumnCollection : IEnumerable
    {
        #region constants

        private const int DELTA_SIZE = 10;

        #endregion constants

        #region public functions

        public EF5DataColumnCollection()
        {

        }

        /// <summary>
        /// Each column is cloned, attached to this collection and given ordinal i. The owning table
        /// is not set here, so Table must be assigned before Add, InsertAfter or Remove are used.
        /// </summary>
        public EF5DataColumnCollection(EF5DataColumnCollection origColumns)
        {
            _columnPos.Clear();
            _columnType.Clear();
            int count = origColumns.Count;
            _columns = new List<EF5DataColumn>(count);
            for (int i = 0; i < count; i++)
            {
                EF5DataColumn orig = origColumns[i];
                EF5DataColumn c = new EF5DataColumn(orig);
                c.Collection = this; c.Ordinal = i;
                string upperName = c.ColumnName.ToUpper();
                _columnPos.Add(upperName, i);
                _columnType.Add(upperName, orig.DataType);
                _columns.Add(c);
            }
        }

        /// <summary>
        /// Carries over only what EF5DataColumn(DataColumn) copies: name, type and default value.
        /// </summary>
        public EF5DataColumnCollection(DataColumnCollection origColumns)
        {
            _columnPos.Clear();
            _columnType.Clear();
            int count = origColumns.Count;
            _columns = new List<EF5DataColumn>(count);
            for (int i = 0; i < count; i++)
            {
                DataColumn orig = origColumns[i];
                EF5DataColumn c = new EF5DataColumn(orig);
                c.Collection = this; c.Ordinal = i;
                string upperName = c.ColumnName.ToUpper();
                _columnPos.Add(upperName, i);
                _columnType.Add(upperName, orig.DataType);
                _columns.Add(c);
            }
        }

        /// <summary>
        /// Add, InsertAfter and Remove all forward the change to this table and dereference it
        /// without a null check.
        /// </summary>
        internal EF5DataTable Table
        {
            get { return _owningTable; }

            set { _owningTable = value; }
        }

        #endregion public functions

        #region fields

        private EF5DataTable _owningTable;
        /// <summary>
        /// In ordinal order; the list index is the column's position.
        /// </summary>
        private List<EF5DataColumn> _columns = new List<EF5DataColumn>();
        /// <summary>
        /// Upper-cased column name mapped to list index, kept equal to each column's Ordinal.
        /// </summary>
        private Dictionary<string, int> _columnPos = new Dictionary<string, int>();
        /// <summary>
        /// Upper-cased column name mapped to type, updated by ChangeDataType independently of the
        /// column object.
        /// </summary>
        private Dictionary<string, Type> _columnType = new Dictionary<string, Type>();
        #endregion fields

        #region properties

        public EF5DataColumn this[int index]
        {
            get { return _columns[index]; }
        }

        /// <summary>
        /// Returns null for an unknown name, whereas the integer indexer throws.
        /// </summary>
        public EF5DataColumn this[string name]
        {
            get
            {
                string uName = name.ToUpper();
                EF5DataColumn col = null;
                if (_columnPos.ContainsKey(uName))
                {
                    int pos = _columnPos[uName];
                    col = _columns[pos];
                }

                return col;
            }
        }

        #endregion properties

        #region public methods

        public bool Contains(string colName)
        {
            return IndexOf(colName) >= 0;
        }

        public int IndexOf(string name)
        {
            int n = -1;
            string nName = name.ToUpper();

            // TryGetValue sets n to 0 on a miss, so it is reset to -1 here to keep -1 meaning
            // absent.
            if (!_columnPos.TryGetValue(nName, out n))
            {
                n = -1;
            }

            return n;
        }

        public EF5DataColumn Add(string columnName)
        {
            EF5DataColumn col = new EF5DataColumn(columnName);
            this.Add(col);
            return col;
        }

        public EF5DataColumn Add(string columnName, Type dataType)
        {
            EF5DataColumn col = new EF5DataColumn(columnName, dataType);
            this.Add(col);
            return col;
        }

        /// <summary>
        /// The ordinal and the dictionary position both equal the count before the append. Example:
        /// with 3 columns, a new column gets ordinal 3 and key position 3. The owning table is then
        /// told to add a matching column.
        /// </summary>
        public void Add(EF5DataColumn col)
        {
            string name = col.ColumnName.ToUpper();
            int n = _columns.Count;
            col.Collection = this;
            col.Ordinal = Count;
            _columns.Add(col);
            _columnPos.Add(name, n);
            _columnType.Add(name, col.DataType);
            _owningTable.AddColumn(col.ColumnName, col.DataType);
        }

        /// <summary>
        /// pos is the index of the column the new one follows. Example: A,B,C with InsertAfter(0,X)
        /// gives A,X,B,C, ordinals 0 to 3. The whole position map is rebuilt because every later
        /// column shifts; the owning table receives the original pos.
        /// </summary>
        public void InsertAfter(int pos, EF5DataColumn col)
        {
            string name = col.ColumnName.ToUpper();
            int newPos = pos + 1;
            col.Collection = this;
            col.Ordinal = newPos;
            _columns.Insert(newPos, col);
            _columnType.Add(name, col.DataType);
            _columnPos.Clear();
            for (int i = 0; i < _columns.Count; i++)
            {
                EF5DataColumn c = _columns[i];
                c.Ordinal = i;
                _columnPos[c.ColumnName.ToUpper()] = i;
            }

            _owningTable.InsertColumn(pos, col);
        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException from the dictionary indexer. Example:
        /// removing A from A,B,C moves B to ordinal and position 0 and C to 1, then the owning
        /// table drops slot 0.
        /// </summary>
        public void Remove(string columnName)
        {
            string name = columnName.ToUpper();
            int pos = _columnPos[name];
            _columnPos.Remove(name);
            _columnType.Remove(name);
            if (pos >= 0)
            {
                _columns.RemoveAt(pos);
                for (int i = pos; i < _columns.Count; i++)
                {
                    EF5DataColumn col = _columns[i];
                    string newName = col.ColumnName.ToUpper();
                    col.Ordinal--;
                    // Each later column's key is decremented in place, so the map stays aligned
                    // with the shortened list.
                    _columnPos[newName]--;
                }

                _owningTable.DeleteColumn(pos);
            }
        }

        public int Count
        {
            get { return _columns.Count; }
        }


        /// <summary>
        /// Clears the three structures only; the owning table is not called.
        /// </summary>
        public void Clear()
        {
            _columns.Clear();
            _columnPos.Clear();
            _columnType.Clear();
        }

        #endregion public methods

        #region internal functions

        /// <summary>
        /// Only name and type reach the System.Data columns, because ToSystemDataColumn copies
        /// nothing else.
        /// </summary>
        internal DataColumn[] ToSystemDataColumns()
        {
            int count = _columns.Count;
            DataColumn[] allCols = new DataColumn[_columns.Count];
            for (int i = 0; i < count; i++)
            {
                allCols[i] = _columns[i].ToSystemDataColumn();
            }

            return allCols;
        }

        /// <summary>
        /// Moves the position and type to the new upper-cased key. If that key is taken, a
        /// two-digit suffix is added: renaming to "Total" while "TOTAL" exists gives "TOTAL_01",
        /// then "TOTAL_02". The old key is removed first, so renaming to the same name adds no
        /// suffix.
        /// </summary>
        internal void ChangeColumnName(string columnName, string newColumnName)
        {
            string name = columnName.ToUpper();
            int pos = _columnPos[name];
            Type dt = _columnType[name];
            _columnPos.Remove(name);
            _columnType.Remove(name);
            string baseName = newColumnName.ToUpper();
            string newName = baseName;
            int count = 1;
            while (_columnPos.ContainsKey(newName))
            {
                newName = baseName + "_" + count.ToString("00");
                count++;
            }
            _columnPos.Add(newName, pos);
            _columnType.Add(newName, dt);
        }

        /// <summary>
        /// Updates only the type entry; columnName must match the current key or a new entry is
        /// created under it.
        /// </summary>
        internal void ChangeDataType(string columnName, Type newType)
        {
            string uName = columnName.ToUpper();
            _columnType[uName] = newType;
        }

        #endregion internal functions

        #region interface functions

        public IEnumerator GetEnumerator()
        {
            return new EF5DataColumnEnumerator(_columns, _columns.Count);
        }
        #endregion interface functions
    }

    //Datacolumn http://msdn.microsoft.com/en-us/library/system.data.datacolumn%28v=vs.110%29.aspx
    public class EF5DataColumn
    {
        #region constructor

        public EF5DataColumn()
        {

        }

        /// <summary>
        /// With no type given, the column's type is Object.
        /// </summary>
        public EF5DataColumn(string columnName)
        {
            _columnName = columnName;
            _dataType = typeof(Object);
        }

        public EF5DataColumn(string columnName, Type dataType)
        {
            _columnName = columnName;
            _dataType = dataType;
        }


        public EF5DataColumn(string columnName, Type dataType, int fieldSize)
        {
            _columnName = columnName;
            _dataType = dataType;

            _fieldSize = fieldSize;
        }

        public EF5DataColumn(string columnName, Type dataType, object defaultValue, EF5MappingType mapping)
        {
            _columnName = columnName;
            _dataType = dataType;
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// Only name, type and default value are copied; key, nullability and field size keep their
        /// defaults.
        /// </summary>
        public EF5DataColumn(DataColumn col)
        {
            _columnName = col.ColumnName;
            _dataType = col.DataType;
            _defaultValue = col.DefaultValue;
        }

        /// <summary>
        /// The collection and Ordinal are not copied, so the copy starts detached until a
        /// collection attaches it.
        /// </summary>
        public EF5DataColumn(EF5DataColumn col)
        {
            _columnName = col.ColumnName;
            _dataType = col.DataType;
            _defaultValue = col.DefaultValue;
            _primaryKey = col.PrimaryKey;
            _isNullable = col.IsNullable;
            _fieldSize = col.FieldSize;
        }

        #endregion constructor

        #region fields

        private string _columnName = string.Empty;
        private Type _dataType;
        private object _defaultValue;
        private EF5DataColumnCollection _owningCollection;
        private int _fieldSize;
        private bool _primaryKey;
        private bool _isNullable;
        #endregion fields

        #region properties

        public string ColumnName
        {
            get
            {
                return _columnName;
            }

            set
            {
                // The collection is notified before the field changes, because ChangeColumnName
                // finds the entry under the old name still held in _columnName.
                if (_owningCollection != null)
                {
                    _owningCollection.ChangeColumnName(_columnName, value);
                }

                _columnName = value;
            }
        }

        public Type DataType
        {
            get { return _dataType; }

            set
            {
                // Assigned before notifying; ChangeDataType keys on the name, which does not
                // change here.
                _dataType = value;

                if (_owningCollection != null)
                {
                    _owningCollection.ChangeDataType(_columnName, value);
                }
            }
        }

        internal EF5DataColumnCollection Collection
        {
            get { return _owningCollection; }
            set { _owningCollection = value; }
        }

        public object DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        /// <summary>
        /// Set by the owning collection on add, insert and remove; a detached column keeps whatever
        /// value it last had.
        /// </summary>
        public int Ordinal { get; set; }

        public int FieldSize
        {
            get { return _fieldSize; }

            set { _fieldSize = value; }
        }

        public bool PrimaryKey
        {
            get { return _primaryKey; }
            set { _primaryKey = value; }
        }

        public bool IsNullable
        {
            get { return _isNullable; }
            set { _isNullable = value; }
        }
        #endregion properties

        #region public functions

        internal DataColumn ToSystemDataColumn()
        {
            // Only name and type carry over to the System.Data column.
            return new DataColumn(_columnName, _dataType);
        }

        #endregion

    }

    //http://msdn.microsoft.com/en-us/library/system.data.dataview%28v=vs.110%29.aspx
    //http://referencesource.microsoft.com/#System.Data/System/Data/DataView.cs

    //http://msdn.microsoft.com/en-us/library/system.data.datarowview%28v=vs.71%29.aspx
    public class EF5DataRowView
    {
        #region constructor

        /// <summary>
        /// Holds the row itself, not a copy, so writes through the view change the row.
        /// </summary>
        public EF5DataRowView(EF5DataRow row, EF5DataView view)
        {
            this._view = view;
            this._row = row;
        }
        #endregion constructor

        #region fields

        private readonly EF5DataView _view;
        private readonly EF5DataRow _row;

        #endregion fields

        #region properties

        public EF5DataRow Row
        {
            get
            {
                return _row;
            }
        }

        public object this[int index]
        {
            get
            {
                return _row.ItemArray[index];
            }

            set
            {
                // Writes into the row's own array, which ItemArray returns directly.
                _row.ItemArray[index] = value;
            }
        }

        public object this[string name]
        {
            get
            {
                // The name is resolved through the row's owning table, so the row needs Table set.
                return _row[name];
            }

            set
            {
                _row[name] = value;
            }
        }
        #endregion properties
    }

    //Datarow from http://msdn.microsoft.com/en-us/library/system.data.datarow%28v=vs.110%29.aspx
    public class EF5DataRow
    {
        #region constructor

        /// <summary>
        /// Clones the data array, so the copy has independent slots that share the value objects,
        /// and keeps the same owning table.
        /// </summary>
        public EF5DataRow(EF5DataRow oldRow)
        {
            this._owningTable = oldRow.Table;
            this._data = (object[])oldRow._data.Clone();
        }

        /// <summary>
        /// _data is not set here, so Count and the indexers fail until ItemArray is assigned.
        /// </summary>
        protected internal EF5DataRow(EF5DataRowBuilder builder)
        {
            _tempRecord = builder._record;
            _owningTable = builder._table;
        }

        public EF5DataRow(object[] itemArray, EF5DataTable table)
        {
            _owningTable = table;
            // Clones the array so that later changes to the caller's array do not reach the row.
            _data = (object[])itemArray.Clone();
        }

        public EF5DataRow(DataRow row)
        {
            // No owning table is set, so name and column indexers need Table assigned first.
            _data = row.ItemArray;
        }

        #endregion constructor

        #region fields

        private EF5DataTable _owningTable;
        protected object[] _data;
        private int _tempRecord;
        #endregion fields

        #region properties

        public int Count
        {
            get { return _data.Length; }
        }

        public EF5DataTable Table
        {
            get { return _owningTable; }
            set { _owningTable = value; }
        }

        public object this[int index]
        {
            get { return _data[index]; }
            set { _data[index] = value; }
        }

        public object this[EF5DataColumn col]
        {
            get
            {
                // Looks up the column by name through the owning table, not by the column's
                // Ordinal.
                int pos = _owningTable.IndexOf(col.ColumnName);
                return _data[pos];
            }

            set
            {
                int pos = _owningTable.IndexOf(col.ColumnName);
                _data[pos] = value;
            }
        }

        public object this[string name]
        {
            get
            {
                int pos = _owningTable.IndexOf(name);
                return _data[pos];
            }

            set
            {
                int pos = _owningTable.IndexOf(name);
                _data[pos] = value;
            }
        }

        public object[] ItemArray
        {
            // Returns the internal array itself, so writes through it change the row. The setter
            // replaces it without checking the length against the table's columns.
            get { return _data; }
            set { _data = value; }
        }

        #endregion properties

        #region public methods

        public EF5DataRow Copy()
        {
            return new EF5DataRow(this);
        }

        #endregion public methods

        #region internal methods

        /// <summary>
        /// Example: [a,b,c] with colIndex 1 gives [a,c]. A colIndex outside the array lets every
        /// element try to copy into an array one shorter, which throws IndexOutOfRangeException.
        /// </summary>
        internal void DeleteColumn(int colIndex)
        {
            int n = ItemArray.Length;
            Object[] newArray = new Object[n - 1];
            int newI = 0;
            for (int i = 0; i < n; i++)
            {
                if (i != colIndex)
                {
                    newArray[newI] = ItemArray[i];
                    newI++;
                }
            }

            ItemArray = newArray;

        }

        internal void AddColumnToEnd(Type dataType)
        {
            int n = ItemArray.Length + 1;
            Object[] newArray = new Object[n];
            ItemArray.CopyTo(newArray, 0);
            // The new last cell starts as DBNull.Value, matching what IsNull treats as empty.
            newArray[n - 1] = DBNull.Value;
            ItemArray = newArray;
        }

        /// <summary>
        /// pos is the index the new cell follows, matching InsertAfter. Example: [a,b,c] with pos 0
        /// gives [a,DBNull,b,c].
        /// </summary>
        internal void InsertColumnAt(int pos, Type dataType)
        {
            int n = ItemArray.Length + 1;
            Object[] newArray = new Object[n];
            for (int i = 0; i <= pos; i++)
            {
                newArray[i] = ItemArray[i];
            }
            newArray[pos + 1] = DBNull.Value;

            for (int i = pos + 1; i < n - 1; i++)
            {
                newArray[i + 1] = ItemArray[i];
            }

            ItemArray = newArray;
        }

        #endregion

        public void BeginEdit()
        {
            // Locks the current data array. EndEdit must run on the same thread, and if ItemArray
            // is replaced in between (by DeleteColumn, for example) Monitor.Exit targets a
            // different object and throws SynchronizationLockException.
            System.Threading.Monitor.Enter(_data);
        }

        public void EndEdit()
        {
            System.Threading.Monitor.Exit(_data);
        }

        public bool IsNull(EF5DataColumn col)
        {
            return IsNull(col.ColumnName);
        }

        /// <summary>
        /// Counts both a null reference and DBNull.Value as null.
        /// </summary>
        public bool IsNull(string columnName)
        {
            object d = this[columnName];
            return (d == null) || (d == DBNull.Value);
        }
    }

    //Datatset from http://msdn.microsoft.com/en-us/library/system.data.dataset%28v=vs.110%29.aspx
    public class EF5DataSet
    {
        #region constants

        private const string DEFAULT_NAME = "dataset";

        #endregion constants

        #region constructor

        /// <summary>
        /// Uses the fixed default name, which Clear also restores.
        /// </summary>
        public EF5DataSet()
            : this(DEFAULT_NAME)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataSetName">name of dataset</param>
        public EF5DataSet(string dataSetName)
        {
            _dataSetName = dataSetName;
            // Points the table collection at this set, so every table later added through Tables
            // gets this set as its DataSet.
            _tables.DataSet = this;
        }

        /// <summary>
        /// Create copy
        /// </summary>
        /// <param name="ds"></param>
        public EF5DataSet(DataSet ds)
        {
            _dataSetName = ds.DataSetName;
            // Replaces the collection made by the field initializer with copies of the System.Data
            // tables, each already given this set.
            _tables = new EF5DataTableCollection(this, ds.Tables);
        }



        #endregion constructor

        #region fields

        private string _dataSetName;

        private EF5DataTableCollection _tables = new EF5DataTableCollection();

        /// <summary>
        /// Created empty and not linked to the tables by anything shown.
        /// </summary>
        private EF5DataViewManager _defaultViewManager = new EF5DataViewManager();

        #endregion fields

        #region properties

        public string DataSetName
        {
            get { return _dataSetName; }
            set { _dataSetName = value; }
        }


        public EF5DataTableCollection Tables
        {
            get { return _tables; }
        }

        public EF5DataViewManager DefaultViewManager
        {
            get { return _defaultViewManager; }
        }

        public string Prefix { get; set; }

        public bool EnforceConstraints { get; set; }

        public string Namespace { get; set; }

        public bool CaseSensitive { get; set; }

        public string Locale { get; set; }
        #endregion properties

        #region public functions

        /// <summary>
        /// BeginInit and EndInit do nothing, so changes made between them take effect immediately.
        /// </summary>
        public void BeginInit()
        {
            //Dummy
        }

        public void EndInit()
        {
            //Dummy
        }

        /// <summary>
        /// Restores the default name and clears each table, but keeps the tables in the collection.
        /// </summary>
        public void Clear()
        {
            _dataSetName = DEFAULT_NAME;
            foreach (EF5DataTable table in _tables)
            {
                table.Clear();
            }
        }

        /// <summary>
        /// Tables are copied one by one through the collection copy constructor, then the new set
        /// is assigned to the collection and to each table so that none refers back to this set.
        /// Prefix, Namespace and the other plain properties are not copied, and the view manager is
        /// a fresh one.
        /// </summary>
        public EF5DataSet Copy()
        {
            EF5DataSet newDs = new EF5DataSet();
            newDs._dataSetName = this.DataSetName;
            newDs._tables = new EF5DataTableCollection(this.Tables);
            newDs._tables.DataSet = newDs;
            foreach (EF5DataTable table in newDs._tables)
            {
                table.DataSet = newDs;
            }
            return newDs;
        }

        /// <summary>
        /// Tables are matched by name, ignoring case. Tables that exist only in oldDs are ignored,
        /// and tables that exist only here are left unchanged.
        /// </summary>
        public void PopulateFrom(EF5DataSet oldDs)
        {
            _dataSetName = oldDs.DataSetName;
            foreach (EF5DataTable dt in _tables)
            {
                EF5DataTable oldDt = oldDs.Tables[dt.TableName];
                if (oldDt != null)
                {
                    dt.PopulateFrom(oldDt);
                }
            }
        }
        #endregion public functions

        #region custom functions

        //Create dataset (slower than wrapping the tables)

        public DataSet ToSystemDataSet()
        {
            // Each table is converted separately and added; System.Data rejects two tables with
            // the same name.
            DataSet ds = new DataSet(_dataSetName);
            foreach (EF5DataTable dt in _tables)
            {
                ds.Tables.Add(dt.ToSystemDataTable());
            }
            return ds;
        }

        /// <summary>
        /// Read stream into a dataset
        /// </summary>
        /// <param name="stream">input stream</param>
        public void ReadXml(System.IO.Stream stream)
        {
            DataSet ds = new DataSet();
            // With DTD processing prohibited and no resolver, DTDs and external references in the
            // input are not processed.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                ds.ReadXml(reader);
            }
            // Cleared only after the XML has been read, so if reading throws, the existing tables
            // are kept.
            _tables.Clear();
            this.DataSetName = ds.DataSetName;
            foreach (DataTable dt in ds.Tables)
            {
                // Add gives each new table this set as its DataSet.
                _tables.Add(new EF5DataTable(dt));
            }
        }
        #endregion

        internal void RenameTable(string oldName, string newName)
        {
            // Only the collection's key changes; the table object and its position stay the same.
            _tables.Rename(oldName, newName);
        }
    }

}
