/*
 * Routes in-app purchases to one of several Android billing back ends through static delegates.
 * Initialize tests each payment method in a fixed order (TSTORE, GOOGLEPLAY, TWM, CHT, CMGC,
 * XiaoMI). It calls SetPaymentMethod for every one enabled in CommonData.PaymentMethod, so the
 * last enabled method decides PurchaseItem, PayWith and ProductPrefix. CallPurchase and
 * CallSearchItem turn a game product ID into a store ID by adding a prefix and, for TWM and CHT,
 * mapping through a table. GetGameProductID reverses this for IDs returned by a store.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidStoreManager 
{
    public delegate void FnSetup( Dictionary<string, object> sParam );
    public delegate void FnPurcharseItem( string ProductID );
    public delegate void FnSearchItem( string ProductID );
    public delegate void FnSearchItemByList( List<string> lstProductID );
	
	/// <summary>
	/// Prepended to every game product ID before it is sent to a store; each SetPaymentMethod
	/// branch that sets it overwrites the previous value.
	/// </summary>
	public static string ProductPrefix = string.Empty;
	public static FnSetup Setup = null;
	public static FnPurcharseItem PurchaseItem = null;
	public static FnSearchItem SearchItem = null;
    public static FnSearchItemByList SearhcItemByList = null;
    /// <summary>
    /// Keyed by game product ID, valued by the store's own ID; GetGameProductID searches them by
    /// value to go back.
    /// </summary>
    public static Dictionary<string,string> ProductMapping_TWM = new Dictionary<string, string>();
    public static Dictionary<string, string> ProductMapping_CHT = new Dictionary<string, string>();

    public static CommonData.EPayment PayWith = CommonData.EPayment.GOOGLEPLAY;

    /// <summary>
    /// A method counts as enabled only if its key is present and true. A passing test also switches
    /// the active method at once, which is why the order of the checks in Initialize matters.
    /// </summary>
    static bool _TestPayment(CommonData.EPayment payment)
    {
        if (CommonData.PaymentMethod.ContainsKey(payment) && CommonData.PaymentMethod[payment])
        {
            AndroidStoreManager.SetPaymentMethod(payment);
            return true;
        }

        return false;
    }
	public static void Initialize( Action act )
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        if (_TestPayment(CommonData.EPayment.TSTORE))
        {
            param.Add("appID", "YOUR_TSTORE_APP_ID");
            param.Add("ip", string.Empty);
            param.Add("port", 0);
            // Set after SetPaymentMethod, whose TSTORE branch leaves the prefix alone; a later
            // enabled method can still replace it.
            ProductPrefix = "0";
            TStoreIAP.Instance.InitActivity();
        }

        if (_TestPayment(CommonData.EPayment.GOOGLEPLAY))
        {
            // The caller's action is handed only to Google Play; with Google Play disabled, this
            // method never passes it on.
            CDaemon<GooglePlayIAB>.Instance.onEventSetupFinished = act;
            CDaemon<GooglePlayIAB>.Instance.Initialize();
        }

        if (_TestPayment(CommonData.EPayment.TWM))
        {
            // Maps each game product ID to the TWM store ID that is appended after the "INT08"
            // prefix.
            ProductMapping_TWM = new Dictionary<string, string>()
            {
                {"10101", "110000060"},
                {"10102", "110000090"},
                {"10103", "110000150"},
                {"10104", "110000300"},
                {"10105", "110000600"},
                {"10106", "110001050"},
                {"10107", "110001800"}
            };
        }

        if (_TestPayment(CommonData.EPayment.CHT))
        {
            ProductMapping_CHT = new Dictionary<string, string>()
            {
                {"10101", "01"},
                {"10102", "02"},
                {"10103", "03"},
                {"10104", "04"},
                {"10105", "05"},
                {"10106", "06"},
                {"10107", "07"},
                {"10108", "08"},
            };
        }

        if (_TestPayment(CommonData.EPayment.CMGC))
        {
            // China Mobile keeps its own mapping, since its PurchaseItem looks up the billing code
            // itself and ProductPrefix stays empty for it.
            CDaemon<ChinaMobile>.Instance.productMapping = new Dictionary<string, string>()
            {
                {"10101", "000"},
                {"10102", "001"},
                {"10103", "002"},
                {"10104", "003"},
                {"10105", "004"},
                {"10106", "005"},
                {"10107", "006"},
                {"10108", "007"}
            };

            // Relays the billing outcome to the "AppStore" object by SendMessage:
            // PurchaseSuccessful with the game product ID on success, and RequestFailed for every
            // other result.
            CDaemon<ChinaMobile>.Instance.eventHandler += (productID, result) =>
            {
                GameObject billingController = GameObject.Find("AppStore");
                if (billingController == null)
                {
                    Debug.LogError("[ChinaMobile] There is no game objects to handle billing result.");
                    return;
                }

                if (result == ChinaMobile.billingResult.success)
                {
                    billingController.SendMessage("PurchaseSuccessful", productID);
                }
                else
                {
                    billingController.SendMessage("RequestFailed");
                }
            };
        }

        if (_TestPayment(CommonData.EPayment.XiaoMI))
        {
            CDaemon<XaioMiIAP>.Instance.Initialize();
            //Callback from Pay
            CDaemon<XaioMiIAP>.Instance.SetReturn();
        }
	}

	public static void SetPaymentMethod(CommonData.EPayment ePayment)
    {
        if(ePayment == CommonData.EPayment.GOOGLEPLAY)
        {
            Debug.Log("AndroidStoreManager: pay with google billing");
            ProductPrefix = "ak";
            // Only Google Play assigns SearchItem, and the delegate stays assigned even if a later
            // method replaces PurchaseItem.
            SearchItem = CDaemon<GooglePlayIAB>.Instance.queryProduct;
            PurchaseItem = CDaemon<GooglePlayIAB>.Instance.PurchaseItem;
            PayWith = CommonData.EPayment.GOOGLEPLAY;
        }
        else if(ePayment == CommonData.EPayment.TWM)
        {
            Debug.Log("AndroidStoreManager: pay with TWM billing");
            ProductPrefix = "INT08";
            CDaemon<TWMStoreIAP>.Instance.Initialize();
            PurchaseItem = CDaemon<TWMStoreIAP>.Instance.PurchaseItem;
            PayWith = CommonData.EPayment.TWM;
        }
        else if(ePayment == CommonData.EPayment.TSTORE)
        {
            PurchaseItem = TStoreIAP.Instance.PopPurchaseDlg;
            PayWith = CommonData.EPayment.TSTORE;
        }
        else if (ePayment == CommonData.EPayment.CHT)
        {
            CDaemon<HamiMarket>.Instance.Initialize();
            ProductPrefix = "com.CHT.ApocalypseKnights.";
            ProductPrefix = "com.CHT.ApocalypseKnights.";
            PurchaseItem = CDaemon<HamiMarket>.Instance.PurchaseItem;
            PayWith = CommonData.EPayment.CHT;
        }
        else if (ePayment == CommonData.EPayment.CMGC)
        {
            ProductPrefix = string.Empty;
            PurchaseItem = CDaemon<ChinaMobile>.Instance.PurchaseItem;
        }
        else if (ePayment == CommonData.EPayment.XiaoMI)
        {
            PurchaseItem = CDaemon<XaioMiIAP>.Instance.PurchaseItem;
            PayWith = CommonData.EPayment.XiaoMI;
            ProductPrefix = string.Empty;
        }
        else
        {
            return;
        }
        
        // Every recognised method ends here, so PayWith is also set for CMGC; an unknown value
        // returns early and changes nothing.
        PayWith = ePayment;
    }

	public static void CallPurchase( string sProductID )
	{
        // Without a network connection, it shows content message UI_CONTENTID_100104 with line
        // breaks removed and sends nothing to the store.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            string tmp = CommonData.UIContent(CommonData.UIContentMsg.UI_CONTENTID_100104).Replace("\n", string.Empty);
            CUISystemMsg.Popup(tmp);
            return;
        }

        // Example: game ID "10101" becomes "INT08110000060" under TWM,
        // "com.CHT.ApocalypseKnights.01" under CHT and "ak10101" under Google Play. An ID missing
        // from the TWM or CHT table throws KeyNotFoundException.
        if (PayWith == CommonData.EPayment.TWM)
            sProductID = ProductPrefix + ProductMapping_TWM[sProductID];
        else if (PayWith == CommonData.EPayment.CHT)
            sProductID = ProductPrefix + ProductMapping_CHT[sProductID];
        else
            sProductID = ProductPrefix + sProductID;

		// With no purchase delegate set, the call does nothing.
		if( PurchaseItem != null)
			PurchaseItem (sProductID);
	}

	public static void CallSearchItem( string sProductID )
	{
		// Only the prefix is added here; no table mapping is applied.
		sProductID = ProductPrefix + sProductID;
		if( SearchItem != null)
			SearchItem (sProductID);
	}

    public static string GetGameProductID(string sProductID)
    {
        string srcProductID = sProductID;

        if (PayWith == CommonData.EPayment.GOOGLEPLAY)
        {
            // Google Play IDs lose their first ProductPrefix.Length characters without a prefix
            // check, so "ak10101" gives "10101".
            return srcProductID.Substring(ProductPrefix.Length, srcProductID.Length - ProductPrefix.Length);
        }
        else if(PayWith == CommonData.EPayment.XiaoMI)
        {
            return sProductID;
        }

        // Other stores strip the prefix only if it is present, then look up the store ID by value
        // in the TWM or CHT table: "INT08110000060" gives "110000060" and then "10101". An ID
        // without the prefix, or a store ID with no table entry, comes back as it stands.
        // Substring throws ArgumentOutOfRangeException if the ID is shorter than the prefix.
        if (srcProductID.Substring(0,ProductPrefix.Length) == ProductPrefix)
        {
            srcProductID = srcProductID.Substring(ProductPrefix.Length, srcProductID.Length - ProductPrefix.Length);

            Dictionary<string, string> productMapping = null;

            if (PayWith == CommonData.EPayment.TWM)
                productMapping = ProductMapping_TWM;
            else if (PayWith == CommonData.EPayment.CHT)
                productMapping = ProductMapping_CHT;

            if (productMapping != null)
            {
                foreach (var i in productMapping)
                {
                    if (srcProductID == i.Value)
                    {
                        srcProductID = i.Key;
                        break;
                    }
                }
            }
        }
        Debug.Log("GetGameProductID = " + srcProductID);
        return srcProductID;
    }
}
