/*
 * Wraps a native market mediator that Initialize builds from this GameObject's name, and forwards
 * purchase, product query, restore and market-page requests to it by method name. Those request
 * methods call _mHami directly, so they throw NullReferenceException until Initialize has
 * succeeded. Replies come back as JSON to msgReceiver. It reports purchase success or failure to
 * the "AppStore" GameObject and logs successful purchases through K1DBRequest.IapLogRecord.
 */
using System;
using UnityEngine;

public class HamiMarket : CDaemon<HamiMarket>
{
    // -- define
    const string _targetObjectName = "AppStore";

    // -- native client
    AndroidJavaObject _mHami;

    // ----
    public void Initialize()
    {
        string _subBundleName = "com.QualeZa.tools.hamiMarketMediator";
        string _subCalleeObjName = this.gameObject.name;

        if (_mHami == null)
        {
            try
            {
                // If construction throws, the error is only logged and _mHami stays null. A later
                // Initialize call tries again.
                _mHami = new AndroidJavaObject(_subBundleName, _subCalleeObjName);
            }
            catch (Exception ex)
            {
                Debug.Log(ex.ToString());
            }
        }
    }

    public void PurchaseItem(string productID)
    {
        _mHami.Call("purchaseItem", productID);
    }

    /// <summary>
    /// native : productID is product sku
    /// </summary>
    /// <param name="productID"></param>
    public void QueryProduct(string prodcutID)
    {
        _mHami.Call("queryProducts", prodcutID);
    }

    public void showUpdateMarket()
    {
        _mHami.Call("showHamiInMarket");
    }
    /// <summary>
    /// restore : all item
    /// </summary>
    public void restoreRequest()
    {
        _mHami.Call("restoreRequest");
    }

    // -- msg Obj , for simple test cases admin hami...
    public void msgReceiver(string sJs)
    {
        JSONObject js = new JSONObject(sJs);
        GLib.GUtJsSerializeRead jsSerRead = new GLib.GUtJsSerializeRead(js);
        string sCallerTag = jsSerRead.ReadString("tag", string.Empty);

        // A missing "ret" defaults to "false" and so counts as a failure.
        string sResult = jsSerRead.ReadString("ret", "false");
        //--msg sample
        //  {"ret"      : "true",
        //   errMessage : "",
        //   sendMsgObj : "AppStore",
        //   tag:       : "querryitem",
        //   productID  : "prodcutA...richman,prodcutB...bankrupt",
        //   productName: "101107",
        //   price      : "50"}

        if (sResult != "true")
        {
            // Failures are reported only for the "purchase" tag. Failures under any other tag are
            // silent.
            if (sCallerTag == "purchase")
            {
                GameObject targetObj = GameObject.Find(_targetObjectName);
                if (targetObj)
                {
                    targetObj.SendMessage("RequestFailed");
                }
            }
            return;
        }

        // Only "purchase" is acted on. The other listed tags, and any unknown tag, do nothing.
        switch (sCallerTag)
        {
            case "transtat" : break;
            case "productlist" : break;
            case "restore": break;
            case "purchase" : _ParsePurchase(jsSerRead); break;
        }
        
    }

    private void _ParsePurchase(GLib.GUtJsSerializeRead reader)
    {
        // -- {"productID":"LTL","tid":"1306080752255","receipt":"","date":"2013/06/08 07:52:21 GMT+8","ret":"true"}
        string tmpPID = reader.ReadString("productID", string.Empty);
        string tmpTID = reader.ReadString("tid", string.Empty);
        string tmpReceipt = reader.ReadString("receipt", string.Empty);
        string tmpDate = reader.ReadString("date", string.Empty);
        string tmpRet = reader.ReadString("ret", string.Empty);
        
        if (tmpPID != null)
        {
            GameObject targetObj = GameObject.Find(_targetObjectName);
            if (targetObj)
            {
                targetObj.SendMessage("PurchaseSuccessful", tmpPID);
            }
        }
		string uid =    MPlayerPrefab.GetStringUnique("CurrentPlayer",string.Empty);

		// Compacts the whole reply JSON for the log. Tabs and newlines are removed, double quotes
		// become single quotes, and the space after ", " and ": " before a quote is dropped. For
		// example, {"tid": "1", "ret": "true"} becomes {'tid':'1','ret':'true'}.
		string strPayment = reader.m_jsObj.ToString ().Replace ("\t", string.Empty).Replace("\"", "'").Replace(", '", ",'").Replace(": '", ":'").Replace("\n", string.Empty); 

        // The transaction ID tid is logged as the order ID under the "Hami" channel.
        K1DBRequest.IapLogRecord(uid, "Hami", tmpTID, strPayment, "success", null);
    }
}
