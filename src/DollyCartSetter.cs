/*
 * Holds a dolly cart back until a chosen moment, then lets it and the virtual camera's own cart
 * start. Start runs one coroutine that first waits for GameController's opening dialogue to
 * finish, for StartCine to be set by other code, or for nothing. In every case it then waits
 * TimeBeforeStart seconds before setting CanStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class DollyCartSetter : MonoBehaviour
{
    public bool WaitDialogueEnd;
    public float CinematiqueDuration;
    public float TimeBeforeStart;
    public bool DialogueTrigger;
    /// <summary>
    /// Read only in DialogueTrigger mode; setting it early still works because WaitUntil checks the
    /// current value.
    /// </summary>
    public bool StartCine { get; set; }
    public CinemachineVirtualCamera VirtualCamera;
  
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(WaitBeforeStart());
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator WaitBeforeStart()
    {
        // WaitDialogueEnd wins when both flags are set; the first wait lets GameController exist
        // before its flag is read.
        if (WaitDialogueEnd)
        {
            yield return new WaitUntil(() => GameController.INSTANCE != null);
            yield return new WaitUntil(() => GameController.INSTANCE.StartDialogueFinished == true);
            yield return new WaitForSeconds(TimeBeforeStart);
        }
        else if (DialogueTrigger)
        {
            yield return new WaitUntil(() => StartCine == true);
            yield return new WaitForSeconds(TimeBeforeStart);
        }
        else
        {
            yield return new WaitForSeconds(TimeBeforeStart);
        }

        // This object must have a CinemachineDollyCart and VirtualCamera must be assigned; the
        // camera's own cart is optional.
        GetComponent<CinemachineDollyCart>().CanStart = true;

        if(VirtualCamera.GetComponent<CinemachineDollyCart>())
        {
            VirtualCamera.GetComponent<CinemachineDollyCart>().CanStart = true;
        }
    }
}
