/*
 * SQL Server 2000 dialect that pages with TOP and a key-range subquery, and lets Insert read the
 * new identity in the same batch. CheckColumn maps SQL Server type names to DbType. The base
 * bracket quoting is kept.
 */
using System;
using System.Data;

namespace NDO
{
	/// <summary>
	/// An SQL dialect compatible with Microsoft SQL Server 2000.
	/// </summary>
	public class MsSql2000Dialect : Dialect
	{
        /// <summary>
        /// Keyset paging: page 0 is a plain TOP pageSize. For page 2 of size 10 ascending, top is
        /// 20, and the query returns the TOP 10 rows whose key is greater than the MAX of the first
        /// 20 keys in key order. orderBy is written right after the key, so it is meant as ASC,
        /// DESC or empty. Pages come out right only when the key is unique.
        /// </summary>
        public override string GenerateSqlForPageByTableName(string tableName, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            if (currentPageIndex == 0)
            {
                return string.Format("SELECT TOP {0} * FROM {1} ORDER BY {2} {3}", pageSize.ToString(), tableName, primaryKeyName, orderBy);
            }

            // top is the number of rows on all earlier pages.
            int top = currentPageIndex * pageSize;
            // A descending page goes on below the smallest key of the pages before it.
            bool desc = orderBy != null && orderBy.Trim().ToUpper() == "DESC";

            // Placeholders: 0 is the page size, 1 the table, 2 the key, 3 the rows to pass over, 4
            // the direction, 5 the comparison and 6 MIN or MAX.
            string sql = "SELECT TOP {0} *  FROM {1} WHERE {2} {5} (SELECT {6}({2}) FROM ( SELECT TOP {3} {2} FROM {1} ORDER BY {2} {4}) AS TMP) ORDER BY {2} {4}";
            return string.Format(sql, pageSize.ToString(), tableName, primaryKeyName, top.ToString(), orderBy, desc ? "<" : ">", desc ? "MIN" : "MAX");

        }

        /// <summary>
        /// Applies the same keyset paging to any query by wrapping the SQL as derived tables TMP,
        /// TMP2 and TMP3. The query must therefore output a column named by primaryKeyName and be
        /// valid as a subquery.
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

        #region override
        /// <summary>
        /// True makes Insert append the identity select to the INSERT after a semicolon and read it
        /// with one scalar call.
        /// </summary>
        public override bool SupportsIdentitySelectInInsert
        {
            get
            {
                return true;
            }
        }

        public override string IdentitySelectString
        {
            get
            {
                // SCOPE_IDENTITY returns the value generated in the current scope as numeric; the
                // cast turns it into a 64-bit integer.
                return "select CAST( SCOPE_IDENTITY() AS BIGINT)";
            }
        }

        /// <summary>
        /// Looks up the lowercased ColumnType and overwrites DbType; type names not in the table
        /// become String.
        /// </summary>
        public override void CheckColumn(BaseColumnSchema col)
        {
            col.DbType = GetDbType(col.ColumnType.ToLower());
        }

        private static DbType GetDbType(string sqlType)
        {
            switch (sqlType)
            {
                case "bigint":
                    {
                        return DbType.Int64;
                    }
                case "binary":
                    {
                        return DbType.Binary;
                    }
                case "bit":
                    {
                        return DbType.Boolean;
                    }
                // Non-Unicode char, varchar and text map to ANSI types, while nchar, nvarchar and
                // ntext map to the Unicode String.
                case "char":
                    {
                        return DbType.AnsiStringFixedLength;
                    }
                case "datetime":
                    {
                        return DbType.DateTime;
                    }
                case "decimal":
                    {
                        return DbType.Decimal;
                    }
                // SQL Server float defaults to 8 bytes.
                case "float":
                    {
                        return DbType.Double;
                    }
                case "image":
                    {
                        return DbType.Binary;
                    }
                case "int":
                    {
                        return DbType.Int32;
                    }
                case "money":
                    {
                        // money and smallmoney both become Currency.
                        return DbType.Currency;
                    }
                case "nchar":
                    {
                        return DbType.String;
                    }
                case "ntext":
                    {
                        return DbType.String;
                    }
                case "numeric":
                    {
                        return DbType.Decimal;
                    }
                case "nvarchar":
                    {
                        return DbType.String;
                    }
                case "real":
                    {
                        return DbType.Single;
                    }
                // smalldatetime shares DateTime with datetime.
                case "smalldatetime":
                    {
                        return DbType.DateTime;
                    }
                case "smallint":
                    {
                        return DbType.Int16;
                    }
                case "smallmoney":
                    {
                        return DbType.Currency;
                    }
                // sql_variant has no single DbType and is given String here.
                case "sql_variant":
                    {
                        return DbType.String;
                    }
                case "sysname":
                    {
                        return DbType.String;
                    }
                case "text":
                    {
                        return DbType.AnsiString;
                    }
                // timestamp is a row-version binary value, not a time.
                case "timestamp":
                    {
                        return DbType.Binary;
                    }
                case "tinyint":
                    {
                        return DbType.Byte;
                    }
                case "uniqueidentifier":
                    {
                        return DbType.Guid;
                    }
                case "varbinary":
                    {
                        return DbType.Binary;
                    }
                case "varchar":
                    {
                        return DbType.AnsiString;
                    }
                default:
                    {
                        return DbType.String;
                    }
            }
        }
        #endregion
    }
}
