/*
 * Wraps JSON text parsed by MiniJSON and reads values from it by index or key, and adds a helper
 * that reindents JSON text. CJsonValue keeps both the original text and the parsed object. Its
 * indexers and Get return null or a default when the root is not a list or map or the entry is
 * missing, and typed Get calls convert through Convert.ChangeType. CJsonHelper.FormatJson parses
 * and reserializes its input, then walks it character by character to add newlines and
 * indentation, tracking nesting depth and whether it is inside a quoted string.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;

using MiniJSON;


/// <summary>
/// 用法:  CJsonValue jv = CJsonValue.Parse(jsonStr);
/// 
/// 读取:   object v = jv[0]; 
///        	object v = jv["key"]; 
///  
/// </summary>
public class CJsonValue
{

    //  默认值  //
    private static readonly List<object> defaultList = new List<object>();
    private static readonly Dictionary<string, object> defaultMap = new Dictionary<string, object>();


    /// <summary>
    /// Shared object used by the static Parse; each Parse call overwrites its text and parsed value
    /// and returns this same instance, so an earlier Parse result changes when Parse is called
    /// again.
    /// </summary>
    public static readonly CJsonValue Instance = new CJsonValue();

    private string json;
    private object jsonObj;



    public CJsonValue()
    {
        _Parse("{}");
    }

    public CJsonValue(string json)
    {
        _Parse(json);
    }

    /// <summary>
    /// Serializes jsonObj with MiniJSON and parses that text, so ToString returns the serialized
    /// form.
    /// </summary>
    public CJsonValue(object jsonObj)
    {
        _Parse(MiniJSON.Json.Serialize(jsonObj));
    }



    public object this[int index]
    {
        get { return _GetValue(index); }

    }

    public object this[string key]
    {
        get { return _GetValue(key); }

    }




    // Factory  //

    public static CJsonValue Parse(string json)
    {
        return Instance._Parse(json);
    }

    private CJsonValue _Parse(string json)
    {
        // The assignment inside the call stores the raw text that ToString and PrettyPrint use
        // later.
        jsonObj = MiniJSON.Json.Deserialize(
            this.json = json
        );

        return this;
    }




    // 判断  // 
    public bool Contains(string key)
    {
        // A root that is not a map falls back to the empty default map, so Contains then returns
        // false.
        Dictionary<string, object> jsonObj = GetMap();

        return jsonObj.ContainsKey(key);
    }



    /// <summary> 获取索引类型值 </summary>
    public T Get<T>(int index, T defaultValue)
    {
        // Only a null value falls back to defaultValue; a value that Cast cannot convert yields
        // default(T) instead.
        object v = _GetValue(index);
        return v == null ? defaultValue : Cast<T>(v);
    }


    /// <summary> 获取索引类型值 </summary>
    public T Get<T>(int index)
    {
        return Cast<T>(_GetValue(index));
    }

    /// <summary> 获取索引object值 </summary>
    public object Get(int index)
    {
        return _GetValue(index);
    }




    /// <summary> 获取键key类型值 </summary>
    public T Get<T>(string key, T defaultValue)
    {
        object v = _GetValue(key);
        return v == null ? defaultValue : Cast<T>(v);
    }

    /// <summary> 获取键key类型值 </summary>
    public T Get<T>(string key)
    {
        return Cast<T>(_GetValue(key));
    }

    /// <summary> 获取键key object值 </summary>
    public object Get(string key)
    {
        return _GetValue(key);
    }



    /// <summary> 获取 列表 </summary>
    public List<object> GetList()
    {
        return GetList(jsonObj);
    }


    /// <summary> 获取 列表 </summary>
    public static List<object> GetList(object jsonObj)
    {
        // Anything other than a List<object>, null included, gets the one static empty list that
        // is shared by every caller.
        if (jsonObj != null && jsonObj is List<object>)
            return (jsonObj as List<object>);

        return defaultList;
    }

    /// <summary> 获取 键值表 </summary>
    public Dictionary<string, object> GetMap()
    {
        return GetMap(jsonObj);
    }


    /// <summary> 获取 键值表 </summary>
    public static Dictionary<string, object> GetMap(object jsonObj)
    {
        // Same rule for maps: the shared static empty dictionary stands in for any other root.
        if (jsonObj != null && jsonObj is Dictionary<string, object>)
            return (jsonObj as Dictionary<string, object>);

        return defaultMap;
    }




    object _GetValue(int index)
    {
        List<object> jsonObj = this.GetList();

        // A non-list root gives an empty list, and indexes at or past the end return null.
        if (index < jsonObj.Count)
            return jsonObj[index];

        return null;
    }

    object _GetValue(string key)
    {
        Dictionary<string, object> jsonObj = this.GetMap();

        if (jsonObj.ContainsKey(key))
            return jsonObj[key];

        return null;
    }


    /// <summary>转换类型</summary>
    T Cast<T>(object obj)
    {
        // A missing value asked for as string becomes an empty string instead of null.
        obj = (obj == null && typeof(T) == typeof(string)) ? string.Empty : obj;

        // Any conversion failure returns default(T): Get<int> of a missing key passes null to
        // ChangeType, which throws for int, so the result is 0.
        try
        {
            return (T)Convert.ChangeType(obj, typeof(T));
        }
        catch
        {
            return default(T);
        }
    }



    public override string ToString()
    {
        return json;
    }

    public string PrettyPrint()
    {
        return CJsonHelper.FormatJson(json);
    }


}




public class CJsonHelper
{
    /// <summary>格式化Json</summary>
    public static string FormatJson(string str, int depth)
    {
        return FormatJson(str, "    ", depth);
    }

    /// <summary>格式化Json</summary>
    public static string FormatJson(string str, string indentString = "    ", int depth = int.MaxValue)
    {
        // When parsing gives null, the text is returned unchanged unless it is itself the literal
        // null; otherwise it is reserialized by MiniJSON, so the walk below sees that spacing
        // rather than the input's.
        var jsonObj = Json.Deserialize(str);

        // jsonObj存在 or str另一种表格式的null
        if (jsonObj == null && str.Trim() != "null")
            return str;

        // 格式化
        str = Json.Serialize(jsonObj);


        int depthCurr = 0;                                          // 当前缩进层数
        bool isQuot = false;                                        // 是否在引号中

        var sb = new StringBuilder();
        for (int i = 0; i < str.Length; i++)
        {
            char ch = str[i];

            switch (ch)
            {
                case '{':
                case '[':

                    sb.Append(ch);

                    //  “[]" "{}”时不换行   //

                    char prevNext = ((i + 1 < str.Length) ? str[i + 1] : '\0');

                    // An opening bracket followed directly by its closing one stays as {} or []
                    // with no newline. Otherwise depth rises, and a newline with indentation is
                    // added only while the new depth is below the limit, so deeper levels stay on
                    // one line.
                    if (!isQuot && (prevNext != '}' && prevNext != ']'))
                    {
                        if (++depthCurr < depth)
                            _AppendIndent(sb, depthCurr, indentString);   // 更新缩进
                    }
                    break;

                case '}':
                case ']':
                    //  “[]" "{}”时不换行   //

                    char prevPrev = ((i - 1 >= 0) ? str[i - 1] : '\0');

                    if (!isQuot && (prevPrev != '{' && prevPrev != '['))
                    {
                        // The comparison uses the depth before the decrement, matching the check
                        // at the opening bracket, while the indent uses the outer depth. With no
                        // limit, {"a":1} becomes {, then a line with four spaces and "a": 1, then
                        // a line with }.
                        if (depthCurr-- < depth)
                            _AppendIndent(sb, depthCurr, indentString);   // 更新缩进
                    }

                    sb.Append(ch);

                    break;

                case '\"':                                               // 状态开关
                    sb.Append(ch);

                    bool escaped = false;                               // escaped[ei skeipd] 是否转义
                    var index = i;

                    // Counts the backslashes directly before the quote: an odd count means the
                    // quote is escaped and does not switch isQuot.
                    while (index > 0 && str[--index] == '\\')
                        escaped = !escaped;

                    if (!escaped)
                        isQuot = !isQuot;

                    break;

                case ',':

                    sb.Append(ch);

                    if (!isQuot)
                    {
                        if (depthCurr < depth)
                            _AppendIndent(sb, depthCurr, indentString);   // 更新缩进
                        else
                            sb.Append(" ");                               // elements we don't need need to be formatted
                    }
                    break;

                case ':':

                    sb.Append(ch);

                    if (!isQuot)
                    {
                        sb.Append((depthCurr < depth) ? " " : string.Empty);
                    }
                    break;

                case '\\':                                              // 处理编码

                    bool backSlashEscaped = true;
                    var index2 = i;

                    // backSlashEscaped stays true when an even number of backslashes precede this
                    // one, meaning this backslash starts an escape.
                    while (index2 > 0 && str[--index2] == '\\')
                        backSlashEscaped = !backSlashEscaped;

                    if (backSlashEscaped)
                    {
                        const int UNI_SIZE = 5;                         // skip the escape character and add the unicode character

                        int nextCharacterIndex = (i + UNI_SIZE);

                        if ((nextCharacterIndex < str.Length) && (str[i + 1] == 'u'))
                        {
                            var sbUni = new StringBuilder();
                            for (i += 2; i <= nextCharacterIndex; i++)
                                sbUni.Append(str[i]);

                            i = nextCharacterIndex;

                            sb.Append((char)Convert.ToInt32(sbUni.ToString(), 16));
                        }
                        else
                            sb.Append(ch);
                    }
                    else
                        sb.Append(ch);

                    break;

                default:
                    sb.Append(ch);
                    break;
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Starts a new line unless newLine is false, then repeats indentString n times; an n of 0
    /// gives only the line break.
    /// </summary>
    static void _AppendIndent(StringBuilder sb, int n, string indentString, bool newLine = true)
    {
        if (newLine)
            sb.AppendLine();

        for (int i = 0; i < n; i++)
            sb.Append(indentString);
    }
};
