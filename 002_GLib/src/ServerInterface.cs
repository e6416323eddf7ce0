/*
 * Static facade over platform services, of which only some do any work. Many methods are empty or
 * return 0. Achievement progress and leaderboard scores go to Unity's Social API only when
 * CommonData.UseGooglePlayGame is set, and both are logged either way. The Android-only helpers
 * reach the current Unity activity, or named Java classes, through AndroidJavaClass to read the
 * locale, language and SIM operator, render font textures, publish installs and open a billing
 * switcher. Purchases and message boxes only show in-game popups.
 */
using UnityEngine;
using System;


public class ServerInterface
{
    static private bool AchievementDirty = false;

    static private bool? isCheatCodeEnabled = null;

    /// <summary>
    /// The private constructor stops instances from being made, so every member is used statically.
    /// </summary>
    private ServerInterface() { }

    // 最初に行われる事
    public static void Start()
    {
    }

    // アプリ評価
    public static void RateApp()
    {
    }

    // アプリ評価ダイアログ
    public static void RateOpenDialog(string sTitle, string sText, string sOK, string sLater)
    {
    }

    // 獣人ネット URL
    public static void OpenURL(string strURL)
    {
        UnityEngine.Application.OpenURL(strURL);
    }

    // ランキング登録
    public static void PostScore(int iScore)
    {
    }

    // 11. GameCenter API-ステータス取得
    //戻り値について	0：利用不可、１：利用可能
    public static int IsGameCenterAPIAvailable()
    {
        // Always 0, which the comment above defines as unavailable.
        return 0;
    }

    // 12. 認証メソッド
    public static int AuthenticateLocalPlayer()
    {
        return 0;
    }

    // 13. フレンドを含めた認証メソッド
    public static int AuthenticateLocalPlayerWithFriends()
    {
        return 0;
    }
    public static void InviteFriends()
    {
    }

    // 실적달성보고

    public static void ReportAchievementProgress(string strIdentifier, float percent)
    {
        if( CommonData.UseGooglePlayGame)
        {
            // Translates the game's achievement key into the Google Play id through the
            // achievement table before reporting, so the log below prints the translated id when
            // the flag is on.
            strIdentifier = CommonData.m_pAchievementTable.GPGS_ID(strIdentifier);
            // The callback is null, so success or failure of the report is not seen here.
            Social.ReportProgress(strIdentifier, percent, null);
        }

        Debug.Log("ID:" + strIdentifier + " ,Percent:" +  percent.ToString());
    }

    // 랭킹 점수보고
    public static void ReportLeaderboardScore(string category, int score)
    {
        if( CommonData.UseGooglePlayGame)
        {
            // Only the keys "AK101" and "AK102" are remapped; any other category is passed to
            // ReportScore unchanged.
            if (category == "AK101")
            {
                category = "YOUR_LEADERBOARD_ID_ARMY_RANK";
            }
            else if (category == "AK102")
            {
                category = "YOUR_LEADERBOARD_ID_KILL_NUMBER";
            }
            Social.ReportScore(score, category, null);
        }

        Debug.Log("Category:" + category + " ,Score:" + score.ToString());
    }

    public static void ScheduleNotificationNoLogin( string msg_3day, string msg_week )
    {
    }

    // iCloud에 세이브
    public static void iCloudSaveGame( string keylist )
    {
    }
    
    // iCloud에서 로드
    public static void iCloudLoadGame()
    {
    }

    // 페이스북 로그인
    public static void FacebookLogin()
    {
    }

    // 페이스북 월 포스트
    public static void FacebookPostAchievementToWall( string message )
    {
    }

    // 테스트
    public static int TestPlugin()
    {
        return 0;
    }

    //Version
    public static String Version()
    {
        // The version name comes from GooglePlayDownloader, not from Unity's application settings.
        return GooglePlayDownloader.GetVersionName();
    }

	public static string VersionForReward()
	{
		// VersionCheck appends this value to its update-reward preference keys.
		return string.Empty;
	}

    // Achievements
    public static void ShowAchievements()
    {
    }

