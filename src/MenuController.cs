/*
 * The in-level menu: the scene's single menu controller, carrying the level's LevelScore that the
 * victory screen reads. Pickups and trophies report to it, the camera input asks it to invert the
 * X axis (saved, and the saved X and Y settings are applied to the player once the level is
 * loaded), and a caught player gets its checkpoint canvas, whose button puts the player back on
 * GameController's checkpoint, sends the enemies back to their start and resumes play.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(LevelScore))]
public class MenuController : MonoBehaviour
{
    public static MenuController INSTANCE;

    public GameObject Buttons;
    public GameObject CheckpointCanvas;

    private LevelScore _levelScore;

    void Awake()
    {
        INSTANCE = this;
        _levelScore = GetComponent<LevelScore>();
    }

    void Start()
    {
        StartCoroutine(ApplySavedControls());
    }

    IEnumerator ApplySavedControls()
    {
        yield return new WaitUntil(() => GameController.INSTANCE.LevelLoaded);
        GameController.INSTANCE.Player.GetComponent<PlayerInput>().InvertAxis(DataManager.INSTANCE.GetInvertedXControls(), DataManager.INSTANCE.GetInvertedYControls());
    }

    public void CollectPickup()
    {
        _levelScore.PickupCollected++;
        print("[Score] Pickups collected : " + _levelScore.PickupCollected);
    }

    public void CollectTrophy()
    {
        _levelScore.HasCatchTrophy = true;
        print("[Score] Trophy caught");
    }

    public void ShowCheckpointCanvas()
    {
        GameController.INSTANCE.Playing = false;
        CheckpointCanvas.SetActive(true);
    }

    // checkpoint canvas button
    public void BackToCheckpoint()
    {
        CheckpointCanvas.SetActive(false);

        PlayerAgent player = GameController.INSTANCE.Player.GetComponent<PlayerAgent>();
        player.CancelMove(true);
        player.transform.localPosition = GameController.INSTANCE.Checkpoint;
        player.ActionState = Agent.AgentActionState.Idle;
        print("[Level] Back to checkpoint : " + GameController.INSTANCE.Checkpoint);

        foreach (EnemyAI enemy in FindObjectsOfType<EnemyAI>())
        {
            enemy.ResetPosition();
        }

        GameController.INSTANCE.Playing = true;
    }

    public void InvertXAxis(bool invert)
    {
        DataManager.INSTANCE.SetInvertedXControls(invert);
        GameController.INSTANCE.Player.GetComponent<PlayerInput>().InvertAxis(invert, DataManager.INSTANCE.GetInvertedYControls());
    }
}
