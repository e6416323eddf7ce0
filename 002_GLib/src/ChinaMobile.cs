/*
 * Wraps China Mobile billing for one purchase at a time. PurchaseItem records the game product ID,
 * maps it to the billing code and starts billing, passing this object's name and "OnBillingResult"
 * as the reply target. OnBillingResult parses the reply, raises eventHandler with the outcome and
 * clears the pending ID so a new purchase can start.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class ChinaMobile : CDaemon<ChinaMobile>
{
    public enum billingResult
    {
        none,
        success,
        failed,
        cancelled,
        inconsistent,
    }

    public Dictionary<string, string> productMapping;

    private string currentProductID;

    public event Action<string, billingResult> eventHandler;

    private void Awake()
    {
        // A logging handler is attached here, so eventHandler is not null when OnBillingResult
        // raises it.
        eventHandler += (productID, result) =>
        {
            Debug.Log(string.Format("[ChinaMobile] purchase item({0}) result: {1}", productID, result));
        };
    }

    public void PurchaseItem(string productID)
    {
        // A second purchase is refused while one is still pending.
        if (!string.IsNullOrEmpty(currentProductID))
        {
            Debug.LogError(string.Format("[ChinaMobile] Purchase item({0}) fail. Prvious purchase({1}) has not finished yet.", 
                productID, currentProductID));
            return;
        }

        if (!productMapping.ContainsKey(productID))
        {
            Debug.LogError(string.Format("[ChinaMobile] Purchase item({0}) fail. ProductID not found.", productID));
            return;
        }

        currentProductID = productID;

        CmBillingAndroid.Instance.DoBilling
        (
            false,
            true,
            productMapping[productID],
            name,
            "OnBillingResult"
        );
    }

    private void OnBillingResult(string result)
    {
        Debug.Log(string.Format("[ChinaMobile] BillingResult: {0}", result));

        // The format of result is "BillingIndex|BillingResult"
        // BillingResult: 1 ==> success
        //                2 ==> failed
        //                3 ==> cancel
        string[] resultArray = result.Split('|');
        if (resultArray.Length < 2)
        {
            Debug.LogError("[ChinaMobile] The format of billing reuslt is invlid. Expect: \"BillingIndex|BillingResult\"");
        }
        else if (currentProductID != _GetProductIdByIndex(resultArray[0]))
        {
            // The reply's billing code is mapped back to a game ID, and a mismatch with the
            // pending purchase is reported as inconsistent.
            eventHandler(currentProductID, billingResult.inconsistent);
        }
        else
        {
            int r;
            // Codes 1, 2 and 3 cast to success, failed and cancelled; a non-numeric code reports
            // none.
            eventHandler(currentProductID, int.TryParse(resultArray[1], out r) ? (billingResult)r : billingResult.none);
        }
        // Cleared after every reply, including a malformed one that raised no event.
        currentProductID = null;
    }

    private string _GetProductIdByIndex(string index)
    {
        foreach (var i in productMapping)
        {
            if (i.Value == index)
            {
                return i.Key;
            }
        }

        return null;
    }
}
