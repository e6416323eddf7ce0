/*
 * Slides localized wave banners onto a virtual 1024x768 GUI canvas from the right edge and reports
 * each stage back to the MainController. The Fade* methods set the starting rectangles and an
 * animation state number; Update then moves the banners each frame according to that state; OnGUI
 * draws whichever banners have their draw flags set. The controller drives the order:
 * FadeInWaveClear or FadeInWavePerfect start a slide-in, the pause states call back after a timer,
 * and FadeOutWaveClear slides both banners off to the left. The demon level-up banner runs its own
 * states 6 to 8 and fades itself out.
 */
using UnityEngine;

public class HUDWaveClear : MonoBehaviour
{
    /// <summary>
    /// Wave number whose tens and units digits are drawn beside the clear banner; OnGUI indexes
    /// waveNumberTexture with number / 10 and number % 10, so for 0 to 99 that array needs ten
    /// entries.
    /// </summary>
    private string currentWaveNum;
    private Rect currentWaveNumRect;

    public Texture waveClearTexture;
    public Texture wavePerfectTexture;
    public Texture waveDemonsLvUpTexture;

    public Texture[] waveNumberTexture;
    public Rect[] waveNumberRect;

    public int waveMoveSpeed = 1250;
    /// <summary>
    /// Default used when no localized head texture loads; Start replaces it with that texture's
    /// width, and _PlaceWaveNumber scales it by 1.5 to find where the digits begin.
    /// </summary>
    private float waveHeadWidth = 120;

    private Rect waveClearRect;
    private Rect wavePerfectRect;
    private Rect waveDemonsRect;

    private int waveNumber;
    /// <summary>
    /// Animation state read by Update: 0 idle, 1 and 3 slide in the clear and perfect banners, 2
    /// and 4 hold, 5 slides both out, 6 to 8 run the demon level-up banner.
    /// </summary>
    private int waveTextAnimeFlow;
    private float waveTextTimer;

    private bool bDrawWaveClear;
    private bool bDrawWavePerfect;
    private bool bDrawWaveDemons;

