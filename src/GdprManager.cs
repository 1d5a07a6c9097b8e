/*
 * Decides whether the GDPR consent must be asked. An answer already given is kept in PlayerPrefs.
 * Without a country code from the phone, the country is asked from the check address
 * (Consts.MetaInfo.gdprCheckUrl), which answers with a two-letter country code; an EU/EEA country
 * or no answer means the consent popup must be shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GdprManager : MonoSingleton<GdprManager>
{
    private const string CONSENT_KEY = "GdprConsent";
    private static readonly List<string> _gdprCountryList = new List<string>() {
        "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT", "LU",
        "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO", "GB", "CH" };

    public bool isNoCountryCode;
    public bool isGdprIpChecking;
    public bool isGdprPopOn;

    public void checkGdprOn()
    {
        if (PlayerPrefs.HasKey(CONSENT_KEY))
        {
            isGdprPopOn = false;
            return;
        }

        // The phone gives no country code here, so the address check decides.
        isNoCountryCode = true;
        isGdprIpChecking = true;
        StartCoroutine(checkCountry());
    }

    IEnumerator checkCountry()
    {
        WWW www = new WWW(Consts.MetaInfo.gdprCheckUrl);
        yield return www;

        string country = www.error == null ? www.text.Trim().ToUpper() : string.Empty;
        isGdprPopOn = country.Length != 2 || _gdprCountryList.Contains(country);
        Debug.Log("Gdpr country : " + country + " popup : " + isGdprPopOn);
        isGdprIpChecking = false;
    }

    public void setAgree()
    {
        PlayerPrefs.SetInt(CONSENT_KEY, 1);
        PlayerPrefs.Save();
        isGdprPopOn = false;
    }

    public void setDisAgree()
    {
        PlayerPrefs.SetInt(CONSENT_KEY, 0);
        PlayerPrefs.Save();
        isGdprPopOn = false;
    }

    public void goDetailView()
    {
        Application.OpenURL(Consts.MetaInfo.gdprPrivacyUrl);
    }
}
