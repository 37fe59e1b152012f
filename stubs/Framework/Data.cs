// Replacement for the framework's data tables: tab-separated text files under Resources/Data,
// loaded once and cached; rows filled into generated classes on demand.
using System;
using System.Collections.Generic;
using System.IO;

public static class DataManager
{
    static readonly Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>();

    public static DataTable GetData(string name)
    {
        if (!tables.TryGetValue(name, out DataTable table))
        {
            table = DataTable.Analysis(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", name + ".txt")));
            tables[name] = table;
        }
        return table;
    }
}

/// <summary>Rows by key (the first column); TableIDs keeps the keys in file order.</summary>
public class DataTable : Dictionary<string, SingleData>
{
    public List<string> TableIDs = new List<string>();

    public static DataTable Analysis(string[] lines)
    {
        DataTable table = new DataTable();
        string[] columns = lines[0].Split('\t');
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Trim().Length == 0) continue;
            string[] cells = lines[i].Split('\t');
            SingleData row = new SingleData();
            for (int c = 0; c < columns.Length; c++)
                row[columns[c]] = c < cells.Length ? cells[c] : "";
            table[cells[0]] = row;
            table.TableIDs.Add(cells[0]);
        }
        return table;
    }

    public SingleData GetLineFromKey(string key)
    {
        TryGetValue(key, out SingleData row);
        return row;
    }
}

/// <summary>One row: cell text by column name; array cells separate items with '|'.</summary>
public class SingleData : Dictionary<string, string>
{
    public string GetString(string key)
    {
        TryGetValue(key, out string value);
        return string.IsNullOrEmpty(value) ? null : value;
    }

    public int GetInt(string key)
    {
        string value = GetString(key);
        return value == null ? 0 : int.Parse(value);
    }

    public float GetFloat(string key)
    {
        string value = GetString(key);
        return value == null ? 0f : float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool GetBool(string key)
    {
        string value = GetString(key);
        return value == "true" || value == "1";
    }

    public string[] GetStringArray(string key)
    {
        string value = GetString(key);
        return value == null ? new string[0] : value.Split('|');
    }

    public int[] GetIntArray(string key)
    {
        return Array.ConvertAll(GetStringArray(key), int.Parse);
    }
}

public abstract class DataGenerateBase
{
    public abstract void LoadData(string key);
}

/// <summary>Rows filled into T once per key and cached.</summary>
public static class DataGenerateManager<T> where T : DataGenerateBase, new()
{
    static readonly Dictionary<string, T> cache = new Dictionary<string, T>();

    public static T GetData(string key)
    {
        if (!cache.TryGetValue(key, out T data))
        {
            data = new T();
            data.LoadData(key);
            cache[key] = data;
        }
        return data;
    }
}
