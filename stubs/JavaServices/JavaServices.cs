// Stand-in for the Java services that the game reaches through the engine's Java bridge: the stores' billing
// services (Google Play IAB, TStore, TWM, XiaoMi, Hami, the billing switcher) answer each purchase unpaid unless a
// test gives Host_AnswerPaid; the Facebook wrapper signs in one local user and lists friends; the push service
// registers with a local id. As on a device, each answer reaches the game a frame later through its own callback:
// SendMessage to the object named to the Java side.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class JavaServices
{
	// Only a test's code gives this, to have the next purchases answered paid: the console's call sets no delegate from text.
	public static Func<bool> Host_AnswerPaid;
	// The store the player picks in the billing switcher, for IAppStore.SetPayMethod: "0" TWM, "1" Google Play.
	public static string SwitcherChoice = "1";
	public static string FacebookUserId = "100001", FacebookUserName = "Local Player";
	public static string[] FacebookFriends = { "100002", "100003" };

	static readonly Dictionary<string, string> s_Receivers = new Dictionary<string, string>();	// Java call -> callback object
	static readonly List<Action> s_Pending = new List<Action>();
	static int s_Order;

	static JavaServices()
	{
		EngineHost.FrameSystems += dt => { Action[] due = s_Pending.ToArray(); s_Pending.Clear(); foreach (Action a in due) a(); };
	}

	// Every call made through the bridge comes here.
	public static void Answer(string cls, string method, object[] args)
	{
		string arg = args.Length > 0 ? args[0] as string : null;
		string order = "LOCAL." + (++s_Order);
		bool paid = Host_AnswerPaid != null && Host_AnswerPaid();
		switch (method)
		{
			case "<init>":
				if (cls.EndsWith(".iabWrapper")) s_Receivers["purchase"] = (string)args[1];
				else if (cls.EndsWith(".facebookWrapper")) s_Receivers["facebook"] = (string)args[1];
				else if (cls.EndsWith(".hamiMarketMediator")) s_Receivers["purchaseItem"] = arg;
				break;
			case "StartWithUnity": s_Receivers["callAA"] = arg; break;
			case "SetHandler": s_Receivers["OfflinePurchase"] = arg; break;
			case "initActivity": s_Receivers["popPurchaseDlgWrapper"] = arg; break;
			case "sUnityCallBackObjectName=": s_Receivers["Registar"] = (string)args[0]; break;
			case "sFnOnFinishRegName=": s_Receivers["RegistarFn"] = (string)args[0]; break;

			case "purchase":
				Send("purchase", "jcbOnIabPurchaseFinished", paid
					? Json("ret", "true", "productID", arg, "purchaseJs", Base64(Json("orderId", order, "productId", arg)), "sign", "", "desc", "")
					: Json("ret", "false", "productID", arg, "purchaseJs", "", "sign", "", "desc", "unpaid", "responseCode", 1));
				break;
			case "popPurchaseDlgWrapper": Send(method, paid ? "PurchaseSuccessful" : "RequestFailed", paid ? arg : null); break;
			case "callAA": Send(method, "jcbBillingStatus", Json("code", paid ? "0" : "1", "uid", "local", "transid", order, "productID", arg, "desc", paid ? "0" : "unpaid")); break;
			case "OfflinePurchase": Send(method, "OnIabPurchaseFinished", paid ? "30000" : "50000"); break;
			case "purchaseItem": Send(method, "msgReceiver", Json("ret", paid ? "true" : "false", "tag", "purchase", "productID", arg, "tid", order, "receipt", "", "date", DateTime.UtcNow.ToString("u"))); break;
			case "BillingSwitcher": s_Pending.Add(() => { GameObject go = GameObject.Find("AppStore"); if (go != null) go.SendMessage("SetPayMethod", SwitcherChoice); }); break;

			case "login": Send("facebook", "msgReceiver", Json("ret", "true", "tag", "session")); break;
			case "invokeQuery":
				List<object> rows = new List<object>();
				if ((string)args[1] == "me")
					rows.Add(new Dictionary<string, object> { { "uid", long.Parse(FacebookUserId) }, { "name", FacebookUserName } });
				else
					foreach (string id in FacebookFriends) rows.Add(new Dictionary<string, object> { { "uid", id } });
				Send("facebook", "msgReceiver", Json("ret", "true", "tag", args[1], "dat", Base64(MiniJSON.Json.Serialize(rows))));
				break;

			case "Registar":
				string fn;
				if (s_Receivers.TryGetValue("RegistarFn", out fn)) Send(method, fn, "local-registration-" + arg);
				break;
		}
	}

	static void Send(string receiver, string callback, string value)
	{
		string name;
		if (!s_Receivers.TryGetValue(receiver, out name)) return;
		s_Pending.Add(() =>
		{
			GameObject go = GameObject.Find(name);
			if (go == null) return;
			if (value == null) go.SendMessage(callback); else go.SendMessage(callback, value);
		});
	}

	static string Json(params object[] pairs)
	{
		Dictionary<string, object> d = new Dictionary<string, object>();
		for (int i = 0; i < pairs.Length; i += 2) d[(string)pairs[i]] = pairs[i + 1];
		return MiniJSON.Json.Serialize(d);
	}

	static string Base64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }
}
