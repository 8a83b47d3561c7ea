/*
 * Ties the entity query base to one ActiveRecord by passing it the record's table name, database,
 * set columns and values. The first key column's value is read from that settings map and written
 * back through SetValue. A view reads null and ignores writes.
 */
using NDO;
using NDO.Driver;

namespace NDO
{
    public sealed class ARQuery:EntiryQueryBase
    {
        internal ActiveRecord AR;

        internal ARQuery(ActiveRecord AR)
            : base(AR.TableName, AR.Db, AR.dirtyColumnSettings, AR.settings)
        {
            this.AR = AR;
        }

        protected override object ID
        {
            get
            {
                if (IsView)
                {
                    return null;
                }
                return settings[(Table as TableSchema).key.Columns[0].Name];
            }
            set
            {
                if (!IsView)
                {
                    AR.SetValue((Table as TableSchema).key.Columns[0].Name, value);
                }
            }
        }
    }
}
