/*
 * More games: the native side's setup at start, the More scene, MoreButton, and the rules
 * of MoreManager's list, fetch and cache. The list and its images are files in a temp folder, served
 * by file:// addresses or by an HttpListener on 127.0.0.1. Entries that a rule must drop point to
 * images that are not served, so keeping one would leave the screen not ready.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class MoreTests : IDisposable
{
    /// <summary>
    /// The scene path that Host.ActiveScene is compared with and that Host.LoadScene opens.
    /// </summary>
    const string More = "VelrovoUtil/MoreManager/MoreScene";
    /// <summary>
    /// The game's own package. A list whose DENY_APPID names it is refused, and an entry for it is
    /// dropped.
    /// </summary>
    const string App = "com.velrovo.parkingking";
    /// <summary>
    /// The same bytes back every served image. They are also written back over the broken icon in
    /// the cache test so that it decodes again.
    /// </summary>
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
    /// <summary>
    /// _site holds list.json and the served images. _data is the game's data folder, where the
    /// cached images are saved (checked by name and existence).
    /// </summary>
    readonly string _site = Game.NewDataPath();
    readonly string _data = Game.NewDataPath();
    string _base;
    HttpListener _http;

    public MoreTests()
    {
        // The AbsoluteUri of a folder has no trailing slash, so one is added before names are
        // appended.
        _base = new Uri(_site).AbsoluteUri + "/";
        Host.Reset(_data);
    }

    /// <summary>
    /// Closing the listener ends the serve loop, because IsListening turns false.
    /// </summary>
    public void Dispose() { _http?.Close(); }

    // Serves the site folder over HTTP on a free local port.
    void Serve()
    {
        // The listener's prefix also becomes _base, so any list written afterwards points at this
        // server.
        _base = Game.LocalUrl();
        _http = new HttpListener();
        _http.Prefixes.Add(_base);
        _http.Start();
        // The loop runs on a pool thread and answers one request at a time.
        Task.Run(async () =>
        {
            while (_http.IsListening)
            {
                HttpListenerContext c = await _http.GetContextAsync();
                // The leading slash is trimmed so that Path.Combine joins the path under _site
                // instead of treating it as rooted.
                string file = Path.Combine(_site, c.Request.Url.AbsolutePath.TrimStart('/'));
                // An unwritten file answers 404, which makes the fetch of an entry's image fail.
                if (File.Exists(file)) c.Response.OutputStream.Write(File.ReadAllBytes(file));
                else c.Response.StatusCode = 404;
                // Closing the response sends it; without this, the client waits on the request.
                c.Response.Close();
            }
        });
    }

    // An entry: package, image name (served only when written), allow list, deny list.
    string[] P(string package, string image, string allow = "", string deny = "")
    {
        // Only names starting with "icon" get a file. The "gone" names and empty names stay
        // unserved; for example P("com.drop.0", "gone0", "KR") writes nothing.
        if (image.StartsWith("icon")) File.WriteAllBytes(Path.Combine(_site, image + ".png"), Png);
        return new[] { package, image, allow, deny };
    }

    /// <summary>
    /// ToList writes the icon files right away rather than each time the sequence is enumerated;
    /// Packs(3) yields com.game.0 to com.game.2 with icon0 to icon2.
    /// </summary>
    IEnumerable<string[]> Packs(int count) { return Enumerable.Range(0, count).Select(i => P("com.game." + i, "icon" + i)).ToList(); }

    string List(IEnumerable<string[]> packs, int rate = 100, string deny = "")
    {
        Dictionary<string, object> list = new Dictionary<string, object>() { { "DENY_APPID", deny }, { "RATE", rate } };
        // Each of the seven extra images gets a served file. Addresses carry no extension, while
        // the files end in .png, matching the png type field that Set sends.
        foreach (string key in new[] { "BG_IMG_URL_ROW", "BG_IMG_URL_COL", "GOTIT_IMG_URL", "ICONBACK_IMG_URL", "MORE_IMG_URL", "START_IMG_URL", "X_IMG_URL" })
        {
            File.WriteAllBytes(Path.Combine(_site, key + ".png"), Png);
            list[key] = _base + key;
        }
        list["PACKAGE"] = packs.Select(p => new Dictionary<string, string>() {
            { "AOS_PACKAGE", p[0] }, { "IMG_URL", p[1] == "" ? "" : _base + p[1] }, { "AOS_ALLOW_CONTRY_CODE", p[2] }, { "AOS_DENY_CONTRY_CODE", p[3] } });
        File.WriteAllText(Path.Combine(_site, "list.json"), JsonConvert.SerializeObject(list));
        return _base + "list.json";
    }

    // Sends the setup, then lets the reads of the file:// list and images arrive and be handled: until
    // the icon list can be had, or for a second when it never can.
    static void Send(string data)
    {
        // Calls NativeMoreSet on the manager's object, as the native side does.
        MoreManager.Instance.gameObject.SendMessage("NativeMoreSet", data);
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        // The first icon's package stays null until the list is complete. Each millisecond, one
        // frame is stepped; a refused setup uses up the whole second.
        while (Icons()[0].strPackage == null && clock.ElapsedMilliseconds < 1000) { Thread.Sleep(1); Host.Step(1 / 60f); }
    }
    /// <summary>
    /// The seven pipe-separated fields are: platform, image type, country, app package, list
    /// address, a 1, and the push flag.
    /// </summary>
    static void Set(string url, string country = "none", int push = 0) { Send("AOS_PACKAGE|png|" + country + "|" + App + "|" + url + "|1|" + push); }
    static bool Ready() { return MoreManager.Instance.isMoreViewOk(); }

    static MoreManager.IconInfo[] Icons()
    {
        // getIconlist fills this array of twelve. While the list is not ready, the entries keep
        // their defaults, so their package is null.
        MoreManager.IconInfo[] icons = new MoreManager.IconInfo[12];
        MoreManager.MoreEtcImgInfo etc = new MoreManager.MoreEtcImgInfo();
        MoreManager.Instance.getIconlist(ref icons, ref etc);
        return icons;
    }

    static string[] Names(int count) { return Enumerable.Range(0, count).Select(i => "com.game." + i).ToArray(); }

    /// <summary>
    /// Sorted on both sides because the icons come back in shuffled order.
    /// </summary>
    static void AssertListed(params string[] packages) { Assert.Equal(packages.OrderBy(p => p), Icons().Select(i => i.strPackage).OrderBy(p => p)); }

    void Start(string url, string data)
    {
        Game.Start(data: data);
        // The two installed packages are expected to come back marked _exist and faded.
        Native.Start(new Dictionary<string, string>() { { "--more-url", url }, { "--installed", "com.game.3, com.game.5" } });
    }

    MoreButton Button(int i) { return GameObject.Find("MoreButton" + i).GetComponent<MoreButton>(); }

    [Fact]
    public void NativeSideSendsTheSetupAndTheInstalledPackagesAtStart()
    {
        Serve();
        Start(List(Packs(12)), _data);
        // Answers arrive in real time: each frame waits a little for them.
        Game.RunUntil(() => { Thread.Sleep(10); return Icons()[0].strPackage != null; }, 10f, "list and images fetched");

        MoreManager.IconInfo[] icons = Icons();
        AssertListed(Names(12));
        // The cache file is named after the image, not the package: com.game.7 is stored as
        // icon7.png in _data.
        Assert.All(icons, i => Assert.Equal(Path.Combine(_data, i.strPackage.Replace("com.game.", "icon") + ".png"), i.strImgfile));
        Assert.All(icons, i => Assert.True(File.Exists(i.strImgfile)));
        Assert.Equal(new[] { "com.game.3", "com.game.5" }, icons.Where(i => i.nExist == MoreManager.MOBI_EXIST._exist).Select(i => i.strPackage).OrderBy(p => p));
    }

    [Fact]
    public void IntroOpensTheMoreSceneWithTwelveShuffledIconsAndEscapeReturnsToMain()
    {
        string url = List(Packs(12));
        Start(url, _data);
        Game.RunUntil(() => File.Exists(Path.Combine(_data, "Json", "userInfo.json")), 15f, "the menu's daily reward on the first run", realTime: true);
        Start(url, _data);
        Game.RunUntil(() => Host.ActiveScene == More, 15f, "More scene on a later run", realTime: true);

        MoreButton[] buttons = Enumerable.Range(0, 12).Select(Button).ToArray();
        Assert.Equal(Names(12).OrderBy(p => p), buttons.Select(b => b.packageInfo).OrderBy(p => p));
        Assert.NotEqual(Names(12), buttons.Select(b => b.packageInfo));
        foreach (MoreButton b in buttons)
        {
            bool installed = b.packageInfo == "com.game.3" || b.packageInfo == "com.game.5";
            Assert.Equal(1, b._imgIcon.sprite.texture.width);
            // Installed games are drawn at alpha 75/255, compared to three decimal places; the
            // others are drawn at full alpha.
            Assert.Equal(installed ? 75f / 255f : 1f, b._imgIcon.color.a, 3);
            Assert.Equal(installed, b._imgGotIt.enabled);
        }

        Game.Key(KeyCode.Escape);
        Game.RunUntil(() => Host.ActiveScene == MainScene.GetScenePath(), 10f, "main scene after Escape");
    }

    [Fact]
    public void TapOnAnIconOpensItsStorePage()
    {
        Set(List(Packs(12)));
        Scenes.Register();
        Host.LoadScene(More);
        // One frame lets the scene create its buttons before the tap.
        Host.Step(1 / 60f);
        Touch.Tap("MoreButton7");
        Assert.StartsWith("com.game.", Button(7).packageInfo);
        Assert.Equal("market://details?id=" + Button(7).packageInfo, Host.LastOpenedUrl);
    }

    [Fact]
    public void ListDropsDeniedAppsItselfIncompleteEntriesAndNeedsTwelveIcons()
    {
        // DENY_APPID is a pipe-separated list. Naming the game's own package leaves the list
        // unready; naming only other packages does not.
        Set(List(Packs(12), deny: "com.other|" + App));
        Assert.False(Ready());
        Set(List(Packs(12), deny: "com.other"));
        Assert.True(Ready());

        Set(List(Packs(11)));
        Assert.False(Ready());
        // A second call is still false, unlike with rate 0. The refusal therefore comes from the
        // eleven entries, not from the first call.
        Assert.False(Ready());

        // Three entries that are dropped: the game itself, an empty package, and an empty image
        // address.
        Set(List(Packs(12).Concat(new[] { P(App, "gone0"), P("", "gone1"), P("com.drop.2", "") })));
        Assert.True(Ready());
        AssertListed(Names(12));
    }

    [Fact]
    public void CountryListsMatchTwoLettersAndNoCountryDropsListedEntries()
    {
        // Traced for USA, matched as "US": 8 is allowed by US|CA; 9 denies only KR; 10 allows all;
        // 11 is both allowed and denied US and is kept. drop.0 allows only KR and is dropped;
        // drop.1 denies US and is dropped. That leaves twelve entries.
        string url = List(Packs(8).Concat(new[] {
            P("com.game.8", "icon8", "US|CA"), P("com.game.9", "icon9", "", "KR"), P("com.game.10", "icon10", "all"),
            P("com.game.11", "icon11", "US", "US"), P("com.drop.0", "gone0", "KR"), P("com.drop.1", "gone1", "", "US") }));
        Set(url, "USA");
        Assert.True(Ready());
        AssertListed(Names(12));

        // With the country "none", any entry that has an allow or a deny list is dropped, even one
        // that denies a different country.
        Set(List(Packs(12).Concat(new[] { P("com.drop.2", "gone2", "US|CA"), P("com.drop.3", "gone3", "", "KR") })), "none");
        Assert.True(Ready());
        AssertListed(Names(12));
    }

    [Fact]
    public void CacheKeepsImagesAndDeletesOneThatDoesNotDecode()
    {
        string url = List(Packs(12));
        // icon4 fails to decode: its cached copy is deleted, icon3 is kept, and the list is not
        // ready.
        File.WriteAllText(Path.Combine(_site, "icon4.png"), "not an image");
        Set(url);
        Assert.False(Ready());
        Assert.False(File.Exists(Path.Combine(_data, "icon4.png")));
        Assert.True(File.Exists(Path.Combine(_data, "icon3.png")));

        File.WriteAllBytes(Path.Combine(_site, "icon4.png"), Png);
        Set(url);
        Assert.True(Ready());

        // Once the served images are gone, readiness rests on the images cached in _data.
        foreach (string file in Directory.GetFiles(_site, "*.png")) File.Delete(file);
        Set(url);
        Assert.True(Ready());
    }

    [Fact]
    public void FirstCallAppliesTheViewRateAndPushStart()
    {
        // With rate 0, the first call says no and the next one says yes. With rate 100, the first
        // call says yes; push 1 turns the first call after it into a no.
        Set(List(Packs(12), rate: 0));
        Assert.False(Ready());
        Assert.True(Ready());

        string url = List(Packs(12), rate: 100);
        Set(url);
        Assert.True(Ready());
        Set(url, push: 1);
        Assert.False(Ready());
        Assert.True(Ready());
    }

    [Fact]
    public void NativeMoreSetRefusesAWrongFieldCountOrType()
    {
        string url = List(Packs(12));
        // In order: six fields, eight fields, wrong platform, gif type, empty app package, empty
        // list address.
        foreach (string bad in new[] { "AOS_PACKAGE|png|none|" + App + "|" + url + "|1", "AOS_PACKAGE|png|none|" + App + "|" + url + "|1|0|0",
            "WIN|png|none|" + App + "|" + url + "|1|0", "AOS_PACKAGE|gif|none|" + App + "|" + url + "|1|0",
            "AOS_PACKAGE|png|none||" + url + "|1|0", "AOS_PACKAGE|png|none|" + App + "||1|0" })
        {
            Send(bad);
            Assert.False(Ready(), bad);
        }
        // None of the refused setups fetched an image.
        Assert.Empty(Directory.GetFiles(_data, "*.png"));
        Set(url);
        Assert.True(Ready());
    }
}
