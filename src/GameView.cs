/*
 * Runs one drive as its HUD and referee. Initialize reads the mode and stage. SetChild2 then hooks
 * up the player and camera, counts the missions and, in multiplayer, loads a recorded run and
 * spawns an opponent car. It shows the camera popup, then a tutorial for stages 1–4, then starts
 * play. While playing, RefreshMission, AddCrashCount and GetItem update the counts and decide when
 * the run ends. Pause and StartPlay set Time.timeScale. _isEnd stops mission changes from being
 * handled once a result is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameView : ViewBase
{
    /// <summary>
    /// The third crash ends the run: a stage offers a continue, while challenge and multiplayer end
    /// at once.
    /// </summary>
    protected const int CRASH_MAX = 3;

    protected Text _lblStage;
    protected Text _lblMission;
    protected Text _lblCrash;
    protected Text _lblName1;
    protected Text _lblName2;
    protected GameObject _imgIn;
    protected GearButton _btnGear;
    protected HandleButton _btnHand;
    protected BreakAccelButton _btnBreakAccel;
    protected CameraControlButton _btnCameraControl;
    protected Transform _btnCamera;

    protected GameMode _gameMode;
    protected int _stageNumber;
    protected PlayerController _player;
    protected int _missionLeft;
    protected int _missionDone;
    protected int _crashCount;
    protected int _continueCount;
    /// <summary>
    /// Stars picked up this run. Clearing a stage awards 1 + stars, clamped to 1–3.
    /// </summary>
    protected int _starCount;
    protected int _gold;
    protected bool _isPlay;
    protected bool _isEnd;

    protected Consts.RecordCar _record = new Consts.RecordCar();
    /// <summary>
    /// Stays null outside multiplayer. _enemyCar is then null too, which keeps FixedUpdate from
    /// replaying.
    /// </summary>
    protected Consts.RecordCar _enemyRecord;
    protected Transform _enemyCar;
    protected int _enemyIndex;

    public static string GetViewName() { return "GameView"; }

    protected override void SetChild()
    {
        _lblStage = transform.Find("lblStage").GetComponent<Text>();
        _lblMission = transform.Find("lblMission").GetComponent<Text>();
        _lblCrash = transform.Find("lblCrash").GetComponent<Text>();
        _lblName1 = transform.Find("lblName1").GetComponent<Text>();
        _lblName2 = transform.Find("lblName2").GetComponent<Text>();
        _imgIn = transform.Find("imgIn").gameObject;
        _btnGear = transform.Find("btnGear").GetComponent<GearButton>();
        _btnHand = transform.Find("btnHand").GetComponent<HandleButton>();
        _btnBreakAccel = transform.Find("btnBreakAccel").GetComponent<BreakAccelButton>();
        _btnCameraControl = transform.Find("btnCameraControl").GetComponent<CameraControlButton>();
        _btnCamera = transform.Find("btnCamera");
    }

    public override void Initialize(Dictionary<string, object> options)
    {
        SetChild();
        // Options must hold "gameMode" as a GameMode and "stageNumber" as an int. A missing key or
        // another boxed type throws.
        _gameMode = (GameMode)options["gameMode"];
        _stageNumber = (int)options["stageNumber"];

        bool isMulti = _gameMode == GameMode.GM_MULTI;
        _lblName1.gameObject.SetActive(isMulti);
        _lblName2.gameObject.SetActive(isMulti);
        if (options.ContainsKey("name1"))
        {
            _lblName1.text = (string)options["name1"];
        }
        if (options.ContainsKey("name2"))
        {
            _lblName2.text = (string)options["name2"];
        }
        // For example, challenge shows "CHALLENGE", multiplayer shows "VS", and stage 3 shows
        // "STAGE 3".
        _lblStage.text = _gameMode == GameMode.GM_CHALLENGE ? "CHALLENGE" : isMulti ? "VS" : "STAGE " + _stageNumber;
        _imgIn.SetActive(false);
    }

    // After GameScene has built the map: controls to the player, the camera, the missions, then the fly-over.
    public void SetChild2()
    {
        Transform root = GameObject.Find("GameRoot").transform;
        // Expects the player car as the first child of GameRoot/Player.
        _player = root.Find("Player").GetChild(0).GetComponent<PlayerController>();
        _player.SetButton();
        _btnCameraControl.SetCamera();
        _missionLeft = CountMission();

        if (_gameMode == GameMode.GM_MULTI)
        {
            try
            {
                // A missing or unreadable record becomes an empty RecordCar. The opponent then
                // never moves and never finishes, because FixedUpdate's index check fails from the
                // start.
                _enemyRecord = FileManager.Instance.ReadRecordCar(_stageNumber);
            }
            catch (System.Exception e)
            {
                Debug.Log("No recorded run: " + e.Message);
                _enemyRecord = new Consts.RecordCar();
            }
            // The opponent's car model is picked at random and does not depend on the record.
            string car = Consts.MetaInfo.playerCarList[Random.Range(0, Consts.MetaInfo.playerCarList.Count)];
            _enemyCar = Instantiate(Resources.Load<GameObject>("Prefabs/Ingame/Object/" + car), root).transform;
            _enemyCar.name = "RecordCar";
        }

        RefreshLabel();
        Refresh();

        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("exit", (Consts.LambdaFunc)ShowTutorial);
        // The camera fly-over runs first, and its exit callback leads on to ShowTutorial.
        MonoSingleton<UIManager>.Instance.Show<CameraMovePopup>(dic);
    }

    private void ShowTutorial()
    {
        // Only stage mode with stage number 4 or lower gets a tutorial. Everything else starts
        // play straight away.
        if (_gameMode != GameMode.GM_STAGE || _stageNumber > 4)
        {
            StartPlay();
            return;
        }
        Transform[] targets = { _btnCameraControl.transform, _btnGear.transform, _btnHand.transform, _btnBreakAccel.transform };
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("stageNum", _stageNumber);
        // Stage n points at targets[n-1], so stage 3 points at the steering control. The position
        // is given in this view's local space.
        dic.Add("targetPos", transform.InverseTransformPoint(targets[_stageNumber - 1].position));
        dic.Add("exit", (Consts.LambdaFunc)StartPlay);
        MonoSingleton<UIManager>.Instance.Show<TutorialPopup>(dic);
    }

    private void StartPlay()
    {
        _isPlay = true;
        // Pause sets timeScale to 0, which stops Unity's FixedUpdate, so replay and recording halt
        // as well. This line resumes them.
        Time.timeScale = 1;
    }

    private void Pause()
    {
        _isPlay = false;
        Time.timeScale = 0;
    }

    private void End()
    {
        // Unlike FailStage's plain Pause, End also sets _isEnd, so later mission changes are
        // ignored.
        Pause();
        _isEnd = true;
    }

    // Parking areas still under MissionObject, turntables left out.
    private int CountMission()
    {
        int count = 0;
        foreach (Transform area in GameObject.Find("GameRoot").transform.Find("MissionObject"))
        {
            ParkingArea parking = area.GetComponent<ParkingArea>();
            if (parking != null && !parking._isRotate)
            {
                count++;
            }
        }
        return count;
    }

    private void RefreshLabel()
    {
        _lblMission.text = _missionLeft.ToString();
        // For example, two crashes show "2/3".
        _lblCrash.text = _crashCount + "/" + CRASH_MAX;
    }

    // The HUD: pedal images, the camera type icon, the rear camera in R and the mirrors in the driver's view.
    public void Refresh()
    {
        int pedal = _btnBreakAccel.GetCursor();
        // Pedal cursor 1 shows the pressed accelerator image and 2 the pressed brake. Any other
        // value shows both idle images at full alpha.
        _btnBreakAccel._imgAccel.color = new Color(1, 1, 1, pedal == 1 ? 0.01f : 1f);
        _btnBreakAccel._imgAcceling.color = new Color(1, 1, 1, pedal == 1 ? 1f : 0.01f);
        _btnBreakAccel._imgBreak.color = new Color(1, 1, 1, pedal == 2 ? 0.01f : 1f);
        _btnBreakAccel._imgBreaking.color = new Color(1, 1, 1, pedal == 2 ? 1f : 0.01f);

        int type = _btnCameraControl.GetCameraType();
        for (int i = 0; i < _btnCamera.childCount; i++)
        {
            // One icon child per camera type, with the child index equal to the type.
            _btnCamera.GetChild(i).gameObject.SetActive(i == type);
        }

        // Before SetChild2 there is no player, so only the pedals and the camera icon are updated.
        if (_player == null)
        {
            return;
        }
        Transform cameraRoot = _player.transform.GetChild(0).Find("CameraRoot");
        cameraRoot.Find("BackCamera").GetComponent<Camera>().enabled = _btnGear.GetCursor() == 2;
        cameraRoot.Find("LeftCamera").GetComponent<Camera>().enabled = type == 3;
        cameraRoot.Find("RightCamera").GetComponent<Camera>().enabled = type == 3;
    }

    public void RefreshMission(bool isIn, bool isChange)
    {
        // The in-area marker follows isIn even after the run has ended.
        _imgIn.SetActive(isIn);
        if (!isChange || _isEnd)
        {
            return;
        }
        int left = CountMission();
        // If the count has not changed, nothing happens. Otherwise the completed count grows by
        // the drop: going from 5 left to 3 adds 2.
        if (left == _missionLeft)
        {
            return;
        }
        _missionDone += _missionLeft - left;
        _missionLeft = left;
        RefreshLabel();
        if (left > 0)
        {
            return;
        }

        // The run ends only once no missions are left.
        if (_gameMode == GameMode.GM_STAGE)
        {
            ClearStage();
        }
        else if (_gameMode == GameMode.GM_CHALLENGE)
        {
            EndChallenge();
        }
        else
        {
            // Every mode other than stage and challenge, GM_NORMAL included, reaches this branch
            // and ends as a multiplayer win.
            EndMulti(true);
        }
        if (Consts.MetaInfo.debugRecord)
        {
            // With debugRecord on, the player's path is saved under this stage number. That is the
            // file that ReadRecordCar(_stageNumber) loads for a multiplayer opponent.
            FileManager.Instance.WriteRecordCar(_record, _stageNumber);
        }
    }

    public void AddCrashCount(Vector3 point)
    {
        // Crashes are not counted during the fly-over, the tutorial, popups or after the end,
        // because _isPlay is false then.
        if (!_isPlay)
        {
            return;
        }
        _crashCount++;
        RefreshLabel();
        if (_crashCount < CRASH_MAX)
        {
            return;
        }

        // FailStage only pauses, so a bought continue can resume the same run.
        if (_gameMode == GameMode.GM_STAGE)
        {
            FailStage();
        }
        else if (_gameMode == GameMode.GM_CHALLENGE)
        {
            EndChallenge();
        }
        else
        {
            EndMulti(false);
        }
    }

    public int GetCrashCount()
    {
        return _crashCount;
    }

    public void GetItem(ItemObject.ItemType type, int index)
    {
        // A coin adds stageCoin to this run's gold. In stage mode MainManager gets the coin's
        // index with the stage; other modes add the gold and save at once.
        if (type == ItemObject.ItemType.coin)
        {
            _gold += Consts.MetaInfo.stageCoin;
            if (_gameMode == GameMode.GM_STAGE)
            {
                MonoSingleton<MainManager>.Instance.GetStageCoinItem(_stageNumber, index);
            }
            else
            {
                MonoSingleton<MainManager>.Instance.AddGold(Consts.MetaInfo.stageCoin);
                MonoSingleton<MainManager>.Instance.WriteUserInfo();
            }
        }
        else if (type == ItemObject.ItemType.star)
        {
            _starCount++;
        }
        else if (_crashCount > 0)
        {
            _crashCount--;
        }
        RefreshLabel();
    }

    void FixedUpdate()
    {
        if (!_isPlay)
        {
            return;
        }
        if (Consts.MetaInfo.debugRecord)
        {
            // With debugRecord on, one position and angle are stored per fixed step, building the
            // list a later replay walks through.
            _record.listPosition.Add(_player.transform.position);
            _record.listEulerAngles.Add(_player.transform.eulerAngles);
        }
        // The opponent's run: one recorded position and angle per fixed step; its last one means it finished first.
        if (_enemyCar != null && _enemyIndex < _enemyRecord.listPosition.Count)
        {
            _enemyCar.position = _enemyRecord.listPosition[_enemyIndex];
            _enemyCar.eulerAngles = _enemyRecord.listEulerAngles[_enemyIndex];
            // Applying the last recorded frame ends the race as a loss. If the player has already
            // ended the run, _isPlay is false and this code is never reached.
            if (++_enemyIndex == _enemyRecord.listPosition.Count)
            {
                EndMulti(false);
            }
        }
    }

    private void ClearStage()
    {
        End();
        MainManager main = MonoSingleton<MainManager>.Instance;
        // For example, 0 stars gives 1, 1 star gives 2, and 2 or more stars give 3.
        main.ClearStage(_stageNumber, Mathf.Clamp(1 + _starCount, 1, 3));
        // The same index is used for each mode: 0 for stage, 1 for multiplayer, 2 for challenge.
        main.CheckAchievement(0);
        main.CheckLeaderboard(0);
        ShowReward(TextList.STAGE_CLEAR, _gold, () =>
        {
            // When a review may be asked for, both answers are recorded with SetReview. Yes also
            // opens the store page for packageName, and either way the player returns to the main
            // scene.
            if (!main.GetCanReviewPopup())
            {
                GoMain(true);
                return;
            }
            ShowMessage(MessagePopupType.MP_TYPE_YESNO, GetText(TextList.GAME_REVIEW), () =>
            {
                main.SetReview(true);
                Application.OpenURL("market://details?id=" + main.packageName);
                GoMain(true);
            }, () =>
            {
                main.SetReview(false);
                GoMain(true);
            });
        });
    }

    private void FailStage()
    {
        Pause();
        MainManager main = MonoSingleton<MainManager>.Instance;
        // The continue price comes from ContinueGold for the number of continues already used, so
        // each continue in a run can cost more.
        string msg = string.Format(GetText(TextList.GAME_CONTINUE), main.ContinueGold(_continueCount));
        ShowMessage(MessagePopupType.MP_TYPE_YESNO, msg, () =>
        {
            // If paying fails, _isEnd is set and an OK message leads back to the main scene
            // without an ad. If it succeeds, the game saves, counts the continue, clears the
            // crashes and resumes.
            if (!main.ContinueGame(_continueCount))
            {
                _isEnd = true;
                ShowMessage(MessagePopupType.MP_TYPE_OK, GetText(TextList.NOT_ENOUGH_GOLD), null, null, () => GoMain(false));
                return;
            }
            main.WriteUserInfo();
            _continueCount++;
            _crashCount = 0;
            RefreshLabel();
            StartPlay();
        }, () => GoMain(false));
    }

    private void EndChallenge()
    {
        End();
        MainManager main = MonoSingleton<MainManager>.Instance;
        main.ClearChallenge(_missionDone);
        main.SetAddScore(1, _missionDone);
        main.CheckAchievement(2);
        main.CheckLeaderboard(2);
        // The reward is triangular in the missions completed. For example, 4 missions give 4×5/2 =
        // 10, times challengeReward 10 = 100, plus the run's gold.
        int gold = _missionDone * (_missionDone + 1) / 2 * Consts.MetaInfo.challengeReward + _gold;
        ShowReward(TextList.CHALLENGE_CLEAR, gold, () => GoMain(true));
    }

    private void EndMulti(bool isWin)
    {
        End();
        MainManager main = MonoSingleton<MainManager>.Instance;
        main.ClearMulti(isWin);
        if (isWin)
        {
            main.SetAddScore(0);
            main.CheckAchievement(1);
            main.CheckLeaderboard(1);
        }
        Dictionary<string, object> option = new Dictionary<string, object>();
        option.Add("isMulti", true);
        // A win pays multiReward plus the run's gold and a loss pays only the gold. "isMulti" is
        // passed on to the main scene's load.
        ShowReward(isWin ? TextList.MULTI_WIN : TextList.MULTI_LOSE, (isWin ? Consts.MetaInfo.multiReward : 0) + _gold, () => GoMain(true, option));
    }

    private void GoMain(bool isEnd, Dictionary<string, object> option = null)
    {
        _isEnd = true;
        // An ad can come only after a finished run, as decided by SetFullAds with mode index 0, 1
        // or 2. Leaving early passes false.
        bool ads = isEnd && MonoSingleton<MainManager>.Instance.SetFullAds((int)_gameMode - 1);
        MonoSingleton<SceneLoader>.Instance.SceneLoad(MainScene.GetScenePath(), 0, GameMode.GM_STAGE, ads, option);
    }

    private string GetText(TextList text)
    {
        return MonoSingleton<TextManager>.Instance.GetText(text);
    }

    private void ShowReward(TextList title, int gold, Consts.LambdaFunc ok)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("title", GetText(title));
        dic.Add("gold", gold);
        dic.Add("ok", ok);
        MonoSingleton<UIManager>.Instance.Show<RewardPopup>(dic);
    }

    private void ShowMessage(MessagePopupType type, string msg, Consts.LambdaFunc yes, Consts.LambdaFunc no, Consts.LambdaFunc ok = null)
    {
        // Every key is added even when its callback is null, so the popup always finds all five
        // keys.
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("type", type);
        dic.Add("msg", msg);
        dic.Add("yes", yes);
        dic.Add("no", no);
        dic.Add("ok", ok);
        MonoSingleton<UIManager>.Instance.Show<MessagePopup>(dic);
    }

    public override void BackKeyAction()
    {
        // The back key does nothing while play is stopped, for example during popups, the tutorial
        // or after the end. Otherwise it pauses and asks: yes leaves without an ad, no resumes.
        if (!_isPlay)
        {
            return;
        }
        Pause();
        ShowMessage(MessagePopupType.MP_TYPE_YESNO, GetText(TextList.GAME_EXIT), () => GoMain(false), StartPlay);
    }
}
