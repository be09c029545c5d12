using System.Collections;

/// <summary>
/// JSON text of a Hashtable through MiniJSON; the result reads back with MiniJSON.jsonDecode.
/// </summary>
public static class MiniJsonExtensions
{
    public static string toJson(this Hashtable obj)
    {
        return MiniJSON.jsonEncode(obj);
    }
}
