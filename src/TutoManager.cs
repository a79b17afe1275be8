/*
 * Shows a tutorial hint made of a hand image and a text, reachable through the static INSTANCE set
 * in Awake. Setup starts WaitAndPlayAnimation, which slides both elements into place and then lets
 * Update bob the hand. MoveCamera fades the hint out and back in. FadeOutClick also schedules the
 * object's destruction.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutoManager : MonoBehaviour
{
    public Image HandImage;
    public TextMeshProUGUI IndicationText;

    [Header("Hand")]
    public float Amplitude = 80f;
    public float Frequency = 1f;

    public static TutoManager INSTANCE;

    Vector3 _offsetPos;
    Vector3 _tempPos;
    Animator _playerAnimator;
    bool _playHandAnim = false;

    private void Awake()
    {
        INSTANCE = this;
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        MoveHand();
    }

    public void MoveCamera(Vector3 targetPos)
    {
        FadeOutClick();
        FadeInClick();
    }

    public void Setup(int type)
    {
        // Type 1 only moves the text to y 217; any other value also repositions and rotates the
        // hand, moves the text and changes its wording.
        if (type == 1)
        {
            StartCoroutine(WaitAndPlayAnimation(217f));
        }
        else
        {
            StartCoroutine(WaitAndPlayAnimation(70f));
            HandImage.rectTransform.anchoredPosition = new Vector2(-250f, 688f);
            HandImage.rectTransform.localEulerAngles = new Vector3(180f, 0f, 90f);
            IndicationText.rectTransform.anchoredPosition3D = new Vector3(354f, 164f, -185f);
            IndicationText.text = "Swipe om naar deze kant te kijken";
        }
    }

    void MoveHand()
    {
        if (_playHandAnim)
        {
            _tempPos = _offsetPos;
            // The sine has period 2 / Frequency seconds: with Frequency 1 and Amplitude 80, the
            // hand swings between 80 below and 80 above its base every 2 seconds.
            _tempPos.y += Mathf.Sin(Time.fixedTime * Mathf.PI * Frequency) * Amplitude;

            HandImage.transform.localPosition = _tempPos;
        }
    }

    private IEnumerator WaitAndPlayAnimation(float y)
    {
        yield return new WaitForSeconds(1f);
        float time = 0f;
        _offsetPos = HandImage.transform.localPosition;
        _tempPos = _offsetPos;
        _tempPos.y = 125f;

        Vector3 startTextPos = IndicationText.transform.localPosition;
        Vector3 destinationTextPos = IndicationText.transform.localPosition;
        destinationTextPos.y = y;
        // Vector3.Lerp clamps t at 1, so overshooting on the last frame still ends exactly on
        // target after about one second.
        while (time < 1f)
        {
            time += Time.deltaTime;
            HandImage.transform.localPosition = Vector3.Lerp(_offsetPos, _tempPos, time);
            IndicationText.transform.localPosition = Vector3.Lerp(startTextPos, destinationTextPos, time);
            yield return null;
        }

        // Re-reads the final position so the bobbing centres on where the slide ended.
        _offsetPos = HandImage.transform.localPosition;
        _playHandAnim = true;
    }

    public void FadeOutClick()
    {
        IndicationText.CrossFadeAlpha(0f, 0.4f, false);
        HandImage.CrossFadeAlpha(0f, 0.4f, false);
        _playHandAnim = false;
        // The destroy delay matches the 0.4-second fade.
        Destroy(gameObject, 0.4f);
    }

    void FadeInClick()
    {
        IndicationText.CrossFadeAlpha(1f, 0.1f, false);
        HandImage.CrossFadeAlpha(1f, 0.1f, false);
        _playHandAnim = true;
    }
}
