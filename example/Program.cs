/*
 * The host: sets the data path, loads Scene/Intro and runs frames at 60 per second, paced in real
 * time, while it reads the phone's touches and keys from standard input, one a line:
 *   tap NAME | drag NAME DX DY | key KEYCODE | hold KEYCODE SECONDS | wait SECONDS | screen
 * It stops at the end of input or when the game quits.
 * Settings (arguments or environment): --data DIR (GAME_DATA), --gdpr-url URL (GDPR_URL),
 * --more-url URL (MORE_URL), --installed a,b (MORE_INSTALLED), --country CC (MORE_COUNTRY).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    const float Frame = 1 / 60f;
    static Stopwatch _clock = Stopwatch.StartNew();
    static double _nextFrame;

    public static Dictionary<string, string> Settings(string[] args)
    {
        Dictionary<string, string> settings = new Dictionary<string, string>();
        string[,] names = { { "--data", "GAME_DATA" }, { "--gdpr-url", "GDPR_URL" }, { "--more-url", "MORE_URL" }, { "--installed", "MORE_INSTALLED" }, { "--country", "MORE_COUNTRY" } };
        for (int i = 0; i < names.GetLength(0); i++)
        {
            string value = Environment.GetEnvironmentVariable(names[i, 1]);
            int at = Array.IndexOf(args, names[i, 0]);
            if (at >= 0 && at + 1 < args.Length) value = args[at + 1];
            if (!string.IsNullOrEmpty(value)) settings[names[i, 0]] = value;
        }
        return settings;
    }

    /// Sets the game up on the stand-in engine as the phone would, and loads the first scene.
    public static void Start(Dictionary<string, string> settings)
    {
        string data;
        if (!settings.TryGetValue("--data", out data)) data = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        Host.Reset(data);
        if (settings.ContainsKey("--gdpr-url")) Consts.MetaInfo.gdprCheckUrl = settings["--gdpr-url"];
        Scenes.Register();
        Host.LoadScene(IntroScene.GetScenePath());
        Native.Start(settings);
    }

    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Start(Settings(args));

        BlockingCollection<string> input = new BlockingCollection<string>();
        new Thread(() => { string line; while ((line = Console.ReadLine()) != null) input.Add(line); input.CompleteAdding(); }) { IsBackground = true }.Start();

        while (!Host.QuitRequested)
        {
            string line;
            if (input.TryTake(out line))
            {
                Run(line.Trim());
            }
            else if (input.IsCompleted)
            {
                break;
            }
            else
            {
                Step();
            }
        }
        Console.WriteLine(Host.QuitRequested ? "quit" : "end of input");
        return 0;
    }

    static void Step()
    {
        double now = _clock.Elapsed.TotalSeconds;
        if (_nextFrame > now) Thread.Sleep(TimeSpan.FromSeconds(_nextFrame - now));
        _nextFrame = Math.Max(_nextFrame, now) + Frame;
        Host.Step(Frame);
    }

    static void Wait(float seconds)
    {
        for (float t = 0; t < seconds && !Host.QuitRequested; t += Frame) Step();
    }

    static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            switch (words[0])
            {
                case "tap": Touch.Tap(words[1]); break;
                case "drag": Touch.Drag(words[1], float.Parse(words[2]), float.Parse(words[3])); break;
                case "key":
                    KeyCode key = Enum.Parse<KeyCode>(words[1], true);
                    Host.KeyDown(key); Step(); Host.KeyUp(key); Step();
                    break;
                case "hold":
                    KeyCode held = Enum.Parse<KeyCode>(words[1], true);
                    Host.KeyDown(held); Wait(float.Parse(words[2])); Host.KeyUp(held); Step();
                    break;
                case "wait": Wait(float.Parse(words[1])); break;
                case "screen": foreach (string text in Touch.Screen()) Console.WriteLine(text); break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        catch (Exception e) when (!(e is OutOfMemoryException))
        {
            Console.WriteLine(line + ": " + e.Message);
        }
    }
}
