// The game's modified copy of the PreviewLabs PlayerPrefs plug-in: the prefs are kept in memory; saveGameOnDevice()
// writes them to persistentDataPath/PlayerPrefs.txt and loadGameFromDevice() reads them back; the same text is the
// server save (handleServerSave / handleServerLoad), and handleServerLoad2 reads a server save into a second store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace PreviewLabs {
public static class PlayerPrefs {
	/// <summary>
	/// An entry is key, type and value split by ':' and ended by ';'; the backslash escapes any of
	/// the three inside a key or value.
	/// </summary>
	private const char PARAMETERS_SEPARATOR = ';';
	private const char KEY_VALUE_SEPARATOR = ':';
	private const char ESCAPE = '\\';

	/// <summary>
	/// The live store that the Get and Set methods use and that is written to the device and the
	/// server; serverPrefsHashtable is filled only by handleServerLoad2 and read only through
	/// GetString2 and GetBool2.
	/// </summary>
	private static readonly Dictionary<string, object> playerPrefsHashtable = new Dictionary<string, object>();
	private static readonly Dictionary<string, object> serverPrefsHashtable = new Dictionary<string, object>();

	private static string fileName {
		get { return Application.persistentDataPath + "/PlayerPrefs.txt"; }
	}

	// the game saves whole char buffers: a string ends at the first '\0', as text does in the prefs file
	public static void SetString(string key, string value) {
		// For example "ab\0cd" is stored as "ab"; a null value is stored as null, which the Get
		// methods answer with their default and serialize leaves out.
		int end = value == null ? -1 : value.IndexOf('\0');
		playerPrefsHashtable[key] = end < 0 ? value : value.Substring(0, end);
	}
	public static void SetInt(string key, int value) { playerPrefsHashtable[key] = value; }
	public static void SetFloat(string key, float value) { playerPrefsHashtable[key] = value; }
	public static void SetLong(string key, long value) { playerPrefsHashtable[key] = value; }
	public static void SetBool(string key, bool value) { playerPrefsHashtable[key] = value; }

	/// <summary>
	/// The casts unbox exactly, so reading a key with a getter of another type, such as GetFloat on
	/// a SetInt value, throws InvalidCastException.
	/// </summary>
	public static string GetString(string key) { return (string)get(playerPrefsHashtable, key, null); }
	public static int GetInt(string key) { return (int)get(playerPrefsHashtable, key, 0); }
	public static int GetInt(string key, int defaultValue) { return (int)get(playerPrefsHashtable, key, defaultValue); }
	public static float GetFloat(string key) { return (float)get(playerPrefsHashtable, key, 0f); }
	public static long GetLong(string key) { return (long)get(playerPrefsHashtable, key, 0L); }
	public static bool GetBool(string key) { return (bool)get(playerPrefsHashtable, key, false); }

	public static string GetString2(string key) { return (string)get(serverPrefsHashtable, key, null); }
	public static bool GetBool2(string key) { return (bool)get(serverPrefsHashtable, key, false); }

	public static void DeleteKey(string key) { playerPrefsHashtable.Remove(key); }
	public static void DeleteAll() { playerPrefsHashtable.Clear(); }

	public static void saveGameOnDevice() {
		// UTF8Encoding(false) writes no byte order mark.
		File.WriteAllText(fileName, serialize(playerPrefsHashtable), new UTF8Encoding(false));
	}

	public static void loadGameFromDevice() {
		if (File.Exists(fileName)) {
			// Entries are merged into the current store, so keys missing from the file keep their
			// in-memory values.
			deserialize(File.ReadAllText(fileName, Encoding.UTF8), playerPrefsHashtable);
		}
	}

	public static void handleServerSave(PlayerBehaviourScript pbs) {
		pbs.socialAPIControl.saveGame(serialize(playerPrefsHashtable));
	}

