/*
 * Runs one CommandLine "c" command from Unity's command line. Call takes the words after
 * "-executeMethod Cmd.Call" and passes them to CommandLine.Execute with non-public reflection on
 * and exceptions uncaught. Unless "-logFile" was given, Unity log messages around that call are
 * written to Console, whose output goes to a CmdLog file. The static fields hold the writers that
 * UnregisterLogHandler restores and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;

internal class Cmd
{
	private static bool logHandlerRegistered = false;
	private static TextWriter oldOutput = null;
	private static TextWriter newOutput = null;
	private static FileStream logFileStream = null;

	private static void Call()
	{
		RegisterLogHandler();

		string[] commands = Environment.GetCommandLineArgs();
		int idx = Array.IndexOf(commands, "-executeMethod");
		if (++idx < commands.Length && commands[idx] == "Cmd.Call")
		{
			List<string> wordList = new List<string>();
			double arg;
			// Words are collected while they don't start with "-" or parse as numbers, so "-5"
			// stays an argument; e.g. "Cmd.Call Time.timeScale 0.5 -quit" runs "c Time.timeScale
			// 0.5".
			while (++idx < commands.Length && (!commands[idx].StartsWith("-") || double.TryParse(commands[idx], out arg)))
			{
				wordList.Add(CommandLine.ToLiteral(commands[idx], true));
			}
			CommandLine.nonPublic = true;
			CommandLine.catchException = false;
			CommandLine.Execute("c " + string.Join(" ", wordList.ToArray()));
		}

		UnregisterLogHandler();
	}

	private static void LogMessageHandler(string msg, string stackTrace, LogType type)
	{
		Console.WriteLine(msg);
	}

	private static void RegisterLogHandler()
	{
		if (logHandlerRegistered || Environment.GetCommandLineArgs().Contains("-logFile"))
		{
			return;
		}
		logHandlerRegistered = true;

		Application.logMessageReceived += LogMessageHandler;

		// dataPath ends in "Assets" (6 characters), so the file lands in the folder above it, e.g.
		// "C:/P/Assets" gives "C:/P/CmdLog".
		string logPath = Application.dataPath.Substring(0, Application.dataPath.Length - 6).Replace("\\", "/") + "CmdLog";
		File.WriteAllText(logPath, string.Empty);

		logFileStream = new FileStream(logPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
		oldOutput = Console.Out;
		TextWriter tmp = new StreamWriter(logFileStream, Encoding.ASCII) { AutoFlush = true };
		newOutput = tmp;
		Console.SetOut(tmp);
	}

	private static void UnregisterLogHandler()
	{
		if (!logHandlerRegistered)
		{
			return;
		}

		Console.SetOut(oldOutput);
		newOutput.Close();
		logFileStream.Close();

		Application.logMessageReceived -= LogMessageHandler;

		logHandlerRegistered = false;
	}
}
