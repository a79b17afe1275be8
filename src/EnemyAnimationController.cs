/*
 * Animation side of an enemy, driven by EnemyAgent: the wake-up, lost-tracks, catch and chase
 * triggers of its animator, the walk blend eased in and out by the run start and end at the
 * enemy's Speed, and the animator put back to its first state when the enemy is reset.
 */
using System.Collections;
using UnityEngine;

public class EnemyAnimationController : AnimationManager
{
    public float Speed { get; set; }

    protected override void Awake()
    {
        base.Awake();
        _animator = GetComponent<Animator>();
    }

    public void PlayWakeup()
    {
        _animator.SetTrigger("WakeUp");
    }

    public void PlayLostTracks()
    {
        _animator.SetTrigger("LostTracks");
    }

    public void PlayCatch()
    {
        _animator.SetTrigger("Catch");
    }

    public void ChaseTrigger()
    {
        _animator.SetTrigger("Chase");
    }

    public void ResetAnimator()
    {
        _animator.Rebind();
    }

    protected override IEnumerator StartRunCoroutine()
    {
        while (_moveTime < 1.0f)
        {
            _moveTime += Time.deltaTime * Speed;
            _animator.SetFloat("WalkBlend", MoveCurve.Evaluate(_moveTime));
            yield return null;
        }
        _moveTime = 1.0f;
        if (_singleStep)
        {
            _singleStep = false;
            if (_endRun != null)
            {
                StopCoroutine(_endRun);
                _endRun = null;
            }
            _endRun = StartCoroutine(EndRunCoroutine());
        }
        _startRun = null;
    }

    protected override IEnumerator EndRunCoroutine()
    {
        while (_moveTime > 0.0f)
        {
            _moveTime -= Time.deltaTime * Speed;
            _animator.SetFloat("WalkBlend", MoveCurve.Evaluate(_moveTime));
            yield return null;
        }
        _moveTime = 0.0f;
        _endRun = null;
    }
}
