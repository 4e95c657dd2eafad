using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


/// <summary>
/// Controls every aspect of the scene. Toggle its values publicly from the editor and use the game methods to control its internal state during runtime.
/// </summary>
public class SceneController : MonoBehaviour
{
    /// <summary>
    ///  Current language
    /// </summary>
    public static string language = "English";

    /// <summary>
    ///  Current locale
    /// </summary>
    public static string locale = "en";

    /// <summary>
    /// Handles the current scene to display
    /// </summary>
    public static SceneItem scene;

    /// <summary>
    /// Handles the next scene available for transition
    /// </summary>
    public static SceneItem nextScene;

    /// <summary>
    /// Determines if next scene is available in the filesystem
    /// </summary>
    public static bool nextSceneAvailable = true;

    public static float dot;

    /// <summary>
    /// Id of the current scene (also the name of its bundle)
    /// </summary>
	public string sceneId = string.Empty;

    /// <summary>
    /// Id of the current animation clip. Usually matches the scene id
    /// </summary>
	private string clipId = string.Empty;

    /// <summary>
    ///  Display debug information
    /// </summary>
    public bool debug;

    /// <summary>
    /// Control the speed of the animation
    /// </summary>
    public float speed = 0.5f;

    /// <summary>
    ///  Control the initial speed of the animation
    /// </summary>
    private float initialSpeed = 0.5f;

    /// <summary>
    /// Control the scale of the animation
    /// </summary>
    public float scale = 10.0f;

    /// <summary>
    /// Current animation clip being played
    /// </summary>
    public int clipNumber;

    /// <summary>
    /// Animator component of the current character
    /// </summary>
    private Animator anim;

    /// <summary>
    /// Target gameobject of the animator
    /// </summary>
    private GameObject animTarget;

    /// <summary>
    /// Seconds to display the selection indication
    /// </summary>
    private float maxTime = 10;

    /// <summary>
    /// Clip frame rate. Always 24.024
    /// </summary>
    private float fps = 24.024f;

    /// <summary>
    /// Start playing frame
    /// </summary>
    private static int startFrame;

    /// <summary>
    /// End playing frame
    /// </summary>
    private int finalFrame = 2000;

    /// <summary>
    /// Current frame being played
    /// </summary>
	private float frame;

    /// <summary>
    /// Clip total frames
    /// </summary>
	private float totalFrames;

    /// <summary>
    /// Controls if the scene is interactable or not (could be used for special cases)
    /// </summary>
    private bool isInteractable = true;

    /// <summary>
    /// Force VR on the editor
    /// </summary>
    public bool forceVR;

    /// <summary>
    /// Handles background fader animator
    /// </summary>
    private UIFader fader;

    /// <summary>
    /// Handles UI hint displaying
    /// </summary>
    private UIHint uiHint;

    /// <summary>
    /// Fader fade out speed
    /// </summary>
    public float fadeSpeed = 0.1f;

    /// <summary>
    /// Controls when to display the scene UI
    /// </summary>
    public static bool showFader { get; private set; }

    /// <summary>
    /// Controls when to display the scene help
    /// </summary>
    public static bool showHelp { get; private set; }

    /// <summary>
    /// Controls the stereo distortion on the screen
    /// </summary>
    public static bool stereoDistortion { get; private set; }

    /// <summary>
    /// Forces the stereo distortion on the editor
    /// </summary>
    public bool forceDistortion;

    /// <summary>
    /// Display the scene in stereo mode (VR)
    /// </summary>
    public static bool stereoMode { get; private set; }

    /// <summary>
    /// Event system defined on the scene
    /// </summary>
    private GameObject eventSystem;

    /// <summary>
    /// Reference of a reticle used for stereo mode
    /// </summary>
    private static GameObject reticle;

    /// <summary>
    /// Handles fading in/fading out on the scene
    /// </summary>
    private GameObject transitionHelper;

    /// <summary>
    /// Abstraction layer of the Scene UI
    /// </summary>
    private static GameObject hud;

    /// <summary>
    /// Minimap UI
    /// </summary>
    private static GameObject minimap;

    /// <summary>
    /// Global list of scene labels
    /// </summary>
    private List<Label> labels;

    /// <summary>
    /// Global list of scene targets
    /// </summary>
    private List<Target> targets;

    /// <summary>
    /// Global list of scene locations
    /// </summary>
    private List<Location> locations;

