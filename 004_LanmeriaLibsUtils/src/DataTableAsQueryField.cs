/*
 * Reads and writes one column of one DataRow, converting the stored value according to the
 * column's declared type name. The getters map DBNull to a default (empty string, 0 or null), and
 * every setter writes the value straight into the row by column name.
 */
using System;
using System.Data;

namespace Lanmeria.Libs.Utils
{

    public class DataTableAsQueryField
    {
        private readonly DataColumn dataColumn;
        private readonly DataRow row;
        public DataTableAsQueryField(DataRow row, DataColumn dataColumn)
        {
            this.row = row;
            this.dataColumn = dataColumn;
        }
        public object Value
        {
            get
            {
                return row[dataColumn.ColumnName];
            }
            set
            {
                row[dataColumn.ColumnName] = value;
            }
        }
        public void Clear()
        {
            row[dataColumn.ColumnName] = DBNull.Value;
        }
        public string AsString
        {
            get
            {
                var res = "";
                // DBNull yields the empty string; a DateTime column is formatted as two-digit day,
                // two-digit month and four-digit year, then 24-hour time with seconds.
                if (!(Value is DBNull))
                    switch (dataColumn.DataType.Name)
                    {
                        case "String":
                            res = (string)Value;
                            break;
                        case "Int32":
                            res = ((int)Value).ToString();
                            break;
                        case "DateTime":
                            res = ((DateTime)Value).ToString("dd.MM.yyyy HH:mm:ss");
                            break;
                        default:
                            res = Value.ToString();
                            break;
                    }
                return res;
            }
            set => row[dataColumn.ColumnName] = value;
        }
        public int AsInteger
        {

            get
            {
                int i = 0;
                if (!(Value is DBNull))
                    switch (dataColumn.DataType.Name)
                    {
                        case "String":
                            // A string column goes through Convert.ToInt32, so non-numeric text
                            // throws here, unlike in the default branch.
                            i = Convert.ToInt32(Value);
                            break;
                        case "Int32":
                            i = (int)Value;
                            break;
                        default:
                            // For other column types a failed conversion is swallowed and the
                            // result stays 0; a Boolean true gives 1, while a Guid, which cannot
                            // be converted, gives 0.
                            try
                            {
                                i = Convert.ToInt32(Value);
                            }
                            catch { }
                            break;
                    }
                return i;
            }
            set => row[dataColumn.ColumnName] = value;
        }
        public DateTime? AsDateTime
        {
            get
            {
                DateTime? dt = null;
                // Only String and DateTime columns produce a value; any other column type returns
                // null even when the cell is filled.
                if (!(Value is DBNull))
                    switch (dataColumn.DataType.Name)
                    {
                        case "String":
                            // Convert.ToDateTime parses with the current culture and throws on
                            // text it cannot read.
                            dt = Convert.ToDateTime(Value);
                            break;
                        case "DateTime":
                            dt = (DateTime)Value;
                            break;
                    }

                return dt;
            }
            set => row[dataColumn.ColumnName] = value;
        }
    }
}
