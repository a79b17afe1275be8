/*
 * Moves the drone on the level grid through the Agent base class and adds three motions: a 10-unit
 * vertical lift, a descent onto a walkable tile next to a position, and a path-showing move
 * started by GameController.OnShowSolution. The lift and descent are coroutines that ease
 * localPosition along AnimationCurves at a rate set by Parameters.MoveSpeed. A lift stops a
 * running descent and a descent stops a running lift, and both are refused while a path is being
 * shown. ShowPath raises MoveSpeed to ShowPathSpeed and turns off chaining, and FinishMove
 * restores the start speed and re-enables turning. FollowPath wraps the base path coroutine so the
 * start and stop events fire around it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;

[RequireComponent(typeof(DroneAI))]
[RequireComponent(typeof(DroneAnimationController))]
public class DroneAgent : Agent
{
    /// <summary>
    /// Assigned in Start, so it is null before any drone's Start runs and then points to the drone
    /// started most recently.
    /// </summary>
    public static DroneAgent INSTANCE;

    /// <summary>
    /// ActiveConstraint accepts null for either constraint and skips it.
    /// </summary>
    public AimConstraint aimConstraint { get; set; }
    public RotationConstraint rotationConstraint { get; set; }

    /// <summary>
    /// Each curve maps normalized time from 0 to 1 to an interpolation factor. Because
    /// LerpUnclamped is used, curve values outside 0 to 1 overshoot the endpoints.
    /// </summary>
    public AnimationCurve GoUpCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public AnimationCurve GoDownCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    public float ShowPathSpeed = 3.5f;
    /// <summary>
    /// Set from Parameters.MoveSpeed in Start. It is the speed restored after ShowPathSpeed and
    /// forced before each descent.
    /// </summary>
    private float _startSpeed = 0.2f;

    private Coroutine _goUpCoroutine;
    private Coroutine _goDownCoroutine;
    private Coroutine _followPath;

    private DroneAnimationController _droneAnimationController;

    /// <summary>
    /// While true, GoUp, GoDown and a second ShowPath are refused. It is cleared by FinishMove or
    /// when TryMoveTo fails.
    /// </summary>
    [HideInInspector]
    public bool _isShowingPath = false;
    /// <summary>
    /// False while a lift, descent or path move is running, and true once it completes.
    /// </summary>
    private bool _finishPath = false;

    /// <summary>
    /// The single pending deferred ShowPath; a newer request replaces it.
    /// </summary>
    private Coroutine _waitBeforeMoving = null;

    public delegate void Action();
    public static event Action OnDroneStartMoving;
    public static event Action OnDroneStopMoving;

    private void Start()
    {
        INSTANCE = this;
        _startSpeed = Parameters.MoveSpeed;
        ActionState = AgentActionState.Idle;
        _droneAnimationController = GetComponent<DroneAnimationController>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        GameController.OnShowSolution += ShowPath;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameController.OnShowSolution -= ShowPath;
    }

    /// <summary>
    /// Enabling first resets AimTarget to 0.5 ahead. Disabling zeroes the first child's local
    /// rotation so the body is not left at the aimed angle.
    /// </summary>
    public void ActiveConstraint(bool active)
    {
        if (active)
        { _droneAnimationController.AimTarget.localPosition = new Vector3(0f, 0f, 0.5f); }

        if (aimConstraint != null)
        {
            aimConstraint.constraintActive = active;
        }

        if (rotationConstraint != null)
        {
            rotationConstraint.constraintActive = active;
        }

        if (!active)
        {
            transform.GetChild(0).localEulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// Also stops all three motion coroutines, so no lift or descent keeps writing localPosition
    /// after a cancel.
    /// </summary>
    public override void CancelMove(bool snapAgent)
    {
        print("cancel");
        base.CancelMove(snapAgent);

        if (_followPath != null)
        {
            StopCoroutine(_followPath);
            _followPath = null;
        }

        if (_goUpCoroutine != null)
        {
            StopCoroutine(_goUpCoroutine);
            _goUpCoroutine = null;
        }

        if (_goDownCoroutine != null)
        {
            StopCoroutine(_goDownCoroutine);
            _goDownCoroutine = null;
        }
    }

    public void FollowPlayer(Stack<GridPoint> navigationStack)
    {
        TryFollowPath(navigationStack);
    }

    public void GoUp()
    {
        // A repeated GoUp during a lift is ignored. A running descent is stopped so the lift
        // starts from the current height.
        if (_goUpCoroutine != null || _isShowingPath) { return; }

        bool wasGoingDown = false;
        if (_goDownCoroutine != null)
        {
            StopCoroutine(_goDownCoroutine);
            _goDownCoroutine = null;
            wasGoingDown = true;
        }

        _goUpCoroutine = StartCoroutine(DoGoUp());

        if (_droneAnimationController == null)
        {
            _droneAnimationController = GetComponent<DroneAnimationController>();
        }

        _droneAnimationController.PlayGoUp();
    }

    public void GoDown(Vector3 pos)
    {
        if (_goDownCoroutine != null || _isShowingPath) { return; }

        bool wasGoingUp = false;
        if (_goUpCoroutine != null)
        {
            StopCoroutine(_goUpCoroutine);
            _goUpCoroutine = null;
            wasGoingUp = true;
        }

        Vector3 posToGo = Vector3.zero;
        //specific check for end cinematique scene
        if(EndCinematique.INSTANCE != null && EndCinematique.INSTANCE.PlayCine)
        {
            posToGo = new Vector3(129, 20.5f, -0.5f);
        }
        else
        {
            posToGo = NavManager.INSTANCE.GetWalkableNeighbour(Helper.RoundToHalf(pos), false);
        }

        // posToGo is compared with the raw pos. If the walkable neighbour equals it, no descent
        // starts.
        if (posToGo != pos)
        {
            // Forces the start speed, so a leftover ShowPathSpeed does not speed up the landing.
            Parameters.MoveSpeed = _startSpeed;
            _goDownCoroutine = StartCoroutine(DoGoDown(posToGo, wasGoingUp));

            if (_droneAnimationController == null)
            {
                _droneAnimationController = GetComponent<DroneAnimationController>();
            }

            // The look target is pos itself and not the neighbour tile, so the drone faces that
            // position while landing beside it.
            _droneAnimationController.PlayGoDown(pos);
        }
    }

    private void GoToPlayerAfterAction(Vector3 playerLocalPos)
    {
        GoDown(playerLocalPos);
    }

    private void ShowPath(Vector3 target)
    {
        if (_isShowingPath) { return; }
        _droneAnimationController.SetLookAtLocal(Vector3.zero);
        
        // While the drone's rounded position is not a level tile, for example while lifted 10
        // units up, the move is deferred until it is.
        if(!NavManager.INSTANCE.LevelManager.LevelDictionary.ContainsKey(
               Helper.RoundToHalf(transform.localPosition)))
        {
            if (_waitBeforeMoving != null)
            {
                StopCoroutine(_waitBeforeMoving);
                _waitBeforeMoving = null;
            }

            _waitBeforeMoving = StartCoroutine(WaitBeforeMoving(target));
            return;
        }

        _isShowingPath = true;
        Parameters.CanChain = false;
        Parameters.MoveSpeed = ShowPathSpeed;

        // If TryMoveTo fails, speed and chaining are restored at once. On success, turning is
        // locked so the animation controller aims through constraints instead.
        if (!TryMoveTo(target))
        {
            _isShowingPath = false;
            Parameters.CanChain = true;
            Parameters.MoveSpeed = _startSpeed;
        }

        else
        {
            _droneAnimationController.CanTurn = false;
        }
    }

    /// <summary>
    /// Progress grows by deltaTime times MoveSpeed, so the lift lasts about 1/MoveSpeed seconds; a
    /// MoveSpeed of 0.2 gives about 5 seconds. The assignment after the loop snaps exactly to the
    /// target, because the loop ends with time just above 1.
    /// </summary>
    private IEnumerator DoGoUp()
    {
        _finishPath = false;
        float time = 0f;

        Vector3 originPos = transform.localPosition;
        Vector3 targetPosition = transform.localPosition + Vector3.up * 10f;

        float lenght = (transform.localPosition + Vector3.up * 10f).magnitude;

        while (time <= 1f)
        {
            transform.localPosition = Vector3.LerpUnclamped(originPos, targetPosition, GoUpCurve.Evaluate(time));
            
            time += Time.deltaTime * Parameters.MoveSpeed;
            yield return new WaitForEndOfFrame();
        }

        transform.localPosition = targetPosition;
        _finishPath = true;
        _goUpCoroutine = null;

        yield break;
    }

    private IEnumerator DoGoDown(Vector3 posToGo, bool wasGoingUp)
    {
        _finishPath = false;

        // A fresh descent first jumps 10 units above the target, so it always drops vertically by
        // 10. One that interrupted a lift starts from the drone's current mid-air position
        // instead.
        if (!wasGoingUp)
        {
            transform.localPosition = posToGo + Vector3.up * 10f;
        }

        Vector3 originPos = transform.localPosition;

        float lenght = posToGo.magnitude;
        float time = 0f;

        while (time <= 1f)
        {
            transform.localPosition = Vector3.LerpUnclamped(originPos, posToGo, GoDownCurve.Evaluate(time));

            time += Time.deltaTime * Parameters.MoveSpeed;
            yield return new WaitForEndOfFrame();
        }

        transform.localPosition = posToGo;
        _finishPath = true;
        _goDownCoroutine = null;

        yield break;
    }

    /// <summary>
    /// Repeats ShowPath's move step once the drone's rounded position is a level tile, then clears
    /// its own handle.
    /// </summary>
    private IEnumerator WaitBeforeMoving(Vector3 target)
    {
        yield return new WaitUntil(() => NavManager.INSTANCE.LevelManager.LevelDictionary.ContainsKey(
            Helper.RoundToHalf(transform.localPosition)));

        _isShowingPath = true;
        Parameters.CanChain = false;
        Parameters.MoveSpeed = ShowPathSpeed;

        if (!TryMoveTo(target))
        {
            _isShowingPath = false;
            Parameters.CanChain = true;
            Parameters.MoveSpeed = _startSpeed;
        }

        else
        {
            _droneAnimationController.CanTurn = false;
        }

        _waitBeforeMoving = null;
    }

    protected override void StartMove(Stack<GridPoint> navigationPath)
    {
        _finishPath = false;

        if (OnDroneStartMoving != null)
        {
            OnDroneStartMoving();
        }
    }

    protected override void FinishMove()
    {
        // Returns the speed to _startSpeed after a path shown at ShowPathSpeed.
        if (Parameters.MoveSpeed != _startSpeed)
        {
            Parameters.MoveSpeed = _startSpeed;
        }

        if (OnDroneStopMoving != null)
        {
            OnDroneStopMoving();
        }

        // Ends path-showing: the flag clears, turning comes back and constraint aiming stops.
        if (_isShowingPath)
        {
            _isShowingPath = false;
            _droneAnimationController.CanTurn = true;
            ActiveConstraint(false);
        }

        _finishPath = true;
    }

    /// <summary>
    /// StartMove fires before the base path coroutine runs, and FinishMove after it completes. Any
    /// earlier path coroutine is stopped first, so two paths never run at once.
    /// </summary>
    protected override IEnumerator FollowPath(bool instant = false)
    {
        StartMove(_navigationStack);

        if (_followPath != null)
        {
            StopCoroutine(_followPath);
            _followPath = null;
        }

        yield return _followPath = StartCoroutine(base.FollowPath(instant));

        FinishMove();
        yield break;
    }
}