    /// <summary>
    /// Global list of scene hotspots
    /// </summary>
    private List<Hotspot> hotspots;

    /// <summary>
    /// Front minimap
    /// </summary>
    private RenderTexture frontTexture;

    /// <summary>
    /// Lateral minimap
    /// </summary>
    private RenderTexture lateralTexture;

    /// <summary>
    /// Longitudinal minimap
    /// </summary>
    private RenderTexture longitudinalTexture;

    /// <summary>
    /// Current minimap
    /// </summary>
    public RenderTexture currentMap { get; private set; }

    /// <summary>
    /// Current state of the scene
    /// </summary>
    private enum SceneState { play, pause, fast, faster, stop, exit };

    private static SceneState sceneState = SceneState.pause;

    /// <summary>
    /// Current state of the user
    /// </summary>
    private enum UserState { idle, selection, selected, transition};

    private UserState userState;

    /// <summary>
    /// Current state of the gyroscope
    /// </summary>
    private enum GyroState { front, peripheral, back};

    private GyroState gyroState;

    private void Awake()
    {
        // This is set in Awake so the orientation is fixed before Start builds the scene.
        Screen.orientation = ScreenOrientation.Landscape;
    }

    // Use this for initialization
    void Start()
    {
        // setup reticle
        reticle = GameObject.Find("GvrReticlePointer");

        // setup speed controller
        anim = GameObject.Find("CameraTracker").GetComponent<Animator>();

        // setup ui
        hud = GameObject.Find("UIHUD").gameObject;
        minimap = GameObject.Find("MiniMap").gameObject;
        fader = hud.transform.Find("Group/Fader").GetComponent<UIFader>();
        uiHint = hud.transform.Find("Group/Hint").GetComponent<UIHint>();

        if (GameObject.Find("SceneTransitionHelper"))
        {
            transitionHelper = GameObject.Find("SceneTransitionHelper").gameObject;
        }

        // The clip id starts equal to the scene id and changes on each clip switch.
        clipId = sceneId;

        // get decorators
        labels = new List<Label>();
        locations = new List<Location>();
        targets = new List<Target>();
        hotspots = new List<Hotspot>();
        // Each scene starts paused, with its scene targets available, whatever the scene before it left.
        sceneState = SceneState.pause;
        nextSceneAvailable = true;

        // A pending next scene replaces the current one before its clips are loaded, and is then cleared.
        if (scene != null)
        {
            if (nextScene != null)
            {
                scene = nextScene;
                nextScene = null;
            }

            // multiple clips
            foreach (string clip in scene.GetClips().Keys)
            {
                LoadComponents(clip);
            }
        }
        else
        {
            // single clip
            LoadComponents(clipId);
        }

        // resize cameras
        if (GameObject.Find("Cameras") != null)
        {
            GameObject.Find("Cameras").transform.localScale = new Vector3(scale, scale, scale);
        }

        // resize own decorators
        if (GameObject.Find("Meshes") != null)
        {
            GameObject.Find("Meshes").transform.localScale = new Vector3(scale, scale, scale);
        }
        if (GameObject.Find("Frames") != null)
        {
            GameObject.Find("Frames").transform.localScale = new Vector3(scale, scale, scale);
        }
        if (GameObject.Find("Labels") != null)
        {
            GameObject.Find("Labels").transform.localScale = new Vector3(scale, scale, scale);
        }
        if (GameObject.Find("Switches") != null)
        {
            GameObject.Find("Switches").transform.localScale = new Vector3(scale, scale, scale);
        }

        // handle decorators
        if (GameObject.Find("Targets") != null)
        {
            GameObject.Find("Targets").transform.localScale = new Vector3(scale, scale, scale);
            animTarget = GameObject.Find("Targets").gameObject;
            // pool targets
            foreach (Transform group in GameObject.Find("Targets").transform)
            {
                foreach (Transform child in group)
                {
                    if (child.name.StartsWith("target"))
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }
        }
        if (GameObject.Find("Hotspots") != null)
        {
            GameObject.Find("Hotspots").transform.localScale = new Vector3(scale, scale, scale);
        }

        // handle minimap
        GameObject frontCamera = GameObject.Find("MinimapCamera");
        if (frontCamera != null)
        {
            // Orthographic size grows by the same factor as the scaled scene objects, so the
            // minimaps frame the same region.
            frontCamera.GetComponent<Camera>().orthographicSize *= scale;
            frontTexture = Resources.Load<RenderTexture>("Images/RenderTextures/minimapFront");
        }
        GameObject lateralCamera = GameObject.Find("MinimapLateralCamera");
        if (lateralCamera != null)
        {
            lateralCamera.GetComponent<Camera>().orthographicSize *= scale;
            lateralTexture = Resources.Load<RenderTexture>("Images/RenderTextures/minimapLateral");
        }
        GameObject longitudinalCamera = GameObject.Find("MinimapLongitudinalCamera");
        if (longitudinalCamera != null)
        {
            longitudinalCamera.GetComponent<Camera>().orthographicSize *= scale;
            longitudinalTexture = Resources.Load<RenderTexture>("Images/RenderTextures/minimapLongitudinal");
        }

        // setup distortion
        if (forceDistortion)
        {
            stereoDistortion = true;
        }

        // setup stereo VR mode
        if (forceVR)
        {
            stereoMode = true;
        }
        // stereoMode is static, so the mode chosen in an earlier scene or the menu carries over.
        // forceVR only turns it on.
        if (stereoMode)
        {
            EnableStereoMode();
        }
        else
        {
            DisableStereoMode();
        }

        // show hints
        if (stereoMode)
        {
            // Stereo mode shows the guide with a delay of 10. Otherwise the guide is hidden and
            // skip is cleared.
            fader.delay = 10;
            fader.ShowGuide();
            fader.FadeIn();
        }
        else
        {
            fader.skip = false;
            fader.HideGuide();
            fader.FadeIn();
        }

        // setup scene duration
        if (scene != null)
        {
            startFrame = scene.GetStartFrame();
            finalFrame = scene.GetEndFrame();
        }

        // setup animation clip
        anim.Play(sceneId, -1, 0f);
        // The inspector value of speed becomes the reference for play, fast and faster.
        initialSpeed = speed;
        anim.SetFloat("speed", initialSpeed);
        anim.SetInteger("clip", 0);

        // fade out a little bit earlier
        finalFrame = Mathf.RoundToInt(finalFrame * fadeoutTime);

        // setup event system events
        eventSystem = GameObject.Find("EventSystem");
        EventManager.StartListening("navigation", HandleNavigationEvent);
        EventManager.StartListening("gyro", HandleGyroscopeEvent);
        EventManager.StartListening("area", HandleAreaEvent);
        EventManager.StartListening("target", HandleTargetEvent);
        EventManager.StartListening("hotspot", HandleHotspotEvent);
        EventManager.StartListening("label", HandleLabelEvent);
        EventManager.StartListening("hint", HandleHintEvent);
        EventManager.StartListening("interface", HandleInterfaceEvent);
    }

    // Update is called once per frame
    void Update()
    {

        // jump to the start frame when playing before it
        AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);
        // States without a finite length would give an infinite frame count, so the frame logic is
        // skipped for them.
        if (state.length != float.PositiveInfinity)
        {
            // Frames are counted at the current "speed" parameter, so the same clip time gives a
            // different count when speed changes. With normalizedTime 0.5, length 40 s, fps 24.024
            // and speed 0.5, frame = round(240.24) = 240.
            frame = Mathf.Round(state.normalizedTime * state.length * fps * anim.GetFloat("speed"));
            // Same scaling as the frame count. With length 40 s and speed 0.5, totalFrames =
            // round(480.48) = 480, so frame/totalFrames stays a fraction of the clip.
            totalFrames = Mathf.Round(state.length * fps * anim.GetFloat("speed"));

            // Clips one second long or shorter are never pushed forward to startFrame.
            if (state.length > 1)
            {
                if (frame <= startFrame)
                {
                    // The frame is converted back to normalized time for Animator.Play. With
                    // startFrame 100 and totalFrames 480, playback jumps to 101/480 ≈ 0.21.
                    float normalizedTime = (startFrame+1) / totalFrames;
                    anim.Play(sceneId, -1, normalizedTime);
                }
            }
        }

        // exit
        if (userState == UserState.idle && sceneState != SceneState.exit)
        {
            // finalFrame has already been multiplied by fadeoutTime, so with an end frame of 2000
            // the scene ends after frame 1950. The exit state keeps this from firing twice.
            if (frame > finalFrame)
            {
                // end of current scene
                Exit(false);
            }
        }
        else if(userState == UserState.transition)
        {
            // After a clip switch the selector stays shown until the new clip restarts below frame
            // 50. Only then does the user return to idle.
            if(frame < 50)
            {
                userState = UserState.idle;
            }
        }
        // android 4 devices
        if(UnityEngine.Input.touchCount > 0 && UnityEngine.Input.touches[0].phase == TouchPhase.Began && UnityEngine.Input.touchCount == 2)
        {
            HandleNavigationEvent("stereo", 0);
        }

        if (debug)
        {
            string data = "Scene: " + sceneId + "[" + clipId + "]";
            data += "\nState: " + sceneState.ToString();
            data += "\nUser: " + userState.ToString();
            data += "\nGyro: " + gyroState.ToString();
            data += "\nSpeed: " + speed.ToString();
            data += "\nFrame: " + frame + "/" + totalFrames;
            ShowDebug(data);
        }
        else
        {
            HideDebug();
        }

        // Debug actions
        if (Input.GetKeyDown("m"))
        {
            ShowMinimap();
        }
        if (Input.GetKeyDown("i"))
        {
            ShowIndication("Testing notifications. Action Required", 18, 3);
        }
        if (Input.GetKeyDown("d"))
        {
            debug = !debug;
        }
        if (Input.GetKeyDown("s"))
        {
            SwitchStereoMode();
        }
        if (Input.GetKeyDown("e"))
        {
            Exit();
        }
        if (Input.GetKeyDown("0"))
        {
            SwitchAnimationClip(0, string.Empty);
        }
        if (Input.GetKeyDown("1"))
        {
            SwitchAnimationClip(1, string.Empty);
        }
        if (Input.GetKeyDown("2"))
        {
            SwitchAnimationClip(2, string.Empty);
        }

        // location logic
        if (locations != null)
        {
            foreach (Location location in locations)
            {
                if (!location.IsEnabled() && location.IsVisible(frame, clipId))
                {
                    ShowMinimap(location);
                }
            }
        }
        
        // user action logic
        switch (userState)
        {
            case UserState.idle:
                HideSelector();
            break;

            case UserState.selection:
                ShowSelector(false);
            break;

            case UserState.transition:
                ShowSelector(true);
            break;
        }

        // control speed
        if (sceneState == SceneState.pause || sceneState == SceneState.stop)
        {
            // Speed eases toward its target instead of jumping. At 60 fps each frame covers about
            // 3% of the remaining gap. The exit state matches no branch, so SlowDown alone drives
            // speed then.
            speed = Mathf.Lerp(speed, 0, Time.deltaTime * 2);
        }
        else if (sceneState == SceneState.play)
        {
            speed = Mathf.Lerp(speed, initialSpeed, Time.deltaTime * 2);
        }
        else if (sceneState == SceneState.fast)
        {
            speed = Mathf.Lerp(speed, initialSpeed * 2, Time.deltaTime * 2);
        }
        else if (sceneState == SceneState.faster)
        {
            // Fast targets twice and faster targets four times the initial speed. With 0.5 these
            // are 1.0 and 2.0.
            speed = Mathf.Lerp(speed, initialSpeed * 4, Time.deltaTime * 2);
        }
        anim.SetFloat("speed", speed);
    }

