/*
 * Shows a two-player versus popup: the local player's flag and name on one panel, and on the other
 * either a known opponent or a "Searching..." state with a looping search-icon animation.
 * Initialize merges option values into fields that persist across calls, rebuilds the child
 * references and the tween, and then Refresh picks the state. The searching state starts a timer
 * coroutine that, if no opponent has arrived, calls Initialize again with a fake opponent. The
 * matched state locks the buttons and starts a timer that loads the multiplayer game scene.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiMatchPopup : ViewBase
{
    protected Image _imgBg;
    protected Image _imgVs;
    protected Image _imgPanel1;
    protected Image _imgFlag1;
    protected Text _lblName1;
    protected Image _imgPanel2;
    protected Image _imgFlag2;
    protected Text _lblName2;
    protected Image _imgSearch;
    protected Button _btnExit;

    /// <summary>
    /// When true, the wait timer can expire without a fake opponent being substituted.
    /// </summary>
    protected bool isWaiting;
    /// <summary>
    /// A value of -1 means no map was supplied. StartMatch then asks MainManager for a stage and
    /// tells the game scene that the match is not a real multiplayer one.
    /// </summary>
    protected int mapIndex = -1;
    protected string name1 = string.Empty;
    protected string nation1 = string.Empty;
    protected string name2 = string.Empty;
    protected string nation2 = string.Empty;
    /// <summary>
    /// SetChild rebuilds this on every call, so it is killed first to keep a single looping tween
    /// on the search icon. OnDestroy kills it as well.
    /// </summary>
    protected Sequence _searchSequence;

    public static string GetViewName()
    {
        return "MultiMatchPopup";
    }

    private void Start()
    {

    }

    private void OnDestroy()
    {
        _searchSequence.Kill();
    }

    /// <summary>
    /// This runs on every Initialize call, so the exit listener is removed before it is added
    /// again; otherwise one click would fire several handlers.
    /// </summary>
    protected override void SetChild()
    {
        _imgBg = transform.Find("imgBg").GetComponent<Image>();
        _imgVs = transform.Find("imgVs").GetComponent<Image>();
        _imgPanel1 = transform.Find("imgPanel1").GetComponent<Image>();
        _imgFlag1 = _imgPanel1.transform.Find("imgFlag1").GetComponent<Image>();
        _lblName1 = _imgPanel1.transform.Find("lblName1").GetComponent<Text>();
        _imgPanel2 = transform.Find("imgPanel2").GetComponent<Image>();
        _imgFlag2 = _imgPanel2.transform.Find("imgFlag2").GetComponent<Image>();
        _lblName2 = _imgPanel2.transform.Find("lblName2").GetComponent<Text>();
        _imgSearch = _imgPanel2.transform.Find("imgSearch").GetComponent<Image>();
        _btnExit = transform.Find("btnExit").GetComponent<Button>();
        _btnExit.onClick.RemoveAllListeners();
        _btnExit.onClick.AddListener(() => OnClickExit(_btnExit.gameObject));
        SetChildManually();
    }

    /// <summary>
    /// Two branches run in parallel, and each lasts 4 seconds. X moves 20 units right over 2s and
    /// back over 2s. Y rises 5 units (0.5s), drops to 5 below the start (1s) and returns (0.5s),
    /// looped twice for 2s × 2. The outer sequence then loops forever. All targets are computed
    /// from the icon's local position at the moment this runs.
    /// </summary>
    private void SetChildManually()
    {
        _searchSequence.Kill();
        _searchSequence = DOTween.Sequence().Join(
            DOTween.Sequence()
            .Append(_imgSearch.transform.DOLocalMoveX(_imgSearch.transform.localPosition.x + 20f, 2f).SetEase(Ease.InOutSine))
            .Append(_imgSearch.transform.DOLocalMoveX(_imgSearch.transform.localPosition.x, 2f).SetEase(Ease.InOutSine)))
            .Join(DOTween.Sequence()
            .Append(_imgSearch.transform.DOLocalMoveY(_imgSearch.transform.localPosition.y + 5f, 0.5f).SetEase(Ease.InOutSine))
            .Append(_imgSearch.transform.DOLocalMoveY(_imgSearch.transform.localPosition.y - 5f, 1f).SetEase(Ease.InOutSine))
            .Append(_imgSearch.transform.DOLocalMoveY(_imgSearch.transform.localPosition.y, 0.5f).SetEase(Ease.InOutSine)).SetLoops(2)).SetLoops(-1).SetEase(Ease.Linear).Play();
    }

    /// <summary>
    /// Every key is optional, and a missing key leaves its field at the previous value, so a later
    /// call overrides only what it passes. Values are cast directly, so a key holding the wrong
    /// type throws InvalidCastException.
    /// </summary>
    public override void Initialize(Dictionary<string, object> options)
    {
        SetChild();

        if (options.ContainsKey("name1"))
        {
            name1 = (string)options["name1"];
        }
        if (options.ContainsKey("nation1"))
        {
            nation1 = (string)options["nation1"];
        }
        if (options.ContainsKey("name2"))
        {
            name2 = (string)options["name2"];
        }
        if (options.ContainsKey("nation2"))
        {
            nation2 = (string)options["nation2"];
        }
        if (options.ContainsKey("isWaiting"))
        {
            isWaiting = (bool)options["isWaiting"];
        }
        if (options.ContainsKey("mapIndex"))
        {
            mapIndex = (int)options["mapIndex"];
        }

        // An empty local name falls back to "ME", and an empty nation falls back to the "kr" flag
        // sprite.
        if (name1.CompareTo(string.Empty) == 0)
        {
            name1 = "ME";
        }
        if (nation1.CompareTo(string.Empty) == 0)
        {
            nation1 = "kr";
        }

        Refresh();
    }

    /// <summary>
    /// An empty name2 selects the searching state, and any other value is treated as a found
    /// opponent. Flag sprites load from Resources under Sprites/flag/ by nation code.
    /// </summary>
    private void Refresh()
    {
        lockButton = false;
        _imgFlag1.sprite = Resources.Load<Sprite>("Sprites/flag/" + nation1);
        _lblName1.text = name1;

        if (name2.CompareTo(string.Empty) == 0)
        {
            _imgSearch.gameObject.SetActive(true);
            _imgFlag2.sprite = Resources.Load<Sprite>("Sprites/flag/none");
            _lblName2.text = "Searching...";
            // The int cast truncates the meta wait time to whole seconds.
            StartCoroutine(WaitMatch((int)Consts.MetaInfo.multiWaitTime));
            _btnExit.gameObject.SetActive(true);
        }
        else
        {
            _imgSearch.gameObject.SetActive(false);
            _imgFlag2.sprite = Resources.Load<Sprite>("Sprites/flag/" + nation2);
            _lblName2.text = name2;
            _btnExit.gameObject.SetActive(false);
            // Once the opponent is shown, the exit button is hidden. lockButton also makes
            // OnClickExit and BackKeyAction return early, so the pending scene load cannot be
            // backed out of from this popup.
            lockButton = true;
            StartCoroutine(StartMatch((int)Consts.MetaInfo.multiStartTime));
        }
    }

    /// <summary>
    /// After the timer, this acts only if the opponent is still empty and isWaiting is false. It
    /// exits the search through AdaptManager and runs Initialize again with a fake name and nation
    /// from MainManager. That non-empty name2 sends Refresh into the matched branch and on to
    /// StartMatch. The new options omit isWaiting and mapIndex, so both keep their current values.
    /// </summary>
    private IEnumerator WaitMatch(int timer)
    {
        yield return new WaitForSeconds(timer);

        if (name2.CompareTo(string.Empty) == 0 && isWaiting == false)
        {
            MonoSingleton<AdaptManager>.Instance.SendGameExit();
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("name1", name1);
            dic.Add("nation1", nation1);
            dic.Add("name2", MonoSingleton<MainManager>.Instance.GetMultiFakeName());
            dic.Add("nation2", MonoSingleton<MainManager>.Instance.GetMultiFakeNation());
            Initialize(dic);
        }
    }

    private IEnumerator StartMatch(int timer)
    {
        yield return new WaitForSeconds(timer);

        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("name1", name1);
        dic.Add("nation1", nation1);
        dic.Add("name2", name2);
        dic.Add("nation2", nation2);
        // isRealMulti is computed before the fallback below fills mapIndex, so it records whether
        // a map index came in through the options.
        dic.Add("isRealMulti", (mapIndex != -1));

        if (mapIndex == -1)
        {
            mapIndex = MonoSingleton<MainManager>.Instance.GetMultiStage();
        }
        MonoSingleton<SceneLoader>.Instance.SceneLoad(GameScene.GetScenePath(), mapIndex, GameMode.GM_MULTI, false, dic);
    }

    /// <summary>
    /// This uses the same guard and exit path as OnClickExit, without the button press animation.
    /// </summary>
    public override void BackKeyAction()
    {
        if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton == true)
        {
            return;
        }

        Utils.PlayClickSound("Sounds/SFX/Sn6");

        MonoSingleton<AdaptManager>.Instance.SendGameExit();
        MonoSingleton<UIManager>.Instance.Hide(GetViewName(), true);
    }

    protected void OnClickExit(GameObject go)
    {
        if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton == true)
        {
            return;
        }

        Utils.PlayClickAction(_btnExit.transform);
        Utils.PlayClickSound("Sounds/SFX/Sn6");

        MonoSingleton<AdaptManager>.Instance.SendGameExit();
        MonoSingleton<UIManager>.Instance.Hide(GetViewName(), true);
        Debug.Log("OnClickExit");
    }
}
