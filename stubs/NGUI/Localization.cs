// Replaces NGUI's Localization for this project (NGUI itself is not here). A singleton that answers the
// value of a key from the loaded language table, else the key itself. No language file ships with the
// project and none is written; a table is loaded from "key = value" text with Load.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization _instance;

	/// <summary>Language chosen when the game starts.</summary>
	public string startingLanguage = "English";

	string _language;
	Dictionary<string, string> _table = new Dictionary<string, string>();
	readonly Dictionary<string, Dictionary<string, string>> _languages = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>The one instance: the one in the scene, else a new kept object carrying it.</summary>
	public static Localization instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (Localization)FindObjectOfType(typeof(Localization));
				if (_instance == null)
				{
					GameObject go = new GameObject("_Localization");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<Localization>();
				}
			}
			return _instance;
		}
	}

	/// <summary>Name of the language in use; setting it switches to that language's table (empty when
	/// no table of that name was loaded, so keys answer themselves).</summary>
	public string currentLanguage
	{
		get { return _language; }
		set
		{
			_language = value;
			Dictionary<string, string> table;
			_table = value != null && _languages.TryGetValue(value, out table) ? table : new Dictionary<string, string>();
		}
	}

	void Awake()
	{
		if (_instance == null) _instance = this;
		if (_language == null) currentLanguage = startingLanguage;
	}

	/// <summary>Loads a language table from lines "key = value" ("\n" in a value is a line break; lines
	/// without '=' and lines starting with "//" are skipped).</summary>
	public void Load(string language, string text)
	{
		Dictionary<string, string> table = new Dictionary<string, string>();
		foreach (string raw in (text ?? string.Empty).Split('\n'))
		{
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.StartsWith("//")) continue;
			table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		_languages[language] = table;
		if (_language == null || _language == language) currentLanguage = language;
	}

	/// <summary>The text for the key in the current language, or the key itself when it has none.</summary>
	public string Get(string key)
	{
		string value;
		return key != null && _table.TryGetValue(key, out value) ? value : key;
	}
}
