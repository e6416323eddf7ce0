/*
 * Wraps an Android native ad and tracking bridge in a singleton component that is created on first
 * use. Each public entry point passes the same gates before acting: the operator must be EU,
 * CommonData.UseMADS must be true and the network must be reachable. After the gates it runs Init
 * if needed, so callers never have to call Init first. Init fills the zone tables and fetches the
 * running Unity Android activity. Display calls then look up a zone's id and secret and forward
 * them as Java method calls on that activity. dismissMessage, a native callback, restores the
 * landscape orientation that ButtonRegister switched away from.
 */
using UnityEngine;
using System.Collections.Generic;

public class EUAdPlayer : MonoBehaviour
{
	/// <summary>
	/// Filled on first Instance access. A destroyed component compares equal to null under Unity's
	/// overloaded ==, so the next access builds a new one.
	/// </summary>
	static EUAdPlayer m_Instance = null;
	
	/// <summary>
	/// Set only at the end of a completed Init. It stays false for a non-EU operator, so Init runs
	/// again on later calls.
	/// </summary>
	private bool m_bInit;
	/// <summary>
	/// Target of every native call here. It is null until Init has run.
	/// </summary>
	private AndroidJavaObject currentActivity;
	
	/// <summary>
	/// Zone id and secret pair, handed unchanged to the native ad calls.
	/// </summary>
	public class ZoneData
	{
		public string Zone;
		public string Secret;
		
		public ZoneData(string _zone, string _secret)
		{
			Zone = _zone;
			Secret = _secret;
		}
	}
	
	Dictionary<ADZONE, ZoneData > iPadZone = new Dictionary<ADZONE, ZoneData >();
	Dictionary<ADZONE, ZoneData > iPhoneZone = new Dictionary<ADZONE, ZoneData >();
	/// <summary>
	/// Read by DisplayAdInline and DisplayAdOverlay to turn an ADZONE into the id and secret sent
	/// to Java.
	/// </summary>
	Dictionary<ADZONE, ZoneData > AndroidZone = new Dictionary<ADZONE, ZoneData >();
	
	/// <summary>
	/// Explicit values 1 to 12, and Init adds an entry for each one. A value cast from outside that
	/// range makes the dictionary indexer throw KeyNotFoundException.
	/// </summary>
	public enum ADZONE
	{
		ZONE_START_HALFPAGE = 1,
		ZONE_MAINMENU_INLINE = 2,
		ZONE_GAME_HALFPAGE = 3,
		ZONE_PAUSE_INLINE = 4,
		ZONE_RESULTS_INLINE = 5,
		ZONE_TOSTORE_HALFPAGE = 6,
		ZONE_STOREHALF_HALFPAGE = 7,
		ZONE_STOREOVERLAY_OVERLAY = 8,
		ZONE_FRIENDACHIEVEHALFPAGE_HALFPAGE = 9,
		ZONE_FRIENDACHIEVEOVERLAY_OVERLAY = 10,
		ZONE_OPTIONMENU_OVERLAY = 11,
		ZONE_OPTIONPAGE_OVERLAY = 12,
	};
	
	/// <summary>
	/// Values are implicit and start at 0, so EVENT_NONE is the default. AppsFlyerTracking sends
	/// each other member's name with the EVENT_ prefix removed.
	/// </summary>
	public enum APPSFLYER_EVENT
	{
		EVENT_NONE,
		EVENT_GEMS0050,
		EVENT_GEMS0080,
		EVENT_GEMS0140,
		EVENT_GEMS0310,
		EVENT_GEMS0700,
		EVENT_GEMS1400,
		EVENT_GEMS2700,
		EVENT_GEMS5600,
		EVENT_COINS0010000,
		EVENT_COINS0016000,
		EVENT_COINS0028000,
		EVENT_COINS0062000,
		EVENT_COINS0140000,
		EVENT_COINS0280000,
		EVENT_COINS0540000,
		EVENT_COINS1120000,
	};
	
