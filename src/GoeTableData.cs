using System.Collections.Generic;
using System.Text;

/// <summary>
/// One master table, read from its CSV text: the first line names the columns, each further line is
/// a row. tableDatas holds the columns (each with the value of every row), masterKeyIndex is the
/// column whose int values are the row ids. A missing id or column reads as 0 or an empty string.
/// </summary>
public class GoeTableData
{
	public string tableName;
	public int masterKeyIndex = 0;
	public GoeTableColumnData[] tableDatas;

	private Dictionary<string, int> key2column = new Dictionary<string, int>();
	private Dictionary<int, int> id2index = new Dictionary<int, int>();
	private int dataCount = 0;

	/// <summary>
	/// Reads the table from CSV text. keyName names the id column; null or empty takes the first one.
	/// </summary>
	public GoeTableData(string name, string keyName, string csvText)
	{
		tableName = name;
		List<List<string>> lines = parseCsv(csvText);
		if (lines.Count == 0) {
			tableDatas = new GoeTableColumnData[0];
			return;
		}
		List<string> header = lines[0];
		dataCount = lines.Count - 1;
		tableDatas = new GoeTableColumnData[header.Count];
		for (int c = 0; c < header.Count; c++) {
			GoeTableColumnData column = new GoeTableColumnData();
			column.keyName = header[c].Trim();
			column.stringDatas = new string[dataCount];
			column.intDatas = new int[dataCount];
			for (int r = 0; r < dataCount; r++) {
				List<string> line = lines[r + 1];
				string value = c < line.Count ? line[c] : string.Empty;
				column.stringDatas[r] = value;
				int.TryParse(value, out column.intDatas[r]);
			}
			tableDatas[c] = column;
			key2column[column.keyName] = c;
		}
		if (!string.IsNullOrEmpty(keyName) && key2column.ContainsKey(keyName)) {
			masterKeyIndex = key2column[keyName];
		}
		int[] ids = tableDatas[masterKeyIndex].intDatas;
		for (int r = 0; r < dataCount; r++) {
			// The first row of an id wins; a later row with the same id is reached by index only.
			if (!id2index.ContainsKey(ids[r])) {
				id2index[ids[r]] = r;
			}
		}
	}

	public int GetDataCount()
	{
		return dataCount;
	}

	public bool ContainsId(int id)
	{
		return id2index.ContainsKey(id);
	}

	public bool ContainsKey(string key)
	{
		return key != null && key2column.ContainsKey(key);
	}

	/// <summary>
	/// The row index of an id, or -1.
	/// </summary>
	public int GetKeyIndex(int id)
	{
		int index;
		return id2index.TryGetValue(id, out index) ? index : -1;
	}

	/// <summary>
	/// The index of the first row whose column key holds value, or -1.
	/// </summary>
	public int ContainsIntData(string key, int value)
	{
		if (!ContainsKey(key)) {
			return -1;
		}
		return System.Array.IndexOf(tableDatas[key2column[key]].intDatas, value);
	}

	public int GetIntFromId(int id, string key)
	{
		return GetIntFromIndex(GetKeyIndex(id), key);
	}

	public string GetStringFromId(int id, string key)
	{
		return GetStringFromIndex(GetKeyIndex(id), key);
	}

	public int GetIntFromIndex(int index, string key)
	{
		if (index < 0 || index >= dataCount || !ContainsKey(key)) {
			return 0;
		}
		return tableDatas[key2column[key]].intDatas[index];
	}

	public string GetStringFromIndex(int index, string key)
	{
		if (index < 0 || index >= dataCount || !ContainsKey(key)) {
			return string.Empty;
		}
		return tableDatas[key2column[key]].stringDatas[index];
	}

	// CSV as spreadsheets write it: commas between fields, a field in double quotes may hold commas,
	// line breaks and doubled quotes. Blank lines are skipped.
	private static List<List<string>> parseCsv(string text)
	{
		List<List<string>> lines = new List<List<string>>();
		List<string> line = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		bool empty = true;
		text = text ?? string.Empty;
		for (int i = 0; i <= text.Length; i++) {
			char ch = i < text.Length ? text[i] : '\n';
			if (quoted) {
				if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') {
					field.Append('"');
					i++;
				} else if (ch == '"') {
					quoted = false;
				} else if (i < text.Length) {
					field.Append(ch);
				}
			} else if (ch == '"') {
				quoted = true;
				empty = false;
			} else if (ch == ',') {
				line.Add(field.ToString());
				field.Length = 0;
				empty = false;
			} else if (ch == '\n') {
				if (!empty || field.Length > 0) {
					line.Add(field.ToString());
					lines.Add(line);
				}
				line = new List<string>();
				field.Length = 0;
				empty = true;
			} else if (ch != '\r') {
				field.Append(ch);
			}
		}
		return lines;
	}
}

/// <summary>
/// One column of a GoeTableData: its name and the value of every row, as text and as int.
/// </summary>
[System.Serializable]
public class GoeTableColumnData
{
	public string keyName;
	public int[] intDatas;
	public string[] stringDatas;
}
