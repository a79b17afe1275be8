/*
 * Drives one interactive level object whose behaviour is chosen by Type: doors, moving platforms,
 * levers, bridges, light casters and tutorial triggers. Start puts the object into its default
 * visual state and subscribes EraseActions to the level-leave event. If the ID mask is not zero,
 * Start also registers the object with LevelManager. Callers then change it through
 * TryToSwitchLever for levers or TryToActivate for every other type. Both methods update State,
 * fire Animator triggers and queue a delayed AudioSource play through Helper.WaitAndPlay.
 * Platforms animate through the Move coroutine, which carries a rider along with a
 * PositionConstraint and keeps InTransition true until it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;


public class ActionableBehavior : MonoBehaviour
{
    // Can be changed in inspector only
    [SerializeField, EnumFlags, HideInInspector] public ID IdMask; //Match some position in grid
    /// <summary>
    /// Flags enum in which each value is one bit, so a mask can combine several IDs; ID_EndLevel
    /// takes bit 10, and every numbered ID after it is shifted up one bit, so ID_10 is 1 &lt;&lt;
    /// 11.
    /// </summary>
    [System.Flags]
    public enum ID
    {
        ID_0 = 1 << 0,
        ID_1 = 1 << 1,
        ID_2 = 1 << 2,
        ID_3 = 1 << 3,
        ID_4 = 1 << 4,
        ID_5 = 1 << 5,
        ID_6 = 1 << 6,
        ID_7 = 1 << 7,
        ID_8 = 1 << 8,
        ID_9 = 1 << 9,

        ID_EndLevel = 1 << 10,

        ID_10 = 1 << 11,
        ID_11 = 1 << 12,
        ID_12 = 1 << 13,
        ID_13 = 1 << 14,
        ID_14 = 1 << 15,

        ID_15 = 1 << 16,
        ID_16 = 1 << 17,
        ID_17 = 1 << 18,
        ID_18 = 1 << 19,
        ID_19 = 1 << 20,

        ID_20 = 1 << 21,
        ID_21 = 1 << 22,
        ID_22 = 1 << 23,
        ID_23 = 1 << 24,
        ID_24 = 1 << 25,

        ID_Info00 = 1 << 26,
        ID_Info01 = 1 << 27,
        ID_Info02 = 1 << 28,
        ID_Info03 = 1 << 29,
        ID_Info04 = 1 << 30,
        /// <summary>
        /// Bit 31 is the sign bit of the int-backed enum, so this value is negative when cast to
        /// int; the zero test in Start still holds, because only an empty mask is zero.
        /// </summary>
        ID_Info05 = 1 << 31,

    };

    // Can be changed in inspector only
    [HideInInspector] public Vector3 Position;

    [HideInInspector] public Vector3 LinkedGridPoint = Vector3.zero;
    /// <summary>
    /// Platforms move between their own Position and this actionable's Position, and Move reads it
    /// in both directions.
    /// </summary>
    public ActionableBehavior LinkedActionable;
    public List<Vector3> ChildGridpoints;

    //State
    [HideInInspector] public bool DefaultState;

    //Type
    [HideInInspector, SerializeField] public ActionableType Type;
    public enum ActionableType { Platform, Door, Lever, Tuto, Bridge, LightCaster }

    /// <summary>
    /// Cached in Start; the door, bridge, prism and light caster paths use it without a null check,
    /// while the lever paths check it first.
    /// </summary>
    private Animator anim;      

    // Something to check if actionable created or loaded
    public ActionableBehavior(ID id, Vector3 position, bool defaultState, ActionableType type)
    {
        IdMask = id;
        Position = position;
        DefaultState = defaultState;
        Type = type;
        ChildGridpoints = new List<Vector3>();
    }

    /// Start des actionables
    private void Start()
    {
        anim = GetComponent<Animator>();
        // Recreated on every Start, so any caster list assigned before Start is discarded.
        CasterActivate = new List<RayCaster>();
        // Subscribed before the zero-ID early return, so EraseActions still runs on level exit for
        // objects that were never registered.
        GameController.OnLeaveLevel += EraseActions;
                    
        switch (Type)
        {
            case ActionableType.Door:
                // A door whose default state is set fires its trigger once at start, so it begins
                // in the toggled animation state.
                if (DefaultState)
                    anim.SetTrigger("Trigger");
                break;
            case ActionableType.Platform:
                State = DefaultState;
                // Captures the placed local position as the platform's own end of the Move path.
                Position = transform.localPosition;

                print("[Actionable] >------ " + Position.ToString());
                break;
            case ActionableType.Lever:
                // Levers show and store their starting position from leverType: SwitchEnabled
                // starts on, with State true and Trigger1, while SwitchDisabled and SingleUse
                // start off, with Trigger0.
                switch (leverType)
                {
                    case LeverType.SwitchEnabled:
                        if (anim) { anim.SetTrigger("Trigger1"); }
                        else print("[Actionable] No animator");
                        State = true;
                        break;
                    case LeverType.SwitchDisabled:
                    case LeverType.SingleUse:
                        if (anim) { anim.SetTrigger("Trigger0"); }
                        else print("[Actionable] No animator");
                        State = false;
                        break;
                    default:
                        break;
                }
                break;
            case ActionableType.LightCaster:
                // Only prisms react here: a prism with DefaultState plays Revert, any other prism
                // plays Trigger, and other caster types are left unchanged.
                if(DefaultState && casterType == CasterType.Prism)
                {
                    anim.SetTrigger("Revert");

                }
                else if(casterType == CasterType.Prism)
                {
                    anim.SetTrigger("Trigger");
                }
                break;
            case ActionableType.Tuto:
                break;
            default:
                break;
        }

        // An empty mask can match nothing, so the object is not added to LevelManager's
        // dictionary.
        if ((int)IdMask == 0)
        {
            Debug.LogWarning("[Actionable] " + name + " ID is nothing");
            return;
        }

        // Anyway we add it to dictionnary
        if (LevelManager.INSTANCE != null)
        {
            LevelManager.INSTANCE.AddActionableToDico(this);
        }

    }

    /// Erase bindings on leaving level
    void EraseActions(bool leave)
    {
        // Removes the handlers attached for this type, then unsubscribes itself, so it runs at
        // most once per Start.
        switch (Type)
        {
            case ActionableType.Door:
                Agent.OnAction -= Action;
                break;
            case ActionableType.Platform:
                Agent.OnAction -= Action;
                Agent.OnTrigger -= Trigger;             
                break;
            case ActionableType.Lever:
                Agent.OnTrigger -= Trigger;
                break;
            default:
                break;
        }
        GameController.OnLeaveLevel -= EraseActions;
    }

    #region Try Activate Actionable

    /// Try to flip the lever
    public int TryToSwitchLever()
    {
        // Result is 1 when the lever ends on, -1 when a switch lever is turned off, and 0 when a
        // single-use lever was already used.
        int result = 0;

        if (leverType == LeverType.SwitchEnabled || leverType == LeverType.SwitchDisabled)
        {
            if (!State) //false
            {
                print("[Actionable] Switch lever triggered : false > true");
                if (anim) { anim.SetTrigger("Trigger1"); }
                else print("[Actionable] No animator");
                State = true;
                result = 1;
            }
            else
            {
                print("[Actionable] Switch lever triggered : true > false");
                if (anim) { anim.SetTrigger("Trigger0"); }
                else print("[Actionable] No animator");
                State = false;
                result = -1;
            }
        }
        else if (leverType == LeverType.SingleUse)
        { 
            // A single-use lever only moves from off to on; once State is true, later calls leave
            // it as it is and return 0.
            if (!State) //false
            {
                print("[Actionable] Single use lever triggered");
                State = true;
                if (anim) { anim.SetTrigger("Trigger1"); }
                else print("[Actionable] No animator");
                result = 1;
            }
        }

        // The sound is queued with a 1.2 s delay whatever the result, including for an already
        // used single-use lever.
        if (GetComponent<AudioSource>())
        { StartCoroutine(Helper.WaitAndPlay(GetComponent<AudioSource>(), 1.2f)); }

        return result;
    }

    /// Try to activate the trap (basically toggles it on or off)
    public bool TryToActivate(Transform agent = null)
    {
        // Returns the new State for doors, platforms and bridges, always true for light casters
        // and tutorials, and false for levers, which go through TryToSwitchLever instead.
        bool result = false;

        switch (Type)
        {
            case ActionableType.Door:
                anim.SetTrigger("Trigger");

                if (GetComponent<AudioSource>())
                {StartCoroutine(Helper.WaitAndPlay(GetComponent<AudioSource>(), 2.2f));}

                State = !State;
                result = State;
                break;
            case ActionableType.Platform:
                print("Trying to activate platform");
                // Bouge le dalle à l'inverse du lever
                if (DefaultState) //true
                {
                    // StartCoroutine runs Move up to its first yield at once, so Move reads State
                    // before the toggle below and takes its direction from the old value.
                    StartCoroutine(Move( (agent != null) ? agent : null));
                    // Set after the coroutine starts, and Move clears it only after its first
                    // wait, so the flag stays true for the whole animation.
                    InTransition = true;
                    if (GetComponent<AudioSource>())
                    { StartCoroutine(Helper.WaitAndPlay(GetComponent<AudioSource>(),0.5f)); }
                }
                State = !State;
                result = State;
                break;
            case ActionableType.Lever:
                break;
            case ActionableType.Bridge:
                if (GetComponent<AudioSource>())
                { StartCoroutine(Helper.WaitAndPlay(GetComponent<AudioSource>(),0.5f)); }
                State = !State;
                anim.SetBool("IsOn", State);
                result = State;
                break;
            case ActionableType.LightCaster:

                // Marks the RayCaster as animating, then deactivates every caster this one had
                // turned on and forgets them before firing the trigger.
                GetComponent<RayCaster>().AnimPlaying = true;

                for (int i = 0; i < CasterActivate.Count; i++)
                {
                    CasterActivate[i].Desactivate();
                }

                CasterActivate.Clear();
                anim.SetTrigger("Trigger");

                result = true;

                if (GetComponent<AudioSource>())
                { StartCoroutine(Helper.WaitAndPlay(GetComponent<AudioSource>(), 0f)); }

                break;
            case ActionableType.Tuto:
                State = true;
                // TutoBehavior's coroutine wins; DialogueBehavior is shown only when no
                // TutoBehavior is attached.
                if (GetComponent<TutoBehavior>())
                    StartCoroutine(GetComponent<TutoBehavior>().ShowCR(true));
                else if (GetComponent<DialogueBehavior>())
                    GetComponent<DialogueBehavior>().ShowDialogue(true);
                result = true;
                break;
            default:
                break;
        }

        return result;
    }

    #endregion

    /// Deprecated
    public void Trigger(ID id)
    { throw new System.Exception("[Actionable] Deprecated"); }
    /// Deprecated
    public void Action(ID id)
    { throw new System.Exception("Deprecated"); }

    #region Actions

    [HideInInspector] public LeverType leverType;
    public enum LeverType { SwitchEnabled,SwitchDisabled,SingleUse }
    [HideInInspector] public bool State;
    // Trap animation
    public AnimationCurve MovementCurve;
    public AnimationCurve HeightCurve;

    [HideInInspector] public CasterType casterType;
    public enum CasterType { Caster,Prism,Receiver}
    /// <summary>
    /// Casters turned on by this light caster; TryToActivate deactivates and clears them on every
    /// activation.
    /// </summary>
    [HideInInspector] public List<RayCaster> CasterActivate;


    IEnumerator Move(Transform agent)
    {
        PositionConstraint pc = null;
        Transform target;
        // Through TryToActivate this is always this object's first child, since that path requires
        // DefaultState to be true.
        if (DefaultState)
            target = transform.GetChild(0);
        else
            target = LinkedActionable.transform.GetChild(0);


        print("aGENT : " + (agent != null).ToString());
        if (agent)
        {         
            GameController.INSTANCE.Playing = false;

            // The offset keeps the agent at its current distance from the moving child, so it
            // rides along instead of snapping onto it.
            Vector3 distance = agent.position - target.position;
            pc = agent.GetComponent<PositionConstraint>();
            ConstraintSource source = new ConstraintSource();
            source.sourceTransform = target;
            source.weight = 1;
            pc.AddSource(source);
            pc.translationOffset = distance;
            pc.constraintActive = true;
            pc.weight = 1;
        }

        Vector3 posStart;
        Vector3 posEnd;

        // State true moves from this Position to the linked one, and false moves back.
        if (State) {
            posStart = Position;
            posEnd = LinkedActionable.Position;
        }
        else {
            posStart = LinkedActionable.Position;
            posEnd = Position;
        }          

        // A ridden move starts after 0.1 s, an empty one after 1 s.
        yield return new WaitForSeconds((agent != null) ? 0.1f : 1);
        float progress = 0;
        while (progress <= 1)
        {
            // MovementCurve shapes progress along the path, and HeightCurve adds a vertical offset
            // centred on 0.5, so a curve value of 0.8 raises the platform by 0.3 units.
            var anim_position = Vector3.LerpUnclamped(posStart, posEnd, MovementCurve.Evaluate(progress));
            anim_position = new Vector3(
                anim_position.x,
                anim_position.y + (HeightCurve.Evaluate(progress) - 0.5f) * 1f,
                anim_position.z
            );
            target.localPosition = anim_position;

            // Progress grows by half the frame time, so a full move takes about 2 s; at 60 fps
            // that is about 0.0083 per frame, roughly 120 frames.
            progress += Time.deltaTime * 0.5f;
            yield return new WaitForEndOfFrame();
        }
        // Snaps to the exact end point, since the loop stops at its last progress value not above
        // 1 and may never evaluate exactly 1.
        target.localPosition = posEnd;

        if (agent)
        {
            // Removes index 0, the source added before the move, then turns the constraint off, puts the
            // agent on its grid point and restores Playing.
            pc.RemoveSource(0);
            pc.constraintActive = false;
            agent.localPosition = Helper.RoundToHalf(agent.localPosition);
            GameController.INSTANCE.Playing = true;
        }

        InTransition = false;
    }
    #endregion
    [HideInInspector] public bool InTransition;

    public void SelfActivation(bool enable)
    {
        // Ends the level only on deactivation, and only when the mask equals ID_EndLevel exactly;
        // any other tutorial sequence that ends gives play back once the intro is over.
        if(GameController.INSTANCE != null && !enable && IdMask == ID.ID_EndLevel)
        {
            GameController.INSTANCE.EndLevel();
        }
        else if (GameController.INSTANCE != null && GameController.INSTANCE.CinematiqueFinished)
        {
            GameController.INSTANCE.Playing = true;
        }
    }

}
