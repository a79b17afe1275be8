/*
 * Runs the closing cutscene and credits. Init puts the player's camera into cinematic mode and
 * starts two coroutines. LateInit aims the virtual cameras at the player, fades to black while the
 * victory music fades out, and leaves AR. It then plays the Timeline, walks the player to two
 * spots and sets the boss leaving. FinishCine waits out the Timeline's duration and ends the
 * level. While PlayCine is set, Update drives the boss and the teleport scale, and holding the
 * mouse button runs time eight times faster while the acceleration button shows. SkipCredit cuts
 * both coroutines short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.Timeline;
using UnityEngine.UI;

public class EndCinematique : MonoBehaviour
{
    public TimelineAsset EndCine;

    public CinemachineBrain CameraBrain;
    public CinemachineVirtualCamera CameraV1;
    public CinemachineVirtualCamera CameraV2;
    public CinemachineVirtualCamera CameraV3;
    public CinemachineVirtualCamera CameraV4;

    public Transform EnemyBoss;
    public Transform Teleport;

    public Material PlayerMaleMat;
    public Material PlayerFemaleMat;

    public CanvasGroup BlackFade;
    public CanvasGroup CreditCanvasGroup;
    public Button AccelerationButton;

    /// <summary>
    /// Static handle to the running instance, set in Awake.
    /// </summary>
    public static EndCinematique INSTANCE;

    private Transform _player;
    private bool _moveBoss = false;
    private float _movingTime = 0f;
    private Coroutine _finishCine;

    public bool PlayCine { get; set; }

    private void Awake()
    {
        if (INSTANCE == null)
        {
            INSTANCE = this;
        }
        else
        {
            Destroy(this);
        }
        // Credits start hidden, and the director stays off until LateInit enables it so the
        // Timeline cannot start early.
        CreditCanvasGroup.alpha = 0f;

        GetComponent<UnityEngine.Playables.PlayableDirector>().enabled = false;
    }

    public void Init()
    {
        PlayCine = true;

        PlayerAgent.INSTANCE.GetComponent<PlayerInput>().SetCameraMode(PlayerInput.CameraMode.Cinematic);

        BlackFade.interactable = true;
        CreditCanvasGroup.interactable = true;
        CreditCanvasGroup.blocksRaycasts = true;

        StartCoroutine(LateInit());
        // The Timeline's duration is read here, so FinishCine's schedule is fixed before playback
        // begins.
        _finishCine = StartCoroutine(FinishCine((float)GetComponent<UnityEngine.Playables.PlayableDirector>().duration));
        GameController.INSTANCE.Playing = false;
    }

    private void Update()
    {
        if (PlayCine)
        {
            if (GameController.INSTANCE != null)
            {
                // Forced every frame so nothing else can resume play during the scene.
                GameController.INSTANCE.Playing = false;
            }

            if (_moveBoss == true)
            {
                // Grows the teleport's height toward 9 by a quarter of the gap per frame, stopping
                // once it passes 8.9.
                if (Teleport.localScale.y < 8.9f)
                {
                    Teleport.localScale = Vector3.Lerp(Teleport.localScale, new Vector3(Teleport.localScale.x, 9f, Teleport.localScale.z), 0.25f);
                }

                _movingTime += Time.deltaTime;

                // The boss rises slowly for 1.6 s, then is pushed up each frame until a StopEnemy
                // clears _moveBoss 0.1 s later; each frame in that window also starts another
                // StopEnemy.
                if (_movingTime > 1.6f)
                {
                    EnemyBoss.GetComponent<Rigidbody>().AddForce(Vector3.up * 200f);
                    StartCoroutine(StopEnemy());
                }
                else
                {
                    EnemyBoss.Translate(Vector3.up * Time.deltaTime * 0.2f);
                }
            }
            else
            {
                // When the boss is not moving, the teleport shrinks in width and depth by a tenth
                // of the gap per frame.
                if (Teleport.localScale.y > 8.5f)
                {
                    Teleport.localScale = Vector3.Lerp(Teleport.localScale, new Vector3(0f, Teleport.localScale.y, 0f), 0.1f);
                }
            }
            // Holding the mouse button speeds time to 8x, and releasing it restores 1x.
            if (AccelerationButton.gameObject.activeSelf)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    SetTimeScale(8f);
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    SetTimeScale(1f);
                }
            }
        }
    }

    public void SetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }

    public void SkipCredit()
    {
        Time.timeScale = 1f;
        GetComponent<UnityEngine.Playables.PlayableDirector>().Stop();
        if (_finishCine != null)
        {
            StopCoroutine(_finishCine);
            _finishCine = null;
        }
        GameController.INSTANCE.EndLevel();
        this.gameObject.SetActive(false);
    }

    private IEnumerator LateInit()
    {
        _player = GameController.INSTANCE.Player.transform;

        // Max float keeps the player's idle action from ever triggering during the scene.
        _player.GetComponent<PlayerAnimationController>().TimeBeforeActionIdle = float.MaxValue;

        CameraV1.LookAt = _player;
        CameraV1.Follow = _player;
        CameraV2.Follow = _player;
        CameraV2.LookAt = _player;
        CameraV3.Follow = _player;
        CameraV4.LookAt = _player;

        yield return new WaitForSeconds(3f);

        float fade = 0f;

        // fade rises by elapsed time, so the screen is black after about a second while the music
        // volume falls by the same amount.
        while (fade < 1f)
        {
            fade += Time.deltaTime;
            BlackFade.alpha = fade;
            VictoryScreen.INSTANCE.GetComponent<AudioSource>().volume = 1f - fade;
            yield return null;
        }

        VictoryScreen.INSTANCE.GetComponent<AudioSource>().Stop();
        GameController.INSTANCE.Drone.GetComponent<AudioSource>().volume = 0;

        if (GameController.INSTANCE.ARMode == true)
        {
            GameController.INSTANCE.SwitchAR();
        }

        CameraBrain.GetComponent<CinemachineBrain>().enabled = true;

        MenuController.INSTANCE.Buttons.GetComponent<TargetPosition>().ReverseStartAnim(TargetPosition.TargetReachedAction.Disable);
        GameController.INSTANCE.Playing = false;

        yield return new WaitForSeconds(2f);

        MenuController.INSTANCE.Buttons.SetActive(false);
        // Any speedup is reset before the Timeline starts.
        Time.timeScale = 1f;

        GetComponent<UnityEngine.Playables.PlayableDirector>().enabled = true;
        GetComponent<UnityEngine.Playables.PlayableDirector>().Play();

        while (fade > 0f)
        {
            // Fades back in four times faster, in about a quarter second.
            fade -= Time.deltaTime * 4f;
            BlackFade.alpha = fade;
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        // Two walk targets 4 s apart; the boss starts leaving 9.5 s after the second.
        PlayerAgent.INSTANCE.TryMoveTo(new Vector3(122f, 14.0f, -1.5f));

        yield return new WaitForSeconds(4f);
        PlayerAgent.INSTANCE.TryMoveTo(new Vector3(128f, 20.5f, -1.5f));

        yield return new WaitForSeconds(9.5f);
        _moveBoss = true;
    }

    private IEnumerator StopEnemy()
    {
        yield return new WaitForSeconds(0.1f);
        _moveBoss = false;
    }

    private IEnumerator FinishCine(float time)
    {
        // Counts from the Timeline's start, which LateInit gives a few seconds after Init.
        yield return new WaitUntil(() => GetComponent<UnityEngine.Playables.PlayableDirector>().state == UnityEngine.Playables.PlayState.Playing);

        // Waits on scaled time, so holding the speedup shortens it; the camera brain is switched
        // off 4 s before the Timeline ends.
        yield return new WaitForSeconds(time - 4f);

        CameraBrain.enabled = false;
        yield return new WaitForSeconds(8f);

        Time.timeScale = 1f;

        GameController.INSTANCE.EndLevel();

        _finishCine = null;

        yield return new WaitForSeconds(1.5f);

        this.gameObject.SetActive(false);
    }

    private IEnumerator FadeVolume()
    {
        float volume = 0f;

        while (volume > 0f)
        {
            volume -= Time.deltaTime;
            VictoryScreen.INSTANCE.GetComponent<AudioSource>().volume = volume;
            yield return null;
        }

        // Stops the victory music and clears its clip and looping.
        VictoryScreen.INSTANCE.GetComponent<AudioSource>().Stop();
        VictoryScreen.INSTANCE.GetComponent<AudioSource>().clip = null;
        VictoryScreen.INSTANCE.GetComponent<AudioSource>().loop = false;
    }
}
