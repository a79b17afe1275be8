/*
 * Parent of a scene's tutorial dialogues, found by them with GetComponentInParent. It holds the
 * dialogue sequences (Tuto), counts progress through them, and owns the AudioSource that plays the
 * dialogue voices and the skip button. The dialogues do the counting: one that hands over to no
 * other actionable ends its sequence when destroyed (CurrentDialogueList up, CurrentDialogue back
 * to 0), any other one moves CurrentDialogue on. A dialogue that is not auto-started moves the
 * skip button in when shown, and out when hidden after LastDialogue was set, if CanShowSkipButton.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class DialogueManager : MonoBehaviour
{
    /// <summary>
    /// One tutorial sequence: its dialogues in the order they are shown.
    /// </summary>
    [System.Serializable]
    public class DialogueList
    {
        public List<DialogueBehavior> Dialogues;
    }

    public List<DialogueList> Tuto;

    public TargetPosition SkipDialogueButton;
    public bool CanShowSkipButton;

    /// <summary>
    /// Lets a click skip the text of a dialogue while its text animator does not take clicks.
    /// </summary>
    public bool CanBePass;

    /// <summary>
    /// Index of the shown dialogue inside the current sequence.
    /// </summary>
    public int CurrentDialogue { get; set; }

    /// <summary>
    /// Index of the current sequence in Tuto.
    /// </summary>
    public int CurrentDialogueList { get; set; }

    /// <summary>
    /// Set by a dialogue when it is hidden; the skip button then moves out.
    /// </summary>
    public bool LastDialogue { get; set; }
}
