/*
 * Oracle dialect with double-quote identifiers and ROWNUM paging over an ordered inner select. Its
 * DbType mapping sorts NUMBER columns by digit count and scale. Identity support stays at the base
 * defaults, so Insert takes the plain update path.
 */
using System;
using System.Data;

namespace NDO
{
    /// <summary>
	/// An SQL dialect for Oracle
	/// </summary>
	public class OracleDialect : Dialect
	{
        /// <summary>
        /// The same character is used at both ends, so Quote doubles an inner " only once: a"b
        /// becomes "a""b".
        /// </summary>
        public override char OpenQuote
        {
            get { return '\"'; }
        }

        public override char CloseQuote
        {
            get { return '\"'; }
        }

        /// <summary>
        /// Page 0 keeps only ROWNUM &lt;= pageSize. ROWNUM is assigned before ORDER BY, so the rows
        /// are ordered in an inner select and cut after.
        /// </summary>
        public override string GenerateSqlForPageByTableName(string tableName, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            if (currentPageIndex == 0)
            {
                return string.Format("SELECT  * FROM ( SELECT * FROM {0} ORDER BY {2} {3}) t WHERE ROWNUM <= {1}", tableName, pageSize.ToString(), primaryKeyName, orderBy);
            }
            else
            {
                // Later pages number the ordered rows, keep those up to endCount and then drop the
                // first startCount. For example, page 2 of size 10 gives endCount 30 and
                // startCount 20, so rows 21 to 30 come back, along with the extra column r.
                int startCount = currentPageIndex * pageSize;
                int endCount = ((currentPageIndex + 1) * pageSize);
                // Placeholders: 0 is the table, 1 the last row kept, 2 the rows passed over, 3 the
                // key and 4 the direction.
                string format = "SELECT *  FROM ( SELECT ROWNUM r ,t1.* FROM ( SELECT * FROM {0} ORDER BY {3} {4}) t1 WHERE ROWNUM <= {1}) t2 WHERE t2.r > {2}";
                return string.Format(format, tableName, endCount.ToString(), startCount.ToString(), primaryKeyName, orderBy);
            }
        }

        public override string GenerateSqlForPageBySql(string sql, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            // The SQL goes into the table-name slot as a parenthesised subquery.
            return this.GenerateSqlForPageByTableName("( " + sql + " )", currentPageIndex, pageSize, primaryKeyName, orderBy);
        }

        #region override
        /// <summary>
        /// The number adjustment must run before GetDbType, because GetDbType switches on Length.
        /// </summary>
        public override void CheckColumn(BaseColumnSchema col)
        {
            //oracle中数字统一为number类型,
            if (col.ColumnType.ToLower() == "number")
            {
                // For number, the digit count sits in Precision, so it is moved into Length and
                // Precision is reset to 0. Only the exact name number is adjusted; numeric keeps
                // its own Length.
                col.Length = col.Precision;
                col.Precision = 0;
            }

            col.DbType = GetDbType(col);
        }

        private static DbType GetDbType(BaseColumnSchema col)
        {
            // TIMESTAMP(6) and the like are matched without their precision.
            switch (col.ColumnType.ToLower().Split('(')[0])
            {
                case "char":
                    {
                        return DbType.AnsiStringFixedLength;
                    }
                case "nchar":
                case "nvarchar2":
                case "clob":
                case "nclob":
                    {
                        return DbType.String;
                    }
                case "float":
                    {
                        return DbType.Single;
                    }
                case "number":
                case "numeric":
                    {
                        // Whole numbers map by digit count: NUMBER(1) to Boolean, 3 to Byte, 5 to
                        // Int16, 10 to Int32, and 19 or 20 to Int64. Any other digit count falls
                        // through.
                        if (col.Scale == 0)
                        {
                            switch (col.Length)
                            {
                                case 1:
                                    {
                                        return DbType.Boolean;
                                    }
                                case 3:
                                    {
                                        return DbType.Byte;
                                    }
                                case 5:
                                    {
                                        return DbType.Int16;
                                    }
                                case 10:
                                    {
                                        return DbType.Int32;
                                    }
                                case 19:
                                case 20:
                                    {
                                        return DbType.Int64;
                                    }
                            }
                        }
                        // With 19 digits and scale 1 the column is Currency. Any other number,
                        // such as NUMBER(12,2) or NUMBER(7,0), is Decimal.
                        if (col.Length == 19)
                        {
                            if (col.Scale == 1)
                            {
                                return DbType.Currency;
                            }
                            else
                            {
                                return DbType.Decimal;
                            }
                        }
                        return DbType.Decimal;
                    }
                // timestamp and date both become DateTime; in Oracle, a date also carries a time
                // of day.
                case "timestamp":
                case "date":
                    {
                        return DbType.DateTime;
                    }
                case "raw":
                case "long raw":
                case "blob":
                    {
                        return DbType.Binary;
                    }
                // varchar2 and any other name not listed fall to String.
                default:
                    {
                        return DbType.String;
                    }
            }
        }
        #endregion
    }
}
