/*
 * MySQL dialect with backtick quoting and LIMIT-based paging. Insert reads the new identity back
 * in the same batch with LAST_INSERT_ID. CheckColumn maps MySQL type names to DbType.
 */
using System.Data;

namespace NDO
{
	/// <summary>
	/// An SQL dialect for MySQL
	/// </summary>
	public class MySqlDialect : Dialect
	{
        /// <summary>
        /// Open and close are the same backtick, so Quote and UnQuote double or collapse it with a
        /// single Replace: a`b becomes `a``b`.
        /// </summary>
        public override char OpenQuote
        {
            get { return '`'; }
        }

        public override char CloseQuote
        {
            get { return '`'; }
        }

        /// <summary>
        /// True, so Insert sends the INSERT followed by ;SELECT LAST_INSERT_ID() and takes the
        /// scalar as the identity.
        /// </summary>
        public override bool SupportsIdentitySelectInInsert
        {
            get { return true; }
        }

        public override string IdentitySelectString
        {
            get { return "SELECT LAST_INSERT_ID()"; }
        }

        /// <summary>
        /// Orders by the key and emits "LIMIT offset, count" with offset = currentPageIndex *
        /// pageSize, so page 0 is the first; page 1, size 10 gives "LIMIT 10, 10".
        /// </summary>
        public override string GenerateSqlForPageByTableName(string tableName, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            string sql = "SELECT *  FROM {0} ORDER BY {1} {2} LIMIT {3}, {4}";
            // The offset is positional, so no key comparison is needed and page 0 needs no special
            // case. A page past the end gives no rows.
            return string.Format(sql, tableName, primaryKeyName, orderBy, currentPageIndex * pageSize, pageSize);
        }

        public override string GenerateSqlForPageBySql(string sql, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            // The given SQL becomes a derived table, which MySQL requires to have an alias.
            string sqlTemp = "SELECT *  FROM ( {0} ) AS TMP ORDER BY {1} {2} LIMIT {3}, {4}";
            return string.Format(sqlTemp, sql, primaryKeyName, orderBy, currentPageIndex * pageSize, pageSize);
        }

        /// <summary>
        /// Sets DbType from the lowercased MySQL type name; unknown names fall back to String.
        /// </summary>
        public override void CheckColumn(BaseColumnSchema col)
        {
            switch (col.ColumnType.ToLower())
            {
                case "bit":
                    col.DbType = DbType.Boolean;
                    break;
                case "tinyint":
                    // tinyint is taken as signed, with range -128 to 127, so it maps to SByte.
                    col.DbType = DbType.SByte;
                    break;
                case "smallint":
                // year becomes Int16, not a date type.
                case "year":
                    col.DbType = DbType.Int16;
                    break;
                case "mediumint":
                case "int":
                case "integer":
                    col.DbType = DbType.Int32;
                    break;
                case "bigint":
                    col.DbType = DbType.Int64;
                    break;
                case "float":
                    // float is 4-byte single precision, while double and real are 8-byte.
                    col.DbType = DbType.Single;
                    break;
                case "double":
                case "real":
                    col.DbType = DbType.Double;
                    break;
                case "decimal":
                case "numeric":
                    col.DbType = DbType.Decimal;
                    break;
                case "date":
                    col.DbType = DbType.Date;
                    break;
                case "datetime":
                // In MySQL, timestamp holds a date and time, so it maps to DateTime just like
                // datetime.
                case "timestamp":
                    col.DbType = DbType.DateTime;
                    break;
                case "time":
                    col.DbType = DbType.Time;
                    break;
                case "char":
                    // char is fixed-length and given the Unicode StringFixedLength.
                    col.DbType = DbType.StringFixedLength;
                    break;
                case "binary":
                case "varbinary":
                case "tinyblob":
                case "blob":
                case "mediumblob":
                case "longblob":
                    col.DbType = DbType.Binary;
                    break;
                default:
                    // Everything else, such as varchar, text, enum and set, falls to String.
                    col.DbType = DbType.String;
                    break;
            }
        }
    }
}
