/*
 * Produces "(column IS NOT NULL )" for one column: quoted alone for a single-table query, or
 * qualified as table.column otherwise. The query must be set before SqlString is read, and Clone
 * carries the table and the query across.
 */
namespace NDO
{
/// <summary>
/// 不空判断符
/// </summary>
internal class IsNotNullCriteria : AbtractCriteria
{
    public IsNotNullCriteria(string columnName)
    {
        this.columnName = columnName;
    }

    public IsNotNullCriteria(string tableName, string columnName)
    {
        this.tableName = tableName;
        this.columnName = columnName;
    }

    #region Accessors
    public override string SqlString
    {
        get
        {
            if (query.IsSingleTableQuery)
            {
                return "(" + Quote(columnName) + " IS NOT NULL )";
            }
            else
            {
                return "(" + Quote(tableName) + "." + Quote(columnName) + " IS NOT NULL )";
            }
        }
    }
    #endregion
    
    public override object Clone()
    {
        // Starts from the column-only constructor, then sets the table through the TableName
        // property.
        IsNotNullCriteria ret = new IsNotNullCriteria(columnName);
        ret.TableName = this.tableName;
        ret.query = this.query;
        return ret;
    }
}
}