    /// <summary>
    /// The comparison ignores case. Every language other than English maps to the "es" locale.
    /// </summary>
    public static void SetLanguage(string lang)
    {
        language = lang;
        if (string.Equals(language, "English", StringComparison.OrdinalIgnoreCase))
        {
            locale = "en";
        }
        else
        {
            locale = "es";
        }
    }

    public static void SetScene(SceneItem item)
    {
        scene = item;
    }

    public static void SetNextScene(SceneItem item)
    {
        nextScene = item;
    }

    public static void SetStereoMode(bool mode)
    {
        stereoMode = mode;
    }

    public static void SetStereoDistortion(bool val)
    {
        stereoDistortion = val;
    }

    public static void ShowHelp(bool show)
    {
        showHelp = show;
    }

    public static void ShowFader(bool show)
    {
        showFader = show;
    }

    public void LoadComponents(string clip)
    {
        LabelManager decoratorManager = new LabelManager(clip, locale);
        labels.AddRange(decoratorManager.GetLabels());

        LocationManager locationManager = new LocationManager(clip);
        locations.AddRange(locationManager.GetLocations());

        TargetManager targetManager = new TargetManager(clip, locale);
        targets.AddRange(targetManager.GetTargets());

        HotspotManager hotspotManager = new HotspotManager(clip, locale);
        hotspots.AddRange(hotspotManager.GetHotspots());
    }

