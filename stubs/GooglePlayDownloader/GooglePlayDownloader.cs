// Stand-in for the store's expansion-file and version plug-in (GooglePlayDownloader): plain; version and paths are settings;
// the download puts an empty main expansion file where the store would.
using System.IO;
using UnityEngine;

public class GooglePlayDownloader
{
    public static int VersionCode = 1;
    public static string VersionName = "1.0";
    public static string PackageName = string.Empty;
    // Null means persistentDataPath/obb.
    public static string ExpansionFilePath;

    public static bool RunningOnAndroid() { return Application.platform == RuntimePlatform.Android; }
    public static string GetExpansionFilePath() { return ExpansionFilePath ?? Path.Combine(Application.persistentDataPath, "obb"); }
    public static string GetMainOBBPath(string expansionFilePath) { return ObbPath(expansionFilePath, "main"); }
    public static string GetPatchOBBPath(string expansionFilePath) { return ObbPath(expansionFilePath, "patch"); }

    // "<kind>.<versionCode>.<package>.obb" in the folder, or null while it is not there.
    static string ObbPath(string folder, string kind)
    {
        if (folder == null) return null;
        string path = Path.Combine(folder, kind + "." + VersionCode + "." + PackageName + ".obb");
        return File.Exists(path) ? path : null;
    }

    public static void FetchOBB()
    {
        Debug.Log("GooglePlayDownloader: FetchOBB");
        Directory.CreateDirectory(GetExpansionFilePath());
        File.WriteAllText(Path.Combine(GetExpansionFilePath(), "main." + VersionCode + "." + PackageName + ".obb"), string.Empty);
    }
    public static int GetVersionCode() { return VersionCode; }
    public static string GetVersionName() { return VersionName; }
    public static void OpenAppURL() { Application.OpenURL("market://details?id=" + PackageName); }
    public static void OpenAppMarket() { Application.OpenURL("market://details?id=" + PackageName); }
}
