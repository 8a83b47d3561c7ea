/*
 * Builds one SQL condition fragment for a column by chaining C# operators and methods, collecting
 * the text in sqlString. The Query must be assigned before the first operation. ParseBefore reads
 * its single-table flag and quoting, and in parameter mode values go into query.Params under names
 * from query.NewParamName; otherwise they are written through Values.Literal. The comparison,
 * arithmetic, logical and LIKE methods change this instance and return it, while Between,
 * NotBetween and the In and NotIn overloads work on a clone. The Get, Insert, Delete and Update
 * methods pass the finished condition to query.Where and run it there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using NDO;

namespace NDO
{
/**//// <summary>
/// 构造表达式，通过类似操作符重载的方式生成where语句
/// </summary>
public class Condition
{
    /// <summary>
    /// Shared by reference, not copied, by Clone. It supplies the provider, the parameter bag and
    /// the single-table flag, so nearly every operation dereferences it.
    /// </summary>
    protected Query query;
    /// <summary>
    /// Used only when the query is not single-table, both as the qualifier written by ParseBefore
    /// and as a prefix of parameter names.
    /// </summary>
    protected string tableName;
    protected string name;
    protected string alias;

    /// <summary>
    /// ParseBefore reads this only while sqlString is still empty, so it must be set before the
    /// first operation to wrap the column in LOWER; set later, it only lowercases the values.
    /// </summary>
    protected bool isIgnoreCase = false;

    /// <summary>
    /// The last operator applied. Multiply, Divide and Mode use it to bracket a preceding Add or
    /// Minus, and ParseCompareForOther adds "_OR" to parameter names right after Or.
    /// </summary>
    protected ConditionOp prevOp = ConditionOp.None;
    /// <summary>
    /// The accumulated SQL. An empty string means the column reference has not been written yet,
    /// which is how ParseBefore knows to write it exactly once.
    /// </summary>
    private string sqlString = "";

    /**//// <summary>
    /// 构造方法
    /// </summary>
    /// <param name="column">列名，可以是表名.列名的形式，但列名中不能包含‘.’字符</param>
    public Condition(string column)
    {
        #region Check Column
        // Null, empty or whitespace-only input throws ArgumentNullException before any split is
        // tried.
        if (column == null || column.Trim() == "")
        {
            throw new ArgumentNullException("column", "列不允许为空！");
        }
        // "Student.ID" yields tableName "Student" and Name "ID", "a.b.c" splits into three parts
        // and throws FormatException, and a plain "ID" leaves tableName null.
        string[] tmp = column.Split('.');
        if (tmp.Length > 2)
        {
            throw new FormatException("列的格式错误，列名中最多允许一个'.'");
        }
        else if (tmp.Length == 2)
        {
            this.tableName = tmp[0];
            this.Name = tmp[1];
        }
        else
        {
            this.Name = tmp[0];
        }
        #endregion Check Column
    }

    /**//// <summary>
    /// 构造方法
    /// </summary>
    /// <param name="tableName">表名</param>
    /// <param name="column">列名，不可包含‘.’字符</param>
    /// <remarks></remarks>
    public Condition(string tableName, string column)
        : this(column)
    {
        // The chained constructor has already validated the column. This tableName then replaces
        // any table part the column carried, so ("Teacher", "Student.ID") ends with tableName
        // "Teacher".
        if (tableName == null || tableName.Trim() == "")
        {
            throw new ArgumentNullException("tableName", "表名不允许为空！");
        }
        this.tableName = tableName;
    }

    public Query Query
    {
        get { return query; }
        set { query = value; }
    }
    public string TableName
    {
        get { return tableName; }
        set { tableName = value; }
    }
    public string Name
    {
        get { return name; }
        set { name = value; }
    }
    public string Alias
    {
        get { return alias; }
        set { alias = value; }
    }
    /// <summary>
    /// Requires Query to be set, since quoting is delegated to the query's provider.
    /// </summary>
    public string Quote(string name)
    {
        return query.Provider.Quote(name); ;
    }

    /**//// <summary>
    /// 设置忽略大小写标记
    /// </summary>
    /// <remarks>
    /// 忽略大小写只对字符串类型有效
    /// 该方法需在运算方法以前调用
    /// </remarks>
    public void IgnoreCase()
    {
        this.isIgnoreCase = true;
    }


    #region 重载运算方法

