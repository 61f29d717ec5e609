// Stand-in for Easy Save 2 (ES2), the save library SaveData uses: a small working replacement that
// writes, reads and deletes a dictionary of strings as a file under Application.persistentDataPath.
// Format (own, plain): BinaryWriter strings, i.e. the header "ES2-dictionary", the entry count,
// then each key followed by its value, all length-prefixed UTF-8.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class ES2
{
	private const string Header = "ES2-dictionary";

	public static bool Exists(string fileName)
	{
		return File.Exists(PathOf(fileName));
	}

	public static void Save(Dictionary<string, string> data, string fileName)
	{
		string path = PathOf(fileName);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
		{
			writer.Write(Header);
			writer.Write(data.Count);
			foreach (KeyValuePair<string, string> entry in data)
			{
				writer.Write(entry.Key);
				writer.Write(entry.Value);
			}
		}
	}

	/// <summary>
	/// Removes the file; a file that isn't there is left so.
	/// </summary>
	public static void Delete(string fileName)
	{
		File.Delete(PathOf(fileName));
	}

	/// <summary>
	/// Reads a file written by Save; throws when the file is not in that format (SaveData then tries
	/// the older EasySave reader). Only string keys and values are stored.
	/// </summary>
	public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string fileName)
	{
		using (BinaryReader reader = new BinaryReader(File.OpenRead(PathOf(fileName))))
		{
			if (reader.ReadString() != Header)
			{
				throw new InvalidDataException(fileName + " is not an ES2 dictionary file");
			}
			int count = reader.ReadInt32();
			Dictionary<TKey, TValue> result = new Dictionary<TKey, TValue>();
			for (int i = 0; i < count; i++)
			{
				string key = reader.ReadString();
				string value = reader.ReadString();
				result.Add((TKey)(object)key, (TValue)(object)value);
			}
			return result;
		}
	}

	/// <summary>
	/// A bare file name lives in Application.persistentDataPath, where SaveData also copies it.
	/// </summary>
	internal static string PathOf(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}
}
