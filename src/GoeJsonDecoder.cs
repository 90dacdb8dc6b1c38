using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

/*
* GoeJsonDecoderクラス
* JSON と Hashtable / ArrayList の相互変換
*/
public static class GoeJsonDecoder
{
    /// JSON の数値 (index から)
    private static readonly Regex NumberPattern = new Regex(@"\G-?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?");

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
            int index = 0;
            object value = ParseValue(json, ref index);
            Next(json, ref index);
            return index == json.Length ? value : null;
        }
        catch (FormatException)
        {
            return null;
        }
    }

    private static object ParseValue(string json, ref int index)
    {
        char c = Next(json, ref index);
        if (Accept(json, ref index, '{'))
        {
            Hashtable ht = new Hashtable();
            if (Accept(json, ref index, '}'))
            {
                return ht;
            }
            do
            {
                if (Next(json, ref index) != '"')
                {
                    throw new FormatException();
                }
                string key = ParseString(json, ref index);
                Expect(json, ref index, ':');
                ht[key] = ParseValue(json, ref index);
            }
            while (Accept(json, ref index, ','));
            Expect(json, ref index, '}');
            return ht;
        }
        if (Accept(json, ref index, '['))
        {
            ArrayList list = new ArrayList();
            if (Accept(json, ref index, ']'))
            {
                return list;
            }
            do
            {
                list.Add(ParseValue(json, ref index));
            }
            while (Accept(json, ref index, ','));
            Expect(json, ref index, ']');
            return list;
        }
        if (c == '"')
        {
            return ParseString(json, ref index);
        }
        Match number = NumberPattern.Match(json, index);
        if (number.Success)
        {
            index += number.Length;
            int intValue;
            long longValue;
            if (int.TryParse(number.Value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out intValue))
            {
                return intValue;
            }
            if (long.TryParse(number.Value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out longValue))
            {
                return longValue;
            }
            return double.Parse(number.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
        if (Word(json, ref index, "true"))
        {
            return true;
        }
        if (Word(json, ref index, "false"))
        {
            return false;
        }
        if (Word(json, ref index, "null"))
        {
            return null;
        }
        throw new FormatException();
    }

    /// <summary>
    /// index の " から閉じる " までを読む. エスケープは \" \\ \/ \b \f \n \r \t \uXXXX.
    /// </summary>
    private static string ParseString(string json, ref int index)
    {
        StringBuilder sb = new StringBuilder();
        index++;
        while (index < json.Length)
        {
            char c = json[index++];
            if (c == '"')
            {
                return sb.ToString();
            }
            if (c < ' ')
            {
                break;
            }
            if (c != '\\' || index == json.Length)
            {
                sb.Append(c);
                continue;
            }
            c = json[index++];
            int escape = "\"\\/bfnrt".IndexOf(c);
            int code;
            if (escape >= 0)
            {
                sb.Append("\"\\/\b\f\n\r\t"[escape]);
            }
            else if (c == 'u' && index + 4 <= json.Length
                && int.TryParse(json.Substring(index, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
            {
                sb.Append((char)code);
                index += 4;
            }
            else
            {
                break;
            }
        }
        throw new FormatException();
    }

    /// <summary>
    /// 空白を飛ばし、次の文字を返す (終わりなら '\0').
    /// </summary>
    private static char Next(string json, ref int index)
    {
        while (index < json.Length && " \t\n\r".IndexOf(json[index]) >= 0)
        {
            index++;
        }
        return index < json.Length ? json[index] : '\0';
    }

    private static bool Accept(string json, ref int index, char c)
    {
        if (Next(json, ref index) != c)
        {
            return false;
        }
        index++;
        return true;
    }

    private static void Expect(string json, ref int index, char c)
    {
        if (!Accept(json, ref index, c))
        {
            throw new FormatException();
        }
    }

    private static bool Word(string json, ref int index, string word)
    {
        if (index + word.Length > json.Length || string.CompareOrdinal(json, index, word, 0, word.Length) != 0)
        {
            return false;
        }
        index += word.Length;
        return true;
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
            sb.Append('"');
            foreach (char c in (string)value)
            {
                int escape = "\\\b\f\n\r\t".IndexOf(c);
                if (escape >= 0)
                {
                    sb.Append('\\').Append("\\bfnrt"[escape]);
                }
                else if (c < ' ' || c > '~' || "\"&'+<>`".IndexOf(c) >= 0)
                {
                    sb.Append("\\u").Append(((int)c).ToString("X4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            sb.Append('"');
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
