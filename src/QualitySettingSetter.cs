/*
 * Chooses a graphics quality level from system memory in megabytes when the object awakes: under
 * 1300 gets level 0, under 3000 level 1, and otherwise level 2.
 */
using UnityEngine;

public class QualitySettingSetter : MonoBehaviour
{
    void Awake()
    {
        int memorySize = SystemInfo.systemMemorySize;

        if (memorySize < 3000)
        {
            if (memorySize < 1300)
            {
                QualitySettings.SetQualityLevel(0);
            }
            else
            {
                QualitySettings.SetQualityLevel(1);
            }

            // Both lower tiers also deactivate every ExtraEffects object, so 2000 MB gets level 1
            // without them.
            GameObject[] extraEffectsToSupress = GameObject.FindGameObjectsWithTag("ExtraEffects");

            foreach (GameObject extraEffect in extraEffectsToSupress)
            {
                extraEffect.SetActive(false);
            }
        }
        else
        {
            QualitySettings.SetQualityLevel(2);
        }
    }
}
