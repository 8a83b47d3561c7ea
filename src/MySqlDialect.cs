namespace NDO
{
	/// <summary>
	/// An SQL dialect for MySQL
	/// </summary>
	public class MySqlDialect : Dialect
	{
        public override char OpenQuote
        {
            get { return '`'; }
        }

        public override char CloseQuote
        {
            get { return '`'; }
        }

        /// <summary>
        /// Emits "LIMIT count offset" with no comma, and the offset is n*pageSize+1; page 0, size
        /// 10 gives "LIMIT 10 1". primaryKeyName is not used.
        /// </summary>
        public override string GenerateSqlForPageByTableName(string tableName, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            string sql = "SELECT *  FROM {0} ORDER BY {1} LIMIT {2} {3}";
            return string.Format(sql, tableName, orderBy, pageSize, (currentPageIndex * pageSize) + 1);
        }

        public override string GenerateSqlForPageBySql(string sql, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            // The given SQL goes straight into the FROM clause with no alias.
            string sqlTemp = "SELECT *  FROM {0} ORDER BY {1} LIMIT {2} {3}";
            return string.Format(sqlTemp, sql, orderBy, pageSize, (currentPageIndex * pageSize) + 1);
        }
    }
}