    /**//// <summary>
    /// Between 运算
    /// </summary>
    /// <param name="val1">闭包小的值</param>
    /// <param name="val2">闭包大的值</param>
    /// <returns>返回一个新的表达式，以避免相互影响</returns>
    /// <example>
    /// <code>
    /// //返回id在3～34之间的学生：
    ///    TableQuery tss = new TableQuery("Student");
    ///    Condition con = new Condition("ID");
    ///    con.Query = tss;
    ///    
    ///    //获取对应con的数据集
    ///    DataSet ds = con.Between(3,34).GetDataSet();
    /// </code>
    /// </example>
    public Condition Between(object val1, object val2)
    {
        // Working on a clone leaves this condition's sqlString unchanged. The clone shares the
        // same Query, though, so the parameters it adds still land in this condition's query.
        Condition ret = this.Clone();
        // If either bound is null, or both arguments are the same object reference, no SQL is
        // added, yet the clone is still returned with prevOp set to Between.
        if (val1 != null && val2 != null && val1!=val2)
        {
            ret.ParseBefore();
            // Lowercasing turns both bounds into strings, so under IgnoreCase even numeric bounds
            // are bound or written as text.
            if (isIgnoreCase)
            {
                val1 = val1.ToString().ToLower();
                val2 = val2.ToString().ToLower();
            }
            ret.sqlString += " BETWEEN ";

            if (ret.query.IsParamQuery)
            {
                if (ret.query.IsSingleTableQuery)
                {
                    // For column ID the two names requested are "ID" and "_Another_ID". The
                    // indexer assignment below stores each value under whatever name NewParamName
                    // returned.
                    string low = ret.query.NewParamName(ret.name), high = ret.query.NewParamName("_Another_" + ret.name);
                    ret.sqlString += ret.query.Provider.FormatParameterForSql(low) + " AND " 
                        + ret.query.Provider.FormatParameterForSql(high);

                    ret.query.Params[low] = val1;
                    ret.query.Params[high] = val2;
                }
                else
                {
                    // In a multi-table query the table enters the names: table Student and column
                    // ID request "Student_ID" and "Student_Another_ID".
                    string low = ret.query.NewParamName(ret.tableName + "_" + ret.name), high = ret.query.NewParamName(ret.tableName + "_Another_" + ret.name);
                    ret.sqlString += ret.query.Provider.FormatParameterForSql(low) + " AND "
                        + ret.query.Provider.FormatParameterForSql(high);

                    ret.query.Params[low] = val1;
                    ret.query.Params[high] = val2;
                }
            }
            else
            {
                // Without parameters both bounds are inlined through Values.Literal after the
                // BETWEEN keyword, joined by AND.
                ret.sqlString += Values.Literal(val1) + " AND " + Values.Literal(val2);
            }
        }
        ret.prevOp = ConditionOp.Between;
        return ret;
    }

    /**//// <summary>
    /// Not Between 运算
    /// </summary>
    /// <param name="val1">闭包小的值</param>
    /// <param name="val2">闭包大的值</param>
    /// <returns>返回一个新的表达式，以避免相互影响</returns>
    public Condition NotBetween(object val1, object val2)
    {
        // Follows the same steps as Between with NOT BETWEEN, including the null and
        // same-reference rule that leaves the clone without SQL.
        Condition ret = this.Clone();
        if (val1 != null && val2 != null && val1 != val2)
        {
            ret.ParseBefore();
            if (isIgnoreCase)
            {
                val1 = val1.ToString().ToLower();
                val2 = val2.ToString().ToLower();
            }
            ret.sqlString += " NOT BETWEEN ";

            if (ret.query.IsParamQuery)
            {
                if (ret.query.IsSingleTableQuery)
                {
                    string low = ret.query.NewParamName(ret.name), high = ret.query.NewParamName("_Another_" + ret.name);
                    ret.sqlString += ret.query.Provider.FormatParameterForSql(low) + " AND "
                        + ret.query.Provider.FormatParameterForSql(high);

                    ret.query.Params[low] = val1;
                    ret.query.Params[high] = val2;
                }
                else
                {
                    string low = ret.query.NewParamName(ret.tableName + "_" + ret.name), high = ret.query.NewParamName(ret.tableName + "_Another_" + ret.name);
                    ret.sqlString += ret.query.Provider.FormatParameterForSql(low) + " AND "
                        + ret.query.Provider.FormatParameterForSql(high);

                    ret.query.Params[low] = val1;
                    ret.query.Params[high] = val2;
                }
            }
            else
            {
                ret.sqlString += Values.Literal(val1) + " AND " + Values.Literal(val2);
            }
        }
        ret.prevOp = ConditionOp.NotBetween;
        return ret;
    }

    public Condition In(params object[] values)
    {
        Condition ret = this.Clone();
        // A null or empty list leaves the clone's SQL untouched but still records In as prevOp.
        if (values != null && values.Length > 0)
        {
            ret.ParseBefore();
            ret.sqlString += " IN (";
            string list = ret.FormatInList(values, "_In_");
            ret.sqlString += list + " ) ";
        }
        ret.prevOp = ConditionOp.In;
        return ret;
    }
    public Condition NotIn(params object[] values)
    {
        Condition ret = this.Clone();
        if (values != null && values.Length > 0)
        {
            ret.ParseBefore();
            ret.sqlString += " NOT IN (";
            string list = ret.FormatInList(values, "_NotIn_");
            ret.sqlString += list + " ) ";
        }
        ret.prevOp = ConditionOp.NotIn;
        return ret;
    }

