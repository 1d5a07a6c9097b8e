/*
 * Quit-confirmation popup. Opening it requests the mid ad and shows the localized APP_EXIT text.
 * No or the back key hides both the ad and the popup. More opens the in-app more-games scene when
 * MoreManager reports it available, and otherwise sends a more-games request through AdaptManager.
 * Yes quits the application.
 */
using System.Collections.Generic;
using UnityEngine;
using DG;
using DG.Tweening;
using UnityEngine.UI;
using Google2u;
using UnityEngine.Events;
using System.Diagnostics;

public class ExitGamePopup : ViewBase {
	protected Image _imgBg;
	protected Image _imgPopup;
	protected Text _lblText;
	protected Button _btnNo;
	protected Button _btnMore;
	protected Button _btnYes;

	public static string GetViewName() { return "ExitGamePopup"; }

	void Start() {
	}

	protected override void SetChild() {
		_imgBg = transform.Find("imgBg").GetComponent<Image>();
		_imgPopup = transform.Find("imgPopup").GetComponent<Image>();
		_lblText = _imgPopup.transform.Find("lblText").GetComponent<Text>();
		_btnNo = _imgPopup.transform.Find("btnNo").GetComponent<Button>();
		_btnMore = _imgPopup.transform.Find("btnMore").GetComponent<Button>();
		_btnYes = _imgPopup.transform.Find("btnYes").GetComponent<Button>();
		// Each button's listeners are cleared before one is added, so calling Initialize again
		// still binds one handler per button.
		_btnNo.onClick.RemoveAllListeners();
		_btnNo.onClick.AddListener(() =>
		{
			OnClickNo(_btnNo.gameObject);
		});
		_btnMore.onClick.RemoveAllListeners();
		_btnMore.onClick.AddListener(() =>
		{
			OnClickMore(_btnMore.gameObject);
		});
		_btnYes.onClick.RemoveAllListeners();
		_btnYes.onClick.AddListener(() =>
		{
			OnClickYes(_btnYes.gameObject);
		});
		SetChildManually();
	}

	private void SetChildManually() {
	}

	public override void Initialize(Dictionary<string, object> options) {
		// The ad is shown before the children are bound; both closing paths, No and the back key,
		// send the matching hide.
		MonoSingleton<AdaptManager>.Instance.SendShowMidAd();
		SetChild();
		_lblText.text = MonoSingleton<TextManager>.Instance.GetText(TextList.APP_EXIT);
	}

	public override void BackKeyAction() {
		MonoSingleton<AdaptManager>.Instance.SendHideMidAd();
		Utils.PlayClickSound("Sounds/SFX/Sn6");
		MonoSingleton<UIManager>.Instance.Hide(GetViewName(),false);
		
	}

	protected void OnClickNo(GameObject go) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		MonoSingleton<AdaptManager>.Instance.SendHideMidAd();
		Utils.PlayClickAction(_btnNo.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn6");
		MonoSingleton<UIManager>.Instance.Hide(GetViewName(), false);
	}

	protected void OnClickMore(GameObject go) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnMore.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		// The popup stays open in both branches.
		if (MoreManager.Instance.isMoreViewOk()) {
			MonoSingleton<SceneLoader>.Instance.SceneLoad("VelrovoUtil/MoreManager/MoreScene", 0, GameMode.GM_STAGE, false, null);
		} else {
			MonoSingleton<AdaptManager>.Instance.SendMoreGame();
		}
	}

	protected void OnClickYes(GameObject go) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnYes.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		Application.Quit();
		// After Application.Quit, the current process is also killed through System.Diagnostics,
		// so shutdown does not wait for the engine.
		Process.GetCurrentProcess().Kill();
	}

}
