using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Animations;
using Vuforia;

// This class processes raw touch inputs and sends the computed values to the camera and player
public class PlayerInput : MonoBehaviour
{
    public GameObject ParticleTap;
    public Transform CameraLocator;
    [HideInInspector]
    public Transform CameraTarget;
    [HideInInspector]
    public Transform CameraFollower;    
    
    private Transform _thisTransform;
    public Transform CameraTransform;
    private Transform _mainCameraTransform;
    private PlayableDirector _playableDirector;
    private Coroutine _cinematicCoroutine;
    private Coroutine _tutoCoroutine;
    private Coroutine _transitionCoroutine;
    public Transform[] CameraFocusLocators;
    private ConstraintSource _constraintSourceTarget;
    private ConstraintSource _constraintSourceMenu;
    private ConstraintSource[] _constraintSources;
    private ParentConstraint _parentConstraint;
    private PositionConstraint _targetPositionConstraint;

    private bool _menuIsOpened;
    private bool _debugTPEnabled;

    public enum CameraMode{Game, TurnAround, Cinematic};

    private GameObject _clickTuto;
    private GameObject _cameraTuto;

    private Vector2 _startRotatorsRotation;
    private Vector2 _directionSwipeTuto = Vector2.zero;

    [SerializeField] private LayerMask _layerMask;

    // inpue values used for tactile screens
    [Range(0, 100)]
    [SerializeField] private float _dragTreshold = 10;
    public Vector2 _dragSensitivity = new Vector2(0.2f, 0.2f);
    private float _inputStack;
    // the max angle the camera can angle vertically
    [Range(0, 360)]
    [SerializeField] public float _cameraMinAngle = 1;
    [Range(0, 360)]
    [SerializeField] private float _cameraMaxAngle = 1;
    // the normal mode the camera is on, starts with the cinematic mode 
    [SerializeField] private CameraMode ModeCamera = CameraMode.Cinematic;
    // the value for the auto rotation speed of the camera
    [Range(-20, 20)]
    [SerializeField] public float CameraTurnRate = 1;
    // the speed of transition when the camera goes on the menu
    [Range(0, 2)]
    [SerializeField] public float CameraTransitionSpeed = 0.5f;

    // how long it takes for the camera to refocus on the player, used for tuto teleport (not used)
    [Range(0, 2)]
    [SerializeField] public float CameraFollowingPlayerTransition = 0.01f;

    private Vector3 _startRotationFixedPoint;

    // camera target position saved when entering the turnaround mode, restored when going back to game mode
    private Vector3 _cameraIdleStartingPoint;

    private int _currentlyFocused;

    private float _stackTeleportDebug;

    private PlayerAgent _playerAgent;

    private void Start()
    {
        _playerAgent = GetComponent<PlayerAgent>();
        _thisTransform = GetComponent<Transform>();
        _currentlyFocused = -2;
        // setting up the camera constraints for menu mode mode and normal mode
        // currently : normal mode follws the player, menu mode is static on the opposite side of the room
        _parentConstraint = Camera.main.GetComponent<ParentConstraint>();
        if (_parentConstraint == null)
        {
            _parentConstraint = Camera.main.transform.parent.GetComponent<ParentConstraint>();
        }
        _constraintSourceTarget = _parentConstraint.GetSource(1);
        _constraintSourceMenu = new ConstraintSource();
        _constraintSourceMenu.sourceTransform = CameraFocusLocators[1];
        _constraintSourceMenu.weight = 1;
        SetCameraMode(CameraMode.Cinematic);
        if (DataManager.INSTANCE != null)
        {
            _dragSensitivity.x = DataManager.INSTANCE.GetCameraSensitivity();
        }
    }

    private void LateUpdate()
    {
    }

