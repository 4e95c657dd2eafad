/*
 * Drives the whole game through Host as a player would. Each scene test launches and opens the
 * free lungs scene from the menu. It then moves the camera tracker, turns the head, clicks objects
 * by their scene path or presses debug keys. Finally it reads texts, positions, animator values
 * and the debug overlay. Host fixes the rate at 60 frames a second, so frame counts stand for
 * time: 60 frames are one second. The first group checks what each feature does; the second checks
 * timing and visibility rules, the sheet parsers, location visibility and the language choice.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    const string Panel = "Canvas/Content/Home/Scroll/Panel/";
    const string Nav = "click UIHUD/Group/Navigation/";
    /// <summary>
    /// The command ends after the first of three angles, so a test appends the second and third; a
    /// second angle of 90 turns the head away.
    /// </summary>
    const string Head = "turn Cameras/VRCamera/CameraAdaptor/MainCamera 0 ";
    /// <summary>
    /// Moves the tracker along z only; a test appends the z value.
    /// </summary>
    const string Tracker = "move Cameras/CameraTracker 0 0 ";
    const string Indication = "UIHUD/Group/Indication/Text";
    /// <summary>
    /// Three menu commands joined by semicolons, which Lungs splits: open settings, pick the other
    /// language, then go back.
    /// </summary>
    const string Spanish = "click Canvas/Menu/Home/Settings;click Canvas/Content/Settings/Panel/Language/ButtonDisabled;click Canvas/Menu/Back/Button";

    /// <summary>Launches, runs the menu commands, starts the free tract "lungs" (a driven scene), skips the
    /// tutorial and runs the frames.</summary>
    static SceneController Lungs(int frames = 150, string menu = null)
    {
        Host.Start();
        if (menu != null) Host.Run(menu.Split(';'));
        // The clicks walk the menu tree: the group, its subgroup, then the lungs entry. Then come
        // the modal's button and the frames; the default 150 frames is two and a half seconds.
        Host.Run("click " + Panel + "respiratory/Button", "click " + Panel + "lower-airways/Button", "click " + Panel + "lungs/Button",
            "click ModalCanvas/Panel/ButtonSecondary", "frames " + frames);
        return Object.FindObjectOfType<SceneController>();
    }

    static GameObject Find(string path)
    {
        return GameObject.Find(path);
    }

    /// <summary>The debug overlay (key d) tells the scene's private state.</summary>
    static string Overlay()
    {
        return Host.Text("UIHUD/Group/Debug/Text");
    }

    static int Frame()
    {
        // Reads n from the overlay's "Frame: n/360" line; Host.Text fails unless the overlay is
        // shown, so callers press d first.
        return int.Parse(Regex.Match(Overlay(), @"Frame: (\d+)/360").Groups[1].Value);
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // Allows 0.05 units, since these positions are eased over frames or summed in floats.
        Assert.True(Vector3.Distance(expected, actual) < 0.05f, expected + " != " + actual);
    }

    static bool Line(string label)
    {
        // A label counts as open while its leader line's renderer is enabled.
        return Find("Labels/" + label + "/Panel/Line").GetComponent<LineRenderer>().enabled;
    }

    // Jobs

    [Fact]
    public void StartedTractPlacesEveryClipsDecoratorsScaledAndPlaysFromTheStartFrame()
    {
        SceneController scene = Lungs(100);
        // About 100 frames in, the fade-in has not yet ended (see FadeInEndStartsThePlayback), so
        // the frame still sits at the start frame, between 25 and 35.
        Host.Run("key d", "frames 1");
        Assert.Equal("respiratory-lungs", scene.sceneId);
        // Four labels are built. The switch area gets three targets, and the target that leads to
        // the current clip is left out.
        Assert.Equal(4, Find("Labels").transform.childCount);
        Assert.Equal("Lungs", Host.Text("Labels/Lungs/Panel/Text"));
        Near(new Vector3(2, 1, 10), Find("Labels/Lungs").transform.position);
        Assert.Equal("Bronchi: what it is and what it does.", Host.Text("Hotspots/Bronchi/Panel/Payload"));
        Assert.Equal(3, Find("Targets/switch").transform.childCount);
        Assert.Null(Find("Targets/switch/target-respiratory-lungs"));
        Assert.InRange(Frame(), 25, 35);
    }

    [Fact]
    public void SceneEndShowsTheEndMessageFadesAndReturnsToTheMenu()
    {
        Lungs();
        Host.Run(Nav + "faster", "frames 440");
        Assert.Equal("End of the scene", Host.Text(Indication));
        Assert.NotNull(Find("UIHUD"));
        // Four more seconds let the end message fade and the menu load, so the HUD is gone.
        Host.Run("frames 240");
        Assert.Null(Find("UIHUD"));
        Assert.Equal("Lungs", Host.Text(Panel + "lungs/Title"));
        // Finishing records full progress and clears fromScene.
        Assert.Equal(100, UIController.sceneProgress);
        Assert.False(UIController.fromScene);
    }

    /// <summary>
    /// Rows pair a button with the state the overlay names and the speed it eases to: pause gives
    /// stop at 0, open gives pause at 0, play gives 0.5, fast 1, faster 2.
    /// </summary>
    [Theory]
    [InlineData("pause", "stop", 0f)]
    [InlineData("open", "pause", 0f)]
    [InlineData("play", "play", 0.5f)]
    [InlineData("fast", "fast", 1f)]
    [InlineData("faster", "faster", 2f)]
    public void NavigationButtonsSetTheStateAndEaseTheSpeedKeepingTheFrameCount(string button, string state, float speed)
    {
        SceneController scene = Lungs();
        // 300 frames (five seconds) let the speed settle; whatever the speed, the counter still
        // reads out of 360.
        Host.Run("key d", Nav + button, "frames 300");
        Assert.Contains("State: " + state + "\n", Overlay());
        Assert.Equal(speed, scene.speed, 2);
        Assert.Matches(@"Frame: \d+/360", Overlay());
    }

    [Theory]
    [InlineData("key i", Indication, "Testing notifications. Action Required")]
    [InlineData("key e", Indication, "Leaving the scene")]
    [InlineData(Nav + "exit", Indication, "Leaving the scene")]
    [InlineData("key d", "UIHUD/Group/Debug/Text", "Scene: respiratory-lungs[respiratory-lungs]\nState: play")]
    public void DebugKeysAndTheExitButtonDoWhatTheSceneSays(string command, string path, string text)
    {
        Lungs();
        // One frame lets the key act: i and e post notifications, and d shows the overlay, whose
        // first line names the scene with the clip in brackets.
        Host.Run(command, "frames 1");
        Assert.StartsWith(text, Host.Text(path));
    }

    /// <summary>
    /// At 30 degrees the status dot shrinks to 0.14 while playback goes on. At 90 the dot is full
    /// size, the sign shows and playback pauses.
    /// </summary>
    [Theory]
    [InlineData(30, 0.14f, false)]
    [InlineData(90, 1f, true)]
    public void TurningTheHeadAwayPausesWithTheStatusDotAndBackResumes(int angle, float dot, bool paused)
    {
        SceneController scene = Lungs();
        Host.Run(Head + angle + " 0");
        Assert.Equal(dot, Find("UIHUD/Group/Status/Dot").transform.localScale.x, 2);
        Assert.Equal(paused, Find("UIHUD/Group/Status/Sign") != null);
        Assert.Equal(paused, scene.AnimationIsPaused());
        // Facing front again resumes, since the pause came from the head and not from a button.
        Host.Run(Head + "0 0");
        Assert.True(scene.AnimationIsRunning());
    }

    [Fact]
    public void AreaShowsItsTargetsAndATargetSwitchesTheClip()
    {
        Lungs();
        // After 100 frames at faster speed, moving the tracker to z 3 enters the switch area, and
        // ten frames let its prompt appear.
        Host.Run("key d", Nav + "faster", "frames 100", Tracker + "3", "frames 10");
        Assert.Equal("Look at a target to choose where to go", Host.Text(Indication));
        Assert.NotNull(Find("Targets/switch/target-respiratory-lungs/Marker/Button"));
        int before = Frame();
        Host.Run("click Targets/switch/target-respiratory-lungs-bronchi/Marker/Button");
        Assert.Equal("Next: Bronchi", Host.Text(Indication));
        Assert.Null(Find("Targets/switch/target-respiratory-lungs"));
        Assert.Contains("User: transition", Overlay());
        Host.Run("frames 240");
        Assert.Contains("User: idle", Overlay());
        Assert.StartsWith("Scene: respiratory-lungs[respiratory-lungs-bronchi]", Overlay());
        // The chosen clip restarts at a frame of at least 36 and below the frame that was left.
        Assert.InRange(Frame(), 36, before - 1);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SceneTargetMovesToItsSceneOnlyWhenBought(bool bought)
    {
        Lungs();
        // Marks the digestive product bought or not before its scene target is clicked.
        ContentManager.GetProduct("digestive").Purchase(bought);
        // The tracker leaves the area and comes back, so the area prompts again. It shows either
        // the usual prompt or the store message.
        Host.Run(Tracker + "3", "frames 10", "click Targets/switch/targetscene-digestive-teeth/Marker/Button", Tracker + "0", "frames 10", Tracker + "3", "frames 10");
        Assert.Equal(bought ? "Look at a target to choose where to go" : "This scene is not available. Get it in the store.", Host.Text(Indication));
        Host.Run("frames 240");
        Assert.Equal(bought ? "digestive-teeth" : "respiratory-lungs", Object.FindObjectOfType<SceneController>().sceneId);
        // Leaving with e, waiting five seconds for the menu and opening lungs again must build its
        // labels afresh.
        Host.Run("key e", "frames 300", "click " + Panel + "lungs/Button", "frames 2");
        Assert.NotNull(Find("Labels/Lungs"));
    }

    [Fact]
    public void AfterAnExitTheNextSceneStartsPausedAndItsAreaPromptsAnew()
    {
        Lungs();
        Host.Run(Tracker + "3", "frames 10", "click Targets/switch/targetscene-digestive-teeth/Marker/Button", "key e", "frames 300",
            "click " + Panel + "lungs/Button", "frames 60");
        // 60 frames after opening, the scene is still paused. After 90 more, returning to the area
        // must prompt again although the last scene ended with a target chosen.
        Assert.True(Object.FindObjectOfType<SceneController>().AnimationIsPaused());
        Host.Run("frames 90", Tracker + "3", "frames 10");
        Assert.Equal("Look at a target to choose where to go", Host.Text(Indication));
    }

    [Fact]
    public void HotspotClickOpensItsPopupPausesAndHidesTheLabels()
    {
        SceneController scene = Lungs();
        Assert.True(Line("Lungs"));
        // Two frames let the popup open; while it shows, the labels' lines are turned off.
        Host.Run("click Hotspots/Lungs/Marker/Button", "frames 2");
        Assert.True(scene.AnimationIsPaused());
        Assert.False(Line("Lungs"));
        Assert.Equal("Lungs: what it is and what it does.", Host.Text("Hotspots/Lungs/Panel/Payload"));
        Assert.Equal("Images/Hotspots/respiratory-lungs", Find("Hotspots/Lungs/Panel/Image").GetComponent<RemoteImage>().imageDefault);
    }

    [Fact]
    public void InterfaceVolumeShowsItsHintAndPlaysFastUntilLeft()
    {
        Lungs();
        UIHint hint = Find("UIHUD/Group/Hint").GetComponent<UIHint>();
        // The tracker at z 6 is inside the interface volume. There the controls hint shows,
        // playback turns fast and the EventSystem is removed while the hint is up.
        Host.Run("key d", Tracker + "6", "frames 60");
        Assert.Equal("Controls", Host.Text("UIHUD/Group/Hint/Group/Title"));
        Assert.True(hint.isActive);
        Assert.Contains("State: fast", Overlay());
        Assert.Null(Find("EventSystem"));
        // Two seconds after leaving, the hint has closed, the EventSystem is back and playback is
        // normal.
        Host.Run(Tracker + "0", "frames 120");
        Assert.False(hint.isActive);
        Assert.Contains("State: play", Overlay());
        Assert.NotNull(Find("EventSystem"));
        // Entering again shows the hint once more, even after 500 frames.
        Host.Run(Tracker + "6", "frames 500");
        Assert.True(hint.isActive);
        Assert.Contains("State: fast", Overlay());
    }

    /// <summary>
    /// Records the Targeting message that the gaze sends to the tagged object it hits.
    /// </summary>
    class Gazed : MonoBehaviour
    {
        public bool targeted;
        void Targeting() { targeted = true; }
    }

    [Fact]
    public void GazeSendsTargetingToAnObjectTaggedTarget()
    {
        Lungs();
        Transform eye = Find("Cameras/VRCamera/CameraAdaptor/MainCamera").transform;
        GameObject target = new GameObject("Gazed") { tag = "Target" };
        target.AddComponent<BoxCollider>();
        Gazed gazed = target.AddComponent<Gazed>();
        // Three units straight ahead of the eye, with a BoxCollider so the gaze ray can hit it.
        target.transform.position = eye.position + eye.forward * 3;
        Host.Run("frames 1");
        Assert.True(gazed.targeted);
    }

    [Fact]
    public void ADisabledFollowerSnapsToTheTracker()
    {
        Lungs();
        Find("Cameras/VRCamera").GetComponent<CameraFollower>().disabled = true;
        // The move command runs one frame, and with following disabled that frame alone brings the
        // rig onto the tracker.
        Host.Run(Tracker + "0.5");
        Near(Find("Cameras/CameraTracker").transform.position, Find("Cameras/VRCamera").transform.position);
    }

    [Fact]
    public void VocalsTellTheAnimatorTheirDistanceFromTheCamera()
    {
        EngineHost.Reset();
        new GameObject("VRCamera");
        GameObject vocals = new GameObject("Vocals");
        Animator anim = vocals.AddComponent<Animator>();
        GameObject valve = new GameObject("Valve");
        valve.transform.parent = vocals.transform;
        valve.AddComponent<SkinnedMeshRenderer>();
        vocals.AddComponent<VocalsAnimation>();
        vocals.transform.position = new Vector3(0, 0, 5);
        // VRCamera sits at the origin and Vocals at (0,0,5), so after one frame the animator's
        // distance is 5.
        EngineHost.Frame();
        Assert.Equal(5f, anim.GetFloat("distance"), 2);
    }

    /// <summary>
    /// English shows R and L; Spanish shows D and I; Spanish after 200 frames at faster speed shows
    /// P and A for a later location.
    /// </summary>
    [Theory]
    [InlineData(null, 0, "R", "L")]
    [InlineData(Spanish, 0, "D", "I")]
    [InlineData(Spanish, 200, "P", "A")]
    public void MinimapShowsTheLocationsLettersAndItsButtonGrowsAndPauses(string menu, int faster, string left, string right)
    {
        SceneController scene = Lungs(150, menu);
        Host.Run(Nav + "faster", "frames " + faster, Nav + "play", "frames 2");
        Assert.Equal(left, Host.Text("UIHUD/Group/MiniMap/LeftText"));
        Assert.Equal(right, Host.Text("UIHUD/Group/MiniMap/RightText"));
        // Clicking the minimap grows it to 256 wide within two seconds and pauses playback.
        Host.Run("click UIHUD/Group/MiniMap", "frames 120");
        Assert.Equal(256, Find("UIHUD/Group/MiniMap").GetComponent<RectTransform>().sizeDelta.x, 0);
        Assert.True(scene.AnimationIsPaused());
    }

    [Fact]
    public void StereoButtonSwitchesTheViewAndTheAreaShowsTheSelectorMarkedOnceChosen()
    {
        Lungs(300);
        // The stereo button turns on VR mode, puts the reticle on the camera and makes the HUD
        // rotate. In the area the selector shows, and it gains its mark only once a target is
        // clicked.
        Host.Run(Nav + "stereo", Tracker + "3", "frames 10");
        Assert.True(GvrViewer.Instance.VRModeEnabled);
        Assert.NotNull(Find("Cameras/VRCamera/CameraAdaptor/MainCamera/GvrReticlePointer"));
        Assert.True(Find("UIHUD").GetComponent<UICanvas>().autoRotate);
        Assert.NotNull(Find("UIHUD/Group/Selector"));
        Assert.Null(Find("UIHUD/Group/Selector/Mark"));
        Host.Run("click Targets/switch/target-respiratory-lungs-bronchi/Marker/Button");
        Assert.NotNull(Find("UIHUD/Group/Selector/Mark"));
    }

    [Fact]
    public void CameraRigFollowsTheTrackerWithItsMinimapCameras()
    {
        Lungs();
        // After five seconds with the tracker at z 2, the rig is at z 20. The minimap cameras sit
        // 100 away from it along z, x and y.
        Host.Run(Tracker + "2", "frames 300");
        Near(new Vector3(0, 0, 20), Find("Cameras/VRCamera").transform.position);
        Near(new Vector3(0, 0, 120), Find("Cameras/MinimapCamera").transform.position);
        Near(new Vector3(100, 0, 20), Find("Cameras/MinimapLateralCamera").transform.position);
        Near(new Vector3(0, 100, 20), Find("Cameras/MinimapLongitudinalCamera").transform.position);
    }

    [Fact]
    public void ModelAnimationsFollowTheCameraDistance()
    {
        Lungs();
        // With the tracker at z 6 for five seconds, the Door's animator reads distance 10 and the
        // Valve's reads 5.
        Host.Run(Tracker + "6", "frames 300");
        Assert.Equal(10, Find("Meshes/Door").GetComponent<Animator>().GetFloat("distance"), 1);
        Assert.Equal(5, Find("Meshes/Valve").GetComponent<Animator>().GetFloat("distance"), 1);
    }

    [Fact]
    public void FadeInEndStartsThePlayback()
    {
        // At 110 frames the fade-in still holds the pause; 20 frames later it has ended and
        // playback runs.
        SceneController scene = Lungs(110);
        Assert.True(scene.AnimationIsPaused());
        Host.Run("frames 20");
        Assert.True(scene.AnimationIsRunning());
    }

    // Rules

    [Theory]
    [InlineData("click UIHUD/Group/Navigation/pause", false)]
    [InlineData("click UIHUD/Group/Navigation/open", true)]
    [InlineData("click Hotspots/Lungs/Marker/Button", false)]
    public void FacingFrontResumesOnlyAnUnforcedPauseWithNoPopupOpen(string command, bool resumes)
    {
        SceneController scene = Lungs();
        Host.Run(command, Head + "90 0", Head + "0 0");
        Assert.Equal(resumes, scene.AnimationIsRunning());
    }

    [Fact]
    public void LabelOpensAfterHalfASecondInView()
    {
        Lungs();
        Host.Run(Head + "180 0", "frames 2");
        Assert.False(Line("Lungs"));
        // Turning back plus 25 frames is 26 frames, under half a second (30), so the label is
        // still closed; ten more make 36 and it opens.
        Host.Run(Head + "0 0", "frames 25");
        Assert.False(Line("Lungs"));
        Host.Run("frames 10");
        Assert.True(Line("Lungs"));
    }

    [Fact]
    public void LabelPanelSettlesTowardTheViewAxisAtDepth100()
    {
        Lungs(400);
        // After 400 frames the Lungs panel has settled at (10,5,100).
        Near(new Vector3(10, 5, 100), Find("Labels/Lungs/Panel").transform.position);
    }

    [Fact]
    public void HotspotPopupStaysOpenForItsFirstSecondOutOfView()
    {
        SceneController scene = Lungs();
        // The click and the move run one frame each. About 52 frames away, under a second, the
        // popup holds the pause; by about 72 frames it has closed and playback resumes.
        Host.Run("click Hotspots/Lungs/Marker/Button", Tracker + "2", "frames 50");
        Assert.True(scene.AnimationIsPaused());
        Host.Run("frames 20");
        Assert.True(scene.AnimationIsRunning());
    }

    [Fact]
    public void NotificationHidesAfterItsSecondsAndTheCloseAnimation()
    {
        Lungs();
        // The test notification from key i is still there at 291 frames and is gone by 311, once
        // its time and close animation have passed.
        Host.Run("key i", "frames 290");
        Assert.NotNull(Find(Indication));
        Host.Run("frames 20");
        Assert.Null(Find(Indication));
    }

    [Fact]
    public void HintStackShowsTheLatestAndWithoutAutoresumeKeepsThePause()
    {
        SceneController scene = Lungs();
        UIHint hint = Find("UIHUD/Group/Hint").GetComponent<UIHint>();
        hint.SetHint("first", "First", "", "none", 10);
        hint.SetHint(new Hint("second") { Title = "Second", Image = "none", Timeout = 1 });
        // The later of the two hints shows. Its one-second timeout passes within 130 frames and
        // brings the EventSystem back, but without autoresume the pause stays.
        hint.Show();
        Host.Run("frames 2");
        Assert.Equal("Second", Host.Text("UIHUD/Group/Hint/Group/Title"));
        Assert.Null(Find("EventSystem"));
        Host.Run("frames 130");
        Assert.NotNull(Find("EventSystem"));
        Assert.True(scene.AnimationIsPaused());
    }

    [Theory]
    [InlineData("en", 2, "Nose", "https://images.example/nose-en.png")]
    [InlineData("es", 1, "Nariz", "https://images.example/nose-es.png")]
    public void ParsersReadTheLocaleColumnsSkipUntitledRowsAndZeroMissingCells(string locale, int rows, string title, string url)
    {
        Host.Start();
        // One feed serves all three types. Its first row has both locales' titles and URLs and
        // only point2, which lands on z. Its second row has only an English title, so Spanish
        // keeps one row; missing scale reads as 0.
        string feed = "{\"feed\": {\"entry\": [{\"gsx$point2\": {\"$t\": \"4\"}, \"gsx$titleen\": {\"$t\": \"Nose\"}, \"gsx$titlees\": {\"$t\": \"Nariz\"}, "
            + "\"gsx$urlen\": {\"$t\": \"https://images.example/nose-en.png\"}, \"gsx$urles\": {\"$t\": \"https://images.example/nose-es.png\"}}, "
            + "{\"gsx$titleen\": {\"$t\": \"Only English\"}}]}}";
        foreach (string type in new[] { "Label", "Target", "Hotspot" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Remote.GoogleDriveContentController.GetFilePath(type, "t5")));
            // Writes the feed at the path the parsers read for each type of clip t5.
            File.WriteAllText(Remote.GoogleDriveContentController.GetFilePath(type, "t5"), feed);
        }
        GoogleDriveJSONParser.locale = locale;
        Assert.Equal(rows, LabelParser.Parse("t5").Count);
        Assert.Equal(rows, TargetParser.Parse("t5").Count);
        Hotspot hotspot = HotspotParser.Parse("t5")[0];
        Assert.Equal(title, hotspot.GetTitle(locale));
        Assert.Equal(url, hotspot.imageURL);
        Assert.Equal(new Vector3(0, 0, 4), hotspot.position);
        Assert.Equal(0, hotspot.scale);
        // A clip with no file parses to an empty list.
        Assert.Empty(HotspotParser.Parse("no-such-clip"));
    }

    [Theory]
    [InlineData(23.96f, "respiratory-lungs", true)]
    [InlineData(136.04f, "respiratory-lungs", true)]
    [InlineData(136.06f, "respiratory-lungs", false)]
    [InlineData(30f, "respiratory-lungs-bronchi", false)]
    public void LocationIsVisibleWithinItsFramesRoundedToATenthInItsClip(float frame, string clip, bool visible)
    {
        // Visible from frame 24 to 136 in respiratory-lungs. A frame is rounded to a tenth first,
        // so 23.96 gives 24.0 and 136.04 gives 136.0, which count, while 136.06 gives 136.1, which
        // does not; another clip never counts.
        Location location = new Location(24, 136, "front") { clip = "respiratory-lungs" };
        Assert.Equal(visible, location.IsVisible(frame, clip));
    }

    [Theory]
    [InlineData("english", "en")]
    [InlineData("Spanish", "es")]
    [InlineData("French", "es")]
    public void EveryLanguageButEnglishPlaysTheSpanishLocale(string language, string locale)
    {
        // Only "english", in any letter case, gives en; every other name, French included, gives
        // es.
        SceneController.SetLanguage(language);
        Assert.Equal(locale, SceneController.locale);
    }
}
