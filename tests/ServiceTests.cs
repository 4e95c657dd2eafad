/*
 * End-to-end tests that launch the app through Host and EngineHost against local HTTP servers.
 * Serve starts the server assembly's Program, reached through the server extern alias, on a free
 * loopback port with a data folder. Fake starts an HttpListener that answers each request path
 * with a given function. Each test drives the scene by object path with Host.Run, advances frames
 * with Until, and asserts on cached files, PlayerPrefs, UI text and captured console output. Both
 * helpers record their listener in listeners, which Dispose closes.
 */
extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Remote;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// xUnit creates a new instance for each test and calls Dispose after it, so listeners only holds
/// the servers opened by the current test.
/// </summary>
public class ServiceTests : IDisposable
{
    const string Panel = "Canvas/Content/Home/Scroll/Panel/";
    const string Settings = "Canvas/Content/Settings/Panel/";
    /// <summary>
    /// Loopback URL for launches that must find no content server; the offline test expects a
    /// connection error from each sync when pointed here.
    /// </summary>
    const string Offline = "http://127.0.0.1:9";
    readonly List<HttpListener> listeners = new List<HttpListener>();

    /// <summary>
    /// Binding to port 0 lets the operating system pick an unused loopback port, which is read back
    /// from the endpoint before the probe is released for the real server to take.
    /// </summary>
    static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>The stand-in server on a free port, serving its own data or the given folder.</summary>
    string Serve(string folder = null)
    {
        int port = FreePort();
        // Without a folder the server reads the data directory copied next to the test binaries;
        // AControlRowIsSkipped passes its own temporary copy instead.
        listeners.Add(server::Program.Start(port, folder ?? Path.Combine(AppContext.BaseDirectory, "data")));
        return "http://127.0.0.1:" + port;
    }

    /// <summary>A server that answers each path with answer(path), or never when that is null.</summary>
    string Fake(Func<string, string> answer)
    {
        int port = FreePort();
        HttpListener fake = new HttpListener();
        listeners.Add(fake);
        fake.Prefixes.Add("http://127.0.0.1:" + port + "/");
        fake.Start();
        // The background thread serves requests one at a time for the life of the listener;
        // IsBackground keeps it from holding the test process open.
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = fake.GetContext();
                    string body = answer(context.Request.Url.AbsolutePath);
                    // A null answer skips the write and the Close, so that request is never
                    // completed and the client waits until its own timeout, as the never-ending
                    // download test needs.
                    if (body == null) continue;
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        return "http://127.0.0.1:" + port;
    }

    public void Dispose()
    {
        foreach (HttpListener listener in listeners) listener.Close();
    }

    /// <summary>Single frames, with the real time the loopback server needs to answer, until done.</summary>
    static void Until(Func<bool> done)
    {
        // At most 500 rounds of one frame plus 10 ms sleep, roughly five seconds of wall time, so
        // loopback requests can finish between frames.
        for (int i = 0; i < 500 && !done(); i++)
        {
            EngineHost.Frame();
            Thread.Sleep(10);
        }
        // Re-checks after the loop so a condition never met within the 500 rounds fails the test
        // rather than returning silently.
        Assert.True(done());
    }

    static bool Shown(string path)
    {
        return GameObject.Find(path) != null;
    }

    /// <summary>Launches, then waits for the content server's files and the closed dialog.</summary>
    static string Synced(string server)
    {
        // A null first argument lets Host.Start pick the persistent folder, whose path comes back
        // so tests can inspect the cache.
        string dir = Host.Start(null, server);
        // language.json on disk shows the content sync wrote its files, and the closed modal shows
        // its blocking dialog is gone.
        Until(() => File.Exists(dir + "/UI/language.json") && !Shown("ModalCanvas/Panel"));
        return dir;
    }

