// Stand-in for Easy Save 1 (EasySave), which SaveData falls back on to read files in the older format.
// Own plain format for that older file: UTF-8 text, one entry per line, key and value split by a tab.
using System.Collections.Generic;
using System.IO;

public static class EasySave
{
	/// <summary>
	/// Reads an older-format file from Application.persistentDataPath; throws when a line is not
	/// an entry.
	/// </summary>
	public static Dictionary<string, string> loadDictionary(string fileName)
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		foreach (string line in File.ReadAllLines(ES2.PathOf(fileName)))
		{
			int tab = line.IndexOf('\t');
			if (tab < 0)
			{
				throw new InvalidDataException(fileName + " is not an EasySave dictionary file");
			}
			result.Add(line.Substring(0, tab), line.Substring(tab + 1));
		}
		return result;
	}
}
