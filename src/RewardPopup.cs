/*
 * Displays a reward dialog with a title and a gold amount taken from options. Confirming with the
 * Yes button or the back key hides the popup and then runs the optional ok callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardPopup : ViewBase
{
	protected Image _imgBg;
	protected Image _imgPopup;
	protected Text _lblTitle;
	protected Button _btnYes2;
	protected Image _imgGold;
	protected Text _lblGold;

	/// <summary>
	/// This is set from the "ok" option with an as-cast, so a value of another type leaves it null
	/// and nothing is invoked.
	/// </summary>
	protected Consts.LambdaFunc _okCallback;

	public static string GetViewName()
	{
		return "RewardPopup";
	}

	private void Start()
	{
		
	}

	protected override void SetChild()
	{
		_imgBg = transform.Find("imgBg").GetComponent<Image>();
		_imgPopup = transform.Find("imgPopup").GetComponent<Image>();
		_lblTitle = _imgPopup.transform.Find("lblTitle").GetComponent<Text>();
		_btnYes2 = _imgPopup.transform.Find("btnYes2").GetComponent<Button>();
		_imgGold = _imgPopup.transform.Find("imgGold").GetComponent<Image>();
		_lblGold = _imgPopup.transform.Find("lblGold").GetComponent<Text>();
		_btnYes2.onClick.RemoveAllListeners();
		_btnYes2.onClick.AddListener(() => OnClickYes2(_btnYes2.gameObject));
        SetChildManually();
    }

	private void SetChildManually()
	{
		
	}

	public override void Initialize(Dictionary<string, object> options)
    {
		SetChild();

		if (options.ContainsKey("title"))
        {
			_lblTitle.text = (string)options["title"];
        }
		// "gold" must hold a boxed int; any other numeric type makes the cast throw.
		if (options.ContainsKey("gold"))
        {
			_lblGold.text = ((int)options["gold"]).ToString();
        }
		// Fields are not cleared between calls, so a call without "ok" keeps any callback set
		// earlier.
		if (options.ContainsKey("ok"))
        {
			_okCallback = options["ok"] as Consts.LambdaFunc;
        }
	}

	/// <summary>
	/// This passes null because OnClickYes2 reads the button from the field, not from its argument.
	/// </summary>
	public override void BackKeyAction()
	{
		OnClickYes2(null);
	}

	protected void OnClickYes2(GameObject go)
	{
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton == true)
        {
            return;
        }

		Utils.PlayClickAction(_btnYes2.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn5");

		// The view is asked to hide before the callback is invoked.
		MonoSingleton<UIManager>.Instance.Hide(GetViewName(), false);
		if (_okCallback != null)
		{
			_okCallback.Invoke();
		}
		Debug.Log("OnClickYes2");
	}
}
