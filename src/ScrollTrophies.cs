/*
 * Builds a ring of trophy objects under this object's first child, gives the owned ones their
 * family material, and lets the player spin the ring by dragging. Init runs once, half a second
 * after Start. It places one trophy per prefab around a circle, then reads the owned collectibles
 * to unlock materials, fill both gauges and set both counters, and only then enables scrolling. On
 * release, OnMouseUp picks the nearest multiple of the snap angle and focuses the trophy there.
 * Update then eases the ring toward that angle each frame.
 */
using System.Collections.Generic;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScrollTrophies : MonoBehaviour
{
    [Header("Properties")]
    public List<GameObject> TrophiesPrefabList;
    public Material LockedMat;
    public Material UnlockedOrionMat;
    public Material UnlockedKalambiMat;
    public Material UnlockedTistiMat;

    [Header("UI")]
    public TextMeshProUGUI TrophyName;
    public TextMeshProUGUI TrophyNumberOne;
    public TextMeshProUGUI TrophyNumberTwo;
    public TextMeshProUGUI TrophyMaxNumber;
    public Image TrophyGaugeOne;
    public Image TrophyGaugeTwo;

    /// <summary>
    /// False while the ring eases toward a snap target, which is the only time Update animates; a
    /// new press sets it back to true and stops the easing.
    /// </summary>
    private bool _canDrag = true;
    /// <summary>
    /// Stays false until Init has built the ring, so drags and releases before that do nothing.
    /// </summary>
    private bool _canScroll;

    private int _trophyNumber;

    private int _selectedTrophy;

    [Range (5, 100)]
    public int Radius = 100;

    public string ArtefactName = "Totem";

    /// <summary>
    /// Degrees between neighbouring trophies: 360 divided by the count, e.g. 45 for eight.
    /// </summary>
    private float _snapAngle;
    private Vector3 _targetRotation;

    private List<GameObject> _trophiesList;

    private MenuTrophy _currentTrophy;

    public bool Inspecting;

    public string Found;
    public string NotFound;

    /// <summary>
    /// OnMouseUp indexes this by ring position, so it needs at least one entry per trophy.
    /// </summary>
    public string[] InfoTrophy;

    void Start ()
    {
        StartCoroutine (Init ());
    }

    void Update ()
    {
        if (!_canDrag)
        {
            // Keeps the target below 360, because localEulerAngles reads back within 0 to 360, and
            // an angle that reached 360 would come back as 0.
            if (_targetRotation.y == 360)
            {
                _targetRotation = new Vector3 (0, 359.9f, 0);
            }

            float rotDifference = transform.GetChild (0).localEulerAngles.y - _targetRotation.y;
            // Moves 10% of the remaining distance each frame, so the ring slows as it nears the
            // target.
            transform.GetChild (0).localEulerAngles = Vector3.Lerp (transform.GetChild (0).localEulerAngles, _targetRotation, 0.1f);
        }
    }

    void OnMouseDown ()
    {
        _canDrag = true;
    }

    void OnMouseDrag ()
    {
        if (_canScroll)
        {
            // Rotate reads this value as degrees, so each unit of horizontal mouse axis turns the
            // ring about 1.05 degrees around world up.
            float deltaRotation = Input.GetAxis ("Mouse X") * 60 * Mathf.Deg2Rad;
            transform.GetChild (0).Rotate (Vector3.up, -deltaRotation, Space.World);
        }
    }

    void OnMouseUp () 
    {
        if (!_canScroll)
        {
            return;
        }

        // Remainder of the angle within one snap step; past half a step the angle rounds up,
        // otherwise down. With eight trophies (45°), 130° leaves 40 and rounds to 135, while 100°
        // leaves 10 and rounds to 90.
        float disToClosest = transform.GetChild (0).localEulerAngles.y % (_snapAngle);
        if (disToClosest > _snapAngle / 2)
        {
            _targetRotation = new Vector3 (0, transform.GetChild (0).localEulerAngles.y + (_snapAngle - disToClosest), 0);
        }
        else
        {
            _targetRotation = new Vector3 (0, transform.GetChild (0).localEulerAngles.y - (transform.GetChild (0).localEulerAngles.y % _snapAngle), 0);
        }

        _canDrag = false;

        // Indices run opposite to the angle: with eight trophies, 90° is step 2 and index 6, and
        // 135° gives index 5. At 0° the subtraction gives 8, which wraps to 0; at 360° it already
        // gives 0.
        int trophyID = Mathf.FloorToInt (_targetRotation.y / (_snapAngle));
        trophyID = _trophyNumber - trophyID;

        if (trophyID == _trophyNumber)
        {
            trophyID = 0;
        }

        // Only one trophy is focused at a time, so the previous one is cleared before the new one
        // is set.
        _currentTrophy.Focused = false;
        _currentTrophy = _trophiesList[trophyID].GetComponent<MenuTrophy> ();
        _currentTrophy.Focused = true;

        _selectedTrophy = trophyID;

        string name = _trophiesList [_selectedTrophy].name.Replace ("(Clone)", string.Empty);
        name = ArtefactName + name.Substring (9);
        // The shown text is the found or not-found prefix followed by this trophy's info entry.
        string infoText = _trophiesList [_selectedTrophy].GetComponent<MenuTrophy> ().Locked ? NotFound : Found;
        infoText += InfoTrophy [_selectedTrophy];
        TrophyName.text = infoText;

    }

    /// <summary>
    /// Gives every trophy and child whose name contains a family name that family's material, and
    /// marks every trophy unlocked; the gauges and counters stay as they are.
    /// </summary>
    public void UnlockAll ()
    {
        foreach (GameObject t in _trophiesList)
        {
            if (t.name.Contains ("Orion"))
            {
                t.GetComponent<Renderer> ().material = UnlockedOrionMat;
            }
            else if (t.name.Contains ("Kalambi"))
            {
                t.GetComponent<Renderer> ().material = UnlockedKalambiMat;
            }
            else if (t.name.Contains ("Tisti"))
            {
                t.GetComponent<Renderer> ().material = UnlockedTistiMat;
            }

            t.GetComponent<MenuTrophy> ().Locked = false;

            if (t.transform.childCount > 0)
            {
                for (int i = 0; i < t.transform.childCount; i++)
                {
                    if (t.transform.GetChild (i).name.Contains ("Orion"))
                    {
                        t.transform.GetChild (i).GetComponent<Renderer> ().material = UnlockedOrionMat;
                    }
                    else if (t.transform.GetChild (i).name.Contains ("Kalambi"))
                    {
                        t.transform.GetChild (i).GetComponent<Renderer> ().material = UnlockedKalambiMat;
                    }
                    else if (t.transform.GetChild (i).name.Contains ("Tisti"))
                    {
                        t.transform.GetChild (i).GetComponent<Renderer> ().material = UnlockedTistiMat;
                    }

                }
            }
        }
    }

    public void GoForward ()
    {
        // Wraps past the last index to 0; with eight trophies, 7 becomes 0.
        _selectedTrophy++;
        if (_selectedTrophy >= _trophyNumber)
        {
            _selectedTrophy = 0;
        }
        GoToTrophy (_selectedTrophy);
    }

    public void GoBack ()
    {
        // Wraps below 0 to the last index; with eight trophies, 0 becomes 7.
        _selectedTrophy--;
        if (_selectedTrophy < 0)
        {
            _selectedTrophy = _trophyNumber - 1;
        }
        GoToTrophy (_selectedTrophy);
    }

    public void GoToTrophy (int index)
    {
        if (index < _trophyNumber)
        {
            StartCoroutine (RotateTo (new Vector3 (0, _snapAngle * (_trophyNumber - index), 0)));
        }
        else if (index > _trophyNumber)
        {
            StartCoroutine (RotateTo (new Vector3 (0, -_snapAngle, 0)));
        }
    }

    /// <summary>
    /// Eases the ring to the target as a release does; once it is within a degree, the release's
    /// snap focuses the trophy there and shows its text. A new press cancels the turn.
    /// </summary>
    private IEnumerator RotateTo (Vector3 targetRotation)
    {
        _targetRotation = targetRotation;
        _canDrag = false;

        yield return new WaitUntil (() => _canDrag || Mathf.Abs (transform.GetChild (0).localEulerAngles.y - _targetRotation.y) < 1);

        if (!_canDrag)
        {
            OnMouseUp ();
        }
    }

    /// <summary>
    /// Turns a +X offset of length radius by i snap steps about the up axis; with four trophies and
    /// radius 100, i = 1 gives center plus (0, 0, -100).
    /// </summary>
    Vector3 FindPointOnCircle (Vector3 center, int i, float radius)
    {
        return center + (Quaternion.AngleAxis (_snapAngle * i, Vector3.up) * (Vector3.right * radius));
    }

    private IEnumerator Init ()
    {
        // Scrolling stays disabled during this delay, since _canScroll is set only at the end.
        yield return new WaitForSeconds (0.5f);

        _trophiesList = new List<GameObject> ();

        TrophyGaugeOne.fillAmount = 0;
        TrophyGaugeTwo.fillAmount = 0;

        _trophyNumber = TrophiesPrefabList.Count;
        TrophyMaxNumber.text = "/" + _trophyNumber.ToString ();

        // One spacing value serves placement, snapping and index lookup alike.
        _snapAngle = 360f / _trophyNumber;

        for (int i = 0; i < _trophyNumber; i++)
        {
            Vector3 position = FindPointOnCircle (transform.GetChild (0).transform.position, i, Radius);

            // Trophies are parented to the ring child so rotating it carries them; every trophy
            // and child renderer starts with LockedMat.
            GameObject tempTrophy = Instantiate (TrophiesPrefabList[i], position, Quaternion.Euler (-90, 90, 0), transform.GetChild (0));
            tempTrophy.GetComponent<Renderer> ().material = LockedMat;

            MenuTrophy trophyComponent = tempTrophy.GetComponent<MenuTrophy> ();
            trophyComponent.Locked = true;
            // Stored in ring-local space so they stay valid as the ring turns; the focus point
            // lies on the same ray at 1.45 times the radius, e.g. 145 for radius 100.
            trophyComponent.RestPosition = transform.GetChild (0).InverseTransformPoint (position);
            trophyComponent.FocusPosition = transform.GetChild (0).InverseTransformPoint (FindPointOnCircle (transform.GetChild (0).transform.position, i, Radius * 1.45f));
            // IDs start at 1 and are compared with the collectible IDs below.
            trophyComponent.ID = i + 1;

            for (int c = 0; c < tempTrophy.transform.childCount; c++)
            {
                tempTrophy.transform.GetChild (c).GetComponent<Renderer> ().material = LockedMat;
            }

            _trophiesList.Add (tempTrophy);
        }

        int unlockNumber = 0;
        List<CollectibleSerializable> list = DataManager.INSTANCE.GetOwnedCollectibles ();
        // Every collectible is checked against every trophy; each ID match applies the family
        // material, sets Locked from Owned, adds a share to both gauges and counts once.
        foreach (CollectibleSerializable collect in list)
        {
            foreach (GameObject trophyInRing in _trophiesList)
            {
                MenuTrophy trophyComponent = trophyInRing.GetComponent<MenuTrophy> ();
                if (trophyComponent.ID == collect.ID)
                {
                    if (trophyInRing.name.Contains ("Orion"))
                    {
                        trophyInRing.GetComponent<Renderer> ().material = UnlockedOrionMat;
                    }
                    else if (trophyInRing.name.Contains ("Kalambi"))
                    {
                        trophyInRing.GetComponent<Renderer> ().material = UnlockedKalambiMat;
                    }
                    else if (trophyInRing.name.Contains ("Tisti"))
                    {
                        trophyInRing.GetComponent<Renderer> ().material = UnlockedTistiMat;
                    }

                    trophyComponent.Locked = !collect.Owned;
                    trophyInRing.GetComponent<Renderer> ().material.SetColor ("_Color", Color.white);

                    // With eight trophies each match adds 0.125, so five matches give 0.625.
                    TrophyGaugeOne.fillAmount += 1.0f / _trophyNumber;
                    TrophyGaugeTwo.fillAmount += 1.0f / _trophyNumber;

                    unlockNumber++;

                    for (int c = 0; c < trophyInRing.transform.childCount; c++)
                    {
                        if (trophyInRing.transform.GetChild (c).name.Contains ("Orion"))
                        {
                            trophyInRing.transform.GetChild (c).GetComponent<Renderer> ().material = UnlockedOrionMat;
                        }
                        else if (trophyInRing.transform.GetChild (c).name.Contains ("Kalambi"))
                        {
                            trophyInRing.transform.GetChild (c).GetComponent<Renderer> ().material = UnlockedKalambiMat;
                        }
                        else if (trophyInRing.transform.GetChild (c).name.Contains ("Tisti"))
                        {
                            trophyInRing.transform.GetChild (c).GetComponent<Renderer> ().material = UnlockedTistiMat;
                        }
                    }
                }
            }
        }

        // The first trophy starts focused, matching the ring's 0° angle, which OnMouseUp also maps
        // to index 0.
        _currentTrophy = _trophiesList[0].GetComponent<MenuTrophy> ();
        _currentTrophy.Focused = true;

        // Counts from 1 to 9 get a leading zero, so 5 shows as 05; zero and counts of 10 or more
        // are shown as they are.
        if (unlockNumber > 0 && unlockNumber < 10)
        {
            TrophyNumberOne.text = "0" + unlockNumber.ToString ();
            TrophyNumberTwo.text = "0" + unlockNumber.ToString ();
        }
        else
        {
            TrophyNumberOne.text = unlockNumber.ToString ();
            TrophyNumberTwo.text = unlockNumber.ToString ();
        }

        string name = _trophiesList [0].name.Replace ("(Clone)", string.Empty);
        // Drops the first nine characters of the prefab name and prefixes ArtefactName, so every
        // prefab name needs at least nine characters.
        name = ArtefactName + name.Substring (9);
        TrophyName.text = name;

        // Turns this whole object; the snapping reads only the ring child's own angle.
        transform.localEulerAngles = new Vector3 (0, 90, 0);

        _canScroll = true;
    }
}
