/*
 * The start of a level: the scene's single game controller. It holds the level's state that other
 * scripts read (the level played, whether play is on, the player and the drone), the camera
 * references, and the static events that level scripts subscribe to. Start finds the player (the
 * object tagged Player), keeps its tile as the first checkpoint and hands it the camera rig; once
 * LevelManager has loaded the level file the intro camera runs (PlayerInput.StartCinematic), and
 * when the intro is over the player stands idle and play starts. EndLevel stops play and opens the
 * victory screen, whose two buttons lead back to the main menu or on to the next level.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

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

    /// <summary>
    /// The tile the player is put back on by the checkpoint canvas: its starting tile until it
    /// reaches a checkpoint.
    /// </summary>
    public Vector3 Checkpoint { get; private set; }

    private PlayerInput _playerInput;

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

        _playerInput = Player.GetComponent<PlayerInput>();
        _playerInput.CameraTarget = CameraTarget;
        _playerInput.CameraFollower = CameraFollower;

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
        _playerInput.StartCinematic();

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

    public void SwitchAR()
    {
    }

    public void InstanciateDrone()
    {
    }

    public void SaveCheckpoint(Vector3 position)
    {
        Checkpoint = position;
        print("[Level] Checkpoint saved : " + position);
    }

    public void SetCameraFocus(Vector3 position, Vector3 eulerAngles, Transform focus)
    {
    }

    public void RefreshHelpSteps(ActionableBehavior.ID id, bool state)
    {
    }

    public bool CheckHelp(ActionableBehavior.ID id)
    {
        return false;
    }

    public void CheckPlayerProgress()
    {
    }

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
