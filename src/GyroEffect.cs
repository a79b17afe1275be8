/*
 * Sways a UI element with the device tilt: each frame its anchored position is its start position
 * plus the gyroscope offset that EffectsManager computes.
 */
using UnityEngine;

public class GyroEffect : MonoBehaviour
{
    private RectTransform _rectTransform;
    private Vector2 _startPosition;

    void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        _startPosition = _rectTransform.anchoredPosition;
    }

    void Update()
    {
        _rectTransform.anchoredPosition = _startPosition + EffectsManager.OffsetGyro;
    }
}
