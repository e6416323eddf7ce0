using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Local notification manager.
/// There is a cross-platform local notification mechanism, use <code>LocalNotificationManager.Send()</code> to send it.
/// </summary>
public class LocalNotificationManager
{
	/// <summary>
	/// The local notification interface.
	/// </summary>
	private static ILocalNotification implement
	{
		// The first access hooks the console command handler, so console commands work only after
		// a notification call has been made.
		get
		{
			if (_implement == null)
			{
				CommandLine.commandHandler += CommandHandler;
				_implement = new LocalNotificationAndroid();
			}

			return _implement;
		}
	}
	
	/// <summary>
	/// Send the specified local notification. (seconds)
	/// </summary>
	/// <param name="id">The identifier.</param>
	/// <param name="msg">Message.</param>
	/// <param name="seconds">After `seconds`.</param>
	public static void Send(int id, string msg, int seconds)
	{
		Send(id, msg, System.DateTime.Now.AddSeconds(seconds));
	}

	/// <summary>
	/// Send the specified local notification. (date time)
	/// </summary>
	/// <param name="id">The identifier.</param>
	/// <param name="msg">Message.</param>
	/// <param name="dateTime">At this exact time.</param>
	public static void Send(int id, string msg, DateTime dateTime)
	{
		// Any pending notification with the same id is cancelled first, so sending again replaces
		// it.
		Cancel(id);
		Debug.Log(string.Format("LocalNotificationManager.Send({0}, \"{1}\", {2})", id, msg, dateTime));
		implement.DoSend(id, msg, dateTime);
	}

	/// <summary>
	/// Cancel the specified local notification.
	/// </summary>
	/// <param name="id">The identifier.</param>
	public static void Cancel(int id)
	{
		Debug.Log(string.Format("LocalNotificationManager.Cancel({0})", id));
		implement.DoCancel(id);
	}
	
	/// <summary>
	/// Cancel all local notifications.
	/// </summary>
	public static void CancelAll()
	{
		Debug.Log("LocalNotificationManager.CancelAll()");
		implement.DoCancelAll();
	}
	
	/// <summary>
	/// Dump all local notifications.
	/// </summary>
	public static string Dump()
	{
		Debug.Log("LocalNotificationManager.Dump()");
		return implement.DoDump();
	}
	
	/// <summary>
	/// Commands the handler, which can be handled by debug console.
	/// </summary>
	/// <returns><c>true</c>, if handler was commanded, <c>false</c> otherwise.</returns>
	/// <param name="cmd">Command.</param>
	private static bool CommandHandler(string[] cmd)
	{
		// Accepts "notification" or "nt" in any case and returns true for every subcommand so no
		// other handler sees it.
		if(cmd[0].ToLower() == "notification" || cmd[0].ToLower() == "nt")
		{
			string usage = @"Usage: notification {add <id> <msg> <seconds> | addui <id> <uiContentId> <seconds> | del <id> | delall | dump}";
		
			if(cmd.Length >= 2)
			{
				if(cmd[1].ToLower() == "add")
				{
					if(cmd.Length == 5)
					{
						try
						{
							int id = Convert.ToInt32(cmd[2]);
							string msg = cmd[3];
							int seconds = Convert.ToInt32(cmd[4]);

							Send(id, msg, seconds);
						}
						catch(Exception e)
						{
							Debug.Log(e.Message);
						}
					}
					else
					{
						Debug.Log("Usage: notification add <id> <msg> <seconds>");
					}
				}
				else if(cmd[1].ToLower() == "addui")
				{
					if(cmd.Length == 5)
					{
						try
						{
							int id = Convert.ToInt32(cmd[2]);
							int uiContentId = Convert.ToInt32(cmd[3]);
							string msg = CommonData.UIContent(uiContentId);
							int seconds = Convert.ToInt32(cmd[4]);

							Send(id, msg, seconds);
						}
						catch(Exception e)
						{
							Debug.Log(e.Message);
						}
					}
					else
					{
						Debug.Log("Usage: notification addui <id> <uiContentId> <seconds>");
					}
				}
				else if(cmd[1].ToLower() == "del")
				{
					if(cmd.Length == 3)
					{
						// This conversion is outside a try, so a non-numeric id throws out of the
						// handler.
						int id = Convert.ToInt32(cmd[2]);
						
						Cancel(id);
					}
					else
					{
						Debug.Log("Usage: notification del <id>");
					}
				}
				else if(cmd[1].ToLower() == "delall")
				{
					CancelAll();
				}
				else if(cmd[1].ToLower() == "dump")
				{
					Debug.Log(Dump());
				}
				else
				{
					Debug.Log(usage);
				}
			}
			else
			{
				Debug.Log(usage);
			}

			return true;
		}

		return false;
	}
	
	private static ILocalNotification _implement;
}

/// <summary>
/// An NO-OP implement.
/// If the platform wouldn't support local notification mechanism, use this.
/// </summary>
public class LocalNotificationNone : ILocalNotification
{
	/// <summary>
	/// Sends the specified local notification.
	/// </summary>
	/// <param name="id">The identifier.</param>
	/// <param name="msg">Message.</param>
	/// <param name="dateTime">At this exact time.</param>
	public void DoSend(int id, string msg, System.DateTime dateTime)
	{
		Debug.Log("It is not supported to send a loacal notification in this platform");
	}

	/// <summary>
	/// Cancel the specified local notification.
	/// </summary>
	/// <param name="id">The identifier.</param>
	public void DoCancel(int id)
	{
		Debug.Log("It is not supported to cancel a loacal notification in this platform");
	}
	
	/// <summary>
	/// Cancel all local notifications.
	/// </summary>
	public void DoCancelAll()
	{
		Debug.Log("It is not supported to cancel all loacal notifications in this platform");
	}

	/// <summary>
	/// Dump all local notifications.
	/// </summary>
	public string DoDump()
	{
		return "It is not supported to dump loacal notifications in this platform";
	}
}

/// <summary>
/// An implementation used in Android platform.
/// </summary>
public class LocalNotificationAndroid : ILocalNotification
{
	public LocalNotificationAndroid()
	{
	}
	
	/// <summary>
	/// Sends the specified local notification.
	/// </summary>
	/// <param name="id">The identifier.</param>
	/// <param name="msg">Message.</param>
	/// <param name="dateTime">At this exact time.</param>
	public void DoSend(int id, string msg, System.DateTime dateTime)
	{
		AndroidJavaObject pNotification = new AndroidJavaObject(className);
		pNotification.Call("SetText", msg);
		// Converts the target time to whole seconds from now; a past time gives zero or a negative
		// delay.
		pNotification.Call("SetTimer", (int)(dateTime - System.DateTime.Now).TotalSeconds);
		pNotification.Call("Send", id);
	}

	/// <summary>
	/// Cancel the specified local notification.
	/// </summary>
	/// <param name="id">The identifier.</param>
	public void DoCancel(int id)
	{
		AndroidJavaObject pNotification = new AndroidJavaObject(className);
		pNotification.Call("Cancel", id);
	}
	
	/// <summary>
	/// Use this to cancel all local notifications.
	/// </summary>
	public void DoCancelAll()
	{
		Debug.Log("No implement to cancel all loacal notifications in Android");
	}
	
	/// <summary>
	/// Dump all local notifications.
	/// </summary>
	public string DoDump()
	{
		return "No implement to dump loacal notifications in Android";
	}

	private static string className = "com.QualeZa.UnityPlugin.LocalPushNotification.Sender";
}
