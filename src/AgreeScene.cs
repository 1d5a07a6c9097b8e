/*
 * Two toggle buttons record agreement to the terms of use and to the privacy terms; each one shows
 * or hides its check image and restarts a polling coroutine. Once both flags are set, the
 * coroutine stores the agreement with MainManager and then picks the next scene. It loads the GDPR
 * scene while GdprManager is still checking the IP or showing its popup; otherwise it loads the
 * main scene on a first run or when the More view isn't available, and the More scene in other
 * cases. Escape quits only while agreement is incomplete.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AgreeScene : MonoBehaviour
{
    bool _agreeUse = false;
    bool _agreeInfo = false;
    [SerializeField] Image _imgAgreeUse;
    [SerializeField] Image _imgAgreeInfo;
    public void agreeUse()
    {
        _agreeUse = !_agreeUse;
        _imgAgreeUse.enabled = _agreeUse;
        // Stopping first keeps a single polling loop alive, so repeated taps don't stack loops,
        // and each tap restarts the one-second wait.
        StopCoroutine("checkAgree");
        StartCoroutine("checkAgree");
    }

    public void agreeInfo()
    {
        _agreeInfo = !_agreeInfo;
        _imgAgreeInfo.enabled = _agreeInfo;
        StopCoroutine("checkAgree");
        StartCoroutine("checkAgree");
    }

    IEnumerator checkAgree()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            if (_agreeUse && _agreeInfo)
            {
                MonoSingleton<MainManager>.Instance.SetAgreeKr(true);
                if (GdprManager.Instance.isGdprIpChecking || GdprManager.Instance.isGdprPopOn)
                {
                    MonoSingleton<SceneLoader>.Instance.SceneLoad("VelrovoUtil/GdprManager/GdprScene", 0, GameMode.GM_STAGE, false, null);
                }
                else
                {
                    bool isFirst = MonoSingleton<MainManager>.Instance.isFirstTime;
                    bool moreOk = MoreManager.Instance.isMoreViewOk();

                    if (isFirst || !moreOk)
                    {
                        MonoSingleton<SceneLoader>.Instance.SceneLoad(MainScene.GetScenePath(), 0, GameMode.GM_STAGE, false, null);
                    }
                    else
                    {
                        MonoSingleton<SceneLoader>.Instance.SceneLoad("VelrovoUtil/MoreManager/MoreScene", 0, GameMode.GM_STAGE, false, null);
                    }
                }
                yield break;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(!_agreeUse || !_agreeInfo)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
    }
}
