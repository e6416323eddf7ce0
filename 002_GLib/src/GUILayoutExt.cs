using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class GUILayoutExt
{
	/// <summary>
	/// One list row height, computed from the skin's button height, with an extra 5 units on mobile
	/// for easier touch targets.
	/// </summary>
	static float unitHeight = GUI.skin.button.CalcHeight(GUIContent.none, 0) + (Application.isMobilePlatform ? 5 : 0);
	static float deceleration = 1000;
	static float maxSpeed = 10000;

	#region View
	public abstract class GUIView
	{
		public int id;
		public bool alive;

		protected GUIView()
		{
		}

		/// <summary>
		/// Every view registers itself each time it is drawn; a view that is not drawn between two
		/// sweeps is dropped along with its scroll, drag and list state.
		/// </summary>
		public void KeepAlive()
		{
			Initialize();
			alive = true;
		}
	}
	#endregion

	#region ComboBox
	public class ComboBoxView : GUIView
	{
		public Rect rect;
		public Rect screenRect;
		public bool moved;
		public bool showList;
		public bool _submitted;
		public Vector2 scroll;
		public int clicked = -1;

		public ComboBoxView()
		{
		}

		public bool submitted
		{
			get
			{
				return _submitted;
			}
			set
			{
				// Assignment inside the condition. A true value stays readable only until the end
				// of the current frame, so callers see a submit for exactly one frame.
				if (_submitted = value)
				{
					CDaemon.CallOnFrameEnd(() =>
					{
						_submitted = false;
					});
				}
			}
		}

		public Rect lastRect
		{
			get
			{
				return new Rect(rect.x, rect.y,
					GUILayoutExt.lastScrollView.frameRect.width + 6,
					GUILayoutExt.lastScrollView.frameRect.height + 6);
			}
		}

		public override string ToString()
		{
			return string.Format("[ComboBoxView: showList={0}, rect={1}, screenRect={2}]", showList, rect, screenRect);
		}
	}

	static Dictionary<int, ComboBoxView> comboBoxDict = new Dictionary<int, ComboBoxView>();
	static int comboBoxViewId;

	/// <summary>
	/// Gets the current combo box view.
	/// </summary>
	public static ComboBoxView comboBoxView
	{
		get
		{
			if (comboBoxDict.ContainsKey(comboBoxViewId))
			{
				return comboBoxDict[comboBoxViewId];
			}
			else
			{
				var comboBoxView = new ComboBoxView();
				comboBoxView.id = comboBoxViewId;
				comboBoxDict[comboBoxViewId] = comboBoxView;
				return comboBoxView;
			}
		}
	}

	static GUIStyle comboBoxStyle = new GUIStyle()
	{
		alignment = TextAnchor.MiddleLeft,
		padding = new RectOffset(0, 6, 3, 3),
		normal = new GUIStyleState()
		{
			textColor = new Color(0.6f, 0.6f, 0.6f),
		},
		active = new GUIStyleState()
		{
			textColor = new Color(0.9f, 0.9f, 0.9f),
			background = GUIExt.transparentPixel,
		},
		hover = new GUIStyleState()
		{
			textColor = new Color(0.8f, 0.8f, 0.8f),
			background = GUIExt.transparentPixel,
		},
	};

	public static int ListBox(int selected, string[] texts, bool reserveSpace = false, int showNum = 10, params GUILayoutOption[] options)
	{
		return _ComboBox(selected, texts, null, false, reserveSpace, showNum, options);
	}

	public static int ComboBox(int selected, string[] texts, string title = null, int showNum = 10, params GUILayoutOption[] options)
	{
		return _ComboBox(selected, texts, title, true, false, showNum, options);
	}

	static int _ComboBox(int selected, string[] texts, string title, bool button = true, bool reserveSpace = false, int showNum = 10, params GUILayoutOption[] options)
	{
		// With no items nothing is drawn and 0 is returned; reserveSpace still claims the list's
		// height so the layout does not jump.
		if (texts == null || texts.Length == 0)
		{
			if (reserveSpace)
			{
				GUILayoutUtility.GetRect(0, showNum * unitHeight, GUI.skin.box);
			}

			return 0;
		}

		// The combo box id comes from Unity's control id sequence, so it is stable only while the
		// same controls are drawn in the same order each frame.
		comboBoxViewId = GUIUtility.GetControlID(FocusType.Passive);
		ComboBoxView comboBoxView = GUILayoutExt.comboBoxView;
		comboBoxView.KeepAlive();

		guiContent.image = null;
		guiContent.tooltip = null;
		guiContent.text = string.Format("<color=silver>{0}<size=8> ▼</size></color>",
			title ?? (texts.Length > 0 ? texts[Mathf.Clamp(selected, 0, texts.Length - 1)] : ""));
		var minWidth = GUI.skin.button.CalcSize(guiContent).x;

		if (!button)
		{
			GUILayoutUtility.GetRect(0, 0);
			comboBoxView.showList = true;
		}
		else if (GUILayout.Button(guiContent))
		{
			// The toggle is deferred to the frame end so every event pass of this frame sees the
			// same showList value.
			CDaemon.CallOnFrameEnd(() =>
			{
				comboBoxView.showList = !comboBoxView.showList;
			});
		}

		if (Event.current.type == EventType.Repaint)
		{
			comboBoxView.rect = GUILayoutUtility.GetLastRect();
			comboBoxView.rect.y = comboBoxView.rect.yMax;
			// The area is as large as the screen so the popup list can extend past its parent's
			// clip region; screenRect stores it in screen space for later frames.
			comboBoxView.rect.size = new Vector2(Screen.width, Screen.height);
			comboBoxView.screenRect = GUIUtilityExt.GUIToScreenRect(comboBoxView.rect);
			comboBoxView.screenRect.size = new Vector2(Screen.width, Screen.height);
		}

		float height = Math.Min(texts.Length, showNum) * unitHeight;

		if (!reserveSpace)
		{
			float screenHeight = GUIUtility.ScreenToGUIPoint(Vector2.up * Screen.height).y;
			if (height > screenHeight)
			{
				// Rounds down to a whole number of rows. For example, a 200 height with 22-unit
				// rows gives 198, which shows 9 rows.
				height = screenHeight - screenHeight % unitHeight;
			}
		}

		if (comboBoxView.showList)
		{
			Matrix4x4 matrix = GUI.matrix;
			int frameCount = CDaemon.frameCount;

			Action drawList = () =>
			{
				GUI.matrix = matrix;
				// The rect from the frame of the click is in local GUI space. In later frames the
				// list is drawn at the GUIExt.OnGUI layer, so the stored screen rect is converted
				// back.
				GUILayout.BeginArea(comboBoxView.showList ? (CDaemon.frameCount == frameCount ? comboBoxView.rect : GUIUtility.ScreenToGUIRect(comboBoxView.screenRect)) : new Rect());
				GUILayout.BeginHorizontal();
				GUILayout.BeginVertical(GUI.skin.box);
				GUILayoutUtility.GetRect(minWidth - GUI.skin.box.padding.left - GUI.skin.box.padding.right, 0);
				options = (options ?? new GUILayoutOption[0]).Union(new GUILayoutOption[]
				{
					GUILayout.Height(height),
				}).ToArray();
				comboBoxView.scroll = BeginScrollView(comboBoxView.scroll, GUIStyle.none, GUI.skin.verticalScrollbar, options);
				comboBoxView.scroll.x = 0;

				for (int i = 0; i < texts.Length; i++)
				{
					var text = string.Format(i == selected ? " <color=white>{0}</color> " : " {0} ", texts[i]);

					if (GUILayout.Button(text, comboBoxStyle, GUILayout.Height(unitHeight)))
					{
						selected = i;
						comboBoxView.clicked = i;
						comboBoxView.submitted = true;
						CDaemon.CallOnFrameEnd(() =>
						{
							comboBoxView.showList = false;
						});
					}
				}

				EndScrollView();
				GUILayout.EndVertical();
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.EndArea();

				if (reserveSpace)
				{
					GUILayoutUtility.GetRect(minWidth, showNum * unitHeight, GUI.skin.box);
				}
			};

			if (reserveSpace)
			{
				drawList();
			}
			else
			{
				GUIExt.OnGUI(drawList);
			}

			// Any press closes the list at the frame end. A press on an item has already been
			// handled inside drawList.
			if (Event.current.type == EventType.MouseDown)
			{
				CDaemon.CallOnFrameEnd(() =>
				{
					comboBoxView.showList = false;
				});
			}
			else if (Event.current.type == EventType.KeyDown)
			{
				// The key is stored at KeyDown and handled at the next repaint, so selection
				// changes are applied only during repaint.
				comboBoxKeyCode = Event.current.keyCode;
			}
			else if (Event.current.type == EventType.Repaint && comboBoxKeyCode != KeyCode.None)
			{
				KeyCode keyCode = comboBoxView.showList ? comboBoxKeyCode : KeyCode.None;
				comboBoxKeyCode = KeyCode.None;

				switch (keyCode)
				{
					case KeyCode.DownArrow:
						{
							comboBoxView.moved = true;
							selected++;
							break;
						}

					case KeyCode.UpArrow:
						{
							comboBoxView.moved = true;
							selected--;
							break;
						}

					case KeyCode.PageDown:
						{
							comboBoxView.moved = true;
							selected += (int)(height / unitHeight);
							break;
						}

					case KeyCode.PageUp:
						{
							comboBoxView.moved = true;
							selected -= (int)(height / unitHeight);
							break;
						}

					// Enter, Return and Escape all submit and close the list; Escape does not
					// restore the previous selection.
					case (KeyCode)'\n':
					case KeyCode.Return:
					case KeyCode.Escape:
						{
							comboBoxView.submitted = true;
							CDaemon.CallOnFrameEnd(() =>
							{
								comboBoxView.showList = false;
							});
							break;
						}
				}
			}
		}

		// A list drawn later at the GUIExt.OnGUI layer sets selected after this call has returned,
		// so its click is kept in the view and taken here by the next call.
		if (comboBoxView.clicked != -1)
		{
			selected = comboBoxView.clicked;
			comboBoxView.clicked = -1;
		}

		// Clamping here bounds the out-of-range values produced by the arrow keys and PageUp or
		// PageDown.
		selected = Mathf.Clamp(selected, 0, texts.Length - 1);

		if (comboBoxView.moved && Event.current.type == EventType.Repaint)
		{
			comboBoxView.moved = false;
			var selectedPos = selected * unitHeight;

			// Scrolls just enough to keep the selected row visible. For example, row 12 with
			// 22-unit rows and a 198 height gives a scroll of 264 - 198 + 22 = 88.
			if (selectedPos + unitHeight > comboBoxView.scroll.y + height)
			{
				comboBoxView.scroll.y = selectedPos - height + unitHeight;
			}
			else if (selectedPos < comboBoxView.scroll.y)
			{
				comboBoxView.scroll.y = selectedPos;
			}
		}

		return selected;
	}
	#endregion

	#region ScrollView
	public class ScrollView : GUIView
	{
		public Vector2 scrollPosition;
		public bool alwaysShowHorizontal;
		public bool alwaysShowVertical;
		public GUIStyle horizontalScrollbar;
		public GUIStyle verticalScrollbar;
		public Vector2 velocity = Vector2.zero;
		public Rect frameRect;
		public Rect viewRect;
		public Vector2 stretchTopLeft;
		public Vector2 stretchBottomRight;
		public Vector2 topLeftRepositionVelocity;
		public Vector2 bottomRightRepositionVelocity;

		public bool usingScrollBar;
		public bool moved;
		public bool dragged;
		public int parentId;

		public ScrollView()
		{
		}

		/// <summary>
		/// Gets the clip rect.
		/// </summary>
		/// <value>The clip rect.</value>
		public Rect clipRect
		{
			get
			{
				var clipRect = new Rect(frameRect);

				if (alwaysShowVertical || viewRect.height > frameRect.height)
				{
					clipRect.width -= verticalScrollbar.fixedWidth + verticalScrollbar.margin.left;
				}

				if (alwaysShowHorizontal || viewRect.width > frameRect.width)
				{
					clipRect.height -= horizontalScrollbar.fixedHeight + horizontalScrollbar.margin.top;
				}

				return clipRect;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="GUILayoutExt+ScrollView"/> is out of left.
		/// </summary>
		/// <value><c>true</c> if out of left; otherwise, <c>false</c>.</value>
		public bool outOfLeft
		{
			get
			{
				return scrollPosition.x <= 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="GUILayoutExt+ScrollView"/> is out of right.
		/// </summary>
		/// <value><c>true</c> if out of right; otherwise, <c>false</c>.</value>
		public bool outOfRight
		{
			get
			{
				return scrollPosition.x + clipRect.width >= viewRect.width;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="GUILayoutExt+ScrollView"/> is out of top.
		/// </summary>
		/// <value><c>true</c> if out of top; otherwise, <c>false</c>.</value>
		public bool outOfTop
		{
			get
			{
				return scrollPosition.y <= 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="GUILayoutExt+ScrollView"/> is out of bottom.
		/// </summary>
		/// <value><c>true</c> if out of bottom; otherwise, <c>false</c>.</value>
		public bool outOfBottom
		{
			get
			{
				return scrollPosition.y + clipRect.height >= viewRect.height;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="GUILayoutExt+ScrollView"/> is out of horizontal edges.
		/// </summary>
		/// <value><c>true</c> if out of horizontal edges; otherwise, <c>false</c>.</value>
		public bool outOfHorizontal
		{
			get
			{
				return outOfLeft || outOfRight;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="GUILayoutExt+ScrollView"/> is out of vertical edges.
		/// </summary>
		/// <value><c>true</c> if out of vertical edges; otherwise, <c>false</c>.</value>
		public bool outOfVertical
		{
			get
			{
				return outOfTop || outOfBottom;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="GUILayoutExt+ScrollView"/> is out of edges.
		/// </summary>
		/// <value><c>true</c> if out of edges; otherwise, <c>false</c>.</value>
		public bool isOutside
		{
			get
			{
				return outOfHorizontal || outOfVertical;
			}
		}

		/// <summary>
		/// Update the specified scrollPosition, alwaysShowHorizontal, alwaysShowVertical, horizontalScrollbar and verticalScrollbar.
		/// </summary>
		/// <param name="scrollPosition">Scroll position.</param>
		/// <param name="alwaysShowHorizontal">If set to <c>true</c> always show horizontal.</param>
		/// <param name="alwaysShowVertical">If set to <c>true</c> always show vertical.</param>
		/// <param name="horizontalScrollbar">Horizontal scrollbar.</param>
		/// <param name="verticalScrollbar">Vertical scrollbar.</param>
		public void Update(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
		{
			this.scrollPosition = scrollPosition;
			this.alwaysShowHorizontal = alwaysShowHorizontal;
			this.alwaysShowVertical = alwaysShowVertical;
			this.horizontalScrollbar = horizontalScrollbar;
			this.verticalScrollbar = verticalScrollbar;
		}

		/// <summary>
		/// Stretch.
		/// </summary>
		public void Stretch()
		{
			if (alwaysShowHorizontal || viewRect.width > frameRect.width)
			{
				// The stretch is half the overscroll distance. For example, a scroll position of
				// -40 adds 20 units of space before the content. Max keeps the largest value until
				// Reposition eases it back.
				stretchTopLeft.x = Math.Max(stretchTopLeft.x, -scrollPosition.x / 2);
				stretchBottomRight.x = Math.Max(stretchBottomRight.x, (scrollPosition.x + clipRect.width - viewRect.width) / 2);
			}

			if (alwaysShowVertical || viewRect.height > frameRect.height)
			{
				stretchTopLeft.y = Math.Max(stretchTopLeft.y, -scrollPosition.y / 2);
				stretchBottomRight.y = Math.Max(stretchBottomRight.y, (scrollPosition.y + clipRect.height - viewRect.height) / 2);
			}
		}

		/// <summary>
		/// Reposition.
		/// </summary>
		public void Reposition()
		{
			// SmoothDamp with a maxSpeed of 1 makes the return very slow. The zero check skips the
			// damp once the stretch has settled.
			stretchTopLeft = stretchTopLeft == Vector2.zero ? Vector2.zero : Vector2.SmoothDamp(stretchTopLeft, Vector2.zero, ref topLeftRepositionVelocity, 0.1f, 1f, Time.deltaTime);
			stretchBottomRight = stretchBottomRight == Vector2.zero ? Vector2.zero : Vector2.SmoothDamp(stretchBottomRight, Vector2.zero, ref bottomRightRepositionVelocity, 0.1f, 1f, Time.deltaTime);
		}

		/// <summary>
		/// Determines whether in scroll bar the specified point.
		/// </summary>
		/// <returns><c>true</c> if in scroll bar the specified point; otherwise, <c>false</c>.</returns>
		/// <param name="point">Point.</param>
		public bool InScrollBar(Vector2 point)
		{
			return frameRect.Contains(point) && !clipRect.Contains(point);
		}

		public override string ToString()
		{
			return string.Format("[ScrollView: dragged={0}, moved={1}]", dragged, moved);
		}
	}

	static Dictionary<int, ScrollView> scrollViewDict = new Dictionary<int, ScrollView>();
	static int currentScrollViewId;
	static int lastScrollViewId;

	static int scrollViewId
	{
		get
		{
			return currentScrollViewId;
		}
		set
		{
			// lastScrollViewId remembers the view that was active before this one. After an
			// EndScrollView it refers to the view just closed, which lastRect relies on.
			lastScrollViewId = currentScrollViewId;
			currentScrollViewId = value;
		}
	}

	/// <summary>
	/// Gets the scroll view.
	/// </summary>
	/// <value>The scroll view.</value>
	public static ScrollView scrollView
	{
		get
		{
			if (scrollViewDict.ContainsKey(scrollViewId))
			{
				return scrollViewDict[scrollViewId];
			}
			else
			{
				var scrollView = new ScrollView();
				scrollView.id = scrollViewId;
				scrollViewDict[scrollViewId] = scrollView;
				return scrollView;
			}
		}
	}

	public static ScrollView lastScrollView
	{
		get
		{
			return scrollViewDict.ContainsKey(lastScrollViewId) ? scrollViewDict[lastScrollViewId] : null;
		}
	}

	/// <summary>
	/// Begins the scroll view.
	/// </summary>
	/// <returns>The scroll view.</returns>
	/// <param name="scrollPosition">Scroll position.</param>
	/// <param name="options">Options.</param>
	public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
	{
		return BeginScrollView(scrollPosition, GUIStyle.none, options);
	}

	/// <summary>
	/// Begins the scroll view.
	/// </summary>
	/// <returns>The scroll view.</returns>
	/// <param name="scrollPosition">Scroll position.</param>
	/// <param name="style">Style.</param>
	/// <param name="options">Options.</param>
	public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
	{
		return BeginScrollView(scrollPosition, false, false, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, style, options);
	}

	/// <summary>
	/// Begins the scroll view.
	/// </summary>
	/// <returns>The scroll view.</returns>
	/// <param name="scrollPosition">Scroll position.</param>
	/// <param name="horizontalScrollbar">Horizontal scrollbar.</param>
	/// <param name="verticalScrollbar">Vertical scrollbar.</param>
	/// <param name="options">Options.</param>
	public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
	{
		return BeginScrollView(scrollPosition, false, false, horizontalScrollbar, verticalScrollbar, options);
	}

	/// <summary>
	/// Begins the scroll view.
	/// </summary>
	/// <returns>The scroll view.</returns>
	/// <param name="scrollPosition">Scroll position.</param>
	/// <param name="alwaysShowHorizontal">If set to <c>true</c> always show horizontal.</param>
	/// <param name="alwaysShowVertical">If set to <c>true</c> always show vertical.</param>
	/// <param name="options">Options.</param>
	public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
	{
		return BeginScrollView(scrollPosition, alwaysShowHorizontal, alwaysShowVertical, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, options);
	}

	/// <summary>
	/// Begins the scroll view.
	/// </summary>
	/// <returns>The scroll view.</returns>
	/// <param name="scrollPosition">Scroll position.</param>
	/// <param name="alwaysShowHorizontal">If set to <c>true</c> always show horizontal.</param>
	/// <param name="alwaysShowVertical">If set to <c>true</c> always show vertical.</param>
	/// <param name="horizontalScrollbar">Horizontal scrollbar.</param>
	/// <param name="verticalScrollbar">Vertical scrollbar.</param>
	/// <param name="options">Options.</param>
	public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
	{
		return BeginScrollView(scrollPosition, alwaysShowHorizontal, alwaysShowVertical, horizontalScrollbar, verticalScrollbar, GUIStyle.none, options);
	}

	/// <summary>
	/// Begins the scroll view.
	/// </summary>
	/// <returns>The scroll view.</returns>
	/// <param name="scrollPosition">Scroll position.</param>
	/// <param name="alwaysShowHorizontal">If set to <c>true</c> always show horizontal.</param>
	/// <param name="alwaysShowVertical">If set to <c>true</c> always show vertical.</param>
	/// <param name="horizontalScrollbar">Horizontal scrollbar.</param>
	/// <param name="verticalScrollbar">Vertical scrollbar.</param>
	/// <param name="background">Background.</param>
	/// <param name="options">Options.</param>
	public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options)
	{
		scrollViewId = GUIUtility.GetControlID(FocusType.Passive);
		scrollView.parentId = lastScrollViewId;
		scrollView.KeepAlive();
		scrollView.Update(scrollPosition, alwaysShowHorizontal, alwaysShowVertical, horizontalScrollbar, verticalScrollbar);

		// A copy is taken before the repeat button runs, because the button marks the current
		// event as Used and the original would otherwise be lost.
		var eventCopy = Event.current.isMouse ? new Event(Event.current) : null;
		var dragged = GUI.RepeatButton(scrollView.clipRect, string.Empty, GUIStyle.none);
		var doneDrag = eventCopy != null && Event.current.type == EventType.Used;

		// The assignment inside the condition sets dragged whenever the repeat button fired or
		// swallowed a mouse event. The original event is restored only when the press was consumed
		// and no scrolling happened, so a tap still reaches the controls inside the view.
		if ((dragged || doneDrag) && (scrollView.dragged = true) && doneDrag && !scrollView.moved)
		{
			Event.current = eventCopy;
		}
		else if (CDaemon<Swipe>.Instance.state == 0)
		{
			scrollView.dragged = false;
		}

		// Releasing after a scroll consumes the mouse-up, so the content under the finger does not
		// take the end of a drag as a click.
		if (Event.current.rawType == EventType.MouseUp)
		{
			if (scrollView.moved)
			{
				scrollView.moved = false;

				Event.current.Use();
			}
		}
		else if (Event.current.type == EventType.ScrollWheel && scrollView.frameRect.Contains(Event.current.mousePosition) ||
			Event.current.type == EventType.MouseDown && scrollView.InScrollBar(Event.current.mousePosition))
		{
			scrollView.usingScrollBar = true;
		}
		else if (Event.current.type == EventType.Repaint)
		{
			var swipeInstance = CDaemon<Swipe>.Instance;

			if (scrollView.usingScrollBar)
			{
				scrollView.usingScrollBar = false;
				scrollView.velocity = Vector2.zero;
			}
			else if (scrollView.dragged)
			{
				var swipeDirection = new Vector3(horizontalScrollbar == GUIStyle.none ? 0 : 1, verticalScrollbar == GUIStyle.none ? 0 : 1, 1);

				if (swipeInstance.state == Swipe.states.touch_moved)
				{
					// The swipe delta is in screen space; it is mapped through the inverse GUI
					// matrix so scaled or rotated GUIs scroll with the finger. swipeDirection
					// zeroes axes whose scrollbar style is none.
					scrollView.scrollPosition -= Vector2.Scale((Vector2)GUI.matrix.inverse.MultiplyVector(swipeInstance.delta), swipeDirection);
				}
				else if (swipeInstance.state == Swipe.states.touch_stationary)
				{
					scrollView.velocity = Vector2.zero;
				}
				else if (swipeInstance.swiped)
				{
					// A sum of signs equal to zero means opposite directions or both zero;
					// reversing a fling starts from rest on that axis instead of subtracting from
					// the old speed.
					if (Math.Sign(scrollView.velocity.x) + Math.Sign(swipeInstance.velocity.x) == 0)
					{
						scrollView.velocity.x = 0;
					}

					if (Math.Sign(scrollView.velocity.y) + Math.Sign(swipeInstance.velocity.y) == 0)
					{
						scrollView.velocity.y = 0;
					}

					scrollView.velocity = Vector3.ClampMagnitude(scrollView.velocity + swipeInstance.swipeVelocity, maxSpeed);
					scrollView.velocity.Scale(swipeDirection);
				}
			}

			if (scrollView.velocity.magnitude > 0 && !scrollView.dragged)
			{
				// Speed falls linearly by deceleration per second of unscaled time, so inertia
				// still runs while the game is paused. For example, 1000 px/s stops after one
				// second, and the clamp to maxSpeed caps any fling at 10 seconds.
				scrollView.velocity = Mathf.Max(0, scrollView.velocity.magnitude - deceleration * Time.unscaledDeltaTime) * scrollView.velocity.normalized;
				var deltaVelocity = scrollView.velocity * Time.unscaledDeltaTime;
				scrollView.scrollPosition -= (Vector2)GUI.matrix.inverse.MultiplyVector(deltaVelocity);

				// Past an edge the speed halves on every repaint, so overscroll dies out within a
				// few frames while Stretch shows the rubber band.
				if (scrollView.outOfHorizontal)
				{
					scrollView.velocity.x *= 0.5f;
				}

				if (scrollView.outOfVertical)
				{
					scrollView.velocity.y *= 0.5f;
				}

				scrollView.velocity = scrollView.velocity == Vector2.zero ? Vector2.zero : scrollView.velocity;
			}

			if (swipeInstance.state == 0 && scrollView.velocity.magnitude == 0)
			{
				scrollView.moved = false;
			}
			else if (scrollPosition != scrollView.scrollPosition)
			{
				scrollView.moved = true;
			}

			// The stretch only springs back once the finger is lifted, so content under the finger
			// does not creep while held.
			if (!scrollView.dragged)
			{
				scrollView.Reposition();
			}

			scrollView.Stretch();
		}

		// Unity clamps the position it returns, so overscroll survives only as the padding spaces
		// added below, which EndScrollView closes with the matching bottom and right spaces.
		scrollView.scrollPosition = GUILayout.BeginScrollView(scrollView.scrollPosition, alwaysShowHorizontal, alwaysShowVertical, horizontalScrollbar, verticalScrollbar, background, options);

		GUILayout.BeginHorizontal();
		GUILayout.Space(scrollView.stretchTopLeft.x);

		GUILayout.BeginVertical();
		GUILayout.Space(scrollView.stretchTopLeft.y);

		return scrollView.scrollPosition;
	}

	/// <summary>
	/// Ends the scroll view.
	/// </summary>
	public static void EndScrollView(bool mask = true)
	{
		GUILayout.Space(scrollView.stretchBottomRight.y);
		GUILayout.EndVertical();

		GUILayout.Space(scrollView.stretchBottomRight.x);
		GUILayout.EndHorizontal();

		if (Event.current.type == EventType.Repaint)
		{
			// Layout rects are valid only during repaint. viewRect and frameRect therefore lag one
			// frame, and the edge tests use the previous frame's sizes.
			scrollView.viewRect = GUILayoutUtility.GetLastRect();
		}

		GUILayout.EndScrollView();

		if (Event.current.type == EventType.Repaint)
		{
			scrollView.frameRect = GUILayoutUtility.GetLastRect();
		}

		if (mask)
		{
			// The mask button covers the clip area after the content, so clicks falling through
			// the content do not reach controls drawn behind the view.
			GUI.Button(scrollView.clipRect, string.Empty, GUIStyle.none);
		}

		// An active child view clears its parent's drag, so nested views do not both scroll from
		// one gesture.
		if (scrollView.dragged || scrollView.usingScrollBar)
		{
			if (lastScrollView != null)
			{
				lastScrollView.dragged = false;
			}
		}

		// Nesting works like a stack: the parent id is restored so any enclosing EndScrollView
		// acts on its own view.
		scrollViewId = scrollView.parentId;
	}
	#endregion

	#region Window
	public class WindowView : GUIView
	{
		public GUIStyle style;
		public bool dragged;
		public Rect rect;

		public WindowView(GUIStyle style, int id)
		{
			this.style = new GUIStyle(style);
			this.id = id;
			dragged = false;
		}

		public override string ToString()
		{
			return string.Format("[WindowView: dragged={0}, rect={1}]", dragged, rect);
		}
	}

	static Dictionary<int, WindowView> windowViewDict = new Dictionary<int, WindowView>();
	static GUIStyle windowTitleStyle = new GUIStyle()
	{
		alignment = TextAnchor.UpperCenter,
		padding = new RectOffset(2, 2, 2, 2),
		normal = new GUIStyleState()
		{
			textColor = Color.white,
		},
	};

	static int windowViewId;
	static GUIContent guiContent = new GUIContent();

	/// <summary>
	/// Gets or sets the window view.
	/// </summary>
	/// <value>The window view.</value>
	public static WindowView windowView
	{
		get
		{
			return windowViewDict.ContainsKey(windowViewId) ? windowViewDict[windowViewId] : null;
		}

		private set
		{
			windowViewDict[windowViewId] = value;
		}
	}

	/// <summary>
	/// Window the specified id, screenRect, func and text.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="screenRect">Screen rect.</param>
	/// <param name="func">Func.</param>
	/// <param name="text">Text.</param>
	/// <param name="options">Options.</param>
	public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
	{
		return Window(id, screenRect, func, text, GUI.skin.window, options);
	}

	/// <summary>
	/// Window the specified id, screenRect, func and image.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="screenRect">Screen rect.</param>
	/// <param name="func">Func.</param>
	/// <param name="image">Image.</param>
	/// <param name="options">Options.</param>
	public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, Texture image, params GUILayoutOption[] options)
	{
		return Window(id, screenRect, func, image, GUI.skin.window, options);
	}

	/// <summary>
	/// Window the specified id, screenRect, func and content.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="screenRect">Screen rect.</param>
	/// <param name="func">Func.</param>
	/// <param name="content">Content.</param>
	/// <param name="options">Options.</param>
	public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, params GUILayoutOption[] options)
	{
		return Window(id, screenRect, func, content, GUI.skin.window, options);
	}

	/// <summary>
	/// Window the specified id, screenRect, func, text and style.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="screenRect">Screen rect.</param>
	/// <param name="func">Func.</param>
	/// <param name="text">Text.</param>
	/// <param name="style">Style.</param>
	/// <param name="options">Options.</param>
	public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
	{
		guiContent.text = text;
		guiContent.image = null;
		guiContent.tooltip = null;
		return Window(id, screenRect, func, guiContent, style, options);
	}

	/// <summary>
	/// Window the specified id, screenRect, func, image and style.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="screenRect">Screen rect.</param>
	/// <param name="func">Func.</param>
	/// <param name="image">Image.</param>
	/// <param name="style">Style.</param>
	/// <param name="options">Options.</param>
	public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, Texture image, GUIStyle style, params GUILayoutOption[] options)
	{
		guiContent.text = null;
		guiContent.image = image;
		guiContent.tooltip = null;
		return Window(id, screenRect, func, guiContent, style, options);
	}

	/// <summary>
	/// Window the specified id, screenRect, func, content and style.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="screenRect">Screen rect.</param>
	/// <param name="func">Func.</param>
	/// <param name="content">Content.</param>
	/// <param name="style">Style.</param>
	/// <param name="options">Options.</param>
	public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
	{
		windowViewId = id;

		if (windowView == null)
		{
			windowView = new WindowView(style, id);
		}

		windowView.KeepAlive();
		var isRepaint = Event.current.type == EventType.Repaint;

		GUILayout.BeginArea(screenRect, windowView.style);
		GUILayout.BeginVertical();
		func(id);
		GUILayout.EndVertical();

		if (isRepaint)
		{
			// The window is resized to fit its content plus the style padding, and only at
			// repaint, when the last rect is valid.
			screenRect.size = style.padding.Add(GUILayoutUtility.GetLastRect()).size;
		}

		GUILayout.EndArea();

		GUI.Label(screenRect, content, windowTitleStyle);

		if (isRepaint)
		{
			if (CDaemon<Swipe>.Instance.state == Swipe.states.touch_began)
			{
				// At touch start the window shows its onNormal state while the touch began inside
				// it, as an active highlight.
				windowView.style.normal = screenRect.Contains(GUIUtility.ScreenToGUIPoint(CDaemon<Swipe>.Instance.startPosition)) ?
					style.onNormal : style.normal;
			}

			if (CDaemon<Swipe>.Instance.state == 0)
			{
				windowView.dragged = false;
			}

			if (windowView.dragged && CDaemon<Swipe>.Instance.state == Swipe.states.touch_moved)
			{
				screenRect.position += (Vector2)GUI.matrix.inverse.MultiplyVector(CDaemon<Swipe>.Instance.delta);
			}
		}

		return windowView.rect = screenRect;
	}

	/// <summary>
	/// Drag the window.
	/// </summary>
	public static void DragWindow()
	{
		DragWindow(new Rect(0, 0, Screen.width, Screen.height), false);
	}

	/// <summary>
	/// Drag the window.
	/// </summary>
	/// <param name="ignoreLayer">If set to <c>true</c> ignore layer.</param>
	public static void DragWindow(bool ignoreLayer)
	{
		DragWindow(new Rect(0, 0, Screen.width, Screen.height), ignoreLayer);
	}

	/// <summary>
	/// Drags the window.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="ignoreLayer">If set to <c>true</c> ignore layer.</param>
	public static void DragWindow(Rect position, bool ignoreLayer = false)
	{
		if (GUI.RepeatButton(position, string.Empty, GUIStyle.none))
		{
			// windowView here is the window most recently passed to Window, so DragWindow must be
			// called inside that window's function.
			windowView.dragged = true;
		}
		else if (ignoreLayer && Event.current.type == EventType.Repaint)
		{
			// The drag area is limited to the window's size so touches outside the window do not
			// start a drag.
			position.size = Vector2.Min(position.size, windowView.rect.size);
			var currentPosition = GUIUtility.ScreenToGUIPoint(CDaemon<Swipe>.Instance.currentPosition);

			if (CDaemon<Swipe>.Instance.state == Swipe.states.touch_began && position.Contains(currentPosition))
			{
				windowView.dragged = true;
			}
		}
	}
	#endregion

	static void Initialize()
	{
		if (initialized)
		{
			return;
		}
		else
		{
			initialized = true;
		}

		// The predicate always returns true, so this sweep repeats for the life of the program;
		// the initialized flag keeps it from being registered twice.
		CDaemon.WhileCall(() => true,
			() =>
			{
				// Iterates over a snapshot so entries can be removed from the dictionary inside
				// the loop.
				foreach (var sv in scrollViewDict.ToList())
				{
					if (scrollViewDict[sv.Key].alive)
					{
						// Assigning false yields false, so this always continues: a view seen this
						// frame survives one sweep with its flag cleared, and is removed on the
						// next sweep unless KeepAlive runs again before it.
						if (!(scrollViewDict[sv.Key].alive = false))
						{
							continue;
						}
					}

					scrollViewDict.Remove(sv.Key);
				}

				foreach (var wv in windowViewDict.ToList())
				{
					if (windowViewDict[wv.Key].alive)
					{
						if (!(windowViewDict[wv.Key].alive = false))
						{
							continue;
						}
					}

					windowViewDict.Remove(wv.Key);
				}

				foreach (var cv in comboBoxDict.ToList())
				{
					if (comboBoxDict[cv.Key].alive)
					{
						if (!(comboBoxDict[cv.Key].alive = false))
						{
							continue;
						}
					}

					comboBoxDict.Remove(cv.Key);
				}
			});
	}

	static bool initialized;
	public static KeyCode comboBoxKeyCode;
}
