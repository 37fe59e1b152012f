// Replacement for the framework's saved records: each table is a file of "key<TAB>value" lines under
// Application.persistentDataPath, written at every save and read back at every read.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// RecordValue keeps each saved value as text, which GetIntRecord parses back with int.Parse. A
/// table whose file does not exist reads as empty.
/// </summary>
public class RecordValue
{
    readonly string value;
    public RecordValue(string value) { this.value = value; }
    public string GetString() { return value; }
}

public class RecordTable : Dictionary<string, RecordValue> { }

public static class RecordManager
{
    static string FilePath(string table)
    {
        return Path.Combine(Application.persistentDataPath, table + ".txt");
    }

    public static RecordTable GetData(string table)
    {
        RecordTable records = new RecordTable();
        if (File.Exists(FilePath(table)))
        {
            foreach (string line in File.ReadAllLines(FilePath(table)))
            {
                string[] kv = line.Split('\t');
                records[kv[0]] = new RecordValue(kv[1]);
            }
        }
        return records;
    }

    public static int GetIntRecord(string table, string key, int defaultValue)
    {
        return GetData(table).TryGetValue(key, out RecordValue value) ? int.Parse(value.GetString()) : defaultValue;
    }

    public static void SaveRecord(string table, string key, object value)
    {
        RecordTable records = GetData(table);
        records[key] = new RecordValue(value.ToString());
        Directory.CreateDirectory(Application.persistentDataPath);
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, RecordValue> kv in records)
            lines.Add(kv.Key + "\t" + kv.Value.GetString());
        File.WriteAllLines(FilePath(table), lines);
    }
}
