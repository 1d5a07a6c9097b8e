/*
 * A popup with achievement, leaderboard and close buttons. Initialize finds the children by name
 * and wires each button's onClick. It then sets the label from MainManager.signIn. Each listener
 * list is cleared before adding, so a repeated Initialize does not stack handlers. Every handler
 * ignores the click unless this popup is the top view and lockButton is off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameCenterPopup : ViewBase {
	protected Image _imgBg;
	protected Image _imgPopup;
	protected Text _lblText;
	protected Button _btnAchieve;
	protected Button _btnLeader;
	protected Button _btnClose;

	public static string GetViewName() { return "GameCenterPopup"; }

	/// <summary>
	/// The names must match the popup's child objects. A missing child makes Find return null and
	/// the GetComponent call throw.
	/// </summary>
	protected override void SetChild() {
		_imgBg = transform.Find("imgBg").GetComponent<Image>();
		_imgPopup = transform.Find("imgPopup").GetComponent<Image>();
		_lblText = _imgPopup.transform.Find("lblText").GetComponent<Text>();
		_btnAchieve = _imgPopup.transform.Find("btnAchieve").GetComponent<Button>();
		_btnLeader = _imgPopup.transform.Find("btnLeader").GetComponent<Button>();
		_btnClose = _imgPopup.transform.Find("btnClose").GetComponent<Button>();
		_btnAchieve.onClick.RemoveAllListeners();
		_btnAchieve.onClick.AddListener(() =>
		{
			OnClickAchieve(_btnAchieve.gameObject);
		});
		_btnLeader.onClick.RemoveAllListeners();
		_btnLeader.onClick.AddListener(() =>
		{
			OnClickLeader(_btnLeader.gameObject);
		});
		_btnClose.onClick.RemoveAllListeners();
		_btnClose.onClick.AddListener(() =>
		{
			OnClickClose(_btnClose.gameObject);
		});
		SetChildManually();
	}

	private void SetChildManually() {
	}

	public override void Initialize(Dictionary<string, object> options) {
		SetChild();
		// Chooses the signed-in or signed-out text once, when the popup opens. It does not follow
		// later sign-in changes.
		_lblText.text = MonoSingleton<TextManager>.Instance.GetText(MonoSingleton<MainManager>.Instance.signIn ? TextList.GAME_CENTER_SIGNED_IN : TextList.GAME_CENTER_SIGNED_OUT);
	}

	public override void BackKeyAction() {
		// Routing the back key through the close handler applies the same top-view and lock
		// checks. The null is fine because the handlers do not use go.
		OnClickClose(null);
	}

	protected void OnClickAchieve(GameObject go) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnAchieve.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		// Hands the request to AdaptManager. The popup stays open afterwards.
		MonoSingleton<AdaptManager>.Instance.SendAchivements();
		Debug.Log("OnClickAchieve");
	}

	protected void OnClickLeader(GameObject go) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnLeader.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		MonoSingleton<AdaptManager>.Instance.SendLeaderboards();
		Debug.Log("OnClickLeader");
	}

	protected void OnClickClose(GameObject go) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnClose.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn6");
		MonoSingleton<UIManager>.Instance.Hide(GetViewName(), false);
		Debug.Log("OnClickClose");
	}
}
