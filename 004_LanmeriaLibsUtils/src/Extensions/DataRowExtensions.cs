/*
 * Wraps a row and the column named columnName, looked up through the row's own table, in a
 * DataTableAsQueryField.
 */
using System.Data;
namespace Lanmeria.Libs.Utils.Extensions
{
	public static class DataRowExtensions
	{
		public static DataTableAsQueryField FieldbyName(this DataRow row, string columnName)
		{
			return new DataTableAsQueryField(row, row.Table.Columns[columnName]);
		}
	}
}
