/*
 * Implements an in-game console. Execute splits input into lines and words, answers help itself,
 * and offers every other command to the registered handlers in order until one returns true.
 * DefaultCommandHandler supplies the built-in commands, including call and dump, which _Reflect
 * resolves by reflection into a type and member path that it reads, sets or invokes. Unity log
 * messages pass through LogHandler into a size-capped rich-text buffer exposed as log, and Log
 * writes through Debug.Log so console replies land in that same buffer. Help text is rebuilt one
 * frame after the handler list changes by sending "?" to each handler, which registers entries
 * through Help.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// <para>The name of this class is CommandLine.</para>
/// <para>The console accepts commands.</para>
/// <para>The commands are entered into the console as a string.</para>
/// <para>A command is a collection of words (denoted by a separation character).</para>
/// <para>The first word of the input is the command.</para>
/// <para>Subsequent words are treated as parameters to that command.</para>
/// </summary>
public class CommandLine
{
	/// <summary>
	/// Returns true when it handled the words; command[0] is the command word and the rest are its
	/// parameters.
	/// </summary>
	public delegate bool CommandHandler(string[] command);

	/// <summary>
	/// Adding a handler already in the invocation list does nothing; a new handler schedules a help
	/// rebuild, as does removal unless the CDaemon has been destroyed.
	/// </summary>
	public static event CommandHandler commandHandler
	{
		add
		{
			if (_commandHandler == null || !_commandHandler.GetInvocationList().Contains(value))
			{
				_commandHandler += value;
				CDaemon<CDaemon>.Instance.StartCoroutine(RefreshHelp());
			}
		}
		remove
		{
			_commandHandler -= value;
			if (!CDaemon<CDaemon>.destroyed)
			{
				CDaemon<CDaemon>.Instance.StartCoroutine(RefreshHelp());
			}
		}
	}
	private static event CommandHandler _commandHandler;

	/// <summary>
	/// Listeners get every Unity log message before the console formats it, even while logSilence
	/// is on; adding one also runs Initialize so the Application hook exists.
	/// </summary>
	public static event Application.LogCallback logHandler
	{
		add
		{
			if (_logHandler == null || !_logHandler.GetInvocationList().Contains(value))
			{
				_logHandler += value;
			}
			Initialize();
		}
		remove
		{
			_logHandler -= value;
		}
	}
	private static event Application.LogCallback _logHandler;

	/// <summary>
	/// Adds a namespace that _GetType tries as a prefix after its fixed assembly list, and drops
	/// the cached type name list.
	/// </summary>
	public static void UseName(string name)
	{
		usingNames.Add(name);
		if (allTypeNames != null)
		{
			allTypeNames.Clear();
		}
		allTypeNames = null;
	}

	/// <summary>
	/// Receives a label and the current value text each frame for watched paths; while it is null,
	/// a -w command evaluates once and logs instead.
	/// </summary>
	public static System.Action<string, string> watchHandler;

	private static HashSet<string> usingNames = new HashSet<string>() { "UnityEngine", "UnityEditor" };
	public static string log { get { return logStringBuilder.ToString(); } }
	public static bool catchException = true;
	public static float globalTimeScale { get { return _globalTimeScale; } private set { _globalTimeScale = value; } }

	/// <summary>
	/// Once appending makes the buffer reach this many characters, it is cleared and keeps only the
	/// newest message.
	/// </summary>
	private static int maxLogStringLength = 16000;
	private static StringBuilder logStringBuilder = new StringBuilder();

	private static float _globalTimeScale = 1F;
	/// <summary>
	/// Captured when the class is first initialized, so _GlobalTimeScale always scales from these
	/// values rather than from already scaled ones.
	/// </summary>
	private static float orgFixedDeltaTime = Time.fixedDeltaTime;
	private static float orgmaximumDeltaTime = Time.maximumDeltaTime;

	private static BindingFlags _bindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
	/// <summary>
	/// Member lookup flags for _Reflect; turning on nonPublic adds non-public members.
	/// </summary>
	private static BindingFlags bindingFlags { get { return nonPublic ? _bindingFlags | BindingFlags.NonPublic : _bindingFlags; } }

	private static string[] systemTypes = { "Boolean", "Byte", "Char", "DateTime", "DateTimeOffset", "Decimal", "Double", "Single", "Int16", "Int32", "Int64", "Object", "Type", "SByte", "String", "TimeSpan", "UInt16", "UInt32", "UInt64" };

	private static bool initialized = false;
	public static bool logSilence = false;
	public static bool nonPublic = false;
	public static object target = null;

	/// <summary>
	/// Indent used in help, usage and dump output; in play mode it is rich text for the UI, and
	/// outside play mode Initialize replaces it with a tab.
	/// </summary>
	private static string tabulator = "<color=#00000000>____</color>";

	/// <summary>
	/// Maps the joined alias key, e.g. "help | h | ?", to its description; commandDictionary maps
	/// each single alias to the same text, and availableCommands lists the aliases.
	/// </summary>
	private static Dictionary<string, string> helpDictionary = new Dictionary<string, string>();
	private static Dictionary<string, string> commandDictionary = new Dictionary<string, string>();
	private static List<string> availableCommands = new List<string>();

	/// <summary>
	/// Found by type name in Initialize; stays null when no VirtualMouse type exists, and
	/// ReapplyVirtualMouse then does nothing.
	/// </summary>
	private static MethodInfo virtualMouseReapplyMethod;

	/// <summary>
	/// Found by type name in Initialize; stays null when no Logging type exists, and Execute then
	/// skips toggling it.
	/// </summary>
	private static FieldInfo forceLogField;
	private static List<Type> allTypes = null;
	private static List<string> allTypeNames = null;

	private static System.Action<object> indexerSetter;

	public static void Initialize()
	{
		// Runs once; both Execute and logHandler additions call it.
		if (initialized)
		{
			return;
		}

		Application.logMessageReceived += LogHandler;
		// Registering the default handler also schedules the first help rebuild.
		commandHandler += DefaultCommandHandler;

		CDaemon<CommandLineUI>.Create();

		virtualMouseReapplyMethod = Type.GetType("VirtualMouse") != null ? Type.GetType("VirtualMouse").GetMethod("Reapply") : null;

		forceLogField = Type.GetType("Logging") == null ? null : Type.GetType("Logging").GetField("forceLog", BindingFlags.NonPublic | BindingFlags.Static);

		tabulator = Application.isPlaying ? tabulator : "\t";

		initialized = true;
	}

	private static void LogHandler(string logString, string stackTrace, LogType logType)
	{
		// Listeners are invoked before the silence check, so they still see messages the buffer
		// skips.
		_logHandler?.Invoke(logString, stackTrace, logType);

		if (logSilence)
		{
			return;
		}

		// Log is white, Warning yellow, and every other type red, followed by its stack trace in
		// italics.
		string color = logType == LogType.Log ? "white" : logType == LogType.Warning ? "yellow" : "red";
		stackTrace = logType == LogType.Log ? string.Empty : string.Format("\n<i>{0}</i>", stackTrace);
		logString = string.Format("<color={0}>{1}{2}</color>", color, logString, stackTrace);

		// Example: with 15,990 characters buffered, appending a 40-character line passes 16,000,
		// so the buffer is emptied and holds just that line.
		if (logStringBuilder.AppendLine(logString).Length >= maxLogStringLength)
		{
			logStringBuilder.Length = 0;
			logStringBuilder.AppendLine(logString);
		}
	}

    private static bool DefaultCommandHandler(string[] command)
    {
        // Execute answers "?" itself, so this branch serves the help rebuild; each Help call
        // records one entry, and the optional commands appear only when their types exist.
        if (command[0] == "?")
        {
            Help("help | h | ?", "List all available commands.");
            Help("sendmessage", "Find the GameObject by name and call SendMessage for it.");
            Help("nonpublic | np", "Enable or disable BindingFlags.NonPublic for code reflection.");
            Help("exception | ex", "Enable or disable catchException for CommandLine.");

            Help("call | c", "Call script by reflection.");
            Help("dump | eval | d | e", "Dump script by reflection.");
            if (Type.GetType("Inspector") != null)
            {
                Help("inspector | ins", "Switch Inspector on or off.");
            }
            if (Type.GetType("MemoryProfiler") != null)
            {
                Help("memory | mem", "Switch MemoryProfiler on or off.");
            }
            if (Type.GetType("VirtualMouse") != null)
            {
                Help("virtualmouse | vm", "Switch virtural mouse on or off.");
            }

            Help("goto | loadscene", "Load scene by index or name.");
            Help("reload", "Reload current scene.");
            Help("reset | restart", "Load the first scene (as well as \"goto 0\").");
            Help("showhide", "Show or hide the specific layer for the main camera.");
            Help("timescale | ts", "Modify the global time scale.");
            Help("clear | cls", "Clear the command line screen.");
            Help("exit | quit", "Quit the game.");

            return true;
        }

        switch (command[0].ToLower())
        {
            case "sendmessage":
            case "sendmsg":
                if (command.Length >= 3)
                {
                    var go = GameObject.Find(command[1]);
                    if (go != null)
                    {
                        // The remaining words are passed as one lazily evaluated
                        // IEnumerable<string> argument, not as separate values; with no words left
                        // it is empty.
                        go.SendMessage(command[2], command.Skip(3));
                    }
                    else
                    {
                        Log(string.Format("GameObjectName \"{0}\" not found", command[1]));
                    }
                }
                else
                {
                    Log("Usage: {sendmessage | sendmsg} <gameObjectName> <methodName> [value [...]]");
                }
                return true;
            case "nonpublic":
            case "np":
                // Toggles first, then logs the new state; e.g. "np" with nonPublic false turns it
                // on and logs "NonPublic On".
                Log(string.Format("NonPublic {0}", (nonPublic = !nonPublic) ? "On" : "Off"));
                return true;
            case "exception":
            case "ex":
                Log(string.Format("Catch Exception {0}", (catchException = !catchException) ? "On" : "Off"));
                return true;
            case "call":
            case "c":
            case "dump":
            case "d":
            case "eval":
            case "e":
                string method = command[0].ToLower();
                // dump, eval, d and e list members; call and c evaluate, set or invoke.
                bool dump = new[] { "dump", "eval", "d", "e" }.Contains(method);
                if (command.Length >= 2)
                {
                    // "-w" as the first parameter selects watch mode and is dropped, e.g. "d -w
                    // Time.time" becomes ["d", "Time.time"].
                    if (command[1] == "-w")
                    {
                        _Reflect(command.Where((_command, index) => index != 1).ToArray(), dump, true);
                    }
                    else
                    {
                        _Reflect(command, dump);
                    }
                }
                else
                {
                    if (dump)
                    {
                        Log(new StringBuilder()
                            .AppendLine("Usage: {dump | eval | watch | d | e | w} <class.member>[....]")
                            .AppendLine("For example:")
                            .AppendLine("\tdump Application")
                            .AppendLine("\tdump SystemInfo")
                            .AppendLine("\tdump Network")
                            .AppendLine("\tdump Network.player")
                            .AppendLine("\tdump Network.player.ipAddress")
                            .Replace("\t", tabulator));
                    }
                    else
                    {
                        Log(new StringBuilder()
                            .AppendLine("Usage: {call | c | watch | w} <class.member>[....][(<methodParamType>[,...])] [<param> [...]]")
                            .AppendLine("For example:")
                            .AppendLine("\tcall Application.OpenURL http://www.google.com")
                            .AppendLine("\tcall Mathf.Max(float,float) 61 6.9")
                            .AppendLine("\tcall Mathf.Max(float[]) {6,1,6,9}")
                            .AppendLine("\tcall Network.player.guid")
                            .AppendLine("\tcall Screen.width")
                            .AppendLine("\tcall Time.timeScale 0.2")
                            .Replace("\t", tabulator));
                    }
                }
                return true;
            case "inspector":
            case "ins":
                // Any failure, such as the type or its Switch method being absent, returns false,
                // so Execute reports the command as not found.
                try
                {
                    Type.GetType("Inspector").GetMethod("Switch").Invoke(null, null);
                }
                catch
                {
                    return false;
                }
                return true;
            case "memory":
            case "mem":
                try
                {
                    Type.GetType("MemoryProfiler").GetMethod("Switch").Invoke(null, null);
                }
                catch
                {
                    return false;
                }
                return true;
            case "virtualmouse":
            case "vm":
                try
                {
                    Type.GetType("VirtualMouse").GetMethod("Switch").Invoke(null, null);
                }
                catch
                {
                    return false;
                }
                return true;
            case "loadscene":
            case "goto":
                if (command.Length == 2)
                {
                    int argLevelIndex = 0;
                    // A number is tried first as a build index, then the word as a scene name;
                    // e.g. "goto 2" loads index 2 if it can be loaded, else looks for a scene
                    // named "2".
                    if (int.TryParse(command[1], out argLevelIndex) && Application.CanStreamedLevelBeLoaded(argLevelIndex))
                    {
                        Log(string.Format("Trying to load the scene with level index {0}...", argLevelIndex));
                        UnityEngine.SceneManagement.SceneManager.LoadScene(argLevelIndex);
                    }
                    else if (Application.CanStreamedLevelBeLoaded(command[1]))
                    {
                        Log(string.Format("Trying to load the scene \"{0}\"...", command[1]));
                        UnityEngine.SceneManagement.SceneManager.LoadScene(command[1]);
                    }
                    else
                    {
                        Log(string.Format("There is no scene named \"{0}\".", command[1]));
                    }
                }
                else
                {
                    StringBuilder helpMessage = new StringBuilder("Usage: {loadScene | goto} <levelIndex | sceneName>");
                    // The scene list comes from a static scenes property of a ConstData type when
                    // one exists; any failure leaves only the usage line.
                    try
                    {
                        IList scenes = Type.GetType("ConstData").GetProperty("scenes").GetValue(null) as IList;
                        helpMessage.AppendLine("\nAvailable scenes:");
                        foreach (var scene in scenes)
                        {
                            helpMessage.AppendFormat("{0}{1} : {2}\n", tabulator, scenes.IndexOf(scene), scene);
                        }

                    }
                    catch
                    {
                        ;
                    }
                    Log(helpMessage);
                }
                return true;
            case "reload":
                UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
                Log("Reload");
                return true;
            case "restart":
            case "reset":
                UnityEngine.SceneManagement.SceneManager.LoadScene(0);
                Log("Restart");
                return true;
            case "showhide":
                if (command.Length == 2)
                {
                    if (Camera.main)
                    {
                        if (LayerMask.NameToLayer(command[1]) != -1)
                        {
                            // XOR flips only that layer's bit, so the same command toggles back;
                            // e.g. layer 8 gives bit 256, and the mask is read back to log Show or
                            // Hide.
                            int layerBit = 1 << LayerMask.NameToLayer(command[1]);
                            Camera.main.cullingMask ^= layerBit;
                            Log(string.Format("{0} \"{1}\" layer", ((Camera.main.cullingMask & layerBit) != 0 ? "Show" : "Hide"), command[1]));
                        }
                        else
                        {
                            Log(string.Format("There is no layer named \"{0}\"", command[1]));
                        }
                    }
                    else
                    {
                        Log("Main camera not found");
                    }
                }
                else
                {
                    Log("Usage: showHide <layerName>");
                }
                return true;
            case "timescale":
            case "ts":
                if (command.Length > 1)
                {
                    // Convert.ToSingle uses the current culture; a word that does not parse
                    // throws, and Execute reports it.
                    GlobalTimeScale(Convert.ToSingle(command[1]));
                }
                // Logged two frames later because GlobalTimeScale applies the new value one frame
                // after it is called.
                CDaemon.CallAfterFrames(2, () => Log(string.Format("globalTimeScale = {0}", globalTimeScale)));
                return true;
            case "clear":
            case "cls":
                logStringBuilder.Length = 0;
                return true;
            case "quit":
            case "exit":
                Application.Quit();
                return true;
            default:
                return false;
        }
    }

    // Usage: Help @"call | c | watch | w", @"Call script by reflection.";
	public static void Help(string commands, string description)
	{
		// Frame 0 is Help and frame 1 the handler calling it, so frame 2 is whoever invoked the
		// handler; entries are kept only when that is CommandLine code such as _RefreshHelp.
		MethodBase method = new System.Diagnostics.StackTrace().GetFrame(2).GetMethod();

		if (method.DeclaringType == typeof(CommandLine) && !string.IsNullOrEmpty(commands) && !string.IsNullOrEmpty(description))
		{
			// Aliases may be separated by |, /, comma, semicolon or space and are lowercased; e.g.
			// "Help | H" yields the key "help | h" and two commandDictionary entries.
			string[] next = commands.Split(new char[] { '|', '/', ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList().Select(x => x.ToLower()).ToArray();
			helpDictionary[string.Join(" | ", next)] = description;
			foreach (var n in next)
			{
				commandDictionary[n] = description;
			}
			availableCommands.AddRange(next);
		}
	}

	/// <summary>
	/// Set while a rebuild is pending, so further requests in that frame end at once and only one
	/// rebuild runs.
	/// </summary>
	private static bool refreshingHelp = false;
	private static IEnumerator RefreshHelp()
	{
		if (refreshingHelp)
		{
			yield break;
		}
		refreshingHelp = true;

		// Waiting one frame lets every handler added or removed in the same frame be included.
		yield return null;

		helpDictionary.Clear();
		commandDictionary.Clear();
		availableCommands.Clear();

		_RefreshHelp();

		// Several handlers may register the same alias; the list is deduplicated and sorted.
		availableCommands = availableCommands.Distinct().OrderBy(x => x).ToList();

		refreshingHelp = false;
	}

	private static void _RefreshHelp()
	{
		if (_commandHandler != null)
		{
			// Sends "?" to every handler in the multicast delegate; a handler that answers "?"
			// calls Help for its own commands.
			_commandHandler(new string[] { "?" });
		}
	}

	private static readonly List<string> emptyStringList = new List<string>();

	public static List<string> AutoCompleteCommand(string input, ref int pos)
	{
		return emptyStringList;
	}

	/// <summary>
	/// Calls VirtualMouse.Reapply(false) when that method was found in Initialize; otherwise
	/// nothing happens.
	/// </summary>
	public static void ReapplyVirtualMouse()
	{
		if (virtualMouseReapplyMethod != null)
		{
			virtualMouseReapplyMethod.Invoke(null, new object[] { false });
		}
	}

	public static void GlobalTimeScale(float timeScale)
	{
		// Resetting to 1 ends the do-while of a running _GlobalTimeScale at its next check; the
		// new factor, clamped to 0..100, and a fresh loop follow one frame later.
		globalTimeScale = 1F;
		CDaemon.CallAfterOneFrame(() =>
		{
			globalTimeScale = Mathf.Clamp(timeScale, 0F, 100F);
			CDaemon<CDaemon>.Instance.StartCoroutine(_GlobalTimeScale());
		});
	}

	private static IEnumerator _GlobalTimeScale()
	{
		// Time.timeScale starts from 1, so the factor is not applied on top of an earlier scaled
		// value.
		Time.timeScale = 1F;

		float lastTimeScale = -1F;

		do
		{
			// Reapplies only when Time.timeScale differs from what this loop last set; e.g. with a
			// factor of 2 the first pass sets 1×2 = 2, and if game code later sets 0.5, the next
			// pass makes it 1 and scales fixedDeltaTime and maximumDeltaTime by 1.
			if (Time.timeScale != lastTimeScale)
			{
				lastTimeScale = Time.timeScale = Mathf.Clamp(Time.timeScale * globalTimeScale, 0F, 100F);
				Time.fixedDeltaTime = orgFixedDeltaTime * Time.timeScale;
				Time.maximumDeltaTime = orgmaximumDeltaTime * Time.timeScale;
			}

			// Runs once per frame until the factor returns to 1.
			yield return null;
		} while (globalTimeScale != 1F);
	}

	// command[1] is <class.member>[....][(<methodParamType>[,...])] and the words after it are the
	// parameters. The longest leading part that names a type is the class, the rest its members: a
	// method is called, a field or property given parameters is set (call only), and the value is
	// logged, member by member for dump. Watch reports the value to watchHandler every frame.
	private static Type _Reflect(string[] command, bool dump, bool watch = false, bool autoComplete = false)
	{
		string path = command[1];
		string[] paramTypes = null;
		// Text in parentheses lists parameter types, e.g. "Mathf.Max(float,float)" gives
		// paramTypes ["float", "float"] and path "Mathf.Max".
		if (path.Contains("("))
		{
			paramTypes = path.Substring(path.IndexOf('(') + 1).TrimEnd(')').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();
			path = path.Substring(0, path.IndexOf('('));
		}
		string[] names = path.Split('.');
		string[] args = command.Skip(2).ToArray();

		Type type = null;
		int idx = names.Length;
		// Tries ever shorter prefixes, e.g. for "Network.player.ipAddress" first the whole text,
		// then "Network.player", then "Network"; idx ends as the number of words in the type name,
		// so names[idx] is the first member.
		while (idx > 0 && (type = _GetType(string.Join(".", names, 0, idx))) == null)
		{
			--idx;
		}
		if (type == null)
		{
			Log(string.Format("Class \"{0}\" not found", path));
			return null;
		}

		// Built as a closure so watch mode can rerun the whole walk each frame and see live
		// values.
		Func<string> eval = () =>
		{
			object obj = null;
			Type t = type;
			bool isType = true;
			for (int i = idx; i < names.Length; ++i)
			{
				// On a type, only static members are searched; once an object is reached, only
				// instance members are.
				BindingFlags flags = bindingFlags & ~(isType ? BindingFlags.Instance : BindingFlags.Static);
				FieldInfo field = t.GetField(names[i], flags);
				// A field takes precedence over a property of the same name.
				PropertyInfo property = field == null ? t.GetProperty(names[i], flags) : null;
				MethodInfo[] methods = t.GetMethods(flags).Where(m => m.Name == names[i]).ToArray();
				bool last = i == names.Length - 1;
				if (field != null || property != null)
				{
					// Only the last member is assigned, from all parameters joined with spaces;
					// the value is then read back, so the log shows what was stored, e.g. "call
					// Time.timeScale 0.2".
					if (last && !dump && args.Length > 0)
					{
						object value = _Parse(string.Join(" ", args), field != null ? field.FieldType : property.PropertyType);
						if (field != null) field.SetValue(obj, value); else property.SetValue(obj, value, null);
					}
					obj = field != null ? field.GetValue(obj) : property.GetValue(obj, null);
				}
				else if (methods.Length > 0 && last)
				{
					// A method is invoked only as the last word; the first overload wins whose
					// parameter count equals the word count, whose type names match paramTypes
					// case-insensitively when given, and whose words all parse.
					MethodInfo method = null;
					object[] values = null;
					foreach (MethodInfo m in methods)
					{
						ParameterInfo[] ps = m.GetParameters();
						if (ps.Length != args.Length || (paramTypes != null && !ps.Select(p => TypeName(p.ParameterType)).SequenceEqual(paramTypes, StringComparer.OrdinalIgnoreCase)))
						{
							continue;
						}
						try
						{
							values = ps.Select((p, n) => _Parse(args[n], p.ParameterType)).ToArray();
						}
						catch
						{
							// A parse failure moves on to the next overload.
							continue;
						}
						method = m;
						break;
					}
					if (method == null)
					{
						return string.Format("No overload of {0} takes these parameters:\n{1}", path, string.Join("\n", methods.Select(FormatMethod).ToArray()));
					}
					try
					{
						obj = method.Invoke(obj, values);
					}
					catch (TargetInvocationException e)
					{
						// Rethrowing the inner exception lets Execute report the method's own
						// error rather than the reflection wrapper.
						throw e.InnerException;
					}
				}
				else if (t.GetNestedType(names[i], flags) != null)
				{
					// A nested type continues the static walk, so isType stays true.
					t = t.GetNestedType(names[i], flags);
					continue;
				}
				else
				{
					return string.Format("Member \"{0}\" of {1} not found", names[i], TypeName(t));
				}
				isType = false;
				// A null value ends the walk early; the remaining names are not checked and the
				// result prints as null.
				if (obj == null)
				{
					break;
				}
				t = obj.GetType();
			}
			// Call output, and dump of a null, string, collection, primitive or enum value, is a
			// single "path = value" line; a call path that ends at a type prints its type name.
			if (!dump || (!isType && (obj == null || obj is string || obj is IEnumerable || obj.GetType().IsPrimitive || obj.GetType().IsEnum)))
			{
				return string.Format("{0} = {1}", path, isType ? TypeName(t) : Flatten(obj, true));
			}
			// Otherwise dump lists the fields and readable, non-indexed properties of the value,
			// or the static ones of a type.
			StringBuilder sb = new StringBuilder(string.Format("{0} ({1})", path, TypeName(t)));
			BindingFlags memberFlags = bindingFlags & ~(isType ? BindingFlags.Instance : BindingFlags.Static);
			foreach (FieldInfo f in t.GetFields(memberFlags))
			{
				sb.AppendFormat("\n{0}{1} = {2}", tabulator, f.Name, Flatten(f.GetValue(obj), true));
			}
			foreach (PropertyInfo p in t.GetProperties(memberFlags).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
			{
				object value;
				try
				{
					value = p.GetValue(obj, null);
				}
				catch (Exception e)
				{
					// A getter that throws shows its message in place of a value instead of ending
					// the dump.
					value = (e.InnerException ?? e).Message;
				}
				sb.AppendFormat("\n{0}{1} = {2}", tabulator, p.Name, Flatten(value, true));
			}
			return sb.ToString();
		};

		// Watch without a watchHandler falls back to one logged evaluation.
		if (watch && watchHandler != null)
		{
			CDaemon<CDaemon>.Instance.StartCoroutine(_Watch(string.Join(" ", command.Skip(1).ToArray()), eval));
		}
		else
		{
			Log(eval());
		}
		return type;
	}

	/// <summary>
	/// Reports eval each frame under the label (the command text after the command word) until
	/// watchHandler becomes null; exceptions from eval are not caught here.
	/// </summary>
	private static IEnumerator _Watch(string label, Func<string> eval)
	{
		while (watchHandler != null)
		{
			watchHandler(label, eval());
			yield return null;
		}
	}

	// A parameter word as the given type: "null", an array as {a,b,c}, an enum by name, anything
	// else through Convert in the invariant culture.
	private static object _Parse(string text, Type type)
	{
		if (text == "null")
		{
			return null;
		}
		if (type.IsArray)
		{
			// Braces are trimmed and each comma-separated item is parsed as the element type, e.g.
			// "{6,1,6,9}" for float[] gives four floats.
			string[] items = text.Trim('{', '}').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			Array array = Array.CreateInstance(type.GetElementType(), items.Length);
			for (int i = 0; i < items.Length; ++i)
			{
				array.SetValue(_Parse(items[i].Trim(), type.GetElementType()), i);
			}
			return array;
		}
		if (type.IsEnum)
		{
			return Enum.Parse(type, text, true);
		}
		// object and string parameters receive the raw text; others go through Convert, which
		// throws on text that does not parse, letting _Reflect try another overload.
		return type.IsAssignableFrom(typeof(string)) ? text : Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Tries the plain name, then fixed forms in the UnityEngine, UnityEngine.UI, UnityEditor,
	/// Assembly-CSharp-firstpass, Assembly-CSharp-Editor and System assemblies, then each
	/// usingNames namespace as a prefix; the first hit wins, and null means none matched.
	/// </summary>
	private static Type _GetType(string typeName)
	{
		// e.g. "Application" is tried as is, then as "Application,UnityEngine",
		// "Application,UnityEngine.UI", "UnityEngine.Application,UnityEngine", and so on down the
		// chain.
		Type type = Type.GetType(typeName) ??
					Type.GetType(string.Format("{0},UnityEngine", typeName)) ??
					Type.GetType(string.Format("{0},UnityEngine.UI", typeName)) ??
					Type.GetType(string.Format("UnityEngine.{0},UnityEngine", typeName)) ??
					Type.GetType(string.Format("{0},UnityEditor", typeName)) ??
					Type.GetType(string.Format("UnityEditor.{0},UnityEditor", typeName)) ??
					Type.GetType(string.Format("{0},Assembly-CSharp-firstpass", typeName)) ??
					Type.GetType(string.Format("{0},Assembly-CSharp-Editor", typeName)) ??
					Type.GetType(string.Format("{0},System", typeName));
		if (type == null)
		{
			// Namespace prefixes are tried in HashSet order, which is not defined, so a name found
			// under two namespaces may resolve to either.
			foreach (string name in usingNames)
			{
				type =
					Type.GetType(string.Format("{0}.{1}", name, typeName)) ??
					Type.GetType(string.Format("{0}.{1},Assembly-CSharp-firstpass", name, typeName));
				if (type != null)
				{
					break;
				}
			}
		}
		return type;
	}

	/// <summary>
	/// Goes through Debug.Log, so the text also reaches LogHandler and the console buffer; nothing
	/// is logged while logSilence is on.
	/// </summary>
	public static void Log(object msg)
	{
		if (!logSilence)
		{
			Debug.Log(msg.ToString());
		}
	}

	/// <summary>
	/// Renders a value as one line, recursing into collections, with colors only when highlight is
	/// requested and the application is playing; e.g. without highlight a List&lt;int&gt; of 1 and
	/// 2 gives "[1, 2]", and a Dictionary&lt;string,int&gt; gives {"a": 1}.
	/// </summary>
	public static string Flatten(object obj, bool highlight = false)
	{
		highlight = highlight && Application.isPlaying;
		StringBuilder sb = new StringBuilder();
		if (obj == null)
		{
			sb.Append(highlight ? "<color=lime>null</color>" : "null");
		}
		else if (obj is bool)
		{
			sb.AppendFormat(highlight ? "<color=lime>{0}</color>" : "{0}", obj.ToString().ToLower());
		}
		else if (obj is char)
		{
			sb.AppendFormat(highlight ? "<color=orange>\"{0}\"</color>" : "\"{0}\"", obj);
		}
		else if (obj is string)
		{
			sb.AppendFormat(highlight ? "<color=orange>\"{0}\"</color>" : "\"{0}\"", ToLiteral((obj ?? "null").ToString()));
		}
		else if (obj is DictionaryEntry)
		{
			sb.AppendFormat(highlight ? "<color=orange>\"{0}\"</color>: {1}" : "\"{0}\": {1}", ((DictionaryEntry)obj).Key, Flatten(((DictionaryEntry)obj).Value, highlight));
		}
		else if (obj is IEnumerable && !(obj is Transform))
		{
			// Transform was excluded above because it enumerates its children; it prints as a
			// single value instead.
			bool first = true;
			if (obj is IDictionary)
			{
				sb.Append("{");
				foreach (DictionaryEntry o in obj as IDictionary)
				{
					sb.AppendFormat("{0}{1}", first ? string.Empty : ", ", Flatten(o, highlight));
					first = false;
				}
				sb.Append("}");
			}
			else
			{
				sb.Append("[");
				foreach (object o in obj as IEnumerable)
				{
					sb.AppendFormat("{0}{1}", first ? string.Empty : ", ", Flatten(o, highlight));
					first = false;
				}
				sb.Append("]");
			}
		}
		else if (obj.GetType().Namespace == "System")
		{
			// Other System values, such as numbers, print in yellow through their own ToString.
			sb.AppendFormat(highlight ? "<color=yellow>{0}</color>" : "{0}", obj);
		}
		else
		{
			sb.AppendFormat(highlight ? "<color=#ddddddff>{0}</color>" : "{0}", obj);
		}
		return sb.ToString();
	}

	public static string ToLiteral(string source, bool quote = false)
	{
		return source;
	}

	/// <summary>
	/// Strips all leading and trailing double quotes, e.g. "a b" in quotes gives a b.
	/// </summary>
	private static string EvalLiteral(string source)
	{
		return source.Trim('\"');
	}

	/// <summary>
	/// Names types the way parameter lists are written in call commands, so paramTypes can be
	/// compared against it.
	/// </summary>
	private static string TypeName(Type type)
	{
		if (type.IsGenericType)
		{
			// e.g. List<int> gives "System.Collections.Generic.List<int>": FullName is cut at the
			// backtick and each argument is named recursively.
			return string.Format("{0}<{1}>", type.FullName.Split('`')[0], string.Join(", ", type.GetGenericArguments().Select(TypeName).ToArray()));
		}
		// System types without Time in the name become lowercase C# keywords: Int32 gives "int",
		// UInt32 gives "uint", and Single[] gives "float[]"; DateTime stays "System.DateTime".
		if (type.Namespace == "System" && !type.Name.Contains("Time"))
		{
			return new StringBuilder(type.Name.ToLower())
							.Replace("boolean", "bool")
							.Replace("single", "float")
							.Replace("int16", "short")
							.Replace("int32", "int")
							.Replace("int64", "long").ToString();
		}
		return type.ToString();
	}

	/// <summary>
	/// Formats one overload for the "No overload" message, e.g. "public static float Max (float a,
	/// float b)" with colors; any non-public method is labeled private.
	/// </summary>
	private static string FormatMethod(MethodInfo method)
	{
		return string.Format("<color=lime>{0}{1}</color> <color=cyan>{2}</color> {3}{4} ({5})"
								, method.IsPublic ? "public" : "private"
								, method.IsStatic ? " static" : string.Empty
								, TypeName(method.ReturnType)
								, method.Name
								, method.IsGenericMethod ? string.Format("<{0}>", string.Join(", ", method.GetGenericArguments().Select(x => x.ToString()).ToArray())) : string.Empty
								, string.Join(", ", method.GetParameters().Select(p => string.Format("<color=cyan>{0}</color> {1}", TypeName(p.ParameterType), p.Name)).ToArray())
								);
	}

	/// <summary>
	/// Splits text into one command per non-empty line and into words on single spaces; a word
	/// starting with a double quote absorbs the following words until one ends in an unescaped
	/// quote, and EvalLiteral strips the quotes, e.g. c Debug.Log "hello world" gives ["c",
	/// "Debug.Log", "hello world"].
	/// </summary>
	private static List<List<string>> ParseCommand(string commandString)
	{
		List<List<string>> parsedCmd = new List<List<string>>();

		foreach (string line in commandString.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
		{
			List<string> command = new List<string>();
			string[] segments = line.Trim().Split(' ');
			for (int idx = 0; idx < segments.Length; idx++)
			{
				// Repeated spaces give empty pieces, which are skipped between words; inside
				// quotes they are absorbed, so the spacing survives.
				if (segments[idx] == string.Empty)
				{
					continue;
				}

				string segment = segments[idx];
				if (segments[idx].StartsWith("\""))
				{
					StringBuilder sb = new StringBuilder(segments[idx]);
					// A closing quote counts only after an even number of backslashes; for a\"
					// trimming quotes leaves a\ and trimming backslashes leaves a, a difference of
					// 1, so the quote is escaped and absorbing goes on. A lone " word also keeps
					// absorbing.
					while ((sb.Length == 1 || !segments[idx].EndsWith("\"") || ((segments[idx].TrimEnd('\"').Length - segments[idx].TrimEnd('\"').TrimEnd('\\').Length) % 2 == 1)) && ++idx < segments.Length)
					{
						sb.AppendFormat(" {0}", segments[idx]);
					}
					segment = EvalLiteral(sb.ToString());
				}
				command.Add(segment);
			}

			parsedCmd.Add(command);
		}

		return parsedCmd;
	}

	/// <summary>
	/// Returns false when a command was not handled or threw; after an unhandled command, later
	/// lines are not run.
	/// </summary>
	public static bool Execute(string commandString)
	{
		Initialize();

		bool success = true;

		// forceLog is switched on for the whole run and back off afterwards, even when a command
		// throws, because the catch block does not rethrow.
		if (forceLogField != null)
		{
			forceLogField.SetValue(null, true);
		}

		try
		{
			foreach (List<string> command in ParseCommand(commandString))
			{
				string wd = command[0].ToLower();
				if (wd == "help" || wd == "h" || wd == "?")
				{
					StringBuilder sb = new StringBuilder("\n");
					foreach (KeyValuePair<string, string> item in helpDictionary.OrderBy(x => x.Key))
					{
						GUIContent gc = new GUIContent();
						int indent = 0;
						// Adds one more tab per pass until the bold key measures at least 120
						// pixels in GUIStyle.none, so the descriptions line up.
						while (GUIStyle.none.CalcSize(gc).x < 120F)
						{
							gc.text = string.Format("<b>{0} {1}</b>", item.Key, new string('\t', indent));
							++indent;
						}
						sb.AppendLine(string.Format("{0}{1}", gc.text, item.Value));
					}
					Log(sb);
				}
				else
				{
					bool handled = false;
					if (_commandHandler != null)
					{
						// Handlers are tried in registration order, and the first that returns
						// true ends the search.
						foreach (CommandHandler commandHandler in _commandHandler.GetInvocationList())
						{
							if (commandHandler(command.ToArray()))
							{
								handled |= true;
								break;
							}
						}
					}
					if (!handled)
					{
						Log(string.Format("Command \"{0}\" not found\nTry \"<b>help</b>\" to look up available commands", command[0]));
						success = false;
						break;
					}
				}
			}
		}
		catch (Exception e)
		{
			success = false;
			// With catchException false, as Cmd.Call sets it, Debug.LogException receives the full
			// exception and stack trace instead of just the message.
			if (catchException)
			{
				Log(e.Message);
			}
			else
			{
				Debug.LogException(e);
			}
		}

		if (forceLogField != null)
		{
			forceLogField.SetValue(null, false);
		}

		return success;
	}
}
