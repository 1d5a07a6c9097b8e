/*
 * Stand-in for the phone's native side (ad network, billing, Play Games sign-in, achievements and
 * leaderboards, sharing, store pages, multiplayer matching, cloud save). None of those services is
 * rebuilt: each request is written to the log and kept in `requests`. There is no ad to show,
 * billing answers unpaid, nobody is signed in, and matching finds no opponent, so the match popup
 * waits and falls back on its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdaptManager : MonoSingleton<AdaptManager>
{
    public List<string> requests = new List<string>();

    private void Send(string request)
    {
        requests.Add(request);
        Debug.Log("[Native] " + request);
    }

    public void SendUUID() { Send("UUID " + MonoSingleton<MainManager>.Instance.uuid); }
    public void SendAppName() { Send("AppName " + MonoSingleton<MainManager>.Instance.appName); }
    public void SendAppVersion() { Send("AppVersion " + MonoSingleton<MainManager>.Instance.appVersion); }
    public void SendGooglePlaySave() { Send("GooglePlaySave: nobody is signed in"); }
    public void SendAchievementRecode(Consts.ACHIEVEMENT achievement, int value) { Send("Achievement " + achievement + " " + value); }
    public void SendLeaderboardRecode(Consts.LEADERBOARD leaderboard, int value) { Send("Leaderboard " + leaderboard + " " + value); }
    public void SendAchivements() { Send("Achievements: nobody is signed in"); }
    public void SendLeaderboards() { Send("Leaderboards: nobody is signed in"); }
    public void SendRewardAd() { Send("RewardAd: no ad to show"); }
    public void SendFullAd() { Send("FullAd: no ad to show"); }
    public void SendShowMidAd() { Send("ShowMidAd: no ad to show"); }
    public void SendHideMidAd() { Send("HideMidAd"); }
    public void SendHideBarAd() { Send("HideBarAd"); }
    public void SendShare() { Send("Share"); }
    public void SendMoreGame() { Send("MoreGame: store page"); }
    public void SendGameExit() { Send("GameExit"); }
    public bool SendInApp(int index) { Send("InApp " + index + ": unpaid"); return false; }

    public void SendMultiplay()
    {
        Send("Multiplay: no opponent found");
        MonoSingleton<UIManager>.Instance.Show<MultiMatchPopup>();
    }
}
