using System.Text.RegularExpressions;

/// <summary>
/// Turns newlines into a literal backslash-n and back; a backslash is doubled so it comes back as it was.
/// </summary>
public static class CSVSupport
{
    const string QUOTE = "\"";
    const string ESCAPED_QUOTE = "\"\"";

    public static string Escape(string s)
    {
        s = s.Replace("\\", "\\\\").Replace("\n", "\\n");

        return s;
    }

    public static string Unescape(string s)
    {
        s = Regex.Replace(s, @"\\([\\n])", m => m.Groups[1].Value == "n" ? "\n" : "\\");

        return s;
    }
}
