/*
 * The start of a level: the scene's single game controller. It holds the level's state that other
 * scripts read (the level played, whether play is on, the player and the drone), the camera
 * references, and the static events that level scripts subscribe to. Start finds the player (the
 * object tagged Player), keeps its tile as the first checkpoint and hands it the camera rig; once
 * LevelManager has loaded the level file the intro camera runs (PlayerInput.StartCinematic), and
 * when the intro is over the player stands idle and play starts. EndLevel stops play and opens the
 * victory screen, whose two buttons lead back to the main menu or on to the next level.
 * A level opens in the saved AR mode, skipping the intro; SwitchAR toggles and saves the mode. A
 * camera-focus zone that the player enters takes the camera for CameraFocusTime seconds.
 * The level's help steps (a HelpSteps asset) are marked done as the player acts: the drone is
 * told whether each action was the step expected next, and when it idles it shows the way to the
 * next step it may help with. A level without a drone gets one from the drone prefab.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.SceneManagement;
using Vuforia;

public class GameController : MonoBehaviour
{
    public static GameController INSTANCE;

    public static event Action<bool> OnLeaveLevel;
    public static event Action<bool> OnPlayerDoAction;
    public static event Action<Vector3> OnShowSolution;
    public static event Action OnLevelMove;

    /// <summary>
    /// Set when the player leaves the last level of a world, so that the main menu opens on the
    /// world selection; the main menu clears it.
    /// </summary>
    public static bool FinishWorld { get; set; }

    public GameObject TutoPrefab;
    public Transform MainCameraTransform;
    public Camera CameraAR;
    public SpringJoint SpringJointCamera;
    /// <summary>Seconds the camera stays on a camera-focus zone before it comes back to the player.</summary>
    public float CameraFocusTime = 2f;
    // The scene's camera target and follower, handed to the player's input (which cannot hold them
    // in the inspector)
    public Transform CameraTarget;
    public Transform CameraFollower;

    public string CurrentLevel { get; set; }
    public bool LevelLoaded { get; set; }
    public bool Playing { get; set; }
    public bool ARMode { get; set; }
    public bool StartDialogueFinished { get; set; }
    public bool CinematiqueFinished { get; set; }

    public GameObject Player { get; set; }
    public GameObject Drone { get; set; }

    // The drone that InstanciateDrone brings into a level that has none, and the level's help steps
    // (none in a level without help)
    public GameObject DronePrefab;
    public HelpSteps HelpSteps;

    /// <summary>
    /// The tile the player is put back on by the checkpoint canvas: its starting tile until it
    /// reaches a checkpoint.
    /// </summary>
    public Vector3 Checkpoint { get; private set; }

    private PlayerInput _playerInput;
    private Coroutine _cameraFocusCoroutine;

    void Awake()
    {
        INSTANCE = this;
        CurrentLevel = SceneManager.GetActiveScene().name;
    }

    void OnEnable()
    {
        LevelManager.OnDone += LevelDone;
    }

    void OnDisable()
    {
        LevelManager.OnDone -= LevelDone;
    }

    void Start()
    {
        Player = GameObject.FindGameObjectsWithTag("Player")[0];
        Checkpoint = Helper.RoundToHalf(Player.transform.localPosition);
        DroneAgent drone = FindObjectOfType<DroneAgent>();
        if (drone != null)
        {
            Drone = drone.gameObject;
        }

        _playerInput = Player.GetComponent<PlayerInput>();
        _playerInput.CameraTarget = CameraTarget;
        _playerInput.CameraFollower = CameraFollower;
        ARMode = DataManager.INSTANCE.GetARMode();

        StartCoroutine(StartLevel());
    }

    private void LevelDone()
    {
        LevelLoaded = true;
    }

    // the level file is loaded, then the intro plays; play starts when it is over
    IEnumerator StartLevel()
    {
        yield return new WaitUntil(() => LevelLoaded);
        print("[Level] " + CurrentLevel + " loaded");
        // a level opened in AR mode (the saved choice) skips the intro camera for the AR camera
        if (ARMode)
        {
            _playerInput.SkipCinematic();
            _playerInput.SwitchAR();
        }
        else
        {
            _playerInput.StartCinematic();
        }

        yield return new WaitUntil(() => CinematiqueFinished);
        Player.GetComponent<PlayerAgent>().ActionState = Agent.AgentActionState.Idle;
        Playing = true;
        print("[Level] Playing");
    }

    public void EndLevel()
    {
        print("[Level] " + CurrentLevel + " finished");
        Playing = false;
        VictoryScreen.INSTANCE.CallVictory();
    }

    // the AR button: switches between the AR camera (Vuforia) and the main camera, keeps the choice in
    // the save and tells the level's objects that the level moved
    public void SwitchAR()
    {
        _playerInput.SwitchAR();
        ARMode = VuforiaBehaviour.Instance.enabled;
        DataManager.INSTANCE.SetARMode(ARMode);
        print("[Level] AR mode : " + ARMode);
        if (OnLevelMove != null) OnLevelMove();
    }

    // a drone for a level that has none: it appears beside the player and comes down
    public void InstanciateDrone()
    {
        Drone = Instantiate(DronePrefab, Player.transform.parent);
        Drone.transform.localPosition = NavManager.INSTANCE.GetWalkableNeighbour(Helper.RoundToHalf(Player.transform.localPosition));
        StartCoroutine(SendDroneDown(Drone.GetComponent<DroneAgent>()));
    }

    // the drone keeps the speed it has when its Start runs, so it is sent down after that
    IEnumerator SendDroneDown(DroneAgent drone)
    {
        yield return null;
        drone.GoDown(Player.transform.localPosition);
    }

    public void SaveCheckpoint(Vector3 position)
    {
        Checkpoint = position;
        print("[Level] Checkpoint saved : " + position);
    }

    // the player entered a camera-focus zone (position and angles in the zone's parent): the first focus
    // locator takes the zone's place and the camera follows it, then comes back to the player
    public void SetCameraFocus(Vector3 position, Vector3 eulerAngles, Transform focus)
    {
        Transform locator = _playerInput.CameraFocusLocators[0];
        Transform parent = focus.parent;
        locator.position = parent != null ? parent.TransformPoint(position) : position;
        locator.rotation = (parent != null ? parent.rotation : Quaternion.identity) * Quaternion.Euler(eulerAngles);
        if (_cameraFocusCoroutine != null)
        {
            StopCoroutine(_cameraFocusCoroutine);
        }
        _cameraFocusCoroutine = StartCoroutine(CameraFocus(locator));
    }

    IEnumerator CameraFocus(Transform locator)
    {
        ParentConstraint constraint = MainCameraTransform.GetComponent<ParentConstraint>();
        constraint.SetSource(1, new ConstraintSource { sourceTransform = locator, weight = 1f });
        _playerInput.FocusOnLocator(0);

        yield return new WaitForSeconds(CameraFocusTime);
        constraint.SetSource(1, new ConstraintSource { sourceTransform = CameraFollower, weight = 1f });
        _playerInput.SetCameraMode(PlayerInput.CameraMode.Game);
        _playerInput.FocusOnLocator(-1);
        _cameraFocusCoroutine = null;
    }

    #region Help steps

    // the player did (state true) or undid the action of that ID: the drone hears whether it was the
    // step expected next; a step already in that state is not told again
    public void RefreshHelpSteps(ActionableBehavior.ID id, bool state)
    {
        if (HelpSteps == null) return;

        HelpStep expected = NextHelpStep(false);
        HelpStep step = HelpSteps.Steps.FirstOrDefault(s => s.Id == id);
        if (step != null)
        {
            if (step.Complete == state) return;
            step.Complete = state;
        }
        print("[Help] " + id + " done : " + state);
        if (OnPlayerDoAction != null) OnPlayerDoAction(step != null && step == expected);
    }

    // true when the step of that ID is done: its trigger has nothing left to do
    public bool CheckHelp(ActionableBehavior.ID id)
    {
        if (HelpSteps == null) return false;

        HelpStep step = HelpSteps.Steps.FirstOrDefault(s => s.Id == id);
        return step != null && step.Complete;
    }

    // the drone idles: it shows the way to the next step it may help with
    public void CheckPlayerProgress()
    {
        if (HelpSteps == null) return;

        HelpStep next = NextHelpStep(true);
        if (next != null && OnShowSolution != null)
        {
            print("[Help] Showing step " + next.Step + " at " + next.Position);
            OnShowSolution(next.Position);
        }
    }

    // the first step in order not yet complete (with help to send, when asked)
    private HelpStep NextHelpStep(bool withHelp)
    {
        return HelpSteps.Steps.OrderBy(s => s.Step).FirstOrDefault(s => !s.Complete && (s.SendHelp || !withHelp));
    }

    #endregion

    #region Victory buttons

    // victory screen's menu button: back to the main menu, on the world selection after a world's last level
    public void GoToMenu()
    {
        if (OnLeaveLevel != null) OnLeaveLevel(true);
        if (CurrentLevel.EndsWith("_06"))
        {
            FinishWorld = true;
        }
        SceneManager.LoadScene("MainMenu");
    }

    // victory screen's next button: the scene of the next level of the world ("01_Orion_01" leads to
    // "01_Orion_02"); after a world's last level the next one is chosen on the world selection
    public void GoToNextLevel()
    {
        if (CurrentLevel.EndsWith("_06"))
        {
            GoToMenu();
            return;
        }
        if (OnLeaveLevel != null) OnLeaveLevel(true);
        int level = int.Parse(CurrentLevel.Substring(CurrentLevel.Length - 2));
        SceneManager.LoadScene(CurrentLevel.Substring(0, CurrentLevel.Length - 2) + (level + 1).ToString("00"));
    }

    #endregion
}
