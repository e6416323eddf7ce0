/*
 * Provides a lazily created, scene-persistent singleton MonoBehaviour and, through the sealed
 * CDaemon, a hub for Unity lifecycle events and coroutine timing helpers. On first access,
 * CDaemon<T>.Instance finds or creates a GameObject named "#Daemon", keeps it across scene loads
 * while playing, and adds a T component to it. CDaemon forwards Unity messages (level loaded,
 * focus, pause, quit, OnGUI) to static events. It runs actions queued from any thread on its next
 * Update and starts every helper coroutine on its own instance. Once OnApplicationQuit sets
 * isQuitting, Instance throws rather than create a missing component.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public abstract class CDaemon<T> : MonoBehaviour where T : MonoBehaviour
{
    private static string gameObjName = "#Daemon";
    private static T instance;
    /// <summary>
    /// Each closed type T has its own static fields, but GameObject.Find lets every daemon type
    /// attach to the same named object.
    /// </summary>
    private static GameObject gameObj;

    protected CDaemon() { }

    public static T Create() { return Instance; }

    public static bool destroyed { get { return CDaemon.isQuitting; } }
    /// <summary>
    /// Unity's bool conversion treats a destroyed component as absent, so this is false after
    /// destruction.
    /// </summary>
    public static bool hasInstance { get { return instance ? true : false; } }
    public static T Instance
    {
        get
        {
            // Also true after Unity destroyed the component, which makes the getter add a new one.
            if (!instance)
            {
                if (destroyed)
                    throw new Exception(string.Format("It is invalid to create CDaemon<{0}> after destroyed.", typeof(T).Name));

                if (!gameObj)
                    if (!(gameObj = GameObject.Find(gameObjName)))
                    {
                        gameObj = new GameObject(gameObjName);
                        // DontDestroyOnLoad is only applied in play mode, because it only works
                        // there.
                        if (Application.isPlaying)
                            DontDestroyOnLoad(gameObj);
                    }

                instance = gameObj.AddComponent<T>();
            }

            return instance;
        }
    }
}

public sealed class CDaemon : CDaemon<CDaemon>
{
    /// <summary>
    /// Other threads add to this list, so every access is locked; Update drains it.
    /// </summary>
    private static List<Action> mainThreadActions = new List<Action>();
    private static WaitForEndOfFrame _waitForEndOfFrame = new WaitForEndOfFrame();
    private static WaitForFixedUpdate _waitForFixedUpdate = new WaitForFixedUpdate();

    public static bool isQuitting { get; private set; } //当程序退出后会为 true 表明程序正在退出 用于判断是否还可操作当前对象
    /// <summary>
    /// Subscriptions are one-shot: Update clears the list, so a handler added here runs on the next
    /// Update only.
    /// </summary>
    public static event Action calledFromMainThread
    {
        add { lock (mainThreadActions) mainThreadActions.Add(value); }
        remove { lock (mainThreadActions) mainThreadActions.Remove(value); }
    }

    #region lifeCyleFuncs

    public CDaemon() : base() { }

    private void Start()
    {
        // The condition is always true, so onGUIOnce is cleared at the end of every frame. Its
        // handlers draw only in the OnGUI passes until that frame ends.
        WhileCallOnFrameEnd(() => true, () => onGUIOnce = null);
    }

    private event Action _onLevelWasLoaded;
    public static event Action onLevelWasLoaded
    {
        add
        {
            // Adding a handler that is already subscribed does nothing. Touching Instance also
            // creates the daemon if needed.
            if (CDaemon.Instance._onLevelWasLoaded == null || (!CDaemon.Instance._onLevelWasLoaded.GetInvocationList().Contains(value))) CDaemon.Instance._onLevelWasLoaded += value;
        }
        // Removal is skipped once quitting, since Instance could then throw.
        remove { if (!destroyed) CDaemon.Instance._onLevelWasLoaded -= value; }
    }
    public static event Action onLevelWasLoadedOnce;
    private void OnLevelWasLoaded()
    {
        if (_onLevelWasLoaded != null)
            _onLevelWasLoaded();

        if (onLevelWasLoadedOnce != null)
            onLevelWasLoadedOnce();
        // Once-handlers are dropped after their first call.
        onLevelWasLoadedOnce = null;
    }

    public static event Action<bool> onApplicationFocus;
    private void OnApplicationFocus(bool focusStatus)
    {
        if (onApplicationFocus != null)
            onApplicationFocus(focusStatus);
    }

    public static event Action<bool> onApplicationPause;
    private void OnApplicationPause(bool pauseStatus)
    {
        if (onApplicationPause != null)
            onApplicationPause(pauseStatus);
    }

    public static event Action onApplicationQuit;
    private void OnApplicationQuit()
    {
        // Set before the handlers run, so they already see isQuitting as true.
        isQuitting = true;

        if (onApplicationQuit != null)
            onApplicationQuit();
    }

    #endregion

    #region function tools
    public static int frameCount { get; private set; }
    /// <summary>
    /// frameCount counts this instance's Update calls and wraps to 0 at int.MaxValue instead of
    /// overflowing.
    /// </summary>
    private void Update()
    {
        //frame Count
        if (frameCount == int.MaxValue)
            frameCount = 0;
        else
            frameCount += 1;

        //actions
        Action[] actions;
        // Takes a snapshot and clears the list under the lock, then runs the actions outside it.
        // An action that queues another one does not block, and the new one runs next Update.
        lock (mainThreadActions)
        {
            actions = mainThreadActions.ToArray();
            mainThreadActions.Clear();
        }
        foreach (var item in actions)
        {
            if (item == null)
                continue;

            // Exceptions from actions are swallowed so one failing action does not stop the rest.
            try { item(); }
            catch { }
        }
    }

    #region OnGUI
    public static event Action onGUI;
    public static event Action onGUIOnce;
    private void OnGUI()
    {
        // Each handler is drawn separately through _OnGUI, so each gets its own full-screen layout
        // area.
        if (onGUI != null)
            foreach (var callBack in onGUI.GetInvocationList())
                _OnGUI(callBack as Action);
        if (onGUIOnce != null)
            foreach (var callBack in onGUIOnce.GetInvocationList())
                _OnGUI(callBack as Action);
    }
    private void _OnGUI(Action callback)
    {
        // The skin is saved before the callback. Afterwards the skin, depth, enabled flag, matrix
        // and colors are reset, so one handler's GUI state does not leak into the next.
        var skin = GUI.skin;
        {
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
            {
                GUILayout.BeginHorizontal();
                {
                    GUILayout.BeginVertical();
                    {
                        callback();
                    }
                    GUILayout.EndVertical();

                    // FlexibleSpace takes the remaining width, pushing the callback's content to
                    // the left edge.
                    GUILayout.FlexibleSpace();
                }
                GUILayout.EndHorizontal();
            }
            GUILayout.EndArea();
        }
        GUI.depth = 1;
        GUI.skin = skin;
        GUI.enabled = true;
        GUI.matrix = Matrix4x4.identity;
        Color color;
        GUI.backgroundColor = color = Color.white;
        GUI.contentColor = color;
        GUI.color = color;
    }
    #endregion

    #region QuickTools
    public static void CancelCall(Coroutine coroutine)
    {
        if (coroutine != null)
            CDaemon.Instance.StopCoroutine(coroutine);
    }
    /// <summary>
    /// By default unscaled time is used, so Time.timeScale = 0 does not stall the delay. With
    /// timeScale true, WaitForSeconds follows scaled time.
    /// </summary>
    public static Coroutine DelayCall(float seconds, Action callback, bool timeScale = false)
    {
        return CDaemon.Instance.StartCoroutine(_DelayCall(seconds, callback, timeScale));
    }
    public static Coroutine UntilCall(Func<bool> condition, Action callback)
    {
        return CDaemon.Instance.StartCoroutine(_UntilCall(condition, callback));
    }
    public static Coroutine WhileCall(Func<bool> condition, Action callback)
    {
        return CDaemon.Instance.StartCoroutine(_WhileCall(condition, callback, false));
    }
    public static Coroutine WhileCallOnFrameEnd(Func<bool> condition, Action callback)
    {
        return CDaemon.Instance.StartCoroutine(_WhileCall(condition, callback, true));
    }
    public static Coroutine CallAfterOneFrame(Action callback)
    {
        return CDaemon.Instance.StartCoroutine(_CallAfterFrames(1, callback));
    }
    public static Coroutine CallAfterFrames(int frames, Action callback)
    {
        return CDaemon.Instance.StartCoroutine(_CallAfterFrames(frames, callback));
    }
    public static Coroutine CallOnFrameEnd(Action callback)
    {
        return CDaemon.Instance.StartCoroutine(_CallOnFrameEnd(callback));
    }
    private static IEnumerator _DelayCall(float seconds, Action callback, bool timeScale)
    {
        if (timeScale)
            yield return new WaitForSeconds(seconds);
        else
        {
            var start = Time.unscaledTime;
            // Checked once per frame; with seconds 0 the loop is skipped and the callback runs
            // within the StartCoroutine call.
            while (Time.unscaledTime - start < seconds)
                yield return null;
        }

        if (IsValid(callback))
            callback();
    }
    private static IEnumerator _UntilCall(Func<bool> condition, Action callback)
    {
        // A null condition stops the wait, so the callback then runs at once.
        while (IsValid(condition) && !condition())
            yield return null;

        if (IsValid(callback))
            callback();
    }
    /// <summary>
    /// Loops with a one-frame pause between calls, first waiting for frame end when asked. The
    /// condition is checked before each call, so a condition false at the start means the callback
    /// never runs; the coroutine ends when it turns false or a delegate is invalid.
    /// </summary>
    private static IEnumerator _WhileCall(Func<bool> condition, Action callback, bool waitForFrameEnd)
    {
        for (; ; )
        {
            if (waitForFrameEnd)
                yield return waitForEndOfFrame;

            if (IsValid(condition) &&
                IsValid(callback) &&
                condition())
                callback();
            else
                yield break;
            yield return null;
        }
    }
    /// <summary>
    /// With frames 0 or less the callback runs immediately.
    /// </summary>
    private static IEnumerator _CallAfterFrames(int frames, Action callback)
    {
        for (int i = 0; i < frames; i++)
            yield return null;

        if (IsValid(callback))
            callback();
    }
    private static IEnumerator _CallOnFrameEnd(Action callback)
    {
        yield return waitForEndOfFrame;

        if (IsValid(callback))
            callback();
    }

    /// <summary>
    /// Rejects null and instance-method delegates whose Target is null.
    /// </summary>
    private static bool IsValid(Delegate callback)
    { return callback != null && (callback.Method.IsStatic || callback.Target != null); }
    /// <summary>
    /// One cached yield instruction is shared by every coroutine instead of allocating one per
    /// yield.
    /// </summary>
    public static WaitForEndOfFrame waitForEndOfFrame { get { return _waitForEndOfFrame; } }
    public static WaitForFixedUpdate waitForFixedUpdate { get { return _waitForFixedUpdate; } }
    #endregion
    #endregion
}
