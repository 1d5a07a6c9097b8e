/*
 * Shows the garage popup, where the player picks or buys a car. Initialize stores an optional
 * "exit" callback. It then runs SetChild, which binds the close button and one button per entry of
 * Consts.MetaInfo.playerCarList, and Refresh, which writes each car's owned or price text and
 * selection mark from MainManager. OnClickClose and OnClickCar ignore taps unless this popup is
 * the top view in UIManager and lockButton is false. A car tap selects an owned car or tries to
 * buy an unowned one, showing a MessagePopup when the purchase fails, and then refreshes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GaragePopup : ViewBase {
	protected Image _imgBg;
	protected Image _imgPopup;
	protected Button _btnClose;
	/// <summary>
	/// Filled in car order, so position i matches playerCarList[i] and the index given to
	/// MainManager.
	/// </summary>
	protected List<Button> _btnCarList = new List<Button>();

	/// <summary>
	/// The object is reused by UIManager.Show, so a later Initialize without "exit" keeps the
	/// earlier callback.
	/// </summary>
	protected Consts.LambdaFunc _exitCallback;

	/// <summary>
	/// UIManager.Show reads this by reflection and uses it as the prefab name and the stack key, so
	/// it must match the prefab.
	/// </summary>
	public static string GetViewName() { return "GaragePopup"; }

	protected override void SetChild() {
		_imgBg = transform.Find("imgBg").GetComponent<Image>();
		_imgPopup = transform.Find("imgPopup").GetComponent<Image>();
		_btnClose = _imgPopup.transform.Find("btnClose").GetComponent<Button>();
		// Initialize runs on every show of the reused popup; without clearing, one tap would fire
		// once per earlier show.
		_btnClose.onClick.RemoveAllListeners();
		_btnClose.onClick.AddListener(() =>
		{
			OnClickClose(_btnClose.gameObject);
		});
		// Cleared for the same reason; otherwise repeated shows would append duplicate buttons.
		_btnCarList.Clear();
		for (int i = 0; i < Consts.MetaInfo.playerCarList.Count; i++) {
			// A fresh copy per pass, so each lambda captures its own index instead of the shared
			// loop variable, which ends at Count.
			int index = i;
			// Needs children btnCar0, btnCar1 and so on for every car; a missing one makes Find
			// return null and GetComponent throw.
			Button button = _imgPopup.transform.Find("btnCar" + i).GetComponent<Button>();
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() =>
			{
				OnClickCar(button.gameObject, index);
			});
			_btnCarList.Add(button);
		}
		SetChildManually();
	}

	private void SetChildManually() {
		for (int i = 0; i < _btnCarList.Count; i++) {
			_btnCarList[i].transform.Find("lblName").GetComponent<Text>().text = Consts.MetaInfo.playerCarList[i];
		}
	}

	public override void Initialize(Dictionary<string, object> options) {
		if (options.ContainsKey("exit")) {
			_exitCallback = options["exit"] as Consts.LambdaFunc;
		}
		// SetChild must come first because Refresh walks the list it builds.
		SetChild();
		Refresh();
	}

	public override void BackKeyAction() {
		OnClickClose(null);
	}

	protected void Refresh() {
		for (int i = 0; i < _btnCarList.Count; i++) {
			bool owned = MonoSingleton<MainManager>.Instance.GetHaveACar(i);
			// For example, an unowned car 2 shows GetCarPrice(2) as text, and an owned one shows
			// the GARAGE_OWNED text.
			_btnCarList[i].transform.Find("lblPrice").GetComponent<Text>().text = owned ? MonoSingleton<TextManager>.Instance.GetText(TextList.GARAGE_OWNED) : MonoSingleton<MainManager>.Instance.GetCarPrice(i).ToString();
			_btnCarList[i].transform.Find("imgSelect").gameObject.SetActive(MonoSingleton<MainManager>.Instance.GetCarIndex() == i);
		}
	}

	protected void OnClickClose(GameObject go) {
		// Blocks taps while another view, such as the MessagePopup from OnClickCar, lies above
		// this one.
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnClose.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn6");
		// Deactivated, not destroyed, so a later Show can reuse the object.
		MonoSingleton<UIManager>.Instance.Hide(GetViewName(), false);
		if (_exitCallback != null) {
			_exitCallback();
		}
		Debug.Log("OnClickClose");
	}

	protected void OnClickCar(GameObject go, int index) {
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(go.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		// An owned car is only selected. For an unowned car, BuyCar's result decides whether the
		// failure popup appears.
		if (MonoSingleton<MainManager>.Instance.GetHaveACar(index)) {
			MonoSingleton<MainManager>.Instance.SetCarIndex(index);
		} else if (!MonoSingleton<MainManager>.Instance.BuyCar(index)) {
			Dictionary<string, object> options = new Dictionary<string, object>();
			options.Add("type", MessagePopupType.MP_TYPE_OK);
			options.Add("msg", MonoSingleton<TextManager>.Instance.GetText(TextList.NOT_ENOUGH_GOLD));
			options.Add("ok", new Consts.LambdaFunc(() => { }));
			MonoSingleton<UIManager>.Instance.Show<MessagePopup>(options);
		}
		// Runs after every tap that passed the guard, failed purchases included.
		Refresh();
		Debug.Log("OnClickCar " + index);
	}
}
