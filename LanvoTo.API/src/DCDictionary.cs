using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoTo.API
{
	/// <summary>
	/// A dictionary by key that DataContractSerializer writes and reads as a list of <typeparamref name="TKVP"/>
	/// entries. The derived class <typeparamref name="TSelf"/> carries the CollectionDataContract, and its
	/// <typeparamref name="TKVP"/> the data contract of an entry.
	/// </summary>
	public abstract class DCDictionary<TKey, TValue, TKVP, TSelf> : IEnumerable<TKVP>
		where TKVP : DCDictionary<TKey, TValue, TKVP, TSelf>.KVP
		where TSelf : DCDictionary<TKey, TValue, TKVP, TSelf>
	{
		readonly Dictionary<TKey, TKVP> Entries = new Dictionary<TKey, TKVP>();

		/// <summary>
		/// Adds an entry; DataContractSerializer calls this for each entry it reads.
		/// </summary>
		/// <exception cref="ArgumentException">An entry with the same key is already present.</exception>
		public void Add(TKVP entry)
		{
			entry.ThrowIfNull("entry");
			Entries.Add(entry.Key, entry);
		}

		/// <summary>
		/// Gets the value of the entry with the specified key.
		/// </summary>
		/// <exception cref="KeyNotFoundException">No entry has the key.</exception>
		public TValue this[TKey key]
		{
			get { return Entries[key].Value; }
		}

		/// <summary>
		/// Enumerates the entries in the order they were added.
		/// </summary>
		public IEnumerator<TKVP> GetEnumerator()
		{
			return Entries.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// An entry; the derived class marks Key and Value as data members under its own names.
		/// </summary>
		[DataContract]
		public abstract class KVP
		{
			public virtual TKey Key { get; set; }

			public virtual TValue Value { get; set; }

			public KeyValuePair<TKey, TValue> AsKeyValuePair()
			{
				return new KeyValuePair<TKey, TValue>(Key, Value);
			}
		}
	}
}
