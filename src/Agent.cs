/*
 * Moves a grid-bound character through paths and tile actions, using Unity coroutines and one
 * shared action-state value. TryMoveTo or TryFollowPath fill a stack of GridPoints and start
 * FollowPath. FollowPath pops one point at a time and runs MoveTo for each step, choosing a start,
 * middle, end or single-step curve. After each step, CheckChainAction decides whether the landed
 * point starts a follow-up, and ChainAction launches Teleport, JumpTo, Boost or the trigger logic
 * that works through actionables from the level's dictionaries. Animator state-machine behaviours
 * report animation starts and ends; AnimationEnded then advances _actionState, which the
 * coroutines wait on with WaitUntil, so animation timing and coroutine progress must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Animations;


/// <summary>
/// Abstract class representing a gridAgent (the player or an enemy)
/// Handle all the low level movement like follow path and ability use
/// </summary>
[RequireComponent(typeof(AnimationManager)), RequireComponent(typeof(Animator))]
public abstract class Agent : MonoBehaviour
{

    #region Enum

    /// <summary>
    /// Defines a state of the behaviour
    /// </summary>
    public enum AgentActionState { Spawn, Idle, MoveStart, Moving, MoveEnd, TeleportUp, TeleportDown, Lever, BoostStart, Boosting, BoostEnd, JumpStart, Jumping, JumpEnd, Dead }

        /// <summary>
        /// Backing field for the state machine. AnimationEnded and the action coroutines write it,
        /// and the WaitUntil predicates in Teleport, Boost and JumpTo poll it every frame.
        /// </summary>
        AgentActionState _actionState;
        /// <summary>
        /// Get or set the current state of the behaviour
        /// </summary>
    public AgentActionState ActionState
    {
        // Plain field access with no side effects: setting the state from outside starts or stops
        // no animation or coroutine.
        get { return _actionState; }
        set { _actionState = value; }

    }

    /// <summary>
    /// Represents a progression range on a path, deffers in the way it should be animated
    /// </summary>
    protected enum PathState { start, middle, end, boost, singleStep, samePosition }
    #endregion

    /// <summary>
    /// Serialized struct for designer's inspector
    /// </summary>
    [Serializable]
    public class AgentParameters
    {
        /// <summary>
        /// Choosing drone makes Awake use child 0 instead of child 1 as the rotating leg transform,
        /// and makes Awake pass the built constraints to DroneAgent switched off.
        /// </summary>
        public enum AgentType { enemy, player, drone };
        /// <summary>
        /// Serialized struct that contain all the particles of an agent
        /// </summary>
        [Serializable]
        public struct AgentParticles
        {
            /// <summary>
            /// Null-checked before every use, so an agent without walk dust still moves normally.
            /// </summary>
            public ParticleSystem WalkParticle;
            public ParticleSystem BoostParticle;
            /// <summary>
            /// Iterated by length wherever it is used; Teleport starts or rewinds its effect only
            /// when the array holds at least one system.
            /// </summary>
            public ParticleSystem[] TeleportParticle;
            public ParticleSystem Spawn;
        }

        /// <summary>
        /// The length of each moving steps
        /// </summary>
        [Range(0.1f, 10f)]
        public float MoveSpeed = 4.5f;
        /// <summary>
        /// Height of the jump
        /// </summary>
        [Range(0f, 10f)]
        public float JumpHeigth;
        /// <summary>
        /// Speed of agent rotation while moving
        /// </summary>
        [Range(0f, 20f)]
        public float RotationSpeed = 10f;
        /// <summary>
        /// Diagonal move speed multiplier
        /// </summary>
        [Range(0.1f, 2f)]
        public float DiagonalSpeedMultiplier = 0.75f;
        /// <summary>
        /// Speed of agent jump
        /// </summary>
        [Range(0.1f, 5f)]
        public float JumpSpeed = 3f;
        /// <summary>
        /// Heigth multiplier depending of jump lenght 
        /// </summary>
        [Range(0f, 10f)]
        public float JumpLengthMultiplier = 4;

        /// <summary>
        /// this agent particle system struct
        /// </summary>
        public AgentParticles Particles;
        /// <summary>
        /// flag system for the agent capabilities
        /// </summary>
        [SerializeField, EnumFlags, HideInInspector]
        public Capabilities CapabilitiesMask;
        /// <summary>
        /// Type of agent
        /// </summary>
        public AgentType Type;

        /// <summary>
        /// True if the behaviour can chain executions (use teleport or other coroutines when arrive 
        /// at tile, or stop and wait for switch to be used/eject passenger
        /// </summary>
        public bool CanChain = true;
        /// <summary>
        /// Progress curve for the first step of a multi-step path; MoveTo evaluates it with
        /// normalized time from 0 to 1.
        /// </summary>
        public AnimationCurve CurveStart = AnimationCurve.Linear(0, 0, 1, 1);
        /// <summary>
        /// Progress curve for the last step of a path, applied together with the end-run animation.
        /// </summary>
        public AnimationCurve CurveEnd = AnimationCurve.Linear(0, 0, 1, 1);
        /// <summary>
        /// Progress curve for a boost slide; the time of its last key sets how long the slide runs,
        /// because MoveTo loops until that time instead of until 1.
        /// </summary>
        public AnimationCurve CurveBoost = AnimationCurve.Linear(0, 0, 1, 1);
        /// <summary>
        /// Shapes the horizontal progress of a jump from take-off to landing, evaluated with the
        /// jump's normalized frame value.
        /// </summary>
        public AnimationCurve curveJumpForward = AnimationCurve.Linear(0,0,1,1);
        /// <summary>
        /// Arc added on top of a straight height interpolation during a jump, multiplied by the
        /// jump's logarithmic length.
        /// </summary>
        public AnimationCurve curveJumpHeigth = AnimationCurve.Linear(0, 0, 1, 1);
    }
    /// <summary>
    /// enum of all states a behavior can have
    /// </summary>
    [Flags]
    public enum Capabilities { Move = 1 << 0, Jump = 1 << 1, Boost = 1 << 2, Teleport = 1 << 3, Trigger = 1 << 4 }


    /// <summary>
    /// This agent own parameters
    /// </summary>
    [Header("Agent Parameters"), Space(5f)]
    public AgentParameters Parameters;

    /// <summary>
    /// function to trigger every actionable within this list
    /// </summary>
    /// <param name="id">id of the actionablbe to trigger</param>
    public delegate void ActionID(ActionableBehavior.ID id);
    /// <summary>
    /// Static events are shared by every agent instance, so a handler subscribed here hears all
    /// agents.
    /// </summary>
    public static event ActionID OnAction;
    public static event ActionID OnTrigger;
    /// <summary>
    /// Per-instance event, raised only by the Platform branch of TriggerActionableWithID and only
    /// when this object is tagged Player.
    /// </summary>
    public event ActionID OnPlatform;

    [Space(15f)]
    //movement variablles
    protected AnimationManager _animManager;
    /// <summary>
    /// Handle of the running FollowPath; null means no path is being walked, and TryMoveTo relies
    /// on that to decide whether to start a new walker or let the running one continue.
    /// </summary>
    Coroutine NavigationCoroutine;
    /// <summary>
    /// Each handle is set back to null by its own coroutine when it finishes and by CancelMove when
    /// stopped. ChainAction stops a still-running teleport, jump or boost before starting a new
    /// one, so only one of each kind runs.
    /// </summary>
    protected Coroutine _boostCoroutine, _teleportCoroutine, _jumpCoroutine, _moveToCoroutine;
    bool _teleportUpDone;
    /// <summary>
    /// Position of the last point CheckChainAction accepted or stood on. It keeps linked
    /// teleporters and jumps from bouncing back: after using pad A linked to B, this holds A, so
    /// pad B linked back to A is refused.
    /// </summary>
    Vector3 _lastGridPointUse;
    /// <summary>
    /// Handle of PlayTeleportParticle, kept so Teleport can stop the forward simulation once the
    /// arrival phase begins.
    /// </summary>
    Coroutine _playTeleportVFX;

    /// <summary>
    /// Cached in OnEnable so OnDisable unsubscribes from exactly the same behaviour instances it
    /// subscribed to.
    /// </summary>
    AnimationStart[] _animStartBheviours;
    AnimationEnd[] _animEndBheviours;

    /// <summary>
    /// Grid point where the last step, teleport, boost or jump ended. AnimationEnded checks it for
    /// a chained action in the MoveEnd, BoostEnd and JumpEnd cases.
    /// </summary>
    GridPoint _lastPoint;
    PlayerInput _playerInput;

    /// <summary>
    /// Pending fallback that forces Idle after two seconds. AnimationStarted cancels it and
    /// AnimationEnded restarts it, so at most one is pending.
    /// </summary>
    Coroutine _goToIdleStateCoroutine;
    SoundEffect _soundEffect;
    /// <summary>
    /// Top of the stack is the next point to walk to. It stays null until the first TryMoveTo or
    /// TryFollowPath, and ClearPath sets it back to null.
    /// </summary>
    protected Stack<GridPoint> _navigationStack;
    /// <summary>
    /// Static, so it is shared by all agents. TriggerActionable assigns it right before calling
    /// TriggerActionableWithID, which filters it, so that call order must be kept.
    /// </summary>
    static List<ActionableBehavior> _actionables;

    protected Vector3 _nextPos;
    protected bool _waitingForAction;
    protected bool _samePosition;


    #region MonoBehaviourMethod
    /// <summary>
    /// Unity's awake function, init all components and object relative to this agent
    /// </summary>
    void Awake()
    {
        // Components are looked up once here. GetComponent returns null when a component is
        // absent; CancelMove null-checks _soundEffect before touching its AudioSource.
        _playerInput = GetComponent<PlayerInput>();
        _animManager = GetComponent<AnimationManager>();
        _soundEffect = GetComponent<SoundEffect>();

        // Seeds the last-used point with the spawn position. A teleporter or jump whose link
        // points back to the spawn cell is therefore refused by CheckChainAction until some other
        // point has been used.
        _lastGridPointUse = transform.localPosition;

        // Walk and boost dust start switched off; MoveTo and Boost turn emission on only while the
        // agent is actually travelling.
        if (Parameters.Particles.WalkParticle != null)
        {
            var emission = Parameters.Particles.WalkParticle.emission;
            emission.enabled = false;
        }
        if (Parameters.Particles.BoostParticle != null)
        {
            var emission = Parameters.Particles.BoostParticle.emission;
            emission.enabled = false;
        }
        // The leg transform is found by child index, so the prefab hierarchy must keep the leg at
        // index 1, or at index 0 for drones; GetChild throws when that index does not exist.
        Transform LegTransform = null;
        if (Parameters.Type != AgentParameters.AgentType.drone)
        {
            LegTransform = transform.GetChild(1);
        }
        else
        {
            LegTransform = transform.GetChild(0);
        }


        // Builds a Y-axis facing rig. An AimConstraint on a RotationDummy points at AimTarget, and
        // a RotationConstraint on the leg blends the dummy (weight 1) with the leg itself (weight
        // RotationSpeed). Moving AimTarget later turns the leg.
        RotationConstraint _rC = LegTransform.gameObject.AddComponent<RotationConstraint>();
        // A new GameObject always comes with a Transform, so this lookup returns the object's own
        // transform.
        Transform _aimTarget = new GameObject("AimTarget").GetComponent<Transform>();

        Transform _rotationDummy = new GameObject("RotationDummy").GetComponent<Transform>();

        // Both helpers are parented to the agent and zeroed, so their local positions are offsets
        // from the agent's centre.
        _rotationDummy.parent = _aimTarget.parent = transform;
        _rotationDummy.localPosition = _aimTarget.localPosition = Vector3.zero;

        AimConstraint _aC = _rotationDummy.gameObject.AddComponent<AimConstraint>();
        // Rest and offset are zeroed and only the Y axis is driven, so the constraints only ever
        // yaw the leg and never tilt it.
        _aC.rotationAtRest = _rC.rotationAtRest = Vector3.zero;
        _aC.rotationOffset = _rC.rotationOffset = Vector3.zero;
        _aC.rotationAxis = _rC.rotationAxis = Axis.Y;
        _aC.weight = _rC.weight = 1f;

        // Locking keeps Unity from recomputing rest and offset values when the constraints are
        // activated.
        _aC.locked = _rC.locked = true;

        // The aim constraint's single source is AimTarget at full weight.
        ConstraintSource _aCSource = new ConstraintSource();
        _aCSource.sourceTransform = _aimTarget;
        _aCSource.weight = 1f;

        _aC.AddSource(_aCSource);
        _aC.constraintActive = true;

        // First rotation source: the dummy that the aim constraint turns.
        ConstraintSource _rCSource = new ConstraintSource();
        _rCSource.sourceTransform = _rotationDummy;
        _rCSource.weight = 1f;

        // Second rotation source: the leg's own transform, weighted by RotationSpeed against the
        // dummy's weight of 1.
        ConstraintSource _rCSource2 = new ConstraintSource();
        _rCSource2.sourceTransform = LegTransform;
        _rCSource2.weight = Parameters.RotationSpeed;

        _rC.AddSource(_rCSource);
        _rC.AddSource(_rCSource2);
        _rC.constraintActive = true;




        // The facing set in the scene is read before the local rotation is zeroed, then
        // re-expressed as an AimTarget half a unit along the closest matching axis. Example: an
        // agent placed facing world +X gives a forward dot of about 0 and a right dot of 1, so
        // AimTarget goes to local right * 0.5. A diagonal facing such as (0.7, 0, 0.7) already
        // passes the first test and becomes forward. If no dot exceeds 0.1, AimTarget stays at the
        // centre.
        Vector3 _previousForward = transform.forward;
        transform.localEulerAngles = Vector3.zero;

        if (Vector3.Dot(_previousForward, Vector3.forward) > .1f)
        {
            _aimTarget.localPosition = Vector3.forward * 0.5f;
        }
        else if (Vector3.Dot(_previousForward, Vector3.forward) < -.1f)
        {
            _aimTarget.localPosition = Vector3.back * 0.5f;
        }
        else if (Vector3.Dot(_previousForward, Vector3.right) > .1f)
        {
            _aimTarget.localPosition = Vector3.right * 0.5f;
        }
        else if (Vector3.Dot(_previousForward, Vector3.right) < -.1f)
        {
            _aimTarget.localPosition = Vector3.left * 0.5f;
        }

        // Repeats the chosen offset as a world position relative to the agent.
        _aimTarget.position = transform.position + _aimTarget.localPosition;

        // AnimationManager receives the target it will move when SetLookAtPos or SetLookAtLocal is
        // called, which is how every later facing change reaches the leg.
        _animManager.AimTarget = _aimTarget;
        _animManager.SetLookAtLocal(_aimTarget.localPosition);

        // Drones get the same rig, but switched off and handed to the DroneAgent component, which
        // must therefore exist on drone objects.
        if (Parameters.Type == AgentParameters.AgentType.drone)
        {
            _aC.constraintActive = false;
            GetComponent<DroneAgent>().aimConstraint = _aC;
            _rC.constraintActive = false;
            GetComponent<DroneAgent>().rotationConstraint = _rC;

        }

    }
    /// <summary>
    /// Runs after Awake. It connects the animator's state-machine behaviours to AnimationStarted
    /// and AnimationEnded, which drive the whole state machine, and subscribes CancelMove so
    /// leaving a level stops all movement.
    /// </summary>
    protected virtual void OnEnable()
    {
        _animStartBheviours = GetComponent<Animator>().GetBehaviours<AnimationStart>();

        for (int i = 0; i < _animStartBheviours.Length; i++)
        {
            _animStartBheviours[i].OnAnimationStart += AnimationStarted;
        }

        _animEndBheviours = GetComponent<Animator>().GetBehaviours<AnimationEnd>();

        for (int i = 0; i < _animEndBheviours.Length; i++)
        {
            _animEndBheviours[i].OnAnimationEnd += AnimationEnded;
        }

        GameController.OnLeaveLevel += CancelMove;

    }

    /// <summary>
    /// Mirrors OnEnable using the cached arrays, so no handler outlives the component being
    /// disabled.
    /// </summary>
    protected virtual void OnDisable()
    {
        for (int i = 0; i < _animStartBheviours.Length; i++)
        {
            _animStartBheviours[i].OnAnimationStart -= AnimationStarted;
        }

        for (int i = 0; i < _animEndBheviours.Length; i++)
        {
            _animEndBheviours[i].OnAnimationEnd -= AnimationEnded;
        }
        GameController.OnLeaveLevel -= CancelMove;

    }

    #endregion

    /// <summary>
    /// Create and move to the path given by the NaveManager based on the GridPoint's height
    /// </summary>
    /// <param name="targetPosition"> the local position to go</param>
    /// <returns>true if pathfinder found a valid path</returns>
    public bool TryMoveTo(Vector3 targetPosition)
    {
        // Two paths. If a walk is already under way, the new route is grafted onto it. Otherwise
        // the agent is snapped to the grid and a fresh walk starts from its rounded position.
        // Returns false when the agent is not on a known grid point, when it stands on a
        // teleporter, jump or boost while busy, or when no path is found.
        if (_navigationStack == null)
        {
            _navigationStack = new Stack<GridPoint>();
        }


        // A non-empty stack means FollowPath is still walking. The next pending point is popped,
        // the route is recomputed from it, and the point is pushed back on top, so the current
        // step finishes on the grid before the new route takes over.
        if (_navigationStack.Count > 0)
        {
            GridPoint current = _navigationStack.Pop();
            _navigationStack = NavManager.INSTANCE.NavigateToPoint(current.Position, targetPosition);
            _navigationStack.Reverse();
            _navigationStack.Push(current);
            _navigationStack.Reverse();
            // The running walker reads _navigationStack on every loop, so it continues on the new
            // stack by itself; a walker is started only when none is running.
            if (NavigationCoroutine == null)
            {
                NavigationCoroutine = StartCoroutine(FollowPath());
            }
            return true;
        }

        // A fresh route is computed from the agent's half-rounded position, so a position slightly
        // off the grid still maps onto a grid cell.
        _navigationStack = NavManager.INSTANCE.NavigateToPoint(Helper.RoundToHalf(transform.localPosition), targetPosition);

        // When the agent has drifted more than 0.001 units from that rounded cell, it is snapped
        // onto it, so the first step starts exactly where the path was computed from.
        if ((Helper.RoundToHalf(transform.localPosition)- transform.localPosition).magnitude>0.001f)
        {
            transform.localPosition = Helper.RoundToHalf(transform.localPosition);
        }

        GridPoint gridPoint = NavManager.INSTANCE.GetGridPoint(Helper.RoundToHalf(transform.localPosition));
        if (gridPoint == null)
        {
            return false;
        }

        // Standing on a teleporter, jump or boost while not Idle means a chained action is in
        // progress. The new path is dropped so it cannot interrupt that action.
        if (gridPoint.PointType == GridPoint.PointTypeName.teleporter ||
            gridPoint.PointType == GridPoint.PointTypeName.jump ||
            gridPoint.PointType == GridPoint.PointTypeName.boost)
        {
            if (_actionState != AgentActionState.Idle)
            {
                Debug.LogWarning("[Movement] Trying to queue from teleporter, blocking movement");
                _navigationStack.Clear();
                return false;
            }
        }

        // Any earlier walker is stopped before the new one starts, so two FollowPath coroutines
        // never pop from the same stack.
        if (_navigationStack.Count > 0)
        {
            if (NavigationCoroutine != null)
            {
                StopCoroutine(NavigationCoroutine);
            }

            NavigationCoroutine = StartCoroutine(FollowPath());
            return true;
        }
        else
        {
            Debug.LogWarning("[Movement] Navigation path is empty");
            return false;
        }

    }
    /// <summary>
    /// Move the agent s.t. it follows the entire given path
    /// </summary>
    /// <param name="navigationStack">Stack of GridPoint from move current to destination</param> 
    public void TryFollowPath(Stack<GridPoint> navigationStack)
    {
        // Accepted only while Idle. The caller's stack object is stored by reference and
        // FollowPath pops from it, so the caller's stack is consumed as the agent walks.
        if (_actionState != AgentActionState.Idle)
        {
            return;
        }
        if (navigationStack.Count > 0)
        {


            _navigationStack = navigationStack;
            if (NavigationCoroutine != null)
            {
                StopCoroutine(NavigationCoroutine);
            }

            NavigationCoroutine = StartCoroutine(FollowPath());
        }
        else
        {
            Debug.LogWarning("[Movement] Navigation path is empty");
        }
    }

    /// <summary>
    /// Returns the length of the player's current animation
    /// </summary>
    /// <returns></returns>
    public float GetCurrentAnimLength()
    {
        // Reports AnimationManager's CurrentAnimTime; the value is not computed here.
        return _animManager.CurrentAnimTime;
    }

    /// <summary>
    /// Stops and clears navigation
    /// </summary>
    public virtual void CancelMove(bool snapAgent)
    {
        // Cancelling during any jump state is refused entirely, so a level exit or an explicit
        // cancel never leaves the agent stuck mid-air; JumpTo is allowed to land first.
        if (_actionState == AgentActionState.JumpStart ||
             _actionState == AgentActionState.Jumping ||
             _actionState == AgentActionState.JumpEnd)
            return;

        //stop navigation

        if (_navigationStack != null)
        {
            // The stack is emptied but kept. A running FollowPath would see zero points and leave
            // its loop; ClearPath, unlike this, also drops the stack reference.
            _navigationStack.Clear();

        }

        // StopCoroutine prevents each coroutine from reaching its own line that clears its handle,
        // so every handle is cleared here instead.
        if (NavigationCoroutine != null)
        {
            StopCoroutine(NavigationCoroutine);
            NavigationCoroutine = null;

        }
        if (_boostCoroutine != null)
        {
            StopCoroutine(_boostCoroutine);
            _boostCoroutine = null;
        }

        if (_teleportCoroutine != null)
        {
            StopCoroutine(_teleportCoroutine);
            _teleportCoroutine = null;
        }
        if (_jumpCoroutine != null)
        {
            StopCoroutine(_jumpCoroutine);
            _jumpCoroutine = null;
        }
        if (_moveToCoroutine != null)
        {
            StopCoroutine(_moveToCoroutine);
            _moveToCoroutine = null;
        }

        // Walk, boost and teleport effects are silenced, because the stopped coroutines no longer
        // reach their own cleanup.
        if (Parameters.Particles.WalkParticle != null)
        {
            var emission = Parameters.Particles.WalkParticle.emission;
            emission.enabled = false;
        }

        // Only a sound that is currently playing is stopped; when there is no SoundEffect
        // component this step is skipped.
        if (_soundEffect != null && _soundEffect.GetComponent<AudioSource>().isPlaying)
        {

            _soundEffect.GetComponent<AudioSource>().Stop();

        }

        if (Parameters.Particles.BoostParticle != null)
        {
            var emission = Parameters.Particles.BoostParticle.emission;
            emission.enabled = false;
        }

        for (int j = 0; j < Parameters.Particles.TeleportParticle.Length; j++)
        {
            var emission = Parameters.Particles.TeleportParticle[j].emission;
            emission.enabled = false;
        }

        // Only the animation is wound down here; _actionState is never written by CancelMove. The
        // state later returns to Idle through AnimationEnded or the two-second fallback.
        switch (_actionState)
        {
            case AgentActionState.Spawn:
                break;
            case AgentActionState.Idle:
                break;
            case AgentActionState.MoveStart:
                _animManager.PlayEndRun();
                break;

            case AgentActionState.Moving:
                _animManager.PlayEndRun();
                break;

            case AgentActionState.MoveEnd:
                break;

            case AgentActionState.TeleportUp:
                _animManager.StopEarlyTeleport();
                break;
            case AgentActionState.TeleportDown:
                _animManager.StopEarlyTeleport();
                break;

            case AgentActionState.Lever:
                break;

            case AgentActionState.BoostStart:
                // Clearing the loop flag lets the boost sound end after its current pass instead
                // of repeating.
                _soundEffect.AudioSource.loop = false;
                _animManager.StopEarlyBoostLoop();
                break;

            case AgentActionState.Boosting:
                _soundEffect.AudioSource.loop = false;
                _animManager.StopEarlyBoostLoop();
                break;

            case AgentActionState.BoostEnd:
                _soundEffect.AudioSource.loop = false;
                break;

            case AgentActionState.JumpStart:
                break;

            case AgentActionState.Jumping:
                break;

            case AgentActionState.JumpEnd:
                break;

            case AgentActionState.Dead:
                break;

            default:
                break;
        }

        // When asked, the agent is snapped to the nearest half-unit cell so the next path starts
        // from a clean grid position.
        if (snapAgent)
        {
            transform.localPosition = Helper.RoundToHalf(transform.localPosition);
        }
    }

    /// <summary>
    /// Clears and discards the current navigation path
    /// </summary>
    public void ClearPath()
    {
        // Drops the stack entirely. The next TryMoveTo then computes a fresh route from the
        // agent's position instead of grafting onto a pending walk.
        if (_navigationStack != null)
        {
            _navigationStack.Clear();
            _navigationStack = null;
        }
    }

    public void NotBusy()
    {
    }

    /// <summary>
    /// Used by the animation events to trigger a Coroutine
    /// </summary>
    public void TeleportUp()
    {

    }

    /// <summary>
    /// Used by the animation events to trigger a Coroutine
    /// </summary>
    public void TeleportDown()
    {
    }

    /// <summary>
    /// Used by the animation events to trigger an actionable
    /// </summary>
    public void TriggerEnd()
    {
    }

    /// <summary>
    /// Called by event when an animation is completed
    /// </summary>
    protected void AnimationEnded()
    {
        // Advances the state machine by one step each time an animator behaviour reports an
        // ending. FollowPath also calls it directly after each step that does not chain. Writes
        // made here release the WaitUntil calls in Teleport, Boost and JumpTo, so the order of
        // these transitions paces those coroutines.
        switch (_actionState)
        {
            case AgentActionState.Spawn:
                // Spawn and Dead both pass through TeleportDown, so the following animation end
                // settles the agent into Idle just as a teleport arrival does.
                _actionState = AgentActionState.TeleportDown;
                break;
            case AgentActionState.Idle:
                break;
            case AgentActionState.MoveStart:
                break;
            case AgentActionState.Moving:
                break;
            case AgentActionState.MoveEnd:
                // When a run ends, the landing point either starts a chained action or the agent
                // settles into Idle and subclasses are notified through ActionFinish.
                if (CheckChainAction(_lastPoint))
                    ChainAction(_lastPoint, true);
                else
                {
                    // Any pending fallback is restarted so only one two-second timer is ever
                    // running.
                    if (_goToIdleStateCoroutine != null)
                    {
                        StopCoroutine(_goToIdleStateCoroutine);
                        _goToIdleStateCoroutine = null;
                    }

                    _goToIdleStateCoroutine = StartCoroutine(GoToIdleCoroutine());

                    // Idle is set immediately. The fallback only sets Idle again later, unless an
                    // animation start cancels it first.
                    _actionState = AgentActionState.Idle;
                    ActionFinish(AgentActionState.MoveEnd);
                }
                break;

            // The end of the departure animation is the signal Teleport waits for before moving
            // the agent to the destination.
            case AgentActionState.TeleportUp:
                _actionState = AgentActionState.TeleportDown;
                break;
            // The arrival animation has ended, so the teleport is complete.
            case AgentActionState.TeleportDown:
                if (_goToIdleStateCoroutine != null)
                {
                    StopCoroutine(_goToIdleStateCoroutine);
                    _goToIdleStateCoroutine = null;
                }

                _goToIdleStateCoroutine = StartCoroutine(GoToIdleCoroutine());

                _actionState = AgentActionState.Idle;
                ActionFinish(AgentActionState.TeleportDown);
                break;
            // The lever animation has ended. TriggerActionableWithID set Lever before playing it,
            // and this case returns the agent to Idle.
            case AgentActionState.Lever:
                if (_goToIdleStateCoroutine != null)
                {
                    StopCoroutine(_goToIdleStateCoroutine);
                    _goToIdleStateCoroutine = null;
                }

                _goToIdleStateCoroutine = StartCoroutine(GoToIdleCoroutine());

                _actionState = AgentActionState.Idle;
                ActionFinish(AgentActionState.Lever);
                break;
            // The end of the boost start animation releases Boost's WaitUntil, and the slide
            // begins.
            case AgentActionState.BoostStart:
                _actionState = AgentActionState.Boosting;
                break;
            // If the boost loop animation ends before Boost sets BoostEnd, the agent goes Idle
            // here without an ActionFinish call.
            case AgentActionState.Boosting:
                if (_goToIdleStateCoroutine != null)
                {
                    StopCoroutine(_goToIdleStateCoroutine);
                    _goToIdleStateCoroutine = null;
                }

                _goToIdleStateCoroutine = StartCoroutine(GoToIdleCoroutine());

                _actionState = AgentActionState.Idle;
                break;
            // After the boost end animation, the landing point may chain, for example onto a
            // teleporter; otherwise the agent settles into Idle.
            case AgentActionState.BoostEnd:
                if (CheckChainAction(_lastPoint))
                    ChainAction(_lastPoint, true);
                else
                {
                    if (_goToIdleStateCoroutine != null)
                    {
                        StopCoroutine(_goToIdleStateCoroutine);
                        _goToIdleStateCoroutine = null;
                    }

                    _goToIdleStateCoroutine = StartCoroutine(GoToIdleCoroutine());

                    _actionState = AgentActionState.Idle;
                    ActionFinish(AgentActionState.BoostEnd);
                }
                break;
            // The end of the take-off animation releases JumpTo's WaitUntil so the flight can
            // start.
            case AgentActionState.JumpStart:
                _actionState = AgentActionState.Jumping;
                Debug.Log("[Animation] [" + this.name + "] [(Anim ended) Current agent state: " + _actionState + "]");
                break;
            // If the flight animation ends first, the state becomes Idle, and JumpTo then skips
            // setting JumpEnd because it only does so while still Jumping.
            case AgentActionState.Jumping:
                if (_goToIdleStateCoroutine != null)
                {
                    StopCoroutine(_goToIdleStateCoroutine);
                    _goToIdleStateCoroutine = null;
                }

                _goToIdleStateCoroutine = StartCoroutine(GoToIdleCoroutine());

                _actionState = AgentActionState.Idle;
                break;
            // After landing, the landing point may chain. The guard in CheckChainAction refuses a
            // jump pad whose link leads straight back to the take-off point.
            case AgentActionState.JumpEnd:
                if (CheckChainAction(_lastPoint))
                    ChainAction(_lastPoint, true);
                else
                {
                    if (_goToIdleStateCoroutine != null)
                    {
                        StopCoroutine(_goToIdleStateCoroutine);
                        _goToIdleStateCoroutine = null;
                    }

                    _goToIdleStateCoroutine = StartCoroutine(GoToIdleCoroutine());

                    _actionState = AgentActionState.Idle;
                    ActionFinish(AgentActionState.JumpEnd);
                }
                Debug.Log("[Animation] [" + this.name + "] [(Anim ended) Current agent state: " + _actionState + "]");
                break;
            // Dead reuses the TeleportDown path to return to Idle after its animation ends.
            case AgentActionState.Dead:
                _actionState = AgentActionState.TeleportDown;

                break;

            default:
                break;
        }

    }

    /// <summary>
    /// Called by event when an animation is started
    /// </summary>
    void AnimationStarted()
    {
        // Any animation start cancels the pending two-second fallback, so a new action is not
        // forced back to Idle partway through.
        if (_goToIdleStateCoroutine != null)
        {
            StopCoroutine(_goToIdleStateCoroutine);
            _goToIdleStateCoroutine = null;
        }
    }

    /// <summary>
    /// Coroutine to follow all navigation stack components toward the last one
    /// </summary>
    /// <param name="instant">Should we do the navigation instantly?</param>
    /// <returns></returns>
    protected virtual IEnumerator FollowPath(bool instant = false)
    {
        // In the animated branch, points are popped one by one, each is classified as single step,
        // first, last or middle, and the matching animation is played before MoveTo runs. The
        // instant branch jumps straight to the destination.
        if (!instant)
        {
            // Snapshot taken at the start. Stack.ToArray lists the top first, so index 0 is the
            // first point to walk to and the last index is the destination.
            GridPoint[] pathGridPoint = _navigationStack.ToArray();
            PathState state = PathState.start;

            // A one-point path onto the agent's own cell (Unity's Vector3 equality tolerates tiny
            // float differences) plays no run animation, but the point is still checked for
            // chained actions.
            if (pathGridPoint.Length == 1 && pathGridPoint[0].Position == this.transform.localPosition)
            {
                state = PathState.samePosition;
            }

            // While another action owns the state, for example a lever or a teleport, the loop
            // waits one frame at a time and pops nothing until the state is back in a movement
            // state.
            while (_navigationStack.Count != 0)
            {
                if (_actionState == AgentActionState.Idle ||
                 _actionState == AgentActionState.MoveStart ||
                 _actionState == AgentActionState.Moving ||
                 _actionState == AgentActionState.MoveEnd)
                {
                    {
                        // Peek and Pop return the same point: gp keeps the GridPoint for the chain
                        // check and pos is its position.
                        GridPoint gp = _navigationStack.Peek();
                        Vector3 pos = _navigationStack.Pop().Position;
                        // The agent turns toward the next point before it starts moving.
                        _animManager.SetLookAtPos(pos);

                        if (state != PathState.samePosition)
                        {

                            // A one-point path gets its own short run with an ease-in-out curve.
                            // CanChain is re-enabled so the target cell can trigger its action.
                            if (pathGridPoint.Length == 1)
                            {

                                if (_actionState != AgentActionState.MoveStart)
                                {
                                    _actionState = AgentActionState.MoveStart;
                                    _animManager.MoveCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
                                    _animManager.PlayStartRun(true);
                                    AnimationStarted();
                                }
                                Parameters.CanChain = true;
                                state = PathState.singleStep;

                            }
                            else if (gp == pathGridPoint[0] && _navigationStack.Count == pathGridPoint.Length - 1)
                            {

                                // The stack holds exactly length minus one only right after the
                                // first point has been popped, so this branch matches only the
                                // opening step of a longer path.
                                state = PathState.start;

                                if (_actionState != AgentActionState.MoveStart)
                                {
                                    _animManager.MoveCurve = Parameters.CurveStart;
                                    _actionState = AgentActionState.MoveStart;
                                    _animManager.PlayStartRun();
                                    AnimationStarted();
                                }

                            }
                            else if (gp == pathGridPoint[pathGridPoint.Length - 1] || _navigationStack.Count == 0)
                            {
                                // The real final step is caught either by matching the snapshot's
                                // last point or by an empty stack. The empty-stack test covers
                                // routes that TryMoveTo replaced mid-walk, which the snapshot does
                                // not know about. The end animation plays only when nothing is
                                // left.
                                state = PathState.end;

                                if (_actionState != AgentActionState.MoveEnd && _navigationStack.Count == 0)
                                {
                                    _animManager.MoveCurve = Parameters.CurveEnd;
                                    _actionState = AgentActionState.MoveEnd;
                                    _animManager.PlayEndRun();
                                }
                                Parameters.CanChain = true;



                            }
                            else if (_actionState == AgentActionState.Idle)
                            {
                                // Reaching a middle point while Idle means the walk was paused, so
                                // the run start animation is replayed before the agent continues.
                                _actionState = AgentActionState.MoveStart;
                                _animManager.MoveCurve = Parameters.CurveStart;
                                _animManager.PlayStartRun();
                            }
                            else
                            {
                                // Any other step is a middle step, moved with a linear curve and
                                // no new animation.
                                _actionState = AgentActionState.Moving;
                                state = PathState.middle;
                            }
                        }

                        // The step's handle is stored so CancelMove can stop the slide partway
                        // through.
                        yield return _moveToCoroutine = StartCoroutine(MoveTo(pos, state));
                        // A single step has no separate end animation, so the state is set to
                        // MoveEnd here; the AnimationEnded call below then settles it to Idle.
                        if (state == PathState.singleStep)
                        {
                            _actionState = AgentActionState.MoveEnd;
                        }
                        _lastPoint = gp;
                        // When the reached point chains, the run is closed with an end animation
                        // unless this step already ended it, the chained action starts, and the
                        // rest of the path is discarded, which ends the loop.
                        if (CheckChainAction(_lastPoint))
                        {

                            if (state != PathState.singleStep && state != PathState.end && state != PathState.samePosition)
                            {
                                _actionState = AgentActionState.MoveEnd;
                                _animManager.PlayEndRun();
                            }
                            ChainAction(_lastPoint, true);
                            _navigationStack.Clear();
                        }
                        else
                        {
                            // When the point does not chain, the state transition for this step is
                            // applied directly. Moving and MoveStart are left unchanged, while
                            // MoveEnd settles to Idle.
                            AnimationEnded();
                        }
                    }
                }
                else
                {
                    yield return null;
                }

            }
        }

        else
        {
            // The instant branch discards every point but the destination and places the agent
            // half a unit above it, with no animation and no chain check. Pop throws on an empty
            // stack, so this branch needs at least one point.
            while (_navigationStack.Count > 1)
            {
                _navigationStack.Pop();
            }
            transform.localPosition = _navigationStack.Pop().Position + Vector3.up * 0.5f;
            yield return new WaitForEndOfFrame();
        }

        // Clearing the handle lets the next TryMoveTo start a new walker instead of grafting onto
        // a finished one.
        NavigationCoroutine = null;
    }

    /// <summary>
    /// Handle the movement for one step
    /// </summary>
    /// <param name="position"> the local position to move toward </param>
    /// <param name="state"> the PathState, to get animation curve</param>
    /// <returns></returns>
    protected IEnumerator MoveTo(Vector3 position, PathState state = PathState.start)
    {
        // A same-position step clears its handle and returns at once, so FollowPath continues
        // straight to the chain check.
        if (state == PathState.samePosition)
        {
            _moveToCoroutine = null;
            yield break;
        }

        Vector3 currentPosition = transform.localPosition;
        AnimationCurve toUse = new AnimationCurve();
        ParticleSystem.EmissionModule emWalk = new ParticleSystem.EmissionModule();

        // Walk dust is on for ordinary steps and stays off during boosts, which have their own
        // particles.
        if (Parameters.Particles.WalkParticle != null)
        {
            emWalk = Parameters.Particles.WalkParticle.emission;

            if (state != PathState.boost)
                if (!emWalk.enabled)
                {
                    emWalk.enabled = true;
                }
        }
        // The curve maps normalized time to progress between the start and target positions;
        // middle steps move at an even pace.
        switch (state)
        {
            case PathState.start:
                toUse = Parameters.CurveStart;
                break;
            case PathState.middle:
                toUse = AnimationCurve.Linear(0f, 0f, 1f, 1);
                break;
            case PathState.end:
                toUse = Parameters.CurveEnd;
                break;

            case PathState.boost:
                toUse = Parameters.CurveBoost;
                break;
            case PathState.singleStep:
                toUse = AnimationCurve.EaseInOut(0f, 0f, 1, 1);
                break;

            default:
                break;
        }

        // Teleporter cells are raised by 0.17 on Y, the same lift Teleport applies on arrival, so
        // the agent stands on top of the pad.
        if (NavManager.INSTANCE.LevelManager.LevelDictionary[position].PointType == GridPoint.PointTypeName.teleporter)
        {
            position = position + new Vector3(0, 0.17f, 0);
        }

        // A step longer than 0.5 units is treated as diagonal and slowed. Example with the
        // defaults: a (0.5, 0, 0) step has length 0.5 and keeps speed 4.5; a (0.5, 0, 0.5) step
        // has length about 0.707 and gets 4.5 * 0.75 = 3.375.
        float speed = Parameters.MoveSpeed;
        if ((position - currentPosition).magnitude > 0.5f)
        {
            speed = Parameters.MoveSpeed * Parameters.DiagonalSpeedMultiplier;
        }

        // Time grows by deltaTime * speed each frame, so at speed 4.5 a normal step takes about 1
        // / 4.5 ≈ 0.22 seconds.
        float time = 0f;

        if (state == PathState.boost)
        {

            // Boost slides run until the time of CurveBoost's last key, so stretching that curve
            // lengthens the slide. With the default linear curve the slide ends at 1, like a
            // normal step.
            while (time < Parameters.CurveBoost.keys[Parameters.CurveBoost.keys.Length - 1].time)
            {
                time += Time.deltaTime * speed;
                transform.localPosition = Vector3.Lerp(currentPosition, position, toUse.Evaluate(time));
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            // Ordinary steps end when normalized time reaches 1.
            while (time < 1f)
            {
                time += Time.deltaTime * speed;
                transform.localPosition = Vector3.Lerp(currentPosition, position, toUse.Evaluate(time));
                yield return new WaitForEndOfFrame();
            }
        }

        // Walk dust is turned off again once the step is done.
        if (Parameters.Particles.WalkParticle != null && emWalk.enabled)
            emWalk.enabled = false;

        // The exact target is set at the end, removing any overshoot or shortfall left by the last
        // frame's curve value.
        transform.localPosition = position;
        _moveToCoroutine = null;
    }

    /// <summary>
    /// Coroutine that enables the teleport particles and simulates them forward from the given time
    /// </summary>
    /// <param name="time">the simulation time to start from</param>
    /// <returns></returns>
    IEnumerator PlayTeleportParticle(float time)
    {

        // Turns emission on, then each frame re-simulates every teleport system from scratch up to
        // the accumulated time. Teleport normally stops it once the arrival phase begins;
        // otherwise it runs until 15 seconds of simulated time.
        for (int i = 0; i < Parameters.Particles.TeleportParticle.Length; i++)
        {
            var teleportEmission = Parameters.Particles.TeleportParticle[i].emission;
            teleportEmission.enabled = true;
        }

        while (time < 15f)
        {
            time += Time.deltaTime;
            for (int i = 0; i < Parameters.Particles.TeleportParticle.Length; i++)
            {
                Parameters.Particles.TeleportParticle[i].Simulate(time, true, true);

            }
            yield return null;
        }
    }
    /// <summary>
    /// Plays the teleport effect backwards. Each frame re-simulates from scratch to a slightly
    /// earlier time until zero, then switches emission off. Started at 2.6, it lasts about 2.6
    /// seconds.
    /// </summary>
    IEnumerator RewindTeleportParticle(float time)
    {
        while (time > 0f)
        {
            time -= Time.deltaTime;
            for (int i = 0; i < Parameters.Particles.TeleportParticle.Length; i++)
            {
                Parameters.Particles.TeleportParticle[i].Simulate(time, true, true);
            }
            yield return null;
        }
        for (int i = 0; i < Parameters.Particles.TeleportParticle.Length; i++)
        {
            var teleportEmission = Parameters.Particles.TeleportParticle[i].emission;
            teleportEmission.enabled = false;
        }
    }
    /// <summary>
    /// Runs only with the Teleport capability. It plays the departure, waits for the animation to
    /// flip the state, moves the agent, rewinds the effect, then chains from the destination unless
    /// that destination is itself a teleporter.
    /// </summary>
    protected virtual IEnumerator Teleport(Vector3 position)
    {
        if ((Int64)(Parameters.CapabilitiesMask & Capabilities.Teleport) > 0)
        {
            print("[Tile] Can teleport !  FLAAHSH");

            // Setting TeleportUp before playing the animation means the animation's end is routed
            // to the TeleportUp case of AnimationEnded.
            _actionState = AgentActionState.TeleportUp;

            _soundEffect.PlayTeleportDeparture();
            _animManager.PlayTeleport();
            // The destination is recorded as the last point so the arrival chain check and later
            // chain checks use it.
            _lastPoint = NavManager.INSTANCE.LevelManager.LevelDictionary[position];

            float time = 0;

            if (Parameters.Particles.TeleportParticle.Length > 0)
            {
                _playTeleportVFX = StartCoroutine(PlayTeleportParticle(time));
            }

            // The coroutine stays here until the end of the departure animation sets TeleportDown
            // in AnimationEnded.
            yield return new WaitUntil(() => { return _actionState == AgentActionState.TeleportDown; });

            // The forward simulation is stopped so it does not fight the rewind that follows.
            if (_playTeleportVFX != null)
            {
                StopCoroutine(_playTeleportVFX);
            }

            // Same 0.17 lift as in MoveTo, so an agent arriving on a pad stands on top of it.
            if (_lastPoint.PointType == GridPoint.PointTypeName.teleporter)
            {
                position = position + new Vector3(0, 0.17f, 0);
            }

            transform.localPosition = position;

            // The rewind always starts from 2.6 seconds of simulated time, whatever the departure
            // actually took.
            time = 2.6f;

            if (Parameters.Particles.TeleportParticle.Length > 0)
            {
                StartCoroutine(RewindTeleportParticle(time));
            }
            // The arrival sound plays 0.4 seconds after the agent reappears.
            yield return new WaitForSeconds(0.4f);

            _soundEffect.PlayTeleportArrival();

            // Landing on a teleporter never chains, and CheckChainAction runs first so it still
            // records the destination in _lastGridPointUse.
            if (CheckChainAction(_lastPoint) && _lastPoint.PointType != GridPoint.PointTypeName.teleporter)
            {
                ChainAction(_lastPoint, true);
            }
        }

        else
        {
            print("[Tile] Can't teleport");
        }

        _teleportCoroutine = null;
    }

    /// <summary>
    /// Instant teleport with no animation. Any pending path is replaced by the single destination
    /// point, the agent moves after the frame ends, and subclasses are told the action finished
    /// with Idle.
    /// </summary>
    protected virtual IEnumerator DebugTeleport(Vector3 position)
    {
        if ((Int64)(Parameters.CapabilitiesMask & Capabilities.Teleport) > 0)
        {
            print("[Tile] Can teleport !  FLAAHSH");

            if (_navigationStack != null && _navigationStack.Count > 0)
            {
                _navigationStack.Clear();
                _navigationStack.Push(NavManager.INSTANCE.GetGridPoint(position));
            }

            yield return new WaitForEndOfFrame();
            transform.localPosition = position;

            _lastGridPointUse = transform.localPosition;

            ActionFinish(AgentActionState.Idle);
        }

        else
        {
            print("[Tile] Can't teleport");
        }
    }

    /// <summary>
    /// Coroutine for the boost action, moves the agent to the furthest point in the given direction,
    /// chains into the next boost if it lands on one, otherwise fades out the boost sound and ends the boost
    /// </summary>
    /// <param name="direction"> the direction of the boost</param>
    /// <returns></returns>
    protected virtual IEnumerator Boost(Vector3 direction)
    {
        // Runs only with the Boost capability. The first boost of a chain plays its start
        // animation and waits for the state to reach Boosting; the slide then goes to the furthest
        // point in the given direction.
        if ((Int64)(Parameters.CapabilitiesMask & Capabilities.Boost) > 0)
        {
            print("[Tile] Can boooost !  WOOOOSHHH");

            ParticleSystem.EmissionModule emBoost = new ParticleSystem.EmissionModule();

            // Boost particles are switched on and stay on through chained boosts, until a slide
            // ends somewhere other than a boost tile.
            if (Parameters.Particles.BoostParticle != null)
            {
                emBoost = Parameters.Particles.BoostParticle.emission;
                if (!emBoost.enabled)
                {
                    emBoost.enabled = true;
                }
            }

            // The agent faces along the boost direction before the start animation plays.
            _animManager.SetLookAtPos(direction + transform.localPosition);
            // A chained boost that starts while the agent is still Boosting skips the start
            // animation and sound, so the slide continues without a pause.
            if (_actionState != AgentActionState.Boosting)
            {

                _actionState = AgentActionState.BoostStart;
                _animManager.PlayBoost();
                _soundEffect.AudioSource.loop = true;
                _soundEffect.PlayBoost();

                // The coroutine stays here until the end of the start animation sets Boosting in
                // AnimationEnded.
                yield return new WaitUntil(() => { return _actionState == AgentActionState.Boosting; });

            }
            //find furthest point in direction
            _lastPoint = NavManager.INSTANCE.GetLastPointInDirection(transform.localPosition, direction);
            // The agent looks one direction step beyond the landing point, which keeps its facing
            // along the slide.
            _animManager.SetLookAtPos(direction + _lastPoint.Position);
            _moveToCoroutine = StartCoroutine(MoveTo(_lastPoint.Position, PathState.boost));
            yield return _moveToCoroutine;

            // Landing on another boost tile hands over to a new Boost coroutine through
            // ChainAction and leaves particles, looping sound and state untouched for the next
            // leg.
            if (_lastPoint.PointType == GridPoint.PointTypeName.boost)
            {
                //if can chain, do chain
                if (CheckChainAction(_lastPoint))
                {
                    ChainAction(_lastPoint, true);
                }
            }
            else
            {
                if (Parameters.Particles.BoostParticle != null)
                {
                    emBoost.enabled = false;
                }

                // The sound fades by 6 volume units per second, so a full volume of 1 reaches zero
                // in about 0.17 seconds before the sound is stopped.
                if (_soundEffect.AudioSource.isPlaying)
                {
                    while (_soundEffect.AudioSource.volume > 0f)
                    {
                        _soundEffect.AudioSource.volume -= Time.deltaTime * 6f;
                        yield return null;
                    }
                    _soundEffect.AudioSource.Stop();
                }

                _soundEffect.AudioSource.loop = false;
                // BoostEnd routes the end animation's completion to the BoostEnd case of
                // AnimationEnded, which chains from the landing point or settles to Idle.
                _actionState = AgentActionState.BoostEnd;
                _animManager.StopBoostLoop();
            }
        }
        else
        {
            print("[Tile] Can't bost !  woshee....");
        }

        _boostCoroutine = null;


    }

    /// <summary>
    /// Coroutine for the jump action, make the agent float from one gridpoint to another  
    /// evaluate animation curve to speed up/slow down the jump
    /// </summary>
    /// <param name="target">the destination position of the jump</param>
    /// <param name="from">the position from wich the jump starts</param>
    /// <returns></returns>
    protected virtual IEnumerator JumpTo(Vector3 target, Vector3 from)
    {

        // Runs only with the Jump capability. It plays the take-off, waits a fixed 0.6 seconds
        // before the jump sound, then waits for the take-off animation to end before flying.
        if (((Int64)Parameters.CapabilitiesMask & (Int64)Capabilities.Jump) > 0)
        {
            _animManager.SetLookAtPos(target);
            _actionState = AgentActionState.JumpStart;
            _animManager.PlayStartJump();
            yield return new WaitForSeconds(0.6f);

            _soundEffect.PlayJump();

            yield return new WaitUntil(() => { return _actionState == AgentActionState.Jumping; });

            float frame = 0;


            // The jump length is the logarithm of the squared distance, with JumpLengthMultiplier
            // as the base. With base 4, a 2-unit jump gives log4(4) = 1 and a 4-unit jump gives
            // log4(16) = 2. This value scales the arc height and divides the frame rate.
            float length = Mathf.Log((target - from).sqrMagnitude, Parameters.JumpLengthMultiplier);

            // With JumpSpeed 3, a jump of length 1 takes about 1 / 3 second and one of length 2
            // about 2 / 3 second.
            while (frame <= 1)
            {
                // Horizontal position follows curveJumpForward, while height is replaced by a
                // straight blend of the start and end heights plus the arc curve times the length.
                transform.localPosition = Vector3.Lerp(from, target, Parameters.curveJumpForward.Evaluate(frame));
                float heigth = Mathf.Lerp(from.y, target.y, frame) + Parameters.curveJumpHeigth.Evaluate(frame) * length;
                transform.localPosition = new Vector3(transform.localPosition.x, heigth, transform.localPosition.z);
                float dist = Vector3.Distance(transform.localPosition, target);
                frame += Time.deltaTime * Parameters.JumpSpeed / length;

                yield return new WaitForEndOfFrame();
            }

            // JumpEnd is set only if the flight animation has not already sent the agent to Idle,
            // so the landing animation plays at most once.
            if (_actionState == AgentActionState.Jumping)
            {
                _actionState = AgentActionState.JumpEnd;
                _animManager.StopJumpLoop();
            }
            // The exact target is set at the end, removing the last frame's curve error.
            transform.localPosition = target;

            // The landing point is recorded for the JumpEnd case of AnimationEnded, which checks
            // it for a chained action.
            _lastPoint = NavManager.INSTANCE.LevelManager.LevelDictionary[target];

            // This branch only logs. The return jump to the take-off point is actually refused by
            // the _lastGridPointUse comparison in CheckChainAction.
            if (NavManager.INSTANCE.LevelManager.LevelDictionary[target].PointType == GridPoint.PointTypeName.jump && (NavManager.INSTANCE.LevelManager.LevelDictionary[target] as GridMovement).LinkedGridPoint == from)
            {
                Debug.Log("Preventing death loop");
            }
        }
        _jumpCoroutine = null;
    }

    /// <summary>
    /// For each component in an actionableBehavior id, get all actionableBehavior with this id in the level actionBehavior dictionnary
    /// and execute it's action with the given id.Check coroutines for jump and teleporters
    /// </summary>
    /// <param name="id">id given to the actionnablebehavior component</param>
    public void SteppedOnTriggerPoint(ActionableBehavior.ID id)
    {

        // Runs only with the Trigger capability. Each id yielded by Helper.SplitIDs from the mask
        // is handled on its own, so one trigger tile can drive several actionables.
        if ((Int64)(Parameters.CapabilitiesMask & Capabilities.Trigger) > 0)
        {

            foreach (long l in Helper.SplitIDs(id))
            {

                // The end-level id first tries a registered actionable. Only when none exists does
                // the level end: through EndCinematique when the level name contains the given
                // text and an instance exists, otherwise through GameController.EndLevel.
                if (l == (int)ActionableBehavior.ID.ID_EndLevel)
                {
                    print("[Actionable] This is the end");
                    bool found = TriggerActionable(ActionableBehavior.ID.ID_EndLevel);

                    if (found == false)
                    {
                        if (GameController.INSTANCE.CurrentLevel.Contains("Tisti_06"))
                        {
                            if (EndCinematique.INSTANCE != null)
                            {
                                EndCinematique.INSTANCE.Init();
                            }
                        }
                        else
                        {

                            GameController.INSTANCE.EndLevel();
                        }
                    }



                }
                else
                {
                    // Any other id goes through the normal lookup, without forcing.
                    print("[Actionable] -------------------------- Trigger point ! ID : " + (ActionableBehavior.ID)l);

                    TriggerActionable((ActionableBehavior.ID)l);

                }

            }
        }
    }

    /// <summary>
    /// Try to trigger an actionable given an id. including the case of player starting on a actionable and clicking a second actionnable
    /// </summary>
    /// <param name="id"> id mask of the actionable to trigger</param>
    /// <returns></returns>
    public bool TriggerActionable(ActionableBehavior.ID id, bool force = false)
    {
        // Looks up the actionables registered under exactly this id and stores them in the shared
        // list that TriggerActionableWithID filters. Returns true whenever the id is registered,
        // and false after enabling a help step when it is not.
        if (NavManager.INSTANCE.LevelManager.ActionableBehaviorDictionary.ContainsKey(id))
        {
            _actionables = NavManager.INSTANCE.LevelManager.ActionableBehaviorDictionary[id];

            // Ids numerically below ID_Info00 that do not include the end-level id go through the
            // lever path, which can cascade to doors, platforms and light casters. All other ids
            // go through tutorial handling.
            if ((int)id < (int)ActionableBehavior.ID.ID_Info00 && !Helper.SplitIDs(id).Contains((long)ActionableBehavior.ID.ID_EndLevel))
            {
                TriggerActionableWithID(ActionableBehavior.ActionableType.Lever, id, force);
            }
            else
            {
                TriggerActionableWithID(ActionableBehavior.ActionableType.Tuto, id, force);
                return true;
            }

        }
        else
        {
            // An unregistered id still switches its help step on through GameController.
            print("There is no actionable with this ID in the dico : " + id);
            print("Enabling help step");
            GameController.INSTANCE.RefreshHelpSteps(id, true);
            return false;
        }

        print("[Actionable] -------------------- End of Action");

        return true;
    }

    /// <summary>
    /// Dispatches on actionable type and reads _actionables, which TriggerActionable must have set.
    /// The Lever case calls back into this method for the Door, Platform and LightCaster cases.
    /// Those nested calls still filter the list loaded for the original id, narrowed by each
    /// sub-id.
    /// </summary>
    private void TriggerActionableWithID(ActionableBehavior.ActionableType type, ActionableBehavior.ID id, bool force = false)
    {
        List<Vector3> children;
        List<Vector3> otherChildren;
        bool state;
        List<ActionableBehavior> ActionableList = new List<ActionableBehavior>();
        switch (type)
        {
            case ActionableBehavior.ActionableType.Platform:

                // Platform listeners are notified only for the object tagged Player.
                if (OnPlatform != null && tag == "Player")
                {
                    OnPlatform(id);
                }

                // Only the default-state member of each platform pair, and only one not already in
                // transition, is selected. Its LinkedActionable is then driven from the same
                // iteration, so each pair toggles once.
                ActionableList = _actionables.Where(obj => obj.Type == type && ((int)obj.IdMask & (int)id) > 0 && obj.DefaultState == true && obj.InTransition == false).ToList<ActionableBehavior>();

                foreach (ActionableBehavior ab in ActionableList)
                {

                    children = ab.ChildGridpoints;
                    otherChildren = ab.LinkedActionable.ChildGridpoints;

                    // When the agent stands on either platform of the pair, it turns toward the
                    // platform matching the pair's State and passes its own transform to
                    // TryToActivate. A pair the agent is not on is activated with null.
                    if (children.Contains(this.transform.localPosition))
                    {

                        print("Default platform contains player");

                        Vector3 lookAtTarget = Vector3.zero;
                        if (ab.State == true)
                        {
                            lookAtTarget = ab.LinkedActionable.Position + ab.transform.parent.localPosition;
                        }
                        else
                        {
                            lookAtTarget = ab.Position + ab.transform.parent.localPosition;
                        }
                        _animManager.SetLookAtPos(lookAtTarget);

                        state = ab.TryToActivate(this.transform);
                    }
                    else if (otherChildren.Contains(this.transform.localPosition))
                    {

                        print("non default platform contains player");
                        Vector3 lookAtTarget = Vector3.zero;
                        if (ab.State == true)
                        {
                            lookAtTarget = ab.LinkedActionable.Position + ab.transform.parent.localPosition;
                        }
                        else
                        {
                            lookAtTarget = ab.Position + ab.transform.parent.localPosition;
                        }
                        _animManager.SetLookAtPos(lookAtTarget);
                        state = ab.TryToActivate(this.transform);
                    }
                    else
                    {
                        print("no platform doesnt contains player");
                        state = ab.TryToActivate(null);
                    }

                    // Each child grid point is enabled or disabled from the activation result,
                    // which is how the navigation graph follows the platform.
                    foreach (Vector3 v3 in children)
                    {
                        NavManager.INSTANCE.LevelManager.LevelDictionary[v3].Enabled = state;
                    }

                    // The linked platform is always activated with null. Its result sets its own
                    // children and decides whether the help step is refreshed.
                    state = ab.LinkedActionable.TryToActivate(null);

                    foreach (Vector3 v3 in otherChildren)
                    {
                        NavManager.INSTANCE.LevelManager.LevelDictionary[v3].Enabled = state;
                    }

                    if (state == true)
                    {
                        GameController.INSTANCE.RefreshHelpSteps(id, state);
                    }

                }
                break;

            case ActionableBehavior.ActionableType.Door:
                // Doors whose mask overlaps the id are selected. A door name seen before is
                // skipped, so entries sharing a GameObject name toggle only once. Example: two
                // entries both named Door1 toggle one time.
                ActionableList = _actionables.Where(obj => obj.Type == type && ((int)obj.IdMask & (int)id) > 0).ToList<ActionableBehavior>();
                List<string> listName = new List<string>();

                foreach (ActionableBehavior ab in ActionableList)
                {

                    if (!listName.Contains(ab.name))
                    {
                        listName.Add(ab.name);
                        bool stateActionnable = ab.TryToActivate(null);

                        children = ab.ChildGridpoints;

                        print("hello : " + children.Count + "   " + ab.name);
                        foreach (Vector3 v3 in children)
                        {
                            NavManager.INSTANCE.LevelManager.LevelDictionary[v3].Enabled = stateActionnable;
                        }
                    }

                    // The target indicator appears only when exactly one door matched this id.
                    if (ActionableList.Count == 1)
                    {
                        if (ab.GetComponent<TargetIndicator>())
                        {
                            ab.GetComponent<TargetIndicator>().ShownIndicator(true);
                        }
                    }


                }
                break;

            case ActionableBehavior.ActionableType.Lever:
                // Every lever in the list is considered, whatever its mask.
                ActionableList = _actionables.Where(obj => obj.Type == type).ToList<ActionableBehavior>();
                if (ActionableList.Count > 0)
                {

                    foreach (ActionableBehavior ab in ActionableList)
                    {
                        // A lever switches only when it sits on the agent's cell or when forced.
                        // TryToSwitchLever returns 1 for on, -1 for off and 0 for no change.
                        if (this.transform.localPosition == ab.Position || force)
                        {
                            print("found a corresponding : " + ab.leverType + "  state :" + ab.State);

                            int toTrigger = ab.TryToSwitchLever();

                            print("[Actionable] " + toTrigger);

                            // Lever is set before the animation so the animation's end reaches the
                            // Lever case of AnimationEnded. A result of 0 puts the state straight
                            // back to Idle and cascades nothing.
                            _actionState = AgentActionState.Lever;
                            if (toTrigger == 1)
                            {
                                _animManager.PlayLever(true, ab.transform.localPosition);
                                if (GameController.INSTANCE != null)
                                {
                                    GameController.INSTANCE.RefreshHelpSteps(id, true);
                                }
                            }
                            else if (toTrigger == -1)
                            {
                                _animManager.PlayLever(false, ab.transform.localPosition);
                                if (GameController.INSTANCE != null)
                                {
                                    GameController.INSTANCE.RefreshHelpSteps(id, false);
                                }
                            }
                            else
                            {
                                _actionState = AgentActionState.Idle;
                            }
                            if (toTrigger != 0)
                            {
                                // A switched lever toggles the doors and platforms for every id in
                                // its own mask.
                                foreach (long l in Helper.SplitIDs(ab.IdMask))
                                {
                                    TriggerActionableWithID(ActionableBehavior.ActionableType.Door, (ActionableBehavior.ID)l, force);
                                    TriggerActionableWithID(ActionableBehavior.ActionableType.Platform, (ActionableBehavior.ID)l, force);
                                }

                            }
                        }
                        else
                        {
                            // For each lever not under the agent, the platform handling for this
                            // id runs once more.
                            TriggerActionableWithID(ActionableBehavior.ActionableType.Platform, id, force);
                        }
                    }
                }
                else
                {
                    // When no lever is registered under the id, light casters and then platforms
                    // handle it.
                    TriggerActionableWithID(ActionableBehavior.ActionableType.LightCaster, id, force);
                    TriggerActionableWithID(ActionableBehavior.ActionableType.Platform, id, force);
                }
                break;

            case ActionableBehavior.ActionableType.Tuto:
                // Tutorial entries whose mask overlaps the id are activated. Unity objects that
                // were destroyed compare equal to null and are skipped.
                ActionableList = _actionables.Where(obj => obj.Type == type && ((int)obj.IdMask & (int)id) > 0).ToList<ActionableBehavior>();

                foreach (ActionableBehavior ab in ActionableList)
                {
                    if (ab == null)
                    {
                        continue;
                    }

                    bool triggered = ab.TryToActivate(null);

                    if (triggered)
                    {
                        // A tutorial that activates sets GameController's Playing flag to false.
                        GameController.INSTANCE.Playing = false;
                    }

                    // The agent is returned to Idle unless a lever animation is in progress, so a
                    // lever's own end still arrives through AnimationEnded.
                    if (_actionState != AgentActionState.Lever)
                    {
                        _actionState = AgentActionState.Idle;
                    }


                }
                break;

            // Bridge entries trigger nothing here.
            case ActionableBehavior.ActionableType.Bridge:
               

                break;

            case ActionableBehavior.ActionableType.LightCaster:
                // Only casters that are not receivers are considered, and each activates only when
                // it is on the agent's cell or when forced.
                ActionableList = _actionables.Where(obj => obj.Type == type && obj.casterType != ActionableBehavior.CasterType.Receiver).ToList<ActionableBehavior>();
                foreach (ActionableBehavior ab in ActionableList)
                {
                    if (this.transform.localPosition == ab.Position || force)
                    {

                        state = ab.TryToActivate(null);
                        print("[Actionable] " + state);

                    }


                }
                break;

            default:
                break;

        }


        // Logs the size of the list built in this call; the default and Bridge cases report zero.
        print("[Actionable] " + type + " count : " + ActionableList.Count);

    }
    /// <summary>
    /// Trigger action depending on the given gridpoint, or the nextposition if any
    /// </summary>
    /// <param name="gp"> the gridpoint with no following action</param>
    protected void ChainAction(GridPoint gp, bool ExecuteImmediately = true)
    {

        // Starts the action for a point that CheckChainAction approved. Walkable and stairs points
        // do nothing. Every caller in this class passes true for ExecuteImmediately.
        switch (gp.PointType)
        {
            case GridPoint.PointTypeName.walkable:

                break;
            case GridPoint.PointTypeName.stairs:

                break;
            case GridPoint.PointTypeName.trigger:

                // A trigger point is treated as a GridTrigger and its whole id mask is passed on.
                SteppedOnTriggerPoint((gp as GridTrigger).IdMask);
                break;
            case GridPoint.PointTypeName.teleporter:
                if (ExecuteImmediately)
                {
                    if (_teleportCoroutine != null)
                    {
                        StopCoroutine(_teleportCoroutine);
                        _teleportCoroutine = null;
                    }
                    // A still-running teleport is stopped and replaced, targeting the pad's linked
                    // point.
                    _teleportCoroutine = StartCoroutine(Teleport((gp as GridMovement).LinkedGridPoint));
                }
                break;
            case GridPoint.PointTypeName.jump:
                if (ExecuteImmediately)
                {
                    if (_jumpCoroutine != null)
                    {
                        StopCoroutine(_jumpCoroutine);
                        _jumpCoroutine = null;
                    }
                    // The jump goes from this pad's position to its linked point, which JumpTo
                    // also compares against when logging a return jump.
                    _jumpCoroutine = StartCoroutine(JumpTo((gp as GridMovement).LinkedGridPoint, gp.Position));
                }
                break;
            case GridPoint.PointTypeName.boost:
                if (ExecuteImmediately)
                {
                    if (_boostCoroutine != null)
                    {
                        StopCoroutine(_boostCoroutine);
                        _boostCoroutine = null;
                    }
                    // The boost direction is the linked point minus the current position; Boost
                    // then searches for the furthest point along it. Example: agent at (1, 0, 1)
                    // with link (3, 0, 1) gives direction (2, 0, 0).
                    _boostCoroutine = StartCoroutine(Boost((gp as GridMovement).LinkedGridPoint - transform.localPosition));
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Check if the closest adjacent point can be chain (teleporter, jump, boost)
    /// return false if there is something blocking and the action is impossible
    /// </summary>
    /// <param name="gp">the gridpoint to check for chain actions</param>
    /// <returns> True if player can do the action of the gridpoint</returns>
    protected bool CheckChainAction(GridPoint gp)
    {
        // Decides whether a reached point starts a follow-up action, and records most accepted or
        // walked points in _lastGridPointUse as it goes. With CanChain off nothing chains.
        if (!Parameters.CanChain)
            return false;

        switch (gp.PointType)
        {
            // An enabled walkable or stairs point is recorded and never chains. A disabled one
            // falls through to false and is not recorded.
            case GridPoint.PointTypeName.walkable:

                if ((gp as GridWalkable).Enabled)
                {
                    _lastGridPointUse = gp.Position;
                    return false;
                }
                break;
            case GridPoint.PointTypeName.stairs:

                if ((gp as GridWalkable).Enabled)
                {
                    _lastGridPointUse = gp.Position;
                    return false;
                }
                break;

            // A trigger point is always recorded. With the Trigger capability, each registered id
            // is tested for a tutorial (first entry non-null), lever, door or light caster. The
            // flag is overwritten per id, so the last registered id decides the result.
            case GridPoint.PointTypeName.trigger:
                _lastGridPointUse = gp.Position;

                if ((Int64)(Parameters.CapabilitiesMask & Capabilities.Trigger) > 0)
                {
                    bool state = false;
                    List<ActionableBehavior> actionableList = new List<ActionableBehavior>();
                    List<ActionableBehavior> tutoList = new List<ActionableBehavior>();
                    List<ActionableBehavior> leverList = new List<ActionableBehavior>();
                    List<ActionableBehavior> doorList = new List<ActionableBehavior>();
                    List<ActionableBehavior> lightCasterList = new List<ActionableBehavior>();
                    foreach (long id in Helper.SplitIDs((gp as GridTrigger).IdMask))
                    {
                        if (NavManager.INSTANCE.LevelManager.ActionableBehaviorDictionary.ContainsKey((ActionableBehavior.ID)id))
                        {
                            actionableList = NavManager.INSTANCE.LevelManager.ActionableBehaviorDictionary[(ActionableBehavior.ID)id];

                            tutoList = actionableList.Where(obj => obj.Type == ActionableBehavior.ActionableType.Tuto && ((int)obj.IdMask & (int)id) > 0).ToList<ActionableBehavior>();
                            // Levers are matched without a mask test, as in
                            // TriggerActionableWithID.
                            leverList = actionableList.Where(obj => obj.Type == ActionableBehavior.ActionableType.Lever).ToList<ActionableBehavior>();
                            doorList = actionableList.Where(obj => obj.Type == ActionableBehavior.ActionableType.Door && ((int)obj.IdMask & (int)id) > 0).ToList<ActionableBehavior>();
                            lightCasterList = actionableList.Where(obj => obj.Type == ActionableBehavior.ActionableType.LightCaster && ((int)obj.IdMask & (int)id) > 0).ToList<ActionableBehavior>();

                            if (tutoList.Count > 0 && tutoList[0] != null)
                            {
                                state = true;
                            }
                            else if (leverList.Count > 0)
                            {
                                state = true;
                            }
                            else if (doorList.Count > 0)
                            {
                                state = true;
                            }
                            else if (lightCasterList.Count > 0)
                            {
                                state = true;
                            }
                            else
                            {
                                state = false;
                            }
                        }
                        else
                        {
                            // An unregistered id ends the check at once. When GameController
                            // reports no help for it, the agent is forced to Idle and the trigger
                            // chains, so SteppedOnTriggerPoint will reach the help step; otherwise
                            // nothing chains.
                            if (!GameController.INSTANCE.CheckHelp((ActionableBehavior.ID)id))
                            {
                                ActionState = AgentActionState.Idle;
                                return true;
                            }
                            else
                            {
                                return false;
                            }

                        }

                    }
                    return state;
                }
                else
                {
                    return false;
                }

            // A teleporter is refused when its link is the point used last, which stops the agent
            // from being sent straight back through a pad it just arrived from.
            case GridPoint.PointTypeName.teleporter:

                if ((Int64)(Parameters.CapabilitiesMask & Capabilities.Teleport) > 0)
                {
                    if (((gp as GridMovement).LinkedGridPoint) == _lastGridPointUse)
                    {
                        return false;
                    }
                    _lastGridPointUse = gp.Position;
                    return true;
                }
                else
                {
                    return false;
                }

            // Jump pads use the same back-link refusal as teleporters.
            case GridPoint.PointTypeName.jump:
                if ((Int64)(Parameters.CapabilitiesMask & Capabilities.Jump) > 0)
                {
                    if (((gp as GridMovement).LinkedGridPoint) == _lastGridPointUse)
                    {
                        return false;
                    }
                    _lastGridPointUse = gp.Position;
                    return true;
                }
                else
                {
                    return false;
                }

            // Boost tiles have no back-link check, so successive boost tiles always chain while
            // the capability is set.
            case GridPoint.PointTypeName.boost:

                if ((Int64)(Parameters.CapabilitiesMask & Capabilities.Boost) > 0)
                {
                    _lastGridPointUse = gp.Position;
                    return true;
                }
                else
                {
                    return false;
                }

            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Coroutine to reset the behavior state after a delay
    /// </summary>
    /// <returns></returns>
    IEnumerator GoToIdleCoroutine()
    {
        // Sets Idle after two seconds whatever the current state is, unless AnimationStarted
        // cancels it first.
        yield return new WaitForSeconds(2f);

        _actionState = AgentActionState.Idle;

        // Clearing the handle lets AnimationEnded and AnimationStarted tell that no fallback is
        // pending.
        _goToIdleStateCoroutine = null;
    }

    /// <summary>
    /// Deprecated Method, trigger the action. Everything is done within AnimationEnded function and Trigger function
    /// </summary>
    /// <param name="id"></param>
    protected virtual void DoAction(ActionableBehavior.ID id)
    {
        throw new Exception("Deprecated");

    }


    /// <summary>
    /// Hook for subclasses, called after the state is already Idle. AnimationEnded passes MoveEnd,
    /// TeleportDown, Lever, BoostEnd or JumpEnd, and DebugTeleport passes Idle. The base version
    /// does nothing.
    /// </summary>
    protected virtual void ActionFinish(AgentActionState state)
    {
    }

    /// <summary>
    /// Used by the animation events to trigger a Coroutine
    /// </summary>
    public void EndOfAction()
    {
            throw new Exception("Deprecated");
    }

    /// <summary>
    /// Every concrete agent must implement how a navigation path is started.
    /// </summary>
    protected abstract void StartMove(Stack<GridPoint> navigationPath);

    /// <summary>
    /// Every concrete agent must implement how a move is finished.
    /// </summary>
    protected abstract void FinishMove();

    protected IEnumerator WaitDuringAction()
    {
        throw new Exception("Deprecated");
        yield break;
    }

}
