/*
 * Registers the device for server push messages on Android and reports the result to a
 * notification server. Register asks a Java plugin for a registration ID and names this GameObject
 * and OnReceiveRegistrationID as the callback. The callback stores the ID and starts Upload, which
 * posts app and device details with the ID to the current host. Awake adds a debug console command
 * that can trigger registration and change the sender ID or host at run time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class RemoteNotification : CDaemon<RemoteNotification>
{
	// The registration servers are settings, pointed at this machine.
	public static string gcmServer = "http://127.0.0.1/android/register.php";
	public static string gcmTestServer = "http://127.0.0.1:8080/android/register.php";
	private const string SERVER_NOTIFICATION_REGISTRATION_CLASS_NAME = "com.QualeZa.UnityPlugin.ServerPushNotification.ISGCMRegistration";

	private string APPLICATION_SENDER_ID 			= "YOUR_GCM_SENDER_ID";
	private string NOTI_SERVER_HOST					= gcmServer;
	private string m_appid							= "k1";
	private string m_Regid							= string.Empty;
	private string apns_server_host					= "127.0.0.1";

	private void Awake()
	{
		// The handler returns true whenever the first word is push, whatever the subcommand, and
		// false otherwise.
		CommandLine.commandHandler += delegate (string[] cmd)
		{
			if(cmd[0].ToLower() == "push")
			{
				string usage = @"Usage: push {reg | sender [senderId] | host [URL]}";

				if(cmd.Length >= 2)
				{
					if(cmd[1].ToLower() == "reg")
					{
						Register();
					}
					else if(cmd[1].ToLower() == "sender")
					{
						if (Application.platform == RuntimePlatform.IPhonePlayer)
						{
							Debug.Log (string.Format("Sender Id only for Android(GCM)"));
						}
						else if(cmd.Length > 2)
						{
							Debug.Log(string.Format("senderId = \"{0}\"", APPLICATION_SENDER_ID = cmd[2]));
						}
						else
						{
							Debug.Log(string.Format("senderId = \"{0}\"", APPLICATION_SENDER_ID));
						}
					}
					else if(cmd[1].ToLower() == "host")
					{
						// On iPhone the host subcommand edits the separate push host field instead
						// of the registration server.
						if (cmd.Length > 2 && Application.platform == RuntimePlatform.IPhonePlayer)
						{
							Debug.Log(string.Format("host = \"{0}\"", apns_server_host = cmd[2]));
						}
						else if(cmd.Length > 2)
						{
							Debug.Log(string.Format("host = \"{0}\"", NOTI_SERVER_HOST = cmd[2]));
						}
						else
						{
							Debug.Log(string.Format("host = \"{0}\"", Application.platform == RuntimePlatform.IPhonePlayer ? apns_server_host : NOTI_SERVER_HOST));
						}
					}
					else if(cmd[1].ToLower() == "test" && Application.platform != RuntimePlatform.IPhonePlayer)
					{
						// Picks the test server only when the host equals the normal server; any
						// other host, including one set through host, goes back to the normal
						// server.
						Debug.Log(string.Format("host = \"{0}\"", NOTI_SERVER_HOST = (NOTI_SERVER_HOST == gcmServer ? gcmTestServer : gcmServer)));
						Debug.Log(string.Format("test host {0}", NOTI_SERVER_HOST == gcmServer ? "off" : "on"));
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
		};
	}

	public void Register()
	{
		Debug.Log("RemoteNotification.Register()");
		
		// Other platforms only log the call.
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject regid = new AndroidJavaObject(SERVER_NOTIFICATION_REGISTRATION_CLASS_NAME);
			// The plugin replies by GameObject name and method name, so these strings must match
			// this object and OnReceiveRegistrationID.
			regid.Set("sUnityCallBackObjectName", gameObject.name);
			regid.Set("sFnOnFinishRegName", "OnReceiveRegistrationID");
			Debug.Log("Send Registration");
			
			regid.Call("Registar", APPLICATION_SENDER_ID);

		}
	}
	
	private IEnumerator Upload()
	{
		WWWForm form = new WWWForm();
		form.AddField("task", "register");
		form.AddField("appid", m_appid);
		
		string appname = string.Empty;
		// Reads the package name through the Unity player activity, so Upload depends on the
		// Android Java layer.
		using(AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			appname = jo.Call<string>("getPackageName");
		}
		form.AddField("appname", appname);

		form.AddField("appversion", ServerInterface.Version());
		form.AddField("regid", m_Regid);
		
		form.AddField("deviceuid", SystemInfo.deviceUniqueIdentifier);
		form.AddField("devicename", SystemInfo.deviceName);
		form.AddField("deviceversion", SystemInfo.operatingSystem);
		form.AddField("language", ServerInterface.GetLanguage());

		form.AddField("pushalert", "1");
		
		WWW web = new WWW(NOTI_SERVER_HOST, form);

		// Polls every 2 seconds rather than each frame, so the result log can lag the request by
		// up to 2 seconds.
		while(!web.isDone)
		{
			yield return new WaitForSeconds(2f);
		}
		
		string msg = string.IsNullOrEmpty(web.error) ? "RemoteNotification Send Register Success : " + web.text : "RemoteNotification Send Register Error :" + web.error;
		Debug.Log(msg);
	}
	
	private void OnReceiveRegistrationID(string sRegistrationID)
	{
		Debug.Log ("Receive Registration ID: " + sRegistrationID);
		m_Regid = sRegistrationID;
		// Starting the coroutine by name only works while the method is still called Upload.
		StartCoroutine("Upload");
	}
	
	public static string BuildQueryString(Dictionary<string, object> data)
	{
		if(data.Count == 0) return string.Empty;
		
		StringBuilder builder = new StringBuilder();
		int i = 0;
		string sValue;
		foreach(KeyValuePair<string, object> pair in data)
		{
			sValue = pair.Value as string != null ? pair.Value as string : pair.Value.ToString();			
			// The counter marks the last pair so no trailing & is written; values are URL-escaped
			// but keys are not, e.g. {"a": 1, "b": "x"} gives "a=1&b=x".
			builder.AppendFormat(((++i) == data.Count) ? "{0}={1}" : "{0}={1}&", pair.Key, WWW.EscapeURL(sValue));
		}
		
		return builder.ToString();
	}
}
