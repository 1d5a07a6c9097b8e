/*
 * Checks the main menu scene and its popups: the saved player's gold and stars, the requests its
 * buttons send to the native side, the shop, garage, game center, options, daily reward, reward
 * popup and the paged stage list. Most tests first write a user file into a new data folder and
 * start on the menu, so the menu loads that player. The native side's answers are read as strings
 * from AdaptManager.requests. Views are checked on the UIManager's stack, where the last view is
 * the top one, and labels are read by hierarchy path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// The singleton holding gold, cars, audio switches and the sign-in flag.
    /// </summary>
    static MainManager Player { get { return MonoSingleton<MainManager>.Instance; } }
    static UIManager Ui { get { return MonoSingleton<UIManager>.Instance; } }
    /// <summary>
    /// Last throws when nothing has been asked yet, so call this only after a button has sent a
    /// request.
    /// </summary>
    static string LastRequest { get { return MonoSingleton<AdaptManager>.Instance.requests.Last(); } }
    /// <summary>
    /// Null when no main view is shown.
    /// </summary>
    static MainView Menu { get { return Game.View<MainView>(); } }

    // A saved player (gold, stars, the last time reward given hours ago), started on the menu.
    static string Saved(int gold, int[] stars, double rewardHoursAgo = 1, string data = null)
    {
        data = data ?? Game.NewDataPath();
        Consts.UserInfo info = new Consts.UserInfo() { gold = gold, starList = new List<int>(stars) };
        // Stored as local-time ticks; the default of one hour ago keeps the daily reward popup
        // from opening.
        info.lastAccessTimeReward = DateTime.Now.AddHours(-rewardHoursAgo).Ticks;
        Directory.CreateDirectory(Path.Combine(data, "Json"));
        // Written where the game reads it, Json/userInfo.json under the data folder, before the
        // game starts.
        File.WriteAllText(Path.Combine(data, "Json", "userInfo.json"), JsonUtility.ToJson(info));
        Game.StartAt(MainScene.GetScenePath(), data: data);
        return data;
    }

    static string Label(Component view, string path) { return view.transform.Find(path).GetComponent<Text>().text; }
    /// <summary>
    /// Last throws on an empty stack.
    /// </summary>
    static bool Top<T>() where T : ViewBase { return Ui.Views.Last() is T; }
    /// <summary>
    /// The text for the language the game was started with, en_US unless a test chose another.
    /// </summary>
    static string Text(TextList id) { return MonoSingleton<TextManager>.Instance.GetText(id); }

    [Fact]
    public void MenuShowsTheSavedPlayerAndItsButtonsAskTheNativeSide()
    {
        Saved(700, new[] { 3, 2, 1 });
        // Only the menu is open: the reward was given an hour ago.
        Assert.Single(Ui.Views);
        Assert.Equal("700", Label(Menu, "imgBg/btnGold/lblGold"));
        // 3 + 2 + 1 saved stars, out of 18.
        Assert.Equal("6 / 18", Label(Menu, "imgBg/imgStar/lblStar"));

        Assert.False(GameObject.Find("btnVideoReward").GetComponent<Button>().interactable); // the ad side reports no second video ready
        // Each row is a button and the request it is expected to leave last.
        string[,] asks = { { "btnShare_l", "Share" },
            { "btnAchieve_l", "Achievements: nobody is signed in" }, { "btnLeader_l", "Leaderboards: nobody is signed in" },
            { "btnMore_l", "MoreGame: store page" } };
        for (int i = 0; i < asks.GetLength(0); i++)
        {
            Touch.Tap(asks[i, 0]);
            Assert.Equal(asks[i, 1], LastRequest);
        }

        // Back on the menu opens the exit popup instead of leaving.
        Game.Key(KeyCode.Escape);
        Assert.True(Top<ExitGamePopup>());
        Assert.Equal(Text(TextList.APP_EXIT), Label(Game.View<ExitGamePopup>(), "imgPopup/lblText"));
        Touch.Tap("btnMore");
        Assert.Equal("MoreGame: store page", LastRequest);
        Touch.Tap("btnNo");
        Assert.True(Top<MainView>());
        Touch.Tap("btnExit");
        Assert.True(Top<ExitGamePopup>());
        Game.Key(KeyCode.Escape);
        // Back on the exit popup closes it and leaves the menu.
        Assert.Single(Ui.Views);
    }

    [Fact]
    public void ShopAsksBillingWhichAnswersUnpaidAndClosingRefreshesTheMenu()
    {
        Saved(700, new int[0]);
        // A message without a callback for the pressed button just closes.
        Ui.Show<MessagePopup>(new Dictionary<string, object>() { { "type", MessagePopupType.MP_TYPE_YESNO }, { "yes", new Consts.LambdaFunc(() => { }) } });
        Touch.Tap("btnNo");
        Ui.Show<MessagePopup>(new Dictionary<string, object>() { { "type", MessagePopupType.MP_TYPE_OK } });
        Touch.Tap("btnYes2");
        Assert.Single(Ui.Views);

        Touch.Tap("btnGold");
        ShopPopup shop = Game.View<ShopPopup>();
        Assert.True(Top<ShopPopup>());
        Assert.Equal("80000", Label(shop, "imgPopup/imgGold/btnBuy5/lblAmount"));
        Assert.Equal("buy", Label(shop, "imgPopup/imgGold/btnBuy5/lblPrice"));

        // Billing answers unpaid: the failure message opens over the shop and gold stays 700.
        Touch.Tap("btnBuy2");
        Assert.Equal("InApp 2: unpaid", LastRequest);
        Assert.True(Top<MessagePopup>());
        Assert.Equal(Text(TextList.PURCHASE_FAIL), Label(Game.View<MessagePopup>(), "imgPopup/lblText"));
        Touch.Tap("btnYes2");
        Assert.True(Top<ShopPopup>());
        Assert.Equal(700, Player.GetUserGold());

        // Gold changed while the shop is open shows on the menu only once the shop exits and
        // refreshes it.
        Player.AddGold(5);
        Game.Key(KeyCode.Escape); // back calls exit, which refreshes the menu
        Assert.True(Top<MainView>());
        Assert.Equal("705", Label(Menu, "imgBg/btnGold/lblGold"));
        // The right-hand shop button opens the same shop, and closing it refreshes the menu as
        // well.
        Touch.Tap("btnShop_r");
        Player.AddGold(5);
        Touch.Tap("btnClose");
        Assert.Single(Ui.Views);
        Assert.Equal("710", Label(Menu, "imgBg/btnGold/lblGold"));
    }

    [Fact]
    public void GarageBuysWithEnoughGoldRefusesWithoutAndChoosesOwnedCars()
    {
        Saved(700, new int[0]);
        Touch.Tap("btnGarage_r");
        GaragePopup garage = Game.View<GaragePopup>();
        // Button 1 holds the second car, so names run one above the button index.
        Assert.Equal("Car_02", Label(garage, "imgPopup/btnCar1/lblName"));
        Assert.Equal(Text(TextList.GARAGE_OWNED), Label(garage, "imgPopup/btnCar0/lblPrice"));
        Assert.Equal("500", Label(garage, "imgPopup/btnCar1/lblPrice"));

        Touch.Tap("btnCar1");
        // 700 - 500 = 200; buying does not select the car, the index stays 0.
        Assert.Equal(200, Player.GetUserGold());
        Assert.Equal(Text(TextList.GARAGE_OWNED), Label(garage, "imgPopup/btnCar1/lblPrice"));
        Assert.Equal(0, Player.GetCarIndex());

        // 1500 is more than the 200 left: nothing is spent and the car stays unowned.
        Touch.Tap("btnCar2"); // 1500: refused
        Assert.True(Top<MessagePopup>());
        Assert.Equal(Text(TextList.NOT_ENOUGH_GOLD), Label(Game.View<MessagePopup>(), "imgPopup/lblText"));
        Assert.Equal(200, Player.GetUserGold());
        Assert.False(Player.GetHaveACar(2));
        Touch.Tap("btnYes2");

        // A tap on an owned car selects it and moves the select mark.
        Touch.Tap("btnCar1");
        Assert.Equal(1, Player.GetCarIndex());
        Assert.True(garage.transform.Find("imgPopup/btnCar1/imgSelect").gameObject.activeSelf);
        Assert.False(garage.transform.Find("imgPopup/btnCar0/imgSelect").gameObject.activeSelf);
        // The same rules hold when called directly: no second purchase, no choosing an unowned
        // car.
        Assert.False(Player.BuyCar(1)); // owned already
        Assert.False(Player.SetCarIndex(2)); // not owned
        Assert.Equal(200, Player.GetUserGold());

        Touch.Tap("btnClose");
        Assert.Single(Ui.Views);
        Assert.Equal("200", Label(Menu, "imgBg/btnGold/lblGold"));
    }

    [Fact]
    public void GameCenterTellsTheSignInAndAsksAchievementsAndLeaderboards()
    {
        Saved(0, new int[0]);
        Touch.Tap("btnGameCenter_l");
        Assert.Equal(Text(TextList.GAME_CENTER_SIGNED_OUT), Label(Game.View<GameCenterPopup>(), "imgPopup/lblText"));
        Touch.Tap("btnAchieve");
        Assert.Equal("Achievements: nobody is signed in", LastRequest);
        Touch.Tap("btnLeader");
        Assert.Equal("Leaderboards: nobody is signed in", LastRequest);
        Game.Key(KeyCode.Escape);
        Assert.Single(Ui.Views);

        // With the flag set, the popup opened next shows the signed-in text.
        Player.signIn = true;
        Touch.Tap("btnGameCenter_l");
        Assert.Equal(Text(TextList.GAME_CENTER_SIGNED_IN), Label(Game.View<GameCenterPopup>(), "imgPopup/lblText"));
        Touch.Tap("btnClose");
        Assert.Single(Ui.Views);
    }

    [Fact]
    public void OptionSwitchesPersistAcrossARestartAndOpenThePrivacyPopup()
    {
        // The folder is kept so the game can be started again on the same save.
        string data = Saved(0, new int[0]);
        Touch.Tap("btnOption_l");
        GameOptionPopup options = Game.View<GameOptionPopup>();
        Assert.Equal("ON", Label(options, "imgPopup/btnBgm/lblBgm"));
        Touch.Tap("btnBgm");
        // Both switches off, then effects back on.
        Touch.Tap("btnEff");
        Assert.Equal("OFF", Label(options, "imgPopup/btnBgm/lblBgm"));
        Assert.Equal("OFF", Label(options, "imgPopup/btnEff/lblEff"));
        Touch.Tap("btnEff");
        Assert.True(Player.GetAudioEff());

        Touch.Tap("btnPrivacy");
        Assert.True(Top<GdprPopup>());
        // Back closes the privacy popup first, then the close button ends the options.
        Game.Key(KeyCode.Escape);
        Touch.Tap("btnClose");
        Assert.Single(Ui.Views);

        // A restart on the same folder reads the switches back: music stays off, effects on.
        Game.StartAt(MainScene.GetScenePath(), data: data);
        Assert.False(Player.GetAudioBgm());
        Assert.True(Player.GetAudioEff());
        Touch.Tap("btnOption_l");
        Assert.Equal("OFF", Label(Game.View<GameOptionPopup>(), "imgPopup/btnBgm/lblBgm"));
    }

    [Fact]
    public void DailyRewardComesOncePerDelay()
    {
        // No saved file means the reward was never given, so it opens at once and sets gold to the
        // reward.
        string data = Game.StartAt(MainScene.GetScenePath()); // a new player has never had it
        Assert.True(Top<EveryDayPopup>());
        Assert.Equal(Consts.MetaInfo.TimeRewardGold, Player.GetUserGold());
        Assert.Equal(Consts.MetaInfo.TimeRewardGold.ToString(), Label(Menu, "imgBg/btnGold/lblGold"));
        Touch.Tap("btnYes2");
        Assert.Single(Ui.Views);

        // Right after the reward, a restart on the same save opens only the menu.
        Game.StartAt(MainScene.GetScenePath(), data: data);
        Assert.Single(Ui.Views);

        // The delay is in seconds; 0.1 hour, six minutes, either side of it decides whether the
        // popup opens.
        double hours = Consts.MetaInfo.timeRewardDelayTime / 3600;
        Saved(0, new int[0], hours - 0.1);
        Assert.Single(Ui.Views);
        Saved(0, new int[0], hours + 0.1);
        Assert.True(Top<EveryDayPopup>());
        Assert.Equal(Consts.MetaInfo.TimeRewardGold, Player.GetUserGold());
    }

    [Fact]
    public void RewardPopupPlaysItsParticleWhileOnTop()
    {
        Saved(0, new int[0]);
        bool ok = false;
        RewardPopup reward = Ui.Show<RewardPopup>(new Dictionary<string, object>() { { "gold", 300 }, { "ok", new Consts.LambdaFunc(() => ok = true) } });
        // The message covers the reward popup, so the particle must not play yet.
        Ui.Show<MessagePopup>(new Dictionary<string, object>() { { "ok", new Consts.LambdaFunc(() => { }) } });
        Transform generator = reward.transform.Find("imgPopup/imgGold/particle");
        Game.Run(0.2f);
        Assert.Equal(0, generator.childCount);

        // Back closes the message; with the reward on top, one particle is made.
        Game.Key(KeyCode.Escape);
        Game.Run(0.2f);
        Assert.Equal(1, generator.childCount);
        Assert.StartsWith("Particle_Item_", generator.GetChild(0).name);
        Assert.Equal("300", Label(reward, "imgPopup/lblGold"));
        // Back on the reward runs its ok callback and closes it.
        Game.Key(KeyCode.Escape);
        Assert.True(ok);
        Assert.Single(Ui.Views);
    }

    static ScrollItem Page(int index)
    {
        // FirstOrDefault gives null when no active page has that index.
        return GameObject.Find("ScrollList").transform.Cast<Transform>().Select(t => t.GetComponent<ScrollItem>())
            .FirstOrDefault(i => i.gameObject.activeSelf && i.GetIndex() == index);
    }

    static void AssertStage(ScrollItem page, int button, string sprite, bool open)
    {
        Transform stage = page.transform.GetChild(button);
        Assert.Same(Resources.Load<Sprite>("Sprites/00_main/" + sprite), stage.GetComponent<Image>().sprite);
        Assert.Equal(open, stage.GetComponent<Button>().interactable);
        // The label is page index times the stage count per page plus button index plus one, so
        // button 0 of page 1 shows one more than the count per page.
        Assert.Equal((page.GetIndex() * Consts.MetaInfo.scrollItemCount + button + 1).ToString(), stage.GetChild(0).GetComponent<Text>().text);
    }

    [Fact]
    public void StageListShowsEachStageAndScrollsPageByPageAndATapLoadsTheGame()
    {
        Saved(0, new[] { 3, 2, 1 });
        string[] sprites = { "stage_clear2", "stage_clear1", "stage_clear0", "stage_unlock" };
        // 3, 2 and 1 stars give clear2, clear1 and clear0; the first unplayed stage is unlocked
        // and can be tapped.
        for (int i = 0; i < 4; i++) AssertStage(Page(0), i, sprites[i], true);
        Assert.Null(Page(1));

        // A short drag springs back to page 0.
        Touch.Drag("ScrollList", -100, 0); // a short drag springs back
        Game.Run(1f);
        Assert.InRange(Page(0).transform.localPosition.x, -1f, 1f); // snapped
        Assert.Null(Page(1));

        Touch.Drag("ScrollList", -600, 0); // a long one turns one page
        Game.Run(2f);
        // Only the shown page stays active.
        Assert.Null(Page(0));
        Assert.InRange(Page(1).transform.localPosition.x, -1f, 1f); // snapped
        AssertStage(Page(1), 0, "stage_lock", false);
        AssertStage(Page(1), 1, "stage_lock", false);
        // Buttons past the last stage are hidden.
        Assert.False(Page(1).transform.GetChild(2).gameObject.activeSelf); // past stageCount
        // A locked stage's button does nothing; the scene stays the menu.
        Touch.Tap("btnStage0");
        Game.Run(1f);
        Assert.Equal(MainScene.GetScenePath(), Host.ActiveScene);

        Touch.Drag("ScrollList", 600, 0);
        Game.Run(2f);
        Assert.InRange(Page(0).transform.localPosition.x, -1f, 1f); // snapped
        // The unlocked fourth stage, on page 0, loads the game scene.
        Touch.Tap("btnStage3");
        Game.RunUntil(() => Host.ActiveScene == GameScene.GetScenePath(), 5f, "game scene");
    }
}
