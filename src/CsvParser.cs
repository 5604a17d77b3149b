/*
 * Fills a dictionary, keyed by each LocalizationKey's integer value, with one language's strings:
 * ReadRows splits the text into rows of cells, then ParseLocalizationCSV picks that language's
 * column and unescapes each cell through CSVSupport.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads the localization table: a header row (key column, then language codes) and one row per
/// LocalizationKey name.
/// </summary>
public static class CsvParser
{
    public static void ParseLocalizationCSV(string csv, string language, ref Dictionary<int, string> strings, bool clear, int capacity)
    {
        // Without clear the existing dictionary is kept and matching keys are overwritten.
        if (clear)
        {
            strings = new Dictionary<int, string>(capacity);
        }

        List<List<string>> rows = ReadRows(csv);
        int column = rows[0].IndexOf(language);
        if (column < 0)
        {
            // An unknown language code falls back to the en column.
            column = rows[0].IndexOf("en");
        }

        for (int i = 1; i < rows.Count; i++)
        {
            LocalizationKey key;
            // Rows too short for the column, or whose first cell names no key, are skipped.
            if (rows[i].Count > column && Enum.TryParse(rows[i][0], out key))
            {
                strings[(int)key] = CSVSupport.Unescape(rows[i][column]);
            }
        }
    }

    /// <summary>
    /// Splits on commas and line ends outside quotes; "" inside quotes is one quote.
    /// </summary>
    static List<List<string>> ReadRows(string csv)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;

        for (int i = 0; i < csv.Length; i++)
        {
            char c = csv[i];
            if (quoted)
            {
                if (c != '"')
                {
                    cell.Append(c);
                }
                else if (i + 1 < csv.Length && csv[i + 1] == '"')
                {
                    cell.Append(c);
                    i++;
                }
                else
                {
                    quoted = false;
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',' || c == '\n')
            {
                row.Add(cell.ToString());
                cell.Length = 0;
                if (c == '\n')
                {
                    rows.Add(row);
                    row = new List<string>();
                }
            }
            else if (c != '\r')
            {
                cell.Append(c);
            }
        }

        // The last cell always closes a row: "k,en\nA,x\n" gives [k,en], [A,x] and [""].
        row.Add(cell.ToString());
        rows.Add(row);
        return rows;
    }
}
