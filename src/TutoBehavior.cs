/*
 * Drives one tutorial dialogue bubble. Start finds the parent DialogueManager and any sibling
 * ActionableBehavior, then shows the bubble after WaitBeforeShow if AutoStart is set. Show(true)
 * fills in text and portrait, starts the optional animation, audio and text-reveal components,
 * points the player's input and may act on objectToActivate. Show(false) reverses that and then,
 * depending on Type, activates another actionable or ends the level. Update hides the bubble when
 * Timer runs out. OnDestroy moves the manager on to the next dialogue or the next dialogue list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutoBehavior : MonoBehaviour
{
    /// <summary>
    /// When set, each show picks a random entry of Texts, and hiding plays the reverse animation
    /// without the Destroy action so the bubble can be shown again; otherwise Texts[0] is always
    /// used.
    /// </summary>
    public bool RandomText;
    public bool AutoStart;
    public bool SpawnDroneAtEnd;
    public bool ShowDrone;

    [TextArea(5, 10)]
    public List<string> Texts;
    public List<DialogueAudio> DialoguesClips;

    public Characters Character;
    public enum Characters
    {
        Player,
        Buck,
        Jim,
        Drone,
        Lankey,
    }

    public DialogType Type;
    public enum DialogType
    {
        Simple,
        WaitingForAction,
        TriggerAnotherOnClick,
        EndLevel,
        EndTuto,
    }

    /// <summary>
    /// Seconds the bubble stays up before hiding itself; it counts down only while shown, and 0 or
    /// less turns auto-hide off.
    /// </summary>
    public float Timer;
    public float WaitBeforeShow;

    /// <summary>
    /// One voice clip and the seconds to wait after showing before playing it; DialoguesClips is
    /// consumed from the front, one entry per show.
    /// </summary>
    [System.Serializable]
    public struct DialogueAudio
    {
        public AudioClip Sound;
        public float Delay;
    }

    public ObjectTiming Timing;
    public enum ObjectTiming
    {
        Never,
        OnShow,
        OnHide,
    }

    public ObjectAction Action;
    public enum ObjectAction
    {
        Enable,
        Disable,
        TriggerAnimationIn,
        TriggerAnimationOut,
    }

    public List<Sprite> CharacterSprites;
    public Image CharacterImage;
    public Text TextBox;
    public ActionableBehavior actionable;
    public GameObject objectToActivate;

    /// <summary>
    /// The ActionableBehavior on this same object, if any; its presence decides which counter
    /// OnDestroy advances.
    /// </summary>
    ActionableBehavior thisActionable;

    DialogueManager _dialgoueManager;
    /// <summary>
    /// Set from the show argument at the end of Show, so a repeated Show(true) or Show(false) does
    /// nothing.
    /// </summary>
    bool _IsShown;

    void Start()
    {
        // May be null, so most manager uses below are null-checked.
        _dialgoueManager = GetComponentInParent<DialogueManager>();

        thisActionable = GetComponent<ActionableBehavior>();

        if(AutoStart)
        {
            StartCoroutine(ShowCR(true));
        }
    }

    void Update()
    {
        // A touch while shown skips the typewriter reveal and shows the whole text at once.
        if (_IsShown && Input.touchCount > 0 && GetComponent<TextAnimator>())
        {
            GetComponent<TextAnimator>().ShowAllText();
        }

        if (Timer > 0 && _IsShown)
        {
            // With Timer = 3 the value reaches 0 about three seconds after showing, and the bubble
            // hides itself once.
            Timer = Mathf.MoveTowards(Timer, 0, Time.deltaTime);
            if(Timer <= 0)
            {
                Show(false);
            }
        }
    }

    void OnDestroy()
    {
        // A bubble with its own ActionableBehavior and no follow-up actionable closes the current
        // list: CurrentDialogue is reset to 0 and CurrentDialogueList is increased. Any other
        // bubble just increases CurrentDialogue.
        if(thisActionable != null && actionable == null)
        {
            if (GameController.INSTANCE != null) GameController.INSTANCE.StartDialogueFinished = true;
            if(_dialgoueManager != null)
            {
                _dialgoueManager.CurrentDialogue = 0;
                _dialgoueManager.CurrentDialogueList++;
            }

            if(Type != DialogType.EndLevel)thisActionable.SelfActivation(false);
        }
        else if(_dialgoueManager != null) _dialgoueManager.CurrentDialogue++;
        
    }

    public IEnumerator ShowCR(bool show)
    {
        yield return new WaitForSeconds(WaitBeforeShow);

        Show(show);
    }

    public void Show(bool show)
    {

        if(show && !_IsShown)
        {
            if(Character == Characters.Drone && ShowDrone && GameController.INSTANCE.Drone != null)
            {
                GameController.INSTANCE.Drone.SetActive(true);
                GameController.INSTANCE.Drone.GetComponent<DroneAgent>().GoDown(PlayerAgent.INSTANCE.transform.localPosition);
            }

            //first
            
            if(RandomText)
            {
                // The integer Random.Range excludes its max, so with 3 texts it returns 0, 1 or 2.
                // Texts must not be empty.
                TextBox.text = Texts[Random.Range(0, Texts.Count)];
            }
            else
            {
                TextBox.text = Texts[0];
            }
            
            // The enum value is the index, so Drone (3) uses CharacterSprites[3]; the list must
            // follow the enum order.
            CharacterImage.sprite = CharacterSprites[(int)Character];

            if (GetComponent<TargetPosition>())
            {
                GetComponent<TargetPosition>().DoStartAnim();
            }
            if (GetComponent<AudioSource>())
            {
                GetComponent<AudioSource>().Play();
            }
            if (GetComponent<TextAnimator>())
            {
                GetComponent<TextAnimator>().SetTextToDisplay(TextBox.text);
                // The text reveal waits for TargetPosition's Delay when that component exists, so
                // typing starts after the entry animation.
                GetComponent<TextAnimator>().StartAnim(GetComponent<TargetPosition>() ? GetComponent<TargetPosition>().Delay : 0f);
                
            }

            //second
            if (thisActionable != null && thisActionable.LinkedGridPoint != Vector3.zero)
            {
                // A LinkedGridPoint of Vector3.zero counts as having no linked point.
                PlayerAgent.INSTANCE.GetComponent<PlayerInput>().PointAtPosition(thisActionable.LinkedGridPoint);
            }
            else if(PlayerAgent.INSTANCE != null)
            {
                PlayerAgent.INSTANCE.GetComponent<PlayerInput>().PointAtPosition(Vector3.zero, 2f);
            }

            if (Timing == ObjectTiming.OnShow && objectToActivate != null)
            {
                DoAction();
            }


            // The skip button is moved only for bubbles that were not auto-started, and only if
            // the manager allows it.
            if (!GetComponent<TutoBehavior>().AutoStart && _dialgoueManager != null && _dialgoueManager.CanShowSkipButton)
            {
                if(_dialgoueManager.SkipDialogueButton != null) _dialgoueManager.SkipDialogueButton.SetTarget(new Vector2(-395, 50));
            }

            if(_dialgoueManager != null && DialoguesClips.Count > 0)
            {
                // Only the first remaining clip is played, after its Delay.
                StartCoroutine(PlayDialogueSoundDelay());
            }
        }
        else if(!show && _IsShown)
        {
            if (_dialgoueManager != null)
            {
                // Cuts off any voice clip still playing through the manager's AudioSource.
                _dialgoueManager.GetComponent<AudioSource>().Stop();
            }

            //first
            if (RandomText)
            {
                if (GetComponent<TargetPosition>())
                {
                    GetComponent<TargetPosition>().ReverseStartAnim();
                }
            }
            else if (GetComponent<TargetPosition>())
            {
                // Non-random bubbles pass TargetReachedAction.Destroy, which is the path that
                // leads to OnDestroy advancing the counters.
                GetComponent<TargetPosition>().ReverseStartAnim(TargetPosition.TargetReachedAction.Destroy);
            }

            //second
            if(Type == DialogType.TriggerAnotherOnClick)
            {
                // Requires actionable to be assigned for this Type.
                actionable.TryToActivate();
            }
            else if(Type == DialogType.EndLevel)
            {
                // EndLevel marks the last dialogue before asking GameController to end the level.
                if (_dialgoueManager != null) _dialgoueManager.LastDialogue = true;
                GameController.INSTANCE.EndLevel();
            }
            else if (_dialgoueManager != null) _dialgoueManager.LastDialogue = true;

            if (actionable != null)
            {
                if(actionable.LinkedGridPoint == Vector3.zero)
                {
                    // Focus is reset only when the follow-up actionable has no linked grid point.
                    PlayerAgent.INSTANCE.GetComponent<PlayerInput>().FocusOnLocator(-1);
                }
            }
            else if (PlayerAgent.INSTANCE != null)
            {
                PlayerAgent.INSTANCE.GetComponent<PlayerInput>().FocusOnLocator(-1);
            }

            if (Timing == ObjectTiming.OnHide && objectToActivate != null)
            {
                DoAction();
            }
            // The drone is sent back up through whichever of the two is available: the
            // GameController drone, or a DroneCinematicController on objectToActivate.
            if(Character == Characters.Drone && ShowDrone)
            {
                if (GameController.INSTANCE.Drone != null)
                {
                    GameController.INSTANCE.Drone.GetComponent<DroneAgent>().GoUp();
                }
                else if (objectToActivate.GetComponent<DroneCinematicController>())
                {
                    objectToActivate.GetComponent<DroneCinematicController>().GoUp();
                }
            }
            // The drone is created if it does not exist yet; otherwise it is reactivated and
            // brought down to the player.
            if (SpawnDroneAtEnd)
            {
                if (GameController.INSTANCE.Drone == null)
                {
                    GameController.INSTANCE.InstanciateDrone();
                }
                else
                {
                    GameController.INSTANCE.Drone.SetActive(true);
                    GameController.INSTANCE.Drone.GetComponent<DroneAgent>().GoDown(PlayerAgent.INSTANCE.transform.localPosition);
                }
            }

            // Moves the skip button to a second target once the manager has LastDialogue set.
            if (_dialgoueManager && _dialgoueManager.LastDialogue && _dialgoueManager.CanShowSkipButton)
            {
                if (_dialgoueManager.SkipDialogueButton != null) _dialgoueManager.SkipDialogueButton.SetTarget(new Vector2(-395, -1300));
            }
        }

        _IsShown = show;
    }

    void DoAction()
    {
        // TriggerAnimationIn prefers a DroneCinematicController and falls back to the Animator
        // trigger; the other three actions need no such component.
        switch (Action)
        {
            case ObjectAction.Enable:
                objectToActivate.SetActive(true);
                break;
            case ObjectAction.Disable:
                objectToActivate.SetActive(false);
                break;
            case ObjectAction.TriggerAnimationIn:
                if (objectToActivate.GetComponent<DroneCinematicController>() != null)
                {
                    objectToActivate.GetComponent<DroneCinematicController>().GoForward();
                }
                else
                {
                    objectToActivate.GetComponent<Animator>().SetTrigger("TriggerIn");                  
                }
                break;
            case ObjectAction.TriggerAnimationOut:
                objectToActivate.GetComponent<Animator>().SetTrigger("TriggerOut");
                break;
        }
    }

    public void PlayDialogueSound()
    {
        // Plays the first clip at once and removes it, so the next call plays the following clip.
        _dialgoueManager.GetComponent<AudioSource>().PlayOneShot(DialoguesClips[0].Sound);
        DialoguesClips.RemoveAt(0);
    }

    public IEnumerator PlayDialogueSoundDelay()
    {
        // Waits for the first clip's delay before playing and removing it.
        yield return new WaitForSeconds(DialoguesClips[0].Delay);

        _dialgoueManager.GetComponent<AudioSource>().PlayOneShot(DialoguesClips[0].Sound);
        DialoguesClips.RemoveAt(0);
    }
}
