/*
 * Holds the player's save data (UserInfo) and device settings (HardWareInfo) in memory and is
 * where the game reads and changes them. Initialize loads the uuid and both records through
 * FileManager, applies audio and screen settings, then reports ids to AdaptManager. Game actions
 * such as clearing stages, buying items or cars and collecting rewards change _userInfo and
 * usually persist it at once with WriteUserInfo, while AddGold and AddItem only change memory.
 * Achievements and leaderboards are pushed from the same counters, and ad pacing and the review
 * prompt both depend on how far the player has cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainManager : MonoSingleton<MainManager> {
    private Consts.UserInfo _userInfo;
    private Consts.HardWareInfo _hardInfo;

    public string appName;
    public Consts.LANGUAGE language;
    public bool isFirstTime;
    /// <summary>
    /// Points gathered toward the next full-screen ad; reset to 0 each time one is shown.
    /// </summary>
    private int adsFullPoint;
    /// <summary>
    /// Toggled between 0 and 1 by ChangeSocialMedia.
    /// </summary>
    private int socialMedia;
    /// <summary>
    /// Both flags must be true for a rewarded video. The second starts false, so SetVideoAds(true,
    /// 1) must be called before the first video.
    /// </summary>
    private bool adsVideoReady1 = true;
    private bool adsVideoReady2;
    public List<string> InAppPriceList = new List<string>(){"buy", "buy", "buy", "buy", "buy", "buy"};
    public bool signIn;

    public string packageName = "com.velrovo.parkingking";
    public string iosPackageName = "YOUR_IOS_APP_ID";
    public string nation = string.Empty;
    public string appVersion = "1.0.0";
    public string uuid = string.Empty;

    public bool multiPlaying;
    public bool multiEnemyDisconnect;
    public bool multiMyRematch;
    public bool multiEnemyRematch;

    public void Init()
    {
        // Only Korean and Japanese map to their own language; every other system language falls
        // back to EN.
        if (Application.systemLanguage == SystemLanguage.Korean)
            language = Consts.LANGUAGE.KR;
        else if (Application.systemLanguage == SystemLanguage.Japanese)
            language = Consts.LANGUAGE.JA;
        else
            language = Consts.LANGUAGE.EN;
    }

    protected override void Initialize()
    {
        // The loads come first because the audio volumes below read _hardInfo.
        InitUUIDFromFile();

        InitUserInfo();

        InitHardInfo();

        AudioManager.Instance.SetVolumeBGM(_hardInfo.sound_bgm ? 1f : 0);
        AudioManager.Instance.SetVolumeSFX(_hardInfo.sound_eff ? 1f : 0);

        Debug.Log("ScreenInit : " + Screen.safeArea);

        Screen.SetResolution(1280, 720, true);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (Consts.MetaInfo.debugFrame)
        {
            FPSDisplayScript.Instance.Start();
        }

        Application.targetFrameRate = 60;

        // The uuid is sent after InitUUIDFromFile has set it.
        AdaptManager.Instance.SendUUID();
        AdaptManager.Instance.SendAppName();
        AdaptManager.Instance.SendAppVersion();

        GdprManager gdpr = GdprManager.Instance;
        MoreManager more = MoreManager.Instance;

        GdprManager.Instance.checkGdprOn();
    }

    /// <summary>
    /// Returns true when a stored uuid was found, and false when a new one had to be created and
    /// saved.
    /// </summary>
    private bool InitUUIDFromFile()
    {
        this.uuid = FileManager.Instance.ReadUUID();

        if(string.IsNullOrEmpty(this.uuid))
        {
            string createUUID = UUID.M_Create_UUID();
            Debug.Log("Create UUID : " + createUUID);

            // Keeps the 12 characters starting at index 24, so the created string must be at least
            // 36 characters long or Substring throws.
            this.uuid = createUUID.Substring(24, 12);
            Debug.Log("Create uuid : " + this.uuid);

            FileManager.Instance.WriteUUID(this.uuid);

            return false;
        }

        return true;
    }

    public void InitUserInfo()
    {
        // isFirstTime is filled through ref and is true only when no saved user file existed.
        _userInfo = FileManager.Instance.ReadUserInfo(ref this.isFirstTime);
    }

    public void InitHardInfo()
    {
        _hardInfo = FileManager.Instance.ReadHardInfo();
    }

    public Consts.UserInfo GetUserInfo()
    {
        return _userInfo;
    }

    public Consts.HardWareInfo GetHardWareInfo()
    {
        return _hardInfo;
    }

    /// <summary>
    /// isGooSave also asks AdaptManager to push a Google Play save after the local write.
    /// </summary>
    public void WriteUserInfo(bool isGooSave = false)
    {
        FileManager.Instance.WriteUserInfo(_userInfo);

        if(isGooSave)
        {
            AdaptManager.Instance.SendGooglePlaySave();
        }
    }

    public void WriteHardInfo()
    {
        FileManager.Instance.WriteHardInfo(_hardInfo);
    }


    /// <summary>
    /// type selects the group: 0 for stages, 1 for multiplayer wins, 2 for challenges and -1 for
    /// all three. Each passed threshold is sent as 100, and the last achievement of each group gets
    /// the raw count as progress.
    /// </summary>
    public void CheckAchievement(int type = -1)
    {

        if(type == 0 || type == -1)
        {
            // Counts entries in starList, that is stages with a star entry, not the sum of stars.
            int stageClearCount = _userInfo.starList.Count;

            if(stageClearCount >= 1)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.STAGE1, 100);
            }
            if(stageClearCount >= 10)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.STAGE10, 100);
            }
            if(stageClearCount >= 50)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.STAGE50, 100);
            }
            if(stageClearCount >= 100)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.STAGE100, 100);
            }
            if(stageClearCount >= 200)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.STAGE200, 100);
            }
            if(stageClearCount >= 300)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.STAGE300, 100);
            }
            if(stageClearCount >= 400)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.STAGE400, 100);
            }
            if(stageClearCount >= 500)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.STAGE500, 100);
            }

            // For example, 250 entries send STAGE1 to STAGE200 as 100 and STAGE600 with 250.
            AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.STAGE600, stageClearCount);
        }

        if(type == 1 || type == -1)
        {
            int multiWinCount = 0;
            // score[0] holds multiplayer wins and score[1] the challenge count; a shorter list
            // counts as 0.
            if(_userInfo.score.Count >= 1)
            {
                multiWinCount = _userInfo.score[0];
            }

            if(multiWinCount >= 1)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.MULTI1, 100);
            }
            if(multiWinCount >= 5)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.MULTI5, 100);
            }
            if(multiWinCount >= 10)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.MULTI10, 100);
            }
            if(multiWinCount >= 50)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.MULTI50, 100);
            }

            AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.MULTI100, multiWinCount);
        }
        
        if(type == 2 || type == -1)
        {
            int missionStageCount = 0;
            if(_userInfo.score.Count >= 2)
            {
                missionStageCount = _userInfo.score[1];
            }

            if(missionStageCount >= 1)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.CHAL1, 100);
            }
            if(missionStageCount >= 25)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.CHAL25, 100);
            }
            if(missionStageCount >= 50)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.CHAL50, 100);
            }
            if(missionStageCount >= 500)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.CHAL500, 100);
            }
            if(missionStageCount >= 1000)
            {
                AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.CHAL1000, 100);
            }

            AdaptManager.Instance.SendAchievementRecode(Consts.ACHIEVEMENT.CHAL5000, missionStageCount);
        }
        
    }

    /// <summary>
    /// Uses the same type codes as CheckAchievement; the star board gets the sum of all stars.
    /// </summary>
    public void CheckLeaderboard(int type = -1)
    {
        if(type == 0 || type == -1)
        {
            //별
            int totalStar = GetTotalStar();
            AdaptManager.Instance.SendLeaderboardRecode(Consts.LEADERBOARD.STAR, totalStar);
        }

        if(type == 1 || type == -1)
        {
            int multiWinCount = 0;
            if(_userInfo.score.Count >= 1)
            {
                multiWinCount = _userInfo.score[0];
            }

            AdaptManager.Instance.SendLeaderboardRecode(Consts.LEADERBOARD.MULTI, multiWinCount);
        }
        
        if(type == 2 || type == -1)
        {
            int missionConpleteCount = 0;
            if(_userInfo.score.Count >= 2)
            {
                missionConpleteCount = _userInfo.score[1];
            }

            AdaptManager.Instance.SendLeaderboardRecode(Consts.LEADERBOARD.CHALLENGE, missionConpleteCount);
        }
    }

    public int GetStageCount()
    {
        return Consts.MetaInfo.stageCount;
    }

    /// <summary>
    /// stageNumber is 1-based, and a stage beyond the list reads as 0.
    /// </summary>
    public int GetStageGold(int stageNumber)
    {
        int stageIndex = stageNumber - 1;

        if( _userInfo.stageGoldList.Count <= stageIndex )
        {
            return 0;
        }

        return _userInfo.stageGoldList[stageIndex];
    }

    /// <summary>
    /// Pads with zeros up to the stage and keeps the larger of the old and new value, so the stored
    /// number never drops.
    /// </summary>
    public void SetStageGold(int stageNumber, int gold)
    {
        int stageIndex = stageNumber - 1;

        while( _userInfo.stageGoldList.Count <= stageIndex )
        {
            _userInfo.stageGoldList.Add(0);
        }

        _userInfo.stageGoldList[stageIndex] = Mathf.Max(gold, _userInfo.stageGoldList[stageIndex]);
    }

    public int GetTotalStar()
    {
        int totalStar = 0;

        for(int i = 0 ; i < _userInfo.starList.Count ; i++)
        {
            totalStar += _userInfo.starList[i];
        }

        return totalStar;
    }

    public int GetStageStar(int stageNumber)
    {
        int stageIndex = stageNumber - 1;

        if( _userInfo.starList.Count <= stageIndex )
        {
            return 0;
        }

        return _userInfo.starList[stageIndex];
    }

    /// <summary>
    /// Returns the reward points earned and saves with a Google Play push.
    /// </summary>
    public int ClearStage(int stageNumber, int starCount)
    {
        int stageIndex = stageNumber - 1;

        int preCount = GetStageStar(stageNumber);

        // Stages skipped in between are filled with 1, not 0, so they count as cleared with one
        // star.
        while( _userInfo.starList.Count <= stageIndex )
        {
            _userInfo.starList.Add(1);
        }

        _userInfo.starList[stageIndex] = Mathf.Max(starCount, _userInfo.starList[stageIndex]);

        int afterCount = GetStageStar(stageNumber);

        // StageRewardPointList[3] is a base award for every clear, and entries 0 to 2 pay for each
        // newly earned star. For example, a 1-star stage cleared with 3 stars adds list[1] +
        // list[2] + list[3]. A replay with no new star adds only list[3].
        int addPoint = Consts.MetaInfo.StageRewardPointList[3];

        for(int i = preCount ; i < afterCount ; i++)
        {
            addPoint += Consts.MetaInfo.StageRewardPointList[i];
        }

        AddRewardPresentScore(addPoint);

        WriteUserInfo(true);
 
        return addPoint;
    }

    // 아이템
    public int GetItem(int index)
    {
        // The bound is the length of ItemPriceList, not of itemList.
        if(Consts.MetaInfo.ItemPriceList.Count <= index)
            return 0;
        return _userInfo.itemList[index];
    }

    public bool BuyItem(int index)
    {
        if(Consts.MetaInfo.ItemPriceList.Count <= index)
            return false;
            
        if( _userInfo.gold < Consts.MetaInfo.ItemPriceList[index] )
        {
            //돈 부족
            return false;
        }

        // The price is taken only after the gold check passed, so gold cannot drop below zero
        // here.
        AddItem(index, 1);
        AddGold(-Consts.MetaInfo.ItemPriceList[index]);

        WriteUserInfo();

        return true;
    }

    public void AddItem(int index, int value)
    {
        _userInfo.itemList[index] += value;
    }

    public bool UseItem(int index)
    {
        if(Consts.MetaInfo.ItemPriceList.Count <= index)
            return false;

        if( _userInfo.itemList[index] <= 0 )
        {
            return false;
        }
                    
        AddItem(index, -1);
        AudioManager.Instance.PlaySFX("Sounds/SFX/Sn22");
        WriteUserInfo();
        return true;
    }

    /// <summary>
    /// The same stageGoldList entry serves as a bit mask of collected coins, with coin itemIndex at
    /// bit 2^itemIndex. For example, entry 5 with itemIndex 2 gives 5 &amp; 4 == 4, so the coin is
    /// taken and false is returned. The list is padded with zeros up to the stage.
    /// </summary>
    public bool GetStageCoinIsRemain(int stageNum, int itemIndex)
    {   
        bool canGet = true;

        while(_userInfo.stageGoldList.Count < stageNum )
        {
            _userInfo.stageGoldList.Add(0);
        }

        if((_userInfo.stageGoldList[stageNum-1] & (int)Mathf.Pow(2f, itemIndex) ) == (int)Mathf.Pow(2f, itemIndex))
        {
            canGet = false;
        }
        return canGet;
    }
    public void GetStageCoinItem(int stageNum, int itemIndex)
    {
        // Pays the fixed stageCoin gold and sets the coin's bit, so GetStageCoinIsRemain then
        // reports it as taken.
        AddGold(Consts.MetaInfo.stageCoin);
        while(_userInfo.stageGoldList.Count < stageNum)
        {
            _userInfo.stageGoldList.Add(0);
        }
        _userInfo.stageGoldList[stageNum-1] = _userInfo.stageGoldList[stageNum-1] | (int)Mathf.Pow(2f, itemIndex);
        WriteUserInfo();
    }

    // 인앱결제 
    public void BuyInapp(int index)
    {
        AddGold(Consts.MetaInfo.InAppGoldList[index]);

        AudioManager.Instance.PlaySFX("Sounds/SFX/Sn11");

        WriteUserInfo();
    }
    
    /// <summary>
    /// Counts past the end of ContinueGoldList reuse the last price. With three prices, a fifth
    /// continue costs ContinueGoldList[2].
    /// </summary>
    public int ContinueGold(int continueCount)
    {
        if(Consts.MetaInfo.ContinueGoldList.Count <= continueCount)
        {
            continueCount = Consts.MetaInfo.ContinueGoldList.Count-1;
        }

        return Consts.MetaInfo.ContinueGoldList[continueCount];
    }

    public bool ContinueGame(int continueCount)
    {
        if( _userInfo.gold < ContinueGold(continueCount) )
        {
            //돈 부족
            return false;
        }
        // Not written to file here; the gold change stays in memory until the next WriteUserInfo.
        AddGold(-this.ContinueGold(continueCount));
        return true;
    }

    public int GetUserGold()
    {
        return _userInfo.gold;
    }
    /// <summary>
    /// Negative values spend gold. No lower bound is checked and nothing is saved.
    /// </summary>
    public void AddGold(int gold)
    {
        _userInfo.gold += gold;
    }


    /// <summary>
    /// reviewCount indexes ReviewStageList, whose values are 0-based starList indexes. The popup is
    /// allowed once that stage has a star, and never after the list is used up.
    /// </summary>
    public bool GetCanReviewPopup()
    {
        if(Consts.MetaInfo.ReviewStageList.Count <= _userInfo.reviewCount )
            return false;
        if(_userInfo.starList.Count <= Consts.MetaInfo.ReviewStageList[_userInfo.reviewCount])
            return false;

        if(_userInfo.starList[Consts.MetaInfo.ReviewStageList[_userInfo.reviewCount]] > 0)
            return true;
        
        return false;
    }

    public void SetReview(bool isOk)
    {
        if(isOk)
        {
            // Accepting skips one further review point: from reviewCount 0, an accept moves to 2
            // and a decline to 1.
            _userInfo.reviewCount += 2;
        }
        else
        {
            _userInfo.reviewCount += 1;
        }
        WriteUserInfo();
    }

    public int GetRewardPresentScore()
    {
        return _userInfo.rewardScore;
    }

    /// <summary>
    /// RewardItemList is read as pairs, where y is the score step to the next reward and x the
    /// reward. The loop walks the running total of steps, cycling through the list, and collects
    /// each reward whose threshold lies in (preScore, afterScore]. It stops only once the total
    /// passes afterScore, so the y values must sum to more than zero.
    /// </summary>
    public void AddRewardPresentScore(int score)
    {
        int preScore = _userInfo.rewardScore;

        _userInfo.rewardScore += score;

        int afterScore = _userInfo.rewardScore;

        List<int> rewardList = new List<int>();

        int nextIndex = 0;
        int value = 0;

        do 
        {
            value += (int)Consts.MetaInfo.RewardItemList[nextIndex].y;

            if(preScore < value && value <= afterScore)
            {
                rewardList.Add((int)Consts.MetaInfo.RewardItemList[nextIndex].x);
            }

            // For example, with steps 10 and 20, preScore 25 and 10 added, the totals 10, 30 and
            // 40 give one reward (the second pair, at 30). The stored score then becomes 35 % 30 =
            // 5.
            nextIndex = (nextIndex + 1) % Consts.MetaInfo.RewardItemList.Count;
        }while(value <= afterScore);
        
        for(int i = 0 ; i < rewardList.Count ; i++)
        {
            // Rewards below 10 are a count of item 0; larger values are gold.
            if(rewardList[i] < 10)
            {
                AddItem(0, rewardList[i]);
            }
            else
            {
                AddGold(rewardList[i]);
            }
        }

        int totalRewardScore = 0;
        for(int i = 0 ; i < Consts.MetaInfo.RewardItemList.Count ; i++)
        {
            totalRewardScore += (int)Consts.MetaInfo.RewardItemList[i].y;
        }

        // Keeps the score within one cycle of the list, matching the loop, which always starts
        // from the first entry.
        _userInfo.rewardScore %= totalRewardScore;
    }

    public void ClearChallenge(int missionCount)
    {
        // Pays challengeReward times 1 + 2 + ... + missionCount, so 3 missions give 6 times the
        // reward. n(n+1) is always even, so the division is exact.
        AddGold(missionCount * (missionCount+1) / 2 * Consts.MetaInfo.challengeReward);
        WriteUserInfo();
    }

    public int GetCarIndex()
    {
        return _userInfo.carIndex;
    }

    /// <summary>
    /// Only owned cars can be selected; otherwise it returns false without saving.
    /// </summary>
    public bool SetCarIndex(int carIndex)
    {
        if( !GetHaveACar(carIndex) )
        {
            return false;
        }
        _userInfo.carIndex = carIndex;
        AudioManager.Instance.PlaySFX("Sounds/SFX/Sn12");
        WriteUserInfo();

        return true;
    }

    public bool GetHaveACar(int carIndex)
    {
        return _userInfo.carList[carIndex];
    }

    public int GetCarPrice(int carIndex)
    {
        return Consts.MetaInfo.playerCarPriceList[carIndex];
    }

    /// <summary>
    /// Fails when the car is already owned or gold is short. On success, gold is spent, the car is
    /// marked owned and the data is saved.
    /// </summary>
    public bool BuyCar(int carIndex)
    {
        if( GetHaveACar(carIndex) )
        {            
            return false;
        }
        if( _userInfo.gold < GetCarPrice(carIndex) )
        {
            return false;
        }

        AudioManager.Instance.PlaySFX("Sounds/SFX/Sn10");
        AddGold(-GetCarPrice(carIndex));
        _userInfo.carList[carIndex] = true;
        WriteUserInfo();

        return true;
    }

    public int GetMultiStage()
    {
        // int Random.Range excludes the upper bound, so this yields 1 to multiStageCount.
        return Random.Range(1, Consts.MetaInfo.multiStageCount+1);
    }

    // 멀티 플레이
    public void ClearMulti(bool isWin)
    {
        if(isWin)
        {
            AddGold(Consts.MetaInfo.multiReward);
            WriteUserInfo();
        }
    }
    
    public string GetMultiFakeName()
    {
        string returnName;
        int nameRandomIndex = Random.Range(0, Consts.MetaInfo.multiFakeName.Count); 
        returnName = Consts.MetaInfo.multiFakeName[nameRandomIndex];
        // Appends a number from 0 to multiFakeNumber inclusive.
        returnName += Random.Range(0, Consts.MetaInfo.multiFakeNumber+1);

        return returnName;
    }

    public string GetMultiFakeNation()
    {
        int nameRandomIndex = Random.Range(0, Consts.MetaInfo.multiFakeNation.Count);
        return Consts.MetaInfo.multiFakeNation[nameRandomIndex];
    }

    /// <summary>
    /// Pads score to at least two entries (wins, challenges). index must be 0 or 1 unless the list
    /// is already longer.
    /// </summary>
    public void SetAddScore(int index, int count = 1)
    {
        while(_userInfo.score.Count < 2)
        {
            _userInfo.score.Add(0);
        }
        _userInfo.score[index] += count;
        WriteUserInfo();
    }

    public bool GetCanGetTimeReward()
    {
        System.DateTime now = System.DateTime.Now;
        // lastAccessTimeReward holds DateTime ticks. A value of 0 gives the earliest DateTime, so
        // a fresh save can collect at once. Local time is used on both sides.
        System.DateTime compTime = new System.DateTime(_userInfo.lastAccessTimeReward);
        
        double diff = (now - compTime).TotalSeconds;

        if(diff > Consts.MetaInfo.timeRewardDelayTime)
        {
            return true;
        }

        return false;
    }

    public bool GetTimeReward()
    {
        if(GetCanGetTimeReward())
        {
            // Stores the claim time before paying, so the next claim waits the full delay.
            _userInfo.lastAccessTimeReward = System.DateTime.Now.Ticks;
            AddGold(Consts.MetaInfo.TimeRewardGold);
            WriteUserInfo();
            return true;
        }
        return false;
    }

    // 게임설정
    public bool GetAudioBgm()
    {
        return _hardInfo.sound_bgm;
    }
    public void SetAudioBgm(bool isOn)
    {
        _hardInfo.sound_bgm = isOn;
        AudioManager.Instance.SetVolumeBGM(isOn?1f:0f);
        WriteHardInfo();
    }
    public bool GetAudioEff()
    {
        return _hardInfo.sound_eff;
    }
    public void SetAudioEff(bool isOn)
    {
        _hardInfo.sound_eff = isOn;
        AudioManager.Instance.SetVolumeSFX(isOn?1f:0f);
        WriteHardInfo();
    }
    public int GetControlType()
    {
        return _hardInfo.controlType;
    }
    public void SetControlType(int type)
    {
        _hardInfo.controlType = type;
        WriteHardInfo();
    }

    public void SetAgreeKr(bool isAgree)
    {
        _hardInfo.isAgreeKr = isAgree;
        // Writes through FileManager directly, with the same effect as WriteHardInfo.
        FileManager.Instance.WriteHardInfo(_hardInfo);
    }
    public bool GetAgreeKr()
    {
        return _hardInfo.isAgreeKr;
    }

    public void ChangeSocialMedia()
    {
        this.socialMedia = 1 - this.socialMedia;
    }

    public int GetSocialMedia()
    {
        return this.socialMedia;
    }
    
    public void SetVideoAds(bool isReady, int index = 0)
    {
        if(index == 0)
            this.adsVideoReady1 = isReady;
        else if(index == 1)
            this.adsVideoReady2 = isReady;
    }

    public bool GetReadyVideoAds()
    {
        return this.adsVideoReady1 && this.adsVideoReady2;
    }

    public bool ShowVideoAds()
    {
        if(GetReadyVideoAds())
		{
			// Only the first flag is cleared, so the next video needs SetVideoAds(true, 0) again.
			SetVideoAds(false, 0);
            AdaptManager.Instance.SendRewardAd();

            return true;
		}

        return false;
    }

    /// <summary>
    /// While review points remain, full ads wait until the current review stage has a star. Each
    /// call adds the points for pointType, and reaching adsFullShowPoint shows the ad and resets to
    /// 0. For example, 3 points per call and a threshold of 10 show an ad on the fourth call,
    /// dropping the extra 2.
    /// </summary>
    public bool SetFullAds(int pointType)
    {        
        if(Consts.MetaInfo.ReviewStageList.Count > _userInfo.reviewCount )
        {
            if(_userInfo.starList.Count <= Consts.MetaInfo.ReviewStageList[_userInfo.reviewCount])
                return false;
            if(_userInfo.starList[Consts.MetaInfo.ReviewStageList[_userInfo.reviewCount]] <= 0)
                return false;
        }

        // Out-of-range point types add nothing.
        if(pointType < 0 || pointType >= Consts.MetaInfo.adsFullAddPointList.Count)
        {
            return false;
        }

        adsFullPoint += Consts.MetaInfo.adsFullAddPointList[pointType];

        if(adsFullPoint >= Consts.MetaInfo.adsFullShowPoint)
        {
            adsFullPoint = 0;
            AdaptManager.Instance.SendFullAd();

            return true;
        }

        return false;
    }
}
