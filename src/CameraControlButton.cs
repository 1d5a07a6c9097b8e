/*
 * Orbits the player camera target around its parent in response to pointer drags. It uses a pitch
 * (yRot) and a yaw (xRot) in radians, and a distance picked from the camera type and the gear
 * cursor. ChangeCameraStatus cycles the type through 0 to 3: types 0 to 2 are orbit views at
 * growing distances, and type 3 takes a per-car position and rotation from Consts.MetaInfo and
 * ignores drags. Start loads the type and angles from the hardware info, and OnDestroy writes them
 * back. SetCamera finds the camera objects by name and must run before the drag handlers, which
 * use the tracking component it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;



public class CameraControlButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,
	IDragHandler {
	GameView _gameView;
	GameObject _mainCamera;
	CameraTraking _cameraTracking;
	GearButton _btnGear;

	float yRot = 0.90757126f;
	float xRot = -(5 * Mathf.PI / 10);
	float distance = 10;
	int type = 1;
	

	void Start() {
		_gameView = MonoSingleton<UIManager>.Instance.GetView<GameView>();
		
		type = MonoSingleton<MainManager>.Instance.GetHardWareInfo().cameraType;
		yRot = MonoSingleton<MainManager>.Instance.GetHardWareInfo().cameraYRot;
		xRot = MonoSingleton<MainManager>.Instance.GetHardWareInfo().cameraXRot;
	}
	private void OnDestroy() {

		Consts.HardWareInfo info = MonoSingleton<MainManager>.Instance.GetHardWareInfo();
		info.cameraType = type;
		info.cameraYRot = yRot;
		info.cameraXRot = xRot;
		MonoSingleton<MainManager>.Instance.WriteHardInfo();
		
	}
	void Update() {
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (type == 3) {
			return;
		}
		if (Time.timeScale == 0) {
			return;
		}
	}

	public void OnDrag(PointerEventData eventData) {
		if (type == 3) {
			return;
		}
		if (Time.timeScale == 0) {
			return;
		}
		_cameraTracking.SetImmidiatly(true);
		// Vertical drag changes pitch more slowly (delta/1000) than horizontal drag changes yaw
		// (delta/500); for example, a 100-pixel horizontal drag turns the yaw by 0.2 rad.
		yRot -= eventData.delta.y / 1000;
		xRot -= eventData.delta.x / 500;
		SetCameraTransform();
	}

	public void OnPointerUp(PointerEventData eventData) {
		if (type == 3) {
			return;
		}
		if (Time.timeScale == 0) {
			return;
		}
		// Release turns immediate tracking off again after OnDrag turned it on.
		_cameraTracking.SetImmidiatly(false);
		yRot -= eventData.delta.y / 1000;
		xRot -= eventData.delta.x / 500;
		SetCameraTransform();
	}

	public void TutorialCameraCon(Vector3 targetPos) {
		type = 1;
		_cameraTracking.SetImmidiatly(false);
		// Treats targetPos as a drag offset from the default angles and forces orbit type 1.
		yRot = -targetPos.y / 1000+0.90757126f;
		xRot = -targetPos.x / 500- (5 * Mathf.PI / 10);
		SetCameraTransform();
	}
	

	public void SetCameraTransform() {
		if (_mainCamera == null) {
			SetCamera();
		}
		
		switch (type) {
			case 0:
				distance = 20;
				// Gear cursor 2 pushes the camera 5 units further out in each orbit type; for
				// example, type 1 with gear 2 gives a distance of 30.
				if (_btnGear.GetCursor() == 2) {
					distance = 25;
				}
				break;
			case 1:
				distance = 25;
				if (_btnGear.GetCursor() == 2) {
					distance = 30;
				}
				break;
			case 2:
				distance = 30;
				if (_btnGear.GetCursor() == 2) {
					distance = 35;
				}
				break;
			case 3:
				distance = 0;
				break;
			default:
				break;
		}
		if (type == 3) {
			_mainCamera.transform.localPosition = Consts.MetaInfo.playerCarCameraList[MonoSingleton<MainManager>.Instance.GetCarIndex(), 6];
			_mainCamera.transform.localEulerAngles = Consts.MetaInfo.playerCarCameraList[MonoSingleton<MainManager>.Instance.GetCarIndex(), 7];
		} else {
			// Pitch is kept between π/12 and 7π/12. Yaw is wrapped by the remainder operator,
			// which keeps the sign, so it stays within (-2π, 2π).
			yRot = Mathf.Clamp(yRot, Mathf.PI / 12, Mathf.PI / 2 + Mathf.PI / 12);
			xRot = xRot % (2 * Mathf.PI);

			// Spherical coordinates scaled by distance, relative to the parent. Example: a yRot of
			// π/2 puts the camera straight above the parent at height distance. LookAt then turns
			// it to face the orbit centre.
			_mainCamera.transform.localPosition =
				 new Vector3(
					Mathf.Cos(xRot) * Mathf.Cos(yRot),
					Mathf.Sin(yRot),
					Mathf.Sin(xRot) * Mathf.Cos(yRot)) * distance;
			_mainCamera.transform.LookAt(_mainCamera.transform.parent);
		}
		
		
		
	}
	public void SetCamera() {
		_mainCamera = GameObject.Find("MainCameraTarget");
		_cameraTracking = GameObject.Find("MainCamera").GetComponent<CameraTraking>();
		_btnGear = GameObject.Find("btnGear").GetComponent<GearButton>();
		_cameraTracking.SetImmidiatly(type==3);
		SetCameraTransform();
	}
	public void ChangeCameraStatus() {
		// Cycles 0, 1, 2, 3, 0; only type 3 keeps immediate tracking on.
		type = (type+1)%4;
		if (type == 3) {
			_cameraTracking.SetImmidiatly(true);
		} else {
			_cameraTracking.SetImmidiatly(false);
		}
		_gameView.Refresh();
		SetCameraTransform();
	}

	public int GetCameraType() {
		return type;
	}

}
