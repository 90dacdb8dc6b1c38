using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

/*
* GoeJsonDecoderクラス
* JSON と Hashtable / ArrayList の相互変換
*/
public static class GoeJsonDecoder
{
    /// <summary>
    /// JSON を解析する. オブジェクトは Hashtable、配列は ArrayList、整数は int (収まらなければ long)、
    /// 小数は double、文字列は string、true/false は bool になる. 解析できなければ null.
    /// </summary>
    public static object JsonDecode(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return ToObject(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static object ToObject(JsonElement element)
    {
        switch (element.ValueKind)
        {
        case JsonValueKind.Object:
            Hashtable ht = new Hashtable();
            foreach (JsonProperty property in element.EnumerateObject())
            {
                ht[property.Name] = ToObject(property.Value);
            }
            return ht;
        case JsonValueKind.Array:
            ArrayList list = new ArrayList();
            foreach (JsonElement item in element.EnumerateArray())
            {
                list.Add(ToObject(item));
            }
            return list;
        case JsonValueKind.String:
            return element.GetString();
        case JsonValueKind.Number:
            int intValue;
            long longValue;
            if (element.TryGetInt32(out intValue))
            {
                return intValue;
            }
            if (element.TryGetInt64(out longValue))
            {
                return longValue;
            }
            return element.GetDouble();
        case JsonValueKind.True:
            return true;
        case JsonValueKind.False:
            return false;
        default:
            return null;
        }
    }

    /// <summary>
    /// Hashtable を JSON にする. 値は Hashtable、配列・リスト、文字列、数値、bool、null.
    /// </summary>
    public static string jsonEncode(Hashtable ht)
    {
        StringBuilder sb = new StringBuilder();
        Encode(ht, sb);
        return sb.ToString();
    }

    private static void Encode(object value, StringBuilder sb)
    {
        if (value == null)
        {
            sb.Append("null");
        }
        else if (value is string)
        {
            sb.Append(JsonSerializer.Serialize((string)value));
        }
        else if (value is bool)
        {
            sb.Append((bool)value ? "true" : "false");
        }
        else if (value is IDictionary)
        {
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                Encode(entry.Key.ToString(), sb);
                sb.Append(':');
                Encode(entry.Value, sb);
            }
            sb.Append('}');
        }
        else if (value is IEnumerable)
        {
            sb.Append('[');
            bool first = true;
            foreach (object item in (IEnumerable)value)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                Encode(item, sb);
            }
            sb.Append(']');
        }
        else if (value is float || value is double || value is decimal)
        {
            sb.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
        }
        else if (value is Enum)
        {
            sb.Append(Convert.ToInt64(value));
        }
        else if (value is IConvertible)
        {
            sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
        else
        {
            Encode(value.ToString(), sb);
        }
    }
}
