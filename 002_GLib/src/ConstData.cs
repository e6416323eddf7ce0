/*
 * Reads a JSON text asset named ConstData from Resources once and exposes its fields as static app
 * settings that cannot be set from outside. Load must run before the properties are read; until
 * then they hold their defaults. Each scalar field is fetched through Get, which turns a missing
 * or unconvertible value into a default instead of throwing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MiniJSON;

public class ConstData
{
    private static string[] _scenes = null;
    public static ReadOnlyCollection<string> scenes
    {
        get { return Array.AsReadOnly(_scenes); }
    }

    public static string companyName { get; private set; }
    //product name = App Name
    public static string productName { get; private set; }
    public static string bundleIdentifier { get; private set; }
    public static string bundleVersion { get; private set; }
    public static int svnRevision { get; private set; }

    private static bool loaded = false;
    /// <summary>
    /// The loaded flag makes later calls return at once. A missing asset is parsed as "{}", which
    /// leaves scenes empty, every string property empty and svnRevision at 0.
    /// </summary>
    public static void Load()
    {
        if (loaded)
        {
            return;
        }

        TextAsset constDataText = Resources.Load<TextAsset>("ConstData");
        Dictionary<string, object> dataDict = Json.Deserialize(constDataText == null ? "{}" : constDataText.text) as Dictionary<string, object>;

        _scenes = dataDict.ContainsKey("scenes") ? (dataDict["scenes"] as List<object>).Select(x => x.ToString()).ToArray() : new string[0];
        companyName = Get<string>(dataDict, "company");
        productName = Get<string>(dataDict, "product");
        bundleIdentifier = Get<string>(dataDict, "bundle");
        bundleVersion = Get<string>(dataDict, "bundleVersion");
        svnRevision = Get<int>(dataDict, "svn");

        loaded = true;
    }

    /// <summary>
    /// A missing key starts as default(T), and for strings a null becomes the empty string. Any
    /// value that Convert.ChangeType cannot turn into T, such as "abc" for int, yields default(T).
    /// </summary>
    private static T Get<T>(Dictionary<string, object> dict, string key)
    {
        object val = dict.ContainsKey(key) ? dict[key] : default(T);
        if (val == null && typeof(T) == typeof(string))
        {
            val = string.Empty;
        }
        try
        {
            return (T)Convert.ChangeType(val, typeof(T));
        }
        catch (Exception)
        {
            return default(T);
        }
    }
}