	public static EUAdPlayer Instance
	{          
		get
		{
			// Lazy creation: the first access makes a GameObject named "EUAdPlayer" and attaches
			// this component to it.
			if(m_Instance == null)
			{
				Debug.Log("Create EU Ad player...");
				GameObject parent = new GameObject("EUAdPlayer");
				m_Instance = parent.AddComponent<EUAdPlayer>();
			}
			return m_Instance;
		}
	}
	
	public void Init()
	{
		if (m_bInit == true)
			return;
		
		// Returns without setting m_bInit. Every caller checks the operator first anyway.
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_EU)
			return;
			
		Debug.Log("EUAdPlayer=> Init");
		
		// IPAD
		iPadZone[ADZONE.ZONE_START_HALFPAGE]	= new ZoneData("<IPAD_ZONE_ID_01>", "<IPAD_SECRET_01>");
		iPadZone[ADZONE.ZONE_MAINMENU_INLINE]	= new ZoneData("<IPAD_ZONE_ID_02>", "<IPAD_SECRET_02>");
		iPadZone[ADZONE.ZONE_GAME_HALFPAGE]	= new ZoneData("<IPAD_ZONE_ID_03>", "<IPAD_SECRET_03>");
		iPadZone[ADZONE.ZONE_PAUSE_INLINE] = new ZoneData("<IPAD_ZONE_ID_04>", "<IPAD_SECRET_04>");
		iPadZone[ADZONE.ZONE_RESULTS_INLINE] = new ZoneData("<IPAD_ZONE_ID_05>", "<IPAD_SECRET_05>");
		iPadZone[ADZONE.ZONE_TOSTORE_HALFPAGE] = new ZoneData("<IPAD_ZONE_ID_06>", "<IPAD_SECRET_06>");
		iPadZone[ADZONE.ZONE_STOREHALF_HALFPAGE] = new ZoneData("<IPAD_ZONE_ID_07>", "<IPAD_SECRET_07>");
		iPadZone[ADZONE.ZONE_STOREOVERLAY_OVERLAY] = new ZoneData("<IPAD_ZONE_ID_08>", "<IPAD_SECRET_08>");
		iPadZone[ADZONE.ZONE_FRIENDACHIEVEHALFPAGE_HALFPAGE] = new ZoneData("<IPAD_ZONE_ID_09>", "<IPAD_SECRET_09>");
		iPadZone[ADZONE.ZONE_FRIENDACHIEVEOVERLAY_OVERLAY] = new ZoneData("<IPAD_ZONE_ID_10>", "<IPAD_SECRET_10>");
		iPadZone[ADZONE.ZONE_OPTIONMENU_OVERLAY] = new ZoneData("<IPAD_ZONE_ID_11>", "<IPAD_SECRET_11>");
		iPadZone[ADZONE.ZONE_OPTIONPAGE_OVERLAY] = new ZoneData("<IPAD_ZONE_ID_12>", "<IPAD_SECRET_12>");			
		
		// IPHONE
		iPhoneZone[ADZONE.ZONE_START_HALFPAGE]	= new ZoneData("<IPHONE_ZONE_ID_01>", "<IPHONE_SECRET_01>");
		iPhoneZone[ADZONE.ZONE_MAINMENU_INLINE]	= new ZoneData("<IPHONE_ZONE_ID_02>", "<IPHONE_SECRET_02>");
		iPhoneZone[ADZONE.ZONE_GAME_HALFPAGE]	= new ZoneData("<IPHONE_ZONE_ID_03>", "<IPHONE_SECRET_03>");
		iPhoneZone[ADZONE.ZONE_PAUSE_INLINE] = new ZoneData("<IPHONE_ZONE_ID_04>", "<IPHONE_SECRET_04>");
		iPhoneZone[ADZONE.ZONE_RESULTS_INLINE] = new ZoneData("<IPHONE_ZONE_ID_05>", "<IPHONE_SECRET_05>");
		iPhoneZone[ADZONE.ZONE_TOSTORE_HALFPAGE] = new ZoneData("<IPHONE_ZONE_ID_06>", "<IPHONE_SECRET_06>");
		iPhoneZone[ADZONE.ZONE_STOREHALF_HALFPAGE] = new ZoneData("<IPHONE_ZONE_ID_07>", "<IPHONE_SECRET_07>");
		iPhoneZone[ADZONE.ZONE_STOREOVERLAY_OVERLAY] = new ZoneData("<IPHONE_ZONE_ID_08>", "<IPHONE_SECRET_08>");
		iPhoneZone[ADZONE.ZONE_FRIENDACHIEVEHALFPAGE_HALFPAGE] = new ZoneData("<IPHONE_ZONE_ID_09>", "<IPHONE_SECRET_09>");
		iPhoneZone[ADZONE.ZONE_FRIENDACHIEVEOVERLAY_OVERLAY] = new ZoneData("<IPHONE_ZONE_ID_10>", "<IPHONE_SECRET_10>");
		iPhoneZone[ADZONE.ZONE_OPTIONMENU_OVERLAY] = new ZoneData("<IPHONE_ZONE_ID_11>", "<IPHONE_SECRET_11>");
		iPhoneZone[ADZONE.ZONE_OPTIONPAGE_OVERLAY] = new ZoneData("<IPHONE_ZONE_ID_12>", "<IPHONE_SECRET_12>");
		
