using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    const string Panel = "Canvas/Content/Home/Scroll/Panel/";
    const string Settings = "Canvas/Content/Settings/Panel/";
    /// <summary>
    /// A ';'-joined command list that callers split before Host.Run. It opens respiratory and upper
    /// airways, then clicks Start on larynx.
    /// </summary>
    const string Larynx = "click " + Panel + "respiratory/Button;click " + Panel + "upper-airways/Button;click " + Panel + "larynx/Button";

    /// <summary>
    /// Host.Start gives back the data directory. Passing it in again restarts the app over the same
    /// saved files.
    /// </summary>
    static string Launch(string dir = null)
    {
        return Host.Start(dir);
    }

    static bool Shown(string path)
    {
        return GameObject.Find(path) != null;
    }

    static string SceneId()
    {
        SceneController scene = UnityEngine.Object.FindObjectOfType<SceneController>();
        return scene == null ? null : scene.sceneId;
    }

    static string Output(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { Host.Run(commands); } finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>
    /// The settings file name is fixed. Save can write any object there, so a test can check what a
    /// launch does with it.
    /// </summary>
    static PlayerSettings Saved(string dir)
    {
        using (FileStream file = File.OpenRead(dir + "/playerData-2.0.1.dat"))
            return (PlayerSettings)new BinaryFormatter().Deserialize(file);
    }

    static void Save(string dir, object data)
    {
        using (FileStream file = File.Create(dir + "/playerData-2.0.1.dat"))
            new BinaryFormatter().Serialize(file, data);
    }

    [Fact]
    public void AStartAsksForTheTutorialAndSkipPlaysTheScene()
    {
        Launch();
        Host.Run(Larynx.Split(';'));
        Assert.Equal("Would you like a short tutorial before the scene?", Host.Text("ModalCanvas/Panel/Payload"));
        Assert.Equal("Skip", Host.Text("ModalCanvas/Panel/ButtonSecondary/Text"));
        // The secondary button skips the tutorial. The scene loads over the next frames, so
        // SceneId is read after two.
        Host.Run("click ModalCanvas/Panel/ButtonSecondary", "frames 2");
        Assert.Equal("respiratory-larynx", SceneId());
    }

    /// <summary>
    /// The prompt's primary button plays the tutorial scene, whatever scene was chosen. With the
    /// Help setting off, Start plays the chosen scene with no prompt.
    /// </summary>
    [Theory]
    [InlineData(Larynx + ";click ModalCanvas/Panel/ButtonPrimary", "digestive-tutorial")]
    [InlineData("click Canvas/Menu/Home/Help;click Canvas/Content/Help/Panel/Button", "digestive-tutorial")]
    [InlineData("click Canvas/Menu/Home/Settings;click " + Settings + "Help/ButtonDisabled;click Canvas/Menu/Back/Button;" + Larynx, "respiratory-larynx")]
    public void ScenesStartFromTheMenu(string commands, string scene)
    {
        Launch();
        Host.Run(commands.Split(';'));
        Host.Run("frames 2");
        Assert.Equal(scene, SceneId());
    }

    [Fact]
    public void SettingsComeBackAfterARestart()
    {
        string dir = Launch();
        Host.Run("click Canvas/Menu/Home/Settings");
        Assert.Equal("Sync data", Host.Text(Settings + "Data/Button/Text"));
        // Language, Help and Screen are switched, and the pause comes before the restart below so
        // they are saved.
        Host.Run("click " + Settings + "Language/ButtonDisabled", "click " + Settings + "Help/ButtonDisabled", "click " + Settings + "Screen/ButtonEnabled", "pause");
        Assert.Equal("Idioma", Host.Text(Settings + "Language/Label"));
        Launch(dir);
        Assert.Equal("Respiratorio", Host.Text(Panel + "respiratory/Title"));
        Host.Run("click Canvas/Menu/Home/Settings");
        Assert.False(GameObject.Find(Settings + "Language").GetComponent<UIToggle>().active);
        Assert.False(GameObject.Find(Settings + "Help").GetComponent<UIToggle>().active);
        Assert.True(GameObject.Find(Settings + "Screen").GetComponent<UIToggle>().active);
        Host.Run("pause");
        // A launch from a saved file adds one session (3 becomes 4 in the test below), so the
        // first launch here left 0.
        Assert.Equal(1, Saved(dir).sessionCount);
    }

    [Theory]
    [InlineData("Info", "Canvas/Content/About/Panel/Version", "v1.0.0 (100)")]
    [InlineData("Help", "Canvas/Content/Help/Panel/Button/Text", "Tutorial")]
    public void AboutAndHelpShowTheirTexts(string button, string path, string text)
    {
        Launch();
        Host.Run("click Canvas/Menu/Home/" + button);
        Assert.Equal(text, Host.Text(path));
    }

    [Fact]
    public void TheStoreListsTheProductsAndAPurchaseIsDeclined()
    {
        Launch();
        ContentManager.GetProduct("circulatory").Purchase(true);
        Host.Run("click Canvas/Menu/Home/Store");
        string store = "Canvas/Content/Store/Scroll/Panel/";
        Func<string, Color> colour = id => GameObject.Find(store + id + "/Button").GetComponent<Image>().color;
        Assert.NotEqual(colour("digestive"), colour("bundle"));
        // A product already bought has a grey button, and clicking it opens no dialog.
        Assert.Equal(Color.grey, colour("circulatory"));
        Host.Run("click " + store + "circulatory/Button");
        Assert.False(Shown("ModalCanvas/Panel"));
        Host.Run("click Canvas/Menu/Back/Button", "click " + Panel + "digestive/Button");
        Assert.Equal("Digestive system", Host.Text("ModalCanvas/Panel/Title"));
        // The checkout is logged and then declined in the host. The product stays unbought, and
        // the item still shows Add.
        string log = Output("click ModalCanvas/Panel/ButtonPrimary", "frames 2");
        Assert.Contains("Event Store / Checkout / Digestive system", log);
        Assert.Contains("Purchase declined: digestive", log);
        Assert.False(ContentManager.GetProduct("digestive").IsPurchased());
        Assert.Equal("Add", Host.Text(Panel + "digestive/Button/Text"));
    }

    /// <summary>
    /// Adding a tract selects the product of its system. Adding the bundle selects the full pack.
    /// </summary>
    [Theory]
    [InlineData("stomach", "Digestive system")]
    [InlineData("bundle", "Full pack")]
    public void AddSelectsTheItemsProduct(string id, string title)
    {
        Launch();
        Host.Run("click Canvas/Menu/Home/Store"); // OnButtonClick needs a selected object
        UIController.Instance.OnButtonClick("tracts", "Content", "add", id);
        Assert.Equal(title, Host.Text("ModalCanvas/Panel/Title"));
    }

    [Theory]
    [InlineData("ModalCanvas/Panel/ButtonPrimary", "OpenURL market://details?id=com.example.app")]
    [InlineData("ModalCanvas/Panel/ButtonSecondary", "show_review = Canceled")]
    public void TheSixthPlayAsksForAReview(string button, string logged)
    {
        Launch();
        Host.Run((Larynx + ";click ModalCanvas/Panel/ButtonSecondary").Split(';'));
        // The dialog must stay hidden before each of the six plays, and after the sixth exit it
        // asks for a review. The first play starts from the tutorial prompt and later ones from
        // the larynx button. 250 frames cover the fade back to the menu.
        for (int play = 1; play <= 6; play++)
        {
            Assert.False(Shown("ModalCanvas/Panel"));
            if (play > 1) Host.Run("click " + Panel + "larynx/Button");
            Host.Run("frames 2", "click UIHUD/Group/Navigation/exit", "frames 250");
        }
        Assert.Equal("Do you like it?", Host.Text("ModalCanvas/Panel/Title"));
        Assert.Contains(logged, Output("click " + button, "pause"));
    }

    /// <summary>
    /// A canceled review is re-armed to Pending when reviewCount is 5 and stays Canceled at 6.
    /// </summary>
    [Theory]
    [InlineData(5, PlayerSettings.DisplayStatus.Pending)]
    [InlineData(6, PlayerSettings.DisplayStatus.Canceled)]
    public void TheSettingsFileIsReadBackAndTheReviewReArmedUpToFiveReturns(int reviewCount, PlayerSettings.DisplayStatus status)
    {
        string dir = Directory.CreateTempSubdirectory("persistent").FullName;
        // The saved session count of 3 becomes 4 on launch. Play count, language and played
        // systems come back unchanged.
        Save(dir, new PlayerSettings { language = "Spanish", showTutorial = false, sessionCount = 3, playCount = 9, reviewCount = reviewCount, showReview = PlayerSettings.DisplayStatus.Canceled, playedSystems = new List<string> { "Respiratory" } });
        Launch(dir);
        Assert.Equal("Respiratorio", Host.Text(Panel + "respiratory/Title"));
        Host.Run("pause");
        PlayerSettings saved = Saved(dir);
        Assert.Equal(new object[] { 4, 9, status, "Respiratory" }, new object[] { saved.sessionCount, saved.playCount, saved.showReview, saved.playedSystems[0] });
    }

    [Fact]
    public void ASettingsFileWithAForeignTypeIsRefusedAndTheLaunchGoesOnWithTheDefaults()
    {
        string dir = Directory.CreateTempSubdirectory("persistent").FullName;
        // A file holding another type is refused, and the launch keeps the defaults, with English
        // on.
        Save(dir, new List<DateTime> { DateTime.Now });
        Launch(dir);
        Host.Run("click Canvas/Menu/Home/Settings");
        Assert.Equal("Sync data", Host.Text(Settings + "Data/Button/Text"));
        Assert.True(GameObject.Find(Settings + "Language").GetComponent<UIToggle>().active);
    }

    /// <summary>
    /// The diagonal in inches is sqrt(width² + height²) / dpi. 2560 / 264 = 9.7 and 448 / 64 = 7.0
    /// count as tablets, so seven inches itself counts. 447 / 64 = 6.98 and 2203 / 441 = 5.0 do
    /// not.
    /// </summary>
    [Theory]
    [InlineData(2048, 1536, 264, true)]
    [InlineData(448, 0, 64, true)]
    [InlineData(447, 0, 64, false)]
    [InlineData(1920, 1080, 441, false)]
    public void ADiagonalOfSevenInchesIsATablet(int width, int height, float dpi, bool tablet)
    {
        Screen.width = width;
        Screen.height = height;
        Screen.dpi = dpi;
        Assert.Equal(tablet, DeviceHelper.IsTablet());
    }

    [Theory]
    [InlineData(1920, 1080, 441, true)]
    [InlineData(2048, 1536, 264, false)]
    public void StereoOnATabletIsRefused(int width, int height, float dpi, bool stereo)
    {
        Launch();
        Screen.width = width;
        Screen.height = height;
        Screen.dpi = dpi;
        Host.Run("click Canvas/Menu/Home/Settings", "click " + Settings + "Screen/ButtonEnabled");
        // On a tablet a dialog refuses stereo, and after the secondary button the toggle stays
        // off.
        Assert.Equal(!stereo, Shown("ModalCanvas/Panel"));
        if (!stereo) Host.Run("click ModalCanvas/Panel/ButtonSecondary");
        Host.Run("click Canvas/Menu/Back/Button", "click Canvas/Menu/Home/Settings");
        Assert.Equal(stereo, GameObject.Find(Settings + "Screen").GetComponent<UIToggle>().active);
    }

    [Fact]
    public void AToggleShowsTheStateOfTheClickedButton()
    {
        Launch();
        Host.Run("click Canvas/Menu/Home/Settings", "click " + Settings + "Help/ButtonDisabled");
        UIToggle toggle = GameObject.Find(Settings + "Help").GetComponent<UIToggle>();
        // This colour marks the side of a toggle that was last clicked.
        Color on = new Color32(228, 120, 37, 255);
        Assert.Equal(on, toggle.buttonDisabled.GetComponent<Image>().color);
        Assert.NotEqual(on, toggle.buttonEnabled.GetComponent<Image>().color);
        Host.Run("click " + Settings + "Help/ButtonEnabled");
        Assert.True(toggle.active);
        Assert.Equal(on, toggle.buttonEnabled.GetComponent<Image>().color);
    }

    [Theory]
    [InlineData("ButtonPrimary", "primary")]
    [InlineData("ButtonSecondary", "secondary")]
    public void ADialogButtonClosesTheDialogAndRunsItsAction(string button, string ran)
    {
        Launch();
        string log = "";
        // The two callbacks are the primary and secondary actions, and each button runs only its
        // own.
        UIModalController.Instance.DisplayInfoPanel("T", "P", () => log += "primary", () => log += "secondary", true, false);
        Host.Run("click ModalCanvas/Panel/" + button);
        Assert.Equal(ran, log);
        Assert.False(Shown("ModalCanvas/Panel"));
    }

    [Fact]
    public void ABlockingDialogHasNoButtonsAndTheInputDialogHandsOnTheText()
    {
        Launch();
        UIModalController modal = UIModalController.Instance;
        modal.DisplayBlockingPanel("T", "P");
        // A blocking dialog has no buttons, so only CancelModal closes it.
        Assert.False(Shown("ModalCanvas/Panel/ButtonPrimary") || Shown("ModalCanvas/Panel/ButtonSecondary"));
        modal.CancelModal();
        Assert.False(Shown("ModalCanvas/Panel"));
        string typed = null;
        modal.DisplayInputPanel("T", "P", text => typed = text);
        // The input dialog hands the typed text to its callback when the primary button is
        // clicked.
        Host.Run("type ModalCanvas/Panel/Input A code", "click ModalCanvas/Panel/ButtonPrimary");
        Assert.Equal("A code", typed);
    }
}
