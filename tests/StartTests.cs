/*
 * Checks what happens at start. It covers the player files written on a first run and read on the
 * next, texts chosen by the phone's locale, the scene that follows the intro for each locale and
 * consent, and UIManager's view stack under Escape and Hide. It also covers the frame-rate display
 * and ResourceManager's cache. Game.StartAt hands back the data folder, so a later start can reuse
 * the same files.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    const string Agree = "VelrovoUtil/AgreeScene/AgreeScene";
    const string Gdpr = "VelrovoUtil/GdprManager/GdprScene";

    [Fact]
    public void FirstStartWritesThePlayerFilesAndSecondStartReadsThem()
    {
        string data = Game.StartAt(MainScene.GetScenePath());
        Assert.True(MonoSingleton<MainManager>.Instance.isFirstTime);
        foreach (string file in new[] { "userInfo.json", "uuid" }) // the menu's daily reward saves the player
        {
            Assert.True(File.Exists(Path.Combine(data, "Json", file)), file);
        }
        string uuid = File.ReadAllText(Path.Combine(data, "Json", "uuid"));
        // The uuid file holds exactly twelve characters.
        Assert.Equal(12, uuid.Length);

        // Passing the same data folder makes this run a later one: isFirstTime is false and the
        // uuid is read back.
        Game.StartAt(MainScene.GetScenePath(), data: data);
        Assert.False(MonoSingleton<MainManager>.Instance.isFirstTime);
        Assert.Equal(uuid, MonoSingleton<MainManager>.Instance.uuid);
        Assert.True(MonoSingleton<MainManager>.Instance.GetHardWareInfo().sound_bgm);
        Assert.True(MonoSingleton<MainManager>.Instance.GetHaveACar(0));
    }

    [Fact]
    public void TextsFollowThePhoneLanguage()
    {
        Game.Start("ko_KR.UTF-8");
        Host.Step(1 / 60f);
        Assert.Equal(Consts.LANGUAGE.KR, MonoSingleton<MainManager>.Instance.language);
        Assert.Equal("게임을 종료하시겠습니까?", MonoSingleton<TextManager>.Instance.GetText(TextList.APP_EXIT));

        Game.Start("fr_FR.UTF-8");
        Host.Step(1 / 60f);
        // The fr_FR locale gets the English text.
        Assert.Equal("Do you want to quit the game?", MonoSingleton<TextManager>.Instance.GetText(TextList.APP_EXIT));
    }

    [Fact]
    public void IntroEndPicksTheNextScene()
    {
        Game.Start("ko_KR.UTF-8");
        // Korean with consent goes to the agreement scene; English without consent goes to GDPR.
        // Korean after the agreement, without consent, goes to GDPR; English with consent goes to
        // the main scene.
        Game.RunUntil(() => Host.ActiveScene == Agree, 6f, "agreement scene");

        Game.Start("en_US.UTF-8", consent: false);
        Game.RunUntil(() => Host.ActiveScene == Gdpr, 6f, "GDPR scene");

        Game.Start("ko_KR.UTF-8", consent: false);
        MonoSingleton<MainManager>.Instance.SetAgreeKr(true);
        Game.RunUntil(() => Host.ActiveScene == Gdpr, 6f, "GDPR scene after the agreement");

        Game.Start("en_US.UTF-8");
        Game.RunUntil(() => Host.ActiveScene == MainScene.GetScenePath(), 6f, "main scene");
    }

    [Fact]
    public void BackKeyReachesOnlyTheTopView()
    {
        Game.StartAt(MainScene.GetScenePath());
        // The first start puts the daily reward popup on top. Escape closes only that popup and
        // leaves MainView alone in the stack.
        Assert.True(MonoSingleton<UIManager>.Instance.IsTopView(EveryDayPopup.GetViewName()));
        Game.Key(KeyCode.Escape);

        Assert.True(MonoSingleton<UIManager>.Instance.IsTopView(MainView.GetViewName()));
        Assert.Single(MonoSingleton<UIManager>.Instance.Views);
    }

    [Fact]
    public void HideDeactivatesOrDestroysTheView()
    {
        Game.Start();
        Host.Step(1 / 60f);
        LoadingPopup popup = MonoSingleton<UIManager>.Instance.Show<LoadingPopup>();
        // Hide with false only deactivates the view. Show then brings back the same object rather
        // than creating a new one.
        MonoSingleton<UIManager>.Instance.Hide(LoadingPopup.GetViewName(), false);
        Assert.False(popup.gameObject.activeSelf);
        Assert.Same(popup, MonoSingleton<UIManager>.Instance.Show<LoadingPopup>()); // shown again, not copied
        Assert.True(popup.gameObject.activeSelf && MonoSingleton<UIManager>.Instance.IsTopView(LoadingPopup.GetViewName()));
        MonoSingleton<UIManager>.Instance.Hide(LoadingPopup.GetViewName(), true);
        Host.Step(1 / 60f);

        // Unity's == reports a destroyed object as null, so this comparison is used rather than
        // Assert.Null.
        Assert.True(popup == null);
        Assert.True(MonoSingleton<UIManager>.Instance.IsTopView(IntroView.GetViewName()));
    }

    [Fact]
    public void DebugFrameShowsTheFrameRate()
    {
        Consts.MetaInfo.debugFrame = true;
        try
        {
            Game.Start();
            Game.Run(1f);
            Assert.Contains(Touch.Screen(), line => line.StartsWith("text FPSDisplayScript: ") && line.EndsWith("(60 fps)"));
        }
        finally
        {
            Consts.MetaInfo.debugFrame = false;
        }
    }

    [Fact]
    public void ResourceManagerServesACachedResourceAgain()
    {
        Game.Start();
        ResourceManager resources = MonoSingleton<ResourceManager>.Instance;
        TextAsset text = resources.Load<TextAsset>("Json/textData", true);
        // A resource added under its type name and path is found by Load with no file behind it.
        // Cleanse empties the cache, so the next Load of that path returns null.
        resources.AddResource(typeof(TextAsset).Name, "Json/cachedOnly", true, text);
        Assert.Same(text, resources.Load<TextAsset>("Json/cachedOnly"));
        resources.Cleanse();
        Assert.Null(resources.Load<TextAsset>("Json/cachedOnly"));
    }
}
