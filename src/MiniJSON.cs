using System;
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// Small JSON reader and writer. Objects become Hashtable, arrays ArrayList, numbers double,
/// true/false bool and null null. jsonDecode returns null instead of throwing on text that does
/// not parse.
/// </summary>
public class MiniJSON
{
    private readonly string _json;
    private int _index;

    private MiniJSON(string json)
    {
        _json = json;
        _index = 0;
    }

    public static object jsonDecode(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        MiniJSON parser = new MiniJSON(json);
        bool success = true;
        object value = parser.ParseValue(ref success);
        parser.SkipWhite();
        // Trailing text after the value makes the whole input unparsable.
        if (!success || parser._index != json.Length)
        {
            return null;
        }
        return value;
    }

    public static string jsonEncode(object json)
    {
        StringBuilder builder = new StringBuilder();
        if (!SerializeValue(json, builder))
        {
            return null;
        }
        return builder.ToString();
    }

    #region 解析

    private void SkipWhite()
    {
        while (_index < _json.Length && char.IsWhiteSpace(_json[_index]))
        {
            _index++;
        }
    }

    private object ParseValue(ref bool success)
    {
        SkipWhite();
        if (_index >= _json.Length)
        {
            success = false;
            return null;
        }
        char c = _json[_index];
        switch (c)
        {
            case '{':
                return ParseObject(ref success);
            case '[':
                return ParseArray(ref success);
            case '"':
                return ParseString(ref success);
        }
        if (c == '-' || (c >= '0' && c <= '9'))
        {
            return ParseNumber(ref success);
        }
        if (Match("true"))
        {
            return true;
        }
        if (Match("false"))
        {
            return false;
        }
        if (Match("null"))
        {
            return null;
        }
        success = false;
        return null;
    }

    private bool Match(string word)
    {
        if (string.CompareOrdinal(_json, _index, word, 0, word.Length) == 0)
        {
            _index += word.Length;
            return true;
        }
        return false;
    }

    private Hashtable ParseObject(ref bool success)
    {
        Hashtable table = new Hashtable();
        _index++;
        SkipWhite();
        if (_index < _json.Length && _json[_index] == '}')
        {
            _index++;
            return table;
        }
        while (success)
        {
            SkipWhite();
            if (_index >= _json.Length || _json[_index] != '"')
            {
                success = false;
                return null;
            }
            string key = ParseString(ref success);
            if (!success)
            {
                return null;
            }
            SkipWhite();
            if (_index >= _json.Length || _json[_index] != ':')
            {
                success = false;
                return null;
            }
            _index++;
            object value = ParseValue(ref success);
            if (!success)
            {
                return null;
            }
            table[key] = value;
            SkipWhite();
            if (_index >= _json.Length)
            {
                success = false;
                return null;
            }
            char c = _json[_index++];
            if (c == '}')
            {
                return table;
            }
            if (c != ',')
            {
                success = false;
                return null;
            }
        }
        return null;
    }

    private ArrayList ParseArray(ref bool success)
    {
        ArrayList array = new ArrayList();
        _index++;
        SkipWhite();
        if (_index < _json.Length && _json[_index] == ']')
        {
            _index++;
            return array;
        }
        while (success)
        {
            object value = ParseValue(ref success);
            if (!success)
            {
                return null;
            }
            array.Add(value);
            SkipWhite();
            if (_index >= _json.Length)
            {
                success = false;
                return null;
            }
            char c = _json[_index++];
            if (c == ']')
            {
                return array;
            }
            if (c != ',')
            {
                success = false;
                return null;
            }
        }
        return null;
    }

    private string ParseString(ref bool success)
    {
        StringBuilder builder = new StringBuilder();
        _index++;
        while (_index < _json.Length)
        {
            char c = _json[_index++];
            if (c == '"')
            {
                return builder.ToString();
            }
            if (c != '\\')
            {
                builder.Append(c);
                continue;
            }
            if (_index >= _json.Length)
            {
                break;
            }
            c = _json[_index++];
            switch (c)
            {
                case '"':
                case '\\':
                case '/':
                    builder.Append(c);
                    break;
                case 'b':
                    builder.Append('\b');
                    break;
                case 'f':
                    builder.Append('\f');
                    break;
                case 'n':
                    builder.Append('\n');
                    break;
                case 'r':
                    builder.Append('\r');
                    break;
                case 't':
                    builder.Append('\t');
                    break;
                case 'u':
                    int code;
                    if (_index + 4 > _json.Length
                        || !int.TryParse(_json.Substring(_index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                    {
                        success = false;
                        return null;
                    }
                    builder.Append((char)code);
                    _index += 4;
                    break;
                default:
                    success = false;
                    return null;
            }
        }
        success = false;
        return null;
    }

    private object ParseNumber(ref bool success)
    {
        int start = _index;
        while (_index < _json.Length && "0123456789+-.eE".IndexOf(_json[_index]) >= 0)
        {
            _index++;
        }
        double number;
        if (!double.TryParse(_json.Substring(start, _index - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
        {
            success = false;
            return null;
        }
        return number;
    }

    #endregion

    #region 序列化

    private static bool SerializeValue(object value, StringBuilder builder)
    {
        if (value == null)
        {
            builder.Append("null");
        }
        else if (value is string)
        {
            SerializeString((string)value, builder);
        }
        else if (value is bool)
        {
            builder.Append((bool)value ? "true" : "false");
        }
        else if (value is IDictionary)
        {
            return SerializeObject((IDictionary)value, builder);
        }
        else if (value is IList)
        {
            return SerializeArray((IList)value, builder);
        }
        else if (value is char)
        {
            SerializeString(value.ToString(), builder);
        }
        else if (value is Enum)
        {
            builder.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
        }
        else if (value is IConvertible)
        {
            // Numbers are written in invariant culture so they read back the same everywhere.
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            builder.Append(number.ToString("R", CultureInfo.InvariantCulture));
        }
        else
        {
            return false;
        }
        return true;
    }

    private static bool SerializeObject(IDictionary table, StringBuilder builder)
    {
        builder.Append('{');
        bool first = true;
        foreach (DictionaryEntry entry in table)
        {
            if (!first)
            {
                builder.Append(',');
            }
            SerializeString(entry.Key.ToString(), builder);
            builder.Append(':');
            if (!SerializeValue(entry.Value, builder))
            {
                return false;
            }
            first = false;
        }
        builder.Append('}');
        return true;
    }

    private static bool SerializeArray(IList array, StringBuilder builder)
    {
        builder.Append('[');
        for (int i = 0; i < array.Count; i++)
        {
            if (i > 0)
            {
                builder.Append(',');
            }
            if (!SerializeValue(array[i], builder))
            {
                return false;
            }
        }
        builder.Append(']');
        return true;
    }

    private static void SerializeString(string text, StringBuilder builder)
    {
        builder.Append('"');
        foreach (char c in text)
        {
            switch (c)
            {
                case '"':
                    builder.Append("\\\"");
                    break;
                case '\\':
                    builder.Append("\\\\");
                    break;
                case '\b':
                    builder.Append("\\b");
                    break;
                case '\f':
                    builder.Append("\\f");
                    break;
                case '\n':
                    builder.Append("\\n");
                    break;
                case '\r':
                    builder.Append("\\r");
                    break;
                case '\t':
                    builder.Append("\\t");
                    break;
                default:
                    if (c < ' ')
                    {
                        builder.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        builder.Append(c);
                    }
                    break;
            }
        }
        builder.Append('"');
    }

    #endregion
}
