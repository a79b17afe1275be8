/*
 * Glides a UI element's anchored position toward a target each frame until it is close enough,
 * then optionally raises a static callback carrying the object's name and hides or destroys the
 * object. A move begins with one of the SetTarget overloads, which set the target, re-enable the
 * component and send the same target to the linked components. Start and DoStartAnim put the
 * element at StartOrigin and, after Delay, head it to TargetPos through a coroutine.
 * ReverseStartAnim runs that path backwards. Update only moves the element while _targetReached is
 * false and the component is enabled.
 */
using System;
using System.Collections;
using UnityEngine;

// ReSharper disable InconsistentNaming

public class TargetPosition : MonoBehaviour
{
    public enum TargetReachedAction
    {
        Nothing,
        Disable,
        Destroy
    };

    /// <summary>
    /// Shared by every instance and invoked with the GameObject's name, so subscribers must filter
    /// by name.
    /// </summary>
    public static Action<string> TargetReached;

    [SerializeField]
    private TargetReachedAction _targetReachedAction;
    private Vector2 _target;
    /// <summary>
    /// Starting true keeps Update idle until a SetTarget call arms a move, which is also where _RT
    /// is first assigned.
    /// </summary>
    private bool _targetReached = true;
    private RectTransform _RT;

    /// <summary>
    /// Linked components receive the same target, action and origin on every SetTarget overload,
    /// but not from SetTargetAndDestroy.
    /// </summary>
    public TargetPosition[] bounces;

    public float LerpSpeed = 0.1f;

    public bool EasyOut;

    /// <summary>
    /// Reset to 0 when a move starts with EasyOut, then eased toward LerpSpeed by EasyOutLerp each
    /// frame. With LerpSpeed 0.1 and EasyOutLerp 0.01, the first frame uses 0.001, so the element
    /// starts slowly.
    /// </summary>
    private float _currentLerp;

    public float EasyOutLerp = 0.01f;

    public bool GoToZeroOnStart;

    public Vector2 StartOrigin;

    public float Delay;

    private float _SpeedMultiplier = 1;
    private Coroutine _coroutine;

    public float MagnitudeToReach = 0.8f;

    public bool SendCallBack;
    public bool PrintDone;

    public Vector2 TargetPos = Vector2.zero;

    void Awake()
    {
        
    }

    void Start()
    {
        _SpeedMultiplier = (Application.platform == RuntimePlatform.IPhonePlayer ? 1 : 1);
        if (GoToZeroOnStart)
        {
            GoToZeroOnStart = false;
            
            GetComponent<RectTransform>().anchoredPosition = StartOrigin;
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }
            _coroutine = StartCoroutine(WaitAndStart(TargetReachedAction.Nothing));
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (!_targetReached)
        {
            var lerp = LerpSpeed;
            if (EasyOut)
            {
                _currentLerp = Mathf.Lerp(_currentLerp, LerpSpeed, EasyOutLerp);
                lerp = _currentLerp;
            }

            // The factor is scaled by 60 * deltaTime, so it means "fraction per 60 fps frame".
            // With LerpSpeed 0.1, each frame closes 10% of the gap at 60 fps and 20% at 30 fps.
            lerp = Mathf.Clamp(lerp, 0f, 0.5f);
            _RT.anchoredPosition = 
                Vector2.Lerp(_RT.anchoredPosition,
                    _target,
                    lerp * _SpeedMultiplier * 60 * Time.deltaTime);

            // Interpolation only approaches the target, so arrival means coming within
            // MagnitudeToReach anchored units.
            if ((_RT.anchoredPosition - _target).magnitude <= MagnitudeToReach)
            {
                _targetReached = true;
                if (SendCallBack)
                {
                    if (PrintDone)
                        print("end reached");
                    if (TargetReached != null)
                        TargetReached(name);
                }

                // Turns off Update until the next SetTarget call. The callback has already fired
                // before the Disable or Destroy action runs.
                enabled = false;

                switch (_targetReachedAction)
                {
                    case TargetReachedAction.Nothing:
                        break;
                    case TargetReachedAction.Disable:
                        gameObject.SetActive(false);
                        break;
                    case TargetReachedAction.Destroy:
                        Destroy(gameObject);
                        break;
                }
            }
        }
    }

