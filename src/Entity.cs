/*
 * Represents one row. Column values are stored in a Map keyed by column name, with flags recording
 * whether the row is unsaved and whether it has changed. Each non-null SetValue stores the value
 * in settings and in dirtyColumnSettings and marks the row dirty.
 */
using System;
using System.Collections;

namespace NDO
{
	public class Entity
	{
		private string tableName;
		private bool isNew = true;//true by default.
		private bool isDirty = false;
		
		public Entity()
		{

			// The default table name is the runtime type's name, so a subclass named Customer maps
			// to "Customer".
			tableName = this.GetType().Name;
		}
		public Entity(string tableName)
		{
			this.tableName = tableName;
		}
		
		/// <summary>
		/// Copies only the table name; no values carry over.
		/// </summary>
		public virtual Entity NewInstance()
		{
			return new Entity(tableName);
		}
	
		public string TableName
		{
			get
			{
				return tableName;
			}
		}

		protected internal bool IsNew
		{
			get
			{
				return isNew;
			}
		}
		internal bool IsDirty
		{
			get
			{
				return isDirty;
			}
		}
		internal protected Map settings = new Map();
        /// <summary>
        /// MarkClean resets the flag but does not empty this table.
        /// </summary>
        internal IDictionary dirtyColumnSettings = new Hashtable();
		
		internal void MarkNew()
		{
			isNew = true;
		}
		internal void MarkOld()
		{
			isNew = false;
		}
		internal void MarkDirty()
		{
			isDirty = true;
		}
		internal void MarkClean()
		{
			isDirty = false;
		}
		/// <summary>
		/// A null value is ignored entirely. This applies to the indexer setter too, so a column
		/// can't be cleared this way.
		/// </summary>
		public void SetValue(string columnName, Object oValue)
		{

			if(oValue != null)
			{
				MarkDirty();
				settings[columnName] = oValue;
                dirtyColumnSettings[columnName] = oValue;
			}
		}
		public Object GetValue(string columnName)
		{
			
			return settings[columnName];
		}
		public Object this[string columnName]
		{
			get
			{
				
				return settings[columnName];
			}
			set
			{
				SetValue(columnName, value);
			}
		}
	}
}