    /// <summary>
    /// Null entries are skipped, and each kept value is followed by a comma that is stripped at the
    /// end. In parameter mode the counter advances only for kept values, so column ID with values
    /// (5, null, 7) requests "ID_In_0" and "ID_In_1". If every value is null, the list stays empty
    /// and Remove is called with a start of -1, which throws ArgumentOutOfRangeException.
    /// </summary>
    private string FormatInList(object[] values, string suffix)
    {
        string list = "";
        int index = 0;
        foreach (object val in values)
        {
            if (val != null)
            {
                object item = val;
                if (isIgnoreCase)
                {
                    item = val.ToString().ToLower();
                }
                if (query.IsParamQuery)
                {
                    // Single-table queries use the bare column as the stem; other queries use
                    // table_column, giving names such as "Student_ID_NotIn_0".
                    string paramName = query.NewParamName((query.IsSingleTableQuery ? name : tableName + "_" + name) + suffix + index);
                    index++;
                    list += query.Provider.FormatParameterForSql(paramName) + ",";
                    query.Params[paramName] = item;
                }
                else
                {
                    list += Values.Literal(item) + ",";
                }
            }
        }
        return list.Remove(list.Length - 1, 1);
    }

    public Condition In(string selectSql)
    {
        // A single string value binds here; one that is no SELECT is a value.
        if (!Ex.IsSelect(selectSql)) return In(new object[] { selectSql });
        Condition ret = this.Clone();
        // The text must be longer than 12 characters after trimming to be appended. For a shorter
        // string the clone gets no SQL but still has prevOp In.
        if (selectSql != null && selectSql.Trim().Length > 12)
        {
            ret.ParseBefore();
            ret.sqlString += " IN (" + selectSql + " ) ";
        }
        ret.prevOp = ConditionOp.In;
        return ret;
    }
    public Condition NotIn(string selectSql)
    {
        // Mirrors In(string): text that Ex.IsSelect rejects becomes a one-element value list for
        // NotIn(object[]).
        if (!Ex.IsSelect(selectSql)) return NotIn(new object[] { selectSql });
        Condition ret = this.Clone();
        if (selectSql != null && selectSql.Trim().Length > 12)
        {
            ret.ParseBefore();
            ret.sqlString += " NOT IN (" + selectSql + " ) ";
        }
        ret.prevOp = ConditionOp.NotIn;
        return ret;
    }


    /**//// <summary>
    /// In 运算
    /// </summary>
    /// <param name="selectQuery">子查询</param>
    /// <returns>
    /// 返回一个新的Condition对象
    /// </returns>
    /// <remarks>
    /// 如 selectQuery 的列大于1 个，则将使用所有的列
    /// </remarks>
    public Condition In(Query selectQuery)
    {
        Condition ret = this.Clone();
        if (selectQuery == null) return ret;
        // This goes through In(string), so the generated SELECT text also passes the Ex.IsSelect
        // check and the 12-character minimum.
        ret = ret.In(selectQuery.GenerateSelectSql());
        // The subquery's parameters are copied under their own keys into this query's Params,
        // because the embedded SELECT refers to them by those names.
        if (selectQuery.parameters.Count > 0)
        {
            string[] keys = selectQuery.parameters.AllKeys;
            foreach (string str in keys)
            {
                ret.query.Params.Add(str, selectQuery.parameters[str]);
            }
        }
        return ret;
    }

    
    /**//// <summary>
    /// Not In 运算
    /// </summary>
    /// <param name="selectQuery">子查询</param>
    /// <returns>
    /// 返回一个新的Condition对象
    /// </returns>
    /// <remarks>
    /// 如 selectSql 的列大于1 个，则将使用所有的列
    /// </remarks>
    public Condition NotIn(Query selectQuery)
    {
        Condition ret = this.Clone();
        if (selectQuery == null) return ret;
        ret = ret.NotIn(selectQuery.GenerateSelectSql());
        if (selectQuery.parameters.Count > 0)
        {
            string[] keys = selectQuery.parameters.AllKeys;
            foreach (string str in keys)
            {
                ret.query.Params.Add(str, selectQuery.parameters[str]);
            }
        }
        return ret;
    }

