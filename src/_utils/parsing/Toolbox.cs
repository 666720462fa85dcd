/*
 * Turns game data to and from save strings: comma lists, number pairs, "key=value" tables, sized
 * integer maps and "@Name ... /Name" blocks, plus space-separated key=value lines for fonts. The
 * parsers build on ParseList, which trims each entry, and on int.Parse, so malformed numbers
 * throw.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using System.Text;

// Save-string formats of the game: lists, maps, coordinates, components and entities
public static class Toolbox
{
	public enum ParseOptions
	{
		ParseComponent,
		ParseEntities
	}

	// "a, b, , c" -> { "a", "b", "", "c" }; "" -> no entries
	public static string[] ParseList(string list)
	{
		return ParseList(list, ",");
	}

	public static string[] ParseList(string list, string separator)
	{
		// Whitespace-only text also gives no entries; a list of empty entries, like ", ", still
		// gives two.
		if (list.Trim() == string.Empty)
		{
			return new string[0];
		}
		// Only the first character of separator splits.
		string[] items = list.Split(separator[0]);
		for (int i = 0; i < items.Length; i++)
		{
			items[i] = items[i].Trim();
		}
		return items;
	}

	public static string CreateList(string[] list)
	{
		return CreateList(list, ",");
	}

	public static string CreateList(string[] list, string separator)
	{
		return string.Join(separator, list);
	}

	public static string CreateList(int[] list)
	{
		return string.Join(",", list);
	}

	// Talents, quests, blueprints: written by name, read back through Resources
	public static string CreateList(Object[] list)
	{
		string[] items = new string[list.Length];
		for (int i = 0; i < list.Length; i++)
		{
			// Null entries become empty names, which keep their position in the list.
			items[i] = list[i] == null ? string.Empty : list[i].name;
		}
		return CreateList(items);
	}

	public static int[] ParseIntList(string list)
	{
		string[] items = ParseList(list);
		int[] values = new int[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			values[i] = ParseInt(items[i]);
		}
		return values;
	}

	public static int ParseInt(string value)
	{
		return int.Parse(value);
	}

	public static int Parse(object value)
	{
		if (value == null)
		{
			// A missing value, as from an absent table key, counts as 0.
			return 0;
		}
		return ParseInt(value.ToString());
	}

	// "x, y" -> Vector2
	public static Vector2 ParseCoords(string coords)
	{
		string[] xy = coords.Split(',');
		// Invariant culture reads "1.5" the same way in every locale.
		return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
	}

	// int[w, h] -> "w,h:v,v,v..." (values in x-major order)
	public static string MapToString(int[,] map)
	{
		int w = map.GetLength(0);
		int h = map.GetLength(1);
		int[] values = new int[w * h];
		for (int x = 0; x < w; x++)
		{
			for (int y = 0; y < h; y++)
			{
				// A 2x3 map stores map[1,2] at 1*3+2 = 5, behind the header "2,3:".
				values[x * h + y] = map[x, y];
			}
		}
		return w + "," + h + ":" + CreateList(values);
	}

	public static int[,] ParseMap(string mapString)
	{
		if (mapString == string.Empty)
		{
			return new int[0, 0];
		}
		int colon = mapString.IndexOf(':');
		int[] size = ParseIntList(mapString.Substring(0, colon));
		int[] values = ParseIntList(mapString.Substring(colon + 1));
		int[,] map = new int[size[0], size[1]];
		for (int x = 0; x < size[0]; x++)
		{
			for (int y = 0; y < size[1]; y++)
			{
				// Reads in the same x-major order that MapToString writes, so the two round-trip.
				map[x, y] = values[x * size[1] + y];
			}
		}
		return map;
	}

	// { "a", "b" }, { 1, 2 } -> "a:1, b:2"
	public static string CreateNumberPairList(string[] names, int[] numbers)
	{
		string[] pairs = new string[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			pairs[i] = names[i] + ":" + numbers[i];
		}
		return string.Join(", ", pairs);
	}

	public static void ParseNumberPairList(string list, out string[] names, out int[] numbers)
	{
		string[] pairs = ParseList(list);
		names = new string[pairs.Length];
		numbers = new int[pairs.Length];
		for (int i = 0; i < pairs.Length; i++)
		{
			// The last colon splits, so a name may itself hold colons: "a:b:3" gives "a:b" and 3.
			int colon = pairs[i].LastIndexOf(':');
			names[i] = pairs[i].Substring(0, colon);
			numbers[i] = ParseInt(pairs[i].Substring(colon + 1));
		}
	}

	// { a = 1, b = x } -> "a=1;b=x" (one line)
	public static string CreateVariableList(Hashtable variables)
	{
		string[] pairs = new string[variables.Count];
		int i = 0;
		// Hashtable order is not insertion order, so the entries come out in no set order.
		foreach (DictionaryEntry entry in variables)
		{
			pairs[i++] = entry.Key + "=" + entry.Value;
		}
		return CreateList(pairs, ";");
	}

	public static Hashtable ParseVariableList(string list)
	{
		Hashtable variables = new Hashtable();
		foreach (string pair in ParseList(list, ";"))
		{
			// Only the first '=' splits, so values may hold '=' but keys may not.
			int equals = pair.IndexOf('=');
			variables[pair.Substring(0, equals)] = pair.Substring(equals + 1);
		}
		return variables;
	}

	// One "key=value" line per entry; a key "@ID" holds a nested component as "@ID\n...\n/ID".
	// The label only names the table for the reader of a save file.
	public static string ConvertToString(string label, Hashtable values)
	{
		StringBuilder result = new StringBuilder();
		foreach (DictionaryEntry entry in values)
		{
			if (result.Length > 0)
			{
				result.Append('\n');
			}
			string key = entry.Key.ToString();
			string value = entry.Value == null ? string.Empty : entry.Value.ToString();
			// The '@' is dropped from the closing line, matching what ParseString expects.
			if (key.StartsWith("@"))
			{
				result.Append(key + "\n" + value + "\n/" + key.Substring(1));
			}
			else
			{
				result.Append(key + "=" + value);
			}
		}
		return result.ToString();
	}

	// Blocks "@Name\n...\n/Name" come back under Name (their body as text); with ParseComponent also the "key=value" lines
	public static Hashtable ParseString(string text, ParseOptions options)
	{
		Hashtable result = new Hashtable();
		string[] lines = text.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			int equals = line.IndexOf('=');
			if (line.StartsWith("@"))
			{
				string name = line.Substring(1);
				// The block ends at the first later "/Name" line, so a block must be closed, and
				// its body is kept as raw text even if it holds "key=value" lines.
				int end = System.Array.IndexOf(lines, "/" + name, i);
				result[name] = string.Join("\n", lines, i + 1, end - i - 1);
				// Continues after the closing line, so body lines never come back as top-level
				// keys.
				i = end;
			}
			else if (options == ParseOptions.ParseComponent && equals > 0)
			{
				// equals > 0 skips lines without a key, such as those starting with '='.
				result[line.Substring(0, equals)] = line.Substring(equals + 1);
			}
		}
		return result;
	}

	// BMFont text lines: "char id=32 x=0 y=0 ..."
	public static string GetValueFor(string key, string line)
	{
		return (string)GetStringAsHashtable(line)[key];
	}

	public static Hashtable GetStringAsHashtable(string line)
	{
		Hashtable table = new Hashtable();
		// Tokens without '=' are dropped: "char id=32 x=0" gives id "32" and x "0".
		foreach (string token in line.Trim().Split(' '))
		{
			int equals = token.IndexOf('=');
			if (equals > 0)
			{
				table[token.Substring(0, equals)] = token.Substring(equals + 1);
			}
		}
		return table;
	}

	public static int GetAsInt(string key, Hashtable table)
	{
		// An absent key yields 0 through Parse.
		return Parse(table[key]);
	}
}
