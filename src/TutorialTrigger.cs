using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            TutoManager.INSTANCE.MoveCamera(transform.position);
        }
    }
}