    /**//// <summary>
    /// In 运算
    /// </summary>
    /// <param name="con">子查询 构造自Condition 对象</param>
    /// <returns>
    /// 返回一个新的Condition对象
    /// </returns>
    public Condition In(Condition con)
    {
        Condition ret = this.Clone();
        // The static Equals is used because con == null would call the overloaded == operator and
        // build a condition instead of testing for null.
        if (Condition.Equals(null, con)) return ret;

        // The clone shares con's Query, so the calls below act on that very query object.
        Condition selectCon = con.Clone();
        // Called with this condition's column name on the shared subquery Query, before Where
        // attaches the cloned condition.
        selectCon.query._(name);
        selectCon.query.Where(selectCon);
        ret = ret.In(selectCon.query.GenerateSelectSql());
        if (selectCon.query.parameters.Count > 0)
        {
            string[] keys = selectCon.query.parameters.AllKeys;
            foreach (string str in keys)
            {
                ret.query.Params.Add(str, selectCon.query.parameters[str]);
            }
        }

        // Clear runs only after the SELECT text and its parameters have been copied out.
        selectCon.query.Clear();
        return ret;
    }

    
    /**//// <summary>
    /// Not In 运算
    /// </summary>
    /// <param name="con">子查询 构造自Condition 对象</param>
    /// <returns>
    /// 返回一个新的Condition对象
    /// </returns>
    public Condition NotIn(Condition con)
    {
        Condition ret = this.Clone();
        if (Condition.Equals(null, con))return ret;
        Condition selectCon = con.Clone();
        selectCon.query._(this.name);
        selectCon.query.Where(selectCon);
        ret = ret.NotIn(selectCon.query.GenerateSelectSql());
        if (selectCon.query.parameters.Count > 0)
        {
            string[] keys = selectCon.query.parameters.AllKeys;
            foreach (string str in keys)
            {
                ret.query.Params.Add(str, selectCon.query.parameters[str]);
            }
        }
        selectCon.query.Clear();
        return ret;
    }
    #endregion

    #region 重载操作符

    /**//// <summary>
    /// 加运算
    /// </summary>
    /// <param name="con">表达式</param>
    /// <param name="val">值</param>
    /// <returns>新的表达式</returns>
    public static Condition operator +(Condition con, object val)
    {
        // The operator appends to con itself and returns it, so con + 1 changes con's SQL as well
        // as yielding it.
        return con.Add(val);
    }

    /**//// <summary>
    /// 减运算
    /// </summary>
    /// <param name="con">表达式</param>
    /// <param name="val">值</param>
    /// <returns>新的表达式</returns>
    public static Condition operator -(Condition con, object val)
    {
        return con.Minus(val);
    }

    /**//// <summary>
    /// 乘运算
    /// </summary>
    /// <param name="con">表达式</param>
    /// <param name="val">值</param>
    /// <returns>新的表达式</returns>
    public static Condition operator *(Condition con, object val)
    {
        return con.Multiply(val);
    }

    /**//// <summary>
    /// 除运算
    /// </summary>
    /// <param name="con">表达式</param>
    /// <param name="val">值</param>
    /// <returns>新的表达式</returns>
    public static Condition operator /(Condition con, object val)
    {
        return con.Divide(val);
    }

