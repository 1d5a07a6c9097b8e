/*
 * Starts the game for a test as the example does (its settings, scene table and touches), each
 * time with a new data folder, and runs frames without waiting for real time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    public const string NoServer = "http://127.0.0.1:9/country";

    /// An address on this machine at a port that is free now, for a server the test starts.
    public static string LocalUrl()
    {
        System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        return url;
    }

    public static string NewDataPath()
    {
        string path = Path.Combine(Path.GetTempPath(), "parking-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    /// Starts from Scene/Intro with the phone's language; consent true stores the GDPR answer first.
    public static string Start(string lang = "en_US.UTF-8", bool consent = true, string data = null, string gdprUrl = NoServer)
    {
        Environment.SetEnvironmentVariable("LANG", lang);
        if (data == null) data = NewDataPath();
        if (consent)
        {
            Host.Reset(data);
            PlayerPrefs.SetInt("GdprConsent", 1);
            PlayerPrefs.Save();
        }
        Program.Start(new Dictionary<string, string>() { { "--data", data }, { "--gdpr-url", gdprUrl } });
        return data;
    }

    /// Runs frames of 1/60 s until the condition holds; fails after the given game seconds. With
    /// realTime the frames are paced as the example paces them, for answers from the network.
    public static void RunUntil(Func<bool> condition, float seconds = 10f, string what = "condition", bool realTime = false)
    {
        for (float t = 0; t < seconds; t += 1 / 60f)
        {
            if (condition()) return;
            Host.Step(1 / 60f);
            if (realTime) System.Threading.Thread.Sleep(16);
        }
        Assert.True(condition(), "timed out waiting for " + what);
    }

    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 1 / 60f) Host.Step(1 / 60f);
    }

    /// Starts and waits until the given scene is active and its first view is shown.
    public static string StartAt(string scene, string lang = "en_US.UTF-8", bool consent = true, string data = null)
    {
        data = Start(lang, consent, data);
        RunUntil(() => Host.ActiveScene == scene, 15f, scene);
        Run(0.5f);
        return data;
    }

    /// Presses and releases a key (Escape is the phone's back key), a frame each, as the example's `key` does.
    public static void Key(KeyCode key)
    {
        Host.KeyDown(key);
        Host.Step(1 / 60f);
        Host.KeyUp(key);
        Host.Step(1 / 60f);
    }

    public static T View<T>() where T : ViewBase
    {
        return MonoSingleton<UIManager>.Instance.GetView<T>();
    }
}
