/*
 * Marks an actionable as the next target: ShownIndicator shows or hides its indicator object.
 */
using UnityEngine;

public class TargetIndicator : MonoBehaviour
{
    public GameObject Indicator;

    public void ShownIndicator(bool show)
    {
        Indicator.SetActive(show);
    }
}
