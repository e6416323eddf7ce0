/*
 * Singleton bridge to Java methods on the current Unity activity for purchase dialogs, item
 * authorization and item use, each called by method name. The native side answers through the
 * public RequestFailed and PurchaseSuccessful methods, which relay to the "AppStore" GameObject.
 * It also calls AndroidLog, which keeps the latest log text in androidLog.
 */
using UnityEngine;

public class TStoreIAP : MonoBehaviour
{
    // Singleton
    private static TStoreIAP _instance = null;
    private static GameObject _objInstance;
    /// <summary>
    /// First access creates a persistent "TStoreIAP" GameObject. AddComponent runs Awake at once,
    /// so activity is cached before the instance is returned.
    /// </summary>
    public static TStoreIAP Instance
    {
        get 
        {
            if (_instance == null) 
            {
                _objInstance = new GameObject("TStoreIAP");
                _instance = _objInstance.AddComponent<TStoreIAP>();

                DontDestroyOnLoad(_objInstance);    
            }

            return _instance; 
        }
    }

    // Configurations
    public string appID = "YOUR_TSTORE_APP_ID";                 // TStore편을 참고하여 입력해야 하는 지점 (App>기본정보>전달정보)   - 2013.12.10일 업로드
    public string bpIP = string.Empty;          // TStore편을 참고하여 입력해야 하는 지점 (기본 소셜에서는 필요하지 않음)
    public int bpPort;                           // TStore편을 참고하여 입력해야 하는 지점 (기본 소셜에서는 필요하지 않음)

    // Java communication
    private AndroidJavaObject activity;
    public string androidLog;

    // Use this for initialization
    void Awake()
    {
        AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = jclass.GetStatic<AndroidJavaObject>("currentActivity");
    }

    void OnApplicationPause()
    {
        Debug.Log("OnApplicationPause()");
    }

    void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit()");
    }

    void OnApplicationFocus()
    {
        Debug.Log("OnApplicationFocus()");
    }

    public void InitActivity()
    {
        // Passes the object name "TStoreIAP" and the method name "InitActivity" to the activity.
        activity.Call("initActivity", "TStoreIAP", "InitActivity");
    }

    private void Initialize()
    {
        // Sends appID, bpIP and bpPort as currently set on the public fields.
        activity.Call("initAPLib", appID, bpIP, bpPort);
    }

    // TStore편을 참고하여 입력해야 하는 지점 (로그 출력)
    private void AndroidLog(string newAndroidLog)
    {
        androidLog = newAndroidLog;
    }

    public void RequestFailed()
    {
        GameObject targetObj = GameObject.Find("AppStore");
        // If no "AppStore" object exists, the message is dropped.
        if ( targetObj )
        {
            targetObj.SendMessage("RequestFailed");
        }
    }

    public void PurchaseSuccessful(string productID)
    {
        GameObject targetObj = GameObject.Find("AppStore");
        if ( targetObj )
        {
            targetObj.SendMessage("PurchaseSuccessful", productID);
        }
    }

    public void PopPurchaseDlg(string productID)
    {
        activity.Call("popPurchaseDlgWrapper", productID);
    }

    public void SendItemAuth(string productID)
    {
        activity.Call("sendItemAuthWrapper", productID);
    }

    public void SendItemWholeAuth()
    {
        activity.Call("sendItemWholeAuthWrapper");
    }

    public void SendItemUse(string productID)
    {
        activity.Call("sendItemUseWrapper", productID);    
    }
}
