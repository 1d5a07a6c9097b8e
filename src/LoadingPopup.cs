/*
 * Shows a loading overlay whose two tire images spin without end once the view is initialized.
 * Initialize calls SetChild, which finds the three child images by name and then starts the
 * rotation tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG;
using DG.Tweening;

public class LoadingPopup : ViewBase
{
	protected Image _imgBg		= null;
	protected Image _imgTire1	= null;
	protected Image _imgTire2	= null;

	public static string GetViewName()
	{
		return "LoadingPopup";
	}
	
	void Start()
	{
		
	}

	protected override void SetChild()
	{
		_imgBg = transform.Find("imgBg").GetComponent<Image>();
		_imgTire1 = transform.Find("imgTire1").GetComponent<Image>();
		_imgTire2 = transform.Find("imgTire2").GetComponent<Image>();

		SetChildManually();
	}

	private void SetChildManually()
	{
		// Each tween turns -180 degrees per second, and Incremental looping adds another -180 each
		// cycle, so the spin never resets. SetUpdate(true) runs it on unscaled time, so it keeps
		// turning while timeScale is zero.
		_imgTire1.transform.DORotate(new Vector3( 0f, 0f, -180f ), 1.0f, RotateMode.Fast).SetLoops( -1, LoopType.Incremental ).SetEase( Ease.Linear ).SetUpdate(true);
		_imgTire2.transform.DORotate(new Vector3( 0f, 0f, -180f ), 1.0f, RotateMode.Fast).SetLoops( -1, LoopType.Incremental ).SetEase( Ease.Linear ).SetUpdate(true);
	}

	public override void Initialize( Dictionary<string, object> options )
	{
		SetChild();
	}
}
