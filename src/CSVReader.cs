using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's CSV loader. A table is read from its downloaded copy (downloadFolder + type + ".csv",
/// written by TextDownloader) when there is one, else from src/Resources/CSV/&lt;type&gt;.csv. The first
/// line holds the column headers; fields are separated by commas and may be quoted.
/// </summary>
public static class CSVReader
{
	public static string downloadFolder
	{
		get { return SaveSystem.DataPath + "csv/"; }
	}

	public static string GetDownloadPath(CSVType type)
	{
		return downloadFolder + type.ToString() + ".csv";
	}

	/// <summary>
	/// The table's text, or null when it exists neither downloaded nor in the resources.
	/// </summary>
	public static string LoadText(CSVType type)
	{
		string path = GetDownloadPath(type);
		if (File.Exists(path))
		{
			return File.ReadAllText(path);
		}
		TextAsset asset = Resources.Load("CSV/" + type.ToString()) as TextAsset;
		if (asset != null)
		{
			return asset.text;
		}
		return null;
	}

	/// <summary>
	/// The table's rows below the header line; empty when the table is missing.
	/// </summary>
	public static CSVArrayElement[] Load(CSVType type)
	{
		string text = LoadText(type);
		List<CSVArrayElement> rows = new List<CSVArrayElement>();
		if (text == null)
		{
			return rows.ToArray();
		}
		string[] lines = text.Replace("\r", string.Empty).Split('\n');
		string[] headers = null;
		for (int i = 0; i < lines.Length; i++)
		{
			if (lines[i].Trim().Length == 0)
			{
				continue;
			}
			string[] fields = SplitLine(lines[i]);
			if (headers == null)
			{
				headers = fields;
			}
			else
			{
				rows.Add(new CSVArrayElement(headers, fields));
			}
		}
		return rows.ToArray();
	}

	private static string[] SplitLine(string line)
	{
		List<string> fields = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (quoted)
			{
				if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
				{
					field.Append('"');
					i++;
				}
				else if (c == '"')
				{
					quoted = false;
				}
				else
				{
					field.Append(c);
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == ',')
			{
				fields.Add(field.ToString().Trim());
				field.Clear();
			}
			else
			{
				field.Append(c);
			}
		}
		fields.Add(field.ToString().Trim());
		return fields.ToArray();
	}
}
