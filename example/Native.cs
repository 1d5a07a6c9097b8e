/*
 * The phone's native side, the part that calls into the game: at start, given the More-games list's
 * address, it tells MoreManager the installed packages and then sends its setup, as messages.
 * Setup fields: OS key, image type, country, this app's id, the list's address, screen layout 1
 * (columns), push start 0.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Native
{
    public static void Start(Dictionary<string, string> settings)
    {
        string url;
        if (!settings.TryGetValue("--more-url", out url)) return;
        string country;
        if (!settings.TryGetValue("--country", out country)) country = "none";

        GameObject more = MoreManager.Instance.gameObject;
        // Installed names first: a list served from disk is fetched and checked within the setup call.
        string installed;
        if (settings.TryGetValue("--installed", out installed))
        {
            foreach (string package in installed.Split(','))
            {
                more.SendMessage("NativeInstallPackage", package.Trim());
            }
        }
        string app = MonoSingleton<MainManager>.Instance.packageName;
        more.SendMessage("NativeMoreSet", string.Join("|", "AOS_PACKAGE", "png", country, app, url, "1", "0"));
    }
}
