/*
 * Animation side of an enemy, driven by EnemyAgent: wake-up, chase, catch and lost-tracks, plus the
 * run start and end every AnimationManager has. Its behaviour is still to be written: the methods
 * are empty for now.
 */
using System.Collections;
using UnityEngine;

public class EnemyAnimationController : AnimationManager
{
    public float Speed { get; set; }

    public void PlayWakeup()
    {
    }

    public void PlayLostTracks()
    {
    }

    public void PlayCatch()
    {
    }

    public void ChaseTrigger()
    {
    }

    public void ResetAnimator()
    {
    }

    protected override IEnumerator StartRunCoroutine()
    {
        yield break;
    }

    protected override IEnumerator EndRunCoroutine()
    {
        yield break;
    }
}
