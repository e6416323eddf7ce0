/*
 * Bridges in-app purchases to a Java mediator class on Android. Initialize creates the mediator
 * once and hands it this GameObject's name, and PurchaseItem forwards a product ID to it. Results
 * arrive as JSON strings in the jcb methods, which read uid, transid and productID. They tell the
 * AppStore object of success or failure by SendMessage and log a record through K1DBRequest.
 * PurchaseItem does nothing until Initialize has succeeded.
 */
using UnityEngine;
using System;
using LitJson;

internal class TWMStoreIAP : CDaemon<TWMStoreIAP>
{
	private const string _targetObjectName		= "AppStore";
	
	private AndroidJavaObject	_mTWMIAP			= null;
	
	public TWMStoreIAP()
	{
		
	}
	
	//-------------------------------------------------------------------------
	public void Initialize()
	{
		const string jarClass = "com.QualeZa.twmmarket.TWMMediator";
		string targetObj = gameObject.name;
		
		if (_mTWMIAP == null)
		{
			try
			{			
				AndroidJavaClass cls = new AndroidJavaClass(jarClass);
				// Passes this GameObject's name to the Java side. Any exception is only logged and
				// leaves _mTWMIAP null, so later purchase calls are skipped.
				_mTWMIAP		= cls.CallStatic<AndroidJavaObject>	("StartWithUnity", targetObj);
			}
			catch(Exception e)
			{
				UnityEngine.Debug.Log(e.ToString());
			}
		}
	}
	
	public void PurchaseItem(string productID)
	{
		if(_mTWMIAP==null) return;
		
		_mTWMIAP.Call("callAA", productID);
		
	}
	
	/*
	 * AA 紀錄回傳
	 * */
	private void jcbAAResult(string js)
	{
		JSONObject	r1		= new JSONObject(js);
		GLib.GUtJsSerializeRead	r2		= new GLib.GUtJsSerializeRead(r1);
		
	    string strUserID        = r2.ReadString("uid", "-1");
		string strUserSerial    = r2.ReadString("transid", "-1");
		string strProductID     = r2.ReadString("productID", string.Empty);
	    // The response code is fixed at "0" here, while jcbBillingStatus reads it from desc.
	    string strResp_code     = "0";
			
		K1DBRequest.TWMIapLogRecord(strUserID, strUserSerial, strProductID, strResp_code, null);
	}

	/*
	 * IAP 購買結果
	 * */
	private void jcbBillingStatus(string js)
	{
		JSONObject	r1		= new JSONObject(js);
		GLib.GUtJsSerializeRead	r2		= new GLib.GUtJsSerializeRead(r1);
		
		string strCode        = r2.ReadString("code", "-1");
		string strUserID        = r2.ReadString("uid", "-1");
		string strUserSerial    = r2.ReadString("transid", "-1");
		string strProductID     = r2.ReadString("productID", string.Empty);
		string strResp_code     = r2.ReadString("desc", "0");
	
		// Only code "0" with a non-empty productID reports PurchaseSuccessful; any other code
		// reports RequestFailed. Every call is logged below, whatever the outcome.
		if (strCode == "0")
		{
            if (strProductID != string.Empty)
            {
				var stateObj = GameObject.Find(_targetObjectName);
				if (stateObj) {
					stateObj.SendMessage("PurchaseSuccessful", strProductID);
				}
            }
		}
		else
		{
			var stateObj = GameObject.Find(_targetObjectName);
			if (stateObj) {
				stateObj.SendMessage("RequestFailed");
			}
		}
		
		K1DBRequest.TWMIapLogRecord(strUserID, strUserSerial, strProductID, strResp_code, null);
	}
	
	private void jcbCheckStatus(string js)
	{
	}
}
