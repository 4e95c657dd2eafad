/*
 * Runs the app's menu canvas. It shows one named child of the content panel per screen, fills that
 * child with cards, toggles or text, and sends every button press through OnButtonClick into
 * navigation, product selection or scene playback. Navigation keeps a static stack of earlier
 * screens alongside currentScreen and previousScreen: forward moves push onto it and back moves
 * pop from it. Preferences and counters live in a static PlayerSettings object. LoadSettings reads
 * it from a binary file in Awake unless the user is returning from a scene, and SaveSettings
 * writes it on pause and quit. Start must follow Awake because SetLanguage and Reset use the
 * components Awake fetches.
 */
using Remote;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Static fields keep their values across SceneManager.LoadScene, while instance references are
/// looked up again in Awake and Start.
/// </summary>
public class UIController : Singleton<UIController> {

	/* Enumerator */
	public enum MenuScreenType {home, settings, about, systems, subsystems, tracts, itineraries, tutorial, start, end, store, help};
	
	/* Cached variables */
	private static PlayerSettings data;
	/// <summary>
	/// Holds the default values registered with Firebase Remote Config in Start, so
	/// show_rate_dialog reads false until a fetched value replaces it.
	/// </summary>
	private Dictionary<string, object> remoteConfig;
	/// <summary>
	/// Looked up again in every Reset, and OnButtonClick reads its currently selected object to
	/// find which card was pressed.
	/// </summary>
	private static EventSystem eventSystem;
	/// <summary>
	/// Set by GoToStart or PlayTutorial before PlayScene loads it, then read again by GoToEnd and
	/// GoToReview for analytics.
	/// </summary>
	private static SceneItem scene;

	/* Public variables */
	public Canvas canvas;
	public GameObject menu;
	public GameObject content;
	public GameObject header;
	public GameObject callout;
	public GameObject modal;
	/// <summary>
	/// Title-cased language name; SetLanguage maps exactly "English" to locale "en" and every other
	/// value to "es".
	/// </summary>
	public static string language = "English";
	private static string locale = "en";
	private static bool vrMode = false;
	private static bool vrDistortion = false;
	private static bool showHelp = false;
	private static bool showTutorial = true;
	/// <summary>
	/// Back stack of screens left by forward moves; GoToScreen pops it when called with push false.
	/// </summary>
	private static Stack<MenuScreenType> screens = new Stack<MenuScreenType>();
	public static MenuScreenType currentScreen = MenuScreenType.home;
	public static MenuScreenType previousScreen = MenuScreenType.systems;
	/// <summary>
	/// Read in Awake to skip reloading settings and in Reset to choose the end handler; GoToEnd
	/// clears it.
	/// </summary>
	public static bool fromScene = false;
	/// <summary>
	/// Passed unchanged to the progress and tutorial-complete analytics events in GoToEnd.
	/// </summary>
	public static double sceneProgress = 0;

	/* Private variables */
	private UIView uiMenu;
	private static CountDown timer;
	private StoreController storeController;
	/// <summary>
	/// Appended to Application.persistentDataPath, so the leading slash is the path separator; a
	/// different name means earlier saves are not found and defaults load.
	/// </summary>
	private const string PLAYER_DATA = "/playerData-2.0.1.dat";
	
	/// <summary>
	/// Chosen by SelectProduct and read by BuySelectedProduct when the purchase modal is confirmed.
	/// </summary>
	private static ProductItem selectedProduct;

	/// <summary>
	/// Start sets this to "Android"; RestorePurchases and GoToReview branch on it being "iOS".
	/// </summary>
	private static string platform = string.Empty;

	public DemoManager demoManager;

	protected AudioSource audioSource;

	/// <summary>
	/// Cleared by DisableBundle once any purchase is found, after which AddCard returns null for
	/// bundle products.
	/// </summary>
	private static bool bundleAvailable = true;

	public float timeStart = 10;

	/* Restricts the types read back from the player data file */
	private sealed class PlayerDataBinder : SerializationBinder {

