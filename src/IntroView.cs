/*
 * Shows an intro screen and, after a timed fade, picks the scene to load next. Initialize binds
 * the background and icon images, then runs a DOTween sequence that calls IntroEnd when it
 * finishes. IntroEnd checks three routes in a fixed priority order: the agreement scene, the GDPR
 * scene, and then either the main scene or the more scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class IntroView : ViewBase
{
    protected Image _imgBg;
    protected Image _imgIcon;
    
	public IntroView() {}

	public static string GetViewName() { return "IntroView"; }

    void Start()
    {        
    }

    protected override void SetChild()
    {
        _imgBg               = transform.Find("imgBg").GetComponent<Image>();
        // The icon is searched under imgBg, not under the view root, so the prefab must nest it
        // there.
        _imgIcon             = _imgBg.transform.Find("imgIcon").GetComponent<Image>();

        SetChildManually();
    }

    private void SetChildManually()
    {            
    }

    override public void Initialize(Dictionary<string, object> options)
    {
        SetChild();

        // Timeline: wait 3 s, then fade for 0.5 s, so IntroEnd fires about 3.5 s after Initialize.
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(3.0f);
        sequence.Append(_imgBg.DOColor(Color.black, 0.5f));
        // Join makes the icon fade run alongside the background darkening instead of after it.
        sequence.Join(_imgIcon.DOFade(0, 0.5f));
        sequence.OnComplete(() => {
            IntroEnd();
        });        
    }

    override public void BackKeyAction()
    {
    }

    public void IntroEnd()
    {
        // The branches are checked in order, so the agreement check wins even when the GDPR flags
        // are also set.
        if(!MonoSingleton<MainManager>.Instance.GetAgreeKr() && MonoSingleton<MainManager>.Instance.language == Consts.LANGUAGE.KR)
        {
            MonoSingleton<SceneLoader>.Instance.SceneLoad("VelrovoUtil/AgreeScene/AgreeScene", 0, GameMode.GM_STAGE);
        }
        else if (GdprManager.Instance.isGdprIpChecking || GdprManager.Instance.isGdprPopOn)
        {
            MonoSingleton<SceneLoader>.Instance.SceneLoad("VelrovoUtil/GdprManager/GdprScene", 0, GameMode.GM_STAGE);
        }
        else
        {
            bool isFirstTime = MonoSingleton<MainManager>.Instance.isFirstTime;
            bool isMoreViewNeed = MoreManager.Instance.isMoreViewOk();
            // A first-time user always goes to the main scene, even when isMoreViewOk is true.
            if (isFirstTime || !isMoreViewNeed)
                MonoSingleton<SceneLoader>.Instance.SceneLoad(MainScene.GetScenePath(), 0, GameMode.GM_STAGE);
            else
                MonoSingleton<SceneLoader>.Instance.SceneLoad("VelrovoUtil/MoreManager/MoreScene", 0, GameMode.GM_STAGE);
        }
    }
}
