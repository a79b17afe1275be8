/*
 * Plays clips through one AudioSource. Awake indexes _audioClips by clip name. PlaySound looks up
 * a name, sets volume 0.7 and plays it, logging names it does not know. Footsteps pick a random
 * clip from a separate list at volume 0.45. Each play replaces the clip already on the source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundEffect : MonoBehaviour
{
    public AudioSource AudioSource;
    [SerializeField] public List<AudioClip> _audioClips = null;
    [SerializeField] public List<AudioClip> _footSteps = null;

    public Dictionary<string, AudioClip> Sounds;

    private void Awake()
    {

        Sounds = new Dictionary<string, AudioClip>();
        // Dictionary.Add throws on a duplicate key, so clip names in _audioClips must be unique.
        foreach (AudioClip sound in _audioClips)
            Sounds.Add(sound.name, sound);

    }
    protected void PlaySound(string soundName)
    {
        if (Sounds.ContainsKey(soundName))
        {
            AudioSource.volume = 0.7f;
            AudioSource.clip = Sounds[soundName];

            AudioSource.Play();
        }
        else
        {
            Debug.Log("[Sound] " + soundName + " doesn't exist");
        }
    }
    protected void PlaySoundDelay(string soundName, float delay)
    {
        StartCoroutine(PlaySoundDelayCR(soundName, delay));
    }

    public void PlayTeleportDeparture()
    {
        // Checking first means a missing clip is skipped silently, without PlaySound's log.
        if (Sounds.ContainsKey("TeleportDeparture"))
            PlaySound("TeleportDeparture");
    }
    public void PlayTeleportArrival()
    {
        if (Sounds.ContainsKey("TeleportArrival"))
            PlaySound("TeleportArrival");
    }
    public void PlayJump()
    {
        if (Sounds.ContainsKey("Jump"))
            PlaySound("Jump");
    }
    public void PlayBoost()
    {
        if (Sounds.ContainsKey("Boost"))
            PlaySoundDelay("Boost", .4f);
    }

    public void PlayFootStep()
    {
        if (_footSteps.Count > 0)
        {
            // Random.Range with ints excludes the maximum, so every index from 0 to Count-1 can be
            // chosen.
            AudioSource.clip = _footSteps[Random.Range(0, _footSteps.Count)];
            AudioSource.volume = 0.45f;
            AudioSource.Play();
        }
    }

    private IEnumerator PlaySoundDelayCR(string soundName, float delay)
    {
        // The boost clip plays 0.4 seconds after the call.
        yield return new WaitForSeconds(delay);
        PlaySound(soundName);
    }
}
