/*
 * Moves a drone by script: on Start, Mode picks whether it drops from 500 units above its spot,
 * glides to TargetPosition, or is armed to be pushed. Each path runs as one coroutine held in
 * _moveCoroutine, and every new move stops the previous one so two never drive the transform
 * together. Once Mode is GoForward and _moving is set, Update pushes the Rigidbody along its local
 * down axis every frame. GoUp lifts the drone away and then deactivates it, and a collision can
 * hand it over to gravity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DroneCinematicController : MonoBehaviour
{
    public AnimationCurve GoDownCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
    public AnimationCurve GoUpCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

    /// <summary>
    /// Start and Update are the only readers; after Start, only the GoForward value still changes
    /// behaviour.
    /// </summary>
    public DroneMode Mode;
    public float MoveSpeed = 4.5f;
    /// <summary>
    /// Applied every frame and not scaled by time, so the push over one second grows with frame
    /// rate.
    /// </summary>
    public float Force;

    public Vector3 TargetPosition;
    public float DelayToGoDown;
    public bool EnableGravityOnCollision;

    private Coroutine _moveCoroutine;
    /// <summary>
    /// Second switch for the push in Update; Mode being GoForward alone does not move the drone.
    /// </summary>
    private bool _moving;

    private void Start()
    {
        switch (Mode)
        {
            case DroneMode.Nothing:
                break;
            case DroneMode.GoForward:
                GoTo();
                break;
            case DroneMode.GoUpward:
                break;
            case DroneMode.GoDown:
                if (_moveCoroutine != null)
                {
                    StopCoroutine(_moveCoroutine);
                    _moveCoroutine = null;
                }
                _moveCoroutine = StartCoroutine(DoGoDown(transform.localPosition));
                break;
            case DroneMode.Moving:
                SetMoving();
                // Setting _moving and then GoForward lets Update start pushing from the first
                // frame.
                this.Mode = DroneMode.GoForward;
                break;
        }
    }

    private void Update()
    {
        if (Mode == DroneMode.GoForward && _moving == true)
        {
            GetComponent<Rigidbody>().AddForce(transform.up * -1f * Force);
        }
    }

    public void GoUp()
    {
        if (_moveCoroutine != null)
        {
            StopCoroutine(_moveCoroutine);
            _moveCoroutine = null;
        }

        // Starting a coroutine on an inactive object fails, so the lift is skipped and the drone
        // stays where it is.
        if (this.gameObject.activeSelf)
            _moveCoroutine = StartCoroutine(DoGoUp());
    }

    public void SetMoving()
    {
        _moving = true;
    }

    public void GoForward()
    {
        Mode = DroneMode.GoForward;
        _moving = true;
    }

    public void GoTo()
    {
        if (_moveCoroutine != null)
        {
            StopCoroutine(_moveCoroutine);
            _moveCoroutine = null;
        }
        _moveCoroutine = StartCoroutine(GoToPositionAndBoost(this.TargetPosition));
    }

    public void GoToSimple()
    {
        if (_moveCoroutine != null)
        {
            StopCoroutine(_moveCoroutine);
            _moveCoroutine = null;
        }
        _moveCoroutine = StartCoroutine(GoToPositionAndEnableGravity(this.TargetPosition));
    }

    public void SetMoveDelay(float delay)
    {
        StartCoroutine(SetMoveDelayCR(delay));
    }

    private IEnumerator SetMoveDelayCR(float delay)
    {
        yield return new WaitForSeconds(delay);
        SetMoving();
    }

    private IEnumerator GoToPositionAndBoost(Vector3 position)
    {
        while (transform.localPosition != position)
        {
            // Moves 0.03 per frame, so speed follows frame rate: at 60 fps that is about 1.8 units
            // a second, and the loop ends once MoveTowards lands on the target.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, position, 0.03f);
            yield return null;
        }

        // The push in Update is handed over only after arrival.
        Mode = DroneMode.GoForward;
        _moving = true;
    }

    private IEnumerator GoToPositionAndEnableGravity(Vector3 position)
    {
        while (transform.localPosition != position)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, position, 0.03f);
            yield return null;
        }

        Mode = DroneMode.Nothing;
        GetComponent<Rigidbody>().useGravity = true;
    }

    private IEnumerator DoGoDown(Vector3 posToGo)
    {
        // Starts hidden 500 units straight above the landing spot and waits DelayToGoDown before
        // descending.
        transform.localPosition = posToGo + Vector3.up * 500f;

        yield return new WaitForSeconds(DelayToGoDown);

        // Progress speed uses the target's distance from the parent's origin: for a magnitude of 9
        // and MoveSpeed 4.5, time gains 0.5 a second, so the descent takes about 2 seconds.
        float lenght = posToGo.magnitude;
        float time = 0f;

        while (time <= 1f)
        {
            // Each frame closes the curve's fraction of the remaining gap, so the drone eases in
            // rather than tracking the curve exactly.
            transform.localPosition = Vector3.Lerp(transform.localPosition, posToGo, GoDownCurve.Evaluate(time));
            time += Time.deltaTime * MoveSpeed / lenght;
            yield return new WaitForEndOfFrame();
        }

        // Snaps exactly onto the landing spot, since the lerp never quite reaches it.
        transform.localPosition = posToGo;
    }

    private IEnumerator DoGoUp()
    {
        float time = 0f;
        // Mirrors DoGoDown: the target is 500 units above the start, and progress speed uses the
        // start spot's distance from the parent's origin, so the lift takes as long as the descent.
        Vector3 posToGo = transform.localPosition + Vector3.up * 500f;
        float lenght = transform.localPosition.magnitude;

        while (time <= 1f)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, posToGo, GoUpCurve.Evaluate(time));
            time += Time.deltaTime * MoveSpeed / lenght;
            yield return new WaitForEndOfFrame();
        }

        transform.localPosition = posToGo;

        yield return new WaitForSeconds(2f);
        gameObject.SetActive(false);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (EnableGravityOnCollision)
        {
            GetComponent<Rigidbody>().useGravity = true;
            Mode = DroneMode.Nothing;
        }

        // Plays only when not already playing, so repeated bumps don't restart the sound.
        if (GetComponent<AudioSource>() && !GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().Play();
        }
    }

    public enum DroneMode
    {
        Nothing,
        GoForward,
        GoUpward,
        GoDown,
        Moving
    }
}