    /// <summary>
    /// Start to play the scene
    /// </summary>
    public void Play(bool force = false)
    {
        // Without force, play does not resume while the head faces back or while the scene is
        // stopped. Once the scene exits, nothing leaves the exit state.
        if (sceneState != SceneState.exit && (force || (gyroState != GyroState.back && sceneState != SceneState.stop)))
        {
            sceneState = SceneState.play;
        }
    }

    /// <summary>
    /// Pause the scene
    /// </summary>
    public void Pause(bool force = false)
    {
        // A forced pause sets stop, which only a forced Play leaves. The exit state is kept, so
        // the end of the scene is not checked again.
        if (sceneState == SceneState.exit)
        {
            return;
        }
        if (force)
        {
            sceneState = SceneState.stop;
        }
        else
        {
            sceneState = SceneState.pause;
        }
    }

    /// <summary>
    /// Play the scene on fast mode
    /// </summary>
    private void Fast()
    {
        sceneState = SceneState.fast;
    }

    /// <summary>
    /// Play the scene on faster mode. Can be used to speed up scene body scans
    /// </summary>
    private void Faster()
    {
        sceneState = SceneState.faster;
    }

    /// <summary>
    /// Exit the scene
    /// </summary>
    public void Exit(bool forced = true)
    {
        // The exit state disables the end-of-scene check in Update and any further speed easing.
        sceneState = SceneState.exit;

        if (forced)
        {
            if (ContentManager.Instance != null)
            {
                AnalyticsController.LogEvent("Scene", "Exit", ContentManager.GetFullPath());
            }

            ShowIndication(LanguageManager.GetValue("exitText"), 18, 10);

            // Progress is a percentage of the clip. Frame 240 of 480 gives 50.
            UIController.sceneProgress = 100 * frame / totalFrames;

        }
        else
        {
            if (ContentManager.Instance != null)
            {
                AnalyticsController.LogEvent("Scene", "End", ContentManager.GetFullPath());
            }

            ShowIndication(LanguageManager.GetValue("endText"), 18, 10);

            UIController.sceneProgress = 100;
        }

        // Both coroutines run together. FadeOut loads the menu 4 seconds later, whether or not
        // SlowDown has finished.
        StartCoroutine(SlowDown());
        StartCoroutine(FadeOut());
    }

