/*
 * Drives a car back and forth along its forward axis on an endless DOTween sequence. It waits
 * _waitTime at each end and turns its wheel meshes from its position. Update plays or pauses the
 * sequence: a Player or PatrolStop trigger stops it, and it resumes after the car leaves and the
 * Consts delay has run out. OnDestroy kills the sequence.
 */
using UnityEngine;
using DG.Tweening;

public class PatrolCarObject : MonoBehaviour
{
    public float _moveVelo = 1;
    public float _waitTime = 1;
    public float _distance = 1;
    private float _moveTime;
    private float _delayTime;
    private bool _isRun = true;
    private bool _isLive = true;
    Sequence _mySequence;
    // Start is called before the first frame update
    void Start()
    {
        // Each leg lasts distance over speed; for example, 4 units at 2 per second takes 2
        // seconds.
        _moveTime = _distance / _moveVelo;
        Vector3 localPos = transform.localPosition;
        Vector3 moveVec = transform.forward * _distance;
        _mySequence = DG.Tweening.DOTween.Sequence();
        // The two relative moves are equal and opposite, so every loop ends at its start and
        // restarts do not drift.
        _mySequence.AppendInterval(_waitTime)
            .Append(transform.DOLocalMove(moveVec, _moveTime).SetRelative().SetEase(Ease.InOutSine))
            .AppendInterval(_waitTime)
            .Append(transform.DOLocalMove(-moveVec, _moveTime).SetRelative().SetEase(Ease.InOutSine))
            .SetLoops(-1, LoopType.Restart)
        .OnUpdate(() =>
        {
            foreach (Transform obj in transform.GetChild(0))
            {
                if (obj.name.CompareTo("Wheel_Front_L") == 0 ||
                    obj.name.CompareTo("Wheel_Front_R") == 0 ||
                    obj.name.CompareTo("Wheel_Rear_L") == 0 ||
                    obj.name.CompareTo("Wheel_Rear_R") == 0)
                {
                    // Wheel angle is the world position projected onto the heading (x·sin y +
                    // z·cos y), times 114, modulo 360. The wheels therefore roll back as the car
                    // reverses.
                    obj.gameObject.transform.localEulerAngles = new Vector3((transform.position.x * Mathf.Sin(transform.eulerAngles.y * Mathf.Deg2Rad) + transform.position.z * Mathf.Cos(transform.eulerAngles.y * Mathf.Deg2Rad)) * 114f % 360, 0, 0);
                }
            }
        });
    }

    // Update is called once per frame
    void Update()
    {
        // Counts down by frame time and clamps at zero.
        _delayTime = Mathf.Max(0, _delayTime - Time.deltaTime);
        if (_isRun && _delayTime <= 0)
        {
            if(!_mySequence.IsPlaying())
            _mySequence.Play();
        }
        else
        {
            if (_mySequence.IsPlaying())
                _mySequence.Pause();
            
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer == LayerMask.NameToLayer("Player") || other.gameObject.layer == LayerMask.NameToLayer("PatrolStop"))
        {
            _isRun = false;
            _delayTime = Consts.MetaInfo.patrolCarDelay;
        }
    }
    private void OnTriggerStay(Collider other)
    {
        // Resetting the delay on every stay step means the countdown only really starts after the
        // contact ends.
        if (other.gameObject.layer == LayerMask.NameToLayer("Player") || other.gameObject.layer == LayerMask.NameToLayer("PatrolStop"))
        {
            
            _isRun = false;
            _delayTime = Consts.MetaInfo.patrolCarDelay;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        // Exit only clears the stop; the car moves again once the remaining delay reaches zero.
        if (other.gameObject.layer == LayerMask.NameToLayer("Player") || other.gameObject.layer == LayerMask.NameToLayer("PatrolStop"))
        {   if(_isLive)
                _isRun = true;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        
    }

    private void OnDestroy()
    {
        _mySequence.Kill();
    }
}
