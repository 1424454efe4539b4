// Stand-in for MiniJSON (the game's copy, with its helper calls): JSON to and from Dictionary/List values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return ToValue(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            StringBuilder builder = new StringBuilder();
            Write(builder, obj);
            return builder.ToString();
        }

        public static int GetInt(Dictionary<string, object> dict, string key, int def = 0)
        {
            return TryGetNumber(dict, key, out double number) ? (int)number : def;
        }

        public static float GetFloat(Dictionary<string, object> dict, string key, float def = 0)
        {
            return TryGetNumber(dict, key, out double number) ? (float)number : def;
        }

        public static bool GetBool(Dictionary<string, object> dict, string key, bool def = false)
        {
            if (dict == null || !dict.TryGetValue(key, out object value) || value == null)
            {
                return def;
            }
            if (value is bool b)
            {
                return b;
            }
            if (value is string s && bool.TryParse(s, out bool parsed))
            {
                return parsed;
            }
            return TryNumber(value, out double number) ? number != 0 : def;
        }

        public static void Set(Dictionary<string, object> dict, string key, object value)
        {
            dict[key] = value;
        }

        public static Vector3 ObjectToVector(Dictionary<string, object> dict)
        {
            return new Vector3(GetFloat(dict, "x"), GetFloat(dict, "y"), GetFloat(dict, "z"));
        }

        public static Quaternion ObjectToQuaternion(Dictionary<string, object> dict)
        {
            return new Quaternion(GetFloat(dict, "x"), GetFloat(dict, "y"), GetFloat(dict, "z"), GetFloat(dict, "w", 1));
        }

        public static Dictionary<string, object> ToJSONObject(Vector3 vector, Dictionary<string, object> dict = null)
        {
            dict = dict ?? new Dictionary<string, object>();
            dict["x"] = vector.x;
            dict["y"] = vector.y;
            dict["z"] = vector.z;
            return dict;
        }

        public static Dictionary<string, object> ToJSONObject(Quaternion rotation, Dictionary<string, object> dict = null)
        {
            dict = dict ?? new Dictionary<string, object>();
            dict["x"] = rotation.x;
            dict["y"] = rotation.y;
            dict["z"] = rotation.z;
            dict["w"] = rotation.w;
            return dict;
        }

        static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dict[property.Name] = ToValue(property.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToValue(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    string raw = element.GetRawText();
                    // Here a number without '.', 'e' or 'E' that fits a long comes back as a long,
                    // and any other number as a double. MiniJSON checks only for '.', so there
                    // "1e3", or an integer too large for a long, gives 0.
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) == -1 && element.TryGetInt64(out long integer))
                    {
                        return integer;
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

        static bool TryGetNumber(Dictionary<string, object> dict, string key, out double number)
        {
            number = 0;
            return dict != null && dict.TryGetValue(key, out object value) && TryNumber(value, out number);
        }

        static bool TryNumber(object value, out double number)
        {
            number = 0;
            switch (value)
            {
                case null:
                    return false;
                case string s:
                    return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                case bool b:
                    number = b ? 1 : 0;
                    return true;
                case IConvertible convertible:
                    try
                    {
                        number = convertible.ToDouble(CultureInfo.InvariantCulture);
                        return true;
                    }
                    catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
                    {
                        return false;
                    }
                default:
                    return false;
            }
        }

        static void Write(StringBuilder builder, object value)
        {
            switch (value)
            {
                case null:
                    builder.Append("null");
                    break;
                case string s:
                    WriteString(builder, s);
                    break;
                case bool b:
                    builder.Append(b ? "true" : "false");
                    break;
                case IDictionary dict:
                    builder.Append('{');
                    bool firstKey = true;
                    foreach (DictionaryEntry entry in dict)
                    {
                        if (!firstKey)
                        {
                            builder.Append(',');
                        }
                        WriteString(builder, entry.Key.ToString());
                        builder.Append(':');
                        Write(builder, entry.Value);
                        firstKey = false;
                    }
                    builder.Append('}');
                    break;
                case IList list:
                    builder.Append('[');
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0)
                        {
                            builder.Append(',');
                        }
                        Write(builder, list[i]);
                    }
                    builder.Append(']');
                    break;
                case char c:
                    WriteString(builder, c.ToString());
                    break;
                case Enum e:
                    // This stub writes an enum as its numeric value; MiniJSON falls through to
                    // value.ToString() and writes the quoted name.
                    builder.Append(Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                    break;
                case float f:
                    builder.Append(f.ToString("R", CultureInfo.InvariantCulture));
                    break;
                case double d:
                    builder.Append(d.ToString("R", CultureInfo.InvariantCulture));
                    break;
                case decimal m:
                    builder.Append(m.ToString(CultureInfo.InvariantCulture));
                    break;
                case int _:
                case uint _:
                case long _:
                case ulong _:
                case short _:
                case ushort _:
                case byte _:
                case sbyte _:
                    builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
                    break;
                default:
                    WriteString(builder, value.ToString());
                    break;
            }
        }

        static void WriteString(StringBuilder builder, string s)
        {
            builder.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c >= 32 && c <= 126)
                        {
                            builder.Append(c);
                        }
                        else
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        break;
                }
            }
            builder.Append('"');
        }
    }
}
