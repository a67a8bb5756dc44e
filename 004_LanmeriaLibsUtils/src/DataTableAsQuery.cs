/*
 * Gives a DataTable a cursor-style interface: First, Next and EOF move and test a row index, and
 * FieldbyName wraps the current row and a named column in a DataTableAsQueryField.
 */
using System.Data;

namespace Lanmeria.Libs.Utils
{

    public class DataTableAsQuery
    {
        private readonly DataTable dt;
        int idx = 0;
        public DataTableAsQuery(DataTable dt)
        {
            this.dt = dt;
        }
        public void First()
        {
            idx = 0;
        }
        public void Last()
        {
            // Sets the index one past the final row, so EOF reports true right away.
            idx = dt.Rows.Count;
        }
        public void Next()
        {
            idx++;
        }
        public bool EOF()
        {
            return idx >= dt.Rows.Count;
        }
        public DataTableAsQueryField FieldbyName(string Name)
        {
            return new DataTableAsQueryField(dt.Rows[idx], dt.Columns[Name]);
        }
    }
}
