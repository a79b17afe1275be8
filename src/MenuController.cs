/*
 * The in-level menu: the scene's single menu controller, carrying the level's LevelScore. Pickups,
 * trophies and checkpoints report to it, and the camera input asks it to invert the X axis. Its
 * behaviour is still to be written: the methods are empty for now.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
    public static MenuController INSTANCE;

    public GameObject Buttons;

    void Awake()
    {
        INSTANCE = this;
    }

    public void CollectPickup()
    {
    }

    public void CollectTrophy()
    {
    }

    public void ShowCheckpointCanvas()
    {
    }

    public void InvertXAxis(bool invert)
    {
    }
}
