/*
 * The start of a level: the scene's single game controller. It holds the level's state that other
 * scripts read (the level played, whether play is on, the player and the drone), the camera
 * references, and the static events that level scripts subscribe to. Its behaviour is still to be
 * written: the methods are empty for now.
 */
using System;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController INSTANCE;

    public static event Action<bool> OnLeaveLevel;
    public static event Action<bool> OnPlayerDoAction;
    public static event Action<Vector3> OnShowSolution;
    public static event Action OnLevelMove;

    public static bool FinishWorld { get; set; }

    public GameObject TutoPrefab;
    public Transform MainCameraTransform;
    public Camera CameraAR;
    public SpringJoint SpringJointCamera;

    public string CurrentLevel { get; set; }
    public bool LevelLoaded { get; set; }
    public bool Playing { get; set; }
    public bool ARMode { get; set; }
    public bool StartDialogueFinished { get; set; }
    public bool CinematiqueFinished { get; set; }

    public GameObject Player { get; set; }
    public GameObject Drone { get; set; }

    void Awake()
    {
        INSTANCE = this;
    }

    public void EndLevel()
    {
    }

    public void SwitchAR()
    {
    }

    public void InstanciateDrone()
    {
    }

    public void SaveCheckpoint(Vector3 position)
    {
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
}
