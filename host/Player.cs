/*
 * Each gesture is a series of synthetic touches: Frame puts the touches and the mouse position
 * into Input and runs one engine frame, and Release clears the touches once the fingers are up.
 * Tap, Swipe and Hold go through Stroke with one finger; Pinch and Drag2 drive two fingers in
 * MoveFrames steps. Click and Clickable look objects up by name in the scene's UI map and test
 * them with its ScreenPoint and IsOnScreen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

// Plays the loaded scene as a player does: touches, clicks on UI objects, keys and waiting; and tells
// what the screen shows.
public class Player
{
	/// <summary>
	/// Number of moving steps in a swipe, pinch or two-finger drag.
	/// </summary>
	private const int MoveFrames = 6;
	private readonly Scene m_scene;

	public Player(Scene scene)
	{
		m_scene = scene;
	}

	public Scene Scene
	{
		get { return m_scene; }
	}

	private static Touch Finger(int id, Vector2 position, Vector2 delta, TouchPhase phase)
	{
		Touch touch = new Touch();
		touch.fingerId = id;
		touch.position = position;
		touch.deltaPosition = delta;
		touch.phase = phase;
		return touch;
	}

	private static void Frame(params Touch[] touches)
	{
		// touches[0] must exist; every caller passes at least one finger, and the mouse follows
		// finger 0 so mouse-driven UI sees the same point.
		Input.SetTouches(touches);
		Input.SetMousePosition(touches[0].position);
		Engine.Frame();
	}

	private static void Release()
	{
		Input.SetTouches();
	}

	// One finger along a path: down at the first point, then a frame at each point, up at the last.
	private static void Stroke(Vector2[] path, int stillFrames)
	{
		// Frames run are one Began, stillFrames Stationary, one Moved per further point and one
		// Ended; a one-point path has no Moved frame.
		Frame(Finger(0, path[0], Vector2.zero, TouchPhase.Began));
		for (int i = 0; i < stillFrames; i++)
			Frame(Finger(0, path[0], Vector2.zero, TouchPhase.Stationary));
		for (int i = 1; i < path.Length; i++)
			Frame(Finger(0, path[i], path[i] - path[i - 1], TouchPhase.Moved));
		Vector2 end = path[path.Length - 1];
		Frame(Finger(0, end, Vector2.zero, TouchPhase.Ended));
		Release();
	}

	public void Tap(float x, float y)
	{
		// One Stationary frame between Began and Ended, so a tap takes three frames.
		Stroke(new Vector2[] { new Vector2(x, y) }, 1);
	}

	public void Swipe(float x1, float y1, float x2, float y2)
	{
		Vector2[] path = new Vector2[MoveFrames + 1];
		// Seven evenly spaced points: from x 0 to 60 they fall at 0, 10, ..., 60, giving Began,
		// six Moved frames and Ended.
		for (int i = 0; i <= MoveFrames; i++)
			path[i] = Vector2.Lerp(new Vector2(x1, y1), new Vector2(x2, y2), (float)i / MoveFrames);
		Stroke(path, 0);
	}

	public void Hold(float x, float y, float seconds)
	{
		// The hold length in frames, rounded and at least one: at a FrameTime of 0.05, 0.5 s gives
		// 10 Stationary frames, and any length under half a frame still gives one.
		Stroke(new Vector2[] { new Vector2(x, y) }, Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime)));
	}

	// Two fingers low on the screen, below the character, moving apart (delta > 0) or together.
	public void Pinch(float delta)
	{
		Vector2 centre = new Vector2(Screen.width * 0.5f, 40f);
		float start = 300f;
		// The spread never goes below 20 pixels: a delta of -200 ends at 100, one of -400 stops at
		// 20.
		float end = Math.Max(20f, start + delta);
		Vector2 a0 = centre, b0 = centre;
		// Eight frames: Began at the start spread, six Moved frames to the end spread, and Ended
		// at the end spread with no movement.
		for (int i = 0; i <= MoveFrames + 1; i++)
		{
			// At i 3 with delta -200 the spread is 200, so the fingers stand 100 pixels left and
			// right of the centre.
			float spread = i == 0 ? start : Mathf.Lerp(start, end, (float)Math.Min(i, MoveFrames) / MoveFrames);
			Vector2 a = centre - new Vector2(spread * 0.5f, 0f);
			Vector2 b = centre + new Vector2(spread * 0.5f, 0f);
			TouchPhase phase = i == 0 ? TouchPhase.Began : i <= MoveFrames ? TouchPhase.Moved : TouchPhase.Ended;
			Frame(Finger(0, a, a - a0, phase), Finger(1, b, b - b0, phase));
			a0 = a;
			b0 = b;
		}
		Release();
	}

	// Two fingers 300 pixels apart low on the screen moved together by dx, dy pixels; the drag's lower end is at y 40.
	public void Drag2(float dx, float dy)
	{
		// With dy -60 the fingers start at y 100 and end at 40; with dy 60 they start at 40.
		Vector2 start = new Vector2(Screen.width * 0.5f, 40f + Math.Max(0f, -dy));
		Vector2 step = new Vector2(dx, dy) * (1f / MoveFrames);
		Vector2 apart = new Vector2(150f, 0f);
		for (int i = 0; i <= MoveFrames + 1; i++)
		{
			Vector2 centre = start + step * Math.Min(i, MoveFrames);
			// Began and Ended carry no movement; each Moved frame carries one step of dx/6 by
			// dy/6.
			Vector2 delta = i == 0 || i > MoveFrames ? Vector2.zero : step;
			TouchPhase phase = i == 0 ? TouchPhase.Began : i <= MoveFrames ? TouchPhase.Moved : TouchPhase.Ended;
			Frame(Finger(0, centre - apart, delta, phase), Finger(1, centre + apart, delta, phase));
		}
		Release();
	}

	// The app goes to the background and comes back.
	public void Pause()
	{
		// Both calls come one after the other with no frame run between them.
		Engine.Pause(true);
		Engine.Pause(false);
	}

	// A tap on the named UI object; false when there is no such object or it is not on the screen.
	public bool Click(string name)
	{
		GameObject go;
		// go == null also catches an object that has been destroyed, as Unity's null test does.
		if (!m_scene.Ui.TryGetValue(name, out go) || go == null)
			return false;
		Vector3 p = m_scene.ScreenPoint(name);
		// An inactive object or a point off the screen cannot be tapped, so no frame is run.
		if (!go.activeInHierarchy || !m_scene.IsOnScreen(p))
			return false;
		Tap(p.x, p.y);
		return true;
	}

	public void Key(KeyCode key)
	{
		Input.PressKey(key);
		Engine.Frame();
	}

	public void Wait(float seconds)
	{
		Engine.RunSeconds(seconds);
	}

	// The names of the UI objects a click can reach now.
	public List<string> Clickable()
	{
		List<string> names = new List<string>();
		foreach (KeyValuePair<string, GameObject> item in m_scene.Ui)
		{
			// Unlike Click, this also requires the object's collider to be enabled.
			if (item.Value != null && item.Value.activeInHierarchy && item.Value.collider.enabled && m_scene.IsOnScreen(m_scene.ScreenPoint(item.Key)))
				names.Add(item.Key);
		}
		return names;
	}

	// What the screen shows, one line per part.
	public string Show()
	{
		StringBuilder text = new StringBuilder();
		Character character = CharacterChangeController.Instance.CurrentCharacter;
		Weapon weapon = WeaponController.Instance.GetCurrentWeapon();
		text.AppendFormat(CultureInfo.InvariantCulture, "money {0} (earned {1})  hearts {2}  sound {3}\n",
			MoneyBar.Instance.money, MoneyBar.Instance.moneyEarned, HeartButton.Instance.HeartCount, GuiSoundButton.Instance.IsSoundEnabled ? "on" : "off");
		if (character != null)
		{
			List<string> playing = new List<string>();
			foreach (AnimationState state in character.animation)
			{
				if (character.animation.IsPlaying(state.name))
					playing.Add(state.name);
			}
			List<string> worn = new List<string>();
			for (int i = 0; i < character.hatPivot.childCount; i++)
				worn.Add(character.hatPivot.GetChild(i).name);
			worn.Add("skin " + character.model.GetComponent<Renderer>().material.name);
			Vector3 head = Camera.main.WorldToScreenPoint(character.headBody.transform.position);
			// Placeholders 9 and 10 put the head's screen position early in the line; the
			// knocked-out part shows guiTimer's seconds rounded up, so 2.3 s left reads 3, and
			// invariant culture keeps dots as decimal points.
			text.AppendFormat(CultureInfo.InvariantCulture, "character {0} {1} head at {9:0} {10:0} playing {2}  strength {3:0.#}/{4:0.#} ({5:0}%){6}  stuck weapons {7}  wears {8}\n",
				character.charState, character.charAnimStae, playing.Count > 0 ? string.Join(",", playing) : "nothing",
				character.currStrength, character.strength, character.percentStrength,
				character.IsZeroStrength ? " knocked out, back in " + character.guiTimer.currSecond + " s" : string.Empty,
				character.stuckWeapons.Count, string.Join(", ", worn), head.x, head.y);
		}
		text.AppendFormat("weapon {0}  mode {1}  camera z {2:0.00} tilt {3:0.#}\n",
			weapon != null ? weapon.name + " (" + weapon.type + ")" : "none", WeaponController.Instance.m_isSniperMode ? "sniper" : "normal",
			Camera.main.transform.position.z, CameraController.Instance.transform.eulerAngles.x);
		// The score and strength bar appear only in the ragdoll mini-game.
		text.AppendLine("game " + (GameController.Instance.Type == GameController.GameType.GT_KICKING ? "kicking" : "ragdoll mini-game")
			+ (GameController.Instance.State == GameController.GameState.GS_PAUSE ? " (paused)" : string.Empty)
			+ (GameController.Instance.Type == GameController.GameType.GT_RAGDOLL ? "  score " + m_scene.RagdollMiniGame.scoreLabel.text
				+ "  strength bar " + m_scene.RagdollMiniGame.heartSlider.sliderValue.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty));
		text.AppendLine("store " + (StoreController.Instance.IsHideStore ? "closed" : "open, tab " + OpenTabs(m_scene.Store.transform)));
		text.AppendLine("popup " + OpenPopup());
		if (m_scene.BriefingTasks != null)
		{
			for (int i = 0; i < m_scene.BriefingTasks.transform.childCount; i++)
			{
				GameObject task = m_scene.BriefingTasks.transform.GetChild(i).gameObject;
				// Each active child of the task list gives one line with its 1-based place, such
				// as "tutorial step 3/5" followed by its name.
				if (task.activeSelf)
					text.AppendLine("tutorial step " + (i + 1) + "/" + m_scene.BriefingTasks.transform.childCount + " " + task.name);
			}
		}
		List<string> anchors = new List<string>();
		foreach (GameObject anchor in m_scene.BannerAnchors)
		{
			if (anchor.activeSelf)
				anchors.Add(anchor.name.Replace("BannerAnchor", string.Empty));
		}
		UITexture icon = m_scene.Ui["HotLinkButton"].GetComponent<AdServerUIHotLinkButton>().ApplicationIconContainer;
		text.AppendLine("banners " + string.Join(" ", anchors) + "  hot link icon " + (icon.material.mainTexture != null ? "loaded" : "none")
			+ (Velvovex.AdServer.isInterstitialOpened ? "  interstitial open" : string.Empty));
		List<string> effects = new List<string>();
		foreach (ParticleSystem effect in (ParticleSystem[])UnityEngine.Object.FindObjectsOfType(typeof(ParticleSystem)))
		{
			// IsAlive(true) also counts the system's children, so an effect still running only in
			// a child is listed.
			if (effect.IsAlive(true))
				effects.Add(effect.name);
		}
		text.AppendLine("effects " + (effects.Count > 0 ? string.Join(" ", effects) : "none"));
		text.AppendLine("gui " + string.Join(" ", GUI.TextAreas));
		text.Append("labels");
		foreach (UILabel label in VisibleLabels())
		{
			// Captions and prices get their parent's name in front, since many labels share these
			// names.
			string name = label.name == "Caption" || label.name == "Price" ? label.transform.parent.name + "." + label.name : label.name;
			text.Append("  " + name + "=\"" + label.text + "\"");
		}
		return text.ToString();
	}

	private string OpenPopup()
	{
		List<string> open = new List<string>();
		if (m_scene.PopupWindow.IsShowed)
			open.Add(m_scene.PopupWindow.name + " " + m_scene.PopupWindow.Type);
		if (m_scene.PopupWindowMiniGame.IsShowed)
			open.Add(m_scene.PopupWindowMiniGame.name + " " + m_scene.PopupWindowMiniGame.currentWindowName);
		if (m_scene.PopupWindowBuyMoney.IsShowed)
			open.Add(m_scene.PopupWindowBuyMoney.name);
		// The screenshot popup counts as open when its own object is active, not by an IsShowed
		// flag.
		if (m_scene.PopupWindowScreenshot.gameObject.activeSelf)
			open.Add(m_scene.PopupWindowScreenshot.name);
		return open.Count > 0 ? string.Join(", ", open) : "none";
	}

	// The tab buttons whose pages are open, outer tab first.
	private static string OpenTabs(Transform parent)
	{
		List<string> tabs = new List<string>();
		// GetComponentsInChildren skips inactive objects, so tabs inside a hidden page are not
		// listed.
		foreach (GuiTab tab in parent.GetComponentsInChildren<GuiTab>())
		{
			if (tab.root != null && tab.root.activeInHierarchy)
				tabs.Add(tab.name);
		}
		return tabs.Count > 0 ? string.Join("/", tabs) : "none";
	}

	// Labels that are on, on the screen and not empty, from the top left.
	private List<UILabel> VisibleLabels()
	{
		List<UILabel> labels = new List<UILabel>();
		foreach (UILabel label in (UILabel[])UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
		{
			// Labels are placed with the UI camera, not the main camera.
			if (label.enabled && label.gameObject.activeInHierarchy && !string.IsNullOrEmpty(label.text)
				&& m_scene.IsOnScreen(m_scene.UiCamera.WorldToScreenPoint(label.transform.position)))
				labels.Add(label);
		}
		// Higher labels first, then left to right; y values are compared exactly, so labels 0.001
		// apart in height are never treated as one row.
		labels.Sort((a, b) =>
		{
			Vector3 pa = a.transform.position, pb = b.transform.position;
			return pa.y != pb.y ? pb.y.CompareTo(pa.y) : pa.x.CompareTo(pb.x);
		});
		return labels;
	}
}
