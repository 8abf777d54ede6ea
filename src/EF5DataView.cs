using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BRISANIA.DataTables
{
    /// <summary>
    /// Filtered, sorted view over a table. The row list is built on first access and rebuilt only
    /// when _needsUpdating is set.
    /// </summary>
    public class EF5DataView : IEnumerable
    {
        private EF5DataTable _table;
        private EF5DataRowView[] _rows;
        private int _count;
        private EF5SortInfo _sortInfo;
        private EF5DataViewRowState _rowStateFilter;
        /// <summary>
        /// Starts true so the first access builds the list.
        /// </summary>
        private bool _needsUpdating = true;
        /// <summary>
        /// Position and comparer of each sort column, in the order of the sort's column names.
        /// </summary>
        private int[] _sortColumnPos;
        private CompareDelegate[] _sortColumnComparer;
        private RowFilterDelegate _rowFilter;
        /// <summary>
        /// Growth step of the row array. When the array is full it grows by this many slots.
        /// </summary>
        private const int DELTA_SIZE = 500;

        public delegate Boolean RowFilterDelegate(EF5DataRow dr);
        
        /// <summary>
        /// Returns -1, 0 or 1. QuickSortTable tests for exactly -1 and 1, so a comparer returning
        /// other values would break partitioning.
        /// </summary>
        private delegate int CompareDelegate(Object obj1, Object obj2);
        private static Dictionary<Type, CompareDelegate> _compares;

        public EF5DataView() { }

        /// <summary>
        /// vytvoření DefaultView pro DataTabel, kteří neměli vlastního
        /// </summary>
        /// <param name="table">DataTabel do kteří je vkládán nový DefaultView</param>
        public EF5DataView(EF5DataTable table) : this(table, null, new EF5SortInfo(string.Empty), EF5DataViewRowState.CurrentRows) { }

        /// <summary>
        /// konstruktor přebírá všechny potřebné parametry pro vytvoření nového pohledu na table (DefaultVIew)
        /// </summary>
        /// <param name="table">data, nad které se bude view vytvářet</param>
        /// <param name="rowFilter">"where" parametr view - podmínky v programu určené - lze nastavit v programu</param>
        /// <param name="si">informace o tom, podle kterého sloupce se bude řadit v DataViewu</param>
        /// <param name="rowStateFilter">Vpřípadě DefaultView je nastaveno na EF5DataViewRowState.CurrentRows v uvozovkách</param>
        public EF5DataView(EF5DataTable table, RowFilterDelegate rowFilter, EF5SortInfo si, EF5DataViewRowState rowStateFilter)
        {
            _table = table;
            _rowFilter = rowFilter;
            _sortInfo = si;
            _rowStateFilter = rowStateFilter;
        }

        /// <summary>
        /// One comparer per supported column type. Sorting or Find on a column of any other type
        /// throws KeyNotFoundException from the lookup.
        /// </summary>
        static EF5DataView()
        {
            _compares = new Dictionary<Type, CompareDelegate>();
            _compares.Add(typeof(DateTime), DateTimeComparer);
            _compares.Add(typeof(Int64), Int64Comparer);
            _compares.Add(typeof(Int32), Int32Comparer);
            _compares.Add(typeof(Int16), Int16Comparer);
            _compares.Add(typeof(bool), BoolComparer);
            _compares.Add(typeof(double), DoubleComparer);
            _compares.Add(typeof(float), FloatComparer);
            _compares.Add(typeof(decimal), DecimalComparer);
            _compares.Add(typeof(string), StringComparer);
        }

        public EF5DataRowView this[int index] { get { BuildRowList(); return _rows[index]; } set { _rows[index] = value; } }

        public EF5DataTable Table { get { return _table; } set { _table = value; } }

        /// <summary>
        /// Reading Count rebuilds the list first if the filter, state filter or sort has changed.
        /// </summary>
        public int Count { get { BuildRowList(); return _count; } }

        public EF5DataView.RowFilterDelegate RowFilter
        {
            get
            {
                return _rowFilter;
            }
            set
            {
                _rowFilter = value;
                _needsUpdating = true;
            }
        }

        public EF5DataViewRowState RowStateFilter
        {
            get
            {
                return _rowStateFilter;
            }
            set
            {
                // Only a real change marks the list stale, so setting the same value keeps the
                // built list.
                if (value != _rowStateFilter)
                {
                    _rowStateFilter = value;
                    _needsUpdating = true;
                }
            }
        }

        public EF5SortInfo Sort
        {
            get
            {
                return _sortInfo;
            }

            set
            {
                // The sort counts as changed if there was none, or if the direction or the number
                // of columns differs. Otherwise the names are compared pairwise.
                bool changed = (_sortInfo == null) || (value.Ascending != _sortInfo.Ascending) ||
                        (value.ColumnNames.Length != _sortInfo.ColumnNames.Length);
                string[] newColList = value.ColumnNames;

                // No change.
                int index = 0;
                while (!changed && index < _sortInfo.ColumnNames.Length)
                {
                    if (value.ColumnNames[index] != _sortInfo.ColumnNames[index])
                    {
                        changed = true;
                    }
                    index++;
                }

                if (changed == true)
                {
                    _sortInfo = new EF5SortInfo(newColList, value.Ascending);
                    _needsUpdating = true;
                }
            }
        }



        /// <summary>
        /// After this the indexer, Count and enumeration fail until the fields are set again.
        /// </summary>
        public void Dispose()
        {
            _rows = null;
            _rowFilter = null;
            _sortInfo = null;
        }

        /// <summary>
        /// Returns the index in the table's Rows, not in the view, of the first row whose sort
        /// columns equal the given values in order, or -1. objects may not be longer than the list
        /// of sort columns.
        /// </summary>
        public Int32 Find(Object[] objects)
        {
            for (Int32 i = 0; i < _table.Rows.Count; i++)
            {
                EF5DataRow dr = _table.Rows[i];
                Boolean found = true;

                for (Int32 j = 0; j < objects.Length; j++)
                {
                    String col = _sortInfo.ColumnNames[j];
                    Type type = _table.Columns[col].DataType;
                    CompareDelegate d = _compares[type];
                    if (d(objects[j], dr[col]) != 0)
                    {
                        found = false;
                        break;
                    }
                }

                if (found == false)
                    continue;

                return i;
            }

            return -1;//NOT FOUND!!
        }
        /// <summary>
        /// Filters the rows into _rows, then sorts only when the filtered rows were not already
        /// ascending over the sort columns. Empty column names are no sort columns, so a view
        /// without any lists its rows in table order.
        /// </summary>
        private void BuildRowList()
        {
            if (_needsUpdating == true)
            {
                // Each sort column must exist, and its type must have an entry in _compares.
                string[] sortColumns = (_sortInfo == null) ? new string[0] :
                        _sortInfo.ColumnNames.Where(s => s != string.Empty).ToArray();
                _sortColumnPos = new int[sortColumns.Length];
                _sortColumnComparer = new CompareDelegate[sortColumns.Length];
                for (int i = 0; i < sortColumns.Length; i++)
                {
                    _sortColumnPos[i] = _table.Columns.IndexOf(sortColumns[i]);
                    Type sortColumnType = _table.Columns[_sortColumnPos[i]].DataType;
                    _sortColumnComparer[i] = _compares[sortColumnType];
                }

                _rows = new EF5DataRowView[0];
                _count = 0;

                // Filter the data based on the row filter.  The results are stored in _rows.
                Boolean alreadySorted = FilterTable();

                if (sortColumns.Length > 0)
                {
                    SortTable(alreadySorted);
                }

                _needsUpdating = false;
            }
        }

        /// <summary>
        /// Grows the array to newSize and keeps the existing entries. newSize must be at least the
        /// current length.
        /// </summary>
        private void ResizeArray(int newSize)
        {
            Int32 n = _rows.Length;
            EF5DataRowView[] newArray = new EF5DataRowView[newSize];
            Array.Copy(_rows, newArray, n);
            _rows = newArray;
        }

        private void AddRow(EF5DataRowView row)
        {
            if (_rows == null)
            {
                _rows = new EF5DataRowView[0];
                _count = 0;
            }

            // A full array of 500 with _count 500 grows to 1000.
            if (_rows.Length <= _count)
            {
                ResizeArray(_count + DELTA_SIZE);
            }

            _rows[_count++] = row;
        }

        /// <summary>
        /// Copies the rows that pass the filter into _rows. Returns whether the rows came in
        /// non-descending order over the sort columns: 1,2,2,5 gives true and 1,3,2 gives false.
        /// </summary>
        private Boolean FilterTable()
        {
            // This routine exists to filter the initial data set for data errors.
            // If there are no data errors, we don't want to re-sort any data.

            Boolean ascending = true;

            // A null prevValue marks the first included row, which has nothing to compare against.
            EF5DataRow prevValue = null;
            EF5DataRow currValue = null;

            for (Int32 i = 0; i < _table.Rows.Count; i++)
            {
                EF5DataRow row = _table.Rows[i];

                //filter row by RowFilter!!!
                if ((_rowFilter == null) || (_rowFilter(row) != false))
                {
                    Boolean include = true;
                    if (_rowFilter != null)
                        include = _rowFilter(row);

                    if (include == true)
                    {
                        //check comparing values
                        if (ascending == true)
                        {
                            // Load current value.
                            currValue = row;

                            // Check for sorted data.
                            if ((prevValue != null) && (CompareRows(currValue, prevValue) == -1))
                            {
                                // Once false, later rows are still added but no longer compared.
                                ascending = false;
                            }

                            // Load previous value for next loop comparison.
                            prevValue = currValue;
                        }

                        AddRow(new EF5DataRowView(row, this));
                    }
                }
            }

            // "if sorted" should return true to signify no filesort needed.
            return ascending;
        }

        /// <summary>
        /// Sorts the first _count entries ascending unless they already are, then reverses them
        /// when the sort is descending.
        /// </summary>
        private void SortTable(Boolean sorted)
        {
            if (sorted == false)
            {
                QuickSortTable(0, _count - 1);
            }

            if (_sortInfo.Ascending == false)
            {
                Array.Reverse(_rows, 0, _count);
            }
        }

        /// <summary>
        /// Compares two rows over the sort columns in order: the first column that differs decides.
        /// Returns -1, 0 or 1.
        /// </summary>
        private Int32 CompareRows(EF5DataRow row1, EF5DataRow row2)
        {
            for (int i = 0; i < _sortColumnPos.Length; i++)
            {
                Int32 result = _sortColumnComparer[i](row1[_sortColumnPos[i]], row2[_sortColumnPos[i]]);
                if (result != 0)
                {
                    return Math.Sign(result);
                }
            }

            return 0;
        }

        /// <summary>
        /// In-place quicksort over [left, right] that uses the first element as the pivot and fills
        /// holes alternately from the right and left.
        /// </summary>
        private void QuickSortTable(Int32 left, Int32 right)
        {
            // Save these values for later
            Int32 origLeft = left, origRight = right;

            // Pick an element and move it to the ends.
            EF5DataRowView pivotRow = _rows[left];


            while (left < right)
            {
                // Keep sweeping from the right for a value that needs to
                // be on the left.
                while ((CompareRows(_rows[right].Row, pivotRow.Row) != -1) && (left < right))
                {
                    right--;
                }

                if (left != right)
                {
                    _rows[left] = _rows[right];
                    left++;

                    // Keep sweeping from the left for a value that needs to
                    // be on the right.
                    while ((CompareRows(_rows[left].Row, pivotRow.Row) != 1) && (left < right))
                    {
                        left++;
                    }

                    if (left != right)
                    {
                        _rows[right] = _rows[left];
                        right--;
                    }
                }
            }

            // Restore our "ringer" image
            _rows[left] = pivotRow;

            Int32 pivot = left;
            left = origLeft;
            right = origRight;

            // Sort each side as necessary.
            if (left < pivot)
            {
                QuickSortTable(left, pivot - 1);
            }

            if (right > pivot)
            {
                QuickSortTable(pivot + 1, right);
            }
        }

        // Comparison functions
        private static Int32 DateTimeComparer(Object obj1, Object obj2)
        {
            return DateTime.Compare((DateTime)obj1, (DateTime)obj2);
        }

        /// <summary>
        /// The difference of two Int16 values always fits in Int32.
        /// </summary>
        private static Int32 Int16Comparer(Object obj1, Object obj2)
        {
            Int16 first = (Int16)obj1;
            Int16 second = (Int16)obj2;
            Int32 result = first - second;

            if (result > 0)
                return 1;

            if (result < 0)
                return -1;

            return 0;
        }
        private static Int32 Int32Comparer(Object obj1, Object obj2)
        {
            Int32 first = (Int32)obj1;
            Int32 second = (Int32)obj2;
            Int32 result = first.CompareTo(second);

            if (result > 0)
                return 1;

            if (result < 0)
                return -1;

            return 0;
        }

        private static Int32 Int64Comparer(Object obj1, Object obj2)
        {
            Int64 first = (Int64)obj1;
            Int64 second = (Int64)obj2;
            Int32 result = first.CompareTo(second);

            if (result > 0)
                return 1;

            if (result < 0)
                return -1;

            return 0;
        }

        private static Int32 BoolComparer(Object obj1, Object obj2)
        {
            Int32 first = Convert.ToInt32((Boolean)obj1);
            Int32 second = Convert.ToInt32((Boolean)obj2);
            Int32 result = first - second;

            if (result > 0)
                return 1;

            if (result < 0)
                return -1;

            return 0;
        }

        private static Int32 DoubleComparer(Object obj1, object obj2)
        {
            Double first = (Double)obj1;
            Double second = (Double)obj2;
            Double result = first - second;

            if (result > 0)
                return 1;

            if (result < 0)
                return -1;

            return 0;
        }

        private static Int32 FloatComparer(Object obj1, object obj2)
        {
            Single first = (Single)obj1;
            Single second = (Single)obj2;
            Single result = first - second;

            if (result > 0)
                return 1;

            if (result < 0)
                return -1;

            return 0;
        }

        private static Int32 DecimalComparer(Object obj1, object obj2)
        {
            Decimal first = (Decimal)obj1;
            Decimal second = (Decimal)obj2;
            Decimal result = first - second;

            if (result > 0)
                return 1;

            if (result < 0)
                return -1;

            return 0;
        }

        private static Int32 StringComparer(Object obj1, Object obj2)
        {
            return String.Compare((String)obj1, (String)obj2);
        }

        /// <summary>
        /// Hands out the current array and count. A later rebuild replaces _rows, so an existing
        /// enumerator keeps the old list.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            BuildRowList();
            return new EF5DataRowViewEnumerator(_rows, _count);
        }
    }

    /// <summary>
    /// Walks the first count entries of the array. Reading Current before MoveNext or past the end
    /// throws.
    /// </summary>
    public class EF5DataRowViewEnumerator : IEnumerator
    {
        private EF5DataRowView[] _rows;

        private int _count;

        public EF5DataRowViewEnumerator(EF5DataRowView[] list, int count)
        {
            _rows = list;
            _count = count;
        }

        private int position = -1;

        public bool MoveNext()
        {
            position++;
            return (position < _count);
        }

        public void Reset()
        {
            position = -1;
        }

        public object Current
        {
            get
            {
                return _rows[position];
            }
        }
    }
}
