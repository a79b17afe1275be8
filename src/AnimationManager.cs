/*
 * Abstract base that turns gameplay calls (run start and end, lever, teleport, boost, jump) into
 * Animator parameters and triggers, and moves the aim target toward the look-at point each frame.
 * Subclasses must assign _animator and supply the two run coroutines. PlayStartRun and PlayEndRun
 * each stop the other's coroutine before starting their own, and share _moveTime as the position
 * along MoveCurve. Boost and jump each use a main bool and a _Loop bool: the Stop methods clear
 * only the loop, and the StopEarly methods clear both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AnimationManager : MonoBehaviour
{
    public AnimationCurve MoveCurve { get; set; }

    public Transform AimTarget = null;
    public Vector3 LookAtPos { get; set; }

    public bool NegativeRotation = false;
    public float MyRotation = 0.0f;

    public float CurrentAnimTime { get; set; }

    [Header("Animation Parameters")]
    [Space(5)]
    public float RotationDamping = 10.0f;
    public bool CanTurn = true;

    protected Animator _animator = null;
    protected float _moveTime = 0.0f;

    protected bool _singleStep = false;

    protected Agent _agent = null;

    protected Coroutine _startRun = null;
    protected Coroutine _endRun = null;

    private Vector3 _previsouLookAt = Vector3.zero;

    private Camera _camera = null;

    protected virtual void Awake()
    {
        _agent = GetComponent<Agent>();

        _camera = Camera.main;
    }
    protected virtual void Update()
    {
        // A zero LookAtPos means no target. The aim target also stays put when LookAtPos equals
        // the object's own local position or when turning is disabled.
        if (AimTarget != null && LookAtPos != Vector3.zero &&
                LookAtPos - transform.localPosition != Vector3.zero && CanTurn)
        {
            AimTarget.localPosition = LookAtPos;
        }
    }

    public void SetLookAtLocal(Vector3 position)
    {
        LookAtPos = position;
    }
    /// <summary>
    /// Stores the point as an offset from this object's local position, e.g. pos (3,0,5) with the
    /// object at (1,0,1) gives (2,0,4).
    /// </summary>
    public void SetLookAtPos(Vector3 pos)
    {
        LookAtPos = pos - transform.localPosition;
    }

    public void PlayStartRun(bool singleStep = false)
    {
        // While already Moving, a normal run request returns early so _moveTime is not reset and
        // the blend does not drop back to zero; single steps are let through.
        if (_agent.ActionState == Agent.AgentActionState.Moving
            && singleStep == false)
            return;

        // The blend restarts from the beginning of MoveCurve; StartRunCoroutine reads _singleStep
        // when its ramp finishes.
        _moveTime = 0.0f;
        _singleStep = singleStep;
        if (_endRun != null)
        {
            StopCoroutine(_endRun);
            _endRun = null;
        }
        // A start coroutine already in progress is kept rather than restarted, and it picks up the
        // reset _moveTime.
        if (_startRun == null)
            _startRun = StartCoroutine(StartRunCoroutine());
    }
    public void PlayEndRun()
    {
        // Setting 1 makes EndRunCoroutine ramp down from the full run value even if the start ramp
        // was cut short.
        _moveTime = 1.0f;
        if (_startRun != null)
        {
            StopCoroutine(_startRun);
            _startRun = null;
        }
        if (_endRun == null)
            _endRun = StartCoroutine(EndRunCoroutine());
    }
    protected abstract IEnumerator StartRunCoroutine();
    protected abstract IEnumerator EndRunCoroutine();

    public virtual void PlayLever(bool push, Vector3 lever)
    {
        SetLookAtPos(lever);
        // WalkBlend is zeroed so the lever animation does not blend with walking.
        _animator.SetFloat("WalkBlend", 0);
        if (push)
            _animator.SetTrigger("Lever_Push");
        else
            _animator.SetTrigger("Lever_Pull");
    }

    public virtual void PlayTeleport()
    {
        _animator.SetTrigger("Teleport");
        _animator.SetFloat("WalkBlend", 0f);
    }

    public virtual void PlayBoost()
    {
        // The _Loop bool stays true until StopBoostLoop; Boost itself is cleared by BoostEnd or
        // StopEarlyBoostLoop.
        _animator.SetBool("Boost", true);
        _animator.SetBool("Boost_Loop", true);
        _animator.SetFloat("WalkBlend", 0f);
    }
    public virtual void PlayStartJump()
    {
        _animator.SetBool("Jump", true);
        _animator.SetBool("Jump_Loop", true);
        _animator.SetFloat("WalkBlend", 0f);
    }
    public virtual void StopJumpLoop()
    {
        _animator.SetBool("Jump_Loop", false);
    }
    public virtual void StopBoostLoop()
    {
        _animator.SetBool("Boost_Loop", false);
    }
    public void StopEarlyBoostLoop()
    {
        _animator.SetBool("Boost_Loop", false);
        _animator.SetBool("Boost", false);
    }
    public void StopEarlyJumpLoop()
    {
        _animator.SetBool("Jump_Loop", false);
        _animator.SetBool("Jump", false);
    }
    public void StopEarlyTeleport()
    {
        _animator.SetBool("StopTeleport", true);
    }
    public void TeleportIsFinish()
    {
        _animator.SetBool("StopTeleport", false);
    }
    public void LeverStopEarly()
    {
        _animator.SetBool("StopLever", true);
    }

    public virtual void JumpEnd()
    {
        // Ignored while the agent is still in JumpStart, so the Jump bool is only cleared after
        // that state has been left.
        if (_agent.ActionState == Agent.AgentActionState.JumpStart)
            return;
        _animator.SetFloat("WalkBlend", 0f);
        _animator.SetBool("Jump", false);
    }
    public virtual void BoostEnd()
    {
        // Same guard as JumpEnd, applied to BoostStart.
        if (_agent.ActionState == Agent.AgentActionState.BoostStart)
            return;
        _animator.SetFloat("WalkBlend", 0f);
        _animator.SetBool("Boost", false);
    }
    public virtual void TeleportEnd()
    {
        _animator.SetFloat("WalkBlend", 0f);
    }
    public virtual void LeverEnd()
    {
        _animator.SetFloat("WalkBlend", 0f);
    }


    public virtual void DoJump() { }
    public virtual void DoBoost() { }

    protected void Turn()
    {
    }
}
