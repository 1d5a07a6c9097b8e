/*
 * Drives the challenge and multiplayer flows from the menu. Each test reaches the main scene,
 * takes the daily reward if it is offered, taps a mode and closes the camera fly-over. It then
 * parks the car by sending trigger messages to area objects, or crashes it by sending a collision
 * with a cone. Results are read from screen labels, the gold total, the AdaptManager request log
 * and the saved userInfo.json. Tests that change Consts.MetaInfo fields set them back in finally
 * blocks, so later tests start from the defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MultiTests
{
    static MainManager Main { get { return MonoSingleton<MainManager>.Instance; } }
    /// <summary>
    /// The log of calls made to the outside services; tests read its last entry or search it for a
    /// leaderboard or achievement line.
    /// </summary>
    static List<string> Requests { get { return MonoSingleton<AdaptManager>.Instance.requests; } }
    /// <summary>
    /// Searches only under GameRoot, by a path relative to it, so names repeated elsewhere in the
    /// scene are not matched.
    /// </summary>
    static Transform Map(string path) { return GameObject.Find("GameRoot").transform.Find(path); }
    static Transform Car { get { return Map("Player").GetChild(0); } }
    static string Label(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
    /// <summary>
    /// Matches on the whole label text after the colon, so Screen("30") does not match a label such
    /// as "130".
    /// </summary>
    static bool Screen(string text) { return Touch.Screen().Any(line => line.EndsWith(": " + text)); }
    static Sprite Flag(string nation) { return Resources.Load<Sprite>("Sprites/flag/" + nation); }
    /// <summary>
    /// Leaves out the rotating areas; parking in each of the rest finishes a multiplayer stage (see
    /// the loop that parks in every area).
    /// </summary>
    static List<Transform> Areas() { return Map("MissionObject").Cast<Transform>().Where(t => !t.GetComponent<ParkingArea>()._isRotate).ToList(); }

    // From the start to the menu, the day's reward taken.
    static string Menu()
    {
        string data = Game.StartAt(MainScene.GetScenePath());
        // The daily reward popup is not shown on every start, so it is tapped away only when it is
        // there.
        if (Game.View<EveryDayPopup>() != null) Touch.Tap("btnYes2");
        return data;
    }

    // The scene loaded, the fly-over closed, play on.
    static void Play(float seconds = 5f)
    {
        Game.RunUntil(() => Game.View<CameraMovePopup>() != null, seconds, "the game");
        Touch.Tap("btnClose");
        // While the fly-over is open, the time scale is not 1; play starts once it is back to 1.
        Game.RunUntil(() => Time.timeScale == 1, 5f, "play");
    }

    // The physics engine's part: all four corners in the area, facing its way, in P (the start gear).
    static void Park(Transform area)
    {
        Car.eulerAngles = area.eulerAngles;
        // Sends one trigger for each collider under Body/Car_Collider, as the physics engine would
        // when every corner enters.
        foreach (Transform corner in Car.Find("Body/Car_Collider")) area.gameObject.SendMessage("OnTriggerEnter", corner.GetComponent<Collider>());
        // Gives the area one frame to act on the triggers before the test reads the result.
        Host.Step(1 / 60f);
    }

    static void Crash()
    {
        // The short push along z makes the car move for one step before the hit. The speed is then
        // zeroed so the car stays where it is.
        Car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
        Host.Step(0.02f);
        Car.GetComponent<Rigidbody>().velocity = Vector3.zero;
        // A collision with the cone counts as one crash; the third one ends the challenge.
        Car.gameObject.SendMessage("OnCollisionEnter", new Collision(Map("Object/Object_Cone 1").gameObject, new ContactPoint(Vector3.zero)));
    }

    static void EndsInTheMenuAskingForARematch()
    {
        Touch.Tap("btnYes2");
        Game.RunUntil(() => Host.ActiveScene == MainScene.GetScenePath() && Game.View<MultiMatchPopup>() != null, 5f, "the rematch");
        // When a match ends, the rematch search finds no opponent and logs this line.
        Assert.Equal("Multiplay: no opponent found", Requests.Last());
    }

    [Fact]
    public void ChallengeCountsAreasUntilThreeCrashesThenPaysAndSavesTheScore()
    {
        string data = Menu();
        int gold = Main.GetUserGold();
        Touch.Tap("btnChallenge_r");
        Play();
        Assert.Equal("CHALLENGE", Label("lblStage"));
        // The mission label counts down the areas still left: it starts at 4 and reads 2 after two
        // parks.
        Assert.Equal("4", Label("lblMission"));
        Park(Map("MissionObject/ParkingArea 1"));
        Park(Map("MissionObject/ParkingArea 4"));
        Assert.Equal("2", Label("lblMission"));
        Crash();
        Crash();
        Assert.Null(Game.View<RewardPopup>());
        Crash();
        Game.RunUntil(() => Game.View<RewardPopup>() != null, 1f, "the reward");
        Assert.True(Screen("Challenge over!") && Screen("30"), string.Join("\n", Touch.Screen())); // (1 + 2) x challengeReward
        Assert.Equal(gold + 30, Main.GetUserGold());
        // The leaderboard receives the number of areas parked. The CHAL1 achievement is reported
        // at 100.
        Assert.Contains("Leaderboard CHALLENGE 2", Requests);
        Assert.Contains("Achievement CHAL1 100", Requests);
        Touch.Tap("btnYes2");
        Game.RunUntil(() => Host.ActiveScene == MainScene.GetScenePath(), 5f, "the menu");
        string saved = File.ReadAllText(Path.Combine(data, "Json", "userInfo.json"));
        // The score array keeps the challenge best at index 1 and multiplayer wins at index 0
        // (compare "[1,0]" after a win).
        Assert.Contains("\"score\":[0,2]", saved);
        Assert.Contains("\"gold\":" + (gold + 30), saved);
    }

    [Fact]
    public void MultiWaitsThenNamesAnOpponentThenRacesAndCanBeLeftWhileWaiting()
    {
        Menu();
        Touch.Tap("btnMulti_r");
        // Until multiWaitTime has passed, the opponent slot shows no name and the "none" flag.
        Assert.Equal("Searching...", Label("lblName2"));
        Assert.Same(Flag("none"), GameObject.Find("imgFlag2").GetComponent<Image>().sprite);
        Touch.Tap("MultiMatchPopup/btnExit");
        Assert.Null(Game.View<MultiMatchPopup>());
        // Leaving the search sends GameExit.
        Assert.Equal("GameExit", Requests.Last());
        Touch.Tap("btnMulti_r");
        Game.Key(KeyCode.Escape);
        Assert.Null(Game.View<MultiMatchPopup>());
        // After Escape, no match starts, even once the wait time and the start time have both run
        // out.
        Game.Run(Consts.MetaInfo.multiWaitTime + Consts.MetaInfo.multiStartTime + 1);
        Assert.Equal(MainScene.GetScenePath(), Host.ActiveScene);

        Touch.Tap("btnMulti_r");
        // The name appears between half a second before multiWaitTime and half a second after it.
        Game.Run(Consts.MetaInfo.multiWaitTime - 0.5f);
        Assert.Equal("Searching...", Label("lblName2"));
        Game.Run(1f);
        string name = Label("lblName2");
        // The made-up name is one of multiFakeName followed by a number, for example a listed
        // prefix followed by 42.
        Assert.Contains(Consts.MetaInfo.multiFakeName, n => name.StartsWith(n) && int.TryParse(name.Substring(n.Length), out _));
        Sprite flag = GameObject.Find("imgFlag2").GetComponent<Image>().sprite;
        Assert.Contains(Consts.MetaInfo.multiFakeNation, n => flag == Flag(n));
        Assert.Same(Flag("kr"), GameObject.Find("imgFlag1").GetComponent<Image>().sprite);
        // Once an opponent is named, the exit button is gone and Escape no longer closes the
        // popup.
        Assert.Null(GameObject.Find("MultiMatchPopup/btnExit"));
        Game.Key(KeyCode.Escape); // named: no way back
        Assert.NotNull(Game.View<MultiMatchPopup>());
        Play(Consts.MetaInfo.multiStartTime + 5);
        Assert.Equal(GameScene.GetScenePath(), Host.ActiveScene);
        Assert.Equal("ME", Label("lblName1"));
        Assert.Equal(name, Label("lblName2"));
        // RecordCar is the recorded opponent that drives in the map.
        Assert.NotNull(Map("RecordCar"));
    }

    [Fact]
    public void AFinishBeforeTheRecordedCarWinsAfterItLosesAndBothAskForARematch()
    {
        string data = Menu();
        int gold = Main.GetUserGold();
        Touch.Tap("btnMulti_r");
        Play(15f);
        Transform ghost = Map("RecordCar");
        Vector3 start = ghost.position;
        Game.Run(0.5f);
        // The recorded car moves on its own within half a second of play.
        Assert.NotEqual(start, ghost.position);
        foreach (Transform area in Areas()) Park(area);
        Game.RunUntil(() => Game.View<RewardPopup>() != null, 1f, "the reward");
        // A win pays multiReward, which shows on screen as 200, and adds one to score[0].
        Assert.True(Screen("You win!") && Screen("200"));
        Assert.Equal(gold + Consts.MetaInfo.multiReward, Main.GetUserGold());
        Assert.Equal(1, Main.GetUserInfo().score[0]);
        Assert.Contains("Leaderboard MULTI 1", Requests);
        Assert.Contains("\"score\":[1,0]", File.ReadAllText(Path.Combine(data, "Json", "userInfo.json")));
        EndsInTheMenuAskingForARematch();

        // The rematch: the recorded car drives from the player's start into the last area and wins.
        Play(15f);
        ghost = Map("RecordCar");
        Vector3 goal = Areas().Last().position;
        List<Vector3> run = new List<Vector3>();
        Game.RunUntil(() => { run.Add(ghost.position); return Game.View<RewardPopup>() != null; }, 8f, "the recorded car's finish");
        // The second sample is checked against the player's start at (0, 0, -10).
        Assert.True(Vector3.Distance(new Vector3(0, 0, -10), run[1]) < 0.5f, "start " + run[1]);
        Assert.True(Vector3.Distance(goal, run.Last()) < 0.1f, "finish " + run.Last());
        // More than 100 distinct positions shows that the car moved frame by frame rather than
        // jumping to the area.
        Assert.True(run.Distinct().Count() > 100);
        Assert.True(Screen("You lose") && Screen("0"));
        // A loss pays nothing and leaves the win count at 1.
        Assert.Equal(gold + Consts.MetaInfo.multiReward, Main.GetUserGold());
        Assert.Equal(1, Main.GetUserInfo().score[0]);
        EndsInTheMenuAskingForARematch();
    }

    [Fact]
    public void WithDebugRecordAFinishedRunIsSavedAndReadBackToATenth()
    {
        // A record file placed among the build's Resources; the finally block deletes it.
        string shipped = Path.Combine(AppContext.BaseDirectory, "Resources", "Json", "recordData", "9_0.json");
        try
        {
            Consts.MetaInfo.debugRecord = true;
            string data = Menu();
            Game.Key(KeyCode.BackQuote); // no recorded opponent
            // BackQuote leaves no recorded opponent: the ghost index becomes -1.
            Assert.Equal(-1, Consts.MetaInfo.multiGhostIndex);
            Touch.Tap("btnStage0"); // stage 1 starts in GM_MULTI: map M01
            Play();
            Assert.Equal("VS", Label("lblStage"));
            Assert.Equal(new Vector3(22, 0, 30), Areas().Single().position);

            List<Vector3> drive = new List<Vector3>();
            for (int i = 1; i <= 50; i++)
            {
                // Worked example: for i = 1, x = 0.65 and z = -9.25. Times ten these are 6.5 and
                // -92.5, saved as 6 and -92. The angle 1.25 + 1.2 = 2.45 becomes 24.5, saved as
                // 24.
                Car.position = new Vector3(0.25f + 0.4f * i, 0, -10.05f + 0.8f * i); // x10 ends in .5
                Car.eulerAngles = new Vector3(0, 1.25f + 1.2f * i, 0);
                drive.Add(Car.position);
                Host.Step(0.02f);
            }
            Park(Areas().Single());
            Game.RunUntil(() => Game.View<RewardPopup>() != null, 1f, "the win");
            string file = Path.Combine(data, "Json", "recordData", "1_0.json");
            Consts.RecordCar saved = JsonUtility.FromJson<Consts.RecordCar>(File.ReadAllText(file));
            // The first saved frame with a nonzero x is the first step of this drive; the frames
            // before it have x equal to 0.
            int j = saved.listPosition.FindIndex(p => p.x != 0);
            // The saved length must match the number of frames stored.
            Assert.Equal(saved.listPosition.Count, saved.length);
            Assert.Equal(new Vector3(6, 0, -92), saved.listPosition[j]); // x10, cut to whole numbers
            Assert.Equal(new Vector3(0, 24, 0), saved.listEulerAngles[j]);

            // MainView's number keys choose the file that ReadRecordCar reads.
            EndsInTheMenuAskingForARematch();
            Touch.Tap("MultiMatchPopup/btnExit");
            // The saved run is copied into the build's Resources as record 9, so ReadRecordCar(9)
            // reads it back.
            File.Copy(file, shipped, true);
            Game.Key(KeyCode.Alpha0);
            Consts.RecordCar back = FileManager.Instance.ReadRecordCar(9);
            for (int i = 0; i < drive.Count; i++)
            {
                // Read back, values are divided by ten again, so each frame lies within 0.1 of
                // where the car was put.
                Assert.Equal(drive[i].x, back.listPosition[j + i].x, 0.1f);
                Assert.Equal(drive[i].z, back.listPosition[j + i].z, 0.1f);
                Assert.Equal(1.25f + 1.2f * (i + 1), back.listEulerAngles[j + i].y, 0.1f);
            }
            Game.Key(KeyCode.Alpha2);
            // The record shipped as number 1 holds 230 frames.
            Assert.Equal(230, FileManager.Instance.ReadRecordCar(1).length);

            // The next save takes the next free number.
            FileManager.Instance.WriteRecordCar(back, 1);
            // Because 1_0.json already exists, the write goes to 1_1.json.
            Assert.True(File.Exists(Path.Combine(data, "Json", "recordData", "1_1.json")));
        }
        finally
        {
            Consts.MetaInfo.debugRecord = false;
            Consts.MetaInfo.multiGhostIndex = 0;
            File.Delete(shipped);
        }
    }

    [Fact]
    public void ChallengeRewardSumAndTheMatchPopupsWaitingAndGivenMap()
    {
        Menu();
        int gold = Main.GetUserGold();
        Main.ClearChallenge(3);
        Assert.Equal(gold + 60, Main.GetUserGold()); // (1 + 2 + 3) x challengeReward

        // Waiting for a real match: no fallback opponent.
        int sent = Requests.Count;
        // With isWaiting set, no made-up opponent is named after the wait, and no request is sent.
        MonoSingleton<UIManager>.Instance.Show<MultiMatchPopup>(new Dictionary<string, object>() { { "isWaiting", true } });
        Game.Run(Consts.MetaInfo.multiWaitTime + 1);
        Assert.Equal("Searching...", Label("lblName2"));
        Assert.Equal(sent, Requests.Count);
        Game.Key(KeyCode.Escape);
        Assert.Null(Game.View<MultiMatchPopup>());

        // A real match's map is kept.
        int count = Consts.MetaInfo.multiStageCount;
        try
        {
            // Limits the stage choice to one, so the given mapIndex is the one whose map must be
            // kept.
            Consts.MetaInfo.multiStageCount = 1;
            MonoSingleton<UIManager>.Instance.Show<MultiMatchPopup>(new Dictionary<string, object>() { { "name2", "Rival" }, { "nation2", "us" }, { "mapIndex", 2 } });
            Assert.Same(Flag("us"), GameObject.Find("imgFlag2").GetComponent<Image>().sprite);
            Play(Consts.MetaInfo.multiStartTime + 5);
            Assert.Equal("Rival", Label("lblName2"));
            // The map with index 2 has two non-rotating areas.
            Assert.Equal(2, Areas().Count);
        }
        finally
        {
            Consts.MetaInfo.multiStageCount = count;
        }
    }
}
