/*
 * Blinks the eyes object forever: every blinkInterval seconds it flips their active state, then
 * flips it back after singleBlinkInterval.
 */
using UnityEngine;
using System.Collections;

public class Blinking : MonoBehaviour
{
    public GameObject eyes;

    public float blinkInterval = 2f;
    public float singleBlinkInterval = 0.15f;

    private bool bSwitch = true;

    private void Start()
    {
        StartCoroutine(Blink());
    }

    private void Update()
    {
    }

    private IEnumerator Blink()
    {
        while (true)
        {
            yield return new WaitForSeconds(blinkInterval);
            // Toggling instead of setting false means the eyes show between blinks only if bSwitch
            // starts true.
            bSwitch = !bSwitch;
            eyes.SetActive(bSwitch);

            yield return new WaitForSeconds(singleBlinkInterval);
            bSwitch = !bSwitch;
            eyes.SetActive(bSwitch);
        }
    }
}
