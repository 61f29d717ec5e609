using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

/// <summary>
/// The static fields of the game assembly (src/ and the NGUI/plugin stand-ins built with it), as they
/// were when the process started. RestoreAll puts every one back, so no test sees what another left:
/// singletons, "initialized" flags, events, option flags, and LootManager's item containers (which
/// Application.Quit nulls). Collections and the game's own container objects are copied, so the
/// start state is never shared with a test.
/// </summary>
public static class Statics
{
	private const BindingFlags AllStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	private static readonly Assembly _game = typeof(SaveData).Assembly;
	private static readonly List<KeyValuePair<FieldInfo, object>> _start = Capture();

	/// <summary>Sets every static field of the game back to its start value (readonly collections are emptied).</summary>
	public static void RestoreAll()
	{
		foreach (KeyValuePair<FieldInfo, object> entry in _start)
		{
			if (entry.Key.IsInitOnly)
			{
				entry.Key.FieldType.GetMethod("Clear", Type.EmptyTypes).Invoke(entry.Key.GetValue(null), null);
			}
			else
			{
				entry.Key.SetValue(null, Copy(entry.Value));
			}
		}
	}

	/// <summary>Sets a static field, private or not, of a game type (for a state no game call reaches).</summary>
	public static void Set(Type type, string field, object value)
	{
		type.GetField(field, AllStatic).SetValue(null, value);
	}

	/// <summary>Reads a static field, private or not, of a game type.</summary>
	public static T Get<T>(Type type, string field)
	{
		return (T)type.GetField(field, AllStatic).GetValue(null);
	}

	private static List<KeyValuePair<FieldInfo, object>> Capture()
	{
		List<KeyValuePair<FieldInfo, object>> start = new List<KeyValuePair<FieldInfo, object>>();
		foreach (Type type in _game.GetTypes())
		{
			if (type.IsGenericTypeDefinition || type.IsDefined(typeof(CompilerGeneratedAttribute), false))
			{
				continue;
			}
			foreach (FieldInfo field in type.GetFields(AllStatic))
			{
				if (field.IsLiteral || (field.IsInitOnly && field.FieldType.GetMethod("Clear", Type.EmptyTypes) == null))
				{
					continue;
				}
				start.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null))));
			}
		}
		return start;
	}

	/// <summary>A copy that shares no mutable state: values, strings, delegates and engine objects as they are;
	/// arrays, lists and dictionaries copied; objects of game classes copied field by field.</summary>
	private static object Copy(object value)
	{
		if (value == null || value is string || value is Delegate || value is UnityEngine.Object || value.GetType().IsValueType)
		{
			return value;
		}
		Type type = value.GetType();
		if (value is Array array)
		{
			Array copy = (Array)array.Clone();
			for (int i = 0; i < array.Length && array.Rank == 1; i++)
			{
				copy.SetValue(Copy(array.GetValue(i)), i);
			}
			return copy;
		}
		if (value is IDictionary dictionary)
		{
			IDictionary copy = (IDictionary)Activator.CreateInstance(type);
			foreach (DictionaryEntry entry in dictionary)
			{
				copy.Add(entry.Key, Copy(entry.Value));
			}
			return copy;
		}
		if (value is IList list)
		{
			IList copy = (IList)Activator.CreateInstance(type);
			foreach (object item in list)
			{
				copy.Add(Copy(item));
			}
			return copy;
		}
		if (type.Assembly != _game)
		{
			return value;
		}
		object clone = RuntimeHelpers.GetUninitializedObject(type);
		for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				field.SetValue(clone, Copy(field.GetValue(value)));
			}
		}
		return clone;
	}
}
