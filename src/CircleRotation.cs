/*
 * Turns a UI dial into a colour picker for either hair or skin, chosen by ParameterName. Start
 * reads the saved colour ID from DataManager for the player's sex, points the dial at that segment
 * and tints the chosen materials. KnobDown, KnobDrag and KnobEndDrag rotate the dial by pointer,
 * and SelectRandomColor spins it in a coroutine. Both paths end in KnobEndDrag, which snaps to the
 * nearest segment, applies and saves the colour, and logs an event. Update eases the dial toward
 * the snapped angle whenever _drag is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CircleRotation : MonoBehaviour {

    public Camera Cam;

    public Material PlayerMaleMat;
    public Material PlayerFemaleMat;
    public Material PlayerMaleMatMenu;
    public Material PlayerFemaleMatMenu;

    public List<Color> ColorsList;
    public List<Image> ColorsImage;

    int _colorNumber;

    private Vector2 _mousePos;
    /// <summary>
    /// Pointer angle relative to the dial's own right axis at press time, so KnobDrag keeps that
    /// offset instead of making the dial jump under the pointer.
    /// </summary>
    private float _angleStart;

    /// <summary>
    /// Snapped rest angle that Update eases the dial toward; only z is used.
    /// </summary>
    private Vector3 _targetRotation;
    /// <summary>
    /// True while the pointer or the random spin drives the dial; it stops Update's easing so the
    /// two don't fight over the rotation.
    /// </summary>
    private bool _drag;

    private RectTransform _rectTransform;
    public float MaxRandomRotationSpeed = 2000.0F;
    Coroutine randomRatation;

    /// <summary>
    /// Degrees per colour segment: with 8 colours each segment is 45 degrees.
    /// </summary>
    float _colorAngle;

    float _rotationSpeed;

    Material _selectedMaterial;
    Material _selectedMaterialMenu;
    int _currentColorID;

    /// <summary>
    /// Shader colour property to write; only "_HairColor" and "_SkinColor" are handled, and the
    /// value also picks which saved ID and event name are used.
    /// </summary>
    public string ParameterName = "_HairColor";

    // Use this for initialization
    void Start () {
        Cam = FindObjectOfType<Camera>();
        _rectTransform = GetComponent<RectTransform>();

        _colorNumber = ColorsList.Count;
        _colorAngle = 360f / _colorNumber;

        _rotationSpeed = MaxRandomRotationSpeed;
        

        // Indexes ColorsList by the image index, so ColorsList needs at least as many entries as
        // ColorsImage.
        for (int i = 0; i < ColorsImage.Count; i++)
        {
            ColorsImage[i].color = ColorsList[i];
        }

        if (DataManager.INSTANCE.GetPlayerSex() == PlayerDataSerializable.PlayerSex.Male)
        {
            _selectedMaterial = PlayerMaleMat;
            _selectedMaterialMenu = PlayerMaleMatMenu;

            if (ParameterName=="_HairColor")
            {
                // Points the dial at the saved segment: with 8 colours and saved ID 3 the target
                // is 135 degrees, and Update then turns the dial there.
                _targetRotation = new Vector3(0f, 0f, Mathf.FloorToInt(DataManager.INSTANCE.GetHairColorID() * _colorAngle));
                _selectedMaterial.SetColor(ParameterName, ColorsList[DataManager.INSTANCE.GetHairColorID()]);
                _selectedMaterialMenu.SetColor(ParameterName, ColorsList[DataManager.INSTANCE.GetHairColorID()]);

                PlayerMaleMatMenu.SetColor(ParameterName, ColorsList[DataManager.INSTANCE.GetHairColorID()]);
            }
            else if (ParameterName == "_SkinColor")
            {
                _targetRotation = new Vector3(0f, 0f, Mathf.FloorToInt(DataManager.INSTANCE.GetSkinColorID() * _colorAngle));
                _selectedMaterial.SetColor(ParameterName, ColorsList[DataManager.INSTANCE.GetSkinColorID()]);
                _selectedMaterialMenu.SetColor(ParameterName, ColorsList[DataManager.INSTANCE.GetSkinColorID()]);

                PlayerMaleMatMenu.SetColor(ParameterName, ColorsList[DataManager.INSTANCE.GetSkinColorID()]);
            }
        }
        else if (DataManager.INSTANCE.GetPlayerSex() == PlayerDataSerializable.PlayerSex.Female)
        {
            _selectedMaterial = PlayerFemaleMat;
            _selectedMaterialMenu = PlayerFemaleMatMenu;

            if (ParameterName == "_HairColor")
            {
                _targetRotation = new Vector3(0f, 0f, Mathf.FloorToInt(DataManager.INSTANCE.GetGirlHairColorID() * _colorAngle));
                _selectedMaterial.SetColor(ParameterName, ColorsList[DataManager.INSTANCE.GetGirlHairColorID()]);

                PlayerFemaleMatMenu.SetColor(ParameterName, ColorsList[DataManager.INSTANCE.GetGirlHairColorID()]);
                _selectedMaterialMenu.SetColor(ParameterName, ColorsList[DataManager.INSTANCE.GetGirlHairColorID()]);
            }
            else if (ParameterName == "_SkinColor")
            {
                _targetRotation = new Vector3(0f, 0f, Mathf.FloorToInt(DataManager.INSTANCE.GetGirlSkinColorID() * _colorAngle));
                _selectedMaterial.SetColor(ParameterName, ColorsList[DataManager.INSTANCE.GetGirlSkinColorID()]);

                PlayerFemaleMatMenu.SetColor(ParameterName, ColorsList[DataManager.INSTANCE.GetGirlSkinColorID()]);
                _selectedMaterialMenu.SetColor(ParameterName, ColorsList[DataManager.INSTANCE.GetGirlSkinColorID()]);
            }
        }
    }

    private void Update() {
        if (!_drag) {
            // Compares to one decimal so the easing stops once close enough: 134.96 and 135.0 both
            // round to 135.0.
            if (Mathf.Round(_rectTransform.localEulerAngles.z * 10) / 10 != Mathf.Round(_targetRotation.z * 10) / 10) {

                // Fix for angle bug
                if (_targetRotation.z == 360) {
                    // localEulerAngles reports z from 0 up to below 360, so a target of exactly
                    // 360 would never match and the easing would never stop; 359.9 can be reached.
                    _targetRotation = new Vector3(0f, 0f, 359.9f);
                }

                // Moves a tenth of the remaining distance each frame, so the dial slows as it
                // nears the target.
                _rectTransform.localEulerAngles = Vector3.Lerp(_rectTransform.localEulerAngles, _targetRotation, .1f);
            }
        }
    }

    public void KnobDown() {

        // Stop random rotation coroutine
        if (randomRatation != null)
        {
            StopCoroutine(randomRatation);
            randomRatation = null;
            // Snaps to the segment where the interrupted spin stopped, saves it and clears _drag.
            KnobEndDrag();
        }

        _mousePos = Input.mousePosition;
        Vector2 _mouseDirection = (_mousePos - (Vector2)Cam.WorldToScreenPoint(_rectTransform.position)).normalized;

        _angleStart = Vector2.SignedAngle(_rectTransform.right, _mouseDirection);
    }

    public void KnobDrag() {
        _drag = true;
        _mousePos = Input.mousePosition;
        Vector2 _mouseDirection = (_mousePos - (Vector2)Cam.WorldToScreenPoint(_rectTransform.position)).normalized;

        float _angle = Vector2.SignedAngle(Vector2.right, _mouseDirection);

        // With the dial at R when pressed and the pointer then at P, _angleStart is P minus R; a
        // pointer now at Q gives R plus (Q minus P), so the dial turns by exactly the pointer's
        // sweep.
        _rectTransform.localEulerAngles = new Vector3(0f, 0f, _angle - _angleStart);
    }

    public void KnobEndDrag() {
        float _angle = 360f / _colorNumber;
        float _rem = _rectTransform.localEulerAngles.z % _angle;
        // Rounds to the nearest segment boundary: with 90-degree segments, 130 leaves 40 and
        // rounds down to 90, while 140 leaves 50 and rounds up to 180.
        if (_rem > _angle / 2)
            _targetRotation = new Vector3(0f, 0f, _rectTransform.localEulerAngles.z + (_angle - _rem));
        else
            _targetRotation = new Vector3(0f, 0f, _rectTransform.localEulerAngles.z - (_rectTransform.localEulerAngles.z % _angle));
        _drag = false;


        // Boundary angle divided by segment size gives the index; with four colours, 350 rounds up
        // to 360 and gives 4, which wraps to 0.
        int _colorID = Mathf.FloorToInt(_targetRotation.z / _colorAngle);
        if (_colorID == _colorNumber)
        {
            _colorID = 0;
        }

        if(_colorID < ColorsList.Count)
        {
            _selectedMaterial.SetColor(ParameterName, ColorsList[_colorID]);
            _selectedMaterialMenu.SetColor(ParameterName, ColorsList[_colorID]);
        }

        // SaveColor and the event below both read _currentColorID, so it is set first.
        _currentColorID = _colorID;
        SaveColor();

       
        // Logs the pick, when an event logger instance exists, with an event name per parameter
        // and the colour's string form.
        if(ParameterName == "_HairColor")
        {
            if (FirebaseEvents.Instance != null)
                FirebaseEvents.Instance.ColorChoice("karakter_haarkleur", ColorsList[_currentColorID].ToString());
        }
        else if(ParameterName == "_SkinColor")
        {
            if (FirebaseEvents.Instance != null)
                FirebaseEvents.Instance.ColorChoice("karakter_huidskleur", ColorsList[_currentColorID].ToString());
        }
    }

    /// <summary>
    /// Only switches which material pair later picks write to; it neither recolours them nor moves
    /// the dial.
    /// </summary>
    public void SetSelectedMaterial(bool male)
    {
        if(male)
        {
            _selectedMaterial = PlayerMaleMat;
            _selectedMaterialMenu = PlayerMaleMatMenu;
        }
        else
        {
            _selectedMaterial = PlayerFemaleMat;
            _selectedMaterialMenu = PlayerFemaleMatMenu;
        }

    }

    public void SelectRandomColor()
    {
        // Stops Update's easing while the coroutine turns the dial; KnobEndDrag clears it when the
        // spin ends.
        _drag = true;

        // Stops an earlier spin so only one coroutine drives the dial.
        if (randomRatation != null)
        {
            StopCoroutine(randomRatation);
            randomRatation = null;
        }
        
        randomRatation = StartCoroutine(RandomColor());
    }

    /// <summary>
    /// Stores the current ID and its colour through the hair or skin setter for the player's sex;
    /// any sex other than Male goes to the girl setters.
    /// </summary>
    public void SaveColor()
    {
        if (ParameterName == "_HairColor")
        {
            if (DataManager.INSTANCE.GetPlayerSex() == PlayerDataSerializable.PlayerSex.Male)
                DataManager.INSTANCE.SetHairColor(ColorsList[_currentColorID], _currentColorID);
            else
                DataManager.INSTANCE.SetHairGirlColor(ColorsList[_currentColorID], _currentColorID);

            print("_HairColor ID" + _currentColorID);

        }
        else if (ParameterName == "_SkinColor")
        {
            if (DataManager.INSTANCE.GetPlayerSex() == PlayerDataSerializable.PlayerSex.Male)
                DataManager.INSTANCE.SetSkinColor(ColorsList[_currentColorID], _currentColorID);
            else
                DataManager.INSTANCE.SetSkinGirlColor(ColorsList[_currentColorID], _currentColorID);

            print("_SkinColor ID" + _currentColorID);
        }
    }

    IEnumerator RandomColor()
    {
        _rotationSpeed = MaxRandomRotationSpeed;

        // Random duration between 0.5 and 2 seconds; the direction is 0 or 1 because the int upper
        // bound is exclusive.
        float randomTime = Random.Range(0.5f, 2);
        float currentTime = 0;

        int randomDir = Random.Range(0, 2);

        while (currentTime < randomTime)
        {
            // Speed falls linearly from the maximum to about zero over the duration: with 2000 and
            // 1 second it drops by 2000 per second.
            _rotationSpeed -= Time.deltaTime * MaxRandomRotationSpeed / randomTime;

            currentTime += Time.deltaTime;
            SimulateKnobDrag(randomDir);

            yield return null;
        }


        // Snaps to a segment, applies and saves its colour, and clears _drag.
        KnobEndDrag();
    }

    private void SimulateKnobDrag(int randomDir)
    {

        // Turns by deltaTime times the current speed in degrees each frame, one way for 0 and the
        // other way for 1.
        if(randomDir == 0)
        {
            _rectTransform.Rotate(_rectTransform.forward * Time.deltaTime * _rotationSpeed);
        }

        else
        {
            _rectTransform.Rotate(-_rectTransform.forward * Time.deltaTime * _rotationSpeed);
        }

    }

}
