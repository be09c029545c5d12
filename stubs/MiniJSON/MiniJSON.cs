// Stand-in for MiniJSON, the small JSON library the game calls (not served by NuGet): jsonDecode
// and Hashtable.toJson, handed to System.Text.Json. Objects read back as Hashtable, arrays as
// ArrayList, numbers as double; text that does not parse gives null.
using System;
using System.Collections;
using System.Linq;
using System.Text.Json;

public static class MiniJSON
{
    public static object jsonDecode(string json)
    {
        try
        {
            using JsonDocument document = JsonDocument.Parse(json);
            return Value(document.RootElement);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static string toJson(this Hashtable obj)
    {
        return JsonSerializer.Serialize(obj);
    }

    private static object Value(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty property in element.EnumerateObject())
                    table[property.Name] = Value(property.Value);
                return table;
            case JsonValueKind.Array:
                return new ArrayList(element.EnumerateArray().Select(Value).ToArray());
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                return element.GetDouble();
            case JsonValueKind.True:
            case JsonValueKind.False:
                return element.GetBoolean();
        }
        return null;
    }
}
