/*
 * The options popup, with music, effects, privacy and close buttons. Initialize finds the children
 * by name, wires the buttons after clearing old listeners, and fills the ON/OFF labels. Each
 * toggle flips the setting stored in MainManager and then redraws from it. Every handler ignores
 * the click unless this popup is the top view and lockButton is off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOptionPopup : ViewBase {
	protected Image _imgBg;
	protected Image _imgPopup;
	protected Button _btnBgm;
	protected Text _lblBgm;
	protected Button _btnEff;
	protected Text _lblEff;
	protected Button _btnPrivacy;
	protected Button _btnClose;

	public static string GetViewName() { return "GameOptionPopup"; }

	protected override void SetChild() {
		_imgBg = transform.Find("imgBg").GetComponent<Image>();
		_imgPopup = transform.Find("imgPopup").GetComponent<Image>();
		_btnBgm = _imgPopup.transform.Find("btnBgm").GetComponent<Button>();
		_lblBgm = _btnBgm.transform.Find("lblBgm").GetComponent<Text>();
		_btnEff = _imgPopup.transform.Find("btnEff").GetComponent<Button>();
		_lblEff = _btnEff.transform.Find("lblEff").GetComponent<Text>();
		_btnPrivacy = _imgPopup.transform.Find("btnPrivacy").GetComponent<Button>();
		_btnClose = _imgPopup.transform.Find("btnClose").GetComponent<Button>();
		_btnBgm.onClick.RemoveAllListeners();
		_btnBgm.onClick.AddListener(() =>
		{
			OnClickBgm(_btnBgm.gameObject);
		});
		_btnEff.onClick.RemoveAllListeners();
		_btnEff.onClick.AddListener(() =>
		{
			OnClickEff(_btnEff.gameObject);
		});
		_btnPrivacy.onClick.RemoveAllListeners();
		_btnPrivacy.onClick.AddListener(() =>
		{
			OnClickPrivacy(_btnPrivacy.gameObject);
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
		Refresh();
	}

	public override void BackKeyAction() {
		OnClickClose(null);
	}

	protected void Refresh() {
		// Reads the stored settings back instead of flipping the labels, so what is shown always
		// matches MainManager.
		_lblBgm.text = MonoSingleton<MainManager>.Instance.GetAudioBgm() ? "ON" : "OFF";
		_lblEff.text = MonoSingleton<MainManager>.Instance.GetAudioEff() ? "ON" : "OFF";
	}

	protected void OnClickBgm(GameObject go) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnBgm.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		// Flips the stored music setting by reading it and writing its negation. Refresh then
		// shows the new value.
		MonoSingleton<MainManager>.Instance.SetAudioBgm(!MonoSingleton<MainManager>.Instance.GetAudioBgm());
		Refresh();
	}

	protected void OnClickEff(GameObject go) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnEff.transform);
		// Unlike the music toggle, the effect setting is stored before the click sound is played.
		MonoSingleton<MainManager>.Instance.SetAudioEff(!MonoSingleton<MainManager>.Instance.GetAudioEff());
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		Refresh();
	}

	protected void OnClickPrivacy(GameObject go) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnPrivacy.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		// Opens GdprPopup above this one. Until it closes, this popup is no longer the top view,
		// so its buttons do nothing.
		MonoSingleton<UIManager>.Instance.Show<GdprPopup>();
	}

	protected void OnClickClose(GameObject go) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnClose.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn6");
		MonoSingleton<UIManager>.Instance.Hide(GetViewName(), false);
		Debug.Log("OnClickClose");
	}
}
