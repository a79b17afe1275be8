/*
 * Enemy grid agent built on Agent. It forwards animation and sound requests to sibling components,
 * switches between patrol and normal speed, and wraps the base path coroutine with per-instance
 * start and stop events. The look-at helpers check the animation controller for null, since it is
 * only fetched in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(EnemyAnimationController))]
[RequireComponent(typeof(EnemyAI))]
public class EnemyAgent : Agent
{
    public delegate void Action();
    public event Action OnEnemyStartMoving;
    public event Action OnEnemyStopMoving;

    private EnemyAnimationController _enemyAnimationController;
    private Coroutine _followPath;
    /// <summary>
    /// Taken in Start before any SetPatrolSpeed call, so SetNormalSpeed returns to the configured
    /// speed.
    /// </summary>
    private float _nonPatrolSpeed;

    /// <summary>
    /// Limited to 0.1 to 10 in the inspector.
    /// </summary>
    [Range(0.1f, 10f)]
    public float PatrolSpeed = 1f;

    private EnemySoundEffect _enemySoundEffect;
    
    private void Start()
    {
        _enemyAnimationController = GetComponent<EnemyAnimationController>();
        _enemySoundEffect = GetComponent<EnemySoundEffect>();
        _nonPatrolSpeed = Parameters.MoveSpeed;
        // The animation speed is set once here and does not follow later SetPatrolSpeed or
        // SetNormalSpeed calls.
        _enemyAnimationController.Speed = Parameters.MoveSpeed;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        GameController.OnLevelMove += SetLookAt;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameController.OnLevelMove -= SetLookAt;
    }

    #region Animation
    public void PlayWakeup(Vector3 playerPos)
    {
        _animManager.SetLookAtPos(playerPos);
        _enemyAnimationController.PlayWakeup();
    }

    public void PlayLostTracks()
    {
        _enemyAnimationController.PlayLostTracks();
    }

    public void PlayCatch(Vector3 playerPos)
    {
        _animManager.SetLookAtPos(playerPos);
        _enemyAnimationController.PlayCatch();
    }
    #endregion

    public void FollowPlayer(Stack<GridPoint> navigationStack)
    {
        TryFollowPath(navigationStack);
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

    public void PlaySeePlayer()
    {
        _enemySoundEffect.SeePlayer();
    }

    public void SetChaseTrigger()
    {
        _enemyAnimationController.ChaseTrigger();
    }

    public void SetPatrolSpeed()
    {
        Parameters.MoveSpeed = PatrolSpeed;
    }

    public void SetNormalSpeed()
    {
        Parameters.MoveSpeed = _nonPatrolSpeed;
    }

    public void ResetAnimator()
    {
        if (_enemyAnimationController!= null)
        {
            _enemyAnimationController.ResetAnimator();
        }
    }

    public void ResetLookAt()
    {
        if(_enemyAnimationController != null)
        {
            // Faces 0.5 units ahead along +Z from the current local position.
            _enemyAnimationController.SetLookAtPos(transform.localPosition + new Vector3(0f, 0f, 0.5f));
        }
    }

    public Vector3 GetLookAtPos()
    {
        if(_enemyAnimationController != null)
        {
            return _enemyAnimationController.LookAtPos;
        }

        // Vector3.zero is returned when the controller is not yet fetched.
        return Vector3.zero;
    }

    public void SetLookAtPos(Vector3 newLookAtPos)
    {
        if(_enemyAnimationController != null)
        {
            _enemyAnimationController.SetLookAtPos(newLookAtPos);
        }
    }

    #region TileOriented
    /// <summary>
    /// Snaps a direction to one axis, testing forward and back before right and left. For example,
    /// (1, 0, 1) becomes forward. If both components are within ±0.1, the look target stays
    /// unchanged.
    /// </summary>
    public void SetLookAtPosNoRotation(Vector3 newLookAtPos)
    {
        if(Vector3.Dot(newLookAtPos,Vector3.forward) > 0.1f)
        {
            _animManager.SetLookAtLocal(Vector3.forward * 0.5f);
            return;
        }

        if(Vector3.Dot(newLookAtPos, Vector3.forward) < -0.1f)
        {
            _animManager.SetLookAtLocal(Vector3.back * 0.5f);
            return;
        }

        if(Vector3.Dot(newLookAtPos, Vector3.right) > 0.1f)
        {
            _animManager.SetLookAtLocal(Vector3.right * 0.5f);
            return;
        }

        if (Vector3.Dot(newLookAtPos, Vector3.right) < -0.1f)
        {
            _animManager.SetLookAtLocal(Vector3.left * 0.5f);
            return;
        }
    }

    private IEnumerator SetStartRotationCR()
    {
        yield return new WaitUntil(() => GameController.INSTANCE != null);
        yield return new WaitUntil(() => GameController.INSTANCE.LevelLoaded == true);
        yield return new WaitForSeconds(2f);
    }
    #endregion

    private void SetLookAt()
    {
    }

    protected override void StartMove(Stack<GridPoint> navigationPath)
    {
        if (OnEnemyStartMoving != null)
        {
            OnEnemyStartMoving();
        }
    }

    protected override void FinishMove()
    {
        if (OnEnemyStopMoving != null)
        {
            OnEnemyStopMoving();
        }
    }

    /// <summary>
    /// Stops any earlier path coroutine, then fires OnEnemyStartMoving before and OnEnemyStopMoving
    /// after the base path.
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
