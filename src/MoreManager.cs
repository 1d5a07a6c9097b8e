/*
 * Drives a cross-promotion list from a remote JSON file. NativeMoreSet parses a seven-field '|'
 * string and calls connect_cdn, which resets state and starts getJson. setMoreJson then filters
 * the PACKAGE entries and queues downloads for the six layout images and for every icon not
 * already under persistentDataPath. setMoreJson and both download coroutines call
 * package_install_check, so whichever finishes last validates the cached files, marks packages
 * reported through NativeInstallPackage and sets m_bDownloadDone. Callers poll isMoreViewOk and
 * then read the result through getIconlist, which needs that flag set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class MoreManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake for the first component in a scene, or by Instance when it builds its own
    /// object; later components leave it alone.
    /// </summary>
    private static MoreManager _instance = null;

    private MOBI_OS m_cOs;

    [HideInInspector]
    public MOBI_SCREEN m_cScreen;

    public enum MOBI_SCREEN
    {
        _row,
        _col
    }
    private enum MOBI_IMGTYPE
    {
        _webp,
        _png
    }
    private enum MOBI_OS
    {
        _aos,
        _ios
    }

    /// <summary>
    /// Percentage chance, 0 to 100, that the first isMoreViewOk call opens the screen; RATE from
    /// the JSON overwrites it.
    /// </summary>
    private int m_nViewRate;
    /// <summary>
    /// Set only by package_install_check, after every image is cached and decodes; it gates both
    /// isMoreViewOk and getIconlist.
    /// </summary>
    private bool m_bDownloadDone;
    /// <summary>
    /// Marks the first isMoreViewOk call of a session, which is the only call that applies the view
    /// rate and the push-start rule.
    /// </summary>
    private bool m_bFirstIconCall;
    private bool m_bPushStart;

    /// <summary>
    /// Counters of cached files. Each reaches its target, the icon list size or 6, only when every
    /// download wrote a file, because an empty response leaves the counter short.
    /// </summary>
    private int m_nDownloadIconCnt;
    private int m_nDownloadEtcCnt;

    /// <summary>
    /// Either .webp or .png; it is appended to every image URL from the JSON before the file name
    /// is taken.
    /// </summary>
    private string m_strImgFormat;

    /// <summary>
    /// Identifier of the running app. It is matched against DENY_APPID and against each package, so
    /// the app never lists itself.
    /// </summary>
    private string m_strInfo;
    /// <summary>
    /// Country code; when it is empty, every package that has an allow or deny list is skipped.
    /// </summary>
    private string m_strCountry;

    /// <summary>
    /// One grid entry. Until package_install_check runs, nExist means the icon file is cached, and
    /// strImgfile holds either the local path or the remote URL. Afterwards nExist means the
    /// package is in m_strInstallList, and strImgfile is always a local path.
    /// </summary>
    public struct IconInfo
    {
        public MOBI_EXIST nExist;
        public string strImgfile;
        public string strPackage;
    }
    public struct MoreEtcImgInfo
    {
        public string strBackgroundfile;
        public string strGotitfile;
        public string strBtnbackfile;
        public string strMorebtnfile;
        public string strStartbtnfile;
        public string strXbtnfile;
    }


    private List<IconInfo> m_IconinfoVector = new List<IconInfo>();
    /// <summary>
    /// Package names added by NativeInstallPackage. They are compared with strPackage only at the
    /// end of package_install_check, so names added after that do not mark icons.
    /// </summary>
    private List<string> m_strInstallList = new List<string>();
    private MoreEtcImgInfo m_MoreEtcImgInfo;

    private struct etcInfo
    {
        public MOBI_EXIST nExist;
        public string strfile;
    }
    /// <summary>
    /// Six layout images in fixed slots: 0 background, 1 got-it badge, 2 icon back, 3 more button,
    /// 4 start button, 5 close button. getIconlist copies them into MoreEtcImgInfo in this order.
    /// </summary>
    private etcInfo[] g_etcInfo = new etcInfo[6];


    private MoreManager()
    {
        m_cOs = MOBI_OS._aos;
        m_cScreen = MOBI_SCREEN._col;
        m_bDownloadDone = false;
        m_bFirstIconCall = true;
        m_bPushStart = false;
        m_strInfo = string.Empty;
        m_strCountry = string.Empty;
        m_nViewRate = 10;

        m_nDownloadIconCnt = 0;
        m_nDownloadEtcCnt = 0;

        m_strInstallList.Clear();
    }

    ~MoreManager()
    {
        m_IconinfoVector.Clear();
        m_strInstallList.Clear();
    }

    /// <summary>
    /// Builds a persistent GameObject with this component on first use if no Awake has registered
    /// one, so the static calls in the coroutines always reach a live object.
    /// </summary>
    public static MoreManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var instanceObject = new GameObject();
                DontDestroyOnLoad(instanceObject); // 신 교체에 관계없이 오브젝트를 유지
                instanceObject.name = "MoreManager";
                _instance = instanceObject.AddComponent<MoreManager>();
            }

            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Drops only the static reference; the GameObject stays, and the next Instance access creates
    /// a second one.
    /// </summary>
    public void closeInstance()
    {
        if (_instance)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Resets per-session state before a new fetch. m_IconinfoVector and the six slots must be
    /// cleared here because setMoreJson appends to them and counts from zero. m_strInstallList is
    /// not cleared, so installed names carry over between fetches.
    /// </summary>
    private void connect_cdn(
        MOBI_OS p_nOs,
        MOBI_IMGTYPE p_nImgType,
        MOBI_SCREEN p_nScreen,
		string p_strInfo,
        string p_strCountry,
        string p_strConnectUrl,
		bool p_bPushStart
        )
    {
        // The country field "none" means no country, which the package filter treats the same as
        // an empty code.
        if (p_strCountry.Equals("none"))
        {
            p_strCountry = string.Empty;
        }

        m_bDownloadDone = false;
        m_bFirstIconCall = true;
        m_bPushStart = p_bPushStart;
        m_nViewRate = 10;

        m_nDownloadIconCnt = 0;
        m_nDownloadEtcCnt = 0;

        m_IconinfoVector.Clear();

        for (short i = 0; i < 6; i++)
        {
            g_etcInfo[i].nExist = MOBI_EXIST._none_exist;
            g_etcInfo[i].strfile = string.Empty;
        }

        m_cOs = p_nOs; 
        m_cScreen = p_nScreen;

        if (p_nImgType == MOBI_IMGTYPE._webp)
        {
            m_strImgFormat = ".webp";
        }
        else
        {
            m_strImgFormat = ".png";
        }

        m_strInfo = p_strInfo;

        if (p_strCountry != null)
        {
            m_strCountry = p_strCountry;
        }
        else
        {
            m_strCountry = string.Empty;
        }

        // Everything after this runs asynchronously, and m_bDownloadDone stays false until the
        // last download completes.
        StartCoroutine(getJson(p_strConnectUrl));
    }
    /// <summary>
    /// Fetches the JSON. On a network error it stops without touching any state, so the session
    /// never becomes ready.
    /// </summary>
    private IEnumerator getJson(string url)
    {
        var www = new WWW(url);

        yield return www;
        if (www.error != null)
        {
            www.Dispose();
            yield break;
        }
		
		Instance.setMoreJson(www.text);

        www.Dispose();
    }

    /// <summary>
    /// Only the first call in a session can decide by chance. With push start it returns false;
    /// otherwise it returns true when the download is done and a roll passes. Random.Range(0, 100)
    /// gives 0 to 99, and adding 1 gives 1 to 100, so a RATE of 10 shows the screen on rolls 1 to
    /// 10, a 10 percent chance. Later calls only report whether the download finished.
    /// </summary>
    public bool isMoreViewOk()
    {
        if (m_bFirstIconCall)
        {
            m_bFirstIconCall = false;

            if (m_bPushStart)
            {
                return false;
            }
            else
            {
                if (m_bDownloadDone)
                {
                    if (m_nViewRate >= UnityEngine.Random.Range(0, 100) + 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        else
        {
            return m_bDownloadDone;
        }
    }

    /// <summary>
    /// Fills a caller's array of at least 12 entries with 12 distinct icons in random order, plus
    /// the six image paths. If the download is not done it does nothing, and both arguments keep
    /// their old values.
    /// </summary>
    public void getIconlist(ref IconInfo[] p_IconInfo, ref MoreEtcImgInfo p_moreEtcInfo)
    {
        if (m_bDownloadDone)
        {
            p_moreEtcInfo.strBackgroundfile = g_etcInfo[0].strfile;
            p_moreEtcInfo.strGotitfile = g_etcInfo[1].strfile;
            p_moreEtcInfo.strBtnbackfile = g_etcInfo[2].strfile;
            p_moreEtcInfo.strMorebtnfile = g_etcInfo[3].strfile;
            p_moreEtcInfo.strStartbtnfile = g_etcInfo[4].strfile;
            p_moreEtcInfo.strXbtnfile = g_etcInfo[5].strfile;
			
            int iconsc = m_IconinfoVector.Count;
            int[] originIdof = new int[iconsc];
            int[] randomIdof = new int[iconsc];
            for (int idx = 0; idx < iconsc; ++idx)
            {
                originIdof[idx] = idx;
            }
            // Draws without replacement: it picks a random position among the first iconsc - i
            // remaining indices, then shifts the tail left over it. With 3 icons and draws 1, 0,
            // 0: [0,1,2] yields 1 and becomes [0,2,2], then 0 leaves [2,2,2], then 2, so the order
            // is 1, 0, 2.
            for (int i = 0; i < iconsc; ++i)
            {
                int tcheck;
                int randomvalue = UnityEngine.Random.Range(0, iconsc - i);
                randomIdof[i] = originIdof[randomvalue];
                for (tcheck = randomvalue; tcheck < iconsc - 1; ++tcheck)
                {
                    originIdof[tcheck] = originIdof[tcheck + 1];
                }
            }

            // Only the first 12 shuffled indices are used. package_install_check sets
            // m_bDownloadDone only when there are at least 12 icons, so randomIdof always has that
            // many.
            for (int idx = 0; idx < 12; ++idx)
            {
                p_IconInfo[idx].nExist = m_IconinfoVector[randomIdof[idx]].nExist;
                p_IconInfo[idx].strPackage = m_IconinfoVector[randomIdof[idx]].strPackage;
                p_IconInfo[idx].strImgfile = m_IconinfoVector[randomIdof[idx]].strImgfile;
            }
        }
    }
    
    private void setPackagename(string p_strPackage)
    {
       
            m_strInstallList.Add(p_strPackage);
      
    }

    /// <summary>
    /// Parses the remote list, stops if this app is denied, and then loads the six layout images in
    /// order. An empty URL for any of them stops processing, which leaves the later slots and all
    /// icons unset.
    /// </summary>
    private void setMoreJson(string p_strJson)
    {
        JsonData mainJson = JsonMapper.ToObject(p_strJson);
        if (mainJson.Count <= 0)
        {
            Debug.LogError("json parse failed");
            return;
        }

        // DENY_APPID is a '|' list of app identifiers that must not show the screen at all. An
        // empty value is replaced by "empty", which turns the check off.
        string strdeny = mainJson["DENY_APPID"].ToString();
        if (string.IsNullOrEmpty(strdeny))
        {
            strdeny = "empty";
        }
        string[] _cDeny = strdeny.Split('|');

        bool isDenyCheck = !(strdeny.Equals("empty") || string.IsNullOrEmpty(strdeny));
        if (isDenyCheck)
        {
            for (int idx = 0; idx < _cDeny.Length; idx++)
            {
                if (m_strInfo.Equals(_cDeny[idx]))
                {
                    return;
                }
            }
        }

        // RATE must be a base-10 integer string; otherwise Convert.ToInt32 throws and the whole
        // method stops here.
        m_nViewRate = Convert.ToInt32(mainJson["RATE"].ToString(), 10);

        if (m_cScreen == MOBI_SCREEN._row)
        {
            g_etcInfo[0].strfile = mainJson["BG_IMG_URL_ROW"].ToString();
        }
        else
        {
            g_etcInfo[0].strfile = mainJson["BG_IMG_URL_COL"].ToString();
        }

        if (string.IsNullOrEmpty(g_etcInfo[0].strfile))
        {
            return;
        }

        setEtcProc(0);

        g_etcInfo[1].strfile = mainJson["GOTIT_IMG_URL"].ToString();
        if (string.IsNullOrEmpty(g_etcInfo[1].strfile))
        {
            return;
        }
        setEtcProc(1);

        g_etcInfo[2].strfile = mainJson["ICONBACK_IMG_URL"].ToString();
        if (string.IsNullOrEmpty(g_etcInfo[2].strfile))
        {
            return;
        }
        setEtcProc(2);

        g_etcInfo[3].strfile = mainJson["MORE_IMG_URL"].ToString();
        if (string.IsNullOrEmpty(g_etcInfo[3].strfile))
        {
            return;
        }
        setEtcProc(3);

        g_etcInfo[4].strfile = mainJson["START_IMG_URL"].ToString();
        if (string.IsNullOrEmpty(g_etcInfo[4].strfile))
        {
            return;
        }
        setEtcProc(4);

        g_etcInfo[5].strfile = mainJson["X_IMG_URL"].ToString();
        if (string.IsNullOrEmpty(g_etcInfo[5].strfile))
        {
            return;
        }
        setEtcProc(5);

        JsonData onepack;
        string strallow = string.Empty;
        string strdeny2 = string.Empty;
        string strbundle = string.Empty;
        string strimgfile = string.Empty;

        bool hasAllowList = false;
        bool hasDenyList = false;
        bool ispush = false;

        // Each PACKAGE entry is read with the key names for the current OS. The iOS bundle key is
        // spelled iOS_APPID, while the iOS country keys use IOS.
        int arraycount = mainJson["PACKAGE"].Count;

        for (int idx = 0; idx < arraycount; idx++)
        {
            ispush = false;

            onepack = mainJson["PACKAGE"][idx];

            if (m_cOs == MOBI_OS._aos)
            {
                strallow = onepack["AOS_ALLOW_CONTRY_CODE"].ToString();
                strdeny2 = onepack["AOS_DENY_CONTRY_CODE"].ToString();
                strbundle = onepack["AOS_PACKAGE"].ToString();
            }
            else
            {
                strallow = onepack["IOS_ALLOW_CONTRY_CODE"].ToString();
                strdeny2 = onepack["IOS_DENY_CONTRY_CODE"].ToString();
                strbundle = onepack["iOS_APPID"].ToString();
            }

            strimgfile = onepack["IMG_URL"].ToString();
            
            if (string.IsNullOrEmpty(strimgfile))
            {
                strimgfile = "empty";
            }

            if (string.IsNullOrEmpty(strbundle))
            {
                strbundle = "empty";
            }

            // Entries without an image URL or a package id are dropped.
            if (strbundle.Equals("empty") | strimgfile.Equals("empty") | strbundle.Equals(string.Empty) | strimgfile.Equals(string.Empty))
            {
                continue;
            }

            // A list counts as set unless it is empty, "empty" or "all", so "all" means no
            // restriction.
            hasAllowList = !(strallow.Equals("empty") || string.IsNullOrEmpty(strallow) || strallow.Equals("all"));
            hasDenyList = !(strdeny2.Equals("empty") || string.IsNullOrEmpty(strdeny2) || strdeny2.Equals("all"));

            if (m_strCountry.Length == 0)
            {
                if (hasAllowList || hasDenyList)
                {
                    continue;
                }
            }

            if (m_strInfo.Equals(strbundle))
            {
                continue;
            }

            // Choosing the rule: with no list set, the entry is kept. When an allow list is set it
            // alone decides, even if a deny list is also set; otherwise the deny list excludes.
            // Only the first two characters are compared, so country "USA" matches the allow list
            // "US|CA" and "KR" does not, while the deny list "US" drops "USA".
            if (!hasAllowList && !hasDenyList)
            {
                ispush = true;
            }
            else if (hasAllowList)
            {
                string[] _allow = strallow.Split('|');

                for (int i = 0; i < _allow.Length; i++)
                {
                    if (string.Compare(m_strCountry, 0, _allow[i], 0, 2) == 0)
                    {
                        ispush = true;
                        break;
                    }
                }
            }
            else
            {
                ispush = true;
                string[] _deny = strdeny2.Split('|');
                for (int i = 0; i < _deny.Length; i++)
                {
                    if (string.Compare(m_strCountry, 0, _deny[i], 0, 2) == 0)
                    {
                        ispush = false;
                        break;
                    }
                }
            }
            
            if (ispush)
            {
                // The format suffix is added before the file name is cut. A URL ending in /icon7
                // with .png is therefore cached as persistentDataPath + "/icon7.png", and the
                // slash kept by Substring separates the folder from the name.
                strimgfile += m_strImgFormat;

                IconInfo _Iconinfo;
                _Iconinfo.nExist = MOBI_EXIST._none_exist;

                _Iconinfo.strPackage = strbundle;

                string saveFileName = strimgfile.Substring(strimgfile.LastIndexOf("/"));
                string filePath = string.Format("{0}{1}", Application.persistentDataPath, saveFileName);

                // A cached file takes the place of the URL and is counted now, so it is never
                // downloaded again.
                if (System.IO.File.Exists(filePath))
                {
                    _Iconinfo.nExist = MOBI_EXIST._exist;
                    _Iconinfo.strImgfile = filePath;
                }
                else
                {
                    _Iconinfo.strImgfile = strimgfile;
                }
                m_IconinfoVector.Add(_Iconinfo);
            }
        }

        // Cached icons are counted here. The others start downloads, which count themselves when
        // they finish.
        for (int idx = 0; idx < m_IconinfoVector.Count; idx++)
        {
            if (m_IconinfoVector[idx].nExist == MOBI_EXIST._exist)
            {
                ++m_nDownloadIconCnt;
            }
            else
            {
                StartCoroutine(iconDownload(m_IconinfoVector[idx].strImgfile));
            }
        }

        // If every icon was already cached, no download coroutine will call package_install_check,
        // so it is tried here. It still returns early until the six layout images are counted.
        if (m_nDownloadIconCnt == m_IconinfoVector.Count)
        {
            if (m_nDownloadIconCnt >= 12)
            {
                package_install_check();
            }
        }
    }
    /// <summary>
    /// Downloads one icon and caches it under the same name setMoreJson checked. Every entry whose
    /// stored URL equals this one is switched to the local path and counted. The last download to
    /// finish, with at least 12 icons, runs package_install_check. A response with no bytes returns
    /// early, so the count never reaches the total.
    /// </summary>
    private IEnumerator iconDownload(string url)
    {
        var _www = new WWW(url);
        yield return _www;
        if (_www.bytes.Length == 0)
        {
            _www.Dispose();
            yield break;
        }
        else
        {
            byte[] bytes = _www.bytes;
            string saveFileName = url.Substring(url.LastIndexOf('/'));
            string filePath = string.Format("{0}{1}", Application.persistentDataPath, saveFileName);

            System.IO.File.WriteAllBytes(filePath, bytes);

            for (int i = 0; i < Instance.m_IconinfoVector.Count; i++)
            {
                if (Instance.m_IconinfoVector[i].strImgfile.Equals(url))
                {
                    IconInfo _tinfo = Instance.m_IconinfoVector[i];
                    _tinfo.strImgfile = filePath;
                    _tinfo.nExist = MOBI_EXIST._exist;
                    Instance.m_IconinfoVector[i] = _tinfo;

                    Instance.m_nDownloadIconCnt++;
                }
            }

            if (Instance.m_IconinfoVector.Count == Instance.m_nDownloadIconCnt)
            {
                if (Instance.m_nDownloadIconCnt >= 12)
                {
                    Instance.package_install_check();
                }
            }
        }

        _www.Dispose();
        yield return null;
    }

    /// <summary>
    /// Appends the format, then either uses a cached copy and counts it, or starts a download. In
    /// the download case the slot keeps the full URL, so etcIconDownload can find it by comparison.
    /// </summary>
    private void setEtcProc(int p_nIdx)
    {
        g_etcInfo[p_nIdx].strfile = g_etcInfo[p_nIdx].strfile + m_strImgFormat;

        string saveFileName = g_etcInfo[p_nIdx].strfile.Substring(g_etcInfo[p_nIdx].strfile.LastIndexOf('/'));
        string filePath = string.Format("{0}{1}", Application.persistentDataPath, saveFileName);

        if (System.IO.File.Exists(filePath))
        {
            m_nDownloadEtcCnt++;
            g_etcInfo[p_nIdx].strfile = filePath;
            g_etcInfo[p_nIdx].nExist = MOBI_EXIST._exist;
        }
        else
        {
            StartCoroutine(etcIconDownload(g_etcInfo[p_nIdx].strfile));
        }
    }
    /// <summary>
    /// Same caching as iconDownload, but for the six layout images. The sixth counted image,
    /// whether cached or downloaded, is what lets package_install_check pass its first test.
    /// </summary>
    private IEnumerator etcIconDownload(string url)
    {
        var _www = new WWW(url);
        yield return _www;
        if (_www.bytes.Length == 0)
        {
            _www.Dispose();
            yield break;
        }
        else
        {
            byte[] bytes = _www.bytes;
            string saveFileName = url.Substring(url.LastIndexOf('/'));
            string filePath = string.Format("{0}{1}", Application.persistentDataPath, saveFileName);

            System.IO.File.WriteAllBytes(filePath, bytes);

            for (int i = 0; i < 6; i++)
            {
                if (g_etcInfo[i].strfile.Equals(url))
                {
                    g_etcInfo[i].nExist = MOBI_EXIST._exist;
                    g_etcInfo[i].strfile = filePath;

                    Instance.m_nDownloadEtcCnt++;
                }
            }

            if (Instance.m_nDownloadEtcCnt == 6)
            {
                Instance.package_install_check();
            }
        }

        _www.Dispose();
    }
    public enum MOBI_EXIST
    {
        _none_exist,
        _exist
    }
    /// <summary>
    /// Runs after completed downloads but acts only once all six layout images and all icons, at
    /// least 12, are cached, and only while the session is not ready yet, so a second download of
    /// one address keeps the installed marks. It loads each file into a throwaway texture to check
    /// that it decodes.
    /// A file that fails is deleted and its entry cleared, and the method returns. The session then
    /// stays not ready, and the next fetch downloads that file again.
    /// </summary>
    private void package_install_check()
    {
        if (m_nDownloadEtcCnt == 6 && !m_bDownloadDone)
        {
            if (m_nDownloadIconCnt == m_IconinfoVector.Count)
            {
                if (m_nDownloadIconCnt >= 12)
                {
                    for (int idx = 0; idx < 6; idx++)
                    {
                        Texture2D texture;

                        if (g_etcInfo[idx].strfile.Length == 0)
                        {
                            return;
                        }
                        
                        texture = null;
                        byte[] data = System.IO.File.ReadAllBytes(g_etcInfo[idx].strfile);
                        if (data.Length > 0)
                        {
                            texture = new Texture2D(2, 2);
                            if (!texture.LoadImage(data))
                            {
                                Destroy(texture);
                                System.IO.File.Delete(g_etcInfo[idx].strfile);

                                g_etcInfo[idx].strfile = string.Empty;
                                g_etcInfo[idx].nExist = MOBI_EXIST._none_exist;
                                return;
                            }
                            Destroy(texture);
                        }
                    }
                    
                    // cnt records how many icons were cached before nExist is reset. The reset is
                    // needed because nExist is reused below to mean installed.
                    short cnt = 0;
                    for (int idx = 0; idx < m_IconinfoVector.Count; idx++)
                    {
                        if (m_IconinfoVector[idx].nExist == MOBI_EXIST._exist)
                        {
                            cnt++;
                        }
                        IconInfo tempIconInfo = m_IconinfoVector[idx];
                        tempIconInfo.nExist = MOBI_EXIST._none_exist;
                        m_IconinfoVector[idx] = tempIconInfo;

                        if (tempIconInfo.strImgfile.Length == 0)
                        {
                            return;
                        }

                        Texture2D texture;
                        texture = null;
                        byte[] data = System.IO.File.ReadAllBytes(tempIconInfo.strImgfile);
                        if (data.Length > 0)
                        {
                            texture = new Texture2D(2, 2);
                            if (!texture.LoadImage(data))
                            {
                                Destroy(texture);
                                System.IO.File.Delete(tempIconInfo.strImgfile);
                                tempIconInfo.strImgfile = string.Empty;
                                m_IconinfoVector[idx] = tempIconInfo;
                                return;
                            }
                            Destroy(texture);
                        }
                    }
                    
                    // Any icon that is not cached stops the method here, after the reset, so
                    // m_bDownloadDone stays false.
                    if (cnt != m_IconinfoVector.Count)
                    {
                        return;
                    }

                    cnt = 0;
                    for (short idx = 0; idx < 6; idx++)
                    {
                        if (g_etcInfo[idx].nExist == MOBI_EXIST._exist)
                        {
                            cnt++;
                        }
                    }

                    if (cnt != 6)
                    {
                        return;
                    }

                    // Marks installed games. Every icon whose package id appears in
                    // m_strInstallList gets _exist, which UIMoregames shows as a faded icon with
                    // the got-it badge.
                    for (int tCheck = 0; tCheck < m_strInstallList.Count; tCheck++)
                    {
                        for (int iCheck = 0; iCheck < m_IconinfoVector.Count; iCheck++)
                        {
                            if (m_strInstallList[tCheck].Equals(m_IconinfoVector[iCheck].strPackage))
                            {
                                IconInfo tempIconInfo = m_IconinfoVector[iCheck];
                                tempIconInfo.nExist = MOBI_EXIST._exist;
                                m_IconinfoVector[iCheck] = tempIconInfo;
                            }
                        }
                    }
                    
                    m_bDownloadDone = true;
                }
            }
        }
    }



    /// <summary>
    /// Expects exactly seven '|' fields: 0 the OS key name AOS_PACKAGE or iOS_APPID, 1 webp or png,
    /// 2 country, 3 this app's identifier, 4 the JSON URL, 5 screen layout, 6 push start. A
    /// different field count, an unknown OS or image type, or an empty field 3 or 4 skips the
    /// fetch.
    /// </summary>
    private void NativeMoreSet(string data)
    {
        string[] _cstrdata = data.Split('|');

        if (_cstrdata.Length != 7) // |로 구분한 총 7개의 인자와 다를 시 return
        {
            return;
        }

        MOBI_OS tempOs = MOBI_OS._aos;
        bool _ret = true;

        if (!string.IsNullOrEmpty(_cstrdata[0]))
        {
            if (_cstrdata[0].Equals("AOS_PACKAGE"))
            {
                tempOs = MOBI_OS._aos;
            }
            else if (_cstrdata[0].Equals("iOS_APPID"))
            {
                tempOs = MOBI_OS._ios;
            }
            else
            {
                _ret = false;
            }
        }
        else
        {
            _ret = false;
        }

        // Field 5 must parse as an integer or int.Parse throws; 0 selects _row and any other
        // number selects _col.
        MOBI_SCREEN tempScreen = (int.Parse(_cstrdata[5]) == (int)MOBI_SCREEN._row) ? MOBI_SCREEN._row : MOBI_SCREEN._col;

        MOBI_IMGTYPE tempImgtype = MOBI_IMGTYPE._png;
        if (!string.IsNullOrEmpty(_cstrdata[1]) && _ret == true)
        {
            if (_cstrdata[1].Equals("webp"))
            {
                tempImgtype = MOBI_IMGTYPE._webp;
            }
            else if (_cstrdata[1].Equals("png"))
            {
                tempImgtype = MOBI_IMGTYPE._png;
            }
            else
            {
                _ret = false;
            }
        }
        else
        {
            _ret = false;
        }

        if (string.IsNullOrEmpty(_cstrdata[3]))
        {
            _ret = false;
        }

        if (string.IsNullOrEmpty(_cstrdata[4]))
        {
            _ret = false;
        }

        if (_ret == true)
        {
            // Field 6 equal to 1 means push start, which makes the first isMoreViewOk call return
            // false. It is parsed only when the other fields are valid.
            bool _bPushStart = int.Parse(_cstrdata[6]) == 1;
            Instance.connect_cdn(tempOs, tempImgtype, tempScreen, _cstrdata[3], _cstrdata[2], _cstrdata[4], _bPushStart);
        }

        return;
    }

    /// <summary>
    /// Records an installed package name. Empty names are ignored; duplicates are kept and only
    /// mark the same icon twice.
    /// </summary>
    private void NativeInstallPackage(string package)
    {
        if (!string.IsNullOrEmpty(package))
        {
            Instance.m_strInstallList.Add(package);
        }
    }
}
