/*
 * Consent scene shown while GdprManager decides on consent or asks for it. When no country code is
 * known and the IP check is running, a loading panel covers the scene and a coroutine spins the
 * indicator each frame until the check ends. After that it hides the panel if the consent popup
 * should show; otherwise it loads the main scene on a first run or when the More view isn't
 * available, and the More scene in other cases. Agreeing records consent and picks the next scene
 * the same way, while Escape and disagreeing both quit the app.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GdprScene : MonoBehaviour
{
    [SerializeField] private GameObject _closeBtn;
    [SerializeField] private GameObject _loadingPanel;
    [SerializeField] private GameObject _loadingIndicator;

    private void OnEnable()
    {
        // If a country code is known or the check has already finished, no polling starts, and the
        // scene waits for a button press.
        if (GdprManager.Instance.isNoCountryCode && GdprManager.Instance.isGdprIpChecking)
        {
            _loadingPanel.SetActive(true);
            StartCoroutine(checkLoadingInticator());
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            setDisagree();
        }
    }

    IEnumerator checkLoadingInticator()
    {
        while (true)
        {
            if (GdprManager.Instance.isNoCountryCode)
            {
                if (GdprManager.Instance.isGdprIpChecking)
                {
                    Vector3 tmp = _loadingIndicator.transform.eulerAngles;
                    // Turns 180 degrees per second clockwise, scaled by frame time so the speed
                    // doesn't depend on the frame rate.
                    tmp.z -= (180.0f * Time.deltaTime);
                    _loadingIndicator.transform.eulerAngles = tmp;
                }
                else if (GdprManager.Instance.isGdprPopOn)
                {
                    _loadingPanel.SetActive(false);
                    yield break;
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
                    yield break;
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public void setAgree()
    {
        GdprManager.Instance.setAgree();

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

    public void setDisagree()
    {
        Application.Quit();
    }

    public void viewDetail()
    {
        GdprManager.Instance.goDetailView();
    }
}
