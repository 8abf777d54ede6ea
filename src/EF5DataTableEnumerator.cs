/*
 * Walks a list of tables by index, stopping at a count given at construction rather than at the
 * list's own length.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRISANIA.DataTables
{
    public class EF5DataTableEnumerator : IEnumerator
    {
        private List<EF5DataTable> _tables;

        private int _count;

        public EF5DataTableEnumerator(List<EF5DataTable> list, int count)
        {
            _tables = list;
            _count = count;
        }

        private int position = -1;

        public bool MoveNext()
        {
            position++;
            // Only the count passed in bounds the walk, so Current before the first MoveNext or
            // past the list's end throws from the list indexer.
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
                return _tables[position];
            }
        }
    }
}
