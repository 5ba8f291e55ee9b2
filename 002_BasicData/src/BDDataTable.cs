using System;
using System.Linq;
using System.Data;

namespace BasicData
{
    /// <summary>
    /// Simple data table, which can help to transfer and accumulate data.
    /// </summary>
    public class BDDataTable : DataTable
    {
        /// <summary>
        /// Constructor with column types and column names.
        /// </summary>
        /// <param name="ColumnTypes">Types of the columns.</param>
        /// <param name="ColumnNames">Names of the columnes. If null or no column size does match it colun names are set to "".</param>
        public BDDataTable(Type[] ColumnTypes, string[] ColumnNames)
        {
            // Extra names beyond ColumnTypes.Length are ignored.
            for (int i = 0; i < ColumnTypes.Length; i++)
            {
                string name = "";
                if (ColumnNames != null && i < ColumnNames.Length)
                {
                    name = ColumnNames[i];
                }
                // DataTable gives automatic names such as Column1 to columns added with an empty
                // name.
                this.Columns.Add(name, ColumnTypes[i]);
            }
        }

        public BDDataTable(Type[] ColumnTypes): this(ColumnTypes, null)
        {
        }

        /// <summary>
        /// A row with the wrong number of values is ignored without an error.
        /// </summary>
        public void AddRow(object[] NewValues)
        {
            if (NewValues.Length != this.Columns.Count)
                return;
            DataRow newRow = this.NewRow();
            for(int i = 0; i < this.Columns.Count; i++)
            {
                newRow[i] = NewValues[i];
            }
            this.Rows.Add(newRow);
        }
    }
}
