using System.Collections.Generic;
using System.Globalization;
using Xunit;

public class CatalogTests
{
    private const string Panel = "Canvas/Content/Home/Scroll/Panel/";

    [Fact]
    public void BrowseTheCatalogStepByStepInBothLanguages()
    {
        Host.Start();
        Assert.Equal("Digestive", Host.Text(Panel + "digestive/Title"));
        Assert.Equal("From the mouth to the stomach.", Host.Text(Panel + "digestive/Payload"));
        Assert.Equal("Add", Host.Text(Panel + "digestive/Button/Text"));
        // The button text tells the item's state. Digestive must be bought first and shows Add.
        // Respiratory is active unbought and shows Next.
        Assert.Equal("Next", Host.Text(Panel + "respiratory/Button/Text"));

        // Each click opens one level deeper, and the header takes the title of the last level
        // opened.
        Host.Run("click " + Panel + "respiratory/Button", "click " + Panel + "upper-airways/Button",
            "click " + Panel + "nasal-cavity/Button");
        Assert.Equal("Nasal cavity", Host.Text("Canvas/Header/Title"));
        // Start marks the last level, whose button plays a scene.
        Assert.Equal("Start", Host.Text(Panel + "nose/Button/Text"));

        Host.Run("click Canvas/Menu/Back/Button");
        Assert.Equal("Upper airways", Host.Text("Canvas/Header/Title"));
        Assert.Equal("Start", Host.Text(Panel + "larynx/Button/Text"));
        // Two more Backs reach the home list, and the menu must be closed there.
        Host.Run("click Canvas/Menu/Back/Button", "click Canvas/Menu/Back/Button");
        Assert.Equal("Respiratory", Host.Text(Panel + "respiratory/Title"));
        Assert.False(UIView.menuOpen);

        // The language toggle starts on, for English. Its ButtonDisabled side switches to Spanish,
        // and Back shows the home list again in the new language.
        Host.Run("click Canvas/Menu/Home/Settings", "click Canvas/Content/Settings/Panel/Language/ButtonDisabled",
            "click Canvas/Menu/Back/Button");
        Assert.Equal("Digestivo", Host.Text(Panel + "digestive/Title"));
        Assert.Equal("Añadir", Host.Text(Panel + "digestive/Button/Text"));
        Host.Run("click " + Panel + "respiratory/Button");
        Assert.Equal("Respiratorio", Host.Text("Canvas/Header/Title"));
        Assert.Equal("Vías respiratorias altas", Host.Text(Panel + "upper-airways/Title"));
        Assert.Equal("Siguiente", Host.Text(Panel + "upper-airways/Button/Text"));
    }

    /// <summary>
    /// Respiratory is active with nothing bought, and the bundle also unlocks circulatory.
    /// </summary>
    [Theory]
    [InlineData(null, "digestive", false)]
    [InlineData(null, "respiratory", true)]
    [InlineData("digestive", "digestive", true)]
    [InlineData("bundle", "circulatory", true)]
    public void ProductContentIsInactiveUntilBought(string bought, string item, bool active)
    {
        Host.Start();
        // Purchase(true) completes the purchase. The player tests pass false to leave a product
        // unbought.
        if (bought != null) ContentManager.GetProduct(bought).Purchase(true);
        Assert.Equal(active, ContentManager.FindItem(item).IsActive());
    }

