namespace NDO
{
    /// <summary>
    /// An SQL dialect compatible with Microsoft Access.

    /// </summary>
    public class MsAccessDialect : Dialect
    {
        /// <summary>
        /// The dotnet function to get the last identity value from Access.
        /// </summary>
        public override string IdentitySelectString
        {
            get { return "select @@identity"; }
        }

        /// <summary>
        /// Can MS Access get the identity in an insert by the same function?  No.
        /// </summary>
        public override bool SupportsIdentitySelectInInsert
        {
            get { return false; }
        }

        /// <summary>
        /// Keyset paging on the key column: page 2 of size 10 takes TOP 10 rows with key greater
        /// than the max of the first 20 keys, or less than their min when descending. This relies
        /// on the key being unique and ordered the same way as orderBy.
        /// </summary>
        public override string GenerateSqlForPageByTableName(string tableName, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            if (currentPageIndex == 0)
            {
                return string.Format("SELECT TOP {0} * FROM {1} ORDER BY {2} {3}", pageSize.ToString(), tableName, primaryKeyName, orderBy);
            }

            int top = currentPageIndex * pageSize;
            // A descending page goes on below the smallest key of the pages before it.
            bool desc = orderBy != null && orderBy.Trim().ToUpper() == "DESC";

            string sql = "SELECT TOP {0} *  FROM {1} WHERE {2} {5} (SELECT {6}({2}) FROM ( SELECT TOP {3} {2} FROM {1} ORDER BY {2} {4}) AS TMP) ORDER BY {2} {4}";
            return string.Format(sql, pageSize.ToString(), tableName, primaryKeyName, top.ToString(), orderBy, desc ? "<" : ">", desc ? "MIN" : "MAX");

        }

        /// <summary>
        /// Same keyset paging as by table name, wrapping the given SQL as a derived table; that SQL
        /// must return the key column.
        /// </summary>
        public override string GenerateSqlForPageBySql(string sql, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            if (currentPageIndex == 0)
            {
                return string.Format("SELECT TOP {0} * FROM ( {1} ) AS TMP ORDER BY {2} {3}", pageSize.ToString(), sql, primaryKeyName, orderBy);
            }

            int top = currentPageIndex * pageSize;
            bool desc = orderBy != null && orderBy.Trim().ToUpper() == "DESC";

            string sqlTemp = "SELECT TOP {0} *  FROM ( {1} ) AS TMP WHERE TMP.{2} {5} (SELECT {6}(TMP3.{2}) FROM ( SELECT TOP {3} TMP2.{2} FROM ( {1} ) AS TMP2 ORDER BY TMP2.{2} {4}) AS TMP3) ORDER BY TMP.{2} {4}";
            //        previous single page data ID max               current single page data                         previous single page next one data 
            return string.Format(sqlTemp, pageSize.ToString(), sql, primaryKeyName, top.ToString(), orderBy, desc ? "<" : ">", desc ? "MIN" : "MAX");
        }
    }
}
