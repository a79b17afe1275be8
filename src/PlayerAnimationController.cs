/*
 * Player-specific AnimationManager. While the agent is Idle it counts time, and after
 * TimeBeforeActionIdle it runs a coroutine that lowers WalkBlend to -1 and switches the camera to
 * TurnAround. The next delay is then drawn as a whole number from 15 to 34 seconds. Every gameplay
 * animation resets the idle timer. The run coroutines ramp WalkBlend along MoveCurve at the
 * agent's MoveSpeed, and a single step chains the start ramp straight into the end ramp.
 */
using System.Collections;
using UnityEngine;

public class PlayerAnimationController : AnimationManager
{
    private PlayerAgent _playerAgent = null;

    private Coroutine _doActionIdle = null;
    private float _idleTime = 0;

    public float TimeBeforeActionIdle = 8;
    protected override void Awake()
    {
        base.Awake();
        _playerAgent = GetComponent<PlayerAgent>();
        // The base class methods use _animator, so it is assigned here.
        _animator = GetComponent<Animator>();
    }
    protected override void Update()
    {
        base.Update();

        Idle();
    }

    public override void PlayBoost()
    {
        base.PlayBoost();
        _idleTime = 0f;
    }
    public override void PlayLever(bool push, Vector3 leverPos)
    {
        base.PlayLever(push, leverPos);
        _idleTime = 0f;
    }

    public void PlayDeath()
    {
        _animator.SetTrigger("Death_Face");
    }

    public void StopActionIdle()
    {
        if (_doActionIdle != null)
        {
            StopCoroutine(_doActionIdle);
            _doActionIdle = null;
            _idleTime = 0.0f;
        }
        // WalkBlend is set to 0.01 even when no idle action was running, lifting it out of the
        // negative range.
        _animator.SetFloat("WalkBlend", .01f);
    }
    public override void JumpEnd()
    {
        base.JumpEnd();
        _idleTime = 0f;
    }
    public override void BoostEnd()
    {
        base.BoostEnd();
        _idleTime = 0f;
    }
    public override void TeleportEnd()
    {
        base.TeleportEnd();
        _idleTime = 0f;
    }
    public override void LeverEnd()
    {
        base.LeverEnd();
        _idleTime = 0f;
    }

    private void Idle()
    {
        if (_playerAgent.ActionState == Agent.AgentActionState.Idle
            && _doActionIdle == null)
        {
            // The timer only accumulates while no idle action is running.
            _idleTime += Time.deltaTime;
            if (_idleTime >= TimeBeforeActionIdle)
            {
                _doActionIdle = StartCoroutine(DoActionIdle());
                _idleTime = 0;
                // Random.Range with ints excludes the maximum, so the delay is 15 to 34.
                TimeBeforeActionIdle = Random.Range(15, 35);
            }
        }
    }
    private IEnumerator DoActionIdle()
    {
        float walkBlend = _animator.GetFloat("WalkBlend");
        if (_playerAgent.GetComponent<PlayerInput>())
            _playerAgent.GetComponent<PlayerInput>().SetCameraMode(PlayerInput.CameraMode.TurnAround);
        // Lowers the blend by one unit per second, e.g. from 0 it reaches -1 in about one second,
        // and from 1 in about two.
        while (walkBlend > -1.0f)
        {
            walkBlend -= Time.deltaTime;
            _animator.SetFloat("WalkBlend", walkBlend);
            yield return null;
        }
        _doActionIdle = null;
    }
    protected override IEnumerator StartRunCoroutine()
    {
        // Cancels a running idle action so it does not keep lowering WalkBlend while the run ramps
        // up.
        if (_doActionIdle != null)
        {
            StopCoroutine(_doActionIdle);
            _doActionIdle = null;
            _idleTime = 0.0f;
        }
        if (_playerAgent.GetComponent<PlayerInput>())
        {
            // The camera switches to Cinematic while the end cinematic is playing, and to Game
            // otherwise.
            if (EndCinematique.INSTANCE != null && EndCinematique.INSTANCE.PlayCine)
                _playerAgent.GetComponent<PlayerInput>().SetCameraMode(PlayerInput.CameraMode.Cinematic);
            else
                _playerAgent.GetComponent<PlayerInput>().SetCameraMode(PlayerInput.CameraMode.Game);
        }
        while (_moveTime < 1.0f)
        {
            // The ramp takes 1/MoveSpeed seconds, e.g. 0.5 s at MoveSpeed 2.
            _moveTime += Time.deltaTime * _playerAgent.Parameters.MoveSpeed;
            _animator.SetFloat("WalkBlend", MoveCurve.Evaluate(_moveTime));
            yield return null;
        }
        _moveTime = 1.0f;
        // For a single step the end ramp starts as soon as the start ramp finishes, producing one
        // step.
        if (_singleStep)
        {
            _idleTime = 0.0f;
            _singleStep = false;
            if (_endRun != null)
            {
                StopCoroutine(_endRun);
                _endRun = null;
            }
            _endRun = StartCoroutine(EndRunCoroutine());
        }
        // Cleared last so PlayStartRun can start a new ramp after this one completes.
        _startRun = null;
    }
    protected override IEnumerator EndRunCoroutine()
    {
        while (_moveTime > 0.0f)
        {
            // Runs the same curve back from 1 to 0 at the same rate.
            _moveTime -= Time.deltaTime * _playerAgent.Parameters.MoveSpeed;
            _animator.SetFloat("WalkBlend", MoveCurve.Evaluate(_moveTime));
            yield return null;
        }
        _moveTime = 0.0f;
        // Resetting the idle timer makes the idle-action countdown begin from when the player
        // stopped.
        _idleTime = 0.0f;
        _endRun = null;
    }
}
