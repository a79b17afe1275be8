/*
 * The player figure on a world's level-selection map. LevelSelectionManager spawns it at the start of
 * the path to a newly unlocked level and hands it that level's position: SpawnPlayer walks it there in
 * its parent's space, in WalkDuration seconds along MoveCurve, then it stands. Its animator's WalkBlend
 * is driven as the player's is at the start and end of a run: it rises along MoveCurve at BlendSpeed
 * when the walk starts, stays at 1, and falls back to 0 over the last stretch, so the figure stands
 * still on arrival.
 */
using System.Collections;
using UnityEngine;

public class PlayerLevelSelection : MonoBehaviour
{
    /// <summary>
    /// Seconds the walk from the spawn point to the new level takes, whatever the distance.
    /// </summary>
    public float WalkDuration = 2f;

    /// <summary>
    /// Rate of the WalkBlend ramps, as the player's MoveSpeed: 4.5 takes the blend from 0 to 1 in 0.22 s.
    /// </summary>
    public float BlendSpeed = 4.5f;

    /// <summary>
    /// Eases the position along the path and shapes the WalkBlend ramps.
    /// </summary>
    public AnimationCurve MoveCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    private Animator _animator = null;
    private Coroutine _walk = null;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void SpawnPlayer(Vector3 nextLevelPosition)
    {
        if (_walk != null)
        {
            StopCoroutine(_walk);
            _walk = null;
        }

        _walk = StartCoroutine(WalkTo(transform.localPosition, nextLevelPosition));
    }

    private IEnumerator WalkTo(Vector3 from, Vector3 to)
    {
        float time = 0f;

        while (time < WalkDuration)
        {
            time = Mathf.MoveTowards(time, WalkDuration, Time.deltaTime);
            transform.localPosition = Vector3.Lerp(from, to, MoveCurve.Evaluate(time / WalkDuration));

            // Up from the start, down toward the end: the nearer end decides the blend.
            _animator.SetFloat("WalkBlend", MoveCurve.Evaluate(Mathf.Min(time, WalkDuration - time) * BlendSpeed));
            yield return null;
        }

        transform.localPosition = to;
        _animator.SetFloat("WalkBlend", 0f);
        _walk = null;
    }
}
