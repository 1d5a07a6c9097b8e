/*
 * Vertical gear selector. A pointer press or drag moves a cursor object along the button and snaps
 * the selection to one of four gear slots, at local y values -96, -32, 32 and 96. Pointer
 * positions are scaled to a 1280×720 reference before being turned into local space. Each move
 * updates the active gear image, plays a sound when the gear changes, and re-positions the camera
 * through CameraControlButton, which reads GetCursor for its distance. On release, the cursor
 * snaps to the chosen slot and the game view refreshes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;



public class GearButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,
	IDragHandler {
	public GameObject _objCursor;
	public List<GameObject> _imgGear;
	GameView _gameView;
	private int _cursorIndex;
	bool _isClick;
	List<int> _listGear;

	/// <summary>
	/// Set in the constructor so GetCursor has a value before Start; _imgGear entries match the
	/// four slots by index.
	/// </summary>
	public GearButton() {
		_cursorIndex = Consts.MetaInfo.startGear;
		_listGear = new List<int>();
		_listGear.Add(-96);
		_listGear.Add(-32);
		_listGear.Add(32);
		_listGear.Add(96);
	}

	// Use this for initialization
	void Start() {
		_gameView = MonoSingleton<UIManager>.Instance.GetView<GameView>();
		for (int i = 0; i < _imgGear.Count; i++) {
			_imgGear[i].SetActive(i == _cursorIndex);

		}
		_objCursor.transform.localPosition = new Vector3(29, _listGear[_cursorIndex], 0);
	}


	// Update is called once per frame
	void Update() {
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (Time.timeScale == 0) {
			return;
		}
		_isClick = true;
		// Scales screen pixels to the 1280×720 reference; for example, x = 960 on a 1920-wide
		// screen becomes 640.
		Vector2 localPoint = new Vector2(eventData.position.x * 1280 / Screen.width,
											eventData.position.y * 720 / Screen.height);
		MoveObject(localPoint);
	}

	public void OnDrag(PointerEventData eventData) {
		if (Time.timeScale == 0) {
			return;
		}
		if (!_isClick) {
			return;
		}
		Vector2 localPoint = new Vector2(eventData.position.x * 1280 / Screen.width,
											eventData.position.y * 720 / Screen.height);
		MoveObject(localPoint);
	}

	public void OnPointerUp(PointerEventData eventData) {
		if (eventData == null) {
			_isClick = false;
			return;
		}
		if (Time.timeScale == 0) {
			_isClick = false;
			return;
		}
		if (!_isClick) {
			return;
		}
		_isClick = false;
		Vector2 localPoint = new Vector2(eventData.position.x * 1280 / Screen.width,
											eventData.position.y * 720 / Screen.height);
		MoveObject(localPoint, true);
		_gameView.Refresh();
	}

	public int GetCursor() {
		return _cursorIndex;
	}

	void MoveObject(Vector3 position, bool pointerUp = false) {
		int nowCursor = 0;
		Vector3 movePoint = transform.InverseTransformPoint(position);
		// Clamped to the outer slots, so dragging past either end stops at gear 0 or gear 3.
		movePoint.y = Mathf.Clamp(movePoint.y, _listGear[0], _listGear[_listGear.Count-1]);
		_objCursor.transform.localPosition = new Vector3(29, movePoint.y, 0);

		for (int i = 0; i < _listGear.Count; i++) {
			if(i == _listGear.Count - 1) {
				nowCursor = i;
				break;
			}
			// The boundaries are the midpoints between neighbouring slots: -64, 0 and 64. For
			// example, y = 10 is not below -64 or 0 but is below 64, giving gear 2.
			if (_objCursor.transform.localPosition.y < (_listGear[i]+ _listGear[i+1]) / 2) {
				nowCursor = i;
				break;
			}
		}
		if (_cursorIndex != nowCursor) {
			MonoSingleton<AudioManager>.Instance.PlaySFX("Sounds/SFX/Sn23");
		}
		CameraControlButton _btnCameraControl = GameObject.Find("btnCameraControl").GetComponent<CameraControlButton>();
		_btnCameraControl.SetCameraTransform();
		_cursorIndex = nowCursor;
		for (int i = 0; i < _imgGear.Count; i++) {
			_imgGear[i].SetActive(i == _cursorIndex);
		}
		// Only release snaps the cursor image to its slot; while dragging it follows the pointer.
		if (pointerUp) {
			_objCursor.transform.localPosition = new Vector3(29, _listGear[_cursorIndex], 0);
		}
	}

}