    /**//// <summary>
    /// 模运算
    /// </summary>
    /// <param name="con">表达式</param>
    /// <param name="val">值</param>
    /// <returns>新的表达式</returns>
    public static Condition operator %(Condition con, object val)
    {
        // A null value returns con unchanged. A string becomes LIKE, and a value type or Condition
        // becomes the % arithmetic operator, with con changed in place. When the right side is
        // typed string at compile time, the more specific overload below is chosen instead, and
        // Like skips blank strings.
        if (val == null) return con;
        if (con.Equals((object)null))
        {
            return null;
        }
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型}中的一个类型!");
        }
        if (val is string)
        {
            con.Parse(ConditionOp.Like, val);
            con.prevOp = ConditionOp.Like;
        }
        else
        {
            con.Parse(ConditionOp.Mode, val);
            con.prevOp = ConditionOp.Mode;
        }

        return con;
    }
    public static Condition operator %(Condition con, string val)
    {
        return con.Like(val);
    }


    /**//// <summary>
    /// 等于运算
    /// </summary>
    /// <param name="con">表达式</param>
    /// <param name="val">值</param>
    /// <returns>新的表达式</returns>
    public static Condition operator ==(Condition con, object val)
    {
        // With a null value EQ returns con unchanged, so con == null yields con rather than a
        // bool. A null test on a Condition needs Condition.Equals(null, x) or a cast to object.
        return con.EQ(val);
    }

    /**//// <summary>
    /// 不等于运算
    /// </summary>
    /// <param name="con">表达式</param>
    /// <param name="val">值</param>
    /// <returns>新的表达式</returns>
    public static Condition operator !=(Condition con, object val)
    {
        return con.NotEquals(val);
    }

    /**//// <summary>
    /// 大于等于运算
    /// </summary>
    /// <param name="con">表达式</param>
    /// <param name="val">值</param>
    /// <returns>新的表达式</returns>
    public static Condition operator >=(Condition con, object val)
    {
        return con.GE(val);
    }

    /**//// <summary>
    /// 大于运算
    /// </summary>
    /// <param name="con">表达式</param>
    /// <param name="val">值</param>
    /// <returns>新的表达式</returns>
    public static Condition operator >(Condition con, object val)
    {
        return con.GT(val);
    }

    /**//// <summary>
    /// 小于运算
    /// </summary>
    /// <param name="con">表达式</param>
    /// <param name="val">值</param>
    /// <returns>新的表达式</returns>
    public static Condition operator <(Condition con, object val)
    {
        return con.LT(val);
    }

    /**//// <summary>
    /// 小于等于运算
    /// </summary>
    /// <param name="con">表达式</param>
    /// <param name="val">值</param>
    /// <returns>新的表达式</returns>
    public static Condition operator <=(Condition con, object val)
    {
        return con.LE(val);
    }



    public static Condition operator ++(Condition con)
    {
        // ++ and -- append " + 1" and " - 1" to the same instance.
        return con.Add(1);
    }
    public static Condition operator --(Condition con)
    {
        return con.Minus(1);
    }
    public static Condition operator !(Condition con)
    {
        return con.Not();
    }

    public static Condition operator &(Condition con1, Condition con2)
    {
        return con1.And(con2);
    }
    public static Condition operator |(Condition con1, Condition con2)
    {
        return con1.Or(con2);
    }

    /// <summary>
    /// Both true and false return false. So a &amp;&amp; b calls operator false(a), gets false and
    /// evaluates a &amp; b, and a || b calls operator true(a) and evaluates a | b. Both sides are
    /// therefore always combined into the SQL.
    /// </summary>
    public static bool operator true(Condition con)
    {
        return false;
    }
    public static bool operator false(Condition con)
    {
        return false;
    }

    /// <summary>
    /// Hashing and Equals keep reference identity, because == on Condition builds SQL instead of
    /// comparing.
    /// </summary>
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }
    /// <summary>
    /// Both parameters are typed object, so == here is reference comparison, not the Condition
    /// operator. The same reference, or two nulls, gives true.
    /// </summary>
    public static bool Equals(object objA, object objB)
    {
        if (objA == objB)
        {
            return true;
        }
        return objA != null && objB != null && objA.Equals(objB);
    }
    #endregion

    /// <summary>
    /// Blank or whitespace strings leave the condition unchanged. NotLike below only skips null, so
    /// NotLike("") still appends NOT LIKE with an empty value.
    /// </summary>
    public Condition Like(string val)
    {
        if (val == null || val.Trim() == "") return this;
        Parse(ConditionOp.Like, val);
        prevOp = ConditionOp.Like;
        return this;
    }
    public Condition NotLike(string val)
    {
        if (val == null) return this;
        Parse(ConditionOp.NotLike, val);
        prevOp = ConditionOp.NotLike;
        return this;
    }
    /// <summary>
    /// Prepends NOT to everything accumulated so far without adding brackets. If nothing was
    /// written yet, ParseBefore first writes the column.
    /// </summary>
    public Condition Not()
    {
        Parse(ConditionOp.Not, null);
        prevOp = ConditionOp.Not;
        return this;
    }
    public Condition And(object val)
    {
        if (val == null) return this;
        // Only strings, value types and Condition instances are accepted. Any other reference type
        // throws FormatException, and null returns this unchanged. The same check guards each
        // comparison and arithmetic method below.
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        // A plain string is appended raw after AND, neither quoted nor bound, because ParseOther
        // writes val.ToString() for And and Or.
        Parse(ConditionOp.And, val);
        prevOp = ConditionOp.And;
        return this;
    }
    public Condition Or(object val)
    {
        if (val == null) return this;
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        Parse(ConditionOp.Or, val);
        prevOp = ConditionOp.Or;
        return this;
    }
    public Condition GT(object val)
    {
        if (val == null) return this;
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        Parse(ConditionOp.GreaterThan, val);
        prevOp = ConditionOp.GreaterThan;
        return this;
    }
    public Condition GreaterThan(object val)
    {
        return GT(val);
    }
    public Condition GE(object val)
    {
        if (val == null) return this;
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        Parse(ConditionOp.GreaterOrEquals, val);
        prevOp = ConditionOp.GreaterOrEquals;
        return this;
    }
    public Condition GreaterEquals(object val)
    {
        return GE(val);
    }
    public Condition EQ(object val)
    {
        if (val == null) return this;
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        Parse(ConditionOp.Equals, val);
        prevOp = ConditionOp.Equals;
        return this;
    }
    public Condition Equal(object val)
    {
        return EQ(val);
    }
    public Condition LE(object val)
    {
        if (val == null) return this;
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        Parse(ConditionOp.LessOrEquals, val);
        prevOp = ConditionOp.LessOrEquals;
        return this;
    }
    public Condition LessEquals(object val)
    {
        return LE(val);
    }
    public Condition LT(object val)
    {
        if (val == null) return this;
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        Parse(ConditionOp.LessThan, val);
        prevOp = ConditionOp.LessThan;
        return this;
    }
    public Condition Little(object val)
    {
        return LT(val);
    }
    public Condition NE(object val)
    {
        if (val == null) return this;
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        Parse(ConditionOp.NotEquals, val);
        prevOp = ConditionOp.NotEquals;
        return this;
    }
    public Condition NotEquals(object val)
    {
        return NE(val);
    }

    /// <summary>
    /// No value is bound here, and prevOp is not updated. ParseBefore writes the column if needed,
    /// then the suffix follows.
    /// </summary>
    public Condition IsNull()
    {
        ParseBefore();
        this.sqlString = this.sqlString + " IS NULL ";
        return this;
    }
    public Condition IsNotNull()
    {
        ParseBefore();
        this.sqlString = this.sqlString + " IS NOT NULL ";
        return this;
    }

    /// <summary>
    /// Appends to this instance. A numeric value is written by ParseOther in invariant culture, so
    /// Add(1.5) appends " + 1.5".
    /// </summary>
    public Condition Add(object val)
    {
        if (val == null) return this;
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        Parse(ConditionOp.Add, val);
        prevOp = ConditionOp.Add;
        return this;
    }
    public Condition Minus(object val)
    {
        if (val == null) return this;
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        Parse(ConditionOp.Minus, val);
        prevOp = ConditionOp.Minus;
        return this;
        
    }
    public Condition Multiply(object val)
    {
        if (val == null) return this;
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        Parse(ConditionOp.Multiply, val);
        prevOp = ConditionOp.Multiply;
        return this;
    }
    public Condition Divide(object val)
    {
        if (val == null) return this;
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        Parse(ConditionOp.Divide, val);
        prevOp = ConditionOp.Divide;
        return this;
    }
    public Condition Mode(object val)
    {
        if (val == null) return this;
        Type objType = val.GetType();
        if (!(val is string) && !objType.IsValueType && !(val is Condition))
        {
            throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
        }
        Parse(ConditionOp.Mode, val);
        prevOp = ConditionOp.Mode;
        return this;
    }

    /// <summary>
    /// Runs at the start of every operation but writes only when sqlString is empty, so the column
    /// appears once, at the front. Single-table queries get the quoted column alone, others get the
    /// quoted table, a dot and the quoted column, and under IgnoreCase the result is wrapped in
    /// LOWER(...).
    /// </summary>
    private void ParseBefore()
    {
        if (this.sqlString == "")
        {
            if (query.IsSingleTableQuery)
            {
                this.sqlString = query.Quote(name);
            }
            else
            {
                this.sqlString = query.Quote(tableName) + "." + query.Quote(name);
            }
            if (isIgnoreCase)
            {
                sqlString = "LOWER(" + sqlString + ")";
            }
        }
    }

    /// <summary>
    /// Appends the operator and the other condition's SQL, read through its GenerateSqlString,
    /// which also writes that condition's column if it had none yet. sb starts empty, and its text
    /// is added to sqlString at the end.
    /// </summary>
    private void ParseCondition(ref StringBuilder sb, ref Condition con, ConditionOp op)
    {
        switch (op)
        {
            case ConditionOp.Add: sb.Append(" + ").Append(con.GenerateSqlString()); break;
            case ConditionOp.Minus: sb.Append(" - ").Append(con.GenerateSqlString()); break;
            case ConditionOp.Multiply:
                // After Add or Minus, the accumulated text is bracketed so that the next operator
                // applies to the whole sum: ID + 1 followed by * 2 becomes "(ID + 1) * 2" rather
                // than "ID + 1 * 2".
                if (prevOp != ConditionOp.None && (
                    prevOp == ConditionOp.Add || prevOp == ConditionOp.Minus))
                {
                    sqlString = "(" + sqlString + ") ";
                }
                sb.Append(" * ").Append(con.GenerateSqlString());
                break;
            case ConditionOp.Divide:
                if (prevOp != ConditionOp.None && (
                    prevOp == ConditionOp.Add || prevOp == ConditionOp.Minus))
                {
                    sqlString = "(" + sqlString + ") ";
                }
                sb.Append(" / ").Append(con.GenerateSqlString());
                break;
            case ConditionOp.Mode:
                if (prevOp != ConditionOp.None && (
                    prevOp == ConditionOp.Add || prevOp == ConditionOp.Minus))
                {
                    sqlString = "(" + sqlString + ") ";
                }
                sb.Append(" % ").Append(con.GenerateSqlString()); 
                break;

            case ConditionOp.GreaterThan: sb.Append(" > ").Append(con.GenerateSqlString()); break;
            case ConditionOp.GreaterOrEquals: sb.Append(" >= ").Append(con.GenerateSqlString()); break;
            case ConditionOp.Equals: sb.Append(" = ").Append(con.GenerateSqlString()); break;
            case ConditionOp.LessOrEquals: sb.Append(" <= ").Append(con.GenerateSqlString()); break;
            case ConditionOp.LessThan: sb.Append(" < ").Append(con.GenerateSqlString()); break;
            case ConditionOp.NotEquals: sb.Append(" <> ").Append(con.GenerateSqlString()); break;

            case ConditionOp.And:
                sb.Append(Cons.NewLineTab);
                sb.Append("AND ").Append(con.GenerateSqlString());
                break;
            case ConditionOp.Or: sb.Append(" OR ").Append(con.GenerateSqlString()); break;

            case ConditionOp.Like: sb.Append(" LIKE ").Append(con.GenerateSqlString()); break;
            case ConditionOp.NotLike: sb.Append(" NOT LIKE ").Append(con.GenerateSqlString()); break;
        }
        sqlString += sb.ToString();
        // An Or wraps the whole accumulated text, new right side included, in brackets with Cons
        // line breaks, so a later AND applies to the grouped OR.
        if (op == ConditionOp.Or)
        {
            sqlString = "(" + Cons.NewLineTab2 + sqlString + Cons.NewLineTab + ") ";
        }
    }

    /// <summary>
    /// Writes the comparison keyword plus either a parameter placeholder or a literal. Parameter
    /// names follow the column: in a multi-table query, table Student and column Age right after an
    /// Or request "Student_Age_OR" from NewParamName. Values are stored with Params.Add, whereas
    /// Between assigns through the indexer.
    /// </summary>
    private void ParseCompareForOther(ref StringBuilder sb, object val, ConditionOp op)
    {
        if (isIgnoreCase) val = val.ToString().ToLower();
        if (query.IsParamQuery)
        {
            string name = this.name;
            if (!query.IsSingleTableQuery)
            {
                name = tableName + "_" + this.name;
            }
            if (prevOp == ConditionOp.Or)
            {
                name += "_OR";
            }
            name = query.NewParamName(name);
            switch (op)
            {
                case ConditionOp.GreaterThan: sb.Append(" > "); break;
                case ConditionOp.GreaterOrEquals: sb.Append(" >= "); break;
                case ConditionOp.Equals: sb.Append(" = "); break;
                case ConditionOp.LessOrEquals: sb.Append(" <= "); break;
                case ConditionOp.LessThan: sb.Append(" < "); break;
                case ConditionOp.NotEquals: sb.Append(" <> "); break;
                case ConditionOp.Like: sb.Append(" LIKE "); break;
                case ConditionOp.NotLike: sb.Append(" NOT LIKE "); break;
            }
            sb.Append(query.Provider.FormatParameterForSql(name));
            query.Params.Add(name, val);
        }
        else
        {
            switch (op)
            {
                case ConditionOp.GreaterThan: sb.Append(" > "); break;
                case ConditionOp.GreaterOrEquals: sb.Append(" >= "); break;
                case ConditionOp.Equals: sb.Append(" = "); break;
                case ConditionOp.LessOrEquals: sb.Append(" <= "); break;
                case ConditionOp.LessThan: sb.Append(" < "); break;
                case ConditionOp.NotEquals: sb.Append(" <> "); break;
                case ConditionOp.Like: sb.Append(" LIKE "); break;
                case ConditionOp.NotLike: sb.Append(" NOT LIKE "); break;
            }
            sb.Append(Values.Literal(val));
        }

    }
    private void ParseOther(ref StringBuilder sb, object val, ConditionOp op)
    {
        // Only a comparison writes a placeholder; arithmetic writes its value below.
        if (op >= ConditionOp.Equals && op <= ConditionOp.NotLike)
        {
            ParseCompareForOther(ref sb, val, op);
        }
        // Invariant culture keeps the decimal separator as '.', so 2.5 is written "2.5" whatever
        // the thread culture is.
        if (AbtractCriteria.IsNumeric(val)) val = Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture);
        switch (op)
        {
            case ConditionOp.Add: sb.Append(" + ").Append(val.ToString()); break;
            case ConditionOp.Minus: sb.Append(" - ").Append(val.ToString()); break;
            case ConditionOp.Multiply:
                if (prevOp != ConditionOp.None && (
                    prevOp == ConditionOp.Add || prevOp == ConditionOp.Minus))
                {
                    sqlString = "(" + sqlString + ") ";
                }
                sb.Append(" * ").Append(val.ToString()); break;
            case ConditionOp.Divide:
                if (prevOp != ConditionOp.None && (
                    prevOp == ConditionOp.Add || prevOp == ConditionOp.Minus))
                {
                    sqlString = "(" + sqlString + ") ";
                }
                sb.Append(" / ").Append(val.ToString()); break;
            case ConditionOp.Mode:
                if (prevOp != ConditionOp.None && (
                    prevOp == ConditionOp.Add || prevOp == ConditionOp.Minus))
                {
                    sqlString = "(" + sqlString + ") ";
                }
                sb.Append(" % ").Append(val.ToString()); break;
           
            // With a plain value, And and Or insert its text without quoting or binding.
            case ConditionOp.And:
                sb.Append(Cons.NewLineTab);
                sb.Append("AND ").Append(val.ToString());
                break;
            case ConditionOp.Or: sb.Append(" OR ").Append(val.ToString()); break;
        }
        sqlString += sb.ToString();
        if (op == ConditionOp.Or)
        {
            sqlString = "(" + Cons.NewLineTab2 + sqlString + Cons.NewLineTab + ") ";
        }
    }

    /// <summary>
    /// ParseBefore runs before the None check, so GenerateSqlString on a fresh condition still
    /// writes the column reference. A null value with Not prepends NOT, and a null value with any
    /// other operator adds nothing.
    /// </summary>
    private void Parse(ConditionOp op, object val)
    {
        ParseBefore();

        StringBuilder sb = new StringBuilder();
        if (op == ConditionOp.None && val == null) return;
        if (val is Condition)
        {
            Condition con = val as Condition;
            ParseCondition(ref sb, ref con, op);
        }
        else if (val == null)
        {
            if (op == ConditionOp.Not)
            {
                sqlString = " NOT " + sqlString;
            }
        }
        else
        {
            ParseOther(ref sb, val, op);
        }
    }

    /// <summary>
    /// Repeated calls give the same text, since Parse with None and null changes nothing once
    /// sqlString is non-empty.
    /// </summary>
    public virtual string GenerateSqlString()
    {
        Parse(ConditionOp.None, null);
        return sqlString;
    }
    public override string ToString()
    {
        return GenerateSqlString();
    }

    /// <summary>
    /// Returns null when no query is assigned. Otherwise the condition is passed to query.Where,
    /// and the result is read from what Where returns.
    /// </summary>
    public object GetScalar()
    {
        if (query == null)
        {
            return null;
        }
        return query.Where(this).GetScalar();
    }
    public IDataReader GetReader()
    {
        if (query == null)
        {
            return null;
        }
        return query.Where(this).GetReader();
    }
    public DataTable GetDataTable()
    {
        if (query == null)
        {
            return null;
        }
        return query.Where(this).GetDataTable();
    }
    public DataRow GetDataRow()
    {
        if (query == null)
        {
            return null;
        }
        return query.Where(this).GetDataRow();
    }
    public DataSet GetDataSet()
    {
        if (query == null)
        {
            return null;
        }
        return query.Where(this).GetDataSet();
    }
    public IDataReader GetReader(int currentPageIndex, int pageSize)
    {
        if (query == null)
        {
            return null;
        }
        return query.Where(this).GetReader(currentPageIndex, pageSize);
    }
    public DataSet GetDataSet(int currentPageIndex, int pageSize)
    {
        if (query == null)
        {
            return null;
        }
        return query.Where(this).GetDataSet(currentPageIndex, pageSize);
    }

    /// <summary>
    /// Each write method returns -1 when no query is assigned; otherwise it returns the count the
    /// query reports.
    /// </summary>
    public int Insert()
    {
        if (query == null) return -1;
        return query.Where(this).Insert();
    }
    public int Delete()
    {
        if (query == null) return -1;
        return query.Where(this).Delete();
    }
    public int Delete(object val)
    {
        if (query == null) return -1;
        return query.Where(this).Delete(val);
    }
    public int DeleteAll()
    {
        if (query == null) return -1;
        return query.Where(this).DeleteAll();
    }
    public int Update()
    {
        if (query == null) return -1;
        return query.Where(this).Update();
    }

    /// <summary>
    /// Builds through the one-argument constructor with name, so name must be non-empty or that
    /// constructor throws. Every field is then copied, and the Query is shared by reference, so
    /// parameters added through a clone go into the original's query.
    /// </summary>
    public Condition Clone()
    {
        Condition c = new Condition(name);
        c.tableName = this.tableName;
        c.alias = this.alias;
        c.isIgnoreCase = this.isIgnoreCase;
        c.prevOp = this.prevOp;
        c.query = this.query;
        c.sqlString = this.sqlString;
        return c;
    }
}
}
