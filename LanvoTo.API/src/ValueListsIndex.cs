/*
 * Serializes a dictionary of value lists keyed by name as a collection of ValueList items, each
 * entry carrying a Name and a List element. The nested KVP supplies the entry contract by
 * overriding the base entry's key and value. It also converts implicitly to a KeyValuePair,
 * throwing when given null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoTo.API
{
	[CollectionDataContract (Name="ValueListsIndex", Namespace=GlobalConstants.WEB_NAMESPACE, ItemName="ValueList")]
	public class ValueListsIndex : DCDictionary<String, ValueList, ValueListsIndex.KVP, ValueListsIndex>
	{
		public ValueListsIndex()
		{
		}

		[DataContract(Name="ValueListIndexEntry", Namespace=GlobalConstants.WEB_NAMESPACE)]
		public new class KVP : DCDictionary<string, ValueList, ValueListsIndex.KVP, ValueListsIndex>.KVP
		{
			[DataMember(Name="Name")]
			public override string Key
			{
				get;
				set;
			}

			[DataMember(Name="List")]
			public override ValueList Value
			{
				get;
				set;
			}

			/// <summary>
			/// DataContractSerializer passes over overriding properties, so these two carry the
			/// entry's data members, in the order Name, List.
			/// </summary>
			[DataMember(Name="Name", Order=1)]
			private string SerializedKey
			{
				get { return Key; }
				set { Key = value; }
			}

			[DataMember(Name="List", Order=2)]
			private ValueList SerializedValue
			{
				get { return Value; }
				set { Value = value; }
			}

			public static implicit operator KeyValuePair<string, ValueList>(KVP source)
			{
				source.ThrowIfNull ("source");
				return source.AsKeyValuePair ();
			}
		}
	}
}
