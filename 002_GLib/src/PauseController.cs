/*
 * Pauses and resumes the fight by setting Time.timeScale and switching off every enabled Animation
 * component, then turning on only those it switched off. While paused a semi-transparent letterbox
 * is shown; resuming restores the controller's fight time scale, waits one frame, re-enables the
 * remembered animations and hides the letterbox. Input pausing is a separate flag that other code
 * reads through IsPauseInput.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PauseController : MonoBehaviour
{
    /// <summary>
    /// Holds only the animations this class disabled, so animations that were already off stay off
    /// after resuming.
    /// </summary>
    List<Animation> vPauseAnimetionComponents = new List<Animation>();

    bool bPauseGame = false;
    bool bPauseInput = false;

	// Use this for initialization
	void Start ()
    {
        CUICommon.EnableLetterBox(false);

        // Reapplies a pause requested before Start if the time scale is no longer zero.
        if (bPauseGame && Time.timeScale != 0)
        {
            StartCoroutine(PauseProcess(true, true));
        }
	}

    public bool IsPauseGame { get { return bPauseGame; } }

    public bool IsPauseInput { get { return bPauseInput; } }

    public void PauseInput(bool pause)
    {
        bPauseInput = pause;
    }

    public void PauseGame(bool pause, bool enableLetterBox = true)
    {
        StartCoroutine(PauseProcess(pause, enableLetterBox));
    }

    IEnumerator PauseProcess(bool pause, bool enableLetterBox = true)
    {
        Time.timeScale = pause ? 0 : MainController.fightingTimeScale;
        bPauseGame = pause;

        if (pause)
        {
            // Only enabled animations are collected, so pausing twice in a row adds nothing new
            // the second time.
            Object[] animtions = GameObject.FindObjectsOfType(typeof(Animation));
            for(int i=0; i<animtions.Length; i++)
            {
                Animation ac = (Animation)animtions[i];
                if(ac != null && ac.enabled)
                {
                    vPauseAnimetionComponents.Add(ac);
                    ac.enabled = false;
                }
            }
            CUICommon.EnableLetterBox(enableLetterBox);
            CUICommon.SetLetterBoxAlphs(0.5f);
        }
        else
        {
            // Resuming waits one frame after the time scale is restored before the animations are
            // turned back on.
            yield return 0;
            foreach (Animation c in vPauseAnimetionComponents)
            {
                // Components destroyed during the pause are skipped.
                if (c)
                    c.enabled = true;
            }
            vPauseAnimetionComponents.Clear();
            CUICommon.EnableLetterBox(false);
        }
    }
}
