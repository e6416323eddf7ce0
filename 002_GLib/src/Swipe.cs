/*
 * Turns the first touch, or the left mouse button, into a per-frame gesture state machine. Each
 * LateUpdate samples the pointer with y flipped to a top-left origin, derives delta, per-frame
 * velocity and a five-sample average, then moves between began, moved, stationary, a one-frame
 * swipe direction and ended. eventHandler fires on each change into any state but none. Distance
 * and speed thresholds are in inches scaled by Screen.logicalDpi and can be changed by console
 * commands; guiMouseUp and focusChanged are one-frame end signals cleared after each update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Swipe : CDaemon<Swipe> {

  public enum states {
    none,
    touch_began,
    touch_moved,
    // [Hold]
    touch_stationary,
    /// <summary>
    /// The four swipe values must stay contiguous and in this order, because swiped and LateUpdate
    /// test them as a range.
    /// </summary>
    swipe_up,
    swipe_down,
    swipe_left,
    swipe_right,
    touch_ended,
    // last state of a held pointer
    mouse_drag = touch_stationary,
  }

  /// <summary>
  /// Receives this instance, so handlers read state and velocities from it.
  /// </summary>
  public event Action<Swipe> eventHandler;

  public states state { get; private set; }
  public Vector2 startPosition { get; private set; }
  /// <summary>
  /// Screen pixels with the origin at the top-left.
  /// </summary>
  public Vector2 currentPosition { get; private set; }

  /// <summary>
  /// The difference between the currentPosition and the startPosition
  /// </summary>
  public Vector2 offset { get { return currentPosition - startPosition; } }

  /// <summary>
  /// The difference between the currentPosition and the previous position
  /// </summary>
  public Vector2 delta { get; private set; }

  /// <summary>
  /// Velocity for frame
  /// </summary>
  public Vector2 velocity { get; private set; }

  /// <summary>
  /// Average velocity for 5 frame
  /// </summary>
  public Vector2 averageVelocity { get; private set; }

  /// <summary>
  /// Swipe direction angle in traditional orientation.
  /// </summary>
  public float angle { get { return Mathf.Atan2(averageVelocity.y, averageVelocity.x) * Mathf.Rad2Deg; } }

  /// <summary>
  /// Swipe velocity for frame
  /// </summary>
  public Vector2 swipeVelocity { get; private set; }

  /// <summary>
  /// Swipe direction angle in traditional orientation.
  /// </summary>
  public float swipeAngle { get { return Mathf.Atan2(swipeVelocity.y, swipeVelocity.x) * Mathf.Rad2Deg; } }

  public bool swiped { get { return states.swipe_up <= state && state <= states.swipe_right; } }

  /// <summary>
  /// realtimeSinceStartup at the previous LateUpdate, used for frame time and the stationary
  /// timeout.
  /// </summary>
  float currentTime;

  /// <summary>
  /// Thresholds multiply by this, e.g. minSwipeSpeed 2 at 200 dpi needs 400 pixels per second.
  /// </summary>
  float dpi { get { return Screen.logicalDpi; } }

  #region Private variable

  /// <summary>
  /// Holds at most the last five per-frame velocities.
  /// </summary>
  Queue<Vector2> velocities = new Queue<Vector2>();
  /// <summary>
  /// Anchor for leaving the stationary state; reset on press and when motion stops.
  /// </summary>
  Vector2 stayPosition;
  float lastMovedTime;
  float minSwipeSpeed = 2.0f;
  float minMoveDist = 0.1f;
  bool guiMouseUp;
  bool focusChanged;
  bool debug;

  #endregion
}

#region MonoBehaviour

public partial class Swipe : CDaemon<Swipe> {

  void Awake() {

    useGUILayout = false;

    eventHandler += o => { if (debug) Debug.Log(string.Format(
      "[{0}]  <size=12>sPos:{1}, pos:{2}, vel:{3:0.}{4}, aVel:{5:0.}{6}, swp:{7:0.}{8}, {9:0.}°</size>{10}",
      o.state, o.startPosition, o.currentPosition,
      o.velocity.magnitude, o.velocity.normalized,
      o.averageVelocity.magnitude, o.averageVelocity.normalized,
      o.swipeVelocity.magnitude, o.swipeVelocity.normalized, o.swipeAngle,
      o.state == states.touch_ended ? "\n" : string.Empty));
    };

    // Returns true when the command was handled here and false otherwise.
    CommandLine.commandHandler += cmd => {

      var command = cmd[0].ToLower();

      if (command == "?") {
        CommandLine.Help("swipe", "Switch swipe debug mode on or off.");
        CommandLine.Help("swipespeed", "Set the minimal swipe speed for swipe.");
        CommandLine.Help("swipedist", "Set the minimal move distance for swipe.");
      } else if (command == "swipe") {
        Debug.Log("swipe debug " + ((debug = !debug) ? "on" : "off"));
      } else if (command == "swipespeed") {
        if (cmd.Length == 2) {
          // A bad number throws before the assignment, so the old value stays and only the message
          // is logged.
          try { Debug.Log("minSwipeSpeed = " + (minSwipeSpeed = Convert.ToSingle(cmd[1]))); } catch (Exception e) { Debug.Log(e.Message); }
        } else {
          Debug.Log("Usage: SwipeSpeed minSwipeSpeed");
        }
      } else if (command == "swipedist") {
        if (cmd.Length == 2) {
          try { Debug.Log("minMoveDist = " + (minMoveDist = Convert.ToSingle(cmd[1]))); } catch (Exception e) { Debug.Log(e.Message); }
        } else {
          Debug.Log("Usage: MoveDist minMoveDist");
        }
      } else return false;

      return true;
    };
  }

  void LateUpdate() {

    var prePos = currentPosition;
    // A touch takes priority over the mouse.
    currentPosition = 0 < Input.touchCount ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
    // After the flip, positive y means downward, which is why positive y gives swipe_down.
    currentPosition = new Vector2(currentPosition.x, Screen.height - currentPosition.y);
    delta = currentPosition - prePos;

    float preTime = currentTime;
    currentTime = Time.realtimeSinceStartup;
    float deltaTime = currentTime - preTime;

    // Pixels per second, from unscaled real time.
    velocity = delta / deltaTime;
    velocities.Enqueue(velocity);
    while (5 < velocities.Count) velocities.Dequeue();

    Vector2 averageVelocity = Vector2.zero;
    foreach (var vel in velocities) averageVelocity += vel;
    this.averageVelocity = averageVelocity / velocities.Count;

    var preState = state;

    if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began || Input.GetMouseButtonDown(0)) {

      stayPosition = startPosition = currentPosition;
      velocity = this.averageVelocity = swipeVelocity = Vector2.zero;
      // Clearing keeps frames before the press out of the average.
      velocities.Clear();
      state = states.touch_began;

    } else if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetMouseButtonUp(0) || guiMouseUp || focusChanged) {

      swipeVelocity = velocity;
      if (this.averageVelocity.magnitude > velocity.magnitude) {
        // If the average is faster, the last frame's direction gets the average's speed, e.g. last
        // (0,100) with average speed 300 gives (0,300); a still last frame uses the average as is.
        swipeVelocity = 0 < velocity.magnitude ? this.averageVelocity.magnitude * velocity.normalized : this.averageVelocity;
      }

      // A focus change always ends the touch without a swipe.
      if (minSwipeSpeed * dpi < swipeVelocity.magnitude && !focusChanged) {
        // The dominant axis picks the direction; equal components go vertical.
        if (Mathf.Abs(swipeVelocity.x) > Mathf.Abs(swipeVelocity.y)) {
          state = 0 < swipeVelocity.x ? states.swipe_right : states.swipe_left;
        } else {
          state = 0 < swipeVelocity.y ? states.swipe_down : states.swipe_up;
        }
      } else {
        state = states.touch_ended;
      }

    } else if (state == states.touch_began || state == states.touch_stationary) {

      // Moving more than minMoveDist inches from stayPosition, e.g. 20 pixels at 200 dpi, counts
      // as moved.
      if (minMoveDist * dpi < (currentPosition - stayPosition).magnitude) {
        state = states.touch_moved;
        lastMovedTime = currentTime;
      } else {
        state = states.touch_stationary;
      }

    } else if (state == states.touch_moved) {

      lastMovedTime = delta.magnitude > 0 ? currentTime : lastMovedTime;
      // Half a second without motion returns to stationary and re-anchors.
      if (currentTime - lastMovedTime > 0.5f) {
        state = states.touch_stationary;
        stayPosition = currentPosition;
      }

    } else if (states.swipe_up <= state && state <= states.swipe_right) {

      // A swipe state lasts one frame; this change fires another event.
      state = states.touch_ended;

    } else state = states.none;

    // Events fire only on change, so many frames of touch_moved raise one event.
    if (state != preState && state != states.none && eventHandler != null) eventHandler(this);

    guiMouseUp = focusChanged = false;
  }

  /// <summary>
  /// In the editor only, waits one frame, then ends the current touch on any focus gain or loss.
  /// </summary>
  IEnumerator OnApplicationFocus() {
    if (Application.isEditor) {
      yield return null;
      focusChanged = true;
    }
  }
}
#endregion
