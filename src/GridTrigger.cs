/*
 * Grid point carrying an ActionableBehavior ID mask; Action only logs that mask.
 */
using UnityEngine;

[System.Serializable]
public class GridTrigger : GridPoint {
    public ActionableBehavior.ID IdMask;

    public override void Action()
    {
        Debug.Log("Trigger activated : " + IdMask.ToString());
    }
}
