using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoTo.API
{
	/// <summary>
	/// Serialized as a list of ValueListIndexEntry elements, each holding a Name key and a List
	/// value.
	/// </summary>
	[CollectionDataContract (Name="ValueListsIndex", Namespace="http://schemas.mediavendor.example/jobboard/1.0/Beta", ItemName="ValueList")]
	public class ValueListsIndex : DCDictionary<String, ValueList, ValueListsIndex.KVP, ValueListsIndex>
	{
		public ValueListsIndex()
		{
		}

		[DataContract(Name="ValueListIndexEntry", Namespace="http://schemas.mediavendor.example/jobboard/1.0/Beta")]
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

			public static implicit operator KeyValuePair<string, ValueList>(KVP source)
			{
				source.ThrowIfNull ("source");
				return source.AsKeyValuePair ();
			}
		}
	}
}