    public void SetTarget(float target)
    {
        SetTarget(new Vector2(target, 0), TargetReachedAction.Nothing);
    }

    public void SetTargetY(float target)
    {
        SetTarget(new Vector2(0, target), TargetReachedAction.Nothing);
    }

    public void SetTarget(Vector2 target, TargetReachedAction targetReachedAction = TargetReachedAction.Nothing, float origin = 0)
    {

        _RT = GetComponent<RectTransform>();
        // An origin of 0 keeps the current position, and only X can be set this way.
        if (origin != 0)
            _RT.anchoredPosition = new Vector2(origin, 0);
        enabled = true;
        gameObject.SetActive(true);
        _target = target;
        _targetReachedAction = targetReachedAction;
        _targetReached = false;
        if (bounces.Length > 0)
        {
            foreach (TargetPosition bounce in bounces)
            {
                bounce.SetTarget(target, targetReachedAction, origin);
            }
        }
        if (EasyOut)
            _currentLerp = 0;
    }

    public void SetTarget(Vector2 target, Vector3 origin, TargetReachedAction targetReachedAction = TargetReachedAction.Nothing)
    {

        _RT = GetComponent<RectTransform>();
        // A zero origin vector keeps the current position instead of jumping.
        if (origin.magnitude > 0)
            _RT.anchoredPosition = new Vector2(origin.x, origin.y);
        enabled = true;
        gameObject.SetActive(true);
        _target = target;
        _targetReachedAction = targetReachedAction;
        _targetReached = false;
        if (bounces.Length > 0)
        {
            foreach (TargetPosition bounce in bounces)
            {
                bounce.SetTarget(target, origin, targetReachedAction);
            }
        }
        if (EasyOut)
            _currentLerp = 0;
    }

    /// <summary>
    /// This overload neither forwards the target to linked components nor resets the eased speed.
    /// </summary>
    public void SetTargetAndDestroy(Vector2 target)
    {
        _RT = GetComponent<RectTransform>();
        enabled = true;
        gameObject.SetActive(true);
        _target = target;
        _targetReachedAction = TargetReachedAction.Destroy;
        _targetReached = false;
    }

    public void SetTargetDelay(Vector2 target, TargetReachedAction action)
    {

        // The coroutine isn't stored in _coroutine, so DoStartAnim can't cancel it.
        StartCoroutine(WaitAndMove(target, action));
    }

    private IEnumerator WaitAndStart(TargetReachedAction action, bool immediate = false)
    {
        if (!immediate)
        {
            yield return new WaitForSeconds(Delay / _SpeedMultiplier);
        }
        SetTarget(TargetPos, StartOrigin, action);
        // Clearing the handle marks that no start is pending.
        _coroutine = null;
    }

    private IEnumerator WaitAndMove(Vector2 target, TargetReachedAction action)
    {
        yield return new WaitForSeconds(Delay / _SpeedMultiplier);
        SetTarget(target, action);
    }

    public void DoStartAnim(bool immediate = false, TargetReachedAction action = TargetReachedAction.Nothing)
    {
        GetComponent<RectTransform>().anchoredPosition = StartOrigin;
        
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        // Coroutines need an object that is active in the hierarchy. If a parent is inactive,
        // nothing is scheduled and the element stays at StartOrigin.
        if (gameObject.activeInHierarchy)
        {
            // Stopping the pending start keeps repeated calls from queueing several moves.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }
            _coroutine = StartCoroutine(WaitAndStart(action, immediate));
        }
        
        
    }

    public void ReverseStartAnim(TargetReachedAction action = TargetReachedAction.Destroy)
    {
        GetComponent<RectTransform>().anchoredPosition = TargetPos;
        if (action == TargetReachedAction.Destroy)
        {
            // These faster, looser settings overwrite the fields for every later move.
            LerpSpeed = 2;
            MagnitudeToReach = 2f;
        }
        SetTarget(StartOrigin, action);
    }

    public void SetLerpSpeed(float lerpSpeed)
    {
        LerpSpeed = lerpSpeed;
    }

    public void SetSendCallBack(bool sendCallBack)
    {
        SendCallBack = sendCallBack;
    }
}
