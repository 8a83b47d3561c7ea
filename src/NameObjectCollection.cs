namespace NDO
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;


	/// <summary>
	/// 自定义的数据库表架构集合，继承自NameObjectCollectionBase集合类
	/// </summary>
	public class NameObjectCollection : NameObjectCollectionBase, IEnumerable
	{
		public NameObjectCollection()
		{
		}

		/// <summary>
		/// Derived collections hide this with new, so which indexer runs depends on the static type
		/// of the reference.
		/// </summary>
		public virtual object this[int index]
		{
			get
			{
				return BaseGet(index);
			}
		}
		
		public virtual object this[string key]
		{
			get
			{
				return BaseGet(key);
			}
			set
			{
				BaseSet(key, value);
			}
		}

		public bool Contains(string key)
		{
			// A linear scan. It finds keys the way the base lookup does, ignoring case.
			if (BaseHasKeys())
			{
				foreach (string akey in BaseGetAllKeys())
				{
					// The base collection compares keys without case, and so does this.
					if (String.Equals(akey, key, StringComparison.InvariantCultureIgnoreCase))
					{
						return true;
					}
				}
			}

			return false;
		}

		// Return a copy of keys in the underlying  collection 
		public string[] AllKeys
		{
			get
			{
				// A copy, so editing the array does not change the collection.
				return BaseGetAllKeys();
			}
		}

		// Return a copy of values in the underlying  collection 
		public Array AllValues
		{
			get
			{
				return BaseGetAllValues();
			}
		}

		// Return a copy of values in the underlying  collection
		public Array Values
		{
			get
			{
				return BaseGetAllValues();
			}
		}

		// Return true if there are keys in the underlying collection 
		public bool HasKeys 
		{
			get
			{
				return BaseHasKeys();
			}
		}

		// Add an entry to the underlying collection 
		public void Add(string key, object value)
		{       
			// A repeated key adds another entry. Lookups by key return the first one.
			BaseAdd(key, value);
		}

		// Remove an entry with the specified key 
		// from the underlying  collection
		public void Remove(string key)
		{       
			// Removes every entry with this key, not only the first.
			BaseRemove(key);
		}

		// Remove an entry at the specified index 
		// from the underlying  collection 
		public void Remove(int index)
		{
			BaseRemoveAt(index);
		}

		// Get value of the entry with the specified key 
		// from the underlying  instance.
		public Object GetValue(string name)
		{			
			return BaseGet(name);
		}

		// Clear the underlying  collection.
		public void Clear()
		{
			BaseClear();
		}

		#region IEnumerable 成员
		/// <summary>
		/// 获得集合中值的枚举数
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			// Enumerates a snapshot of the values, not the keys as the base class enumerator does.
			return BaseGetAllValues().GetEnumerator();
		}
		#endregion

	}
}
