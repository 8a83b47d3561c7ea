/*
 * Represents a column IN (...) test whose SQL is produced on demand by SqlString from one of three
 * sources: raw select text, a Query subquery, or a value list. The one-column constructors split
 * "table.column" and validate it the same way Condition does, while the three-argument ones take
 * table and column as given. SqlString uses the first source that is set, in that order, and
 * throws when none is. Clone shares the source objects rather than copying them.
 */
using System;
using System.Collections.Generic;

namespace NDO
{
/// <summary>
/// 属于判断符
/// </summary>
internal class InCriteria : AbtractCriteria
{
    string selectSql = null;
    Query selectQuery = null;
    object[] values = null;

    /// <summary>
    /// Used only by Clone, which fills every field itself.
    /// </summary>
    private InCriteria() { }

    protected internal InCriteria(string columnName, string selectSql)
    {
        #region Check Column
        if (columnName == null || columnName.Trim() == "")
        {
            throw new ArgumentNullException("column", "列不允许为空！");
        }
        string[] tmp = columnName.Split('.');
        if (tmp.Length > 2)
        {
            throw new FormatException("列的格式错误，列名中最多允许一个'.'");
        }
        else if (tmp.Length == 2)
        {
            this.tableName = tmp[0];
            this.columnName = tmp[1];
        }
        else
        {
            this.columnName = tmp[0];
        }
        #endregion Check Column
        this.selectSql = selectSql;
    }

    protected internal InCriteria(string columnName, Query selectQuery)
    {
        #region Check Column
        if (columnName == null || columnName.Trim() == "")
        {
            throw new ArgumentNullException("columnName", "列不允许为空！");
        }
        string[] tmp = columnName.Split('.');
        if (tmp.Length > 2)
        {
            throw new FormatException("列的格式错误，列名中最多允许一个'.'");
        }
        else if (tmp.Length == 2)
        {
            this.tableName = tmp[0];
            this.columnName = tmp[1];
        }
        else
        {
            this.columnName = tmp[0];
        }
        #endregion Check Column
        this.selectQuery = selectQuery;
    }

    protected internal InCriteria(string columnName, params object[] values)
    {
        #region Check Column
        if (columnName == null || columnName.Trim() == "")
        {
            throw new ArgumentNullException("columnName", "列不允许为空！");
        }
        string[] tmp = columnName.Split('.');
        if (tmp.Length > 2)
        {
            throw new FormatException("列的格式错误，列名中最多允许一个'.'");
        }
        else if (tmp.Length == 2)
        {
            this.tableName = tmp[0];
            this.columnName = tmp[1];
        }
        else
        {
            this.columnName = tmp[0];
        }
        #endregion Check Column
        this.values = values;
    }


    /// <summary>
    /// No validation happens here: a null or dotted column name is kept as given.
    /// </summary>
    protected internal InCriteria(string tableName, string columnName, string selectSql)
    {
        this.tableName = tableName;
        this.columnName = columnName;
        this.selectSql = selectSql;
    }

    protected internal InCriteria(string tableName, string columnName, Query selectQuery)
    {
        this.tableName = tableName;
        this.columnName = columnName;
        this.selectQuery = selectQuery;
    }

    protected internal InCriteria(string tableName, string columnName, params object[] values)
    {
        this.tableName = tableName;
        this.columnName = columnName;
        this.values = values;
    }

    #region Accessors
    public object[] Values
    {
        get { return values; }
        set { values = value; }
    }
    public override string SqlString
    {
        get
        {
            // The outer bracket opened here is closed together with the IN list by the "))" that
            // each branch appends.
            string ret = "(" + this.PrepareColumn() + " IN (";
            if (selectSql != null && selectSql.Trim() != "")
            {
                ret += selectSql + "))";
            }
            else if (selectQuery != null)
            {
                // Each read of SqlString copies the subquery's parameters into query.Params again,
                // so reading it twice calls Add twice with the same keys.
                ret += selectQuery.GenerateSelectSql() + "))";
                if (selectQuery.parameters.Count > 0)
                {
                    string[] keys = selectQuery.parameters.AllKeys;
                    foreach (string str in keys)
                    {
                        query.Params.Add(str, selectQuery.parameters[str]);
                    }
                }
            }
            else if (values != null && values.Length > 0)
            {
                // AppendVal receives ret by reference, and its return value replaces ret. A comma
                // follows each value, and the last comma is removed below.
                foreach (object val in values)
                {
                    ret = AppendVal(ref ret, val) + ",";
                }
                ret = ret.Remove(ret.Length - 1, 1);
                ret += "))";
            }
            else
            {
                // Reached when selectSql is blank, selectQuery is null and values is null or
                // empty.
                throw new NullReferenceException("values 或selectSql 空异常！");
            }
            return ret;
        }
    }
    #endregion

    public override object Clone()
    {
        InCriteria ret = new InCriteria();
        ret.TableName = this.tableName;
        ret.columnName = this.columnName;
        ret.query = this.query;
        // The value array and the subquery are shared, so changing the array's items through one
        // object affects the other as well.
        ret.selectSql = selectSql;
        ret.selectQuery = selectQuery;
        ret.values = values;
        return ret;
    }

}
}
