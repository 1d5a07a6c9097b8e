/*
 * Popup with a single confirm button. Initialize only binds its child controls. Either the button
 * or the back key hides it, and the button works only when the popup is the top view and buttons
 * are not locked. The gold image and label are looked up but given no values in this code.
 */
using System.Collections.Generic;
using UnityEngine;
using DG;
using DG.Tweening;
using UnityEngine.UI;
using Google2u;
using UnityEngine.Events;


public class EveryDayPopup : ViewBase {
	protected Image _imgBg;
	protected Image _imgPopup;
	protected Image _imgTitle;
	protected Button _btnYes2;
	protected Image _imgGold;
	protected Text _lblGold;


	public static string GetViewName() { return "EveryDayPopup"; }

	void Start() {
	}

	protected override void SetChild() {
		_imgBg = transform.Find("imgBg").GetComponent<Image>();
		_imgPopup = transform.Find("imgPopup").GetComponent<Image>();
		_imgTitle = _imgPopup.transform.Find("imgTitle").GetComponent<Image>();
		_btnYes2 = _imgPopup.transform.Find("btnYes2").GetComponent<Button>();
		_imgGold = _imgPopup.transform.Find("imgGold").GetComponent<Image>();
		_lblGold = _imgPopup.transform.Find("lblGold").GetComponent<Text>();
		// Clearing the listeners first keeps repeated Initialize calls from stacking duplicate
		// handlers on the button.
		_btnYes2.onClick.RemoveAllListeners();
		_btnYes2.onClick.AddListener(() =>
		{
			OnClickYes2(_btnYes2.gameObject);
		});
		
		SetChildManually();
	}

	private void SetChildManually() {
		
	}

	public override void Initialize(Dictionary<string, object> options) {
		
		SetChild();
		
	}

	public override void BackKeyAction() {
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		// Passes false to Hide, where CameraMovePopup passes true.
		MonoSingleton<UIManager>.Instance.Hide(GetViewName(),false);
	}

	protected void OnClickYes2(GameObject go) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnYes2.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		MonoSingleton<UIManager>.Instance.Hide(GetViewName(), false);
		Debug.Log("OnClickYes2");
	}

}