    public bool AnimationIsRunning()
    {
        return sceneState == SceneState.play || sceneState == SceneState.fast || sceneState == SceneState.faster;
    }

    public bool AnimationIsStopped()
    {
        return sceneState == SceneState.stop;
    }

    public bool AnimationIsPaused()
    {
        return sceneState == SceneState.pause;
    }

    private bool UserIsSelecting()
    {
        return userState == UserState.selection;
    }

    IEnumerator SlowDown()
    {
        // Speed falls by one deltaTime per frame, so 0.5 reaches near zero in about half a second.
        // The loop stops once speed is below one frame's delta.
        while (speed >= Time.deltaTime)
        {
            speed -= Time.deltaTime;
            anim.SetFloat("speed", speed);

            yield return null;
        }
    }

    public float fadeoutTime = 0.975f;

    IEnumerator FadeOut()
    {
        fader.FadeOut();
        yield return new WaitForSeconds(4);
        HideAllDecorators();
        // These static values are read by the menu after the load.
        UIController.fromScene = true;
        UIController.language = language;
        SceneManager.LoadScene("Menu");
    }

    public void SwitchAnimationClip(int number, string name)
    {
        clipNumber = number;
        clipId = name;
        anim.SetInteger("clip", number);
        SetTargetVisibility(false);
        userState = UserState.transition;

        // force play on next scene by resuming play on current scene
        if (sceneState == SceneState.pause)
        {
            Play();
        }

        // show help on next clip
        if (scene != null)
        {
            ShowIndication(LanguageManager.GetValue("animationNext") + scene.GetClipName(clipId, locale), 18, 3);
        }
    }

