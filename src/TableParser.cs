using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads the data tables: Assets/Configs/{name}.csv, loaded synchronously through ResMgr. Row 0
/// holds field names; each later line becomes one T whose public fields are set by header name.
/// Cells are comma-separated and a cell holding commas is quoted: int[]/float[]/string[]/List
/// "1,2,3", Dictionary&lt;int,int&gt; "k,v;k,v", Vector3 "x,y,z". An empty cell leaves the field
/// at its default (null or 0). Enums take their number or name.
/// </summary>
public static class TableParser
{
    public const string TABLE_PATH = "Assets/Configs/{0}.csv";

    public static T[] Parse<T>(string tableName)
    {
        string path = string.Format(TABLE_PATH, tableName);
        TextAsset asset = Singleton<ResMgr>.Instance.LoadAsset<TextAsset>(path);
        if (asset == null)
        {
            throw new Exception("Table not found: " + path);
        }
        var lines = asset.text.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        var rows = new List<T>();
        if (lines.Length == 0) return rows.ToArray();

        // Header names map to public instance fields; unknown columns are skipped.
        string[] header = ParseLine(lines[0].TrimStart('\uFEFF'));
        var fields = new FieldInfo[header.Length];
        for (int c = 0; c < header.Length; c++)
        {
            fields[c] = typeof(T).GetField(header[c].Trim(), BindingFlags.Public | BindingFlags.Instance);
        }

        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = ParseLine(lines[i]);
            T row = Activator.CreateInstance<T>();
            for (int c = 0; c < fields.Length && c < cells.Length; c++)
            {
                if (fields[c] == null || string.IsNullOrWhiteSpace(cells[c])) continue;
                try
                {
                    fields[c].SetValue(row, Convert(cells[c].Trim(), fields[c].FieldType));
                }
                catch (Exception e)
                {
                    throw new FormatException(string.Format("{0} line {1} column {2}: \"{3}\" ({4})",
                        path, i + 1, header[c], cells[c], e.Message), e);
                }
            }
            rows.Add(row);
        }
        return rows.ToArray();
    }

    static object Convert(string cell, Type type)
    {
        var inv = CultureInfo.InvariantCulture;
        if (type == typeof(string)) return cell;
        if (type == typeof(int)) return int.Parse(cell, NumberStyles.Integer, inv);
        if (type == typeof(float)) return float.Parse(cell, NumberStyles.Float, inv);
        if (type == typeof(bool)) return cell == "1" || cell.Equals("true", StringComparison.OrdinalIgnoreCase);
        if (type.IsEnum) return Enum.Parse(type, cell, true);
        if (type == typeof(int[])) return StringUtils.ConvertStrToIntArray(cell, ',');
        if (type == typeof(float[])) return StringUtils.ConvertStrToFloatArray(cell, ',');
        if (type == typeof(string[])) return cell.Split(',');
        if (type == typeof(List<int>)) return new List<int>(StringUtils.ConvertStrToIntArray(cell, ','));
        if (type == typeof(Dictionary<int, int>)) return StringUtils.ConvertStrToDicInt_Int(cell, ';', ',');
        if (type == typeof(Vector3))
        {
            var v = StringUtils.ConvertStrToFloatArray(cell, ',');
            return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
        }
        return System.Convert.ChangeType(cell, type, inv);
    }

    /// <summary>
    /// Splits one CSV line on commas. A cell in double quotes may hold commas, and "" inside it
    /// stands for one quote.
    /// </summary>
    public static string[] ParseLine(string line)
    {
        var cells = new List<string>();
        var cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char ch = line[i];
            if (quoted)
            {
                if (ch == '"')
                {
                    if (i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                    else quoted = false;
                }
                else cell.Append(ch);
            }
            else if (ch == '"') quoted = true;
            else if (ch == ',') { cells.Add(cell.ToString()); cell.Clear(); }
            else cell.Append(ch);
        }
        cells.Add(cell.ToString());
        return cells.ToArray();
    }
}
