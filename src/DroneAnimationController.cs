/*
 * Animates the drone. A timer picks a random eye animation at intervals. Each frame the drone
 * either turns on its yaw toward LookAtPos or, when turning is locked, switches to constraint
 * aiming by moving AimTarget. PlayGoDown unlocks turning and points LookAtPos at the grid point of
 * the landing position. The run coroutines ramp _moveTime between 0 and 1 at the agent's
 * MoveSpeed.
 */
using System.Collections;
using UnityEngine;

public class DroneAnimationController : AnimationManager
{
    private DroneAgent _droneAgent;

    [SerializeField]
    private float _timer;

    [SerializeField]
    private float _timerBeforeAction = 5f;

    protected override void Awake()
    {
        base.Awake();

        _animator = GetComponent<Animator>();
        _droneAgent = GetComponent<DroneAgent>();
    }

    protected override void Update()
    {
        // _timer is exactly 0 only at start and right after a pick. As a result each random eye
        // value lasts one frame and is then replaced by -1, once every _timerBeforeAction seconds,
        // which is 5 by default.
        if(_timer == 0)
        {
            _animator.SetInteger("EyeParameter", -1);
        }
        _timer += Time.deltaTime;

        if(_timer >= _timerBeforeAction)
        {
            _timer = 0f;
            // The integer Range excludes its upper bound, so the picks are 0, 1 or 2.
            int param = Random.Range(0, 3);
            _animator.SetInteger("EyeParameter", param);
        }

        // A zero LookAtPos means no target. The second test stops LookRotation from getting a zero
        // vector when the drone stands exactly on the target.
        if (LookAtPos != Vector3.zero && LookAtPos - transform.position != Vector3.zero)
        {
            if (CanTurn)
            {
                Quaternion lookRot = Quaternion.LookRotation(LookAtPos - transform.position);
                // Keeps only the yaw, so the drone never pitches or rolls toward the target.
                lookRot.eulerAngles = Vector3.Scale(lookRot.eulerAngles, Vector3.up);

                transform.rotation = Quaternion.Slerp(transform.rotation, lookRot,
                Time.deltaTime * RotationDamping);
            }

            else
            {
                // Resets the rotation and turns on the constraints once, on the first locked
                // frame; after that only AimTarget moves.
                if (!CanTurn && !_droneAgent.aimConstraint.constraintActive)
                {
                    transform.localEulerAngles = Vector3.zero;
                    _droneAgent.ActiveConstraint(true);
                }

                AimTarget.localPosition = LookAtPos;
            }
        }
    }

    public void PlayGoUp()
    {

    }

    public void PlayGoDown(Vector3 worldPlayerPos)
    {
        CanTurn = true;
        _droneAgent.ActiveConstraint(false);

        LookAtPos = NavManager.INSTANCE.GetWorldGridPointPosition(worldPlayerPos);
        Debug.Log("[DRONE] Look = " + LookAtPos);

    }

    /// <summary>
    /// Raises _moveTime to exactly 1 at MoveSpeed per second and clears the single-step flag when
    /// done.
    /// </summary>
    protected override IEnumerator StartRunCoroutine()
    {
        while (_moveTime < 1f)
        {
            _moveTime += Time.deltaTime * _droneAgent.Parameters.MoveSpeed;
            yield return null;
        }

        _moveTime = 1f;

        if (_singleStep)
        {
            _singleStep = false;
        }

        _startRun = null;
        yield break;
    }

    /// <summary>
    /// Lowers _moveTime to exactly 0 at the same rate.
    /// </summary>
    protected override IEnumerator EndRunCoroutine()
    {
        while (_moveTime > 0f)
        {
            _moveTime -= Time.deltaTime * _droneAgent.Parameters.MoveSpeed;
            yield return null;
        }

        _moveTime = 0f;
        _endRun = null;
        yield break;
    }
}