		// Android
		AndroidZone[ADZONE.ZONE_START_HALFPAGE]	= new ZoneData("<ANDROID_ZONE_ID_01>", "<ANDROID_SECRET_01>");
		AndroidZone[ADZONE.ZONE_MAINMENU_INLINE]	= new ZoneData("<ANDROID_ZONE_ID_02>", "<ANDROID_SECRET_02>");
		AndroidZone[ADZONE.ZONE_GAME_HALFPAGE]	= new ZoneData("<ANDROID_ZONE_ID_03>", "<ANDROID_SECRET_03>");
		AndroidZone[ADZONE.ZONE_PAUSE_INLINE] = new ZoneData("<ANDROID_ZONE_ID_04>", "<ANDROID_SECRET_04>");
		AndroidZone[ADZONE.ZONE_RESULTS_INLINE] = new ZoneData("<ANDROID_ZONE_ID_05>", "<ANDROID_SECRET_05>");
		AndroidZone[ADZONE.ZONE_TOSTORE_HALFPAGE] = new ZoneData("<ANDROID_ZONE_ID_06>", "<ANDROID_SECRET_06>");
		AndroidZone[ADZONE.ZONE_STOREHALF_HALFPAGE] = new ZoneData("<ANDROID_ZONE_ID_07>", "<ANDROID_SECRET_07>");
		AndroidZone[ADZONE.ZONE_STOREOVERLAY_OVERLAY] = new ZoneData("<ANDROID_ZONE_ID_08>", "<ANDROID_SECRET_08>");
		AndroidZone[ADZONE.ZONE_FRIENDACHIEVEHALFPAGE_HALFPAGE] = new ZoneData("<ANDROID_ZONE_ID_09>", "<ANDROID_SECRET_09>");
		AndroidZone[ADZONE.ZONE_FRIENDACHIEVEOVERLAY_OVERLAY] = new ZoneData("<ANDROID_ZONE_ID_10>", "<ANDROID_SECRET_10>");
		AndroidZone[ADZONE.ZONE_OPTIONMENU_OVERLAY] = new ZoneData("<ANDROID_ZONE_ID_11>", "<ANDROID_SECRET_11>");
		AndroidZone[ADZONE.ZONE_OPTIONPAGE_OVERLAY] = new ZoneData("<ANDROID_ZONE_ID_12>", "<ANDROID_SECRET_12>");
		
