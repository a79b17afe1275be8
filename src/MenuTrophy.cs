/*
 * Animates a menu trophy mesh. Each frame it spins about the up axis, bobs on a sine wave and
 * eases between RestPosition and FocusPosition as Focused turns on and off. While Locked is false
 * it also drives the material's "_EmissiveMultiply" and "_Height" floats from a looping emission
 * curve and the focus amount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuTrophy : MonoBehaviour
{
    public int ID;

    public float RotationSpeed = 20;
    public float UPDownSpeed = 4;
    public float Height = 1.5f;

    public bool Locked = true;
    private bool _locked = true;

    private bool _focused = false;
    public bool Focused
    {
        set
        {
            if (value == true)
            {
                // Focusing restarts the emission curve at 0.7 instead of 0.
                emisiveTime = .7f;
            }
            _focused = value;


        }
    }

    private float _focusLerp;
    public Vector3 RestPosition;
    public Vector3 FocusPosition;

    public AnimationCurve EmissiveCurve = AnimationCurve.EaseInOut(0, 0.1f, 1, 1f);

    private Material _mat;

    [Range(0.1f, 2f)]
    [SerializeField] private float animationSpeed = 1f;

    [Range(0.5f, 5f)]
    public float TargetEmissive = 3;

    private Coroutine _fadetrophyCoroutine;


    private Vector3 _localPos;
    private void Start()
    {
        _mat = GetComponent<MeshRenderer>().material;
        _localPos = transform.localPosition;


    }

    /// <summary>
    /// Emission timer, advanced by animationSpeed per second and wrapped back to 0 once above 4. At
    /// speed 1, the first cycle after focusing lasts 3.3 s.
    /// </summary>
    private float emisiveTime;

    private void Update()
    {
        // Each frame closes 5% of the remaining gap, so the easing depends on frame rate: starting
        // from 0, it reaches about 0.51 after 14 frames.
        _focusLerp = Mathf.Lerp(_focusLerp, _focused ? 1 : 0, 0.05f);

        transform.Rotate(Vector3.up, RotationSpeed * Time.deltaTime);

        float valueY = Mathf.Sin(Time.time * UPDownSpeed);

        _localPos = Vector3.Lerp(RestPosition, FocusPosition, _focusLerp);
        // Only x and z follow the focus blend, and y is replaced by the bob, so the y of both
        // positions is ignored. With Height 1.5 the trophy moves between -1.5 and 1.5.
        transform.localPosition = new Vector3(_localPos.x, valueY * Height, _localPos.z);


        if (!Locked)
        {

            if (_locked)
            {
                _locked = false;
                _mat = GetComponent<MeshRenderer>().material;
            }



            // Unfocused, the emission is 0.1 × TargetEmissive, which is 0.3 at the default 3.
            // Focused, it follows the curve times TargetEmissive, which the default curve takes
            // from 0.3 to 3 over its first second.
            float currentEmissive = Mathf.Lerp(0.1f * TargetEmissive, EmissiveCurve.Evaluate(emisiveTime) * TargetEmissive, _focusLerp);

            // Focused, the height swings between 0.02 and 0.17 on a sine with a period of 2π
            // seconds. Unfocused, it is 0.
            float height = Mathf.Lerp(0, Mathf.Lerp(.02f, .17f, (Mathf.Sin(Time.time) + 1) / 2), _focusLerp);

            _mat.SetFloat("_EmissiveMultiply", currentEmissive);
            _mat.SetFloat("_Height", height);

            emisiveTime += Time.deltaTime * animationSpeed;

            if (emisiveTime > 4)
            {
                emisiveTime = 0;
            }


        }



    }



    IEnumerator FadeTrophy()
    {
        yield return new WaitUntil(() => _mat != null);

        Color colorFade = _mat.GetColor("_Color");
        // The current alpha picks the direction: at or below 0 it fades in to 1, otherwise out to
        // 0, closing 10% of the gap each frame.
        if (_mat.GetColor("_Color").a <= 0)
        {
            colorFade.a = 1;

            while (_mat.GetColor("_Color").a < 1)
            {
                _mat.SetColor("_Color", Color.Lerp(_mat.GetColor("_Color"), colorFade, .1f));
                yield return null;
            }
        }
        else
        {
            colorFade.a = 0;

            while (_mat.GetColor("_Color").a > 0)
            {
                _mat.SetColor("_Color", Color.Lerp(_mat.GetColor("_Color"), colorFade, .1f));
                yield return null;
            }
        }
        _fadetrophyCoroutine = null;
    }

    public void StartAnim()
    {
        _mat = GetComponent<MeshRenderer>().material;
        StartCoroutine(AnimCR());
    }

    IEnumerator AnimCR()
    {
        while (true)
        {

            while (emisiveTime < 4)
            {
                yield return null;
            }

            yield return null;

        }
    }
}
