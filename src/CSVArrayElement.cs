using System;
using System.Collections.Generic;

/// <summary>
/// One row of a CSV table; its values are looked up by the column's header.
/// </summary>
[Serializable]
public class CSVArrayElement
{
	private Dictionary<string, string> values = new Dictionary<string, string>();

	public CSVArrayElement()
	{
	}

	public CSVArrayElement(string[] headers, string[] fields)
	{
		for (int i = 0; i < headers.Length; i++)
		{
			values[headers[i]] = i < fields.Length ? fields[i] : string.Empty;
		}
	}

	/// <summary>
	/// The value in the column with this header; empty when the table has no such column.
	/// </summary>
	public string GetWithId(string column)
	{
		string value;
		if (values.TryGetValue(column, out value))
		{
			return value;
		}
		return string.Empty;
	}
}
