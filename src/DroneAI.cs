/*
 * Drives a companion drone's reactions to player events and passes them to the sibling DroneAgent.
 * While enabled it listens for the player starting to move, finishing an action and doing an
 * action, and turns each event into a call chosen by MoveStyle. In Spawn style the drone lifts off
 * when the player moves and comes down beside the player after an action. In FollowPlayer style it
 * follows the player's path and then retargets a walkable tile next to the player. Each of these
 * events resets an idle timer that Update advances, and an idle sound plays once the timer reaches
 * TimeBeforeIdleSound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(DroneAgent))]
[RequireComponent(typeof(DroneAnimationController))]
[RequireComponent(typeof(AudioSource))]
public class DroneAI : MonoBehaviour
{
    public enum DroneBehaviours { Follow, Stay, ShowPath }

    /// <summary>
    /// Start sends this position only when MoveStyle is Free, and a value of Vector3.zero means no
    /// starting move. The value is snapped with Helper.RoundToHalf before it is sent.
    /// </summary>
    public Vector3 PosGoOnStart;
    /// <summary>
    /// Stays null until the GetPlayer coroutine finishes, so code that reads it must handle null,
    /// as GoToPlayerAfterAction does.
    /// </summary>
    [HideInInspector]
    public Transform Player;

    public enum DroneMoveStyle { Spawn, FollowPlayer, Free }
    public DroneMoveStyle MoveStyle;
    public DroneBehaviours Behaviours
    {
        get
        {
            return _behaviours;
        }

        set
        {
            _behaviours = value;
        }
    }
    private DroneBehaviours _behaviours;

    private DroneAgent _droneAgent;

    /// <summary>
    /// Counted in seconds with no player event. With the default of 45, forty-five quiet seconds
    /// trigger PlayIdle and the count starts again.
    /// </summary>
    public float TimeBeforeIdleSound = 45f;
    private float _idleTime = 0f;

    private DroneSoundEffect _droneSound;

    /// <summary>
    /// Holds the pending delayed reaction, so a new player action replaces it instead of stacking a
    /// second sound.
    /// </summary>
    private Coroutine _reactionCoroutine = null;

    private void Start()
    {
        // GetPlayer waits across frames, so Player is still null when Start returns.
        StartCoroutine(GetPlayer());

        _droneAgent = GetComponent<DroneAgent>();
        _droneSound = GetComponent<DroneSoundEffect>();

        if (MoveStyle == DroneMoveStyle.Free && PosGoOnStart != Vector3.zero)
        {
            _droneAgent.TryMoveTo(Helper.RoundToHalf(PosGoOnStart));
        }
    }

    private void OnEnable()
    {
        // Each subscription here is removed in OnDisable, so a disabled drone does not react to
        // these static events.
        PlayerAgent.OnPlayerStartMoving += MoveToPlayer;
        PlayerAgent.OnActionDone += GoToPlayerAfterAction;
        GameController.OnPlayerDoAction += PlayerActionReaction;
    }

    private void OnDisable()
    {
        PlayerAgent.OnPlayerStartMoving -= MoveToPlayer;
        PlayerAgent.OnActionDone -= GoToPlayerAfterAction;
        GameController.OnPlayerDoAction -= PlayerActionReaction;
    }

    private void Update()
    {
        BehavioursManager();

        // The check runs before the increment and resets to 0 instead of carrying the overshoot,
        // so the next idle sound comes a full period later.
        if(_idleTime >= TimeBeforeIdleSound)
        {
            _droneSound.PlayIdle();
            _idleTime = 0f;
        }

        else
        {
            _idleTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// When samePlace is true nothing moves and only the idle timer resets. Free style ignores
    /// player movement.
    /// </summary>
    public void MoveToPlayer(Stack<GridPoint> navigationPath, bool samePlace)
    {
        if (!samePlace)
        {
            switch (MoveStyle)
            {
                case DroneMoveStyle.Spawn:
                    _droneAgent.GoUp();
                    break;

                case DroneMoveStyle.FollowPlayer:
                    _droneAgent.FollowPlayer(navigationPath);
                    break;

                default:
                    break;
            }
        }

        _idleTime = 0f;
    }

    private void GoToPlayerAfterAction(Vector3 playerLocalPos, bool samePlace, Agent.AgentActionState state)
    {
        if (state == Agent.AgentActionState.TeleportDown)
        {
            // For a downward teleport the target is lowered by 0.17 on Y before Spawn style passes
            // it to GoDown. FollowPlayer style replaces the value with Player's position anyway.
            playerLocalPos -= new Vector3(0f, 0.17f, 0f);
        }

        if (!samePlace)
        {
            switch (MoveStyle)
            {
                case DroneMoveStyle.Spawn:
                    _droneAgent.GoDown(playerLocalPos);
                    break;

                case DroneMoveStyle.FollowPlayer:
                    // Stops the current path and any lift or descent coroutine before the new
                    // move, so the old motion cannot keep moving the drone.
                    _droneAgent.CancelMove(true);
                    if (Player != null)
                    {
                        // Reads Player's current position instead of the value passed to this
                        // method, then sends the drone to a walkable neighbour of that tile.
                        playerLocalPos = Helper.RoundToHalf(Player.localPosition);
                        _droneAgent.TryMoveTo(NavManager.INSTANCE.GetWalkableNeighbour(
                            Helper.RoundToHalf(playerLocalPos), true));
                    }
                    
                    break;

                case DroneMoveStyle.Free:
                    break;

                default:
                    break;
            }
        }

        _idleTime = 0f;
    }

    private void BehavioursManager()
    {
        switch (_behaviours)
        {
            case DroneBehaviours.Follow:
                break;
            case DroneBehaviours.Stay:
                break;
            case DroneBehaviours.ShowPath:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Restarts the delay on every action. For example, two actions one second apart play only the
    /// second reaction, three seconds after it.
    /// </summary>
    private void PlayerActionReaction(bool rightAction)
    {
        if (_reactionCoroutine != null)
        {
            StopCoroutine(_reactionCoroutine);
            _reactionCoroutine = null;
        }

        _reactionCoroutine = StartCoroutine(DoReaction(rightAction));
    }

    private IEnumerator DoReaction(bool rightAction)
    {
        yield return new WaitForSeconds(3f);

        if (rightAction)
        {
            _droneSound.PlayPositive();
        }

        else
        {
            _droneSound.PlayNegative();
        }

        yield break;
    }

    private IEnumerator GetPlayer()
    {
        // The first wait makes sure INSTANCE exists before the second lambda dereferences it.
        yield return new WaitUntil(() => GameController.INSTANCE != null);
        yield return new WaitUntil(() => GameController.INSTANCE.Player != null);

        Player = GameController.INSTANCE.Player.transform;
    }
}
