using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The game's texts, in tables of numbered entries, loaded from texts.json beside the built game:
/// { "table": ["entry 0", "entry 1", ...], ... }.
/// </summary>
public static class Localization {
	static Dictionary<string, string[]> tables;

	public static void Initialize(){
		string path = Path.Combine (AppContext.BaseDirectory, "texts.json");
		try {
			tables = JsonSerializer.Deserialize<Dictionary<string, string[]>> (File.ReadAllText (path));
		} catch (Exception e) {
			Debug.LogError ("Localization: can't read " + path + ": " + e.Message);
			tables = new Dictionary<string, string[]> ();
		}
	}

	/// <summary>
	/// The entry, or "" when the table or the entry is missing (logged unless warnIfMissing is false).
	/// Loads the texts on first use if Initialize has not run yet.
	/// </summary>
	public static string GetText(string table, int index, bool warnIfMissing = true){
		if (tables == null)
			Initialize ();
		string[] entries;
		if (table != null && tables.TryGetValue (table, out entries) && index >= 0 && index < entries.Length)
			return entries [index];
		if (warnIfMissing)
			Debug.LogError ("Localization: no text " + table + "[" + index + "]");
		return string.Empty;
	}
}