    [Fact]
    public void PricesReadTheSameUnderADecimalCommaCulture()
    {
        // CurrentCulture is per thread, so it is restored in finally and later tests on the same
        // thread keep their culture.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Host.Start();
            // de-DE uses a comma as the decimal separator, and the price must still come out as
            // 1.99.
            Assert.Equal(1.99f, ContentManager.GetProduct("digestive").GetPrice());
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void CatalogStatusStaysInForceAfterPurchase()
    {
        SystemItem system = new SystemItem("off");
        // The catalog switched this system off before its product was bought, and the purchase
        // must not switch it back on.
        system.SetStatus(false);
        ProductItem product = new ProductItem("off");
        product.AddContentItem(system);
        product.Purchase(true);
        Assert.False(system.IsActive());
    }

    /// <summary>
    /// A scene needs a bought product that holds it. So respiratory-nose stays unavailable with
    /// only digestive bought, even though the respiratory item is active unbought.
    /// </summary>
    [Theory]
    [InlineData(null, "digestive-stomach", false)]
    [InlineData("digestive", "digestive-teeth", true)]
    [InlineData("bundle", "circulatory-heart", true)]
    [InlineData("digestive", "respiratory-nose", false)]
    public void SceneIsAvailableOnlyThroughABoughtProduct(string bought, string scene, bool available)
    {
        Host.Start();
        if (bought != null) ContentManager.GetProduct(bought).Purchase(true);
        Assert.Equal(available, ContentManager.IsSceneAvailable(ContentManager.GetScene(scene)));
    }

    /// <summary>
    /// The path joins the titles set so far with '-', and a null subsystem is left out.
    /// Reset("tracts") drops the tract and itinerary but keeps system and subsystem.
    /// </summary>
    [Theory]
    [InlineData("respiratory", "upper-airways", "nasal-cavity", "nose", null, "Respiratory-Upper airways-Nasal cavity-Nose")]
    [InlineData("digestive", null, "stomach", null, null, "Digestive-Stomach")]
    [InlineData("respiratory", "upper-airways", "nasal-cavity", "nose", "tracts", "Respiratory-Upper airways")]
    public void FullPathNamesTheSelection(string system, string subsystem, string tract, string itinerary, string reset, string path)
    {
        Host.Start();
        ContentManager.SetSystem(system);
        if (subsystem != null) ContentManager.SetSubsystem(subsystem);
        ContentManager.SetTract(tract);
        if (itinerary != null) ContentManager.SetItinerary(itinerary);
        if (reset != null) ContentManager.Reset(reset);
        Assert.Equal(path, ContentManager.GetFullPath());
    }

    /// <summary>
    /// A key with no entry returns the key itself.
    /// </summary>
    [Theory]
    [InlineData("Spanish", "add", "Añadir")]
    [InlineData("English", "noSuchKey", "noSuchKey")]
    public void LanguageValueFallsBackToTheKey(string language, string key, string value)
    {
        Host.Start();
        LanguageManager.SetLanguage(language);
        Assert.Equal(value, LanguageManager.GetValue(key));
    }

    [Theory]
    [InlineData("English", "digestive-teeth", "fullscreen", "Controls", 6)]
    [InlineData("Spanish", "circulatory-heart", "stereo", "Controles", 8)]
    public void HintsFollowSceneLanguageAndMode(string language, string scene, string mode, string title, int timeout)
    {
        Host.Start();
        HintManager.SetLanguage(language);
        HintManager.SetMode(mode);
        // A first lookup for another scene makes sure the second one follows the new scene id, not
        // a list kept from before.
        HintManager.SetSceneId("respiratory-lungs");
        HintManager.GetHints();
        HintManager.SetSceneId(scene);
        List<Hint> hints = HintManager.GetHints();
        Assert.Equal(new[] { "navigation", "minimap" }, hints.ConvertAll(h => h.Id));
        Assert.Equal(title, hints[0].Title);
        // The first hint's timeout follows the mode (6 in fullscreen, 8 in stereo), and its title
        // follows the language.
        Assert.Equal(timeout, hints[0].Timeout);
        Assert.True(hints[0].Autoresume);
        Assert.False(hints[1].Autoresume);
    }

    [Fact]
    public void EveryCatalogSceneHasHintsInEachLanguageAndMode()
    {
        Host.Start();
        foreach (string language in new[] { "English", "Spanish" })
            foreach (string mode in new[] { "fullscreen", "stereo" })
                foreach (ContentItem scene in ContentManager.GetScenes())
                {
                    HintManager.SetLanguage(language);
                    HintManager.SetMode(mode);
                    HintManager.SetSceneId(scene.GetId());
                    // The message names the language, mode and scene that had no hints.
                    Assert.True(HintManager.GetHints().Count > 0, language + " " + mode + " " + scene.GetId());
                }
    }
}
