/*
 * Consent: the Korean terms scene, the GDPR scene and GdprPopup, run as the example joins them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConsentTests
{
    /// <summary>
    /// Scene paths that the tests compare with Host.ActiveScene; Ko and En are the locale strings
    /// each test passes to Game.Start.
    /// </summary>
    const string Agree = "VelrovoUtil/AgreeScene/AgreeScene", Gdpr = "VelrovoUtil/GdprManager/GdprScene", Main = "Scene/Main";
    const string Ko = "ko_KR.UTF-8", En = "en_US.UTF-8";

    // The country check on 127.0.0.1: every request waits until Answer gives the body.
    sealed class CountryServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly TaskCompletionSource<string> _answer = new TaskCompletionSource<string>();
        public readonly string Url;

        public CountryServer()
        {
            // HttpListener accepts only prefixes ending in '/', so the trailing slash on
            // "country/" is required.
            Url = Game.LocalUrl() + "country/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // The accept loop runs until Dispose closes the listener, at which point
            // GetContextAsync throws and the empty catch ends the task. Reply is not awaited, so
            // any number of requests can wait at once.
            Task.Run(async () => { try { while (true) Reply(await _listener.GetContextAsync()); } catch (Exception) { } });
        }

        async void Reply(HttpListenerContext c)
        {
            // Every request awaits the same TaskCompletionSource, so a request made before or
            // after Answer receives the same body.
            byte[] body = Encoding.UTF8.GetBytes(await _answer.Task);
            // A reply written after Dispose has closed the listener fails, and the catch discards
            // that failure.
            try { c.Response.OutputStream.Write(body, 0, body.Length); c.Response.Close(); } catch (Exception) { }
        }

        /// <summary>
        /// TrySetResult keeps only the first answer. Later calls, including the empty one from
        /// Dispose, change nothing.
        /// </summary>
        public void Answer(string country) { _answer.TrySetResult(country); }
        /// <summary>
        /// Answering "" first releases any Reply still waiting, so none waits forever on a closed
        /// server.
        /// </summary>
        public void Dispose() { Answer(""); _listener.Close(); }
    }

    // Frames until the condition holds, paced so that a network answer can arrive (at most 10 s).
    static void Until(Func<bool> condition, string what)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // The 10 s limit is wall-clock time, not game time. The 2 ms sleep leaves room for
        // background HTTP work to finish between frames.
        while (!condition() && clock.Elapsed.TotalSeconds < 10) { Host.Step(1 / 60f); Thread.Sleep(2); }
        // Checks the condition again, so a timeout fails with the message instead of passing
        // silently.
        Assert.True(condition(), "timed out waiting for " + what);
    }

    static bool Checked(string name) { return GameObject.Find(name).GetComponent<Image>().enabled; }
    /// <summary>
    /// Runs frames until the scene is no longer the intro, with a limit of 15, and returns the
    /// scene that followed it.
    /// </summary>
    static string FirstSceneAfterIntro() { Game.RunUntil(() => Host.ActiveScene != IntroScene.GetScenePath(), 15f, "next scene"); return Host.ActiveScene; }

    [Fact]
    public void KoreanPlayerAgreesToBothTermsOnce()
    {
        // Game.Start returns the data folder. Passing it to the later starts keeps what the first
        // run saved.
        string data = Game.Start(Ko);
        Assert.Equal(Agree, FirstSceneAfterIntro());
        Touch.Tap("btnAgreeUse");
        Game.Run(2f);
        Assert.True(Checked("imgAgreeUse"));
        Assert.False(Checked("imgAgreeInfo"));
        Assert.Equal(Agree, Host.ActiveScene);
        // Only the first box is checked, so Escape here asks to quit.
        Game.Key(KeyCode.Escape);
        Assert.True(Host.QuitRequested);

        // The first run stored no agreement, so the terms scene appears again.
        Game.Start(Ko, data: data);
        Assert.Equal(Agree, FirstSceneAfterIntro());
        Touch.Tap("btnAgreeInfo");
        Touch.Tap("btnAgreeUse");
        Game.Key(KeyCode.Escape);
        // With both boxes checked, Escape no longer quits.
        Assert.False(Host.QuitRequested);
        Game.Run(0.8f);
        Assert.Equal(Agree, Host.ActiveScene);
        Game.RunUntil(() => Host.ActiveScene == Main, 1f, "main scene");
        // The agreement is stored in Json/hardwareInfo.json inside the data folder.
        Assert.Contains("\"isAgreeKr\":true", File.ReadAllText(Path.Combine(data, "Json", "hardwareInfo.json")));

        Game.Start(Ko, data: data);
        // A third start with the same data skips the terms scene.
        Assert.Equal(Main, FirstSceneAfterIntro());
    }

    [Fact]
    public void EachCheckTapRestartsTheOnePollingLoop()
    {
        Game.Start(Ko);
        Assert.Equal(Agree, FirstSceneAfterIntro());
        Touch.Tap("btnAgreeUse");
        Touch.Tap("btnAgreeUse");
        // Two taps toggle the box back off.
        Assert.False(Checked("imgAgreeUse"));
        Touch.Tap("btnAgreeUse");
        Game.Run(0.6f);
        Touch.Tap("btnAgreeInfo");
        Game.Run(0.6f); // a loop still running from the first taps would have stored the agreement by now
        Assert.False(MonoSingleton<MainManager>.Instance.GetAgreeKr());
        // The info tap came 0.6 after the last use tap. Storage had not happened 0.6 after the
        // info tap but has by 1.1 after it. The delay therefore counts from the latest tap, not
        // from the first.
        Game.Run(0.5f);
        Assert.True(MonoSingleton<MainManager>.Instance.GetAgreeKr());
    }

    [Fact]
    public void GdprSceneWaitsForTheCheckThenAsks()
    {
        string data;
        using (CountryServer server = new CountryServer())
        {
            // gdprUrl sends the country check to the local CountryServer, which holds its reply
            // until Answer is called.
            data = Game.Start(En, false, gdprUrl: server.Url);
            Assert.Equal(Gdpr, FirstSceneAfterIntro());
            GameObject panel = GameObject.Find("loadingPanel");
            Transform indicator = panel.transform.Find("imgIndicator");
            Game.Run(0.1f); // the loading's last frame runs at time scale 0
            float z = indicator.eulerAngles.z;
            Host.RunFor(0.5f);
            // The subtraction plus 360, modulo 360, handles the angle wrapping past zero. For
            // example, z = 10 and a later z = 280 give (10 - 280 + 360) % 360 = 90. The precision
            // of 1 compares to one decimal place.
            Assert.Equal(90f, (z - indicator.eulerAngles.z + 360f) % 360f, 1); // 180 degrees a second, clockwise
            server.Answer(""); // no country code
            // Until paces frames in real time so the released HTTP reply can arrive.
            Until(() => !panel.activeSelf, "loading panel hidden");
        }
        Game.Run(1f);
        Assert.Equal(Gdpr, Host.ActiveScene);
        Touch.Tap("btnDetail");
        Assert.Equal(Consts.MetaInfo.gdprPrivacyUrl, Host.LastOpenedUrl);
        Touch.Tap("btnAgree");
        Assert.Single(MonoSingleton<UIManager>.Instance.Views, view => view != null && view is LoadingPopup); // Main is loaded once
        Game.RunUntil(() => Host.ActiveScene == Main, 2f, "main scene");
        // After agreeing, a restart with the same data goes straight to the main scene.
        Game.Start(En, false, data);
        Assert.Equal(Main, FirstSceneAfterIntro());

        foreach (string leave in new[] { "btnDisagree", "btnClose", "Escape" })
        {
            // Each way of leaving starts without the earlier data, so the GDPR scene asks again
            // and must end in a quit request.
            Game.Start(En, false);
            Assert.Equal(Gdpr, FirstSceneAfterIntro());
            if (leave == "Escape") Game.Key(KeyCode.Escape); else Touch.Tap(leave);
            Assert.True(Host.QuitRequested, leave);
        }
    }

    [Theory]
    [InlineData("DE", Gdpr)] // a GDPR country: the panel hides and the scene asks
    [InlineData("US", Main)] // elsewhere: straight on to the menu, once
    public void GdprSceneAfterTheCheck(string country, string next)
    {
        using (CountryServer server = new CountryServer())
        {
            Game.Start(En, false, gdprUrl: server.Url);
            Assert.Equal(Gdpr, FirstSceneAfterIntro());
            GameObject panel = GameObject.Find("loadingPanel");
            server.Answer(country);
            Until(() => !panel || !panel.activeSelf, "the check's end"); // hidden, or gone with its scene
        }
        // The root is found before running, so the later assertion checks that same object after
        // the second of frames.
        GameObject root = GameObject.Find("UIRoot");
        Game.Run(1f);
        Assert.Equal(next, Host.ActiveScene);
        Assert.True(root, "the scene was built again");
    }

    [Fact]
    public void GdprPopupOpensOnItsFirstPage()
    {
        Game.StartAt(Main);
        UIManager ui = MonoSingleton<UIManager>.Instance;
        // Two rounds: the second Show must open the popup on its first page again after it was
        // left on the second.
        for (int open = 0; open < 2; open++)
        {
            GdprPopup popup = ui.Show<GdprPopup>();
            Game.Run(0.1f);
            Assert.True(popup.transform.Find("imgPopup/firstPage").gameObject.activeSelf);
            Assert.False(popup.transform.Find("imgPopup/secondPage").gameObject.activeSelf);
            Touch.Tap("btnGdprNext");
            Assert.False(popup.transform.Find("imgPopup/firstPage").gameObject.activeSelf);
            Assert.True(popup.transform.Find("imgPopup/secondPage").gameObject.activeSelf);
            Game.Key(KeyCode.Escape);
            Assert.False(popup.gameObject.activeSelf);
            Assert.False(Host.QuitRequested);
        }
        Assert.Single(ui.uiRootTransform.Cast<Transform>(), t => t.name == GdprPopup.GetViewName()); // shown again, not copied
        ui.Show<GdprPopup>();
        Touch.Tap("btnGdprNext");
        Touch.Tap("btnGdprDetail");
        Assert.Equal(Consts.MetaInfo.gdprPrivacyUrl, Host.LastOpenedUrl);
        // With the key deleted, the default of -1 shows whether the agree tap wrote a value.
        PlayerPrefs.DeleteKey("GdprConsent");
        Touch.Tap("btnGdprAgree2");
        Assert.Equal(1, PlayerPrefs.GetInt("GdprConsent", -1));
        // Agreeing closes the popup, so it is no longer the top view.
        Assert.False(ui.IsTopView(GdprPopup.GetViewName()));
        ui.Show<GdprPopup>();
        Touch.Tap("btnGdprDisagree");
        Assert.Equal(0, PlayerPrefs.GetInt("GdprConsent", -1));
        // Disagreeing stores 0 and asks to quit.
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void PrivacyTextShiftsItsWindowAndSpringsBack()
    {
        Game.StartAt(Main);
        MonoSingleton<UIManager>.Instance.Show<GdprPopup>();
        Touch.Tap("btnGdprNext");
        Game.Run(0.3f);
        RectTransform content = (RectTransform)GameObject.Find("content").transform;
        RectTransform viewPort = (RectTransform)content.parent;
        Text label0 = content.Find("txtLabel0").GetComponent<Text>();
        string first = label0.text;

        Touch.Drag("content", 0, -150); // pulled down past the top
        Assert.True(content.anchoredPosition.y < 0);
        Game.Run(1f);
        // After a second the content springs back to 0, and the first text is still in place.
        Assert.Equal(0f, content.anchoredPosition.y);
        Assert.Equal(first, label0.text);

        // Past the lower threshold the window moves by one text, and the second text stays where it was.
        Text label1 = content.Find("txtLabel1").GetComponent<Text>();
        string second = label1.text;
        float height0 = label0.rectTransform.sizeDelta.y, height1 = label1.rectTransform.sizeDelta.y;
        content.anchoredPosition = new Vector2(0, height0 + height1 + 60); // as a drag leaves it
        Host.Step(1 / 60f);
        Assert.Equal(second, label0.text);
        // The window moved by one text, so y drops by the first text's height. With heights 300
        // and 200, y = 560 becomes 200 + 60 = 260.
        Assert.Equal(height1 + 60, content.anchoredPosition.y, 3);
        Game.Run(1f);
        content.anchoredPosition = new Vector2(0, height1 - 60); // past the upper threshold: back by one
        Host.Step(1 / 60f);
        Assert.Equal(first, label0.text);
        // Moving back adds the first height again. With the same heights, y = 140 becomes 300 +
        // 200 - 60 = 440.
        Assert.Equal(height0 + height1 - 60, content.anchoredPosition.y, 3);

        Touch.Drag("content", 0, 400); // pushed up past the window's end: the next texts come in
        Assert.NotEqual(first, label0.text);
        Game.Run(2f);
        // Pushed past the end, the content settles at its furthest scroll: its height minus the
        // viewport's height.
        Assert.Equal(content.rect.height - viewPort.rect.height, content.anchoredPosition.y, 3);
    }
}