		/// <summary>
		/// Resolves the assembly-qualified name; an unresolved or disallowed type throws
		/// SerializationException, which LoadSettings catches before falling back to defaults.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName) {
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !IsAllowed(type)) {
				throw new SerializationException("Type not allowed: " + typeName);
			}
			return type;
		}

		/// <summary>
		/// Checks a type recursively: List&lt;string&gt; passes because it is a
		/// System.Collections.Generic type whose argument is string, and string[] passes through
		/// its element type, but Dictionary&lt;string, object&gt; fails because object matches none
		/// of the rules.
		/// </summary>
		private static bool IsAllowed(Type type) {
			if (type.IsArray) {
				return IsAllowed(type.GetElementType());
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string)) {
				return true;
			}
			// Admits every type from the assembly that defines PlayerSettings, which includes
			// PlayerSettings itself.
			if (type.Assembly == typeof(PlayerSettings).Assembly) {
				return true;
			}
			if (type.IsGenericType && type.Namespace == "System.Collections.Generic") {
				foreach (Type argument in type.GetGenericArguments()) {
					if (!IsAllowed(argument)) {
						return false;
					}
				}
				return true;
			}
			return false;
		}
	}

	/* @discussion Get components and set some defaults */
	private void Awake() {

		if (!canvas) {
			canvas = GetComponent<Canvas>();
		}

		// When returning from a scene, the static data already holds counters updated by
		// PlayScene, and reloading the file would replace them with the last saved values.
		if (!fromScene) {
			LoadSettings();
		}

		storeController = GetComponent<StoreController>();
		uiMenu = menu.GetComponent<UIView>();

		// Requires a scene object named DemoManager; GameObject.Find returns null otherwise and
		// the GetComponent call throws.
		demoManager = GameObject.Find("DemoManager").GetComponent<DemoManager>();

		if (audioSource == null) {
			audioSource = GetComponent<AudioSource> ();
		}
	}

	/* @discussion Set parameters */
	private void Start() {

		// The menu runs without stereo; the chosen mode only reaches SceneController in PlayScene.
		if (GvrViewer.Instance) {
			GvrViewer.Instance.VRModeEnabled = false;
		}

		/* Initialize Analytics instances */
		Fabric.Runtime.Fabric.Initialize();
		AnalyticsController.trackingGoogleAnalytics = true;
		AnalyticsController.trackingUnity = true;
		AnalyticsController.trackingFacebook = false;
		AnalyticsController.trackingFabric = true;
		AnalyticsController.trackingFirebase = true;

		// ContentManager gets the language first, then SetLanguage sets LanguageManager and locale
		// and rebuilds the current screen in that language.
		ContentManager.SetLanguage(language, false);
		SetLanguage(language);
		platform = "Android";

		/* Hard Reset UI */
		if (menu == null) {
			this.menu = transform.Find("Menu").gameObject;
		}

		if (header == null) {
			this.header = transform.Find("Header").gameObject;
		}

		if (content == null) {
			this.content = transform.Find("Content").gameObject;
		}

		if (callout == null) {
			this.callout = transform.Find("Callout").gameObject;
		}

		if (modal == null) {
			this.modal = GameObject.Find("ModalCanvas").gameObject;
		}

		// Picks the first screen: the end handler after a scene, otherwise the systems screen with
		// an empty back stack.
		Reset(true);
		storeController.SetUIController(this);

		remoteConfig = new Dictionary<string, object>();
		remoteConfig.Add ("show_rate_dialog", false);
		Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults (remoteConfig);
	}

	private void Update() {
	}

	private void Reset(bool hard = false) {

		// Requires an object named EventSystem, because OnButtonClick dereferences this reference
		// on every click.
		eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();

		if (fromScene) {
			GoToEnd();
		} else {
			GoToHome();
			// On first launch GoToHome moves from home to systems and pushes home; clearing
			// afterwards leaves nothing to go back to from the top level.
			screens.Clear();
		}
	}

	public void ReloadUI() {
		// Passing the current screen makes GoToScreen treat it as the same screen, so it rebuilds
		// the content without pushing or popping.
		GoToScreen (UIController.currentScreen, false);
	}

	public void SetLanguage(string lang) {
		// Title-casing makes "english" and "English" equal, so the comparison below matches
		// either.
		language = UppercaseFirst (lang);
		LanguageManager.SetLanguage(language);
		if (language.Equals ("English")) {
			locale = "en";
		} else {
			locale = "es";
		}
		ReloadUI ();
	}

	public string GetLanguage() {
		return language;
	}

	public string GetLocale() {
		return locale;
	}

	public void EnableTutorial() {
		showTutorial = true;
	}

	public void DisableTutorial() {
		showTutorial = false;
	}

	public void EnableVRMode() {
		vrMode = true;
		// The flag is set first; on tablets the notice passes DisableVRMode as the panel's second
		// callback.
		if (DeviceHelper.IsTablet()) {
			Singleton<UIModalController>.Instance.DisplayInfoPanel(
				LanguageManager.GetValue("titleMode"),
				LanguageManager.GetValue("VRUnsupportedDescription"),
				null,
				DisableVRMode,
				true,
				false
			);
		}
	}

	public void DisableVRMode() {
		vrMode = false;
	}

	public void EnableVRDistortion() {
		vrDistortion = true;
	}

	public void DisableVRDistortion() {
		vrDistortion = false;
	}

	public void UpdateContent() {
		AnalyticsController.LogEvent("Settings", "Sync", "Data", 1, "Sync Data");
		// Unity's SendMessage calls UpdateContentVersion by name on the RemoteContentController's
		// GameObject.
		Singleton<RemoteContentController>.Instance.SendMessage("UpdateContentVersion");
	}

	public void RestorePurchases() {
		AnalyticsController.LogEvent("Store", "Restore", platform);
		// Restoring is only forwarded to the store on iOS; on other platforms only the event is
		// logged.
		if (platform.Equals("iOS")) {
			storeController.ForceRestorePurchases ();
		}
	}

	/* @discussion Main UI controller - Screen navigation, Callback management, Animation management */
	private void GoToScreen(MenuScreenType nextScreen, bool push = true) {

		/* Log change and validate */
		bool isSameScreen = false;
		// Analytics records the screen being left, not the one being entered. Moving to the same
		// screen forces push off, so the stack is neither pushed nor popped.
		if (currentScreen != nextScreen) {
			AnalyticsController.LogScreen(UppercaseFirst(currentScreen.ToString()));
		} else {
			isSameScreen = true;
			push = false;
		}

		/* Setup view */
		string screen = "Home";
		// Maps screens to content children: store, help, settings and about each use their own
		// child (settings becomes "Settings"), start and tutorial share "Start", and systems,
		// subsystems, tracts, itineraries and home all use "Home".
		if (nextScreen == MenuScreenType.store || nextScreen == MenuScreenType.help || nextScreen == MenuScreenType.settings || nextScreen == MenuScreenType.about) {
			screen = UppercaseFirst(nextScreen.ToString());
		} else if (nextScreen == MenuScreenType.start || nextScreen == MenuScreenType.tutorial) {
			screen = "Start";
		}

		// Every non-matching child is hidden, and setup and stack updates happen only inside the
		// match, so if no child has that name everything is hidden and navigation state is
		// unchanged.
		for (int index = 0; index < content.transform.childCount; ++index) {

			GameObject go = content.transform.GetChild(index).gameObject;
			if (go.name != screen) {
				go.SetActive(false);
			} else {
				go.SetActive(true);
				// SetupScreen runs before currentScreen is updated, so during setup currentScreen
				// still names the screen being left.
				SetupScreen(go, nextScreen);

				// Going from systems to tracts pushes systems, then sets previous to systems and
				// current to tracts.
				if (push) {
					/* Next Screen is being set */
					screens.Push(currentScreen);
					previousScreen = currentScreen;
					currentScreen = nextScreen;
				} else {
					/* Previous Screen will display */
					if (!isSameScreen && screens.Count > 0) {
						MenuScreenType temp = screens.Pop();
						currentScreen = temp;
						if (screens.Count > 0) {
							temp = screens.Pop();
							previousScreen = temp;
							screens.Push(temp);
						}
					}
				}
			}
		}

	}

	/* @discussion Go to end of system */
	public void GoToEnd() {

		// Counts returns from scenes; LoadSettings re-arms the review prompt only while this is at
		// most 5.
		data.reviewCount ++;
		// Cleared so that the next Reset goes to the systems screen.
		fromScene = false;

		DisableTutorial();

		// Scene ids ending in "tutorial" are logged as tutorial completion, and all others as
		// progress within the current system.
		if (scene != null && scene.GetId().EndsWith("tutorial")) {
			AnalyticsController.LogEventTutorialComplete(scene.GetName("en"), sceneProgress);
		} else if (scene != null) {
			AnalyticsController.LogEventViewItemProgress(ContentManager.GetSystem().GetName("en"), scene.GetId(), scene.GetName("en"), sceneProgress);
		}

		bool showRateDialog = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("show_rate_dialog", null).BooleanValue;
		// The review modal appears only while the status is Pending and after more than five
		// plays, for example a playCount of 6; GoToReview and CancelReview both move the status
		// off Pending.
		if (data.showReview == PlayerSettings.DisplayStatus.Pending && data.playCount > 5) {
			AnalyticsController.LogCustomEvent ("show_review", scene.GetName ("en"), scene.GetId ());
			Singleton<UIModalController>.Instance.DisplayImagePanel (
				LanguageManager.GetValue ("reviewModalTitle"),
				LanguageManager.GetValue ("reviewModalPayload"),
				GoToReview,
				CancelReview,
				true
			);
		}

		SaveUserProperties ();
	}

	/* @discussion Go to home */
	public void GoToHome() {
		// Targets systems; the home value only serves as the initial currentScreen and as a
		// SetMenu case.
		GoToScreen(MenuScreenType.systems);
	}

	/* @discussion Redeem code */
	public void GoToAffiliateCode() {
		AnalyticsController.LogEvent("Settings", "Affiliate", "Code", 1, "Affiliate Code");
		if (demoManager != null) {
			demoManager.RedeemPromoCode();
		}
	}

	public void GoToSyncData() {
		// Confirmation modal whose primary callback, UpdateContent, starts the sync.
		Singleton<UIModalController>.Instance.DisplayInfoPanel(
			LanguageManager.GetValue("syncdata"),
			LanguageManager.GetValue("modalSyncData"),
			UpdateContent,
			null,
			true,
			false
		);
	}

	/* @discussion Go to restore purchases */
	public void GoToRestorePurchases() {
		Singleton<UIModalController>.Instance.DisplayInfoPanel(
			LanguageManager.GetValue("storeRestoreButton"),
			LanguageManager.GetValue("storeModalRestorePurchases"),
			RestorePurchases,
			null,
			true,
			false
		);
	}

	private void GoNext(string screen) {

		// Matching is case-insensitive. A system without subsystems skips straight to tracts, and
		// any name other than the three listed, such as itineraries, goes to GoToStart.
		if (string.Equals (screen, "systems", StringComparison.OrdinalIgnoreCase)) {
			SystemItem system = (SystemItem)ContentManager.GetSystem ();
			if (!system.HasSubsystems ()) {
				GoToScreen (MenuScreenType.tracts);
			} else {
				GoToScreen (MenuScreenType.subsystems);
			}
		} else if (string.Equals (screen, "subsystems", StringComparison.OrdinalIgnoreCase)) {
			GoToScreen (MenuScreenType.tracts);
		} else if (string.Equals (screen, "tracts", StringComparison.OrdinalIgnoreCase)) {
			GoToScreen (MenuScreenType.itineraries);
		} else {
			GoToStart (screen);
		}
	}

	private void GoBack() {
		// Push false sends GoToScreen down its pop path, so the stack shrinks along with the move.
		GoToScreen(previousScreen, false);
	}

	private void GoToStart(string screen) {

		// Tracts take the scene from the selected tract, and every other screen takes it from the
		// selected itinerary.
		if (screen.ToLower().Equals("tracts")) {
			TractItem tract = (TractItem)ContentManager.GetTract();
			scene = tract.GetScene();
		} else {
			ItineraryItem itinerary = (ItineraryItem)ContentManager.GetItinerary();
			scene = itinerary.GetScene();
		}


		// PlayTutorial is the primary action and PlayScene the secondary one, relabelled "skip".
		// Because scene is already set, skipping plays the scene the user chose.
		if (showTutorial) {
			Singleton<UIModalController>.Instance.DisplayInfoPanel(
				LanguageManager.GetValue("tutorial"),
				LanguageManager.GetValue("tutorialPayload"),
				PlayTutorial,
				PlayScene,
				true,
				false
			);
			Singleton<UIModalController>.Instance.SetButtonSecondaryText(
				LanguageManager.GetValue("skip")
			);
		} else {
			PlayScene();
		}
	}

	/* @discussion Go to Google Play or iOS store */
	private void GoToReview() {
		// Marking Shown before leaving the app stops GoToEnd from prompting again, though
		// LoadSettings resets the status to Pending while reviewCount is at most 5.
		data.showReview = PlayerSettings.DisplayStatus.Shown;
		string redirect = string.Empty;
		if (platform.Equals("iOS")) {
			redirect = "itms-apps://itunes.apple.com/us/app/apple-store/idYOUR_APP_ID?mt=8";
		} else {
			redirect = "market://details?id=" + "com.example.app";
		}
		if (scene != null) {
			AnalyticsController.LogEventViewItem("Review", scene.GetId(), scene.GetName("en"));
			AnalyticsController.LogCustomEvent ("goto_review", scene.GetName ("en"), scene.GetId ());
		}
		Application.OpenURL(redirect);
	}

	/* @discussion Do not show review anymore */
	private void CancelReview() {
		Debug.Log("CancelReview");
		// Canceled stops the prompt in the same way as Shown, under the same re-arming rule in
		// LoadSettings.
		data.showReview = PlayerSettings.DisplayStatus.Canceled;
	}

	/* @discussion Play tutorial scene */
	private void PlayTutorial() {
		// Replaces the chosen scene with a fixed tutorial scene; because its id ends in
		// "tutorial", PlayScene and GoToEnd treat it as a tutorial.
		scene = ContentManager.GetScene("digestive-tutorial");
		AnalyticsController.LogEventTutorialBegin(scene.GetName("en"));
		PlayScene();
	}

	private void PlayScene() {

		/* Analytics */
		AnalyticsController.LogScreen(ContentManager.GetFullPath());
		AnalyticsController.LogEvent("Scene", "Play", ContentManager.GetFullPath());

		// Tutorial detection relies only on the id suffix, the same test GoToEnd uses.
		bool isTutorial = scene.GetId().EndsWith("tutorial");
		if (!isTutorial) {
			// Playing a regular scene turns the tutorial prompt off for later starts.
			DisableTutorial();
			AnalyticsController.LogEventViewItem(ContentManager.GetSystem().GetName("en"), scene.GetId(), scene.GetName("en"));
		} else {
			AnalyticsController.LogEventViewItem("Tutorial", scene.GetId(), scene.GetName("en"));
		}

		/* Setup settings */
		SceneController.SetLanguage(language);
		SceneController.SetStereoMode(vrMode);
		SceneController.SetStereoDistortion(vrDistortion);
		SceneController.ShowHelp(false);
		SceneController.ShowFader(true);
		SceneController.SetScene(scene);

		/* Load scene */
		SceneManager.LoadScene(scene.GetSceneName());

		// Unity applies LoadScene after the current frame, so these counter updates still run.
		// playCount feeds the review threshold in GoToEnd.
		data.playCount ++;
		// Each system name is recorded once, tutorials are never recorded, and a null list is
		// skipped.
		if (!isTutorial && data.playedSystems != null && !data.playedSystems.Contains (ContentManager.GetSystem ().GetName ("en"))) {
			data.playedSystems.Add (ContentManager.GetSystem ().GetName ("en"));
		}

	}

	/* @discussion Configure sub screens */
	private void SetupScreen(GameObject o, MenuScreenType screen) {

		// The systems screen clears content selection with "all" and shows the brand image in the
		// header. Deeper screens show a text title taken from the deepest selected level, falling
		// back to the system.
		if (screen == MenuScreenType.systems) {
			ContentManager.Reset("all");
			SetMenu(screen);
			SetTitleImage(header, "header-720");
			SetContent(o, screen);
		} else if (screen == MenuScreenType.subsystems) {
			SetMenu(screen);
			if (ContentManager.IsSystemSet()) {
				SetTitle(header, ContentManager.GetSystem ().GetName(locale));
			}
			SetContent(o, screen);
		} else if (screen == MenuScreenType.tracts) {
			SetMenu(screen);
			if (ContentManager.IsSubsystemSet()) {
				SetTitle(header, ContentManager.GetSubsystem().GetName(locale));
			} else if (ContentManager.IsSystemSet()) {
				SetTitle(header, ContentManager.GetSystem().GetName(locale));
			}
			SetContent(o, screen);
		} else if (screen == MenuScreenType.itineraries) {
			SetMenu(screen);
			if (ContentManager.IsTractSet()) {
				SetTitle(header, ContentManager.GetTract().GetName(locale));
			} else if (ContentManager.IsSystemSet()) {
				SetTitle(header, ContentManager.GetSystem().GetName(locale));
			}
			SetContent(o, screen);
		} else if (screen == MenuScreenType.start) {
			SetMenu(screen);
			// Uses the tutorial title only when the previous screen was tutorial and the prompt is
			// still on; otherwise it uses the enum name of currentScreen, which is still the
			// screen being left.
			if (previousScreen == MenuScreenType.tutorial && showTutorial) {
				SetTitle(header, LanguageManager.GetValue("tutorial"));
			} else {
				SetTitle(header, currentScreen.ToString());
			}
			SetContent(o, screen);
		} else if (screen == MenuScreenType.tutorial) {
		} else if (screen == MenuScreenType.store) {
			SetMenu(screen);
			SetTitle(header, LanguageManager.GetValue("titleStore"));
			SetContent(o, screen);
		} else if (screen == MenuScreenType.about) {
			SetMenu(screen);
			SetTitle(header, LanguageManager.GetValue("titleAbout"));
			SetContent(o, screen);
		} else if (screen == MenuScreenType.help) {
			SetMenu(screen);
			SetTitle(header, LanguageManager.GetValue("help"));
			SetContent(o, screen);
		} else if (screen == MenuScreenType.settings) {
			SetMenu(screen);
			SetTitle(header, LanguageManager.GetValue("titleSettings"));
			SetContent(o, screen);
		}
	}

	private void SetText(Canvas c, string n, string t) {
		// n may be a slash path such as "Footer/Supervised/Title"; the first Text component under
		// that child receives the string.
		c.transform.Find(n).gameObject.GetComponentInChildren<Text>().text = t;
	}

	private void SetText(GameObject o, string n, string t) {
		o.transform.Find(n).gameObject.GetComponentInChildren<Text>().text = t;
	}

	private void SetMenu(MenuScreenType screen) {
		// uiMenu opens view index 0 for home and systems and index 2 for every other screen.
		if (screen == MenuScreenType.home || screen == MenuScreenType.systems) {
			uiMenu.OpenView(0);
		} else {
			uiMenu.OpenView(2);
		}
	}

	private void SetTitle(GameObject c, string title) {
		// The header has Image and Title children, and exactly one of them is shown at a time.
		c.transform.Find("Image").gameObject.SetActive(false);
		c.transform.Find("Title").gameObject.SetActive(true);
		SetText(c, "Title", title);
	}

	private void SetTitleImage(GameObject c, string image) {
		c.transform.Find("Image").gameObject.SetActive(true);
		c.transform.Find("Title").gameObject.SetActive(false);
		// Loads from Resources, so "header-720" resolves to Images/Brand/header-720.
		c.transform.Find("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Brand/" + image);
	}

	private void SetContent(GameObject o, MenuScreenType screen) {
		// The callout defaults to the add button, and only the store screen switches it to restore
		// below.
		callout.GetComponent<UICallout> ().SetActiveButton ("add");
		GameObject container;
		// List screens rebuild their cards from ContentManager.GetItems, keyed by the enum name
		// such as "tracts".
		if (screen == MenuScreenType.systems || screen == MenuScreenType.subsystems || screen == MenuScreenType.tracts || screen == MenuScreenType.itineraries || screen == MenuScreenType.store) {

			container = o.transform.Find("Scroll/Panel").gameObject;

			// Destroy takes effect at the end of the frame, so old cards remain children while the
			// new ones are added.
			foreach (Transform child in container.transform) {
				/* Remove Cards */
				Destroy (child.gameObject);
			}

			List<ContentItem> items = ContentManager.GetItems (screen.ToString()); 
			foreach(ContentItem item in items) {
				AddCard(container, screen.ToString(), item);
			}

			if (screen == MenuScreenType.store) {
				callout.GetComponent<UICallout> ().SetActiveButton ("restore");
				// The count uses the item list, not created cards, so hidden items stop this
				// notice even though they produce no card.
				if (items.Count == 0) {
					Singleton<UIModalController>.Instance.DisplayInfoPanel (
						LanguageManager.GetValue ("titleStore"),
						LanguageManager.GetValue ("storeModalNoPurchases"),
						null,
						null,
						false,
						false
					);
				}
			}

		} else {

			container = o.transform.Find("Panel").gameObject;

			if (screen == MenuScreenType.about) {

				SetText(container, "Title", LanguageManager.GetValue("aboutDisclaimerTitle"));
				SetText(container, "Payload", LanguageManager.GetValue("aboutDisclaimerText"));

				SetText(container, "Footer/Supervised/Title", LanguageManager.GetValue("aboutSupervised"));
				SetText(container, "Footer/Endorsed/Title", LanguageManager.GetValue("aboutEndorsed"));
				SetText(container, "Footer/Validated/Title", LanguageManager.GetValue("aboutValidated"));

				// For example, app version 1.0 and build number 7 give "v1.0 (7)".
				string version = "v" + Application.version + " (" + ContentManager.GetBuildNumber() + ")";
				SetText(container, "Version", version);

			} else if (screen == MenuScreenType.help) {

				GameObject help = container.transform.Find("Scroll/Panel").gameObject;

				SetText(help, "Image360", LanguageManager.GetValue("fullscreen"));
				SetText(help, "Image3DGadget", LanguageManager.GetValue("stereo"));

				SetText(container, "Button", LanguageManager.GetValue("tutorial"));

			} else if (screen == MenuScreenType.settings) {

				// Settings widgets are destroyed and rebuilt on each visit, so every toggle starts
				// from the current static flags.
				foreach (Transform child in container.transform) {
					/* Remove labels */
					Destroy(child.gameObject);
				}

				/* Setup Spanish/English option */
				GameObject languageToggle = AddToggle (container, "Language");
				UIToggle languageUIToggle = languageToggle.GetComponent<UIToggle> ();
				languageUIToggle.SetLabel (LanguageManager.GetValue ("settingsLanguage"));
				languageUIToggle.SetButtonEnabledText (LanguageManager.GetValue ("english"));
				languageUIToggle.SetButtonDisabledText (LanguageManager.GetValue ("spanish"));
				// Each side passes a fixed name to SetLanguage, which rebuilds the current screen
				// in the new language.
				languageUIToggle.SetButtonEnabledAction (SetLanguage, "English");
				languageUIToggle.SetButtonDisabledAction (SetLanguage, "Spanish");
				if (language.ToLower ().Equals ("english")) {
					languageUIToggle.Enable ();
				} else {
					languageUIToggle.Disable ();
				}

				/* Setup Tutorial on/off option */
				GameObject helpToggle = AddToggle (container, "Help");
				UIToggle helpUIToggle = helpToggle.GetComponent<UIToggle> ();
				helpUIToggle.SetLabel (LanguageManager.GetValue ("tutorial")); helpUIToggle.SetButtonEnabledText (LanguageManager.GetValue ("enabled"));
				helpUIToggle.SetButtonDisabledText (LanguageManager.GetValue ("disabled"));
				helpUIToggle.SetButtonEnabledAction (EnableTutorial);
				helpUIToggle.SetButtonDisabledAction (DisableTutorial);
				if (showTutorial) {
					helpUIToggle.Enable ();
				} else {
					helpUIToggle.Disable ();
				}

				/* Setup Fullscreen/Stereo option */
				GameObject screenModeToggle = AddToggle (container, "Screen");
				UIToggle screenModeUIToggle = screenModeToggle.GetComponent<UIToggle> ();
				screenModeUIToggle.SetLabel (LanguageManager.GetValue ("settingsScreen"));
				screenModeUIToggle.SetButtonEnabledText (LanguageManager.GetValue ("stereo"));
				screenModeUIToggle.SetButtonDisabledText (LanguageManager.GetValue ("fullscreen"));
				// EnableVRMode may raise the tablet notice described there.
				screenModeUIToggle.SetButtonEnabledAction (EnableVRMode);
				screenModeUIToggle.SetButtonDisabledAction (DisableVRMode);
				if (vrMode) {
					screenModeUIToggle.Enable ();
				} else {
					screenModeUIToggle.Disable ();
				}

				GameObject affiliateCode = AddButtonWidget (container, "Code");
				UIButtonWidget affiliateCodeUIButtonWidget = affiliateCode.GetComponent<UIButtonWidget> ();
				affiliateCodeUIButtonWidget.SetLabel (LanguageManager.GetValue ("affiliate"));
				affiliateCodeUIButtonWidget.SetButtonWidgetText (LanguageManager.GetValue ("redeemCodeButton"));
				affiliateCodeUIButtonWidget.SetButtonWidgetAction (GoToAffiliateCode);

				GameObject syncData = AddButtonWidget (container, "Data");
				UIButtonWidget syncDataUIButtonWidget = syncData.GetComponent<UIButtonWidget> ();
				syncDataUIButtonWidget.SetLabel (LanguageManager.GetValue ("data"));
				syncDataUIButtonWidget.SetButtonWidgetText (LanguageManager.GetValue ("syncdata"));
				syncDataUIButtonWidget.SetButtonWidgetAction (GoToSyncData);

			}
		}
	}

	private GameObject AddCard(GameObject parent, string screen, ContentItem item) {

		// Store cards use CardStore, bundle products use CardStoreHighlight, and once
		// bundleAvailable is false bundles get no card at all.
		string prefab = "Prefabs/UI/Card";
		if (string.Equals (screen, "store", StringComparison.OrdinalIgnoreCase)) {
			prefab = "Prefabs/UI/CardStore";
			if (item.IsProduct()) {
				ProductItem product = (ProductItem)item;
				if (product.IsBundle ()) {
					if (!bundleAvailable) {
						return null;
					}
					prefab = "Prefabs/UI/CardStoreHighlight";
				}
			}
		}

		// Invisible items produce no card and return null.
		if (item.IsVisible()) {
			
			GameObject go = Instantiate(Resources.Load(prefab)) as GameObject;
			UICard card = go.GetComponent<UICard>();
			card.SetTitle(item.GetName(locale));
			card.SetPayload(item.GetDescription (locale));
			card.SetImage(item.GetPreview(), "Images/Content/");
			string action;
			string id = item.GetId();

			// Products get "add" and are disabled once purchased; active items get "start" if they
			// have a scene and "next" otherwise; inactive items get "add" with the non-primary
			// button colour.
			if (item.IsProduct()) {
				action = "add";

				ProductItem product = (ProductItem)item;
				if (product.IsPurchased()) {
					card.Disable();
				}
			} else if (item.IsActive()) {
				if (item.HasScene()) {
					action = "start";
				} else {
					action = "next";
				}
			} else {
				action = "add";
				card.SetButtonPrimaryColor(false);
			}
			// The button label is the localized string keyed by the action name.
			card.SetButtonText(LanguageManager.GetValue(action));
				
			// Click handlers are wired only on enabled cards, so purchased products stay inert.
			// RemoveAllListeners drops any listeners the prefab came with.
			if (card.IsEnabled()) {
				Button button = card.GetButton();

				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(delegate {
					// The delegate captures this card's screen, action and id, so each card
					// reports its own values.
					OnButtonClick(screen, "Content", action, id);
				});

				button = card.GetImageButton();
				
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(delegate {
					OnButtonClick(screen, "Content", action, id);
				});
			}

			// OnButtonClick reads the selected button's parent name as the item id, so the clicked
			// button's parent must be this card object.
			go.name = item.GetId();
			go.transform.SetParent(parent.transform);
			// SetParent keeps world placement and adjusts scale under the canvas, so local scale
			// is reset to one.
			go.transform.localScale = new Vector3(1f, 1f, 1f);

			return go;
		}

		return null;
	}

	private GameObject AddToggle(GameObject parent, string name) {

		GameObject go = Instantiate (Resources.Load ("Prefabs/UI/Toggle")) as GameObject;
		// The name identifies the widget under its parent.
		go.name = name;
		go.transform.SetParent (parent.transform);
		go.transform.localScale = new Vector3 (1f, 1f, 1f);

		return go;
	}

	private GameObject AddButtonWidget(GameObject parent, string name) {

		GameObject go = Instantiate (Resources.Load ("Prefabs/UI/ButtonWidget")) as GameObject;
		go.name = name;
		go.transform.SetParent (parent.transform);
		go.transform.localScale = new Vector3 (1f, 1f, 1f);

		return go;
	}

	private void SelectProduct(string id) {
		// Items without a product of their own walk up their parents to the first system and use
		// that system's product; the walk assumes such an ancestor exists.
		selectedProduct = ContentManager.GetProduct(id);
		if (selectedProduct == null) {
			ContentItem item = ContentManager.FindItem(id);
			while (!item.IsSystem()) {
				item = item.GetParent();
			}
			selectedProduct = ContentManager.GetProduct(item.GetId());
		}
		// The product price is logged with the currency code EUR.
		AnalyticsController.LogAddToCart(
			selectedProduct.GetPrice(),
			"EUR",
			selectedProduct.GetName("en"),
			selectedProduct.GetProductType().ToString(),
			id
		);
		// BuySelectedProduct is the confirm callback, so the purchase starts only after the user
		// accepts.
		Singleton<UIModalController>.Instance.DisplayInfoPanel(
			selectedProduct.GetName(locale),
			LanguageManager.GetValue("storeModalPurchaseBefore"),
			BuySelectedProduct,
			null,
			true,
			false
		);
	}

	private void BuySelectedProduct() {
		if (selectedProduct == null) {
			Debug.Log("Product not selected");
			return;
		}
		// The store receives the selected product's id, which may differ from the clicked item's
		// id when SelectProduct resolved a parent system.
		storeController.BuyNonConsumable(selectedProduct.GetId());
	}

	public void OnButtonClick(string screen, string section, string action, string id = "") {

		GameObject o = eventSystem.currentSelectedGameObject;
		// Clicks with nothing selected in the EventSystem are ignored, since the item id comes
		// from the selected object.
		if (o == null) {
			return;
		}

		// The check looks up the component, but playback uses the reference cached in Awake.
		if (GetComponent<AudioSource> () != null) {
			audioSource.Play ();
		}

		// Section, action and screen are compared in lower case, so "Content" and "content" match.
		if (section.ToLower().Equals("content")) {
			if (action.ToLower().Equals("next")) {

				if (screen.ToLower().Equals("systems")) {
					
					// The parent's name is the item id that AddCard assigned to the card.
					ContentManager.SetSystem(o.transform.parent.name);
					AnalyticsController.LogEvent(section, "Select", ContentManager.GetSystem().GetName("en"));
					AnalyticsController.LogEventSelectContent(ContentManager.GetSystem().GetName("en"), ContentManager.GetSystem().GetId(), ContentManager.GetSystem ().GetName("en"));

				} else if (screen.ToLower().Equals("subsystems")) {

					ContentManager.SetSubsystem(o.transform.parent.name);

				} else if (screen.ToLower().Equals("tracts")) {
					
					ContentManager.SetTract(o.transform.parent.name);
				}

				GoNext(screen);
			} else if (action.ToLower().Equals("add")) {
				
				AnalyticsController.LogEvent(section, "Callout", "Content", 1, "Store Callout Content");
				// The id comes from the card's closure rather than from the selected object.
				SelectProduct(id);

			} else if (action.ToLower().Equals("start")) {
				
				if (screen.ToLower().Equals("tracts")) {
					ContentManager.SetTract(o.transform.parent.name);
				} else if (screen.ToLower().Equals("itineraries")) {
					ContentManager.SetItinerary(o.transform.parent.name);
				}

				GoToStart(screen);

			} else if (action.ToLower().Equals("tutorial")) {

				// The tutorial is switched on before playing it, so PlayScene sees a tutorial
				// scene with the prompt enabled.
				EnableTutorial();
				PlayTutorial();

			}
		} else if (section.ToLower().Equals("menu")) {
			bool logEvent = false;
			// The info action opens the about screen; all four forward menu actions open view 0
			// before navigating.
			if (action.ToLower().Equals("info")) {
				uiMenu.OpenView(0);
				logEvent = true;
				GoToScreen(MenuScreenType.about);
			} else if (action.ToLower().Equals("help")) {
				uiMenu.OpenView(0);
				logEvent = true;
				GoToScreen(MenuScreenType.help);
			} else if (action.ToLower().Equals("settings")) {
				uiMenu.OpenView(0);
				logEvent = true;
				GoToScreen(MenuScreenType.settings);
			} else if (action.ToLower().Equals("store")) {
				uiMenu.OpenView(0);
				logEvent = true;
				GoToScreen(MenuScreenType.store);
			} else if (action.ToLower().Equals("back")) {
				// Clears content selection at the level named by previousScreen, for example
				// "systems", before stepping back to it.
				if (previousScreen.ToString() != string.Empty) {
					ContentManager.Reset(previousScreen.ToString());
					GoBack();
				} else {
					GoToHome();
				}
			}
			// Only the four forward menu actions are logged; back is not.
			if (logEvent) {
				AnalyticsController.LogEvent(section, "Enter", action, 1, "Enter " + action);
			}
		} else if (section.ToLower().Equals("callout")) {
			if (action.ToLower().Equals("add")) {
				AnalyticsController.LogEvent(section, action, "Store", 1, "Store Callout Header");
				GoToScreen(MenuScreenType.store);
			}
			if (action.ToLower().Equals("restore")) {
				GoToRestorePurchases();
			}
		}
	}

	public void OnMenuButtonClick(string action) {
		// These wrappers pass the current screen's enum name and no id, so they suit actions that
		// do not depend on a card.
		OnButtonClick(currentScreen.ToString(), "Menu", action);
	}

	public void OnCalloutButtonClick(string action) {
		OnButtonClick(currentScreen.ToString(), "Callout", action);
	}

	public void OnModalButtonClick(string action) {
		OnButtonClick(currentScreen.ToString(), "Modal", action);
	}

	public void OnContentButtonClick(string action) {
		OnButtonClick(currentScreen.ToString(), "Content", action);
	}

	public void SaveSettings() {
		BinaryFormatter bf = new BinaryFormatter();
		// File.Create truncates any earlier save before it is rewritten.
		FileStream file = File.Create (Application.persistentDataPath + PLAYER_DATA);
		if (data != null) {
			// The static preferences are copied into data so that the file reflects the current
			// choices.
			data.language = language;
			data.vrMode = vrMode;
			data.vrDistortion = vrDistortion;
			data.showHelp = showHelp;
			data.showTutorial = showTutorial;

			// A serialization failure is logged and rethrown after the file is closed, and
			// SaveUserProperties is then skipped.
			try {
				bf.Serialize(file, data);
			} catch (SerializationException e) {
				Console.WriteLine("Failed to serialize. Reason: " + e.Message);
				throw;
			} finally {
				file.Close();	
			}	

			SaveUserProperties ();
		}
	}

	public void LoadSettings() {
		// Starts from a blank object, so data is never null even if reading fails before a
		// fallback runs.
		data = new PlayerSettings();
		if (File.Exists(Application.persistentDataPath + PLAYER_DATA)) {
			BinaryFormatter bf = new BinaryFormatter();
			// The binder limits which types the file may contain.
			bf.Binder = new PlayerDataBinder();
			FileStream file = File.Open (Application.persistentDataPath + PLAYER_DATA, FileMode.Open);
			try {
				data = (PlayerSettings)bf.Deserialize(file);
				if (data != null) {
					language = data.language;
					vrMode = data.vrMode;
					if (DeviceHelper.IsTablet()) {
						data.vrMode = false;
					}
					vrDistortion = data.vrDistortion;
					if (DeviceHelper.IsTablet()) {
						data.vrDistortion = true;
					}
					showHelp = data.showHelp;
					showTutorial = data.showTutorial;
					// sessionCount counts successful loads of the saved file.
					data.sessionCount ++;
					// Each launch resets the review status to Pending while reviewCount is at most
					// 5. After six returns from scenes, a Shown or Canceled status persists.
					if (data.reviewCount <= 5) {
						data.showReview = PlayerSettings.DisplayStatus.Pending;
					}
				} else {
					LoadDefaultSettings();
				}
			} catch (Exception e) {
				Debug.Log("Failed to deserialize. Reason: " + e.Message);
				LoadDefaultSettings();
			} finally {
				file.Close();	
			}	
		} else {
			LoadDefaultSettings();
		}
	}

	private void LoadDefaultSettings () {
		// Only data is set here; the static preference fields keep their current values.
		data = new PlayerSettings();
		data.language = "English";
		// Tablets default to stereo and distortion off, phones to both on.
		if (DeviceHelper.IsTablet()) {
			data.vrMode = false;
			data.vrDistortion = false;
		} else {
			data.vrMode = true;
			data.vrDistortion = true;
		}
		data.showHelp = false;
		data.showTutorial = true;
		data.sessionCount = 0;
		data.playCount = 0;
		data.showAds = true;
		data.showReview = PlayerSettings.DisplayStatus.Pending;
		data.reviewCount = 0;
		data.reviewLimit = 3;
		data.playedSystems = new List<string> ();
	}

	/* Setup User Properties */
	private void SaveUserProperties() {
		// Sends the current preferences and counters to analytics and push-notification tags.
		// "free" is sent only when the store reports no purchases; SyncProducts sends the paid
		// classifiers.
		AnalyticsController.SetUserProperty ("language", language);
		AnalyticsController.SetUserProperty ("tutorial", showTutorial.ToString ());
		AnalyticsController.SetUserProperty ("vr", vrMode.ToString ());
		AnalyticsController.SetUserProperty ("show_review", data.showReview.ToString ());
		AnalyticsController.SetUserProperty ("play_count", data.playCount.ToString ());
		PushNotificationsController.SendTag ("user_type", string.Empty);
		PushNotificationsController.SendTag ("user_mode", !vrMode ? "fullscreen" : "vr");
		PushNotificationsController.SendTag ("user_language", language);
		PushNotificationsController.SendTag ("tutorial_status", showTutorial.ToString ());
		if (!storeController.HasPurchases()) {
			PushNotificationsController.SendTag ("user_classifier", "free");
		}
	}

	private static string UppercaseFirst(string input) {
		// ToTitleCase capitalises every word using the current culture, so "subsystems" becomes
		// "Subsystems", and a multi-word string is capitalised word by word.
		return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(input);
	}

	private void OnApplicationQuit() {
		SaveSettings();
	}

	private void OnApplicationPause() {
		// Saving on pause as well as on quit writes settings whenever the app is backgrounded.
		SaveSettings();
	}

	public void DisableBundle() {
		// Bundle cards disappear on the next card rebuild, and showAds turns off.
		bundleAvailable = false;
		data.showAds = false;
	}

	public void SyncProducts() {
		// For each product the store reports as purchased, this marks it purchased, disables
		// bundles, marks the child products of multi-item products, and tags the user. If nothing
		// is owned, showAds is set back on; otherwise the screen is rebuilt so purchased cards
		// show disabled.
		List<ContentItem> products = ContentManager.GetProducts();
		int n = 0;
		foreach (ContentItem item in products) {
			ProductItem product = (ProductItem)item;
			string id = product.GetId();
			if (storeController.IsProductPurchased(id)) {
				n ++;
				product.Purchase(true);

				DisableBundle();

				// Products with one content item skip this loop; child ids without their own
				// product are skipped.
				if (product.GetNumberOfContentItems() > 1) {
					List<ContentItem> items = product.GetContentItems();
					foreach (ContentItem contentItem in items) {
						ProductItem childProduct = ContentManager.GetProduct(contentItem.GetId());
						if (childProduct != null) {
							childProduct.Purchase(true);
						}
					}
				}

				PushNotificationsController.SendTag ("user_classifier", "premium");
				// For this id, "full" is sent after "premium" and so replaces it.
				if ( id.Equals ("system_circulatory_respiratory_urinary") ) {
					PushNotificationsController.SendTag ("user_classifier", "full");
				}

			}
		}

		if (n == 0) {
			data.showAds = true;
		} else {
			ReloadUI();		
		}
	}
}
