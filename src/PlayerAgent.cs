/*
 * Player-controlled grid agent built on Agent. It registers as the static INSTANCE, reacts to
 * trigger contacts (collectibles, orb pickups, checkpoints and otherwise camera focus), and dies
 * when EnemyAI reports a catch. It wraps the base FollowPath so static start, stop and action-done
 * events fire around each move. The wrapper decides whether the path leaves the current position,
 * builds an adjusted path for listeners, runs the base coroutine and then calls FinishMove.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class PlayerAgent : Agent
{
    /// <summary>
    /// The first PlayerAgent to start becomes INSTANCE; later ones only print a message.
    /// </summary>
    public static PlayerAgent INSTANCE = null;

    public delegate void Action(Stack<GridPoint> navigationStack, bool samePlace);
    /// <summary>
    /// The events are static, so listeners can subscribe without holding a reference to the player.
    /// </summary>
    public static event Action OnPlayerStartMoving;

    public delegate void ActionStop(bool samePlace);
    public static event ActionStop OnPlayerStopMoving;

    public delegate void ActionDone(Vector3 agentPos, bool samePlace, AgentActionState state);
    public static event ActionDone OnActionDone;


    private Coroutine _followPath = null;
    private PlayerAnimationController _playerAnimationController;
    private PlayerSoundEffect _playerSoundEffect;
    private void Start()
    {
        _playerAnimationController = GetComponent<PlayerAnimationController>();
        // Local position is passed through Helper.RoundToHalf before anything else reads it.
        transform.localPosition = Helper.RoundToHalf(transform.localPosition);
        _playerSoundEffect = GetComponent<PlayerSoundEffect>();

        if (INSTANCE == null) INSTANCE = this;
        else print("Player instance issues");

        // Setup position of "focus" object on player
        transform.Find("AimTarget").transform.localPosition = new Vector3(0, 0, 0.5f);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Check for tag
        if (other.tag == "Collectible") // Artifact collectible
        {
            print("Got collectible !");
            // Get collectible artifact info
            _playerSoundEffect.PlayCollectiblePick();
            // Objects tagged Collectible must carry a Collectible component.
            other.GetComponent<Collectible>().GetCollectible();
        }
        else if (other.tag == "Pickup") // Orb pickup
        {
            StartCoroutine(CollectPickUp(other.gameObject));
        }
        else if (other.tag == "Checkpoint") // Respawn point
        {
            GameController.INSTANCE.SaveCheckpoint(other.transform.localPosition);
            Destroy(other.gameObject);
        }
        else if (GameController.INSTANCE != null) // Cinemachine focus event (debatable)
        {
            GameController.INSTANCE.SetCameraFocus(other.transform.localPosition, other.transform.localEulerAngles, other.transform);
        }
    }
    /// <summary>
    /// Flies an orb to the player and then toward the score corner of the screen, before crediting
    /// the menu and destroying the orb.
    /// </summary>
    IEnumerator CollectPickUp(GameObject pickup)
    {
        Transform pickupTransform = pickup.transform;
        // The collider is disabled first so the orb cannot trigger again while it animates.
        pickup.GetComponent<Collider>().enabled = false;
        // Collect animation
        float lerp = 0.0001f;
        // Orbits the player at 4 degrees per frame, closing on the point one unit above the
        // player, until it is within 0.1 of that point.
        while ((pickupTransform.position - transform.position - Vector3.up).magnitude > 0.1f)
        {
            pickupTransform.RotateAround(transform.position, Vector3.up, 4f);
            pickupTransform.position = Vector3.Lerp(pickupTransform.position, transform.position + Vector3.up, lerp);
            // The lerp factor grows by 0.001 per frame from 0.0001 and reaches its cap of 0.1
            // after about 100 frames, so the pull starts gently and speeds up.
            lerp = Mathf.MoveTowards(lerp, 0.1f, 0.001f);
            yield return null;
        }

        pickup.GetComponent<AudioSource>().Play();

        // Pickup animation
        lerp = 0.0001f;
        float time = 0.0f;
        // The screen start point is captured once. The world target is recomputed each frame from
        // the screen lerp, so it follows camera movement.
        Vector3 posPickup = Camera.main.WorldToScreenPoint(pickupTransform.position);
        // Screen target is 100 px from the left, 20 px below the top, at depth 10.
        Vector3 posScore = new Vector3(100f, Screen.height - 20, 10);
        while (time < 1.0f)
        {
            Vector3 posTarget = Camera.main.ScreenToWorldPoint(Vector3.Lerp(posPickup, posScore, time));
            // time reaches 1 after about one second of frames.
            time = Mathf.MoveTowards(time, 1.0f, Time.deltaTime);
            pickupTransform.position = Vector3.Lerp(pickupTransform.position, posTarget, 0.1f);
            yield return null;
        }
        MenuController.INSTANCE.CollectPickup();

        Destroy(pickup);
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribed in OnEnable and removed in OnDisable, so a disabled player does not react to
        // catches.
        EnemyAI.OnEnemyCatchPlayer += PlayDeath;

    }
    protected override void OnDisable()
    {
        base.OnDisable();
        EnemyAI.OnEnemyCatchPlayer -= PlayDeath;
    }

    public override void CancelMove(bool snapAgent)
    {
        base.CancelMove(snapAgent);
        if (_followPath != null)
        {
            StopCoroutine(_followPath);
            _followPath = null;
        }
    }
    public void TeleportDebug(Vector3 tpPos)
    {
        StartCoroutine(DebugTeleport(tpPos));
    }

    #region TEMP EVENT
    private void PlayDeath(Vector3 posLookAt)
    {
        // Movement is cancelled with snapping before the state becomes Dead. The player then faces
        // the catcher, plays the death animation and shows the checkpoint canvas.
        CancelMove(true);
        ActionState = AgentActionState.Dead;
        _animManager.SetLookAtPos(posLookAt);
        _playerAnimationController.PlayDeath();
        // Appel menu canvas ici
        MenuController.INSTANCE.ShowCheckpointCanvas();
    }
    #endregion

    #region Move event override
    protected override void StartMove(Stack<GridPoint> navigationPath)
    {
        if (OnPlayerStartMoving != null)
            OnPlayerStartMoving.Invoke(navigationPath, _samePosition);
    }

    protected override void FinishMove()
    {
        // The stop event only fires when the move actually left the starting position.
        if (!_samePosition)
            if (OnPlayerStopMoving != null)
                OnPlayerStopMoving.Invoke(_samePosition);
    }
    #endregion

    #region My tests
    protected override IEnumerator FollowPath(bool instant = false)
    {
        // On a Stack, First() is the top element (next to pop). If it equals the current position,
        // the move counts as in place and no start event fires.
        if (_navigationStack.First().Position != transform.localPosition)
        {
            _samePosition = false;
            // navStack keeps the original order but drops the bottom-most point, then gets the
            // current position pushed on top. E.g. top-to-bottom A,B,C becomes reversed C,B,A; C
            // is skipped, B then A are pushed, and P goes on top, giving P,A,B.
            Stack<GridPoint> navStack = new Stack<GridPoint>();
            bool first = true;
            foreach (var gridPoint in _navigationStack.Reverse())
            {
                if (!first)
                    navStack.Push(gridPoint);
                else
                    first = false;
            }
            // GridWalkable is a ScriptableObject, so it is created through CreateInstance rather
            // than new.
            GridWalkable directPoint = ScriptableObject.CreateInstance<GridWalkable>();
            directPoint.Position = transform.localPosition;
            directPoint.Enabled = true;
            navStack.Push(directPoint);

            StartMove(navStack);
        }
        else
        {
            print("same position");
            _samePosition = true;
        }

        // Any previous inner run is stopped so only one base FollowPath drives the agent.
        if (_followPath != null)
        {
            StopCoroutine(_followPath);
            _followPath = null;
        }
        // The inner coroutine is stored so CancelMove can stop it; yielding on it makes FinishMove
        // run after it completes.
        yield return _followPath = StartCoroutine(base.FollowPath(instant));
        FinishMove();
    }

    protected override void DoAction(ActionableBehavior.ID id)
    {
        base.DoAction(id);
    }
    /// <summary>
    /// Forwards the final local position, the same-place flag and the finished action state to
    /// listeners.
    /// </summary>
    protected override void ActionFinish(AgentActionState state)
    {
        if (OnActionDone != null)
            OnActionDone.Invoke(transform.localPosition, _samePosition, state);
    }
    #endregion
}
