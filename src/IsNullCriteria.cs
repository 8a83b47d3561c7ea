/*
 * Produces "(column IS NULL )" for one column: quoted alone for a single-table query, or qualified
 * as table.column otherwise. The query must be assigned before SqlString is read, and Clone copies
 * the table and the query.
 */
namespace NDO
{
/// <summary>
/// 为空判断符
/// </summary>
internal class IsNullCriteria : AbtractCriteria
{
    public IsNullCriteria(string columnName)
    {
        this.columnName = columnName;
    }
    public IsNullCriteria(string tableName, string columnName)
    {
        this.tableName = tableName;
        this.columnName = columnName;
    }

    public override string SqlString
    {
        get
        {
            if (query.IsSingleTableQuery)
            {
                return "(" + Quote(columnName) + " IS NULL )";
            }
            else
            {
                return "(" + Quote(tableName) + "." + Quote(columnName) + " IS NULL )";
            }
        }
    }
    public override object Clone()
    {
        // Starts from the column-only constructor, then sets the table through TableName.
        IsNullCriteria ret = new IsNullCriteria(columnName);
        ret.TableName = this.tableName;
        ret.query = this.query;
        return ret;
    }
}
}
