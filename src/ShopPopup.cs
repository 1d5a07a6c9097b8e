/*
 * Shows the shop popup with one buy button per entry of Consts.MetaInfo.InAppGoldList. Initialize
 * reads the optional "exit" callback and "isGold" flag, then runs SetChild, which binds the
 * buttons and fills their amount and price labels. It then shows or hides the gold panel by the
 * flag. A buy tap goes to AdaptManager.SendInApp, and MainManager.BuyInapp runs only when that
 * returns true; otherwise a MessagePopup reports the failure. Close and buy taps are ignored
 * unless this popup is the top view and lockButton is false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopPopup : ViewBase {
	protected Image _imgBg;
	protected Image _imgPopup;
	protected Image _imgGold;
	protected Button _btnClose;
	protected List<Button> _btnBuyList = new List<Button>();

	/// <summary>
	/// False on first show; the reused object keeps the last value when a later show omits
	/// "isGold".
	/// </summary>
	protected bool _isGold;
	protected Consts.LambdaFunc _exitCallback;

	public static string GetViewName() { return "ShopPopup"; }

	protected override void SetChild() {
		_imgBg = transform.Find("imgBg").GetComponent<Image>();
		_imgPopup = transform.Find("imgPopup").GetComponent<Image>();
		_imgGold = _imgPopup.transform.Find("imgGold").GetComponent<Image>();
		_btnClose = _imgPopup.transform.Find("btnClose").GetComponent<Button>();
		// Cleared before adding because Initialize repeats on each show of the reused popup.
		_btnClose.onClick.RemoveAllListeners();
		_btnClose.onClick.AddListener(() =>
		{
			OnClickClose(_btnClose.gameObject);
		});
		_btnBuyList.Clear();
		for (int i = 0; i < Consts.MetaInfo.InAppGoldList.Count; i++) {
			// A per-pass copy, so each button's lambda keeps its own index.
			int index = i;
			// Buy buttons live under imgGold, so hiding that panel also hides them.
			Button button = _imgGold.transform.Find("btnBuy" + i).GetComponent<Button>();
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() =>
			{
				OnClickBuy(button.gameObject, index);
			});
			_btnBuyList.Add(button);
		}
		SetChildManually();
	}

	private void SetChildManually() {
		for (int i = 0; i < _btnBuyList.Count; i++) {
			_btnBuyList[i].transform.Find("lblAmount").GetComponent<Text>().text = Consts.MetaInfo.InAppGoldList[i].ToString();
			// Indexed by the same i, so InAppPriceList needs at least as many entries as
			// InAppGoldList.
			_btnBuyList[i].transform.Find("lblPrice").GetComponent<Text>().text = MonoSingleton<MainManager>.Instance.InAppPriceList[i];
		}
	}

	public override void Initialize(Dictionary<string, object> options) {
		if (options.ContainsKey("exit")) {
			_exitCallback = options["exit"] as Consts.LambdaFunc;
		}
		if (options.ContainsKey("isGold")) {
			// Unboxing cast: a value that is not a bool throws.
			_isGold = (bool)options["isGold"];
		}
		SetChild();
		// Must follow SetChild, which finds _imgGold.
		_imgGold.gameObject.SetActive(_isGold);
	}

	public override void BackKeyAction() {
		OnClickClose(null);
	}

	protected void OnClickClose(GameObject go) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnClose.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn6");
		// Deactivated so UIManager.Show can reuse the object; the exit callback then runs with
		// this popup off the stack.
		MonoSingleton<UIManager>.Instance.Hide(GetViewName(), false);
		if (_exitCallback != null) {
			_exitCallback();
		}
		Debug.Log("OnClickClose");
	}

	protected void OnClickBuy(GameObject go, int index) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(go.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		// The purchase result is taken at once from SendInApp's return value.
		if (MonoSingleton<AdaptManager>.Instance.SendInApp(index)) {
			MonoSingleton<MainManager>.Instance.BuyInapp(index);
		} else {
			Dictionary<string, object> options = new Dictionary<string, object>();
			options.Add("type", MessagePopupType.MP_TYPE_OK);
			options.Add("msg", MonoSingleton<TextManager>.Instance.GetText(TextList.PURCHASE_FAIL));
			options.Add("ok", new Consts.LambdaFunc(() => { }));
			MonoSingleton<UIManager>.Instance.Show<MessagePopup>(options);
		}
		Debug.Log("OnClickBuy " + index);
	}
}
