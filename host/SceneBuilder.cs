/*
 * Builds the game's scene entirely in code and returns a Scene holding the references the player
 * loop and the tests need. Load sets the data folder, the resources root and the ignored layer
 * pairs, then hands Build to Engine.LoadScene. Build makes the cameras, world and prefabs, then
 * the managers, controllers, UI and popups; it wires the controllers to that UI, adds the UI
 * camera, and finally fills serializer defaults and marks the prefabs. The helpers write into the
 * static s, m_created and m_prefabs, which exist only while Load runs. Each Build step uses
 * objects made by earlier ones, so the order of the steps matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

// What the loaded scene holds, for the player loop and the tests.
public class Scene
{
	public Camera MainCamera;
	public Camera UiCamera;
	// Every clickable UI object (it has a collider on the UI layer), by name.
	public Dictionary<string, GameObject> Ui = new Dictionary<string, GameObject>();
	/// <summary>
	/// The Stickman prefab made by BuildCharacter; WireControllers gives it to
	/// CharacterChangeController as its only character.
	/// </summary>
	public Character CharacterPrefab;
	/// <summary>
	/// Weapon prefabs keyed by object name, filled by WeaponObject; BuildStore looks up its weapon
	/// buttons here.
	/// </summary>
	public Dictionary<string, Weapon> Weapons = new Dictionary<string, Weapon>();
	public GameObject BriefingTasks;
	public GameObject Store;
	public GuiPopupWindow PopupWindow;
	public GuiPopupWindowMiniGame PopupWindowMiniGame;
	public GuiPopupBuyMoneyWindow PopupWindowBuyMoney;
	public GuiPopupWindowScreenshot PopupWindowScreenshot;
	public RagdollMiniGameController RagdollMiniGame;
	public GameObject[] BannerAnchors;

	// Where the named UI object is on the screen (pixels, origin bottom left).
	public Vector3 ScreenPoint(string name)
	{
		// Goes through the UI camera, which looks straight at the UI root at one unit per pixel.
		// An object at (x, y) from the centre therefore lands at (width/2 + x, height/2 + y):
		// MoneyBar at (0, 280) on a 960×640 screen gives (480, 600). A name missing from Ui throws
		// KeyNotFoundException.
		return UiCamera.WorldToScreenPoint(Ui[name].transform.position);
	}

	public bool IsOnScreen(Vector3 p)
	{
		// Both edges count as on screen, and z is not checked.
		return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
	}
}

// Builds what the game's scene and prefabs hold: the objects and components the jobs need, wired as
// the scene would wire them. Art is blank: no meshes, sprites without atlases, short silent clips.
public static class SceneBuilder
{
	/// <summary>
	/// Layer numbers given to objects and used in masks. Load switches off collisions of
	/// LayerWeaponNoChar and LayerUi with LayerChar, and of LayerBullet with itself.
	/// </summary>
	public const int LayerChar = 8;
	public const int LayerWeapon = 9;
	public const int LayerWeaponNoChar = 10;
	public const int LayerLocation = 11;
	public const int LayerBullet = 12;
	public const int LayerUi = 16;

	// The UI lives far from the game world; its camera shows one world unit per pixel.
	private static readonly Vector3 UiOrigin = new Vector3(10000f, 0f, 0f);

	/// <summary>
	/// These three exist only while Load runs: Load creates them before Build and nulls them after.
	/// Obj, Ui and Prefab called outside Build would therefore throw NullReferenceException.
	/// </summary>
	private static Scene s;
	private static Transform m_uiRoot;
	private static List<GameObject> m_created;
	private static List<GameObject> m_prefabs;

	/// <summary>
	/// CallerFilePath fills source with the calling file's path at compile time; for the calls in
	/// this file, that is this file's path. Each of the three start folders is walked up to its
	/// root, in order, and the first folder holding Game.sln is returned. A build output inside the
	/// repository is therefore found through the base directory, and one outside it through the
	/// source path.
	/// </summary>
	public static string RepoRoot([System.Runtime.CompilerServices.CallerFilePath] string source = "")
	{
		// The build output may lie outside the repository (--artifacts-path); this file's own path does not.
		foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), Path.GetDirectoryName(source) })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
					return dir.FullName;
			}
		}
		throw new InvalidOperationException("Game.sln not found above " + AppContext.BaseDirectory);
	}

	// A fresh world with the scene loaded (Awake and OnEnable done, no frame run yet).
	public static Scene Load(string dataPath)
	{
		string root = RepoRoot();
		// CreateDirectory also creates missing parents and does nothing if the folder already
		// exists, so a first run with a new --data path works.
		Directory.CreateDirectory(dataPath);
		Engine.Reset(dataPath);
		Resources.AssetsRoot = Path.Combine(root, "Assets", "Resources");
		// Set before any object exists, so weapons on LayerWeaponNoChar and all UI colliders pass
		// through the character's bones from the start.
		Physics.IgnoreLayerCollision(LayerWeaponNoChar, LayerChar);
		Physics.IgnoreLayerCollision(LayerUi, LayerChar);
		Physics.IgnoreLayerCollision(LayerBullet, LayerBullet);

		// Fresh lists for this load; every Obj and Prefab call during Build adds to them.
		s = new Scene();
		m_created = new List<GameObject>();
		m_prefabs = new List<GameObject>();
		Engine.LoadScene(Build);
		// Returning the scene and clearing the statics leaves the builder holding none of this
		// load. The controller and UI handles further down are not cleared; the next Build
		// overwrites them.
		Scene scene = s;
		s = null;
		m_created = null;
		m_prefabs = null;
		return scene;
	}

	// ---- small helpers ----

	private static GameObject Obj(string name, Transform parent, Vector3 localPosition, int layer = 0)
	{
		// Every object goes into m_created, which Build later walks to fill serializer defaults.
		// The parent is set before localPosition, so the position is relative to that parent; with
		// no parent it is a world position.
		GameObject go = new GameObject(name);
		go.layer = layer;
		if (parent != null)
			go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		m_created.Add(go);
		return go;
	}

	private static GameObject Obj(string name, Transform parent = null)
	{
		// Takes the parent's layer, so for example TargetHead under the Head bone ends up on
		// LayerChar. An object with no parent gets layer 0.
		return Obj(name, parent, Vector3.zero, parent != null ? parent.gameObject.layer : 0);
	}

	private static BoxCollider Box(GameObject go, Vector3 size, bool isTrigger = false)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = isTrigger;
		return box;
	}

	/// <summary>
	/// With the defaults the body is dynamic and uses gravity. Bones, rope ends, guns and fall
	/// items pass isKinematic true; thrown weapons and bullets stay dynamic.
	/// </summary>
	private static Rigidbody Body(GameObject go, float mass, bool isKinematic = false, bool useGravity = true)
	{
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.mass = mass;
		body.isKinematic = isKinematic;
		body.useGravity = useGravity;
		return body;
	}

	// A UI object at (x, y) pixels from its parent; with a width it is clickable.
	private static GameObject Ui(string name, Transform parent, float x, float y, float w = 0f, float h = 0f)
	{
		// Always on LayerUi. Only a positive width adds a box (1 deep) and an entry in s.Ui, which
		// makes the object clickable by name; a later object with the same name replaces that
		// entry. Labels, pages and holders pass no width and stay out of s.Ui.
		GameObject go = Obj(name, parent ?? m_uiRoot, new Vector3(x, y, 0f), LayerUi);
		if (w > 0f)
		{
			Box(go, new Vector3(w, h, 1f));
			s.Ui[name] = go;
		}
		return go;
	}

	private static UILabel Label(string name, Transform parent, float x, float y, string text = "")
	{
		UILabel label = Ui(name, parent, x, y).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	private static UISprite Sprite(GameObject go, string spriteName)
	{
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}

	// A button: a sprite with a collider, and a UIButtonMessage when the handler is reached by name.
	private static GameObject Button(string name, Transform parent, float x, float y, GameObject target = null, string function = null)
	{
		// Every button is 60×40, so each one made here is registered in s.Ui. A null target is
		// allowed: BuyMoneyButton gets its target later, in BuildPopups.
		GameObject go = Ui(name, parent, x, y, 60f, 40f);
		Sprite(go, "button");
		go.AddComponent<UIButton>();
		if (function != null)
			Message(go, target, function);
		return go;
	}

	private static UIButtonMessage Message(GameObject button, GameObject target, string function)
	{
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		return message;
	}

	private static GameObject Hidden(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	private static AudioClip Clip(string name)
	{
		// Every clip is one second long; only the name differs.
		return new AudioClip(name, 1f);
	}

	private static AudioClip[] Clips(params string[] names)
	{
		// A null name stays a null slot, which keeps the indices lined up with the arrays they
		// pair with. Clips("music", null, "yawn") has no sound for the second random clip.
		return Array.ConvertAll(names, n => n == null ? null : Clip(n));
	}

	private static GameObject Particle(string name, float duration, bool isInactive = false)
	{
		// With isInactive the object starts inactive and CFX_AutoDestructShuriken gets
		// OnlyDeactivate; otherwise it is active with OnlyDeactivate false.
		GameObject go = Obj(name);
		go.AddComponent<ParticleSystem>().duration = duration;
		go.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = isInactive;
		if (isInactive)
			go.SetActive(false);
		return go;
	}

	private static GameObject Prefab(GameObject go, string resourcesFolder = null)
	{
		// Recorded for Engine.MarkAsPrefab at the end of Build. With a folder it is also
		// registered with Resources under that folder, as the weapons and clothes are.
		m_prefabs.Add(go);
		if (resourcesFolder != null)
			Resources.Register(resourcesFolder, go);
		return go;
	}

	// ---- the scene ----

	private static void Build()
	{
		// BuildWorld must come before the UI: BuildHud reads the character prefab's GuiTimer, and
		// BuildStore reads s.Weapons and the clothes prefabs.
		BuildCameras();
		BuildWorld();

		// Created first, so they are awake before the controllers that use them in their Awake.
		GameObject plugins = Obj("PluginsManager");
		Velvovex.PluginsManager pluginsManager = plugins.AddComponent<Velvovex.PluginsManager>();
		// Points the plugins manager, through a file URL, at the stubs/AdServer folder under the
		// repository root.
		pluginsManager.adServerAddress = "file://" + Path.Combine(RepoRoot(), "stubs", "AdServer");
		pluginsManager.adServerApplicationCode = 1;
		Obj("ChartboostManager").AddComponent<ChartboostManager>();
		Obj("AudioSystem").AddComponent<AudioSystem>();
		GameObject weaponAudio = Obj("WeaponAudio");
		weaponAudio.AddComponent<WeaponAudio>();
		weaponAudio.AddComponent<AudioSource>().playOnAwake = false;
		Obj("DecalSystem").AddComponent<DecalSystem.DecalSystem>();
		Obj("SceneType").AddComponent<SceneType>();

		// Each step relies on earlier ones. BuildMiniGamePanel and BuildHud use the controllers,
		// and BuildHud also uses m_panel. BuildPopups retargets BuildStore's buy-money button.
		// BuildBriefing uses the store's Rope button and the panel's ragdoll button.
		// WireControllers reads all of these, and BuildUiCamera hands its camera to
		// MoceanController.
		CreateControllers();
		BuildMiniGamePanel();
		BuildHud();
		BuildStore();
		BuildPopups();
		BuildBriefing();
		WireControllers();
		BuildUiCamera();

		// Unity's serializer never leaves a serialized string, array or list null.
		foreach (GameObject go in m_created)
		{
			foreach (Component component in go.GetComponents<Component>())
				SerializedDefaults(component);
		}
		// m_prefabs holds only objects made through Obj, so every prefab was already filled in the
		// loop above.
		foreach (GameObject go in m_prefabs)
			Engine.MarkAsPrefab(go);
	}

	/// <summary>
	/// Only public instance fields of types outside the UnityEngine assembly are visited, skipping
	/// [NonSerialized] fields and any field already set. A null string becomes "", a null T[] an
	/// empty T[], and a null List&lt;T&gt; a new empty list. Other reference fields stay null, and
	/// private [SerializeField] fields are not touched.
	/// </summary>
	private static void SerializedDefaults(object o)
	{
		Type type = o.GetType();
		if (type.Assembly.GetName().Name == "UnityEngine")
			return;
		foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.GetValue(o) != null)
				continue;
			if (field.FieldType == typeof(string))
				field.SetValue(o, string.Empty);
			else if (field.FieldType.IsArray)
				field.SetValue(o, Array.CreateInstance(field.FieldType.GetElementType(), 0));
			else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
				field.SetValue(o, Activator.CreateInstance(field.FieldType));
		}
	}

	private static void BuildCameras()
	{
		// The camera rig: CameraController moves it (x follow, zoom along z) and tilts it; the turn
		// object under it yaws about the character's plane, where it lies; the camera looks along -z
		// at the character from its own local z, its distance to that plane.
		Vector3 cameraPosition = new Vector3(0f, 1.2f, 6f);
		// Worked through: the rig sits at (0, 1.2, 6). The turn object's local (0, 0, -6) puts it
		// at (0, 1.2, 0), on the z = 0 plane. The camera's local (0, 0, 6) brings it back to (0,
		// 1.2, 6).
		GameObject rig = Obj("CameraRig", null, cameraPosition);
		GameObject turn = Obj("CameraTurn", rig.transform, new Vector3(0f, 0f, -cameraPosition.z));
		GameObject cameraObject = Obj("MainCamera", turn.transform, new Vector3(0f, 0f, cameraPosition.z));
		cameraObject.tag = "MainCamera";
		// A yaw of 180 turns the camera to look along -z, so world +x appears on the left of the
		// screen.
		cameraObject.transform.eulerAngles = new Vector3(0f, 180f, 0f);
		s.MainCamera = cameraObject.AddComponent<Camera>();
		s.MainCamera.fieldOfView = 40f;
		// Sees every layer except 16, LayerUi, which only the UI camera draws.
		s.MainCamera.cullingMask = ~(1 << LayerUi);
		cameraObject.AddComponent<CamFollow>().enabled = false;

		CameraController cameraController = rig.AddComponent<CameraController>();
		cameraController.m_turnTransform = turn.transform;
		// The rig's start position (x 0, z 6) lies inside these x and z limits.
		cameraController.m_minPosition = new Vector3(-1.5f, 0f, 3.5f);
		cameraController.m_maxPosition = new Vector3(1.5f, 0f, 9f);
		cameraController.m_distantionToTurnCamera = 1f;
		cameraController.m_minAngle = 15f;
		cameraController.m_maxAngle = 345f;
		cameraController.m_isCorrectedScreenColliders = true;

		// Same position, yaw and field of view as the main camera.
		GameObject target = Obj("CameraTarget", null, cameraPosition);
		target.tag = "CameraTarget";
		target.transform.eulerAngles = new Vector3(0f, 180f, 0f);
		CameraInit init = target.AddComponent<CameraInit>();
		init.fieldOfView = 40f;
		init.nearClip = 0.3f;
		init.farClip = 100f;

		// Ui calls with no parent put their objects under this root, so BuildCameras must run
		// before any UI is made.
		m_uiRoot = Obj("UIRoot", null, UiOrigin, LayerUi).transform;
	}

	// The UI camera: orthographic, one unit per pixel, seeing only the UI layer. Created last, so it turns a
	// touch into clicks after the game's scripts have seen that touch (a store opened by a click stays open).
	private static void BuildUiCamera()
	{
		// The camera sits 500 units from the UI root along -z with no rotation, so it looks along
		// +z. Near and far planes of 1 and 1000 take in the UI at z 0 as well as the backgrounds
		// pushed back to z 10 or 20.
		GameObject ui = Obj("UICamera", null, UiOrigin + new Vector3(0f, 0f, -500f), LayerUi);
		ui.tag = "UICamera";
		s.UiCamera = ui.AddComponent<Camera>();
		s.UiCamera.orthographic = true;
		// An orthographic size of half the screen height gives one world unit per pixel: a
		// 640-pixel screen shows 640 units from top to bottom.
		s.UiCamera.orthographicSize = Screen.height * 0.5f;
		s.UiCamera.nearClipPlane = 1f;
		s.UiCamera.farClipPlane = 1000f;
		s.UiCamera.cullingMask = 1 << LayerUi;
		s.UiCamera.depth = 1f;
		ui.AddComponent<UICamera>();
		// MoceanController was made in CreateControllers, before this camera existed, so it gets
		// the camera here.
		m_mocean.uiCamera = s.UiCamera;
	}

	private static void BuildWorld()
	{
		// A 20×1×4 box at the origin on the location layer, which also serves as the bottom screen
		// collider.
		GameObject ground = Obj("Ground", null, Vector3.zero, LayerLocation);
		Box(ground, new Vector3(20f, 1f, 4f));
		GameObject screenColliders = Obj("ScreenColliders");
		ScreenColliders colliders = screenColliders.AddComponent<ScreenColliders>();
		colliders.bodyBottom = ground;
		// Left sits at +x and right at -x because the main camera looks along -z.
		colliders.bodyLeft = Obj("BodyLeft", null, new Vector3(3f, 1f, 0f), LayerLocation);
		colliders.bodyRight = Obj("BodyRight", null, new Vector3(-3f, 1f, 0f), LayerLocation);
		colliders.bodyTop = Obj("BodyTop", null, new Vector3(0f, 3f, 0f), LayerLocation);
		// Each of the three walls gets a unit box; the ground keeps its own box.
		foreach (GameObject wall in new GameObject[] { colliders.bodyLeft, colliders.bodyRight, colliders.bodyTop })
			Box(wall, Vector3.one);
		// Thick and deep, so flung bodies do not pass through or around them.
		colliders.thickness = 4f;
		colliders.depth = 20f;
		colliders.topFactor = 0.05f;
		colliders.numLocationLayer = LayerLocation;

		BuildWeapons();
		BuildClothes();
		BuildCharacter();

		// The debug helpers: a position panel, and a model whose clip the keys step through.
		Obj("ShowPosition").AddComponent<ShowPosition>();
		GameObject model = Obj("AnimTest");
		AnimationClip walk = new AnimationClip("walk", 2f, true);
		model.AddComponent<Animation>().AddClip(walk, walk.name);
		model.AddComponent<AnimTest>().clip = walk;
	}

	// ---- the controllers (created before the UI so they wake first; wired once the UI exists) ----

	private static BriefingController m_briefing;
	/// <summary>
	/// Controller and UI handles shared between the Build steps. CreateControllers and the UI
	/// builders fill them, and WireControllers reads them.
	/// </summary>
	private static GameController m_game;
	private static InputController m_input;
	private static WeaponController m_weapons;
	private static CharacterChangeController m_characters;
	private static StoreController m_store;
	private static MoceanController m_mocean;
	private static InAppPurchaseController m_inApp;
	private static CrossPromoController m_crossPromo;
	private static RagdollMiniGameController m_ragdoll;
	private static GuiMiniGamePanelController m_panel;
	private static GameObject m_weaponModeButton;
	private static GameObject m_miniGamesButton;
	private static GameObject m_moreAppsButton;
	private static GameObject m_ragdollGameButton;
	private static GameObject m_buyMoneyButton;
	private static Dictionary<string, GameObject> m_storeButtons;
	private static GuiTabController m_firstTabs;
	private static GuiTabController m_weaponTabs;
	private static List<UIDraggablePanel> m_weaponPanels;
	private static List<GuiInAppButton> m_inAppButtons;
	private static GameObject m_ragdollHud;
	private static GameObject m_backScreen;

	private static void CreateControllers()
	{
		m_briefing = Obj("BriefingController").AddComponent<BriefingController>();
		m_game = Obj("GameController").AddComponent<GameController>();
		m_input = Obj("InputController").AddComponent<InputController>();
		m_weapons = Obj("WeaponController").AddComponent<WeaponController>();
		m_characters = Obj("CharacterChangeController").AddComponent<CharacterChangeController>();
		Obj("ClothesController").AddComponent<ClothesController>();
		Obj("SaveController").AddComponent<SaveController>();
		Obj("ChartboostController").AddComponent<ChartboostController>();
		m_mocean = Obj("MoceanController").AddComponent<MoceanController>();
		Obj("FlurryController").AddComponent<FlurryController>().isEnabled = true;
		Obj("FacebookController").AddComponent<FacebookController>();
		m_inApp = Obj("InAppPurchaseController").AddComponent<InAppPurchaseController>();
		m_crossPromo = Obj("CrossPromoController").AddComponent<CrossPromoController>();
		m_ragdoll = Obj("RagdollMiniGameController").AddComponent<RagdollMiniGameController>();
		s.RagdollMiniGame = m_ragdoll;

		// The store panel slides in along x from the left edge (hidden, it lies left of the screen).
		GameObject store = Ui("Store", null, -620f, 0f);
		s.Store = store;
		TweenPosition storeTween = store.AddComponent<TweenPosition>();
		storeTween.duration = 0.3f;
		storeTween.enabled = false;
		// StoreController shares its object with the slide tween and with the store contents that
		// BuildStore adds under s.Store.
		m_store = store.AddComponent<StoreController>();
	}

	private static void WireControllers()
	{
		// Reads s.BriefingTasks, so BuildBriefing must have run first.
		m_briefing.m_parentOfTasks = s.BriefingTasks.transform;
		m_briefing.m_guiMiniGamePanelController = m_panel;
		// The briefing's own recognizer object, a child of its controller, holding a
		// TapRecognizer.
		GameObject briefingRecognizers = Obj("BriefingRecognizers", m_briefing.transform);
		briefingRecognizers.AddComponent<TapRecognizer>();
		m_briefing.m_briefingGestureRecognizers = briefingRecognizers;
		// Pages in store order: throw, shoot, joint.
		m_briefing.m_weaponDraggablePanels = m_weaponPanels.ToArray();
		// The mini-games and more-apps buttons are handed to the briefing through their
		// UIButtonMessage components.
		m_briefing.m_disableButtonsWhenActiveBriefing = new UIButtonMessage[]
		{
			m_miniGamesButton.GetComponent<UIButtonMessage>(), m_moreAppsButton.GetComponent<UIButtonMessage>()
		};

		m_game.backScreenTweenColor = m_backScreen.GetComponent<TweenColor>();
		// The fade tween reports to the GameController's object.
		m_game.backScreenTweenColor.eventReceiver = m_game.gameObject;
		m_game.popupWinodwMiniGame = s.PopupWindowMiniGame;
		// Both buttons got their BoxCollider and UISprite from Button.
		m_game.kickGameGUIColliders = new Collider[] { m_weaponModeButton.collider, m_miniGamesButton.collider };
		m_game.kickGameGUIWidgets = new UIWidget[] { m_weaponModeButton.GetComponent<UISprite>(), m_miniGamesButton.GetComponent<UISprite>() };

		m_input.guiPopupWindow = s.PopupWindow;
		m_input.guiPopupWindowMiniGame = s.PopupWindowMiniGame;
		m_input.guiPopupBuyMoneyWindow = s.PopupWindowBuyMoney;
		GameObject recognizers = Obj("InputRecognizers", m_input.transform);
		// Each detector and recognizer sends its events to the InputController's object.
		recognizers.AddComponent<FingerDownDetector>().EventMessageTarget = m_input.gameObject;
		recognizers.AddComponent<FingerUpDetector>().EventMessageTarget = m_input.gameObject;
		recognizers.AddComponent<DragRecognizer>().EventMessageTarget = m_input.gameObject;
		recognizers.AddComponent<PinchRecognizer>().EventMessageTarget = m_input.gameObject;
		m_input.m_inputRecognizers = recognizers;

		m_weapons.setActiveWeaponNameOnStart = string.Empty;
		m_weapons.minDistToCharacter = 1f;
		SliderController slider = m_weapons.gameObject.AddComponent<SliderController>();
		slider.maxTimeSlide = 0.5f;
		slider.minDistSlide = 30f;
		m_weapons.sliderController = slider;
		m_weapons.layerChar = LayerChar;
		m_weapons.layerWeaponNoCollideChar = LayerWeaponNoChar;
		m_weapons.layerLocation = LayerLocation;
		m_weapons.marginBorderLeft = m_weapons.marginBorderRight = m_weapons.marginBorderTop = m_weapons.marginBorderBottom = 0.3f;
		m_weapons.marginShotWeaponBorderLeft = m_weapons.marginShotWeaponBorderRight = m_weapons.marginShotWeaponBorderTop = 0.2f;
		m_weapons.createWeaponPositionZ = 2f;
		m_weapons.m_maxLimitSniperDirection = new Vector3(0.5f, 0.5f, 0.5f);
		m_weapons.m_minLimitSniperDirection = new Vector3(-0.5f, -0.5f, -1f);
		// The lift a sniper throw of the heavy weapons needs to come down on the tapped point.
		m_weapons.m_sniperRangeIncreaseForceOnY = new Vector2(34f, 36f);

		// The prefab's name, Stickman, is the start character and the only entry in the list.
		m_characters.startCharacterName = s.CharacterPrefab.name;
		m_characters.characterPrefabs = new Character[] { s.CharacterPrefab };

		m_store.firstTabController = m_firstTabs;
		m_store.weaponTabController = m_weaponTabs;
		// Tab buttons from BuildStore, found through s.Ui; a missing name would throw.
		m_store.topButtons = new GameObject[] { s.Ui["WeaponsButton"], s.Ui["ClothesButton"] };
		m_store.typeWordCaption = GuiBayButton.TypeWord.TW_CAPITAL;
		m_store.priceRelPosition = new Vector3(0f, -20f, 0f);
		m_store.buttonPressedColor = new Color(0.8f, 0.8f, 0.8f, 1f);

		// A holder at y -300 under the UI root, with four anchors at its centre. Only index 0, the
		// closed-store anchor, starts active, and indices 0 to 3 go to MoceanController's fields
		// below in the same order.
		GameObject anchors = Ui("BannerAnchors", null, 0f, -300f);
		s.BannerAnchors = new GameObject[4];
		string[] anchorNames = { "BannerAnchorClosedStore", "BannerAnchorShowedStore", "BannerAnchorRagdollGame", "BannerAnchorHide" };
		for (int i = 0; i < anchorNames.Length; i++)
		{
			s.BannerAnchors[i] = Ui(anchorNames[i], anchors.transform, 0f, 0f);
			s.BannerAnchors[i].SetActive(i == 0);
		}
		m_mocean.m_bannerAnchorClosedStore = s.BannerAnchors[0];
		m_mocean.m_bannerAnchorShowedStore = s.BannerAnchors[1];
		m_mocean.m_bannerAnchorRagdollGame = s.BannerAnchors[2];
		m_mocean.m_bannerAnchorHide = s.BannerAnchors[3];

		// The index order matches each GuiInAppButton's m_productIndex from BuildPopups: 0 is the
		// small pack, 1 the big pack, 2 no ads.
		m_inApp.m_skus = new string[] { "money_pack_small", "money_pack_big", "no_ads" };
		m_inApp.popupWindow = s.PopupWindow;
		m_inApp.m_inAppButtons = m_inAppButtons.ToArray();

		m_crossPromo.m_windowScreenshot = s.PopupWindowScreenshot;

		// Setting a component's name renames its object, so the object becomes "ragdoll", the same
		// string as the panel button's miniGameName.
		m_ragdoll.name = "ragdoll";
		m_ragdoll.popupWindowMiniGame = s.PopupWindowMiniGame;
		m_ragdoll.popupWindowMessage = s.PopupWindow;
		m_ragdoll.pupupWindowScreenshot = s.PopupWindowScreenshot;
		m_ragdoll.characterMiniGameMaterial = new Material();
		// Knife and axe fall as weapons and money as the one buck item; each is a prefab that is
		// not registered with Resources.
		m_ragdoll.weapons = new WeaponFall[] { FallItem("FallKnife", false), FallItem("FallAxe", false) };
		m_ragdoll.buck = FallItem("FallMoney", true);
		// Both particles start inactive and only deactivate when they finish.
		m_ragdoll.groundParticle = Prefab(Particle("GroundHitParticle", 0.5f, true));
		m_ragdoll.buckParticle = Prefab(Particle("MoneyParticle", 0.5f, true));
		// The ragdoll HUD goes in the show list, and the weapon-mode and mini-games buttons in the
		// hide list.
		m_ragdoll.guiShowObjects = new GameObject[] { m_ragdollHud };
		m_ragdoll.guiHideObjects = new GameObject[] { m_weaponModeButton, m_miniGamesButton };
	}

	// A falling item of the ragdoll mini-game (a weapon or money).
	private static WeaponFall FallItem(string name, bool isBuck)
	{
		// On LayerWeapon with a 0.2 trigger box and a kinematic body without gravity, so physics
		// never moves it.
		GameObject go = Obj(name, null, Vector3.zero, LayerWeapon);
		Box(go, new Vector3(0.2f, 0.2f, 0.2f), true);
		Body(go, 1f, true, false);
		WeaponFall item = go.AddComponent<WeaponFall>();
		item.isBuck = isBuck;
		Prefab(go);
		return item;
	}

	// ---- the UI (positions in pixels from the screen centre) ----

	private static void BuildHud()
	{
		// Clickable at 160×50 near the top. The shop icon inside it has no width, so a click there
		// lands on the bar itself.
		GameObject money = Ui("MoneyBar", null, 0f, 280f, 160f, 50f);
		Sprite(money, "money_bar");
		MoneyBar moneyBar = money.AddComponent<MoneyBar>();
		moneyBar.startMoney = 100;
		moneyBar.label = Label("MoneyLabel", money.transform, 20f, 0f);
		moneyBar.shopButton = Ui("ShopIcon", money.transform, -60f, 0f);
		Sprite(moneyBar.shopButton, "shop");

		// Clickable at 60×50 but not made by Button, so it has no sprite of its own; HeartSprite,
		// a child, carries the picture.
		GameObject heart = Ui("HeartButton", null, 150f, 280f, 60f, 50f);
		heart.AddComponent<UIButton>();
		heart.AddComponent<UIButtonSound>();
		heart.AddComponent<UIButtonScale>();
		HeartButton heartButton = heart.AddComponent<HeartButton>();
		heartButton.lable = Label("HeartsLabel", heart.transform, 0f, 0f);
		heartButton.background = Sprite(Ui("HeartSprite", heart.transform, 0f, 0f), "heart");
		// The knock-out countdown, above the character.
		s.CharacterPrefab.guiTimer.label = Label("TimerLabel", null, 0f, 130f);

		// Has no message; GuiSoundButton on the same object gets the button's own sprite as its
		// background to swap.
		GameObject sound = Button("SoundButton", null, 420f, 280f);
		GuiSoundButton soundButton = sound.AddComponent<GuiSoundButton>();
		soundButton.background = sound.GetComponent<UISprite>();
		soundButton.spriteNameOn = "sound_on";
		soundButton.spriteNameOff = "sound_off";

		m_weaponModeButton = Button("WeaponModeButton", null, 420f, 210f);
		ButtonChangeWeaponMode mode = m_weaponModeButton.AddComponent<ButtonChangeWeaponMode>();
		mode.m_background = m_weaponModeButton.GetComponent<UISprite>();
		mode.m_spriteNameWhenOn = "sniper_on";
		mode.m_spriteNameWhenOff = "sniper_off";

		// Needs m_panel from BuildMiniGamePanel and m_crossPromo from CreateControllers.
		m_miniGamesButton = Button("MiniGamesButton", null, 420f, 140f, m_panel.gameObject, "OnPressed");
		m_moreAppsButton = Button("MoreAppsButton", null, 420f, 70f, m_crossPromo.gameObject, "MoreApps");
		GameObject hotLink = Ui("HotLinkButton", null, 420f, 0f, 60f, 60f);
		AdServerUIHotLinkButton hotLinkButton = hotLink.AddComponent<AdServerUIHotLinkButton>();
		hotLinkButton.ApplicationIconContainer = Ui("HotLinkIcon", hotLink.transform, 0f, 0f).AddComponent<UITexture>();

		// The fade screen between kicking and mini-games; GameController turns it on.
		m_backScreen = Hidden(Ui("BackScreen", null, 0f, 0f));
		// The sprite starts fully transparent, and the tween runs its alpha from 0 to 1 over 0.3
		// s. The screen has no collider.
		Sprite(m_backScreen, "black").color = new Color(0f, 0f, 0f, 0f);
		TweenColor fade = m_backScreen.AddComponent<TweenColor>();
		fade.from = new Color(0f, 0f, 0f, 0f);
		fade.to = new Color(0f, 0f, 0f, 1f);
		fade.duration = 0.3f;

		// The mini-game's own GUI, shown while it runs.
		m_ragdollHud = Hidden(Ui("RagdollHud", null, 0f, 0f));
		m_ragdoll.scoreLabel = Label("ScoreLabel", m_ragdollHud.transform, 0f, 220f, "0");
		m_ragdoll.heartSlider = Ui("HeartSlider", m_ragdollHud.transform, -250f, 220f).AddComponent<UISlider>();
		Button("ExitMiniGameButton", m_ragdollHud.transform, -420f, 280f, m_ragdoll.gameObject, "ShowWindowExit");
		// The countdown lies under the UI root rather than the HUD, and is made inactive
		// separately.
		m_ragdoll.startCountLabel = Label("StartCountLabel", null, 0f, 100f, "3");
		m_ragdoll.startCountLabel.gameObject.SetActive(false);
	}

	private static void BuildMiniGamePanel()
	{
		GameObject panel = Ui("MiniGamePanel", null, 0f, 0f);
		m_panel = panel.AddComponent<GuiMiniGamePanelController>();
		// The root starts at its tween's from point, y -500, and the tween moves it to y -220.
		GameObject root = Ui("MiniGamePanelRoot", panel.transform, 0f, -500f);
		TweenPosition tween = root.AddComponent<TweenPosition>();
		tween.from = new Vector3(0f, -500f, 0f);
		tween.to = new Vector3(0f, -220f, 0f);
		tween.duration = 0.3f;
		m_panel.rootPanel = root;
		GameObject content = Ui("MiniGamePanelContent", root.transform, 0f, 0f);
		m_panel.containObjects = new GameObject[] { content };
		GameObject background = Ui("MiniGamePanelBackground", content.transform, 0f, 0f);
		// At z 10 the background is farther from the UI camera than the panel's buttons at z 0, so
		// a button in front is hit before the 600×120 box.
		background.transform.localPosition = new Vector3(0f, 0f, 10f);
		Box(background, new Vector3(600f, 120f, 1f));
		m_panel.background = Sprite(background, "panel");
		// The arrow buttons get a UIImageButton next to the UIButton that Button added.
		m_panel.leftButton = Button("MiniGamesLeftButton", content.transform, -250f, 0f).AddComponent<UIImageButton>();
		m_panel.rightButton = Button("MiniGamesRightButton", content.transform, 250f, 0f).AddComponent<UIImageButton>();
		GameObject draggable = Ui("MiniGamesList", content.transform, 0f, 0f);
		m_panel.draggablePanel = draggable.AddComponent<UIDraggablePanel>();
		draggable.AddComponent<SpringPanel>();
		// Sits inside the draggable list; pressing it calls ShowWindowStart on the ragdoll
		// controller.
		m_ragdollGameButton = Button("RagdollGameButton", draggable.transform, 0f, 0f, m_ragdoll.gameObject, "ShowWindowStart");
		UIImageButton image = m_ragdollGameButton.AddComponent<UIImageButton>();
		image.normalSprite = "ragdoll";
		GuiMiniGameButton miniGameButton = m_ragdollGameButton.AddComponent<GuiMiniGameButton>();
		miniGameButton.miniGameName = "ragdoll";
		miniGameButton.normalSpriteCloseName = "ragdoll_closed";
		miniGameButton.pressedSpriteCloseName = "ragdoll_closed_pressed";
		miniGameButton.isClosed = false;
	}

	private static void BuildStore()
	{
		Transform store = s.Store.transform;
		GameObject background = Ui("StoreBackground", store, 0f, 0f);
		// Pushed back to z 10, so the store's buttons lie in front of its 280×640 box.
		background.transform.localPosition = new Vector3(0f, 0f, 10f);
		Box(background, new Vector3(280f, 640f, 1f));
		Sprite(background, "store");

		m_storeButtons = new Dictionary<string, GameObject>();
		m_weaponPanels = new List<UIDraggablePanel>();
		m_firstTabs = Ui("StoreTabs", store, 0f, 0f).AddComponent<GuiTabController>();
		// Four top tabs 70 apart at y 280. Each call returns its page: WeaponsButton gives
		// WeaponsPage.
		GameObject weaponsPage = Tab("WeaponsButton", m_firstTabs, -105f, 280f);
		GameObject clothesPage = Tab("ClothesButton", m_firstTabs, -35f, 280f);
		GameObject heartsPage = Tab("HeartsButton", m_firstTabs, 35f, 280f);
		GameObject moneyPage = Tab("MoneyButton", m_firstTabs, 105f, 280f);

		// The weapon tabs' controller lives on the weapons page, so its tabs and pages are
		// children of that page.
		m_weaponTabs = weaponsPage.AddComponent<GuiTabController>();
		string[][] weaponPages =
		{
			new string[] { "ThrowTab", "Knife", "Hammer", "Axe", "Bomb" },
			new string[] { "ShootTab", "Pistol", "Shotgun", "GrenadeLauncher" },
			new string[] { "JointTab", "Rope" },
		};
		for (int i = 0; i < weaponPages.Length; i++)
		{
			// Sub-tabs at x -70, 0 and 70. The first entry of each row names the tab; the rest are
			// weapon names.
			GameObject page = Tab(weaponPages[i][0], m_weaponTabs, -70f + 70f * i, 220f);
			m_weaponPanels.Add(page.AddComponent<UIDraggablePanel>());
			for (int j = 1; j < weaponPages[i].Length; j++)
			{
				// The names must match those given to WeaponObject, or the lookup throws.
				Weapon weapon = s.Weapons[weaponPages[i][j]];
				GameObject button = StoreButton(weapon.name, page.transform, j - 1);
				GuiWeaponButton weaponButton = button.AddComponent<GuiWeaponButton>();
				weaponButton.name = weapon.name;
				weaponButton.weapon = weapon;
				// Knife and Rope have price 0, so their buttons are free.
				weaponButton.m_isFree = weapon.price == 0;
			}
		}

		string[] clothes = { "Cap", "TopHat", "Zombie", "Suit" };
		for (int i = 0; i < clothes.Length; i++)
		{
			GameObject button = StoreButton(clothes[i], clothesPage.transform, i);
			GuiClothesButton clothesButton = button.AddComponent<GuiClothesButton>();
			clothesButton.name = clothes[i];
			// Cap and TopHat are hats, Zombie and Suit are skins; real prices run 50, 100, 150,
			// 200.
			clothesButton.itemType = i < 2 ? GuiClothesButton.ItemType.HAT : GuiClothesButton.ItemType.SKIN;
			clothesButton.itemPrefab = m_clothes[clothes[i]];
			clothesButton.realPrice = 50 + 50 * i;
		}

		// Pairs of heart count and price, 1 for 100 and 5 for 400, which give BuyHearts1Button and
		// BuyHearts5Button.
		int[][] hearts = { new int[] { 1, 100 }, new int[] { 5, 400 } };
		for (int i = 0; i < hearts.Length; i++)
		{
			GameObject button = Button("BuyHearts" + hearts[i][0] + "Button", heartsPage.transform, -70f + 70f * i, 200f);
			Label("BuyHearts" + hearts[i][0] + "Caption", button.transform, 0f, 20f, hearts[i][0] + " for " + hearts[i][1]);
			GuiBayHeartButton heartButton = button.AddComponent<GuiBayHeartButton>();
			heartButton.heartCount = hearts[i][0];
			heartButton.price = hearts[i][1];
		}

		// ShowWindow goes to a null target until BuildPopups points it at the buy-money window.
		GameObject buyMoney = Button("BuyMoneyButton", moneyPage.transform, 0f, 200f, null, "ShowWindow");
		Label("BuyMoneyCaption", buyMoney.transform, 0f, 20f, "Buy coins");
		m_buyMoneyButton = buyMoney;
	}

	// A tab button under its controller, and the page it shows (a sibling of the controller).
	private static GameObject Tab(string name, GuiTabController controller, float x, float y)
	{
		// The page name drops "Button" and "Tab": ThrowTab gives ThrowPage, and ClothesButton
		// gives ClothesPage. The tab is clickable at 60×40; the page has no collider.
		GameObject button = Ui(name, controller.transform, x, y, 60f, 40f);
		Sprite(button, "tab");
		GameObject page = Ui(name.Replace("Button", string.Empty).Replace("Tab", string.Empty) + "Page", controller.transform, 0f, 0f);
		button.AddComponent<GuiTab>().root = page;
		return page;
	}

	// A store item: a button with Caption, Price and View children, three to a row.
	private static GameObject StoreButton(string name, Transform page, int index)
	{
		// Column is index % 3 and row is index / 3, so index 4 sits at x 0, y 60.
		GameObject button = Ui(name, page, -70f + 70f * (index % 3), 140f - 80f * (index / 3), 60f, 60f);
		button.AddComponent<UIButton>();
		Sprite(button, "item");
		Label("Caption", button.transform, 0f, 25f);
		Label("Price", button.transform, 0f, -25f);
		// The view sprite is named after the item and scaled to 50×50.
		Sprite(Ui("View", button.transform, 0f, 0f), name).transform.localScale = new Vector3(50f, 50f, 1f);
		// Kept by name for the briefing, which reads the Rope button.
		m_storeButtons[name] = button;
		return button;
	}

	private static void BuildPopups()
	{
		// The message window: one left/right button and one text per window type (quit, need money,
		// money, message), in that order.
		GameObject popup = Hidden(Ui("PopupWindow", null, 0f, 0f));
		GuiPopupWindow window = popup.AddComponent<GuiPopupWindow>();
		s.PopupWindow = window;
		// The OK button is made once and serves as the right button of both the money and message
		// types.
		GameObject ok = Button("OkButton", popup.transform, 100f, -40f, popup, "OnPushedRightButton");
		// The money and message types have no left button.
		window.leftButtons = new UIImageButton[]
		{
			Image(Button("QuitNoButton", popup.transform, -100f, -40f, popup, "OnPushedLeftButton")),
			Image(Button("NeedMoneyCancelButton", popup.transform, -100f, -40f, popup, "OnPushedLeftButton")),
			null,
			null,
		};
		// Array initializers run left to right, so Image(ok) adds the UIImageButton before
		// GetComponent fetches that same one for the message type.
		window.rightButtons = new UIImageButton[]
		{
			Image(Button("QuitYesButton", popup.transform, 100f, -40f, popup, "OnPushedRightButton")),
			Image(Button("NeedMoneyShopButton", popup.transform, 100f, -40f, popup, "OnPushedRightButton")),
			Image(ok),
			ok.GetComponent<UIImageButton>(),
		};
		window.messageImages = new UIWidget[]
		{
			Label("QuitText", popup.transform, 0f, 60f, "Do you really want to quit?"),
			Label("NeedMoneyText", popup.transform, 0f, 60f, "Not enough money. Get more in the shop?"),
			Label("MoneyText", popup.transform, 0f, 60f, "Not enough money!"),
			Label("MessageText", popup.transform, 0f, 60f),
		};
		Button("PopupCloseButton", popup.transform, 200f, 100f, popup, "OnPushedClose");

		// The mini-game windows: a background and close button shared by all, and one part per window.
		GameObject miniGame = Ui("PopupWindowMiniGame", null, 0f, 0f);
		// Its collider lies behind its buttons and blocks touches to what is under the window.
		Box(miniGame, new Vector3(500f, 300f, 1f)).center = new Vector3(0f, 0f, 20f);
		// Unlike PopupWindow, this window object is not hidden here.
		GuiPopupWindowMiniGame miniGameWindow = miniGame.AddComponent<GuiPopupWindowMiniGame>();
		s.PopupWindowMiniGame = miniGameWindow;
		miniGameWindow.guiPopupWindow = window;
		window.popupWindowMiniGame = miniGameWindow;
		GameObject closeButton = Button("MiniGameCloseButton", miniGame.transform, 220f, 120f, miniGame, "CloseWindowWithDelay");
		miniGameWindow.closeButton = closeButton;
		miniGameWindow.basicObjects = new GameObject[] { Sprite(Ui("MiniGameWindowBackground", miniGame.transform, 0f, 0f), "window").gameObject, closeButton };
		// The four names line up by index with showCloseButton and associatedObject; the result
		// window is the one without the close button.
		miniGameWindow.typeWindowNames = new string[] { "ragdoll_start", "ragdoll_exit", "ragdoll_result", "ragdoll_needhearts" };
		miniGameWindow.showCloseButton = new bool[] { true, true, false, true };
		GameObject start = Ui("RagdollStartWindow", miniGame.transform, 0f, 0f);
		Label("StartTitle", start.transform, 0f, 80f, "Ragdoll: catch the money, dodge the weapons");
		m_ragdoll.highscoreLabel = Label("HighscoreLabel", start.transform, 0f, 30f);
		Button("PlayButton", start.transform, 0f, -60f, miniGame, "OnPushedPlay");
		GameObject exit = Ui("RagdollExitWindow", miniGame.transform, 0f, 0f);
		Label("ExitTitle", exit.transform, 0f, 60f, "Leave the mini-game?");
		Button("ExitYesButton", exit.transform, -100f, -60f, miniGame, "OnPushedExit");
		Button("ExitNoButton", exit.transform, 100f, -60f, miniGame, "CloseWindowWithDelay");
		GameObject result = Ui("RagdollResultWindow", miniGame.transform, 0f, 0f);
		m_ragdoll.resultScore = Label("ResultScoreLabel", result.transform, 0f, 60f, "0");
		m_ragdoll.resultMoney = Label("ResultMoneyLabel", result.transform, 0f, 20f, "0");
		Button("RestartButton", result.transform, -150f, -60f, m_ragdoll.gameObject, "OnPushRestart");
		Button("ResultExitButton", result.transform, 0f, -60f, miniGame, "OnPushedExit");
		Button("ScreenshotButton", result.transform, 150f, -60f, m_crossPromo.gameObject, "CaptureScreenshot");
		GameObject needHearts = Ui("RagdollNeedHeartsWindow", miniGame.transform, 0f, 0f);
		Label("NeedHeartsText", needHearts.transform, 0f, 60f, "A new game costs a heart");
		Button("NeedHeartsOkButton", needHearts.transform, 0f, -60f, m_ragdoll.gameObject, "OnNeedHeartsPushOk");
		miniGameWindow.associatedObject = new GameObject[] { start, exit, result, needHearts };

		// The buy-money window keeps its content under its first child.
		GameObject buyMoney = Ui("PopupWindowBuyMoney", null, 0f, 0f);
		GuiPopupBuyMoneyWindow buyMoneyWindow = buyMoney.AddComponent<GuiPopupBuyMoneyWindow>();
		s.PopupWindowBuyMoney = buyMoneyWindow;
		// The root child starts hidden while the window object itself stays active.
		GameObject buyMoneyRoot = Hidden(Ui("BuyMoneyRoot", buyMoney.transform, 0f, 0f));
		Label("BuyMoneyTitle", buyMoneyRoot.transform, 0f, 80f, "Get more coins");
		m_inAppButtons = new List<GuiInAppButton>();
		string[] packs = { "MoneyPackSmallButton", "MoneyPackBigButton", "NoAdsButton" };
		// Coins per pack, index for index with packs; index 2 is also the no-ads pack.
		int[] packMoney = { 1000, 5000, 1000 };
		for (int i = 0; i < packs.Length; i++)
		{
			GuiInAppButton pack = Button(packs[i], buyMoneyRoot.transform, -150f + 150f * i, 0f).AddComponent<GuiInAppButton>();
			pack.m_productIndex = i;
			pack.m_moneyCount = packMoney[i];
			pack.m_isDisableAds = i == 2;
			pack.m_popupBuyMoneyWindow = buyMoneyWindow;
			m_inAppButtons.Add(pack);
		}
		Button("BuyMoneyCloseButton", buyMoneyRoot.transform, 220f, 120f, buyMoney, "CloseWindowWithDelay");
		// Points the store's BuyMoneyButton, made in BuildStore, at this window.
		m_buyMoneyButton.GetComponent<UIButtonMessage>().target = buyMoney;

		// Starts hidden, and is linked to the mini-game and buy-money windows.
		GameObject share = Hidden(Ui("PopupWindowShareScreenshot", null, 0f, 0f));
		GuiPopupWindowScreenshot shareWindow = share.AddComponent<GuiPopupWindowScreenshot>();
		s.PopupWindowScreenshot = shareWindow;
		shareWindow.popupWindowMiniGame = miniGameWindow;
		shareWindow.popupWindowBuyMoney = buyMoneyWindow;
		Label("ShareTitle", share.transform, 0f, 60f, "Share your screenshot?");
		Button("ShareButton", share.transform, -100f, -120f, share, "ShareScreenshot");
		Button("ShareCloseButton", share.transform, 100f, -120f, share, "CloseWindowWithDelay");
	}

	private static UIImageButton Image(GameObject button)
	{
		return button.AddComponent<UIImageButton>();
	}

	// The tutorial: its tasks in the order they run, each with a hint.
	private static void BuildBriefing()
	{
		// Each Task call adds a hidden child here, so the children come in the order of the calls
		// below.
		GameObject tasks = Ui("BriefingTasks", null, 0f, 0f);
		s.BriefingTasks = tasks;

		Task<BriefingTaskOneTap>("TaskOneTap", "Tap anywhere");

		BriefingTaskPushButton next = Task<BriefingTaskPushButton>("TaskNext", "Kick him, throw things at him! Push NEXT");
		next.m_button = Button("BriefingNextButton", next.transform, 0f, 140f);

		// JointTab is the store sub-tab that holds the rope.
		Task<BriefingTaskPushOnShop>("TaskOpenShop", "Open the shop: click the money bar").m_tabName = "JointTab";

		BriefingTaskPushButton rope = Task<BriefingTaskPushButton>("TaskTakeRope", "Take the rope");
		// The store's Rope button from BuildStore.
		rope.m_button = m_storeButtons["Rope"];
		rope.m_isHideStoreWhenComplete = true;
		rope.m_isAutoEnableButton = true;

		BriefingTaskTapOnCharacter tapOnCharacter = Task<BriefingTaskTapOnCharacter>("TaskTapOnCharacter", "Tap on him to tie the rope");
		tapOnCharacter.m_arrow = Ui("Arrow", tapOnCharacter.transform, 0f, 0f);
		Sprite(tapOnCharacter.m_arrow, "arrow");

		Task<BriefingTaskAttachJointToScene>("TaskAttachJoint", "Tap anywhere to hang him up");

		BriefingTaskAttack attack = Task<BriefingTaskAttack>("TaskAttack", "Attack him!");
		attack.m_attackCountLabel = Label("AttackCountLabel", attack.transform, 0f, 160f, "ATTACK 0 / 3");

		BriefingTaskPlayMiniGame play = Task<BriefingTaskPlayMiniGame>("TaskPlayMiniGame", "Now try a mini-game");
		// The ragdoll button inside the mini-game panel.
		play.m_button = m_ragdollGameButton;
		play.guiMiniGamePanelController = m_panel;
	}

	private static T Task<T>(string name, string hint) where T : BriefingTask
	{
		// Each task starts hidden, with its hint as a label 200 above its centre.
		GameObject task = Hidden(Ui(name, s.BriefingTasks.transform, 0f, 0f));
		Label(name + "Hint", task.transform, 0f, 200f, hint);
		return task.AddComponent<T>();
	}

	// ---- prefabs ----

	private static Dictionary<string, GameObject> m_clothes;

	// One weapon prefab per kind, registered under Resources/Weapons.
	private static void BuildWeapons()
	{
		// Active, with OnlyDeactivate off; both bullet kinds share it.
		GameObject hitParticle = Prefab(Particle("HitParticle", 0.5f));
		// The explosion holder turns, and goes once its particles are done and gone.
		GameObject explosion = Prefab(Obj("Explosion"));
		explosion.AddComponent<ParticleSystem>().duration = 1f;
		explosion.AddComponent<CFX_AutodestructWhenNoChildren>();
		explosion.AddComponent<CFX2_AutoRotate>();
		// Flash and Smoke are children of the explosion prefab, not prefabs of their own.
		Particle("Flash", 0.3f).transform.parent = explosion.transform;
		Particle("Smoke", 1f).transform.parent = explosion.transform;

		// Thrown weapons are heavy, so the upward push WeaponController adds gives an arc that comes
		// down on the character.
		WeaponHitBehavior knife = Thrown<WeaponHitBehavior>("Knife", Weapon.WeaponType.WT_HIT, 5, 0, new Vector3(0.05f, 0.05f, 0.3f));
		// Knife: money 5, price 0, and a 0.05×0.05×0.3 box with the 50-mass body from
		// WeaponObject.
		knife.damage = 10f;
		knife.forceHit = 300f;
		knife.shotForce = 240f;
		knife.isSetDir = true;
		knife.turque = new Vector3(200f, 0f, 0f);

		WeaponHitBehavior hammer = Thrown<WeaponHitBehavior>("Hammer", Weapon.WeaponType.WT_HIT, 8, 100, new Vector3(0.15f, 0.1f, 0.3f));
		hammer.damage = 20f;
		hammer.forceHit = 600f;
		hammer.shotForce = 240f;
		hammer.isCharToRagdoll = true;
		hammer.turque = new Vector3(0f, 0f, 300f);

		WeaponStuckBehavior axe = Thrown<WeaponStuckBehavior>("Axe", Weapon.WeaponType.WT_STUCK, 10, 150, new Vector3(0.1f, 0.1f, 0.3f));
		axe.damage = 15f;
		axe.damageHit = 5f;
		axe.shotForce = 240f;
		axe.isSetDir = true;
		axe.turque = new Vector3(600f, 0f, 0f);
		axe.gameObject.AddComponent<AudioSource>().clip = Clip("axe_throw");
		// Centred at z 0.15, the front face of the axe's 0.3-long box.
		GameObject trigger = Obj("StuckTrigger", axe.transform, new Vector3(0f, 0f, 0.15f), LayerWeapon);
		Box(trigger, new Vector3(0.1f, 0.1f, 0.1f), true);
		trigger.AddComponent<WeaponStuckTrigger>();

		WeaponExplodeBehavior bomb = Thrown<WeaponExplodeBehavior>("Bomb", Weapon.WeaponType.WT_EXPLODE, 15, 300, new Vector3(0.2f, 0.2f, 0.2f));
		bomb.damage = 30f;
		bomb.time = 2.5f;
		bomb.explodeRadius = 1.5f;
		bomb.expPower = 150f;
		// The character, weapon and no-char weapon layers are bits 8, 9 and 10, which makes 1792
		// in all.
		bomb.mask = (1 << LayerChar) | (1 << LayerWeapon) | (1 << LayerWeaponNoChar);
		bomb.particle = explosion;
		bomb.shotForce = 240f;
		bomb.gameObject.AddComponent<AudioSource>().clip = Clip("explosion");

		// An inactive prefab with a 0.1 s particle, shared by every gun.
		GameObject muzzleFlash = Prefab(Hidden(Obj("MuzzleFlash")));
		muzzleFlash.AddComponent<ParticleSystem>().duration = 0.1f;
		WeaponBullet bullet = Bullet("Bullet", hitParticle);
		WeaponBullet grenade = Bullet("Grenade", hitParticle);
		// The grenade is a slower bullet (0.12 against 0.15) with a speedY, and takes the bomb's
		// radius and mask but with expPower 300 against 150.
		grenade.isGranate = true;
		grenade.speed = 0.12f;
		grenade.speedY = 0.005f;
		grenade.explodeRadius = 1.5f;
		grenade.expPower = 300f;
		grenade.mask = (1 << LayerChar) | (1 << LayerWeapon) | (1 << LayerWeaponNoChar);
		grenade.granateParticlePrefab = explosion;
		grenade.gameObject.AddComponent<AudioSource>().clip = Clip("explosion");

		// Pistol: money 2, price 200, bulletCount 6, reloadTime 1 s.
		WeaponShotBehavior pistol = Gun("Pistol", 2, 200, bullet, muzzleFlash);
		pistol.damage = 5f;
		pistol.bulletTime = 0.2f;
		pistol.bulletCount = 6;
		pistol.reloadTime = 1f;

		// Three pellets with a spread, and a burst of three more from the extra barrels.
		WeaponShotBehavior shotgun = Gun("Shotgun", 3, 400, bullet, muzzleFlash);
		shotgun.damage = 4f;
		shotgun.bulletTime = 0.5f;
		shotgun.shotCount = 3;
		shotgun.rndMinBulletDir = new Vector2(-0.05f, -0.05f);
		shotgun.rndMaxBulletDir = new Vector2(0.05f, 0.05f);
		// Barrels at x -0.03, -0.01, 0.01 and 0.03, each 0.2 ahead.
		shotgun.bulletTargets = new Transform[4];
		for (int i = 0; i < 4; i++)
			shotgun.bulletTargets[i] = Obj("Barrel" + i, shotgun.transform, new Vector3(-0.03f + 0.02f * i, 0f, 0.2f), LayerWeapon).transform;

		WeaponShotBehavior launcher = Gun("GrenadeLauncher", 6, 600, grenade, muzzleFlash);
		launcher.damage = 25f;
		launcher.bulletTime = 0.8f;

		// The rope: two ends joined to each other; the first end is tied to a bone, the second to the
		// scene. The ends are kinematic until launched, then float until pulled.
		Weapon rope = WeaponObject("Rope", Weapon.WeaponType.WT_JOINT, 0, 0, Vector3.zero);
		rope.gameObject.AddComponent<WeaponJointBehavior>();
		GameObject end1 = Obj("End1", rope.transform, Vector3.zero, LayerWeapon);
		GameObject end2 = Obj("End2", rope.transform, new Vector3(0f, -0.3f, 0f), LayerWeapon);
		Rigidbody body1 = Body(end1, 1f, true, false);
		Rigidbody body2 = Body(end2, 1f, true, false);
		// Each end's joint connects to the other end's body.
		end1.AddComponent<CharacterJoint>().connectedBody = body2;
		end2.AddComponent<CharacterJoint>().connectedBody = body1;
		rope.m_firstJoint = end1;
		rope.m_secondtJoint = end2;
	}

	private static Weapon WeaponObject(string name, Weapon.WeaponType type, int money, int price, Vector3 size)
	{
		GameObject go = Obj(name, null, Vector3.zero, LayerWeapon);
		Weapon weapon = go.AddComponent<Weapon>();
		weapon.type = type;
		weapon.money = money;
		weapon.price = price;
		// A zero size, which the guns and the rope pass, leaves the root without box or body; Gun
		// adds its own kinematic body afterwards.
		if (size != Vector3.zero)
		{
			Box(go, size);
			Body(go, 50f);
		}
		// Registered under Resources/Weapons, and in s.Weapons by name.
		Prefab(go, "Weapons");
		s.Weapons[name] = weapon;
		return weapon;
	}

	private static T Thrown<T>(string name, Weapon.WeaponType type, int money, int price, Vector3 size) where T : WeaponBehavior
	{
		// Adds the behaviour T to a new weapon object and returns it for the caller to set up.
		return WeaponObject(name, type, money, price, size).gameObject.AddComponent<T>();
	}

	private static WeaponShotBehavior Gun(string name, int money, int price, WeaponBullet bullet, GameObject muzzleFlash)
	{
		Weapon weapon = WeaponObject(name, Weapon.WeaponType.WT_SHOOT, money, price, Vector3.zero);
		// Kinematic, without gravity, and with no collider.
		Body(weapon.gameObject, 1f, true, false);
		WeaponShotBehavior gun = weapon.gameObject.AddComponent<WeaponShotBehavior>();
		gun.bulletObject = bullet;
		gun.targetBullet = Obj("Muzzle", weapon.transform, new Vector3(0f, 0f, 0.2f), LayerWeapon).transform;
		gun.shotParticlePrefab = muzzleFlash;
		// The clip is named after the gun, for example Pistol_shot.
		gun.audioClip = Clip(name + "_shot");
		return gun;
	}

	// Bullets are moved by hand; their body only lets them report collisions. Their layer ignores itself, so
	// the pellets of one shot, starting together, do not hit each other.
	private static WeaponBullet Bullet(string name, GameObject hitParticle)
	{
		// A prefab on LayerBullet that is not registered with Resources; its body is dynamic with
		// mass 0.1 and no gravity.
		GameObject go = Prefab(Obj(name, null, Vector3.zero, LayerBullet));
		Box(go, new Vector3(0.15f, 0.15f, 0.15f));
		Body(go, 0.1f, false, false);
		WeaponBullet bullet = go.AddComponent<WeaponBullet>();
		bullet.speed = 0.15f;
		bullet.charLayer = LayerChar;
		bullet.hitParticle = hitParticle;
		return bullet;
	}

	private static void BuildClothes()
	{
		// BuildStore reads these prefabs by name for the clothes buttons.
		m_clothes = new Dictionary<string, GameObject>();
		foreach (string hat in new string[] { "Cap", "TopHat" })
			m_clothes[hat] = Prefab(Obj(hat), "Clothes/Hats");
		foreach (string skin in new string[] { "Zombie", "Suit" })
		{
			GameObject go = Prefab(Obj(skin), "Clothes/Skins");
			// Each skin gets its own material named after it.
			go.AddComponent<CharacterSkin>().m_material = new Material();
			go.GetComponent<CharacterSkin>().m_material.name = skin;
			m_clothes[skin] = go;
		}
	}

	// The character prefab: a root with the character's components, eleven ragdoll bones (kinematic
	// while animated) and the points the controllers aim at.
	private static void BuildCharacter()
	{
		// The root's name, Stickman, becomes the start character name in WireControllers.
		GameObject root = Prefab(Obj("Stickman"));
		AnimationClip idle = new AnimationClip("idle", 2f, true);
		AnimationClip hitLeft = new AnimationClip("hit_left", 0.5f, false);
		AnimationClip hitRight = new AnimationClip("hit_right", 0.5f, false);
		AnimationClip[] random = { new AnimationClip("dance", 3f, false), new AnimationClip("talk", 2f, false), new AnimationClip("stretch", 1f, false) };
		AnimationClip stretchLoop = new AnimationClip("stretch_loop", 1f, true);
		AnimationClip stretchEnd = new AnimationClip("stretch_end", 1f, false);
		Animation animation = root.AddComponent<Animation>();
		animation.clip = idle;
		// Eight clips, each added under its own name.
		foreach (AnimationClip clip in new AnimationClip[] { idle, hitLeft, hitRight, random[0], random[1], random[2], stretchLoop, stretchEnd })
			animation.AddClip(clip, clip.name);

		Character character = root.AddComponent<Character>();
		s.CharacterPrefab = character;
		character.strength = 100f;
		character.delayReestablishStregth = 10;
		character.guiTimer = root.AddComponent<GuiTimer>();
		character.idleClip = idle;
		character.leftHitClip = hitLeft;
		character.rightHitClip = hitRight;
		character.particleHitBlood = Prefab(Particle("BloodParticle", 0.5f));
		character.particleHitBloodFountain = Prefab(Particle("BloodFountain", 1.5f));
		character.isUseOtherParticleOnBulletHit = false;

		CharacterAnimation characterAnimation = root.AddComponent<CharacterAnimation>();
		characterAnimation.rndClips = random;
		// The loop and end clips line up by index with rndClips: only stretch, index 2, has them,
		// and talkIndex 1 is talk. The audio arrays use the same indices: music goes with dance,
		// and yawn then snore with stretch.
		characterAnimation.rndLoopClips = new AnimationClip[] { null, null, stretchLoop };
		characterAnimation.rndEndClips = new AnimationClip[] { null, null, stretchEnd };
		characterAnimation.talkIndex = 1;
		characterAnimation.audioClips = Clips("music", null, "yawn");
		characterAnimation.audioLoopClips = Clips(null, null, "snore");
		characterAnimation.audioEndClips = Clips(null, null, null);

		CharacterAudio audio = root.AddComponent<CharacterAudio>();
		audio.wakeUpClip = Clip("wake_up");
		audio.screamClips = Clips("ouch", "argh");
		audio.screamDieClips = Clips("die");
		audio.phrasesClips = Clips("hey", "stop_it");
		root.AddComponent<RootMotion.FinalIK.BipedIK>();

		// name, position, size, mass, IK impact
		object[][] bones =
		{
			new object[] { "Pelvis", new Vector3(0f, 1f, 0f), new Vector3(0.3f, 0.2f, 0.2f), 10f, CharacterBoneIK.ImpactType.BODY },
			new object[] { "Spine", new Vector3(0f, 1.3f, 0f), new Vector3(0.3f, 0.4f, 0.2f), 10f, CharacterBoneIK.ImpactType.BODY },
			new object[] { "Head", new Vector3(0f, 1.7f, 0f), new Vector3(0.25f, 0.25f, 0.25f), 5f, CharacterBoneIK.ImpactType.HEAD },
			new object[] { "LeftArm", new Vector3(-0.3f, 1.45f, 0f), new Vector3(0.3f, 0.08f, 0.08f), 3f, CharacterBoneIK.ImpactType.BODY },
			new object[] { "LeftForearm", new Vector3(-0.6f, 1.45f, 0f), new Vector3(0.3f, 0.08f, 0.08f), 3f, CharacterBoneIK.ImpactType.LEFT_HAND },
			new object[] { "RightArm", new Vector3(0.3f, 1.45f, 0f), new Vector3(0.3f, 0.08f, 0.08f), 3f, CharacterBoneIK.ImpactType.BODY },
			new object[] { "RightForearm", new Vector3(0.6f, 1.45f, 0f), new Vector3(0.3f, 0.08f, 0.08f), 3f, CharacterBoneIK.ImpactType.RIGHT_HAND },
			new object[] { "LeftThigh", new Vector3(-0.1f, 0.7f, 0f), new Vector3(0.1f, 0.4f, 0.1f), 4f, CharacterBoneIK.ImpactType.BODY },
			new object[] { "LeftCalf", new Vector3(-0.1f, 0.25f, 0f), new Vector3(0.1f, 0.45f, 0.1f), 3f, CharacterBoneIK.ImpactType.LEFT_LEG },
			new object[] { "RightThigh", new Vector3(0.1f, 0.7f, 0f), new Vector3(0.1f, 0.4f, 0.1f), 4f, CharacterBoneIK.ImpactType.BODY },
			new object[] { "RightCalf", new Vector3(0.1f, 0.25f, 0f), new Vector3(0.1f, 0.45f, 0.1f), 3f, CharacterBoneIK.ImpactType.RIGHT_LEG },
		};
		Dictionary<string, Transform> bone = new Dictionary<string, Transform>();
		List<Rigidbody> bodies = new List<Rigidbody>();
		foreach (object[] b in bones)
		{
			// Each bone is a child of the root on LayerChar, with a box of its size and a
			// kinematic body that uses gravity.
			GameObject go = Obj((string)b[0], root.transform, (Vector3)b[1], LayerChar);
			Box(go, (Vector3)b[2]);
			// Some drag stands in for the ground friction the plain physics lacks.
			bodies.Add(Body(go, (float)b[3], true));
			bodies[bodies.Count - 1].drag = 2f;
			CharacterBone characterBone = go.AddComponent<CharacterBone>();
			characterBone.minImpactForce = 5f;
			// A hit on the head counts double.
			characterBone.powerDamage = (string)b[0] == "Head" ? 2f : 1f;
			characterBone.minImpactForcePlaySpark = 30f;
			characterBone.boneDecalSide = CharacterBone.BoneDecalSide.BDS_CUBE_SIDE;
			// The index into ragdollRigidBodies follows the table: Pelvis 0, Head 2, RightCalf 10.
			characterBone.indexBone = bodies.Count - 1;
			go.AddComponent<Tweener>().moveSpeed = 0.5f;
			go.GetComponent<Tweener>().rotateSpeed = 0.5f;
			go.AddComponent<CharacterBoneIK>().m_impatType = (CharacterBoneIK.ImpactType)b[4];
			bone[go.name] = go.transform;
		}
		character.ragdollRigidBodies = bodies.ToArray();
		character.headBody = bone["Head"].rigidbody;
		character.pelvis = bone["Pelvis"];
		character.targetHead = Obj("TargetHead", bone["Head"]).transform;
		// HatPivot and TargetShowWeapon are put on layer 0, while TargetHead and TargetWeapon take
		// their bone's LayerChar.
		character.hatPivot = Obj("HatPivot", bone["Head"], new Vector3(0f, 0.15f, 0f), 0).transform;
		character.targetWeapon = Obj("TargetWeapon", bone["Spine"]).transform;
		character.targetShowWeapon = Obj("TargetShowWeapon", bone["Spine"], new Vector3(0f, 0.1f, 0f), 0).transform;
		// MiniGameTarget sits 2 above the root, over the head at 1.7.
		character.miniGameTarget = Obj("MiniGameTarget", root.transform, new Vector3(0f, 2f, 0f)).transform;
		GameObject headJoint = Obj("HeadJoint", root.transform, new Vector3(0f, 1.7f, 0f));
		character.jointObject = headJoint.AddComponent<JointObject>();
		// The joint gets no connected body here.
		character.jointObject.jointDrag = headJoint.AddComponent<CharacterJoint>();
		character.model = Obj("Model", root.transform);
		character.model.AddComponent<Renderer>().material = new Material();
		character.model.GetComponent<Renderer>().material.name = "Default";

		// The ragdoll blends back to the pose around the animation hips, which stay with the root.
		RagdollToAnim toAnim = root.AddComponent<RagdollToAnim>();
		toAnim.animClip = idle;
		toAnim.firstTweener = bone["Pelvis"].GetComponent<Tweener>();
		// AnimHips sits at y 1, the pelvis height.
		toAnim.relativeTransform = Obj("AnimHips", root.transform, new Vector3(0f, 1f, 0f)).transform;
		toAnim.borderMarginToRelTrans = 0.6f;

		// Decal targets, used up when the character starts.
		CharacterGenerateDecals decals = root.AddComponent<CharacterGenerateDecals>();
		GameObject targets = Obj("DecalTargets", root.transform);
		decals.decalTargetParents = new Transform[] { targets.transform };
		string[][] decalTargets = { new string[] { "Spine", "SD_FRONT" }, new string[] { "Head", "SD_FRONT" }, new string[] { "Spine", "SD_BACK" } };
		foreach (string[] t in decalTargets)
		{
			// Each target sits at its bone's local position under DecalTargets, which is at the
			// root's origin, and is named like DecalSpineSD_FRONT. Its side is parsed from the
			// enum name, and Enum.Parse throws on an unknown one.
			DecalSystem.DecalTarget target = Obj("Decal" + t[0] + t[1], targets.transform, bone[t[0]].localPosition).AddComponent<DecalSystem.DecalTarget>();
			target.sideDecal = (DecalSystem.SideDecal)Enum.Parse(typeof(DecalSystem.SideDecal), t[1]);
			target.target = bone[t[0]];
		}
	}
}
