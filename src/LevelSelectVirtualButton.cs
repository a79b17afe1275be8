/*
 * When the Vuforia virtual button on the same object is released, the scene with build index
 * SceneToLoad is loaded; pressing it does nothing.
 */
using Vuforia;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelSelectVirtualButton : MonoBehaviour, IVirtualButtonEventHandler {
    public int SceneToLoad;

    void Start()
    {
        VirtualButtonBehaviour vb = GetComponent<VirtualButtonBehaviour>();
        vb.RegisterEventHandler(this);
    }

    public void OnButtonPressed(VirtualButtonBehaviour vb)
    {}

    public void OnButtonReleased(VirtualButtonBehaviour vb)
    {
        SceneManager.LoadScene(SceneToLoad);
    }
}
