/*
 * Receives store results as string messages and passes them on to the registered StorePage and
 * dialogs. It also keeps a cache of product prices and, once a pay method is chosen, starts an
 * Android purchase of CacheProductID. SetStorePage has to be called before purchase results
 * matter, and CacheProductID must be set before SetPayMethod. The price cache is created in Start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IAppStore : MonoBehaviour
{
    private CommonData.EPayment m_ePayWith = CommonData.EPayment.GOOGLEPLAY;

    StorePage m_pStorePage;

    /// <summary>
    /// Keys are lower-cased product IDs and values are price strings.
    /// </summary>
    Dictionary<string, string> m_priceCached;

    private string m_currencySymbol;
    public string CurrencySymbol
    {
        get
        {
            return m_currencySymbol;
        }
    }

    public string CacheProductID;

    void Start()
    {
        m_priceCached = new Dictionary<string, string>();
    }


    void Update()
    {
        
    }

    public void SetStorePage(StorePage store_page)
    {
        m_pStorePage = store_page;
    }

    //pre-define message
    public void RequestFailed()
    {
        // Purchase results are dropped while no store page is set; Unity's bool conversion is also
        // false for a destroyed page.
        if (m_pStorePage)
        {
            m_pStorePage.BuyMoneyItemFailed();
            CUICheckDialog.Close();

            // Only this operator gets the extra failure dialog.
            if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR) {
                CUICheckDialogSmall.Popup(null, CommonData.UIContent(300004), CommonData.UIContent(300005), null, null);
            }
        }
    }

    public void PurchaseSuccessful(string productID)
    {
        if (m_pStorePage)
        {
            m_pStorePage.BuyMoneyItemSuccess(productID);
            CUICheckDialog.Close();
        }
    }

    //Add rate request
    public void RateRequest()
    {
        // RateReward is set only while the GotRateReward key is absent.
        if (!MPlayerPrefab.HasKey("GotRateReward"))
        {
            MPlayerPrefab.SetIntUnique("RateReward", 1);
        }
    }

    //Query item information
    public void QueryItemSuccess(string productID)
    {
        Debug.Log("Query appstore product : " + productID);
        
        //split string
        string[] split_words = productID.Split(':');
        // The message has the form id:price or id:price:symbol. For "coin_a:1.99:USD" the key is
        // "coin_a", the price "1.99" and the symbol "USD".
        if (split_words.Length == 3)
        {
            m_currencySymbol = split_words[2];
        }
        // With no colon, split_words[1] throws; the exception is caught and logged. A repeated ID
        // keeps its first price.
        try           //Cache data
        {
            if (!m_priceCached.ContainsKey(split_words[0].ToLower()))
            {
                Debug.Log(string.Format("add key {0}, value {1}", split_words[0], split_words[1]));
                m_priceCached.Add(split_words[0].ToLower(), split_words[1]);
            }
            else
            {
                    Debug.Log("key " + split_words[0] + " already exist");
                }
        }
        catch (Exception e)
        {
            Debug.Log(string.Format("ERROR: {0}", e));
        }
    }

    public bool GetPriceInfo(string productID, ref string sCost)
    {
        // Lowercasing makes the lookup match the cache's keys. On a miss sCost is left unchanged.
        if (m_priceCached.ContainsKey(productID.ToLower()))
        {
            sCost = m_priceCached[productID.ToLower()];
            return true;
        }
        return false;
    }

    public void SetPayMethod(string paywith)
    {
        Debug.Log("paywith = " + paywith);
        CommonData.EPayment paywithResult = CommonData.EPayment.GOOGLEPLAY;
        // "0" selects TWM and any other number selects GOOGLEPLAY. Non-numeric text makes
        // Int32.Parse throw before the purchase starts.
        switch (Int32.Parse(paywith))
        {
            case 0:
                paywithResult = CommonData.EPayment.TWM;
                break;
            case 1:
                paywithResult = CommonData.EPayment.GOOGLEPLAY;
                break;
            default:
                paywithResult = CommonData.EPayment.GOOGLEPLAY;
                break;
        }

        AndroidStoreManager.SetPaymentMethod(paywithResult);
        AndroidStoreManager.CallPurchase(CacheProductID);
    }
}
