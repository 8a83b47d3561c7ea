using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace NDO
{
	/// <summary>
	/// Maps rows onto objects by column name: an Entity through SetValue, a dictionary such as Map
	/// by key, any other class through its settable public properties (the case of the name does
	/// not matter). A NULL value, or a column the object has no place for, leaves it as it was.
	/// </summary>
	public sealed class DataHelper
	{
		private DataHelper()
		{
		}

		/// <summary>
		/// Fills obj from the reader's current row; closes the reader when autoClose is set.
		/// </summary>
		public static void FillObject(IDataReader reader, object obj, bool autoClose)
		{
			try
			{
				for (int i = 0; i < reader.FieldCount; i++)
				{
					if (!reader.IsDBNull(i))
					{
						SetMember(obj, reader.GetName(i), reader.GetValue(i));
					}
				}
				Loaded(obj);
			}
			finally
			{
				if (autoClose)
				{
					reader.Close();
				}
			}
		}

		public static void FillObject(DataRow row, object obj)
		{
			foreach (DataColumn column in row.Table.Columns)
			{
				if (!row.IsNull(column))
				{
					SetMember(obj, column.ColumnName, row[column]);
				}
			}
			Loaded(obj);
		}

		/// <summary>
		/// Fills obj from the first row, reading it first when isRead is set. Returns false, and
		/// leaves obj as it was, when there is no row.
		/// </summary>
		public static bool FillObjectByManaged(IDataReader reader, object obj, bool isRead, bool autoClose)
		{
			try
			{
				if (isRead && !reader.Read())
				{
					return false;
				}
				FillObject(reader, obj, false);
				return true;
			}
			finally
			{
				if (autoClose)
				{
					reader.Close();
				}
			}
		}

		public static bool FillObjectByManaged(IDataReader reader, object obj)
		{
			return FillObjectByManaged(reader, obj, true, true);
		}

		/// <summary>
		/// A new object of the type, filled from the first row, or null when there is no row.
		/// </summary>
		public static object PopulateObjectByManaged(IDataReader reader, Type type, bool isRead, bool autoClose)
		{
			object obj = Activator.CreateInstance(type);
			return FillObjectByManaged(reader, obj, isRead, autoClose) ? obj : null;
		}

		public static IList PopulateObjectSet(Type type, ref IDataReader reader, bool autoClose)
		{
			IList list = new ArrayList();
			FillObjectSet(list, type, ref reader, autoClose);
			return list;
		}

		public static void FillObjectSet(IList list, Type type, ref IDataReader reader, bool autoClose)
		{
			FillObjectSet(list, type, ref reader, 0, int.MaxValue, autoClose);
		}

		/// <summary>
		/// Adds a new object of the type for each row, skipping the first startRecord rows and
		/// adding at most length objects.
		/// </summary>
		public static void FillObjectSet(IList list, Type type, ref IDataReader reader, int startRecord, int length, bool autoClose)
		{
			try
			{
				int row = 0;
				int added = 0;
				while (added < length && reader.Read())
				{
					if (row++ < startRecord)
					{
						continue;
					}
					object obj = Activator.CreateInstance(type);
					FillObject(reader, obj, false);
					list.Add(obj);
					added++;
				}
			}
			finally
			{
				if (autoClose)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		private static void SetMember(object obj, string name, object value)
		{
			if (obj is Entity)
			{
				((Entity)obj).SetValue(name, value);
			}
			else if (obj is IDictionary)
			{
				((IDictionary)obj)[name] = value;
			}
			else
			{
				PropertyInfo property = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if (property != null && property.CanWrite)
				{
					Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
					if (!type.IsInstanceOfType(value) && value is IConvertible)
					{
						value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
					}
					property.SetValue(obj, value, null);
				}
			}
		}

		/// <summary>
		/// An entity read from the database is old and holds no pending changes.
		/// </summary>
		private static void Loaded(object obj)
		{
			Entity entity = obj as Entity;
			if (entity != null)
			{
				entity.dirtyColumnSettings.Clear();
				entity.MarkOld();
				entity.MarkClean();
			}
		}
	}
}
