/*
 * Builds and runs INSERT, SELECT, UPDATE and DELETE text for one entity table from two maps:
 * dirtyColumnSettings holds the columns that were set with their values, and settings holds the
 * record's values. Each Generate method picks its WHERE source in a fixed order (filter text,
 * where object, condition, or the key and set columns) and stores the text in commandText.
 * Set-column and key values become entries in parameters keyed by column name. Insert runs the
 * text through stmt and, where the dialect or driver allows, reads the new identity back into ID,
 * which derived classes implement.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Collections;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Collections.Generic;

using NDO;
using NDO.Driver;

namespace NDO
{
    public abstract class EntiryQueryBase : Query
    {
        /// <summary>
        /// Maps a column name to the value set on it. Only these columns go into INSERT and UPDATE,
        /// and a non-empty map gives the simple SELECT its WHERE.
        /// </summary>
        internal IDictionary dirtyColumnSettings = null;
        /// <summary>
        /// Holds the record's values; the simple SELECT reads its match values here rather than
        /// from dirtyColumnSettings.
        /// </summary>
        internal Map settings = null;

        internal EntiryQueryBase(string tableName, INDOManager nm, IDictionary dirtyColumnSettings, Map settings)
            : base(tableName, nm)
        {
            this.dirtyColumnSettings = dirtyColumnSettings;
            this.settings = settings;
        }

        public override int Insert()
        {
            // A view is never inserted into: -2 comes back and no SQL is run.
            if (IsView)
            {
                return -2;
            }

            stmt.CommandText = GenerateInsertSql();
            PrepareParameter();

            int rows = -1;

            // With identity-in-insert support, the identity select is appended after a semicolon
            // and the batch is run with GetScalar to get the new identity instead of a row count.
            // rows is then reported as 1.
            if (stmt.DbManager.Driver.Dialect.SupportsIdentitySelectInInsert)
            {
                stmt.CommandText = stmt.CommandText + ";" + stmt.DbManager.Driver.Dialect.IdentitySelectString;
                object identityVal = stmt.GetScalar();

                // The identity is stored into ID only when the first key column is an identity;
                // otherwise the scalar is dropped.
                if ((Table as TableSchema).Key.Columns[0].IsIndentity)
                {
                    ID = identityVal;
                }
                rows = 1;
            }
            else
            {
                // Without that support, the insert runs through Update, which returns its row
                // count. For JetDriver the identity is then fetched by a separate scalar query.
                rows = stmt.Update();

                //access
                if (driver is JetDriver)
                {
                    ID = stmt.GetScalar(driver.Dialect.IdentitySelectString);
                }
            }
            Clear();
            return rows;
        }

        /// <summary>
        /// With aggregates or grouping the select is Query's. Otherwise where-clause sources are
        /// checked in a fixed order: a non-blank filter, then a where object, then a non-empty
        /// condition; with none of them the select matches on set columns.
        /// </summary>
        public override string GenerateSelectSql()
        {
            // Aggregates and grouping are only written by Query's select builder.
            if (Funcs.Count > 0 || groupBy != null)
            {
                commandText = base.GenerateSelectSql();
            }
            else if (filterParser.Filter != null && filterParser.Filter.Trim() != "")
            {
                // A filter made only of whitespace counts as absent, and the where object is tried
                // next.
                commandText = SelectFilterBuild();
            }
            else if (where != null)
            {
                commandText = SelectWhereBuild();

            }
            else if (!Condition.Equals(conditon, null) && !IsNullOrEmpty(conditon.GenerateSqlString()))
            {
                commandText = SelectCondtionBuild();
            }
            else
            {
                commandText = SelectSimpleBuild();
            }

            return commandText;
        }

        /// <summary>
        /// With no set columns, the SELECT has no WHERE and returns every row. If the first key
        /// column was set, only that column is matched, against ID. Otherwise every set column is
        /// matched to its driver-formatted parameter, joined with AND; for example, Name and Age
        /// set give [Name]=… AND [Age]=….
        /// </summary>
        private string SelectSimpleBuild()
        {
            StringBuilder whereStr = new StringBuilder();
            StringBuilder sql = new StringBuilder("SELECT ");
            sql.Append(Cons.NewLineTab).Append(this.Table.strColumns).Append(Environment.NewLine);
            sql.Append("FROM").Append(Cons.NewLineTab).Append(Quote(this.Table.Name));

            if (dirtyColumnSettings.Count > 0)
            {
                object value = null;
                if (dirtyColumnSettings.Contains((Table as TableSchema).key.Columns[0].Name))
                {
                    whereStr.Append(Cons.NewLineTab).
                         Append(Quote((Table as TableSchema).key.Columns[0].Name)).Append("=").
                         Append(driver.FormatParameterForSql((Table as TableSchema).key.Columns[0].Name));

                    // The key parameter takes its value from ID, not from dirtyColumnSettings.
                    parameters.Add((Table as TableSchema).key.Columns[0].Name, ID);
                }
                else
                {
                    foreach (DictionaryEntry entry in dirtyColumnSettings)
                    {
                        // The match values come from settings, even though the column list comes
                        // from dirtyColumnSettings.
                        value = settings.GetValue(entry.Key.ToString());
                        whereStr.Append(Cons.NewLineTab).
                             Append(Quote(entry.Key.ToString())).Append("=").
                             Append(driver.FormatParameterForSql(entry.Key.ToString())).Append(" AND");
                        parameters.Add(entry.Key.ToString(), value);
                    }
                    // Drops the trailing " AND" (4 characters) left after the last column. The map
                    // is non-empty here, so at least one column was written.
                    whereStr.Remove(whereStr.Length - 4, 4);
                }
                sql.Append(Environment.NewLine).Append("WHERE").Append(whereStr.ToString());
            }
            // orderBy is optional; its SqlString goes on a new line after the WHERE, as in every
            // select builder.
            if (orderBy != null)
            {
                sql.Append(Environment.NewLine + orderBy.SqlString);
            }
            return sql.ToString();
        }

        private string SelectWhereBuild()
        {
            StringBuilder sql = new StringBuilder("SELECT ");
            sql.Append(Cons.NewLineTab).Append(this.Table.strColumns).Append(Environment.NewLine);
            sql.Append("FROM").Append(Cons.NewLineTab).Append(Quote(this.Table.Name)).Append(Environment.NewLine);
            // where.SqlString is pasted in as written; this builder adds no parameters.
            sql.Append("WHERE").Append(Cons.NewLineTab).Append(where.SqlString);
            if (orderBy != null)
            {
                sql.Append(Environment.NewLine + orderBy.SqlString);
            }
            return sql.ToString();
        }

        private string SelectFilterBuild()
        {
            StringBuilder sql = new StringBuilder("SELECT ");
            sql.Append(Cons.NewLineTab).Append(this.Table.strColumns).Append(Environment.NewLine);
            sql.Append("FROM").Append(Cons.NewLineTab).Append(Quote(this.Table.Name)).Append(Environment.NewLine);
            sql.Append("WHERE").Append(Cons.NewLineTab).Append(FilterExpression);
            if (orderBy != null)
            {
                sql.Append(Environment.NewLine + orderBy.SqlString);
            }
            // Among the builders here, only filter-based text passes through ValidateParamToken
            // before it is returned.
            return ValidateParamToken(sql.ToString());
        }

        private string SelectCondtionBuild()
        {
            StringBuilder sql = new StringBuilder("SELECT ");
            sql.Append(Cons.NewLineTab).Append(this.Table.strColumns).Append(Environment.NewLine);
            sql.Append("FROM").Append(Cons.NewLineTab).Append(Quote(this.Table.Name)).Append(Environment.NewLine);
            // Append(object) writes conditon through its ToString.
            sql.Append("WHERE").Append(Cons.NewLineTab).Append(conditon);
            if (orderBy != null)
            {
                sql.Append(Environment.NewLine + orderBy.SqlString);
            }
            return sql.ToString();
        }

        public override string GenerateUpdateSql()
        {
            // UpdateCheck runs before any builder. There is no aggregate branch here, so the
            // choice is filter, then where object, then condition, then key.
            UpdateCheck();

            if (filterParser.Filter != null && filterParser.Filter.Trim() != "")
            {
                commandText = UpdateFilterBuild();
            }
            else if (where != null)
            {
                commandText = UpdateWhereBuild();
            }
            else if (!Condition.Equals(conditon, null) && !IsNullOrEmpty(conditon.GenerateSqlString()))
            {
                commandText = UpdateConditionBuild();
            }
            else
            {
                commandText = UpdateSimpleBuild();
            }

            return commandText;
        }

        /// <summary>
        /// Throws when a required column (not nullable, no default, not key, not identity) is
        /// unset, except for OledbDriver, as in the insert; identity columns are never put in SET.
        /// </summary>
        private string GetUpdateSql()
        {
            StringBuilder sql = new StringBuilder("UPDATE ").Append(Quote(tableName)).Append(" SET ");
            object value = null;
            for (int i = 0; i < this.Table.Columns.Count; i++)
            {
                ColumnSchema colum = (Table as TableSchema).Columns[i];
                // Unset columns are left out of SET, and so is a set identity column, without any
                // error.
                if (!dirtyColumnSettings.Contains(colum.Name))
                {
                    if (!colum.IsNullable && colum.DefaultValue == null && !colum.IsPK && !colum.IsIndentity && !(driver is OledbDriver))
                    {
                        throw new ColumnValueNullException(colum.Name + " 不允许为空!");
                    }
                }
                else if (!colum.IsIndentity)
                {
                    value = dirtyColumnSettings[colum.Name];
                    // The parameter is keyed by the column name and takes its value from
                    // dirtyColumnSettings.
                    parameters.Add(colum.Name, value);
                    sql.Append(Cons.NewLineTab).Append(Quote(colum.Name)).
                        Append(" = ").Append(driver.FormatParameterForSql(colum.Name)).Append(",");
                }
            }
            // Removes the comma after the last SET entry.
            sql.Remove(sql.Length - 1, 1);

            return sql.ToString();
        }

        private string UpdateSimpleBuild()
        {
            // A key that is also set in SET gets a parameter of its own here.
            string sql = new StringBuilder(GetUpdateSql()).Append(Environment.NewLine).Append("WHERE")
                    .Append(Cons.NewLineTab).Append(Quote((Table as TableSchema).key.Columns[0].Name)).Append(" = ").ToString();
            // The WHERE value is ID, read through the derived class, not the key entry in
            // dirtyColumnSettings.
            string keyParam = NewParamName((Table as TableSchema).key.Columns[0].Name);
            sql += driver.FormatParameterForSql(keyParam);

            parameters.Add(keyParam, ID);

            return sql;
        }

        private string UpdateWhereBuild()
        {
            // The WHERE text is taken as written; only the SET values become parameters here.
            return new StringBuilder(GetUpdateSql()).Append(Environment.NewLine).Append("WHERE")
                    .Append(Cons.NewLineTab).Append(where.SqlString).ToString();
        }

        private string UpdateConditionBuild()
        {
            return new StringBuilder(GetUpdateSql()).Append(Environment.NewLine).Append("WHERE")
                    .Append(Cons.NewLineTab).Append(conditon).ToString();
        }

        private string UpdateFilterBuild()
        {
            return ValidateParamToken(new StringBuilder(GetUpdateSql()).Append(Environment.NewLine).Append("WHERE")
                    .Append(Cons.NewLineTab).Append(FilterExpression).ToString());
        }

        public override string GenerateInsertSql()
        {
            // Uses the same required-column rule as update, but key columns are not exempt. An
            // unset non-nullable key with no default throws unless it is an identity or the driver
            // is OledbDriver.
            UpdateCheck();

            StringBuilder sql = new StringBuilder("INSERT INTO ").Append(Quote(tableName)).Append(" (");
            StringBuilder cols = new StringBuilder();
            StringBuilder vals = new StringBuilder();

            for (int i = 0; i < this.Table.Columns.Count; i++)
            {
                ColumnSchema colum = (Table as TableSchema).Columns[i];
                if (!dirtyColumnSettings.Contains(colum.Name))
                {
                    if (!colum.IsNullable && colum.DefaultValue == null && !colum.IsIndentity && !(driver is OledbDriver))
                    {
                        throw new ColumnValueNullException(colum.Name + " 不允许为空!");
                    }
                }
                else if (colum.IsIndentity)
                {
                    // A set identity column is still left out of both lists.
                    continue;
                }
                else
                {
                    parameters.Add(colum.Name, dirtyColumnSettings[colum.Name]);

                    // cols and vals grow in step, so the n-th column lines up with the n-th
                    // parameter.
                    cols.Append(Cons.NewLineTab).Append(Quote(colum.Name)).Append(",");
                    vals.Append(Cons.NewLineTab).Append(driver.FormatParameterForSql(colum.Name)).Append(",");
                }
            }
            // Strips the trailing commas. For example, with bracket quoting, table T (Id identity,
            // Name) with only Name set gives INSERT INTO [T] ( [Name] ) VALUES ( … ), with the
            // driver-formatted Name parameter in VALUES.
            cols.Remove(cols.Length - 1, 1);
            vals.Remove(vals.Length - 1, 1);

            commandText = sql.Append(cols.ToString()).Append(Environment.NewLine).Append(") VALUES (").
                Append(vals.ToString()).Append(Environment.NewLine).Append(")").ToString();

            return commandText;
        }

        private string DeleteSimpleBuild()
        {
            // Deletes by the first key column only, using ID as the value of a parameter named
            // after that column.
            string sql = new StringBuilder("DELETE FROM ").Append(Quote(this.Table.Name)).Append(Environment.NewLine)
                .Append("WHERE").Append(Cons.NewLineTab).Append(Quote((Table as TableSchema).key.Columns[0].Name)).Append(" = ").
                Append(driver.FormatParameterForSql((Table as TableSchema).key.Columns[0].Name)).ToString();

            parameters.Add((Table as TableSchema).key.Columns[0].Name, ID);

            return sql;
        }

        private string DeleteWhereBuild()
        {
            return new StringBuilder("DELETE FROM ").Append(Quote(this.Table.Name)).Append(Cons.NewLine)
                .Append("WHERE").Append(Cons.NewLineTab).Append(where.SqlString).ToString();
        }

        private string DeleteConditionBuild()
        {
            return new StringBuilder("DELETE FROM ").Append(Quote(this.Table.Name)).Append(Cons.NewLine)
                .Append("WHERE").Append(Cons.NewLineTab).Append(conditon).ToString();
        }

        private string DeleteFilterBuild()
        {
            return ValidateParamToken(new StringBuilder("DELETE FROM ").Append(Quote(this.Table.Name)).Append(Environment.NewLine)
                .Append("WHERE").Append(Cons.NewLineTab).Append(FilterExpression).ToString());
        }

        public override string GenerateDeleteSql()
        {
            // The order here differs from select and update: a non-null ID is tried before the
            // condition. A record with a key is therefore deleted by key even if a condition is
            // set.
            UpdateCheck();

            if (filterParser.Filter != null && filterParser.Filter.Trim() != "")
            {
                commandText = DeleteFilterBuild();
            }
            else if (where != null)
            {
                commandText = DeleteWhereBuild();
            }
            else if (ID != null)
            {
                commandText = DeleteSimpleBuild();
            }
            else if (!Condition.Equals(conditon, null) && !IsNullOrEmpty(conditon.GenerateSqlString()))
            {
                commandText = DeleteConditionBuild();
            }
            else
            {
                // With no source at all, the text "-2" is returned in place of SQL.
                commandText = "-2";
            }

            return commandText;
        }

        /// <summary>
        /// Value of the first key column, supplied by the derived class; a null ID makes
        /// GenerateDeleteSql pass over the key delete.
        /// </summary>
        protected abstract object ID { get; set; }
    }
}