    static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // The finally restores the real console even when the action throws, so later tests and
        // xUnit output are not swallowed.
        try { action(); } finally { Console.SetOut(console); }
        return output.ToString();
    }

    static void Redeem(string code)
    {
        // Opens Settings, the promo code dialog, types the code and confirms; the wait then holds
        // until the result dialog is up.
        Host.Run("click Canvas/Menu/Home/Settings", "click " + Settings + "Code/Button", "type ModalCanvas/Panel/Input " + code, "click ModalCanvas/Panel/ButtonPrimary");
        Until(() => Shown("ModalCanvas/Panel"));
    }

    [Fact]
    public void ALaunchDownloadsTheNewerContentAndTheNextLaunchShowsIt()
    {
        string url = Serve();
        string dir = Synced(url);
        Assert.True(File.Exists(dir + "/UI/content.json") && File.Exists(dir + "/Locations/respiratory-nose.csv"));
        Assert.Equal("Airways and lungs", Host.Text(Panel + "respiratory/Title"));
        // Restarting on the same folder checks the downloaded title survives a launch, not only
        // the one that fetched it.
        Host.Start(dir, url);
        Assert.Equal("Airways and lungs", Host.Text(Panel + "respiratory/Title"));
        Host.Run("click Canvas/Menu/Home/Info");
        Assert.Equal("v1.0.0 (101)", Host.Text("Canvas/Content/About/Panel/Version"));
        Assert.Contains("does not replace a doctor", Host.Text("Canvas/Content/About/Panel/Payload"));
    }

    [Fact]
    public void SyncDataInSettingsAsksThenDownloadsBehindABlockingDialog()
    {
        string dir = Host.Start();
        // Set after launch, so the server URL is only read when the sync button starts the
        // download.
        Environment.SetEnvironmentVariable("WWW_SERVER", Serve());
        Host.Run("click Canvas/Menu/Home/Settings", "click " + Settings + "Data/Button");
        Assert.Equal("Sync data", Host.Text("ModalCanvas/Panel/Title"));
        Host.Run("click ModalCanvas/Panel/ButtonPrimary");
        Until(() => Shown("ModalCanvas/Panel"));
        Assert.Equal("Please wait", Host.Text("ModalCanvas/Panel/Title"));
        Assert.False(Shown("ModalCanvas/Panel/ButtonPrimary"));
        Until(() => !Shown("ModalCanvas/Panel"));
        // Version 2 is the language entry's version in the server data, so the cached file was
        // replaced, not left at the bundled one.
        Assert.Equal(2, RemoteContentController.GetFileVersion("UI", "language"));
        Assert.True(File.Exists(dir + "/UI/language.json"));
    }

    [Fact]
    public void TheSheetsAreDownloadedToTheDriveFolderAndTheSceneUsesThem()
    {
        string dir = Synced(Serve());
        Until(() => File.Exists(dir + "/Drive/Label/respiratory-nose.json"));
        Assert.Contains("Label:respiratory-nose", File.ReadAllText(dir + "/google-drive-control.json"));
        // Walks the home hierarchy down to the nose scene and accepts with the secondary button;
        // five frames let the scene build its labels from the downloaded sheet.
        Host.Run("click " + Panel + "respiratory/Button", "click " + Panel + "upper-airways/Button", "click " + Panel + "nasal-cavity/Button", "click " + Panel + "nose/Button", "click ModalCanvas/Panel/ButtonSecondary", "frames 5");
        Assert.True(Shown("Labels/Septum"));
    }

    [Fact]
    public void ANewAppVersionPurgesBothCaches()
    {
        string dir = Synced(Serve());
        Until(() => File.Exists(dir + "/Drive/Label/respiratory-nose.json"));
        // Stored control versions older than the app's make the next launch purge both the content
        // and sheet caches.
        PlayerPrefs.SetString("ControlVersion", "0.9.0");
        PlayerPrefs.SetString("DriveControlVersion", "0.9.0");
        // Launching offline means the purge is not refilled, so the title falls back to the
        // bundled "Respiratory" instead of the downloaded "Airways and lungs".
        Host.Start(dir, Offline);
        Assert.False(Directory.Exists(dir + "/UI"));
        Assert.False(Directory.Exists(dir + "/Drive/Label"));
        Assert.Equal("Respiratory", Host.Text(Panel + "respiratory/Title"));
    }

    [Theory]
    [InlineData("respiratory-larynx", "Label", "", "update")]
    [InlineData("respiratory-larynx", "Label", "9.0", "update")]
    [InlineData("respiratory-larynx", "Label", "1.0", "hold")]
    [InlineData("../../escape", "Label", "1.0", "update")]
    [InlineData("escape", "..", "1.0", "update")]
    public void AControlRowIsSkipped(string name, string type, string version, string status)
    {
        string data = Directory.CreateTempSubdirectory("data").FullName;
        Directory.CreateDirectory(data + "/content");
        Directory.CreateDirectory(data + "/feeds");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "data/feeds/label-respiratory-nose.json"), data + "/feeds/label-respiratory-nose.json");
        // Builds one spreadsheet-feed entry with name, id, version, type and status cells; every
        // row reuses the id of the one feed file copied in.
        Func<string, string, string, string, string> row = (n, t, v, s) => "{\"gsx$name\":{\"$t\":\"" + n + "\"},\"gsx$id\":{\"$t\":\"label-respiratory-nose\"},\"gsx$version\":{\"$t\":\"" + v + "\"},\"gsx$type\":{\"$t\":\"" + t + "\"},\"gsx$status\":{\"$t\":\"" + s + "\"}}";
        // The control feed holds the row under test followed by a valid respiratory-nose row whose
        // status "Update" is capitalized, so waiting for that row's file proves the sync got past
        // the first row.
        File.WriteAllText(data + "/feeds/" + GoogleDriveContentController.controlFileId + ".json", "{\"feed\":{\"entry\":[" + row(name, type, version, status) + "," + row("respiratory-nose", "Label", "1.0", "Update") + "]}}");
        string dir = Host.Start(null, Serve(data));
        Until(() => File.Exists(dir + "/Drive/Label/respiratory-nose.json"));
        // Every JSON file under the folder must be exactly these four; ordinal order puts "Drive/"
        // and "PlayerPrefs" before the lowercase names, and no file from the tested row may
        // appear.
        Assert.Equal(new[] { "Drive/Label/respiratory-nose.json", "PlayerPrefs.json", "control.json", "google-drive-control.json" },
            Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(dir, f)).OrderBy(f => f, StringComparer.Ordinal));
    }

    [Fact]
    public void ATypedCodeIsRefusedWithTheWrongCodeMessage()
    {
        Synced(Serve());
        Host.Run("click Canvas/Menu/Home/Settings", "click " + Settings + "Code/Button");
        Assert.Equal("Enter your promo code", Host.Text("ModalCanvas/Panel/Title"));
        Redeem("ABC123");
        Assert.Equal("This code is not valid.", Host.Text("ModalCanvas/Panel/Payload"));
        // The refused code must leave nothing stored, since the app wrote no code before.
        Assert.Equal("", PlayerPrefs.GetString("demoCode"));
    }

    [Fact]
    public void AStoredCodeIsValidatedAtLaunchAndClearedWhenRefused()
    {
        string url = Serve();
        string dir = Synced(url);
        // Stored between launches so the next start validates it against the server, which refuses
        // it.
        PlayerPrefs.SetString("demoCode", "ABC123");
        Host.Start(dir, url);
        Until(() => Shown("ModalCanvas/Panel"));
        Assert.Equal("Promo code check", Host.Text("ModalCanvas/Panel/Title"));
        Assert.Equal("This code is not valid.", Host.Text("ModalCanvas/Panel/Payload"));
        Assert.Equal("", PlayerPrefs.GetString("demoCode"));
        Assert.False(DemoManager.Instance.demoIsAvailable);
    }

    [Theory]
    [InlineData("{\"status\":\"OK\",\"codeStatus\":\"OK\"}", "", "NEW")]
    [InlineData("{\"status\":\"OK\",\"codeStatus\":\"ERROR\",\"errorCode\":\"ERROR_PROMOCODE_USED\"}", "This code has already been used.", "OLD")]
    [InlineData("{\"status\":\"OK\",\"codeStatus\":\"ERROR\",\"errorCode\":\"ERROR_PROMOCODE_CONSUMED\"}", "This code has expired.", "")]
    [InlineData("{\"status\":\"ERROR\",\"codeStatus\":\"OK\"}", "", "OLD")]
    public void ThePromoServersAnswerDecides(string answer, string message, string stored)
    {
        // Only the activation path gets the case's answer; every other request gets an empty
        // object, so the syncs end without content.
        Host.Start(null, Fake(path => path == "/api/promoCode/activate" ? answer : "{}"));
        PlayerPrefs.SetString("demoCode", "OLD");
        Redeem("NEW");
        // An empty expected message makes Contains pass for any text, so the OK cases only check
        // what is stored.
        Assert.Contains(message, Host.Text("ModalCanvas/Panel/Payload"));
        // Worked cases: OK/OK stores NEW; a used code keeps OLD; an expired code clears it; a
        // top-level ERROR status keeps OLD.
        Assert.Equal(stored, PlayerPrefs.GetString("demoCode"));
    }

    [Fact]
    public void WithoutAServerBothSyncsEndAndTheCodeGetsTheServerError()
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Redirected by hand rather than through Output because Until must run frames while the
        // log is captured.
        Console.SetOut(log);
        try
        {
            Host.Start(null, Offline);
            // Splitting on the message yields three parts once it appears twice, one connection
            // error each for the content sync and the sheet sync.
            Until(() => log.ToString().Split("Error connecting server").Length == 3);
        }
        finally { Console.SetOut(console); }
        Assert.False(Shown("ModalCanvas/Panel"));
        Redeem("ABC123");
        Assert.Equal("The server could not be reached. Try again later.", Host.Text("ModalCanvas/Panel/Payload"));
    }

    [Fact]
    public void ADownloadThatNeverEndsClosesTheDialogAtTheTimeout()
    {
        string list = "{\"status\":\"OK\",\"data\":{\"UI\":[{\"id\":\"language\",\"version\":2,\"type\":\"JSON\",\"url\":\"/content/UI/language.json\"}]}}";
        // The list names one file, but its URL gets no answer, so the download hangs until the
        // app's timeout.
        Host.Start(null, Fake(path => path == "/api/contentManager/update" ? list : null));
        Until(() => Shown("ModalCanvas/Panel"));
        // Six hundred frames run past the timeout, which logs "Server timeout", closes the dialog
        // and leaves the language file unavailable.
        string log = Output(() => Host.Run("frames 600"));
        Assert.Contains("Server timeout", log);
        Assert.False(Shown("ModalCanvas/Panel"));
        Assert.False(RemoteContentController.IsAvailable("UI", "language"));
    }

    [Fact]
    public void AnImageWithoutALocalPathIsShownButNotCached()
    {
        string dir = Host.Start();
        GameObject go = new GameObject("Remote");
        UnityEngine.UI.Image image = go.AddComponent<UnityEngine.UI.Image>();
        RemoteImage remote = go.AddComponent<RemoteImage>();
        // Empty default and local names mean there is no cache path; the assertion below checks
        // that no bare ".png" file is written.
        remote.imageDefault = remote.imageLocal = "";
        remote.imageURL = "https://images.example/photo.png";
        // The fake answers every path with the same body.
        Environment.SetEnvironmentVariable("WWW_SERVER", Fake(path => "image"));
        Until(() => image.sprite != null);
        Assert.False(File.Exists(dir + "/.png"));
    }

    [Fact]
    public void AnApprovedPurchaseUnlocksTheBundlesProducts()
    {
        Host.Start();
        Host.Run("click Canvas/Menu/Home/Store", "click Canvas/Content/Store/Scroll/Panel/bundle/Button");
        // Approves only the next purchase, so the bundle is bought while later purchases in other
        // tests are declined.
        StandardPurchasingModule.ApproveNextPurchase();
        string log = Output(() => Host.Run("click ModalCanvas/Panel/ButtonPrimary"));
        Assert.Contains("Purchase OK: bundle", log);
        Assert.Contains("[Firebase] LogEvent ecommerce_purchase", log);
        Assert.Equal("Thank you! The content is now unlocked.", Host.Text("ModalCanvas/Panel/Payload"));
        // Buying the bundle must mark both contained products purchased.
        Assert.True(ContentManager.GetProduct("digestive").IsPurchased() && ContentManager.GetProduct("circulatory").IsPurchased());
    }

    [Fact]
    public void RestoreOnAndroidOnlyLogs()
    {
        Host.Start();
        Host.Run("click Canvas/Menu/Home/Store", "click Canvas/Callout/ButtonRestore");
        string log = Output(() => Host.Run("click ModalCanvas/Panel/ButtonPrimary"));
        Assert.Contains("Event Store / Restore / Android", log);
        // On Android the restore button logs its event and closes the dialog without asking the
        // store to restore transactions.
        Assert.DoesNotContain("RestoreTransactions", log);
        Assert.False(Shown("ModalCanvas/Panel"));
    }

    [Theory]
    [InlineData("storeData-2.0.2.dat")]
    [InlineData("playerData-2.0.1.dat")]
    public void ACorruptFileIsReplacedAtQuitSoTheNextLaunchWorks(string file)
    {
        string dir = Directory.CreateTempSubdirectory("persistent").FullName;
        // The save file holds plain text that cannot be read as data, so the first launch starts
        // with an unreadable store or player file.
        File.WriteAllText(dir + "/" + file, "corrupt");
        Host.Start(dir);
        // The quit broadcast makes the app write its files, replacing the corrupt one before the
        // second launch.
        EngineHost.Broadcast("OnApplicationQuit");
        Host.Start(dir);
        Host.Run("click Canvas/Menu/Home/Store", "click Canvas/Content/Store/Scroll/Panel/digestive/Button");
        // No purchase is approved, so a decline message shows the store loaded and handled the
        // attempt after the restart.
        Assert.Contains("Purchase declined: digestive", Output(() => Host.Run("click ModalCanvas/Panel/ButtonPrimary")));
    }

    [Fact]
    public void AnalyticsAndPushGetTheScreensStoreStepsAndTags()
    {
        string log = Output(() =>
        {
            Host.Start();
            // "pause" is sent after the checkout step; the log must show the home screen, the
            // add-to-cart event and the checkout start.
            Host.Run("click Canvas/Menu/Home/Store", "click Canvas/Content/Store/Scroll/Panel/digestive/Button", "click ModalCanvas/Panel/ButtonPrimary", "pause");
        });
        Assert.Contains("[GoogleAnalytics] Screen Home", log);
        Assert.Contains("[Firebase] LogEvent add_to_cart", log);
        Assert.Contains("[Fabric] StartCheckout", log);
        // Enters the larynx scene, presses e, waits 300 frames and goes back, which must log the
        // scene exit with the joined path.
        log = Output(() => Host.Run("click Canvas/Menu/Back/Button", "click " + Panel + "respiratory/Button", "click " + Panel + "upper-airways/Button",
            "click " + Panel + "larynx/Button", "click ModalCanvas/Panel/ButtonSecondary", "frames 2", "key e", "frames 300", "click Canvas/Menu/Back/Button"));
        Assert.Contains("[GoogleAnalytics] Event Scene / Exit / Respiratory-Upper airways-Larynx", log);
        // Searching only after the exit event checks the tracts screen is logged after leaving the
        // scene.
        Assert.Contains("[GoogleAnalytics] Screen Tracts", log.Substring(log.IndexOf("Scene / Exit")));
        Dictionary<string, object> tags = null;
        OneSignal.GetTags(t => tags = t);
        Assert.Equal("free", tags["user_classifier"]);
        Assert.Contains("OpenURL https://example.org/news", Output(() => OneSignal.OpenNotification("News", "https://example.org/news")));
    }

    [Theory]
    [InlineData("vr", "fullscreen", "new")]
    [InlineData("vr", "vr", "vr")]
    [InlineData(null, "vr", null)]
    public void ATagIsReplacedOnlyWhenItHoldsAnotherValue(string held, string compare, string expected)
    {
        // Deleting first clears a tag left by another test, so the null case really starts without
        // one.
        OneSignal.DeleteTag("mode");
        if (held != null) OneSignal.SendTag("mode", held);
        // Worked cases: held vr compared with fullscreen becomes new; held vr compared with vr
        // stays vr; no tag stays absent.
        PushNotificationsController.ModifyTagIfNotEqual("mode", compare, "new");
        Dictionary<string, object> tags = null;
        OneSignal.GetTags(t => tags = t);
        Assert.Equal(expected, tags.ContainsKey("mode") ? tags["mode"] : null);
    }
}
