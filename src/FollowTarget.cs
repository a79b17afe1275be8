/*
 * Each frame, even in edit mode, moves this object LerpSpeed (0.1 = 10%) of the remaining distance
 * toward TargetTransform.
 */
using UnityEngine;
[ExecuteInEditMode]
public class FollowTarget : MonoBehaviour
{
    #region Variables
    
    public Transform TargetTransform;
    public float LerpSpeed = 0.1f;

    #endregion
    
    #region Functions

	void Start () 
	{
	
	}

    void Update()
    {
        transform.position = Vector3.Lerp(transform.position, TargetTransform.position, LerpSpeed);
    }

    #endregion
}
