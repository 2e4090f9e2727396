// Stand-in for Android's Application, Context and shared preferences (Mono.Android): each named
// preferences file is kept in memory for the life of the process.
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Android.App
{
	/// <summary>
	/// The running application.
	/// </summary>
	public static class Application
	{
		/// <summary>
		/// Gets the application's context.
		/// </summary>
		public static Android.Content.Context Context { get; } = new Android.Content.Context();
	}
}

namespace Android.Content
{
	/// <summary>
	/// How a preferences file is created.
	/// </summary>
	public enum FileCreationMode
	{
		Private = 0
	}

	/// <summary>
	/// Access to the application's preferences and the system's services.
	/// </summary>
	public class Context
	{
		/// <summary>
		/// Name of the telephony service.
		/// </summary>
		public const string TelephonyService = "phone";

		private readonly ConcurrentDictionary<string, SharedPreferences> _preferences = new ConcurrentDictionary<string, SharedPreferences>();
		private readonly Android.Telephony.TelephonyManager _telephony = new Android.Telephony.TelephonyManager();

		/// <summary>
		/// Gets the preferences file of that name, created empty on first use.
		/// </summary>
		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			return _preferences.GetOrAdd(name, n => new SharedPreferences());
		}

		/// <summary>
		/// Gets a system service by name, or null for a service the device has not.
		/// </summary>
		public object GetSystemService(string name)
		{
			return name == TelephonyService ? _telephony : null;
		}

		private class SharedPreferences : ISharedPreferences
		{
			private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

			private T Get<T>(string key, T defValue)
			{
				lock (_values)
					return _values.TryGetValue(key, out object value) ? (T)value : defValue;
			}

			public string GetString(string key, string defValue) { return Get(key, defValue); }
			public int GetInt(string key, int defValue) { return Get(key, defValue); }
			public float GetFloat(string key, float defValue) { return Get(key, defValue); }
			public long GetLong(string key, long defValue) { return Get(key, defValue); }
			public bool GetBoolean(string key, bool defValue) { return Get(key, defValue); }

			public ISharedPreferencesEditor Edit()
			{
				return new Editor(this);
			}

			private class Editor : ISharedPreferencesEditor
			{
				private readonly SharedPreferences _owner;
				private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();

				public Editor(SharedPreferences owner)
				{
					_owner = owner;
				}

				private ISharedPreferencesEditor Put(string key, object value)
				{
					_changes[key] = value;
					return this;
				}

				public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }
				public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, value); }
				public ISharedPreferencesEditor PutFloat(string key, float value) { return Put(key, value); }
				public ISharedPreferencesEditor PutLong(string key, long value) { return Put(key, value); }
				public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value); }

				/// <summary>
				/// A removal is kept as a change to null.
				/// </summary>
				public ISharedPreferencesEditor Remove(string key) { return Put(key, null); }

				public bool Commit()
				{
					lock (_owner._values)
					{
						foreach (var change in _changes)
						{
							if (change.Value == null)
								_owner._values.Remove(change.Key);
							else
								_owner._values[change.Key] = change.Value;
						}
					}
					_changes.Clear();
					return true;
				}
			}
		}
	}

	/// <summary>
	/// A file of named values.
	/// </summary>
	public interface ISharedPreferences
	{
		string GetString(string key, string defValue);
		int GetInt(string key, int defValue);
		float GetFloat(string key, float defValue);
		long GetLong(string key, long defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}

	/// <summary>
	/// Collects changes to a preferences file until they are committed.
	/// </summary>
	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor Remove(string key);
		bool Commit();
	}
}
