/*
 * Checks whether a newer app version is published and reports the outcome through a callback. A
 * lazily created singleton component lives on a GameObject that survives scene loads. CheckVersion
 * starts a download, and Update polls it each frame until it succeeds or 30 seconds pass. A newer
 * online version code clears CommonData.LastVersion and shows an update dialog whose click
 * finishes the check. Otherwise the version is marked current, an update-reward preference is
 * prepared, and the callback gets true. Clear drops both the request and the callback, so no later
 * result reaches that caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using UnityEngine;

public class VersionCheck : MonoBehaviour
{
    /// <summary>
    /// Creates the GameObject once, kept across scene loads; if the component is gone but the
    /// object remains, a new component is added to it.
    /// </summary>
    public static VersionCheck Instance
    {
        get
        {
            if (m_Instance == null)
            {
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("VersionCheck");
                    DontDestroyOnLoad(m_ObjAttached);
                }

                m_Instance = m_ObjAttached.AddComponent<VersionCheck>();
            }
            return m_Instance;
        }
    }

    private static VersionCheck m_Instance;
    private static GameObject m_ObjAttached;

    private WWW m_pWWW;
    private float m_fStartTime;
    /// <summary>
    /// Compared against Time.realtimeSinceStartup, so the timeout does not depend on
    /// Time.timeScale.
    /// </summary>
    private static float m_fTimeout = 30.0f; // 30 seconds
    private string m_sCurrentVersion = string.Empty;

    /// <summary>
    /// Callback passed to CheckVersion; it survives ReleaseWWW so the update dialog can answer it
    /// later.
    /// </summary>
    private System.Action<bool> m_fnOnInactivated;

    void Update()
    {
        if (m_pWWW != null)
        {
            // A request that finishes with an error takes neither action until the timeout passes,
            // and then it reports false.
            if (m_pWWW.isDone && string.IsNullOrEmpty(m_pWWW.error))
            {
                _ParseWWWAndroid();

                // Only the request is released here, because the callback may still be needed by
                // the dialog's OnClick.
                ReleaseWWW();
            }
            else if (Time.realtimeSinceStartup - m_fStartTime > m_fTimeout)
            {
                Result(false);
                Clear();
            }
        }
    }

    void _ParseWWWAndroid()
    {
        // The body is read as ASCII and parsed as an integer; whitespace around the number is
        // accepted. A failed parse leaves 0, which never exceeds the local code, so it counts as
        // up to date. For example, online "42" against local 41 needs an update.
        string sVersionCode = Encoding.ASCII.GetString(m_pWWW.bytes);

        int iOnlineVersionCode = 0;
        Int32.TryParse(sVersionCode, out iOnlineVersionCode);

        int iCurVersionCode = GooglePlayDownloader.GetVersionCode();

        Debug.Log(string.Format("Version - Local: {0} Online {1}", iCurVersionCode, iOnlineVersionCode));

        _VersionCheckResult(iOnlineVersionCode > iCurVersionCode);
    }

    void _ParseWWWiOS()
    {
        // Expects JSON with a "results" list whose first entry has a "version" string.
        var dict = Json.Deserialize(m_pWWW.text) as Dictionary<string, object>;
        if (dict == null || !dict.ContainsKey("results"))
        {
            Result(false);
            Clear();
            return;
        }

        var a_ResultAppInfo = dict["results"] as List<object>;
        if (a_ResultAppInfo.Count > 0)
        {
            var ResultAppInfo = a_ResultAppInfo[0] as Dictionary<string, object>;
            if (ResultAppInfo.ContainsKey("version"))
            {
                string nLastVer = (string)ResultAppInfo["version"];
                Debug.Log("Last Version: " + nLastVer);

                try
                {
                    // System.Version compares part by part, so "1.2.10" is newer than "1.2.9". A
                    // parse failure is logged and the callback is not invoked.
                    _VersionCheckResult(new Version(nLastVer) > new Version(m_sCurrentVersion));
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
        }
        else
        {
            Result(false);
            Clear();
        }
    }

    void _VersionCheckResult(bool bNeedUpdate)
    {
        if (bNeedUpdate)
        {
            CommonData.LastVersion = false;

            PopDialog();
        }
        else
        {
            _MarkLastVersion();

            Result(true);
            Clear();
        }
    }

    void _MarkLastVersion()
    {
        CommonData.LastVersion = true;

        // The "UpdateVersionReward_" preference is set to GIVE_NOT only while no
        // "GotUpdateVersionReward_" key exists, so later checks do not reset a collected reward.
        if (!MPlayerPrefab.HasKeyUnique("GotUpdateVersionReward_" + ServerInterface.VersionForReward()))
        {
            // 업데이트 보상을 받을 준비
            MPlayerPrefab.SetIntUnique("UpdateVersionReward_" + ServerInterface.VersionForReward(), (int)MPlayerPrefab.State.GIVE_NOT);
        }
    }

    void ReleaseWWW()
    {
        if (m_pWWW != null)
        {
            m_pWWW.Dispose();
        }

        m_pWWW = null;
    }
    void Clear()
    {
        ReleaseWWW();
        m_fnOnInactivated = null;
    }
    void Result(bool result)
    {
        if (m_fnOnInactivated != null)
        {
            m_fnOnInactivated.Invoke(result);
        }
    }

    void PopDialog()
    {
        CUICheckDialog.Popup(
                CommonData.m_pUIContentTable.m_mapEntry[203001].m_Text, // 最新アップデートパッチが発見されました。
                CommonData.m_pUIContentTable.m_mapEntry[203002].m_Text, // アップデートしますか？
                CommonData.m_pUIContentTable.m_mapEntry[203003].m_Text, // アップデート
                CommonData.CheckUpdate ? string.Empty : CommonData.m_pUIContentTable.m_mapEntry[203004].m_Text, // 閉じる
                OnClick, null, 0.0f);

        // When CommonData.CheckUpdate is set, the close label is empty and CloseAfterClick is
        // false, so the dialog stays open after a click.
        bool isEmpty = string.IsNullOrEmpty(CommonData.CheckUpdate ? string.Empty : CommonData.m_pUIContentTable.m_mapEntry[203004].m_Text);
        CUICheckDialog.CloseAfterClick = !isEmpty;
    }

    void OnClick(bool result)
    {
        // Repeats PopDialog's test to learn whether a close button was offered.
        bool isEmpty = string.IsNullOrEmpty(CommonData.CheckUpdate ? string.Empty : CommonData.m_pUIContentTable.m_mapEntry[203004].m_Text);

        if (result)
        {
            GooglePlayDownloader.OpenAppURL();
        }

        // The callback gets true only when the dialog had a close button; otherwise Clear drops it
        // uncalled.
        if (!isEmpty)
        {
            Result(true);
        }

        Clear();
    }

    public void CheckVersion(System.Action<bool> fnCallback)
    {
        // Offline, the callback gets false at once and no request is made.
        if (!DBCommon.IsConnectedToInternet)
        {
            if (fnCallback != null)
            {
                fnCallback(false);
            }
            return;
        }

        if (CommonData.CheckUpdate)
        {
            // A pending request is discarded together with its callback, which is never invoked.
            if (m_pWWW != null)
            {
                Clear();
            }

            m_pWWW = new WWW(CommonData.URLAndroidOnlineVersion);
            m_fStartTime = Time.realtimeSinceStartup;

            // Keeps the local version code as text for the version comparison in the JSON parser.
            m_sCurrentVersion = GooglePlayDownloader.GetVersionCode().ToString();

            m_fnOnInactivated = fnCallback;
        }
        else
        {
            if (fnCallback != null)
            {
                // With update checks turned off, the callback gets true immediately.
                fnCallback(true);
            }
        }
    }
}
