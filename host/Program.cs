// The start: does the engine's part for the game on the engine stand-in (builds each scene's objects, runs
// frames at a fixed step) and plays a player's script, one command a line, from a file or standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string script = "-";
		string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".glib", "PlayerPrefs.json");
		string scene = "LogoPage";
		bool fresh = false;
		string execute = null;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--fresh": fresh = true; break;
				case "--android": EngineHost.Platform = RuntimePlatform.Android; break;
				case "--prefs": prefs = args[++i]; break;
				case "--scene": scene = args[++i]; break;
				case "--gamepad": Input.Host_Gamepad = args[++i]; break;
				case "-executeMethod": execute = args[++i]; while (i + 1 < args.Length && !args[i + 1].StartsWith("--")) i++; break;
				default: script = args[i]; break;
			}
		}

		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(prefs)));
		if (fresh && File.Exists(prefs))
			File.Delete(prefs);

		GameServerStandIn.GameServer server = Start(prefs);
		TextReader input = script == "-" ? Console.In : new StreamReader(script);
		Application.LoadLevel(scene);
		EngineHost.Frame();
		// -executeMethod Class.Method [words]: the static method runs after the first frame, as in the editor's batch mode.
		if (execute != null)
		{
			Directory.CreateDirectory(EngineHost.DataPath);
			int dot = execute.LastIndexOf('.');
			Type.GetType(execute.Substring(0, dot) + ", GLib").GetMethod(execute.Substring(dot + 1), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
		}
		try
		{
			Play(input);
		}
		finally
		{
			PlayerPrefs.Save();
			server.Stop();
		}
		return 0;
	}

	// Points the engine at the game's Resources and the PlayerPrefs file, starts the game-server stand-in
	// on this machine and gives the game its address.
	public static GameServerStandIn.GameServer Server;

	public static GameServerStandIn.GameServer Start(string prefs)
	{
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		EngineHost.DataPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(prefs)), "data");
		EngineHost.PrefsPath = prefs;
		EngineHost.SceneBuilder = Scenes.Build;
		EngineHost.PrefabProvider = Scenes.Prefab;
		// The build's scene list (ConstData's, LogoPage first) gives the build indices; the host's other scenes follow.
		ConstData.Load();
		EngineHost.SceneNames = ConstData.scenes.Union(Scenes.Names).ToList();
		if (Server == null)
		{
			Server = new GameServerStandIn.GameServer();
			K1DBRequest.ServerURL = Server.Start(0);
		}
		return Server;
	}

	public static void Play(TextReader input)
	{
		string line;
		while (!EngineHost.Quit && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			string cmd = line.Split(' ')[0].ToLower();
			string arg = line.Substring(cmd.Length).Trim();
			switch (cmd)
			{
				case "wait": Frames(int.Parse(arg)); break;
				case "click": Click(arg); break;
				case "drag": Drag(arg); break;
				case "key": Key(arg); break;
				case "axis": Input.Host_SetAxis(arg.Substring(1, arg.LastIndexOf('"') - 1), float.Parse(arg.Substring(arg.LastIndexOf('"') + 1))); Frames(1); break;
				case "type": Input.Host_Type(arg); Frames(1); break;
				case "console": CommandLine.Execute(arg); Frames(1); break;
				case "scene": CommonData.LoadScene(arg); Frames(2); break;
				case "dump": Dump(); break;
				case "server": ServerSet(arg); break;
				case "quit": Application.Quit(); return;
				default: Console.WriteLine("unknown command: " + cmd); break;
			}
		}
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !EngineHost.Quit; i++)
			EngineHost.Frame();
	}

	// click X Y (GUI coordinates, origin top-left) or click "TEXT" (the button or texture drawn with it).
	public static bool Click(string arg)
	{
		Vector2 at;
		if (arg.StartsWith("\""))
		{
			Vector2? found = GUI.Host_FindDrawn(arg.Trim('"'));
			if (found == null)
			{
				Console.WriteLine("nothing drawn as " + arg);
				return false;
			}
			at = found.Value;
		}
		else
		{
			string[] xy = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			at = new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
		}
		Input.Host_SetMouse(at.x, Screen.height - at.y);
		Input.Host_SetButton(0, true);
		Frames(1);
		Input.Host_SetButton(0, false);
		Frames(2);
		return true;
	}

	// drag X1 Y1 X2 Y2 [FRAMES] (GUI coordinates): presses at the first point, moves to the second over the frames
	// (10 unless given), releases there.
	static void Drag(string arg)
	{
		float[] v = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
		int frames = v.Length > 4 ? (int)v[4] : 10;
		Input.Host_SetMouse(v[0], Screen.height - v[1]);
		Input.Host_SetButton(0, true);
		for (int i = 1; i <= frames; i++)
		{
			Frames(1);
			Input.Host_SetMouse(v[0] + (v[2] - v[0]) * i / frames, Screen.height - (v[1] + (v[3] - v[1]) * i / frames));
		}
		Frames(1);
		Input.Host_SetButton(0, false);
		Frames(2);
	}

	// server FIELD JSON: sets one of the game-server stand-in's public fields (players, bulletins, bonus actions, ...):
	// a list is replaced, a dictionary gets the entries given.
	static void ServerSet(string arg)
	{
		string name = arg.Split(' ')[0];
		FieldInfo f = typeof(GameServerStandIn.GameServer).GetField(name);
		object value = JsonSerializer.Deserialize(arg.Substring(name.Length), f.FieldType, new JsonSerializerOptions { IncludeFields = true });
		lock (Server)
		{
			if (!f.IsInitOnly)
				f.SetValue(Server, value);
			else if (value is IDictionary)
			{
				IDictionary to = (IDictionary)f.GetValue(Server);
				foreach (DictionaryEntry e in (IDictionary)value)
					to[e.Key] = e.Value;
			}
			else
			{
				IList to = (IList)f.GetValue(Server);
				to.Clear();
				foreach (object o in (IList)value)
					to.Add(o);
			}
		}
	}

	static void Key(string name)
	{
		KeyCode key;
		if (!Enum.TryParse(name, true, out key))
		{
			Console.WriteLine("no key " + name);
			return;
		}
		Input.Host_SetKey(key, true);
		Frames(1);
		Input.Host_SetKey(key, false);
		Frames(1);
	}

	// What the last frame drew: labels, buttons and textures with their rects, then the shown GUITextures.
	public static void Dump()
	{
		Console.WriteLine("[Dump] scene " + Application.loadedLevelName + ", frame " + Time.frameCount);
		foreach (GUI.Host_DrawItem item in GUI.Host_Drawn)
			Console.WriteLine("  " + item);
		foreach (GUITexture t in UnityEngine.Object.FindObjectsOfType<GUITexture>())
			if (t.enabled && t.gameObject.activeInHierarchy && t.texture != null)
				Console.WriteLine("  GUITexture '" + t.name + "' [" + t.texture.name + "] " + t.pixelInset);
	}
}
