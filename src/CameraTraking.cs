/*
 * Moves the camera toward the object named MainCameraTarget on every physics step. Position and
 * rotation ease toward the target, but they snap when immediate mode is on or the gap is 0.0001 or
 * less. The target is looked up by name each step until one exists.
 */
using UnityEngine;

public class CameraTraking : MonoBehaviour
{
	private GameObject _targetObject;

	private bool _isImmidiatly = false;
	private bool _isTracking = true;

	void Start ()
	{
	}

	public void SetTracking(bool isTracking)
	{
		_isTracking = isTracking;
	}

	public void SetImmidiatly(bool isImmidiatly)
	{
		_isImmidiatly = isImmidiatly;
	}
	
	void FixedUpdate ()
	{		
		if(_targetObject == null)
		{
			_targetObject = GameObject.Find("MainCameraTarget");
		}

		if(_targetObject == null)
		{
			return;
		}

		//카메라에 물리엔진 적용시 끊겨보이므로 카메라 위치 고정
		if (!_isImmidiatly && Vector3.Distance(transform.position, _targetObject.transform.position) > 0.0001f)
		{
			// Inside FixedUpdate, Time.deltaTime is the fixed step. With a step of 0.02 the factor
			// is 0.1, so each step closes a tenth of the remaining gap.
			transform.position = Vector3.Lerp(transform.position, _targetObject.transform.position, Time.deltaTime * 5);
			transform.rotation = Quaternion.Lerp(transform.rotation, _targetObject.transform.rotation, Time.deltaTime * 5);
		}
		else
		{
			transform.position = _targetObject.transform.position;
			transform.rotation = _targetObject.transform.rotation;
		}
	}
}
