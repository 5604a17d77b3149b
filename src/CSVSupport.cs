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
        return s.Replace("\\", "\\\\").Replace("\n", "\\n");
    }

    public static string Unescape(string s)
    {
        return Regex.Replace(s, @"\\([\\n])", m => m.Groups[1].Value == "n" ? "\n" : "\\");
    }
}
