/*
 * Plain walkable grid point whose Action override does nothing.
 */
using UnityEngine;

[System.Serializable]
public class GridWalkable : GridPoint
{
    public override void Action()
    {
    }
}
