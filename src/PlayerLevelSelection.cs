/*
 * The player figure on a world's level-selection map, spawned by LevelSelectionManager when a new
 * level is unlocked; SpawnPlayer gives it the position of the next level. Its behaviour is still to
 * be written: the method is empty for now.
 */
using UnityEngine;

public class PlayerLevelSelection : MonoBehaviour
{
    public void SpawnPlayer(Vector3 nextLevelPosition)
    {
    }
}
