/*
 * Makes sure the Android main expansion (OBB) file is present, asks for its download when it is
 * missing, then waits for it and loads nextScene. With downLoadWithoutAsk set, Start does this at
 * once through _downlaodOBB; otherwise OnGUI draws a screen that either starts waiting for an
 * existing file or offers a download button. Both paths set expPath and start the loadLevel
 * coroutine, which polls for the main file, opens it through the WWW cache and switches scene.
 * alreadyLogged makes the first-time logging run once, and downloadStarted lets only the first
 * coroutine to finish polling open the file.
 */
using UnityEngine;

//adding this coomposant to a gameobject will start download if not done

public class OBBLoader : MonoBehaviour
{

    /// <summary>
    /// Set before any loadLevel starts, because loadLevel polls with this path.
    /// </summary>
    string expPath;
    public string nextScene = "LogoPage";
    /// <summary>
    /// Collects every log line, newline separated.
    /// </summary>
    string logtxt = "";
    /// <summary>
    /// OnGUI runs several times per frame, so this keeps the logging and the coroutine start for an
    /// existing file to a single run.
    /// </summary>
    bool alreadyLogged = false;

    public Texture2D background;
    public GUISkin mySkin;


    /// <summary>
    /// When true, Start handles the download and OnGUI draws nothing.
    /// </summary>
    public bool downLoadWithoutAsk = true;
    public string CheckObjectInResource = "WebService";

    void Start()
    {
        CommonData.ReadyForKey();

        if (downLoadWithoutAsk)
        {
            _downlaodOBB();
        }
    }

    /// <summary>
    /// Appends to logtxt and also prints to the console with a "MYLOG " prefix.
    /// </summary>
    void log(string t)
    {
        logtxt = logtxt + t + "\n";
        print("MYLOG " + t);
    }

    void OnGUI()
    {
        if (downLoadWithoutAsk)
            return;

        GUI.skin = mySkin;

        // Drawn at the texture's own pixel size from the top-left corner, not stretched to the
        // screen.
        GUI.DrawTexture(new Rect(0, 0, background.width, background.height), background);

        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "Use GooglePlayDownloader only on Android device!");
            return;
        }

        // The path is queried again on every OnGUI call.
        expPath = GooglePlayDownloader.GetExpansionFilePath();
        if (expPath == null)
        {
            GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "External storage is not available!");
        }
        else
        {
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);

            if (!alreadyLogged)
            {
                alreadyLogged = true;

                log("expPath = " + expPath);

                if (mainPath != null)
                {
                    log("Main = " + mainPath);
                    // Logs the path relative to expPath, e.g. expPath "/a/b" and mainPath
                    // "/a/b/main.obb" give "/main.obb".
                    log("Main = " + mainPath.Substring(expPath.Length));

                    StartCoroutine(loadLevel());
                }
            }

            // Each button click calls FetchOBB and starts another loadLevel; downloadStarted lets
            // only one of them open the file.
            if (mainPath == null)
            {
                GUI.Label(new Rect(Screen.width - 600, Screen.height - 230, 430, 60), "The game needs to download 200MB of game content. It's recommanded to use WIFI connexion.");
                if (GUI.Button(new Rect(Screen.width - 500, Screen.height - 170, 250, 60), "Start Download !"))
                {
                    log("Start Obb Download..");
                    GooglePlayDownloader.FetchOBB();
                    StartCoroutine(loadLevel());
                }
            }
        }
    }



    void _downlaodOBB()
    {

        this.expPath = GooglePlayDownloader.GetExpansionFilePath();
        // Without external storage nothing is fetched and no coroutine starts.
        if (this.expPath == null)
        {
            downloadStarted = false;
            return;
        }
        string mainPath = GooglePlayDownloader.GetMainOBBPath(this.expPath);
        string patchPath = GooglePlayDownloader.GetPatchOBBPath(this.expPath);

        if (!alreadyLogged)
        {
            alreadyLogged = true;

            log("expPath = " + expPath);
            if (mainPath != null)
            {
                log("Main = " + mainPath);
                log("Main = " + mainPath.Substring(expPath.Length));

                StartCoroutine(loadLevel());
            }
        }

        // The main file is missing, so a fetch is requested and loadLevel waits for it to appear.
        if (mainPath == null)
        {
            log("Start Obb Download..");
            GooglePlayDownloader.FetchOBB();
            StartCoroutine(loadLevel());
        }
    }

    /// <summary>
    /// Set by the first loadLevel to leave its polling loop; later coroutines skip the load.
    /// </summary>
    bool downloadStarted = false;

    /// <summary>
    /// Polls every half second until the main expansion file path exists or two hours pass. It then opens that file
    /// through the WWW cache, with version 0. Only on success does it load nextScene; an error is
    /// only logged.
    /// </summary>
    protected System.Collections.IEnumerator loadLevel()
    {
        float fTimeout = 7200.0f;
        bool bTimeout = false;
        // realtimeSinceStartup is unscaled time, so the timeout does not depend on Time.timeScale.
        float fStartSeconds = Time.realtimeSinceStartup;
        string mainPath;
        do
        {
            // The wait comes first, so even an existing file is first checked after half a second.
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            log("waiting mainPath " + mainPath);
            bTimeout = Time.realtimeSinceStartup - fStartSeconds > fTimeout;

        } while (mainPath == null && !bTimeout);

        if (!downloadStarted)
        {

            downloadStarted = true;
            string uri = "file://" + mainPath;
            log("downloading " + uri);
            WWW w = WWW.LoadFromCacheOrDownload(uri, 0);
            yield return w;

            if (w.error != null)
            {

                log("wwww error " + w.error);
            }
            else
            {

                Application.LoadLevel(nextScene);
            }
        }
    }
}
