// Stand-in for outside code: UnityEngine.Timeline.TimelineAsset of Unity's Timeline package: a playable
// asset with a duration and no tracks.
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
    }
}
