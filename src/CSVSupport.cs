/// <summary>
/// Turns newlines into a literal backslash-n and back.
/// </summary>
public static class CSVSupport
{
    const string QUOTE = "\"";
    const string ESCAPED_QUOTE = "\"\"";

    public static string Escape(string s)
    {
        s = s.Replace("\n", "\\n");

        return s;
    }

    public static string Unescape(string s)
    {
        s = s.Replace("\\n", "\n");

        return s;
    }
}
