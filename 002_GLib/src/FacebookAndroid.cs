/*
 * Implements the Facebook base class on Android by forwarding each call to a native wrapper object
 * held in _objFacebook. Initialize creates that wrapper once, and every other member calls into
 * it, so they all need Initialize to have run first. Login, logout, session, token and expiry
 * calls go straight to native methods. Request turns a graph path into an FQL query string and
 * sends it with the caller's tag. Results are read back as a string through getResult, which
 * Dialog polls every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookAndroid : Facebook
{
    /// <summary>
    /// When false, Request sends nothing to the native side.
    /// </summary>
    public static bool UsingFQL = true;

    private AndroidJavaObject _objFacebook;

    public FacebookAndroid()
    {
    }

    public override void Initialize(string appId)
    {
        // Returns at once if a wrapper already exists, so a second Initialize with another app ID
        // keeps the first wrapper.
        if (_objFacebook != null) return;

        _objFacebook = new AndroidJavaObject("com.QualeZa.tools.facebookWrapper", appId, string.Empty);

        AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jactivity = jclass.GetStatic<AndroidJavaObject>("currentActivity");

        _objFacebook.Call("ActiveSession");
    }

    /// <summary>
    /// 指定activity + 結果訊息 。   
    /// </summary>
    /// <param name="appId">Facebook AppID 00000    </param>
    /// <param name="caller">     "com.unity3d.player.UnityPlayerNativeActivit"</param>
    /// <param name="msgreceiver">"_obj.GameObject.name"</param>
    public override void Initialize(string appId, string caller, string msgreceiver)
    {
        if (_objFacebook != null) return;

        // Here the caller argument goes to the wrapper constructor, where the two-argument form
        // passes an empty string.
        _objFacebook = new AndroidJavaObject("com.QualeZa.tools.facebookWrapper", appId, caller);
        AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jactivity = jclass.GetStatic<AndroidJavaObject>("currentActivity");


        jactivity.Call("ActiveFBSession");
    }

    public override void Dispose()
    {
        // Throws NullReferenceException if Initialize never ran, since _objFacebook is still null.
        _objFacebook.Dispose();
    }

    public override void SetResultDelegate(string callbackObject, string callbackMethod)
    {
        _objFacebook.Call("setEventHandler", callbackObject);
    }

    public override System.Collections.IEnumerator Authorize(string[] permissions)
    {
        // Login starts only when no session is open. The coroutine ends at once and does not wait
        // for the login outcome.
        bool isSessionOpend = _objFacebook.Call<bool>("isSessionOpened");
        if (!isSessionOpend)
        {
            _objFacebook.Call("login");
        }

        yield break;
    }

    public override string GetResult()
    {
        return _objFacebook.Call<string>("getResult");
    }

    public override void Logout()
    {
        _objFacebook.Call("logout");
    }

    /// <param name="param">optinal, key - tag, value - tag string </param>
    public override System.Collections.IEnumerator Request(string graphPath, Dictionary<string, string> param, string method)
    {
        if (UsingFQL) 
        {
            // Only the "tag" entry of param is read and passed on. A null param, or one without
            // "tag", sends an empty tag.
            _TransFQL(graphPath, (param != null && param.ContainsKey("tag")) ? param["tag"] : string.Empty);
        }

        yield break;
    }

    /// <summary>
    /// Maps the two supported graph paths to FQL. "me/friends" selects uid, name, pic_square and
    /// is_app_user for each friend, and "me" selects the user's own uid and name. Any other path,
    /// such as "me/feed", leaves strFQL empty and is only logged.
    /// </summary>
    void _TransFQL(string sGraph, string sTag)
    {
        string strFQL = string.Empty;
        if (sGraph == "me/friends")
        {
            strFQL = "SELECT uid, name, pic_square, is_app_user FROM user WHERE uid IN (SELECT uid2 FROM friend WHERE uid1 =me())";
        }
        else if (sGraph == "me")
        {
            strFQL = "SELECT uid, name FROM user WHERE uid = me()";
        }

        // This is logged before the check, so an unsupported path prints an empty query followed
        // by the unhandled message.
        Debug.Log("facebook: invokeQuery " + strFQL);
        if (strFQL != string.Empty)
        {
            _objFacebook.Call("invokeQuery", strFQL, sTag);
        }
        else
        {
            Debug.Log("unhandle query: '" + sGraph + "'");
        }
    }

    public override System.Collections.IEnumerator Dialog(string action, Dictionary<string, string> param)
    {
        string[] strParams = StringArrayFromDictionary(param);
        _objFacebook.Call("dialog", action, strParams);
        // Waits one frame per loop until getResult returns a non-empty string. If the native side
        // never sets one, the coroutine never ends.
        while (string.IsNullOrEmpty(GetResult()))
        {
            yield return null;
        }
    }

    public override bool sessionValid
    {
        get
        {
            bool isSessionOpend = _objFacebook.Call<bool>("isSessionOpened");
            return isSessionOpend;
        }
    }

    public override string accessToken
    {
        get
        {
            return _objFacebook.Call<string>("getAccessToken");
        }

        set
        {
            _objFacebook.Call("setAccessToken", value);
        }
    }

    public override long accessExpires
    {
        get
        {
            return _objFacebook.Call<long>("getAccessExpires");
        }

        set
        {
            _objFacebook.Call("setAccessExpires", value);
        }
    }

    public bool completed
    {
        get
        {
            return _objFacebook.Call<bool>("isCompleted");
        }
    }

    /// <summary>
    /// Flattens a dictionary into alternating key and value entries in enumeration order, with
    /// length Count * 2. For example, {"to": "123", "message": "hi"} gives ["to", "123", "message",
    /// "hi"]. A null dictionary gives an empty array.
    /// </summary>
    public static string[] StringArrayFromDictionary(Dictionary<string, string> dict)
    {
        if (dict == null)
            return new string[0];

        string[] strArray = new string[dict.Count * 2];
        int index = 0;
        foreach (KeyValuePair<string, string> pair in dict)
        {
            strArray[index++] = pair.Key;
            strArray[index++] = pair.Value;
        }

        return strArray;
    }
}
