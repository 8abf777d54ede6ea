/*
 * Copies a sequence of rows into a table: the one-argument form builds its columns from the first
 * row's table, then both forms add each row's values in order.
 */
using System;
using System.Collections.Generic;

namespace BRISANIA.DataTables
{
    public static class QueryExtensions
    {
        public static EF5DataTable CopyToDataTable<T>(this IEnumerable<T> source) where T : EF5DataRow
        {
            EF5DataTable dt = new EF5DataTable();
            using (IEnumerator<T> rows = source.GetEnumerator())
            {
                // An empty source throws, since there is no first row whose table gives the column
                // names and types.
                if (rows.MoveNext() == false)
                    throw new InvalidOperationException("The source contains no data");

                foreach (EF5DataColumn col in rows.Current.Table.Columns)
                {
                    dt.Columns.Add(new EF5DataColumn(col.ColumnName, col.DataType));
                }
            }

            // The source is enumerated a second time here, so it must yield the same rows again.
            CopyToDataTable(source, dt);

            return dt;
        }

        public static void CopyToDataTable<T>(this IEnumerable<T> source, EF5DataTable table) where T : EF5DataRow
        {
            foreach (T row in source)
            {
                table.Rows.Add(row.ItemArray);
            }
        }
    }
}
