/*
 * Holds two in-memory tables, GeoTable and EntityTable, and applies single-row additions, edits
 * and deletions to them, finding the target table by the incoming row's table name. Each table has
 * an integer ID primary key, a Name, an integer link column whose name is given per table, and a
 * Kind. GetDataSet hands out a copy, so changes made to that copy reach the stored tables only
 * when the row is passed back through Add, Edit or Delete.
 */
using System.Data;

namespace App.BusinessController
{
    public interface IBaseModel
    {
        DataSet GetDataSet();
        object Add(DataRow row);
        object Edit(DataRow row);
        object Delete(DataRow row);
    }

    // Keeps GeoTable and EntityTable in memory while the program runs; the window edits a copy.
    public class BaseModel : IBaseModel
    {
        /// <summary>
        /// The only store of the data; GetDataSet never returns it, only copies of it.
        /// </summary>
        private DataSet data = new DataSet();

        public BaseModel()
        {
            AddTable("GeoTable", "ParentID");
            AddTable("EntityTable", "GeoTableFK");
        }

        private void AddTable(string tableName, string foreignKey)
        {
            DataTable aDataTable = data.Tables.Add(tableName);
            // Making ID the primary key is what lets Find use Rows.Find on it.
            aDataTable.PrimaryKey = new[] { aDataTable.Columns.Add("ID", typeof(int)) };
            aDataTable.Columns.Add("Name");
            // The link column is named by the caller: ParentID for GeoTable, GeoTableFK for
            // EntityTable.
            aDataTable.Columns.Add(foreignKey, typeof(int));
            aDataTable.Columns.Add("Kind");
        }

        public DataSet GetDataSet()
        {
            // A new DataSet with the same schema and rows, so a caller can bind and edit it
            // without touching the stored tables.
            return data.Copy();
        }

        public object Add(DataRow row)
        {
            // The row usually belongs to a copied table, so the stored table with the same name is
            // looked up rather than using row.Table.
            DataTable aDataTable = data.Tables[row.Table.TableName];
            object[] values = row.ItemArray;
            // The incoming ID is ignored and a new one is made: with stored IDs 1 and 2, MAX gives
            // 2 and the new ID is 3; on an empty table MAX gives DBNull, which fails the int test,
            // so the first ID is 1.
            values[0] = aDataTable.Compute("MAX(ID)", "") is int id ? id + 1 : 1;
            aDataTable.Rows.Add(values);
            // The new ID is returned so callers can learn which key the row received.
            return values[0];
        }

        public object Edit(DataRow row)
        {
            // Edit and Delete match on ID only; a row whose ID is not stored gives 0 and changes
            // nothing.
            DataRow stored = Find(row);
            if (stored == null)
                return 0;
            // Copies every column of the incoming row, ID included, over the stored row; returns
            // 1.
            stored.ItemArray = row.ItemArray;
            return 1;
        }

        public object Delete(DataRow row)
        {
            DataRow stored = Find(row);
            if (stored == null)
                return 0;
            // Removes the row from the stored table at once instead of marking it deleted.
            stored.Table.Rows.Remove(stored);
            return 1;
        }

        private DataRow Find(DataRow row)
        {
            return data.Tables[row.Table.TableName].Rows.Find(row["ID"]);
        }
    }
}
