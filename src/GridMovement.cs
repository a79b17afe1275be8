/*
 * Grid point linked to another grid position; Action logs the point type and the linked point, and
 * Passover logs a fixed message.
 */
using UnityEngine;

[System.Serializable]
public class GridMovement : GridPoint
{
    public Vector3 LinkedGridPoint;
    public override void Action()
    {
        Debug.Log(PointType.ToString() + " to " + LinkedGridPoint.ToString() + "  " + PointType.ToString());
    }

    public override void Passover()
    {
        Debug.Log("teleport");
    }

}
