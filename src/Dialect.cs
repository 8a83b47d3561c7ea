/*
 * Base SQL dialect that drivers consult for identity retrieval, identifier quoting, paging and
 * column type checks. By default the identity is not selected inside the insert, and the identity
 * string throws. Quotes are square brackets, both paging methods throw NotSupportedException, and
 * CheckColumn changes nothing. Subclasses override only what their database does differently.
 */
using System;

namespace NDO
{
    public abstract class Dialect
    {
        public virtual bool SupportsIdentitySelectInInsert
        {
            get { return false; }
        }

        public virtual string IdentitySelectString
        {
            get { throw new Exception("INDOManager not support identity key generation"); }
        }

        public virtual char OpenQuote
        {
            get { return '['; }
        }

        public virtual char CloseQuote
        {
            get { return ']'; }
        }

        /// <summary>
        /// Expects a non-empty name, since an empty string has no index 0 and throws. Only the
        /// first and last characters are checked.
        /// </summary>
        public virtual bool IsQuoted(string name)
        {
            return (name[0] == OpenQuote) && (name[name.Length - 1] == CloseQuote);
        }

        public virtual string UnQuote(string quoted)
        {
            string unquoted;
            if (IsQuoted(quoted))
            {
                unquoted = quoted.Substring(1, quoted.Length - 2);
            }
            else
            {
                unquoted = quoted;
            }

            // Doubled quote characters inside are collapsed back to one, undoing Quote: [a]]b] is
            // first stripped to a]]b, then becomes a]b.
            unquoted = unquoted.Replace(new string(OpenQuote, 2), OpenQuote.ToString());
            if (OpenQuote != CloseQuote)
            {
                unquoted = unquoted.Replace(new string(CloseQuote, 2), CloseQuote.ToString());
            }

            return unquoted;
        }

        public virtual string Quote(string name)
        {
            if (IsQuoted(name))
            {
                return name;
            }

            // Inner quote characters are doubled so they cannot end the name early, so a]b becomes
            // [a]]b]. A name that already starts and ends with the quotes is returned as it is.
            string t = name.Replace(OpenQuote.ToString(), new string(OpenQuote, 2));
            if (OpenQuote != CloseQuote)
            {
                t = t.Replace(CloseQuote.ToString(), new string(CloseQuote, 2));
            }
            return OpenQuote + t + CloseQuote;
        }

        public virtual string GenerateSqlForPageByTableName(string tableName, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            throw new NotSupportedException(GetType().Name + " 提供者 不支持该方法！");
        }

        public virtual string GenerateSqlForPageBySql(string sql, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            throw new NotSupportedException(GetType().Name + " 提供者 不支持该方法！");
        }

        public virtual void CheckColumn(BaseColumnSchema col)
        {
        }
    }
}
