/*
 * Runs one enemy's behaviour state machine: each frame `Update` dispatches on `_behaviours`, while
 * the `DetectionView` coroutine polls for the player and moves the enemy between sleeping, idle,
 * patrol, chasing and looking-for states. Movement goes through `EnemyAgent`, whose
 * `OnEnemyStopMoving` event calls back into `MoveIsFinish` to chain the next patrol leg or the
 * search after a lost chase. Delayed transitions run as coroutines whose handles live in fields,
 * so pending work can be stopped, remembered and restarted. `_behaviours` and
 * `_previousBehaviours` are shared by all of these paths, and the prior state decides where the
 * enemy returns after a search or a resume. A catch raises the static `OnEnemyCatchPlayer` event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(Animator))]
public class EnemyAI : MonoBehaviour
{
	/// <summary>
	/// Only Idle, Chasing and Sleeping have per-frame work in `BehavioursManager`; the other states
	/// advance through coroutines and the agent's stop-moving callback.
	/// </summary>
	public enum EnemyBehaviours
	{
		Idle = 0,
		Patrol = 1,
		Chasing = 2,
		StopChasing = 3,
		Sleeping = 4,
		LookingFor = 5,
		WakeUp = 6,
		CatchPlayer = 7
	}

	/// <summary>
	/// Signature of `OnEnemyCatchPlayer`; `CatchPlayer` passes the enemy's local position at the
	/// moment of the catch.
	/// </summary>
	public delegate void Action(Vector3 posLookAt);

	[Header("Enemy AI Properties")]
	[Space(5f)]
	public LayerMask PlayerLayerMask;

	public EnemyBehaviours StartBehaviour;

	public LayerMask RaycastMask;

	[Header("Patrol Properties")]
	public Vector3 StartGridPoint;

	public Vector3 EndGridPoint;

	/// <summary>
	/// Picks the next leg in `WaitBeforeMoving`: false heads to `StartGridPoint`, true to
	/// `EndGridPoint`, and the value flips after each leg.
	/// </summary>
	public bool PatrolWay = true;

	[Header("Chasing Properties")]
	[Range(0f, 5f)]
	public float DelayBeforChasing = 1f;

	/// <summary>
	/// Seconds a chase may go on while the player is farther than 0.8 before it is dropped;
	/// `DetectionView` resets the timer on every frame the player is seen.
	/// </summary>
	public float TimeBeforeStopChase = 2f;

	[Range(0f, 10f)]
	public float ViewRange = 2.8f;

	/// <summary>
	/// Full cone width, compared against half its value, so 22.5 allows 11.25 degrees either side
	/// of `ViewParent.forward`.
	/// </summary>
	[Range(0f, 360f)]
	public float ViewAngle = 22.5f;

	[Range(0f, 2f)]
	public float YViewPos = 0.15f;

	[Header("View Properties")]
	public Transform ViewParent;

	public ParticleSystem ExclamationMark;

	public ParticleSystem Sleeping;

	[HideInInspector]
	public bool Catch = true;

	[HideInInspector]
	public float DistToCatch = 1f;

	[HideInInspector]
	public Color ColorView;

	[HideInInspector]
	public bool ShowLines;

	[HideInInspector]
	public GameObject PatrolView;

	[HideInInspector]
	public GameObject SleepyView;

	[HideInInspector]
	public Transform Player;

	public Material ViewMaterial;

	private EnemyBehaviours _behaviours;

	private EnemyBehaviours _previousBehaviours;

	private float _chasingTime;

	private EnemyAgent _enemyAgent;

	/// <summary>
	/// Eye offset above the enemy's pivot, also used as the target offset on the player, so the
	/// sight ray runs level when both stand at the same height.
	/// </summary>
	private const float _enemyHeight = 1.5f;

	private bool _seePlayer;

	/// <summary>
	/// Coroutine handles are non-null while their coroutine is pending; each coroutine nulls its
	/// own handle at the end so other code can test whether it is still running.
	/// </summary>
	private Coroutine _lookingFor;

	private Coroutine _waitBeforeMoveCoroutine;

	private Coroutine _chasingDelay;

	private Coroutine _detectionView;

	private Coroutine _resetRotation;

	private bool _isWaiting;

	/// <summary>
	/// Together with `_isWaiting`, this records that `MoveIsCancel(true)` stopped a pending chase
	/// delay or patrol wait, so `MoveIsCancel(false)` can restart it.
	/// </summary>
	private bool _IsGoingToChasing;

	private bool _isSleeping;

	private Vector3 _startRot;

	/// <summary>
	/// Zero until the first `Start` finishes; after that, later `Start` calls from `ResetPosition`
	/// move the enemy back here.
	/// </summary>
	private Vector3 _startPos;

	private bool _wasLookingFor;

	private bool _reloaded = true;

	public EnemyBehaviours Behaviours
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

	public static event Action OnEnemyCatchPlayer;

	/// <summary>
	/// Stores the initial facing direction and turns off shadows on the third child's mesh before
	/// `Start` runs.
	/// </summary>
	private void Awake()
	{
		_reloaded = false;
		_startRot = transform.forward;
		transform.GetChild(2).GetComponent<MeshRenderer>().shadowCastingMode = ShadowCastingMode.Off;
		StartCoroutine(LateInit());
	}

	/// <summary>
	/// Also re-run by `ResetPosition`, so every step here must tolerate a second call; it relies on
	/// `OnEnable` having set `_enemyAgent` first.
	/// </summary>
	public void Start()
	{
		// Overrides any inspector value of `RaycastMask` on every call.
		RaycastMask = 389942;
		_enemyAgent.SetLookAtPosNoRotation(_startRot);
		_enemyAgent.ResetAnimator();
		_enemyAgent.ActionState = Agent.AgentActionState.Idle;
		PatrolWay = true;
		// Skipped on the first call, when `_startPos` is still zero; on resets it restores the
		// position and makes it the patrol start.
		if (_startPos != Vector3.zero)
		{
			transform.localPosition = _startPos;
			StartGridPoint = _startPos;
		}
		_behaviours = StartBehaviour;
		switch (_behaviours)
		{
		case EnemyBehaviours.Idle:
			Catch = false;
			SleepyView.SetActive(false);
			PatrolView.SetActive(true);
			Sleeping.Stop();
			break;
		case EnemyBehaviours.Patrol:
			Catch = false;
			SleepyView.SetActive(false);
			PatrolView.SetActive(true);
			Sleeping.Stop();
			// Patrol needs a nonzero `EndGridPoint`; without one, the enemy falls back to Idle.
			if (EndGridPoint != Vector3.zero)
			{
				if (StartGridPoint != Vector3.zero)
				{
					transform.localPosition = StartGridPoint;
				}
				StartCoroutine(GoToPatrolOnStart(EndGridPoint));
			}
			else
			{
				_behaviours = EnemyBehaviours.Idle;
			}
			break;
		case EnemyBehaviours.Chasing:
			Catch = false;
			SleepyView.SetActive(false);
			PatrolView.SetActive(true);
			Sleeping.Stop();
			StartCoroutine(GoToChasingOnStart());
			break;
		case EnemyBehaviours.Sleeping:
			Catch = true;
			SleepyView.SetActive(true);
			PatrolView.SetActive(false);
			_isSleeping = true;
			GoToSleeping();
			break;
		default:
			break;
		}
		// Captured after the switch so the start position includes any move to `StartGridPoint`
		// made by the Patrol case.
		_startPos = transform.localPosition;
		// Guards against a second detection loop when `ResetPosition` calls `Start` again.
		if (_detectionView == null)
		{
			_detectionView = StartCoroutine(DetectionView());
		}
	}

	/// <summary>
	/// Cancels movement before re-running setup, then snaps to `StartGridPoint`, which `Start` may
	/// have just set from `_startPos`.
	/// </summary>
	public void ResetPosition()
	{
		_enemyAgent.CancelMove(true);
		Start();
		transform.localPosition = StartGridPoint;
	}

	/// <summary>
	/// Subscribes on enable and unsubscribes in `OnDisable`, so the agent's stop event only reaches
	/// an active enemy.
	/// </summary>
	private void OnEnable()
	{
		_enemyAgent = GetComponent<EnemyAgent>();
		_enemyAgent.OnEnemyStopMoving += MoveIsFinish;
	}

	private void OnDisable()
	{
		_enemyAgent.OnEnemyStopMoving -= MoveIsFinish;
		if (Player != null)
		{
			Player.GetComponent<Agent>().OnPlatform -= PlayerIsOnPlatform;
		}
	}

	private void Update()
	{
		BehavioursManager();
	}

	/// <summary>
	/// Waits for the game controller and its player, subscribes to the player's platform event,
	/// then checks sight once per frame while the game is playing and no catch has happened.
	/// </summary>
	private IEnumerator DetectionView()
	{
		yield return new WaitUntil(() => GameController.INSTANCE != null);
		yield return new WaitUntil(() => GameController.INSTANCE.Player != null);
		Player = GameController.INSTANCE.Player.transform;
		Player.GetComponent<Agent>().OnPlatform += PlayerIsOnPlatform;
		while (true)
		{
			if (GameController.INSTANCE.Playing && _behaviours != EnemyBehaviours.CatchPlayer)
			{
				Collider[] colliders = Physics.OverlapSphere(transform.position, ViewRange, PlayerLayerMask);
				// An empty overlap clears sight; colliders without the Player tag leave
				// `_seePlayer` unchanged.
				if (colliders.Length <= 0)
				{
					_seePlayer = false;
				}
				for (int i = 0; i < colliders.Length; i++)
				{
					if (!colliders[i].CompareTag("Player"))
					{
						continue;
					}
					Vector3 eyePos = transform.position + Vector3.up * _enemyHeight;
					Vector3 targetPos = colliders[i].transform.position + Vector3.up * 1.5f;
					Vector3 direction = (targetPos - eyePos).normalized;
					float angle = Vector3.Angle(direction, ViewParent.forward);
					float distance = Vector3.Distance(targetPos, eyePos);
					// This close-range branch only fires while Sleeping with `Catch` set, and it
					// breaks out before the cone test below.
					if (distance < DistToCatch && Catch && _behaviours == EnemyBehaviours.Sleeping)
					{
						_seePlayer = true;
						_chasingTime = 0f;
						if (_behaviours == EnemyBehaviours.Idle || _behaviours == EnemyBehaviours.Sleeping)
						{
							if (Sleeping.isPlaying)
							{
								Sleeping.Stop();
								Sleeping.gameObject.SetActive(false);
							}
							if (_isSleeping)
							{
								_isSleeping = false;
								_previousBehaviours = _behaviours;
								_behaviours = EnemyBehaviours.WakeUp;
								_enemyAgent.PlayWakeup(Player.localPosition);
								if (!ExclamationMark.isPlaying)
								{
									ExclamationMark.Play();
								}
								// Chasing starts only after the wake-up animation;
								// `GoToChasingAnimDelay` waits for its length.
								_chasingDelay = StartCoroutine(GoToChasingAnimDelay());
							}
							else
							{
								if (!ExclamationMark.isPlaying)
								{
									ExclamationMark.Play();
								}
								_previousBehaviours = _behaviours;
								// A pending delay is not restarted, so repeated sightings while
								// idle do not stack chase timers.
								if (_chasingDelay == null)
								{
									_chasingDelay = StartCoroutine(GoToChasingDelay(DelayBeforChasing));
								}
							}
						}
						else if (_behaviours == EnemyBehaviours.LookingFor || _behaviours == EnemyBehaviours.Patrol)
						{
							if (!ExclamationMark.isPlaying)
							{
								ExclamationMark.Play();
							}
							if (_behaviours == EnemyBehaviours.Patrol)
							{
								_previousBehaviours = _behaviours;
							}
							// A sighting during a search cancels the search coroutine and switches
							// the agent back to its chase animation.
							if (_lookingFor != null)
							{
								StopCoroutine(_lookingFor);
								_lookingFor = null;
								_enemyAgent.SetChaseTrigger();
							}
							GoToChasing();
						}
						else if (_behaviours == EnemyBehaviours.Chasing)
						{
							_enemyAgent.TryMoveTo(Helper.RoundToHalf(Player.localPosition));
						}
						break;
					}
					// The cone test is skipped while sleeping, so a sleeping enemy reacts only to
					// the close-range branch.
					if (angle < ViewAngle / 2f && _behaviours != EnemyBehaviours.Sleeping)
					{
						float heightDiff = colliders[i].transform.localPosition.y - transform.localPosition.y;
						// The player counts as seen when the eye-to-target ray hits nothing in
						// `RaycastMask` and the player is within 0.5 of the enemy's height; for
						// example, a difference of 0.6 is rejected.
						if (!Physics.Raycast(eyePos, direction, distance, RaycastMask) && heightDiff >= -0.5f && heightDiff <= 0.5f)
						{
							_seePlayer = true;
							_chasingTime = 0f;
							if (_behaviours == EnemyBehaviours.Idle || _behaviours == EnemyBehaviours.Sleeping)
							{
								if (Sleeping.isPlaying)
								{
									Sleeping.Stop();
									Sleeping.gameObject.SetActive(false);
								}
								if (_isSleeping)
								{
									_isSleeping = false;
									_previousBehaviours = _behaviours;
									_behaviours = EnemyBehaviours.WakeUp;
									_enemyAgent.PlayWakeup(Player.localPosition);
									if (!ExclamationMark.isPlaying)
									{
										ExclamationMark.Play();
									}
									_chasingDelay = StartCoroutine(GoToChasingAnimDelay());
								}
								else
								{
									if (!ExclamationMark.isPlaying)
									{
										ExclamationMark.Play();
									}
									_previousBehaviours = _behaviours;
									if (_chasingDelay == null)
									{
										_chasingDelay = StartCoroutine(GoToChasingDelay(DelayBeforChasing));
									}
								}
							}
							else if (_behaviours == EnemyBehaviours.LookingFor || _behaviours == EnemyBehaviours.Patrol)
							{
								if (!ExclamationMark.isPlaying)
								{
									ExclamationMark.Play();
								}
								if (_behaviours == EnemyBehaviours.Patrol)
								{
									_previousBehaviours = _behaviours;
								}
								if (_lookingFor != null)
								{
									StopCoroutine(_lookingFor);
									_lookingFor = null;
									_enemyAgent.SetChaseTrigger();
								}
								GoToChasing();
							}
							else if (_behaviours == EnemyBehaviours.Chasing)
							{
								_enemyAgent.TryMoveTo(Helper.RoundToHalf(Player.localPosition));
							}
						}
						else
						{
							// A blocked ray leaves `_seePlayer` as it was; only an unblocked ray
							// with a height mismatch clears it.
							if (Physics.Raycast(eyePos, direction, out var hitInfo, distance, RaycastMask) && heightDiff >= -0.5f && heightDiff <= 0.5f)
							{
								Debug.Log(hitInfo.transform.name);
							}
							else
							{
								Debug.DrawRay(eyePos, direction, Color.magenta);
								_seePlayer = false;
							}
						}
					}
					// Only the first collider tagged Player is evaluated on each pass.
					break;
				}
			}
			else
			{
				_seePlayer = false;
			}
			yield return null;
		}
	}

	private void BehavioursManager()
	{
		switch (_behaviours)
		{
		case EnemyBehaviours.Idle:
			DoIdle();
			break;
		case EnemyBehaviours.Patrol:
			break;
		case EnemyBehaviours.Chasing:
			DoChasing();
			break;
		case EnemyBehaviours.StopChasing:
			break;
		case EnemyBehaviours.Sleeping:
			DoSleeping();
			break;
		case EnemyBehaviours.LookingFor:
			break;
		case EnemyBehaviours.WakeUp:
			break;
		case EnemyBehaviours.CatchPlayer:
			break;
		default:
			break;
		}
	}

	private IEnumerator LateInit()
	{
		yield return new WaitUntil(() => _enemyAgent != null);
		yield return new WaitUntil(() => _enemyAgent.GetLookAtPos() != Vector3.zero);
		yield return new WaitUntil(() => GameController.INSTANCE != null);
		yield return new WaitUntil(() => GameController.INSTANCE.Playing);
	}

	/// <summary>
	/// Called when the agent stops: after a patrol leg it waits 1 second before the next one, and
	/// after a chase that ended or lost sight it starts a search. Any other state becomes Idle and
	/// faces the start direction.
	/// </summary>
	private void MoveIsFinish()
	{
		if (_behaviours == EnemyBehaviours.Patrol)
		{
			_waitBeforeMoveCoroutine = StartCoroutine(WaitBeforeMoving(1f));
		}
		else if (_behaviours == EnemyBehaviours.StopChasing)
		{
			_lookingFor = StartCoroutine(LookingForPlayer());
		}
		else if (_behaviours == EnemyBehaviours.Chasing && !_seePlayer)
		{
			_chasingTime = 0f;
			_lookingFor = StartCoroutine(LookingForPlayer());
		}
		else
		{
			_behaviours = EnemyBehaviours.Idle;
		}
		if (_behaviours == EnemyBehaviours.Idle || _behaviours == EnemyBehaviours.Sleeping)
		{
			_enemyAgent.SetLookAtPosNoRotation(_startRot);
		}
	}

	/// <summary>
	/// With true, it pauses the AI: it stores the state, idles, and stops pending coroutines while
	/// flagging which ones to restart. With false, it restarts those coroutines and resumes from
	/// `_previousBehaviours`.
	/// </summary>
	private void MoveIsCancel(bool showMenu)
	{
		if (showMenu)
		{
			_previousBehaviours = _behaviours;
			_behaviours = EnemyBehaviours.Idle;
			if (_chasingDelay != null)
			{
				StopCoroutine(_chasingDelay);
				_chasingDelay = null;
				_IsGoingToChasing = true;
			}
			if (_waitBeforeMoveCoroutine != null)
			{
				StopCoroutine(_waitBeforeMoveCoroutine);
				_waitBeforeMoveCoroutine = null;
				_isWaiting = true;
			}
			if (_lookingFor != null)
			{
				StopCoroutine(_lookingFor);
				_lookingFor = null;
			}
			return;
		}
		if (_isWaiting)
		{
			_waitBeforeMoveCoroutine = StartCoroutine(WaitBeforeMoving(1f));
			_isWaiting = false;
		}
		if (_IsGoingToChasing)
		{
			_chasingDelay = StartCoroutine(GoToChasingAnimDelay());
			_IsGoingToChasing = false;
		}
		switch (_previousBehaviours)
		{
		case EnemyBehaviours.Idle:
			_behaviours = EnemyBehaviours.Idle;
			break;
		case EnemyBehaviours.Patrol:
			GoToPatrol(EndGridPoint);
			break;
		case EnemyBehaviours.Sleeping:
			_behaviours = EnemyBehaviours.Idle;
			break;
		case EnemyBehaviours.Chasing:
			ContinueChasing();
			break;
		default:
			_behaviours = EnemyBehaviours.Idle;
			break;
		}
	}

	/// <summary>
	/// Starts the sleep particles once when `_isSleeping` is set, then clears the flag so this runs
	/// a single time.
	/// </summary>
	private void DoIdle()
	{
		if (!Sleeping.isPlaying && _isSleeping)
		{
			Sleeping.gameObject.SetActive(true);
			Sleeping.Play();
			_isSleeping = false;
		}
	}

	private void DoPatrol()
	{
	}

	private void DoStopChasing()
	{
	}

	/// <summary>
	/// If the player is farther than 0.8, the unseen-chase timer grows; with `TimeBeforeStopChase`
	/// at 2, two seconds without a sighting end the chase through StopChasing and a search. Within
	/// 0.8, the player is caught.
	/// </summary>
	private void DoChasing()
	{
		if (Player != null)
		{
			float magnitude = (Player.position - transform.position).magnitude;
			if (magnitude > 0.8f && _behaviours != EnemyBehaviours.CatchPlayer)
			{
				_chasingTime += Time.deltaTime;
				if (_chasingTime >= TimeBeforeStopChase)
				{
					_enemyAgent.CancelMove(true);
					_seePlayer = false;
					_chasingTime = 0f;
					_behaviours = EnemyBehaviours.StopChasing;
					MoveIsFinish();
				}
			}
			else
			{
				Debug.Log("Catch enemy pos: " + transform.localPosition);
				CatchPlayer();
			}
		}
	}

	/// <summary>
	/// Does nothing further if the player is already dead. If the enemy is within 0.5, it steps
	/// back by 0.6 of the offset: at 0.4 apart it moves 0.24 away, leaving 0.64.
	/// </summary>
	private void CatchPlayer()
	{
		_enemyAgent.CancelMove(false);
		if (Player.GetComponent<PlayerAgent>().ActionState != Agent.AgentActionState.Dead)
		{
			if (OnEnemyCatchPlayer != null)
			{
				OnEnemyCatchPlayer(transform.localPosition);
			}
			Vector3 offset = Player.localPosition - transform.localPosition;
			if (offset.magnitude <= 0.5f)
			{
				transform.localPosition += offset * -0.6f;
			}
			_enemyAgent.PlayCatch(Player.localPosition);
			_behaviours = EnemyBehaviours.CatchPlayer;
		}
	}

	private IEnumerator LerpEnemyPos(Vector3 direction)
	{
		while ((Player.localPosition - transform.localPosition).magnitude != 0.8f)
		{
			Debug.Log((Player.localPosition - transform.localPosition).magnitude);
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, transform.localPosition + direction * -0.6f, 0.1f * Time.deltaTime);
			yield return null;
		}
	}

	/// <summary>
	/// Stepping onto a platform breaks an active chase and starts a search; the platform id is
	/// ignored.
	/// </summary>
	private void PlayerIsOnPlatform(ActionableBehavior.ID id)
	{
		if (Behaviours == EnemyBehaviours.Chasing)
		{
			_enemyAgent.CancelMove(true);
			_lookingFor = StartCoroutine(LookingForPlayer());
		}
	}

	private void DoSleeping()
	{
	}

	/// <summary>
	/// Plays the lost-tracks animation, then waits until the agent reports a nonzero clip length so
	/// the wait matches that clip.
	/// </summary>
	private IEnumerator LookingForPlayer()
	{
		_wasLookingFor = true;
		_behaviours = EnemyBehaviours.LookingFor;
		_enemyAgent.PlayLostTracks();
		yield return new WaitUntil(() => _enemyAgent.GetCurrentAnimLength() != 0f);
		yield return new WaitForSeconds(_enemyAgent.GetCurrentAnimLength());
		// Sleeping and Idle both return to Idle, so a woken enemy does not go back to sleep.
		switch (_previousBehaviours)
		{
		case EnemyBehaviours.Idle:
			_behaviours = EnemyBehaviours.Idle;
			break;
		case EnemyBehaviours.Patrol:
			GoToPatrol(EndGridPoint);
			break;
		case EnemyBehaviours.Sleeping:
			_behaviours = EnemyBehaviours.Idle;
			break;
		default:
			_behaviours = EnemyBehaviours.Idle;
			break;
		}
		// Sends the enemy back toward its recorded start position after the search.
		_enemyAgent.TryMoveTo(_startPos);
		_lookingFor = null;
	}

	private void GoToSleeping()
	{
		_behaviours = EnemyBehaviours.Sleeping;
		if (!Sleeping.isPlaying)
		{
			Sleeping.gameObject.SetActive(true);
			Sleeping.Play();
			_isSleeping = false;
		}
	}

	/// <summary>
	/// Stops the sleep particles, switches to patrol speed, and moves toward `end` after passing it
	/// through `Helper.RoundToHalf`.
	/// </summary>
	private void GoToPatrol(Vector3 end)
	{
		if (Sleeping.isPlaying)
		{
			Sleeping.Stop();
			Sleeping.gameObject.SetActive(false);
		}
		_behaviours = EnemyBehaviours.Patrol;
		_enemyAgent.SetPatrolSpeed();
		end = Helper.RoundToHalf(end);
		_enemyAgent.TryMoveTo(end);
	}

	/// <summary>
	/// Flips `PatrolWay` from the true set in `Start` to false before the first leg to
	/// `EndGridPoint`, so the next leg returns to `StartGridPoint`.
	/// </summary>
	private IEnumerator GoToPatrolOnStart(Vector3 end)
	{
		yield return new WaitUntil(() => GameController.INSTANCE != null);
		yield return new WaitUntil(() => GameController.INSTANCE.Playing == true);
		PatrolWay = !PatrolWay;
		GoToPatrol(end);
	}

	/// <summary>
	/// Always plays the drone alarm; the state changes only when the player is seen and the enemy
	/// is not already chasing, or when it is waking up.
	/// </summary>
	private void GoToChasing()
	{
		DroneAgent.INSTANCE.GetComponent<DroneSoundEffect>().PlayAlarm();
		if (_resetRotation != null)
		{
			StopCoroutine(_resetRotation);
			_resetRotation = null;
		}
		if ((_behaviours != EnemyBehaviours.Chasing && _seePlayer) || _behaviours == EnemyBehaviours.WakeUp)
		{
			if (Sleeping.isPlaying)
			{
				Sleeping.Stop();
				Sleeping.gameObject.SetActive(false);
			}
			_behaviours = EnemyBehaviours.Chasing;
			_enemyAgent.SetNormalSpeed();
			_enemyAgent.TryMoveTo(Helper.RoundToHalf(Player.localPosition));
		}
	}

	/// <summary>
	/// Unlike `GoToChasing`, this resumes a chase without requiring a current sighting.
	/// </summary>
	private void ContinueChasing()
	{
		if (_behaviours != EnemyBehaviours.Chasing || _behaviours == EnemyBehaviours.WakeUp)
		{
			_behaviours = EnemyBehaviours.Chasing;
			_enemyAgent.SetNormalSpeed();
			_enemyAgent.TryMoveTo(Helper.RoundToHalf(Player.localPosition));
		}
	}

	/// <summary>
	/// Turns the enemy back to its initial facing and clears its handle one frame later.
	/// </summary>
	private IEnumerator ResetRotationCR()
	{
		_enemyAgent.SetLookAtPos(_startRot);
		yield return new WaitForEndOfFrame();
		_resetRotation = null;
	}

	private IEnumerator GoToChasingOnStart()
	{
		yield return new WaitUntil(() => GameController.INSTANCE != null);
		yield return new WaitUntil(() => GameController.INSTANCE.Playing == true);
		GoToChasing();
	}

	/// <summary>
	/// Clears `Catch` and swaps the sleepy view for the patrol view right away, then waits out the
	/// current animation before chasing.
	/// </summary>
	private IEnumerator GoToChasingAnimDelay()
	{
		Catch = false;
		SleepyView.SetActive(false);
		PatrolView.SetActive(true);
		yield return new WaitUntil(() => _enemyAgent.GetCurrentAnimLength() != 0f);
		yield return new WaitForSeconds(_enemyAgent.GetCurrentAnimLength());
		GoToChasing();
		_chasingDelay = null;
	}

	/// <summary>
	/// Used when an idle, awake enemy spots the player: it waits `DelayBeforChasing` seconds before
	/// chasing.
	/// </summary>
	private IEnumerator GoToChasingDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		GoToChasing();
		_chasingDelay = null;
	}

	/// <summary>
	/// Acts only if the enemy is still patrolling after the wait, so a chase that began meanwhile
	/// is not overridden.
	/// </summary>
	private IEnumerator WaitBeforeMoving(float timeToWait)
	{
		yield return new WaitForSeconds(timeToWait);
		if (_behaviours == EnemyBehaviours.Patrol)
		{
			if (!PatrolWay)
			{
				GoToPatrol(StartGridPoint);
			}
			else
			{
				GoToPatrol(EndGridPoint);
			}
			PatrolWay = !PatrolWay;
		}
		_waitBeforeMoveCoroutine = null;
	}
}
