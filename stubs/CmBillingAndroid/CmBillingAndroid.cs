// Stand-in for the China Mobile billing plug-in (CmBillingAndroid): answers unpaid through the game's callback.
using UnityEngine;

public class CmBillingAndroid
{
    // Result codes of the "<index>|<code>" answer: 1 paid, 2 failed, 3 cancelled.
    public const int Paid = 1, Failed = 2;
    // Only a test's code gives this to make the next answers paid: the console's call sets no delegate from text.
    public static System.Func<bool> Host_AnswerPaid;

    static CmBillingAndroid m_Instance;
    public static CmBillingAndroid Instance { get { return m_Instance ?? (m_Instance = new CmBillingAndroid()); } }

    public void InitializeApp() {}
    public bool IsMusicEnabled() { return true; }
    public void ExitWithUI() { Application.Quit(); }

    public void DoBilling(bool useSms, bool repeated, string billingIndex, string objName, string method)
    {
        GameObject go = GameObject.Find(objName);
        if (go != null) go.SendMessage(method, billingIndex + "|" + (Host_AnswerPaid != null && Host_AnswerPaid() ? Paid : Failed));
    }
}