		// UnityPlayer.currentActivity is the running Android activity. Every later
		// currentActivity.Call invokes a Java method of the given name on it.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		
		// Set last, so if the Java lookup throws, init stays undone and the next call retries.
		m_bInit = true;
	}
	
	/// <summary>
	/// Example: ZONE_PAUSE_INLINE at (10, 20) on a 1280x720 screen forwards
	/// AndroidZone[ZONE_PAUSE_INLINE]'s id and secret with 10, 20, 1280, 720.
	/// DisplayAdInlineAndroid checks the gates again, so reachability is tested twice per call.
	/// </summary>
	public void DisplayAdInline(ADZONE zone, int x, int y)
	{
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_EU)
			return;
			
		if (CommonData.UseMADS == false)
			return;
			
		if (CheckNetwork() == false)
			return;
		
		// Runs before the dictionary lookup because the tables stay empty until Init fills them.
		if (m_bInit == false)
			Init();
		
		string zoneID = AndroidZone[zone].Zone;
		string secret = AndroidZone[zone].Secret;
		
		// Width and height come from the current Screen, not from the caller.
		DisplayAdInlineAndroid(zoneID, secret, x, y, Screen.width, Screen.height);
	}
	
	public void DisplayAdOverlay(ADZONE zone)
	{
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_EU)
			return;
			
		if (CommonData.UseMADS == false)
			return;
			
		if (CheckNetwork() == false)
			return;
		
		if (m_bInit == false)
			Init();	
		
		// Only the Android table is consulted, whatever device this runs on.
		string zoneID = AndroidZone[zone].Zone;
		string secret = AndroidZone[zone].Secret;
		
		DisplayAdOverlayAndroid(zoneID, secret);
	}
	
	/// <summary>
	/// Skips the zone table, so the caller supplies the raw id and secret. The six arguments are
	/// boxed and passed by position, so their order must match the Java DisplayAdInline parameters.
	/// </summary>
	public void DisplayAdInlineAndroid(string android_zoneid, string android_secret, int x, int y, int w, int h)
	{	
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_EU)
			return;
			
		if (CommonData.UseMADS == false)
			return;
			
		if (CheckNetwork() == false)
			return;
		
		if (m_bInit == false)
			Init();
		
		currentActivity.Call("DisplayAdInline", new object[] { android_zoneid, android_secret, x, y, w, h});
	}
	
	public void DisplayAdOverlayAndroid(string android_zoneid, string android_secret)
	{
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_EU)
			return;
			
		if (CommonData.UseMADS == false)
			return;
			
		if (CheckNetwork() == false)
			return;
		
		if (m_bInit == false)
			Init();
		
		// Takes just the id and secret. The overlay gets no position or size from this side.
		currentActivity.Call("DisplayAdOverlay", new object[] { android_zoneid, android_secret});
	}
	
	public void DisplayAdInlineIOS(string ipad_zoneid, string ipad_secret, string iphone_zoneid, string iphone_secret, int x, int y)
	{
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_EU)
			return;
			
		if (CommonData.UseMADS == false)
			return;
			
		if (CheckNetwork() == false)
			return;
		
		if (m_bInit == false)
			Init();	
	}
	
	public void DisplayAdOverlayIOS(string ipad_zoneid, string ipad_secret, string iphone_zoneid, string iphone_secret)
	{
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_EU)
			return;

		if (CommonData.UseMADS == false)
			return;
			
		if (CheckNetwork() == false)
			return;
		
		if (m_bInit == false)
			Init();	
	}	
	
	/// <summary>
	/// Each inner close runs the gates again. If reachability drops between checks, one or both
	/// closes can be skipped.
	/// </summary>
	public void CloseAds()
	{
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_EU)
			return;
			
		if (CommonData.UseMADS == false)
			return;
			
		if (CheckNetwork() == false)
			return;
		
		if (m_bInit == false)
			Init();		
		
		CloseAdInline();
		
		CloseAdOverlay();	
	}
		
    /// <summary>
    /// Forces portrait before the native call. dismissMessage and onBackPressed switch back to
    /// landscape.
    /// </summary>
    public void ButtonRegister()
    {
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_EU)
			return;
		
		if (CommonData.UseMADS == false)
			return;
		
		if (CheckNetwork() == false)
			return;
		
		if (m_bInit == false)
			Init();		
		
        Screen.orientation = ScreenOrientation.Portrait;

        // Sends this GameObject's name as the single argument. That name is "EUAdPlayer" when the
        // object was created through Instance.
        currentActivity.Call("ButtonRegister", gameObject.name);
    }
    
	public void CloseAdInline()
	{
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_EU)
			return;
		
		if (CommonData.UseMADS == false)
			return;
			
		if (CheckNetwork() == false)
			return;
		
		if (m_bInit == false)
			Init();
		
        currentActivity.Call("CloseAdInline");		
	}
	
	public void CloseAdOverlay()
	{
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_EU)
			return;
		
		if (CommonData.UseMADS == false)
			return;
			
		if (CheckNetwork() == false)
			return;
		
		if (m_bInit == false)
			Init();
		
        currentActivity.Call("CloseAdOverlay");				
	}
	
	/// <summary>
	/// The gates and Init run before the EVENT_NONE check, so a NONE call can still trigger
	/// initialization but sends nothing.
	/// </summary>
	public void AppsFlyerTracking(APPSFLYER_EVENT afEvent)
	{
		if (CommonData.Operator != CommonData.OPERATOR.OPERATOR_EU)
			return;
		
		if (CommonData.UseMADS == false)
			return;
		
		if (CheckNetwork() == false)
			return;
		
		if (m_bInit == false)
			Init();
		
		// Stays empty for a value not listed below, and that empty name is still sent. Example:
		// EVENT_GEMS0310 gives "GEMS0310".
		string str = string.Empty;
		
		if (afEvent == APPSFLYER_EVENT.EVENT_NONE)
			return;
		else if (afEvent == APPSFLYER_EVENT.EVENT_GEMS0050)
			str = "GEMS0050";
		else if (afEvent == APPSFLYER_EVENT.EVENT_GEMS0080)
			str = "GEMS0080";
		else if (afEvent == APPSFLYER_EVENT.EVENT_GEMS0140)
			str = "GEMS0140";
		else if (afEvent == APPSFLYER_EVENT.EVENT_GEMS0310)
			str = "GEMS0310";
		else if (afEvent == APPSFLYER_EVENT.EVENT_GEMS0700)
			str = "GEMS0700";
		else if (afEvent == APPSFLYER_EVENT.EVENT_GEMS1400)
			str = "GEMS1400";
		else if (afEvent == APPSFLYER_EVENT.EVENT_GEMS2700)
			str = "GEMS2700";
		else if (afEvent == APPSFLYER_EVENT.EVENT_GEMS5600)
			str = "GEMS5600";
		else if (afEvent == APPSFLYER_EVENT.EVENT_COINS0010000)
			str = "COINS0010000";
		else if (afEvent == APPSFLYER_EVENT.EVENT_COINS0016000)
			str = "COINS0016000";
		else if (afEvent == APPSFLYER_EVENT.EVENT_COINS0028000)
			str = "COINS0028000";
		else if (afEvent == APPSFLYER_EVENT.EVENT_COINS0062000)
			str = "COINS0062000";
		else if (afEvent == APPSFLYER_EVENT.EVENT_COINS0140000)
			str = "COINS0140000";
		else if (afEvent == APPSFLYER_EVENT.EVENT_COINS0280000)
			str = "COINS0280000";
		else if (afEvent == APPSFLYER_EVENT.EVENT_COINS0540000)
			str = "COINS0540000";
		else if (afEvent == APPSFLYER_EVENT.EVENT_COINS1120000)
			str = "COINS1120000";
		
		Debug.Log("AppsFLyerSendTracking with event = " + str);
		// The event name travels as a one-element object array.
		currentActivity.Call("AppsFlyerSendTracking", new object[] { str });
	}

    //--- Message from native plugin 
    public void dismissMessage(string json)
	{
        Debug.Log("unity-> dismissMessage json = " + json);
        // Undoes the portrait switch made in ButtonRegister.
        Screen.orientation = ScreenOrientation.Landscape;
	}
    
	private void onBackPressed()
	{
        Screen.orientation = ScreenOrientation.Landscape;
	}
	
	/// <summary>
	/// Only NotReachable counts as offline, so both carrier data and a local network pass.
	/// </summary>
	private bool CheckNetwork()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return false;

		return true;
	}
}
