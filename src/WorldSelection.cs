/*
 * Makes a menu world model tappable. A press on a "Pickup"-tagged collider records the pointer,
 * and a release within dragTreshold pixels counts as a tap; the tap reaches WorldSelect.Setinfo
 * when this world is unlocked and the hit object is a WorldSelection for the same world.
 * CheckUnlock reads the unlock flag from DataManager and swaps the material, and Fade animates
 * emission on unlocked worlds. Each instance raycasts on every click, so comparing WorldSelected
 * picks the matching one.
 */
using System;
using System.Collections;
using UnityEngine;

public class WorldSelection : MonoBehaviour
{
    #region Variables

    public Material WorldMat;
    public Material WorldLockedMat;
    public bool Unlocked;
    public MainMenuManager MenuManager;
    public string SceneToLoad;
    public PlayerDataSerializable.WorldsName WorldSelected;
    public Camera MainCamera;
    private Transform hitTransform;
    private MeshRenderer _meshRenderer;
    private Vector3 _lastMouseClick;
    public WorldSelectBehavior WorldSelect;
    public Transform MyClosest;
    private Coroutine _fading;
    public float dragTreshold = 125;
    private float _emissiveTarget;
    private Collider _collider;
    #endregion

    #region Functions

    private void Awake()
    {
        _meshRenderer = GetComponent<MeshRenderer>();
        _collider = GetComponent<Collider>();
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                hitTransform = hit.transform;
                // Other hits leave the previous press position in place for the release test.
                if (hitTransform.tag.Equals("Pickup"))
                    _lastMouseClick = Input.mousePosition;
            }
            else
            {
                hitTransform = null;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Example: a release 100 pixels from the press, under the default 125, counts as a tap
            // rather than a drag.
            if (((_lastMouseClick - Input.mousePosition).magnitude) < dragTreshold)
            {
                // Disabling the collider is enough to block selection.
                if (Unlocked && hitTransform != null &&
                    hitTransform.GetComponent<WorldSelection>() != null && hitTransform.GetComponent<WorldSelection>().WorldSelected == WorldSelected && _collider.enabled)
                {
                    WorldSelect.Setinfo(this);
                }
            }
        }
    }

    public void GoToLevelSelection()
    {
        // The analytics path ends with the lowercased world name.
        MainMenuManager.INSTANCE.AnalyticsMenu("/spelen/wereld_gebieden/" + WorldSelected.ToString().ToLower());
        MenuManager.LoadLevel(SceneToLoad);
    }

    public void CheckUnlock()
    {
        if (DataManager.INSTANCE != null)
        {
            // Fetched again in case this runs before Awake.
            if (_meshRenderer == null)
            {
                _meshRenderer = GetComponent<MeshRenderer>();
            }

            Unlocked = DataManager.INSTANCE.GetUnlockWorld(WorldSelected);
            if (Unlocked)
            {
                _meshRenderer.material = WorldMat;
            }
            else
            {
                _meshRenderer.material = WorldLockedMat;
            }
        }
    }

    /// <summary>
    /// Only unlocked worlds fade; a running fade is stopped first so only one coroutine writes the
    /// material.
    /// </summary>
    public void Fade(bool fade)
    {
        if (Unlocked)
        {
            if (_fading != null)
                StopCoroutine(_fading);

            _fading = StartCoroutine(WorldFade(fade));
        }
    }

    IEnumerator WorldFade(bool fade)
    {
        var target = fade ? 1 : 0;
        var emissive = _meshRenderer.material.GetFloat("_EmissionStrength");

        if (fade)
        {
            // Emission closes 5% of the remaining gap per frame and stops just under 1.
            while (emissive <= target * 0.999f)
            {
                _meshRenderer.material.SetFloat("_EmissionStrength", emissive);
                // Brightness follows emission: 0 maps to half white, 1 to full white.
                _meshRenderer.material.SetColor("_Color", Color.white * (emissive / 2 + 0.5f));
                emissive = Mathf.Lerp(emissive, target, 0.05f);
                yield return null;
            }
        }
        else
        {
            while (emissive >= target)
            {
                _meshRenderer.material.SetFloat("_EmissionStrength", emissive);
                _meshRenderer.material.SetColor("_Color", Color.white * (emissive / 2 + 0.5f));
                emissive = Mathf.Lerp(emissive, target, 0.05f);
                yield return null;
            }
        }

        // Clearing the handle lets Fade know no fade is running.
        _fading = null;
    }
    #endregion
}