    // StoreKit
    public static void QueryItem(string strProductID)
    {
    }

    public static void PurchaseItem(string strProductID)
    {
        // Does not start a purchase: it only shows a check dialog with two UI content texts and no
        // click handlers.
        CUICheckDialog.Popup(
                CommonData.UIContent(100101),
                CommonData.UIContent(100102),
                TextAnchor.MiddleCenter,
                null, null, null, null, 0.0f);
    }

    public static void ReleaseManager()
    {
    }

    public static void MessageBox(String strTitle, String strMessage)
    {
        // Joins title and message with " : " into a single system message popup.
        CUISystemMsg.Popup(strTitle + " : " + strMessage);
    }

    public static void Print(String strMessage)
    {
    }

    public static string GetLocale()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Calls a GetLocale method on the current Android activity through JNI, so this works only
        // on Android.
        string locale = activity.Call<string>("GetLocale");

        return locale;
    }
    public static string GetLanguage()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        string language = activity.Call<string>("GetLanguage");

        // A "zh" language in any case is split by region: a locale of "tw" or "hk" gives
        // "zh-Hant", and any other gives "zh-Hans". For example, language "ZH" with locale "HK"
        // returns "zh-Hant".
        if( language.ToLower() == "zh")
        {
            string locale = GetLocale().ToLower();
            if( locale == "tw" || locale == "hk")
                language = "zh-Hant";
            else
                language = "zh-Hans";
        }
        return language;
    }

    public static bool RenderDynamicFontTexture(int iNativeTextureID, string sText, string sFont, int iFontSize, int iWidth, int iHeight, TextAlignment align)
    {
        // Both sizes must be powers of two. For example, 256x128 proceeds, while 300x128 returns
        // false without touching native code.
        if (!Mathf.IsPowerOfTwo(iWidth) || !Mathf.IsPowerOfTwo(iHeight))
        {
            return false;
        }

        AndroidJavaClass fontTextureObject = new AndroidJavaClass("com.QualeZa.tools.DynamicSysFont");
        AndroidJavaObject nativeTextureObject = fontTextureObject.CallStatic<AndroidJavaObject>("requestFontCreator");
        // The native renderer draws into the existing texture id; the alignment enum is passed as
        // its int value.
        nativeTextureObject.Call("_renderDynamicFontTexture", iNativeTextureID, sText, sFont, iFontSize, iWidth, iHeight, (int)align);

        return true;
    }

    // fb APPID
    public static void PublishInstallAsync(string FBAppID)
    {
        Debug.Log( "ServerInterface:PublishInstallAsync(()" );

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("PublishInstallAsync", FBAppID);
    }

    // for CodaShop
    public static void BillingSwitcher(string ProductID)
    {
        // Expects a GameObject named "AppStore" with an IAppStore component, which keeps the
        // product id for the purchase that follows.
        GameObject prefab = GameObject.Find("AppStore");
        IAppStore AppStore = prefab.GetComponent<IAppStore>();
        AppStore.CacheProductID = ProductID;

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // The switcher title is set before the switcher is opened, so the dialog shows the UI
        // content text.
        activity.Call("SetBillingSwitcherTitle", CommonData.UIContent(310000)); 
        activity.Call("BillingSwitcher"); 
    }
    public static string GetMCC() // IMSI에서 앞에 3자리. 판매자가 접속한 국가
    {
        AndroidJavaClass CLASS = new AndroidJavaClass("com.QualeZa.tools.AppUtility");
        String sim = CLASS.CallStatic<string>("GetSimOperator");
        Debug.Log("SimOperator = " + sim);

        // The first three characters of the SIM operator code are returned. For example, "12345"
        // gives "123", and an empty operator gives an empty string.
        if( sim.Length > 0)
        {
            return sim.Substring(0,3);
        }
        return string.Empty;
    }

    public static bool IsCheatCodeEnabled
    {
        // True only in development builds, as reported by Debug.isDebugBuild.
        get { return Debug.isDebugBuild; }
    }
}
