/*
 * Runs a world-selection menu: each frame it swings a preview image sideways, lets a mouse drag
 * rotate the globe when the press landed on an object tagged "Pickup", and on release records the
 * world with the lowest z. When the WorldButton collider is enabled, the drag is blocked and the
 * globe spins, bobs and animates its material values instead. Setinfo makes one WorldSelection the
 * current one, fades the others and runs PanelWorldChange to cross-fade the panel text and sprite.
 * ShowInfo slides the panel in or out. Before either coroutine restarts, its stored handle is used
 * to stop the earlier run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Serialization;

public class WorldSelectBehavior : MonoBehaviour
{
    public List<Transform> Worlds;
    public List<WorldSelection> WorldsBehaviors;
    public List<Sprite> WorldsPreviewSprites;
    public Image WorldsPreviewImage;

    public RectTransform WorldRotator;
    private GyroEffect _worldRotatorEffects;
    public Camera Cam;

    public CanvasGroup WorldSelectPrefab;

    public TextMeshProUGUI PanelWorldText;
    public TextMeshProUGUI PanelWorldTextDescription;
    public Button GoToWortldButton;
    public Image PanelWorldInfo;

    public BoxCollider2D WorldButton;

    /// <summary>
    /// Set on press and compared while the button is held, so rotation starts only after the
    /// pointer has moved.
    /// </summary>
    private Vector3 _lastMouseClick;
    private bool _clickOnSphere;
    private Vector3 rayPoint;
    private Vector3 point;

    public float RotationSpeed = 30.0f;

    private Vector2 _targetPanel, _nextTargetPanel;
    
    /// <summary>
    /// _nextClosest is filled on mouse release with the world nearest on z.
    /// </summary>
    private Transform _closest, _nextClosest;

    private Coroutine _showInfoCR, _setInfoCR;

    public  RectTransform worldParent;
    
    [Range(0, 300)]
    public float PingPong;                                 // zorgt ervoor dat het plaatje heen en weer beweegt
    
    [Range(0, 1)]
    public float SpeedPingPong;                            // zorgt ervoor dat het plaatje heen en weer beweegt

    /// <summary>
    /// Null means nothing is selected; Setinfo uses that to slide the panel in, and FadeAll resets
    /// it.
    /// </summary>
    private WorldSelection _currentWorldSelected;

    /// <summary>
    /// Both keys hold value 0, so unless edited in the Inspector this curve returns 0 throughout;
    /// AthmoCurve likewise returns 1.
    /// </summary>
    public AnimationCurve PlanetCurve = AnimationCurve.EaseInOut(0, 0, 5, 0);
    public AnimationCurve AthmoCurve = AnimationCurve.EaseInOut(0, 1, 5, 1);

    public Material WorldMaterial;
    public Material WorldMaterialAthmo;

    public float AnimationSpeed;
    
    void Start()
    {
        _worldRotatorEffects = WorldRotator.GetComponent<GyroEffect>();

        PanelWorldText.text = string.Empty;

        _currentWorldSelected = null;
    }

    // Update is called once per frame
    void Update()
    {
        // Sin spans -1..1, so x swings between -PingPong and +PingPong; with SpeedPingPong 0.5 one
        // full swing takes about 12.6 seconds.
        float ping = Mathf.Sin(Time.time * SpeedPingPong) * PingPong;     // zorgt ervoor dat het plaatje heen en weer beweegt

        WorldsPreviewImage.rectTransform.anchoredPosition = new Vector2(ping, 0f);  // zorgt ervoor dat het plaatje heen en weer beweegt

        if (Input.GetMouseButtonDown(0))
        {
            _lastMouseClick = Input.mousePosition;

            Ray inputRay = Cam.ScreenPointToRay(Input.mousePosition);

            // When the ray hits nothing, _clickOnSphere keeps the false value set at the previous
            // release.
            if (Physics.Raycast(inputRay, out RaycastHit hit))
            {
                rayPoint = inputRay.origin;
                point = hit.point;

                _clickOnSphere = hit.transform.tag.Equals("Pickup") ? true : false;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // Dragging needs movement since the press, a press on a Pickup object, and a disabled
            // WorldButton.
            if ((_lastMouseClick - Input.mousePosition).magnitude > 0
                && _clickOnSphere && !WorldButton.enabled)
            {
                // The axis delta is scaled by RotationSpeed and Deg2Rad, and Rotate reads the
                // result as degrees: a Mouse X of 2 with speed 30 gives about 1.05 degrees.
                float rotationX = Input.GetAxis("Mouse X") * RotationSpeed * Mathf.Deg2Rad;
                float rotationY = Input.GetAxis("Mouse Y") * RotationSpeed * Mathf.Deg2Rad;

                // Rotating about world axes keeps horizontal drags spinning around screen-up,
                // whatever the globe's current tilt.
                WorldRotator.Rotate(Vector3.up, -rotationX, Space.World);
                WorldRotator.Rotate(Vector3.right, -rotationY, Space.World);
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            _clickOnSphere = false;

            // Starting at infinity lets the first world win. A strict comparison keeps the earlier
            // world on a tie, and an empty list leaves _nextClosest unchanged.
            Vector3 closestZ = Vector3.positiveInfinity;

            foreach (Transform world in Worlds)
            {
                if (world.position.z < closestZ.z)
                {
                    _nextClosest = world;
                    closestZ = world.position;
                }
            }
        }

        if (WorldButton.enabled)
        {
            WorldMaterial.SetFloat("_RimPower", PlanetCurve.Evaluate(Time.time * AnimationSpeed));
            WorldMaterialAthmo.SetFloat("_AthmosphereRange", AthmoCurve.Evaluate(Time.time * AnimationSpeed));
            
            WorldRotator.Rotate(Vector3.up, 0.05f, Space.World);
            // LerpUnclamped with a sine from -1 to 1 gives y values from 0.30 to 0.40; x and z are
            // held at 0.
            WorldRotator.localPosition = new Vector3(0, Mathf.LerpUnclamped(0.35f, 0.4f, Mathf.Sin(Time.time * SpeedPingPong)));
        }
        else
        {
            // Evaluating at time 0 puts both material values back at the curves' starting values.
            WorldMaterial.SetFloat("_RimPower", PlanetCurve.Evaluate(0));
            WorldMaterialAthmo.SetFloat("_AthmosphereRange", AthmoCurve.Evaluate(0));
        }
    }
    
    /// <summary>
    /// -25 degrees of yaw is the rest orientation; the call does nothing when no rotator is
    /// assigned.
    /// </summary>
    public void ResetRotation()
    {
        if (WorldRotator != null)
            WorldRotator.localEulerAngles = new Vector3(0, -25f, 0);
    }

    /// <summary>
    /// Stopping the running slide first keeps a show and a hide from moving the panel in the same
    /// frames.
    /// </summary>
    public void ShowInfo(bool show)
    {
        if (_showInfoCR != null)
        {
            StopCoroutine(_showInfoCR);
            _showInfoCR = null;
        }

        _showInfoCR = StartCoroutine(ShowInfoCR(show));
    }

    // ReSharper disable once MemberCanBePrivate.Global
    public void HidePanelWorld()
    {
    }

    public void GoToWorld()
    {
        if (_currentWorldSelected != null)
        {
            _currentWorldSelected.GoToLevelSelection();
        }
    }

    /// <summary>
    /// The sound plays on every call, even when the same world is picked again; the panel slides in
    /// only when nothing was selected before.
    /// </summary>
    public void Setinfo(WorldSelection selectedWorld)
    {
        MainMenuManager.INSTANCE.PlaySound(MainMenuManager.SoundType.Info);
        if (_currentWorldSelected == null)
        {
            ShowInfo(true);
        }

        // Picking the already selected world returns before the fades and panel change run again.
        if (selectedWorld == _currentWorldSelected)
        {
            return;
        }

        _currentWorldSelected = selectedWorld;

        if (_setInfoCR != null)
        {
            StopCoroutine(_setInfoCR);
            _setInfoCR = null;
        }

        foreach (WorldSelection worldBehaviors in WorldsBehaviors)
        {
            if (worldBehaviors != _currentWorldSelected)
            {
                worldBehaviors.Fade(false);
            }
            else
            {
                worldBehaviors.Fade(true);
            }
        }

        // Any panel change still running was stopped above, so only one cross-fade ever drives
        // WorldSelectPrefab.alpha.
        _setInfoCR = StartCoroutine(PanelWorldChange(selectedWorld.WorldSelected,
                                                     selectedWorld.MyClosest.position));
    }

    /// <summary>
    /// Clearing the selection makes the next Setinfo call slide the panel in again.
    /// </summary>
    public void FadeAll(bool fade)
    {
        _currentWorldSelected = null;

        foreach (WorldSelection worldBehaviors in WorldsBehaviors)
        {
            worldBehaviors.Fade(fade);
        }
    }

    private IEnumerator PanelWorldChange(PlayerDataSerializable.WorldsName worldSelected, Vector3 worldPos)
    {
        // The panel fades out only when it is nearly fully visible. Each frame keeps 80% of alpha,
        // so 1 falls below 0.01 after about 21 frames, and the duration depends on frame rate.
        if (WorldSelectPrefab.alpha > 0.98f)
        {
            var alpha = 1.0f;
            
            float time = 0.5f;

            while (alpha > 0.01f)
            {
                WorldSelectPrefab.alpha = alpha;

                alpha = Mathf.Lerp(alpha, 0f, 0.2f);

                time -= Time.deltaTime;

                yield return null;
            }
        }

        yield return new WaitForSeconds(0.15f);

        // Each known world uses a fixed sprite index, so WorldsPreviewSprites needs at least three
        // entries in the order Orion, Kalambi, Tisti. The default case clears only the title and
        // keeps the description and sprite.
        switch (worldSelected)
        {
            case PlayerDataSerializable.WorldsName.Orion:
            {
                PanelWorldText.GetComponent<TextAnimatorTMPro>().SetTextToDisplay("Orion");
                PanelWorldTextDescription.GetComponent<TextAnimatorTMPro>().SetTextToDisplay("De academie van Orion is waar nieuwe rekruten van de Orion orde worden opgeleid tot volwaardige leden van de Orde!");
                    PanelWorldText.GetComponent<TextAnimatorTMPro>().StartAnim();
                PanelWorldTextDescription.GetComponent<TextAnimatorTMPro>().StartAnim();
                
                WorldsPreviewImage.sprite = WorldsPreviewSprites[0];
                break;
            }
            case PlayerDataSerializable.WorldsName.Kalambi:
            {
                PanelWorldText.GetComponent<TextAnimatorTMPro>().SetTextToDisplay("Kalambi");
                PanelWorldTextDescription.GetComponent<TextAnimatorTMPro>().SetTextToDisplay("De Kalambi vlakte is een oude woestijn die ooit bewoond werd door een erg geavanceerde bevolking. Nu blijven er enkel verlaten gebouwen en zand over.");
                    PanelWorldText.GetComponent<TextAnimatorTMPro>().StartAnim();
                PanelWorldTextDescription.GetComponent<TextAnimatorTMPro>().StartAnim();
                
                WorldsPreviewImage.sprite = WorldsPreviewSprites[1];
                break;
            }
            case PlayerDataSerializable.WorldsName.Tisti:
            {
                PanelWorldText.GetComponent<TextAnimatorTMPro>().SetTextToDisplay("Tisti");
                PanelWorldTextDescription.GetComponent<TextAnimatorTMPro>().SetTextToDisplay("Tisti is het meeste onherbergzame gebied van Malmek. Deze moeilijk te navigeren jungle rond een vulkaan is bijna niet verkend door de Orion orde. Oppassen dus!");
                    PanelWorldText.GetComponent<TextAnimatorTMPro>().StartAnim();
                PanelWorldTextDescription.GetComponent<TextAnimatorTMPro>().StartAnim();
                
                WorldsPreviewImage.sprite = WorldsPreviewSprites[2];

                break;
            }
            default:
            {
                PanelWorldText.text = string.Empty;
                break;
            }
        }

        yield return new WaitForSeconds(0.1f);

        // The gap to 1 shrinks by 20% each frame, so about 21 frames pass; alpha is left near
        // 0.988, not exactly 1, so a later ShowInfo(true) does not take its early exit.
        var fadeInAlpha = 0f;

        while (fadeInAlpha < 0.99f)
        {
            WorldSelectPrefab.alpha = fadeInAlpha;

            fadeInAlpha = Mathf.Lerp(fadeInAlpha, 1f, 0.2f);

            yield return null;
        }

        yield return new WaitForSeconds(0.2f);

        // The button becomes interactable only after the new text and sprite have faded in.
        GoToWortldButton.interactable = true;

        _setInfoCR = null;
    }

    private IEnumerator ShowInfoCR(bool show)
    {
        // The early exit needs alpha to be exactly 1 or exactly 0.
        if ((WorldSelectPrefab.alpha == 1 && show) 
            || (WorldSelectPrefab.alpha == 0 && !show))
        {
            _showInfoCR = null;
            yield break;
        }

        float fade;

        if (!show)
        {
            fade = 1;

            // Aiming slightly below 0 makes fade cross 0 after about 88 frames at 10% per step.
            // Meanwhile worldParent slides from x 200 to 0 and the panel eases toward (-1910,
            // -490).
            while (fade > 0)
            {
                worldParent.anchoredPosition = Vector3.Lerp(Vector3.zero, new Vector3(200, 0, 0), fade);
                WorldSelectPrefab.GetComponent<RectTransform>().anchoredPosition = Vector3.Lerp(WorldSelectPrefab.GetComponent<RectTransform>().anchoredPosition,
                                                                                                     new Vector3(-1910, -490, 0), 0.1f);
                fade = Mathf.Lerp(fade, -0.0001f, 0.1f);

                WorldSelectPrefab.alpha = fade;
                yield return null;
            }
        }
        else
        {
            fade = 0;

            // Aiming slightly above 1 ends the loop. worldParent moves out to x 200 while the
            // panel eases toward (-910, -490).
            while (fade < 1)
            {
                worldParent.anchoredPosition = Vector3.Lerp(Vector3.zero, new Vector3(200, 0, 0), fade);
                WorldSelectPrefab.GetComponent<RectTransform>().anchoredPosition = Vector3.Lerp(WorldSelectPrefab.GetComponent<RectTransform>().anchoredPosition,
                                                                                                     new Vector3(-910, -490, 0), 0.1f);
                fade = Mathf.Lerp(fade, 1.0001f, 0.1f);
                WorldSelectPrefab.alpha = fade;
                yield return null;
            }
        }

        // The handle is cleared only at the end, so ShowInfo knows no slide is running.
        _showInfoCR = null;
    }
}
