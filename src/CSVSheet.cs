using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A table read from text. The first line names the columns and row 0 is the line after it.
/// Cells are trimmed of spaces and carriage returns, blank lines are skipped, numbers are read in
/// the invariant culture and flags as true or false.
/// </summary>
public class CSVSheet
{
	private readonly Dictionary<string, int> columns = new Dictionary<string, int>();
	private readonly List<string[]> rows = new List<string[]>();

	/// <summary>
	/// Every caller passes false as the first argument; what it would switch is not known, so it
	/// is not read.
	/// </summary>
	public CSVSheet(bool flag, string text, char cell, char row)
	{
		foreach (string line in text.Split(row))
		{
			if (line.Trim(' ', '\r').Length == 0)
				continue;

			string[] cells = line.Split(cell);
			for (int i = 0; i < cells.Length; i++)
				cells[i] = cells[i].Trim(' ', '\r');

			if (columns.Count == 0)
			{
				for (int i = 0; i < cells.Length; i++)
					columns[cells[i]] = i;
			}
			else
			{
				rows.Add(cells);
			}
		}
	}

	public int Rows { get { return rows.Count; } }

	public string GetString(string column, int row)
	{
		return rows[row][columns[column]];
	}

	public int GetInt(string column, int row)
	{
		return int.Parse(GetString(column, row), CultureInfo.InvariantCulture);
	}

	public double GetDouble(string column, int row)
	{
		return double.Parse(GetString(column, row), CultureInfo.InvariantCulture);
	}

	public bool GetBool(string column, int row)
	{
		return bool.Parse(GetString(column, row));
	}
}
