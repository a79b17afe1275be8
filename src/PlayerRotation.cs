/*
 * Turns this object about its local up axis while the mouse drags after a press on its collider,
 * but only once CanRotate has been set true.
 */
using UnityEngine;

public class PlayerRotation : MonoBehaviour
{
    Rigidbody _rigidbody;

    public float RotationSpeed = 400;

    public bool CanRotate { get; set; }

    private Vector3 _startPos;
    // Use this for initialization
    void Start()
    {
        _rigidbody = GetComponent<Rigidbody>();
        _startPos = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnMouseDrag()
    {
        if (CanRotate)
        {
            // A delta of 1 times 400 times Deg2Rad turns about 7 degrees.
            float mouseX = Input.GetAxis("Mouse X") * RotationSpeed * Mathf.Deg2Rad;
            transform.Rotate(Vector3.up, -mouseX);
        }
    }
}