    public void SetTargetVisibility(bool status)
    {
        // animTarget must be set, either by Start from "Targets" or by an area event.
        foreach (Transform child in animTarget.transform)
        {
            if (child.name.StartsWith("target"))
            {
                child.gameObject.SetActive(status);
            }
        }
    }

    public void ShowSelector(bool selected)
    {
        if (stereoMode)
        {
            hud.GetComponent<UIHUD>().ShowSelector(selected);
        }
    }

    private void HideSelector()
    {
        hud.GetComponent<UIHUD>().HideSelector();
    }

    private void EnableInteraction()
    {
        if (eventSystem)
        {
            eventSystem.SetActive(true);
        }
        isInteractable = true;
    }

    private void DisableInteraction()
    {
        if (eventSystem)
        {
            eventSystem.SetActive(false);
        }
        isInteractable = false;
    }

    public void SwitchStereoMode()
    {
        if (!stereoMode)
        {
            EnableStereoMode();
        }
        else
        {
            DisableStereoMode();
        }
    }

    private void EnableStereoMode()
    {
        // On tablets stereo mode is refused and stays as it was. Only a message is shown.
        if (!DeviceHelper.IsTablet())
        {
            stereoMode = true;
            GvrViewer.Instance.VRModeEnabled = true;
            hud.GetComponent<UIHUD>().SetStereoMode(stereoMode);
            reticle.SetActive(true);
        }
        else
        {
            ShowIndication(LanguageManager.GetValue("VRUnsupported"), 18, 3);
        }
    }

    private void DisableStereoMode()
    {
        stereoMode = false;
        GvrViewer.Instance.VRModeEnabled = false;
        hud.GetComponent<UIHUD>().SetStereoMode(stereoMode);
        reticle.SetActive(false);
    }

    private void ShowIndication(string text, int fontSize, float seconds)
    {
        hud.GetComponent<UIHUD>().ShowIndication(text, fontSize, seconds);
    }

    private void HideIndication()
    {
        hud.GetComponent<UIHUD>().HideIndication();
    }

    private void ShowMinimap()
    {
        string[] letters = new string[2] { "T", "T"};

        currentMap = frontTexture;
        minimap.GetComponent<UIButtonMap>().Setup(currentMap, letters);
    }

    private void ShowMinimap(Location location)
    {
        string[] letters = new string[2] { "R", "L" };
        // Orientation letters change for Spanish. The lateral projection overrides both letters
        // regardless of language.
        if(language.Equals("Spanish"))
        {
            letters[0] = "D";
            letters[1] = "I";
        }

        // Any other projection type keeps the previous currentMap.
        if(location.GetProjectionType() == Location.ProjectionType.front)
        {
            currentMap = frontTexture;            
        }
        else if (location.GetProjectionType() == Location.ProjectionType.lateral)
        {
            currentMap = lateralTexture;
            letters[0] = "P";
            letters[1] = "A";
        }
        else if (location.GetProjectionType() == Location.ProjectionType.longitudinal)
        {
            currentMap = longitudinalTexture;
        }

        minimap.GetComponent<UIButtonMap>().Setup(currentMap, letters);
    }

    private void ShowDebug(string text)
    {
        hud.GetComponent<UIHUD>().DisplayDebug(text);
    }

    private void HideDebug()
    {
        hud.GetComponent<UIHUD>().HideDebug();
    }

    private void HideTargets()
    {
        GameObject targets = GameObject.Find("Targets");
        if (targets != null)
        {
            targets.SetActive(false);
        }
    }

    private void HideLabels()
    {
        GameObject labels = GameObject.Find("Labels");

        if (labels != null)
        {
            labels.SetActive(false);
        }
    }

    private void HideHotspots()
    {
        GameObject hotspots = GameObject.Find("Hotspots");

        if (hotspots != null)
        {
            hotspots.SetActive(false);
        }
    }

    private void HideAllDecorators()
    {
        HideIndication();
        HideSelector();
        HideTargets();
        HideLabels();
        HideHotspots();
    }

    private void HandleNavigationEvent(string name, int val)
    {
        if (name == "open")
        {
            Pause();
        }
        else if (name == "pause")
        {
            Pause(true);
        }
        else if (name == "play")
        {
            Play(true);
        }
        else if (name == "fast")
        {
            Fast();
        }
        else if (name == "faster")
        {
            Faster();
        }
        else if (name == "stereo")
        {
            SwitchStereoMode();
        }
        else if (name == "exit")
        {
            Exit();
        }
    }

