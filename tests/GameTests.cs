/*
 * Plays the parking game through its real scenes and views to check how stages are built, how the
 * car's controls and camera respond, and how obstacles, items, crashes and parking areas behave.
 * Each test starts the game through Game.StartAt or Play, then moves time forward only with
 * Game.Run, Game.RunUntil or Host.Step. Contacts are not left to physics: trigger and collision
 * handlers are called directly with SendMessage, using the car's corner colliders. Objects are
 * found by hierarchy path under GameRoot (map and car) and GameView (controls). A test that passes
 * the same data folder to a second start sees the progress saved by the first.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class GameTests
{
    /// <summary>
    /// The singleton holding the player's gold, saved user info, stage stars and hardware settings,
    /// read after actions to see what was stored.
    /// </summary>
    static MainManager Main { get { return MonoSingleton<MainManager>.Instance; } }
    /// <summary>
    /// Transform.Find returns null for a missing path, so tests also use this to check that an item
    /// or area was destroyed.
    /// </summary>
    static Transform Map(string path) { return GameObject.Find("GameRoot").transform.Find(path); }
    /// <summary>
    /// The tests rely on the driven car being the first child of Player.
    /// </summary>
    static Transform Car { get { return Map("Player").GetChild(0); } }
    /// <summary>
    /// Indices 0 to 3 are used as the car's four corners; each sends its own trigger event, so an
    /// area can tell how many corners are inside.
    /// </summary>
    static Collider Corner(int i) { return Car.Find("Body/Car_Collider").GetChild(i).GetComponent<Collider>(); }
    static WheelCollider Wheel(string name) { return Car.Find("Body/Wheel Colliders/Wheel_" + name).GetComponent<WheelCollider>(); }
    /// <summary>
    /// Only valid in the game scene, where the GameView object exists.
    /// </summary>
    static Transform Ui(string path) { return GameObject.Find("GameView").transform.Find(path); }
    /// <summary>
    /// Calls the handler on every component of the object at once, so a test can say which collider
    /// touched it without waiting for the physics engine.
    /// </summary>
    static void Send(string path, string message, Collider other) { Map(path).gameObject.SendMessage(message, other); }

    /// <summary>
    /// The contact point is at the origin; the tests only check how the crash is counted, and a
    /// crash while the car has not moved since the last counted one is ignored.
    /// </summary>
    static void Crash(string obstacle)
    {
        Car.gameObject.SendMessage("OnCollisionEnter", new Collision(Map("Object/" + obstacle).gameObject, new ContactPoint(Vector3.zero)));
    }

    // The physics engine's part: the car moves 5 units in a fixed step, which ends its crash immunity.
    static void Roll()
    {
        // The velocity is cleared after one fixed step so the car does not keep moving into the
        // checks that follow.
        Car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
        Host.Step(0.02f);
        Car.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    // From the start: the menu, then a stage loaded as a tap on it does; the fly-over closed, play on.
    static GameView Play(int stage, string data = null)
    {
        // Stage numbers passed here sit one above their index in the saved lists: stage 5's coins
        // are at stageGoldList[4], stage 2's stars are the second starList entry.
        Game.StartAt(MainScene.GetScenePath(), data: data);
        // Loads the stage directly, with the stage mode a tap on the menu uses.
        MonoSingleton<SceneLoader>.Instance.SceneLoad(GameScene.GetScenePath(), stage, GameMode.GM_STAGE);
        Game.RunUntil(() => Game.View<CameraMovePopup>() != null, 10f, "fly-over");
        Touch.Tap("btnClose");
        // The fly-over pauses time (timeScale 0), so timeScale back at 1 marks that play has
        // started.
        Game.RunUntil(() => Time.timeScale == 1, 10f, "play");
        return Game.View<GameView>();
    }

    /// <summary>
    /// Touch.Screen gives one line per shown text; only a line ending in ": " followed by the whole
    /// text counts, so Shows("10") does not match a line ending in ": 110".
    /// </summary>
    static bool Shows(string text) { return Touch.Screen().Any(line => line.EndsWith(": " + text)); }

    [Fact]
    public void StageOneBuildsItsMapThenFliesOverAndTeaches()
    {
        Game.StartAt(MainScene.GetScenePath());
        Touch.Tap("btnStage0");
        Game.RunUntil(() => Game.View<CameraMovePopup>() != null, 10f, "fly-over");

        // Counts of ground tiles, obstacles, missions and model parts fix stage 1's layout; a
        // change to the stage data shows up here first.
        Assert.Equal(6, Map("Plane").Cast<Transform>().Count(t => t.name == "Ground"));
        Assert.Equal(11, Map("Object").childCount);
        Assert.Equal(2, Map("MissionObject").childCount);
        Assert.Equal(4, Car.GetChild(0).GetChild(3).childCount);
        Assert.NotNull(Car.GetChild(0).GetChild(3).GetComponent<Renderer>());
        Assert.Equal(5f, Map("Object/PatrolCar 1").GetComponent<PatrolCarObject>()._moveVelo);
        Assert.Equal(2f, Map("Object/Cart 1").GetComponent<CartObject>()._moveVelo);
        // The first menu button loads the stage labelled 1.
        Assert.Equal("STAGE 1", Ui("lblStage").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("1", Ui("lblMission").GetComponent<UnityEngine.UI.Text>().text);

        // The deco socket table: a notch with three ground sides is filled (deco_3), the inner corner beside it
        // gets deco_2 turned 270, straight edges deco_1 and the outer corners deco_side1.
        Transform[] deco = Map("Deco").Cast<Transform>().ToArray();
        // Single fails when no deco piece, or more than one, sits at that spot; Unity's Vector3 ==
        // allows a tiny tolerance.
        Transform At(float x, float z) { return deco.Single(t => t.position == new Vector3(x, 0, z)); }
        Assert.StartsWith("deco_3", At(30, 30).name);
        Assert.StartsWith("deco_2", At(30, 60).name);
        Assert.Equal(270f, At(30, 60).eulerAngles.y, 1);
        Assert.StartsWith("deco_1", At(-30, 30).name);
        Assert.Equal(270f, At(-30, 30).eulerAngles.y, 1);
        Assert.StartsWith("deco_side1", At(90, -30).name);
        Assert.Equal(90f, At(90, -30).eulerAngles.y, 1);
        // 17 pieces in all: 10 straight edges, one inner corner, one filled notch and 5 outer
        // corners.
        Assert.Equal(new[] { 10, 1, 1, 5 }, new[] { "deco_1", "deco_2", "deco_3", "deco_side1" }.Select(n => deco.Count(t => t.name.StartsWith(n))));

        Assert.Equal(0, Time.timeScale);
        // Stage 1 opens the tutorial after the fly-over, on top of the game view.
        Touch.Tap("btnClose");
        Assert.NotNull(Game.View<TutorialPopup>());
        Assert.True(MonoSingleton<UIManager>.Instance.IsTopView(TutorialPopup.GetViewName()));
        // The tutorial ends on its own in game time, leaving the game view on top again.
        Game.RunUntil(() => Time.timeScale == 1, 10f, "tutorial end");
        Assert.True(MonoSingleton<UIManager>.Instance.IsTopView(GameView.GetViewName()));
    }

    [Fact]
    public void GearPedalsAndWheelDriveTheWheelColliders()
    {
        Play(5);
        // The brake material is the one lit while braking; the checks compare the model's material
        // by reference.
        Material light = Resources.Load<Material>("Materials/Cars_Mobile"), brake = Resources.Load<Material>("Materials/Cars_Mobile_Break");
        Renderer model = Car.GetChild(0).GetChild(3).GetComponent<Renderer>();
        Transform cursor = Ui("btnGear/imgCursor");
        // Runs 0.1 s so the controls reach the wheels, then checks that only the rear pair gets
        // motor torque and brake torque reaches front and rear alike.
        void Expect(float motor, float brakeTorque, Material material)
        {
            Game.Run(0.1f);
            Assert.Equal(motor, Wheel("Rear_L").motorTorque);
            Assert.Equal(motor, Wheel("Rear_R").motorTorque);
            Assert.Equal(0f, Wheel("Front_L").motorTorque);
            Assert.Equal(brakeTorque, Wheel("Front_R").brakeTorque);
            Assert.Equal(brakeTorque, Wheel("Rear_L").brakeTorque);
            Assert.Same(material, model.material);
        }

        // In P the car holds with brake torque 750 and no motor.
        Expect(0, 750, light); // P
        Touch.Drag("btnGear", 0, -100); // D, snapped to its notch
        // The gear cursor snaps to notches at y 32 (R), -32 (N) and -96 (D).
        Assert.Equal(new Vector3(29, -96, 0), cursor.localPosition);
        Assert.True(Ui("btnGear/imgGear0").gameObject.activeSelf && !Ui("btnGear/imgGear3").gameObject.activeSelf);
        // D with no pedal creeps at 15; the accelerator raises it tenfold to 150.
        Expect(15, 0, light);
        Host.KeyDown(KeyCode.X);
        Expect(150, 0, light);
        Assert.Equal(1f, Ui("btnBreakAccel/imgAcceling").GetComponent<UnityEngine.UI.Image>().color.a);
        Host.KeyUp(KeyCode.X);
        // The brake pedal cuts the motor and switches the model to the brake material.
        Host.KeyDown(KeyCode.Z);
        Expect(0, 750, brake);
        Host.KeyUp(KeyCode.Z);
        Touch.Drag("btnGear", 0, 40); // R
        Assert.Equal(32f, cursor.localPosition.y);
        // R gives the same torques as D with the sign turned.
        Expect(-15, 0, light);
        BreakAccelButton pedals = Ui("btnBreakAccel").GetComponent<BreakAccelButton>();
        // The press goes straight to the pedal handler, aimed at the accelerator image, which
        // counts as pressing the accelerator.
        pedals.OnPointerDown(new PointerEventData() { pointerCurrentRaycast = new RaycastResult() { gameObject = pedals._imgAccel.gameObject } });
        Expect(-150, 0, light);
        pedals.OnPointerUp(new PointerEventData());
        Touch.Drag("btnGear", 0, -50); // between R and D: snaps to N
        Assert.Equal(-32f, cursor.localPosition.y);
        // N behaves like P: no motor, brake 750.
        Expect(0, 750, light);

        // The wheel: a turn to the right steers the front pair only.
        Touch.Drag("imgGrip", 100, 0);
        float angle = Ui("btnHand").GetComponent<HandleButton>().GetAngle();
        Assert.True(angle < -30, "wheel angle " + angle);
        Host.Step(0.02f);
        // The wheel's full 540 degrees maps to 40 degrees of steering, with the sign turned: a
        // wheel angle of -135 steers the front wheels 10 degrees.
        Assert.Equal(-angle * 40 / 540, Wheel("Front_L").steerAngle, 3);
        Assert.Equal(Wheel("Front_L").steerAngle, Wheel("Front_R").steerAngle);
        Assert.Equal(0f, Wheel("Rear_L").steerAngle);
    }

    [Fact]
    public void WheelClampsAtAndAHalfTurnsAndReturnsWhileTheCarMoves()
    {
        Play(5);
        HandleButton wheel = Ui("btnHand").GetComponent<HandleButton>();
        Vector2 center = wheel.transform.position;
        // A point 110 from the wheel's centre, degrees counted counterclockwise from the right.
        PointerEventData At(float degrees)
        {
            float r = degrees * Mathf.Deg2Rad;
            return new PointerEventData() { position = center + new Vector2(Mathf.Cos(r), Mathf.Sin(r)) * 110 };
        }
        wheel.OnPointerDown(At(90));
        // Steps of 30 degrees keep the direction of each drag clear; 720 degrees asked, clamped to
        // 540.
        for (int i = 1; i <= 24; i++) wheel.OnDrag(At(90 - i * 30)); // two turns clockwise
        Assert.Equal(-540f, wheel.GetAngle());
        wheel.OnPointerUp(At(90));
        Host.Step(0.02f);
        // 540 degrees is the full 40 degrees of steering.
        Assert.Equal(40f, Wheel("Front_L").steerAngle, 3);
        Game.Run(1f);
        Assert.Equal(-540f, wheel.GetAngle()); // a standing car keeps the wheel where it is
        // With the car moving the wheel returns on its own, all the way to 0 within 3.2 s of game
        // time.
        Car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 6);
        Game.Run(3.2f);
        Assert.Equal(0f, wheel.GetAngle());

        // A press about 14 from the centre lands on the hub, and a drag that starts there does not
        // turn the wheel.
        wheel.OnPointerDown(new PointerEventData() { position = center + new Vector2(10, 10) }); // the hub: the horn
        wheel.OnDrag(At(0));
        Assert.Equal(0f, wheel.GetAngle());
    }

    [Fact]
    public void CameraOrbitsCyclesItsTypesAndKeepsThemAfterTheStage()
    {
        // A folder of its own, so the saved hardware file can be read at the end.
        string data = Game.NewDataPath();
        Play(5, data);
        Transform target = Car.Find("Body/CameraRoot/MainCameraTarget");
        Transform camera = Ui("btnCamera");
        Vector3 before = target.localPosition;
        Assert.Equal(25f, before.magnitude, 3);
        // Orbiting changes the target's direction but keeps its distance at 25.
        Touch.Drag("btnCameraControl", 100, 0);
        Assert.NotEqual(before, target.localPosition);
        Assert.Equal(25f, target.localPosition.magnitude, 3);

        // Each tap steps to the next camera type; here the distance goes 25, 30, the driver's
        // seat, then 20.
        Touch.Tap("btnCamera");
        Assert.Equal(30f, target.localPosition.magnitude, 3);
        Assert.True(camera.Find("imgCamera2").gameObject.activeSelf && !camera.Find("imgCamera1").gameObject.activeSelf);
        Touch.Drag("btnGear", 0, 40); // R: 5 further back, and the rear camera on
        // Reverse moves the camera 5 further back, 30 to 35, and turns on the rear camera; leaving
        // R turns it off.
        Assert.Equal(35f, target.localPosition.magnitude, 3);
        Assert.True(Car.Find("Body/CameraRoot/BackCamera").GetComponent<Camera>().enabled);
        Touch.Drag("btnGear", 0, 100);
        Assert.False(Car.Find("Body/CameraRoot/BackCamera").GetComponent<Camera>().enabled);
        Touch.Tap("btnCamera"); // the driver's seat, with the mirrors
        // The driver's seat is not a distance but the fixed position stored at [0, 6] of the
        // camera table, and it turns on the side cameras.
        Assert.Equal(Consts.MetaInfo.playerCarCameraList[0, 6], target.localPosition);
        Assert.True(Car.Find("Body/CameraRoot/LeftCamera").GetComponent<Camera>().enabled);
        Touch.Tap("btnCamera");
        Assert.Equal(20f, target.localPosition.magnitude, 3);
        Assert.False(Car.Find("Body/CameraRoot/LeftCamera").GetComponent<Camera>().enabled);

        // The back key asks to leave; no plays on, yes goes to the menu and the camera is saved.
        Game.Key(KeyCode.Escape);
        Assert.True(Shows("Leave this stage?"));
        // The question pauses play; answering no resumes it.
        Assert.Equal(0, Time.timeScale);
        Touch.Tap("btnNo");
        Assert.Equal(1, Time.timeScale);
        Game.Key(KeyCode.Escape);
        Touch.Tap("btnYes");
        Game.RunUntil(() => Host.ActiveScene == MainScene.GetScenePath(), 5f, "menu");
        Assert.Equal(0, Main.GetHardWareInfo().cameraType);
        // The camera type is written to Json/hardwareInfo.json in the data folder on leaving.
        Assert.Contains("\"cameraType\":0", File.ReadAllText(Path.Combine(data, "Json", "hardwareInfo.json")));
    }

    [Fact]
    public void PatrolCarStopsWhileThePlayerIsInItsTrigger()
    {
        Play(5);
        Transform patrol = Map("Object/PatrolCar 1");
        Vector3 start = patrol.position;
        Game.Run(3f);
        Assert.NotEqual(start, patrol.position);
        Send("Object/PatrolCar 1", "OnTriggerEnter", Corner(0));
        // One frame lets the stop take effect before its position is recorded.
        Host.Step(1 / 60f);
        Vector3 stop = patrol.position;
        Game.Run(1f);
        Assert.Equal(stop, patrol.position);
        Send("Object/PatrolCar 1", "OnTriggerExit", Corner(0));
        Game.Run(1.5f);
        Assert.NotEqual(stop, patrol.position);
    }

    [Fact]
    public void ItemsAreTakenOnceAndCoinsStayTakenForTheStage()
    {
        // The same folder is reused at the end to see that a taken coin stays taken.
        string data = Game.NewDataPath();
        GameView view = Play(5, data);
        int gold = Main.GetUserGold();
        // A collider that is not the car's leaves the coin alone; the two corners that follow add
        // its gold only once.
        Send("Object/Item_Coin 2", "OnTriggerEnter", Map("Object/Object_Cone 1").GetComponent<Collider>()); // not the player
        Send("Object/Item_Coin 2", "OnTriggerEnter", Corner(0));
        Send("Object/Item_Coin 2", "OnTriggerEnter", Corner(1));
        // Unity destroys objects at the end of a frame, so the step is needed before the item is
        // gone from the hierarchy.
        Host.Step(1 / 60f);
        Assert.Null(Map("Object/Item_Coin 2"));
        Assert.Equal(gold + Consts.MetaInfo.stageCoin, Main.GetUserGold());
        // 2 is the bit mask with only coin index 1 set, stored in stage 5's entry.
        Assert.Equal(2, Main.GetUserInfo().stageGoldList[4]); // coin index 1 -> bit 1

        // A life item is only taken when there is a crash to undo.
        Send("Object/Item_Life 1", "OnTriggerEnter", Corner(0)); // no crash yet: left there
        Host.Step(1 / 60f);
        Assert.NotNull(Map("Object/Item_Life 1"));
        Crash("Object_Cone 1");
        Assert.Equal(1, view.GetCrashCount());
        Send("Object/Item_Life 1", "OnTriggerEnter", Corner(0));
        Host.Step(1 / 60f);
        Assert.Null(Map("Object/Item_Life 1"));
        // The life item takes back the one crash, 1 to 0.
        Assert.Equal(0, view.GetCrashCount());

        Play(5, data);
        // On a replay a taken coin stays hidden and the others come back.
        Assert.False(Map("Object/Item_Coin 2").gameObject.activeSelf);
        Assert.True(Map("Object/Item_Coin 1").gameObject.activeSelf);
    }

    [Fact]
    public void ThreeCrashesOfferToGoOnForGold()
    {
        GameView view = Play(5);
        // Sets gold to exactly 100; the difference may be negative.
        Main.AddGold(100 - Main.GetUserGold());
        // A bump does not count as a crash.
        Crash("Object_Bump 1");
        Assert.Equal(0, view.GetCrashCount());
        Crash("Object_Cone 1");
        Crash("Object_Wall 1"); // still immune: the car has not moved since
        Assert.Equal(1, view.GetCrashCount());
        // Moving the car ends its crash immunity, so the next crash counts.
        Roll();
        Crash("Object_Cone 1");
        Roll();
        Crash("Object_Cone 2");
        Assert.Equal(3, view.GetCrashCount());
        Assert.Equal(0, Time.timeScale);
        // The third counted crash pauses play and offers to go on for gold.
        Assert.True(Shows("Continue for 100 gold?"));
        Touch.Tap("btnYes");
        Assert.Equal(0, view.GetCrashCount());
        // Going on spends the 100 and clears the crash count.
        Assert.Equal(0, Main.GetUserGold());
        Assert.Equal(1, Time.timeScale);

        for (int i = 0; i < 3; i++) { Roll(); Crash("Object_Cone 1"); }
        // The second offer costs 200, twice the first, and with 0 gold it is refused.
        Assert.True(Shows("Continue for 200 gold?"));
        Touch.Tap("btnYes");
        Assert.True(Shows("Not enough gold."));
        // Refused, the OK button leaves the stage for the menu.
        Touch.Tap("btnYes2");
        Game.RunUntil(() => Host.ActiveScene == MainScene.GetScenePath(), 5f, "menu");
    }

    [Fact]
    public void AreasTurnGreenFacingTheirWayAndTheLastOneClearsTheStage()
    {
        string data = Game.NewDataPath();
        Play(2, data);
        int gold = Main.GetUserGold();
        Material yellow = Resources.Load<Material>("Materials/Line_Y"), green = Resources.Load<Material>("Materials/Line_G");
        Renderer line = Map("MissionObject/ParkingArea 1/Line").GetComponent<Renderer>();
        // The car goes into D first so the later move to P is a shift that ends the area.
        Touch.Drag("btnGear", 0, -100); // D
        // Three corners inside do not turn the line green.
        for (int i = 0; i < 3; i++) Send("MissionObject/ParkingArea 1", "OnTriggerEnter", Corner(i));
        Assert.Same(yellow, line.material);
        Assert.False(Ui("imgIn").gameObject.activeSelf);
        Car.eulerAngles = new Vector3(0, 180, 0); // all four corners in, but facing the wrong way
        Send("MissionObject/ParkingArea 1", "OnTriggerEnter", Corner(3));
        Assert.Same(yellow, line.material);
        // Corner 3 leaves and comes back once the heading is 60, which this area accepts where 180
        // was refused.
        Send("MissionObject/ParkingArea 1", "OnTriggerExit", Corner(3));
        Car.eulerAngles = new Vector3(0, 60, 0);
        Send("MissionObject/ParkingArea 1", "OnTriggerEnter", Corner(3));
        Assert.Same(green, line.material);
        Assert.True(Ui("imgIn").gameObject.activeSelf);

        Send("Object/Item_Star 1", "OnTriggerEnter", Corner(0));
        Send("Object/Item_Star 2", "OnTriggerEnter", Corner(0));
        Send("Object/Item_Coin 1", "OnTriggerEnter", Corner(0));
        // With the line green, shifting to P finishes the area and removes it.
        Touch.Drag("btnGear", 0, 100); // P finishes the area
        Assert.Null(Map("MissionObject/ParkingArea 1"));
        Assert.Equal("1", Ui("lblMission").GetComponent<UnityEngine.UI.Text>().text);

        // The turntable turns the car in P and is no mission.
        for (int i = 0; i < 4; i++) Send("MissionObject/TurnTable 1", "OnTriggerEnter", Corner(i));
        float yaw = Car.eulerAngles.y;
        Game.Run(0.5f);
        Assert.NotEqual(yaw, Car.eulerAngles.y);
        // All four corners leave so the turntable stops turning the car before the last area.
        for (int i = 0; i < 4; i++) Send("MissionObject/TurnTable 1", "OnTriggerExit", Corner(i));

        Car.eulerAngles = new Vector3(0, 180, 0);
        // The gear is still P from the first area; at heading 180 all four corners clear the
        // stage.
        for (int i = 0; i < 4; i++) Send("MissionObject/ParkingArea 2", "OnTriggerEnter", Corner(i));
        Game.RunUntil(() => Game.View<RewardPopup>() != null, 1f, "the reward");
        Assert.True(Shows("Stage clear!"));
        Assert.True(Shows("10"));
        Assert.Equal(3, Main.GetStageStar(2));
        // The stage adds 10 gold in total over what the player had when it started.
        Assert.Equal(gold + 10, Main.GetUserGold());
        Assert.Contains("Achievement STAGE1 100", MonoSingleton<AdaptManager>.Instance.requests);
        // 4 is the sum of the saved stars, 1 for stage 1 and 3 for stage 2.
        Assert.Contains("Leaderboard STAR 4", MonoSingleton<AdaptManager>.Instance.requests);
        Touch.Tap("btnYes2");
        Game.RunUntil(() => Host.ActiveScene == MainScene.GetScenePath(), 5f, "menu");
        Game.Run(0.5f);
        // The menu shows the same total, 4 of 18 stars, and the new gold.
        Assert.True(Shows("4 / 18") && Shows((gold + 10).ToString()));
        Assert.Contains("\"starList\":[1,3]", File.ReadAllText(Path.Combine(data, "Json", "userInfo.json")));
    }
}
