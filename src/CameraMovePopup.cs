/*
 * Popup that shows a fly-over of the mission points. It places a target under the player and
 * tweens it along a Catmull-Rom path through every child of MissionObject. On each tween update it
 * orbits the main camera around that target. The tween loops back and forth forever and uses
 * unscaled time, so it keeps playing while the game is paused. Closing with the button or the back
 * key hides the view and calls the "exit" callback taken from the options.
 */
using System.Collections.Generic;
using UnityEngine;
using DG;
using DG.Tweening;
using UnityEngine.UI;
using Google2u;
using UnityEngine.Events;


public class CameraMovePopup : ViewBase {
	protected Image _imgBg;
	protected Transform _cameraTarget;
	protected Text _lblComment;
	protected Button _btnClose;
	protected Camera _camera;

	protected Consts.LambdaFunc _exitCallback;

	float yRot = 0.90757126f;
	float xRot = -(5 * Mathf.PI / 10);
	float distance = 30;

	public static string GetViewName() { return "CameraMovePopup"; }

	void Start() {
	}

	protected override void SetChild() {
		_imgBg = transform.Find("imgBg").GetComponent<Image>();
		_cameraTarget = transform.Find("CameraTarget");
		_lblComment = _imgBg.transform.Find("lblComment").GetComponent<Text>();
		_btnClose = _imgBg.transform.Find("btnClose").GetComponent<Button>();
		_btnClose.onClick.RemoveAllListeners();
		_btnClose.onClick.AddListener(() =>
		{
			OnClick(_btnClose.gameObject);
		});
		SetChildManually();
	}

	private void SetChildManually() {
		_camera = GameObject.Find("MainCamera").GetComponent<Camera>();
	}

	public override void Initialize(Dictionary<string, object> options) {
		// The callback is read only when the key is present; both close paths invoke it.
		if (options.ContainsKey("exit")) {
			_exitCallback = options["exit"] as Consts.LambdaFunc;
		}
		SetChild();
		List<Vector3> points = new List<Vector3>();
		Vector3 pos = GameObject.Find("Player").transform.GetChild(0).transform.position;
		// The target and the path points are flattened to y = 0, so the camera's height above them
		// depends only on pitch and distance.
		_cameraTarget.transform.position = new Vector3(pos.x, 0, pos.z);
		Transform mission = GameObject.Find("MissionObject").transform;
		for(int i = 0; i < mission.childCount; i++) {
			Vector3 missPos = mission.GetChild(i).transform.position;
			points.Add(new Vector3(missPos.x, 0, missPos.z));
		}
		// The duration is 5 seconds per mission point; for example, 4 points give a 20-second pass
		// each way.
		_cameraTarget.transform.DOPath(points.ToArray(), 5* points.Count, PathType.CatmullRom)
		.SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetUpdate(true).OnUpdate(() =>
	   {
		   
		   // Yaw advances 0.125 rad per real second, so one full orbit takes about 50 seconds (2π
		   // / 0.125).
		   xRot += Time.unscaledDeltaTime * 0.125f;
		   yRot = Mathf.Clamp(yRot, Mathf.PI / 12, Mathf.PI / 2 + Mathf.PI / 12);
		   xRot = xRot % (2 * Mathf.PI);
		   _camera.transform.position =
				new Vector3(
				   Mathf.Cos(xRot) * Mathf.Cos(yRot),
				   Mathf.Sin(yRot),
				   Mathf.Sin(xRot) * Mathf.Cos(yRot)) * distance + _cameraTarget.position;
		   _camera.transform.LookAt(_cameraTarget);
	   });
	}

	public override void BackKeyAction() {
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		MonoSingleton<UIManager>.Instance.Hide(GetViewName(), true);
		_exitCallback();
	}

	protected void OnClick(GameObject go) {
		// Clicks are ignored unless this popup is the top view and the inherited lockButton flag
		// is clear.
		if (!MonoSingleton<UIManager>.Instance.IsTopView(GetViewName()) || lockButton) { return; }
		Utils.PlayClickAction(_btnClose.transform);
		Utils.PlayClickSound("Sounds/SFX/Sn5");
		MonoSingleton<UIManager>.Instance.Hide(GetViewName(), true);
		_exitCallback();
		Debug.Log("OnClick");
	}



}
