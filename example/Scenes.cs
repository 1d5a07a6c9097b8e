/*
 * The scene table. Unity would load the .unity scene files, which are not written here: each scene
 * is a JSON file under Scenes/, at the scene's path, holding the layouts of its few root objects
 * (built by the engine stand-in's layout loader, which also sets their inspector fields).
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Scenes
{
    public static string Folder = Path.Combine(AppContext.BaseDirectory, "Scenes");

    public static void Register()
    {
        foreach (string file in Directory.GetFiles(Folder, "*.json", SearchOption.AllDirectories))
        {
            string path = Path.ChangeExtension(Path.GetRelativePath(Folder, file), null).Replace('\\', '/');
            string json = File.ReadAllText(file);
            Host.RegisterScene(path, () => Build(json));
        }
    }

    static void Build(string json)
    {
        foreach (JToken root in JArray.Parse(json))
        {
            Layout.Build(root.ToString());
        }
    }
}
