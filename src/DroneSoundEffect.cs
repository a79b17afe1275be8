/*
 * Plays the drone's reaction sounds. A positive reaction fires an animator trigger and then a
 * random clip after 0.7 seconds, and a negative reaction plays a random clip at once. Idle calls
 * play up to five idle beeps in a row, then a positive reaction that resets the count. The alarm
 * cannot restart for 15 seconds after it plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DroneSoundEffect : SoundEffect
{
    public List<AudioClip> SoundsPositive;
    public List<AudioClip> SoundsNegative;
    public List<AudioClip> SoundsIdle;
    public AudioClip SoundAlarm;

    /// <summary>
    /// Counts idle beeps since the last positive reaction.
    /// </summary>
    private int _beepStack = 0;

    private Coroutine _brrrtCoroutine;
    private Coroutine _alarmCoroutine;

    public void PlayPositive()
    {
        // The handle stays set for about 3.4 seconds (0.7 plus 2.7), and during that time PlayIdle
        // plays nothing.
        _brrrtCoroutine = StartCoroutine(DroneBrrrt());
    }

    private IEnumerator DroneBrrrt()
    {
        GetComponent<Animator>().SetTrigger("Positive");
        yield return new WaitForSeconds(0.7f);
        if (SoundsPositive.Count > 0)
        {
            int index = Random.Range(0, SoundsPositive.Count);
            AudioSource.clip = SoundsPositive[index];
            AudioSource.Play();
        }

        yield return new WaitForSeconds(2.7f);
        _brrrtCoroutine = null;
    }

    public void PlayNegative()
    {
        if (SoundsNegative.Count > 0)
        {
            int index = Random.Range(0, SoundsNegative.Count);
            AudioSource.clip = SoundsNegative[index];
            AudioSource.Play();
        }
    }

    public void PlayIdle()
    {
        // Checks player progress on every idle tick, even when the sound is suppressed.
        if (GameController.INSTANCE != null)
        {
            GameController.INSTANCE.CheckPlayerProgress();
        }

        if (_brrrtCoroutine == null)
        {
            // With _beepStack at 0 to 4 a beep plays. At 5 the positive reaction plays and the
            // count resets. With no idle clips, every call plays the positive reaction.
            if (SoundsIdle.Count > 0 && _beepStack < 5)
            {
                int index = Random.Range(0, SoundsIdle.Count);
                AudioSource.clip = SoundsIdle[index];
                AudioSource.Play();
                GetComponent<Animator>().SetTrigger("Negative");
                _beepStack++;
            }

            else
            {
                PlayPositive();
                _beepStack = 0;
            }

        }
    }

    public void PlayAlarm()
    {
        // Playing again while the 15-second window is open has no effect.
        if (_alarmCoroutine == null)
        {
            AudioSource.clip = SoundAlarm;
            AudioSource.Play();

            _alarmCoroutine = StartCoroutine(DroneAlarm());
        }
    }

    private IEnumerator DroneAlarm()
    {
        yield return new WaitForSeconds(15f);
        _alarmCoroutine = null;
    }
}
