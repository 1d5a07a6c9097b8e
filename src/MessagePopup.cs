/*
 * Displays a modal message with either one confirm button or a yes/no pair, and sends each choice
 * to a callback supplied by the caller. Initialize must run first: SetChild binds the widgets and
 * click handlers, the options dictionary fills the fields, then Refresh applies position, button
 * visibility and text. Each closing path hides the popup through UIManager before invoking its
 * callback. The back key follows the OK or No path depending on the type.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG;
using DG.Tweening;

public class MessagePopup : ViewBase
{
	protected Image _imgBg		= null;
	protected Image _imgPopup	= null;
	
	protected Text _lblText		= null;
	
	protected Button _btnNo		= null;
	protected Button _btnYes	= null;
	protected Button _btnYes2	= null;

	protected bool _midAds		= false;
	protected MessagePopupType _type;

	protected string _message 			= null;
	protected Consts.LambdaFunc _yesCallback	= null;
	protected Consts.LambdaFunc _noCallback 	= null;
	protected Consts.LambdaFunc _okCallback 	= null;

	public static string GetViewName()
	{
		return "MessagePopup";
	}
	
	void Start()
	{
		
	}

	protected override void SetChild()
	{
		_imgBg = transform.Find("imgBg").GetComponent<Image>();
		_imgPopup = transform.Find("imgPopup").GetComponent<Image>();

		_lblText = _imgPopup.transform.Find("lblText").GetComponent<Text>();

		_btnNo	= _imgPopup.transform.Find("btnNo").GetComponent<Button>();
		_btnYes = _imgPopup.transform.Find("btnYes").GetComponent<Button>();
		_btnYes2 = _imgPopup.transform.Find("btnYes2").GetComponent<Button>();

		// Clearing listeners before adding keeps repeated Initialize calls from stacking handlers
		// that would fire a callback several times per click.
		_btnNo.onClick.RemoveAllListeners();
		_btnNo.onClick.AddListener(() => { OnClickNo(_btnNo.gameObject); });

		_btnYes.onClick.RemoveAllListeners();
		_btnYes.onClick.AddListener(() => { OnClickYes(_btnYes.gameObject); });

		_btnYes2.onClick.RemoveAllListeners();
		_btnYes2.onClick.AddListener(() => { OnClickYes2(_btnYes2.gameObject); });

		SetChildManually();
	}

	private void SetChildManually()
	{
		
	}

	/// <summary>
	/// Every key is optional, and an absent key leaves the field at its earlier value. Direct casts
	/// on "type", "msg" and "ads" throw for a wrong type, while "yes", "no" and "ok" use as, so a
	/// wrong type becomes null and invoking it does nothing.
	/// </summary>
	public override void Initialize( Dictionary<string, object> options )
	{
		SetChild();

		if( options.ContainsKey( "type" ) )
		{
			_type = (MessagePopupType)options[ "type" ];
		}
		
		if( options.ContainsKey( "msg" ) )
		{
			_message = ( string ) options[ "msg" ];
		}

		if ( options.ContainsKey( "ads" ) )
		{
			_midAds = ( bool ) options[ "ads" ];
		}

		if ( options.ContainsKey( "yes" ) )
		{
			_yesCallback = options[ "yes" ] as Consts.LambdaFunc ;
		}

		if (options.ContainsKey("no"))
		{
			_noCallback = options[ "no" ] as Consts.LambdaFunc ;
		}

		if ( options.ContainsKey( "ok" ) )
		{
			_okCallback = options[ "ok" ] as Consts.LambdaFunc ;
		}

		Refresh();	
	}

	/// <summary>
	/// Unlike the click handlers, this path skips the IsTopView and lockButton checks. Types other
	/// than the two handled here ignore the back key.
	/// </summary>
	public override void BackKeyAction()
	{
		if(_type == MessagePopupType.MP_TYPE_OK)
		{
			MonoSingleton<UIManager>.Instance.Hide(GetViewName(), false);
			Utils.PlayClickSound("Sounds/SFX/Sn5");
			_okCallback?.Invoke();
		}
		else if(_type == MessagePopupType.MP_TYPE_YESNO)
		{
			MonoSingleton<UIManager>.Instance.Hide(GetViewName(), false);
			Utils.PlayClickSound("Sounds/SFX/Sn6");
			_noCallback?.Invoke();
		}
	}

	protected void Refresh()
	{
		// The ads layout shifts the popup 342 units right, and y stays 80 in both cases.
		if ( _midAds )
		{
			_imgPopup.transform.localPosition = new Vector3( 342f, 80f, 0 );
		}
		else
		{
			_imgPopup.transform.localPosition = new Vector3( 0f, 80f, 0 );
		}

		// For any other type, the three buttons keep whatever active state they already had.
		if( _type == MessagePopupType.MP_TYPE_OK )
		{
			_btnYes2.gameObject.SetActive( true );
			_btnYes.gameObject.SetActive( false );
			_btnNo.gameObject.SetActive( false );
		}
		else if( _type == MessagePopupType.MP_TYPE_YESNO )
		{
			_btnYes2.gameObject.SetActive( false );
			_btnYes.gameObject.SetActive( true );
			_btnNo.gameObject.SetActive( true );
		}

		_lblText.text = _message;
	}

	protected void OnClickNo( GameObject go )
	{
		// Clicks are ignored when another view sits above this one or lockButton is set.
		if ( MonoSingleton<UIManager>.Instance.IsTopView( GetViewName() ) == false || lockButton == true )
			return;

		Utils.PlayClickAction( _btnNo.transform );
		Utils.PlayClickSound("Sounds/SFX/Sn6");

		MonoSingleton<UIManager>.Instance.Hide( GetViewName(), false );
		_noCallback?.Invoke();

		Debug.Log( "OnClickNo" );
	}

	protected void OnClickYes( GameObject go )
	{
		if ( MonoSingleton<UIManager>.Instance.IsTopView( GetViewName() ) == false || lockButton == true )
			return;

		Utils.PlayClickAction( _btnYes.transform );
		Utils.PlayClickSound("Sounds/SFX/Sn5");

		MonoSingleton<UIManager>.Instance.Hide( GetViewName(), false );
		_yesCallback?.Invoke();
			
		Debug.Log( "OnClickYes" );
	}

	/// <summary>
	/// In the OK type this is the only visible button, so it fires _okCallback rather than
	/// _yesCallback.
	/// </summary>
	protected void OnClickYes2( GameObject go )
	{
		if ( MonoSingleton<UIManager>.Instance.IsTopView( GetViewName() ) == false || lockButton == true )
			return;

		Utils.PlayClickAction( _btnYes2.transform );
		Utils.PlayClickSound("Sounds/SFX/Sn5");

		MonoSingleton<UIManager>.Instance.Hide( GetViewName(), false );
		_okCallback?.Invoke();

		Debug.Log( "OnClickYes2" );
	}
}