    // I find this code quite odd, it should still be good for multitouch
    private void Update()
    {
        InputInfo touchInput = GetInputInfo();
        // force disable the boost and teleport when in menu
        if (GameController.INSTANCE.Playing && _playerAgent.ActionState != Agent.AgentActionState.BoostStart && _playerAgent.ActionState != Agent.AgentActionState.Boosting && _playerAgent.ActionState != Agent.AgentActionState.BoostEnd)
        {
            if (touchInput.State == InputInfo.InputState.Began)
            {
                // Setting up the start of the touch
                _positionStart = touchInput.Position;
                _touchTime = 0;
                _startRotatorsRotation = new Vector2(0, CameraTarget.localEulerAngles.y);
            }
            // process what's under the mouse if it's not a mannequin
            else if (touchInput.State == InputInfo.InputState.Ended)
            {
                // wasn't moving when pointing at an actionable and any teleportable surface
                if ((_positionStart - touchInput.Position).magnitude <= _dragTreshold)
                {
                    Ray ray = Camera.main.ScreenPointToRay(touchInput.Position);
                    RaycastHit hit;
                    Vector3 point;

                    if (Physics.Raycast(ray, out hit, 100f, _layerMask))
                    {

                        if (hit.transform.gameObject.layer == 13) // drone
                        {
                            hit.transform.GetComponent<DroneSoundEffect>().PlayIdle();
                        }
                        else // normal floor/ conveyor tile tool, other actionable
                        {

                            if (hit.transform.gameObject.layer == 15)
                            {
                                // You pointed at an actionable but is it in your lane ? projecting the vector on the forward axis
                                point = hit.transform.GetComponent<ActionableBehavior>().Position;
                                point += transform.parent.position;
                            }
                            else
                            {
                                // lowered point to half for clean checkerboard
                                point = Helper.RoundToHalf(hit.point);
                            }
                            // sets the new position to a local one on the parent
                            point -= transform.parent.position;

                            GameObject particleGo = Instantiate(ParticleTap, transform.parent);
                            // teleport particle position gets rounded roudned again RoundToHalf
                            particleGo.transform.localPosition = Helper.RoundToHalf(point) + Vector3.up * 0.1f;

                            if (_touchTime >= 0.2f && _debugTPEnabled) // DEBUG ONLY TELEPORT
                            {
                                _playerAgent.TeleportDebug(Helper.RoundToHalf(point));
                                particleGo.GetComponent<ParticleSystem>().startColor = Color.yellow;
                                particleGo.transform.GetChild(1).GetComponent<ParticleSystem>().startColor = Color.yellow;
                                particleGo.transform.GetChild(2).GetComponent<ParticleSystem>().startColor = Color.yellow;
                            }
                            else // NORMAL TOUCH
                            {
                                if (!_playerAgent.TryMoveTo(point))
                                {
                                    // only failing it returns false for now, playing a red particle
                                    particleGo.GetComponent<ParticleSystem>().startColor = Color.red;
                                    particleGo.transform.GetChild(1).GetComponent<ParticleSystem>().startColor = Color.red;
                                    particleGo.transform.GetChild(2).GetComponent<ParticleSystem>().startColor = Color.red;
                                }
                                else
                                {
                                    if (_clickTuto != null)
                                    {
                                        TutoManager.INSTANCE.FadeOutClick();
                                        _clickTuto = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // setting the start point for Debug TPs and potential custom menu clicks
            if (touchInput.State == InputInfo.InputState.Began)
            {
                _positionStart = touchInput.Position;
            }
        }
        if (_tutoCoroutine == null) // if not in the start tuto, rotating
        {
            // Handling the camera pasda easiest way I could find, still skeptical on the delta compared to the old distance

            if (touchInput.State == InputInfo.InputState.Current)
            {
                if (ModeCamera == CameraMode.Game || ModeCamera == CameraMode.TurnAround)
                {
                    Vector2 distanceAbsolute = _positionStart - touchInput.Position;
                    _touchTime += Time.deltaTime;
                    if (distanceAbsolute.magnitude / Screen.width > _dragTreshold / Screen.width)
                    {
                        RotateCamera(new Vector2(touchInput.Delta.x / Screen.width * _dragSensitivity.x, touchInput.Delta.y / Screen.width * _dragSensitivity.y));
                        SetCameraMode(CameraMode.Game);
                        CameraFollower.position = CameraLocator.position;
                    }
                }
            }
            if (ModeCamera == CameraMode.TurnAround)
            {
                RotateCamera(new Vector2(CameraTurnRate, 0));
            }
        } else // computing the first direction swiped on the touchscreen for the tuto
        {
            if (touchInput.State == InputInfo.InputState.Current && _positionStart != Vector3.zero)
            {
                Vector2 distanceAbsolute = _positionStart - touchInput.Position;
                if (distanceAbsolute.magnitude >= _dragTreshold && _directionSwipeTuto == Vector2.zero)
                {
                    _directionSwipeTuto = distanceAbsolute;
                    TutoManager.INSTANCE.FadeOutClick();
                }
            }
        }
    }
    #region CAMERA_MANAGEMENT


    // filtered rotation for the camera
    public void RotateCamera(Vector2 rotate)
    {
        if (_targetPositionConstraint == null)
        {
            _targetPositionConstraint = CameraTarget.GetComponent<PositionConstraint>();
        }
        // rotating the entire target off the locator
        CameraTarget.position = Helper.RotatePointAroundPivot(CameraTarget.position, CameraLocator.position, new Vector3(0, rotate.x * 60 *  Time.deltaTime, 0));

        // angling the target along the horizon off the locator
        _targetPositionConstraint.translationOffset = new Vector3(0, Mathf.Clamp(_targetPositionConstraint.translationOffset.y + rotate.y, _cameraMinAngle, _cameraMaxAngle), 0);
        float zoomCameraValue = Mathf.Lerp(4, 7.5f, Mathf.InverseLerp(_cameraMinAngle, _cameraMaxAngle,
            _targetPositionConstraint.translationOffset.y));
        GameController.INSTANCE.SpringJointCamera.minDistance = zoomCameraValue;
        GameController.INSTANCE.SpringJointCamera.maxDistance = zoomCameraValue;
    }

    // switches the camera mode, placing the camera target when leaving the cinematic or the turnaround mode
    public void SetCameraMode(CameraMode mode)
    {
        if (mode != ModeCamera)
        {
            // the turnaround mode can't interrupt a cinematic
            if (mode == CameraMode.TurnAround && ModeCamera == CameraMode.Cinematic)
            {
                return;
            }
            if (mode == CameraMode.Game && ModeCamera == CameraMode.Cinematic)
            {
                print("Leaving cinematic, placing camera behind player");
                CameraTarget.position = _thisTransform.position - _thisTransform.GetChild(1).forward * 1;
            }
            else if (mode == CameraMode.TurnAround && ModeCamera == CameraMode.Game)
            {
                _cameraIdleStartingPoint = CameraTarget.position;
            }
            else if (mode == CameraMode.Game && ModeCamera == CameraMode.TurnAround)
            {
                CameraTarget.position = _cameraIdleStartingPoint;
            }
            print("[CAMERA] Setting camera mode to : " + mode);
            ModeCamera = mode;
        }
    }
    #endregion

    public void StartCinematic()
    {
        _mainCameraTransform = GameController.INSTANCE.MainCameraTransform;
        _playableDirector = _mainCameraTransform.GetComponent<PlayableDirector>();
        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        PlayableAsset asset = Resources.Load<PlayableAsset>("Animation/" + sceneName);
        if (_playableDirector != null)
        {
            if (asset == null)
            {
                print("Could not find playable asset : Animation/" + sceneName);
                _playableDirector.enabled = false;
                _playableDirector.GetComponent<ParentConstraint>().enabled = true;
                SetCameraMode(CameraMode.Game);
                GameController.INSTANCE.CinematiqueFinished = true;
                return;
            }
            _playableDirector.playableAsset = asset;
            _cinematicCoroutine = StartCoroutine(StartCameraAnim());
        } else
        {
            print("Camera has no playable director");
            _mainCameraTransform.GetComponent<ParentConstraint>().enabled = true;
            SetCameraMode(CameraMode.Game);
            GameController.INSTANCE.CinematiqueFinished = true;

        }
    }

    public void SkipCinematic()
    {
        print("Interupt cinematic (AR Mode)");
        if (_cinematicCoroutine != null)
        {
            StopCoroutine(_cinematicCoroutine);
            _cinematicCoroutine = null;
        }
        _mainCameraTransform = GameController.INSTANCE.MainCameraTransform;
        _playableDirector = _mainCameraTransform.GetComponent<PlayableDirector>();

        _playableDirector.enabled = false;
        _mainCameraTransform.GetComponent<CinemachineBrain>().enabled = false;
        _playableDirector.GetComponent<ParentConstraint>().enabled = true;
        GameObject cine = GameObject.Find("CMvcam1_Intro");
        if(cine != null)
        {
            cine.SetActive(false);
        }
        SetCameraMode(CameraMode.Game);

        if(GameController.INSTANCE.TutoPrefab != null && _clickTuto == null)
        {
            _tutoCoroutine = StartCoroutine(TutoFirstTime());
        }
        else
        {
            GameController.INSTANCE.CinematiqueFinished = true;
        }
    }

    public void InteruptCinematic()
    {
        if(_cinematicCoroutine != null)
        {
            print("Interupt cinematic");
            StopCoroutine(_cinematicCoroutine);
            _cinematicCoroutine = null;

            _playableDirector.enabled = false;
            _mainCameraTransform.GetComponent<CinemachineBrain>().enabled = false;
            _playableDirector.GetComponent<ParentConstraint>().enabled = true;

            if (GameController.INSTANCE.TutoPrefab != null && _clickTuto == null)
            {
                _tutoCoroutine = StartCoroutine(TutoFirstTime());
            }
            else
            {
                GameController.INSTANCE.CinematiqueFinished = true;
            }
        }
    }

    IEnumerator TutoFirstTime()
    {
        CameraTarget.position = new Vector3(19, 6.8f, -1.5f);

        print("Starting tuto routine");
        _cameraTuto = Instantiate(GameController.INSTANCE.TutoPrefab, new Vector3(20, 4, -.5f), Quaternion.Euler(new Vector3(0, 0, 0)));
        _cameraTuto.GetComponent<TutoManager>().Setup(2);
        while (_directionSwipeTuto == Vector2.zero)
        {
            yield return null;
        }
        print("First swipe was : " + _directionSwipeTuto);
        if (_directionSwipeTuto.x > 0)
        {
            MenuController.INSTANCE.InvertXAxis(false);
        } else
        {
            MenuController.INSTANCE.InvertXAxis(true);
        }
        yield return new WaitForSeconds(0.5f);
        _clickTuto = Instantiate(GameController.INSTANCE.TutoPrefab, new Vector3(13, 4, 3.5f), Quaternion.Euler(new Vector3(0, -90, 0)));
        _clickTuto.GetComponent<TutoManager>().Setup(1);
        GameController.INSTANCE.CinematiqueFinished = true;
        _tutoCoroutine = null;
    }
    // used for the camera position when dialogue is being display
    public void PointAtPosition(Vector3 position, float time = 2)
    {
        if(_transitionCoroutine != null)
        {
            print("Previous transition not yet done");
            StopCoroutine(_transitionCoroutine);
            if (position == Vector3.zero)
            {
                CameraLocator.position = transform.position;
                CameraLocator.GetComponent<PositionConstraint>().constraintActive = true;
            } else
            {
                CameraLocator.GetComponent<PositionConstraint>().constraintActive = false;
                CameraLocator.position = position;
            }
        } else
        {
            if (position == Vector3.zero)
            {
                CameraLocator.position = transform.position;
                CameraLocator.GetComponent<PositionConstraint>().constraintActive = true;
            }
            else
            {
                CameraLocator.GetComponent<PositionConstraint>().constraintActive = false;
                CameraLocator.position = position;
            }
        }
    }

    // used for focus on custom anim locator off the floor (for animation purpose)
    public void FocusOnMenu()
    {
        print("pointing at menu ");
        if (_transitionCoroutine != null)
        {
            print("Previous transition not yet done");
        }
        CameraFocusLocators[0].position = CameraFocusLocators[1].position;
        CameraFocusLocators[0].rotation = CameraFocusLocators[1].rotation;
        _transitionCoroutine = StartCoroutine(CrossFadeSourceCR(0, 0));
    }

    // used for focus on custom anim locator off the floor (for animation purpose)
    public void FocusOnLocator(int index, float time = 0)
    {
        if (_transitionCoroutine != null)
        {
            StopCoroutine(_transitionCoroutine);
        }
        if(index != _currentlyFocused)
        _transitionCoroutine = StartCoroutine(CrossFadeSourceCR(index, time));
    }

    [ContextMenu("Focus1")]
    public void FocusPoint1()
    {
        FocusOnLocator(1, 0);
    }

    [ContextMenu("FocusBack")]
    public void FocusPointBack()
    {
        FocusOnLocator(-1, 0);
    }

    [ContextMenu("FocusBack2")]
    public void FocusPointBack2()
    {
        FocusOnLocator(0, 2);
    }

    IEnumerator CrossFadeSourceCR(int index, float time)
    {
        print("crossfade to : " + index);
        if (index == _currentlyFocused) yield break;
        if (index != -1)
        {
            CameraFollower.gameObject.SetActive(false);
            SetCameraMode(CameraMode.Cinematic);
        }
        _currentlyFocused = index;
        PositionConstraint constraint = CameraLocator.GetComponent<PositionConstraint>();
        float easyOut = 0.01f;
        for(float i = 0; i < CameraTransitionSpeed; i += Time.deltaTime * easyOut)
        {
            if(i >= CameraTransitionSpeed * 0.98f)
            {
                i = CameraTransitionSpeed;
            }
            if (index == -1)
            {
                constraint.weight = 1 - i / CameraTransitionSpeed;
            }
            else
            {
                constraint.weight = i / CameraTransitionSpeed;
            }
            easyOut = Mathf.Lerp(easyOut, 1f, 0.1f);
            yield return null;
        }
        if (index == -1)
        {
            constraint.weight = 0;
        }
        else
        {
            constraint.weight = 1;
        }

        if (index == -1)
        {
            if (ModeCamera != CameraMode.Cinematic)
            {
                CameraFollower.gameObject.SetActive(true);
                SetCameraMode(CameraMode.Game);
            }
        }
        if (time > 0)
        {
            yield return new WaitForSeconds(time);
            _transitionCoroutine = StartCoroutine(CrossFadeSourceCR(-1, 0));
        }
        else
        {
            _transitionCoroutine = null;
        }
    }

    // toggles Vuforia: used for Ar mode Editor script
    [ContextMenu("switchAR")]
    public void SwitchAR()
    {
        if (VuforiaBehaviour.Instance.enabled)
        {
            // switching to inner camera
            VuforiaBehaviour.Instance.enabled = false;
            GameController.INSTANCE.CameraAR.enabled = false;
            _mainCameraTransform.GetComponent<Camera>().enabled = true;
            RenderSettings.fog = true;
        }
        else
        {
            // switching to the AR camera
            VuforiaBehaviour.Instance.enabled = true;
            GameController.INSTANCE.CameraAR.enabled = true;
            _mainCameraTransform.GetComponent<Camera>().enabled = false;
            RenderSettings.fog = false;
        }
    }

    // used when playing cinematics, this disables the constraint static position for the camera
    public void EnableParentConstraint(bool enable)
    {
        _parentConstraint.constraintActive = enable;
    }

    // bool only for X axis at the moment but keeping inv Y in case I need it
    public void InvertAxis(bool invertX, bool invertY)
    {
        print("--INPUT-- inverted controls X: " + invertX + "\n Y: " + invertY);
            if (invertX && invertY)
            {
                _dragSensitivity = new Vector2(-Mathf.Abs(_dragSensitivity.x), -Mathf.Abs(_dragSensitivity.y));
            }
            if (invertX && !invertY)
            {
                _dragSensitivity = new Vector2(-Mathf.Abs(_dragSensitivity.x), Mathf.Abs(_dragSensitivity.y));
            }
            if (!invertX && invertY)
            {
                _dragSensitivity = new Vector2(Mathf.Abs(_dragSensitivity.x), -Mathf.Abs(_dragSensitivity.y));
            }
            if (!invertX && !invertY)
            {
                _dragSensitivity = new Vector2(Mathf.Abs(_dragSensitivity.x), Mathf.Abs(_dragSensitivity.y));
            }
    }

    // used for debug teleport
    public void EnableDebugTP(bool enable)
    {
        _debugTPEnabled = enable;
    }

    // called on button press to restore normal camera mode
    public void MenuIsClosed()
    {
        _menuIsOpened = false;

        _parentConstraint.SetSource(1, _constraintSourceTarget);
        FocusOnLocator(-1, 0);
    }

    // called on button press to switch to menu camera mode
    public void MenuIsOpened()
    {
        _menuIsOpened = true;
        _parentConstraint.SetSource(1, _constraintSourceMenu);
        GetComponent<Animator>().SetFloat("WalkBlend", -1);
        FocusOnMenu();

    }

    // the start of the cinematic with the capacity to wait for dialogue end
    IEnumerator StartCameraAnim()
    {
        DollyCartSetter dollySetter = FindObjectOfType<DollyCartSetter>();
        // Wait for the start dialogue to end n case of prison space
        if (dollySetter.WaitDialogueEnd)
        {
            yield return new WaitUntil(() => GameController.INSTANCE.StartDialogueFinished == true);
        }
        else if (dollySetter.DialogueTrigger)
        {
            yield return new WaitUntil(() => dollySetter.StartCine == true);
        }

        yield return new WaitForSeconds(dollySetter.TimeBeforeStart);
        print("Duration : " + dollySetter.TimeBeforeStart);

        // Wait for the end of the camera animation
        yield return new WaitForSeconds(dollySetter.CinematiqueDuration);

        if (GameObject.Find("ButtonSkipCine") != null)
        {
            GameObject.Find("ButtonSkipCine").GetComponent<TargetPosition>().SetTargetY(-300);
        }

        // Diasble components
        _playableDirector.enabled = false;
        _playableDirector.GetComponent<CinemachineBrain>().enabled = false;
        _playableDirector.GetComponent<ParentConstraint>().enabled = true;

        if (GameController.INSTANCE.TutoPrefab != null && _clickTuto == null)
        {
            _tutoCoroutine = StartCoroutine(TutoFirstTime());
        } else
        {
            GameController.INSTANCE.CinematiqueFinished = true;
        }

        _cinematicCoroutine = null;
    }

    #region inputManager
    #region BASIC_LINEAR_INPUT

    private struct InputInfo
    {
        public enum InputState { Inactive, Began, Current, Ended }

        public InputState State { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Delta { get; set; }
    }

    private bool _dragging;
    private Vector3 _oldPointerPosition;
    private Vector3 _positionStart;
    private float _touchTime;

    private Touch _touch;

    private InputInfo GetInputInfo()
    {
        InputInfo result = new InputInfo();
        result.Position = Vector2.zero;
        result.State = InputInfo.InputState.Inactive;
        result.Delta = Vector3.zero;
        if (Input.touchCount == 1)
        {
            _touch = Input.touches[0];

            if (_touch.phase == TouchPhase.Began)
            {
                result.State = InputInfo.InputState.Began;
            }
            else if (_touch.phase == TouchPhase.Ended)
            {
                result.State = InputInfo.InputState.Ended;
            }
            else
            {
                result.State = InputInfo.InputState.Current;
            }

            result.Position = _touch.position;
        }
        if (result.State != InputInfo.InputState.Began)
        {
            result.Delta = result.Position - _oldPointerPosition;
        }
        _oldPointerPosition = Input.mousePosition;
        return result;
    }
    #endregion
    #endregion
}
