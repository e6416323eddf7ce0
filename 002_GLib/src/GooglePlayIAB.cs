/*
 * Bridges Unity to a native in-app billing helper, which Initialize builds from the public key and
 * this GameObject's name and which is then driven by method name. The native side reports back
 * through JSON strings handled by the jcb methods. A successful setup queries the inventory and
 * marks the component initialized. Purchase and inventory results go by product ID to the
 * "AppStore" GameObject through SendMessage, and successful purchases are consumed and logged
 * through K1DBRequest.IapLogRecord. Optional cbFunc delegates, kept in the three callback fields,
 * hear setup, purchase and consume outcomes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GooglePlayIAB : CDaemon<GooglePlayIAB>
{
    // (bool isSuccessed, string details/purchaseJsonInfo, string sign)
    public delegate void cbFunc(object[] retarr);
    
    /// <summary>
    /// Cached once in Awake from UnityPlayer.currentActivity.
    /// </summary>
    private AndroidJavaObject currentActivity;
    public Action onEventSetupFinished;

    static private bool _PrintDebug = true;
    /// <summary>
    /// Static, so it is shared by every instance. It must be set through PublicKey before
    /// Initialize builds the helper.
    /// </summary>
    static private String _publicKey = string.Empty;

    /// <summary>
    /// Set by Initialize to _setupResult. It receives a one-element array holding the setup
    /// outcome.
    /// </summary>
    private cbFunc iabSetupCB = null;
    private cbFunc iabPurchaseCB = null;
    /// <summary>
    /// Replaced on every Consume_InApp call, including with null when a purchase is consumed
    /// automatically.
    /// </summary>
    private cbFunc iabConsumeCB = null;

    /// <summary>
    /// Null until Initialize succeeds and again after Dispose. Methods that check it do nothing
    /// while it is null.
    /// </summary>
    private AndroidJavaObject mIABHelperObj = null;

    // -- "AppStore"
    const string _targetObjectName = "AppStore";
    private GameObject targetGameObject
    {
        get
        {
            GameObject i = GameObject.Find(_targetObjectName);
            return i;
        }
    }

    // -- var
    private bool _Initiailized = false;
    private bool _getInventoryCall = false;
    /// <summary>
    /// Joined as bundle + "." + class to name the Java class that Initialize instantiates.
    /// </summary>
    private string _bundleName = "com.QualeZa.tools";
    private string _className = "iabWrapper";
    private Dictionary<string, string> _mapInventory = new Dictionary<string, string>();
    private System.Text.Encoding _Base64Encode = System.Text.Encoding.UTF8;

    void Awake()
    {
        if (currentActivity == null)
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            currentActivity = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }

    void Start()
    {
        if (mIABHelperObj == null)
        {
            // -- player tell to init...
        }
    }

    // -- 來自calle : jcbOnIabSetupFinishedListener()
    void _setupResult(object[] args)
    {
        Debug.Log("=== setup result ===");
        // args[0] must be a bool. A false result leaves _Initiailized false and
        // onEventSetupFinished unfired.
        bool result = (bool)args[0];
        if (result)
        {
            mIABHelperObj.Call("queryInventory");
            if (null != onEventSetupFinished) onEventSetupFinished();
            _Initiailized = true;
        }
    }

    public static string PublicKey
    {
        // Write-only. The value is read once, when Initialize constructs the helper.
        set { _publicKey = value; }
    }

    public void queryProduct(string productID)
    {
        if (_PrintDebug)
        {
            Debug.Log("query product:" + productID);
            
        }
        // Unlike PurchaseItem there is no null check here, so calling this before Initialize has
        // built the helper throws NullReferenceException.
        mIABHelperObj.Call("queryProducts", productID);
    }

    public void Initialize()
    {
        // -- on initialize end callback. param: bool (0=fail,1=success)
        this.iabSetupCB = _setupResult;    

        // -- callback obj name
        string calleObjName = this.gameObject.name;
        string javaClzName = _bundleName + "." + _className;

        if (mIABHelperObj == null)
        {
            try
            {
                // The constructor receives the public key and this GameObject's name. If it
                // throws, the error is only logged and the helper stays null, so a later
                // Initialize call tries again.
                mIABHelperObj = new AndroidJavaObject(javaClzName, _publicKey, calleObjName);
            }
            catch (Exception ex)
            {
                Debug.Log(ex.ToString());
            }
        }
    }

    void Update()
    {
        if (mIABHelperObj != null
            && _Initiailized
            && !_getInventoryCall
            )
        {
            _getInventoryCall = true;
        }
    }

    void Dispose()
    {
        if (mIABHelperObj != null)
        {
            // The native helper is told to dispose before its Java reference is released. Nulling
            // the field makes a second Dispose do nothing and lets Initialize build a new helper.
            mIABHelperObj.Call("dispose");
            mIABHelperObj.Dispose();
            mIABHelperObj = null;
        }
    }

    void PurchaseResult(string result)
    {
    }

    void PurchaseSuccessed(string pid)
    {
        // Looked up by name on each call. If no "AppStore" object exists, the notice is dropped.
        GameObject targetObj = GameObject.Find(_targetObjectName);
        if (targetObj)
        {
            targetObj.SendMessage("PurchaseSuccessful", pid);
        }
    }

    void PurchaseFailed(string pid)
    {
        GameObject targetObj = GameObject.Find(_targetObjectName);
        if (targetObj)
        {
            // RequestFailed is sent without the product ID.
            targetObj.SendMessage("RequestFailed");
        }

    }
    // --pid is Product ID
    public void PurchaseItem(string pid)
    {
        if (mIABHelperObj != null)
        {
            int requestCode = 0; // --(在Google Play Flow應該是 1001
            string values = String.Empty;
            // The request code travels as a string, along with an empty extra-values string. With
            // no helper, the purchase is silently skipped.
            mIABHelperObj.Call("purchase", pid, requestCode.ToString(), values);
        }
    }

    public void Consume_InApp(string strPurchaseJsonInfo, string strSignature, cbFunc tmpIabConsumeCBFunc)
    {
        // The callback is stored even when no helper exists and replaces any earlier one, so only
        // the latest caller hears jcbOnConsumeFinishedListener.
        this.iabConsumeCB = tmpIabConsumeCBFunc;
        if (mIABHelperObj != null)
        {
            // Consumes under the "inapp" item type, using the purchase JSON and signature as
            // given.
            mIABHelperObj.Call("consume", "inapp", strPurchaseJsonInfo, strSignature);
        }
        if (_PrintDebug) Debug.Log("Consuming Purchase===");
    }

    #region callback

    private void jcbOnIabSetupFinishedListener(string msg)
    {
        Console.WriteLine("jcbOnIabSetupFinishedListener +++ " + msg);
        // MiniJSON yields a dictionary. "ret" must be the string "true" or "false". A message
        // without "ret" is ignored, which leaves setup unfinished.
        Dictionary<string, object> dict_Result = (Dictionary<string, object>)MiniJSON.Json.Deserialize(msg);
        if (dict_Result.ContainsKey("ret"))
        {
            string sRet = (string)dict_Result["ret"];

            if (sRet == "true")
            {
                //sent code = 1 to caller
                if (iabSetupCB != null)
                {
                    iabSetupCB(new object[] { true });
                }
            }
            else if (sRet == "false")
            {
                //sent code = 0 to caller
                if (iabSetupCB != null) iabSetupCB(new object[] { false });
            }
            else if (_PrintDebug)
            {
                Debug.Log("Unity-iabWrapper :cannot parse cache[ret], code=1");
            }
        }
    }

    /// <summary>
    /// IAB購買後回傳
    /// caller : com.android.test.iabunity.iabWrapper.mActivityResultHandler 
    /// </summary>
    /// <param name="msg">
    /// { "ret":"true", "productID":"","purchaseJs":"","sign":"","desc":"","errorCode":""
    /// }
    /// msg.ret       - true     : purchased successfully, false : purchase failed
    /// msg.productID - product id that buy successfully/fail
    /// msg.purchaseJs- Purchase information (Json) that Google Play returned as result of successful purchase
    /// msg.sign      - Purchase server verification data
    /// msg.desc      - Purchase result description
    /// msg.errorCode - error code when purchase failed
    /// </param>
    private void jcbOnIabPurchaseFinished(string msg)
    {
        Console.WriteLine("jcbOnIabPurchaseFinished +++ " + msg);
        CJsonValue js = new CJsonValue(msg);
        if (_PrintDebug)
        {
            Debug.Log("jcbOnIabPurchaseFinished Js:" + msg);
        }

        if (_PrintDebug) Debug.Log("jcbOnIabPurchaseFinished ====1");


        // CJsonValue.Get falls back to false when "ret" is missing.
        bool isRspOk   = js.Get<bool>("ret", false);
        string strSign = string.Empty;
        string strPurchaseJsonInfo = string.Empty;
        try
        {
            // purchaseJs holds Base64 of UTF-8 purchase JSON. A missing field or bad Base64
            // throws, and the catch turns the response into a failure even when ret was true.
            strPurchaseJsonInfo =
                System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)js["purchaseJs"]));
            if (_PrintDebug) Debug.Log("jcbOnIabPurchaseFinished ====2");
            strSign = (string)js["sign"];
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
            isRspOk = false;
        }
        
        if (_PrintDebug)
        {
            Debug.Log("Purchase Result Js:" + strPurchaseJsonInfo);
            Debug.Log("Purchase Result sign:" + strSign);
        }

        bool brequestPurchaseSucc = false;
        if (isRspOk)
        {
            if (iabPurchaseCB != null)
            {
                // On success the callback gets desc, not the decoded purchase JSON, together with
                // the signature.
                object[] arrRetVal = { true, (string)js["desc"], strSign };

                iabPurchaseCB(arrRetVal);
            }
            brequestPurchaseSucc = true;

        }
        else if(!isRspOk)
        {
            if (iabPurchaseCB != null)
            {
                object[] arrRetVal = { false, String.Empty, String.Empty };
                iabPurchaseCB(arrRetVal);
            }
            
            // A failed purchase that carries a product ID notifies AppStore with RequestFailed.
            string strOrgPID = js.Get<string>("productID", string.Empty);
            if (strOrgPID != string.Empty)
            {
                PurchaseFailed(strOrgPID.ToString());
            }

            // -- 2014 1/14
            int respCode = js.Get<int>("responseCode", 0);
            // A responseCode of 7 is still routed into the success path below. AppStore then
            // receives RequestFailed followed by PurchaseSuccessful for the same product, and the
            // purchase is consumed.
            if (respCode == 7)
            {
                brequestPurchaseSucc = true;
            }
        }
        else if (_PrintDebug)
        {
            Debug.Log("Unity-iabWrapper  :cannot parse cache[ret], code=2");
        }

        // Reached when ret was true or when a failure had responseCode 7. It acts only if
        // productID is non-empty.
        if (brequestPurchaseSucc)
        {
            string strOrgPID = js.Get<string>("productID", string.Empty);
            if (strOrgPID != string.Empty)
            {
                // The order here is: notify AppStore, consume with no callback (which clears
                // iabConsumeCB), then log the order.
                PurchaseSuccessed(strOrgPID.ToString());

                // -- 2014 1/14
                Consume_InApp(strPurchaseJsonInfo, strSign, null);

                // The uid comes from the stored "CurrentPlayer" value. orderId is read from the
                // decoded purchase JSON and is empty if absent.
                string uid = MPlayerPrefab.GetStringUnique("CurrentPlayer", string.Empty);

                JSONObject Js = new JSONObject(strPurchaseJsonInfo);
                GLib.GUtJsSerializeRead sr = new GLib.GUtJsSerializeRead(Js);
                string orderId = sr.ReadString("orderId", string.Empty);

                // Logs the whole decoded purchase JSON under the "GooglePlay" channel with status
                // "success".
                K1DBRequest.IapLogRecord(uid, "GooglePlay", orderId, strPurchaseJsonInfo, "success", null);
            }
        }
    }

    /// <summary>
    /// Call : doChkLicActivity
    /// </summary>
    /// <param name="msg">{"ret":"true","desc":"","errorCode":""}
    /// msg.ret – true : Product consumption successful , false : Product consumption failed
    /// msg.desc – Product consumption result description
    /// msg.errorCode – Error code when query failed </param>
    private void jcbOnConsumeFinishedListener(string msg)
    {
        if (_PrintDebug)
        {
            Debug.Log("jcbOnConsumeFinishedListener +++" + msg);
        }

        // Uses the same "ret" contract as setup. On "true" the message must also carry "desc" and
        // "sign", because indexing a missing key throws KeyNotFoundException.
        Dictionary<string, object> dict_Result = (Dictionary<string, object>)MiniJSON.Json.Deserialize(msg);
        if (dict_Result.ContainsKey("ret"))
        {
            string sRet = (string)dict_Result["ret"];

            if (sRet == "true")
            {
                //sent code = 1 to caller
                if (iabConsumeCB != null)
                {
                    iabConsumeCB(new object[] { true, (string)dict_Result["desc"], (string)dict_Result["sign"] });
                }
            }
            else if (sRet == "false")
            {
                //sent code = 0 to caller
                if (iabConsumeCB != null) iabConsumeCB(new object[] { false, String.Empty, String.Empty });
            }
            else if (_PrintDebug)
            {
                Debug.Log("Unity-iabWrapper :cannot parse cache[ret], code=3");
            }
        }


    }

    /// <summary>
    /// Reads inventory.sku and inventory.purchase from the reply. SKU entries are only
    /// Base64-decoded and logged. For each purchase entry, JsData is decoded to purchase JSON, its
    /// productId is reported to AppStore as successful, and the purchase is then consumed with its
    /// signature.
    /// </summary>
    void jcbOnQueryInventoryFinished(string msg)
    {
        if (_PrintDebug)
        {
            Debug.Log("Unity-iabWrapper : get Inventory.. " + msg);
        }
        JSONObject jRoot = new JSONObject(msg);
        JSONObject jInventory = jRoot.GetField("inventory");

        GLib.GUtJsSerializeRead reader = new GLib.GUtJsSerializeRead(jInventory);

        // -- get sku
        JSONObject skuObj = reader.ReadObject("sku");
        JSONObject purchaseObj = reader.ReadObject("purchase");

        int iSKUCount = 0;
        for (int i = 0; i < skuObj.list.Count; ++i)
        {
            JSONObject js = (JSONObject)skuObj.list[i];
            // -- data prop
            JSONObject fieldJsData = js.GetField("JsData");
            if (fieldJsData && fieldJsData.IsString())
            {
                // -- Base64decode : JsData
                string JsData = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(fieldJsData.str));
                ++iSKUCount;
                if (_PrintDebug)
                {
                    Debug.Log(iSKUCount.ToString() + " :: " + JsData);
                }
                JSONObject jSKUData = new JSONObject(JsData);
            }
        }

        int iPurchaseCount = 0;
        foreach(JSONObject js in purchaseObj.list)
        {
            // -- data prop
            GLib.GUtJsSerializeRead rd = new GLib.GUtJsSerializeRead(js);

            string JsData = rd.ReadString("JsData", string.Empty);
            string sSign = rd.ReadString("sign", string.Empty);
            string JsItemType = rd.ReadString("ItemType", string.Empty);

            // -- Base64decode : JsData
			
            if (JsData != string.Empty)
            {
                JsData = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(JsData));
                ++iPurchaseCount;
                if (_PrintDebug)
                {
                    Debug.Log(iPurchaseCount.ToString() + " :: " + JsData);
                }

                JSONObject jPurchaseData = new JSONObject(JsData);
            }

            JSONObject jPurchaseData1 = new JSONObject(JsData);
            GLib.GUtJsSerializeRead rdd = new GLib.GUtJsSerializeRead(jPurchaseData1);
            string sPID = rdd.ReadString("productId", string.Empty);
            if (sPID != string.Empty)
            {
                // Reported before the consume call below, which runs for every purchase entry,
                // even one whose productId read as empty.
                PurchaseSuccessed(sPID);
            }

            // -- 我們會把此次achieve的sku金額自動還給google play
            Consume_InApp(JsData, sSign, null);
        }
    }
    /// <summary>
    /// For each SKU, decodes its JSON, reads price and productId, and sends "productId:price:sign"
    /// to AppStore as QueryItemSuccess.
    /// </summary>
    void jcbOnQueryProductFinished(string msg)
    {
        // -- 如果 ItemType = "inapp" ，代表是商品的資訊。
        // -- 如果 ItemType = "subs"  ，代表是訂閱類商品的資訊。
        if (_PrintDebug)
        {
            Debug.Log("Unity-iabWrapper : get Products.. " + msg);
        }

        GameObject targetObj = GameObject.Find(_targetObjectName);

        // -- 目前android only
        JSONObject jRoot = new JSONObject(msg);
        JSONObject jInventory = jRoot.GetField("inventory");
        
        GLib.GUtJsSerializeRead reader = new GLib.GUtJsSerializeRead(jInventory);

        // -- get sku
        JSONObject skuObj = reader.ReadObject("sku");
        JSONObject purchaseObj = reader.ReadObject("purchase");

        int iSKUCount = 0;
        for (int i = 0; i < skuObj.list.Count; ++i)
        {
            JSONObject js = (JSONObject)skuObj.list[i];
            // -- data prop
            JSONObject fieldJsData = js.GetField("JsData");
            if (fieldJsData && fieldJsData.IsString())
            {
                // -- Base64decode : JsData
                string JsData = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(fieldJsData.str));
                ++iSKUCount;
                if (_PrintDebug)
                {
                    Debug.Log(iSKUCount.ToString() + " :: " + JsData);
                }

                JSONObject jSKUData = new JSONObject(JsData);

                GLib.GUtJsSerializeRead rd = new GLib.GUtJsSerializeRead(jSKUData);
                string sPrice = rd.ReadString("price", string.Empty);

                // -- 處理 price = 55xx,xx  日幣double-byte
                string sSignPrice = string.Empty;
                string sPurePrice = string.Empty;
                // Splits the price text: digits, commas and periods go to sPurePrice, and any
                // other non-whitespace character goes to sSignPrice. For example, "NT$ 150.00"
                // gives "150.00" and "NT$".
                char[] delimiterChars = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', ',', '.' };
                foreach (var c in sPrice)
                {
                    bool IsNumOrComma = false;
                    foreach (var x in delimiterChars)
                    {
                        if (x == c)
                        { IsNumOrComma = true; break; }
                    }

                    if (IsNumOrComma)
                    {
                        sPurePrice += c;
                    }
                    else if (!Char.IsWhiteSpace(c))
                    {
                        sSignPrice += c;
                    }
                }

                string sPID = rd.ReadString("productId", string.Empty);
                // For productId "gem_10" and price "NT$ 150.00" this sends "gem_10:NT$
                // 150.00:NT$". The full price text is sent, so splitting on ':' yields three
                // fields only if the price itself contains no colon.
                string sSend = String.Format("{0}:{1}:{2}", sPID, sPrice, sSignPrice);
                if (targetObj)
                {
                    targetObj.SendMessage("QueryItemSuccess", sSend);
                }
            }
        }
    }
	#endregion
}
