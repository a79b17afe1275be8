/*
 * A tutorial dialogue shown from menu code: a TutoBehavior that can be shown or hidden on demand.
 * ShowDialogue goes through ShowCR, so WaitBeforeShow is honoured as when an actionable shows it.
 */
public class DialogueBehavior : TutoBehavior
{
    public void ShowDialogue(bool show)
    {
        StartCoroutine(ShowCR(show));
    }
}
