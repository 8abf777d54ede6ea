using System.Linq;

namespace BRISANIA.DataTables
{
    /// <summary>
    /// Sort column names and direction for a view. BuildRowList orders by the first name, ties by
    /// the second, and so on.
    /// </summary>
    public class EF5SortInfo
    {
        /// <summary>
        /// The default is one empty name, which a view takes as no sort column.
        /// </summary>
        private string[] _columnNames = new string[] { string.Empty };
        private bool _ascending = true;

        public string[] ColumnNames
        {
            get
            {
                return _columnNames;
            }

            set
            {
                _columnNames = value;
            }
        }

        public bool Ascending
        {
            get
            {
                return _ascending;
            }

            set
            {
                _ascending = value;
            }
        }

        public EF5SortInfo(string columnName) : this(new string[] { columnName }, true) { }

        public EF5SortInfo(string columnName, bool ascending) : this(new string[] { columnName }, ascending) { }

        public EF5SortInfo(string[] columnNames) : this(columnNames, true) { }

        public EF5SortInfo(string[] columnNames, bool ascending)
        {
            _columnNames = columnNames;
            _ascending = ascending;
        }

        /// <summary>
        /// Column names {"A","B"} with a descending sort give "A, B DESC". A null list gives "
        /// ASC".
        /// </summary>
        public override string ToString()
        {
            string columns = _columnNames == null ? string.Empty : string.Join(", ", _columnNames);
            return string.Format("{0} {1}", columns, _ascending ? "ASC" : "DESC");
        } 
    }
}
