/*
 * Holds serializable per-block data: its object, transform, start position, up flag and a
 * three-valued position state.
 */
using UnityEngine;

public class MovingBlock : MonoBehaviour {
   [System.Serializable]
   public class Block {
      public GameObject MyGameObject;
      public Transform MyTransform;
      public Vector3 StartPos;
      public bool IsUP;
      public PositionState PosSate;
      
      public enum PositionState {
         Idle,
         Up,
         Down
      }
   }
}
