/*
 * Sends form-encoded HTTP POST requests and polls them each frame from one GameObject that
 * survives scene loads, handing each finished or timed-out request to its callback. DBRequest
 * starts its request when constructed: its parameters are serialized to JSON and hashed with a key
 * appended, and both values go into the form. DBCommon.Update drops a request once it is done or
 * older than the timeout, syncs a server clock from the response Date header, and then calls back
 * with the body text or an empty string. The server clock is the last synced Unix time plus the
 * seconds elapsed since that sync.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Net;

using System.Text;
using System.Security.Cryptography;

using MiniJSON;

public class DBCommon : MonoBehaviour
{
    /// <summary>
    /// The Instance getter seeds the sync value from the device clock, so this is true after first
    /// access even before any server reply.
    /// </summary>
    public static bool isTimeSynced
    {
        get
        {
            return m_tLastSyncedServerTime > 0;
        }
    }

    //서버시간 -> 로칼 시간
    public static DateTime serverTime
    {
        get
        {
            return UnixTimeToDateTime(tServerTime);
        }
    }

    public static DateTime utcServerTime
    {
        get
        {
            return BASE_TIME.AddSeconds(tServerTime);
        }
    }

    /// <summary>
    /// Extrapolates server Unix seconds: a sync at 1,700,000,000 taken when timeCount was 40, read
    /// at timeCount 100, gives 1,700,000,060.
    /// </summary>
    public static long tServerTime
    {
        get
        {
            return timeCount - m_tLastSyncedTimeCount + m_tLastSyncedServerTime;
        }
    }
    
    /// <summary>
    /// Truncated to whole seconds, so server time advances in one-second steps.
    /// </summary>
    private static long timeCount
    {
        get
        {
            return (long)Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Write-only; Update compares it with each request's age in seconds.
    /// </summary>
    public static float fTimeout
    {
        set
        {
            m_fTimeout = value;
        }
    }

    /// <summary>
    /// On first access this creates the DBObj holder, keeps it across scene loads, attaches the
    /// component and seeds the clock base, so serverTime has a value before any response arrives.
    /// </summary>
    public static DBCommon Instance
    {
        get
        {
            if (m_Instance == null)
            {
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("DBObj");
                    DontDestroyOnLoad(m_ObjAttached);
                }

                m_Instance = m_ObjAttached.AddComponent<DBCommon>();
                m_tLastSyncedServerTime = DataTimeToUnixTime(DateTime.Now);//폰의 시간으로 서버시간을 초기화 
                m_tLastSyncedTimeCount = timeCount;
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Resets the static references so the next Instance access builds a new holder; pending
    /// requests are dropped without their callbacks.
    /// </summary>
    private void Clear()
    {
        Destroy(m_ObjAttached);

        m_Instance = null;
        m_ObjAttached = null;

        m_requestList.Clear();
    }

    private string m_secretKey = "SECRET_KEY_PLACEHOLDER";

    private static DBCommon m_Instance = null;

    private static GameObject m_ObjAttached = null;

    private static float m_fTimeout = 5.0f;
    private List<DBRequest> m_requestList = new List<DBRequest>();

    private static DateTime BASE_TIME = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // last synced server time
    private static long m_tLastSyncedServerTime = 0;

    // timeCount of last time set
    private static long m_tLastSyncedTimeCount = 0;

    #region Mono Functions

    /// <summary>
    /// Runs while the Instance getter calls AddComponent, so the key is chosen by operator before
    /// GetHashWithSecretKey first reads it.
    /// </summary>
    private void Awake()
    {
        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_GENERAL ||
            CommonData.Operator == CommonData.OPERATOR.OPERATOR_IS ||
            CommonData.Operator == CommonData.OPERATOR.OPERATOR_TH ||
            CommonData.Operator == CommonData.OPERATOR.OPERATOR_TW_CHT ||
            CommonData.Operator == CommonData.OPERATOR.OPERATOR_GLOBAL)
        {
            m_secretKey = "SECRET_KEY_PLACEHOLDER_2";
        }
        else
        {
            m_secretKey = "SECRET_KEY_PLACEHOLDER";
        }
    }

    /// <summary>
    /// Finished requests are collected first and removed in a second pass, because the list cannot
    /// change while foreach enumerates it. A timed-out request is disposed, which makes its www
    /// read as null, so it reports an empty result and skips the time sync.
    /// </summary>
    private void Update()
    {
        List<DBRequest> endReqList = new List<DBRequest>();

        // update request list
        foreach (DBRequest request in m_requestList)
        {
            if (request.www.isDone)
            {
                endReqList.Add(request);
            }
            else if (request.fTimepassed > m_fTimeout)
            {
                request.Dispose();
                endReqList.Add(request);
            }
        }

        // process end list
        foreach (DBRequest endReq in endReqList)
        {
            // try syncing local time
            if (endReq.www != null)
            {
                _SyncServerTime(endReq.www.responseHeaders);
            }

            // A timeout and a transport error both give an empty string; the request itself is
            // passed into the result so the callback can inspect it.
            string WWWResult = (endReq.www != null && endReq.www.error == null ? endReq.www.text : string.Empty);

            // request complete. do call back!
            if (endReq.fnCallBack != null)
            {
                endReq.fnCallBack(new DBResultSet(WWWResult, endReq.sCustomInfos, endReq));
            }

            // log result
            _DebugLog(endReq, WWWResult);

            m_requestList.Remove(endReq);
        }
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Logs only in the editor or when ServerInterface.IsCheatCodeEnabled is set. A timeout is
    /// logged as a warning and a transport error as an error; otherwise a plain log shows the body
    /// and the serialized response headers.
    /// </summary>
    private void _DebugLog(DBRequest request, string sJSON)
    {
        if (Application.isEditor == false && ServerInterface.IsCheatCodeEnabled == false)
        {
            return;
        }

        LogType eLogType = LogType.Log;
        StringBuilder tStrAttached = new StringBuilder();

        tStrAttached.AppendFormat("URL: <b>{0}</b>\n", request.sURL);
        tStrAttached.AppendFormat("Param: {0}\nHash: {1}\n", request.sParam, request.sHash);
        tStrAttached.AppendLine("----------------------------------------------------------");

        if (request.www == null)
        {
            eLogType = LogType.Warning;
            tStrAttached.Append("Error: Request Timeout");
        }
        else if (request.www.error != null)
        {
            eLogType = LogType.Error;
            tStrAttached.AppendFormat("Error: {0}", request.www.error);
        }
        else
        {
            tStrAttached.AppendFormat("Result: {0}\n", sJSON);
            tStrAttached.AppendLine("----------------------------------------------------------");
            if (request.www.responseHeaders.Count > 0)
            {
                tStrAttached.Append("Response Headers: ");
                tStrAttached.Append(Json.Serialize(request.www.responseHeaders));
            }
        }

        tStrAttached.Append("\n==============================");

        switch (eLogType)
        {
            case LogType.Log: Debug.Log(tStrAttached); break;
            case LogType.Warning: Debug.LogWarning(tStrAttached); break;
            case LogType.Error: Debug.LogError(tStrAttached); break;
        }
    }

    /// <summary>
    /// Null is ignored; the WWW is already sending from the DBRequest constructor, so this only
    /// registers the request for polling.
    /// </summary>
    private void _Request(DBRequest request)
    {
        if (request != null)
        {
            m_requestList.Add(request);
        }
    }

    #endregion

    #region Accessable Functions

    public static void Request(DBRequest request)
    {
        Instance._Request(request);
    }

    /// <summary>
    /// Hashes the Encoding.Default bytes of input and returns 32 lowercase hex characters, two per
    /// byte, so 0x0f becomes "0f".
    /// </summary>
    public static string GetMD5Hash(string input)
    {
        MD5 md5Hasher = MD5.Create();
        byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input));
        StringBuilder sBuilder = new StringBuilder();

        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }

        return sBuilder.ToString();
    }

    /// <summary>
    /// The key is appended after the input; DBRequest sends this value as the Hash field beside
    /// Params.
    /// </summary>
    public static string GetHashWithSecretKey(string input)
    {
        return GetMD5Hash(input + Instance.m_secretKey);
    }

    public static bool IsConnectedToInternet
    {
        get
        {
            return (Application.internetReachability != NetworkReachability.NotReachable);
        }
    }

    #endregion

    #region 서버시간 

    //http header 시간을 이용하여 로컬시간 변경。
    //1970.1.1 00:00:00 UTC 의 지난 초수
    private void _SyncServerTime(Dictionary<string, string> respHeaders)
    {
        // Null headers leave the stored sync unchanged. The Date key is tried first and then DATE;
        // a value that is found is parsed, converted to Unix seconds and paired with the current
        // timeCount as the new base.
        if (respHeaders == null)
            return;

        string respDate = string.Empty;
        // Header의 Date
        if (!respHeaders.TryGetValue("Date", out respDate))
        {
            respHeaders.TryGetValue("DATE", out respDate);
        }

        if (!string.IsNullOrEmpty(respDate))
        {
            m_tLastSyncedServerTime = DataTimeToUnixTime(DateTime.Parse(respDate));
            m_tLastSyncedTimeCount = timeCount;
        }
    }

    //DateTime 시간값을 timestamp 값으로
    public static long DataTimeToUnixTime(DateTime dt)
    {
        // Converts to UTC first, so a local DateTime and its UTC equivalent give the same seconds;
        // any fraction is truncated toward zero.
        return (long)(dt.ToUniversalTime() - BASE_TIME).TotalSeconds;
    }

    //timestamp 시간값을 DateTime 값으로
    public static DateTime UnixTimeToDateTime(long t)
    {
        // Adds the seconds to the 1970 UTC base and then converts to the device's local zone;
        // utcServerTime skips that last step.
        return BASE_TIME.AddSeconds(t).ToLocalTime();
    }

    #endregion
}

/// <summary>
/// Holds one POST request and its bookkeeping; the network call starts as soon as the object is
/// constructed.
/// </summary>
public class DBRequest
{
    #region Private Properties

    private WWW m_www;

    private Action<DBResultSet> m_fnCallBack;
    private string[] m_sCustomInfos;
    private string m_sCaller = string.Empty;

    private float m_fStartTime;

    private string m_sParam = string.Empty;
    private string m_sHash = string.Empty;

    private bool m_bDisposed;

    #endregion

    #region Accessable Properties

    public Action<DBResultSet> fnCallBack
    {
        get
        {
            return m_fnCallBack;
        }
    }

    /// <summary>
    /// Reads as null after Dispose, which is how DBCommon and the status properties tell a
    /// timed-out request from a completed one; sURL reads the underlying object directly.
    /// </summary>
    public WWW www
    {
        get
        {
            return bDisposed ? null : m_www;
        }
    }

    public string[] sCustomInfos
    {
        get
        {
            return m_sCustomInfos;
        }
    }

    public string sCaller
    {
        get
        {
            return m_sCaller;
        }
    }

    public string sParam
    {
        get
        {
            return m_sParam;
        }
    }

    public string sHash
    {
        get
        {
            return m_sHash;
        }
    }

    public float fStartTime
    {
        get
        {
            return m_fStartTime;
        }
    }

    /// <summary>
    /// Measured in unscaled real time, so a timeScale of 0 does not pause the timeout.
    /// </summary>
    public float fTimepassed
    {
        get
        {
            return Time.realtimeSinceStartup - m_fStartTime;
        }
    }

    public bool bDisposed
    {
        get
        {
            return m_bDisposed;
        }
    }

    public string sURL
    {
        get
        {
            return (m_www != null ? m_www.url : string.Empty);
        }
    }

    /// <summary>
    /// Http Resonse Status 코드를 리턴한다. (1XX~5XX)
    /// 링크: https://developer.mozilla.org/en-US/docs/Web/HTTP/Response_codes
    /// </summary>
    /// <returns>상태코드</returns>
    public HttpStatusCode eHttpStatusCode
    {
        // Parses the X-STATUS response header as an integer; a timeout, a transport error or a
        // missing header all give NotFound, which is 404.
        get
        {
            if (www != null && www.error == null &&
                www.responseHeaders.ContainsKey("X-STATUS"))
            {
                return (HttpStatusCode)Convert.ToInt32(www.responseHeaders["X-STATUS"]);
            }

            return HttpStatusCode.NotFound;
        }
    }

    /// <summary>
    /// 서버에서 응답한 status 메세지
    /// </summary>
    /// <returns>status 메세지</returns>
    public string sHttpStatusMsg
    {
        get
        {
            if (www != null && www.error == null &&
                www.responseHeaders.ContainsKey("X-STATUS-MSG"))
            {
                return www.responseHeaders["X-STATUS-MSG"];
            }

            return null;
        }
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Only marks the request, so www reads as null from then on; further calls have no effect.
    /// </summary>
    public void Dispose()
    {
        if (!bDisposed)
        {
            m_bDisposed = true;
        }
    }

    #endregion

    #region Constructor / Destructor

    public DBRequest(string sURL)
    {
        _Create(sURL, null, null, null);
    }

    public DBRequest(string sURL, string[] sParams)
    {
        _Create(sURL, sParams, null, null);
    }

    public DBRequest(string sURL, string[] sParams, Action<DBResultSet> fnCallBack)
    {
        _Create(sURL, sParams, fnCallBack, null);
    }

    public DBRequest(string sURL, string[] sParams, Action<DBResultSet> fnCallBack, string[] sCustomInfos)
    {
        _Create(sURL, sParams, fnCallBack, sCustomInfos);
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Null parameters become a one-element array holding the text "null", so Params is sent as
    /// ["null"] and still gets a hash. The start time is taken right after the WWW is created, so
    /// the timeout counts from the moment of sending.
    /// </summary>
    private void _Create(string sURL, string[] sParams, Action<DBResultSet> fnCallBack, string[] sCustomInfos)
    {
        m_fnCallBack = fnCallBack;
        m_sCustomInfos = sCustomInfos;

        if (sParams == null)
        {
            sParams = new string[] { "null" };
        }

        // JSon Parameter
        m_sParam = Json.Serialize(sParams);
        // Param Hash
        m_sHash = DBCommon.GetHashWithSecretKey(m_sParam);

        // Create form
        WWWForm form = new WWWForm();
        form.AddField("Params", m_sParam);
        form.AddField("Hash", m_sHash);

        // Create WWW request
        m_www = new WWW(sURL, form);
        m_fStartTime = Time.realtimeSinceStartup;
    }

    private void _SaveCaller()
    {
    }

    #endregion
}
