/*
 * Drives the main menu screen. Initialize calls SetChild, which binds the prefab hierarchy, wires
 * every button and sets language-specific sprites. It then resets time, starts music, may open the
 * daily reward popup and calls Refresh to fill the labels. Each click handler first checks that
 * this view is on top and not locked, plays click feedback, and then opens a popup, loads a scene
 * or forwards to AdaptManager. The shop and garage popups get an "exit" callback that calls
 * Refresh, so the gold and star counts update once they close. Update polls a few keys for debug
 * logging.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainView : ViewBase
{
    protected Image _imgBg;
    protected Image _imgTitle;
    protected Button _btnExit;
    protected Button _btnVideoReward;
    protected Image _imgStar;
    protected Text _lblStar;
    protected Button _btnGold;
    protected Text _lblGold;
    /// <summary>
    /// The left panel is fetched as a GridLayoutGroup and the right panel as an Image; both only
    /// serve as parents for child lookups.
    /// </summary>
    protected GridLayoutGroup _imgSide_l;
    protected Button _btnGameCenter_l;
    protected Button _btnAchieve_l;
    protected Button _btnLeader_l;
    protected Button _btnMore_l;
    protected Button _btnShare_l;
    protected Button _btnOption_l;
    protected Image _imgSide_r;
    protected Button _btnShop_r;
    protected Button _btnGarage_r;
    protected Button _btnChallenge_r;
    protected Button _btnMulti_r;
    
    /// <summary>
    /// Set from GetCanGetTimeReward in Initialize. The daily popup opens only when this is true and
    /// GetTimeReward also returns true.
    /// </summary>
    protected bool _isTimeReward;

    public MainView() { }
	public static string GetViewName() { return "MainView"; }

    private void Start() 
    {
        // Both ad hides run when the component starts, on its first frame.
        MonoSingleton<AdaptManager>.Instance.SendHideBarAd();
        MonoSingleton<AdaptManager>.Instance.SendHideMidAd();
    }

    /// <summary>
    /// Every path is relative to the view. If transform.Find returns null for a missing child, the
    /// chained GetComponent throws a NullReferenceException, and no later fields get bound.
    /// </summary>
    protected override void SetChild()
	{
        _imgBg          = transform.Find("imgBg").GetComponent<Image>();
        _imgTitle       = _imgBg.transform.Find("imgTitle").GetComponent<Image>();
        _btnExit        = _imgBg.transform.Find("btnExit").GetComponent<Button>();
        _btnVideoReward = _imgBg.transform.Find("btnVideoReward").GetComponent<Button>();
        _imgStar        = _imgBg.transform.Find("imgStar").GetComponent<Image>();
        _lblStar        = _imgStar.transform.Find("lblStar").GetComponent<Text>();
        _btnGold        = _imgBg.transform.Find("btnGold").GetComponent<Button>();
        _lblGold        = _btnGold.transform.Find("lblGold").GetComponent<Text>();
        _imgSide_l      = _imgBg.transform.Find("imgSide_l").GetComponent<GridLayoutGroup>();
        _btnGameCenter_l= _imgSide_l.transform.Find("btnGameCenter_l").GetComponent<Button>();
        _btnAchieve_l   = _imgSide_l.transform.Find("btnAchieve_l").GetComponent<Button>();
        _btnLeader_l    = _imgSide_l.transform.Find("btnLeader_l").GetComponent<Button>();
        _btnMore_l      = _imgSide_l.transform.Find("btnMore_l").GetComponent<Button>();
        _btnShare_l     = _imgSide_l.transform.Find("btnShare_l").GetComponent<Button>();
        _btnOption_l    = _imgSide_l.transform.Find("btnOption_l").GetComponent<Button>();
        _imgSide_r      = _imgBg.transform.Find("imgSide_r").GetComponent<Image>();
        _btnShop_r      = _imgSide_r.transform.Find("btnShop_r").GetComponent<Button>();
        _btnGarage_r    = _imgSide_r.transform.Find("btnGarage_r").GetComponent<Button>();
        _btnChallenge_r = _imgSide_r.transform.Find("btnChallenge_r").GetComponent<Button>();
        _btnMulti_r     = _imgSide_r.transform.Find("btnMulti_r").GetComponent<Button>();

        // Clearing before adding keeps repeated SetChild calls (one per Initialize) from stacking
        // handlers, so each click runs its handler once. RemoveAllListeners only drops listeners
        // added at runtime, not ones set in the inspector.
        _btnExit.onClick.RemoveAllListeners();
        _btnExit.onClick.AddListener(() => { OnClickExit(_btnExit.gameObject); });
        _btnVideoReward.onClick.RemoveAllListeners();
        _btnVideoReward.onClick.AddListener(() => { OnClickVideoReward(_btnVideoReward.gameObject); });
        _btnGold.onClick.RemoveAllListeners();
        _btnGold.onClick.AddListener(() => { OnClickGold(_btnGold.gameObject); });
        _btnGameCenter_l.onClick.RemoveAllListeners();
        _btnGameCenter_l.onClick.AddListener(() => { OnClickGameCenterl(_btnGameCenter_l.gameObject); });
        _btnAchieve_l.onClick.RemoveAllListeners();
        _btnAchieve_l.onClick.AddListener(() => { OnClickAchievel(_btnAchieve_l.gameObject); });
        _btnLeader_l.onClick.RemoveAllListeners();
        _btnLeader_l.onClick.AddListener(() => { OnClickLeaderl(_btnLeader_l.gameObject); });
        _btnMore_l.onClick.RemoveAllListeners();
        _btnMore_l.onClick.AddListener(() => { OnClickMorel(_btnMore_l.gameObject); });
        _btnShare_l.onClick.RemoveAllListeners();
        _btnShare_l.onClick.AddListener(() => { OnClickSharel(_btnShare_l.gameObject); });
        _btnOption_l.onClick.RemoveAllListeners();
        _btnOption_l.onClick.AddListener(() => { OnClickOptionl(_btnOption_l.gameObject); });
        _btnShop_r.onClick.RemoveAllListeners();
        _btnShop_r.onClick.AddListener(() => { OnClickShopr(_btnShop_r.gameObject); });
        _btnGarage_r.onClick.RemoveAllListeners();
        _btnGarage_r.onClick.AddListener(() => { OnClickGarager(_btnGarage_r.gameObject); });
        _btnChallenge_r.onClick.RemoveAllListeners();
        _btnChallenge_r.onClick.AddListener(() => { OnClickChallenger(_btnChallenge_r.gameObject); });
        _btnMulti_r.onClick.RemoveAllListeners();
        _btnMulti_r.onClick.AddListener(() => { OnClickMultir(_btnMulti_r.gameObject); });

        SetChildManually();
	}

    private void SetChildManually()
    {
        // KR and JA get their own title sprites; every other language falls back to the English
        // one.
        if(MonoSingleton<MainManager>.Instance.language == Consts.LANGUAGE.KR)
            _imgTitle.sprite = Resources.Load<Sprite>("Sprites/00_main/title_ko");
        else if (MonoSingleton<MainManager>.Instance.language == Consts.LANGUAGE.JA)
            _imgTitle.sprite = Resources.Load<Sprite>("Sprites/00_main/title_ja");
        else
            _imgTitle.sprite = Resources.Load<Sprite>("Sprites/00_main/title_en");

        // The language enum is cast to int and used as an index into languageStrList, so the list
        // order must match the enum values. For example, a language whose value is 2 loads the
        // sprite named with languageStrList[2].
        _btnVideoReward.image.sprite = Resources.Load<Sprite>("Sprites/02_common/ad_reward/ad_reward_" + Consts.MetaInfo.languageStrList[(int)MonoSingleton<MainManager>.Instance.language]);
    }

    override public void Initialize(Dictionary<string, object> options)
	{
        // SetChild must run first, because Refresh and the rest of Initialize read the fields it
        // binds.
        SetChild();
		
		// Time.timeScale is global and persists across scenes, so it is reset here so the menu
		// runs at normal speed.
		Time.timeScale = 1;

        MonoSingleton<AudioManager>.Instance.PlayBGM("Sounds/BGM/Sn20");

        _isTimeReward = MonoSingleton<MainManager>.Instance.GetCanGetTimeReward();
        // Short-circuit evaluation means GetTimeReward is only called when a reward is available.
        if (_isTimeReward && MonoSingleton<MainManager>.Instance.GetTimeReward())
            MonoSingleton<UIManager>.Instance.Show<EveryDayPopup>();

        MonoSingleton<MainManager>.Instance.SetVideoAds(true);

        // Refresh runs after SetChildManually, so the debug title it may set overrides the
        // language title.
        Refresh();
	}

	override public void BackKeyAction()
	{
		// Same guard as the click handlers: the back key does nothing while a popup covers this
		// view or while lockButton is set.
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;
			
		MonoSingleton<UIManager>.Instance.Show<ExitGamePopup>();
	}

    public void Refresh()
    {
        // Re-evaluated on every Refresh, so the button enables as soon as an ad reports ready at
        // refresh time.
        _btnVideoReward.interactable = MonoSingleton<MainManager>.Instance.GetReadyVideoAds();

        // Any of the three debug flags swaps in the debug title. Nothing in this view switches it
        // back until SetChild runs again.
        if (Consts.MetaInfo.debugFrame || Consts.MetaInfo.debugRecord || Consts.MetaInfo.debugStageOpen)
            _imgTitle.sprite = Resources.Load<Sprite>("Sprites/00_main/title_debug");

        _lblGold.text = MonoSingleton<MainManager>.Instance.GetUserGold().ToString();
        // Shows earned stars against a maximum of three per stage. For example, 45 stars over 20
        // stages gives "45 / 60".
        _lblStar.text = MonoSingleton<MainManager>.Instance.GetTotalStar().ToString() + " / " + (MonoSingleton<MainManager>.Instance.GetStageCount() * 3).ToString();

        _btnGameCenter_l.gameObject.SetActive(true);
        _btnShare_l.gameObject.SetActive(true);
        _btnExit.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears every child of ScrollList and asks the ScrollList component to rebuild its contents.
    /// </summary>
    public void Refresh_ItemList()
    {
        GameObject obj = _imgBg.transform.Find("ScrollList").gameObject;
        while (obj.transform.childCount > 0)
        {
            // DestroyImmediate is required here. Destroy is deferred to the end of the frame, so
            // childCount would never drop and the loop would never exit.
            GameObject.DestroyImmediate(obj.transform.GetChild(0).gameObject);
        }

        obj.GetComponent<ScrollList>().Refresh();
    }

    public void Update()
    {
        // Only while debugRecord is set, the backquote key selects ghost index -1 and keys 0 to 9
        // select that index, logging each change.
        if (Consts.MetaInfo.debugRecord)
        {
            if (Input.GetKeyDown(KeyCode.BackQuote)) { Consts.MetaInfo.multiGhostIndex = -1; Debug.Log("Ghost Data : " + Consts.MetaInfo.multiGhostIndex); }
            if (Input.GetKeyDown(KeyCode.Alpha0)) { Consts.MetaInfo.multiGhostIndex = 0; Debug.Log("Ghost Data : " + Consts.MetaInfo.multiGhostIndex); }
            if (Input.GetKeyDown(KeyCode.Alpha1)) { Consts.MetaInfo.multiGhostIndex = 1; Debug.Log("Ghost Data : " + Consts.MetaInfo.multiGhostIndex); }
            if (Input.GetKeyDown(KeyCode.Alpha2)) { Consts.MetaInfo.multiGhostIndex = 2; Debug.Log("Ghost Data : " + Consts.MetaInfo.multiGhostIndex); }
            if (Input.GetKeyDown(KeyCode.Alpha3)) { Consts.MetaInfo.multiGhostIndex = 3; Debug.Log("Ghost Data : " + Consts.MetaInfo.multiGhostIndex); }
            if (Input.GetKeyDown(KeyCode.Alpha4)) { Consts.MetaInfo.multiGhostIndex = 4; Debug.Log("Ghost Data : " + Consts.MetaInfo.multiGhostIndex); }
            if (Input.GetKeyDown(KeyCode.Alpha5)) { Consts.MetaInfo.multiGhostIndex = 5; Debug.Log("Ghost Data : " + Consts.MetaInfo.multiGhostIndex); }
            if (Input.GetKeyDown(KeyCode.Alpha6)) { Consts.MetaInfo.multiGhostIndex = 6; Debug.Log("Ghost Data : " + Consts.MetaInfo.multiGhostIndex); }
            if (Input.GetKeyDown(KeyCode.Alpha7)) { Consts.MetaInfo.multiGhostIndex = 7; Debug.Log("Ghost Data : " + Consts.MetaInfo.multiGhostIndex); }
            if (Input.GetKeyDown(KeyCode.Alpha8)) { Consts.MetaInfo.multiGhostIndex = 8; Debug.Log("Ghost Data : " + Consts.MetaInfo.multiGhostIndex); }
            if (Input.GetKeyDown(KeyCode.Alpha9)) { Consts.MetaInfo.multiGhostIndex = 9; Debug.Log("Ghost Data : " + Consts.MetaInfo.multiGhostIndex); }
        }

        // This key check is not behind any debug flag.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            string uuid = UUID.M_Create_UUID();
            Debug.Log("Create UUID : " + uuid);
            // Takes 12 characters from index 24, which for a 36-character hyphenated UUID is the
            // final group. A shorter string makes Substring throw ArgumentOutOfRangeException.
            string uuidStr = uuid.Substring(24, 12);
            Debug.Log("Create uuid : " + uuidStr);
        }
    }

	protected void OnClickExit(GameObject go)
	{
		// Ignores the click when another view or popup is on top, or when lockButton is set.
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;
			
        _btnExit.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");
		MonoSingleton<UIManager>.Instance.Show<ExitGamePopup>();

        Debug.Log("OnClickExit");
    }

    protected void OnClickVideoReward(GameObject go)
    {
        if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton)
            return;

        _btnVideoReward.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");
        // Refresh right afterwards re-reads ad readiness, so the button reflects whatever state
        // ShowVideoAds left.
        MonoSingleton<MainManager>.Instance.ShowVideoAds();

        Refresh();
    }

    protected void OnClickGold(GameObject go)
	{
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;
			
        _btnGold.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");

        Dictionary<string, object> options = new Dictionary<string, object>();
        // The popup receives an "exit" LambdaFunc that calls Refresh, plus "isGold" set to true.
        // The shop button builds the same options.
        options.Add("exit", new Consts.LambdaFunc(() => { Refresh(); }));
        options.Add("isGold", true);
		MonoSingleton<UIManager>.Instance.Show<ShopPopup>(options);

        Debug.Log("OnClickGold");
    }

    protected void OnClickGameCenterl(GameObject go)
	{
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;

        _btnGameCenter_l.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");
        MonoSingleton<UIManager>.Instance.Show<GameCenterPopup>();

        Debug.Log("OnClickGameCenterl");
    }

    protected void OnClickAchievel(GameObject go)
	{
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;

        _btnAchieve_l.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");
        MonoSingleton<AdaptManager>.Instance.SendAchivements();

        Debug.Log("OnClickAchievel");
    }

    protected void OnClickLeaderl(GameObject go)
	{
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;

        _btnLeader_l.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");
        MonoSingleton<AdaptManager>.Instance.SendLeaderboards();

        Debug.Log("OnClickLeaderl");
    }

    protected void OnClickMorel(GameObject go)
	{
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;

        _btnMore_l.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");

        // When isMoreViewOk is true the more scene is loaded; otherwise the request is forwarded
        // to AdaptManager.SendMoreGame.
        if (MoreManager.Instance.isMoreViewOk())
        {
            MonoSingleton<SceneLoader>.Instance.SceneLoad("VelrovoUtil/MoreManager/MoreScene", 0, GameMode.GM_STAGE);
        }
        else
        {
            MonoSingleton<AdaptManager>.Instance.SendMoreGame();
        }

        Debug.Log("OnClickMorel");
    }

    protected void OnClickSharel(GameObject go)
	{
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;

        _btnShare_l.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");

        MonoSingleton<AdaptManager>.Instance.SendShare();

        Debug.Log("OnClickSharel");
    }

    protected void OnClickOptionl(GameObject go)
	{
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;

        _btnOption_l.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");

        MonoSingleton<UIManager>.Instance.Show<GameOptionPopup>();

        Debug.Log("OnClickOptionl");
    }

    protected void OnClickShopr(GameObject go)
	{
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;

        _btnShop_r.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");

        Dictionary<string, object> options = new Dictionary<string, object>();
        options.Add("exit", new Consts.LambdaFunc(() => { Refresh(); }));
        options.Add("isGold", true);
        MonoSingleton<UIManager>.Instance.Show<ShopPopup>(options);

        Debug.Log("OnClickShopr");
    }

    protected void OnClickGarager(GameObject go)
	{
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;

        // Uses the passed GameObject, which the listener sets to this same button, so the click
        // animation targets the same transform as the field would.
        go.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");

        Dictionary<string, object> options = new Dictionary<string, object>();
        // No "isGold" entry here, only the Refresh callback for when the popup exits.
        options.Add("exit", new Consts.LambdaFunc(() => { Refresh(); }));
        MonoSingleton<UIManager>.Instance.Show<GaragePopup>(options);

        Debug.Log("OnClickGarager");
    }

    protected void OnClickChallenger(GameObject go)
	{
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;

        go.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");

        // This is the only scene load in this view that uses GM_CHALLENGE; the more scene uses
        // GM_STAGE.
        MonoSingleton<SceneLoader>.Instance.SceneLoad(GameScene.GetScenePath(), 0, GameMode.GM_CHALLENGE);

        Debug.Log("OnClickChallenger");
    }

    protected void OnClickMultir(GameObject go)
	{
		if( !MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton ) 
			return;

        go.transform.PlayClickAction();
        Utils.PlayClickSound("Sounds/SFX/Sn5");

        // Multiplayer is handed to AdaptManager rather than opened as a popup or scene here.
        MonoSingleton<AdaptManager>.Instance.SendMultiplay();
        Debug.Log("OnClickMultir");
    }
}
