/*
 * Keeps one persistent IFacebook component that owns the platform Facebook object and turns its
 * native replies into game actions. Init creates and initializes that object, naming this
 * GameObject and msgReceiver as the reply target. StartAuthorize, InviteFriends and StartRequestMe
 * start coroutines that send tagged requests. msgReceiver unpacks each JSON reply, and
 * FacebookDelegate dispatches it by tag: "session" requests the user, "me" logs the player in
 * through IGameCenterAndroid.ResponseLogin, and "friend" hands friend IDs to FriendPage.
 */
using UnityEngine;
using System.Collections.Generic;

public class IFacebook : MonoBehaviour
{

    private static IFacebook m_Instance = null;
    private Facebook m_Facebook;

    private string m_RequestResult  = string.Empty;
    private string m_AccessToken    = string.Empty;
    private long   m_AccessExpires  = 0;

    private static GameObject m_AttachGameObject;

    /// <summary>
    /// Created on first access, on a new GameObject kept across scene loads. Later accesses return
    /// the same component.
    /// </summary>
    public static IFacebook Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_AttachGameObject = new GameObject("IFacebook");
                DontDestroyOnLoad(m_AttachGameObject);
                m_Instance = m_AttachGameObject.AddComponent<IFacebook>();
            }
            return m_Instance;
        }
    }

    void Start()
    {
        // m_Facebook is set only by Init, so Init must run before Unity calls Start on this
        // component.
        if (m_Facebook.sessionValid)
        {
            //! FB login here...
        }
    }

    /// <summary>
    /// Save and Load copy the token and expiry between m_Facebook and these fields, in memory only.
    /// </summary>
    void Save()
    {
        m_AccessToken = m_Facebook.accessToken;
        m_AccessExpires = m_Facebook.accessExpires;
    }

    void Load()
    {
        m_Facebook.accessToken = m_AccessToken;
        m_Facebook.accessExpires = m_AccessExpires;
    }


    //! CAllER : Bridge from native FB
    void msgReceiver(string msg)
    {
        Debug.Log("msgReceiver : " + msg);

        JSONObject jsResult = new JSONObject(msg);
        GLib.GUtJsSerializeRead jsData = new GLib.GUtJsSerializeRead(jsResult);

        string success = jsData.ReadString("ret", "false");
        // Replies whose "ret" is not "true", including replies with no "ret", are dropped before
        // any tag handling.
        if (success == "true")
        {
            string result = msg;
            // "dat" holds Base64 of UTF-8 text. If decoding fails, the raw message is passed on
            // instead. Without "dat", the raw message is the result.
            if (jsResult.HasField("dat"))
            {
                try
                {
                    result = System.Text.Encoding.UTF8.GetString(
                        System.Convert.FromBase64String(jsData.ReadString("dat", string.Empty)));
                }
                catch (System.Exception ex)
                {
                    Debug.Log(ex.ToString());
                }
            }
            
           string tag = jsData.ReadString("tag", string.Empty);
           FacebookDelegate(result, tag);
        }
    }

    public void FacebookDelegate(string result, string sTag)
    {
        m_RequestResult = result;

        Debug.Log("Facebook MSG: " + result);

        // These tags match the "tag" entries that the request methods below put in their params.
        switch (sTag)
        {
            case "session":
                if (_ParseFBLogin(result))
                {
                    StartRequestMe();
                }
                break;
            case "me":
                // A "me" result equal to "error" is skipped.
                if (result != "error")
                {
                    string id = string.Empty;
                    string name = string.Empty;
                    
                    if (_ParseFBMe(result, ref id, ref name))
                    {
                        // The cast assumes IGameCenter.Instance is an IGameCenterAndroid and
                        // throws InvalidCastException otherwise.
                        IGameCenterAndroid igc = (IGameCenterAndroid)IGameCenter.Instance;
                        igc.ResponseLogin(id, name);
                    }
                    else
                    {
                        Debug.Log("***** Facebook REQUEST_ME Faild *******");
                    }
                }
                break;
            case "feed":
                break;
            case "friend":
                _ParseFBFriend(result);
                break;
        }
    }

    bool _ParseFBLogin(string js)
    {
        Debug.Log("Login Resutl: " + js);
        return true;
    }

    /// <summary>
    /// Expects a JSON list whose first element has uid and name, matching the "me" FQL query. For
    /// example, [{"uid": 1234, "name": "Ann"}] gives id "1234", name "Ann" and true. A missing uid
    /// reads as 0, so id becomes "0" and success then rests on name being non-empty.
    /// </summary>
    bool _ParseFBMe(string js, ref string id, ref string name) 
    {
        // return json list. insert no use key
        JSONObject obj = new JSONObject(js);


        if (obj.list != null && obj.list.Count > 0)
        {
            JSONObject jsData = (JSONObject)obj.list[0];
            GLib.GUtJsSerializeRead srData = new GLib.GUtJsSerializeRead(jsData);

            long ID = srData.ReadLong("uid", 0);
            id = ID.ToString();
            name = srData.ReadString("name", string.Empty);
            return (id != string.Empty && name != string.Empty);
        }
        return false;
    }

    void _ParseFBFriend(string friends_string)
    {
        List<string> data = new List<string>();

        //fb request API bug return  [ ]
        JSONObject jsObj = new JSONObject(friends_string);
        // Only an array reply is read. Each element's uid may be a number or a string, and
        // elements without uid are skipped.
        if (jsObj.IsArray())
        {
            for (int i = 0; i != jsObj.list.Count; i++)
            {
                JSONObject friendInfo = (JSONObject)jsObj.list[i];
                if (friendInfo.HasField("uid"))
                {
                    if (friendInfo.GetField("uid").IsNumber())
                    {
                        data.Add(new GLib.GUtJsSerializeRead(friendInfo).ReadLong("uid", 0).ToString());
                    }
                    else
                    {
                        data.Add(friendInfo.GetField("uid").str);
                    }
                }
            }
        }
        Debug.Log("***** ParseFB: ID Count = " + data.Count + " *****");

        // FriendPage is called only when at least one ID was found.
        if (data.Count > 0)
        {
            FriendPage.Instance.OnGetFriendIDs(data.ToArray());
        }
    }

    public void Init()
    {
        Debug.Log("IFacebook -> Init()");
        m_Facebook = Facebook.GetFacebook();

        m_Facebook.Initialize(
            CommonData.FacebookAppID,
            this.gameObject.name,
            "msgReceiver");
    }

    // Start_FBLogin
    public void StartAuthorize()
    {
        // With a session already open, the login step is skipped and the user is requested at
        // once.
        string[] permissions = new string[] { "publish_stream", "read_stream", "offline_access" };   
        if (m_Facebook.sessionValid)
        {
            StartRequestMe();
        }
        else
        {
            StartCoroutine(m_Facebook.Authorize(permissions));
        }
    }

    // Start_FBInvite
    public void InviteFriends()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("tag", "friend");
        StartCoroutine(m_Facebook.Request("me/friends", param, "GET"));
    }
    
    void StartRequestMe()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("tag", "me");
        StartCoroutine(m_Facebook.Request("me", param, "GET"));
    }
    
    void StartRequestFeed()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("message", "test message.");
        // The "feed" tag does nothing in FacebookDelegate. FacebookAndroid with UsingFQL maps no
        // query for "me/feed" and only logs it.
        param.Add("tag", "feed");
        StartCoroutine(m_Facebook.Request("me/feed", param, "POST"));
    }
}
