/*
 * Tracks which of two pedal images is pressed as a cursor: 0 for none, 1 for accel and 2 for
 * break. The cursor is set either by the X and Z keys or by a pointer pressed and dragged over the
 * images. Pointer input finds the cursor from the raycast hit in DragEvent, swaps the alpha of the
 * normal and pressed images, and refreshes the game view whenever the cursor changes. Key input
 * sets the cursor directly and refreshes only on key down and key up. Other code reads the state
 * through GetCursor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;



public class BreakAccelButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,
	IDragHandler {
	public Image _imgBreak;
	public Image _imgAccel;
	public Image _imgBreaking;
	public Image _imgAcceling;
	GameView _gameView;

	private int _cursorIndex = 0;
	/// <summary>
	/// Set only by a press that arrives while time is running, so drags and releases from a press
	/// made during a pause are ignored.
	/// </summary>
	bool _isClick;

	// Use this for initialization
	void Start() {
		_gameView = MonoSingleton<UIManager>.Instance.GetView<GameView>();
		// A near-zero alpha hides the pressed overlays at start; DragEvent raises them to full
		// alpha when their pedal is chosen.
		_imgAcceling.color = new Color(1, 1, 1, 0.01f);
		_imgBreaking.color = new Color(1, 1, 1, 0.01f);
	}

	// Update is called once per frame
	void Update() {
		if (Input.GetKeyDown(KeyCode.X))
        {
			_cursorIndex = 1;
			_gameView.Refresh();
		}
		if (Input.GetKeyDown(KeyCode.Z))
		{
			_cursorIndex = 2;
			_gameView.Refresh();
		}
		// Held keys set the cursor again every frame without refreshing; if both keys are held, Z
		// wins because it is checked last.
		if (Input.GetKey(KeyCode.X))
		{
			_cursorIndex = 1;
			
		}
		if (Input.GetKey(KeyCode.Z))
        {
			_cursorIndex = 2;
		
		}
		// Releasing either key clears the cursor even if the other key is still held; the held-key
		// check sets it again next frame, without a refresh.
		if (Input.GetKeyUp(KeyCode.X))
		{
			_cursorIndex = 0;
			_gameView.Refresh();
		}
		if (Input.GetKeyUp(KeyCode.Z))
		{
			_cursorIndex = 0;
			_gameView.Refresh();
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		if(Time.timeScale==0) {
			return;
		}
		_isClick = true;
		DragEvent(eventData);
	}

	public void OnDrag(PointerEventData eventData) {
		if (Time.timeScale == 0) {
			return;
		}
		if (!_isClick) {
			return;
		}
		DragEvent(eventData);
	}

	public void OnPointerUp(PointerEventData eventData) {
		// A null event skips the pause check and still takes the release path, so the cursor
		// returns to 0.
		if (eventData == null) {
			DragEvent(eventData, true);
			_isClick = false;
			return;
		}
		if (Time.timeScale == 0) {
			DragEvent(eventData, true);
			_isClick = false;
			return;
		}
		if (!_isClick) {
			return;
		}
		_isClick = false;
		DragEvent(eventData,true);
	}

	/// <summary>
	/// With pointerUp set, the hit object is never read, so a null event reaches no member access.
	/// Example: dragging from accel onto break moves the cursor from 1 to 2, refreshes the view
	/// once, then shows the break overlay.
	/// </summary>
	void DragEvent(PointerEventData eventData, bool pointerUp = false) {
		int nowCursor = 0;
		if (pointerUp) {
			nowCursor = 0;
		} else {
			if (eventData.pointerCurrentRaycast.gameObject == _imgAccel.gameObject) {
				nowCursor = 1;
			} else if (eventData.pointerCurrentRaycast.gameObject == _imgBreak.gameObject) {
				nowCursor = 2;
			} else {
				nowCursor = 0;
			}
		}
		if(_cursorIndex != nowCursor) {
			_cursorIndex = nowCursor;
			_gameView.Refresh();
		}
		
		// Images are recolored on every call, even when the cursor did not change; key input never
		// reaches this switch.
		switch (_cursorIndex) {
			case 0:
				_imgAccel.color = new Color(1, 1, 1, 1f);
				_imgBreak.color = new Color(1, 1, 1, 1f);
				_imgAcceling.color = new Color(1, 1, 1, 0.01f);
				_imgBreaking.color = new Color(1, 1, 1, 0.01f);
				break;
			case 1:
				_imgAccel.color = new Color(1, 1, 1, 0.01f);
				_imgBreak.color = new Color(1, 1, 1, 1f);
				_imgAcceling.color = new Color(1, 1, 1, 1f);
				_imgBreaking.color = new Color(1, 1, 1, 0.01f);
				break;
			case 2:
				_imgAccel.color = new Color(1, 1, 1, 1f);
				_imgBreak.color = new Color(1, 1, 1, 0.01f);
				_imgAcceling.color = new Color(1, 1, 1, 0.01f);
				_imgBreaking.color = new Color(1, 1, 1, 1f);
				break;
			default:
				break;
		}
	}

	public int GetCursor() {
		return _cursorIndex;
	}

}