    private MainController controlleMain;
    /// <summary>
    /// Looks up the object named "MainController" on first use and caches its component; while no
    /// such object exists this returns null and the search runs again on the next access.
    /// </summary>
    MainController MainCtrl { 
        get {
            if (null == controlleMain)
            {
                GameObject objMain = GameObject.Find("MainController");
                if (objMain)
                {
                    controlleMain = objMain.GetComponent<MainController>();
                }
            }
            return controlleMain;
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

#region UNITY_FUNCTIONS

    // Use this for initialization
    void Start ()
    {
        CUICommon.AutoReplaceAllTextures(this, "ScenePageData/FightingHUD/ENG/");
        // Measures the head texture of the current language, because its width decides how far
        // right of the banner's left edge the wave digits sit.
        Texture texWaveHead = Resources.Load(string.Format("ScenePageData/FightingHUD/{0}/wave_head", MutiLanguage.GetCurLanguage())) as Texture;
        if (texWaveHead != null)
            waveHeadWidth = texWaveHead.width;
    }

    /// <summary>
    /// Unscaled time keeps the banners moving and the hold timers counting even while
    /// PauseController has set Time.timeScale to 0.
    /// </summary>
    float deltaTime { get { return Time.unscaledDeltaTime; } }

    // Update is called once per frame
    void Update ()
    {
        switch(waveTextAnimeFlow)
        {
        // Fade in wave clear.
        case 1:

            // The banner slides left until its x reaches the centered position; e.g. a 400 px
            // texture drawn at 1.5x is 600 wide, centered at (1024 - 600) * 0.5 = 212, reached
            // from x = 1024 after about 0.65 s at 1250 units per second.
            if (waveClearRect.x > (1024 - waveClearRect.width) * 0.5f)
            {
                bool bStoped = false;
                waveClearRect.x -= deltaTime * waveMoveSpeed;
                // Overshoot in the last frame is clamped to the exact center, then a 1.5 second
                // hold starts in state 2.
                if (waveClearRect.x < (1024 - waveClearRect.width) * 0.5f)
                {
                    waveClearRect.x = (1024 - waveClearRect.width) * 0.5f;
                    waveTextAnimeFlow = 2;
                    waveTextTimer = 1.5f;
                    bStoped = true;
                }
                // The digits are repositioned every frame from the banner's new x so they travel
                // with it; the units digit sits 42 units right of the tens digit.
                _PlaceWaveNumber();

                if (MutiLanguage.GetCurLanguage() == "DE")
                {
                    waveNumberRect[1].x = waveNumberRect[0].x + 42;
                }
                else if (MutiLanguage.GetCurLanguage() == "FR")
                {
                    waveNumberRect[1].x = waveNumberRect[0].x + 42 ;
                }
                else
                {
                    waveNumberRect[1].x = waveNumberRect[0].x + 42;
                }
                
                // The controller is told only once, on the frame the banner reaches the center.
                if (bStoped)
                {
                    MainCtrl.WaveClearTextWaiting();
                }
            }

            break;
        // Pause for a while and wait.
        case 2:

            waveTextTimer -= deltaTime;
            if (waveTextTimer < 0)
            {
                MainCtrl.WaveClearTextMoveStop();
                // A huge timer value keeps the callback from firing again each frame while the
                // controller decides the next state.
                waveTextTimer = 100000;
            }

            break;
        // Fade in wave perfect.
        case 3:

            if (wavePerfectRect.x > (1024 - wavePerfectRect.width) * 0.5f)
            {
                wavePerfectRect.x -= deltaTime * waveMoveSpeed;

                // German shifts the perfect banner's resting point 20 units to the right of
                // center.
                float x = (1024 - wavePerfectRect.width) * 0.5f;
                if (MutiLanguage.GetCurLanguage() == "DE")
                {
                    x += 20;
                }

                // The controller is notified once the banner rests, and a 4 second hold follows in
                // state 4.
                if (wavePerfectRect.x <= x)
                {
                    wavePerfectRect.x = x;
                    waveTextAnimeFlow = 4;
                    waveTextTimer = 4;
                    MainCtrl.WavePerfectTextWating();
                }
            }

            break;
        // Pause for a while and wait.
        case 4:

            waveTextTimer -= deltaTime;
            if (waveTextTimer < 0)
            {
                MainCtrl.WavePerfectTextMoveStop();
                waveTextTimer = 100000;
            }

            break;
        // Fade out wave clear and wave perfect.
        case 5:

            // Each banner moves left until it is fully past the left edge, that is x below minus
            // its own width, then stops drawing.
            if (bDrawWaveClear)
            {
                waveClearRect.x -= deltaTime * waveMoveSpeed;
                if (waveClearRect.x < -waveClearRect.width)
                {
                    bDrawWaveClear = false;
                }

                _PlaceWaveNumber();
                waveNumberRect[1].x = waveNumberRect[0].x + 42;
            }

            if (bDrawWavePerfect)
            {
                wavePerfectRect.x -= deltaTime * waveMoveSpeed;
                if (wavePerfectRect.x < -wavePerfectRect.width)
                {
                    bDrawWavePerfect = false;
                }
            }

            // When neither banner is drawn the state returns to idle and the controller hides the
            // text; this also happens on the first frame if FadeOutWaveClear is called with
            // nothing showing.
            if (!bDrawWaveClear && !bDrawWavePerfect)
            {
                waveTextAnimeFlow = 0;
                MainCtrl.WaveClearTextHide();
            }

            break;
        case 6:
            // Same slide and center clamp as the clear banner, followed by a 3 second hold in
            // state 7, with no controller callback on arrival.
            if (waveDemonsRect.x > (1024 - waveDemonsRect.width) * 0.5f)
            {
                waveDemonsRect.x -= deltaTime * waveMoveSpeed;
                if (waveDemonsRect.x < (1024 - waveDemonsRect.width) * 0.5f)
                {
                    waveDemonsRect.x = (1024 - waveDemonsRect.width) * 0.5f;
                    waveTextAnimeFlow = 7;
                    waveTextTimer = 3f;
                }
            }
            break;
        case 7:
            waveTextTimer -= deltaTime;
            if (waveTextTimer < 0)
            {
                FadeOutWaveDemonsLvUp();
                waveTextTimer = 100000;
            }
            break;
        case 8:
            waveDemonsRect.x -= deltaTime * waveMoveSpeed;
            // The exit threshold is the texture width times 1.5, which equals the drawn width, so
            // the banner is off screen when this passes.
            if (waveDemonsRect.x < -waveDemonsLvUpTexture.width * 1.5f)
            {
                bDrawWaveDemons = false;
                MainCtrl.WaveDemonsLvUpHide();
            }
            break;
        }
    }

    // Puts the tens digit after the banner's head, shifted for the languages whose head is wider.
    void _PlaceWaveNumber()
    {
        if (MutiLanguage.GetCurLanguage() == "KR")
        {
            // Worked example with the default head width of 120: tens digit x = banner x + 180,
            // plus 45 for KR, 70 for JP, 50 for DE or 78 for FR.
            waveNumberRect[0].x = waveClearRect.x + 45 + waveHeadWidth * 1.5f;
        }
        else if (MutiLanguage.GetCurLanguage() == "JP")
        {
            waveNumberRect[0].x = waveClearRect.x + 70 + waveHeadWidth * 1.5f;
        }
        else if (MutiLanguage.GetCurLanguage() == "DE")
        {
            waveNumberRect[0].x = waveClearRect.x + 50 + waveHeadWidth * 1.5f;
        }
        else if (MutiLanguage.GetCurLanguage() == "FR")
        {
            waveNumberRect[0].x = waveClearRect.x + 78 + waveHeadWidth * 1.5f;
        }
        else
        {
            waveNumberRect[0].x = waveClearRect.x + waveHeadWidth * 1.5f;
        }
    }

    void OnGUI()
    {
        // The shared GUI matrix scales the fixed 1024x768 coordinates used throughout to the real
        // screen.
        GUI.matrix = CUICommon.GUIMatrix;
        // A very low depth draws these banners in front of the GUI of scripts with a higher depth.
        GUI.depth = -2147483638;
        if (bDrawWaveClear)
        {
            GUI.DrawTexture(waveClearRect, waveClearTexture);
            GUI.DrawTexture(waveNumberRect[0], waveNumberTexture[waveNumber / 10]);
            GUI.DrawTexture(waveNumberRect[1], waveNumberTexture[waveNumber % 10]);
        }
        if (bDrawWavePerfect)
        {
            GUI.DrawTexture(wavePerfectRect, wavePerfectTexture);
        }
        if (bDrawWaveDemons)
        {
            GUI.DrawTexture(waveDemonsRect, waveDemonsLvUpTexture);
        }
    }

#endregion // UNITY_FUNCTIONS

    /// <summary>
    /// Places the clear banner just off the right edge, 180 units above the vertical center, at
    /// 1.5x texture size; Update state 1 then slides it in.
    /// </summary>
    public void FadeInWaveClear(int wave_number)
    {
        bDrawWaveClear = true;

        waveNumber = wave_number;

        waveTextAnimeFlow = 1;

        Vector2 vScreenCenter = new Vector2(1024 * 0.5f, 768 * 0.5f);

        waveClearRect.x = 1024;
        waveClearRect.y = vScreenCenter.y - 180;
        waveClearRect.width = waveClearTexture.width * 1.5f;
        waveClearRect.height = waveClearTexture.height * 1.5f;

        // These starting x offsets hold for a single frame at most, since state 1 recalculates
        // both digit positions every frame it moves.
        waveNumberRect[0].x = waveClearRect.x + 120;
        // The digit rows are placed a per-language distance below the banner's top: 25 for KR and
        // JP, 42 for TH, 30 otherwise.
        if (MutiLanguage.GetCurLanguage() == "KR")
        {
            waveNumberRect[0].y = waveClearRect.y + 25;
        }
        else if (MutiLanguage.GetCurLanguage() == "JP")
        {
            waveNumberRect[0].y = waveClearRect.y + 25;
        }
        else if (MutiLanguage.GetCurLanguage() == "DE")
        {
            waveNumberRect[0].y = waveClearRect.y + 30;
        }
        else if (MutiLanguage.GetCurLanguage() == "FR")
        {
            waveNumberRect[0].y = waveClearRect.y + 30;
        }
        else if (MutiLanguage.GetCurLanguage() == "TH")
        {
            waveNumberRect[0].y = waveClearRect.y + 42;
        }
        else
        {
            waveNumberRect[0].y = waveClearRect.y + 30;
        }
        waveNumberRect[0].width = waveNumberTexture[0].width * 1.5f;
        waveNumberRect[0].height = waveNumberTexture[0].height * 1.5f;

        waveNumberRect[1].x = waveClearRect.x + 165;
        if (MutiLanguage.GetCurLanguage() == "KR")
        {
            waveNumberRect[1].y = waveClearRect.y + 25;
        }
        else if (MutiLanguage.GetCurLanguage() == "JP")
        {
            waveNumberRect[1].y = waveClearRect.y + 25;
        }
        else if (MutiLanguage.GetCurLanguage() == "DE")
        {
            waveNumberRect[1].y = waveClearRect.y + 30;
        }
        else if (MutiLanguage.GetCurLanguage() == "FR")
        {
            waveNumberRect[1].y = waveClearRect.y + 30;
        }
        else if (MutiLanguage.GetCurLanguage() == "TH")
        {
            waveNumberRect[1].y = waveClearRect.y + 42;
        }
        else
        {
            waveNumberRect[1].y = waveClearRect.y + 30;
        }
        waveNumberRect[1].width = waveNumberTexture[0].width * 1.5f;
        waveNumberRect[1].height = waveNumberTexture[1].height * 1.5f;
        
    }

    /// <summary>
    /// Starts the perfect banner off the right edge, 100 units above center, so it slides in below
    /// the clear banner's row.
    /// </summary>
    public void FadeInWavePerfect()
    {
        bDrawWavePerfect = true;

        waveTextAnimeFlow = 3;

        Vector2 vScreenCenter = new Vector2(1024 * 0.5f, 768 * 0.5f);
        wavePerfectRect.x = 1024 ;
        wavePerfectRect.y = vScreenCenter.y - 100;
        wavePerfectRect.width = wavePerfectTexture.width * 1.5f;
        wavePerfectRect.height = wavePerfectTexture.height * 1.5f;
    }

    /// <summary>
    /// Only switches the state; state 5 moves whichever banners are still drawn.
    /// </summary>
    public void FadeOutWaveClear()
    {
        waveTextAnimeFlow = 5;
    }

    public void FadeInWaveDemonsLvUp()
    {
        bDrawWaveDemons = true;
        waveTextAnimeFlow = 6;
        waveDemonsRect.x = 1024;
        // Fixed y of 282 on the 768-high canvas rather than an offset from the center.
        waveDemonsRect.y = 282;
        waveDemonsRect.width = waveDemonsLvUpTexture.width * 1.5f;
        waveDemonsRect.height = waveDemonsLvUpTexture.height * 1.5f;
    }

    public void FadeOutWaveDemonsLvUp()
    {
        waveTextAnimeFlow = 8;
    }

    /// <summary>
    /// Returning to state 0 stops all movement but leaves the draw flags, so any banner on screen
    /// stays drawn where it is.
    /// </summary>
    public void WaveAnimeCompleted()
    {
        waveTextAnimeFlow = 0;
    }

}
