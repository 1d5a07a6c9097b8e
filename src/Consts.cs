/*
 * Holds constants and data shapes shared across the game. It has the language, achievement and
 * leaderboard enums, and serializable classes for player progress, device settings, a recorded run
 * and localized text. MetaInfo's static fields hold the tuning values that other classes read.
 * Those fields can be changed at run time: Program.Start replaces gdprCheckUrl before the first
 * scene loads. TextData turns a LANGUAGE value into a code through languageStrList, so the enum
 * and that list must stay in the same order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Consts
{
    public delegate void LambdaFunc();

    /// <summary>
    /// The order KR, JA, EN indexes languageStrList's "ko", "ja" and "en", so reorder both
    /// together.
    /// </summary>
    public enum LANGUAGE
    {
        KR,
        JA,
        EN,
    }

    public enum ACHIEVEMENT
    {
        STAGE1, STAGE10, STAGE50, STAGE100, STAGE200, STAGE300, STAGE400, STAGE500, STAGE600,
        MULTI1, MULTI5, MULTI10, MULTI50, MULTI100,
        CHAL1, CHAL25, CHAL50, CHAL500, CHAL1000, CHAL5000,
    }

    public enum LEADERBOARD
    {
        STAR,
        MULTI,
        CHALLENGE,
    }

    [Serializable]
    public class UserInfo
    {
        public int saveCount;
        public int gold;
        public List<int> starList = new List<int>();
        public List<int> stageGoldList = new List<int>();
        public List<int> itemList = new List<int>() { 0 };
        /// <summary>
        /// There are two score slots. GameView passes 0 to SetAddScore on a multiplayer win and 1
        /// at the end of a challenge.
        /// </summary>
        public List<int> score = new List<int>() { 0, 0 };
        public int carIndex = 0;
        /// <summary>
        /// There is one flag per entry of playerCarList, and only the first car starts owned,
        /// matching its price of 0.
        /// </summary>
        public List<bool> carList = new List<bool>() { true, false, false };
        public int reviewCount;
        public int rewardScore;
        public long lastAccessTimeReward;
    }

    [Serializable]
    public class HardWareInfo
    {
        public bool sound_bgm = true;
        public bool sound_eff = true;
        public int controlType;
        public bool isAgreeKr;
        public int cameraType = 1;
        public float cameraYRot = 0.90757126f;
        public float cameraXRot = -(5 * Mathf.PI / 10);
    }

    [Serializable]
    public class RecordCar
    {
        /// <summary>
        /// Both lists get one entry per GameView fixed step. Replay indexes both with one counter,
        /// so they must keep the same length.
        /// </summary>
        public int length;
        public List<Vector3> listPosition = new List<Vector3>();
        public List<Vector3> listEulerAngles = new List<Vector3>();
    }

    [Serializable]
    public class TextData
    {
        public List<string> ko = new List<string>();
        public List<string> ja = new List<string>();
        public List<string> en = new List<string>();

        public List<string> GetLanguage(LANGUAGE language)
        {
            return GetLanguage(MetaInfo.languageStrList[(int)language]);
        }

        /// <summary>
        /// Any code other than "ko" or "ja", including null, falls back to English.
        /// </summary>
        public List<string> GetLanguage(string language)
        {
            if (language == "ko") return ko;
            if (language == "ja") return ja;
            return en;
        }
    }

    public class MetaInfo
    {
        public static bool debugFrame = false;
        public static bool debugRecord = false;
        public static bool debugStageOpen = false;

        /// <summary>
        /// Replaced by the --gdpr-url setting in Program.Start when that setting is given.
        /// </summary>
        public static string gdprCheckUrl = "http://localhost:8080/country";
        public static string gdprPrivacyUrl = "http://localhost:8080/privacy";

        public static List<string> languageStrList = new List<string>() { "ko", "ja", "en" };

        public static int stageCount = 6;
        public static int scrollItemCount = 4;
        public static int stageCoin = 10;
        public static List<int> StageRewardPointList = new List<int>() { 10, 20, 30, 5 };
        public static List<Vector2> RewardItemList = new List<Vector2>() { new Vector2(1, 50), new Vector2(100, 50), new Vector2(2, 100), new Vector2(300, 100) };
        public static List<int> ItemPriceList = new List<int>() { 100 };
        public static List<int> InAppGoldList = new List<int>() { 1000, 3000, 5000, 12000, 30000, 80000 };
        public static List<int> ContinueGoldList = new List<int>() { 100, 200, 300 };
        public static List<int> ReviewStageList = new List<int>() { 2, 5 };
        public static int TimeRewardGold = 100;
        /// <summary>
        /// 4 × 60 × 60 = 14400 seconds.
        /// </summary>
        public static double timeRewardDelayTime = 4 * 60 * 60;

        /// <summary>
        /// GameView.GoMain passes (int)_gameMode - 1 to SetFullAds. That gives 0, 1 and 2 for
        /// stage, challenge and multiplayer, as many values as this list has.
        /// </summary>
        public static List<int> adsFullAddPointList = new List<int>() { 1, 2, 3 };
        public static int adsFullShowPoint = 5;
        public static float adsFullSceneChangeDelayTime = 0.5f;

        public static int challengeReward = 10;

        public static float crashImmunDistance = 5f;
        public static float patrolCarDelay = 2f;
        public static int startGear = 3;
        public static float toZeroHandleValue = 30f;

        public static List<string> playerCarList = new List<string>() { "Car_01", "Car_02", "Car_03" };
        public static List<int> playerCarPriceList = new List<int>() { 0, 500, 1500 };
        /// <summary>
        /// One row per car in playerCarList, in the same order. Each row holds four points at ±x
        /// and ±z.
        /// </summary>
        public static Vector3[,] playerCarAreaList = new Vector3[,] {
            { new Vector3(-0.9f, 0, 2f), new Vector3(0.9f, 0, 2f), new Vector3(-0.9f, 0, -2f), new Vector3(0.9f, 0, -2f) },
            { new Vector3(-1f, 0, 2.2f), new Vector3(1f, 0, 2.2f), new Vector3(-1f, 0, -2.2f), new Vector3(1f, 0, -2.2f) },
            { new Vector3(-1.1f, 0, 2.5f), new Vector3(1.1f, 0, 2.5f), new Vector3(-1.1f, 0, -2.5f), new Vector3(1.1f, 0, -2.5f) },
        };
        /// <summary>
        /// One row of eight vectors per car, in playerCarList order. The row for a new car must
        /// keep the same count.
        /// </summary>
        public static Vector3[,] playerCarCameraList = new Vector3[,] {
            { new Vector3(-1f, 1.2f, 0.5f), new Vector3(0, 200, 0), new Vector3(1f, 1.2f, 0.5f), new Vector3(0, 160, 0), new Vector3(0, 1.5f, -2f), new Vector3(10, 180, 0), new Vector3(0, 1.4f, 0.2f), new Vector3(5, 0, 0) },
            { new Vector3(-1.1f, 1.3f, 0.6f), new Vector3(0, 200, 0), new Vector3(1.1f, 1.3f, 0.6f), new Vector3(0, 160, 0), new Vector3(0, 1.6f, -2.2f), new Vector3(10, 180, 0), new Vector3(0, 1.5f, 0.2f), new Vector3(5, 0, 0) },
            { new Vector3(-1.2f, 1.5f, 0.8f), new Vector3(0, 200, 0), new Vector3(1.2f, 1.5f, 0.8f), new Vector3(0, 160, 0), new Vector3(0, 1.8f, -2.5f), new Vector3(10, 180, 0), new Vector3(0, 1.7f, 0.3f), new Vector3(5, 0, 0) },
        };

        public static int multiStageCount = 2;
        public static float multiWaitTime = 5f;
        public static float multiStartTime = 3f;
        public static int multiReward = 200;
        public static int multiFakeNumber = 999;
        public static int multiGhostIndex = 0;
        public static List<string> multiFakeName = new List<string>() { "Racer", "Parker", "Driver", "Wheel" };
        public static List<string> multiFakeNation = new List<string>() { "kr", "us", "jp" };
    }
}
