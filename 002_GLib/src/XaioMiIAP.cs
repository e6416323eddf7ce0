/*
 * Runs one in-app purchase at a time through an Android Java plugin. Initialize loads the plugin
 * and calls InitIAB, SetReturn gives it this object's name for callbacks, and PurchaseItem maps a
 * store ID through ProductMap and places the order. m_OrderBeingProcessed holds the single pending
 * order. The OnIab callbacks read status strings, notify the AppStore object by SendMessage, log
 * through K1DBRequest, and clear the order so a new purchase can start. No purchase is placed
 * while m_Plugin is null.
 */
using UnityEngine;
using System.Collections.Generic;

public class XaioMiIAP : CDaemon<XaioMiIAP>{
	
	private	AndroidJavaClass	m_PluginClass			= null;
	private AndroidJavaObject	m_Plugin				= null;
	
	/// <summary>
	/// Non-null while a purchase is pending; PurchaseItem refuses new orders until
	/// _onTransactionFinished clears it.
	/// </summary>
	private	OrderInfo			m_OrderBeingProcessed	= null;

    private string m_UID = string.Empty;

	private static bool		_PrintDebug			= true;
	
	private static string	_bundleName			= "com.qualeza.XaioMI";
	private static string	_className			= "XaioMIPlugin";
	
	private const string	AppStoreObjName		= "AppStore";
	
	private const string	AppID				= "YOUR_XIAOMI_APP_ID";
	private const string	AppKey				= "YOUR_XIAOMI_APP_KEY";
	
	/// <summary>
	/// Maps the store IDs the game uses to the plugin's merchandise IDs. A store ID not listed here
	/// makes PurchaseItem return without creating an order.
	/// </summary>
	private static Dictionary<string, string>	ProductMap	= new Dictionary<string, string>()
	{
		{"10101"	, "com.xiaomi.ApocalypseKnights.code1"	},
		{"10102"	, "com.xiaomi.ApocalypseKnights.code2"	},
		{"10103"	, "com.xiaomi.ApocalypseKnights.code3"	}
	};
	
	private class OrderInfo
	{
		public	string m_MurchandiseID	= string.Empty;
		public	string m_Amount			= "1";

		public	string m_StoreID		= string.Empty;
		public  string m_OrderID		= string.Empty;

		public OrderInfo(string murchandiseID, string storeID)
		{
			m_MurchandiseID	= murchandiseID;
			m_StoreID		= storeID;
		}
	}
	
	//-------------------------------------------------------------------------
	void Start()
	{
		if(_PrintDebug)	Debug.Log("Hello XaioMiIAP!");
	}
	
	
	public void PurchaseItem(string storeID)
	{
		if(m_Plugin==null)
		{
			Debug.Log("lack of plugin for XioaMI");
			return;
		}
		
		if(m_OrderBeingProcessed!=null)
		{
			Debug.Log("involved in transaction already");
			return;
		}
		
		string murchandiseID	= string.Empty;
		if(!_GetMurchandiseID(storeID, out murchandiseID))
		{
			Debug.Log("Failed getting murchandise id for : "+storeID);
			return;
		}
		
		
		m_OrderBeingProcessed	= new OrderInfo(murchandiseID, storeID);
		// The order is stored before it is handed out, so a login callback with "30000" can resend
		// the same order later.
		_HandOutOrder(ref m_OrderBeingProcessed);
		

		
		if(_PrintDebug) Debug.Log("Order ID : "+m_OrderBeingProcessed.m_OrderID);
	}

	private bool _GetMurchandiseID(string storeID, out string murchandiseID)
	{
		murchandiseID	= string.Empty;
		return ProductMap.TryGetValue(storeID, out murchandiseID);
	}

	private void _HandOutOrder(ref OrderInfo info)
	{
		if (info == null)
		{
			return;
		}

		if(m_Plugin==null)
		{
			return;
		}
		
		// OfflinePurchase returns the order ID, which is kept on the order for the success and
		// failure log records.
		string orderID			= m_Plugin.Call<string>("OfflinePurchase", info.m_MurchandiseID, info.m_Amount);
		info.m_OrderID			= orderID;
	}

	public void Initialize()
	{		
		try
		{	
			m_Plugin				= new AndroidJavaObject(_bundleName+"."+_className);
			// A wrapper whose raw Java object pointer is zero is treated as a failed load and
			// dropped to null.
			m_Plugin				= (m_Plugin.GetRawObject() != System.IntPtr.Zero) ? m_Plugin : null;
			
			if(m_Plugin==null)
			{
				Debug.Log("Failed loading xiaomi library : "+_bundleName+"."+_className);
			}
			else
			{
				Debug.Log(m_Plugin.Call<string>("InitIAB", AppID, AppKey));
			}
		}
		catch(System.Exception e)
		{
			Debug.Log(e.ToString());
		}
	}	
	
