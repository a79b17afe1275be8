/*
 * Lets a drag turn the planet's grandparent transform, but only when the press began on a collider
 * tagged "Pickup" as seen through Cam. ResetRotation restores a fixed yaw of -25 degrees.
 */
using UnityEngine;

public class PlanetRotation : MonoBehaviour {
    public Camera Cam;
    private Transform _world;

    public float RotationSpeed = 30;
    private Vector3 _lastMouseClick;

    private bool _clickOnSphere = false;

    private Vector3 rayPoint;
    private Vector3 point;

	// Use this for initialization
	void Start () {
        // The object needs two ancestors, and rotating the grandparent carries this object with
        // it.
        _world = transform.parent.parent;
	}


    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _lastMouseClick = Input.mousePosition;

            Ray ray = Cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                rayPoint = ray.origin;
                point = hit.point;

                if (hit.transform.tag.Equals("Pickup"))
                {
                    _clickOnSphere = true;

                }
                else
                {
                    _clickOnSphere = false;

                }
            }



        }

        else if (Input.GetMouseButton(0))
        {
            // Rotation starts only once the pointer has moved from the press point. Each axis
            // delta times RotationSpeed times Deg2Rad is used as degrees, so a delta of 1 turns
            // about 0.52 degrees.
            if ((_lastMouseClick - Input.mousePosition).magnitude > 0 && _clickOnSphere)
            {
                float mouseX = Input.GetAxis("Mouse X") * RotationSpeed * Mathf.Deg2Rad;
                float mouseY = Input.GetAxis("Mouse Y") * RotationSpeed * Mathf.Deg2Rad;

                _world.Rotate(Vector3.up, -mouseX);
                _world.Rotate(Vector3.right, mouseY);
                



            }
        }
        else if(Input.GetMouseButtonUp(0))
            _clickOnSphere = false;
        }
    
    public void ResetRotation()
    {
        // Does nothing before Start has assigned _world.
        if(_world != null)
            _world.localEulerAngles = new Vector3(0, -25, 0);
    }
}
