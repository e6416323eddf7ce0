/*
 * Shadows UnityEngine.Screen with a static class of the same name that passes most members
 * straight through, and adds tracking of the first-seen physical size and a dpi scaled to the
 * current resolution. SetResolution records that size before the first change, asks Unity for the
 * new mode, and hands CDaemon.UntilCall a condition that the reported size equals the request plus
 * a callback that clears the cached logical dpi and raises onSetResolution.
 */
using System;
using UnityEngine;

public sealed partial class Screen {

  public static bool autorotateToLandscapeLeft {
    get { return UnityEngine.Screen.autorotateToLandscapeLeft; }
    set { UnityEngine.Screen.autorotateToLandscapeLeft = value; }
  }

  public static bool autorotateToLandscapeRight {
    get { return UnityEngine.Screen.autorotateToLandscapeRight; }
    set { UnityEngine.Screen.autorotateToLandscapeRight = value; }
  }

  public static bool autorotateToPortrait {
    get { return UnityEngine.Screen.autorotateToPortrait; }
    set { UnityEngine.Screen.autorotateToPortrait = value; }
  }

  public static bool autorotateToPortraitUpsideDown {
    get { return UnityEngine.Screen.autorotateToPortraitUpsideDown; }
    set { UnityEngine.Screen.autorotateToPortraitUpsideDown = value; }
  }

  public static Resolution currentResolution {
    get { return UnityEngine.Screen.currentResolution; }
  }

  /// <summary>
  /// Unity reports 0 when it cannot determine dpi; any value of 1 or less is replaced by 132.
  /// </summary>
  public static float dpi { get { return UnityEngine.Screen.dpi > 1 ? UnityEngine.Screen.dpi : 132f; } }

  public static bool fullScreen {
    get { return UnityEngine.Screen.fullScreen; }
    set { UnityEngine.Screen.fullScreen = value; }
  }

  /// <summary>
  /// Returns the same array as resolutions.
  /// </summary>
  public static Resolution[] GetResolution {
    get { return UnityEngine.Screen.resolutions; }
  }

  public static int height { get { return UnityEngine.Screen.height; } }

  public static bool lockCursor {
    get { return UnityEngine.Screen.lockCursor; }
    set { UnityEngine.Screen.lockCursor = value; }
  }

  public static ScreenOrientation orientation {
    get { return UnityEngine.Screen.orientation; }
    set { UnityEngine.Screen.orientation = value; }
  }

  public static Resolution[] resolutions {
    get { return UnityEngine.Screen.resolutions; }
  }

  /// <summary>
  /// Maps to Cursor.visible.
  /// </summary>
  public static bool showCursor {
    get { return Cursor.visible; }
    set { Cursor.visible = value; }
  }

  public static int sleepTimeout {
    get { return UnityEngine.Screen.sleepTimeout; }
    set { UnityEngine.Screen.sleepTimeout = value; }
  }

  public static int width { get { return UnityEngine.Screen.width; } }
}

#region Belrerex

public sealed partial class Screen {

  /// <summary>
  /// The pending wait from the latest SetResolution; it is cancelled on each new call so only the
  /// newest request's callback runs.
  /// </summary>
  static Coroutine untilCall;
  /// <summary>
  /// The physical size is captured once; _logicalDpi is cached until a resolution change clears it.
  /// </summary>
  static float? _physicalWidth, _phyicalHeight, _logicalDpi;

  public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0) {

    // Only the first call captures the size, e.g. a 1920x1080 screen set to 1280x720 and then
    // again keeps 1920x1080.
    _physicalWidth = _physicalWidth.HasValue ? _physicalWidth : Screen.width;
    _phyicalHeight = _phyicalHeight.HasValue ? _phyicalHeight : Screen.height;

    UnityEngine.Screen.SetResolution(width, height, fullscreen, preferredRefreshRate);
    CDaemon.CancelCall(untilCall);
    untilCall = CDaemon.UntilCall(() => Screen.width == width && Screen.height == height, () => {
      untilCall = null;
      // Clearing forces logicalDpi to recompute from the new resolution.
      _logicalDpi = null;
      if (onSetResolution != null) onSetResolution();
    });
  }

  public static float physicalWidth { get { return (float)(_physicalWidth = _physicalWidth ?? Screen.width); } }
  public static float physicalHeight { get { return (float)(_phyicalHeight = _phyicalHeight ?? Screen.height); } }
  /// <summary>
  /// Raw Unity dpi times the current diagonal, divided by the physical diagonal: dpi 400, physical
  /// 1920x1080 (≈2203) and current 960x540 (≈1101) give about 200.
  /// </summary>
  public static float logicalDpi { get { return (float)(_logicalDpi = _logicalDpi ?? (UnityEngine.Screen.dpi * new Vector2(width, height).magnitude)) / new Vector2(physicalWidth, physicalHeight).magnitude; } }

  /// <summary>
  /// Raised from SetResolution's callback.
  /// </summary>
  public static event Action onSetResolution;
}

#endregion