	public void SetReturn()
	{
		string gameObjectName	= gameObject.name;
		
		try
		{
			m_Plugin.Call("SetHandler", gameObjectName);
		}
		catch(System.Exception e)
		{
			Debug.Log(e.ToString());
		}
	}

	public void XaioMILogin()
	{
		Debug.Log(m_Plugin.Call<string>("IABLogin"));
	}

	//-------------------------------------------------------------------------
	void OnIabLoginFinished (string msg)
	{
		if(_PrintDebug) Debug.Log("OnIabLoginFinished -> " + msg);

		// Only "30000" resends the pending order. "40000", "50000" and "60000" drop it, and any
		// other code leaves it pending.
		switch(msg)
		{
		case "30000" :
			{
				if(m_OrderBeingProcessed!=null)
				{
					_HandOutOrder(ref m_OrderBeingProcessed);
				}
			}
			break;
		case "40000" :
		case "50000" :
		case "60000" :
			{
				_onTransactionFinished();
			}break;
		case "70000" : // loading...
			{
				;
			}break;
		default:
			break;
		}
	}
	
	void OnIabPurchaseFinished (string msg)
    {
		if(_PrintDebug) Debug.Log("OnIabPurchaseFinished -> " + msg);
		// On success and on failure, AppStore is notified before the order is cleared, because the
		// notify methods read m_OrderBeingProcessed and return early once it is null. "80000"
		// starts a login and keeps the order pending.
		switch(msg)
		{
		case "30000" : // 购买成功
			{
				_NotifyPurchaseSuccess();
				_onTransactionFinished();
			}
			break;
		case "40000" : // 已拥有
			{
				_onTransactionFinished();
			}break;
		case "50000" : // 购买失败（显示日志）
			{
				_NotifyPurchaseFailed();
				_onTransactionFinished();
			}break;
		case "60000" : // 取消
			{
				_onTransactionFinished();
			}break;
		case "70000" : // loading...
			{
				;
			}break;
		case "80000" :
			{
				XaioMILogin();
			}break;
		default:
			break;
		}
    }

	private void _NotifyPurchaseFailed()
	{
		if(m_OrderBeingProcessed==null)
		{
			return;
		}

		Debug.Log("Purchase Failed : ");
		Debug.Log("Order ID : {0}" + m_OrderBeingProcessed.m_OrderID);
		Debug.Log("Murchandise ID : {0}" + m_OrderBeingProcessed.m_MurchandiseID);
		Debug.Log("Store ID : {0}" + m_OrderBeingProcessed.m_StoreID);
		
		var stateObj = GameObject.Find(AppStoreObjName);
		
		if (stateObj)
		{
			stateObj.SendMessage("RequestFailed");
		}

        // m_UID stays empty until SetXiaoMIUid runs, so records logged before then carry an empty
        // user ID.
        K1DBRequest.IapLogRecord(m_UID, "XiaoMI", m_OrderBeingProcessed.m_OrderID, m_OrderBeingProcessed.m_StoreID, "Fail", null);
	}
	
	private void _NotifyPurchaseSuccess()
	{
		if(m_OrderBeingProcessed==null)
		{
			return;
		}
		
		Debug.Log("Purchase Successed :");
		Debug.Log("Order ID : {0}" + m_OrderBeingProcessed.m_OrderID);
		Debug.Log("Murchandise ID : {0}" + m_OrderBeingProcessed.m_MurchandiseID);
		Debug.Log("Store ID : {0}" + m_OrderBeingProcessed.m_StoreID);
		
		var stateObj = GameObject.Find(AppStoreObjName);
		
		if (stateObj)
		{
			stateObj.SendMessage("PurchaseSuccessful", m_OrderBeingProcessed.m_StoreID);
		}

        K1DBRequest.IapLogRecord(m_UID, "XiaoMI", m_OrderBeingProcessed.m_OrderID, m_OrderBeingProcessed.m_StoreID, "Succeed", null);
	}
	
	private void _onTransactionFinished()
	{
		m_OrderBeingProcessed			= null;
	}

    /// <summary>
    /// Stores the user ID sent with the success and failure log records.
    /// </summary>
    private void SetXiaoMIUid(string Uid)
    {
        Debug.Log("XiaoMI UID : " + Uid);
        m_UID = Uid;
    }
	
}