	public static void handleServerLoad(string data) {
		// Clearing first makes the server save replace the whole store instead of merging into it.
		playerPrefsHashtable.Clear();
		deserialize(data, playerPrefsHashtable);
	}

	public static void handleServerLoad2(string data) {
		serverPrefsHashtable.Clear();
		deserialize(data, serverPrefsHashtable);
	}

	private static object get(Dictionary<string, object> table, string key, object defaultValue) {
		object value;
		// A missing key and a null value both give the default.
		if (table.TryGetValue(key, out value) && value != null) {
			return value;
		}
		return defaultValue;
	}

	// One entry per key: key:type:value; with '\', ':' and ';' escaped and control characters and lone
	// surrogates written as \uXXXX, so any string survives the file and the server.
	private static string serialize(Dictionary<string, object> table) {
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, object> entry in table) {
			if (entry.Value == null) {
				continue;
			}
			escape(sb, entry.Key);
			sb.Append(KEY_VALUE_SEPARATOR);
			sb.Append(typeName(entry.Value));
			sb.Append(KEY_VALUE_SEPARATOR);
			escape(sb, valueString(entry.Value));
			sb.Append(PARAMETERS_SEPARATOR);
		}
		return sb.ToString();
	}

	private static void deserialize(string input, Dictionary<string, object> table) {
		List<string> fields = new List<string>();
		StringBuilder field = new StringBuilder();
		for (int i = 0; i < input.Length; i++) {
			char c = input[i];
			if (c == ESCAPE && i + 1 < input.Length) {
				i++;
				if (input[i] == 'u' && i + 4 < input.Length) {
					field.Append((char)int.Parse(input.Substring(i + 1, 4), NumberStyles.HexNumber));
					i += 4;
				} else {
					field.Append(input[i]);
				}
			} else if (c == KEY_VALUE_SEPARATOR) {
				fields.Add(field.ToString());
				field.Length = 0;
			} else if (c == PARAMETERS_SEPARATOR) {
				fields.Add(field.ToString());
				field.Length = 0;
				// An entry with any other field count is skipped; for example "a:b;" has only two
				// fields. Text after the last ';' is dropped.
				if (fields.Count == 3) {
					table[fields[0]] = parseValue(fields[1], fields[2]);
				} else {
					Debug.LogWarning("PlayerPrefs: skipped a malformed entry");
				}
				fields.Clear();
			} else if (c != '\r' && c != '\n') {
				field.Append(c);
			}
		}
	}

	private static void escape(StringBuilder sb, string s) {
		foreach (char c in s) {
			if (c == ESCAPE || c == KEY_VALUE_SEPARATOR || c == PARAMETERS_SEPARATOR) {
				sb.Append(ESCAPE).Append(c);
			} else if (c < ' ' || char.IsSurrogate(c)) {
				sb.Append(ESCAPE).Append('u').Append(((int)c).ToString("X4"));
			} else {
				sb.Append(c);
			}
		}
	}

	private static string typeName(object value) {
		if (value is int) return "int";
		if (value is float) return "float";
		if (value is long) return "long";
		if (value is bool) return "bool";
		return "string";
	}

	private static string valueString(object value) {
		// "R" with the invariant culture gives text that float.Parse reads back to the same value,
		// whatever the device's locale.
		if (value is float) return ((float)value).ToString("R", CultureInfo.InvariantCulture);
		if (value is IFormattable) return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
		// Bools take this path and become "True" or "False", which bool.Parse reads back.
		return value.ToString();
	}

	private static object parseValue(string type, string value) {
		switch (type) {
		case "int": return int.Parse(value, CultureInfo.InvariantCulture);
		case "float": return float.Parse(value, CultureInfo.InvariantCulture);
		case "long": return long.Parse(value, CultureInfo.InvariantCulture);
		case "bool": return bool.Parse(value);
		// An unknown type name reads back as the raw string.
		default: return value;
		}
	}
}
}
