// Stand-in for the MiniJSON library (MiniJSON.Json): parsing and writing handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        // Objects come back as Dictionary<string, object>, arrays as List<object>, whole numbers as long,
        // other numbers as double. Null or invalid text gives null.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip })) return Read(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
                    return d;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement i in e.EnumerateArray()) l.Add(Read(i));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long n;
                    return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v)
        {
            // Enums are written as their number, where MiniJSON writes an enum's name as a quoted
            // string.
            if (v == null) sb.Append("null");
            else if (v is string || v is char) WriteString(sb, v.ToString());
            else if (v is bool) sb.Append((bool)v ? "true" : "false");
            else if (v is IDictionary)
            {
                IDictionary d = (IDictionary)v;
                sb.Append('{');
                bool first = true;
                foreach (object k in d.Keys)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, k.ToString());
                    sb.Append(':');
                    Write(sb, d[k]);
                }
                sb.Append('}');
            }
            else if (v is IList)
            {
                sb.Append('[');
                bool first = true;
                foreach (object i in (IList)v)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, i);
                }
                sb.Append(']');
            }
            else if (v is float || v is double)
            {
                // Reals keep a decimal point so that they read back as double, not long.
                string r = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : ((double)v).ToString("R", CultureInfo.InvariantCulture);
                sb.Append(r);
                // MiniJSON writes the "R" text as it stands, but this stub adds ".0" when that
                // text has no point or exponent. So 3f becomes 3.0, while NaN and Infinity stay
                // bare.
                if (r.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0) sb.Append(".0");
            }
            else if (v is Enum) sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture));
            else if (v is IConvertible && ((IConvertible)v).GetTypeCode() >= TypeCode.SByte && ((IConvertible)v).GetTypeCode() <= TypeCode.Decimal)
                sb.Append(((IFormattable)v).ToString(null, CultureInfo.InvariantCulture));
            else WriteString(sb, v.ToString());
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
