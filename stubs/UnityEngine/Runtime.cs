// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Driven by EngineHost.Frame (a fixed step per frame), not the wall clock, so runs repeat.
    public static class Time
    {
        public static float time, deltaTime, unscaledTime, unscaledDeltaTime, realtimeSinceStartup, smoothDeltaTime, timeSinceLevelLoad;
        public static float fixedDeltaTime = 0.02f, maximumDeltaTime = 1f / 3f, timeScale = 1f;
        public static int frameCount;

        internal static void Host_Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt; realtimeSinceStartup += dt;
            // smoothDeltaTime is simply the clamped frame step here, while Unity smooths it over
            // frames. With dt 0.5, maximumDeltaTime 1/3 and timeScale 1, deltaTime and
            // smoothDeltaTime are both about 0.333, while unscaledDeltaTime stays 0.5.
            deltaTime = smoothDeltaTime = Math.Min(dt, maximumDeltaTime) * timeScale;
            time += deltaTime; timeSinceLevelLoad += deltaTime;
        }
        internal static void Host_Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = smoothDeltaTime = timeSinceLevelLoad = 0;
            fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f; timeScale = 1f; frameCount = 0;
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static bool s_Quitting;

        public static string loadedLevelName = "";
        public static int loadedLevel = -1;
        public static int targetFrameRate = -1;
        public static string version = "1.0", bundleIdentifier = "com.glib.game", unityVersion = "4.6.0f1";
        public static RuntimePlatform platform { get { return EngineHost.Platform; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static string persistentDataPath { get { return EngineHost.DataPath; } }
        public static string dataPath { get { return Path.Combine(EngineHost.DataPath, "Assets"); } }  // as in the editor: <project>/Assets
        /// <summary>
        /// Fixed values here, while Unity reports the device's language and network state.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>
        /// The address is only recorded and printed, never opened in a browser as Unity would.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.OpenedURLs.Add(url); Console.WriteLine("[OpenURL] " + url); }
        public static void Quit()
        {
            if (s_Quitting) return;
            s_Quitting = true;
            Console.WriteLine("[Quit]");
            EngineHost.SendToAll("OnApplicationQuit", null, false);
            PlayerPrefs.Save();
            EngineHost.Quit = true;
        }

        /// <summary>
        /// With no scene names registered, every name counts as loadable, while Unity answers false
        /// for a level that is not in the build.
        /// </summary>
        public static bool CanStreamedLevelBeLoaded(string levelName) { return EngineHost.SceneNames.Count == 0 || EngineHost.SceneNames.Contains(levelName); }
        public static bool CanStreamedLevelBeLoaded(int levelIndex) { return levelIndex >= 0 && levelIndex < EngineHost.SceneNames.Count; }
        static string Name(int index) { return index >= 0 && index < EngineHost.SceneNames.Count ? EngineHost.SceneNames[index] : "#" + index; }
        public static void LoadLevel(string name) { EngineHost.QueueLoad(name, false, null); }
        public static void LoadLevel(int index) { EngineHost.QueueLoad(Name(index), false, null); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { AsyncOperation op = new AsyncOperation(); EngineHost.QueueLoad(name, true, op); return op; }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return LoadLevelAdditiveAsync(Name(index)); }

        internal static void Host_Log(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild { get { return EngineHost.DebugBuild; } }
        static void Write(LogType type, string tag, object message, string stack)
        {
            string text = message == null ? "Null" : message.ToString();
            string line = "[" + tag + "] " + text;
            EngineHost.Log.Add(line);
            if (EngineHost.EchoLog) Console.Out.WriteLine(line);
            Application.Host_Log(text, stack ?? "", type);
        }
        public static void Log(object message) { Write(LogType.Log, "Log", message, null); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, "Warning", message, null); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, "Error", message, null); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, "Exception", exception, exception != null ? exception.StackTrace : null); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        /// <summary>
        /// Does nothing, while Unity pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    // Kept in memory; written to EngineHost.PrefsPath (one "type<TAB>key<TAB>value" line per key, escaped) at the end of each frame with changes, on Save and on Quit.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static bool s_Dirty;
        static PlayerPrefs() { AppDomain.CurrentDomain.ProcessExit += (s, e) => Host_Flush(); }

        static Dictionary<string, object> Values { get { if (s_Values == null) Load(); return s_Values; } }
        internal static void Host_Reload() { s_Values = null; s_Dirty = false; }
        internal static void Host_Flush() { if (s_Dirty) Save(); }

        static string Esc(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unesc(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length) { c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
                else b.Append(c);
            }
            return b.ToString();
        }

        static void Load()
        {
            s_Values = new Dictionary<string, object>();
            string path = EngineHost.PrefsPath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Unesc(p[1]), v = Unesc(p[2]);
                if (p[0] == "i") s_Values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                else if (p[0] == "f") s_Values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                else s_Values[key] = v;
            }
        }

        public static void Save()
        {
            s_Dirty = false;
            string path = EngineHost.PrefsPath;
            if (string.IsNullOrEmpty(path) || s_Values == null) return;
            StringBuilder b = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in s_Values)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                b.Append(t).Append('\t').Append(Esc(kv.Key)).Append('\t').Append(Esc(v)).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, b.ToString(), new UTF8Encoding(false));
        }

        static void Set(string key, object v) { Values[key] = v; s_Dirty = true; }
        static T Get<T>(string key, T def) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : def; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) s_Dirty = true; }
        public static void DeleteAll() { Values.Clear(); s_Dirty = true; }
    }

    // Text files under EngineHost.ResourcesPath give TextAssets; prefabs come from EngineHost.PrefabProvider; anything else is a blank placeholder.
    public static class Resources
    {
        static readonly string[] s_TextExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", "" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static Dictionary<string, string> s_Index;

        internal static void Host_Clear() { s_Cache.Clear(); s_Index = null; }

        // Case-insensitive index "folder/name" -> file, text files first.
        static Dictionary<string, string> Index
        {
            get
            {
                if (s_Index != null) return s_Index;
                s_Index = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string root = EngineHost.ResourcesPath;
                if (string.IsNullOrEmpty(root) || !Directory.Exists(root)) return s_Index;
                root = Path.GetFullPath(root);
                foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                {
                    string ext = Path.GetExtension(f);
                    if (ext == ".meta") continue;
                    string rel = f.Substring(root.Length).TrimStart('/', '\\').Replace('\\', '/');
                    string key = rel.Substring(0, rel.Length - ext.Length);
                    string old;
                    if (!s_Index.TryGetValue(key, out old) || (IsText(f) && !IsText(old))) s_Index[key] = f;
                }
                return s_Index;
            }
        }
        static bool IsText(string f) { return Array.IndexOf(s_TextExt, Path.GetExtension(f).ToLowerInvariant()) >= 0; }

        static TextAsset Text(string file) { return new TextAsset { name = Path.GetFileNameWithoutExtension(file), m_Bytes = File.ReadAllBytes(file) }; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            if (path == null || path.EndsWith("/")) return null; // a folder, no asset
            path = path.Replace('\\', '/').Trim('/');
            string key = type.FullName + "|" + path.ToLowerInvariant();
            Object o;
            // A missing asset is cached as a placeholder, so a repeated Load gives the same
            // object.
            if (s_Cache.TryGetValue(key, out o) && o) return o;
            string file;
            Index.TryGetValue(path, out file);
            string last = path.Substring(path.LastIndexOf('/') + 1);
            if (file != null && IsText(file) && type.IsAssignableFrom(typeof(TextAsset))) o = Text(file);
            else if (type == typeof(TextAsset)) return null;
            else
            {
                if (EngineHost.PrefabProvider != null) o = EngineHost.MakeAsset(() => EngineHost.PrefabProvider(path, type));
                if (o is GameObject && typeof(Component).IsAssignableFrom(type)) o = ((GameObject)o).GetComponent(type);
                if (o != null && !type.IsInstanceOfType(o)) o = null;
                if (o == null)
                {
                    // Where Unity would return null for a path with no asset, this gives a blank
                    // placeholder of the requested kind. It returns null only for an abstract
                    // type, or for a TextAsset request without a matching text file.
                    Type t = type == typeof(Object) ? Guess(path, file) : type == typeof(Texture) ? typeof(Texture2D) : type;
                    if (t.IsAbstract) return null;
                    o = t == typeof(GameObject) ? EngineHost.MakeAsset(() => new GameObject(last)) : EngineHost.Placeholder(t, last);
                }
            }
            s_Cache[key] = o;
            return o;
        }

        // The kind of an untyped load: from the file's extension, else from the path's usual folders.
        static Type Guess(string path, string file)
        {
            string ext = file != null ? Path.GetExtension(file).ToLowerInvariant() : "";
            switch (ext)
            {
                case ".ttf": case ".otf": case ".fontsettings": return typeof(Font);
                case ".mat": return typeof(Material);
                case ".wav": case ".mp3": case ".ogg": return typeof(AudioClip);
                case ".prefab": return typeof(GameObject);
                case ".guiskin": return typeof(GUISkin);
                case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": return typeof(Texture2D);
            }
            string p = path.ToLowerInvariant();
            if (p.StartsWith("font/")) return typeof(Font);
            if (p.EndsWith("skin")) return typeof(GUISkin);
            if (p.Contains("material")) return typeof(Material);
            if (p.StartsWith("sfx/") || p.StartsWith("pc/") || p.StartsWith("scene_") || p.EndsWith("fightingrecord") || p.EndsWith("pvpsyncobj") || p.StartsWith("scenepagedata/logopage/")) return typeof(GameObject);
            return typeof(Texture2D);
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = (path ?? "").Replace('\\', '/').Trim('/') + "/";
            List<Object> r = new List<Object>();
            List<string> keys = new List<string>(Index.Keys);
            keys.Sort(StringComparer.Ordinal);
            foreach (string k in keys)
                if ((dir == "/" || k.StartsWith(dir, StringComparison.OrdinalIgnoreCase)) && IsText(Index[k]) && type.IsAssignableFrom(typeof(TextAsset)))
                    r.Add(Load(k, typeof(TextAsset)));
            return Object.Typed(type, r);
        }
        public static T[] LoadAll<T>(string path) where T : Object { return (T[])LoadAll(path, typeof(T)); }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> r = Object.Live(type, true);
            foreach (Object o in s_Cache.Values)
            {
                if (!o || r.Contains(o)) continue;
                if (type.IsInstanceOfType(o)) r.Add(o);
                GameObject go = o as GameObject;
                if (go != null) foreach (Component c in go.GetComponentsInChildren(typeof(Component), true)) if (type.IsInstanceOfType(c)) r.Add(c);
            }
            return Object.Typed(type, r);
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_Cache))
                if (ReferenceEquals(kv.Value, assetToUnload)) s_Cache.Remove(kv.Key);
        }
        /// <summary>
        /// Nothing is unloaded; the operation is complete at once.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
    }

    public class TextAsset : Object
    {
        internal byte[] m_Bytes = new byte[0];
        public string text { get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return m_Bytes; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : 0f; } }
        public int priority { get; set; }
    }

    public sealed class AssetBundle : Object
    {
        /// <summary>
        /// Reads from Resources by name, not from the bundle's contents, and Unload does nothing.
        /// </summary>
        public Object LoadAsset(string name, Type type) { return Resources.Load(name, type); }
        public Object Load(string name, Type type) { return Resources.Load(name, type); }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    // Real HTTP in the background (loopback hosts only) or a local file:// read; isDone turns true when the answer is in.
    public class WWW : IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        string m_Error;
        byte[] m_Bytes = new byte[0];
        Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Texture2D m_Texture;
        AssetBundle m_Bundle;

        public string url { get; private set; }
        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            lock (s_Pending) { Task prev = s_Last; s_Pending.Add(s_Last = Task.Run(async () => { await prev; await Fetch(url, postData, headers); })); }
        }

        // Requests go out one after another in the order made, and those started in one frame are answered by the
        // next, so runs repeat.
        static readonly List<Task> s_Pending = new List<Task>();
        static Task s_Last = Task.CompletedTask;
        internal static void Host_Settle()
        {
            Task[] pending;
            lock (s_Pending) { pending = s_Pending.ToArray(); s_Pending.Clear(); }
            Task.WaitAll(pending, TimeSpan.FromSeconds(10));
        }

        async Task Fetch(string u, byte[] post, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri = new Uri(u);
                if (uri.IsFile) m_Bytes = File.ReadAllBytes(uri.LocalPath);
                else if (!uri.IsLoopback) m_Error = "Couldn't resolve host (only loopback hosts are reachable from the stand-in)";
                else
                {
                    HttpRequestMessage req = new HttpRequestMessage(post != null ? HttpMethod.Post : HttpMethod.Get, uri);
                    if (post != null) req.Content = new ByteArrayContent(post);
                    if (headers != null)
                        foreach (KeyValuePair<string, string> h in headers)
                            if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                            {
                                req.Content.Headers.Remove(h.Key);
                                req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                    using (HttpResponseMessage res = await s_Http.SendAsync(req, m_Cancel.Token))
                    {
                        Dictionary<string, string> hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        hs["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
                        foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        m_Bytes = await res.Content.ReadAsByteArrayAsync();
                        m_Headers = hs;
                        if (!res.IsSuccessStatusCode) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) { m_Error = e.Message; }
            m_Done = true;
        }

        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : 0f; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text { get { return m_Done ? new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF') : ""; } }
        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }
        /// <summary>
        /// Always a blank placeholder named after the url, whatever bytes came back, while Unity
        /// decodes the downloaded image.
        /// </summary>
        public Texture2D texture { get { if (m_Texture == null) m_Texture = (Texture2D)EngineHost.Placeholder(typeof(Texture2D), url); return m_Texture; } }
        public AssetBundle assetBundle { get { if (m_Bundle == null) m_Bundle = (AssetBundle)EngineHost.Placeholder(typeof(AssetBundle), url); return m_Bundle; } }

        /// <summary>
        /// The version is ignored and nothing is cached; each call makes a fresh request.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
        public void Dispose()
        {
            if (m_Done) return;
            m_Cancel.Cancel();
            m_Error = "aborted";
        }
    }

    // url-encoded fields.
    public sealed class WWWForm
    {
        readonly List<string[]> m_Fields = new List<string[]>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new[] { fieldName, value ?? "" }); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                List<string> parts = new List<string>();
                foreach (string[] f in m_Fields) parts.Add(WWW.EscapeURL(f[0]) + "=" + WWW.EscapeURL(f[1]));
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get { return UnityEngine.Application.loadedLevelName; } }
        public int buildIndex { get { return UnityEngine.Application.loadedLevel; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(); }
        public static void LoadScene(string sceneName) { UnityEngine.Application.LoadLevel(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { UnityEngine.Application.LoadLevel(sceneBuildIndex); }
    }
}