    private void HandleGyroscopeEvent(string name, int val)
    {
        if (name.Equals("play"))
        {
            gyroState = GyroState.front;
            // Facing front resumes play only when the user is not selecting, the scene is not
            // stopped and interaction is allowed.
            if (!AnimationIsRunning() && !UserIsSelecting() && !AnimationIsStopped() && isInteractable)
            {
                Play();
            }
        }
        else if (name.Equals("pause"))
        {
            // gyroState is recorded before the checks so Play keeps refusing to resume while
            // facing back.
            gyroState = GyroState.back;
            if (!UserIsSelecting() && !AnimationIsStopped() && isInteractable)
            {
                Pause();
            }
        }
    }

    private void HandleAreaEvent(string name, int val)
    {
        if (name.EndsWith("inside"))
        {
            // "name-inside" becomes "name", which selects the child of "Targets" whose markers are
            // shown.
            string element = name.Replace("-inside", string.Empty);
            animTarget = GameObject.Find("Targets/" + element);
            SetTargetVisibility(true);
            userState = UserState.selection;
            Play();
            if (scene != null)
            {
                if (nextSceneAvailable)
                {
                    ShowIndication(LanguageManager.GetValue("animationSelect"), 18, maxTime);
                }
                else
                {
                    ShowIndication(LanguageManager.GetValue("animationNotAvailable"), 18, maxTime);
                }
            }
        }
        else
        {
            // A val of 1 means inside. Entering a target while selecting pauses, and leaving the
            // area ends the selection.
            bool inside = (val == 1);

            // target interaction
            if (inside && userState == UserState.selection)
            {
                Pause();
            }
            // area interaction
            else if (!inside)
            {
                SetTargetVisibility(false);
                userState = UserState.idle;
                HideIndication();
            }
        }
    }

    private void HandleTargetEvent(string name, int val)
    {
        if (val == 0)
        {
            // Driven scenes map the target name to a clip number. Otherwise the current clipNumber
            // is reused.
            if (scene != null && scene.IsDriven())
            {
                // driven scenes have multiple targets and idles
                clipNumber = scene.GetClipNumber(name);
            }

            // switch animation clip
            SwitchAnimationClip(clipNumber, name);
        }
        else
        {
            // switch scene
            string next = name.Replace("targetscene-", string.Empty);

            Debug.Log(next);
            Play();
            if (transitionHelper != null)
            {
                ShowHelp(false);
                ShowFader(false);
                SceneItem nextScene = ContentManager.GetScene(next);

                if (nextScene != null)
                {
                    // An unavailable scene leaves the transition undone. The flag changes the
                    // message on the next area entry.
                    if (ContentManager.IsSceneAvailable(nextScene))
                    {
                        nextSceneAvailable = true;
                        SetNextScene(nextScene);
                        transitionHelper.GetComponent<SceneTransitionHelper>().FadeToScene(nextScene.GetSceneName());
                    }
                    else
                    {
                        nextSceneAvailable = false;
                    }
                }
            }
        }
    }

    private void HandleHotspotEvent(string name, int val)
    {
        if (name.Equals("show"))
        {
            // While a hotspot is shown, gyro events cannot resume play.
            Pause();
            isInteractable = false;
        }
        else if (name.Equals("hide"))
        {
            Play();
            isInteractable = true;
        }
    }

    private void HandleLabelEvent(string name, int val)
    {
    }

    private void HandleHintEvent(string name, int val)
    {
        if (name.Equals("show"))
        {
            Pause();
            DisableInteraction();
        }
        else if (name.Equals("hide"))
        {
            // Play resumes only when val is 1. Otherwise the scene stays paused with interaction
            // restored.
            if (val == 1)
            {
                Play();
            }
            EnableInteraction();
        }
    }

    private void HandleInterfaceEvent(string name, int val)
    {
       if(name.EndsWith("inside"))
       {
            string element = name.Replace("-inside", string.Empty);
            uiHint.SetHint(element, LanguageManager.GetValue("interface"), LanguageManager.GetValue("interfacePayload"), "Images/Interfaces/" + element, 10);
            uiHint.Show();
            // Inside an interface area playback runs at double speed until the area is left.
            Fast();
       }
       else if(name.EndsWith("outside"))
       {
            uiHint.Hide();
            Play();
       }
    }
}
