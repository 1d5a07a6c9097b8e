/*
 * Steering wheel that turns with a circular drag around its centre and springs back toward zero
 * when released. The press point becomes a vector from the wheel centre in UI reference units.
 * Each drag adds the signed angle between the previous and current vectors to _RotZ, limited to
 * ±540 degrees. While the wheel is not held, Update returns the angle toward zero at
 * _toZeroVelocity degrees per second; GetAngle reads the current value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;


public class HandleButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,
	IDragHandler {
	public Vector2 _point;
	float _RotZ;
	bool _isHandling;
	float _toZeroVelocity = 100;

	// Update is called once per frame
	void Update() {
		SetRotateToZero(Time.deltaTime * _toZeroVelocity);
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (Time.timeScale == 0) {
			return;
		}
		_isHandling = true;

		
		Rect rect = MonoSingleton<UIManager>.Instance.uiRootTransform.GetComponent<RectTransform>().rect;

		// Both points are shifted so the screen centre is the origin: the wheel uses the fixed
		// 1280×720 reference, while the pointer is scaled by the UI root rect.
		Vector2 screenPoint = eventData.position + new Vector2(-Screen.width / 2, -Screen.height / 2);
		
		Vector2 localPoint = new Vector2(transform.position.x, transform.position.y) + new Vector2(-1280 / 2, -720 / 2);
		Vector2 point = new Vector2(screenPoint.x * rect.width / Screen.width, screenPoint.y * rect.height / Screen.height);

		_point = point - localPoint;
		
		// A press within 50 units of the centre does not start turning and plays a sound instead.
		if (_point.magnitude < 50) {
			_isHandling = false;
			MonoSingleton<AudioManager>.Instance.PlaySFX("Sounds/SFX/Sn26"); 
		}
	}

	public void OnDrag(PointerEventData eventData) {
		if (Time.timeScale == 0) {
			return;
		}

		Camera cam = GameObject.Find("UICamera").GetComponent<Camera>();
		Vector3 pos = cam.ScreenToWorldPoint(new Vector3(0, 0, 1000));
		Debug.Log(pos);

		if (_isHandling) {
			
			Vector2 screenPoint = eventData.position + new Vector2(-Screen.width / 2, -Screen.height / 2);
			Vector2 localPoint = new Vector2(transform.position.x, transform.position.y) + new Vector2(-1280 / 2, -720 / 2);

			Rect rect = MonoSingleton<UIManager>.Instance.uiRootTransform.GetComponent<RectTransform>().rect;
			Vector2 point = new Vector2(screenPoint.x * rect.width / Screen.width, screenPoint.y * rect.height / Screen.height);
			Vector2 target = point - localPoint;
			float angle = Vector2.Angle(_point, target);
			// The sign comes from the dot product with _point rotated 90° counter-clockwise, so
			// counter-clockwise drags are positive. Example: _point (1,0) to target (0,1) gives
			// 90° with sign +1.
			float sign = (Vector2.Dot(new Vector2(-_point.y, _point.x), target) < 0) ? -1.0f : 1.0f;
			_RotZ += angle * sign;

			_RotZ = Mathf.Clamp(_RotZ, -540, 540);
			
			// Storing the new vector makes each drag step measure only the angle moved since the
			// previous event.
			_point = target;
			transform.localRotation = Quaternion.Euler(0, 0, _RotZ);
		}
		
	}

	public void OnPointerUp(PointerEventData eventData) {
		
		if (eventData == null) {
			_isHandling = false;
			return;
		}
		if (Time.timeScale == 0) {
			_isHandling = false;
			return;
		}
		_isHandling = false;
	}
	
	public float GetAngle() {
		return _RotZ;
	}

	public void SetRotateToZero(float angle) {
		if (!_isHandling) {
			// Moves toward zero by the step but never past it; for example, at -5 with a step of
			// 10 it stops at 0.
			if (_RotZ < 0) {
				_RotZ = Mathf.Clamp(_RotZ + angle, -540, 0);
			} else {
				_RotZ = Mathf.Clamp(_RotZ - angle, 0, 540);
			}
			transform.localRotation = Quaternion.Euler(0, 0, _RotZ);
		}
		
	}

	public void SetToZeroVelocity(float velocity) {
		_toZeroVelocity = velocity;
	}
	
	
}
